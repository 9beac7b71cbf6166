/*
 * Keeps boost points between 0 and 80, raises a bar in proportion to them, and lights a lamp and a
 * lens flare while the bar is full.
 */
using UnityEngine;

public class ScoreBooster : MonoBehaviour {

	public int BoostPoints;
	
	private GameObject _boostLine;
	private GameObject _lamp;
	private GameObject _lens;
	
	private bool _canPlaySound;
	private bool _maxBoost;
	
	private void Awake(){
		_canPlaySound = true;
		_boostLine = transform.Find("BoostLinePivot/BoostLine").gameObject;
		_lamp = transform.Find("Lamp").gameObject;
		_lens = transform.Find("Lens").gameObject;
	}
	
	private void Update(){
		// 80 points maps to a height of 3.3, so 40 points gives 1.65; the bar eases toward that
		// height each frame with t = deltaTime * 4.
		float height = (BoostPoints / 80f) * 3.3f;
		_boostLine.transform.localPosition = Vector3.Lerp(_boostLine.transform.localPosition,
			new Vector3(_boostLine.transform.localPosition.x, height, _boostLine.transform.localPosition.z), Time.deltaTime * 4f);
	}
	
	public void AddScorePoints(int scorePoints){
		BoostPoints += scorePoints;
		if(BoostPoints >= 80){
			// _canPlaySound lets the full-bar sound play only once, and it is re-armed by any
			// negative addition or by ClearScorePoints.
			if(_canPlaySound){
				SoundManager.PlaySound(13, 1f, false);
				_canPlaySound = false;
			}
			_lamp.renderer.enabled = true;
			_lens.GetComponent<LensFlare>().enabled = true;
			BoostPoints = 80;
		}
		else{
			_lens.GetComponent<LensFlare>().enabled = false;
			_lamp.renderer.enabled = false;
		}
		
		// The cap of 80 is applied only in the full branch, so a large negative addition is
		// clamped here instead; for example, 10 plus -30 becomes 0.
		if(BoostPoints < 0)
			BoostPoints = 0;
		
		if(scorePoints < 0){
			_canPlaySound = true;
		}
	}
	
	public void ClearScorePoints(){
		_canPlaySound = true;
		_lamp.renderer.enabled = false;
		_lens.GetComponent<LensFlare>().enabled = false;
		BoostPoints = 0;
	}
}
