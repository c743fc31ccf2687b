/*
 * Builds in code the objects of the two scenes that the host loads. The title is one object
 * holding a Startup with a blank picture. The device links its menu logic, 3D view, hands, beeper,
 * cameras, colliders and display elements to one another. BuildDevice creates the components, sets
 * their fields, fills the warning and alarm lists and, through BuildStates, gives each device
 * state the display elements it shows. Element puts each display element under one shared object
 * and numbers its animation frames from a counter that runs across all elements. The static
 * centres tell the host where to point for each button and for the clip.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scenes built in code as the Unity scenes wire them: scene 0 the title, scene 1 the device.
/// Screen positions are in pixels from the bottom left; the colliders sit in screen boxes.
/// </summary>
public class DeviceScene
{
	/// <summary>
	/// The index of a name is the state's number. BuildStates gives state s its own element with id
	/// s + 1 and refers to states by these numbers, as 5 for running v2, so inserting a name shifts
	/// every later number.
	/// </summary>
	public static string[] stateNames = {
		"off", "booting", "intro", "shutting down", "standby v1", "running v2", "running TRC", "standby TRC",
		"v1 menu", "v2 menu", "SAM menu", "TRC menu", "log v1", "log v2", "log SAM", "pressure setting",
		"confirm reset", "standby settings", "system settings", "fluid pressure reset", "save settings",
		"alarm tube body fault", "standby tube body fault", "walk battery alarm", "walk disconnected",
		"alarm disconnected", "check connection", "alarm catheter removed", "standby catheter removed",
		"check catheter removal", "clog check", "alarm catheter detached", "functional check fail",
		"boot retrieving", "functional check", "checkup", "check passed", "check failed", "clamp alarm",
		"standby clamp alarm", "walk clamp alarm", "clamp alarm 410", "standby clamp alarm 410", "suction alarm",
		"alarm error placement", "error message", "placement patient catheter", "placement tube",
		"placement reusable", "archive v1", "archive v2", "archive SAM" };

	/// <summary>
	/// One GUIStyle is made per name, in this order; continue appears twice, so it gives two styles
	/// of the same name at indexes 8 and 9.
	/// </summary>
	public static string[] styleNames = {
		"X", "warnings", "alarms", "reset view", "shake", "fluid", "empty fluid", "list entry", "continue",
		"continue", "pass", "fail", "unclog", "clog", "clamp", "unclamp" };

	// Buttons 0 left lower, 1 right lower, 2 right upper, 3 left upper, 4 power, 5 middle upper, 6 middle lower.
	public static Vector3[] buttonCenters = {
		new Vector3(760, 300, 1), new Vector3(1160, 300, 1), new Vector3(1160, 420, 1), new Vector3(760, 420, 1),
		new Vector3(1300, 360, 1), new Vector3(960, 420, 1), new Vector3(960, 300, 1) };

	public static Vector3 clipCenter = new Vector3(1500, 400, 1);

	public MenuLogic menuLogic;
	public Display3D display;
	public Hand_Controller hands;
	public AudioSource audioSource;
	public Renderer displayScreen;
	public Transform rotationCenter;
	/// <summary>
	/// The rig's position just after building, kept so that a later displacement of the rotation
	/// centre can be measured from it.
	/// </summary>
	public Vector3 rotationCenterStart;
	public GameObject[] fluidObjects = new GameObject[7];
	public List<Bitmap> elements = new List<Bitmap>();
	public Dictionary<Bitmap, string> elementNames = new Dictionary<Bitmap, string>();

	Transform elementParent;
	/// <summary>
	/// The next free animation id; Element takes one per frame, so ids never repeat between
	/// elements. The first element with frames, the menu frame, takes 600 to 611, and the air leak
	/// history then takes 612 and 613.
	/// </summary>
	int nextAnimationId = 600;

	public static void BuildTitle()
	{
		GameObject go = new GameObject("title");
		Startup startup = go.AddComponent<Startup>();
		startup.titlePicture = Blank("title picture");
	}

	/// <summary>
	/// A 1 by 1 texture known by its name alone; the host's screen prints drawn textures by name.
	/// </summary>
	static Texture2D Blank(string name)
	{
		Texture2D texture = new Texture2D(1, 1);
		texture.name = name;
		return texture;
	}

	static Material NamedMaterial(string name)
	{
		Material material = new Material();
		material.name = name;
		return material;
	}

	public static DeviceScene Build()
	{
		DeviceScene scene = new DeviceScene();
		scene.BuildDevice();
		return scene;
	}

	/// <summary>
	/// Every component is created first, since the fields set later refer to objects on other
	/// components. elementParent must be set before BuildStates, because Element puts each display
	/// element under it.
	/// </summary>
	void BuildDevice()
	{
		GUISkin skin = new GUISkin();
		skin.customStyles = new GUIStyle[styleNames.Length];
		for (int i = 0; i < styleNames.Length; i++)
		{
			skin.customStyles[i] = new GUIStyle();
			skin.customStyles[i].name = styleNames[i];
			skin.customStyles[i].active.background = Blank(styleNames[i] + " active");
		}

		menuLogic = new GameObject("device").AddComponent<MenuLogic>();
		display = new GameObject("view").AddComponent<Display3D>();
		hands = new GameObject("hands").AddComponent<Hand_Controller>();
		GameObject beeperObject = new GameObject("beeper");
		audioSource = beeperObject.AddComponent<AudioSource>();
		Beeper beeper = beeperObject.AddComponent<Beeper>();
		GameObject displayElements = new GameObject("display elements");
		elementParent = displayElements.transform;

		// The camera rig: the main camera orbits with the rotation centre.
		rotationCenter = new GameObject("rotation centre").transform;
		GameObject mainCamera = new GameObject("Main Camera");
		mainCamera.tag = "MainCamera";
		mainCamera.AddComponent<Camera>();
		// The camera sits 10 units behind the rotation centre as its child, so turning or moving
		// the centre carries the camera with it.
		mainCamera.transform.parent = rotationCenter;
		mainCamera.transform.localPosition = new Vector3(0, 0, -10);
		rotationCenterStart = rotationCenter.position;

		// The display's own camera renders into the texture on the display's screen.
		displayScreen = new GameObject("display screen").AddComponent<MeshRenderer>();
		displayScreen.material = NamedMaterial("display screen");
		GameObject displayCamera = new GameObject("display camera");
		displayCamera.AddComponent<Camera>();
		displayCamera.AddComponent<Display_Upscale>().display = displayScreen;

		menuLogic.guiskin = skin;
		menuLogic.handController = hands;
		// The host reports as lit each button whose colour equals buttonColorActive once that is
		// converted to Color.
		menuLogic.buttonColorDefault = new Color32(60, 60, 60, 255);
		menuLogic.buttonColorActive = new Color32(120, 200, 255, 255);
		menuLogic.languageCode = new int[] { 0, 1 };
		menuLogic.whiteTex = Blank("white");
		menuLogic.bitmapHandler = displayElements.AddComponent<BitmapHandler>();
		menuLogic.displayHandler = display;
		menuLogic.beeper = beeper;
		// One object per button centre, each with a 120 by 80 box: button 0 spans 700 to 820 in x
		// and 260 to 340 in y.
		menuLogic.deviceButtons = new GameObject[buttonCenters.Length];
		for (int i = 0; i < buttonCenters.Length; i++)
		{
			GameObject button = new GameObject("button " + i);
			button.AddComponent<MeshRenderer>().material = NamedMaterial("button " + i);
			BoxCollider box = button.AddComponent<BoxCollider>();
			box.center = buttonCenters[i];
			box.size = new Vector3(120, 80, 0);
			menuLogic.deviceButtons[i] = button;
		}
		BuildTrainerLists();
		BuildStates();

		display.menulogic = menuLogic;
		display.lightMaterials = new Material[] { NamedMaterial("display off"), NamedMaterial("display lit") };
		display.displayBrightness = new Color[] { new Color(0.35f, 0.35f, 0.35f, 1f), Color.white };
		// The lit material starts at full brightness; the host reports the display as dimmed when
		// this colour equals displayBrightness[0].
		display.lightMaterials[1].SetColor("_MainColor", display.displayBrightness[1]);
		display.displayLightRenderer = new GameObject("display light").AddComponent<MeshRenderer>();
		display.rotationCenter = rotationCenter;
		display.viewIcon = Blank("view icon");
		display.viewIconActive = Blank("view icon active");
		display.mirrorStuff = new GameObject("mirror");
		display.guiskin = skin;
		display.fluidModeGameObjects = new GameObjectArray[7];
		for (int i = 0; i < 7; i++)
		{
			fluidObjects[i] = new GameObject("fluid level " + i);
			display.fluidModeGameObjects[i].gameObjects = new GameObject[] { fluidObjects[i] };
		}

		hands.menuLogic = menuLogic;
		// Two hands, 0 left and 1 right. Each gets seven clips, Button1 to Button7, as many as
		// there are button centres, and two materials; the host prints the alpha of the second
		// one.
		hands.hand = new GameObject[2];
		hands.handRenderer = new Renderer[2];
		for (int i = 0; i < 2; i++)
		{
			hands.hand[i] = new GameObject(i == 0 ? "left hand" : "right hand");
			Animation animation = hands.hand[i].AddComponent<Animation>();
			for (int b = 1; b <= 7; b++)
			{
				animation.AddClip("Button" + b);
			}
			hands.handRenderer[i] = hands.hand[i].AddComponent<MeshRenderer>();
			hands.handRenderer[i].materials = new Material[] { NamedMaterial("hand"), NamedMaterial("hand fade") };
		}

		GameObject clip = new GameObject("tubing clip");
		clip.AddComponent<ClipCollider>().menuLogic = menuLogic;
		// The clip box spans 120 pixels each way around clipCenter, so 1440 to 1560 in x and 340
		// to 460 in y.
		BoxCollider clipBox = clip.AddComponent<BoxCollider>();
		clipBox.center = clipCenter;
		clipBox.size = new Vector3(120, 120, 0);

		GameObject background = new GameObject("background");
		background.AddComponent<BGCollider>().display = display;
		// The background box covers the whole screen as sized at build time, with its centre at
		// depth 100, behind the buttons and the clip at depth 1.
		BoxCollider backgroundBox = background.AddComponent<BoxCollider>();
		backgroundBox.center = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 100);
		backgroundBox.size = new Vector3(Screen.width, Screen.height, 0);
	}

	void BuildTrainerLists()
	{
		menuLogic.warnings = new WarningAlarm[] {
			Entry(401, WarningAlarmAvailability.Both, "Battery low", "Batteriet svagt"),
			Entry(405, WarningAlarmAvailability.RunMode, "Tube body fault", "Fel på slangkroppen"),
			Entry(402, WarningAlarmAvailability.RunMode, "Tubing clamped", "Slangen är stängd"),
			Entry(406, WarningAlarmAvailability.Both, "Tubing clamped too long", "Slangen stängd för länge"),
			Entry(410, WarningAlarmAvailability.RunMode, "Clamp check", "Kontrollera klämman"),
			Entry(306, WarningAlarmAvailability.RunMode, "Connection lost", "Anslutningen bruten") };
		menuLogic.alarms = new WarningAlarm[] {
			Entry(302, WarningAlarmAvailability.RunMode, "Catheter removed", "Katetern borttagen"),
			Entry(313, WarningAlarmAvailability.Both, "Functional check failed", "Funktionskontrollen misslyckades"),
			Entry(301, WarningAlarmAvailability.StandbyMode, "Catheter detached", "Katetern lossnat"),
			Entry(305, WarningAlarmAvailability.StandbyMode, "Catheter clogged", "Katetern igensatt"),
			Entry(315, WarningAlarmAvailability.RunMode, "Suction failure", "Sugfel"),
			Entry(407, WarningAlarmAvailability.RunMode, "Placement error or high vacuum", "Placeringsfel eller högt vakuum"),
			Entry(211, WarningAlarmAvailability.Both, "Device error", "Enhetsfel") };
	}

	/// <summary>
	/// Index 0 of localizedText holds English and index 1 Swedish, each led by the number and a
	/// space: id 401 with Battery low gives 401 Battery low, while name keeps the bare English.
	/// </summary>
	static WarningAlarm Entry(int id, WarningAlarmAvailability availability, string english, string swedish)
	{
		WarningAlarm entry = new WarningAlarm();
		entry.ID = id;
		entry.name = english;
		entry.availability = availability;
		entry.localizedText = new string[] { id + " " + english, id + " " + swedish };
		return entry;
	}

	/// <summary>
	/// Makes a display element under elementParent with a renderer, a TextMesh when text is set,
	/// and a Bitmap that takes frames fresh animation ids. Zero frames gives an empty array and
	/// takes no ids. The bitmaps are the keys of elementNames, so two elements may share a name.
	/// </summary>
	Bitmap Element(string name, int id, int frames, bool text)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = elementParent;
		go.AddComponent<MeshRenderer>();
		if (text)
		{
			go.AddComponent<TextMesh>();
		}
		Bitmap bitmap = go.AddComponent<Bitmap>();
		bitmap.id = id;
		bitmap.animationIds = new int[frames];
		for (int a = 0; a < frames; a++)
		{
			bitmap.animationIds[a] = nextAnimationId++;
		}
		elements.Add(bitmap);
		elementNames[bitmap] = name;
		return bitmap;
	}

	/// <summary>
	/// Each state first gets its own element, with id s + 1, then the shared elements listed for
	/// it, in the order of the Show calls below. Each list is then copied into the menu logic's
	/// state of the same index.
	/// </summary>
	void BuildStates()
	{
		List<Bitmap>[] shown = new List<Bitmap>[stateNames.Length];
		for (int s = 0; s < stateNames.Length; s++)
		{
			shown[s] = new List<Bitmap>();
			Bitmap own = Element(stateNames[s], s + 1, 0, false);
			// The alarm screens blink.
			own.isAnimatedFadeInOut = (s >= 21 && s <= 32 && s != 26 && s != 29) || (s >= 38 && s <= 45);
			own.isAnimated = own.isAnimatedFadeInOut;
			shown[s].Add(own);
		}
		Show(shown, Element("patient", -1, 0, true), 2, 4, 7, 34);
		Show(shown, Element("days", -2, 0, true), 5, 6);
		Show(shown, Element("hours", -3, 0, true), 5, 6);
		Show(shown, Element("target pressure", -4, 0, true), 4, 5, 6, 7);
		Show(shown, Element("flow", -5, 0, true), 5, 6);
		Show(shown, Element("fluid", -6, 0, true), 5, 6);
		Show(shown, Element("fluid history 1", -7, 0, true), 5);
		Show(shown, Element("fluid history 2", -8, 0, true), 5);
		Show(shown, Element("history 1 unit", -9, 0, true), 5);
		Show(shown, Element("history 2 unit", -10, 0, true), 5);
		Show(shown, Element("version", -11, 0, true), 1);
		Show(shown, Element("menu frame", -12, 12, false), 17, 18);
		Show(shown, Element("air leak history", -13, 2, false), 4, 7);
		Show(shown, Element("new target pressure", -14, 0, true), 15, 16);
		Show(shown, Element("new pressure unit", -15, 4, false), 17);
		Show(shown, Element("new show measured", -16, 2, false), 17);
		Show(shown, Element("new fluid time unit 1", -17, 5, false), 17);
		Show(shown, Element("new fluid time unit 2", -18, 5, false), 17);
		Show(shown, Element("new fluid warning", -19, 19, false), 17);
		Show(shown, Element("new air leak history", -20, 2, false), 18);
		Show(shown, Element("pressure unit", -21, 4, false), 4, 5, 6, 7, 15, 16);
		Show(shown, Element("new pressure in new unit", -22, 0, true), 17, 19);
		Show(shown, Element("show measured", -23, 2, false), 5, 6);
		Show(shown, Element("flow indicator", -24, 2, false), 5, 6);
		// The progress bar, id -25, which the host singles out to print its width, animates
		// without frames of its own on 1 booting, 33 boot retrieving and 35 checkup.
		Bitmap bar = Element("progress bar", -25, 0, false);
		bar.isAnimated = true;
		Show(shown, bar, 1, 33, 35);
		Bitmap spinner = Element("spinner", 0, 4, false);
		spinner.isAnimated = true;
		Show(shown, spinner, 33, 35);
		Show(shown, Element("mute mark", -26, 2, false), 21, 22, 23, 24, 25, 27, 28, 30, 31, 32, 38, 39, 40, 41, 42, 43, 44, 45);
		Show(shown, Element("history mode", -27, 2, false), 5);
		Show(shown, Element("shaking", -28, 3, false), 5, 6);
		Show(shown, Element("fluid highlight", -29, 2, false), 5);
		Show(shown, Element("zeroed time", -30, 0, true), 5);
		Show(shown, Element("zeroed mark", -31, 3, false), 5);
		Show(shown, Element("zeroed fluid", -32, 0, true), 5);
		Show(shown, Element("air leak off", -33, 2, false), 6);
		Bitmap noFlow = Element("no flow", -34, 0, false);
		noFlow.isAnimated = true;
		Show(shown, noFlow, 5);
		// Bubbles b takes no ids of its own and then shares bubbles a's array, so both use the
		// same four ids; both show only in state 6, running TRC.
		Bitmap bubblesA = Element("flow bubbles a", -35, 4, false);
		Bitmap bubblesB = Element("flow bubbles b", -36, 0, false);
		bubblesB.animationIds = bubblesA.animationIds;
		foreach (Bitmap bubbles in new Bitmap[] { bubblesA, bubblesB })
		{
			bubbles.isAnimated = true;
			bubbles.doNotSetAnimationBitmap = true;
			Show(shown, bubbles, 6);
		}
		Show(shown, Element("clog mark", -37, 2, false), 11);
		Show(shown, Element("fluid highlight TRC", -38, 2, false), 6);

		menuLogic.deviceStates = new DeviceState[stateNames.Length];
		for (int s = 0; s < stateNames.Length; s++)
		{
			menuLogic.deviceStates[s].name = stateNames[s];
			menuLogic.deviceStates[s].showBitmaps = shown[s].ToArray();
		}
	}

	/// <summary>
	/// Adds the same bitmap to the list of each state given; a number outside 0 to 51 throws, and a
	/// number given twice adds it twice.
	/// </summary>
	static void Show(List<Bitmap>[] shown, Bitmap bitmap, params int[] states)
	{
		foreach (int s in states)
		{
			shown[s].Add(bitmap);
		}
	}
}
