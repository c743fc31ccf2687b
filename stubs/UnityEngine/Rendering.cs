// Stands in for Unity's engine: renderers, materials, textures, cameras, text, sound and animation.
// Nothing is drawn: each holds what the scripts set, so that the host's screen can show it.
using System.Collections.Generic;
using System.IO;
using SkiaSharp;

namespace UnityEngine
{
	public enum FilterMode
	{
		Point,
		Bilinear,
		Trilinear
	}

	public enum RenderTextureFormat
	{
		ARGB32
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Color color = Color.white;
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public void SetColor(string property, Color value)
		{
			colors[property] = value;
		}

		public Color GetColor(string property)
		{
			Color value;
			return colors.TryGetValue(property, out value) ? value : Color.white;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] materials = new Material[] { new Material() };

		public Material material
		{
			get { return materials[0]; }
			set { materials[0] = value; }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	// Pixels run row by row from the bottom row up, as in Unity.
	public class Texture2D : Texture
	{
		Color32[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color32[width * height];
		}

		public Color32[] GetPixels32()
		{
			return (Color32[])pixels.Clone();
		}

		public void SetPixels32(Color32[] colors)
		{
			pixels = (Color32[])colors.Clone();
		}

		/// <summary>
		/// Does nothing here, because the pixel array is read directly; in Unity, Apply uploads the
		/// pixel changes to the GPU.
		/// </summary>
		public void Apply()
		{
		}

		public byte[] EncodeToPNG()
		{
			using (SKBitmap image = new SKBitmap(width, height, SKColorType.Rgba8888, SKAlphaType.Unpremul))
			{
				for (int y = 0; y < height; y++)
				{
					for (int x = 0; x < width; x++)
					{
						Color32 c = pixels[(height - 1 - y) * width + x];
						image.SetPixel(x, y, new SKColor(c.r, c.g, c.b, c.a));
					}
				}
				return image.Encode(SKEncodedImageFormat.Png, 100).ToArray();
			}
		}

		public static Texture2D Decode(string file)
		{
			using (SKBitmap image = SKBitmap.Decode(file))
			{
				if (image == null)
				{
					return null;
				}
				Texture2D texture = new Texture2D(image.Width, image.Height);
				texture.name = Path.GetFileNameWithoutExtension(file);
				for (int y = 0; y < image.Height; y++)
				{
					for (int x = 0; x < image.Width; x++)
					{
						SKColor c = image.GetPixel(x, y);
						texture.pixels[(image.Height - 1 - y) * image.Width + x] = new Color32(c.Red, c.Green, c.Blue, c.Alpha);
					}
				}
				return texture;
			}
		}
	}

	public class RenderTexture : Texture
	{
		public bool useMipMap;
		public FilterMode filterMode;
		public float mipMapBias;
		public int anisoLevel;

		/// <summary>
		/// Depth and format are ignored here; Unity uses them for the depth buffer and the colour
		/// format.
		/// </summary>
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			name = "RenderTexture " + width + "x" + height;
		}
	}

	public class Camera : Component
	{
		public float fieldOfView = 60f;
		public RenderTexture targetTexture;

		// The active camera whose object is tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Player.objects)
				{
					if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() != null)
					{
						return go.GetComponent<Camera>();
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Unity casts the ray from the camera through the screen point using its projection; this
		/// one starts at the screen point and runs straight along z, ignoring the camera.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(position, new Vector3(0f, 0f, 1f));
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class AudioSource : Component
	{
		public float volume = 1f;
		public int plays;

		public void Play()
		{
			plays++;
		}
	}

	public class AnimationState
	{
		public string name;
		public float normalizedTime;
		public float normalizedSpeed = 1f;
	}

	public class Animation : Component
	{
		public string playing = "";
		public Dictionary<string, AnimationState> clips = new Dictionary<string, AnimationState>();

		public void AddClip(string clip)
		{
			AnimationState state = new AnimationState();
			state.name = clip;
			clips[clip] = state;
		}

		public AnimationState this[string clip]
		{
			get
			{
				AnimationState state;
				return clips.TryGetValue(clip, out state) ? state : null;
			}
		}

		public void CrossFade(string clip)
		{
			CrossFade(clip, 0.3f);
		}

		public void CrossFade(string clip, float fadeLength)
		{
			if (clips.ContainsKey(clip))
			{
				playing = clip;
			}
		}
	}
}
