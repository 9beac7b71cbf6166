/*
 * Scrolls the textures of three Sotes layers diagonally every frame, each at its own speed and
 * direction, with an extra boost from SotesMovFactor that decays to zero. HideSotes and ShowSotes
 * switch the layers, the display effect and the scrolling off and on together.
 */
using UnityEngine;
using System.Collections;

public class Background : MonoBehaviour {

	public GameObject[] Sotes;
	public float SotesMovFactor;
	public bool CanMoveSotes;
	public GameObject DisplayEffect;

	void Start () 
	{
		CanMoveSotes = true;
	}

	void Update ()
	{
		//двигать соты внутри скрола в стороны основного движения
		if (CanMoveSotes) {
			if (SotesMovFactor > 0) {
				// The factor drops 8 units per second, so a boost of 4 is gone after half a
				// second; at 4, layer 0 moves 0.003 per frame instead of 0.0006.
				SotesMovFactor-=Time.deltaTime*8;
			}else{SotesMovFactor = 0;}
			Sotes [0].renderer.material.mainTextureOffset += new Vector2 ((0.0006f) + (0.0006f*SotesMovFactor), (0.0006f) + (0.0006f*SotesMovFactor));
			Sotes [1].renderer.material.mainTextureOffset += new Vector2 ((-0.0004f) + (-0.0004f*SotesMovFactor), (-0.0004f) + (-0.0004f*SotesMovFactor));
			Sotes [2].renderer.material.mainTextureOffset += new Vector2 ((0.0002f) + (0.0002f*SotesMovFactor), (0.0002f) + (0.0002f*SotesMovFactor));
		}
	}

	public IEnumerator HideSotes(float preTime) 
	{
		yield return new WaitForSeconds (preTime);
		DisplayEffect.active = false;
		CanMoveSotes = false;
		Sotes [0].active = false;
		Sotes [1].active = false;
		Sotes [2].active = false;
	}

	public void ShowSotes ()
	{
		DisplayEffect.active = true;
		CanMoveSotes = true;
		Sotes [0].active = true;
		Sotes [1].active = true;
		Sotes [2].active = true;
	}
}
