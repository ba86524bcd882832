using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Input of a player on this device: the drive and jump buttons of the game screen, read from the
/// virtual axes it registers for that player (horizontal: -1 left, 1 right; vertical: 1 while jump
/// is held).
/// </summary>
public class HumanController : ICarController
{
	private int _player;

	public HumanController(int player)
	{
		_player = player;
	}

	public int GetMinAIDifficulty()
	{
		return 0;
	}

	public float GetControl()
	{
		return CrossPlatformInputManager.GetAxis(_player == 1 ? GameUI.P1HorizontalVirtualAxisName : GameUI.P2HorizontalVirtualAxisName);
	}

	public float GetJump(GameUI ui)
	{
		return CrossPlatformInputManager.GetAxis(_player == 1 ? GameUI.P1VerticalVirtualAxisName : GameUI.P2VerticalVirtualAxisName);
	}

	public void Destroy()
	{
	}
}
