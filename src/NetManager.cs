using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

/// <summary>
/// What the versus client and server share: this device's player UID, the ports, the framed TCP
/// link and the popup texts for a lost link.
/// </summary>
public class NetManager : Singleton<NetManager>
{
	/// <summary>
	/// One TCP link carrying frames (a length, then that many bytes: a BlackboardMessageType and its
	/// values). Connecting, reading and writing run on background threads; the main thread queues
	/// frames to send and takes received ones without blocking.
	/// </summary>
	public class Connection
	{
		// The UID of the player at the other end, once they have said hello
		public int uid;

		private TcpClient m_tcp;
		private volatile bool m_isOpen;
		private volatile bool m_isClosed;
		private ConcurrentQueue<byte[]> m_received = new ConcurrentQueue<byte[]>();
		private BlockingCollection<byte[]> m_outgoing = new BlockingCollection<byte[]>();

		// Connects to address in the background; frames sent meanwhile wait in the queue
		public Connection(string address, int port)
		{
			m_tcp = new TcpClient();
			Start(address, port);
		}

		// A link the server has accepted
		public Connection(TcpClient tcp)
		{
			m_tcp = tcp;
			Start(null, 0);
		}

		// Closed here, or gone at the far end, or never connected
		public bool IsClosed
		{
			get { return m_isClosed; }
		}

		public void Send(BlackboardMessageType type, Action<BinaryWriter> writeValues)
		{
			if (m_outgoing.IsAddingCompleted)
			{
				return;
			}
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write((byte)type);
			writeValues(writer);
			m_outgoing.Add(stream.ToArray());
		}

		public void Send(BlackboardMessage message)
		{
			Send(message.type, message.Write);
		}

		// The next whole frame received, or null
		public BinaryReader Receive()
		{
			byte[] frame;
			return m_received.TryDequeue(out frame) ? new BinaryReader(new MemoryStream(frame)) : null;
		}

		// What is already queued is still sent, then the socket closes
		public void Close()
		{
			m_isClosed = true;
			m_outgoing.CompleteAdding();
			if (!m_isOpen)
			{
				m_tcp.Close();
			}
		}

		private void Start(string address, int port)
		{
			RunInBackground(() =>
			{
				if (address != null)
				{
					m_tcp.Connect(address, port);
				}
				m_tcp.NoDelay = true;
				NetworkStream stream = m_tcp.GetStream();
				m_isOpen = true;
				RunInBackground(() => Write(stream), m_tcp.Close);

				BinaryReader reader = new BinaryReader(stream);
				while (true)
				{
					int length = reader.ReadInt32();
					byte[] frame = reader.ReadBytes(length);
					if (frame.Length < length)
					{
						break;
					}
					m_received.Enqueue(frame);
				}
			}, () =>
			{
				m_isClosed = true;
				m_tcp.Close();
			});
		}

		// Ends once Close has been called and the queue is empty
		private void Write(NetworkStream stream)
		{
			BinaryWriter writer = new BinaryWriter(stream);
			foreach (byte[] frame in m_outgoing.GetConsumingEnumerable())
			{
				writer.Write(frame.Length);
				writer.Write(frame);
			}
		}
	}

	// TCP port of the game link; discovery asks on the next port, over UDP
	public int port = 52710;

	public int DiscoveryPort
	{
		get { return port + 1; }
	}

	public int LocalPlayerUID { get; private set; }

	/// <summary>
	/// Runs body on a background thread, then finished; a socket closed under it ends it early.
	/// </summary>
	public static void RunInBackground(Action body, Action finished = null)
	{
		Thread thread = new Thread(() =>
		{
			try
			{
				body();
			}
			catch (Exception)
			{
			}
			if (finished != null)
			{
				finished();
			}
		});
		thread.IsBackground = true;
		thread.Start();
	}

	/// <summary>
	/// Terms for the popup shown when a link ends for this reason.
	/// </summary>
	public static void GetNetPopupStrings(NetDisconnectReason reason, out string title, out string message)
	{
		title = "MP_DISCONNECTED_TITLE";
		message = "MP_DISCONNECTED_" + reason.ToString().ToUpperInvariant();
	}

	/// <summary>
	/// The WiFi network this device is on, or empty when it is on none. There is no WiFi API on
	/// this platform, so the name of the wireless interface that is up stands for the network's.
	/// </summary>
	public static string GetWiFiSSID()
	{
		foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
		{
			if (networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 && networkInterface.OperationalStatus == OperationalStatus.Up)
			{
				return networkInterface.Name;
			}
		}
		return string.Empty;
	}

	protected override void Awake()
	{
		base.Awake();
		// New each run and never 0, which marks an empty lobby slot. System.Random, as Unity's
		// generator starts from the same seed on every device.
		LocalPlayerUID = new System.Random().Next(1, int.MaxValue);
	}
}
