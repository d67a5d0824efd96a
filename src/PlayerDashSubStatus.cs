/// <summary>
/// The phases of a dash: speeding up, holding the peak, slowing down, and none outside a dash.
/// </summary>
public enum PlayerDashSubStatus
{
	None,
	SpeedUp,
	Peaking,
	SlowDown
}
