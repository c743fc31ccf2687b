using UnityEngine;

/// <summary>
/// Renders this camera into a 512x512 texture with mipmaps and shows it on the display renderer.
/// </summary>
public class Display_Upscale : MonoBehaviour {

	public Renderer display;

	private RenderTexture renderTexture;
	private Material displayMaterial;

	// Use this for initialization
	void Start () {
	
		renderTexture = new RenderTexture(512, 512, 0, RenderTextureFormat.ARGB32);
		renderTexture.useMipMap = true;
		renderTexture.filterMode = FilterMode.Trilinear;

		renderTexture.mipMapBias = 0;
		renderTexture.anisoLevel = 10;

		GetComponent<Camera>().targetTexture = renderTexture;

		// Reading .material gives this renderer its own material instance.
		display.material.mainTexture = renderTexture;
		displayMaterial = display.material;

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	// Unity frees neither the texture nor the material instance with this component.
	void OnDestroy () {
		Destroy(renderTexture);
		Destroy(displayMaterial);
	}
}
