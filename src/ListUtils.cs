using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Helpers for lists and arrays; the FindBy methods also work as extensions.
/// </summary>
public static class ListUtils
{
	/// <summary>
	/// The first element whose runtime type is exactly the given type, or null.
	/// </summary>
	public static T FindByType<T>(this List<T> list, Type type) where T : class
	{
		return list.Find(e => e.GetType() == type);
	}

	public static T FindByName<T>(this List<T> list, string name) where T : UnityEngine.Object
	{
		return list.Find(e => e.name == name);
	}

	public static void ForEach<T>(IEnumerable<T> items, Action<T> action)
	{
		foreach (T item in items)
		{
			action(item);
		}
	}

	/// <summary>
	/// The first matching element, or the default (null) when none matches.
	/// </summary>
	public static T Find<T>(IEnumerable<T> items, Predicate<T> match)
	{
		foreach (T item in items)
		{
			if (match(item))
			{
				return item;
			}
		}
		return default(T);
	}

	public static bool Contains<T>(IEnumerable<T> items, T value)
	{
		foreach (T item in items)
		{
			if (EqualityComparer<T>.Default.Equals(item, value))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Fisher-Yates shuffle in place.
	/// </summary>
	public static void Shuffle<T>(IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			T temp = list[i];
			list[i] = list[j];
			list[j] = temp;
		}
	}

	/// <summary>
	/// Adds each item the list does not already hold.
	/// </summary>
	public static void AddRangeUnique<T>(List<T> list, IEnumerable<T> items)
	{
		foreach (T item in items)
		{
			if (!list.Contains(item))
			{
				list.Add(item);
			}
		}
	}

	/// <summary>
	/// Removes every matching element in one in-place pass, calling match once per element.
	/// Returns the number removed.
	/// </summary>
	public static int RemoveAllNoAlloc<T>(List<T> list, Predicate<T> match)
	{
		int kept = 0;
		for (int i = 0; i < list.Count; i++)
		{
			T item = list[i];
			if (!match(item))
			{
				list[kept++] = item;
			}
		}
		int removed = list.Count - kept;
		list.RemoveRange(kept, removed);
		return removed;
	}
}
