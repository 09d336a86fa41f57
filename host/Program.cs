// The start: plays Unity's part for the game's scripts. It builds what the main scene held, runs
// frames and takes typed commands as taps.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		MainScene.Build();
		EngineLoop.Frame();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!Run(line, Console.Out))
			{
				break;
			}
		}
		MainScene.Shutdown();
	}

	// Carries out one typed command; false on quit
	public static bool Run(string line, TextWriter output)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return true;
		}
		switch (words[0])
		{
		case "wait":
			EngineLoop.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
			break;
		case "tap":
			GameObject tapped = FindActive(words[1], words.Length > 2 ? int.Parse(words[2]) : 0);
			if (tapped)
			{
				UICamera.Tap(tapped);
				EngineLoop.Frame();
			}
			else
			{
				output.WriteLine("nothing active is named " + words[1]);
			}
			break;
		case "hold":
		case "release":
			// a touch on no widget (the game's own), held down over frames until release
			UICamera.Press(null, words[0] == "hold");
			EngineLoop.Frame();
			break;
		case "swipe":
			// a touch on no widget dragged a third of the screen's height that way
			Vector2 centre = new Vector2(Screen.width, Screen.height) / 2f;
			Vector2 way = words.Length < 2 ? Vector2.zero : words[1] == "left" ? -Vector2.right : words[1] == "right" ? Vector2.right : words[1] == "up" ? Vector2.up : words[1] == "down" ? -Vector2.up : Vector2.zero;
			if (way == Vector2.zero)
			{
				output.WriteLine("swipe left, right, up or down");
				break;
			}
			UICamera.Drag(null, centre, centre + way * Screen.height / 3f);
			EngineLoop.Frame();
			break;
		case "back":
			// Android's back key
			Input.pressedThisFrame.Add("escape");
			EngineLoop.Frame();
			Input.pressedThisFrame.Clear();
			break;
		case "type":
			GameObject typed = FindActive(words[1]);
			UIInput input = typed ? typed.GetComponent<UIInput>() : null;
			if (input)
			{
				// the typed text replaces the field's; erasing it is a change too
				if (input.value != "")
				{
					input.value = "";
					EventDelegate.Execute(input.onChange);
				}
				input.Type(words.Length > 2 ? words[2] : "");
				EngineLoop.Frame();
			}
			else
			{
				output.WriteLine("no active input is named " + words[1]);
			}
			break;
		case "screen":
			PrintScreen(output);
			break;
		case "quit":
			return false;
		default:
			output.WriteLine("commands: wait SECONDS, tap NAME [N], hold, release, swipe left|right|up|down, back, type NAME TEXT, screen, quit");
			break;
		}
		return true;
	}

	// The active object of that name, or of that path from a parent ("parent/name"): the nth of them in the order made
	// (from 1), or with no n the last one made
	static GameObject FindActive(string path, int n = 0)
	{
		string[] names = path.Split('/');
		GameObject[] found = EngineLoop.AllGameObjects.Where(g => g.activeInHierarchy && !UnderHidden(g.transform) && IsAt(g.transform, names, names.Length - 1)).ToArray();
		return n > 0 ? found.ElementAtOrDefault(n - 1) : found.LastOrDefault();
	}

	// Under a transition hidden or moving off to its hidden place: neither shown nor tapped
	static bool UnderHidden(Transform t)
	{
		return t && ((t.GetComponent<GUITransition>() && !t.GetComponent<GUITransition>().IsShowing) || UnderHidden(t.parent));
	}

	static bool IsAt(Transform t, string[] names, int i)
	{
		return t && t.name == names[i] && (i == 0 || IsAt(t.parent, names, i - 1));
	}

	// The open screens and the text of every visible label
	public static void PrintScreen(TextWriter output)
	{
		GUIScreen[] screens = EngineLoop.AllGameObjects.Select(g => g.GetComponent<GUIScreen>()).Where(s => s && GUIScreenManager.IsScreenInStack(s)).ToArray();
		output.WriteLine("screens: " + string.Join(", ", screens.Select(s => s.name + (s == GUIScreenManager.CurrentScreen ? " (current)" : ""))));
		foreach (GameObject g in EngineLoop.AllGameObjects)
		{
			UILabel label = g.GetComponent<UILabel>();
			if (label && label.enabled && g.activeInHierarchy && !UnderHidden(g.transform) && label.alpha > 0f && !string.IsNullOrEmpty(label.text))
			{
				output.WriteLine("  " + g.name + ": " + label.text);
			}
		}
	}
}
