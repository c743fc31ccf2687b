/*
 * Gathers every MeshRenderer on this object and its children at Startup and hides them;
 * DisablePlanes needs Startup first.
 */
using UnityEngine;

public class BitmapHandler : MonoBehaviour
{
	MeshRenderer[] meshRenderers;

	public void Startup()
	{
		meshRenderers = GetComponentsInChildren<MeshRenderer>();
		DisablePlanes();
	}

	public void DisablePlanes()
	{
		for (int a = 0; a < meshRenderers.Length; a++)
		{
			meshRenderers[a].enabled = false;
		}
	}
}
