using System;

/// <summary>
/// A month's news; it is applied as an accepted advice when closed.
/// </summary>
[Serializable]
public class News: IAdvice
{
	public int Addon;

	public int Id{ get; set;}

	public int Money{ get; set;}

	public int MoneyRecurring{ get; set;}

	public bool AlreadyInUse{ get; set;}

	public ListPlus<FractionValue> Powers{ get; set;}

	public ListPlus<FractionValue> Loyalty{ get; set;}

	public string Description{
		get{
			return L._("news_desc_"+Id);
		}
	}
}
