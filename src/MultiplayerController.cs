using UnityEngine;

/// <summary>
/// Input of a networked player's car, as the server runs it: the drive and jump values that player
/// last sent (see Multiplayer), whether the player is on this device or the other.
/// </summary>
public class MultiplayerController : ICarController
{
	private Multiplayer _multiplayer;

	public MultiplayerController(Multiplayer multiplayer)
	{
		_multiplayer = multiplayer;
	}

	public int GetMinAIDifficulty()
	{
		return 0;
	}

	public float GetControl()
	{
		return _multiplayer.input;
	}

	public float GetJump(GameUI ui)
	{
		return _multiplayer.jump;
	}

	public void Destroy()
	{
	}
}
