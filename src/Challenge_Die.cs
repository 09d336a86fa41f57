/// <summary>
/// Adds one to the count every time Mission.PlayerKilled fires while the challenge is enabled.
/// </summary>
public class Challenge_Die : Challenge_Count
{
	private void OnPlayerKilled()
	{
		IncrementCount(1);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		Mission.PlayerKilled += OnPlayerKilled;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Mission.PlayerKilled -= OnPlayerKilled;
	}
}
