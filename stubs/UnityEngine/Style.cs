// Stands in for Unity's engine: GUI styles, contents and skins.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextClipping { Overflow, Clip }

	public class RectOffset
	{
		public int left, right, top, bottom;
		internal RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
		internal RectOffset Copy() { return new RectOffset(left, right, top, bottom); }
		public override string ToString() { return string.Format("RectOffset (l:{0} r:{1} t:{2} b:{3})", left, right, top, bottom); }
	}

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
		internal GUIStyleState Copy() { return new GUIStyleState { background = background, textColor = textColor }; }
	}

	public class GUIContent
	{
		public string text = "";
		public Texture image;
		internal static GUIContent none { get { return new GUIContent(""); } }
		public GUIContent(string text) { this.text = text ?? ""; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text ?? ""; this.image = image; }
	}

	public class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState(), active = new GUIStyleState(), onNormal = new GUIStyleState(), onActive = new GUIStyleState();
		public RectOffset padding = new RectOffset();
		public int fontSize;
		public TextAnchor alignment;
		public bool wordWrap, stretchWidth = true, stretchHeight;
		public TextClipping clipping;
		public float fixedWidth, fixedHeight;

		static GUIStyle noneStyle;
		public static GUIStyle none { get { return noneStyle ?? (noneStyle = new GUIStyle { name = "none" }); } }

		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			if (other == null) return;
			name = other.name;
			normal = other.normal.Copy(); active = other.active.Copy(); onNormal = other.onNormal.Copy(); onActive = other.onActive.Copy();
			padding = other.padding.Copy();
			fontSize = other.fontSize; alignment = other.alignment; wordWrap = other.wordWrap; stretchWidth = other.stretchWidth;
			stretchHeight = other.stretchHeight; clipping = other.clipping; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
		}

		/// A style name is looked up (case-insensitively) in the current skin.
		public static implicit operator GUIStyle(string styleName) { return GUI.skin.GetStyle(styleName); }

		/// <summary>
		/// fontSize 0 takes 14 here, where Unity uses the font's own default size.
		/// </summary>
		int Font { get { return fontSize > 0 ? fontSize : 14; } }
		float CharWidth { get { return Font * 0.5f; } }
		float LineHeight { get { return (float)Math.Round(Font * 1.2f); } }

		/// Size from the text length and font size: every character is half the font size wide.
		public Vector2 CalcSize(GUIContent content)
		{
			var text = content?.text ?? "";
			var lines = text.Split('\n');
			float w = lines.Max(l => l.Length) * CharWidth, h = lines.Length * LineHeight;
			var img = content?.image;
			if (img != null) { w = text.Length == 0 ? img.width : w + img.width; h = text.Length == 0 ? img.height : Math.Max(h, img.height); }
			return new Vector2(fixedWidth > 0 ? fixedWidth : w + padding.horizontal, fixedHeight > 0 ? fixedHeight : h + padding.vertical);
		}

		public float CalcHeight(GUIContent content, float width)
		{
			if (fixedHeight > 0) return fixedHeight;
			if (!wordWrap) return CalcSize(content).y;
			var img = content?.image;
			float room = width - padding.horizontal - (img != null ? img.width : 0);
			// Unlike Unity, which breaks wrapped text between words, this stub cuts a line every
			// perLine characters. For example, font 14 gives a char width of 7, so width 100 with
			// padding 4 fits 96 / 7 = 13 characters and a 30-character line counts as 3.
			int perLine = Math.Max(1, (int)(room / CharWidth));
			int lines = (content?.text ?? "").Split('\n').Sum(l => Math.Max(1, (l.Length + perLine - 1) / perLine));
			return Math.Max(lines * LineHeight, img != null ? img.height : 0) + padding.vertical;
		}

		public override string ToString() { return "GUIStyle '" + name + "'"; }
	}

	public class GUISkin : Object
	{
		public GUIStyle box, button, toggle, label;
		GUIStyle[] custom = new GUIStyle[0];
		readonly HashSet<string> warned = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		public GUIStyle[] customStyles { get { return custom; } set { custom = value ?? new GUIStyle[0]; } }

		static GUIStyle Make(string name, TextAnchor anchor, bool wrap, RectOffset pad, Color text)
		{
			var s = new GUIStyle { name = name, alignment = anchor, wordWrap = wrap, padding = pad };
			s.normal.textColor = text;
			return s;
		}

		/// A skin with Unity's built-in style names and no custom styles; `.guiskin` files list their custom style names.
		internal static GUISkin MakeDefault(string name = "GameSkin", IEnumerable<string> customNames = null)
		{
			var grey = new Color(0.9f, 0.9f, 0.9f);
			var skin = new GUISkin
			{
				name = name,
				box = Make("box", TextAnchor.UpperCenter, true, new RectOffset(4, 4, 4, 4), grey),
				button = Make("button", TextAnchor.MiddleCenter, false, new RectOffset(6, 6, 3, 3), grey),
				toggle = Make("toggle", TextAnchor.UpperLeft, false, new RectOffset(15, 0, 3, 0), grey),
				label = Make("label", TextAnchor.UpperLeft, true, new RectOffset(2, 2, 1, 2), grey),
			};
			skin.button.stretchWidth = skin.toggle.stretchWidth = true;
			if (customNames != null) skin.customStyles = customNames.Select(n => new GUIStyle { name = n }).ToArray();
			return skin;
		}

		IEnumerable<GUIStyle> All
		{
			get
			{
				return new[] { box, button, toggle, label }.Concat(custom);
			}
		}

		GUIStyle FindStyle(string styleName)
		{
			return All.FirstOrDefault(s => s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase));
		}

		/// A missing name gives a plain style of that name and one warning, as Unity warns and draws with its error style.
		internal GUIStyle GetStyle(string styleName)
		{
			var s = FindStyle(styleName);
			if (s != null) return s;
			if (warned.Add(styleName ?? "")) Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
			return new GUIStyle { name = styleName ?? "" };
		}
	}
}
