// Stands in for Unity's engine: the application, logging, prefs, screen, input, device info, WWW and Android's Java bridge.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	/// <summary>
	/// Application, logging, prefs, screen, input, device id, HTTP downloads and the Java bridge
	/// are all answered from the host machine. The platform is fixed, and every log line goes to
	/// the player log before the registered callback. Prefs persist to a text file, and input comes
	/// from a queue read once a frame.
	/// </summary>
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
		French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish,
		Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
		ChineseSimplified, ChineseTraditional, Unknown
	}
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None = 0, Escape = 27 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback logCallback;
		static string dataPath = "";

		public static string persistentDataPath { get { return dataPath; } internal set { dataPath = value; } }
		/// <summary>
		/// This is fixed to Android whatever machine runs it, and unityVersion is likewise a fixed
		/// string.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string unityVersion { get { return "4.6.9f1"; } }
		public static NetworkReachability internetReachability
		{
			// Any available network reads as a local-area connection here, so the carrier-data
			// value is never returned.
			get { return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}
		public static SystemLanguage systemLanguage
		{
			get
			{
				var c = CultureInfo.CurrentCulture;
				if (c.Name == "zh-TW" || c.Name == "zh-HK" || c.Name.StartsWith("zh-Hant")) return SystemLanguage.ChineseTraditional;
				if (c.TwoLetterISOLanguageName == "zh") return SystemLanguage.Chinese;
				if (c.TwoLetterISOLanguageName == "iv") return SystemLanguage.English;
				var english = c.IsNeutralCulture || c.Parent == CultureInfo.InvariantCulture ? c.EnglishName : c.Parent.EnglishName;
				return Enum.TryParse(english.Split(' ')[0], out SystemLanguage l) ? l : SystemLanguage.Unknown;
			}
		}

		/// Loads the scene at the end of the current frame; names compare case-insensitively.
		public static void LoadLevel(string name)
		{
			if (name == null || !Player.scenes.ContainsKey(name))
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			else Engine.pendingLevel = name;
		}
		public static void Quit() { Player.quit = true; Player.AddLog("Application.Quit"); PlayerPrefs.Save(); }
		public static void OpenURL(string url) { Player.OpenUrl(url); }
		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
	}

	public static class Debug
	{
		[ThreadStatic] static bool inCallback;
		/// <summary>
		/// This is always false here, whereas in Unity it is true in the editor and in development
		/// builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }
		public static void Log(object message) { Emit(Text(message), LogType.Log); }
		public static void LogWarning(object message) { Emit(Text(message), LogType.Warning); }
		public static void LogError(object message) { Emit(Text(message), LogType.Error); }
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		static void Emit(string message, LogType type) { Emit(message, null, type); }
		internal static void Emit(string message, string stackTrace, LogType type)
		{
			Player.AddLog(stackTrace != null ? stackTrace : message);
			// As Unity's RegisterLogCallback, the handler hears the main thread only.
			var cb = Application.logCallback;
			if (cb == null || inCallback || System.Threading.Thread.CurrentThread.ManagedThreadId != Engine.mainThread) return;
			inCallback = true;
			try { cb(message, stackTrace ?? StackTraceUtility.ExtractStackTrace(), type); }
			catch (Exception e) { Player.AddLog("Exception in the log callback: " + e); }
			finally { inCallback = false; }
		}
	}

	public static class StackTraceUtility
	{
		public static string ExtractStackTrace() { return new System.Diagnostics.StackTrace(1, true).ToString(); }
	}

	/// Prefs in one plain file in the data folder: a line per key, "i|s key<tab>value", with \\, newlines and tabs escaped.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
		static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		static string Esc(string s) { return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t"); }
		static string Unesc(string s)
		{
			var b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
				if (s[i] == '\\' && i + 1 < s.Length) { i++; b.Append(s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i] == 't' ? '\t' : s[i]); }
				else b.Append(s[i]);
			return b.ToString();
		}

		internal static void Reload()
		{
			lock (prefs)
			{
				prefs.Clear();
				if (!System.IO.File.Exists(File)) return;
				foreach (var line in System.IO.File.ReadAllLines(File, Encoding.UTF8))
				{
					int tab = line.IndexOf('\t');
					if (line.Length < 2 || line[1] != ' ' || tab < 0) continue;
					string key = Unesc(line.Substring(2, tab - 2)), v = Unesc(line.Substring(tab + 1));
					prefs[key] = line[0] == 'i' ? int.Parse(v, CultureInfo.InvariantCulture) : (object)v;
				}
			}
		}

		public static void Save()
		{
			lock (prefs)
			{
				// With no data path set, Save writes nothing here, whereas Unity always persists
				// the prefs.
				if (string.IsNullOrEmpty(Application.persistentDataPath)) return;
				Directory.CreateDirectory(Application.persistentDataPath);
				System.IO.File.WriteAllLines(File, prefs.Select(p => (p.Value is int ? "i " : "s ") + Esc(p.Key) + "\t"
					+ Esc(Convert.ToString(p.Value, CultureInfo.InvariantCulture))), new UTF8Encoding(false));
			}
		}

		static void Set(string key, object v) { lock (prefs) prefs[key] = v; }
		static T Get<T>(string key, T def) { lock (prefs) return prefs.TryGetValue(key, out var v) && v is T t ? t : def; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
	}

	public static class Screen
	{
		internal static int w = 1920, h = 1080;
		public static int width { get { return w; } }
		public static int height { get { return h; } }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		/// <summary>
		/// This only stores the size, and the fullscreen flag is ignored here.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { w = width; h = height; }
	}

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	/// Touches and keys of the current frame, fed by the host (Player.Tap, Swipe, Back).
	public static class Input
	{
		internal static readonly Queue<KeyValuePair<Touch[], KeyCode>> queued = new Queue<KeyValuePair<Touch[], KeyCode>>();
		static Touch[] now = new Touch[0];
		static KeyCode down;

		internal static void BeginFrame()
		{
			var next = queued.Count > 0 ? queued.Dequeue() : new KeyValuePair<Touch[], KeyCode>(new Touch[0], KeyCode.None);
			now = next.Key;
			down = next.Value;
		}
		internal static void Clear() { queued.Clear(); now = new Touch[0]; down = KeyCode.None; }

		public static Touch[] touches { get { return (Touch[])now.Clone(); } }
		public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && key == down; }
	}

	public static class SystemInfo
	{
		static string id;
		/// An MD5 of the machine's id (or host name): the same on one machine.
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (id != null) return id;
				var seed = Environment.MachineName;
				try { if (File.Exists("/etc/machine-id")) seed = File.ReadAllText("/etc/machine-id").Trim(); } catch (IOException) { }
				using (var md5 = MD5.Create())
					return id = string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(seed)).Select(b => b.ToString("x2")));
			}
		}
	}

	/// Downloads over HTTP on a background thread; yield it in a coroutine to wait until it is done.
	public class WWW
	{
		byte[] data;
		string fail;
		volatile bool done;

		public WWW(string url)
		{
			new Thread(() =>
			{
				try { using (var client = new WebClient()) data = client.DownloadData(url); }
				catch (Exception e) { fail = e.Message; }
				done = true;
			}) { IsBackground = true }.Start();
		}

		public bool isDone { get { return done; } }
		public string error { get { return done ? fail : null; } }
		/// Sizes the texture from the downloaded PNG's header (Unity's 8x8 error image when it is none).
		public void LoadImageIntoTexture(Texture2D tex) { tex?.LoadImage(done ? data : null); }

		/// Form encoding as Unity's: unreserved characters stay, spaces become '+', the rest %xx (lower case) of UTF-8.
		public static string EscapeURL(string s)
		{
			var b = new StringBuilder();
			foreach (var c in Encoding.UTF8.GetBytes(s ?? ""))
				if (c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z' || c >= '0' && c <= '9' || c == '-' || c == '_' || c == '.' || c == '*') b.Append((char)c);
				else if (c == ' ') b.Append('+');
				else b.Append('%').Append(c.ToString("x2"));
			return b.ToString();
		}
	}

	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	/// No Java here: java/util/Locale answers from the machine's culture; void calls on other classes are logged,
	/// calls that must return something from them throw, as on a device without that class.
	public class AndroidJavaObject : IDisposable
	{
		readonly string cls;
		readonly CultureInfo locale;
		internal AndroidJavaObject(string className) { cls = className.Replace('.', '/'); }
		AndroidJavaObject(CultureInfo locale) { cls = "java/util/Locale"; this.locale = locale; }

		/// The English name of a locale's language (getDisplayLanguage as asked with Locale.US).
		static string Lang(CultureInfo c)
		{
			return c.TwoLetterISOLanguageName == "iv" ? "English" : new CultureInfo(c.TwoLetterISOLanguageName).EnglishName;
		}
		object Answer(string method, object[] args, Type want)
		{
			if (cls == "java/util/Locale")
			{
				if (method == "getDefault") return new AndroidJavaObject(CultureInfo.CurrentCulture);
				if (method == "US") return new AndroidJavaObject(new CultureInfo("en-US"));
				if (method == "getDisplayLanguage") return Lang(locale ?? CultureInfo.CurrentCulture);
			}
			if (want == null)
			{
				Debug.Log("AndroidJava: " + cls + "." + method + "(" + string.Join(", ", (args ?? new object[0]).Select(a => Convert.ToString(a, CultureInfo.InvariantCulture)).ToArray()) + ")");
				return null;
			}
			throw new AndroidJavaException("java.lang.ClassNotFoundException: " + cls.Replace('/', '.') + " (" + method + ")");
		}

		public T Call<T>(string methodName, params object[] args) { return (T)Answer(methodName, args, typeof(T)); }
		public void CallStatic(string methodName, params object[] args) { Answer(methodName, args, null); }
		public T CallStatic<T>(string methodName, params object[] args) { return (T)Answer(methodName, args, typeof(T)); }
		public T GetStatic<T>(string fieldName) { return (T)Answer(fieldName, null, typeof(T)); }
		/// No Java reference is held here, so there is nothing to release.
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
