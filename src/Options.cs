/// <summary>
/// Tunable game options.
/// </summary>
public static class Options
{
	// The most notifications kept on the title screen; 0 or less leaves them as they are.
	public static int max_ui_notifications = 3;
}
