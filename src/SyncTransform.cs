/*
 * Keeps the 2D rigidbodies of a networked object in step between server and clients over Unity's
 * legacy networking. Start gathers the Rigidbody2D objects of the hierarchy into children, and
 * that list's order indexes all the per-body arrays. On the server, Update sends the position, z
 * rotation and linear velocity of every body by ClientRpc once per transmitInterval. Clients store
 * each packet as the destination and their current pose as the start, then interpolate between
 * them each frame in LerpPosition. Client bodies are frozen, so only these updates move them.
 */
using System.Collections.Generic;
using UnityEngine.Networking;
using UnityEngine;

[NetworkSettings(channel = 2)]
public class SyncTransform : NetworkBehaviour {
	public int              playerNumber;
	[SyncVar]
	public float            originalRotation;
	/// <summary>
	/// Setter of the SyncVar originalRotation, named as the engine's network code generator names it.
	/// </summary>
	public float NetworkoriginalRotation { get { return originalRotation; } set { originalRotation = value; } }
	public bool             isServer;
	public float            networkFrameDone;
	public bool             useAdvancedSynchronization;
	public float            transmitInterval = 0.1f;
	/// <summary>
	/// Pose of each body when the last packet arrived, indexed like children.
	/// </summary>
	protected TransformInfo[] startTransforms;
	/// <summary>
	/// Pose from the last packet; its velocity drives extrapolation once a full interval has
	/// passed.
	/// </summary>
	protected TransformInfo[] destinationTransforms;
	/// <summary>
	/// Set when a frame is more than two intervals late, so the next timely frame jumps straight to
	/// the destination.
	/// </summary>
	protected bool snap;

	protected List<GameObject> children = new List<GameObject>();
	
	/// <summary>
	/// Real time after which the server may send its next packet.
	/// </summary>
	protected float nextTransmitTime;
	
	/// <summary>
	/// Real time the last packet was applied; LerpPosition measures progress from it.
	/// </summary>
	protected float lastUpdateTime;
	
	protected MyNetworkManager networkManager;
	protected bool syncAngularVelocities;
	protected float lastPacket;
	
	public struct TransformInfo {
		public Vector2 position;
		public Vector3 velocity;
		public float rotation;
		public float angularVelocity;
	}

	public class MySyncList : SyncListStruct<TransformInfo> {
		public override void SerializeItem(NetworkWriter writer, TransformInfo item) {
			writer.Write(item.position);
			writer.Write(item.velocity);
			writer.Write(item.rotation);
			writer.Write(item.angularVelocity);
		}

		public override TransformInfo DeserializeItem(NetworkReader reader) {
			return new TransformInfo() {
				position = reader.ReadVector2(),
				velocity = reader.ReadVector3(),
				rotation = reader.ReadSingle(),
				angularVelocity = reader.ReadSingle()
			};
		}
	}
	
	#region Start & Stop Callbacks
		
	protected virtual void Awake() {
		// Without an active client, both this component and the NetworkIdentity are disabled, so
		// neither Update nor any network work runs.
		if (!NetworkClient.active) {
			enabled = false;
			GetComponent<NetworkIdentity>().enabled = false;
		}
	}

	#endregion
	#region MonoBehaviour Callbacks
	
	protected virtual void Start() {
		networkManager = (MyNetworkManager) NetworkManager.singleton;
		
		isServer = NetworkServer.active;
		
		AddRigidbodiesToObserve(gameObject);

		int id = 0;
		// Both arrays match the body count and are seeded with the current pose, so start and
		// destination agree until the first packet.
		startTransforms = new TransformInfo[children.Count];
		destinationTransforms = new TransformInfo[children.Count];
		foreach(GameObject child in children) {
			startTransforms[id].position.x = child.transform.position.x;
			startTransforms[id].position.y = child.transform.position.y;
			startTransforms[id].rotation = child.transform.rotation.eulerAngles.z;

			destinationTransforms[id].position.x = child.transform.position.x;
			destinationTransforms[id].position.y = child.transform.position.y;
			destinationTransforms[id].rotation = child.transform.rotation.eulerAngles.z;
			id++;
		}
	}
	
	/// <summary>
	/// Depth-first walk; a child with its own NetworkIdentity is skipped together with its whole
	/// subtree.
	/// </summary>
	private void AddRigidbodiesToObserve(GameObject observable) {
		AddRigidbodyToObserve(observable);
		foreach(Transform child in observable.transform) {
			if(child.GetComponent<NetworkIdentity>() == null) {
				AddRigidbodiesToObserve(child.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Only objects with a Rigidbody2D are added. On clients the body is frozen on all axes and set
	/// to the synced originalRotation, leaving its movement to the received packets.
	/// </summary>
	private void AddRigidbodyToObserve(GameObject observable) {
		Rigidbody2D targetRigidbody = observable.GetComponent<Rigidbody2D>();
		if(targetRigidbody != null) {
			children.Add(targetRigidbody.gameObject);
			if(!isServer) {
				targetRigidbody.constraints = RigidbodyConstraints2D.FreezeAll;
				observable.gameObject.transform.rotation = Quaternion.Euler(0, 0, originalRotation);
			}
		}
	}
	
    protected virtual void LerpPosition() {
		// Fraction of the send interval elapsed since the last packet: with an interval of 0.1 s,
		// 0.05 s gives 0.5, halfway from start to destination.
		networkFrameDone =  (Time.realtimeSinceStartup - lastUpdateTime) / transmitInterval;
			
		// Past two intervals the data counts as stale: bodies stay put, then snap on the next
		// timely frame.
		bool outlier = networkFrameDone > 2;
	
		for(int i = 0; i < children.Count; i++) {
			GameObject child = children[i];

			Vector2 startPos = startTransforms[i].position;
			Vector2 destPos = destinationTransforms[i].position;
			
			float startRot = startTransforms[i].rotation;
			float destRot = destinationTransforms[i].rotation;
			
			Vector3 velocity = destinationTransforms[i].velocity;
		
			if(outlier) {
				snap = true;
			} else {
				if(snap) {
					child.transform.position = destPos;
					child.transform.rotation = Quaternion.Euler(0, 0, destRot);
					snap = false;
				} else {
					if(networkFrameDone > 1) {// we don't know next packet yet, so use velocity for lack of prediction
							children[i].transform.position = children[i].transform.position + (velocity * Time.deltaTime);
					} else {
						children[i].transform.position = Vector2.Lerp(startPos, destPos, networkFrameDone);
					}
					// Unclamped slerp, so past 1 the rotation keeps turning beyond the destination
					// at the same rate.
					child.transform.rotation = Quaternion.SlerpUnclamped(Quaternion.Euler(0, 0, startRot), Quaternion.Euler(0, 0, destRot), networkFrameDone);
				}
			}
		}
	}

	#endregion

	private void Update() {
		// The server only sends and clients only interpolate.
		if(isServer) {
			TransmitPosition();
		} else {
			LerpPosition();
        }
	}

    #region Network Messages
	
    [ClientRpc]
	protected void RpcProvidePositionToClient(float[] positionsX, float[] positionsY, float[] rotations, float[] velocitiesX, float[] velocitiesY) {
	SetTransforms(positionsX, positionsY, rotations, velocitiesX, velocitiesY);
	}
	
	[ClientRpc]
	protected void RpcProvideDetailedPositionToClient(float[] positionsX, float[] positionsY, float[] rotations, float[] velocitiesX, float[] velocitiesY, float[] angularVelocities) {
	SetTransforms(positionsX, positionsY, rotations, velocitiesX, velocitiesY);
    }
	
	/// <summary>
	/// Each packet restarts interpolation: the pose drawn now becomes the start, the packet becomes
	/// the destination, and lastUpdateTime resets progress to 0. Values are read by the same index
	/// as children, so both sides must gather bodies in the same order.
	/// </summary>
	protected virtual void SetTransforms(float[] positionsX, float[] positionsY, float[] rotations, float[] velocitiesX, float[] velocitiesY) {
		if(!isServer) {
			if (children.Count == 0)
				return;
			for(int i = 0; i < children.Count; i++) {
				startTransforms[i].position.x = children[i].transform.position.x;
				startTransforms[i].position.y = children[i].transform.position.y;
				startTransforms[i].rotation = children[i].transform.rotation.eulerAngles.z;
				destinationTransforms[i].position.x = positionsX[i];
				destinationTransforms[i].position.y = positionsY[i];
				destinationTransforms[i].rotation = rotations[i];
				destinationTransforms[i].velocity.x = velocitiesX[i];
				destinationTransforms[i].velocity.y = velocitiesY[i];
			}
			lastUpdateTime = Time.realtimeSinceStartup;
		}
	}

	#endregion
	
	#region Server

	[ServerAttribute]
	private void TransmitPosition() {
		float timeStamp = Time.realtimeSinceStartup;
		if(timeStamp > nextTransmitTime) {

			float[] posXs = new float[children.Count];
			float[] posYs = new float[children.Count];
			float[] rotations = new float[children.Count];
			float[] velocitiesX = new float[children.Count];
			float[] velocitiesY = new float[children.Count];

			for(int i = 0; i < children.Count; i ++) {
				posXs[i] = children[i].transform.position.x;
				posYs[i] = children[i].transform.position.y;
				rotations[i] = children[i].transform.rotation.eulerAngles.z;
				velocitiesX[i] = children[i].GetComponent<Rigidbody2D>().velocity.x;
				velocitiesY[i] = children[i].GetComponent<Rigidbody2D>().velocity.y;
			}
			RpcProvidePositionToClient(posXs, posYs, rotations, velocitiesX, velocitiesY);
			
			// Counted from this send, so a late frame shifts the schedule rather than catching up.
			nextTransmitTime = timeStamp + transmitInterval;
		}
	}

	#endregion
}
