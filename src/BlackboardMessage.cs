using System.IO;

/// <summary>
/// One message on the versus link: its type and up to three values. Speech carries the speaker's
/// UID, the line's term and a parameter for the line.
/// </summary>
public class BlackboardMessage
{
	public BlackboardMessageType type;
	public int dataInt;
	public string dataString;
	public string extraDataString;

	public BlackboardMessage(BlackboardMessageType type, int dataInt = 0, string dataString = "", string extraDataString = "")
	{
		this.type = type;
		this.dataInt = dataInt;
		this.dataString = dataString ?? string.Empty;
		this.extraDataString = extraDataString ?? string.Empty;
	}

	// Reads the values that follow the type in a frame
	public BlackboardMessage(BlackboardMessageType type, BinaryReader reader) : this(type, reader.ReadInt32(), reader.ReadString(), reader.ReadString())
	{
	}

	public void Write(BinaryWriter writer)
	{
		writer.Write(dataInt);
		writer.Write(dataString);
		writer.Write(extraDataString);
	}
}
