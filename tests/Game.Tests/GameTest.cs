// Shared setup for the game's tests: the engine stand-in is static, so tests run one at a time,
// each in a fresh persistent-data folder and an empty scene.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	readonly string m_oldPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
	protected readonly string m_dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", m_dataPath);
		EngineLoop.Reset();
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", m_oldPath);
		Directory.Delete(m_dataPath, true);
	}

	// A first start's intro: the language, the tutorial pages, costume and equipment, then the first run,
	// left from its pause screen (the first back hides the booster bar) for the hub
	protected static readonly string[] Intro = { "wait 8", "tap EnglishButton", "wait 2", "tap nextButton", "wait 2", "tap nextButton", "wait 2", "tap continueButton", "wait 3",
		"tap maleButton", "wait 3", "tap skisButton", "wait 8", "back", "back", "wait 2", "tap homeButton", "wait 1", "tap SureButton", "wait 10" };

	// Carries out the host's commands; what they printed
	protected static string Play(params string[] commands)
	{
		StringWriter output = new StringWriter();
		foreach (string command in commands)
			Program.Run(command, output);
		return output.ToString();
	}

	// A component on an inactive object, so the scene's values can be set before Awake and OnEnable
	protected static T Make<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	// Plays the scene's part for a private [SerializeField]
	protected static void SetField(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	// The save game as SaveGameManager's Awake loads it from disk
	protected static SaveGameManager LoadSaveGame()
	{
		return new GameObject("SaveGameManager").AddComponent<SaveGameManager>();
	}

	protected string SaveGamePath { get { return Path.Combine(m_dataPath, "default.savegame"); } }
}
