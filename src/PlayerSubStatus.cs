/// <summary>
/// Starting while the character flies in at the start of a run, Normal once it flies on its own.
/// </summary>
public enum PlayerSubStatus
{
	Starting,
	Normal
}
