/*
 * Builds and shows a random route through connected points. StartTask paints every point
 * WrongTaskColor, picks a start, then walks to random unvisited neighbours from TaskConnects. It
 * paints each visited point RightTaskColor and records the order in TaskPointsId. Update stops the
 * show animation while the game is not running.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameTask : MonoBehaviour
{
	public GameObject[] TaskPoints;
	public GameObject[] Lamps;
	public Connects[] TaskConnects;
	/// <summary>
	/// Marks the points already on the route. It is indexed by point id, so it must be at least as
	/// long as TaskPoints.
	/// </summary>
	public bool[] ConnectsBusy;
	public Color RightTaskColor;
	public Color WrongTaskColor;

	public int MaxGyros;
	public int MaxConnects;
	public int MaxConnectsLimit;
	public int StartPoint;
	private int _lastPoint;
	public List<int> TaskPointsId;

	public bool Showing;

	GameObject _game;

	List<int > _avaliablePoints = new List<int>();

	int _nextPointId;

	void Awake ()
	{
		_game =  GameObject.Find ("Game");	
	}

	void Update ()
	{
		if(!Main.GameStarted)
			if(animation.isPlaying)
				if(Showing)
					animation.Stop();
	}

	public void StartTask(int tasks)
	{
		TaskPointsId.Clear();

		for(int i = 0; i < TaskPoints.Length; i++)
		{
			TaskPoints[i].renderer.material.color = WrongTaskColor;
			ConnectsBusy[i] = false;
		}

		// Int Random.Range excludes its upper bound, so MaxConnects is 2 to MaxConnectsLimit-1 and
		// the start point is 0 to MaxGyros-1.
		MaxConnects = Random.Range(2, MaxConnectsLimit);
		StartPoint = Random.Range(0, MaxGyros);
		_lastPoint = StartPoint;
		TaskPointsId.Add(_lastPoint);
		TaskPoints[_lastPoint].renderer.material.color = RightTaskColor;
		ConnectsBusy[_lastPoint] = true;
	
		for(int i = 0; i < MaxConnects; i++)
		{	
			_avaliablePoints.Clear();

			for(int z = 0; z < TaskConnects[_lastPoint].AcceptedConnects.Length; z++)
			{	
				if(!ConnectsBusy[TaskConnects[_lastPoint].AcceptedConnects[z]])
					_avaliablePoints.Add(TaskConnects[_lastPoint].AcceptedConnects[z]);
			}
				
			// If every neighbour is already used, the route ends early and holds fewer than
			// MaxConnects+1 points.
			if(_avaliablePoints.Count == 0)
				break;

			_lastPoint = _avaliablePoints[Random.Range(0, _avaliablePoints.Count)];
			TaskPointsId.Add(_lastPoint);
			ConnectsBusy[_lastPoint] = true;
			TaskPoints[_lastPoint].renderer.material.color = RightTaskColor;
		}

		animation.Play("GameTaskShow");

	}
}
