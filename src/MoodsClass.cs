using System;
using System.Linq;

/// <summary>
/// What the disloyal fractions are planning, and who they are.
/// </summary>
[Serializable]
public class MoodsClass
{
	public MoodEnum Status;
	public ListPlus<Fraction> Members;

	/// <summary>
	/// The members' names joined with commas.
	/// </summary>
	public string GetNames()
	{
		return string.Join(", ", Members.Select(o => o.GetName()).ToArray());
	}

	public bool IsContain(FractionEnum name)
	{
		return Members.Any(o => o.Name == name);
	}
}
