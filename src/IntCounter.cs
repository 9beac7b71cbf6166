using UnityEngine;

/// <summary>
/// Only holds an Id for other scripts to read; no logic.
/// </summary>
public class IntCounter : MonoBehaviour {
	//это класс вдал для передачи целочисленных значений
	public int Id;
}
