/*
 * Runs one game session: it builds the factions and loads decisions, political actions and news
 * from XML resources, filtered by the owned addons, then applies the player's choices and advances
 * the game a month at a time. Init must run first; it sets the static inst and the thresholds the
 * rest reads. ApplyDecision changes loyalty, power and money and then clears the cached Moods.
 * NextMonth uses the same loyalty thresholds to form or dissolve a revolution, count down
 * assassination plots, reshuffle which actions are offered and charge recurring money. Most
 * changes end with Save writing the whole object to SavePath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;

using UnityEngine;
using DalriVex.Center;

[Serializable]
public class Game
{
	public static Game inst;
	
	public int Progress;
	public List<AddonClass> Addons;
	
	/// <summary>
	/// Money can be negative
	/// </summary>
	public int Money;
	/// <summary>
	/// Can change
	/// </summary>
	public int MoneyRecurring;
	public int MoneyInBank;
	
	/// <summary>
	/// Starts at 1 in Init and goes up once per NextMonth call that reaches the end; CalcGameScore
	/// gives 10 points per month.
	/// </summary>
	public int MonthCount;
	
	public Revolution Revolt;
	public bool IsRevolutionBegin;
	public bool HelicopterPurchased;
	public bool isSecurityPurchased;
	public KillerStatus killer;
	public List<FractionEnum> KillerList;
	
	public int Difficulty;
	public CreditStatusEnum CreditStatus;
	public FractionEnum CreditFraction;
	
	/// <summary>
	/// -1 means no war; any value above -1 makes GetFractionLoyal add 2 to every faction's loyalty.
	/// </summary>
	public int TheWarElapsed;
	public bool IsTheWarWinned;
	

	/// <summary>
	/// Starts at 2 and goes up by one each time action Id 40 is applied; read only through
	/// GetSecurityCount, which hides it while Money is not positive.
	/// </summary>
	private int securityCount;

	/// <summary>
	/// Makes CalcRunSuccess roll only once per game object.
	/// </summary>
	private bool alreadyCalcRun;
	
	private Decision currentDecision;
	private ListPlus<Fraction> fractions;
	private ListPlus<Decision> decisions;
	private ListPlus<PoliticalAction> actions;
	private ListPlus<News> newslist;
	private News currentnews;
	
	public int TotalScore;
	public int PrevScore;
	
	public int CreditMoney;

	/// <summary>
	/// [4,2] .0 name 
	/// .1 value
	/// </summary>
	public string[,] scoreResult;

	/// <summary>
	/// These three tables are indexed by Difficulty, so only 0, 1 and 2 are valid; any other value
	/// throws in Init and CalcCredit.
	/// </summary>
	public static int[] DiffMoney = new int[] { 500000, 400000, 300000 };
	public static int[] DiffLoyal = new int[] { 6, 5, 5 };
	public static int[] DiffReqPower = new int[] { 9, 10, 11 };
	
	public static int PoliceOrderCost = 1000;
	
	
	/// <summary>
	/// A faction whose effective loyalty is at or below this (3 after Init) can join a revolution
	/// or start a plot.
	/// </summary>
	private int minLoyal;
	/// <summary>
	/// Summed power the revolt members need; with every faction at power 6, two low-loyalty members
	/// give 12, which passes on all three difficulties.
	/// </summary>
	private int minPower;
	private int minPlanningCount { get { return UnityEngine.Random.Range(2, 3); } }
	
	private MoodsClass moods;
	public MoodsClass Moods
	{
		// Built lazily and cached until ApplyDecision sets moods to null. A revolution mood needs
		// summed member power of at least minPower. The assassination branch is only checked when
		// some revolt member exists but their power falls short.
		get
		{
			if (moods == null)
			{
				moods = new MoodsClass();
				moods.Status = MoodEnum.Neitral;
				moods.Members = new ListPlus<Fraction>();
				
				IEnumerable<Fraction> revoltMembers = fractions.Where(o => revoltFractions.Contains(o.Name) && GetFractionLoyal(o) <= minLoyal);
				IEnumerable<Fraction> killerMembers = fractions.Where(o => killerFractions.Contains(o.Name) && GetFractionLoyal(o) <= minLoyal);
				
				if (revoltMembers.Count() > 0)
				{
					int power = revoltMembers.Select(o => o.Power).Sum();
					if (power >= minPower)
					{
						moods.Status = MoodEnum.Revolution;
						moods.Members.AddValues(revoltMembers);
					}
					else if (killerMembers.Count() > 0)
					{
						moods.Status = MoodEnum.Assasination;
						moods.Members.AddValues(killerMembers);
					}
				}
			}

			return moods;
		}
	}
	
	
	/// <summary>
	/// Partisan is only in revoltFractions, so it can join a revolution but never starts an
	/// assassination plot.
	/// </summary>
	private FractionEnum[] killerFractions = new FractionEnum[]
	{
		FractionEnum.Army,
		FractionEnum.Landowner, 
		FractionEnum.Worker,
		FractionEnum.FSO,
	};
	
	private FractionEnum[] revoltFractions = new FractionEnum[]
	{
		FractionEnum.Army,
		FractionEnum.Landowner, 
		FractionEnum.Worker,
		FractionEnum.Partisan,
		FractionEnum.FSO
	};
	
	
	
	public static void Init(int difficulty, IEnumerable<AddonClass> addons)
	{
		// Addons is filled before the Load calls because all three skip entries whose addon is not
		// owned. minLoyal is set before UpdatePoliticalActions, and inst is assigned last.
		Game game = new Game();
		game.Difficulty = difficulty;
		game.MonthCount = 1;
		game.securityCount = 2;
		
		game.Money = DiffMoney[difficulty];
		
		game.MoneyRecurring = -50000;

		game.Addons = new List<AddonClass>();
		game.Addons.AddRange(addons);
		
		game.fractions = new ListPlus<Fraction>();
		foreach (var item in GUIPlus.GetEnumValues<FractionEnum>())
		{			
			Fraction fraction = new Fraction(item);
			fraction.Power = 6; 
			// Random.Range with int bounds excludes the upper bound, so the spread is -1, 0 or +1:
			// on difficulty 0 the loyalty is 5, 6 or 7.
			fraction.Loyal = DiffLoyal[difficulty] + UnityEngine.Random.Range(-1, 2);
			
			if (item == FractionEnum.Partisan)
			{
				fraction.Loyal = 0;
			}
			else if (item == FractionEnum.American || item == FractionEnum.Russian)
			{
				fraction.Power = 10;
			}
			
			game.fractions.Add(fraction);
		}
		
		game.LoadDecisions();
		game.LoadActions();
		game.LoadNews();
		
		game.TheWarElapsed = -1;
		
		game.minLoyal = 3;
		game.minPower = DiffReqPower[difficulty];
		
		game.UpdatePoliticalActions();
		
		inst = game;
	}

	/// <summary>
	/// A missing element, or text that is not an integer, gives 0, so absent optional fields read
	/// as zero.
	/// </summary>
	private int ReadField(XmlElement elem)
	{
		int result = 0;
		if (elem != null)
		{
			int.TryParse(elem.InnerText, out result);
		}
		return result;
	}
	
	private int ReadField(XmlAttribute elem)
	{
		int result = 0;
		if (elem != null)
		{
			int.TryParse(elem.Value, out result);
		}
		return result;
	}
	
	public void LoadDecisions()
	{
		decisions = new ListPlus<Decision>();
		
		TextAsset text = Resources.Load("Database/decisions", typeof(TextAsset)) as TextAsset;
		
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(text.text);
		
		XmlNode root = doc["root"];
		foreach (XmlNode node in root.ChildNodes)
		{
			Decision decision = new Decision();
			// The addon attribute holds the addon Id plus one, so 0 means the entry needs no
			// addon; addon Id 0 is written as 1.
			decision.Addon = ReadField(node.Attributes["addon"]);
			if (decision.Addon != 0)
			{
				if (!Addons.Select(o => o.Id + 1).Contains(decision.Addon))
				{
					continue;
				}
			}
			// remove_addon uses the same plus-one numbering and drops the entry when that addon is
			// owned.
			int removeAddon = ReadField(node.Attributes["remove_addon"]);
			if (removeAddon > 0)
			{
				if (Addons.Select(o => o.Id + 1).Contains(removeAddon))
				{
					continue;
				}
			}
			// Unlike the optional fields, a missing id attribute or a non-numeric one throws here
			// and stops the load.
			decision.Id = Int32.Parse(node.Attributes["id"].Value);
			
			decision.Author = ReadField(node["fraction"]);
			decision.Money = ReadField(node["money"]);
			decision.MoneyRecurring = ReadField(node["money_recurring"]);
			
			decision.Powers = new ListPlus<FractionValue>();
			if (node["powers"] != null)
			{
				foreach (XmlNode power in node["powers"].ChildNodes)
				{
					// Each child of powers or loyalty carries the faction as a numeric id
					// attribute and the change as its text; text that is not a number becomes 0.
					FractionEnum frac = (FractionEnum)(Int32.Parse(power.Attributes["id"].Value));
					int value = 0;
					Int32.TryParse(power.InnerText, out value);
					decision.Powers.Add(new FractionValue(frac, value));
				}
			}
			
			decision.Loyalty = new ListPlus<FractionValue>();
			if (node["loyalty"] != null)
			{
				foreach (XmlNode loyalty in node["loyalty"].ChildNodes)
				{
					FractionEnum frac = (FractionEnum)(Int32.Parse(loyalty.Attributes["id"].Value));
					int value = 0;
					Int32.TryParse(loyalty.InnerText, out value);
					decision.Loyalty.Add(new FractionValue(frac, value));
				}
			}
			
			decisions.Add(decision);
		}
	}
	
	
	public void LoadActions()
	{
		actions = new ListPlus<PoliticalAction>();
		
		TextAsset text = Resources.Load("Database/actions", typeof(TextAsset)) as TextAsset;
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(text.text);
		XmlNode root = doc["root"];
		
		foreach (XmlNode node in root.ChildNodes)
		{
			PoliticalAction action = new PoliticalAction();
			action.Id = Int32.Parse(node.Attributes["id"].Value);
			action.Addon = ReadField(node.Attributes["addon"]);
			if (action.Addon != 0)
			{
				if (!Addons.Select(o => o.Id + 1).Contains(action.Addon))
				{
					continue;
				}
			}
			int removeAddon = ReadField(node.Attributes["remove_addon"]);
			// ContainAddon compares raw Ids, so subtracting one turns the plus-one value back into
			// an Id; this matches the check in the other two loaders.
			if (removeAddon > 0 && ContainAddon(removeAddon - 1))
			{
				UnityEngine.Debug.Log("pass action " + action.Id);
				continue;
			}
			action.SingleUse = ReadField(node.Attributes["single_use"]) == 1;
			action.GroupId = ReadField(node.Attributes["group_id"]);
			
			action.Money = ReadField(node["money"]);
			action.MoneyRecurring = ReadField(node["money_recurring"]);
			// A missing fraction element reads as 0 and casts to whichever FractionEnum member has
			// value 0.
			action.TargetFraction = (FractionEnum)ReadField(node["fraction"]);
			
			action.Powers = new ListPlus<FractionValue>();
			if (node["powers"] != null)
			{
				foreach (XmlNode power in node["powers"].ChildNodes)
				{
					FractionEnum frac = (FractionEnum)(Int32.Parse(power.Attributes["id"].Value));
					int value = 0;
					Int32.TryParse(power.InnerText, out value);
					action.Powers.Add(new FractionValue(frac, value));
				}
			}
			
			action.Loyalty = new ListPlus<FractionValue>();
			if (node["loyalty"] != null)
			{
				foreach (XmlNode loyalty in node["loyalty"].ChildNodes)
				{
					FractionEnum frac = (FractionEnum)(Int32.Parse(loyalty.Attributes["id"].Value));
					int value = 0;
					Int32.TryParse(loyalty.InnerText, out value);
					action.Loyalty.Add(new FractionValue(frac, value));
				}
			}
			
			actions.Add(action);
		}
	}
	
	
	public void LoadNews()
	{
		newslist = new ListPlus<News>();
		
		TextAsset text = Resources.Load("Database/news", typeof(TextAsset)) as TextAsset;
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(text.text);
		XmlNode root = doc["root"];
		
		foreach (XmlNode node in root.ChildNodes)
		{
			News news = new News();
			news.Addon = ReadField(node.Attributes["addon"]);
			if (news.Addon != 0)
			{
				if (!Addons.Select(o => o.Id + 1).Contains(news.Addon))
				{
					continue;
				}
			}
			int removeAddon = ReadField(node.Attributes["remove_addon"]);
			if (removeAddon > 0)
			{
				if (Addons.Select(o => o.Id + 1).Contains(removeAddon))
				{
					continue;
				}
			}
			news.Id = Int32.Parse(node.Attributes["id"].Value);
			
			news.Powers = new ListPlus<FractionValue>();
			if (node["powers"] != null)
			{
				foreach (XmlNode power in node["powers"].ChildNodes)
				{
					FractionEnum frac = (FractionEnum)(Int32.Parse(power.Attributes["id"].Value));
					int value = 0;
					Int32.TryParse(power.InnerText, out value);
					news.Powers.Add(new FractionValue(frac, value));
				}
			}
			
			news.Loyalty = new ListPlus<FractionValue>();
			if (node["loyalty"] != null)
			{
				foreach (XmlNode loyalty in node["loyalty"].ChildNodes)
				{
					FractionEnum frac = (FractionEnum)(Int32.Parse(loyalty.Attributes["id"].Value));
					int value = 0;
					Int32.TryParse(loyalty.InnerText, out value);
					news.Loyalty.Add(new FractionValue(frac, value));
				}
			}
			
			newslist.Add(news);
		}
	}
	
	
	/// <summary>
	/// Takes the addon's own Id, not the plus-one value the XML files use.
	/// </summary>
	public bool ContainAddon(int id)
	{
		return Addons.Any(o => o.Id == id);
	}
	
	/// <summary>
	/// Effective loyalty, which all revolt and plot checks use. Army and FSO drop to 0 while Money
	/// is not positive. During a war every faction gains 2, capped at 10: a loyalty of 9 reads as
	/// 10.
	/// </summary>
	public int GetFractionLoyal(FractionEnum name)
	{
		if ((name == FractionEnum.Army || name == FractionEnum.FSO) && Money <= 0)
		{
			return 0;
		}
		
		if (TheWarElapsed > -1)
		{
			return Mathf.Clamp(GetFraction(name).Loyal + 2, 0, 10);
		}
		return GetFraction(name).Loyal;
	}
	
	public int GetFractionLoyal(Fraction f)
	{		
		return GetFractionLoyal(f.Name);
	}
	
	public int GetSecurityCount()
	{
		if (Money <= 0)
		{
			return 0;
		}
		return securityCount; 
	}
	
	public bool IsTheWarCanStart()
	{
		// The war needs addon Id 0 owned, Rumbia's effective loyalty below 3 and its raw power
		// above 3.
		return GetFractionLoyal(FractionEnum.Rumbia) < 3 && GetFraction(FractionEnum.Rumbia).Power > 3 && ContainAddon(0);
	}
	
	public Fraction GetFraction(FractionEnum fracName)
	{
		return fractions.GetFirst(o => o.Name == fracName);
	}
	
	public ListPlus<Fraction> AllFractions { get { return fractions; } }
	
	public static Game TryGet()
	{
		return Options.DeserializeFromFile<Game>(SavePath);
	}
	
	
	public static string SavePath
	{
		get
		{
			return Path.Combine(Application.persistentDataPath, "game.o");
		}
	}
	
	public void CalcGameScore(bool isAlive)
	{
		float bonus = 0;
		
		int fractionLoyalValue = fractions.Select(o => o.Loyal).Sum();
		// Loyalty points and months are added first, so the +25% survival bonus applies only to
		// them and not to bank money. Example: a loyalty sum of 40 gives 80 and 12 months give
		// 120; alive adds 50, for 250, and the "alive" row shows that 50.
		bonus += fractionLoyalValue * 2;
		
		bonus += MonthCount * 10;
		
		// The bonus is rounded before being added, so the "alive" row shows exactly the points it
		// gave.
		int aliveBonus = isAlive ? Mathf.RoundToInt(bonus * 0.25f) : 0;
		bonus += aliveBonus;
		
		// 15 points per 100000 in the bank: 200000 gives 30.
		int bankMoneyValue = Mathf.RoundToInt(MoneyInBank / 100000f * 15);
		bonus += bankMoneyValue;
		
			
		
		TotalScore = Mathf.RoundToInt(bonus);
		// The best score is kept per difficulty under total_score_<Difficulty> and is overwritten
		// only when beaten.
		PrevScore = PlayerPrefs.GetInt("total_score_" + Difficulty, 0);
		
		if (TotalScore > PrevScore)
		{
			PlayerPrefs.SetInt("total_score_" + Difficulty, TotalScore);
			PlayerPrefs.Save();
		}
		
		scoreResult = new string[,]
		{
			{ string.Format("{0}%", (fractionLoyalValue * 10)), (fractionLoyalValue * 2).ToString() },
			{ string.Format("{1} {0}", L._("month_short"), MonthCount), (MonthCount * 10).ToString() },
			{ isAlive ? L._("yes") + " +25%" : L._("no"), aliveBonus.ToString() },
			{ MoneyInBank.ToString(), bankMoneyValue.ToString() },
			
		};
		
		// Scores above 1000 are still saved locally but are not submitted.
		if (TotalScore > 1000)
		{
			return;
		}
		
		if (Difficulty == 0)
		{
			SGStoreGameServices.SubmitScore("YOUR_LEADERBOARD_ID_EASY", TotalScore);
		}
		else if (Difficulty == 1)
		{
			SGStoreGameServices.SubmitScore("YOUR_LEADERBOARD_ID_NORMAL", TotalScore);
		}
		else if (Difficulty == 2)
		{
			SGStoreGameServices.SubmitScore("YOUR_LEADERBOARD_ID_HARD", TotalScore);
		}
	}
	
	public void CalcRunSuccess()
	{
		// A later call keeps the first result even if HelicopterPurchased changes.
		if (alreadyCalcRun)
		{
			return;
		}
		
		int value;
		
		if (HelicopterPurchased)
		{
			value = 80;
			
			
		}
		else
		{
			//success = 100% - partisan.power * 10%
			value = 100 - GetFraction(FractionEnum.Partisan).Power * 10;
		}
		
		// Range(0, 100) yields 0 to 99, so the run succeeds with value percent chance; Partisan
		// power 6 gives 40%.
		this.Revolt.IsRunSuccess = UnityEngine.Random.Range(0, 100) < value;			
		
		alreadyCalcRun = true;
		
		Save();
	}
	
	
	public Decision GetNewDecision()
	{
		// While the help_2 preference is 0, decisions 20 and 21 come first. If both are used, the
		// general pick below runs instead.
		if (currentDecision == null && UnityEngine.PlayerPrefs.GetInt("help_2", 0) == 0)
		{
			currentDecision = decisions.GetRandomValue(o => !o.AlreadyInUse && (o.Id == 20 || o.Id == 21));
		}
		
		if (currentDecision == null)
		{
			// The picked decision stays current, and repeated calls return it, until ApplyDecision
			// clears it.
			currentDecision = decisions.GetRandomValue(o => !o.AlreadyInUse);
			Save();
		}
		// Checked on every call, so the achievement is unlocked once every loaded decision is
		// used.
		if (decisions.All(o => o.AlreadyInUse))
		{
			SGStoreGameServices.UnlockAchievement("YOUR_ACHIEVEMENT_ID_ALL_DECISIONS", true);
		}
		return currentDecision;
	}
	
	public News GetNews()
	{
		if (currentnews == null)
		{
			currentnews = newslist.GetRandomValue(o => !o.AlreadyInUse);
			Save();
		}
		return currentnews;
	}
	
	/// <summary>
	/// Only spending counts toward the achievement. The running total lives in PlayerPrefs across
	/// games, and each call can step the achievement at most once: a total of 90000 plus a spend of
	/// 20000 gives one step and keeps 10000.
	/// </summary>
	private void SpendMoney(int value)
	{
		if (value < 0)
		{
			int spend = UnityEngine.PlayerPrefs.GetInt("money_spend", 0);
			spend += -value;
			if (spend > 100000)
			{
				spend -= 100000;
				SGStoreGameServices.IncrementAchievementProgress("YOUR_ACHIEVEMENT_ID_MONEY_SPENT", 1, 1000);
			}
			UnityEngine.PlayerPrefs.SetInt("money_spend", spend);
			UnityEngine.PlayerPrefs.Save();
		}
		Money += value;
	}
	
	public void PurchaseMoney()
	{
		Money += 500000;
		
		PoliticalAction act = this.actions.FirstOrDefault(o => o.Id == 48);
		if (act != null)
		{
			act.AlreadyInUse = true;
		}
		else
		{
			Debug.LogWarning("PurchaseMoney.Action not Found!");
		}
		
		Save();
	}
	
	public void ApplyDecision(IAdvice adv, bool accepted)
	{
		// Clearing both makes the next GetNewDecision and GetNews calls pick fresh entries.
		currentDecision = null;
		currentnews = null;
		if (accepted)
		{
			foreach (var item in adv.Loyalty)
			{
				GetFraction(item.Name).ChangeLoyal(item.Value);
			}
			foreach (var item in adv.Powers)
			{
				GetFraction(item.Name).ChangePower(item.Value);
			}
			
			SpendMoney(adv.Money);
			this.MoneyRecurring += adv.MoneyRecurring;
		}
		else
		{
			// A rejection is cast to Decision, so a PoliticalAction must only be passed with
			// accepted true. The author's own loyalty change is reversed: an entry of +2 for the
			// author costs 2 loyalty.
			var dec = (Decision)adv;
			FractionEnum auth = (FractionEnum)dec.Author;
			var value = dec.Loyalty.GetFirst(o => o.Name == auth);
			if (value != null)
			{
				GetFraction(value.Name).ChangeLoyal(-value.Value);
			}
		}
		
		// Repeating actions stay available. Decisions, news and single-use actions are marked
		// used, so the random pickers and GetActions skip them.
		if (adv is PoliticalAction && !((PoliticalAction)adv).SingleUse)
		{
			
		}
		else
		{
			adv.AlreadyInUse = true;
		}
		
		if(adv is PoliticalAction)
		{
			SGStoreGameServices.IncrementAchievementProgress("YOUR_ACHIEVEMENT_ID_ACTIONS", 1, 100);
			if (adv.Id == 40)
			{
				SGStoreGameServices.IncrementAchievementProgress("YOUR_ACHIEVEMENT_ID_SECURITY", 1, 10);
				securityCount ++;
				isSecurityPurchased = true;
			}
			if (adv.Id == 42)
			{
				HelicopterPurchased = true;
			}
			if (adv.Id == 45)
			{
				CalcCredit(FractionEnum.American);
			}
			if (adv.Id == 46)
			{
				CalcCredit(FractionEnum.Russian);
			}
			if (adv.Id == 47)
			{
				CalcCredit(FractionEnum.Rumbia);
			}
			
			if (adv.Id == 31)
			{
				SGStoreGameServices.IncrementAchievementProgress("YOUR_ACHIEVEMENT_ID_ACTION_31", 1, 100);
			}
			if (adv.Id == 36)
			{
				SGStoreGameServices.UnlockAchievement("YOUR_ACHIEVEMENT_ID_ACTION_36", true);
			}
			if (adv.Id == 49)
			{
				CalcBankMoney();
			}
		}
		if (adv is Decision)
		{
			if (adv.Id == 16)
			{
				if (accepted)
				{
					SGStoreGameServices.UnlockAchievement("YOUR_ACHIEVEMENT_ID_DECISION_16", true);
				}
			}
		}	
		
		// Drops the cached mood so the next read of Moods uses the changed loyalty and power.
		moods = null;
		
		Save();
	}
	
	private void CalcBankMoney()
	{
		// Moves half of Money into the bank, rounded down to whole thousands: 250500 gives cost
		// 125, moving 125000.
		int cost = Money / 2000;
		MoneyInBank += cost * 1000;
		Money -= cost * 1000;
	}
	
	private void CalcCredit(FractionEnum frac)
	{
		CreditFraction = frac;
		
		// The credit scales with loyalty above 3. On difficulty 1, value is 40, and loyalty 7
		// gives 4 × 40 × a factor from 0.75 to 1.0. After rounding that is 120 to 160, so 120000
		// to 160000.
		int value = DiffMoney[Difficulty] / 10000;
		
		CreditStatus = CreditStatusEnum.None;
		
		float loyaltyBonus = GetFractionLoyal(frac) - 3;
		
		loyaltyBonus = loyaltyBonus * value * (UnityEngine.Random.value * 0.25f + 0.75f);
		
		int credit = Mathf.RoundToInt(loyaltyBonus) * 1000;
		
		if (credit <= 0)
		{
			CreditStatus = CreditStatusEnum.RejectedLoyalty;
			CreditMoney = 0;
		}
		else
		{
			// The credit is refused when Money is already more than twice the offered amount.
			if (Money > credit * 2)
			{
				CreditStatus = CreditStatusEnum.RejectedReach;
				CreditMoney = 0;
			}
			else
			{
				CreditStatus = CreditStatusEnum.Accepted;
				CreditMoney = credit;
				// Keys are built from the enum's int value: credit_5 is Rumbia's.
				PlayerPrefs.SetInt("credit_" + (int)frac, 1);
				PlayerPrefs.Save();
				
				if (PlayerPrefs.GetInt("credit_" + (int)FractionEnum.Rumbia, 0) == 1 && 
				    PlayerPrefs.GetInt("credit_" + (int)FractionEnum.Russian, 0) == 1 &&
				    PlayerPrefs.GetInt("credit_" + (int)FractionEnum.American, 0) == 1)
				{
					SGStoreGameServices.UnlockAchievement("YOUR_ACHIEVEMENT_ID_ALL_CREDITS", true);
				}
			}
		}
		
		
	}
	public List<PoliticalAction> GetActions(int groupId)
	{
		// Single-use actions drop out once used. CurrentlyDisabled is not filtered here, so the
		// caller has to check it.
		return actions.Where(o => o.GroupId == groupId && !o.AlreadyInUse).ToList();
	}
	
	public void BuyFullInfo()
	{
		SpendMoney(-PoliceOrderCost);
		foreach (var item in fractions)
		{
			// Only factions with an active plot are revealed; -1 means no plot.
			if (item.KillerProgress != -1)
			{
				item.IsKillerKnown = true;
			}
		}
		Save();
	}
	
	public void RevolutionWinDecision(bool killAll)
	{
		if (killAll)
		{
			// Requires Revolt to be set; the members keep their place in the faction list with
			// power and loyalty set to zero.
			foreach (var item in Revolt.Members)
			{
				item.Power = 0;
				item.Loyal = 0;
			}
			if (Revolt.SelectedAlly != null)
			{
				Revolt.SelectedAlly.Power = 10;
			}
		}
	}
	
	public void CalcRevolution()
	{
		// Each security unit counts as 2 and the ally adds its power. With enemy power 12, two
		// units and an ally of 6, value is (12 - 10) × 20 = 40. The revolution then succeeds on a
		// roll of 0 to 40, 41 chances in 100.
		int myForce = GetSecurityCount() * 2;
		if (Revolt.SelectedAlly != null)
		{
			myForce += Revolt.SelectedAlly.Power;
		}
		int enemyForce =Revolt.Members.Select(o => o.Power).Sum();
		
		int value = (enemyForce - myForce) * 20;
		Revolt.IsRevolitionSuccess = value >= UnityEngine.Random.Range(0, 100);
	}
	
	public void NextMonth()
	{
		// Cleared first, so a month in which a revolution forms or runs replays no earlier attempt.
		killer = KillerStatus.None;
		foreach (var item in Addons)
		{
			item.EndMonth();
		}

		// A lazy query, so each later Count, Sum or AddRange re-reads current loyalty.
		IEnumerable<Fraction> revoltMembers = fractions.Where(o => revoltFractions.Contains(o.Name) && GetFractionLoyal(o) <= minLoyal);
		
		foreach (var item in fractions)
		{
			if (GetFractionLoyal(item) > minLoyal)
			{
				// A faction whose loyalty has risen above the threshold drops any plot in
				// progress.
				item.KillerProgress = -1;
			}
		}
		
		if (Revolt != null)
		{
			Revolt.Members.AddNewOnly(revoltMembers);
			// Members are re-checked each month: new low-loyalty factions join and recovered ones
			// leave before the power test.
			Revolt.Members.Remove(Revolt.Members.Where(o => GetFractionLoyal(o) > minLoyal).ToList());
			
			int power = Revolt.Members.Select(o => o.Power).Sum();
			if (power >= minPower)
			{				
				Revolt.ElapsedTime--;
				Debug.Log("Revolt.ElapsedTime " + Revolt.ElapsedTime);
				// Once the countdown ends, CanHelp lists the revolt-eligible factions other than
				// Partisan whose effective loyalty is at least 8.
				if (Revolt.ElapsedTime < 1)
				{
					IsRevolutionBegin = true;
					Revolt.CanHelp = fractions.Where(o => revoltFractions.Contains(o.Name) && o.Name != FractionEnum.Partisan && !(GetFractionLoyal(o) < 8)).ToList();
				}
			}
			else
			{
				// With too little power the revolution dissolves, and the block below may start a
				// new one this same month.
				Revolt = null;
			}
		}
		
		if (Revolt == null)
		{
			
			if (revoltMembers.Count() > 0)
			{
				int power = revoltMembers.Select(o => o.Power).Sum();
				
				if (power >= minPower)
				{
					// A new revolution cancels every plot. The return then leaves without
					// UpdatePoliticalActions, without advancing MonthCount, without charging
					// MoneyRecurring and without saving.
					Revolt = new Revolution();
					Revolt.Members.AddRange(revoltMembers);
					Revolt.ElapsedTime = minPlanningCount;
					
					Debug.Log("Revolution Ready!");
					
					foreach (var item in fractions)
					{
						item.KillerProgress = -1;
					}
					
					return;
				}
			}
			
			
		
			KillerList = new List<FractionEnum>();
			
			foreach (var item in fractions.Where(o => killerFractions.Contains(o.Name) && GetFractionLoyal(o) <= minLoyal))
			{
				// -1 means no plot, so a newly low faction starts a countdown. Existing plots
				// count down by one, and a plot reaching 0 joins KillerList this month.
				if (item.KillerProgress == -1)
				{
					item.IsKillerKnown = false;
					item.KillerProgress = minPlanningCount;
					Debug.Log(string.Format("{0} new killer", item.Name));
				}
				else
				{
					item.KillerProgress --;
				}
				
				if (item.KillerProgress == 0)
				{
					KillerList.Add(item.Name);
					
					Debug.Log(string.Format("{0} killer ready", item.Name));
				}
			}
			
			if (KillerList.Count > 0)
			{
				// More than two ready plots succeed outright. Otherwise value is the chance of
				// Fail: one plot with two security units, FSO raw loyalty 5 and a known killer
				// gives 50 + 10 + 20 + 5 = 85.
				float value = 100;
				if (KillerList.Count > 2)
				{
					killer = KillerStatus.Success;
				}
				else
				{
					if (KillerList.Count == 1)
					{
						value = 50;
					}
					else if (KillerList.Count == 2)
					{
						value = 25;
					}
					
					value += GetSecurityCount() * 5;
					
					// Raw loyalty is used here, so neither the war bonus nor FSO's drop when Money
					// is not positive applies.
					value += GetFraction(FractionEnum.FSO).Loyal * 4;
					
					foreach (var item in KillerList)
					{
						if (GetFraction(item).IsKillerKnown)
						{
							value += 5; 
						}
					}
					
					if (value > UnityEngine.Random.value * 100)
					{
						killer = KillerStatus.Fail;
					}
					else
					{
						killer = KillerStatus.Success;
					}
				}
			}
		}
		
		UpdatePoliticalActions();

		MonthCount ++;		
		// Money is clamped to zero after recurring costs, so a month never ends with negative
		// Money.
		SpendMoney(MoneyRecurring);
		if (Money < 0)
		{
			Money = 0;
		}
		
		isSecurityPurchased = false;
		Save();
	}
	
	public void Save()
	{
		Options.SerializeToFile(this, SavePath);
	}
	
	
	public void UpdatePoliticalActions()
	{
		// Availability is rebuilt from scratch each call, so the hidden set changes every month.
		foreach (var item in actions)
		{
			item.CurrentlyDisabled = false;
		}
		
		DisableNonRepeatingActions(FractionEnum.Army);
		DisableNonRepeatingActions(FractionEnum.Landowner);
		DisableNonRepeatingActions(FractionEnum.Worker);
		
		DisableRepeatingActions(FractionEnum.Army);
		DisableRepeatingActions(FractionEnum.Landowner);
		DisableRepeatingActions(FractionEnum.Worker);
		
		IOrderedEnumerable<PoliticalAction> temp;
		IEnumerable<PoliticalAction> hiddenActions;
		
		temp = actions.Where(o => o.SingleUse && !o.AlreadyInUse && o.GroupId == 1).OrderBy(o => UnityEngine.Random.value);
		// Half the unused single-use reform actions are hidden, rounded down: with 5 available, 2
		// are hidden.
		hiddenActions = temp.Take(temp.Count() / 2);
		foreach (var item in hiddenActions)
		{
			item.CurrentlyDisabled = true;
		}
		Debug.Log(string.Format("reforms disabled {0}", hiddenActions.Count()));
		
		ListPlus<PoliticalAction> tempList = new ListPlus<PoliticalAction>();
		tempList.AddValues(actions.Where(o => !o.SingleUse && o.GroupId == 1).OrderBy(o => UnityEngine.Random.value));
		// Range with int bounds gives 0 to Count inclusive, so anywhere from none to all of the
		// repeating group 1 actions can be hidden.
		int value = UnityEngine.Random.Range(0, tempList.Count + 1);
		for (int i = 0; i < value; i++)
		{
			tempList[i].CurrentlyDisabled = true;
		}
	}
	
	private void DisableNonRepeatingActions(FractionEnum frac)
	{
		// The same halving, but for one faction's group 0 actions; only Army, Landowner and Worker
		// are passed in.
		var temp = actions.Where(o => o.SingleUse && !o.AlreadyInUse && o.GroupId == 0 && o.TargetFraction == frac).OrderBy(o => UnityEngine.Random.value);
		IEnumerable<PoliticalAction> hiddenActions = temp.Take(temp.Count() / 2);
		
		foreach (var item in hiddenActions)
		{
			item.CurrentlyDisabled = true;
		}
		Debug.Log(string.Format("{0} actions disabled {1}", frac, hiddenActions.Count()));
	}
	
	private void DisableRepeatingActions(FractionEnum frac)
	{
		ListPlus<PoliticalAction> tempList = new ListPlus<PoliticalAction>();
		tempList.AddValues(actions.Where(o => !o.SingleUse && o.GroupId == 0 && o.TargetFraction == frac).OrderBy(o => UnityEngine.Random.value));
		int value = UnityEngine.Random.Range(0, tempList.Count + 1);
		for (int i = 0; i < value; i++)
		{
			tempList[i].CurrentlyDisabled = true;
		}
		Debug.Log(string.Format("{0} repeating actions {1}, disabled {2}", frac, tempList.Count, value));
	}
}
