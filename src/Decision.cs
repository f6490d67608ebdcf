/*
 * Holds one decision's costs and its per-fraction power and loyalty effects, with a description
 * looked up by Id from localized text.
 */
using System;
using System.Xml.Serialization;

using UnityEngine;
[Serializable]
public class Decision: IAdvice
{
    public int Addon;
	public int Author;

    public int Id{ get; set;}

    public int Money{ get; set;}

	public int MoneyRecurring{ get; set;}

	public bool AlreadyInUse{ get; set;}

	public ListPlus<FractionValue> Powers{ get; set;}

    public ListPlus<FractionValue> Loyalty{ get; set;}

	public Decision (){		
	}
    public string Description{
		get{
			return L._("decision_desc_"+Id);
		}
	}
	public override string ToString ()
	{
		// Reports only how many entries Powers and Loyalty hold, not their contents.
		return string.Format("[Decision: Id={0}, Money={1}, MoneyRecurring={2}, Addon={3}, Powers={4}, Loyalty={5}]", Id, Money, MoneyRecurring, Addon, Powers.Count, Loyalty.Count);
	}
}
