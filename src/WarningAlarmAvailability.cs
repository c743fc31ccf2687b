/// <summary>
/// Three plain values, 0 to 2; Both is its own value, not a flag combination.
/// </summary>
public enum WarningAlarmAvailability
{
	StandbyMode,
	RunMode,
	Both
}
