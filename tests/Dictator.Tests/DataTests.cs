/*
 * Boots the player on a scene, with a new temporary data folder, and checks which content ids a
 * new game loads. The first test taps Play, New game and Easy from the main menu, then checks the
 * starting money, month and fractions. The second starts an empty scene and inits the game at
 * difficulty 1 with the war addon. Both end by comparing the summary from Loaded with a fixed
 * string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests
{
	/// <summary>
	/// Base and War have the shape Loaded builds: decisions, then the sorted ids of action groups 0
	/// to 3 split by bars, then news. War has decision 22 where Base has 23, no action 13, an added
	/// action 38, and news 5 where Base has 6.
	/// </summary>
	const string Base = "decisions 1,2,3,4,5,16,20,21,23; actions 1,2,3,4,5,6,7 | 10,11,12,13 | 31,36,37,40,42 | 45,46,47,48,49; news 1,2,3,4,6";
	const string War = "decisions 1,2,3,4,5,16,20,21,22; actions 1,2,3,4,5,6,7 | 10,11,12 | 31,36,37,38,40,42 | 45,46,47,48,49; news 1,2,3,4,5";

	static void Start(string scene)
	{
		// Each start gets its own folder under the temp path, named with a fresh GUID.
		var data = Path.Combine(Path.GetTempPath(), "dictator-data-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		Player.RegisterScene("mainMenu", typeof(MainMenu), typeof(TouchHelper));
		Player.RegisterScene("game", typeof(GameBehaviour), typeof(TouchHelper));
		Player.RegisterScene("empty");
		Player.Start(scene, data);
	}

	// The ids the new game loaded: decisions and news drawn and applied until none is left,
	// actions by group.
	static string Loaded()
	{
		var game = Game.inst;
		var decisions = Drain(game.GetNewDecision);
		// The first decision drawn must be 20 or 21; it is read before the rest are drained.
		Assert.Contains(decisions[0], new[] { 20, 21 });
		var news = Drain(game.GetNews);
		var groups = Enumerable.Range(0, 4).Select(g => Ids(game.GetActions(g).Select(o => o.Id)));
		return "decisions " + Ids(decisions) + "; actions " + string.Join(" | ", groups) + "; news " + Ids(news);
	}

	static List<int> Drain(Func<IAdvice> next)
	{
		var ids = new List<int>();
		// The 100-id cap ends the loop even if next never returns null.
		for (var advice = next(); advice != null && ids.Count < 100; advice = next())
		{
			ids.Add(advice.Id);
			Game.inst.ApplyDecision(advice, true);
		}
		return ids;
	}

	static string Ids(IEnumerable<int> ids)
	{
		return string.Join(",", ids.OrderBy(i => i));
	}

	[Fact]
	public void NewGameFromMenu_IsBuiltFromShippedData()
	{
		Start("mainMenu");
		Player.RunSeconds(1);
		foreach (var text in new[] { "Play", "New game", "Easy" })
		{
			Assert.True(Player.Tap(text), text);
			Player.RunSeconds(1);
		}
		Assert.Equal("game", Player.CurrentScene, true);

		var game = Game.inst;
		Assert.Equal(0, game.Difficulty);
		Assert.Equal(500000, game.Money);
		Assert.Equal(-50000, game.MoneyRecurring);
		Assert.Equal(1, game.MonthCount);
		// Cast to int, the eight fraction names must run 0 to 7 in order.
		Assert.Equal(Enumerable.Range(0, 8), game.AllFractions.Select(f => (int)f.Name));
		foreach (var f in game.AllFractions)
		{
			var strong = f.Name == FractionEnum.American || f.Name == FractionEnum.Russian;
			Assert.Equal(strong ? 10 : 6, f.Power);
			if (f.Name == FractionEnum.Partisan)
				Assert.Equal(0, f.Loyal);
			else
				Assert.InRange(f.Loyal, 5, 7);
		}
		Assert.Equal(Base, Loaded());
		Player.Stop();
	}

	[Fact]
	public void WarAddon_AddsItsEntries_AndHidesThoseItRemoves()
	{
		Start("empty");
		Game.Init(1, new AddonClass[] { new AddonTheWar(true, 0) });
		// This log line goes with War's group 1, which stops at 12 where Base's ends with 13.
		Assert.Contains("pass action 13", Player.Log);
		Assert.Equal(War, Loaded());
		Player.Stop();
	}
}
