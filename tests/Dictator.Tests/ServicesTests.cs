/*
 * Checks the shop, store sign-in, analytics, ads, sharing, notifications and small SDK helpers by
 * driving the player and asserting on its log, opened URLs and drawn screen. Purchases in this
 * player are answered unpaid unless a test arranges otherwise through IAP.TestAnswerPaid or
 * IAP.TestOwn. Most tests boot through Boot and stop the player at the end. A few reach non-public
 * SDK types through reflection and check their output directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DalriVex.Center;
using DalriVex.Center.Client.Response;
using Prime31;
using UnityEngine;
using Xunit;

public class ServicesTests
{
	/// <summary>
	/// Uses a fresh temp folder unless one is passed, so a second boot on the same folder sees the
	/// first boot's saved prefs. One second of frames lets the first screen draw.
	/// </summary>
	static string Boot(string scene = "mainMenu", string data = null)
	{
		data = data ?? Path.Combine(Path.GetTempPath(), "dictator-services-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		Player.RegisterScene("mainMenu", typeof(MainMenu), typeof(TouchHelper));
		Player.RegisterScene("game", typeof(GameBehaviour), typeof(TouchHelper));
		Player.RegisterScene("sdk");
		Player.Start(scene, data);
		Player.RunSeconds(1);
		return data;
	}

	static bool Logged(string text) => Player.Log.Any(l => l.Contains(text));
	static bool Shows(string text) => Player.LastScreen.Any(i => i.Text == text);

	/// <summary>Taps the middle of the first item drawn that matches (for items with no text of
	/// their own, such as the invisible button over a difficulty box).</summary>
	static void TapOn(Func<ScreenItem, bool> match)
	{
		var rect = Player.LastScreen.First(match).Rect;
		// Taps the rect's centre because such items have no text for Player.Tap(string) to find.
		Player.Tap(rect.center.x, rect.center.y);
		Player.RunSeconds(1);
	}

	static void TapAndWait(string text)
	{
		// On failure the message includes the whole drawn screen.
		Assert.True(Player.Tap(text), text + " not on screen:\n" + Player.Show());
		Player.RunSeconds(1);
	}

	/// <summary>The shop's failure message shows alone, OK closes it; nothing was given.</summary>
	static void AssertFailedAndClose()
	{
		Assert.True(Shows(L._("purchase_failed")), Player.Show());
		// The menu's Play button is absent while the message is up, showing it is drawn alone.
		Assert.DoesNotContain(Player.LastScreen, i => i.Text == "Play");
		TapAndWait(L._("ok"));
		Assert.False(Shows(L._("purchase_failed")));
		Assert.False(Options.IsFullVersion);
		Assert.False(Options.Addons.GetFirst(a => a.Id == 0).IsPurchased);
	}

	[Fact]
	public void MenuPurchases_AnswerUnpaid_ShowTheShopMessage_GiveNothing()
	{
		Boot();
		TapAndWait("Buy full version");
		AssertFailedAndClose();
		TapAndWait("addon_0");
		AssertFailedAndClose();
		TapAndWait("Play");
		TapAndWait("New game");
		TapAndWait("Only in the full version");
		AssertFailedAndClose();
		Assert.Contains("GameAnalytics design event: IAP.Full.Difficulty", Player.Log);

		bool given = false;
		// The callback would only run if the budget purchase succeeded; the unpaid answer leaves
		// it unset.
		IAPManager.Instance.Shop.ShowPurchase("budget", true, () => given = true);
		Player.Frame();
		AssertFailedAndClose();
		Assert.False(given);
		Player.Stop();
	}

	[Fact]
	public void PaidAnswer_StillGoesThroughTheSignatureCheck_AndTheErrorIsForwarded()
	{
		Boot();
		// The purchase is answered as paid, but its signature fails the check: the business event
		// is still logged, then the failure is reported as an error event and the shop shows its
		// failure message.
		IAP.TestAnswerPaid(Convert.ToBase64String(new byte[256]));
		TapAndWait("Buy full version");
		Assert.Contains("GameAnalytics business event: USD 299 com.gamestudio.dictator com.gamestudio.dictator.full default", Player.Log);
		Assert.True(Logged("GameAnalytics error event: GAErrorSeverityError Purchase of full failed"));
		AssertFailedAndClose();
		Player.Stop();
	}

	[Fact]
	public void UnknownProduct_IsNotAvailable()
	{
		Boot();
		IAPManager.Instance.Shop.ShowPurchase("dlc_9", false, () => Assert.Fail("given"));
		Player.Frame();
		Assert.True(Shows(L._("product_not_available")), Player.Show());
		Player.Stop();
	}

	[Fact]
	public void WhatPurchasesGive_FullVersionDifficultiesAddonAndBudget()
	{
		Boot();
		// Grants the full version and addon 0 directly, without going through the shop.
		Options.RemoveBanner();
		Options.BuyAddon(0);
		// Two frames let the menu redraw without its purchase buttons.
		Player.RunFrames(2);
		Assert.False(Shows("Buy full version"));
		Assert.False(Shows("addon_0"));
		TapAndWait("Play");
		TapAndWait("New game");
		// Normal is difficulty 1, which needs the full version; the addon toggle then appears.
		TapOn(i => i.Text == "Normal");
		Assert.True(Shows(L._("addon_name_0")), Player.Show());
		TapOn(i => i.Kind == "Toggle");
		TapOn(i => i.Text == L._("start"));
		Assert.Equal("game", Player.CurrentScene, StringComparer.OrdinalIgnoreCase);
		Assert.Equal(1, Game.inst.Difficulty);
		Assert.True(Game.inst.ContainAddon(0));
		var money = Game.inst.Money;
		Game.inst.PurchaseMoney();
		// One budget purchase adds exactly 500000 money.
		Assert.Equal(money + 500000, Game.inst.Money);
		Player.Stop();
	}

	[Fact]
	public void Restore_ReportsTheAppsOwnedProducts_AndAppliesNonConsumables()
	{
		Boot();
		// The last id belongs to another app and must not be reported.
		foreach (var id in new[] { "com.gamestudio.dictator.full", "com.gamestudio.dictator.dlc_0", "com.gamestudio.dictator.budget", "com.other.game.full" })
			IAP.TestOwn(id);
		var restored = new List<string>();
		SGIAP.RestoreTransactions(p => restored.Add(p.productId));
		// Only the app's own products come back, compared after sorting because arrival order is
		// not fixed.
		Assert.Equal(new[] { "com.gamestudio.dictator.budget", "com.gamestudio.dictator.dlc_0", "com.gamestudio.dictator.full" }, restored.OrderBy(p => p));

		// Applying restored purchases sets the full version and the addon, which are
		// non-consumable.
		IAPManager.Instance.TryToRestore();
		Assert.True(Options.IsFullVersion);
		Assert.True(Options.Addons.GetFirst(a => a.Id == 0).IsPurchased);
		Player.RunFrames(2);
		Assert.False(Shows("Buy full version"));
		Player.Stop();
	}

	[Fact]
	public void PlayGames_StoredScoresAtStart_Connect_Leaderboards_Achievements()
	{
		var data = Boot();
		PlayerPrefs.SetInt("total_score_0", 500);
		PlayerPrefs.SetInt("total_score_1", 1500);
		PlayerPrefs.Save();
		// The second boot on the same folder reads the scores saved before it; only the easy
		// board's 500 is shown.
		Boot("mainMenu", data);
		Assert.False(Shows("Leaderboard"));
		TapAndWait("Google Play Games");
		Assert.False(Shows("Google Play Games"));
		TapAndWait("Leaderboard");
		Assert.Contains("Play Games leaderboards: YOUR_LEADERBOARD_ID_EASY 500", Player.Log);

		Game.Init(0, new AddonClass[0]);
		// Applying action 36 unlocks its own achievement and adds one step to the actions-count
		// achievement.
		Game.inst.ApplyDecision(Game.inst.GetActions(2).First(a => a.Id == 36), true);
		TapAndWait("Achievements");
		var shown = Player.Log.Last(l => l.StartsWith("Play Games achievements: "));
		Assert.Contains("YOUR_ACHIEVEMENT_ID_ACTION_36 unlocked", shown);
		Assert.Contains("YOUR_ACHIEVEMENT_ID_ACTIONS 1 steps", shown);
		Assert.Contains("GameAnalytics design event: AchievementUnlocked:YOUR_ACHIEVEMENT_ID_ACTION_36", Player.Log);

		// The sign-in answered, neither of its handlers waits for a later one; signed out, the menu offers it again.
		Assert.Null(typeof(GPGManager).GetField("authenticationFailedEvent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null));
		SGStoreGameServices.Logout();
		Assert.False(SGStoreGameServices.IsConnected);
		Player.Frame();
		Assert.True(Shows("Google Play Games"), Player.Show());
		Player.Stop();
	}

	[Fact]
	public void Analytics_DesignEvents_ForwardsErrorsOncePerPlace_NotWarnings()
	{
		Boot();
		Assert.Contains("GameAnalytics design event: start", Player.Log);
		TapAndWait("t_button");
		Assert.Contains("GameAnalytics design event: Menu:Twitter", Player.Log);
		// Two errors from the same line are forwarded once; the warning is not forwarded.
		for (int i = 0; i < 2; i++)
			Debug.LogError("broken " + i);
		Debug.LogWarning("odd");
		Player.Frame();
		Assert.Single(Player.Log, l => l.StartsWith("GameAnalytics error event: GAErrorSeverityError broken"));
		Assert.False(Logged("GameAnalytics error event: GAErrorSeverityWarning"));
		Player.Stop();
	}

	[Fact]
	public void AdVideo_BeforeAGame_WithoutTheFullVersion()
	{
		Boot();
		TapAndWait("Play");
		TapAndWait("New game");
		TapOn(i => i.Text == "Easy");
		// The game's loading time, in which the video plays when the full version is not owned.
		Player.RunSeconds(3);
		Assert.Contains("Unity Ads: video defaultZone shown", Player.Log);
		Assert.Contains("GameAnalytics design event: SGAds:Video:Finished", Player.Log);
		Player.Stop();
	}

	[Fact]
	public void CurrencyFormatter_UsesTheCurrencysCulture_ElseNumberAndCode()
	{
		var culture = CultureInfo.CurrentCulture;
		// The invariant culture is set so results depend only on each currency's culture; it is
		// restored in finally.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		try
		{
			var formatter = new CurrencyFormatter();
			Assert.Equal("£4.99", formatter.FormatCurrency("GBP", 4.99));
			Assert.Equal("$4.99", formatter.FormatCurrency("USD", 4.99));
			Assert.Equal("4,99 €", formatter.FormatCurrency("EUR", 4.99));
			// An unknown code falls back to the number followed by the code.
			Assert.Equal("4.99 XYZ", formatter.FormatCurrency("XYZ", 4.99));
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void Helper_GetUnityVersion_KeepsTheNumbers()
	{
		Assert.Matches(@"^\d+(\.\d+)*$", Helper.GetUnityVersion());
		// The returned version is a prefix of the full version string made only of numbers and
		// dots.
		Assert.StartsWith(Helper.GetUnityVersion(), Application.unityVersion);
	}

	[Fact]
	public void SGSocial_SharesOpenTheSitesWithEscapedText()
	{
		Boot("sdk");
		SGSocial.SimpleShareTwitter("I rule", "http://x.org/a");
		SGSocial.SimpleShareFacebook("APP", "I rule", "http://x.org/i.png", "http://x.org/a");
		SGSocial.SimpleShareVkontakte("I rule", "http://x.org/i.png", "http://x.org/a");
		// The expected URLs are built with the same escaping as the player uses.
		string e(string s) => WWW.EscapeURL(s);
		Assert.Equal(new[]
		{
			"https://twitter.com/intent/tweet?text=" + e("I rule") + "&url=" + e("http://x.org/a"),
			"https://m.facebook.com/dialog/feed?app_id=APP&link=" + e("http://x.org/a") + "&redirect_uri=" + e("http://x.org/a") + "&description=" + e("I rule") + "&picture=" + e("http://x.org/i.png"),
			"http://vk.com/share.php?url=" + e("http://x.org/a") + "&image=" + e("http://x.org/i.png") + "&description=" + e("I rule"),
		}, Player.OpenedUrls);
		Player.Stop();
	}

	[Fact]
	public void SGNotification_CallsTheAndroidPlugin_InMillisecondsAndRgb()
	{
		Boot("sdk");
		var notification = typeof(SGCenter).Assembly.GetType("DalriVex.Center.SGNotification");
		notification.GetMethod("SendNotification", new[] { typeof(int), typeof(TimeSpan), typeof(string), typeof(string), typeof(Color32), typeof(bool), typeof(bool), typeof(bool), typeof(string) })
			.Invoke(null, new object[] { 7, TimeSpan.FromSeconds(90.5), "Title", "Text", new Color32(255, 128, 0, 255), true, false, true, "" });
		notification.GetMethod("CancelNotification").Invoke(null, new object[] { 7 });
		Assert.True(Logged("SetNotification"), string.Join("\n", Player.Log));
		// The colour (255,128,0) is packed as 255·65536 + 128·256 + 0 = 16744448.
		Assert.True(Logged("90000"));
		Assert.True(Logged("16744448"));
		Assert.True(Logged("CancelNotification"));
		Player.Stop();
	}

	[Fact]
	public void LogRecord_PutsTheStackOnItsOwnLine_InvariantTime()
	{
		var type = typeof(SGCenter).Assembly.GetType("DalriVex.Center.LogRecord");
		Func<string, object> record = stack => Activator.CreateInstance(type, "boom", stack, GameAnalyticsSDK.GA_Error.GAErrorSeverity.GAErrorSeverityError, new DateTime(2020, 12, 31, 23, 59, 5));
		// A non-empty stack gets its own line; the time is written month/day/year regardless of
		// culture.
		Assert.Equal("[GAErrorSeverityError][12/31/2020 23:59:05]: boom\nat X\n", record("at X").ToString());
		Assert.Equal("[GAErrorSeverityError][12/31/2020 23:59:05]: boom\n", record("").ToString());
	}

	[Fact]
	public void PromoOffer_ParsesCoordsAndColours_CloseButtonAsImageFractions()
	{
		var offer = new PromoOffer(new Offer
		{
			id = 3, applicationLink = "market://details?id=x", rewarded = true,
			landscapeCloseButtonCoords = "10,20,30,40", portraitCloseButtonCoords = "1,2,3,4",
			bgColor = "255,0,0", rewardLabelColor = "0,0,255,128"
		});
		// Three components get alpha 255; a fourth, as in the label colour, is used as alpha.
		Assert.Equal(new Color32(255, 0, 0, 255), (Color32)offer.bgColor);
		Assert.Equal(new Color32(0, 0, 255, 128), (Color32)offer.rewardLabelColor);
		// Without a landscape image the coordinates come back unchanged.
		Assert.Equal(new Rect(10, 20, 30, 40), offer.GetCloseButtonRectUV(ScreenOrientation.LandscapeLeft));
		offer.portraitImage = new Texture2D(4, 8);
		// With a 4x8 portrait image, "1,2,3,4" becomes 1/4, 2/8, 3/4, 4/8 = 0.25, 0.25, 0.75, 0.5.
		Assert.Equal(new Rect(0.25f, 0.25f, 0.75f, 0.5f), offer.GetCloseButtonRectUV(ScreenOrientation.Portrait));
		// A non-numeric coordinate throws while the offer is being constructed.
		Assert.Throws<FormatException>(() => new PromoOffer(new Offer { landscapeCloseButtonCoords = "1,2,x,4", portraitCloseButtonCoords = "1,2,3,4", bgColor = "0,0,0", rewardLabelColor = "0,0,0" }));
	}
}
