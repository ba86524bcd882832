using System.Collections;
using UnityEngine;

/// <summary>
/// The demo game that plays behind the menus. It keeps the level, mode and cars it was started
/// with (bgLevelID, gameMode, LoadBGCars), so a menu that shows another level behind it can bring
/// them back. LoadRandomCars puts in two AI cars picked by difficulty instead. MoveCamera slides
/// the level camera by cameraMoveOffset and back, on unscaled time, since the demo may be paused.
/// </summary>
public class BackgroundScene : DemoScene
{
	public int bgLevelID;
	public Utils.GameMode gameMode;
	public Vector3 cameraMoveOffset = new Vector3(0f, -100f, 0f);
	public float cameraMoveTime = 0.5f;

	private int _bgCarP1;
	private int _bgCarP2;
	private bool _cameraMoved;
	private Vector3 _cameraRestPosition;
	private Coroutine _cameraRoutine;

	protected override void Initialize()
	{
		base.Initialize();
		bgLevelID = _gman.matchSettings.level;
		gameMode = _gman.matchSettings.gameMode;
		_bgCarP1 = _gman.matchSettings.p1Car;
		_bgCarP2 = _gman.matchSettings.p2Car;
	}

	protected override void Start()
	{
		base.Start();
		LoadBGCars();
	}

	/// <summary>
	/// Replaces the cars with the ones the background started with, both driven by the AI.
	/// </summary>
	public void LoadBGCars()
	{
		CleanUpCars();
		LoadCar(_bgCarP1, -1, 1, true, mapScript.SpawnPositionP1);
		LoadCar(_bgCarP2, -1, 2, true, mapScript.SpawnPositionP2);
	}

	public void LoadRandomCars()
	{
		CleanUpCars();
		LoadCar(RandomCarIdByDifficulty(), -1, 1, true, mapScript.SpawnPositionP1);
		LoadCar(RandomCarIdByDifficulty(), -1, 2, true, mapScript.SpawnPositionP2);
	}

	/// <summary>
	/// true moves the camera by cameraMoveOffset from where it rests; false moves it back.
	/// </summary>
	public void MoveCamera(bool moved)
	{
		if (moved == _cameraMoved)
		{
			return;
		}
		if (!_cameraMoved)
		{
			_cameraRestPosition = _levelCamera.transform.position;
		}
		_cameraMoved = moved;

		if (_cameraRoutine != null)
		{
			StopCoroutine(_cameraRoutine);
		}
		Vector3 goal = moved ? _cameraRestPosition + cameraMoveOffset : _cameraRestPosition;
		_cameraRoutine = StartCoroutine(MoveCameraRoutine(goal));
	}

	IEnumerator MoveCameraRoutine(Vector3 goal)
	{
		Vector3 start = _levelCamera.transform.position;
		float time = 0f;
		while (time < cameraMoveTime)
		{
			time += Time.unscaledDeltaTime;
			// Cosine ease, so the move starts and ends at zero speed.
			float t = (-Mathf.Cos(Mathf.Min(time / cameraMoveTime, 1f) * Mathf.PI) + 1f) / 2f;
			_levelCamera.transform.position = Vector3.Lerp(start, goal, t);
			yield return null;
		}
		_levelCamera.transform.position = goal;
		_cameraRoutine = null;
	}
}
