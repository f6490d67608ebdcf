/*
 * Analytics enums covering event record outcomes, log verbosity levels starting at None = 0, and
 * user gender.
 */
namespace Analytics
{
	public enum EventRecordStatus
	{
		Failed,
		Recorded,
		UniqueCountExceeded,
		ParamsCountExceeded,
		LogCountExceeded,
		LoggingDelayed
	}

	public enum LogLevel
	{
		None = 0,
		CriticalOnly,
		Debug,
		All
	}

	public enum UserGender
	{ 
		None,
		Male,
		Female
	}
}
