/*
 * Checks what a fresh Run shows from start-up: the title art drawn before the switched-off device
 * scene, the timed boot with its bar and beeps, shutdown, and the two ways to quit.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void TitleIsDrawnThenTheDeviceSceneLoadsSwitchedOff()
	{
		Run run = new Run();
		string screens = run.output.ToString();
		int title = screens.IndexOf("texture title picture (-120, 0, 2160, 1080)");
		int device = screens.IndexOf("display light off");
		// The device scene must draw after the title, and no off label may appear before power is
		// pressed.
		Assert.True(title >= 0 && device > title);
		Assert.DoesNotContain("  off", screens);
	}

	[Fact]
	public void PowerBootsWithBeepsAndGrowingBarThenShutsDown()
	{
		Run run = new Run();
		string boot = run.Type("press 4");
		Assert.Contains("display light on", boot);
		Assert.Contains("  booting [Converted_002-00]", boot);
		Assert.Contains("progress bar width 0", boot);
		Assert.Contains("beeps started 1", boot);
		string half = run.Type("wait 3");
		Assert.Contains("progress bar width 114", half);
		Assert.Contains("beeps started 1", half);
		// Three seconds in, the bar is at 114; 2.5 seconds later it is full at 160, and the intro
		// follows by 6.1 seconds.
		Assert.Contains("progress bar width 160", run.Type("wait 2.5"));
		Assert.Contains("  intro [Converted_003-00]", run.Type("wait 0.6"));
		Assert.Contains("  shutting down", run.Type("press 4"));
		string off = run.Type("wait 3.1");
		Assert.Contains("display light off", off);
		Assert.DoesNotContain("  shutting down", off);
	}

	[Fact]
	public void EscapeAndTheXButtonQuit()
	{
		Run run = new Run();
		Assert.Contains("quit", run.Type("key escape"));
		Assert.True(run.trainer.quit);
		run = new Run();
		Assert.False(run.trainer.quit);
		Assert.Contains("quit", run.Type("click X"));
		Assert.True(run.trainer.quit);
	}
}
