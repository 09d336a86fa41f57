using UnityEngine;
using System.Collections;

public class OnlineNewsItem {
	private const string ScreenLinkProtocol = "screen://";
	private const string SupportLinkProtocol = "support://";
	private const string GiftLinkProtocol = "gift://";
	private const string ResourceImageProtocol = "res://";

	private string m_id;
	private string m_postedDate;
	private bool m_isPersonal;
	private string m_title;
	private string m_message;
	private string m_imageURL;
	private string m_imageResourceName;
	private string m_linkName;
	private string m_linkURL;
	private GUIScreen m_linkScreen;
	private string m_linkSupportTicketId;
	private string m_linkTransactionId;
	private string m_linkItemName;
	private int m_linkItemCount;
	private bool m_isGiftClaimed;
	private bool m_isValid;

	public OnlineNewsItem(Hashtable data) {
		m_id = HashtableUtils.GetString(data, "news_id");
		// Set first so every early return below leaves the item invalid; only the last line of the
		// constructor marks it valid.
		m_isValid = false;

		string appVer = HashtableUtils.GetString(data, "ver");
		// The version filter is a prefix match: a "ver" of "1.2" accepts app versions "1.2" and
		// "1.2.7". A missing or empty value accepts every version.
		if (!string.IsNullOrEmpty(appVer) && !AppInfo.Version.StartsWith(appVer)) {
			return;
		}

		string platform = HashtableUtils.GetString(data, "platform");
		if (!string.IsNullOrEmpty(platform) && platform != AppInfo.PlatformName) {
			return;
		}

		m_linkURL = HashtableUtils.GetString(data, "link_url");
		if (m_linkURL.StartsWith(ScreenLinkProtocol)) {
			string screenName = m_linkURL.Substring(ScreenLinkProtocol.Length);
			m_linkScreen = GUIScreen.Find(screenName);
			// A screen link naming a screen that GUIScreen.Find cannot resolve makes the whole
			// item invalid, unlike the other link kinds.
			if (!m_linkScreen) {
				return;
			}
			m_linkURL = null;
		}
		else if (m_linkURL.StartsWith(SupportLinkProtocol)) {
			m_linkSupportTicketId = m_linkURL.Substring(SupportLinkProtocol.Length);
			m_linkURL = null;
		}
		else if (m_linkURL.StartsWith(GiftLinkProtocol)) {
			string data2 = m_linkURL.Substring(GiftLinkProtocol.Length);
			string[] parts = data2.Split('/');
			if (parts.Length >= 3 && int.TryParse(parts[2], out m_linkItemCount) && m_linkItemCount > 0) {
				m_linkTransactionId = parts[0];
				m_linkItemName = parts[1];
				// Checks whether this transaction is already recorded in the save game, so an item
				// loaded after its gift was granted shows as claimed.
				m_isGiftClaimed = SaveGameManager.HasTransaction(m_linkTransactionId);
			}
			else {
				m_linkItemCount = 0;
			}
			m_linkURL = null;
		}

		m_isPersonal = HashtableUtils.GetBool(data, "is_personal");
		m_postedDate = HashtableUtils.GetDate(data, "posted_date").ToString("yyyy-MM-dd");
		m_title = HashtableUtils.GetString(data, "title");
		m_message = HashtableUtils.GetString(data, "message");
		m_imageURL = HashtableUtils.GetString(data, "image_url");
		if (m_imageURL.StartsWith(ResourceImageProtocol)) {
			m_imageResourceName = "Textures/" + m_imageURL.Substring(ResourceImageProtocol.Length);
			m_imageURL = null;
		}
		m_linkName = HashtableUtils.GetString(data, "link_name");

		m_isValid = true;
	}

	public string Id {
		get { return m_id; }
	}

	public bool IsValid {
		get { return m_isValid; }
	}

	public bool IsPersonal {
		get { return m_isPersonal; }
	}

	public string PostedDate {
		get { return m_postedDate; }
	}

	public string Title {
		get { return m_title; }
	}

	public string Message {
		get { return m_message; }
	}

	public string ImageURL {
		get { return m_imageURL; }
	}

	public string ImageResourceName {
		get { return m_imageResourceName; }
	}

	public string LinkName {
		get { return m_linkName; }
	}

	public bool IsLinkSupportTicket {
		get { return m_linkSupportTicketId != null; }
	}

	public bool IsLinkGift {
		get { return m_linkTransactionId != null; }
	}

	public bool IsGiftClaimed {
		get { return m_isGiftClaimed; }
	}

	/// <summary>
	/// Acts on the one link kind the constructor kept, checked in the order screen, support ticket,
	/// gift, URL. Only a plain URL yields a WWW request for the caller; every other kind, or no
	/// link, returns null. The gift branch grants the items each time it runs and marks the item
	/// claimed, without reading IsGiftClaimed itself.
	/// </summary>
	public WWW OpenLink() {
		if (m_linkScreen) {
			GUIScreenManager.PushScreen(m_linkScreen);
		}
		else if (m_linkSupportTicketId != null) {
			var screen = GUIScreen.Get<GUIScreen_HubSupport>();
			screen.ShowForTicket(m_linkSupportTicketId, m_title);
		}
		else if (m_linkTransactionId != null) {
			ProcessGift(m_linkTransactionId, m_linkItemName, m_linkItemCount);
			m_isGiftClaimed = true;
		}
		else if (m_linkURL != null) {
			return new WWW(m_linkURL);
		}
		return null;
	}

	// ---------------------------------------------------------
	// Private
	// ---------------------------------------------------------

	// Process gift item
	private static void ProcessGift(string transactionId, string itemName, int itemCount) {
		// The names "coins" and "tokens" go to the currency adders, and any other name is passed
		// to BuyItem with its count. Each call carries the transaction id, the same id
		// HasTransaction checks in the constructor.
		if (itemName == "coins") {
			SaveGameManager.AddCoins(itemCount, transactionId);
		}
		else if (itemName == "tokens") {
			SaveGameManager.AddTokens(itemCount, transactionId);
		}
		else {
			SaveGameManager.BuyItem(0, itemName, itemCount, transactionId);
		}
	}
}
