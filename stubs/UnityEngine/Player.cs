// Stands in for Unity's engine: the host's API that registers scenes, runs frames, taps, swipes and reads "the screen".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	/// One drawn GUI item of the last frame: kind (Button, Toggle, Label, Box, Texture), visible screen rect, text
	/// (or the texture's name, or the style's name), drawn while GUI.enabled was off; Checked: a toggle's value.
	public class ScreenItem
	{
		public string Kind;
		public Rect Rect;
		public string Text;
		public bool Disabled;
		public bool? Checked;

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}{1} [{2:0},{3:0} {4:0}x{5:0}] {6}{7}", Kind, Checked == null ? "" : Checked.Value ? "(on)" : "(off)",
				Rect.x, Rect.y, Rect.width, Rect.height, (Text ?? "").Replace("\r", "").Replace("\n", "\\n"), Disabled ? " (disabled)" : "");
		}
	}

	public static class Player
	{
		internal static readonly Dictionary<string, Type[]> scenes = new Dictionary<string, Type[]>(StringComparer.OrdinalIgnoreCase);
		internal static string current;
		internal static List<ScreenItem> screen = new List<ScreenItem>();
		internal static bool quit;
		static readonly List<string> log = new List<string>(), urls = new List<string>();

		public static event Action<string> LogAdded;

		public static void RegisterScene(string name, params Type[] components)
		{
			scenes.Remove(name);
			scenes[name] = components;
		}

		/// Resets the engine (a fresh start of the app), loads the scene with the data folder and runs one frame.
		public static void Start(string scene, string dataFolder)
		{
			if (!scenes.ContainsKey(scene)) throw new ArgumentException("Scene not registered: " + scene);
			Engine.Reset();
			Screen.w = 1920; Screen.h = 1080;
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			lock (log) log.Clear();
			lock (urls) urls.Clear();
			quit = false;
			screen = new List<ScreenItem>();
			Input.Clear();
			GUI.tap = null;
			GUI.skin = null;
			GUI.defaultSkin = null;
			Resources.Clear();
			Application.logCallback = null;
			Directory.CreateDirectory(dataFolder);
			Application.persistentDataPath = Path.GetFullPath(dataFolder);
			PlayerPrefs.Reload();
			Engine.LoadScene(scene);
			Frame();
		}

		public static void Frame() { Engine.Frame(); }
		public static void RunFrames(int count) { for (int i = 0; i < count; i++) Frame(); }
		public static void RunSeconds(float seconds) { RunFrames((int)Math.Round(seconds / Engine.Step)); }

		/// A tap at GUI coordinates (y from the top): the next frame's GUI event and a touch there; runs that frame.
		public static void Tap(float x, float y)
		{
			var touch = new Touch { fingerId = 0, position = new Vector2(x, Screen.height - y), phase = TouchPhase.Ended };
			Input.queued.Enqueue(new KeyValuePair<Touch[], KeyCode>(new[] { touch }, KeyCode.None));
			GUI.tap = new Vector2(x, y);
			Frame();
		}

		/// Taps the centre of the last screen's item with that text (equal, else containing; enabled buttons and toggles first).
		public static bool Tap(string text)
		{
			var want = (text ?? "").Trim();
			Func<ScreenItem, int> rank = i => !i.Disabled && (i.Kind == "Button" || i.Kind == "Toggle") ? 0 : i.Disabled ? 2 : 1;
			var items = screen.Where(i => string.Equals((i.Text ?? "").Trim(), want, StringComparison.OrdinalIgnoreCase)).ToList();
			if (items.Count == 0 && want.Length > 0)
				items = screen.Where(i => (i.Text ?? "").IndexOf(want, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
			var item = items.OrderBy(rank).FirstOrDefault();
			if (item == null) return false;
			Tap(item.Rect.center.x, item.Rect.center.y);
			return true;
		}

		/// A finger moving across the middle of the screen to the right (or left): began, moved, ended, then lifted.
		public static void Swipe(bool right)
		{
			float y = Screen.height / 2f, from = Screen.width * (right ? 0.3f : 0.7f), step = Screen.width * 0.1f * (right ? 1 : -1);
			for (int i = 0; i <= 5; i++)
			{
				var phase = i == 0 ? TouchPhase.Began : i == 5 ? TouchPhase.Ended : TouchPhase.Moved;
				var pos = new Vector2(from + step * Math.Min(i, 4), y);
				var touch = new Touch { fingerId = 0, position = pos, phase = phase, deltaPosition = phase == TouchPhase.Moved ? new Vector2(step, 0) : Vector2.zero };
				Input.queued.Enqueue(new KeyValuePair<Touch[], KeyCode>(new[] { touch }, KeyCode.None));
			}
			RunFrames(7);
		}

		public static void Back()
		{
			Input.queued.Enqueue(new KeyValuePair<Touch[], KeyCode>(new Touch[0], KeyCode.Escape));
			Frame();
		}

		public static IList<ScreenItem> LastScreen { get { return screen.AsReadOnly(); } }
		public static string Show()
		{
			var b = new StringBuilder();
			foreach (var i in screen) b.AppendLine(i.ToString());
			return b.ToString();
		}
		public static IList<string> Log { get { lock (log) return log.ToArray(); } }
		public static IList<string> OpenedUrls { get { lock (urls) return urls.ToArray(); } }
		public static bool HasQuit { get { return quit; } }
		public static string CurrentScene { get { return current; } }

		internal static void AddLog(string line)
		{
			lock (log) log.Add(line);
			LogAdded?.Invoke(line);
		}
		internal static void OpenUrl(string url)
		{
			lock (urls) urls.Add(url);
			AddLog("OpenURL: " + url);
		}

		/// The app goes away: OnApplicationPause(true) to every behaviour, every object destroyed, prefs saved.
		public static void Stop()
		{
			foreach (var b in Engine.behaviours.ToArray()) if (!b.destroyed && b.awake) Engine.Send(b, "OnApplicationPause", true);
			foreach (var go in Engine.objects.ToArray()) Engine.Kill(go);
			Engine.toDestroy.Clear();
			PlayerPrefs.Save();
		}
	}
}
