// Stands in for Unity's engine: assets (textures, text, audio) and Resources read from the Resources/ folder beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class Texture : Object
	{
		protected int w, h;
		public int width { get { return w; } }
		public int height { get { return h; } }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		public Texture2D(int width, int height) { Resize(width, height); }

		internal void Resize(int width, int height) { w = width; h = height; pixels = new Color[Math.Max(0, width * height)]; }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = color; }
		/// <summary>
		/// Does nothing here; in Unity it uploads the pixels set with SetPixel to the GPU.
		/// </summary>
		public void Apply() { }

		/// Takes the size from a PNG header; other data gives Unity's 8x8 error image, and false.
		internal bool LoadImage(byte[] data)
		{
			// Only PNG is recognised and no pixels are kept. A JPG therefore gives the 8x8 image
			// and false here, where Unity decodes it.
			var size = PngSize(data);
			if (size == null) { Resize(8, 8); return false; }
			Resize(size.Value.Key, size.Value.Value);
			return true;
		}

		internal static KeyValuePair<int, int>? PngSize(byte[] d)
		{
			if (d == null || d.Length < 24 || d[0] != 0x89 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G') return null;
			Func<int, int> be = i => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
			return new KeyValuePair<int, int>(be(16), be(20));
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		internal TextAsset(string name, byte[] data) { this.name = name; this.data = data; }
		public string text { get { return new StreamReader(new MemoryStream(data), Encoding.UTF8, true).ReadToEnd(); } }
	}

	public class AudioClip : Object
	{
		public float length { get; internal set; }

		/// Length from the WAV header (data size over byte rate).
		internal static AudioClip FromWav(string name, byte[] d)
		{
			var clip = new AudioClip { name = name };
			// Only WAV headers are read, so OGG and MP3 clips, which Unity decodes, get length 0
			// here.
			if (d.Length < 44 || Encoding.ASCII.GetString(d, 0, 4) != "RIFF") return clip;
			int rate = BitConverter.ToInt32(d, 28);
			for (int i = 12; i + 8 <= d.Length; i += 8 + BitConverter.ToInt32(d, i + 4))
				if (Encoding.ASCII.GetString(d, i, 4) == "data" && rate > 0) clip.length = BitConverter.ToInt32(d, i + 4) / (float)rate;
			return clip;
		}
	}

	/// Plays nothing: a clip counts as playing for its length in simulated time.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, playOnAwake = true;
		double started = double.NaN;
		public bool isPlaying { get { return !double.IsNaN(started) && clip != null && (loop || Engine.time < started + clip.length); } }
		public void Play() { started = Engine.time; }
		public void Stop() { started = double.NaN; }
		/// <summary>
		/// Ignores its clip and volume here; Unity plays the clip once.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		internal static void Clear() { cache.Clear(); }
		static string Root { get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources"); } }

		static Type TypeOf(string file)
		{
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".png": case ".jpg": case ".jpeg": return typeof(Texture2D);
				case ".wav": case ".ogg": case ".mp3": return typeof(AudioClip);
				case ".prefab": return typeof(GameObject);
				case ".guiskin": return typeof(GUISkin);
				case ".meta": return null;
				default: return typeof(TextAsset);
			}
		}

		static Object Read(string file)
		{
			if (cache.TryGetValue(file, out var o)) return o;
			var name = Path.GetFileNameWithoutExtension(file);
			var type = TypeOf(file);
			var data = File.ReadAllBytes(file);
			if (type == typeof(Texture2D)) { var t = new Texture2D(1, 1) { name = name }; t.LoadImage(data); o = t; }
			else if (type == typeof(AudioClip)) o = AudioClip.FromWav(name, data);
			else if (type == typeof(GameObject)) o = new GameObject(name, true);
			else if (type == typeof(GUISkin))
				o = GUISkin.MakeDefault(name, File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0));
			else o = new TextAsset(name, data);
			return cache[file] = o;
		}

		/// Files of a folder (case-insensitive path, no extension needed) whose asset type fits.
		static IEnumerable<string> Files(string path, Type type, bool all)
		{
			var parts = path.Replace('\\', '/').Trim('/').Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			var dir = Root;
			int dirParts = all ? parts.Length : parts.Length - 1;
			for (int i = 0; i < dirParts; i++)
			{
				if (!Directory.Exists(dir)) return new string[0];
				dir = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
				if (dir == null) return new string[0];
			}
			if (!Directory.Exists(dir)) return new string[0];
			IEnumerable<string> files = Directory.GetFiles(dir, "*", all ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly).OrderBy(f => f, StringComparer.Ordinal);
			if (!all)
			{
				var last = parts.Length > 0 ? parts[parts.Length - 1] : "";
				// A name given with its extension also matches here; Unity's Resources.Load
				// expects the path without one and finds nothing with it.
				files = files.Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileName(f), last, StringComparison.OrdinalIgnoreCase));
			}
			return files.Where(f => TypeOf(f) != null && (type == null || type.IsAssignableFrom(TypeOf(f))));
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			var file = Files(path, systemTypeInstance, false).FirstOrDefault();
			return file == null ? null : Read(file);
		}
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object[] LoadAll(string path, Type systemTypeInstance) { return Files(path, systemTypeInstance, true).Select(Read).ToArray(); }
		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
	}
}
