/*
 * Contract for advice entries: an id, one-off and recurring money, an in-use flag, per-fraction
 * power and loyalty lists, and a description.
 */
using UnityEngine;
using System.Xml.Serialization;



public interface IAdvice
{
	int Id { get; set; }
	int Money { get; set; }
	int MoneyRecurring { get; set; }
	bool AlreadyInUse { get; set; }
	ListPlus<FractionValue> Powers { get; set; }
	ListPlus<FractionValue> Loyalty { get; set; }
	string Description { get; }
}
