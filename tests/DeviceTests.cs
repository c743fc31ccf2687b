/*
 * Checks the device's main path through Run's text commands: the functional check for a new
 * patient, continuing a patient, patient numbering, treatment flow and stopping, and the display's
 * art, blinking and version text.
 */
using Xunit;

public class DeviceTests
{
	[Fact]
	public void NewPatientRunsTheCheckThatFailsAndPassesIntoStandby()
	{
		Run run = new Run();
		run.PowerOn();
		string check = run.Type("press 1");
		Assert.Contains("  functional check [Converted_035-00]", check);
		Assert.Contains("  patient \"1\"", check);
		// The newline right after the rectangle checks that the fail button carries no state word
		// such as disabled or faded once clicked.
		Assert.Contains("button fail (1826, 545, 64, 64)\n", run.Type("click fail"));
		Assert.Contains("  checkup [Converted_036-00]", run.Type("press 1"));
		// Checkup takes 6 s to report failure and 3 s more to return to the functional check; a
		// pass follows the same timing into standby.
		Assert.Contains("  check failed", run.Type("wait 6.1"));
		Assert.Contains("  functional check", run.Type("wait 3.1"));
		run.Type("click pass", "press 1");
		Assert.Contains("  check passed", run.Type("wait 6.1"));
		string standby = run.Type("wait 3.1");
		Assert.Contains("  standby v1 [Converted_005-00]", standby);
		Assert.Contains("  patient \"1\"", standby);
	}

	[Fact]
	public void ContinuingThePatientGoesStraightToStandby()
	{
		Run run = new Run();
		string standby = run.Standby();
		Assert.Contains("  standby v1", standby);
		Assert.Contains("  patient \"1\"", standby);
	}

	[Fact]
	public void PatientNumberWrapsAfter98AndANewPatientClearsTheFluid()
	{
		Run run = new Run();
		run.PowerOn();
		// From 98 the next new patient is 1, and starting a new patient resets totalFluid to 0.
		run.trainer.device.menuLogic.patientNr = 98;
		run.trainer.device.menuLogic.totalFluid = 150;
		Assert.Contains("  patient \"1\"", run.Type("press 1"));
		Assert.Equal(0, run.trainer.device.menuLogic.totalFluid);
	}

	[Fact]
	public void TreatmentRunsWithFallingFlowAndStopsOnlyOnALongPowerHold()
	{
		Run run = new Run();
		run.Standby();
		string running = run.Type("press 1");
		Assert.Contains("  running v2 [Converted_006-00]", running);
		Assert.Contains("  flow \"0\"", running);
		// Flow starts at 0, reads 440 after 2 s and 420 one second later; "press 4 1" keeps
		// treatment running while "press 4 2.1" stops it.
		Assert.Contains("  flow \"440\"", run.Type("wait 2"));
		Assert.Contains("  flow \"420\"", run.Type("wait 1"));
		Assert.Contains("  running v2", run.Type("press 4 1"));
		Assert.Contains("  standby v1", run.Type("press 4 2.1"));
	}

	[Fact]
	public void DisplayElementsShowArtByIdTextsAndAnimation()
	{
		Run run = new Run();
		run.PowerOn();
		run.Type("press 1", "press 1");
		string first = run.Type("wait 1");
		Assert.Contains("  spinner [Converted_660-00]", first);
		Assert.Contains("  spinner [Converted_661-00]", run.Type("wait 1"));
		run.Type("wait 4.1", "wait 3.1", "press 1", "click warnings");
		string alarm = run.Type("click 401", "wait 0.6");
		Assert.Contains("  walk battery alarm [Converted_024-00] RGBA(1, 1, 1, 1)", alarm);
		Assert.Contains("  walk battery alarm [Converted_024-00] RGBA(1, 1, 1, 0.5)", run.Type("wait 1"));
		run = new Run();
		Assert.Contains("  version \"1.01\"", run.Type("press 4"));
	}
}
