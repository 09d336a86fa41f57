/// <summary>
/// A float whose value is its base value passed through every subscribed callback in turn.
/// </summary>
[System.Serializable]
public class ModifiableFloat
{
	public delegate void AddCallbackHandler(ref float value);

	public event AddCallbackHandler addCallback;

	public float baseValue;

	public ModifiableFloat(float baseValue)
	{
		this.baseValue = baseValue;
	}

	public static implicit operator float(ModifiableFloat modifiable)
	{
		float value = modifiable.baseValue;
		if (modifiable.addCallback != null)
		{
			// Invoking the multicast delegate passes the same ref to each callback in turn.
			modifiable.addCallback(ref value);
		}
		return value;
	}

	public static implicit operator ModifiableFloat(float baseValue)
	{
		return new ModifiableFloat(baseValue);
	}
}
