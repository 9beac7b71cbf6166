/*
 * Scrolls the renderer's texture vertically by Speed units per second, if a renderer is present.
 */
using UnityEngine;

public class TextureAnim : MonoBehaviour {

	public float Speed;

	void Start () {

	}
	
	void Update ()
	{
		if(GetComponent<Renderer>() != null)
		{
		renderer.material.mainTextureOffset += new Vector2 (0, Time.deltaTime * Speed);
		}
	}

}
