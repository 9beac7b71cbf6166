/*
 * Holds a method name string as data on a button object.
 */
using UnityEngine;

public class Button : MonoBehaviour {

	public string Method;

}
