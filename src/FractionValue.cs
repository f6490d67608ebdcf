/*
 * Pairs a fraction with an integer amount, as listed in Decision's Powers and Loyalty.
 */
using System;
using System.Xml.Serialization;

using UnityEngine;
[Serializable]
public class FractionValue
{
    public FractionEnum Name;
    public int Value;
    public FractionValue(FractionEnum name, int val)
    {
        Name = name;
        Value = val;
    }
}
