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
