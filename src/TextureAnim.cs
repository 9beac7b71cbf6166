using UnityEngine;

public class TextureAnim : MonoBehaviour {

	public float Speed;

	void Start () {

	}
	
	void Update ()
	{
		if(GetComponent<Renderer>() != null)
		{
		// Adds the current x offset back onto itself, so any nonzero x offset keeps growing each
		// frame.
		renderer.material.mainTextureOffset += new Vector2 (renderer.material.mainTextureOffset.x, Time.deltaTime * Speed);
		}
	}

}
