/// <summary>
/// Value type of nine public settings fields, so each assignment or pass-by-value copies every
/// field.
/// </summary>
public struct DeviceSettings
{
	public int language;

	public bool advancedMode;

	public bool showAirleakHistory;

	public float targetPressurekPa;

	public int pressureUnit;

	public bool showMeasuredPressure;

	public int fluidTimeUnit1;

	public int fluidTimeUnit2;

	public int fluidWarning;
}
