/*
 * UNet lobby player that survives scene loads and, on the local client only, sends its ready
 * message at Start; serialization adds nothing and defers entirely to NetworkLobbyPlayer.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// holds lobby related info for player
/// </summary>
public class LobbyPlayer : NetworkLobbyPlayer
{
	void Awake()
	{
		DontDestroyOnLoad(transform.gameObject);
	}

	void Start()
	{
		if (this.isLocalPlayer)
		{
			this.SendReadyToBeginMessage();
		}
	}

	void UNetVersion()
	{
		
	}


	public override bool OnSerialize(NetworkWriter writer, bool forceAll)
	{
		bool result = false;
		result |= base.OnSerialize(writer, forceAll);
		return result;
	}

	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
		base.OnDeserialize(reader, initialState);
	}
}
