/*
 * Serializable wrapper for an int array, so it can be edited in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class Connects {	
	public int[] AcceptedConnects;
}
