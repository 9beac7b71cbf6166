/*
 * Drives one gyroscope cell through four child images that Awake finds by name, so all four must
 * exist. Each frame, Update blends the lamp toward a target colour, spins the gyro image at a
 * decaying speed and turns the bonus background while a bonus is held. SetBonus, CatchBonus and
 * DeleteBonus show and remove a bonus image through animation clips. SetCounter(true) spawns a
 * counter effect and starts a coroutine that flashes lamp and particles between Game.CounterColors
 * 0 and 1. SetCounter(false) stops it.
 */
using UnityEngine;
using System.Collections;

public class Gyro : MonoBehaviour {

	//================== Статус группы ==================
	public int Id;
	public bool Linked;
	public bool Bonus;
	public bool Timed;
	public int BonusId;
	public int ConnectsCount;
	public bool Counter;
	public bool CounterActve;

	//================== Параметры гироскопа ==================
	private GameObject _gyroImg;
	private GameObject _lampImg;
	private GameObject _bonusImg; 
	private GameObject _bonusBgImg;
	public float GyroImgRotate; 

	//================== Временные переменные ==================
	private float _lastTime;
	private Color _lerpToColor;
	private GameObject _counterEffect;

	void Awake ()
	{
	_gyroImg = transform.Find("GyroImg").gameObject;
	_lampImg = transform.Find("LampImg").gameObject;
	_bonusImg = transform.Find("BonusImg").gameObject;
	_bonusImg.renderer.enabled = false;
	_bonusBgImg = transform.Find("BonusBgImg").gameObject;
	_bonusBgImg.renderer.enabled = false;
	}
	
	void Update () 
	{
		//цвет лампочки
		if (_lastTime > 0) {
			_lastTime -= Time.deltaTime*2;
			// The weight falls from 1 to 0 over half a second while the from-colour is the current
			// one, so each frame moves part way toward the target. At weight 0.5 the lamp moves
			// halfway there; at 0 it reaches the target.
			_lampImg.renderer.material.color = Color.Lerp(_lerpToColor,_lampImg.renderer.material.color,_lastTime);
		}
		else {_lastTime = 0;}
		//замедление вращения
		if (GyroImgRotate > 0) {
			// Speed falls 0.5 per second, so a value of 1 stops after two seconds; at 1 the image
			// turns 270 degrees per second.
			GyroImgRotate -= Time.deltaTime * 0.5f;}
		else {GyroImgRotate = 0;}
		_gyroImg.transform.Rotate (new Vector3 (_gyroImg.transform.localRotation.x, _gyroImg.transform.localRotation.y, GyroImgRotate * 270 * Time.deltaTime));
		//вращать лампочку, если есть бонус
		if (Bonus) {
			_bonusBgImg.transform.Rotate (new Vector3 (_gyroImg.transform.localRotation.x, _gyroImg.transform.localRotation.y,90 * Time.deltaTime));
		}
	}

	public void LerpColor (Color col) // lерп цвета лампочки
	{
		// _lastTime doubles as the blend weight, so 1 starts the half-second fade that Update
		// runs.
		_lastTime = 1;
		_lerpToColor = col;
	}

	public void SetBonus (Vector2[] imgCoors, int id) // создание бонуса
	{
		BonusId = id;
		_bonusImg.renderer.enabled = true;
		// The bonus picture is chosen by writing imgCoors into the mesh UVs, so it needs one entry
		// per mesh vertex.
		_bonusImg.GetComponent<MeshFilter> ().mesh.uv = imgCoors;
		_bonusImg.animation.Play ("GyroBonusShow");
		_bonusBgImg.animation.Play ("GyroBonusImgShow");
		_bonusBgImg.renderer.enabled = true;
		// Restores full alpha while keeping the background's current colour.
		_bonusBgImg.renderer.material.color = new Color (_bonusBgImg.renderer.material.color.r, _bonusBgImg.renderer.material.color.g, _bonusBgImg.renderer.material.color.b, 1);
		Bonus = true;
	}

	public void CatchBonus () // поймать бонус
	{
		Bonus = false;
		_bonusImg.animation.Play ("GyroBonusHide");
		// Differs from DeleteBonus only in the background clip; neither turns off the renderers
		// that SetBonus enabled.
		_bonusBgImg.animation.Play ("GyroBonusImgCatch");
	}

	public void DeleteBonus () // удалить бонус
	{
		Bonus = false;
		_bonusImg.animation.Play ("GyroBonusHide");
		_bonusBgImg.animation.Play ("GyroBonusImgHide");
	}

	public void SetGyroImg (AtlasUvs uv) // установить UV с атласа
	{
		_gyroImg.GetComponent<MeshFilter> ().mesh.uv = uv.AtlasUv;
	}

	public void SetCounter (bool value) // установить счётчик для гироскопа
	{
		if (value) {
		CounterActve = true; 
		// Only the effect is kept for later destruction; the target spawned just behind the gyro
		// is not tracked by this class.
		_counterEffect = (GameObject) Instantiate (Resources.Load ("CounterEffect"), new Vector3 (transform.position.x, transform.position.y, transform.position.z - 0.05f), Quaternion.identity);
		Instantiate (Resources.Load ("CounterTarget"), new Vector3 (transform.position.x, transform.position.y, transform.position.z + 0.5f), Quaternion.identity);
		SoundManager.PlaySound (3, 0.6f, false);
		LerpColor (Game.CounterColors [1]);
		_lampImg.renderer.material.color = Game.CounterColors [1];
		// Started by name so the StopCoroutine call with the same string can halt it.
		StartCoroutine ("StartCounterTimed");
		}
		else {
			CounterActve = false;
			StopCoroutine("StartCounterTimed");
			Destroy(_counterEffect);
			// Counter is reset, so after the next switch-on the first tick turns it true.
			Counter = false;
		}
	}

	IEnumerator StartCounterTimed () // корутина сульчика гироскопа
	{
		// Every 0.6 seconds flips Counter and paints lamp and particles with colour 1 when true
		// and colour 0 when false, emitting one particle per tick until stopped.
		while (true) {
			SoundManager.PlaySound (20, 0.4f, false);
			Counter = !Counter;
			if (!Counter) {
					_counterEffect.GetComponent<ParticleSystem>().renderer.material.color = Game.CounterColors [0];
					_lampImg.renderer.material.color = Game.CounterColors [0];
			} else {
					_counterEffect.GetComponent<ParticleSystem>().renderer.material.color = Game.CounterColors [1];
					_lampImg.renderer.material.color = Game.CounterColors [1];
			}
			_counterEffect.GetComponent<ParticleSystem>().Emit(1);
			yield return new WaitForSeconds (0.6f);
		}
	}

}
