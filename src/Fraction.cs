/*
 * Tracks one faction's power and loyalty, which the change methods keep within 0 to 10, and
 * supplies its localized name keyed by the enum's integer value.
 */
using System;
using System.Xml.Serialization;

using UnityEngine;
[Serializable]
public class Fraction
{
    public FractionEnum Name;
    public int Power;
    public int Loyal;
	public int KillerProgress;
	public bool IsKillerKnown;
    public Fraction(FractionEnum name)
	{
		KillerProgress =-1;
		Name = name;
    }
	public override string ToString ()
	{
		return string.Format("[Fraction: {0}, Power={1}, Loyal={2}]", Name, Power, Loyal);
	}
	public void ChangeLoyal(int value){
		// Adding 3 to a loyalty of 9 gives 10, not 12.
		Loyal = Mathf.Clamp (Loyal + value, 0, 10);
	}
	public void ChangePower(int value){
		Power = Mathf.Clamp (Power + value, 0, 10);
    }
    public static string GetName(FractionEnum name)
    {
        return GetName((int)name);
    }
    public string GetName()
    {
        // Uses the same key as the static overloads, so all three return the same name for a
        // fraction.
        return L._("fraction_name_"+(int)Name);
    }
    public static string GetName(int name)
    {
        return L._("fraction_name_" + name);
    }
}
