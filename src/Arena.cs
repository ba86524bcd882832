/*
 * Sets up one arena level and runs its sudden deaths. Init reads the inspector delays, mirrors the
 * level and collects spawn points from child objects. Start turns the sudden death type list,
 * possibly replaced by the current mission's list, into components on the same GameObject, and
 * places a light. During a round a caller feeds a countdown into TryActivateSuddenDeath, which
 * starts each type once its own delay has passed and records it as active. RetractSuddenDeath,
 * StopSuddenDeath or ResetSuddenDeath clear that record. GetFreeSpawnPositions passes the spawn
 * list through every sudden death to drop blocked points.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;

public class Arena : MonoBehaviour {
	public SuddenDeathWater.WaterType suddenDeathWaterType;

    public bool overrideSuddenDeathTime;

	/// <summary>
	/// Inspector entry that adds an extra delay to one sudden death type; Init copies these entries
	/// into _suddenDeathDelays.
	/// </summary>
	[Serializable]
	public class SuddenDeathDelay {
		public Utils.SuddenDeathType suddenDeathType;
		public float delay;
	}

	public SuddenDeathDelay[] suddenDeathDelays;
	
	public Utils.SuddenDeathType[] suddenDeathTypes = new Utils.SuddenDeathType[1];		// which sudden death is available on this arena
	private List<Utils.SuddenDeathType> _activeSuddenDeaths = new List<Utils.SuddenDeathType>();	// which sudden death is currently active

	public Utils.LevelTheme theme;
    public Utils.LevelType type;
    public Utils.GroundType groundType;
    public Utils.LevelMirroringType mirroringType;
    public bool allowedInMultiplayer;
    public Utils.UnlockedBy unlockedBy;
    public Utils.LevelCameraPosition cameraPosition;
	public bool allowSpawningAbovePlayer;

	private Transform _spawn1;
	private Transform _spawn2;
	
	/// <summary>
	/// Extra delay per type, filled by Init; a type missing here starts as soon as the timer
	/// reaches zero.
	/// </summary>
	private Dictionary<Utils.SuddenDeathType, float> _suddenDeathDelays = new Dictionary<Utils.SuddenDeathType, float>();

	void Awake() {
	}
	
	/// <summary>
	/// Positions of every child whose name starts with Spawn, captured in Init after any rotation.
	/// </summary>
	private List<Vector3> _spawnPositions = new List<Vector3>();
	
	private Vector3 _lightSpawnPosition = new Vector3(0f, 0f, 0f);

	[SerializeField] public int id = -1;
	[SerializeField] public string nameKey = string.Empty;

	[SerializeField] public float minWaterHeight = Utils.GlobalConstants.DefaultMinWaterLevel;
	[SerializeField] public float maxWaterHeight = Utils.GlobalConstants.DefaultMaxWaterLevel;
	
	[SerializeField] public float suddenDeathTime = 10;

    [SerializeField] public bool allowedInKothMode = true;

    [SerializeField] public int aiMinDifficulty = 1;
    
    public GameObject lightPrefab;
    private GameObject lightObj;

    /// <summary>
    /// One component per entry of suddenDeathTypes, in the same order. It is null until Start, so
    /// retract, stop, reset and GetFreeSpawnPositions need Start to have run.
    /// </summary>
    private ISuddenDeath[] _suddenDeaths;

    private bool _suddenDeathAlarmPlayed = false;

    private BaseScene _baseScene;

    /// <summary>
    /// Expects a BaseScene in the scene and at most one entry per type in suddenDeathDelays,
    /// because Dictionary.Add throws on a repeated key. For the same reason a second Init call
    /// throws when the array is not empty.
    /// </summary>
    public void Init()
    {
        //set the suddendeath delays from the arrays passed in inspector
        foreach (var delay in suddenDeathDelays)
        {
            _suddenDeathDelays.Add(delay.suddenDeathType, delay.delay);
        }

        _baseScene = FindObjectOfType<BaseScene>();

        //if the level is mirrored, mirror the level
        if (_baseScene.LevelMirrored && mirroringType == Utils.LevelMirroringType.Rotate)
        {
            // Only offline games turn the geometry; with an active network client the spawns are
            // swapped further down instead.
            if (!NetworkClient.active)
            {
                MirrorLevelByRotation();
            }
        }

        //fill up spawn position list and save spawn1 and spawn2 transform
        foreach (Transform child in this.transform)
        {
            // Spawn1 and Spawn2 are kept as transforms for SpawnPositionP1 and P2, while other
            // Spawn-prefixed children only add a position. LightSpawn does not start with Spawn,
            // so it falls through to the last check.
            if (child.name.Equals("Spawn1"))
            {
                _spawn1 = child;
                _spawnPositions.Add(child.transform.position);
            }
            else if (child.name.Equals("Spawn2"))
            {
                _spawn2 = child;
                _spawnPositions.Add(child.transform.position);
            }
            else if (child.name.StartsWith("Spawn"))
            {
                _spawnPositions.Add(child.transform.position);
            }
            else if (child.name.StartsWith("LightSpawn"))
            {
                _lightSpawnPosition = child.position;
            }
        }

        //if level is mirrored but rotation has not been done, switch the spawns
        if (_baseScene.LevelMirrored && mirroringType == Utils.LevelMirroringType.Rotate && NetworkClient.active)
        {
            // Network case: the arena stays unturned and only the two player spawns trade places.
            // _spawnPositions was filled before this swap and keeps the old order, while
            // SpawnPositionP1 and P2 read the swapped transforms. This step needs both a Spawn1
            // and a Spawn2 child.
            var tmp = _spawn1.position;
            _spawn1.position = _spawn2.position;
            _spawn2.position = tmp;
        }
    }

    /// <summary>
    /// Reads the live transform, so it follows the swap done in Init; the empty private setter does
    /// nothing.
    /// </summary>
    public Vector3 SpawnPositionP1 {
		get { return _spawn1.transform.position; }
		private set { }
	}

	public Vector3 SpawnPositionP2
	{
		get { return _spawn2.transform.position; }
		private set { }
	}

    void Start() {
        Serializer.Mission mission = GameManager.Instance.currentMission;

        // An active mission with an override list replaces the inspector list entirely, sized to
        // the override's count.
        if (mission != null && mission.active && mission.roundSettingsOverride != null && mission.roundSettingsOverride.suddenDeathTypes != null)
        {
            suddenDeathTypes = new Utils.SuddenDeathType[mission.roundSettingsOverride.suddenDeathTypes.Count];

            int i = 0;
            Debug.Log("Mission is active, " + mission.roundSettingsOverride.suddenDeathTypes.Count + " sudden death types");
            foreach (var type in mission.roundSettingsOverride.suddenDeathTypes)
            {
                Debug.Log("Found sudden death type: " + type);
                // A string not listed here leaves its slot at the enum's default value while the
                // index still advances, so the array length always equals the override count.
                switch (type)
                {
                    case "water":
                        suddenDeathTypes[i] = Utils.SuddenDeathType.Water;
                        break;
                    case "staticwater":
                        suddenDeathTypes[i] = Utils.SuddenDeathType.StaticWater;
                        break;
                    case "asteroids":
                        suddenDeathTypes[i] = Utils.SuddenDeathType.Asteroids;
                        break;
                    case "spikes":
                        suddenDeathTypes[i] = Utils.SuddenDeathType.Spikes;
                        break;
                    case "volcano":
                        suddenDeathTypes[i] = Utils.SuddenDeathType.Volcano;
                        break;
                    case "cows":
                        suddenDeathTypes[i] = Utils.SuddenDeathType.Cows;
                        break;
                }
                i++;
            }
        }

        _suddenDeaths = new ISuddenDeath[suddenDeathTypes.Length];

        for (int i = 0; i < suddenDeathTypes.Length; i++)
        {
            Debug.Log("Add sudden death " + suddenDeathTypes[i]);
            _suddenDeaths[i] = AddSuddenDeath(suddenDeathTypes[i]);
        }

        //check if the device supports normal maps
        //instantiate the light game object
        //set the arena as its parent
        if (GameManager.Instance.DeviceCanHandleNormalMaps())
        {
            // Falls back to the Scene/SunLight resource when no prefab is set. The light is
            // parented so it moves and turns with the arena.
            if(lightPrefab != null)
                lightObj = Instantiate(lightPrefab, _lightSpawnPosition, Quaternion.identity);
            else
                lightObj = Instantiate(Resources.Load<GameObject>("Scene/SunLight"), _lightSpawnPosition, Quaternion.identity);
            lightObj.transform.parent = this.transform;
        }
    }

    public void MirrorLevelByRotation()
    {
        // A half turn of π about the up axis swaps the two sides of the level. The light, if it
        // already exists, has its z position negated to match.
        transform.RotateAround(Vector3.up, Mathf.PI);

        if (lightObj != null)
        {
            var pos = lightObj.transform.position;
            lightObj.transform.position = new Vector3(pos.x, pos.y, -pos.z);
        }
    }

    public Utils.LevelTheme GetLevelType()
    {
        return theme;
    }

    //activates suddendeath if delays are over
    //returns list of activated suddendeaths
    public List<Utils.SuddenDeathType> TryActivateSuddenDeath(float suddenDeathTimer)
    {
        // Returns just the types started in this call, in suddenDeathTypes order; types already
        // active are skipped, so each starts once until the active list is cleared.
        List<Utils.SuddenDeathType> ret = new List<global::Utils.SuddenDeathType>();
        foreach (var suddenDeathType in suddenDeathTypes)
        {
            if (_activeSuddenDeaths.Contains(suddenDeathType))
            {
                continue;
            }

            var remainingTime = suddenDeathTimer;
            // adjust timer value by custom sudden death delay
            if (_suddenDeathDelays.ContainsKey(suddenDeathType))
            {
                var delay = 0f;
                _suddenDeathDelays.TryGetValue(suddenDeathType, out delay);

                // Example: with suddenDeathTimer at -3 and a 5 second delay, remainingTime is 2
                // and the type waits; at -6 it is -1 and the type starts.
                remainingTime += delay;
            }
            
            if (remainingTime <= 0)
            {
                // only play sudden death alarm sound if not already played
                if (!_suddenDeathAlarmPlayed)
                {
                    // The alarm sounds at most once per Arena; none of the retract, stop or reset
                    // methods clear the flag.
                    AudioManager.Instance.FXPlayOneShot("alarm3", 0.5f);
                    _suddenDeathAlarmPlayed = true;
                }
                
                ActivateSuddenDeath(suddenDeathType);
                ret.Add(suddenDeathType);
            }
        }
        return ret;
    }

    // activates the first sudden death of the given type
    public void ActivateSuddenDeath(Utils.SuddenDeathType type)
    {
        // Before Start there are no components yet, so activation is ignored.
        if (_suddenDeaths == null)
        {
            return;
        }
        Debug.Log("Activate sudden death");
        foreach (var suddenDeath in _suddenDeaths)
        {
            // Only the first component of the type is invoked, and the type is marked active only
            // when one is found.
            if (suddenDeath.GetSuddenDeathType().Equals(type))
            {
                suddenDeath.Invoke();
                _activeSuddenDeaths.Add(type);
                break;
            }
        }
    }

    // retracts all sudden deaths
    public void RetractSuddenDeath(bool fastRetract)
    {
        foreach (var suddenDeath in _suddenDeaths)
        {
            suddenDeath.Retract(fastRetract);
        }
        // Clearing the active list lets TryActivateSuddenDeath start every type again on a later
        // call.
        _activeSuddenDeaths.Clear();
    }

    /* Stops all sudden deaths, to not trigger again
     */
    public void StopSuddenDeath()
    {
        foreach (var activeSuddenDeath in _suddenDeaths)
        {
            activeSuddenDeath.Stop();
        }

        _activeSuddenDeaths.Clear();
    }

    public void ResetSuddenDeath()
    {
        foreach (var activeSuddenDeath in _suddenDeaths)
        {
            activeSuddenDeath.Reset();
        }

        _activeSuddenDeaths.Clear();
    }

    // returns the spawn positions that no sudden death blocks
    public List<Vector3> GetFreeSpawnPositions()
    {
        // Works on a copy so the filters never change _spawnPositions. Each sudden death receives
        // the previous one's result, so a point survives only if no sudden death removes it.
        var freeSpawnPositions = new List<Vector3>(_spawnPositions);

        foreach (var suddenDeath in _suddenDeaths)
        {
            freeSpawnPositions = suddenDeath.GetFreeSpawnPositions(freeSpawnPositions);
        }
        return freeSpawnPositions;
    }
    
    private ISuddenDeath AddSuddenDeath(Utils.SuddenDeathType type)
    {
        // Every case adds a new component to the arena's own GameObject. StaticWater is a
        // SuddenDeathWater with isStatic set, and any unlisted type logs an error and falls back
        // to plain water.
        switch (type)
        {
            case Utils.SuddenDeathType.Water:
                return this.gameObject.AddComponent<SuddenDeathWater>();
            case Utils.SuddenDeathType.Asteroids:
                this.gameObject.AddComponent<SuddenDeathAsteroids>();
                return this.GetComponent<SuddenDeathAsteroids>();
            case Utils.SuddenDeathType.Spikes:
                this.gameObject.AddComponent<SuddenDeathSpikes>();
                return this.GetComponent<SuddenDeathSpikes>();
            case Utils.SuddenDeathType.StaticWater:
                var water = this.gameObject.AddComponent<SuddenDeathWater>();
                water.isStatic = true;
                return water;
            case Utils.SuddenDeathType.Volcano:
                this.gameObject.AddComponent<SuddenDeathVolcano>();
                return this.GetComponent<SuddenDeathVolcano>();
            case Utils.SuddenDeathType.Cows:
                this.gameObject.AddComponent<SuddenDeathCows>();
                return this.GetComponent<SuddenDeathCows>();
            default:
                Debug.LogError("Unsupported SuddenDeath Type: "+type);
                Debug.LogError("Adding water instead..");
                this.gameObject.AddComponent<SuddenDeathWater>();
                return this.GetComponent<SuddenDeathWater>();
        }
    }

    /// <summary>
    /// Hides decorative children for low memory. It assumes a ForegroundClouds child exists, and
    /// for the Icehockey theme also a SnowFlake child.
    /// </summary>
    public void LightWeight()
    {
        //disable foregroundcloud on low mem
        this.gameObject.transform.Find("ForegroundClouds").gameObject.SetActive(false);
        //disable snowflake too
        if(this.theme == Utils.LevelTheme.Icehockey)
        {
            this.gameObject.transform.Find("SnowFlake").gameObject.SetActive(false);
        }
    }
}
