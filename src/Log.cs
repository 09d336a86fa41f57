/*
 * Logs a warning to the Unity console, formatting only when arguments are given.
 */
using UnityEngine;

public static class Log
{
	public static void Warning(string format, params object[] args)
	{
		// With no arguments the text is logged as is, so braces need no escaping.
		Debug.LogWarning(args.Length > 0 ? string.Format(format, args) : format);
	}
}
