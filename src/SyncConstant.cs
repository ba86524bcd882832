/*
 * The server sends the observable's z rotation to clients every 0.1 real seconds over network
 * channel 2, and clients that are not also the server apply it as a z-only rotation.
 */
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(channel = 2)]
public class SyncConstant : NetworkBehaviour {

	public GameObject observable;
	private float syncInterval = 0.1f;
	private float nextTransmitTime;
	private float networkRotation;

	void Update() {
		if (NetworkServer.active) {
			TransmitData();
		}

	}

	[Server]
	private void TransmitData() {
		float time = Time.realtimeSinceStartup;

		// Real time keeps the send rate unaffected by time-scale changes.
		if (time > nextTransmitTime) {
			nextTransmitTime = time + syncInterval;
			RpcTransmitData(observable.transform.eulerAngles.z);
			Debug.Log("Sending rotation:" + observable.transform.eulerAngles.z + " at:" + time);
		}
	}

	[ClientRpc]
	private void RpcTransmitData(float rotation) {
		if (!NetworkServer.active && observable != null) {
			observable.transform.rotation = Quaternion.Euler(0, 0, rotation);
			Debug.Log("receiving rotation:" + observable.transform.rotation.z + " at:" + Time.realtimeSinceStartup);
		}
	}
}
