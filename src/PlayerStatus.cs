/// <summary>
/// The character's main status, set through PlayerControl.SetStatus.
/// </summary>
public enum PlayerStatus
{
	MainMenu,
	BegainingPlay,
	Playing,
	Knocked
}
