using System;
using System.Collections.Generic;

/// <summary>
/// A revolution being planned (ElapsedTime months left) and then fought. Progress is the step of
/// GameBehaviour.ShowRevolution already done, so a resumed game goes on from there.
/// </summary>
[Serializable]
public class Revolution
{
	public ListPlus<Fraction> Members = new ListPlus<Fraction>();
	public int ElapsedTime;
	/// <summary>
	/// Fractions that may side with the ruler, set when the revolution begins.
	/// </summary>
	public List<Fraction> CanHelp = new List<Fraction>();
	/// <summary>
	/// Null when the ruler fights alone.
	/// </summary>
	public Fraction SelectedAlly;
	public bool TryToRun;
	public bool IsRunSuccess;
	public bool IsRevolitionSuccess;
	public int Progress;
}
