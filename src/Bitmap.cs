/*
 * Drives one on-screen element from its numeric id. Startup loads the element's textures from
 * Resources once. After that, UpdateAnimation advances one animation step per call, and
 * UpdateContent rewrites text, swaps a frame or toggles visibility from the state held in
 * MenuLogic. A positive id names a static texture, while each negative id picks one hard-coded
 * behaviour. Startup must run before either update method, because it stores the MenuLogic
 * reference that they all read. Reset clears the loaded textures, so the next Startup loads them
 * again.
 */
using UnityEngine;

public class Bitmap : MonoBehaviour
{
	/// <summary>
	/// A positive id loads a static texture, a negative id selects a branch in UpdateContent or
	/// UpdateAnimation, and zero loads nothing.
	/// </summary>
	public int id = 0;
	/// <summary>
	/// Startup reads Length unconditionally, so this must be assigned, even if empty. The frame
	/// order here is what the content branches index into.
	/// </summary>
	public int[] animationIds = null;
	public bool usesLanguageCode = false;
	[HideInInspector]
	public Texture2D bitmap = null;
	[HideInInspector]
	public Texture2D[] animationBitmaps = null;
	public bool isAnimated = false;
	public bool isAnimatedFadeInOut = false;
	/// <summary>
	/// When set, each animation step calls UpdateContent instead of cycling textures, so the frame
	/// comes from state rather than from the counter.
	/// </summary>
	public bool doNotSetAnimationBitmap = false;
	MenuLogic menuLogic = null;
	/// <summary>
	/// Keeps Startup from loading twice until Reset clears it.
	/// </summary>
	bool isReady = false;
	/// <summary>
	/// Frame counter that advances in UpdateAnimation; ids -35 and -36 also read it to alternate
	/// their visibility.
	/// </summary>
	int currentAnimation = 0;

	/// <summary>
	/// Drops the loaded textures and the ready flag so that a later Startup, for example with
	/// another language, loads afresh.
	/// </summary>
	public void Reset()
	{
		bitmap = null;
		animationBitmaps = null;
		isReady = false;
	}

	public void Startup(int language, string basePath, MenuLogic ml)
	{
		if (!isReady)
		{
			menuLogic = ml;
			if (id > 0)
			{
				bitmap = LoadTexture(id, language, basePath);
				GetComponent<Renderer>().material.mainTexture = bitmap;
			}
			if (animationIds.Length > 0)
			{
				animationBitmaps = new Texture2D[animationIds.Length];
				for (int a = 0; a < animationIds.Length; a++)
				{
					animationBitmaps[a] = LoadTexture(animationIds[a], language, basePath);
				}
			}
			isReady = true;
		}
	}

	/// <summary>
	/// Builds a Resources path from zero-padded numbers; a texture that is missing is logged and
	/// returned as null.
	/// </summary>
	Texture2D LoadTexture(int textureId, int languageCode, string basePath)
	{
		// Adding 1000 and dropping the first digit pads the id to three digits, and the language
		// is padded to two the same way. For example, textureId 7 with language 2 gives
		// "Converted_007-02". Ids of 600 and above ignore the language and use "00".
		string nr = (1000 + textureId).ToString();
		string language = (100 + ((textureId < 600) ? languageCode : 0)).ToString();
		string path = basePath + "Converted_" + nr.Substring(1) + "-" + language.Substring(1);
		Texture2D returnBitmap = (Texture2D)Resources.Load(path, typeof(Texture2D));
		if (returnBitmap == null)
		{
			Debug.Log("Could not find bitmap " + path);
		}
		return returnBitmap;
	}

	/// <summary>
	/// Per-step update: ids -34 and -25 recompute their state, a fade element toggles its alpha,
	/// and an element with frames advances one frame.
	/// </summary>
	public void UpdateAnimation()
	{
		if (id == -34)
		{
			if (((menuLogic.isRunning && menuLogic.currentFlow >= 5) || menuLogic.catheterClogged))
			{
				gameObject.SetActive(false);
			}
			else
			{
				gameObject.SetActive(true);
			}
		}

		if (id == -25)
		{
			// The width comes from boot progress scaled by 160.1, so a progress of 1 gives 160 and
			// a progress of 0.5 gives 80.
			int barWidth = Mathf.FloorToInt(menuLogic.GetBootProgress() * 160.1f);
			Vector3 vector = transform.localPosition;
			// Scaling grows about the centre, so shifting by half the width keeps the left edge at
			// -78. A width of 80 puts the centre at -38.
			transform.localPosition = new Vector3(-78f + (barWidth * 0.5f), vector.y, vector.z);
			transform.localScale = new Vector3(barWidth, 6, 1);
		}
		else if (isAnimatedFadeInOut)
		{
			// Alternates between alpha 0.5 and alpha 1 on each call.
			currentAnimation = (currentAnimation + 1) % 2;
			GetComponent<Renderer>().material.SetColor("_MainColor", new Color(1f, 1f, 1f, 0.5f + 0.5f * currentAnimation));
		}
		else if (animationBitmaps != null && animationBitmaps.Length > 0)
		{
			// Wraps the frame index, so with 3 frames it runs 1, 2, 0, 1 and so on.
			currentAnimation = (currentAnimation + 1) % animationBitmaps.Length;
			if (!doNotSetAnimationBitmap)
			{
				GetComponent<Renderer>().material.mainTexture = animationBitmaps[currentAnimation];
			}
			else
			{
				UpdateContent();
			}
		}
	}

	/// <summary>
	/// Each branch tests its own id, so only the one that matches runs. Branches that set a texture
	/// index animationBitmaps by a state value, so animationIds needs an entry for every index that
	/// state can reach.
	/// </summary>
	public void UpdateContent()
	{
		if (id == -1)
		{
			// Shows the zero-based patient number counted from one.
			transform.GetComponent<TextMesh>().text = (menuLogic.patientNr + 1).ToString();
		}
		if (id == -2)
		{
			// Whole days modulo 100, as two digits. For example, 200000 s is 2.31 days, shown as
			// "02".
			int d = (Mathf.FloorToInt((float)(menuLogic.totalTreatmentSeconds / 86400d)) % 100);
			string s = (100 + d).ToString();
			transform.GetComponent<TextMesh>().text = s.Substring(1);
		}
		if (id == -3)
		{
			// Hours within the day, so 200000 s is 55 hours, 55 % 24 = 7, shown as "07".
			int h = (Mathf.FloorToInt((float)(menuLogic.totalTreatmentSeconds / 3600d)) % 24);
			string s = (100 + h).ToString();
			transform.GetComponent<TextMesh>().text = s.Substring(1);
		}
		if (id == -4)
		{
			string s = "";
			// Unit 0 shows kPa to one decimal with a forced minus sign. For example, -1.5 kPa
			// gives p = 15 and the text "-1.5".
			if (menuLogic.currentDeviceSettings.pressureUnit == 0)
			{
				int p = Mathf.RoundToInt(Mathf.Abs(menuLogic.currentDeviceSettings.targetPressurekPa * 10f));
				int a = p / 10;
				int b = p % 10;
				s = "-" + a + "." + b;
			}
			else if (menuLogic.currentDeviceSettings.pressureUnit == 1)
			{
				// Units 1 to 3 divide the kPa value by that unit's kPa factor and show a whole
				// number. Any other unit leaves the text empty.
				int a = Mathf.RoundToInt(Mathf.Abs(menuLogic.currentDeviceSettings.targetPressurekPa / menuLogic.mbar_kPa));
				s = "-" + a;
			}
			else if (menuLogic.currentDeviceSettings.pressureUnit == 2)
			{
				int a = Mathf.RoundToInt(Mathf.Abs(menuLogic.currentDeviceSettings.targetPressurekPa / menuLogic.cmH2O_kPa));
				s = "-" + a;
			}
			else if (menuLogic.currentDeviceSettings.pressureUnit == 3)
			{
				int a = Mathf.RoundToInt(Mathf.Abs(menuLogic.currentDeviceSettings.targetPressurekPa / menuLogic.mmhg_kPa));
				s = "-" + a;
			}
			transform.GetComponent<TextMesh>().text = s;
		}
		if (id == -5)
		{
			int flow = 0;
			// The flow is rounded to tens and shown only below flowThreshold, otherwise as 0. For
			// example, a flow of 47 shows as 50.
			if (menuLogic.currentFlow < menuLogic.flowThreshold)
			{
				flow = Mathf.RoundToInt(menuLogic.currentFlow * 0.1f) * 10;
			}
			transform.GetComponent<TextMesh>().text = flow.ToString();
		}
		if (id == -6)
		{
			int fluid = Mathf.RoundToInt(menuLogic.totalFluid * 0.1f) * 10;
			transform.GetComponent<TextMesh>().text = fluid.ToString();
			// Amber while the device is running, measured fluid is at least 10 and shaking has
			// stopped; otherwise the light grey colour.
			transform.GetComponent<TextMesh>().color = menuLogic.currentMeasuredFluid >= 10 && menuLogic.shakingTime <= 0.01f && menuLogic.isRunning ? new Color32(245, 174, 69, 255) : new Color32(216, 224, 224, 255);
		}
		if (id == -7)
		{
			string s = "";
			// The first history amount is shown only for time unit 4; any other unit leaves it
			// blank.
			if (menuLogic.currentDeviceSettings.fluidTimeUnit1 == 4)
			{
				int fluid = Mathf.RoundToInt(menuLogic.totalFluidHistory1 * 0.1f) * 10;
				s = fluid.ToString();
			}
			transform.GetComponent<TextMesh>().text = s;
		}
		if (id == -8)
		{
			int fluid = Mathf.RoundToInt(menuLogic.totalFluidHistory2 * 0.1f) * 10;
			transform.GetComponent<TextMesh>().text = fluid.ToString();
		}
		if (id == -9)
		{
			int history = menuLogic.currentDeviceSettings.fluidTimeUnit1;
			string s = "";
			// Unit values 1 to 4 map to labels; any other value gives an empty string.
			if (history == 1)
			{
				s = "24 h";
			}
			else if (history == 2)
			{
				s = "12 h";
			}
			else if (history == 3)
			{
				s = "8 h";
			}
			else if (history == 4)
			{
				s = "4 h";
			}
			transform.GetComponent<TextMesh>().text = s;
			transform.GetComponent<TextMesh>().color = menuLogic.currentMeasuredFluid >= 10 && menuLogic.shakingTime <= 0.01f && menuLogic.isRunning ? new Color32(245, 174, 69, 255) : new Color32(216, 224, 224, 255);
		}
		if (id == -10)
		{
			int history = menuLogic.currentDeviceSettings.fluidTimeUnit2;
			string s = "";
			if (history == 1)
			{
				s = "2 h";
			}
			else if (history == 2)
			{
				s = "1 h";
			}
			else if (history == 3)
			{
				s = "30 min";
			}
			else if (history == 4)
			{
				s = "15 min";
			}
			transform.GetComponent<TextMesh>().text = s;
			transform.GetComponent<TextMesh>().color = menuLogic.currentMeasuredFluid >= 10 && menuLogic.shakingTime <= 0.01f && menuLogic.isRunning ? new Color32(245, 174, 69, 255) : new Color32(216, 224, 224, 255);
		}
		if (id == -11)
		{
			transform.GetComponent<TextMesh>().text = "1.01";
		}
		if (id == -12)
		{
			// Frames from 6 onward are used while the menu is changing, so this element needs six
			// more frames than the plain menu set.
			GetComponent<Renderer>().material.mainTexture = animationBitmaps[menuLogic.currentMenu + (menuLogic.currentMenuChanging ? 6 : 0)];
		}
		if (id == -13)
		{
			GetComponent<Renderer>().material.mainTexture = animationBitmaps[menuLogic.currentDeviceSettings.showAirleakHistory ? 1 : 0];
		}
		if (id == -14)
		{
			string s = "";
			// Shows the new target pressure in the current unit, whereas id -22 uses the new unit.
			if (menuLogic.currentDeviceSettings.pressureUnit == 0)
			{
				int p = Mathf.RoundToInt(Mathf.Abs(menuLogic.newDeviceSettings.targetPressurekPa * 10f));
				int a = p / 10;
				int b = p % 10;
				s = "-" + a + "." + b;
			}
			else if (menuLogic.currentDeviceSettings.pressureUnit == 1)
			{
				int a = Mathf.RoundToInt(Mathf.Abs(menuLogic.newDeviceSettings.targetPressurekPa / menuLogic.mbar_kPa));
				s = "-" + a;
			}
			else if (menuLogic.currentDeviceSettings.pressureUnit == 2)
			{
				int a = Mathf.RoundToInt(Mathf.Abs(menuLogic.newDeviceSettings.targetPressurekPa / menuLogic.cmH2O_kPa));
				s = "-" + a;
			}
			else if (menuLogic.currentDeviceSettings.pressureUnit == 3)
			{
				int a = Mathf.RoundToInt(Mathf.Abs(menuLogic.newDeviceSettings.targetPressurekPa / menuLogic.mmhg_kPa));
				s = "-" + a;
			}
			transform.GetComponent<TextMesh>().text = s;
		}
		if (id == -15)
		{
			// The frame index equals the unit number, as it does for the setting values in ids -17
			// to -19 below.
			GetComponent<Renderer>().material.mainTexture = animationBitmaps[menuLogic.newDeviceSettings.pressureUnit];
		}
		if (id == -16)
		{
			GetComponent<Renderer>().material.mainTexture = animationBitmaps[menuLogic.newDeviceSettings.showMeasuredPressure ? 1 : 0];
		}
		if (id == -17)
		{
			GetComponent<Renderer>().material.mainTexture = animationBitmaps[menuLogic.newDeviceSettings.fluidTimeUnit1];
		}
		if (id == -18)
		{
			GetComponent<Renderer>().material.mainTexture = animationBitmaps[menuLogic.newDeviceSettings.fluidTimeUnit2];
		}
		if (id == -19)
		{
			GetComponent<Renderer>().material.mainTexture = animationBitmaps[menuLogic.newDeviceSettings.fluidWarning];
		}
		if (id == -20)
		{
			GetComponent<Renderer>().material.mainTexture = animationBitmaps[menuLogic.newDeviceSettings.showAirleakHistory ? 1 : 0];
		}
		if (id == -21)
		{
			GetComponent<Renderer>().material.mainTexture = animationBitmaps[menuLogic.currentDeviceSettings.pressureUnit];
		}
		if (id == -22)
		{
			string s = "";
			if (menuLogic.newDeviceSettings.pressureUnit == 0)
			{
				int p = Mathf.RoundToInt(Mathf.Abs(menuLogic.newDeviceSettings.targetPressurekPa * 10f));
				int a = p / 10;
				int b = p % 10;
				s = "-" + a + "." + b;
			}
			else if (menuLogic.newDeviceSettings.pressureUnit == 1)
			{
				int a = Mathf.RoundToInt(Mathf.Abs(menuLogic.newDeviceSettings.targetPressurekPa / menuLogic.mbar_kPa));
				s = "-" + a;
			}
			else if (menuLogic.newDeviceSettings.pressureUnit == 2)
			{
				int a = Mathf.RoundToInt(Mathf.Abs(menuLogic.newDeviceSettings.targetPressurekPa / menuLogic.cmH2O_kPa));
				s = "-" + a;
			}
			else if (menuLogic.newDeviceSettings.pressureUnit == 3)
			{
				int a = Mathf.RoundToInt(Mathf.Abs(menuLogic.newDeviceSettings.targetPressurekPa / menuLogic.mmhg_kPa));
				s = "-" + a;
			}
			transform.GetComponent<TextMesh>().text = s;
		}
		if (id == -23)
		{
			GetComponent<Renderer>().material.mainTexture = animationBitmaps[menuLogic.currentDeviceSettings.showMeasuredPressure ? 1 : 0];
		}
		if (id == -24)
		{
			int state = 0;
			// Frame 1 when running with a flow of at least 5, otherwise frame 0.
			if (menuLogic.isRunning && menuLogic.currentFlow >= 5)
			{
				state = 1;
			}
			GetComponent<Renderer>().material.mainTexture = animationBitmaps[state];
		}
		if (id == -25)
		{
			// Same progress-bar layout as in UpdateAnimation, so the bar also updates when only
			// content is refreshed.
			int barWidth = Mathf.FloorToInt(menuLogic.GetBootProgress() * 160.1f);
			Vector3 vector = transform.localPosition;
			transform.localPosition = new Vector3(-78f + (barWidth * 0.5f), vector.y, vector.z);
			transform.localScale = new Vector3(barWidth, 6, 1);
		}
		if (id == -26)
		{
			GetComponent<Renderer>().material.mainTexture = animationBitmaps[menuLogic.alarmIsMuted ? 1 : 0];
		}
		if (id == -27)
		{
			GetComponent<Renderer>().material.mainTexture = animationBitmaps[menuLogic.currentDeviceSettings.fluidTimeUnit1 == 4 ? 1 : 0];
		}
		if (id == -28)
		{
			// Frame 1 while shaking; otherwise frame 0 below 10 measured fluid and frame 2 at 10
			// or more.
			GetComponent<Renderer>().material.mainTexture = animationBitmaps[menuLogic.shakingTime > 0.01f ? 1 : menuLogic.currentMeasuredFluid < 10 ? 0 : 2];
		}
		if (id == -29)
		{
			GetComponent<Renderer>().material.mainTexture = animationBitmaps[menuLogic.currentMeasuredFluid >= 10 && menuLogic.shakingTime <= 0.01f ? 1 : 0];
		}
		if (id == -30)
		{
			string s = "";
			if (menuLogic.hasZeroedValue)
			{
				// Zeroed time shown as hh:mm, with hours kept modulo 100. For example, 4530 s
				// gives "01:15".
				string m = (Mathf.FloorToInt((float)menuLogic.totalZeroedSeconds / 60f) % 60 + 100).ToString();
				string h = (Mathf.FloorToInt((float)menuLogic.totalZeroedSeconds / 3600f) % 100 + 100).ToString();
				s = h.Substring(1) + ":" + m.Substring(1);
			}
			transform.GetComponent<TextMesh>().text = s;
			transform.GetComponent<TextMesh>().color = menuLogic.currentMeasuredFluid >= 10 && menuLogic.shakingTime <= 0.01f && menuLogic.isRunning ? new Color32(245, 174, 69, 255) : new Color32(216, 224, 224, 255);
		}
		if (id == -31)
		{
			// Frame 2 when there is no zeroed value; otherwise frame 1 or frame 0 by the same
			// highlight condition used for the text colours.
			GetComponent<Renderer>().material.mainTexture = animationBitmaps[menuLogic.hasZeroedValue ? (menuLogic.currentMeasuredFluid >= 10 && menuLogic.shakingTime <= 0.01f && menuLogic.isRunning ? 1 : 0) : 2];
		}
		if (id == -32)
		{
			string s = "";
			if (menuLogic.hasZeroedValue)
			{
				int fluid = Mathf.RoundToInt(menuLogic.totalFluidZeroHistory * 0.1f) * 10;
				// Appending the integer to the empty string gives its decimal text.
				s = s + fluid;
			}
			transform.GetComponent<TextMesh>().text = s;
			transform.GetComponent<TextMesh>().color = menuLogic.currentMeasuredFluid >= 10 && menuLogic.shakingTime <= 0.01f && menuLogic.isRunning ? new Color32(245, 174, 69, 255) : new Color32(216, 224, 224, 255);
		}
		if (id == -33)
		{
			// The inverse of id -13's frame choice for the same flag.
			GetComponent<Renderer>().material.mainTexture = animationBitmaps[menuLogic.currentDeviceSettings.showAirleakHistory ? 0 : 1];
		}
		if (id == -34)
		{
			if (((menuLogic.isRunning && menuLogic.currentFlow >= 5) || menuLogic.catheterClogged))
			{
				gameObject.SetActive(false);
			}
			else
			{
				gameObject.SetActive(true);
			}
		}
		if (id == -35)
		{
			// Together with id -36, which shows only at counter 2 and above, only one of the two
			// is visible per frame, and both hide while running with a flow of at least 5 or when
			// the catheter is clogged.
			if (((menuLogic.isRunning && menuLogic.currentFlow >= 5) || currentAnimation > 1 || menuLogic.catheterClogged))
			{
				gameObject.SetActive(false);
			}
			else
			{
				gameObject.SetActive(true);
			}
		}
		if (id == -36)
		{
			if (((menuLogic.isRunning && menuLogic.currentFlow >= 5) || currentAnimation < 2 || menuLogic.catheterClogged))
			{
				gameObject.SetActive(false);
			}
			else
			{
				gameObject.SetActive(true);
			}
		}
		if (id == -37)
		{
			// && binds tighter than ||, so frame 0 appears only when the catheter is clogged and
			// the device is not running with a flow of at least 5.
			GetComponent<Renderer>().material.mainTexture = animationBitmaps[menuLogic.isRunning && menuLogic.currentFlow >= 5 || (!menuLogic.catheterClogged) ? 1 : 0];
		}
		if (id == -38)
		{
			GetComponent<Renderer>().material.mainTexture = animationBitmaps[menuLogic.currentMeasuredFluid >= 10 && menuLogic.shakingTime <= 0.01f && menuLogic.isRunning ? 1 : 0];
		}
	}
}
