using System;
using System.Collections;

// --------------------------------------------------------------
// Task to upload the save game
// --------------------------------------------------------------
public class OnlineTask_UploadSaveGame : OnlineTask {
	// Internal data
	private string m_token;

	// Constructor: the token of the server copy this save was based on
	public OnlineTask_UploadSaveGame(string token) {
		m_token = token;
	}

	// Synchronous properties
	// After success, the token of the uploaded copy.
	public string Token { get { return m_token; } }

	public override OnlineTaskPriority Priority {
		get { return OnlineTaskPriority.UploadSaveGame; }
	}

	public override string Url {
		get { return "/savegame/save"; }
	}

	protected override Hashtable GetPostData() {
		// The bytes last written to disk, as base64 text. A stale token makes the server answer
		// DataConflict.
		var postData = new Hashtable();
		postData["token"] = m_token;
		postData["savegame"] = Convert.ToBase64String(SaveGameManager.CurrentSaveGame.CompressedBytes);
		return postData;
	}

	protected override void DoHandleRequestSuccess() {
		if (ResponseHeaders == null || !ResponseHeaders.ContainsKey("x-game-save-token")) {
			Abort(OnlineClient.Result.UnexpectedResponse);
			return;
		}
		m_token = ResponseHeaders["x-game-save-token"];
		Finish();
	}

	// Debug string
	public override string ToString() {
		return base.ToString() + " - " + m_token;
	}
}
