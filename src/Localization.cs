/*
 * Loads every TextAsset under the Locals resource folder, keyed by lower-cased asset name, and
 * parses the chosen one into a key-to-text dictionary. The constructor and SwitchToLocale both go
 * through LoadLocale, which picks the language, falling back to english, and then parses that
 * asset. GetString reads only the resulting dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;



public class Localization
{
	public static string LOCALE_PATH
	{
		get
		{
			return "Locals";
		}
	}

	/// <summary>
	/// Holds the strings of the current locale and is replaced whole on every LoadLocale call.
	/// </summary>
	Dictionary<string, string> localizationDict;
	Dictionary<string, TextAsset> locales;
	string language;
	
	public Localization (string language)
	{
		this.locales = LoadLocalizationList();
		LoadLocale(language);
	}
	
	public List<string> Locales
	{
		get 
		{ 
			var r = new List<string>();
			foreach (KeyValuePair<string, TextAsset> keyValuePair in locales)
			{
				r.Add(keyValuePair.Key);
			}

			return r;
		}
	}
	
	public string CurrentLanguage
	{
		get
		{
			return language;
		}
		// Setting this only changes the name; the loaded strings stay the same until
		// SwitchToLocale runs.
		set
		{
			language = value;
		}
	}
	
	void LoadLocale(string language)
	{
		var defaultLanguage = "english";
		// Unknown names fall back to english, so an english asset must exist or the lookup below
		// throws KeyNotFoundException; for example, "French" becomes "french" if that asset is
		// present.
		if (!locales.ContainsKey(language.ToLower()))
		{
			this.language = defaultLanguage;
		}
		else
		{
			this.language = language.ToLower();
		}
		
		localizationDict = LoadLocaleAsset(locales[this.language]);
	}
	
	public void SwitchToLocale(string language)
	{
		if (!locales.ContainsKey(language))
		{
			throw new Exception("Locale `" + language + "` does not exists");
		}
		LoadLocale(language);
	}

	static Dictionary<string, TextAsset> LoadLocalizationList()
	{
		var localizationTexts = Resources.LoadAll(LOCALE_PATH, typeof(TextAsset));

		var localizations = new Dictionary<string, TextAsset>();
		for (int i = 0; i < localizationTexts.Length; i++)
		{
			// Two assets whose names differ only by case collide here, and Add throws.
			localizations.Add(localizationTexts[i].name.ToLower(), localizationTexts[i] as TextAsset);
		}
		
		return localizations;
	}
	
	public string GetString(string key)
	{
		// A missing key comes back wrapped in hashes, so "title" gives "#title#" and the gap shows
		// on screen.
		if (!localizationDict.ContainsKey(key))
			return "#"+key+"#";
		
		return localizationDict[key];
	}
	
	static Dictionary<string, string> LoadLocaleAsset(TextAsset locale)
	{
		var localizationDict = new Dictionary<string, string>();
		XmlDocument doc = new XmlDocument();
		// With no resolver, external entities and DTDs are not fetched.
		doc.XmlResolver = null;
		doc.LoadXml(locale.text);
		
		var count = doc["Locale"].ChildNodes.Count;
		
		for (var i = 0; i < count; i++)
		{
			XmlNode node = null;
			try
			{
				node = doc["Locale"].ChildNodes[i];
				// Each child of the root Locale element maps its tag name to its inner text; a
				// repeated tag makes Add throw, which is logged, and the first value is kept.
				localizationDict.Add(node.Name, node.InnerText);
			}
			catch (Exception ex)
			{
				Debug.LogError(string.Format("Error in LoadLocale line {0} - {1}", node.Name, ex.Message));
			}
		}
		
		return localizationDict;
	}
}
