/*
 * Exercises the trainer's own controls around the device: menus and logs that cycle and time out,
 * the archive view, the fluid button's levels and counters, the shake and clamp buttons with their
 * blocking animations, and the clamp alarm after long clamped running. Each test starts a fresh
 * Run; all but the clip-drag test power on to standby first, and most then press 1 to start
 * running.
 */
using UnityEngine;
using Xunit;

public class TrainerToolTests
{
	[Fact]
	public void MenusLogsAndPlacementCycleAndTimeOutToStandby()
	{
		Run run = new Run();
		run.Standby();
		// Button 3 cycles the trainer menus and button 2 cycles the logs.
		Assert.Contains("  SAM menu", run.Type("press 3"));
		Assert.Contains("  v1 menu", run.Type("press 3"));
		Assert.Contains("  v2 menu", run.Type("press 3"));
		Assert.Contains("  TRC menu", run.Type("press 1"));
		Assert.Contains("  standby v1", run.Type("press 0"));
		Assert.Contains("  log SAM", run.Type("press 2"));
		Assert.Contains("  log v2", run.Type("press 2"));
		Assert.Contains("  log v1", run.Type("press 1"));
		Assert.Contains("  standby v1", run.Type("press 0"));
		Assert.Contains("  placement patient catheter", run.Type("press 6"));
		Assert.Contains("  placement tube", run.Type("press 2"));
		// Placement is still shown at 29.5 seconds and gone by 30.1.
		Assert.Contains("  placement tube", run.Type("wait 29.5"));
		Assert.Contains("  standby v1", run.Type("wait 0.6"));
	}

	[Fact]
	public void ArchiveTimesOutToRunningAndPowerThereShutsDown()
	{
		Run run = new Run();
		run.Standby();
		run.Type("press 1");
		Assert.Contains("  archive v1", run.Type("press 6"));
		Assert.Contains("  archive v2", run.Type("press 2"));
		// Archive returns to running once 30.1 seconds pass.
		Assert.Contains("  running v2", run.Type("wait 30.1"));
		run.Type("press 6");
		Assert.Contains("  shutting down", run.Type("press 4"));
	}

	[Fact]
	public void FluidButtonCyclesLevelsAndZeroingAndEmptyingClearIt()
	{
		Run run = new Run();
		run.Standby();
		// In standby the fluid button is drawn disabled; clicks work once running.
		Assert.Contains("button fluid (928, 1000, 64, 64) disabled", run.Type("wait 0"));
		run.Type("press 1");
		string one = run.Type("click fluid");
		Assert.Contains("fluid level 1, tubing open", one);
		Assert.Contains("  fluid \"50\" RGBA(0.961, 0.682, 0.271, 1)", one);
		Assert.Contains("  fluid highlight [Converted_671-00]", one);
		Assert.Contains("  fluid \"100\"", run.Type("click fluid"));
		// Holding 1 for 2.5 seconds zeroes the time and fluid counters and beeps.
		string zeroed = run.Type("press 1 2.5");
		Assert.Contains("  zeroed time \"00:00\"", zeroed);
		Assert.Contains("  zeroed fluid \"0\"", zeroed);
		Assert.Contains("beeps started 1", zeroed);
		Assert.Contains("  zeroed fluid \"50\"", run.Type("click fluid"));
		// Only the empty click's output is checked: level 0 while the fluid label still reads 300.
		string wrapped = run.Type("click fluid", "click fluid", "click fluid", "click empty fluid");
		Assert.Contains("fluid level 0", wrapped);
		Assert.Contains("  fluid \"300\"", wrapped);
		// Waiting 4.1 seconds lets the clamp animation finish before emptying.
		run.Type("click fluid", "click clamp", "wait 4.1");
		string emptied = run.Type("click empty fluid");
		Assert.Contains("fluid level 0, tubing clamped", emptied);
		Assert.Contains("  fluid highlight [Converted_670-00]", emptied);
	}

	[Fact]
	public void ShakeButtonShakesForThreeSecondsAndIgnoresPressesMeanwhile()
	{
		Run run = new Run();
		run.Standby();
		run.Type("press 1", "click shake");
		string shaking = run.Type("wait 1");
		Assert.Contains("  shaking [Converted_668-00]", shaking);
		Assert.DoesNotContain("shake (0, 0, 0)", shaking);
		// This click during the shake is ignored, so the shake still ends about three seconds
		// after the first click.
		run.Type("click shake");
		string still = run.Type("wait 2.1");
		Assert.Contains("shake (0, 0, 0)", still);
		Assert.Contains("  shaking [Converted_667-00]", still);
	}

	[Fact]
	public void ClampTogglesWithTwoHandAnimationThatBlocksInput()
	{
		Run run = new Run();
		run.Standby();
		run.Type("press 1");
		string clamped = run.Type("clip");
		Assert.Contains("tubing clamped", clamped);
		Assert.Contains("button unclamp (1008, 1000, 64, 64) disabled", clamped);
		Assert.Contains("left hand Button6", clamped);
		Assert.Contains("right hand Button6", clamped);
		// While the hands animate, button 2 and another clip change nothing.
		Assert.Contains("  running v2", run.Type("press 2"));
		Assert.Contains("tubing clamped", run.Type("clip"));
		// After 4 seconds the unclamp button drops its disabled mark.
		Assert.Contains("button unclamp (1008, 1000, 64, 64)\n", run.Type("wait 4"));
		string open = run.Type("click unclamp");
		Assert.Contains("tubing open", open);
		Assert.Contains("left hand Button7", open);
	}

	[Fact]
	public void StartingADragOnTheClipTogglesTheClamp()
	{
		Run run = new Run();
		// Setting Input directly and stepping frames by hand mimics pressing on the clip and
		// dragging 30 pixels over three frames.
		Input.mousePosition = DeviceScene.clipCenter;
		Input.mouseButton = true;
		run.trainer.Frames(1);
		Input.mousePosition = DeviceScene.clipCenter + new Vector3(30, 0, 0);
		run.trainer.Frames(3);
		Input.mouseButton = false;
		run.trainer.Frames(1);
		Assert.True(run.trainer.device.menuLogic.tubingClamped);
	}

	[Fact]
	public void ClampedRunningTimeRaisesAlarm302AfterEightAndAHalfMinutes()
	{
		Run run = new Run();
		run.Standby();
		run.Type("press 1", "clip");
		// 509 seconds clamped is not enough; by 510.2, past eight and a half minutes, the alarm
		// shows.
		Assert.Contains("  running v2", run.Type("wait 509"));
		Assert.Contains("  alarm catheter removed", run.Type("wait 1.2"));
	}

	[Fact]
	public void OpenTubingNeverRaisesAlarm302()
	{
		Run run = new Run();
		run.Standby();
		run.Type("press 1");
		// Open tubing stays running well past that limit, at 700 seconds.
		Assert.Contains("  running v2", run.Type("wait 700"));
	}
}
