// Stands in for Unity's engine: input, screen, time, application, resources, saved preferences and
// the log. The host sets the input for each frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum KeyCode
	{
		None,
		Escape
	}

	public enum CursorLockMode
	{
		None,
		Locked
	}

	public enum RuntimePlatform
	{
		LinuxPlayer,
		Android,
		IPhonePlayer
	}

	public struct Touch
	{
		public Vector2 position;
	}

	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool mouseButton;
		public static bool mouseButtonBefore;
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static List<KeyCode> keysUp = new List<KeyCode>();
		public static Touch[] touches = new Touch[0];
		public static Vector3 acceleration;

		public static int touchCount
		{
			get { return touches.Length; }
		}

		/// <summary>
		/// Only button 0 is tracked: any other index gives false in these three methods, whereas
		/// Unity also reports the right and middle buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && mouseButton && !mouseButtonBefore;
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && mouseButton;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && !mouseButton && mouseButtonBefore;
		}

		public static float GetAxis(string axis)
		{
			float value;
			return axes.TryGetValue(axis, out value) ? value : 0f;
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return keysUp.Contains(key);
		}

		// Axes and keys last one frame; the button's change is seen in one frame only.
		internal static void EndFrame()
		{
			mouseButtonBefore = mouseButton;
			axes.Clear();
			keysUp.Clear();
		}
	}

	public static class Cursor
	{
		public static CursorLockMode lockState;
		public static bool visible = true;
	}

	public static class Screen
	{
		public static int width = 1920;
		public static int height = 1080;
	}

	public static class Time
	{
		public static float deltaTime;
	}

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string dataPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
		public static bool quitRequested;

		/// <summary>
		/// Only sets a flag that Player.Frame checks before a pending scene load; Unity's Quit
		/// closes the player.
		/// </summary>
		public static void Quit()
		{
			quitRequested = true;
		}
	}

	public static class Resources
	{
		// Loads Application.dataPath/Resources/<path>.png or .bmp.
		public static Object Load(string path, Type type)
		{
			// Reads image files straight from disk and ignores type, giving a Texture2D or null;
			// Unity loads assets of any type from the built Resources folders.
			string file = Application.dataPath + "/Resources/" + path;
			if (File.Exists(file + ".png"))
			{
				return Texture2D.Decode(file + ".png");
			}
			if (File.Exists(file + ".bmp"))
			{
				return Texture2D.Decode(file + ".bmp");
			}
			return null;
		}

		public static void UnloadUnusedAssets()
		{
		}
	}

	// Kept in a file of key, type and value lines, read at the first use and written by Save.
	public static class PlayerPrefs
	{
		public static string file = "PlayerPrefs.txt";
		static Dictionary<string, string> values;

		public static void UseFile(string path)
		{
			file = path;
			values = null;
		}

		static Dictionary<string, string> Values()
		{
			if (values == null)
			{
				values = new Dictionary<string, string>();
				if (File.Exists(file))
				{
					foreach (string line in File.ReadAllLines(file))
					{
						int split = line.IndexOf('=');
						if (split > 0)
						{
							values[line.Substring(0, split)] = line.Substring(split + 1);
						}
					}
				}
			}
			return values;
		}

		public static bool HasKey(string key)
		{
			return Values().ContainsKey(key);
		}

		public static int GetInt(string key)
		{
			string value;
			return Values().TryGetValue(key, out value) ? int.Parse(value, CultureInfo.InvariantCulture) : 0;
		}

		public static float GetFloat(string key)
		{
			string value;
			return Values().TryGetValue(key, out value) ? float.Parse(value, CultureInfo.InvariantCulture) : 0f;
		}

		public static void SetInt(string key, int value)
		{
			Values()[key] = value.ToString(CultureInfo.InvariantCulture);
		}

		public static void SetFloat(string key, float value)
		{
			Values()[key] = value.ToString("R", CultureInfo.InvariantCulture);
		}

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in Values())
			{
				lines.Add(pair.Key + "=" + pair.Value);
			}
			File.WriteAllLines(file, lines);
		}
	}

	public static class Debug
	{
		public static TextWriter output = Console.Out;

		public static void Log(object message)
		{
			output.WriteLine("log: " + message);
		}
	}
}
