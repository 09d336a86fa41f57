/*
 * Runs the launch sequence. Awake sets time scale, frame rate and physics step; OnOpening starts
 * the Process coroutine, which plays the launcher scene and hides both logos on timers. It then
 * checks once per frame for online login, account linking and save download, for at most
 * onlineLoginMaxDelay seconds. Managers are loaded and the title load screen is set however the
 * online steps end.
 */
#define LOCAL_DEBUG

using System.Collections;
using UnityEngine;

public class GUIScreen_Launcher : GUIScreen
{
	public const int DefaultFramesPerSecond = 60;
	/// <summary>
	/// About 1/30 of a second, so physics steps roughly 30 times per second while rendering targets
	/// 60.
	/// </summary>
	public const float DefaultFixedTimeStep = 0.033333335f;
	public GUITransition[] transitions;
	public LauncherScene scene;
	public GameObject logo;
	public GameObject logoValdedor;
	public float logoDisableTime = 1.8f;
	
	// Maximum time to wait for login and synchronisation (in seconds).
	public float onlineLoginMaxDelay;
	
	protected override void Awake()
	{
		base.Awake();
		
		Time.timeScale = 1.0f;
		
		// 2x antialiasing is set only when dpi is below 320 and height below 1200 pixels.
		if (Screen.dpi < 320 && Screen.height < 1200)
		{
			QualitySettings.antiAliasing = 2;
		}
		
		Application.targetFrameRate = DefaultFramesPerSecond;
		Time.fixedDeltaTime = DefaultFixedTimeStep;
	}
	
	private void DisableLogo()
	{
		logo.SetActive(false);
		// The second logo hides 0.3 s after the first, so logoDisableTime + 0.3 seconds after
		// Process starts.
		Invoke("DisableLogoValdedor", 0.3f);
	}
	
	private void DisableLogoValdedor()
	{
		logoValdedor.SetActive(false);
	}
	
	public override void OnOpening()
	{
		base.OnOpening();

		scene.gameObject.SetActive(false);
		StartCoroutine(Process());
	}
	
	public override void OnClosing()
	{
		base.OnClosing();
	}
	
	public override void OnClosed()
	{
		base.OnClosed();
	}

	private IEnumerator Process()
	{
		OnlineManager.Instance.Init();
		scene.gameObject.SetActive(true);
		Invoke("DisableLogo", logoDisableTime);

		while (!scene.IsDone)
		{
			yield return 0;
		}
		
		scene.gameObject.SetActive(false);
		
		LocalLog("Waiting for login and synchronise");

		// Wait for a login and synchronize.
		float loginStartTime = Time.realtimeSinceStartup;	
		// Real time is unaffected by timeScale. With onlineLoginMaxDelay at 0 or less, the loop is
		// skipped and loading starts at once.
		while (Time.realtimeSinceStartup - loginStartTime < onlineLoginMaxDelay)
		{
			yield return 0;
			
			if (OnlineManager.Instance.IsLoggingIn || OnlineManager.Instance.LastLoginError == OnlineClient.Result.InProgress)
			{
				// Waiting on login to complete.
				continue;
			}
			else if (!OnlineManager.Instance.IsLoggedIn)
			{
				LocalLog("Failed to login: {0}", OnlineManager.Instance.LastLoginError.ToString());
				break;
			}

			LocalLog("Finished logging in");
			
			bool isProcessingAccount = false;
			foreach (OnlineAccount account in OnlineAccount.Instances)
			{
				if (account.IsProcessing)
				{
					isProcessingAccount = true;
				}
			}
			if (isProcessingAccount)
			{
				continue;
			}

			LocalLog("Finished linking accounts");				
						
			// Wait for save game to download and then process it.
			OnlineTask_DownloadSaveGame downloadSaveGameTask = OnlineManager.Instance.FindTask<OnlineTask_DownloadSaveGame>();
			if (downloadSaveGameTask != null)
			{					
				// An id conflict ends the wait so the title screen can resolve it. Without one, a
				// download task that is still found keeps the loop waiting.
				if (downloadSaveGameTask.HasIdConflict == true)
				{
					LocalLog("Save game has id conflict, continuing so title can resolve it");
				}
				else
				{
					continue;
				}
			}
			
			LocalLog("Finished save game download");
			break;
		}

		// Reached on timeout, login failure or success alike.
		Singleton<RankManager>.Instance.Load();
		ItemManager.Instance.Load(false);
		ItemManager.Instance.LoadProductList();
		Singleton<MissionManager>.Instance.Load();

		GUIScreenManager.SetScreen<GUIScreen_TitleLoad>();
		
		MainCamera.Instance.IsDrawingEnabled = true;
		MainCamera.Instance.IsAudioListenerEnabled = true;
	}
	
	[System.Diagnostics.Conditional("LOCAL_DEBUG")]
	private static void LocalLog(string format, params object[] args)
	{
	}	
}
