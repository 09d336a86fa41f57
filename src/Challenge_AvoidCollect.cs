/// <summary>
/// Extends Challenge_Distance: while enabled, it calls ClearDistance whenever the player collects a
/// collectable whose category is listed in collectableCategories.
/// </summary>
public class Challenge_AvoidCollect : Challenge_Distance
{
	public string[] collectableCategories;

	private void OnPlayerCollect(Player player, Collectable collectable)
	{
		string[] array = collectableCategories;
		foreach (string a in array)
		{
			if (collectable.category == a)
			{
				ClearDistance();
				break;
			}
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		Collectable.OnPlayerCollect += OnPlayerCollect;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Collectable.OnPlayerCollect -= OnPlayerCollect;
	}
}
