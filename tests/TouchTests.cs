/*
 * Runs the trainer on a touch platform and checks that touches press device buttons, that drags
 * and pinches move the camera within limits, and that a jolt from the tilt input shakes the device
 * for three seconds.
 */
using UnityEngine;
using Xunit;

public class TouchTests
{
	static Run Running()
	{
		Run run = new Run(RuntimePlatform.Android);
		run.Standby();
		run.Type("press 1");
		return run;
	}

	[Fact]
	public void FingersPressButtonsAndTwoFingerPairsActAsTheMiddleButtons()
	{
		Run run = Running();
		Assert.Contains("  running v2", run.Type("wait 0"));
		Assert.DoesNotContain("button X", run.Type("wait 0"));
		// A zero-length press still opens the pressure editor, and no " shown " line is printed.
		string editor = run.Type("press 1 0");
		Assert.Contains("  pressure setting", editor);
		Assert.DoesNotContain(" shown ", editor);
		Assert.Contains("  new target pressure \"-2.1\"", run.Type("press 3"));
		run.Type("press 1");
		Assert.Contains("  archive v1", run.Type("press 3 2"));
		Assert.Contains("  running v2", run.Type("press 0"));
		Assert.Contains("  standby v1", run.Type("press 4 2.5"));
	}

	[Fact]
	public void DraggingTheBackgroundOrbitsAndPinchZoomsWithinTheTouchLimits()
	{
		Run run = new Run(RuntimePlatform.IPhonePlayer);
		// A 100 by -50 drag turns the view 15 and 7.5 degrees, and pinches in either direction
		// stop at fov 8 and 16.8.
		Assert.Contains("camera fov 9.12, angles (7.5, 15, 0)", run.Type("drag 100 -50", "wait 1"));
		Assert.Contains("camera fov 8,", run.Type("pinch 100", "wait 6"));
		Assert.Contains("camera fov 16.8,", run.Type("pinch -150", "wait 8"));
		// A finger held still after dragging back turns the view no further.
		Assert.Contains("angles (0, 0, 0)", run.Type("drag -100 50 1", "wait 1"));
	}

	[Fact]
	public void AJoltOfTheDeviceShakesItForThreeSeconds()
	{
		Run run = Running();
		// A tilt of 0.3 does not shake; a tilt of 2 does, and 2.1 more seconds end it.
		Assert.Contains("shake (0, 0, 0)", run.Type("tilt 0 0.3 -1", "wait 1"));
		string shaking = run.Type("tilt 0 2 -1", "wait 1");
		Assert.DoesNotContain("shake (0, 0, 0)", shaking);
		Assert.Contains("  shaking [Converted_668-00]", shaking);
		Assert.Contains("shake (0, 0, 0)", run.Type("wait 2.1"));
	}
}
