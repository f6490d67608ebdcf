using System;

/// <summary>
/// An action the ruler may take. GroupId: 0 one fraction (TargetFraction), 1 all fractions,
/// 2 own power, 3 money. A single-use action is retired once applied.
/// </summary>
[Serializable]
public class PoliticalAction: IAdvice
{
	public int Addon;
	public bool SingleUse;
	public int GroupId;
	public FractionEnum TargetFraction;
	/// <summary>
	/// Hidden for this month (Game.UpdatePoliticalActions).
	/// </summary>
	public bool CurrentlyDisabled;

	public int Id{ get; set;}

	public int Money{ get; set;}

	public int MoneyRecurring{ get; set;}

	public bool AlreadyInUse{ get; set;}

	public ListPlus<FractionValue> Powers{ get; set;}

	public ListPlus<FractionValue> Loyalty{ get; set;}

	public string Description{
		get{
			return L._("action_desc_"+Id);
		}
	}
}
