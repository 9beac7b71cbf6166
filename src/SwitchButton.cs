/*
 * Toggles the first child's mesh UVs between two atlas images. Start shows image 1 when
 * Main.EnableSound is on and image 0 otherwise, and each SwitchImg call flips to the other image.
 */
using UnityEngine;

public class SwitchButton : MonoBehaviour {

	public AtlasUvs[] Images;
	public bool ShowFirst;

	public void Start () 
	{
		if (Main.EnableSound == true) {
			ShowFirst = false;
			transform.GetChild (0).GetComponent<MeshFilter> ().mesh.uv = Images [1].AtlasUv;	
		} else {
			ShowFirst = true;
			transform.GetChild (0).GetComponent<MeshFilter> ().mesh.uv = Images [0].AtlasUv;
		}
	}

	public void SwitchImg ()
	{
		if (ShowFirst == true) {
			transform.GetChild(0).GetComponent<MeshFilter>().mesh.uv = Images[1].AtlasUv;
			ShowFirst = false;
		} else {
			transform.GetChild(0).GetComponent<MeshFilter>().mesh.uv = Images[0].AtlasUv;
			ShowFirst = true;
		}
	}

}
