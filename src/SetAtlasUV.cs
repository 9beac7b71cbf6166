/*
 * Copies the stored atlas UVs into this object's mesh when it loads, in edit mode as well as at
 * runtime.
 */
using UnityEngine;

[ExecuteInEditMode()]

public class SetAtlasUV : MonoBehaviour {

	public Vector2[] AtlasUv = new Vector2[4];
	
	private void Awake () {
		gameObject.GetComponent<MeshFilter>().mesh.uv = AtlasUv;
	}
	
	public void SetTextureFromAtlas(Vector2[] coors){
		// Writing to sharedMesh changes the UVs of every object that uses this mesh asset.
		gameObject.GetComponent<MeshFilter>().sharedMesh.uv = coors;
	}
}
