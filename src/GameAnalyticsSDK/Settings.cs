/*
 * Platform enums for GameAnalyticsSDK; only GAPlatform includes a None value.
 */
namespace GameAnalyticsSDK
{
	public enum GAPlatform
	{
		None,
		iOS,
		Android
	}

	public enum GAPlatformSignUp
	{
		iOS,
		Android
	}
}
