/*
 * Carries a single StartPlaying flag as data and has no behaviour.
 */
using UnityEngine;

public class SoundChecker : MonoBehaviour {

	public bool StartPlaying;
}
