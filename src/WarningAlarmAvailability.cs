public enum WarningAlarmAvailability
{
	Standby,
	RunMode,
	/// <summary>
	/// Covers availability in both Standby and RunMode.
	/// </summary>
	Both
}
