using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The host's part: loads the scenes, runs the frames, takes typed commands and prints the screen.
/// </summary>
public class Trainer
{
	public const float frameTime = 0.02f;

	public TextWriter output;
	public DeviceScene device;
	public bool quit;
	public bool touchMode;
	int soundsShown;

	public Trainer(TextWriter output)
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		this.output = output;
		Debug.output = output;
		// A new start reads the saved settings from the file again.
		PlayerPrefs.UseFile(PlayerPrefs.file);
		Application.quitRequested = false;
		Input.mousePosition = Vector3.zero;
		Input.mouseButton = false;
		Input.mouseButtonBefore = false;
		Input.touches = new Touch[0];
		Input.acceleration = new Vector3(0, 0, -1);
		touchMode = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
		Player.time = 0;
		Player.scenes[0] = DeviceScene.BuildTitle;
		Player.scenes[1] = () => device = DeviceScene.Build();
	}

	// Shows the title, then runs until the device scene is loaded and shows it.
	public void Start()
	{
		Player.LoadNow(0);
		Frames(1);
		output.Write(Screen());
		while (Player.loadedScene == 0 && !quit)
		{
			Frames(1);
		}
		Frames(1);
		output.Write(Screen());
	}

	public void Frames(int count)
	{
		for (int a = 0; a < count && !quit; a++)
		{
			Player.Frame(frameTime);
			if (Application.quitRequested)
			{
				quit = true;
			}
		}
	}

	void Wait(float seconds)
	{
		Frames(Mathf.RoundToInt(seconds / frameTime));
	}

	void PointAt(Vector3 position)
	{
		Input.mousePosition = new Vector3(position.x, position.y, 0);
	}

	// Points at the spot, holds the mouse button for the seconds given, then releases it; one more
	// frame draws what the release changed.
	void Hold(Vector3 position, float seconds)
	{
		PointAt(position);
		Input.mouseButton = true;
		Frames(Mathf.Max(1, Mathf.RoundToInt(seconds / frameTime)));
		Input.mouseButton = false;
		Frames(2);
	}

	// Returns false once the program has quit.
	public bool Run(string line)
	{
		string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return !quit;
		}
		output.WriteLine("> " + line.Trim());
		string rest = line.Trim().Substring(words[0].Length).Trim();
		switch (words[0])
		{
			case "wait":
				Wait(Number(words, 1, 0));
				break;
			case "press":
				if (touchMode)
				{
					TouchPress(words);
				}
				else
				{
					Hold(DeviceScene.buttonCenters[(int)Number(words, 1, 0)], Number(words, 2, 0.1f));
				}
				break;
			case "hover":
				PointAt(words.Length > 1 ? DeviceScene.buttonCenters[(int)Number(words, 1, 0)] : Vector3.zero);
				Frames(1);
				break;
			case "click":
				Click(rest);
				break;
			case "drag":
				if (touchMode)
				{
					Move(new Touch[1], new Vector3(300, 800, 0), new Vector3(300 + Number(words, 1, 0), 800 + Number(words, 2, 0), 0), Number(words, 3, 0));
				}
				else
				{
					Drag(Number(words, 1, 0), Number(words, 2, 0));
				}
				break;
			case "pinch":
				Pinch(Number(words, 1, 0));
				break;
			case "tilt":
				Input.acceleration = new Vector3(Number(words, 1, 0), Number(words, 2, 0), Number(words, 3, 0));
				Frames(1);
				break;
			case "scroll":
				Input.axes["Mouse ScrollWheel"] = Number(words, 1, 0);
				Frames(1);
				break;
			case "convert":
				// As one drops the tool into a scene in the editor: it converts at its start.
				new GameObject("convert images").AddComponent<Convert_Images>();
				Frames(1);
				break;
			case "clip":
				Hold(DeviceScene.clipCenter, frameTime);
				break;
			case "key":
				if (rest == "escape")
				{
					Input.keysUp.Add(KeyCode.Escape);
				}
				Frames(1);
				break;
			default:
				output.WriteLine("unknown command: " + words[0]);
				return !quit;
		}
		output.Write(Screen());
		return !quit;
	}

	static float Number(string[] words, int index, float fallback)
	{
		return words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : fallback;
	}

	// Touch mode: one or two fingers on device buttons N and M for S seconds; seconds are written
	// with a decimal point, as in "press 4 3.0".
	void TouchPress(string[] words)
	{
		int fingers = words.Length > 2 && !words[2].Contains(".") ? 2 : 1;
		Touch[] touches = new Touch[fingers];
		for (int a = 0; a < fingers; a++)
		{
			Vector3 center = DeviceScene.buttonCenters[(int)Number(words, a + 1, 0)];
			touches[a].position = new Vector2(center.x, center.y);
		}
		Touch(touches);
		Frames(Mathf.Max(1, Mathf.RoundToInt(Number(words, fingers + 1, 0.1f) / frameTime)));
		Touch(new Touch[0]);
		Frames(2);
	}

	// The first touch also acts as the mouse, as Unity does by default.
	void Touch(Touch[] touches)
	{
		Input.touches = touches;
		Input.mouseButton = touches.Length > 0;
		if (touches.Length > 0)
		{
			PointAt(touches[0].position);
		}
	}

	// Moves the last finger from one spot to another over ten frames and holds it there for the
	// seconds given; any other finger rests.
	void Move(Touch[] touches, Vector3 from, Vector3 to, float hold)
	{
		for (int a = 0; a <= 10; a++)
		{
			Vector3 at = from + (to - from) * (a / 10f);
			touches[touches.Length - 1].position = new Vector2(at.x, at.y);
			Touch(touches);
			Frames(1);
		}
		Wait(hold);
		Touch(new Touch[0]);
		Frames(2);
	}

	// Two fingers on the background, the second moving d pixels away from the first.
	void Pinch(float d)
	{
		Touch[] touches = new Touch[2];
		touches[0].position = new Vector2(860, 900);
		Move(touches, new Vector3(1060, 900, 0), new Vector3(1060 + d, 900, 0), 0);
	}

	// Presses on the view icon and moves the mouse by dx and dy pixels over ten frames, then lets go.
	void Drag(float dx, float dy)
	{
		PointAt(new Vector3(UnityEngine.Screen.width * 0.5f - 160, 48, 0));
		Input.mouseButton = true;
		Frames(1);
		for (int a = 0; a < 10; a++)
		{
			Input.axes["Mouse X"] = dx * 0.01f;
			Input.axes["Mouse Y"] = dy * 0.01f;
			Frames(1);
		}
		Input.mouseButton = false;
		Frames(2);
	}

	// Clicks the on-screen button drawn now whose style is the label or whose text starts with it.
	void Click(string label)
	{
		foreach (GUIDrawn d in GUI.drawn.ToArray())
		{
			if (d.style != null && (d.style == label || (d.text != "" && d.text.StartsWith(label))))
			{
				Hold(new Vector3(d.rect.x + d.rect.width * 0.5f, UnityEngine.Screen.height - d.rect.y - d.rect.height * 0.5f, 0), frameTime);
				return;
			}
		}
		output.WriteLine("no button " + label);
	}

	public string Screen()
	{
		StringBuilder s = new StringBuilder();
		s.AppendLine("time " + Player.time.ToString("0.00") + " s");
		if (quit)
		{
			s.AppendLine("quit");
			return s.ToString();
		}
		foreach (GUIDrawn d in GUI.drawn)
		{
			string what = d.texture != null ? "texture " + d.texture.name : "button " + d.style + (d.text != "" ? " \"" + d.text + "\"" : "");
			s.AppendLine(what + " " + d.rect + (d.enabled ? "" : " disabled") + (d.color.a < 1f ? " faded" : ""));
		}
		if (device == null)
		{
			return s.ToString();
		}
		Display3D view = device.display;
		string light = "on";
		if (view.displayLightRenderer.material == view.lightMaterials[0])
		{
			light = "off";
		}
		else if (view.lightMaterials[1].GetColor("_MainColor").Equals(view.displayBrightness[0]))
		{
			light = "dimmed";
		}
		s.AppendLine("display light " + light);
		List<Bitmap> shown = new List<Bitmap>();
		foreach (Bitmap b in device.elements)
		{
			if (b.GetComponent<Renderer>().enabled && b.gameObject.activeInHierarchy)
			{
				shown.Add(b);
			}
		}
		// Later elements sit nearer, so they are drawn over the earlier ones.
		shown.Sort((a, b) => b.transform.localPosition.z.CompareTo(a.transform.localPosition.z));
		foreach (Bitmap b in shown)
		{
			s.Append("  " + device.elementNames[b]);
			Texture texture = b.GetComponent<Renderer>().material.mainTexture;
			if (texture != null)
			{
				s.Append(" [" + texture.name + "]");
			}
			TextMesh text = b.GetComponent<TextMesh>();
			if (text != null)
			{
				s.Append(" \"" + text.text + "\" " + text.color);
			}
			if (b.isAnimatedFadeInOut)
			{
				s.Append(" " + b.GetComponent<Renderer>().material.GetColor("_MainColor"));
			}
			if (b.id == -25)
			{
				s.Append(" width " + b.transform.localScale.x);
			}
			s.AppendLine();
		}
		s.AppendLine("display texture " + device.displayScreen.material.mainTexture.name);
		s.AppendLine("camera fov " + Camera.main.fieldOfView.ToString("0.##") + ", angles " + device.rotationCenter.localEulerAngles + ", shake " + (device.rotationCenter.position - device.rotationCenterStart) + (view.mirrorStuff.activeSelf ? ", mirror shown" : ", mirror hidden"));
		for (int i = 0; i < device.fluidObjects.Length; i++)
		{
			if (device.fluidObjects[i].activeSelf)
			{
				s.AppendLine(device.fluidObjects[i].name + ", tubing " + (device.menuLogic.tubingClamped ? "clamped" : "open"));
			}
		}
		for (int i = 0; i < device.hands.hand.Length; i++)
		{
			Animation animation = device.hands.hand[i].GetComponent<Animation>();
			AnimationState clip = animation[animation.playing];
			Renderer renderer = device.hands.handRenderer[i];
			s.AppendLine(device.hands.hand[i].name + " " + (clip == null ? "-" : clip.name + " " + clip.normalizedTime.ToString("0.00")) + (renderer.enabled ? " shown " : " hidden ") + renderer.materials[1].color.a.ToString("0.00"));
		}
		s.Append("lit buttons");
		for (int i = 0; i < device.menuLogic.deviceButtons.Length; i++)
		{
			if (device.menuLogic.deviceButtons[i].GetComponent<Renderer>().material.GetColor("_ButtonColor").Equals((Color)device.menuLogic.buttonColorActive))
			{
				s.Append(" " + i);
			}
		}
		s.AppendLine();
		s.AppendLine("beeper volume " + device.audioSource.volume.ToString("0.00"));
		int sounds = device.audioSource.plays - soundsShown;
		soundsShown = device.audioSource.plays;
		if (sounds > 0)
		{
			s.AppendLine("beeps started " + sounds);
		}
		return s.ToString();
	}
}
