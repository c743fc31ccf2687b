/*
 * Serializable alarm entry holding a name, ID, availability and per-language texts.
 */
using UnityEngine;

[System.Serializable]
public class WarningAlarm {
	public string name;
	public int ID;
	public WarningAlarmAvailability availability;
	public string[] localizedText;

}
