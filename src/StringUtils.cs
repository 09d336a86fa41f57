using System.Text;

public static class StringUtils
{
	private static StringBuilder s_builder = new StringBuilder();

	/// <summary>
	/// Joins the parts through one shared builder.
	/// </summary>
	public static string Concat(params string[] parts)
	{
		s_builder.Length = 0;
		for (int i = 0; i < parts.Length; i++)
		{
			s_builder.Append(parts[i]);
		}
		return s_builder.ToString();
	}
}
