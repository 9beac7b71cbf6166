/*
 * Serializable holder for a four-entry UV array, editable in the Unity inspector.
 */
using UnityEngine;

[System.Serializable]
public class AtlasUvs {
	public Vector2[] AtlasUv = new Vector2[4];	
}
