/*
 * One player slot in a network lobby. It resets to empty when enabled and shows the main panel
 * once UpdateColours receives a blackboard player. It then styles the name as local, connected
 * remote or disconnected. The UID and name setters refresh the label, and UpdatePingState toggles
 * a ping warning on its own.
 */
using UnityEngine;

public class GUIElement_HubNetLobbyPlayer : GUIElement_Base
{	
	public GameObject 		emptyPanel;
	public GameObject 		mainPanel;
	public UILabel 			nameLabel;
	public GUILabelTheme 	localNameLabelTheme;
	public GUILabelTheme 	remoteNameLabelTheme;
	public GUILabelTheme 	disconnectedNameLabelTheme;
	public UISprite 		avatarSprite;
	public GUIButton 		button;
	public GameObject 		waitingObject;
	public GameObject 		pingWarningRoot;
	
	private int 			m_playerUID;
	private string 			m_playerName;
	
	/// <summary>
	/// Speech bubble looked up on the same object in Awake; it may be absent, so uses are guarded.
	/// </summary>
	private GUISpeechBubble m_speechBubble;
	
	//----------------------------------------------
	// Properties
	//----------------------------------------------
	
	public int PlayerUID
	{
		get { return m_playerUID; }
		set { m_playerUID = value; UpdateNameLabel(); }
	}
	
	public string PlayerName
	{
		get { return m_playerName; }
		set { m_playerName = value; UpdateNameLabel(); }
	}
	
	public bool IsWaiting
	{
		get { return waitingObject.activeSelf; }
		set { waitingObject.SetActive(value); }
	}
	
	public bool	IsLocalPlayer
	{
		// Compares the stored UID with NetManager's local UID. After OnEnable the stored UID is 0,
		// which matches only if the local UID is also 0.
		get { return (m_playerUID == NetManager.Instance.LocalPlayerUID); }
	}
	
	//----------------------------------------------
	// Methods
	//----------------------------------------------

	void OnEnable()
	{
		// Every enable clears the identity and shows the empty panel. The label text itself stays
		// as it was until a setter runs.
		m_playerUID = 0;
		m_playerName = string.Empty;
		
		emptyPanel.SetActive(true);
		mainPanel.SetActive(false);
		
		if (m_speechBubble)
		{
			m_speechBubble.HideSpeech(false);
		}
	}
	
	//----------------------------------------------
	
	void OnDisable()
	{
	}
	
	//----------------------------------------------
	
	void	Awake()
	{
		m_speechBubble = GetComponent<GUISpeechBubble>();
		// The ping warning starts hidden until UpdatePingState reports a state other than Low.
		pingWarningRoot.SetActive(false);
	}
	
	//----------------------------------------------
	
	public void UpdatePingState(BlackboardPlayer player)
	{
		// A null player hides the warning; any ping state other than Low shows it.
		pingWarningRoot.SetActive(player != null && player.pingState != BlackboardPlayer.PingState.Low);
	}
	
	//----------------------------------------------

	public void	UpdateColours(BlackboardPlayer blackboardPlayer)
	{
		if (blackboardPlayer == null)
		{
			emptyPanel.SetActive(true);
			mainPanel.SetActive(false);
		}
		else
		{
			emptyPanel.SetActive(false);
			mainPanel.SetActive(true);

			bool isConnected = (blackboardPlayer.connectionState == BlackboardPlayer.ConnectionState.Connected);

			// The local player's theme applies whatever the connection state; remote players are
			// themed by whether they are connected.
			if (IsLocalPlayer == true)
			{
				nameLabel.ApplyTheme(localNameLabelTheme);
			}
			else
			{
				if (isConnected == true)
				{
					nameLabel.ApplyTheme(remoteNameLabelTheme);
				}
				else
				{
					nameLabel.ApplyTheme(disconnectedNameLabelTheme);
				}
			}
		}
	}
	
	//----------------------------------------------
	
	void	UpdateNameLabel()
	{
		nameLabel.text = m_playerName;
	}
}
