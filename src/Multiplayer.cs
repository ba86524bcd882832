using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// The networked player, one per connection. The local one sends its cars, helmets and levels once
/// and its drive and jump input whenever they change; the server keeps them here for the cars it
/// runs. The server's round, score and pause events reach the client through the RPCs, and the
/// client's leaving and pausing reach the server through the commands. An RPC is for the client
/// only: the host has already done what it tells.
/// </summary>
public class Multiplayer : NetworkBehaviour
{
	public delegate void CountdownTickHandler(int timeLeft);
	public static event CountdownTickHandler CountdownTickFromServer;

	public delegate void TogglePauseHandler(bool toggle);
	public static event TogglePauseHandler ServerToggledPause;

	public delegate void OpponentReadyHandler();
	public static event OpponentReadyHandler OpponentReady;

	// In the server's (unmirrored) world: the client negates its own input before sending.
	[SyncVar]
	public float input;
	[SyncVar]
	public float jump;
	[SyncVar]
	public bool isInitialized;
	[SyncVar]
	public bool readyForCars;
	[SyncVar]
	public bool readyToPlay;

	public int[] availableCars;
	public int[] availableHelmets;
	public int[] availableLevels;

	void Start()
	{
		if (isLocalPlayer)
		{
			GameManager gman = SingletonBase<GameManager>.Instance;
			gman.multiplayerSettings.player = this;
			int[] cars = gman.PlayerData.openCarIds.ToArray();
			// The helmets offered are those that come with the player's cars.
			int[] helmets = cars.Select(id => gman.GetCar(id).defaultHelmet).Distinct().ToArray();
			int[] levels = gman.PlayerData.openLevelIds.Where(id => gman.GetLevel(id).allowedInMultiplayer).ToArray();
			CmdInitialize(cars, helmets, levels);
		}
		else if (!NetworkServer.active)
		{
			// On a client the other player is the host.
			MyNetworkManager.HostPlayer = this;
		}
	}

	void Update()
	{
		if (!isLocalPlayer || GameUI.P1HorizontalVirtualAxisName == null)
		{
			return;
		}
		// Each device drives its own car with the one-player buttons.
		float newInput = CrossPlatformInputManager.GetAxis(GameUI.P1HorizontalVirtualAxisName);
		float newJump = CrossPlatformInputManager.GetAxis(GameUI.P1VerticalVirtualAxisName);
		if (!NetworkServer.active)
		{
			// The client sees the arena mirrored, so its left is the server's right.
			newInput = -newInput;
		}
		if (newInput != input || newJump != jump)
		{
			CmdSetInput(newInput, newJump);
		}
	}

	#region Commands

	[Command]
	void CmdInitialize(int[] cars, int[] helmets, int[] levels)
	{
		availableCars = cars;
		availableHelmets = helmets;
		availableLevels = levels;
		isInitialized = true;
	}

	[Command]
	void CmdSetInput(float newInput, float newJump)
	{
		input = newInput;
		jump = newJump;
	}

	[Command]
	void CmdReadyForCars()
	{
		readyForCars = true;
	}

	[Command]
	void CmdOpponentLeft(bool gameOver)
	{
		MyNetworkManager.disconnectionInfo.error = gameOver ? MultiplayerErrors.OpponentLeft : MultiplayerErrors.OpponentLeftMidGame;
	}

	[Command]
	void CmdOpponentToggledPause(bool toggle)
	{
		if (ServerToggledPause != null)
		{
			ServerToggledPause(toggle);
		}
	}

	public void CallCmdOpponentLeft(bool gameOver)
	{
		CmdOpponentLeft(gameOver);
	}

	public void CallCmdOpponentToggledPause(bool toggle)
	{
		CmdOpponentToggledPause(toggle);
	}

	#endregion
	#region Client RPCs

	[ClientRpc]
	void RpcOpponentLeft(bool gameOver)
	{
		if (isServer)
		{
			return;
		}
		MyNetworkManager.disconnectionInfo.error = gameOver ? MultiplayerErrors.OpponentLeft : MultiplayerErrors.OpponentLeftMidGame;
	}

	[ClientRpc]
	void RpcTogglePause(bool toggle)
	{
		if (isServer)
		{
			return;
		}
		if (ServerToggledPause != null)
		{
			ServerToggledPause(toggle);
		}
	}

	[ClientRpc]
	void RpcServerCountdownTick(int timeLeft)
	{
		if (isServer)
		{
			return;
		}
		if (CountdownTickFromServer != null)
		{
			CountdownTickFromServer(timeLeft);
		}
	}

	[ClientRpc]
	void RpcActivateSuddenDeah(int[] types)
	{
		if (isServer)
		{
			return;
		}
		Arena arena = FindObjectOfType<Arena>();
		foreach (int type in types)
		{
			arena.ActivateSuddenDeath((Utils.SuddenDeathType)type);
		}
	}

	[ClientRpc]
	void RpcFootballGoalScored(int player)
	{
		if (isServer)
		{
			return;
		}
		FindObjectOfType<MultiplayerFootballScene>().GoalScored(player);
	}

	[ClientRpc]
	void RpcHelmetHit(int player, Vector3 position)
	{
		if (isServer)
		{
			return;
		}
		foreach (CarBehavior car in FindObjectsOfType<CarBehavior>())
		{
			if (car.GetPlayer() == player && car.Helmet != null)
			{
				// The helmet is put where the server saw it hit, so the effect shows there.
				car.Helmet.transform.position = position;
				FindObjectOfType<MultiplayerScene>().ClientHelmetHit(player, false, car.Helmet.gameObject);
				return;
			}
		}
	}

	/// <summary>
	/// Sets up the client's round as the server chose it, then tells the server the client is
	/// ready for the cars. isRetry is not needed here: the client's round starts the same way.
	/// </summary>
	[ClientRpc]
	void RpcPrepareClientForRound(int mapId, bool levelMirrored, int car1, int car2, int helmet1, int helmet2, bool isRetry)
	{
		if (isServer)
		{
			return;
		}
		GameManager.MatchSettings settings = SingletonBase<GameManager>.Instance.matchSettings;
		settings.level = mapId;
		settings.p1Car = car1;
		settings.p2Car = car2;
		settings.p1Helmet = helmet1;
		settings.p2Helmet = helmet2;

		MultiplayerFootballScene footballScene = FindObjectOfType<MultiplayerFootballScene>();
		if (footballScene != null)
		{
			footballScene.LevelMirrored = levelMirrored;
			footballScene.ClientLoadNewLevel();
		}
		else
		{
			MultiplayerScene scene = FindObjectOfType<MultiplayerScene>();
			scene.LevelMirrored = levelMirrored;
			scene.ClientLoadNewLevel();
		}
		CmdReadyForCars();
	}

	public void CallRpcOpponentLeft(bool gameOver)
	{
		RpcOpponentLeft(gameOver);
	}

	public void CallRpcTogglePause(bool toggle)
	{
		RpcTogglePause(toggle);
	}

	public void CallRpcServerCountdownTick(int timeLeft)
	{
		RpcServerCountdownTick(timeLeft);
	}

	public void CallRpcActivateSuddenDeah(int[] types)
	{
		RpcActivateSuddenDeah(types);
	}

	public void CallRpcFootballGoalScored(int player)
	{
		RpcFootballGoalScored(player);
	}

	public void CallRpcHelmetHit(int player, Vector3 position)
	{
		RpcHelmetHit(player, position);
	}

	public void CallRpcPrepareClientForRound(int mapId, bool levelMirrored, int car1, int car2, int helmet1, int helmet2, bool isRetry)
	{
		RpcPrepareClientForRound(mapId, levelMirrored, car1, car2, helmet1, helmet2, isRetry);
	}

	#endregion
}
