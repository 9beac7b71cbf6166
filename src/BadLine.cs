/*
 * Animates one sweeping hazard line. StartMoving picks the axis and direction, resizes the
 * collider and turns the line, collider and loop sound on. Update then slides the object from one
 * edge to the other over 2.5 seconds and redraws a jagged LineRenderer along it. HideBadLine
 * switches it all off again, both when the sweep ends and from Awake.
 */
using UnityEngine;

public class BadLine : MonoBehaviour {

	public bool Enabled;
	public BadLineTyp BadLineType;
	public int MaxPoints;
	public GameObject BadLineEffect;

	private Vector3[] _linePos; 
	private float _fromToBy; 
	private float _lastTime;
	private int _moveFrom;
	private int _moveTo;

	private void Awake ()
	{
		HideBadLine ();
	}

	private void Start () 
	{
		// _linePos only supplies a count: the renderer gets MaxPoints+1 vertices, and every loop
		// below writes exactly that many, so StartMoving must run after Start.
		_linePos = new Vector3[MaxPoints]; 
		BadLineEffect.GetComponent<LineRenderer>().SetVertexCount(_linePos.Length+1);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (Enabled) {
			// Progress reaches 1 after 2.5 seconds of game time; at 1.25 seconds it is 0.5, which
			// puts the line at the midpoint between -4 and 4, that is 0.
			float sweepProgress = (Time.time - _lastTime) * 0.4f;
			
			if (BadLineType == BadLineTyp.Vertical) {
				transform.position = Vector3.Lerp (new Vector3 (_moveFrom, 0, transform.position.z), new Vector3 (_moveTo, 0, transform.position.z), sweepProgress);
			} else {
				transform.position = Vector3.Lerp (new Vector3 (0, _moveFrom, transform.position.z), new Vector3 (0, _moveTo, transform.position.z), sweepProgress);
			}
			
			// Lerp clamps, so on the frame it is hidden the line rests exactly at _moveTo.
			if (sweepProgress >= 1) {HideBadLine ();}
			
			// Below a time scale of 0.1 the jitter is not redrawn, so the last shape stays frozen.
			if (Time.timeScale >= 0.1f) {			
				// Each vertex is placed 0.4 after the previous one, starting at -5.6; with
				// MaxPoints 29 the 30 points run from -5.6 to 6 along the line, each shifted by up
				// to 0.2 across it.
				_fromToBy = -6f;
				if (BadLineType == BadLineTyp.Vertical) {
					for (int i = 0; i < (_linePos.Length + 1); i++) {
						_fromToBy += 0.4f;
						BadLineEffect.GetComponent<LineRenderer> ().SetPosition (i, new Vector3 (Random.Range (-0.2f, 0.2f) + transform.position.x, _fromToBy + transform.position.y, transform.position.z));
					}
				}
				if (BadLineType == BadLineTyp.Horizontal) {
					for (int i = 0; i < (_linePos.Length + 1); i++) {
						_fromToBy += 0.4f;
						BadLineEffect.GetComponent<LineRenderer> ().SetPosition (i, new Vector3 (_fromToBy + transform.position.x, Random.Range (-0.2f, 0.2f) + transform.position.y, transform.position.z));
					}
				}
			}
		}

	}

	public void StartMoving (int directionId)
	{
	// Ids 0 and 1 move a horizontal line along y, upward or downward; 2 moves a vertical line
	// right along x, and any id above 2 moves it left.
	if (directionId < 2) {
			if (directionId == 0) {
				_moveFrom = -4;
				_moveTo = 4;
			} else {
				_moveFrom = 4;
				_moveTo = -4;
			}
			BadLineType = BadLineTyp.Horizontal;
			gameObject.GetComponent<BoxCollider>().size = new Vector3(8, 0.5f, 1);
	}
		if (directionId >= 2) {
			if (directionId == 2) {
				_moveFrom = -4;
				_moveTo = 4;
			} else {
				_moveFrom = 4;
				_moveTo = -4;
			}
			BadLineType = BadLineTyp.Vertical;
			gameObject.GetComponent<BoxCollider>().size = new Vector3(0.5f, 8, 1);
		}
	// Collapses every vertex to the origin so no stale shape shows if Update skips drawing at a
	// low time scale.
	for (int i = 0; i < (_linePos.Length + 1); i++) {
			BadLineEffect.GetComponent<LineRenderer> ().SetPosition (i, Vector3.zero);
		}
		
	// _lastTime anchors sweepProgress; HideBadLine turns off the renderer, collider and loop sound
	// that are switched on here.
	_lastTime = Time.time;
	BadLineEffect.GetComponent<LineRenderer>().enabled = true;
	gameObject.collider.enabled = true;
		Enabled = true;
		SoundManager.PlayLoopSound (1, 1, false, gameObject);
	}
	
	public enum BadLineTyp
	{
		Horizontal, 
		Vertical
	}

	public void HideBadLine ()
	{
		Enabled = false;
		BadLineEffect.GetComponent<LineRenderer> ().enabled = false;
		gameObject.collider.enabled = false;
		StartCoroutine (SoundManager.StopLoopSound (gameObject, false));
	}
	public static void PlayMusic (int id)
	{
	
	}
}
