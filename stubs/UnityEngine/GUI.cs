// Stands in for Unity's engine: the immediate GUI (GUI, GUILayout, GUILayoutUtility) with screen rects and taps.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public static class GUI
	{
		struct Clip { public Vector2 origin; public Rect visible; }
		static readonly List<Clip> clips = new List<Clip>();
		static GUISkin current;
		internal static GUISkin defaultSkin;
		internal static List<ScreenItem> items = new List<ScreenItem>();
		internal static Vector2? tap;
		static bool used, drawn;
		internal static int pass;

		public static bool enabled = true;
		/// <summary>
		/// Stored but never applied to the recorded items; Unity tints everything drawn afterwards
		/// with it.
		/// </summary>
		public static Color color = Color.white;

		public static GUISkin skin
		{
			get { return current ?? (current = defaultSkin ?? (defaultSkin = GUISkin.MakeDefault())); }
			set { current = value; }
		}

		internal static void BeginFrame(bool input) { items = new List<ScreenItem>(); used = !input; drawn = false; pass = 0; }
		internal static void EndFrame() { if (drawn) Player.screen = items; tap = null; }
		internal static void BeginPass()
		{
			drawn = true;
			pass++;
			current = null;
			enabled = true;
			color = Color.white;
			clips.Clear();
			clips.Add(new Clip { visible = new Rect(0, 0, Screen.width, Screen.height) });
			GUILayout.Reset();
		}

		static Clip Top { get { return clips[clips.Count - 1]; } }

		internal static void PushClip(Rect local, Vector2 scroll)
		{
			var t = Top;
			var abs = new Rect(local.x + t.origin.x, local.y + t.origin.y, local.width, local.height);
			clips.Add(new Clip { origin = abs.position - scroll, visible = Intersect(abs, t.visible) ?? new Rect(abs.x, abs.y, 0, 0) });
		}
		internal static void PopClip() { if (clips.Count > 1) clips.RemoveAt(clips.Count - 1); }

		static Rect? Intersect(Rect a, Rect b)
		{
			float x0 = Math.Max(a.x, b.x), y0 = Math.Max(a.y, b.y), x1 = Math.Min(a.xMax, b.xMax), y1 = Math.Min(a.yMax, b.yMax);
			return x1 < x0 || y1 < y0 ? (Rect?)null : new Rect(x0, y0, x1 - x0, y1 - y0);
		}

		/// Records a drawn item; a clickable one that holds the frame's unused tap takes it.
		static bool Control(string kind, Rect r, GUIContent c, GUIStyle s, bool clickable, bool? on = null)
		{
			var t = Top;
			var vis = Intersect(new Rect(r.x + t.origin.x, r.y + t.origin.y, r.width, r.height), t.visible);
			if (vis == null) return false;
			string text = c == null ? null : !string.IsNullOrEmpty(c.text) ? Regex.Replace(c.text, "</?(b|i|color|size)(=[^>]*)?>", "") : c.image?.name;
			items.Add(new ScreenItem { Kind = kind, Rect = vis.Value, Text = text ?? s?.name ?? "", Disabled = !enabled, Checked = on });
			// A single tap point inside the visible rect counts as a click here, and only the
			// first such control in the frame takes it. Unity's button fires on release after a
			// press on the same control.
			if (!clickable || !enabled || used || tap == null || !vis.Value.Contains(tap.Value)) return false;
			used = true;
			return true;
		}

		public static void Label(Rect position, string text, GUIStyle style) { Label(position, new GUIContent(text), style); }
		public static void Label(Rect position, Texture image, GUIStyle style) { Label(position, new GUIContent(image), style); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Control("Label", position, content, style, false); }

		public static void Box(Rect position, string text) { Box(position, new GUIContent(text), skin.box); }
		public static void Box(Rect position, GUIContent content, GUIStyle style) { Control("Box", position, content, style, false); }

		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Control("Button", position, content, style, true); }

		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style)
		{
			return Control("Toggle", position, content, style, true, value) ? !value : value;
		}

		public static void DrawTexture(Rect position, Texture image) { DrawTexture(position, image, ScaleMode.StretchToFill); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend = true, float imageAspect = 0)
		{
			// Scale mode, alpha blending and aspect are ignored, and the item takes the whole
			// rect; Unity fits the image into it according to the scale mode.
			Control("Texture", position, new GUIContent(image), null, false);
		}

		public static void BeginGroup(Rect position) { PushClip(position, Vector2.zero); }
		public static void BeginGroup(Rect position, GUIContent content, GUIStyle style)
		{
			if (!string.IsNullOrEmpty(content.text) || content.image != null) Box(position, content, style);
			PushClip(position, Vector2.zero);
		}
		public static void EndGroup() { PopClip(); }
	}

	public sealed class GUILayoutOption
	{
		internal readonly int kind;
		internal readonly float value;
		internal GUILayoutOption(int kind, float value) { this.kind = kind; this.value = value; }
	}

	/// A simple flow layout: vertical groups stack, horizontal ones go side by side; FlexibleSpace takes nothing.
	public static class GUILayout
	{
		internal sealed class Group
		{
			public bool horiz;
			public int kind, key;  // kind: 0 group, 1 area, 2 scroll view
			public Rect rect, slot; // rect: position and available size; slot: a scroll view's place in its parent
			public RectOffset pad;
			public float cx, cy, left, maxX, maxY;
			public GUILayoutOption[] options;
		}
		const int W = 0, H = 1, ExW = 2, ExH = 3;
		static readonly List<Group> groups = new List<Group>();
		static readonly Dictionary<int, Vector2> scrollMax = new Dictionary<int, Vector2>();
		static int scrolls;
		internal static Rect lastRect;

		internal static void Reset()
		{
			groups.Clear();
			scrolls = 0;
			Open(false, new Rect(0, 0, Screen.width, Screen.height), null, null);
			lastRect = new Rect(0, 0, 1, 1);
		}
		static Group Top { get { return groups[groups.Count - 1]; } }

		static float? Opt(GUILayoutOption[] o, int kind)
		{
			if (o != null) foreach (var x in o) if (x != null && x.kind == kind) return x.value;
			return null;
		}

		static Group Open(bool horiz, Rect rect, GUIStyle style, GUILayoutOption[] options)
		{
			var pad = style?.padding ?? new RectOffset();
			var g = new Group { horiz = horiz, rect = rect, pad = pad, options = options, left = rect.x + pad.left, cx = rect.x + pad.left, cy = rect.y + pad.top };
			g.maxX = g.cx; g.maxY = g.cy;
			groups.Add(g);
			return g;
		}

		/// The space a new child of the top group may take: its position and available width/height.
		static Rect Slot(GUILayoutOption[] o)
		{
			var g = Top;
			float right = g.rect.x + g.rect.width - g.pad.right, bottom = g.rect.y + g.rect.height - g.pad.bottom;
			float w = Opt(o, W) ?? (g.horiz ? right - g.cx : right - g.left);
			return new Rect(g.cx, g.cy, Math.Max(0, w), Math.Max(0, Opt(o, H) ?? bottom - g.cy));
		}

		static Rect Advance(Rect r)
		{
			var g = Top;
			if (g.horiz) g.cx = r.xMax; else g.cy = r.yMax;
			g.maxX = Math.Max(g.maxX, r.xMax);
			g.maxY = Math.Max(g.maxY, r.yMax);
			return lastRect = r;
		}

		/// Lays out one control: Width/Height options, else the vertical group's width (stretching styles) or the content's size.
		internal static Rect Place(GUIContent c, GUIStyle s, GUILayoutOption[] o, Vector2? fixedSize = null)
		{
			s = s ?? GUIStyle.none;
			var slot = Slot(o);
			var size = fixedSize ?? s.CalcSize(c);
			bool stretch = Opt(o, ExW).HasValue ? Opt(o, ExW).Value > 0 : !Top.horiz && s.stretchWidth && fixedSize == null;
			float w = Opt(o, W) ?? (s.fixedWidth > 0 ? s.fixedWidth : stretch ? Math.Max(size.x, slot.width) : size.x);
			float h = Opt(o, H) ?? (s.fixedHeight > 0 ? s.fixedHeight : fixedSize == null && s.wordWrap ? s.CalcHeight(c, w) : size.y);
			return Advance(new Rect(slot.x, slot.y, w, h));
		}

		static void Begin(bool horiz, GUIContent c, GUIStyle s, GUILayoutOption[] o)
		{
			if (c != null && (!string.IsNullOrEmpty(c.text) || c.image != null)) GUI.Box(Slot(o), c, s);
			Open(horiz, Slot(o), s, o);
		}
		static Group Close(int kind)
		{
			if (groups.Count < 2 || Top.kind != kind) throw new InvalidOperationException("GUILayout: End without a matching Begin");
			var g = Top;
			groups.RemoveAt(groups.Count - 1);
			return g;
		}
		static void End()
		{
			var g = Close(0);
			float w = Opt(g.options, W) ?? (Top.horiz ? g.maxX - g.rect.x + g.pad.right : g.rect.width);
			float h = Opt(g.options, H) ?? g.maxY - g.rect.y + g.pad.bottom;
			Advance(new Rect(g.rect.x, g.rect.y, w, h));
		}

		public static void BeginVertical(params GUILayoutOption[] options) { Begin(false, null, GUIStyle.none, options); }
		public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] options) { Begin(false, new GUIContent(text), style, options); }
		public static void EndVertical() { End(); }
		public static void BeginHorizontal(params GUILayoutOption[] options) { Begin(true, null, GUIStyle.none, options); }
		public static void BeginHorizontal(string text, GUIStyle style, params GUILayoutOption[] options) { Begin(true, new GUIContent(text), style, options); }
		public static void EndHorizontal() { End(); }

		public static void BeginArea(Rect screenRect) { BeginArea(screenRect, GUIContent.none, GUIStyle.none); }
		public static void BeginArea(Rect screenRect, string text, GUIStyle style) { BeginArea(screenRect, new GUIContent(text), style); }
		public static void BeginArea(Rect screenRect, GUIContent content, GUIStyle style)
		{
			if (!string.IsNullOrEmpty(content.text) || content.image != null) GUI.Box(screenRect, content, style);
			GUI.PushClip(screenRect, Vector2.zero);
			Open(false, new Rect(0, 0, screenRect.width, screenRect.height), style, null).kind = 1;
			lastRect = screenRect;
		}
		public static void EndArea() { Close(1); GUI.PopClip(); }

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return BeginScrollView(scrollPosition, GUIStyle.none, options); }
		/// The view runs from its place down to the end of its parent (or its Height); content scrolled out of it is clipped.
		/// The position is clamped to the content size that the same view (by its order in the pass) had last time.
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options)
		{
			// No scroll bars are drawn or recorded here; Unity draws them when the content is
			// larger than the view.
			var slot = Slot(options);
			int key = GUI.pass * 100 + scrolls++;
			scrollMax.TryGetValue(key, out var max);
			scrollPosition = new Vector2(Mathf.Clamp(scrollPosition.x, 0, max.x), Mathf.Clamp(scrollPosition.y, 0, max.y));
			GUI.PushClip(slot, scrollPosition);
			var g = Open(false, new Rect(0, 0, slot.width, slot.height), style, options);
			g.kind = 2;
			g.key = key;
			g.slot = slot;
			return scrollPosition;
		}
		public static void EndScrollView()
		{
			var g = Close(2);
			GUI.PopClip();
			scrollMax[g.key] = new Vector2(Math.Max(0, g.maxX + g.pad.right - g.slot.width), Math.Max(0, g.maxY + g.pad.bottom - g.slot.height));
			float h = Opt(g.options, H) ?? Math.Min(g.slot.height, g.maxY + g.pad.bottom);
			float w = Opt(g.options, W) ?? (Top.horiz ? g.maxX + g.pad.right : g.slot.width);
			Advance(new Rect(g.slot.x, g.slot.y, w, h));
		}

		public static void Space(float pixels)
		{
			var g = Top;
			if (g.horiz) { g.cx += pixels; g.maxX = Math.Max(g.maxX, g.cx); } else { g.cy += pixels; g.maxY = Math.Max(g.maxY, g.cy); }
		}
		public static void FlexibleSpace() { }

		public static void Label(Texture image, params GUILayoutOption[] options) { Label(new GUIContent(image), GUI.skin.label, options); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { Label(new GUIContent(text), style, options); }
		public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { Label(new GUIContent(image), style, options); }
		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Label(Place(content, style, options), content, style); }

		public static void Box(string text, params GUILayoutOption[] options) { Box(new GUIContent(text), GUI.skin.box, options); }
		public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Box(Place(content, style, options), content, style); }

		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return Button(new GUIContent(text), style, options); }
		public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) { return Button(new GUIContent(image), style, options); }
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Button(Place(content, style, options), content, style); }

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return Toggle(value, new GUIContent(text), GUI.skin.toggle, options); }
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return Toggle(value, new GUIContent(text), style, options); }
		public static bool Toggle(bool value, Texture image, GUIStyle style, params GUILayoutOption[] options) { return Toggle(value, new GUIContent(image), style, options); }
		public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Toggle(Place(content, style, options), value, content, style); }

		public static GUILayoutOption Width(float width) { return new GUILayoutOption(W, width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(H, height); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(ExW, expand ? 1 : 0); }
		/// <summary>
		/// Recorded but never read by the layout, so a control's height is not stretched as it
		/// would be in Unity.
		/// </summary>
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(ExH, expand ? 1 : 0); }
	}

	public static class GUILayoutUtility
	{
		public static Rect GetRect(float width, float height, params GUILayoutOption[] options) { return GUILayout.Place(GUIContent.none, GUIStyle.none, options, new Vector2(width, height)); }
		public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUILayout.Place(content, style, options); }
		public static Rect GetLastRect() { return GUILayout.lastRect; }
	}
}
