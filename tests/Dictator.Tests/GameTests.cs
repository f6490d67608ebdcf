/*
 * Drives the game in two ways. UI tests start the main menu in a fresh data folder, tap localized
 * labels or screen points, advance simulated seconds and read the last drawn screen; they chain
 * StartMenu, NewGameThroughMenu and OpenFirstDecision in that order. Rules tests use NewGame,
 * which inits a difficulty-0 game on an empty scene and sets every fraction to loyalty 6 and power
 * 6. They then call Game methods directly and check numbers worked out from that baseline. Shared
 * static state (Game.inst, PlayerPrefs, the current language) is checked across restarts of the
 * player.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
	static string NewFolder()
	{
		// A GUID-named folder, so each test starts with no save of its own; the resume test passes
		// the same folder to two starts on purpose.
		var data = Path.Combine(Path.GetTempPath(), "dictator-game-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		return data;
	}

	static void StartMenu(string data)
	{
		Player.RegisterScene("mainMenu", typeof(MainMenu), typeof(TouchHelper));
		Player.RegisterScene("game", typeof(GameBehaviour), typeof(TouchHelper));
		Player.Start("mainMenu", data);
		// Half a second lets the menu draw before the first tap is looked up.
		Player.RunSeconds(0.5f);
	}

	static void Tap(string text)
	{
		// On failure the message carries the whole screen dump, to show what was there instead.
		Assert.True(Player.Tap(text), "no \"" + text + "\" on the screen:\n" + Player.Show());
		Player.RunSeconds(0.3f);
	}

	static void TapCentre()
	{
		// A tap in the middle of the screen closes help pages and moves the month screen on.
		Player.Tap(Screen.width / 2f, Screen.height / 2f);
		Player.RunSeconds(0.3f);
	}

	static bool Shows(string text)
	{
		// The item's text must match exactly; substrings do not count.
		return Player.LastScreen.Any(i => i.Text == text);
	}

	/// <summary>
	/// A help page takes a tap only 3 s after it opens.
	/// </summary>
	static void CloseHelp(int id)
	{
		Assert.True(Shows(L.__("help_" + id)), "help_" + id + " is not shown:\n" + Player.Show());
		// 3.1 s rather than 3 keeps the tap clear of the 3 s limit.
		Player.RunSeconds(3.1f);
		TapCentre();
		Assert.False(Shows(L.__("help_" + id)));
	}

	/// <summary>
	/// Main menu to the month screen of a new game at difficulty 0, its first help page closed.
	/// </summary>
	static void NewGameThroughMenu()
	{
		Tap(L._("play"));
		Tap(L._("new_game"));
		Tap(L._("difficulty_0"));
		Assert.Equal("game", Player.CurrentScene);
		// CloseHelp then expects help_12 on the screen after this wait.
		Player.RunSeconds(3.2f);
		CloseHelp(12);
		Assert.True(Shows(L._("new_month")), Player.Show());
	}

	/// <summary>
	/// From the month screen to the first decision's advice screen.
	/// </summary>
	static Decision OpenFirstDecision()
	{
		TapCentre();
		CloseHelp(0);
		// The test relies on GetNewDecision giving the decision now on the screen, and checks it
		// through its description.
		var decision = Game.inst.GetNewDecision();
		Assert.True(Shows(decision.Description), Player.Show());
		Tap(L._("next"));
		return decision;
	}

	[Fact]
	public void MonthLoop_NewGameMonthScreenDecisionApplied()
	{
		StartMenu(NewFolder());
		NewGameThroughMenu();
		var game = Game.inst;
		Assert.Equal(Game.DiffMoney[0], game.Money);
		var decision = OpenFirstDecision();
		var loyal = game.AllFractions.ToDictionary(f => f.Name, f => f.Loyal);
		var power = game.AllFractions.ToDictionary(f => f.Name, f => f.Power);
		int money = game.Money, recurring = game.MoneyRecurring;
		// Expected values: each change is added and clamped to 0..10, so loyalty 9 with +3 is
		// expected as 10 and 1 with -4 as 0.
		foreach (var v in decision.Loyalty)
			loyal[v.Name] = Mathf.Clamp(loyal[v.Name] + v.Value, 0, 10);
		foreach (var v in decision.Powers)
			power[v.Name] = Mathf.Clamp(power[v.Name] + v.Value, 0, 10);

		Tap(L._("apply"));

		foreach (var f in game.AllFractions)
		{
			Assert.Equal(loyal[f.Name], f.Loyal);
			Assert.Equal(power[f.Name], f.Power);
		}
		Assert.Equal(money + decision.Money, game.Money);
		Assert.Equal(recurring + decision.MoneyRecurring, game.MoneyRecurring);
		// Applying marks the decision as used.
		Assert.True(decision.AlreadyInUse);
		// The loop goes on to the police report.
		Assert.Equal(1, game.Progress);
		Assert.True(Shows(L._("request_full_info")), Player.Show());
		Player.Stop();
	}

	[Fact]
	public void LanguageChoice_SwitchesTextsAndIsKeptForTheNextStart()
	{
		var data = NewFolder();
		StartMenu(data);
		Assert.Equal("english", L.Localization.CurrentLanguage);
		var englishOptions = L._("options");
		// The settings button, top right.
		Player.Tap(Screen.width - Screen.height * 0.05f, Screen.height * 0.07f);
		Player.RunSeconds(0.3f);
		Assert.True(Shows(englishOptions), Player.Show());
		Tap(L._("language"));
		Tap("RUSSIAN");

		Assert.Equal("russian", L.Localization.CurrentLanguage);
		Assert.NotEqual(englishOptions, L._("options"));
		Assert.True(Shows(L._("options")), Player.Show());
		Player.Stop();

		StartMenu(data);
		Assert.Equal("russian", L.Localization.CurrentLanguage);
		Assert.True(Shows(L._("play")), Player.Show());
		Player.Stop();
	}

	[Fact]
	public void PauseMenu_LanguageSoundBackAndMainMenu()
	{
		StartMenu(NewFolder());
		NewGameThroughMenu();
		Player.Back();
		Player.RunSeconds(0.3f);
		Assert.True(Shows(L._("menu")), Player.Show());

		// In the pause menu the language button's label ends with a colon.
		Tap(L._("language") + ":");
		Tap("RUSSIAN");
		Assert.Equal("russian", L.Localization.CurrentLanguage);
		Assert.True(Shows(L._("language") + ":"), Player.Show());

		Assert.True(Options.SoundEffects);
		// While sound is on its button reads "on"; tapping it turns sound effects off.
		Tap(L._("on"));
		Assert.False(Options.SoundEffects);

		Tap(L._("back"));
		Assert.False(Shows(L._("menu")));
		// The month screen takes taps again.
		TapCentre();
		CloseHelp(0);

		Player.Back();
		Player.RunSeconds(0.3f);
		Tap(L._("main_menu"));
		// Compared in lower case, since the scene was registered as "mainMenu".
		Assert.Equal("mainmenu", Player.CurrentScene.ToLower());
		Player.Stop();
	}

	[Fact]
	public void SaveAndResume_AfterAKillGoesOnFromTheStageAfterTheAnsweredDecision()
	{
		var data = NewFolder();
		StartMenu(data);
		NewGameThroughMenu();
		var decision = OpenFirstDecision();
		Tap(L._("apply"));
		var loyal = Game.inst.AllFractions.Select(f => f.Loyal).ToArray();
		int money = Game.inst.Money;

		// The app is killed (no pause, no OnDestroy): only the game's own saves are on disk.
		StartMenu(data);
		Assert.NotNull(Game.inst);
		Tap(L._("play"));
		Tap(L._("load_game"));
		Assert.Equal("game", Player.CurrentScene);
		Player.RunSeconds(3.2f);
		Assert.True(Shows(L._("new_month")), Player.Show());
		TapCentre();
		// The police report comes next, not the decision again.
		Assert.True(Shows(L._("request_full_info")), Player.Show());
		Assert.Equal(loyal, Game.inst.AllFractions.Select(f => f.Loyal).ToArray());
		Assert.Equal(money, Game.inst.Money);
		// The decision answered before the kill is not drawn again.
		Assert.NotEqual(decision.Id, Game.inst.GetNewDecision().Id);
		Player.Stop();
	}

	/// <summary>
	/// A game at difficulty 0 where every fraction is loyal (6) and of power 6, so nobody plots
	/// until a test says so.
	/// </summary>
	static Game NewGame(params AddonClass[] addons)
	{
		// "rules" is registered with no behaviours, so only Options.Init and Game.Init set up the
		// game.
		Player.RegisterScene("rules");
		Player.Start("rules", NewFolder());
		Options.Init();
		Game.Init(0, addons);
		foreach (var f in Game.inst.AllFractions)
		{
			f.Loyal = 6;
			f.Power = 6;
		}
		return Game.inst;
	}

	/// <summary>
	/// Arguments alternate fraction and amount: Values(Army, 2, Worker, -1) gives two entries. Each
	/// amount must be a boxed int, and an odd count throws at pairs[i + 1].
	/// </summary>
	static ListPlus<FractionValue> Values(params object[] pairs)
	{
		var list = new ListPlus<FractionValue>();
		for (int i = 0; i < pairs.Length; i += 2)
			list.Add(new FractionValue((FractionEnum)pairs[i], (int)pairs[i + 1]));
		return list;
	}

	static PoliticalAction Action(int id, bool singleUse = true)
	{
		// Group 3 holds ids 45 to 49 in the shipped data; these actions carry no powers or
		// loyalty, so any effect seen comes from their id.
		return new PoliticalAction { Id = id, GroupId = 3, SingleUse = singleUse, Powers = Values(), Loyalty = Values() };
	}

	[Fact]
	public void RejectedDecision_CostsOnlyItsAuthorTheLoyaltyItWouldHaveGained()
	{
		var game = NewGame();
		Func<FractionEnum, Decision> make = author => new Decision
		{
			Id = 1000, Author = (int)author, Money = -20000, MoneyRecurring = -1000,
			Loyalty = Values(FractionEnum.Army, 2, FractionEnum.Worker, -1),
			Powers = Values(FractionEnum.Army, 1)
		};
		var army = game.GetFraction(FractionEnum.Army);
		var worker = game.GetFraction(FractionEnum.Worker);

		var rejected = make(FractionEnum.Army);
		// Rejected, the Army author loses the 2 it would have gained (6 - 2 = 4). Worker loyalty,
		// Army power and money stay unchanged, yet the decision is still marked used.
		game.ApplyDecision(rejected, false);
		Assert.Equal(4, army.Loyal);
		Assert.Equal(6, worker.Loyal);
		Assert.Equal(6, army.Power);
		Assert.Equal(Game.DiffMoney[0], game.Money);
		Assert.Equal(-50000, game.MoneyRecurring);
		Assert.True(rejected.AlreadyInUse);

		// An author the decision does not please loses nothing.
		game.ApplyDecision(make(FractionEnum.Landowner), false);
		Assert.Equal(new[] { 4, 6, 6 }, new[] { army.Loyal, worker.Loyal, game.GetFraction(FractionEnum.Landowner).Loyal });

		// Accepted: Army loyalty 4 + 2 = 6, Worker 6 - 1 = 5, Army power 6 + 1 = 7, money falls by
		// 20000, recurring money goes from -50000 to -51000.
		game.ApplyDecision(make(FractionEnum.Army), true);
		Assert.Equal(new[] { 6, 5, 7 }, new[] { army.Loyal, worker.Loyal, army.Power });
		Assert.Equal(Game.DiffMoney[0] - 20000, game.Money);
		Assert.Equal(-51000, game.MoneyRecurring);
	}

	[Fact]
	public void Revolution_FormsCountsDownAndBegins_OrBreaksUp()
	{
		var game = NewGame();
		game.GetFraction(FractionEnum.Army).Loyal = 3;
		game.GetFraction(FractionEnum.Worker).Loyal = 2;
		game.GetFraction(FractionEnum.Landowner).Loyal = 9;
		game.GetFraction(FractionEnum.FSO).Loyal = 8;
		// Army at 3 and Worker at 2 make the mood Revolution, while the high loyalty of Landowner
		// and FSO does not.
		Assert.Equal(MoodEnum.Revolution, game.Moods.Status);

		// 6 + 6 against the 9 needed at difficulty 0: it forms, and that month does not end.
		game.NextMonth();
		Assert.Equal(new[] { FractionEnum.Army, FractionEnum.Worker }, game.Revolt.Members.Select(f => f.Name).OrderBy(n => n).ToArray());
		// ElapsedTime starts at 2, drops by one each month, and the revolution begins on the month
		// after it reaches 1.
		Assert.Equal(2, game.Revolt.ElapsedTime);
		Assert.Equal(1, game.MonthCount);

		game.NextMonth();
		Assert.Equal(1, game.Revolt.ElapsedTime);
		Assert.False(game.IsRevolutionBegin);
		Assert.Equal(2, game.MonthCount);

		game.NextMonth();
		Assert.True(game.IsRevolutionBegin);
		// Partisans never help; the loyal (8 and up) may.
		Assert.Equal(new[] { FractionEnum.Landowner, FractionEnum.FSO }, game.Revolt.CanHelp.Select(f => f.Name).OrderBy(n => n).ToArray());

		// 2 guards x 2 and an ally of 9 against 12: the rebels lose, and killing them all leaves
		// them nothing and the ally at full power.
		game.Revolt.SelectedAlly = game.GetFraction(FractionEnum.Landowner);
		game.Revolt.SelectedAlly.Power = 9;
		game.CalcRevolution();
		Assert.False(game.Revolt.IsRevolitionSuccess);
		game.RevolutionWinDecision(true);
		// Killing the members leaves each one's power and loyalty at 0, and the ally's power rises
		// from 9 to 10.
		Assert.All(game.Revolt.Members, f => Assert.Equal(0, f.Power + f.Loyal));
		Assert.Equal(10, game.Revolt.SelectedAlly.Power);

		// A rebel won back leaves, and too weak a revolution breaks up.
		game = NewGame();
		game.GetFraction(FractionEnum.Army).Loyal = 3;
		game.GetFraction(FractionEnum.Worker).Loyal = 2;
		game.NextMonth();
		// Worker at 5 has been won back and leaves. Army alone, at power 6, is below the 9 needed,
		// so Revolt becomes null.
		game.GetFraction(FractionEnum.Worker).Loyal = 5;
		game.NextMonth();
		Assert.Null(game.Revolt);
	}

	[Fact]
	public void Killers_PlotAndStrike()
	{
		var game = NewGame();
		var army = game.GetFraction(FractionEnum.Army);
		army.Loyal = 2;
		army.Power = 2;
		// One fraction at loyalty 2 and power 2 gives the assassination mood, with only Army
		// named.
		Assert.Equal(MoodEnum.Assasination, game.Moods.Status);
		Assert.Equal(Fraction.GetName(FractionEnum.Army), game.Moods.GetNames());

		game.NextMonth();
		Assert.Equal(2, army.KillerProgress);
		game.BuyFullInfo();
		Assert.True(army.IsKillerKnown);
		// One month costs 50000 of the recurring money, and the full report costs PoliceOrderCost
		// more.
		Assert.Equal(Game.DiffMoney[0] - 50000 - Game.PoliceOrderCost, game.Money);
		game.NextMonth();
		// That month no attempt is made, though Army is now a known killer.
		Assert.Equal(KillerStatus.None, game.killer);
		// One known killer against 2 guards and a fully loyal FSO: 50 + 10 + 40 + 5, he fails.
		game.GetFraction(FractionEnum.FSO).Loyal = 10;
		game.NextMonth();
		Assert.Equal(new[] { FractionEnum.Army }, game.KillerList.ToArray());
		Assert.Equal(KillerStatus.Fail, game.killer);

		// The next month a revolution forms instead, and no attempt is made.
		army.Power = 6;
		game.GetFraction(FractionEnum.Worker).Loyal = 2;
		game.NextMonth();
		Assert.NotNull(game.Revolt);
		Assert.Equal(KillerStatus.None, game.killer);

		// Four plot, one is won back and gives up; three killers always strike home.
		game = NewGame();
		foreach (var name in new[] { FractionEnum.Army, FractionEnum.Worker, FractionEnum.Landowner, FractionEnum.FSO })
		{
			game.GetFraction(name).Loyal = 1;
			game.GetFraction(name).Power = 0;
		}
		game.NextMonth();
		// Army at loyalty 5 gives up: its KillerProgress becomes -1 and it is not in the final
		// KillerList.
		game.GetFraction(FractionEnum.Army).Loyal = 5;
		game.NextMonth();
		Assert.Equal(-1, game.GetFraction(FractionEnum.Army).KillerProgress);
		game.NextMonth();
		Assert.Equal(new[] { FractionEnum.Worker, FractionEnum.Landowner, FractionEnum.FSO }, game.KillerList.OrderBy(n => n).ToArray());
		Assert.Equal(KillerStatus.Success, game.killer);
	}

	[Fact]
	public void Credit_AcceptedRefusedForLoyaltyRefusedForReach()
	{
		var game = NewGame();
		game.GetFraction(FractionEnum.American).Loyal = 10;
		game.Money = 100000;
		var usa = Action(45);
		game.ApplyDecision(usa, true);
		Assert.Equal(CreditStatusEnum.Accepted, game.CreditStatus);
		Assert.Equal(FractionEnum.American, game.CreditFraction);
		// (10 - 3) x 50 x 0.75..1 thousand
		Assert.InRange(game.CreditMoney, 262000, 350000);
		Assert.Equal(0, game.CreditMoney % 1000);
		Assert.True(usa.AlreadyInUse);
		Assert.Equal(1, PlayerPrefs.GetInt("credit_7", 0));

		// Loyalty 3 gives (3 - 3) x 50 = 0, so the Russians refuse and nothing is lent.
		game.GetFraction(FractionEnum.Russian).Loyal = 3;
		game.ApplyDecision(Action(46), true);
		Assert.Equal(CreditStatusEnum.RejectedLoyalty, game.CreditStatus);
		Assert.Equal(FractionEnum.Russian, game.CreditFraction);
		Assert.Equal(0, game.CreditMoney);

		// At most 350000 is lent, to no one holding more than twice that.
		game.GetFraction(FractionEnum.Rumbia).Loyal = 10;
		// 700001 is more than twice the 350000 limit, so Rumbia refuses despite loyalty 10 and the
		// money stays as it was.
		game.Money = 700001;
		game.ApplyDecision(Action(47), true);
		Assert.Equal(CreditStatusEnum.RejectedReach, game.CreditStatus);
		Assert.Equal(0, game.CreditMoney);
		Assert.Equal(700001, game.Money);
	}

	[Fact]
	public void Bank_TakesHalfTheMoneyInWholeThousands_AndStaysOnOffer()
	{
		var game = NewGame();
		game.Money = 123456;
		var bank = Action(49, false);
		// Half of 123456 is 61728, cut to 61000, which leaves 62456. The second deposit takes half
		// of 62456, 31228, cut to 31000, for 92000 banked and 31456 left.
		game.ApplyDecision(bank, true);
		Assert.Equal(61000, game.MoneyInBank);
		Assert.Equal(62456, game.Money);
		// A bank action made with singleUse false is not marked used and can be applied again.
		Assert.False(bank.AlreadyInUse);
		game.ApplyDecision(bank, true);
		Assert.Equal(92000, game.MoneyInBank);
		Assert.Equal(31456, game.Money);
	}

	static Game War(int fsoPower)
	{
		var game = NewGame(new AddonTheWar(true, 0));
		// Rumbia at loyalty 0 lets the war start, as IsTheWarCanStart confirms.
		game.GetFraction(FractionEnum.Rumbia).Loyal = 0;
		game.GetFraction(FractionEnum.FSO).Power = fsoPower;
		Assert.True(game.IsTheWarCanStart());
		game.NextMonth();
		Assert.Equal(4, game.TheWarElapsed);
		// The war's 4 months: everyone's loyalty reads 2 higher.
		Assert.Equal(8, game.GetFractionLoyal(FractionEnum.Army));
		for (int i = 0; i < 4; i++)
			game.NextMonth();
		Assert.Equal(0, game.TheWarElapsed);
		Assert.Equal(0, game.GetFraction(FractionEnum.Rumbia).Power);
		// After the war Rumbia has power 0 and Worker loyalty has gone from 6 to 7.
		Assert.Equal(7, game.GetFraction(FractionEnum.Worker).Loyal);
		return game;
	}

	[Fact]
	public void War_WonWithMorePowerThanRumbiaTimesFour_LostWithEqual()
	{
		Assert.True(War(7).IsTheWarWinned);   // 6 + 6 + 6 + 7 against 6 x 4
		Assert.False(War(6).IsTheWarWinned);  // 24 against 24
	}

	[Fact]
	public void Score_RowsAddUpToTheTotal()
	{
		var game = NewGame();
		foreach (var f in game.AllFractions)
			f.Loyal = 5;
		game.MonthCount = 12;
		game.MoneyInBank = 300000;

		game.CalcGameScore(true);
		// Column 1 of score rows 0 to 3 holds each row's points as text; here 80 + 120 + 50 + 45 =
		// 295.
		var points = Enumerable.Range(0, 4).Select(r => int.Parse(game.scoreResult[r, 1])).ToArray();
		Assert.Equal(new[] { 80, 120, 50, 45 }, points);
		Assert.Equal(295, game.TotalScore);
		Assert.Equal(295, PlayerPrefs.GetInt("total_score_0", 0));

		// With false, row 2 scores 0, so the total drops by its 50 to 245. The stored
		// total_score_0 stays 295, and PrevScore shows 295.
		game.CalcGameScore(false);
		Assert.Equal("0", game.scoreResult[2, 1]);
		Assert.Equal(245, game.TotalScore);
		Assert.Equal(295, game.PrevScore);
		Assert.Equal(295, PlayerPrefs.GetInt("total_score_0", 0));
	}

	[Fact]
	public void SavedGame_LoadsBackAsTheSameGame()
	{
		var game = NewGame();
		var decision = game.GetNewDecision();
		game.ApplyDecision(decision, true);
		game.GetFraction(FractionEnum.Army).Loyal = 1;
		game.GetFraction(FractionEnum.Worker).Loyal = 1;
		game.NextMonth();
		// Saved over a longer file, it leaves none of that file behind.
		File.WriteAllBytes(Game.SavePath, new byte[1 << 20]);
		game.Save();
		string fresh = Path.Combine(Path.GetDirectoryName(Game.SavePath), "fresh.o");
		Options.SerializeToFile(game, fresh);
		Assert.Equal(File.ReadAllBytes(fresh), File.ReadAllBytes(Game.SavePath));

		var loaded = Game.TryGet();
		Assert.NotNull(loaded);
		// The loaded game serializes to the same string as the one saved.
		Assert.Equal(Options.SerializeToString(game), Options.SerializeToString(loaded));
		// Shared fractions stay shared.
		Assert.Same(loaded.GetFraction(FractionEnum.Army), loaded.Revolt.Members.First(f => f.Name == FractionEnum.Army));
		// And its lists still draw at random.
		var next = loaded.GetNewDecision();
		// The next decision is new and unused, and differs from the one applied before saving.
		Assert.False(next.AlreadyInUse);
		Assert.NotEqual(decision.Id, next.Id);
	}
}
