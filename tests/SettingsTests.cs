/*
 * Drives the settings screens through Run by pressing device buttons and reading back the labels
 * each step prints. It covers pressure editing and unit limits, the confirmation at minus seven,
 * menu navigation, language preview and saving. Every test builds its own Run, so each gets a
 * fresh temporary settings file and reaches standby as a user would. The last test restarts the
 * same Run so that the saved file is read again.
 */
using UnityEngine;
using Xunit;

public class SettingsTests
{
	static Run Standby()
	{
		Run run = new Run();
		run.Standby();
		return run;
	}

	[Fact]
	public void PressureEditorStepsRepeatsJumpsAndCommitsOrDiscards()
	{
		Run run = Standby();
		run.Type("press 1");
		Assert.Contains("  new target pressure \"-2.0\"", run.Type("press 5"));
		Assert.Contains("  new target pressure \"-2.1\"", run.Type("press 3"));
		// Holding down for 1.5 seconds steps seven more tenths, from -2.1 to -2.8.
		Assert.Contains("  new target pressure \"-2.8\"", run.Type("press 3 1.5"));
		Assert.Contains("  new target pressure \"-2.7\"", run.Type("press 2"));
		Assert.Contains("  new target pressure \"-0.8\"", run.Type("press 0"));
		string committed = run.Type("press 1");
		Assert.Contains("  running v2", committed);
		Assert.Contains("  target pressure \"-0.8\"", committed);
		run.Type("press 5", "press 3");
		// The step made after reopening the editor is dropped once the editor sits unconfirmed for
		// 7.1 seconds, so the committed -0.8 remains.
		string discarded = run.Type("wait 7.1");
		Assert.Contains("  running v2", discarded);
		Assert.Contains("  target pressure \"-0.8\"", discarded);
	}

	[Fact]
	public void PressureStaysWithinEachUnitsLimits()
	{
		Run run = Standby();
		run.Type("press 1", "press 5", "press 0");
		Assert.Contains("  new target pressure \"-0.1\"", run.Type("press 2 1.5"));
		// After the unit on the current settings changes, the editor shows whole numbers: one step
		// down reads -2, and holding up stops at -1.
		run.trainer.device.menuLogic.currentDeviceSettings.pressureUnit = 1;
		Assert.Contains("  new target pressure \"-2\"", run.Type("press 3"));
		Assert.Contains("  new target pressure \"-1\"", run.Type("press 2 1"));
		run.trainer.device.menuLogic.currentDeviceSettings.pressureUnit = 3;
		Assert.Contains("  new target pressure \"-2\"", run.Type("press 3"));
		// Setting the new value straight to -10 kPa and stepping down still reads -75, so the
		// value goes no lower in unit 3.
		run.trainer.device.menuLogic.newDeviceSettings.targetPressurekPa = -10f;
		Assert.Contains("  new target pressure \"-75\"", run.Type("press 3"));
	}

	[Fact]
	public void ReachingMinusSevenAsksForConfirmation()
	{
		Run run = Standby();
		MenuLogic menu = run.trainer.device.menuLogic;
		menu.currentDeviceSettings.pressureUnit = 3;
		// Storing 52 times mmhg_kPa makes unit 3 show -52, one step above the value that asks for
		// confirmation.
		menu.currentDeviceSettings.targetPressurekPa = -52 * menu.mmhg_kPa;
		run.Type("press 1", "press 5");
		Assert.Contains("  confirm reset", run.Type("press 3"));
		string back = run.Type("press 1");
		Assert.Contains("  pressure setting", back);
		Assert.Contains("  new target pressure \"-53\"", back);
		menu.currentDeviceSettings.pressureUnit = 0;
		menu.newDeviceSettings.targetPressurekPa = -6.9f;
		Assert.Contains("  confirm reset", run.Type("press 3"));
		// A short press 0 leaves the prompt open; held for 2.1 seconds it ends in standby.
		Assert.Contains("  confirm reset", run.Type("press 0"));
		Assert.Contains("  standby v1", run.Type("press 0 2.1"));
	}

	[Fact]
	public void StandbyMenuMovesBetweenEntriesAndCommitsChanges()
	{
		Run run = Standby();
		Assert.Contains("  menu frame [Converted_600-00]", run.Type("press 0"));
		Assert.Contains("  menu frame [Converted_606-00]", run.Type("press 1"));
		Assert.Contains("  new pressure in new unit \"-1.9\"", run.Type("press 2"));
		run.Type("press 1", "press 2", "press 1");
		// Moving to another unit converts the preview, so -1.9 now reads -19.
		string mbar = run.Type("press 2");
		Assert.Contains("  new pressure unit [Converted_615-00]", mbar);
		Assert.Contains("  new pressure in new unit \"-19\"", mbar);
		run.Type("press 1");
		Assert.Contains("  pressure unit [Converted_652-00]", run.Type("press 0"));
	}

	[Fact]
	public void SettingsWrapBothWaysAndHoldMovesOneEntryASecond()
	{
		Run run = Standby();
		run.Type("press 0", "press 2", "press 1");
		Assert.Contains("  new pressure unit [Converted_617-00]", run.Type("press 3"));
		Assert.Contains("  new pressure unit [Converted_614-00]", run.Type("press 2"));
		run.Type("press 1");
		// A 2.6-second hold lands on frame 603-00 rather than the single step a short press makes.
		Assert.Contains("  menu frame [Converted_603-00]", run.Type("press 2 2.6"));
		run.Type("press 2", "press 2", "press 1");
		Assert.Contains("  new fluid warning [Converted_648-00]", run.Type("press 3"));
		Assert.Contains("  new fluid warning [Converted_630-00]", run.Type("press 2"));
		Assert.Contains("  system settings", run.Type("press 1", "press 2"));
		Assert.Contains("  menu frame [Converted_605-00]", run.Type("press 3"));
	}

	[Fact]
	public void MinusSevenInTheStandbyMenuAsksAndReturnsInChangeMode()
	{
		Run run = Standby();
		run.trainer.device.menuLogic.currentDeviceSettings.targetPressurekPa = -6.9f;
		run.Type("press 0", "press 1");
		// With the current target already at -6.9, stepping down from the menu's pressure entry
		// asks for a reset.
		Assert.Contains("  fluid pressure reset", run.Type("press 3"));
		Assert.Contains("  menu frame [Converted_606-00]", run.Type("press 1"));
	}

	[Fact]
	public void LanguagePreviewIsRevertedUnlessConfirmed()
	{
		Run run = Standby();
		run.Type("press 0", "press 3", "press 2 6.5");
		run.Type("press 2", "press 1");
		Assert.Contains("  system settings [Converted_019-01]", run.Type("press 2"));
		string reverted = run.Type("press 0");
		Assert.Contains("  standby v1 [Converted_005-00]", reverted);
		// Leaving without confirming puts the frames back on the -00 suffix and logs the revert.
		Assert.Contains("log: Reverting language", reverted);
		run.Type("press 0", "press 2 6.5", "press 2", "press 1", "press 2", "press 1");
		Assert.Contains("  standby v1 [Converted_005-01]", run.Type("press 0"));
	}

	[Fact]
	public void SavedSettingsAreLoadedAtTheNextStartAndBootInTheirLanguage()
	{
		Run run = Standby();
		run.Type("press 0", "press 2 6.5", "press 2", "press 1", "press 2", "press 1", "press 2");
		Assert.Contains("  save settings [Converted_021-01]", run.Type("press 1"));
		Assert.Contains("  menu frame [Converted_602-00]", run.Type("wait 3.1"));
		// Start builds a new Trainer on the same output and prefs file, so it reads what was
		// saved.
		run.Start();
		string boot = run.Type("press 4");
		Assert.Contains("  booting [Converted_002-01]", boot);
		Assert.DoesNotContain("Reverting language", boot);
		Assert.Equal(1, run.trainer.device.menuLogic.currentDeviceSettings.language);
	}
}
