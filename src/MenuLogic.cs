/*
 * Runs a simulated device panel as a numbered state machine. Each frame, Update counts down the
 * shake and animation delays, then calls HandleState for timers, alarm beeps and timed
 * transitions. Next it calls HandleInput, which turns mouse or touch raycasts on the deviceButtons
 * objects into one-frame released flags, press durations and hold-repeat ticks, and finally
 * HandleDeviceButtons, which acts on those flags for the current deviceState. That order matters:
 * HandleInput clears every button flag at its start, so a release exists only until
 * HandleDeviceButtons reads it later in the same frame. Every state change goes through
 * SwitchToState, which runs entry actions and sets displayIsDirty so UpdateDisplay shows the
 * bitmaps listed for the new state; settings edits are made on newDeviceSettings and assigned into
 * currentDeviceSettings on confirmation.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class MenuLogic : MonoBehaviour
{
	/// <summary>
	/// Folder prefix handed to every Bitmap.Startup call in RefreshBitmaps.
	/// </summary>
	private string basePath = "Converted/";
	/// <summary>
	/// Seconds that boot states 1 and 33 and check state 35 wait before moving on; GetBootProgress
	/// also divides by it.
	/// </summary>
	private float startupWaitTime = 6.0f;
	/// <summary>
	/// Seconds state 3 waits before the device is switched to state 0.
	/// </summary>
	private float shutDownWaitTime = 3.0f;
	/// <summary>
	/// Seconds a button must be held before hold-repeat ticks start; in states 15, 17 and 18 a
	/// release only counts as a click if it came sooner than this.
	/// </summary>
	private float holdClickThresholdTime = 0.5f;
	/// <summary>
	/// Hold-repeat ticks per second of held time; buttonHoldClick receives the tick count modulo
	/// this value, so 0 appears once per whole second held.
	/// </summary>
	private int holdClickRepeatsPerSec = 8;
	/// <summary>
	/// Flow value set at boot (states 1 and 33), then drained toward zero while running.
	/// </summary>
	[HideInInspector]
	public float startFlow = 520.0f;
	[HideInInspector]
	public float flowThreshold = 450.0f;

	/// <summary>
	/// Kilopascals per centimetre of water, used for pressureUnit 2: dividing the kPa target by it
	/// gives the displayed value, multiplying converts back.
	/// </summary>
	[HideInInspector]
	public float cmH2O_kPa = 9.80665E-02f;
	/// <summary>
	/// Kilopascals per millimetre of mercury, used for pressureUnit 3.
	/// </summary>
	[HideInInspector]
	public float mmhg_kPa = 0.13332237f;
	/// <summary>
	/// Kilopascals per millibar, used for pressureUnit 1; pressureUnit 0 is kPa itself.
	/// </summary>
	[HideInInspector]
	public float mbar_kPa = 0.1f;

	/// <summary>
	/// OnGUI reads customStyles indices 0 to 2 and 7 to 13, so the skin must hold at least 14
	/// styles.
	/// </summary>
	public GUISkin guiskin;
	/// <summary>
	/// One entry per state number; UpdateDisplay indexes it by deviceState, so it needs an element
	/// for every state the machine can enter, up to 51.
	/// </summary>
	public DeviceState[] deviceStates; 
	/// <summary>
	/// Clickable 3D buttons; the code uses indices 0 to 6, where 5 and 6 act as the combined press
	/// of 0 with 1 and of 2 with 3.
	/// </summary>
	public GameObject[] deviceButtons;
	/// <summary>
	/// Renderers cached in Start so HandleInput can recolour buttons every frame without
	/// GetComponent.
	/// </summary>
	private Renderer[] deviceButtonRenderers;
	/// <summary>
	/// Reset to inactive at the start of every HandleInput and set to released only for the frame a
	/// press ends.
	/// </summary>
	private ButtonState[] buttonStates;
	/// <summary>
	/// Repeat tick produced this frame by a held button, or -1 when none; values run 0 to
	/// holdClickRepeatsPerSec-1.
	/// </summary>
	private int[] buttonHoldClick;
	/// <summary>
	/// Seconds the current press of each button has lasted; zeroed when the press starts and still
	/// readable on the release frame, which is how the 2-second hold actions measure duration.
	/// </summary>
	private float[] buttonPressTimes;

	/// <summary>
	/// Index of the button being pressed, or -1; only one press is tracked, so at most one button
	/// is released per frame.
	/// </summary>
	private int activeButton;
	/// <summary>
	/// Seconds since the last release or hold tick; states 15, 16 and 46 to 51 fall back to a base
	/// screen when this grows large.
	/// </summary>
	private float buttonInactivityTime;
	public Hand_Controller handController;

	/// <summary>
	/// Bitmaps of the current state flagged isAnimated, rebuilt by UpdateDisplay and stepped about
	/// once a second in HandleState.
	/// </summary>
	private List<Bitmap> animatedBitmaps;

	public Color32 buttonColorDefault;
	public Color32 buttonColorActive;

	/// <summary>
	/// Settings the rest of the code reads; newDeviceSettings holds pending edits until a confirm
	/// assigns it back here.
	/// </summary>
	public DeviceSettings currentDeviceSettings;
	public DeviceSettings newDeviceSettings;

	/// <summary>
	/// Starts at the default 0, the off state, and is only changed inside SwitchToState.
	/// </summary>
	int deviceState;
	/// <summary>
	/// Countdown in seconds for states that advance on their own; set on entry by SwitchToState and
	/// reduced every frame in HandleState.
	/// </summary>
	float stateWait;
	/// <summary>
	/// -1 until the intro screen is first left, then 0 to 98.
	/// </summary>
	[HideInInspector]
	public int patientNr;

	[HideInInspector]
	public double totalTreatmentSeconds;
	[HideInInspector]
	public double totalZeroedSeconds;
	[HideInInspector]
	public bool hasZeroedValue; 
	[HideInInspector]
	public bool isRunning;
	/// <summary>
	/// State to return to when the primary-mode pressure editor, state 15, is confirmed.
	/// </summary>
	int lastState;

	[HideInInspector]
	public float currentFlow;
	float currentTargetFlow;
	/// <summary>
	/// Accumulator for the one-second flow update tick.
	/// </summary>
	float currentFlowWaitTime;

	[HideInInspector]
	public bool functionalCheckPass = true;

	[HideInInspector]
	public float totalFluid;
	[HideInInspector]
	public float currentMeasuredFluid;
	[HideInInspector]
	public bool hasFluid;
	[HideInInspector]
	public float totalFluidHistory1;
	[HideInInspector]
	public float totalFluidHistory2;
	/// <summary>
	/// Fluid added since the last zeroing; cleared by ZeroFluid and when a new patient starts.
	/// </summary>
	[HideInInspector]
	public float totalFluidZeroHistory;

	/// <summary>
	/// Selected menu item: 0 to 5 in state 17, 0 to 2 in state 18.
	/// </summary>
	[HideInInspector]
	public int currentMenu;
	/// <summary>
	/// True while the selected item's value is being edited instead of moving between items; the
	/// upper buttons then change values.
	/// </summary>
	[HideInInspector]
	public bool currentMenuChanging;
 
	/// <summary>
	/// Set by the middle lower button in alarm states; while alarmMuteTime counts down from 60 s,
	/// HandleState plays no alarm beeps.
	/// </summary>
	[HideInInspector]
	public bool alarmIsMuted;
	/// <summary>
	/// Seconds until the next alarm beep pattern.
	/// </summary>
	float alarmBeepWait;
	float alarmMuteTime;

	/// <summary>
	/// Codes passed to Bitmap.Startup; its length sets how many languages the system menu cycles
	/// through.
	/// </summary>
	public int[] languageCode;
	public Texture2D whiteTex;

	/// <summary>
	/// Entries listed in the warning panel (showWarningAlarm 1); alarms feeds panel 2.
	/// </summary>
	public WarningAlarm[] warnings;
	public WarningAlarm[] alarms;

	public BitmapHandler bitmapHandler;
	public Display3D displayHandler;
	public Beeper beeper;

	/// <summary>
	/// Set by any change that needs a redraw; Update calls UpdateDisplay once and clears it, so
	/// several changes in one frame cost a single redraw.
	/// </summary>
	[HideInInspector]
	public bool displayIsDirty;
	/// <summary>
	/// Counts down from one second; each time it goes negative the animated bitmaps advance.
	/// </summary>
	float animationTimer;

	/// <summary>
	/// False on Android and iOS, where touches drive input; true elsewhere, where the mouse does
	/// and an exit button is shown.
	/// </summary>
	[HideInInspector]
	public bool DesktopMode;

	[HideInInspector]
	public float shakingTime;
	[HideInInspector]
	public bool catheterClogged;
	[HideInInspector]
	public bool tubingClamped;
	/// <summary>
	/// Seconds left of the clamp animation; while nonzero it blocks ClampUnclampTubing, button
	/// presses and hand updates.
	/// </summary>
	[HideInInspector]
	public float animationDelay;
	/// <summary>
	/// 0 with no panel open, 1 for the warning list, 2 for the alarm list.
	/// </summary>
	int showWarningAlarm;
	/// <summary>
	/// Seconds the tubing has been clamped while the run timer is active; feeds the clamped-time
	/// check in HandleState.
	/// </summary>
	float tubingCloggedTimer;
	float currentRunTime; //to help making sure tubingCloggedTimer isnt tampered with
	/// <summary>
	/// Set on entering running states 5 and 6, cleared only on entering state 0.
	/// </summary>
	bool runTimerActive;
	/// <summary>
	/// Touch count recorded on mobile, capped at 2; a rise marks a new press and dropping to zero
	/// ends it.
	/// </summary>
	int mobileHoldButtons;

	/// <summary>
	/// Update counts shakingTime down and marks the display dirty once more when it reaches zero.
	/// </summary>
	public void Shake(float shakeDuration)
	{
		shakingTime = shakeDuration;
		displayIsDirty = true;
	}

	/// <summary>
	/// Adds addValue both to the running total and to the since-zeroed total: totals 100 and 40
	/// with addValue 5 become 105 and 45.
	/// </summary>
	public void SetTotalFluid(float newCurrentValue, float addValue)
	{
		currentMeasuredFluid = newCurrentValue;
		totalFluid += addValue;
		totalFluidZeroHistory += addValue;
		hasFluid = true;
		displayIsDirty = true;
	}

	/// <summary>
	/// Toggles the clamp only when no clamp animation is running, then blocks toggles and input for
	/// 4 seconds and restarts the clamped-time count; the animation index passed is 5 when the
	/// tubing is now clamped and 6 when it is not.
	/// </summary>
	public void ClampUnclampTubing()
	{
		if(animationDelay == 0)
		{
			tubingClamped = !tubingClamped;
			animationDelay = 4.0f;
			tubingCloggedTimer = 0;
			handController.PlayClampAnimation(tubingClamped? 5 : 6);
		}
	}

	/// <summary>
	/// Reached by holding the right lower button for 2 s in state 5; clears the since-zeroed fluid
	/// and time and confirms with a short beep.
	/// </summary>
	void ZeroFluid()
	{
		totalFluidZeroHistory = 0;
		totalZeroedSeconds = 0;
		hasZeroedValue = true;
		displayIsDirty = true;
		beeper.Beep(0, 0.2f);
	}

	/// <summary>
	/// Sets the platform mode, clears counters, builds settings and per-button arrays, then loads
	/// bitmaps for the chosen language.
	/// </summary>
	void Start () 
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			DesktopMode = false;
		}
		else
		{
			DesktopMode = true;
		}

		patientNr = -1;
		totalTreatmentSeconds = 0.0;
		totalZeroedSeconds = 0.0;
		isRunning = false;

		totalFluid = 0.0f;
		totalFluidHistory1 = 0.0f;
		totalFluidHistory2 = 0.0f;
		totalFluidZeroHistory = 0.0f;
		alarmIsMuted = false;
		alarmMuteTime = 0.0f;
		tubingCloggedTimer = 0.0f;
		currentRunTime = 0.0f;
		runTimerActive = false;

		//load settings:
		SetDeviceSettingsFactoryDefault();
		// Order matters: factory values first, then any stored keys override them, and saving
		// writes every key back so each exists for later loads.
		LoadDeviceSettingsDefault();
		SaveDeviceSettingsDefault();
		// Pending edits start from the active settings.
		newDeviceSettings = currentDeviceSettings;

		currentMenu = 0;
		currentMenuChanging = false;

		activeButton = -1;
		buttonInactivityTime = 0.0f;
		// Arrays are sized by the number of button objects; the class indexes buttons up to 6, so
		// seven or more objects are needed.
		buttonStates = new ButtonState[deviceButtons.Length];
		buttonHoldClick = new int[deviceButtons.Length];
		buttonPressTimes = new float[deviceButtons.Length];
		deviceButtonRenderers = new Renderer[deviceButtons.Length];
		for(int i=0; i<buttonStates.Length; ++i)
		{	
			buttonStates[i] = ButtonState.inactive;
			deviceButtonRenderers[i] = deviceButtons[i].GetComponent<Renderer>();
		}

		// Bitmaps depend on the language, so they are loaded only after the settings.
		RefreshBitmaps();

		bitmapHandler.Startup();
	}


	/// <summary>
	/// Draws immediate-mode overlay buttons; Unity calls it once per GUI event, so it only sets
	/// fields and leaves state changes to SwitchToState and StartWarningAlarm.
	/// </summary>
	void OnGUI()
	{
		if (DesktopMode)
		{
			if (GUI.Button(new Rect(20, 20, 45, 45), "X", guiskin.customStyles[0]))
			{
				Application.Quit();
			}
		}

		// State 11 offers two buttons that set catheterClogged; the option not in effect is drawn
		// at quarter opacity, so the full-opacity one shows the present choice.
		if(deviceState == 11)
		{
			if(catheterClogged)
			{
				GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
			}
			if (GUI.Button(new Rect(Screen.width - 30 - 64, Screen.height * 0.5f - 64 - 5, 64, 64), string.Empty, guiskin.customStyles[12]))
			{
				catheterClogged = false;
				displayIsDirty = true;
			}
			GUI.color = Color.white;
			if(!catheterClogged)
			{
				GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
			}
			if (GUI.Button(new Rect(Screen.width - 30 - 64, Screen.height * 0.5f + 5, 64, 64), string.Empty, guiskin.customStyles[13]))
			{
				catheterClogged = true;
				displayIsDirty = true;
			}
			GUI.color = Color.white;
		}

		// The clamp button returns to the running screen of the current mode, 6 for advanced and 5
		// otherwise.
		if(deviceState == 38) //clamp
		{
			if (GUI.Button(new Rect(Screen.width - 30 - 64, Screen.height * 0.5f - 32 - 5, 64, 64), string.Empty, guiskin.customStyles[8]))
			{
				if(currentDeviceSettings.advancedMode)
				{
					SwitchToState(6);
				}
				else
				{
					SwitchToState(5);
				}
			}
		}
		// The button goes to the standby screen of the current mode and beeps.
		if(deviceState == 30) //clog check
		{
			if (GUI.Button(new Rect(Screen.width - 30 - 64, Screen.height * 0.5f - 32 - 5, 64, 64), string.Empty, guiskin.customStyles[9]))
			{
				if(currentDeviceSettings.advancedMode)
				{
					SwitchToState(7);
				}
				else
				{
					SwitchToState(4);
				}
				beeper.Beep(0, 0.2f);
			}
		}

		// State 34 lets the user choose whether the coming functional check passes; the unselected
		// choice is dimmed as in state 11.
		if(deviceState == 34)
		{
			if(!functionalCheckPass)
			{
				GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
			}
			if (GUI.Button(new Rect(Screen.width - 30 - 64, Screen.height * 0.5f - 64 - 5, 64, 64), string.Empty, guiskin.customStyles[10]))
			{
				functionalCheckPass = true;
				displayIsDirty = true;
			}
			GUI.color = Color.white;
			if(functionalCheckPass)
			{
				GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
			}
			if (GUI.Button(new Rect(Screen.width - 30 - 64, Screen.height * 0.5f + 5, 64, 64), string.Empty, guiskin.customStyles[11]))
			{
				functionalCheckPass = false;
				displayIsDirty = true;
			}
			GUI.color = Color.white;
		}

		// The two panel toggles only work in standby and running screens 4 to 7; elsewhere they
		// are disabled and half transparent until GUI.enabled is restored below.
		if(deviceState < 4 || deviceState > 7)
		{
			GUI.enabled = false;
			GUI.color = new Color(1,1,1,0.5f);
		}
		// showWarningAlarm holds one value, so opening warnings while the alarm list is open
		// switches lists.
		if (GUI.Button (new Rect (30, Screen.height * 0.5f - 64 - 5, 64, 64), string.Empty, guiskin.customStyles[1]))
		{
			if(showWarningAlarm == 1)
			{
				showWarningAlarm = 0;
			}
			else
			{
				showWarningAlarm = 1;
			}
		}

		// The active background drawn over the button shows it as latched while its list is open.
		if(showWarningAlarm == 1)
		{
			GUI.DrawTexture(new Rect (30, Screen.height * 0.5f - 64 - 5, 64, 64), guiskin.customStyles[1].active.background);
		}

		if (GUI.Button (new Rect (30, Screen.height * 0.5f + 5, 64, 64), string.Empty, guiskin.customStyles[2]))
		{
			if(showWarningAlarm == 2)
			{
				showWarningAlarm = 0;
			}
			else
			{
				showWarningAlarm = 2;
			}
		}

		if(showWarningAlarm == 2)
		{
			GUI.DrawTexture(new Rect (30, Screen.height * 0.5f + 5, 64, 64), guiskin.customStyles[2].active.background);
		}

		GUI.enabled = true;
		GUI.color = Color.white;

		// Stays -1 unless an entry is clicked; the ID is acted on only after both lists are drawn.
		int clickedWarningAlarm = -1;
		if(showWarningAlarm == 1)
		{
			// First pass sums each shown entry's height plus 8 pixels spacing so the list can be
			// centred on its toggle button.
			float totalPanelHeight = 0.0f;
			foreach (WarningAlarm w in warnings)	
			{
				// An entry is shown when available in both modes, in RunMode while running, or in
				// StandbyMode while not.
				if(w.availability == WarningAlarmAvailability.Both || w.availability == WarningAlarmAvailability.RunMode && isRunning || w.availability == WarningAlarmAvailability.StandbyMode && !isRunning)
				{
					GUIContent ct = new GUIContent(w.localizedText[currentDeviceSettings.language]);
	
					float height = guiskin.customStyles[7].CalcHeight(ct, 500.0f);
					totalPanelHeight += height + 8;
				}
			}
			// Centres the list on the button: with the screen 800 high and a 200-pixel list, 400 -
			// 69 + 8 - 100 + 32 = 271.
			float startY = Screen.height * 0.5f - 64 - 5 + 8 - totalPanelHeight * 0.5f + 32;
			foreach (WarningAlarm w in warnings)	
			{
				if(w.availability == WarningAlarmAvailability.Both || w.availability == WarningAlarmAvailability.RunMode && isRunning || w.availability == WarningAlarmAvailability.StandbyMode && !isRunning)
				{
					GUIContent ct = new GUIContent(w.localizedText[currentDeviceSettings.language]);

					//ok so a little redundant going through the list twice, but cant resize and position the buttons in a single onGUI events.
					float height = guiskin.customStyles[7].CalcHeight(ct, 500.0f);
					// Entries are 500 pixels wide at x 104, right of the toggles; heights match
					// the first pass so the centring total is exact.
					if (GUI.Button (new Rect (104, startY, 500, height), ct, guiskin.customStyles[7]))
					{
						clickedWarningAlarm = w.ID;
					}
					startY += height + 8;
				}
			}
		}


		if(showWarningAlarm == 2)
		{
			float totalPanelHeight = 0.0f;
			foreach (WarningAlarm w in alarms)	
			{
				if(w.availability == WarningAlarmAvailability.Both || w.availability == WarningAlarmAvailability.RunMode && isRunning || w.availability == WarningAlarmAvailability.StandbyMode && !isRunning)
				{
					GUIContent ct = new GUIContent(w.localizedText[currentDeviceSettings.language]);

					float height = guiskin.customStyles[7].CalcHeight(ct, 500.0f);
					totalPanelHeight += height + 8;
				}
			}
			// Same centring for the alarm list around the lower toggle button.
			float startY = Screen.height * 0.5f + 5 + 8 - totalPanelHeight * 0.5f + 32;
			foreach (WarningAlarm w in alarms)	
			{
				if(w.availability == WarningAlarmAvailability.Both || w.availability == WarningAlarmAvailability.RunMode && isRunning || w.availability == WarningAlarmAvailability.StandbyMode && !isRunning)
				{
					GUIContent ct = new GUIContent(w.localizedText[currentDeviceSettings.language]);

					float height = guiskin.customStyles[7].CalcHeight(ct, 500.0f);
					if (GUI.Button (new Rect (104, startY, 500, height), ct, guiskin.customStyles[7]))
					{
						clickedWarningAlarm = w.ID;
					}
					startY += height + 8;
				}
			}
		}

		// Only positive IDs are acted on; the panel then closes, and an ID with no case in
		// StartWarningAlarm changes nothing else.
		if(clickedWarningAlarm > 0)
		{
			StartWarningAlarm(clickedWarningAlarm);
			showWarningAlarm = 0;
		}
	}

	/// <summary>
	/// Maps a warning or alarm ID to its alarm state. IDs 401 and 406 choose a running or standby
	/// variant by isRunning, and 313, 305, 315 and 211 stop the run before switching. Unknown IDs
	/// do nothing. HandleState also calls it with 302 when the clamped-time limit is reached.
	/// </summary>
	void StartWarningAlarm(int id)
	{
		switch(id)
		{
			case 306:
			{
				SwitchToState(24);
				break;
			}
			case 401:
			{
				if(isRunning)
				{
					SwitchToState(23);
				}
				else
				{
					SwitchToState(22);
				}
				break;
			}
			case 405:
			{
				SwitchToState(21);
				break;
			}

			case 402:
			{
				SwitchToState(38);
				break;
			}
			case 406:
			{
				if(isRunning)
				{
					SwitchToState(40);
				}
				else
				{
					SwitchToState(39);
				}
				break;
			}
			case 410:
			{
				SwitchToState(41);
				break;
			}

			case 302: 
			{
				SwitchToState(27);
				break;
			}
			case 313: 
			{
				isRunning = false;
				SwitchToState(32);
				break;
			}

			case 301:	//cath detached
			{
				SwitchToState(31);
				break;
			}
			case 305: //cath clogged
			{
				isRunning = false;
				SwitchToState(30);
				break;
			}

			case 315:
			{
				isRunning = false;
				SwitchToState(43);
				break;
			}
			case 407:
			{
				SwitchToState(44);
				break;
			}

			case 211:
			{
				isRunning = false;
				SwitchToState(45);
				break;
			}
		}
	}

	/// <summary>
	/// All bitmaps are reset first so their old assets are no longer referenced when
	/// UnloadUnusedAssets runs; then each is started with the language code, basePath and this
	/// component.
	/// </summary>
	void RefreshBitmaps()
	{
		foreach(DeviceState d in deviceStates)
		{
			foreach(Bitmap b in d.showBitmaps)
			{
				b.Reset();
			}
		}
		Resources.UnloadUnusedAssets();
		foreach(DeviceState d in deviceStates)
		{
			foreach(Bitmap b in d.showBitmaps)
			{
				// language must be a valid index into languageCode; the menus keep it in range
				// with modulo languageCode.Length.
				b.Startup(languageCode[currentDeviceSettings.language], basePath, this);
			}
		}
	}

	/// <summary>
	/// Built-in defaults; advancedMode is not among the stored keys, so only these defaults and the
	/// base screens set it.
	/// </summary>
	void SetDeviceSettingsFactoryDefault()
	{
		currentDeviceSettings.language = 0;
		currentDeviceSettings.advancedMode = false;
		currentDeviceSettings.showAirleakHistory = false;
		// The target is held in kPa as a negative value and converted for display by pressureUnit.
		currentDeviceSettings.targetPressurekPa = -2.0f;
		currentDeviceSettings.pressureUnit = 0; //kPA
		currentDeviceSettings.showMeasuredPressure = false;
		currentDeviceSettings.fluidTimeUnit1 = 0; //patient
		currentDeviceSettings.fluidTimeUnit2 = 0; //t.b.d time unit
		currentDeviceSettings.fluidWarning = 0; //None
	}

	/// <summary>
	/// A setting is overridden only when its key exists, so absent keys keep the current value;
	/// booleans are stored as 1 or 0.
	/// </summary>
	void LoadDeviceSettingsDefault()
	{
		if(PlayerPrefs.HasKey("Language"))
		{
			currentDeviceSettings.language = PlayerPrefs.GetInt("Language");
		}
		if(PlayerPrefs.HasKey("ShowAirleakHistory"))
		{
			currentDeviceSettings.showAirleakHistory = PlayerPrefs.GetInt("ShowAirleakHistory") == 1? true : false;
		}
		if(PlayerPrefs.HasKey("TargetPressureKpa"))
		{
			currentDeviceSettings.targetPressurekPa = PlayerPrefs.GetFloat("TargetPressureKpa");
		}
		if(PlayerPrefs.HasKey("PressureUnit"))
		{
			currentDeviceSettings.pressureUnit = PlayerPrefs.GetInt("PressureUnit");
		}
		if(PlayerPrefs.HasKey("ShowMeasuredPressure"))
		{
			currentDeviceSettings.showMeasuredPressure = PlayerPrefs.GetInt("ShowMeasuredPressure") == 1? true : false;
		}
		if(PlayerPrefs.HasKey("FluidTimeUnit1"))
		{
			currentDeviceSettings.fluidTimeUnit1 = PlayerPrefs.GetInt("FluidTimeUnit1");
		}
		if(PlayerPrefs.HasKey("FluidTimeUnit2"))
		{
			currentDeviceSettings.fluidTimeUnit2 = PlayerPrefs.GetInt("FluidTimeUnit2");
		}
		if(PlayerPrefs.HasKey("FluidWarning"))
		{
			currentDeviceSettings.fluidWarning = PlayerPrefs.GetInt("FluidWarning");
		}
	}

	/// <summary>
	/// Writes every stored setting and flushes with PlayerPrefs.Save; called at startup and from
	/// the system menu's save item.
	/// </summary>
	void SaveDeviceSettingsDefault()
	{
		PlayerPrefs.SetInt("Language",currentDeviceSettings.language);
		PlayerPrefs.SetInt("ShowAirleakHistory", currentDeviceSettings.showAirleakHistory ? 1 : 0);
		PlayerPrefs.SetFloat("TargetPressureKpa", currentDeviceSettings.targetPressurekPa);
		PlayerPrefs.SetInt("PressureUnit", currentDeviceSettings.pressureUnit);
		PlayerPrefs.SetInt("ShowMeasuredPressure", currentDeviceSettings.showMeasuredPressure ? 1 : 0);
		PlayerPrefs.SetInt("FluidTimeUnit1",currentDeviceSettings.fluidTimeUnit1);
		PlayerPrefs.SetInt("FluidTimeUnit2",currentDeviceSettings.fluidTimeUnit2);
		PlayerPrefs.SetInt("FluidWarning",currentDeviceSettings.fluidWarning);


		PlayerPrefs.Save();
	}

	/// <summary>
	/// Acts on this frame's released button for the current deviceState; buttons are checked in the
	/// order 4, 3, 2, 0, 1, 5, 6, and hold-repeat ticks on buttons 2 and 3 count as clicks in some
	/// states.
	/// </summary>
	void HandleDeviceButtons()
	{
		// Button 4 powers on from state 0; in states 1, 3, 33 and 35 it is ignored.
		if (buttonStates[4] == ButtonState.released)
		{
			if (deviceState == 0) //OFF
			{
				SwitchToState(1);
			} 
			else if (deviceState != 1 && deviceState != 3 && deviceState != 33 && deviceState != 35) //Not boot icon
			{
				// While running outside archive states 49 to 51, a short press does nothing. A
				// hold over 2 s leaves the run: running alarm states 24, 27, 40 and 41 go to their
				// standby alarm states, 23, 26 and 29 ignore it, and other screens go to standby.
				// Not running, or in an archive state, any press starts shutdown.
				if(isRunning && deviceState != 49 && deviceState != 50 && deviceState != 51) //Walk mode
				{
					if (deviceState == 23 || deviceState == 24 || deviceState == 26 || deviceState == 27 || deviceState == 29 || deviceState == 40 || deviceState == 41) //walk-> alarm -> alarm
					{
						if(deviceState == 24 && buttonPressTimes[4] > 2.0f)
						{
							isRunning = false;
							SwitchToState(25);
						}
						if(deviceState == 27 && buttonPressTimes[4] > 2.0f)
						{
							isRunning = false;
							SwitchToState(28);
						}
						if(deviceState == 40 && buttonPressTimes[4] > 2.0f)
						{
							isRunning = false;
							SwitchToState(39);
						}
						if(deviceState == 41 && buttonPressTimes[4] > 2.0f)
						{
							isRunning = false;
							SwitchToState(42);
						}
					}
					else
					{
						if(buttonPressTimes[4] > 2.0f)
						{
							SwitchToState(currentDeviceSettings.advancedMode ? 7 : 4);
						}
					}
				}
				else
				{
					SwitchToState(3);
				}
			}
		}
		// A plain release counts in most states, but in 15, 17 and 18 only one shorter than
		// holdClickThresholdTime does. Holding adds repeats: every tick in state 15 and in edit
		// mode of 17 and 18, once per whole second (tick 0) while moving between items. Since &&
		// binds tighter than ||, the hold terms need no release.
		if ( buttonStates[3] == ButtonState.released && ((deviceState != 17 && deviceState != 18 && deviceState != 15) || buttonPressTimes[3] < holdClickThresholdTime) || (buttonHoldClick[3] == 0 && ((deviceState == 17 || deviceState == 18) && !currentMenuChanging)) || (buttonHoldClick[3] >=0 && deviceState == 15) || (buttonHoldClick[3] >=0 && (deviceState == 17 || deviceState == 18) && currentMenuChanging)) //Red - Left Upper
		{
			switch(deviceState)
			{
				case 49:
				{
					break;
				}
				case 4:
				case 5:
				case 6:
				case 7: //v1 / v2 / SAM / TRC -> menu
				case 12:
				case 13:
				case 14: //log -> menu
				{
					SwitchToState(10);
					break;
				}
				case 8: //v1 -> v2
				{
					SwitchToState(9);
					break;
				}
				case 9: //v2 -> SAM
				{
					SwitchToState(11);
					break;
				}
				case 10: //SAM -> v1
				{
					SwitchToState(8);
					break;
				}
				case 11: //TRC -> menu
				{
					SwitchToState(10);
					break;
				}
				// Lowers the target one step of the display unit and snaps it to that unit's grid.
				// In kPa, -2.0 becomes -2.1; in mbar, -2.0 kPa is -20 mbar, becomes -21 and is
				// stored as -2.1 kPa. The clamps keep it between about -10 kPa and one step from
				// zero.
				case 15: //primary mode
				{
					if(currentDeviceSettings.pressureUnit == 0)
					{
						newDeviceSettings.targetPressurekPa = Mathf.Clamp(newDeviceSettings.targetPressurekPa - 0.1f, -10, -0.1f);
						newDeviceSettings.targetPressurekPa = Mathf.Round(newDeviceSettings.targetPressurekPa * 10.0f) * 0.1f;
					}
					else if(currentDeviceSettings.pressureUnit == 1)
					{
						newDeviceSettings.targetPressurekPa = Mathf.Clamp(newDeviceSettings.targetPressurekPa / mbar_kPa - 1.0f, -100, -1.0f);
						newDeviceSettings.targetPressurekPa = Mathf.Round(newDeviceSettings.targetPressurekPa * 1.0f) * 1.0f;
						newDeviceSettings.targetPressurekPa *= mbar_kPa;
					}
					else if(currentDeviceSettings.pressureUnit == 2)
					{
						newDeviceSettings.targetPressurekPa = Mathf.Clamp(newDeviceSettings.targetPressurekPa / cmH2O_kPa - 1.0f, -102, -1.0f);
						newDeviceSettings.targetPressurekPa = Mathf.Round(newDeviceSettings.targetPressurekPa * 1.0f) * 1.0f;
						newDeviceSettings.targetPressurekPa *= cmH2O_kPa;
					}
					else if(currentDeviceSettings.pressureUnit == 3)
					{
						newDeviceSettings.targetPressurekPa = Mathf.Clamp(newDeviceSettings.targetPressurekPa / mmhg_kPa - 1.0f, -75, -1.0f);
						newDeviceSettings.targetPressurekPa = Mathf.Round(newDeviceSettings.targetPressurekPa * 1.0f) * 1.0f;
						newDeviceSettings.targetPressurekPa *= mmhg_kPa;
					}

					displayIsDirty = true;

					// Reaching -7 kPa (or -70 mbar, -70 cmH2O, -53 mmHg) while lowering stops at
					// confirmation state 16; the 0.01 kPa tolerance absorbs float error from the
					// unit conversions. Only lowering is checked.
					if((Mathf.Abs(newDeviceSettings.targetPressurekPa + 7) < 0.01f && currentDeviceSettings.pressureUnit == 0) ||
					   (Mathf.Abs(newDeviceSettings.targetPressurekPa / mbar_kPa + 70) * mbar_kPa < 0.01f && currentDeviceSettings.pressureUnit == 1) ||
					   (Mathf.Abs(newDeviceSettings.targetPressurekPa / cmH2O_kPa + 70) * cmH2O_kPa < 0.01f && currentDeviceSettings.pressureUnit == 2) ||
					   (Mathf.Abs(newDeviceSettings.targetPressurekPa / mmhg_kPa + 53) * mmhg_kPa < 0.01f && currentDeviceSettings.pressureUnit == 3))
					{
						SwitchToState(16);
					}
					break;
				}
				// In edit mode the selected item is lowered or cycled backwards; otherwise the
				// selection moves up, stopping at item 0.
				case 17: //standby settings menu
				{
					if(currentMenuChanging) //change mode
					{
						if(currentMenu == 0) //head pressure setting
						{
							if(currentDeviceSettings.pressureUnit == 0)
							{
								newDeviceSettings.targetPressurekPa = Mathf.Clamp(newDeviceSettings.targetPressurekPa - 0.1f, -10, -0.1f);
								newDeviceSettings.targetPressurekPa = Mathf.Round(newDeviceSettings.targetPressurekPa * 10.0f) * 0.1f;
							}
							else if(currentDeviceSettings.pressureUnit == 1)
							{
								newDeviceSettings.targetPressurekPa = Mathf.Clamp(newDeviceSettings.targetPressurekPa / mbar_kPa - 1.0f, -100, -1.0f);
								newDeviceSettings.targetPressurekPa = Mathf.Round(newDeviceSettings.targetPressurekPa * 1.0f) * 1.0f;
								newDeviceSettings.targetPressurekPa *= mbar_kPa;
							}
							else if(currentDeviceSettings.pressureUnit == 2)
							{
								newDeviceSettings.targetPressurekPa = Mathf.Clamp(newDeviceSettings.targetPressurekPa / cmH2O_kPa - 1.0f, -102, -1.0f);
								newDeviceSettings.targetPressurekPa = Mathf.Round(newDeviceSettings.targetPressurekPa * 1.0f) * 1.0f;
								newDeviceSettings.targetPressurekPa *= cmH2O_kPa;
							}
							else if(currentDeviceSettings.pressureUnit == 3)
							{
								newDeviceSettings.targetPressurekPa = Mathf.Clamp(newDeviceSettings.targetPressurekPa / mmhg_kPa - 1.0f, -75, -1.0f);
								newDeviceSettings.targetPressurekPa = Mathf.Round(newDeviceSettings.targetPressurekPa * 1.0f) * 1.0f;
								newDeviceSettings.targetPressurekPa *= mmhg_kPa;
							}


							displayIsDirty = true;

							if((Mathf.Abs(newDeviceSettings.targetPressurekPa + 7) < 0.01f && currentDeviceSettings.pressureUnit == 0) ||
							   (Mathf.Abs(newDeviceSettings.targetPressurekPa / mbar_kPa + 70) * mbar_kPa < 0.01f && currentDeviceSettings.pressureUnit == 1) ||
							   (Mathf.Abs(newDeviceSettings.targetPressurekPa / cmH2O_kPa + 70) * cmH2O_kPa < 0.01f && currentDeviceSettings.pressureUnit == 2) ||
							   (Mathf.Abs(newDeviceSettings.targetPressurekPa / mmhg_kPa + 53) * mmhg_kPa < 0.01f && currentDeviceSettings.pressureUnit == 3))
							{
								// Same -7 kPa stop as in state 15, confirmed in state 19, which
								// returns to this menu still in edit mode.
								SwitchToState(19);
							}
						}
						if(currentMenu == 1) //pressure unit setting
						{
							// Adding the count before % keeps the result non-negative: unit 0
							// becomes (0 - 1 + 4) % 4 = 3. Time units cycle over 5 values and the
							// fluid warning over 19 the same way.
							newDeviceSettings.pressureUnit = (newDeviceSettings.pressureUnit - 1 + 4) % 4;
							displayIsDirty = true;
						}
						if(currentMenu == 2) //show measured pressure
						{
							newDeviceSettings.showMeasuredPressure = !newDeviceSettings.showMeasuredPressure;
							displayIsDirty = true;
						}
						if(currentMenu == 3) // floow time unit 1
						{
							newDeviceSettings.fluidTimeUnit1 = (newDeviceSettings.fluidTimeUnit1 - 1 + 5) % 5;
							displayIsDirty = true;
						}
						if(currentMenu == 4) //fluid time unit 2
						{
							newDeviceSettings.fluidTimeUnit2 = (newDeviceSettings.fluidTimeUnit2 - 1 + 5) % 5;
							displayIsDirty = true;
						}
						if(currentMenu == 5) // floid warning
						{
							newDeviceSettings.fluidWarning = (newDeviceSettings.fluidWarning - 1 + 19) % 19;
							displayIsDirty = true;
						}
					}
					else //only change menu
					{
						if(currentMenu > 0)
						{
							currentMenu--;
							displayIsDirty = true;
						}
					}
					break;
				}
				// Item 0 toggles the airleak history; item 1 steps the language and reloads
				// bitmaps at once so the change is previewed.
				case 18: //system settings menu
				{
					if(currentMenuChanging) //change mode
					{
						if(currentMenu == 0) //Airleak
						{
							newDeviceSettings.showAirleakHistory = !newDeviceSettings.showAirleakHistory;
							displayIsDirty = true;
						}
						if(currentMenu == 1) //language
						{
							// Changed on currentDeviceSettings while newDeviceSettings keeps the
							// old value, so SwitchToState restores it on leaving unless button 1
							// first writes it into newDeviceSettings.
							currentDeviceSettings.language = (currentDeviceSettings.language + 1) % languageCode.Length;
							RefreshBitmaps();
							displayIsDirty = true;
						}
					}
					else //only change menu
					{
						if(currentMenu > 0)
						{
							currentMenu--;
							displayIsDirty = true;
						}
						else
						{
							// Moving up past the first system item returns to the standby menu,
							// where SwitchToState selects its last item, 5.
							displayIsDirty = true;
							SwitchToState(17);
						}
					}
					break;
				}
				case 47: //TRC- tube
				{
					SwitchToState(46);
					break;
				}
				case 48: //SAM - reusable
				{
					SwitchToState(47);
					break;
				}
				case 50: //red l muted
				{
					SwitchToState(49);
					break;
				}
				case 51: //orange leftmuted
				{
					SwitchToState(50);
					break;
				}
			}
		}
		// Same click and hold rules as button 3, in the opposite direction: raises values, cycles
		// forward and moves the selection down, except that in the system menu the language steps
		// backward.
		if (buttonStates[2] == ButtonState.released && ((deviceState != 17 && deviceState != 18 && deviceState != 15) || buttonPressTimes[2] < holdClickThresholdTime) || (buttonHoldClick[2] == 0 && ((deviceState == 17 || deviceState == 18) && !currentMenuChanging)) || (buttonHoldClick[2] >=0 && deviceState == 15) || (buttonHoldClick[2] >=0 && (deviceState == 17 || deviceState == 18) && currentMenuChanging)) //Orange - Right Upper
		{
			switch(deviceState)
			{
			case 48:
				{
					break;
				}
			case 4:
			case 5:
			case 6:
			case 7: //v1 / v2 / SAM / TRC- compact / menu / height / menuChange
			case 8: //v1   -> menu
			case 9: //v2   -> menu
			case 10: //SAM  -> menu
			case 11: //TRC  -> menu
				{
					SwitchToState(14);
					break;
				}
			case 12:  //t.b.d
			{
				SwitchToState(14);  //next -> new menu
				break;
			}
			case 13: //log -> last
			{
				SwitchToState(12); // log -> back
				break;
			}
			case 14: //menu -> log
			{
				SwitchToState(13); // menu -> log
				break;
			}
			// Raises the target one step, e.g. -2.0 kPa to -1.9, never above -0.1 kPa or -1 in the
			// other units; no confirmation stop applies in this direction.
			case 15: //primary mode
			{
				if(currentDeviceSettings.pressureUnit == 0)
				{
					newDeviceSettings.targetPressurekPa = Mathf.Clamp(newDeviceSettings.targetPressurekPa + 0.1f, -10, -0.1f);
					newDeviceSettings.targetPressurekPa = Mathf.Round(newDeviceSettings.targetPressurekPa * 10.0f) * 0.1f;
				}
				else if(currentDeviceSettings.pressureUnit == 1)
				{
					newDeviceSettings.targetPressurekPa = Mathf.Clamp(newDeviceSettings.targetPressurekPa / mbar_kPa + 1.0f, -100, -1.0f);
					newDeviceSettings.targetPressurekPa = Mathf.Round(newDeviceSettings.targetPressurekPa * 1.0f) * 1.0f;
					newDeviceSettings.targetPressurekPa *= mbar_kPa;
				}
				else if(currentDeviceSettings.pressureUnit == 2)
				{
					newDeviceSettings.targetPressurekPa = Mathf.Clamp(newDeviceSettings.targetPressurekPa / cmH2O_kPa + 1.0f, -102, -1.0f);
					newDeviceSettings.targetPressurekPa = Mathf.Round(newDeviceSettings.targetPressurekPa * 1.0f) * 1.0f;
					newDeviceSettings.targetPressurekPa *= cmH2O_kPa;
				}
				else if(currentDeviceSettings.pressureUnit == 3)
				{
					newDeviceSettings.targetPressurekPa = Mathf.Clamp(newDeviceSettings.targetPressurekPa / mmhg_kPa + 1.0f, -75, -1.0f);
					newDeviceSettings.targetPressurekPa = Mathf.Round(newDeviceSettings.targetPressurekPa * 1.0f) * 1.0f;
					newDeviceSettings.targetPressurekPa *= mmhg_kPa;
				}

				displayIsDirty = true;
				break;
			}
			case 17: //standby settings menu
			{
				if(currentMenuChanging) //change mode
				{
					if(currentMenu == 0)
					{
						if(currentDeviceSettings.pressureUnit == 0)
						{
							newDeviceSettings.targetPressurekPa = Mathf.Clamp(newDeviceSettings.targetPressurekPa + 0.1f, -10, -0.1f);
							newDeviceSettings.targetPressurekPa = Mathf.Round(newDeviceSettings.targetPressurekPa * 10.0f) * 0.1f;
						}
						else if(currentDeviceSettings.pressureUnit == 1)
						{
							newDeviceSettings.targetPressurekPa = Mathf.Clamp(newDeviceSettings.targetPressurekPa / mbar_kPa + 1.0f, -100, -1.0f);
							newDeviceSettings.targetPressurekPa = Mathf.Round(newDeviceSettings.targetPressurekPa * 1.0f) * 1.0f;
							newDeviceSettings.targetPressurekPa *= mbar_kPa;
						}
						else if(currentDeviceSettings.pressureUnit == 2)
						{
							newDeviceSettings.targetPressurekPa = Mathf.Clamp(newDeviceSettings.targetPressurekPa / cmH2O_kPa + 1.0f, -102, -1.0f);
							newDeviceSettings.targetPressurekPa = Mathf.Round(newDeviceSettings.targetPressurekPa * 1.0f) * 1.0f;
							newDeviceSettings.targetPressurekPa *= cmH2O_kPa;
						}
						else if(currentDeviceSettings.pressureUnit == 3)
						{
							newDeviceSettings.targetPressurekPa = Mathf.Clamp(newDeviceSettings.targetPressurekPa / mmhg_kPa + 1.0f, -75, -1.0f);
							newDeviceSettings.targetPressurekPa = Mathf.Round(newDeviceSettings.targetPressurekPa * 1.0f) * 1.0f;
							newDeviceSettings.targetPressurekPa *= mmhg_kPa;
						}

						displayIsDirty = true;
					}
					if(currentMenu == 1) //pressure unit setting
					{
						newDeviceSettings.pressureUnit = (newDeviceSettings.pressureUnit + 1) % 4;
						displayIsDirty = true;
					}
					if(currentMenu == 2) // show measured pressure
					{
						newDeviceSettings.showMeasuredPressure = !newDeviceSettings.showMeasuredPressure;
						displayIsDirty = true;
					}
					if(currentMenu == 3) // floow time unit 1
					{
						newDeviceSettings.fluidTimeUnit1 = (newDeviceSettings.fluidTimeUnit1 + 1) % 5;
						displayIsDirty = true;
					}
					if(currentMenu == 4) // floow time unit 2
					{
						newDeviceSettings.fluidTimeUnit2 = (newDeviceSettings.fluidTimeUnit2 + 1) % 5;
						displayIsDirty = true;
					}
					if(currentMenu == 5) // floid warning
					{
						newDeviceSettings.fluidWarning = (newDeviceSettings.fluidWarning + 1) % 19;
						displayIsDirty = true;
					}
				}
				else //only change menu
				{
					// Moving down past item 5 opens the system menu, which starts at item 0.
					if(currentMenu < 5)
					{
						currentMenu++;
						displayIsDirty = true;
					}
					else
					{
						displayIsDirty = true;
						SwitchToState(18);
					}

				}
				break;
			}
			case 18: //system settings menu
			{
				if(currentMenuChanging) //change mode
				{
					if(currentMenu == 0) //Airleak
					{
						newDeviceSettings.showAirleakHistory = !newDeviceSettings.showAirleakHistory;
						displayIsDirty = true;
					}
					if(currentMenu == 1) //language
					{
						// Adding languageCode.Length before % keeps the index non-negative, so
						// stepping back from 0 wraps to the last language.
						currentDeviceSettings.language = (currentDeviceSettings.language + languageCode.Length - 1) % languageCode.Length;
						RefreshBitmaps();
						displayIsDirty = true;
					}
				}
				else //only change menu
				{
					// Item 2 is the save entry, confirmed by button 1.
					if(currentMenu < 2)
					{
						currentMenu++;
						displayIsDirty = true;
					}
				}
				break;
			}
			case 46: //TRC - tube
			{
				SwitchToState(47);
				break;
			}
			case 47: //SAM reusable
			{
				SwitchToState(48);
				break;
			}
			case 49: //walk -> red l
			{
				SwitchToState(50);
				break;
			}
			case 50: //red l -> orange l
			{
				SwitchToState(51);
				break;
			}
			}
		}
		// Button 0's long-press actions test for at least 2 s; HandleInput also releases this
		// button by itself after 3 s of holding, so they fire without lifting.
		if (buttonStates[0] == ButtonState.released) //Left lower
		{
			switch(deviceState)
			{
				// Leaving the intro this way keeps the current patient, starting at 0 if none yet,
				// and its fluid totals; button 1 instead begins a new patient.
				case 2: //Intro
				{
					if(patientNr < 0)
					{
						patientNr = 0;
					}
					SwitchToState(currentDeviceSettings.advancedMode ? 7 : 4);
					break;
				}
				case 4:  //v1  -> settings
				case 7:  //TRC -> settings
				{
					SwitchToState(17);
					break;
				}
				case 5:  //v2  (-> reset request)
				{
					if(buttonPressTimes[0] >= 2.0f)
					{
						SwitchToState(4);
					}
					break;
				}
				case 6: //SAM (-> reset request)
				{
					if(buttonPressTimes[0] >= 2.0f)
					{
						SwitchToState(7);
					}
					break;
				}
				case 8: //v1 menu
				case 9: //v2 menu
				case 10: //sam menu
				case 11: //TRC menu
			    {
					if(isRunning)
					{
						SwitchToState(currentDeviceSettings.advancedMode ? 6 : 5);
					}
					else
					{
						SwitchToState(currentDeviceSettings.advancedMode ? 7 : 4);
					}
					break;
				}
				case 12:  //log v1 last
				case 13:  //log v2 back
				case 14:  //log sam menu
				{
					if(isRunning)
					{
						SwitchToState(currentDeviceSettings.advancedMode ? 6 : 5);
					}
					else
					{
						SwitchToState(currentDeviceSettings.advancedMode ? 7 : 4);
					}
					break;
				}
				// Sets the pending target to -0.8 kPa; it takes effect only when button 1
				// confirms.
				case 15: //setting at primary mode
				{
					newDeviceSettings.targetPressurekPa = -0.8f;
					displayIsDirty = true;
					break;
				}
				// A 2 s hold at the -7 kPa stop goes back to standby without committing the
				// pending target.
				case 16: //Confirm reset
				{
					if(buttonPressTimes[0] >= 2.0f)
					{
						if(currentDeviceSettings.advancedMode)
						{
							SwitchToState(7);
						}
						else
						{
							SwitchToState(4);
						}
					}
					break;
				}
				// Leaving either menu this way leaves unconfirmed edits in newDeviceSettings
				// uncommitted; SwitchToState also reverts an unconfirmed language.
				case 17: //standby settings menu
				case 18: //system settings menu
				{
					if(currentDeviceSettings.advancedMode)
					{
						SwitchToState(7);
					}
					else
					{
						SwitchToState(4);
					}
					break;
				}
				// Running alarm states need a 2 s hold to stop the run and move to the matching
				// standby alarm state.
				case 24: //walk -> check alarm lost connection
				{
					if(buttonPressTimes[0] >= 2.0f)
					{
						isRunning = false;
						SwitchToState(25);
					}
					break;
				}
				case 25: //standby -> alarm lost connection
				{
					if(currentDeviceSettings.advancedMode)
					{
						SwitchToState(7);
					}
					else
					{
						SwitchToState(4);
					}
					break;
				}
				case 27: //walk -> check cath removal
				{
					if(buttonPressTimes[0] >= 2.0f)
					{
						isRunning = false;
						SwitchToState(28);
					}
					break;
				}
				case 28: //standby -> cath removed
				{
					if(currentDeviceSettings.advancedMode)
					{
						SwitchToState(7);
					}
					else
					{
						SwitchToState(4);
					}
					break;
				}
				case 31: //standby -> alarm cath removed
				{
					if(buttonPressTimes[0] >= 2.0f) //alarm progressed
					{
						if(currentDeviceSettings.advancedMode)
						{
							SwitchToState(7);
						}
						else
						{
							SwitchToState(4);
						}
					}
					break;
				}
				case 34:
				case 35:
				{
					if(currentDeviceSettings.advancedMode)
					{
						SwitchToState(7);
					}
					else
					{
						SwitchToState(4);
					}
					break;
				}
				case 38:
				{
					if(buttonPressTimes[0] >= 2.0f) //alarm progressed
					{
						if(currentDeviceSettings.advancedMode)
						{
							SwitchToState(7);
						}
						else
						{
							SwitchToState(4);
						}
					}
					break;
				}
				case 40: //walk -> clamp alarm
				{
					if(buttonPressTimes[0] >= 2.0f)
					{
						isRunning = false;
						SwitchToState(39);
					}
					break;
				}
				case 41: //clamp alarm
				{
					if(buttonPressTimes[0] >= 2.0f)
					{
						isRunning = false;
						SwitchToState(42);
					}
					break;
				}
				case 42: //standby clamp alarm
				{
					if(currentDeviceSettings.advancedMode)
					{
						SwitchToState(7);
					}
					else
					{
						SwitchToState(4);
					}
					break;
				}
				case 43: //suction alarm
				{
					if(buttonPressTimes[0] >= 2.0f)
					{
						if(currentDeviceSettings.advancedMode)
						{
							SwitchToState(7);
						}
						else
						{
							SwitchToState(4);
						}
					}
					break;
				}
				case 44: //alarm error placement or high vacuum
				{
					if(buttonPressTimes[0] >= 2.0f)
					{
						if(currentDeviceSettings.advancedMode)
						{
							SwitchToState(7);
						}
						else
						{
							SwitchToState(4);
						}
					}
					break;
				}
				// Placement screens return to state 4 regardless of advancedMode.
				case 46: //placement patientC
				case 47: //placement tube
				case 48://placement reusable
				{
					SwitchToState(4);
					break;
				}
				// Archive screens return to running state 5 regardless of advancedMode.
				case 49: //Archive v1 back
				case 50: //Archive v2 last
				case 51: //Achive SAM last
				{
					SwitchToState(5);
					break;
				}
			}
		}

		if (buttonStates[1] == ButtonState.released) //right lower
		{
			switch(deviceState)
			{
				// Starts a new patient: the number advances and wraps to 0 at 99, which also
				// clears total treatment time. Fluid totals and the zeroed flag are cleared,
				// stored settings are reloaded over unsaved ones, bitmaps follow the reloaded
				// language, and pre-treatment check state 34 comes next.
				case 2: //Intro confirm
				{
					patientNr ++;
					if(patientNr >= 99)
					{
						patientNr = 0;
						totalTreatmentSeconds = 0.0;
					}
					hasZeroedValue = false;
					totalFluid = 0;
					totalFluidZeroHistory =  0f;

					LoadDeviceSettingsDefault();
					newDeviceSettings = currentDeviceSettings;

					RefreshBitmaps();

					SwitchToState(34);
					break;
				}
				case 4: //v1  -> v2
				{
					SwitchToState(5);
					break;
				}
				// Needs a 2 s hold; a short press does nothing here.
				case 5: //v2  -> zero fluid hold // v2 -> v1 back
				{
					if(buttonPressTimes[1] >= 2.0f)
					{
						ZeroFluid();
						Debug.Log("sxffdsjio");
					}
					break;
				}
				case 6: //SAM -> 
				{
					SwitchToState(5);
					break;
				}
				case 7: //TRC -> SAM
				{
					SwitchToState(6);
					break;
				}
				case 8: //v1 menu
				{
					SwitchToState(9);
					break;
				}
				case 9: //v2 menu
				{
					SwitchToState(11);
					break;
				}
				case 10: //sam menu
				{
					SwitchToState(8);
					break;
				}
				case 11: //TRS menu
				{
					SwitchToState(10);
					break;
				}
				case 12:  //log last -> back
				{
					SwitchToState(14);
					break;
				}
				case 13:  //log back -> next // sam -> v1 
				{
					SwitchToState(12);
					break;
				}
				case 14:  //log next -> last // v1 -> sam
				{
					SwitchToState(13);
					break;
				}
				// Commits the edited target and returns to the screen recorded when state 15 was
				// entered.
				case 15: //setting at primary mode
				{
					currentDeviceSettings = newDeviceSettings;
					SwitchToState(lastState);
					break;
				}
				// Continuing past the -7 kPa stop resumes editing; SwitchToState keeps lastState
				// and the pending target because the state being left is 16.
				case 16: //Confirm reset
				{
					SwitchToState(15);
					break;
				}
				// Toggles between moving and editing; leaving edit mode commits newDeviceSettings
				// after giving it the live language, so the commit does not undo a language
				// change. On the system menu's item 2 it saves to PlayerPrefs and shows state 20
				// instead.
				case 17: //standby settings menu
				case 18: //system settings menu
				{
					if(deviceState == 18 && currentMenu == 2) //SYSTEM menu - save
					{
						SaveDeviceSettingsDefault();
						SwitchToState(20);
					}
					else
					{
						if(currentMenuChanging)
						{
							newDeviceSettings.language = currentDeviceSettings.language;
							currentDeviceSettings = newDeviceSettings;
						}
						currentMenuChanging = !currentMenuChanging;
						displayIsDirty = true;
					}
					break;
				}
				case 19: // fluid pressure reset
				{
					SwitchToState(17);
					break;
				}
				case 21: //v1 -> alarm tube body fault
				{
					SwitchToState(currentDeviceSettings.advancedMode ? 6 : 5);
					break;
				}
				case 22: //standby -> alarm tube body fault
				{
					SwitchToState(currentDeviceSettings.advancedMode ? 7 : 4);
					break;
				}
				case 23: //walk -> battery alarm
				{
					SwitchToState(currentDeviceSettings.advancedMode ? 6 : 5); //continue using
					break;
				}
				// Sets isRunning before entering the 10-second check state, which then returns to
				// the running screen.
				case 25: //alarm -> check lost c connection
				{
					isRunning = true;
					SwitchToState(26);
					break;
				}
				case 28: //alarm -> check cath removal
				{
					isRunning = true;
					SwitchToState(29);
					break;
				}
				case 26: //check -> connection
				case 29: //check cath removal
				{
					SwitchToState(currentDeviceSettings.advancedMode ? 6 : 5); //continue using
					break;
				}
				case 31: //standby -> cath removed
				{
					SwitchToState(currentDeviceSettings.advancedMode ? 6 : 5); //continue using
					break;
				}
				// A failed functional check reboots through state 33, which resumes running.
				case 32: //functional check fail
				{
					SwitchToState(33); //boot screen
					break;
				}
				case 34: //pretreatment checkup setting
				{
					SwitchToState(35); //next
					break;
				}
				case 39: //standby -> clamp alarm
				{
					SwitchToState(currentDeviceSettings.advancedMode ? 7 : 4); //continue using
					break;
				}
				case 40: //Walk mode clamp alarm
				{
					SwitchToState(currentDeviceSettings.advancedMode ? 6 : 5); //continue using
					break;
				}
				case 42: //standby clamp continue - to walk mode // archive -> to walk mode
				{
					isRunning = true;
					SwitchToState(26);
					break;
				}
				case 44: //error message or high vacuum
				{
					SwitchToState(currentDeviceSettings.advancedMode ? 6 : 5); //continue using
					break;
				}
			}
		}

		// Button 5, or two fingers on 0 and 1, opens the primary-mode pressure editor, only while
		// running.
		if (buttonStates[5] == ButtonState.released) //middle upper
		{
			switch(deviceState)
			{
				case 5: //v2  -> 
				case 6: //SAM ->
				case 8: //v1 ->
				case 9: //v2 ->
				case 10: //SAM ->
				case 12: //lo ->
				case 13: //log ->
				case 14: //log ->
				{
					if(isRunning)
					{
						SwitchToState(15);
					}
					break;
				}
			}
		}

		// Button 6 mutes an active alarm for 60 s; pressing again while muted does not extend it.
		// Outside alarm states it opens placement screens from standby and archive screens from
		// running.
		if (buttonStates[6] == ButtonState.released) //middle lower
		{
			switch(deviceState)
			{
				case 21: //alarm tube body
				case 22: //standby tube body
				case 23: //walk battery alarm
				case 24: //walk disconnected
				case 25: //alarm disconnected
				case 27: //alarm removed
				case 28: //standby removed
				case 30: //clog check
				case 31: //alarm cath removerd
				case 32: //functional check fail

				case 38: //clamp alarm
				case 39: //standby clamp alarm
				case 40: //walk clamp alarm
				case 41: //clamp alarm
				case 42: //standby clamp alarm
				case 43: //suction alarm
				case 44: //alarm error placement or high vacuum
				case 45: //error message
				{
					if(alarmIsMuted == false)
					{
						alarmIsMuted = true;
						alarmMuteTime = 60;
						displayIsDirty = true;
					}
					break;
				}
				case 4: //standby v1
				case 7: //standby TRC
				{
					SwitchToState(46);
					break;
				}
				case 5:  //v2
				case 6: //SAM
				{
					SwitchToState(49);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Counts down the shake and clamp-animation timers, snapping values under 5 ms to zero; then
	/// runs HandleState, HandleInput and HandleDeviceButtons in that order and redraws at most
	/// once.
	/// </summary>
	void Update () 
	{
		if(shakingTime > 0.0f)
		{
			shakingTime = Mathf.Max(shakingTime - Time.deltaTime, 0.0f);
			// The end of a shake also needs a redraw.
			if(shakingTime < 0.005f)
			{
				displayIsDirty = true;
				shakingTime = 0.0f;
			}
		}
		if(animationDelay > 0.0f)
		{
			animationDelay = Mathf.Max(animationDelay - Time.deltaTime, 0.0f);
			if(animationDelay < 0.005f)
			{
				animationDelay = 0.0f;
			}
		}

		HandleState(Time.deltaTime);
		HandleInput(Time.deltaTime);
		HandleDeviceButtons();

		if(displayIsDirty)
		{
			UpdateDisplay();
			displayIsDirty = false;
		}
	}

	/// <summary>
	/// Clears last frame's flags and highlights, raycasts the mouse or up to two touches against
	/// the button colliders, and starts a press on the button hit. It then advances hold time and
	/// repeat ticks while held and flags a release when the pointer lifts. An open panel or the
	/// clamp animation blocks input. Finally it poses the hands for the pressed or hovered button.
	/// </summary>
	private void HandleInput(float dt)
	{
		bool newTouch = false;
		bool endTouch = false;

		// The combined buttons 5 and 6 are hidden while the view is being dragged.
		deviceButtons[5].SetActive(!displayHandler.isDraggingView);
		deviceButtons[6].SetActive(!displayHandler.isDraggingView);

		if (DesktopMode)
		{
			if (Input.GetKeyUp (KeyCode.Escape)) 
			{
				Application.Quit();
			}
		}
		else
		{
			// Only the first two touches are considered.
			int tc = Mathf.Min(Input.touchCount, 2);
			// All fingers lifted ends the press; a higher count than before starts one, so adding
			// a second finger counts as a new press while lifting one of two does nothing.
			if(mobileHoldButtons > 0 && tc == 0)
			{
				mobileHoldButtons = 0;
				endTouch = true;
			}
			else if(mobileHoldButtons < tc)
			{	
				mobileHoldButtons = tc;
				newTouch = true;
			}
		}


		// Grows every frame and is reset by each release or hold tick below.
		buttonInactivityTime += dt;
		for(int i=0; i<buttonStates.Length; ++i)
		{	
			buttonStates[i] = ButtonState.inactive;
			buttonHoldClick[i] = -1;
			deviceButtonRenderers[i].material.SetColor("_ButtonColor", buttonColorDefault);
		}


		int overButton0 = -1;
		int overButton1 = -1;
		// An open panel or running animation cancels the press in progress, so it never produces a
		// release.
		if(showWarningAlarm > 0 || animationDelay > 0)
		{
			activeButton = -1;
		}

		if (DesktopMode)
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if(showWarningAlarm == 0 && animationDelay == 0 && Physics.Raycast(ray, out hit))
			{
				if(activeButton < 0)
				{
					for(int i=0; i<deviceButtons.Length; ++i)
					{	
						if(deviceButtons[i] == hit.collider.gameObject)
						{
							overButton0 = i;
						}
						// Hovering combined button 5 also lights buttons 0 and 1, and button 6
						// lights 2 and 3, showing which pair each stands for.
						if(deviceButtons[i] == hit.collider.gameObject || ((i == 0 || i == 1) && deviceButtons[5] == hit.collider.gameObject) || ((i == 2 || i == 3) && deviceButtons[6] == hit.collider.gameObject))
						{
							deviceButtonRenderers[i].material.SetColor("_ButtonColor", buttonColorActive);
						}
					}
				}
				else
				{
					deviceButtonRenderers[activeButton].material.SetColor("_ButtonColor", buttonColorActive);
				}
			}
		}
		else
		{
			if (Input.touchCount >= 1)
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.touches[0].position);
				RaycastHit hit;
				if(showWarningAlarm == 0 && animationDelay == 0 && Physics.Raycast(ray, out hit))
				{
					if(activeButton < 0)
					{
						for(int i=0; i<deviceButtons.Length; ++i)
						{	
							if(deviceButtons[i] == hit.collider.gameObject)
							{
								overButton0 = i;
							}
							if(deviceButtons[i] == hit.collider.gameObject || ((i == 0 || i == 1) && deviceButtons[5] == hit.collider.gameObject) || ((i == 2 || i == 3) && deviceButtons[6] == hit.collider.gameObject))
							{
								deviceButtonRenderers[i].material.SetColor("_ButtonColor", buttonColorActive);
							}
						}
					}
					else
					{
						deviceButtonRenderers[activeButton].material.SetColor("_ButtonColor", buttonColorActive);
					}
				}
			}
			if (Input.touchCount >= 2)
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.touches[1].position);
				RaycastHit hit;
				if(showWarningAlarm == 0 && animationDelay == 0 && Physics.Raycast(ray, out hit))
				{
					if(activeButton < 0)
					{
						for(int i=0; i<deviceButtons.Length; ++i)
						{	
							if(deviceButtons[i] == hit.collider.gameObject)
							{
								overButton1 = i;
							}
							if(deviceButtons[i] == hit.collider.gameObject || ((i == 0 || i == 1) && deviceButtons[5] == hit.collider.gameObject) || ((i == 2 || i == 3) && deviceButtons[6] == hit.collider.gameObject))
							{
								deviceButtonRenderers[i].material.SetColor("_ButtonColor", buttonColorActive);
							}
						}
					}
					else
					{
						deviceButtonRenderers[activeButton].material.SetColor("_ButtonColor", buttonColorActive);
					}
				}
			}
		}

		if (DesktopMode)
		{
			// A new click abandons any press still active, then starts timing the button under the
			// cursor.
			if (Input.GetMouseButtonDown(0))
			{
				if(activeButton >= 0)
				{
					buttonPressTimes[activeButton] = 0.0f;
					activeButton = -1;
				}
				if(overButton0 >= 0)
				{
					buttonPressTimes[overButton0] = 0.0f;
					activeButton = overButton0;
				}
			}
		}
		else
		{
			if(newTouch)
			{
				if(activeButton >= 0)
				{
					buttonPressTimes[activeButton] = 0.0f;
					activeButton = -1;
				}
				// Fingers on 0 and 1, or 2 and 3, found in the same newTouch frame press combined
				// button 5 or 6; otherwise the first touch wins over the second.
				if((overButton0 == 0 && overButton1 == 1) || (overButton0 == 1 && overButton1 == 0))
				{
					buttonPressTimes[5] = 0.0f;
					activeButton = 5;
				}
				else if((overButton0 == 2 && overButton1 == 3) || (overButton0 == 3 && overButton1 == 2))
				{
					buttonPressTimes[6] = 0.0f;
					activeButton = 6;
				}
				else if(overButton0 >= 0)
				{
					buttonPressTimes[overButton0] = 0.0f;
					activeButton = overButton0;
				}
				else if(overButton1 >= 0)
				{
					buttonPressTimes[overButton1] = 0.0f;
					activeButton = overButton1;
				}
			}
		}

		if ((DesktopMode && Input.GetMouseButton(0)) || (!DesktopMode && mobileHoldButtons > 0))
		{
			if(activeButton >= 0)
			{
				// Button 0 is released by itself after 3 s held; later frames of that hold start
				// nothing, since activeButton is then -1.
				if(activeButton == 0 && buttonPressTimes[activeButton] >= 3.0f)
				{
					buttonStates[activeButton] = ButtonState.released;
					activeButton = -1;

					displayHandler.RegisterActivity();
					buttonInactivityTime = 0.0f;
				}
				else
				{
					if(buttonPressTimes[activeButton] >= holdClickThresholdTime)
					{
						// A tick occurs when press time crosses a multiple of 1/8 s: at 0.74 s
						// with dt 0.02, floor(0.76 * 8) = 6 differs from floor(0.74 * 8) = 5, so
						// tick 6 is stored. Ticks begin only after 0.5 s held, and 0 marks each
						// whole second.
						int holdClick = Mathf.FloorToInt((buttonPressTimes[activeButton] + dt) * holdClickRepeatsPerSec);
						int prevHoldClick = Mathf.FloorToInt(buttonPressTimes[activeButton] * holdClickRepeatsPerSec);
						if(holdClick != prevHoldClick)
						{
							buttonHoldClick[activeButton] = holdClick  % holdClickRepeatsPerSec;
						}

						displayHandler.RegisterActivity();
						buttonInactivityTime = 0.0f;
					}

					// Time is added after the tick test, so that test compares this frame's old
					// and new press time.
					buttonPressTimes[activeButton] += dt;
				}
			}
		}
		if ((DesktopMode && Input.GetMouseButtonUp(0)) || (!DesktopMode && endTouch))
		{
			if(activeButton >= 0)
			{
				buttonStates[activeButton] = ButtonState.released;
				activeButton = -1;

				displayHandler.RegisterActivity();
				buttonInactivityTime = 0.0f;
			}
		}

		// During the clamp animation the hands are left as they are.
		if(animationDelay > 0)
		{
			return;
		}

		// Hand 1 follows buttons 1 to 6: buttons 1 to 4 map to index 0 to 3, button 5 to 0 and
		// button 6 to 4; the third argument is true when pressed, false when only hovered, and -1
		// clears it.
		if(activeButton >= 1 && activeButton <= 6)
		{
			if(activeButton < 5)
			{
				handController.SetHand(1, activeButton - 1, true, true);
			}
			else if(activeButton == 5)
			{
				handController.SetHand(1, 0, true, true);
			}
			else
			{
				handController.SetHand(1, 4, true, true);
			}
		}
		else if(overButton0 >= 1 && overButton0 <= 6 && !displayHandler.isDraggingView)
		{
			if(overButton0 < 5)
			{
				handController.SetHand(1, overButton0 - 1, false, true);
			}
			else if(overButton0 == 5)
			{
				handController.SetHand(1, 0, false, true);
			}
			else
			{
				handController.SetHand(1, 4, false, true);
			}
		}
		else
		{
			handController.SetHand(1, -1, false, true);
		}

		// Hand 0 covers button 0 and combined button 5, which includes it; hovering is ignored
		// while the view is dragged.
		if(activeButton == 0 || activeButton == 5)
		{
			handController.SetHand(0,0, true, true);
		}
		else
		{
			if(overButton0 == 0 || overButton0 == 5)
			{
				if(!displayHandler.isDraggingView)
				{
					handController.SetHand(0,0, false, true);
				}
				else
				{
					handController.SetHand(0,-1, false, true);
				}
			}
			else
			{
				handController.SetHand(0,-1, false, true);
			}
		}
	}

	/// <summary>
	/// Advances mute and beep timers and plays alarm beeps. It moves timed states on when stateWait
	/// runs out or the user has been idle, and while running it drains the flow and checks clamped
	/// time. It also steps animated bitmaps.
	/// </summary>
	private void HandleState(float dt)
	{
		// Muting outranks beeping: while alarmMuteTime counts down no beep plays, and when it ends
		// alarmBeepWait is cleared so the current alarm sounds again at once.
		if(alarmMuteTime > 0)
		{
			alarmMuteTime -= dt;
		}
		else if(alarmIsMuted)
		{
			alarmIsMuted = false;
			displayIsDirty = true;
			alarmBeepWait = 0;
		}
		else if(alarmBeepWait > 0)
		{
			alarmBeepWait -= dt; 
		}
		else
		{
			// A pattern starts only when alarmBeepWait has run out; adding the interval instead of
			// assigning keeps the period steady despite frame overshoot. The first group beeps
			// once every 20 s, the second three times 0.4 s apart every 10 s.
			switch(deviceState)
			{
				case 21: //alarm tube body 
				case 22:  //standby tube body
				case 23:  //walk battery
				case 24: //walk disconnected
				case 25: //alarm disconnected
				case 38: //clamp alarm
				case 39: //standby clamp alarm
				case 40: //walk clamp alarm
				case 41: //clamp alarm
				case 42: //standby clamp alarm
				{
					alarmBeepWait += 20.0f;
					beeper.Beep(0.0f, 0.2f);
					break;
				}
				case 27: //alarm removed
				case 28: //standby removed
				case 30: //clog check
				case 31: //alarm cath removerd
				case 32: //functional check fail
				case 43: //suction alarm
				case 44: //alarm error placement or high vacuum
				case 45: //error message
				{
					alarmBeepWait += 10.0f;
					beeper.Beep(0.0f, 0.2f);
					beeper.Beep(0.4f, 0.2f);
					beeper.Beep(0.8f, 0.2f);
					break;
				}
			}
		}

		// Counted every frame, in every state, since the last zeroing.
		totalZeroedSeconds += dt;
		if(tubingClamped && runTimerActive)
		{
			tubingCloggedTimer += dt;
		}
		if(runTimerActive)
		{
			currentRunTime += dt;
		}

		// stateWait keeps falling in states that ignore it; only the states below that test it
		// depend on the value SwitchToState set on entry.
		stateWait -= dt;
		switch(deviceState)
		{
			case 1: //booting
			{
				currentFlow = startFlow;
				currentTargetFlow = startFlow;
				if(stateWait <= 0.0f)
				{
					SwitchToState(2); //intro
				}
				break;
			}
			case 3: //shutting down
			{
				if(stateWait <= 0.0f)
				{
					SwitchToState(0); //off
				}
				break;
			}
			// The editor left idle for 7 s returns to the screen matching the mode and run status.
			case 15: //face back after no input
			{
				if(buttonInactivityTime >= 7.0f)
				{
					if(currentDeviceSettings.advancedMode)
					{
						SwitchToState(isRunning ? 6 : 7);
					}
					else
					{
						SwitchToState(isRunning ? 5 : 4);
					}
				}
				break;
			}
			case 16: //face back after no input
			{
				if(buttonInactivityTime >= 7.0f)
				{
					if(currentDeviceSettings.advancedMode)
					{
						SwitchToState(7);
					}
					else
					{
						SwitchToState(4);
					}
				}
				break;
			}
			case 20: //save settings
			{
				if(stateWait <= 0.0f)
				{
					SwitchToState(18);
				}
				break;
			}

			case 21: //v1 -> alarm tube body fault
			case 22: //standby -> alarm tube body fault
			case 23: //walk -> battery alarm
			case 24: //walk -> check alarm lost connection
			case 25: //standby -> alarm lost connection
			case 27: //walk -> check alarm removed
			case 28: //standby -> alarm removed
			case 30: //standby -> alarm catheter clog
			case 31: //standby -> alarm catheter removed
			case 32: // functional check fail
			case 38: //clamp alarm
			case 39: //standby clamp alarm
			case 40: //walk clamp alarm
			case 41: //clamp alarm
			case 42: //standby clamp alarm
			case 43: //suction alarm
			case 44: //alarm error placement or high vacuum
			case 45: //alarm error message
			{
				displayHandler.RegisterActivity();
				break;
			}

			case 26: //alarm -> check connection
			case 29: //alarm -> check cath removal
			{
				displayHandler.RegisterActivity();
				if(stateWait <= 0.0f)
				{
					SwitchToState(currentDeviceSettings.advancedMode ? 6 : 5); //continue using
				}
				break;
			}
			case 33: //boot while retreiving functional check fail
			{
				currentFlow = startFlow;
				currentTargetFlow = startFlow;
				if(stateWait <= 0.0f)
				{
					isRunning = true;
					SwitchToState(26);
				}
				break;
			}

			// Waits startupWaitTime, then shows pass state 36 or fail state 37 as chosen in state
			// 34; a fail returns to 34 after 3 s.
			case 35:
			{
				if(stateWait <= 0.0f)
				{
					if(functionalCheckPass)
					{
						SwitchToState(36);
					}
					else
					{
						SwitchToState(37);
					}
				}
				break;
			}
			case 36:
			{
				if(stateWait <= 0.0f)
				{
					if(currentDeviceSettings.advancedMode)
					{
						SwitchToState(7);
					}
					else
					{
						SwitchToState(4);
					}
				}
				break;
			}
			case 37:
			{
				if(stateWait <= 0.0f)
				{
					SwitchToState(34);
				}
				break;
			}
			case 46://placement patient catheter
			case 47://placement tube
			case 48://placement reusable
			{
				if(buttonInactivityTime >= 30.0f)
				{
					SwitchToState(4);
				}
				break;
			}
			case 49: //archive v1
			case 50: //archive v2
			case 51: //archice sam
			{
				if(buttonInactivityTime >= 30.0f)
				{
					SwitchToState(5);
				}
				break;
			}
		}

		// While running the flow target is zero, and once per second the flow moves 5% of the way
		// there plus up to 2 more: 520 drops to 494, then 492.
		if(isRunning)
		{
			currentFlowWaitTime -= dt;
			currentTargetFlow = 0.0f;

			if(currentFlowWaitTime <= 0.0f)
			{
				// Adding 1 instead of resetting keeps a one-second cadence even when a frame
				// overshoots.
				currentFlowWaitTime += 1.0f;
				currentFlow = Mathf.Lerp(currentFlow, currentTargetFlow, 0.05f);

				float sg = Mathf.Sign(currentTargetFlow - currentFlow);
				currentFlow += sg * Mathf.Min(2.0f, Mathf.Abs(currentTargetFlow - currentFlow));

				displayIsDirty = true;
			}

			// Clamped time counts in full while unclamped run time adds at most 6 minutes, so the
			// 8.5-minute limit needs at least 150 s clamped. Clamped 200 s in a 600 s run gives
			// 200 + 360 = 560 and raises alarm 302; with 0 s clamped the sum stays at 360 at most.
			float timeAdd = Mathf.Clamp(currentRunTime - tubingCloggedTimer, 0.0f, 60 * 6.0f);
			if(tubingCloggedTimer + timeAdd >= 60.0f * 8.50f && isRunning)
			{
				// Fires only from running screens and their menus, logs and archives, and resets
				// the clamped time, so it recurs only after another 150 s clamped.
				switch(deviceState)
				{
					case 5: //v2
					case 6: //sam
					case 8: //v1 menu
					case 9: //v2 menu
					case 10: //sam menu
					case 11: //trc menu
					case 12: //log v1
					case 13: //log v2
					case 14: //log sam
					case 49: //archive v1
					case 50: //archive v2
					case 51: //archive sam
					{
						tubingCloggedTimer = 0.0f;
						StartWarningAlarm(302);
						break;
					}
				}
			}
		}

		// Adding 1 keeps about one step per second across frame overshoot.
		animationTimer -= Time.deltaTime;
		if (animationTimer < 0) {
			animationTimer ++;
			if (animatedBitmaps != null) {
				foreach (Bitmap b in animatedBitmaps) {
					b.UpdateAnimation ();
				}
			}
		}
	}

	/// <summary>
	/// Undoes an unconfirmed language preview and sets edit mode and editor bookkeeping from the
	/// old and new states. It then runs the new state's entry actions and only afterwards stores
	/// the state and asks for a redraw, so every check here reads deviceState as the state being
	/// left.
	/// </summary>
	void SwitchToState(int newState)
	{
		if(newDeviceSettings.language != currentDeviceSettings.language) //undo unsaved language
		{
			Debug.Log("Reverting language - should only happen when quitting out of language change without pressing ok");
			currentDeviceSettings.language = newDeviceSettings.language;
			RefreshBitmaps();
		}
		// Coming back from the -7 kPa stop in state 19 reopens the menu in edit mode; every other
		// transition leaves edit mode.
		if(deviceState == 19) //fluid timer change reset
		{
			currentMenuChanging = true;
		}
		else
		{
			currentMenuChanging = false;
		}
		// Entering the editor records where to return and starts the edit from the active
		// settings, except from confirmation state 16, where the pending value and return state
		// must survive.
		if(newState == 15 && deviceState != 16)
		{
			lastState = deviceState;
			newDeviceSettings = currentDeviceSettings;
		}
		// Only a fresh entry from a standby screen resets pending edits; moving between menus or
		// returning from state 19 keeps them.
		if(newState == 17)//standby mode
		{
			if(deviceState == 4 || deviceState == 7) //v1 or trc 
			{
				newDeviceSettings = currentDeviceSettings;
			}
		}


		switch(newState)
		{
			case 0: //off
			{	
				isRunning = false;
				runTimerActive = false;
				currentRunTime = 0;
				tubingCloggedTimer = 0;
				break;
			}
			case 1: //booting
			{
				stateWait = startupWaitTime;
				isRunning = false;

				beeper.Beep(0.0f, 0.3f);
				beeper.Beep(1.5f, 0.75f);

				break;
			}
			case 2: //intro
			{
				beeper.Beep(0.0f, 0.06f);
				break;
			}
			case 3: //shutting down
			{
				stateWait = shutDownWaitTime;
				isRunning = false;
				break;
			}
			// States 4 to 7 fix both run status and advancedMode, so the mode follows the last
			// base screen shown.
			case 4: //standby v1
			{
				isRunning = false;
				currentDeviceSettings.advancedMode = false;
				break;
			}
			// Entering a running screen starts the run timer used by the clamped-time check; only
			// state 0 stops it.
			case 5: //running v1
			{
				isRunning = true;
				currentDeviceSettings.advancedMode = false;
				runTimerActive = true;
				break;
			}
			case 6: //running trc
			{
				isRunning = true;
				currentDeviceSettings.advancedMode = true;
				runTimerActive = true;
				break;
			}
			case 7: //standby trc
			{
				isRunning = false;
				currentDeviceSettings.advancedMode = true;
				break;
			}
			case 11:
			{
				catheterClogged = false;
				break;
			}

			case 17: //standby settings menu
			case 18: //system settings menu
			{
				// Selects last standby item 5 when moving up from the system menu, the save item 2
				// after saving, and item 0 otherwise.
				if(deviceState == 18 && newState == 17) //from system settings -> standby settings
				{
					currentMenu = 5;
				}
				else if(deviceState == 20 && newState == 18) //from save settings -> system settings
				{
					currentMenu = 2;
				}
				else //from anywhere else -> standby settings
				{
					currentMenu = 0;
				}
				
				break;
			}
			case 20: //save settings
			{
				stateWait = 3.0f;
				break;
			}

			case 21: //v1 -> alarm tube body fault
			case 22: //standby -> alarm tube body fault
			case 23: //walk -> battery alarm
			case 24: //walk -> check alarm lost connection
			case 27: //walk -> check alarm removed
			case 30: //standby -> alarm catheter clog
			case 31: //standby -> alarm catheter removed
			case 32: // functional check fail
			case 38: //clamp alarm
			case 39: //standby clamp alarm
			case 40: //walk clamp alarm
			case 41: //clamp alarm
			case 42: //standby clamp alarm
			case 43: //suction alarm
			case 44: //alarm error
			case 45: //alarm error message
			{
				// A new alarm clears any mute and beep delay, so it sounds in the next HandleState
				// call.
				alarmIsMuted = false;
				alarmMuteTime = 0;
				alarmBeepWait = 0;
				break;
			}

			case 26: //alarm -> check connection
			case 29: //alarm -> check cath removal
			{
				stateWait = 10.0f;
				break;
			}
			case 33: //boot while retreiving functional check fail
			{
				stateWait = startupWaitTime;
				isRunning = false;
				break;
			}
			case 34: //pretreatment functional check
			{
				functionalCheckPass = true;
				break;
			}
			case 35: //pretreatment checkup
			{
				stateWait = startupWaitTime;
				break;
			}
			case 36:
			{
				beeper.Beep(0.0f, 0.2f);
				stateWait = 3.0f;
				break;
			}
			case 37:
			{
				beeper.Beep(0.0f, 0.2f);
				stateWait = 3.0f;
				break;
			}
		}

		// Assigned last so the checks above still compare against the old state.
		deviceState = newState;
		displayIsDirty = true;
	}

	/// <summary>
	/// Returns 0 to 1 for boot and check states 1, 33 and 35, and 0 otherwise. With startupWaitTime
	/// 6 it stays 0 for the first 0.35 s (1.6 - 1.7 = -0.1 at the start), reaches 0.75 with 3 s
	/// left, and is full once about 2.1 s remain.
	/// </summary>
	public float GetBootProgress()
	{
		if(deviceState == 1 || deviceState == 33 || deviceState == 35)
		{
			return Mathf.Clamp01(1.6f - stateWait / startupWaitTime * 1.7f);
		}
		return 0.0f;
	}

	/// <summary>
	/// Hides all planes, then enables the bitmaps listed for deviceState, giving each a z of -0.1
	/// times its index so list order sets depth. It refreshes bitmaps with a negative id, collects
	/// animated ones for HandleState, and powers the display off only in state 0.
	/// </summary>
	void UpdateDisplay()
	{
		bitmapHandler.DisablePlanes();

		animatedBitmaps = new List<Bitmap> ();
		for(int i=0; i<deviceStates[deviceState].showBitmaps.Length; ++i)
		{
			deviceStates[deviceState].showBitmaps[i].GetComponent<Renderer>().enabled = true;
			Vector3 pos = deviceStates[deviceState].showBitmaps[i].transform.localPosition;
			deviceStates[deviceState].showBitmaps[i].transform.localPosition = new Vector3(pos.x, pos.y, i * -0.1f);
			if(deviceStates[deviceState].showBitmaps[i].id < 0) //updated content bitmap
			{
				deviceStates[deviceState].showBitmaps[i].UpdateContent();
			}
			if(deviceStates[deviceState].showBitmaps[i].isAnimated) {
				animatedBitmaps.Add (deviceStates[deviceState].showBitmaps[i]);
			}
		}

		if(deviceState == 0) //off
		{
			displayHandler.SetDisplayPower(false);
		}
		else
		{
			displayHandler.SetDisplayPower(true);
		}
	}
}
