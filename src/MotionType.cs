namespace BradaVik.Recycle
{
	/// <summary>
	/// How RotateSlide moves: Repeat runs one period then stops, PingPong goes forth and back,
	/// Plus jumps once a period, Continuous moves without end.
	/// </summary>
	public enum MotionType
	{
		Repeat,
		PingPong,
		Plus,
		Continuous
	}
}
