/*
 * Checks the simulated device's alarms by sending text commands through Run (presses of numbered
 * buttons, clicks on named screen buttons, waits in seconds) and searching the text each command
 * returns. The panels' entry lists are checked by device state and language, then beep timing with
 * and without mute, then, row by row, the screen each alarm shows and where each of its exits
 * leads. The last tests cover the timed return from check states, the clog marks and the continue
 * buttons.
 */
using Xunit;

public class AlarmTests
{
	[Fact]
	public void PanelsListEntriesByAvailabilityInTheCurrentLanguage()
	{
		Run run = new Run();
		// After power-on the warnings button is listed as disabled with its rectangle; after
		// "press 0" the warnings panel lists 401 and 406 but not 405, and the alarms panel lists
		// 301 but neither 401 nor 302.
		Assert.Contains("button warnings (30, 471, 64, 64) disabled", run.PowerOn());
		run.Type("press 0");
		string standby = run.Type("click warnings");
		Assert.Contains("\"401 Battery low\"", standby);
		Assert.Contains("\"406 Tubing clamped too long\"", standby);
		Assert.DoesNotContain("\"405", standby);
		string alarms = run.Type("click alarms");
		Assert.Contains("\"301 Catheter detached\"", alarms);
		Assert.DoesNotContain("\"401", alarms);
		Assert.DoesNotContain("\"302", alarms);
		run.Type("click alarms", "press 1");
		// Setting language index 1 directly on the device settings makes the next listing use the
		// Swedish texts: once treatment runs, 302 and 211 are listed and 301 is not.
		run.trainer.device.menuLogic.currentDeviceSettings.language = 1;
		string running = run.Type("click alarms");
		Assert.Contains("\"302 Katetern borttagen\"", running);
		Assert.Contains("\"211 Enhetsfel\"", running);
		Assert.DoesNotContain("\"301", running);
		Assert.Contains("  running v2", run.Type("press 2"));
	}

	[Fact]
	public void AlarmBeepsAreMutedForAMinuteThenSoundAgain()
	{
		Run run = new Run();
		run.Standby();
		run.Type("click warnings");
		string alarm = run.Type("click 401");
		Assert.Contains("  standby tube body fault", alarm);
		Assert.Contains("beeps started 1", alarm);
		// Beeps repeat every 20 s: none in the first 19.5 s after the alarm, one by 20.1 s. Button
		// 6 mutes for 60 s, traced the same way with 59.5 and 60.1, and the mark's art changes
		// from 664 while muted to 663 when sound returns.
		Assert.DoesNotContain("beeps started", run.Type("wait 19.5"));
		Assert.Contains("beeps started 1", run.Type("wait 0.6"));
		Assert.Contains("  mute mark [Converted_664-00]", run.Type("press 6"));
		Assert.DoesNotContain("beeps started", run.Type("wait 59.5"));
		string again = run.Type("wait 0.6");
		Assert.Contains("  mute mark [Converted_663-00]", again);
		Assert.Contains("beeps started 1", again);
		run.Type("press 1", "click alarms");
		// Alarm 305 while running beeps within its first second, then stays quiet for at least 8.5
		// s and is heard again within the following 1.5 s.
		Assert.Contains("beeps started 1", run.Type("click 305"));
		Assert.Contains("beeps started 2", run.Type("wait 1"));
		Assert.DoesNotContain("beeps started", run.Type("wait 8.5"));
		Assert.Contains("beeps started 3", run.Type("wait 1.5"));
	}

	/// <summary>
	/// Each row gives whether treatment is started first, the panel, the alarm id, the screen the
	/// alarm shows, an exit command and the screen it must reach; for example, 306 while running
	/// shows walk disconnected, and both "press 4 2.1" and "press 0 2.5" lead to alarm
	/// disconnected.
	/// </summary>
	[Theory]
	[InlineData(false, "warnings", "401", "standby tube body fault", "press 1", "standby v1")]
	[InlineData(true, "warnings", "401", "walk battery alarm", "press 1", "running v2")]
	[InlineData(true, "warnings", "405", "alarm tube body fault", "press 1", "running v2")]
	[InlineData(true, "warnings", "306", "walk disconnected", "press 4 2.1", "alarm disconnected")]
	[InlineData(true, "warnings", "306", "walk disconnected", "press 0 2.5", "alarm disconnected")]
	[InlineData(true, "warnings", "402", "clamp alarm", "press 0 2.5", "standby v1")]
	[InlineData(true, "warnings", "406", "walk clamp alarm", "press 4 2.1", "standby clamp alarm")]
	[InlineData(true, "warnings", "406", "walk clamp alarm", "press 1", "running v2")]
	[InlineData(false, "warnings", "406", "standby clamp alarm", "press 1", "standby v1")]
	[InlineData(true, "warnings", "410", "clamp alarm 410", "press 0 2.5", "standby clamp alarm 410")]
	[InlineData(true, "warnings", "410", "clamp alarm 410", "press 4 2.1", "standby clamp alarm 410")]
	[InlineData(true, "alarms", "302", "alarm catheter removed", "press 4 2.1", "standby catheter removed")]
	[InlineData(true, "alarms", "302", "alarm catheter removed", "press 0 2.5", "standby catheter removed")]
	[InlineData(false, "alarms", "301", "alarm catheter detached", "press 1", "running v2")]
	[InlineData(false, "alarms", "301", "alarm catheter detached", "press 0 2.5", "standby v1")]
	[InlineData(false, "alarms", "313", "functional check fail", "press 1", "boot retrieving")]
	[InlineData(true, "alarms", "315", "suction alarm", "press 0 2.5", "standby v1")]
	[InlineData(true, "alarms", "407", "alarm error placement", "press 1", "running v2")]
	[InlineData(true, "alarms", "407", "alarm error placement", "press 0 2.5", "standby v1")]
	public void EachAlarmLeavesByItsExits(bool running, string panel, string id, string alarm, string exit, string after)
	{
		Run run = new Run();
		run.Standby();
		if (running)
		{
			run.Type("press 1");
		}
		run.Type("click " + panel);
		// The trailing space and bracket pin the whole screen name, which is followed by its art
		// in brackets, so "clamp alarm" cannot match the line of "clamp alarm 410".
		Assert.Contains("  " + alarm + " [", run.Type("click " + id));
		Assert.Contains("  " + after + " [", run.Type(exit));
	}

	[Fact]
	public void CheckStatesReturnToRunningAfterTenSeconds()
	{
		Run run = new Run();
		run.Standby();
		run.Type("press 1", "click warnings", "click 306", "press 4 2.1");
		Assert.Contains("  check connection", run.Type("press 1"));
		Assert.Contains("  running v2", run.Type("wait 10.1"));
		run.Type("click alarms", "click 313", "press 1");
		Assert.Contains("  check connection", run.Type("wait 6.1"));
	}

	[Fact]
	public void ClogButtonsMarkTheTrcMenu()
	{
		Run run = new Run();
		run.Standby();
		run.Type("press 3", "press 3", "press 3");
		Assert.Contains("  clog mark [Converted_682-00]", run.Type("press 1"));
		string clogged = run.Type("click clog");
		Assert.Contains("  clog mark [Converted_681-00]", clogged);
		Assert.Contains("button unclog (1826, 471, 64, 64) faded", clogged);
		Assert.Contains("  clog mark [Converted_682-00]", run.Type("click unclog"));
	}

	[Fact]
	public void ContinueButtonsLeaveTheClampAndClogAlarms()
	{
		Run run = new Run();
		run.Standby();
		run.Type("press 1", "click warnings", "click 402");
		Assert.Contains("  running v2", run.Type("click continue"));
		run.Type("press 4 2.1", "click alarms", "click 305");
		string standby = run.Type("click continue");
		Assert.Contains("  standby v1", standby);
		Assert.Contains("beeps started 1", standby);
	}
}
