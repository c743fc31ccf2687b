// Stands in for Unity's engine: immediate-mode GUI. Every button and texture drawn in a frame is
// recorded, so that the host's screen can show it and click it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIContent
	{
		public string text;

		public GUIContent(string text)
		{
			this.text = text;
		}
	}

	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		public string name = "";
		public GUIStyleState active = new GUIStyleState();

		// One 20-pixel line for each 10-pixel character that the width holds, and 8 pixels of padding.
		public float CalcHeight(GUIContent content, float width)
		{
			int perLine = Mathf.Max(1, Mathf.FloorToInt((width - 8f) / 10f));
			int lines = Mathf.Max(1, (content.text.Length + perLine - 1) / perLine);
			return lines * 20f + 8f;
		}
	}

	public class GUISkin : Object
	{
		public GUIStyle[] customStyles;
	}

	public class GUIDrawn
	{
		public Rect rect;
		public string style;
		public string text;
		public Texture texture;
		public bool enabled;
		public Color color;
	}

	public static class GUI
	{
		public static bool enabled = true;
		public static Color color = Color.white;
		public static List<GUIDrawn> drawn = new List<GUIDrawn>();

		internal static void BeginFrame()
		{
			drawn.Clear();
			enabled = true;
			color = Color.white;
		}

		static GUIDrawn Record(Rect rect)
		{
			GUIDrawn d = new GUIDrawn();
			d.rect = rect;
			d.enabled = enabled;
			d.color = color;
			drawn.Add(d);
			return d;
		}

		public static bool Button(Rect rect, string text, GUIStyle style)
		{
			return Button(rect, new GUIContent(text), style);
		}

		// True in the frame where the mouse button is released inside the rect.
		public static bool Button(Rect rect, GUIContent content, GUIStyle style)
		{
			GUIDrawn d = Record(rect);
			d.style = style.name;
			d.text = content.text;
			Vector3 mouse = Input.mousePosition;
			mouse.y = Screen.height - mouse.y;
			return enabled && Input.GetMouseButtonUp(0) && rect.Contains(mouse);
		}

		public static void DrawTexture(Rect rect, Texture image)
		{
			Record(rect).texture = image;
		}
	}
}
