/*
 * Keeps game-wide settings in PlayerPrefs, builds store and social share links, and converts
 * objects to Base64 strings or files with BinaryFormatter. Init must run first: it passes the
 * saved or device language to L.Init, reads the sound flag, builds Addons from saved purchase
 * flags, and calls Save, which writes the sound flag and current language back. Every
 * serialization and file helper logs its failures and returns a default or empty value instead of
 * throwing.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Xml.Serialization;
using System.Linq;
using System.Security.Policy;

public class Options
{
	static string TwitterText = string.Empty;
	static string FacebookText = string.Empty;
	static string VkText = string.Empty;

	/// <summary>
	/// Step size, in seconds, that Slider.Update uses on each call.
	/// </summary>
	public const float FixedDeltaTime = 0.02f;
	
	private static bool soundEffects;
	public static bool SoundEffects
	{
		get
		{
			return soundEffects;
		}
		// The pref is written, and all sounds stopped when turning off, only on an actual change;
		// the write isn't saved to disk until Save or another PlayerPrefs.Save call.
		set
		{
			if (soundEffects != value)
			{
				PlayerPrefs.SetInt("SoundEffects", value ? 1 : 0);

				if(value == false)
				{
					SoundManager.inst.StopAll();
				}
			}
			soundEffects = value;
		}
	}
	
	public static float BannerHeight
	{
		get
		{
			return 0;
		}
	}

	/// <summary>
	/// True once RemoveBanner has stored noad = 1; the default of 0 means false on a fresh install.
	/// </summary>
	public static bool IsFullVersion
	{
		get
		{
			return PlayerPrefs.GetInt("noad", 0) == 1;
		}
	}

	public static void RemoveBanner()
	{
		PlayerPrefs.SetInt("noad", 1);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Null until Init fills it.
	/// </summary>
	public static ListPlus<AddonClass> Addons;

	/// <summary>
	/// The purchase flag is saved before the in-memory addon is marked. The id must match an addon
	/// in Addons, because GetFirst returns null otherwise and setting IsPurchased would throw. The
	/// key format matches Init's, so id 0 becomes addon_purchased_0.
	/// </summary>
	public static void BuyAddon(int id)
	{
		PlayerPrefs.SetInt("addon_purchased_" + id, 1);
		PlayerPrefs.Save();
		Addons.GetFirst(o => o.Id == id).IsPurchased = true;
	}

	public static void Init()
	{
		// Asks the Android Locale class for the default locale's language name spelled in English,
		// such as "English"; a stored "language" pref takes precedence over it.
		AndroidJavaClass cls = new AndroidJavaClass("java/util/Locale");
		var def = cls.CallStatic<AndroidJavaObject>("getDefault");
		var us = cls.GetStatic<AndroidJavaObject>("US");
		var lang = def.Call<string>("getDisplayLanguage", us);
		L.Init(PlayerPrefs.GetString("language", lang));

		// Sets the backing field directly so the setter's pref write and StopAll don't run during
		// startup; a missing pref counts as sound on.
		soundEffects = PlayerPrefs.GetInt("SoundEffects", 1) == 1;
		
		Addons = new ListPlus<AddonClass>();
		Addons.Add(new AddonTheWar(PlayerPrefs.GetInt("addon_purchased_0", 0)==1, 0));

		// Save reads L.Localization, so it must come after L.Init above.
		Save();
	}
	
	public static void Save()
	{
		PlayerPrefs.SetInt("SoundEffects", SoundEffects ? 1 : 0);
		
		PlayerPrefs.SetString("language", L.Localization.CurrentLanguage);
		
		PlayerPrefs.Save();
	}
	
	public static T DeserializeFromString<T>(string data)
	{
		// An empty string, which SerializeToString returns on failure, maps to default(T) without
		// touching the formatter.
		if (data == string.Empty) return default(T);

		var bf = new BinaryFormatter();
		
		try
		{
			byte[] b = Convert.FromBase64String(data);
			using (var ms = new MemoryStream(b))
			{
				// A payload of a different type fails this cast; that exception is logged like any
				// other, and default(T) is returned.
				return (T)bf.Deserialize(ms);
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(string.Format("DeserializeFromString: {0}\r\n{1}", ex.Message, ex.StackTrace));
		}
		return default(T);
	}
	
	public static string SerializeToString(object obj)
	{
		string data = string.Empty;
		try
		{
			var ms = new System.IO.MemoryStream();
			var bf = new BinaryFormatter();
			bf.Serialize(ms, obj);
			data = Convert.ToBase64String(ms.ToArray());
		}
		catch(Exception ex)
		{
			Debug.LogError("SerializeToString: " + ex.Message);
			Debug.LogError(ex.InnerException);
			Debug.LogError(ex.StackTrace);
		}
		return data;
	}
	
	public static void SaveToFile(string data, string fileName)
	{
		try
		{
			File.WriteAllText(fileName, data);
		}
		catch (Exception ex)
		{
			Debug.LogError(string.Format("SaveToFile: {0}\r\n{1}", ex.Message, ex.StackTrace));
		}
	}

	/// <summary>
	/// A missing file and a read error both return an empty string, so callers cannot tell the two
	/// apart.
	/// </summary>
	public static string ReadFromFile(string fileName)
	{
		try
		{
			if (File.Exists(fileName))
				return File.ReadAllText(fileName);
			else
				return string.Empty;
		}
		catch (Exception ex)
		{
			Debug.LogError(string.Format("ReadFromFile: {0}\r\n{1}", ex.Message, ex.StackTrace));
		}
		return string.Empty;
	}
	
	public static void SerializeToFile(object obj, string fileName)
	{
		Debug.Log("save to " + fileName);
		
		FileStream outStream = null;
		
		try
		{
			// FileMode.Create overwrites any existing file, and the finally block closes the
			// stream even when Serialize throws.
			outStream = new FileStream(fileName, FileMode.Create);
			BinaryFormatter bf = new BinaryFormatter();
			bf.Serialize(outStream, obj);
		}
		catch(Exception e)
		{
			Debug.LogError(obj.ToString() + " Serialize error: " + e.Message);
			Debug.LogError("Serialize InnerException: " + e.InnerException);
			Debug.LogError("Serialize error StackTrace: " + e.StackTrace);
		}
		finally
		{
			if (outStream != null) outStream.Close();
		}
	}
	
	public static T DeserializeFromFile<T>(string fileName)
	{
		try
		{
			// A missing file returns default(T); errors in this method are logged with Debug.Log
			// rather than LogError.
			if (!IsFileExist(fileName)) return default(T);
			
			byte[] byteArray = File.ReadAllBytes(fileName);
			MemoryStream stream = new MemoryStream(byteArray);
			BinaryFormatter bf = new BinaryFormatter();
			object result = bf.Deserialize(stream);
			
			stream.Close();
			
			return (T)result;
		}
		catch(Exception e)
		{
			Debug.Log("Deserialize error: " + e.Message);
			Debug.Log("Deserialize InnerException: " + e.InnerException);
			Debug.Log("Deserialize error StackTrace: " + e.StackTrace);
		}
		return default(T);
	}
	
	static bool IsFileExist(string path)
	{
		var file = new FileInfo(path);

		return file != null && file.Exists;
	}

	/// <summary>
	/// iOS players get the App Store review page, and every other platform gets the Android market
	/// link.
	/// </summary>
	public static string GetMarketLink()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			return "http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=YOUR_APPSTORE_APP_ID&pageNumber=0&sortOrdering=2&type=Purple+Software&mt=8";
		}
		else
		{
			return "market://details?id=com.gamestudio.dictator";
		}
	}

	public static string GetTwitterShareText()
	{
		return GetTwitterText(TwitterText);
	}

	public static string GetVkShareText()
	{
		return GetVkText(VkText, GameLogoURL);
	}

	public static string GetFacebookShareText()
	{
		return GetFacebookText(FacebookText, GameLogoURL);
	}

	public static string GetWinTextTw(string month, string score)
	{
		return GetTwitterText(L.__("share_win_short", month, score));
	}
	public static string GetWinTextVk(string month, string score)
	{
		return GetVkText(L.__("share_win", month, score), GameLogoURL);
	}

	public static string GetWinTextFB(string month, string score)
	{
		return GetFacebookText(L.__("share_win", month, score), GameLogoURL);
	}

	/// <summary>
	/// The message and the game link are each URL-escaped, so spaces or ampersands in the text
	/// can't break the query string.
	/// </summary>
	static string GetTwitterText(string messageText)
	{
		string baseText = "https://twitter.com/intent/tweet?text=";
		baseText += UnityEngine.WWW.EscapeURL(messageText);
		baseText += "&url=" + UnityEngine.WWW.EscapeURL(GameLink);

		return baseText;
	}

	private static string GetFacebookText(string messageText, string img)
	{
		// GameLink fills both the link and redirect_uri parameters, while the message and image
		// are escaped before insertion.
		var url = string.Format("https://m.facebook.com/dialog/feed?app_id=YOUR_FACEBOOK_APP_ID&link={0}&redirect_uri={0}&description={2}&picture={3}", 
		                        WWW.EscapeURL(GameLink),
			string.Empty,
		                        WWW.EscapeURL(messageText),
		                        WWW.EscapeURL(img));

		return url;
	}
	private static string GetVkText(string messageText, string img)
	{
		string baseText = "http://vk.com/share.php?url=";
		baseText += UnityEngine.WWW.EscapeURL(GameLink);
		baseText += "&title=" + UnityEngine.WWW.EscapeURL("Dictator Android & iOS");
		baseText += "&image=" + UnityEngine.WWW.EscapeURL(img);
		baseText += "&description=" + UnityEngine.WWW.EscapeURL(messageText);

		return baseText;
	}

	static string GameLogoURL
	{
		get
		{
			return "http://www.game-studio.example/game_browser/dictator.png";
		}
	}
	static string GameLink
	{
		get
		{
			return "http://dictator.game-studio.example/";
		}
	}
}
