using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Screen rects, the game's skin and small GUI helpers.
/// </summary>
public static class GUIPlus
{
	static GUISkin skin;
	static int fontsHeight;

	public static T[] GetEnumValues<T>()
	{
		return (T[])Enum.GetValues(typeof(T));
	}

	/// <summary>
	/// A 1x1 texture of that colour, to stretch over a rect.
	/// </summary>
	public static Texture2D GetFilledTexture(Color color)
	{
		Texture2D texture = new Texture2D(1, 1);
		texture.SetPixel(0, 0, color);
		texture.Apply();
		return texture;
	}

	public static Rect ScreenRectFull
	{
		get
		{
			return new Rect(0, 0, Screen.width, Screen.height);
		}
	}

	/// <summary>
	/// The screen below the banner.
	/// </summary>
	public static Rect ScreenRect
	{
		get
		{
			return new Rect(0, Options.BannerHeight, Screen.width, Screen.height - Options.BannerHeight);
		}
	}

	/// <summary>
	/// Called first in every OnGUI, since GUI.skin starts each pass as the default one. Font sizes
	/// follow the screen height: titles 5% of it, other styles 3%; they are set again only when the
	/// height changes.
	/// </summary>
	public static void CheckFonts()
	{
		if (skin == null)
		{
			skin = Resources.Load<GUISkin>("Skins/DictatorSkin");
			fontsHeight = 0;
		}
		if (fontsHeight != Screen.height)
		{
			fontsHeight = Screen.height;
			foreach (GUIStyle style in skin.customStyles.Concat(new[] { skin.box, skin.button, skin.toggle, skin.label }))
			{
				style.fontSize = Mathf.RoundToInt(Screen.height * (style.name.ToLower().Contains("title") ? 0.05f : 0.03f));
			}
		}
		GUI.skin = skin;
	}

	public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
	{
		return GUILayout.Button(text, style, options);
	}

	public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
	{
		return GUILayout.Button(content, style, options);
	}

	public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options)
	{
		return GUILayout.Toggle(value, text, style, options);
	}
}
