// Stands in for the MiniJSON coder that ships with Prime31's plugins: JSON text to and from Hashtable/ArrayList or Dictionary/List.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Converts between JSON text and .NET collections. Encoding: jsonEncode walks the value
/// recursively into a StringBuilder and returns false on a type it cannot write. Decoding: decode
/// runs a recursive-descent Parser over the text, and gives null when parsing throws or text
/// remains after the value. The asHashtables flag picks the result types: true gives Hashtable and
/// ArrayList with every number a double, and false gives Dictionary and List with whole numbers as
/// int or long. The extension methods wrap these two entry points.
/// </summary>
public static class MiniJSON
{
	// Appends value as JSON; false when it holds something JSON cannot say
	public static bool jsonEncode(object value, StringBuilder builder)
	{
		if (value == null || value is bool)
			builder.Append(value == null ? "null" : (bool)value ? "true" : "false");
		else if (value is string || value is char)
			writeString(value.ToString(), builder);
		else if (value is IDictionary)
		{
			builder.Append('{');
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				writeString(entry.Key.ToString(), builder);
				builder.Append(':');
				if (!jsonEncode(entry.Value, builder))
					return false;
				builder.Append(',');
			}
			closeWith('}', builder);
		}
		else if (value is IList)
		{
			builder.Append('[');
			foreach (object item in (IList)value)
			{
				if (!jsonEncode(item, builder))
					return false;
				builder.Append(',');
			}
			closeWith(']', builder);
		}
		else if (value is float || value is double)
			builder.Append(((IFormattable)value).ToString("R", CultureInfo.InvariantCulture));
		else if (Convert.GetTypeCode(value) >= TypeCode.SByte && Convert.GetTypeCode(value) <= TypeCode.Decimal)
			builder.Append(Convert.ToDecimal(value).ToString(CultureInfo.InvariantCulture));
		else
			return false;
		return true;
	}

	// Ends a list in place of its last comma
	static void closeWith(char close, StringBuilder builder)
	{
		if (builder[builder.Length - 1] == ',')
			builder.Length--;
		builder.Append(close);
	}

	static void writeString(string s, StringBuilder builder)
	{
		builder.Append('"');
		foreach (char c in s)
		{
			switch (c)
			{
				case '"': builder.Append("\\\""); break;
				case '\\': builder.Append("\\\\"); break;
				case '\b': builder.Append("\\b"); break;
				case '\f': builder.Append("\\f"); break;
				case '\n': builder.Append("\\n"); break;
				case '\r': builder.Append("\\r"); break;
				case '\t': builder.Append("\\t"); break;
				default:
					if (c < ' ')
						builder.Append("\\u").Append(((int)c).ToString("x4"));
					else
						builder.Append(c);
					break;
			}
		}
		builder.Append('"');
	}

	// Reads JSON text; null when it is not valid JSON. Objects and arrays come back as Hashtable and ArrayList
	// with every number a double, or else as Dictionary<string, object> and List<object> with whole numbers as int (or long)
	internal static object decode(string json, bool asHashtables)
	{
		if (json == null)
			return null;
		Parser parser = new Parser { text = json, hashtables = asHashtables };
		try
		{
			object value = parser.readValue();
			parser.skipSpace();
			return parser.index == json.Length ? value : null;
		}
		catch (Exception)
		{
			return null;
		}
	}

	class Parser
	{
		public string text;
		public bool hashtables;
		public int index;

		public void skipSpace()
		{
			while (index < text.Length && char.IsWhiteSpace(text[index]))
				index++;
		}

		void expect(char c)
		{
			skipSpace();
			if (text[index++] != c)
				throw new FormatException();
		}

		bool next(char c)
		{
			skipSpace();
			if (text[index] != c)
				return false;
			index++;
			return true;
		}

		bool word(string w)
		{
			if (string.CompareOrdinal(text, index, w, 0, w.Length) != 0)
				return false;
			index += w.Length;
			return true;
		}

		public object readValue()
		{
			skipSpace();
			char c = text[index];
			if (c == '{')
				return readObject();
			if (c == '[')
				return readArray();
			if (c == '"')
				return readString();
			if (word("true"))
				return true;
			if (word("false"))
				return false;
			if (word("null"))
				return null;
			return readNumber();
		}

		object readObject()
		{
			IDictionary obj = hashtables ? (IDictionary)new Hashtable() : new Dictionary<string, object>();
			index++;
			if (next('}'))
				return obj;
			do
			{
				skipSpace();
				string key = readString();
				expect(':');
				obj[key] = readValue();
			}
			while (next(','));
			expect('}');
			return obj;
		}

		object readArray()
		{
			IList list = hashtables ? (IList)new ArrayList() : new List<object>();
			index++;
			if (next(']'))
				return list;
			do
				list.Add(readValue());
			while (next(','));
			expect(']');
			return list;
		}

		string readString()
		{
			if (text[index++] != '"')
				throw new FormatException();
			StringBuilder s = new StringBuilder();
			while (true)
			{
				char c = text[index++];
				if (c == '"')
					return s.ToString();
				if (c != '\\')
				{
					s.Append(c);
					continue;
				}
				c = text[index++];
				switch (c)
				{
					case 'b': s.Append('\b'); break;
					case 'f': s.Append('\f'); break;
					case 'n': s.Append('\n'); break;
					case 'r': s.Append('\r'); break;
					case 't': s.Append('\t'); break;
					case 'u':
						s.Append((char)int.Parse(text.Substring(index, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
						index += 4;
						break;
					default: s.Append(c); break;
				}
			}
		}

		object readNumber()
		{
			int start = index;
			while (index < text.Length && "+-0123456789.eE".IndexOf(text[index]) >= 0)
				index++;
			string number = text.Substring(start, index - start);
			if (!hashtables && number.IndexOfAny(new[] { '.', 'e', 'E' }) < 0)
			{
				int i;
				long l;
				if (int.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out i))
					return i;
				if (long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
					return l;
			}
			return double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture);
		}
	}
}

// The string and Hashtable extensions that come with MiniJSON
public static class MiniJsonExtensions
{
	public static Hashtable hashtableFromJson(this string json)
	{
		return MiniJSON.decode(json, true) as Hashtable;
	}

	public static ArrayList arrayListFromJson(this string json)
	{
		return MiniJSON.decode(json, true) as ArrayList;
	}

	// Null when the table holds something JSON cannot say
	public static string toJson(this Hashtable obj)
	{
		StringBuilder builder = new StringBuilder();
		return MiniJSON.jsonEncode(obj, builder) ? builder.ToString() : null;
	}
}
