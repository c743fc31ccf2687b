/*
 * Wraps one GameObject array so that an array of these serializes as nested arrays, which Unity
 * cannot do for jagged arrays directly.
 */
using UnityEngine;

[System.Serializable]
public struct GameObjectArray
{
	public GameObject[] gameObjects;
}
