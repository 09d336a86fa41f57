// Stands in for UnityEngine.WWW: reads files from disk and fetches http(s) URLs, at once, on first use.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public class WWW : IDisposable
	{
		private static readonly HttpClient s_client = new HttpClient();

		private readonly string m_url;
		private bool m_loaded;
		private byte[] m_bytes = new byte[0];
		private string m_error;

		public WWW(string url) { m_url = url; }

		public bool isDone { get { Load(); return true; } }
		public byte[] bytes { get { Load(); return m_bytes; } }
		public int size { get { Load(); return m_bytes.Length; } }
		public string error { get { Load(); return m_error; } }
		public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }

		// file:// and jar:file:// URLs and plain paths come from disk; http(s) URLs from the network.
		private void Load()
		{
			if (m_loaded) return;
			m_loaded = true;
			try
			{
				if (m_url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || m_url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
					m_bytes = s_client.GetByteArrayAsync(m_url).GetAwaiter().GetResult();
				else if (m_url.StartsWith("jar:file://"))
					// an entry of the package ("jar:file://package!/entry"): here the package is a folder
					m_bytes = File.ReadAllBytes(m_url.Substring("jar:file://".Length).Replace("!/", "/"));
				else
					m_bytes = File.ReadAllBytes(m_url.StartsWith("file://") ? new Uri(m_url).LocalPath : m_url);
			}
			catch (Exception e)
			{
				m_error = e.Message;
			}
		}

		public void Dispose() { m_bytes = new byte[0]; }
	}
}
