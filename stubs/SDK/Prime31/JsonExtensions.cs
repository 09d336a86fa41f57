// Stands in for Prime31's JsonExtensions: JSON text to Dictionary<string, object> and List<object>, whole numbers as int.
using System.Collections.Generic;

namespace Prime31
{
	public static class JsonExtensions
	{
		public static Dictionary<string, object> dictionaryFromJson(this string json)
		{
			return MiniJSON.decode(json, false) as Dictionary<string, object>;
		}

		public static List<object> listFromJson(this string json)
		{
			return MiniJSON.decode(json, false) as List<object>;
		}
	}
}
