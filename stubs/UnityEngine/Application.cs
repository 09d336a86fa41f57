// Stand-in for UnityEngine.Application, Screen, PlayerPrefs and Resources on a device-less console
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;

namespace UnityEngine
{
	public static class Application
	{
		// the last URL the game asked to open
		public static string OpenedURL;
		// the bundle version string set in the player settings
		public static string version = "1.0.0";
		public static int targetFrameRate = -1;
		// the servers are reached through this machine's network: an interface that is up, or loopback, where the stand-ins answer
		public static NetworkReachability internetReachability {
			get {
				return NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback)
					? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
			}
		}

		public static bool isPlaying { get { return true; } }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

		// a folder from PERSISTENT_DATA_PATH, or one in the temp folder
		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "persistent-data");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void OpenURL(string url) { OpenedURL = url; }
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static float dpi = 320f;
	}

	// kept in persistentDataPath/PlayerPrefs.txt, one "type<TAB>key<TAB>value" line a key (escaped), written on every Set
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_prefs;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		internal static void Load()
		{
			s_prefs = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath)) {
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string v = Uri.UnescapeDataString(p[2]);
				s_prefs[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : (object)v;
			}
		}

		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (var kv in Prefs) {
				string v = Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(kv.Value is int ? "i" : "s").Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(v)).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString());
		}

		static Dictionary<string, object> Prefs { get { if (s_prefs == null) Load(); return s_prefs; } }

		static T Get<T>(string key, T defaultValue) { object v; return Prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue; }
		static void Set(string key, object value) { Prefs[key] = value; Save(); }

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
	}

	// no art ships with the scripts: each path loads a blank placeholder of the asked type, the same one each time
	public static class Resources
	{
		internal static Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		// without a type the folder tells: textures under "Texture/", prefabs elsewhere
		public static Object Load(string path) { return Load(path, path.StartsWith("Texture/") ? typeof(Texture) : typeof(GameObject)); }

		public static Object Load(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			Object o;
			if (s_loaded.TryGetValue(key, out o) && o) return o;
			string name = Path.GetFileName(path);
			if (typeof(Component).IsAssignableFrom(type)) o = new GameObject(name, true).AddComponent(type);
			else if (type == typeof(GameObject)) o = new GameObject(name, true);
			else { o = (Object)Activator.CreateInstance(type, true); o.name = name; }
			return s_loaded[key] = o;
		}

		public static void UnloadUnusedAssets() { s_loaded.Clear(); }

		// forgets the asset, so the next Load of its path makes a new one
		public static void UnloadAsset(Object asset)
		{
			foreach (string key in new List<string>(s_loaded.Keys))
				if (ReferenceEquals(s_loaded[key], asset)) s_loaded.Remove(key);
		}
	}
}
