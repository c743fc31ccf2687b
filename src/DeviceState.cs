/*
 * Serializable pair of a name and a Bitmap array, so Unity can store it inside a component's
 * fields.
 */
using System;
using UnityEngine;

[Serializable]
public struct DeviceState
{
	public string name;

	public Bitmap[] showBitmaps;
}
