/*
 * Serializable enums for credit status, fraction and mood, plus an unmarked KillerStatus with
 * none, fail and success.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;


[Serializable]
public enum CreditStatusEnum
{
	None,
	Accepted,
	RejectedReach,
	RejectedLoyalty
}

[Serializable]
public enum FractionEnum
{
	Army,
	Worker,
	Landowner,
	Partisan,
	FSO,
	Rumbia,
	Russian,
	American
}

[Serializable]
public enum MoodEnum
{
	Neitral,
	Revolution,
	Assasination
}

public enum KillerStatus
{
	None,
	Fail,
	Success
}
