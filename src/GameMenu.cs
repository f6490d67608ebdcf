/*
 * Draws an in-game settings menu with Unity's immediate-mode GUI. It lets the player change the
 * language and sound, return to the game, or load the main menu scene. The panel's vertical offset
 * comes from a Slider that Update advances, and IsShow forwards to that slider. Draw switches
 * between the main view and a language list via the isLanguage flag.
 */
using UnityEngine;

public class GameMenu {
	private Slider slider;
	
	public GameMenu() {
		slider = new Slider();
	}
	
	public void Update() {
		slider.Update();
	}
	
	/// <summary>
	/// Vertical origin of the menu area. With a screen height of 800 and UnValue 0.5 this gives
	/// -400, so the panel is pushed half a screen up. With UnValue 0 it sits at the top.
	/// </summary>
	private float Top { get { return -Screen.height * slider.UnValue; } }
	
	
	private bool isLanguage;
	public bool IsShow {
		get { return slider.Show; }
		// Hiding the menu also clears isLanguage, so reopening it always starts on the main view.
		set { 
			slider.Show = value; 
			if (!value) isLanguage = false;
		}
	}
	
	/// <summary>
	/// Every size scales with screen height. At height 1000 the panel is 600 wide, buttons are 100
	/// tall and the font is 40. All styles are rebuilt on each call.
	/// </summary>
	public void Draw() {
		float buttonHeight = Screen.height * 0.1f;
		float width = Screen.height * 0.6f;
		
		GUIStyle titleStyle = new GUIStyle("title");
		titleStyle.alignment = TextAnchor.MiddleCenter;
		titleStyle.normal.background = Loader.GetTexture("settings_upper");
		titleStyle.stretchWidth = true;
		
		int fontSize = Mathf.RoundToInt(Screen.height * 0.04f);
		
		GUIStyle buttonStyle = new GUIStyle() {
			alignment = TextAnchor.MiddleCenter,
			normal = { 
				background = Loader.GetTexture("settings_button"),
				textColor = new Color32(180, 0, 0, 255)
			},
			fontSize = fontSize
		};
		// Replaces the background set in the initializer above, so "menu_button" is the one drawn.
		buttonStyle.normal.background = Loader.GetTexture("menu_button");
		buttonStyle.active.background = Loader.GetTexture("menu_button_a");
		buttonStyle.active.textColor = Color.red;
		buttonStyle.stretchWidth = true;
		buttonStyle.fontSize = fontSize;
		
		// A copy of buttonStyle with no normal background. This lets the current-language text sit
		// on the row's own button background without drawing a second button image.
		GUIStyle selLangStyle = new GUIStyle(buttonStyle);
		selLangStyle.normal.background = null;
		
		GUIStyle boxStyle = new GUIStyle();
		boxStyle.normal.background = Loader.GetTexture("settings_mider");
		
		GUIStyle mainButtonStyle = new GUIStyle("mainmenubutton");
		mainButtonStyle.normal.textColor = new Color32(100, 100, 100, 255);
		mainButtonStyle.onNormal.textColor = new Color32(200, 0, 0, 255);
		mainButtonStyle.stretchWidth = false;
		mainButtonStyle.wordWrap = false;
		mainButtonStyle.fontSize = fontSize;
		
		GUIStyle descriptionButtonStyle = new GUIStyle();
		descriptionButtonStyle.alignment = TextAnchor.MiddleLeft;
		descriptionButtonStyle.normal.textColor = new Color32(180, 0, 0, 255);
		descriptionButtonStyle.wordWrap = false;
		descriptionButtonStyle.fontSize = fontSize;
		
		// Centers the panel horizontally; Top sets its vertical position.
		GUILayout.BeginArea(new Rect(Screen.width / 2 - width / 2, Top, width, Screen.height));
		GUILayout.Space(Screen.height * 0.15f);
		GUILayout.BeginVertical();
		
		GUILayout.Label(L._("menu"), titleStyle, GUILayout.Height(buttonHeight));
			
		GUILayout.BeginVertical(string.Empty, boxStyle);
		
		GUILayout.Space(buttonHeight * 0.2f);
		
		if (isLanguage) { // SELECT LANGUAGE
			GUILayout.BeginVertical();
			foreach(var language in L.Localization.Locales) {
				// The current language is drawn as a plain label row. An invisible button over
				// that row only closes the list and does not switch locale.
				if (language == L.Localization.CurrentLanguage) {
					GUILayout.BeginHorizontal(string.Empty, buttonStyle);
					GUILayout.FlexibleSpace();
					GUILayout.Label(language.ToUpper(), buttonStyle, GUILayout.Height(buttonHeight));
					GUILayout.FlexibleSpace();
					GUILayout.EndHorizontal();
					// GetLastRect returns the rect of the horizontal group just ended, so this
					// must come right after EndHorizontal.
					if (GUI.Button(GUILayoutUtility.GetLastRect(), string.Empty, GUIStyle.none)) {
						isLanguage = false;
					}
				} else if (GUILayout.Button(language.ToUpper(), buttonStyle, GUILayout.Height(buttonHeight))) {
					L.Localization.SwitchToLocale(language);
					// Saves the choice under "language" in PlayerPrefs, and Save writes it out
					// immediately.
					PlayerPrefs.SetString("language", language);
					PlayerPrefs.Save();
					isLanguage = false;
				}
				GUILayout.Space(buttonHeight * 0.2f);
			}
			
			if (GUILayout.Button(L._("back"), buttonStyle, GUILayout.Height(buttonHeight))) {
				isLanguage = false;
			}
			GUILayout.Space(buttonHeight * 0.2f);
			GUILayout.EndVertical();
		}
		else { // MAIN
			// LANGUAGE
			GUILayout.BeginHorizontal(string.Empty, buttonStyle);
			GUILayout.Space(buttonHeight * 0.5f);
			GUILayout.Label(L._("language") + ":", descriptionButtonStyle, 
				GUILayout.Height(buttonHeight), GUILayout.Width(width * 0.3f)
			);
			GUILayout.FlexibleSpace();
			GUILayout.Label(L.Localization.CurrentLanguage.ToUpper(), selLangStyle,
				GUILayout.Height(buttonHeight), GUILayout.Width(width * 0.6f)
			);
			GUILayout.Space(buttonHeight * 0.5f);
			GUILayout.EndHorizontal();
			
			// An invisible button covering the whole language row opens the language list.
			if (GUI.Button(GUILayoutUtility.GetLastRect(), string.Empty, GUIStyle.none)) {
				isLanguage = true;
			}
		
			GUILayout.Space(buttonHeight * 0.2f);
			
			// SOUND
			GUILayout.BeginHorizontal(string.Empty, buttonStyle);
			GUILayout.Space(buttonHeight * 0.5f);
			GUILayout.Label(L._("sound") + ":", descriptionButtonStyle,
				GUILayout.Height(buttonHeight), GUILayout.Width(width * 0.3f)
			);
			GUILayout.FlexibleSpace();
			// When sound is off, a space of the same width stands in for each icon, so the row
			// keeps its layout.
			if (Options.SoundEffects) {
				GUILayout.Label(Loader.GetTexture("settings_sound_left"), "right",
					GUILayout.Height(buttonHeight), GUILayout.Width(buttonHeight * 0.5f)
				);
			} else {
				GUILayout.Space(buttonHeight * 0.5f);
			}
			
			Options.SoundEffects = GUILayout.Toggle(Options.SoundEffects, L._(Options.SoundEffects ? "on" : "off"), descriptionButtonStyle,
				GUILayout.Height(buttonHeight)
			);
			
			if (Options.SoundEffects) {
				GUILayout.Label(Loader.GetTexture("settings_sound_right"), "left",
					GUILayout.Height(buttonHeight), GUILayout.Width(buttonHeight * 0.5f)
				);
			} else {
				GUILayout.Space(buttonHeight * 0.5f);
			}
			GUILayout.FlexibleSpace();
			
			GUILayout.Space(buttonHeight * 0.5f);
			GUILayout.EndHorizontal();
			
			// Clicking anywhere on the sound row flips the setting as well.
			if (GUI.Button(GUILayoutUtility.GetLastRect(), string.Empty, GUIStyle.none)) {
				Options.SoundEffects = !Options.SoundEffects;
			}
			
			GUILayout.Space(buttonHeight * 0.2f);
			
			// BACK TO GAME
			if (GUILayout.Button(L._("back"), buttonStyle, GUILayout.Height(buttonHeight))) {
				IsShow = false;
			}
			
			GUILayout.Space(buttonHeight * 0.2f);			
		
			// MAIN MENU
			if (GUILayout.Button(L._("main_menu"), buttonStyle, GUILayout.Height(buttonHeight))) {
				// Loads the scene named "mainMenu".
				Application.LoadLevel("mainMenu");
			}
			GUILayout.Space(buttonHeight * 0.2f);
		}
		
		GUILayout.EndVertical();
		
		// footer
		GUILayout.Label(Loader.GetTexture("settings_lower"), GUIStyle.none);
		
		GUILayout.EndVertical();
		// Takes up the rest of the area's height below the panel.
		GUILayout.FlexibleSpace();
		GUILayout.EndArea();
	}
}
