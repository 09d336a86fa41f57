using System;
using System.Collections;
using System.Globalization;

/// <summary>
/// Typed reads from JSON tables (numbers arrive boxed as double). A missing key gives 0, false,
/// "", an empty list or an empty table.
/// </summary>
public static class HashtableUtils
{
	public static string GetString(this Hashtable data, string key)
	{
		object value = data[key];
		return value != null ? value.ToString() : "";
	}

	/// <summary>
	/// A fraction is dropped toward zero.
	/// </summary>
	public static int GetInt(this Hashtable data, string key)
	{
		object value = data[key];
		return value != null ? (int)Convert.ToDouble(value, CultureInfo.InvariantCulture) : 0;
	}

	public static float GetFloat(this Hashtable data, string key)
	{
		object value = data[key];
		return value != null ? (float)Convert.ToDouble(value, CultureInfo.InvariantCulture) : 0f;
	}

	public static bool GetBool(this Hashtable data, string key)
	{
		object value = data[key];
		return value != null && Convert.ToBoolean(value, CultureInfo.InvariantCulture);
	}

	public static ArrayList GetArrayList(this Hashtable data, string key)
	{
		return data[key] as ArrayList ?? new ArrayList();
	}

	public static Hashtable GetHashtable(this Hashtable data, string key)
	{
		return data[key] as Hashtable ?? new Hashtable();
	}

	/// <summary>
	/// Enums are stored by name; a missing key gives the first value.
	/// </summary>
	public static T GetEnum<T>(this Hashtable data, string key) where T : struct
	{
		object value = data[key];
		return value != null ? (T)Enum.Parse(typeof(T), value.ToString()) : default(T);
	}

	/// <summary>
	/// Dates are stored as round-trip text, keeping their UTC or local kind.
	/// </summary>
	public static DateTime GetDate(this Hashtable data, string key)
	{
		object value = data[key];
		return value != null ? DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : DateTime.MinValue;
	}

	public static void SetDate(this Hashtable data, string key, DateTime date)
	{
		data[key] = date.ToString("o", CultureInfo.InvariantCulture);
	}
}
