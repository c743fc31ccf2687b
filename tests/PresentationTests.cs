/*
 * Checks what the trainer shows around the device rather than its menus: lit buttons, the animated
 * hands, the orbiting camera and cursor lock, zoom, display dimming and beep volume. Some tests
 * set Input and run Player frames directly instead of using text commands.
 */
using UnityEngine;
using Xunit;

public class PresentationTests
{
	/// <summary>
	/// Sets the stub input directly and runs frames, so the button stays down after this returns
	/// until a test sets mouseButton to false.
	/// </summary>
	static void HoldMouse(Run run, Vector3 position, int frames)
	{
		Input.mousePosition = position;
		Input.mouseButton = true;
		run.trainer.Frames(frames);
	}

	[Fact]
	public void HoveredButtonsLightUpWithTheirTwoFingerPartners()
	{
		Run run = new Run();
		// Buttons 5 and 6 also light their partners, 0 and 1 or 2 and 3; button 2 lights only
		// itself, and no hover lights none.
		Assert.Contains("lit buttons 0 1 5\n", run.Type("hover 5"));
		Assert.Contains("lit buttons 2 3 6\n", run.Type("hover 6"));
		Assert.Contains("lit buttons 2\n", run.Type("hover 2"));
		Assert.Contains("lit buttons\n", run.Type("hover"));
	}

	[Fact]
	public void ButtonZeroReleasesItselfAfterThreeSeconds()
	{
		Run run = new Run();
		run.Standby();
		run.Type("press 1");
		HoldMouse(run, DeviceScene.buttonCenters[0], 140);
		Assert.Contains("  running v2", run.trainer.Screen());
		run.trainer.Frames(12);
		Assert.Contains("  standby v1", run.trainer.Screen());
		// The screen goes back to standby while the mouse is still held, so the release happens
		// without any input change.
		Assert.True(Input.mouseButton);
	}

	[Fact]
	public void HandFadesInOverTheHoveredButtonAndPressesIt()
	{
		Run run = new Run();
		Assert.Contains("right hand Button3 0.00 shown 0.72", run.Type("hover 3", "wait 3"));
		HoldMouse(run, DeviceScene.buttonCenters[3], 100);
		Animation hand = run.trainer.device.hands.hand[1].GetComponent<Animation>();
		// Holding plays the Button3 clip to its end and raises the hand's second material to full
		// opacity; hovering button 0 uses the left hand with clip Button1.
		Assert.Equal(1f, hand["Button3"].normalizedTime, 2);
		Assert.Equal(1f, run.trainer.device.hands.handRenderer[1].materials[1].color.a, 2);
		Input.mouseButton = false;
		Assert.Contains("left hand Button1 0.00 shown 0.72", run.Type("hover 0", "wait 3"));
		string gone = run.Type("hover", "wait 3");
		Assert.Contains("left hand Button1 0.00 hidden 0.00", gone);
		Assert.Contains("right hand Button3 1.00 hidden 0.00", gone);
	}

	[Fact]
	public void DraggingTheViewIconOrbitsWithinThePitchLimitsAndHidesTheMirror()
	{
		Run run = new Run();
		string orbiting = run.Type("drag 0 -50");
		// Dragging up by 50 moves the x angle toward 15 and narrows the field of view; later drags
		// stop the x angle at -145, and the mirror is hidden at -105 but shown at -75.
		Assert.Contains("camera fov 16.33, angles (12.43, 0, 0)", orbiting);
		Assert.Contains("camera fov 11.69, angles (15, 0, 0), shake (0, 0, 0), mirror shown", run.Type("wait 1"));
		Assert.Contains("angles (-75, 30, 0), shake (0, 0, 0), mirror shown", run.Type("drag 100 300", "wait 1"));
		Assert.Contains("angles (-105, 30, 0), shake (0, 0, 0), mirror hidden", run.Type("drag 0 100", "wait 1"));
		Assert.Contains("angles (-145, 30, 0)", run.Type("drag 0 500", "wait 1"));
		Assert.Contains("camera fov 11, angles (0, 0, 0), shake (0, 0, 0), mirror shown", run.Type("click reset view", "wait 6"));
	}

	[Fact]
	public void CursorIsLockedOnlyWhileOrbiting()
	{
		Run run = new Run();
		HoldMouse(run, new Vector3(800, 48, 0), 2);
		// Holding at y 48 locks and hides the cursor at x 800 but not at x 300.
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
		Assert.False(Cursor.visible);
		Input.mouseButton = false;
		run.trainer.Frames(1);
		Assert.Equal(CursorLockMode.None, Cursor.lockState);
		HoldMouse(run, new Vector3(300, 48, 0), 2);
		Assert.Equal(CursorLockMode.None, Cursor.lockState);
		Input.mouseButton = false;
	}

	[Fact]
	public void WheelZoomsWithinItsLimits()
	{
		Run run = new Run();
		// These wheel turns leave the field of view held at 10 and at 27.
		Assert.Contains("camera fov 10,", run.Type("scroll 5", "wait 6"));
		Assert.Contains("camera fov 27,", run.Type("scroll -20", "wait 8"));
	}

	[Fact]
	public void DisplayDimsAfterFifteenIdleSecondsAndBrightensOnAPress()
	{
		Run run = new Run();
		run.Standby();
		Assert.Contains("display light on", run.Type("wait 14.8"));
		Assert.Contains("display light dimmed", run.Type("wait 0.3"));
		Assert.Contains("display light on", run.Type("press 2"));
		// The display is on at 14.8 s and dimmed by 15.1 s; its screen material shows the display
		// camera's 512x512 render texture.
		Assert.Contains("display texture RenderTexture 512x512", run.Type("wait 0"));
		Camera displayCamera = Player.objects.Find(o => o.name == "display camera").GetComponent<Camera>();
		Assert.Same(displayCamera.targetTexture, run.trainer.device.displayScreen.material.mainTexture);
	}

	[Fact]
	public void BeepVolumeRisesAndFalls()
	{
		Run run = new Run();
		string beep = run.Type("press 4");
		Assert.Contains("beeps started 1", beep);
		Assert.Contains("beeper volume 1.00", beep);
		Assert.Contains("beeper volume 0.00", run.Type("wait 0.4"));
	}
}
