/*
 * Holds an IP address; setting IP also writes its string form to the label.
 */
using System.Net;
using UnityEngine;

public class GUIElement_NetAddress : GUIElement_Base
{
	public IPAddress IP
	{
		get
		{
			return m_addr;
		}
		set
		{
			m_addr = value;
			addressLabel.text = m_addr.ToString();
		}
	}

	public UILabel addressLabel;

	private IPAddress m_addr;
}
