/// <summary>
/// A serialised bool that reads as a plain bool.
/// </summary>
[System.Serializable]
public class ModifiableBool
{
	public bool baseValue;

	public ModifiableBool(bool baseValue)
	{
		this.baseValue = baseValue;
	}

	public static implicit operator bool(ModifiableBool modifiable)
	{
		return modifiable.baseValue;
	}

	public static implicit operator ModifiableBool(bool baseValue)
	{
		return new ModifiableBool(baseValue);
	}
}
