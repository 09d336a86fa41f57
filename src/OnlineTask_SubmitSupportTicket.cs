using System.Collections;

// --------------------------------------------------------------
// Task to submit a support ticket
// --------------------------------------------------------------
public class OnlineTask_SubmitSupportTicket : OnlineTask {
	// Internal data
	private string m_ticketId;
	private string m_category;
	private string m_body;

	// Constructor
	public OnlineTask_SubmitSupportTicket(string ticketId, string category, string body) {
		m_ticketId = ticketId;
		m_category = category;
		m_body = body;
	}

	public override OnlineTaskPriority Priority {
		get { return OnlineTaskPriority.SubmitSupportTicket; }
	}

	public override string Url {
		get { return "/support/submit"; }
	}

	protected override Hashtable GetPostData() {
		var postData = new Hashtable();
		// An empty ticket id starts a new ticket; otherwise the message is added to that ticket.
		postData["ticket_id"] = m_ticketId;
		postData["category"] = m_category;
		postData["body"] = m_body;
		return postData;
	}

	// Debug string
	public override string ToString() {
		return base.ToString() + " - " + m_ticketId + ", " + m_category;
	}
}
