/*
 * Drives the rising sudden-death liquid. Awake reads the liquid type and height limits from the
 * scene's Arena, loads the animation sprites for non-lava types, computes the lowest and highest
 * positions, and instantiates the liquid prefab as a child. Invoke, Retract, Stop and Reset change
 * the state. FixedUpdate then moves the liquid according to that state and ends each move clamped
 * at a limit. While enabled, a coroutine cycles three surface frames on the four edge renderers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utils;

public class SuddenDeathWater : MonoBehaviour, ISuddenDeath {

	public enum WaterType {
		Water,
		Acid,
		PumpkinJuice,
		Lava
	}
	/// <summary>
	/// Overwritten in Awake with the arena's setting, so a value set in the inspector does not
	/// last.
	/// </summary>
	public WaterType waterType;
	/// <summary>
	/// When set, FixedUpdate does nothing, so the liquid stays where it is. GetSuddenDeathType then
	/// reports StaticWater.
	/// </summary>
	public bool isStatic;

	protected SuddenDeathState state;
	protected Transform _water;

	protected Transform _waterBack1;
	protected SpriteRenderer _waterFrontLeftRenderer;
	protected SpriteRenderer _waterFrontRightRenderer;
	protected SpriteRenderer _waterBackLeftRenderer;
	protected SpriteRenderer _waterBackRightRenderer;

	protected Sprite _frontBottomSprite;
	protected Sprite _frontSprite1;
	protected Sprite _frontSprite2;
	protected Sprite _frontSprite3;
	protected Sprite _backSprite1;
	protected Sprite _backSprite2;
	protected Sprite _backSprite3;

	private Vector3 _fastRetractStep;
	protected Vector3 _downStep;
	protected Vector3 _upStep;
	protected Vector3 _highestPosition;
	protected Vector3 _lowestPosition;
	/// <summary>
	/// The next surface frame to show, from 1 to 3; it wraps back to 1 after 3.
	/// </summary>
	protected int _currentFrame = 1;
	/// <summary>
	/// Speeds are in units per second and are multiplied by Time.fixedDeltaTime in FixedUpdate. A
	/// negative value moves the liquid down.
	/// </summary>
	protected float _descentSpeed = -2f;
	protected float _ascentSpeed = 7f;
	private float _fastRetractSpeed = -25f;

	protected virtual void Awake() {
		string spriteFamilyString = "water";
		Arena arena = GameObject.FindObjectOfType<Arena>();
		waterType = arena.suddenDeathWaterType;

		switch (waterType) {
		case WaterType.Water:
			spriteFamilyString = "water";
			break;
		case WaterType.Acid:
			spriteFamilyString = "acid";
			break;
		case WaterType.PumpkinJuice:
			spriteFamilyString = "pumpkinjuice";
			break;
		case WaterType.Lava:
			spriteFamilyString = "lava";
			break;

		default:
			break;
		}

		// Lava uses its own prefab with no sprite swapping, so no sprite family is loaded for it.
		if (waterType != WaterType.Lava) {
			_frontBottomSprite = AssetManager.Instance.GetSprite(spriteFamilyString + "_front_bottom");
			_frontSprite1 = AssetManager.Instance.GetSprite(spriteFamilyString + "1_front_top");
			_frontSprite2 = AssetManager.Instance.GetSprite(spriteFamilyString + "2_front_top");
			_frontSprite3 = AssetManager.Instance.GetSprite(spriteFamilyString + "3_front_top");

			_backSprite2 = AssetManager.Instance.GetSprite(spriteFamilyString + "_back2");
			_backSprite1 = AssetManager.Instance.GetSprite(spriteFamilyString + "_back1");
			_backSprite3 = AssetManager.Instance.GetSprite(spriteFamilyString + "_back3");
		}
		_downStep = new Vector3 (0, _descentSpeed, 0);
		_upStep = new Vector3 (0, _ascentSpeed, 0);
		_fastRetractStep = new Vector3 (0, _fastRetractSpeed, 0);
		state = SuddenDeathState.Inactive;

		float waterHeight;

		// Lava has no bottom sprite to measure, so a fixed height is used instead.
		if (waterType == WaterType.Lava) {
			waterHeight = -80f;
		} else {
			waterHeight = _frontBottomSprite.bounds.size.y;
		}

		// Each position is a center: the level's bottom edge, minus half the liquid height, plus
		// the arena's limit. For example, level height 720, liquid height 100 and maxWaterHeight
		// 300 give -360 - 50 + 300 = -110.
		_highestPosition = new Vector3 (0, -GlobalConstants.LevelHeightInPixels / 2 - waterHeight / 2 + arena.maxWaterHeight, 0);
		_lowestPosition = new Vector3 (0, -GlobalConstants.LevelHeightInPixels / 2 - waterHeight / 2 + arena.minWaterHeight, 0);

		if (waterType == WaterType.Lava) {

			// The prefab is created at the lowest position and parented to this object.
			// Resources.Load needs this path to exist under a Resources folder.
			GameObject waterContainer = (GameObject)Instantiate (Resources.Load ("Sudden Death Prefabs/Lava"), _lowestPosition, Quaternion.identity);
			_water = waterContainer.transform;
			_water.transform.parent = this.gameObject.transform;

		} else {

			GameObject waterContainer = (GameObject)Instantiate (Resources.Load ("Sudden Death Prefabs/Water"), _lowestPosition, Quaternion.identity);
			_water = waterContainer.transform;
			_water.transform.parent = this.gameObject.transform;

			// These child names must exist in the Water prefab. Find returns null otherwise, and
			// the .gameObject access then throws.
			_waterFrontLeftRenderer = _water.Find ("frontLeft").gameObject.GetComponent<SpriteRenderer> ();
			_waterBackLeftRenderer = _water.Find ("backLeft").gameObject.GetComponent<SpriteRenderer> ();
			_waterFrontRightRenderer = _water.Find ("frontRight").gameObject.GetComponent<SpriteRenderer> ();
			_waterBackRightRenderer = _water.Find ("backRight").gameObject.GetComponent<SpriteRenderer> ();
			
			SpriteRenderer frontBottomRenderer = _water.Find ("frontBottom").gameObject.GetComponent<SpriteRenderer> ();
			frontBottomRenderer.sprite = _frontBottomSprite;
			

		}

	}

	protected virtual void OnEnable() {
		// Started by name so OnDisable can stop it by the same name. Re-enabling restarts it from
		// the current frame number.
		StartCoroutine ("SwitchFrames");
	}

	protected virtual void OnDisable() {
		StopCoroutine ("SwitchFrames");
	}

	protected virtual void FixedUpdate () {

		if (isStatic) {
			return;
		}

		// Ascending ends in Stationary at the top. Descending and FastRetracting both end in
		// Inactive at the bottom. Snapping to the limit keeps the liquid from overshooting it.
		switch (state) {
		case SuddenDeathState.Inactive:
			break;
		case SuddenDeathState.Descending:
			_water.position += _downStep * Time.fixedDeltaTime;
			if (_water.position.y <= _lowestPosition.y) {
				_water.position = _lowestPosition;
				state = SuddenDeathState.Inactive;
			}
			break;
		case SuddenDeathState.Ascending:
			_water.position += _upStep * Time.fixedDeltaTime;
			if (_water.position.y >= _highestPosition.y) {
				_water.position = _highestPosition;
				state = SuddenDeathState.Stationary;
			}
			break;
		case SuddenDeathState.FastRetracting:
			_water.position += _fastRetractStep * Time.fixedDeltaTime;
			if (_water.position.y <= _lowestPosition.y) {
				_water.position = _lowestPosition;
				state = SuddenDeathState.Inactive;
			}
			break;
		case SuddenDeathState.Stationary:
			break;
		}

	}

	private IEnumerator SwitchFrames() {
		// Lava ends at once because its edge renderers were never looked up.
		if (waterType == WaterType.Lava) {
			yield break;
		}

	    while (true) {

			// Left and right, front and back always show the same frame. One frame is shown every
			// 0.13 seconds.
			switch (_currentFrame) {
			case 1:
				_waterFrontLeftRenderer.sprite = _frontSprite1;
				_waterBackLeftRenderer.sprite = _backSprite1;

				_waterFrontRightRenderer.sprite = _frontSprite1;
				_waterBackRightRenderer.sprite = _backSprite1;
				break;
			case 2:
				_waterFrontLeftRenderer.sprite = _frontSprite2;
				_waterBackLeftRenderer.sprite = _backSprite2;

				_waterFrontRightRenderer.sprite = _frontSprite2;
				_waterBackRightRenderer.sprite = _backSprite2;
				break;
			case 3:
				_waterFrontLeftRenderer.sprite = _frontSprite3;
				_waterBackLeftRenderer.sprite = _backSprite3;

				_waterFrontRightRenderer.sprite = _frontSprite3;
				_waterBackRightRenderer.sprite = _backSprite3;
				break;
			}

			_currentFrame++;
			if (_currentFrame > 3) {
				_currentFrame = 1;
			}
			yield return new WaitForSeconds (0.13f);
		}
		
	}

	public void Retract(bool fastRetract) {
		Debug.Log ("Water Retract");
		// Has no effect while Inactive. Otherwise it starts a slow or fast descent, which
		// FixedUpdate ends at the lowest position.
		if (state != SuddenDeathState.Inactive) {
			if (fastRetract) {
				state = SuddenDeathState.FastRetracting;
			} else {
				state = SuddenDeathState.Descending;
			}

		}
	}

	public void Invoke() {
		Debug.Log ("Water Invoke");
		// Exact Vector3 equality. At the top the liquid holds, below it rises, and above the top
		// the state is left unchanged.
		if (_water.position.Equals (_highestPosition)) {
			state = SuddenDeathState.Stationary;
		} else if (_water.position.y < _highestPosition.y) {
			state = SuddenDeathState.Ascending;
		}
	}

	public void Stop() {
		// Freezes the liquid in place, since FixedUpdate moves nothing while Stationary.
		state = SuddenDeathState.Stationary;
	}

	public void Reset() {
		// Jumps straight to the lowest position without animating a descent.
		_water.position = _lowestPosition;
		state = SuddenDeathState.Inactive;
	}

	public List<Vector3> GetFreeSpawnPositions(List<Vector3> positions) {
		List<Vector3> freePositions = new List<Vector3>();
		// Mask 16 is bit 4, so only layer index 4 is tested.
		int mask = 16;
		foreach (Vector3 pos in positions) {
			// A zero-radius circle is a point test: a position is kept only if no collider on that
			// layer contains it. Empty input gives an empty list.
			if (Physics2D.OverlapCircleAll((Vector2)pos, 0, mask).Length == 0) {
				freePositions.Add(pos);
			}
		}

		return freePositions;
	}

	public Utils.SuddenDeathType GetSuddenDeathType() {
		if (isStatic) {
			return Utils.SuddenDeathType.StaticWater;
		} else {
			return Utils.SuddenDeathType.Water;
		}
	}
}
