/// <summary>
/// How SlideMotion moves: by an offset from where it starts, or from one point to another.
/// </summary>
public enum SlideMode
{
	offset,
	fromto
}
