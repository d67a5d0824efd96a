/// <summary>
/// SlideJump's two phases: in the air, or waiting on the ground before the next jump.
/// </summary>
public enum SlideJumpState
{
	jumping,
	slideWait
}
