/*
 * A List with extra helpers: random picks, first match, bulk adds that skip nulls or duplicates,
 * and bulk removal.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class ListPlus<T> : List<T>
{
	/// <summary>
	/// Not serialized, so it is null after deserialization and gets recreated on first use.
	/// </summary>
	[NonSerialized] private System.Random rand;
	
    public ListPlus()
    {
    }
	
	public T GetRandomValue()
	{
		// The list must not be empty; Next(0, Count) returns an index from 0 to Count-1.
		return this[(rand ??= new System.Random()).Next(0, this.Count)];
	}
	
	public T GetRandomValue(Func<T, bool> selector)
	{
		var r = new List<T>();
		// Iterates over a copy, so the selector may change the list without breaking the loop.
		foreach (var o in this.ToArray())
		{
			if (selector(o))
			{
				r.Add(o);
			}
		}
		
		// When nothing matches, the result is default(T) instead of an exception.
		if (r.Count == 0) return default(T);

		return r[(rand ??= new System.Random()).Next(0, r.Count())];
	}

	public T GetFirst(Func<T, bool> selector)
	{
		foreach (var o in this.ToArray())
		{
			if (selector(o))
			{
				return o;
			}
		}
		return default(T);
	}
	
	public void AddValues(IEnumerable<T> collection)
	{
		foreach (var item in collection)
		{
			if (item != null)
				Add(item);
		}
	}

	public void AddNewOnly(IEnumerable<T> collection)
	{
		foreach (var item in collection)
		{
			// Contains sees items added earlier in this loop, so repeats within the collection are
			// added only once.
			if (!Contains(item))
				Add(item);
		}
	}

	public void Remove(IEnumerable<T> collection)
	{
		foreach (var item in collection)
		{
			// Each item removes only its first occurrence, and items that are absent are ignored.
			Remove(item);
		}
	}

}
