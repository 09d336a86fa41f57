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
	// Runs both hosts a fifth of a second at a time until the condition holds
	static bool RunBothUntil(Process other, Func<bool> condition)
	{
		for (int i = 0; i < 300 && !condition(); i++)
		{
			other.StandardInput.WriteLine("wait 0.2");
			Play("wait 0.2");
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
			Play(Intro);
			Play("tap notNowButton", "back", "wait 3");
			// a game takes a token in hand; the other player starts from a copy of this save
			SaveGameManager.AddTokens(1);
			SaveGameManager.Save();
			string otherPath = m_dataPath + "-other";
			Directory.CreateDirectory(otherPath);
			foreach (string file in Directory.GetFiles(m_dataPath))
				File.Copy(file, Path.Combine(otherPath, Path.GetFileName(file)));

			// the mission arrows wait for a lobby, the help's website and Wi-Fi for the help
			string main = Play("tap versus_Button", "wait 5", "tap missionLeftButton", "tap helpShowWebsiteButton");
			Assert.Contains("nothing active is named missionLeftButton", main);
			Assert.Contains("nothing active is named helpShowWebsiteButton", main);
			Assert.Contains("wifiSsidLabel:", Play("tap helpButton", "wait 3", "screen"));
			Assert.DoesNotContain("wifiSsidLabel:", Play("back", "wait 3", "screen"));
			Play("tap hostButton", "wait 1");
			Assert.True(NetServer.Instance.IsHosting);
			// alone, Go says why the game can't start
			Assert.Contains("goButtonMessageLabel: Waiting for more players", Play("tap goButton", "screen"));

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

			Play("tap goButton");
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
