// Versus between two hosts on this machine: this one hosts, a second host process joins over
// loopback; both ready up in the lobby and play the point rush run to the podium.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class VersusTests : GameTest
{
	static void Run(params string[] commands)
	{
		foreach (string command in commands)
			Program.Run(command, TextWriter.Null);
	}

	// Runs both hosts a fifth of a second at a time until the condition holds
	static bool RunBothUntil(Process other, Func<bool> condition)
	{
		for (int i = 0; i < 300 && !condition(); i++)
		{
			other.StandardInput.WriteLine("wait 0.2");
			Run("wait 0.2");
		}
		return condition();
	}

	[Fact]
	public void TwoHostsJoinReadyUpAndPlayPointRushToThePodium()
	{
		MainScene.Build();
		Process other = null;
		try
		{
			Run("wait 8", "tap EnglishButton", "wait 2", "tap nextButton", "wait 2", "tap nextButton", "wait 2", "tap continueButton", "wait 3",
				"tap maleButton", "wait 3", "tap skisButton", "wait 8", "back", "back", "wait 2", "tap homeButton", "wait 1", "tap SureButton", "wait 10", "tap notNowButton", "back", "wait 3");
			// a game takes a token in hand; the other player starts from a copy of this save
			SaveGameManager.AddTokens(1);
			SaveGameManager.Save();
			string otherPath = m_dataPath + "-other";
			Directory.CreateDirectory(otherPath);
			foreach (string file in Directory.GetFiles(m_dataPath))
				File.Copy(file, Path.Combine(otherPath, Path.GetFileName(file)));

			Run("tap versus_Button", "wait 5", "tap hostButton", "wait 1");
			Assert.True(NetServer.Instance.IsHosting);

			ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"") { RedirectStandardInput = true, UseShellExecute = false };
			start.Environment["PERSISTENT_DATA_PATH"] = otherPath;
			other = Process.Start(start);
			// the other player puts off the rating prompt, finds this game on the network and joins it
			foreach (string command in new[] { "wait 8", "tap notNowButton", "wait 1", "tap versus_Button", "wait 5", "tap phoneButton" })
				other.StandardInput.WriteLine(command);

			// entering the lobby readies each player, and the lobby lists both
			ClientBlackboard blackboard = NetClient.Instance.ClientBlackboard;
			Assert.True(RunBothUntil(other, () => blackboard.Players.Count == 2 && blackboard.Players.All(p => p.state == BlackboardPlayer.State.Ready)));
			GUIScreen_HubVersus versus = GUIScreen.Get<GUIScreen_HubVersus>();
			Assert.NotEqual(0, versus.playerList.GetElementAt<GUIElement_HubNetLobbyPlayer>(1).PlayerUID);
			Assert.False(versus.goButton.IsDisabled);

			Run("tap goButton");
			Assert.True(RunBothUntil(other, () => GUIScreenManager.CurrentScreen is GUIScreen_Game && blackboard.Players.All(p => p.state == BlackboardPlayer.State.Playing)));
			Assert.True(RunBothUntil(other, () => GUIScreenManager.CurrentScreen is GUIScreen_GameNetPodium));
			Assert.Contains(blackboard.Players, p => p.placement == 1 && p.points >= ((Mission_Multiplayer)Mission.Instance).pointsToWin);
		}
		finally
		{
			if (other != null)
			{
				other.Kill();
				other.WaitForExit();
			}
			MainScene.Shutdown();
			if (Directory.Exists(m_dataPath + "-other"))
				Directory.Delete(m_dataPath + "-other", true);
		}
	}
}
