/// <summary>
/// Which foot an animation footstep event belongs to.
/// </summary>
public enum FootstepType
{
	Front,
	Back
}
