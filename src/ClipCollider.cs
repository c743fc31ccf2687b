/*
 * Turns a click or a drag start on this object into a tubing clamp toggle on MenuLogic.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ClipCollider : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler
{
	public MenuLogic menuLogic;

	void ClampUnclamp()
	{
		// Ignores input while MenuLogic's animationDelay is still positive.
		if (menuLogic.animationDelay <= 0)
		{
			menuLogic.ClampUnclampTubing();
		}
	}

	public void OnPointerClick(PointerEventData data)
	{
		ClampUnclamp();
	}

	public void OnDrag(PointerEventData data)
	{
	}

	public void OnBeginDrag(PointerEventData data)
	{
		ClampUnclamp();
	}
}
