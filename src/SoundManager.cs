/*
 * Plays sound effects and music through static methods that rely on one scene instance. Awake must
 * run before any static call, because it copies the inspector clip arrays and this GameObject into
 * static fields and creates SoundSources. One-shot sounds get a new GameObject with an AudioSource
 * and an AutoDestruct. Looping sounds reuse a caller's GameObject. Each played object is added to
 * SoundSources, which the stop and pitch methods walk. Music plays on this object's own
 * AudioSource, which the music methods expect to be present.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {
	
	public AudioClip[] Sounds;
	public AudioClip[] Music;
	/// <summary>
	/// Can hold duplicates and destroyed objects, because looping calls add the target every time
	/// and nothing in this class removes one-shot objects; the loops below therefore check for
	/// null.
	/// </summary>
	public static List <GameObject>SoundSources;
	
	private static AudioClip[] _sounds;
	private static AudioClip[] _music;
	private static GameObject _soundManager;
	
	void Awake () {
		_soundManager = this.gameObject;
		_sounds = Sounds;
		_music = Music;
		SoundSources = new List<GameObject>();
	}
	
	void Update () {
	
	}
	
	/// <summary>
	/// The id indexes Sounds directly, so an out-of-range id throws before anything plays.
	/// </summary>
	public static void PlaySound(int id, float volume = 1f, bool randomPitch = false) { //for instant play
		GameObject soundSource = new GameObject("AudioSource");
		SoundSources.Add(soundSource);
		soundSource.AddComponent<AudioSource>();
		soundSource.GetComponent<AudioSource>().clip = _sounds[id];
		soundSource.GetComponent<AudioSource>().volume = volume;
		soundSource.AddComponent<AutoDestruct>();
		// The half-second margin means a 2 s clip gives its object a 2.5 s lifetime.
		soundSource.GetComponent<AutoDestruct>().LifeTime = _sounds[id].length + 0.5f ;
		if (randomPitch) {
			float pitch = Random.Range(0.8f,1.2f);
			soundSource.GetComponent<AudioSource>().pitch = pitch;
		}
		soundSource.GetComponent<AudioSource>().Play();
	
	}
	
	/// <summary>
	/// Runs only when passed to StartCoroutine; afterTime is measured in scaled game time.
	/// </summary>
	public static IEnumerator PlaySoundAfter(int id, float volume, bool randomPitch, float afterTime) {  //works only with coroutines
		yield return new WaitForSeconds(afterTime);
		GameObject audioSource = new GameObject("AudioSource");
		SoundSources.Add(audioSource);
		audioSource.AddComponent<AudioSource>();
		audioSource.GetComponent<AudioSource>().volume = volume;
		audioSource.GetComponent<AudioSource>().clip = _sounds[id];
		audioSource.AddComponent<AutoDestruct>();
		audioSource.GetComponent<AutoDestruct>().LifeTime = _sounds[id].length + 0.5f ;
		if (randomPitch) {
			float pitch = Random.Range(0.8f,1.2f);
			audioSource.GetComponent<AudioSource>().pitch = pitch;
		}
		audioSource.GetComponent<AudioSource>().Play();
	
	}
	
	/// <summary>
	/// The target keeps its AudioSource after this call. Stop before swapping the clip makes
	/// playback restart from the beginning.
	/// </summary>
	public static void PlayLoopSound(int id, float volume, bool randomPitch, GameObject target) { //for endless play
		SoundSources.Add(target);
		if (target.GetComponent<AudioSource>() == null) {
			target.AddComponent<AudioSource>();
		}
		target.GetComponent<AudioSource>().volume = volume;
		target.GetComponent<AudioSource>().Stop();
		target.GetComponent<AudioSource>().loop = true;
		target.GetComponent<AudioSource>().clip = _sounds[id];
		if (randomPitch) {
			float pitch = Random.Range(0.8f,1.2f);
			target.GetComponent<AudioSource>().pitch = pitch;
		}
		target.GetComponent<AudioSource>().Play();
	
	}
	
	public static IEnumerator PlayLoopSoundTimed(int id, float volume, bool randomPitch, float playTime, GameObject target) { //for looping play for a certain amount of time
		SoundSources.Add(target);
		if (target.GetComponent<AudioSource>() == null) { 
			target.AddComponent<AudioSource>();
		}
		target.GetComponent<AudioSource>().volume = volume;
		target.GetComponent<AudioSource>().Stop();
		target.GetComponent<AudioSource>().loop = true;
		target.GetComponent<AudioSource>().clip = _sounds[id];
		if (randomPitch) {
			float pitch = Random.Range(0.8f,1.2f);
			target.GetComponent<AudioSource>().pitch = pitch;
		}
		target.GetComponent<AudioSource>().Play();
		yield return new WaitForSeconds(playTime);
		target.GetComponent<AudioSource>().Stop();
		// List.Remove drops only the first occurrence, so a target added twice stays listed once.
		SoundSources.Remove(target);
	
	}
	
	public static IEnumerator StopLoopSound(GameObject target, bool fadeOut) { //for stopping looping sound with a flag to turn off fadeOut ability
	
		if (fadeOut) {
			// Subtracts a fixed 0.1 per step every 0.05 s, so only a source at volume 1 reaches 0
			// after about 0.5 s. The lowered volume persists, and the loop methods set it again on
			// their next call.
			for (int i = 0; i < 10; i++) { // fadeout in 0.5 seconds
				target.GetComponent<AudioSource>().volume -= 0.1f;
				yield return new WaitForSeconds(0.05f);
			}
			target.GetComponent<AudioSource>().Stop();
			if (SoundSources.Count > 0) {
				SoundSources.Remove(target);	
			}
		} else {
			// Only this branch checks that the AudioSource exists.
			if (target.GetComponent<AudioSource>() != null) { // Stop My Infinite Repeat
				target.GetComponent<AudioSource>().Stop();	
				
			}
			SoundSources.Remove(target);
		}
	}
	
	public static void StopAllSounds() {
		for (int i = 0; i < SoundSources.Count; i++) {
			if (SoundSources[i] != null) {
				if (SoundSources[i].GetComponent<AudioSource>()) {
					SoundSources[i].GetComponent<AudioSource>().Stop();
				}
			}
		}
	}
	
	/// <summary>
	/// A pitch of 0 halts playback without stopping it. UnPitchAllSound restores 1, which discards
	/// any random pitch.
	/// </summary>
	public static void PitchAllSound() {
		for (int i = 0; i < SoundSources.Count; i++) {
			if (SoundSources[i] != null) {
				if (SoundSources[i].GetComponent<AudioSource>()) {
					SoundSources[i].GetComponent<AudioSource>().pitch = 0.0f;
				}
			}
		}
	}
	
	public static void UnPitchAllSound() {
		for (int i = 0; i < SoundSources.Count; i++) {
			if (SoundSources[i] != null) {
				if (SoundSources[i].GetComponent<AudioSource>()) {
					SoundSources[i].GetComponent<AudioSource>().pitch = 1;
				}
			}
		}
	}
	
	public static void PlayMusic(int id) {
		_soundManager.GetComponent<AudioSource>().clip = _music[id];
		_soundManager.GetComponent<AudioSource>().Play();
	}
	
	/// <summary>
	/// Fades over about one second, then forces volume and pitch to 0. ContinueMusic reverses this
	/// and always ends at volume 1, whatever the volume was before.
	/// </summary>
	public static IEnumerator PauseMusic() {
		for (int i = 0; i < 10; i++) {
			_soundManager.GetComponent<AudioSource>().volume -= 0.1f;
			yield return new WaitForSeconds(0.1f);
		}
		_soundManager.GetComponent<AudioSource>().volume = 0f;
		_soundManager.GetComponent<AudioSource>().pitch = 0f;
	}
	
	public static IEnumerator ContinueMusic() {
		_soundManager.GetComponent<AudioSource>().pitch = 1f;
		for (int i = 0; i < 10; i++) {
			_soundManager.GetComponent<AudioSource>().volume += 0.1f;
			yield return new WaitForSeconds(0.1f);
		}
		_soundManager.GetComponent<AudioSource>().volume = 1f;
	}
}
