/*
 * Destroys its object LifeTime seconds after Start, first removing it from
 * SoundManager.SoundSources if it carries an AudioSource.
 */
using UnityEngine;
using System.Collections;

public class AutoDestruct : MonoBehaviour {
	
	public float LifeTime;


	void Start () 
	{
	StartCoroutine (DestroyAfterLifeTime ());
	}

	IEnumerator DestroyAfterLifeTime() 
	{
		yield return new WaitForSeconds(LifeTime);
		if (gameObject.GetComponent<AudioSource>()) {
			SoundManager.SoundSources.Remove(gameObject);
		}
		Destroy(gameObject);
	}


}
