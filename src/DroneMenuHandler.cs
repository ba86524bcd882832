/*
 * Spawns one drone per type on demand and moves it between screen slots read from layout objects.
 * Init runs from Start or the first GetDroneObject, builds one DroneLayout per layout object and
 * selects the first. EnterMenuItem places a drone just off screen on its hideDirection side,
 * records it in a slot and starts its flight in. HideMenuItem clears its slots and flies it back
 * out. Drones read PositionVector, OffsetVector and MoveSpeedMultiplier from this handler while
 * moving.
 */
using System.Collections.Generic;
using UnityEngine;

public class DroneMenuHandler : MonoBehaviour {

	public enum DroneType {Replay, Casino, Tutorial, RewardNormal, RewardBig, SpecialOffer,
		LeagueStatus, LeagueNextRankReached, LeagueChest, LeagueStarLost, None};


	/// <summary>
	/// Manually set the drone positions to match the canvas in each scene.
	/// </summary>
	public GameObject[] layouts;

	 //Rewarddrone prefabs
	public GameObject prefabReplayDrone;
	public GameObject prefabCasinoDrone;
	public GameObject prefabTutorialDrone;
	public GameObject prefabRewardNormalDrone;
	public GameObject prefabRewardBigDrone;
	public GameObject prefabSpecialOfferDrone;

	public GameObject prefabLeagueStatusDrone;
	public GameObject prefabLeagueNextRankReachedDrone;
	public GameObject prefabLeagueChest;
	public GameObject prefabLeagueLostStar;


	/// <summary>
	/// The drones that are currently spawned, one per type.
	/// </summary>
	private GameObject[] _drones;

	/// <summary>
	/// Makes Init run once, whichever of Start and GetDroneObject comes first.
	/// </summary>
	private bool init = false;


	/// <summary>
	/// Set to 3 in Init. Each drone multiplies its frame time by it, and it scales what the move
	/// methods return.
	/// </summary>
	public float MoveSpeedMultiplier {
		get;
		set;
	}

	public bool DynamicLayout {
		get;
		set;
	}

	/// <summary>
	/// The positions available to drones in the handlers canvas.
	/// </summary>
	public DroneLayout Layout {
		get;
		set;
	}


	/// <summary>
	/// Size of the off-screen offset: 400 sideways or 300 vertically.
	/// </summary>
	private Vector2 _windowSize = new Vector2(400, 300);

	private List<DroneLayout> _layouts = new List<DroneLayout>();

	
	/// <summary>
	/// Gets the spawned drone of the requested type.
	/// </summary>
	/// <returns>The drone object.</returns>
	/// <param name="type">Type.</param>
	public GameObject GetDroneObject( DroneType type ) {
		
		if (!init) {
			Init();
		}
		
		// Each type is instantiated once and then reused from _drones, indexed by enum value.
		if (_drones[(int)type] == null) {
			_drones[(int)type] = InstantiateDrone( type );
		}

		// Reward drones refresh their coin texts on every request, not only when created.
		if (type == DroneType.RewardNormal || type == DroneType.RewardBig) {
			_drones[(int)type].GetComponent<DroneReward>().UpdateCoinTexts();
		}

		return _drones[(int)type];
	}
	
	
	public void SetLayoutIndex(int index)
	{
		// The index follows the order of the layouts array. Slot contents stay with each layout.
		Layout = _layouts[index];
	}


	/// <summary>
	/// Load all points available to the drones in a layout.
	/// </summary>
	private void Init() {
		
		if (!init) {
			init = true;
			MoveSpeedMultiplier = 3f;
			DynamicLayout = false;

			// One cell per enum name, None included.
			_drones = new GameObject[System.Enum.GetNames(typeof(DroneType)).Length];

			//Getting the layout positions from the prefab based layout

			int i = 0;
			foreach (GameObject layoutObject in layouts) {

				DroneLayout layout = new DroneLayout();
				layout.positionAmount = layoutObject.transform.childCount;
				layout.positions = new Vector2[layoutObject.transform.childCount];
				layout.items = new DroneMenuItem[layoutObject.transform.childCount];

				int childAmount = 0;
				foreach (Transform child in layoutObject.transform) {
					// Slots take the world positions of the layout's children in child order, and
					// every slot starts empty.
					layout.positions[childAmount] = child.GetComponent<RectTransform>().position;
					childAmount++;
				}

				_layouts.Add(layout);

				i++;

			}

			SetLayoutIndex(0);

		}
	}

	private GameObject InstantiateDrone(DroneType type)
	{
		GameObject go = null;
		
		// None has no case, so go stays null and null is returned.
		switch (type)
		{
		case DroneType.Replay :
			
			go = Instantiate(prefabReplayDrone);
			break;
		case DroneType.Casino :

			go = Instantiate(prefabCasinoDrone);
			break;
		case DroneType.Tutorial :

			go = Instantiate(prefabTutorialDrone);
			break;
		case DroneType.RewardNormal :

			go = Instantiate(prefabRewardNormalDrone);
			break;

		case DroneType.RewardBig:

			go = Instantiate(prefabRewardBigDrone);
		break;

		case DroneType.SpecialOffer:

			go = Instantiate(prefabSpecialOfferDrone);
		break;

		case DroneType.LeagueStatus:

			go = Instantiate(prefabLeagueStatusDrone);
		break;

		case DroneType.LeagueNextRankReached:

			go = Instantiate(prefabLeagueNextRankReachedDrone);
		break;
	
		case DroneType.LeagueChest:

			go = Instantiate(prefabLeagueChest);
		break;

		case DroneType.LeagueStarLost:

			go = Instantiate(prefabLeagueLostStar);
		break;
		}
		
		if (go == null) {

			return null;

		} else {
			
			// New drones are parented to this handler and given it as their Handler before any
			// flight reads it.
			go.transform.parent = this.transform;
			DroneMenuItem droneItem = (DroneMenuItem)go.GetComponent (typeof(DroneMenuItem));
			
			droneItem.SetHandler (this);
			
			return go;
		}
	}
	
	public GameObject EnterMenuItem(DroneType item, int position) {

		GameObject go = GetDroneObject (item);

		EnterMenuItem ((go != null ? go.GetComponent<DroneMenuItem>() : null), position);
		return go;
	}

	public void EnterMenuItem(DroneMenuItem item, int position) {


		// A drone hiding Up starts 300 above its slot and flies down to it.
		item.gameObject.transform.position = PositionVector(position) + OffsetVector(item);


		// Overwrites whatever drone this slot held before.
		Layout.items[position] = item;

		item.MoveToPosition (position);
	}
	
	

	public Vector2 OffsetVector(DroneMenuItem item) {
		
		if (item.hideDirection == DroneMenuItem.Direction.Up) {
			return new Vector2(0, _windowSize.y);
		} else if (item.hideDirection == DroneMenuItem.Direction.Down) {
			return new Vector2(0, -_windowSize.y);
		} else if (item.hideDirection == DroneMenuItem.Direction.Left) {
			return new Vector2(-_windowSize.x, 0);
		} else if (item.hideDirection == DroneMenuItem.Direction.Right) {
			return new Vector2(_windowSize.x, 0);
		}

		return new Vector2();
	}

	public void HideMenuItem(DroneMenuItem item) {



		// Every slot is scanned, so an item recorded in several slots is cleared from each.
		for(int i = 0; i < Layout.items.Length; i++) {

			if (Layout.items[i] == item) {

				Layout.items[i] = null;

			}

		}


		item.MoveToHide();
	}

	public void HideMenuItem(int position) {

	}

	/// <summary>
	/// Each occupied slot of the current layout flies its drone out. The drone stays spawned and
	/// cached.
	/// </summary>
	public void HideAllMenuItems() {
		
		for(int i = 0; i < Layout.items.Length; i++) {

			if (Layout.items[i] != null) {

				HideMenuItem(Layout.items [i]);

			}
			
		}
	}

	public Vector2 PositionVector(int position) {

		// Reads the current layout, so the index must be below its slot count.
		return Layout.positions [position];

	}

	// Use this for initialization
	void Start () {
		Init();
	}

	
}
