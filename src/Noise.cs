/*
 * StartNoise sets shared static fields that every Noise instance reads, and plays the main
 * camera's Noise clip. Each instance then shows its renderer, scrolls its texture and fades alpha
 * from 0.6 to 0 over one second before hiding itself.
 */
using UnityEngine;

public class Noise : MonoBehaviour {
	
	private static bool _noised;
	private Color _thisColor;
	private static float _lastTime;

	void Start () 
	{
		_thisColor = gameObject.renderer.material.color;
	}

	void Update () 
	{
		if (_noised || gameObject.renderer.enabled) {
			gameObject.renderer.enabled = true;
				gameObject.renderer.material.mainTextureOffset += new Vector2 (0, Time.deltaTime * 4);
			gameObject.renderer.material.color = new Color (_thisColor.r, _thisColor.g, _thisColor.b, Mathf.Lerp (0.6f, 0, Time.time - _lastTime));
			if (Time.time -  _lastTime > 1) {
				_noised = false;
				gameObject.renderer.material.color = new Color (_thisColor.r, _thisColor.g, _thisColor.b, 0);
				gameObject.renderer.enabled = false;
			}
		}
	}

	public static void StartNoise () 
	{
		_noised = true;
		_lastTime = Time.time;
		Camera.main.animation.Play ("Noise");
	}
}
