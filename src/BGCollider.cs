/*
 * Passes the screen-space movement of each pointer drag on this object to the assigned Display3D,
 * while clicks and drag starts are accepted but do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BGCollider : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler
{
	public Display3D display;
	public void OnPointerClick(PointerEventData data)
	{
	}
	public void OnDrag (PointerEventData data)
	{
		display.DragMe(data.delta);
	}
	public void OnBeginDrag (PointerEventData data)
	{
	}
}
