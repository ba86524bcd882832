/*
 * Smooths networked transforms on clients by buffering received snapshots and rendering them
 * interpolationStep (0.1 s) in the past. SetTransforms turns each received set of per-child arrays
 * into a snapshot stamped with local receive time and queues it. LerpPosition advances a
 * previous/current/next window through the queue and lerps each child between current and next, or
 * briefly extrapolates by velocity when the queue runs dry. Channel 2 is declared both in the
 * attribute and in GetNetworkChannel.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

[NetworkSettings (channel = 2)]
public class AdvancedSyncTransform : SyncTransform 
{
		/// <summary>
		/// One received state: transforms are indexed like children, and time is when the client
		/// received it.
		/// </summary>
		public struct Snapshot
		{
			public TransformInfo[] transforms;
			public float time;

			public Snapshot (TransformInfo[] transforms, float time)
			{
				this.transforms = transforms;
				this.time = time;
			}
		}


		float interpolationStep;
		Snapshot previousSnapshot;
		Snapshot currentSnapshot;
		Snapshot nextSnapshot;

		Queue<Snapshot> snapshots = new Queue<Snapshot>();
		bool extrapolate;

		/// <summary>
		/// These values are assigned before base.Awake runs.
		/// </summary>
		protected override void Awake () 
		{
			interpolationStep = 0.1f;
			transmitInterval = 0.05f;
            syncAngularVelocities = false;
			base.Awake ();
		}


		protected override void Start () 
		{
			base.Start ();

			// All three snapshots start from the initial transforms with the same timestamp.
			previousSnapshot = new Snapshot(startTransforms, Time.realtimeSinceStartup);
			currentSnapshot = new Snapshot(startTransforms, Time.realtimeSinceStartup);
			nextSnapshot = new Snapshot(startTransforms, Time.realtimeSinceStartup);
		}

		/// <summary>
		/// Velocity of the first child in the newest dequeued snapshot.
		/// </summary>
		public Vector3 GetVelocity()
		{
			return nextSnapshot.transforms [0].velocity;
		}


		protected override void LerpPosition()
		{
			bool hack = false;
			float currentTime = Time.realtimeSinceStartup;
			// Render time trails the clock by 0.1 s, so that with packets sent every 0.05 s a
			// snapshot newer than the render time can already be queued.
			float interpolationTime = currentTime - interpolationStep;

			float extrapolatedTime = 0;
			while (nextSnapshot.time < interpolationTime) //nextSnapshot is too old
			{
				if (snapshots.Count > 0) //we have younger snapshots, we are up to date
				{
					extrapolate = false;
					previousSnapshot.time = currentSnapshot.time;
					previousSnapshot.transforms = currentSnapshot.transforms;

					currentSnapshot.time = nextSnapshot.time;
					currentSnapshot.transforms = nextSnapshot.transforms;

					nextSnapshot = snapshots.Dequeue ();
				}
				else
				{
					// When the queue is empty and the render time is more than 0.1 s past the
					// newest snapshot, children are left untouched this frame; otherwise they
					// extrapolate.
					extrapolatedTime = interpolationTime - nextSnapshot.time;

					if (extrapolatedTime > 0.1f)
					{
						hack = true; //not going to interpolate. same as extrapolate(0)
					}
					else if (extrapolatedTime > 1f)
					{
						networkManager.NetworkProblemsDetected = true;
					}
					else
					{
						extrapolate = true;
					}

					break;
				}
			}

			//move according to travelled space between those snapshots.
			float snapDuration = nextSnapshot.time - currentSnapshot.time;
			float currentTimeInSnapDuration = interpolationTime - currentSnapshot.time;
			// Example: current at 10.00 s, next at 10.05 s and render time 10.02 s give i = 0.4.
			// Vector2.Lerp and Quaternion.Slerp clamp i to the range 0 to 1.
			float i = currentTimeInSnapDuration / snapDuration;

			for (int j = 0; j < children.Count; j++)
			{
				var child = children [j];

				Vector2 startPosition = currentSnapshot.transforms [j].position;
				Vector2 endPosition = nextSnapshot.transforms [j].position;

				float startRotation = currentSnapshot.transforms [j].rotation;
				float endRotation = nextSnapshot.transforms [j].rotation;

				if (hack)
				{
					continue;
				}

				if (extrapolate)
				{
					
					// Moves each child from where it is by the last known velocity each frame; the
					// extrapolate flag stays set until a new snapshot is dequeued.
					children [j].transform.position = children [j].transform.position + nextSnapshot.transforms [j].velocity * Time.deltaTime;
				}
				else
				{
					children [j].transform.position = Vector2.Lerp (startPosition, endPosition, i);
				}
				// Rotation is still interpolated while extrapolating, and it holds at endRotation
				// once i passes 1.
				child.transform.rotation =  Quaternion.Slerp (Quaternion.Euler (0, 0, startRotation), Quaternion.Euler (0, 0, endRotation), i);
			}
		}


		protected override void SetTransforms (float[] positionsX, float[] positionsY, float[] rotations, float[] velocitiesX, float[] velocitiesY)
		{
			// Only clients buffer snapshots. Each input array must hold at least children.Count
			// entries, matched by child index.
			if (!isServer)
			{
				if (children.Count == 0)
					return;

				// Add snapshot.
				Snapshot newSnapShot;
				newSnapShot = new Snapshot();
				newSnapShot.transforms = new TransformInfo[children.Count];

				for (int i = 0; i < children.Count; i++)
				{
					newSnapShot.transforms [i].position.x = positionsX [i];
					newSnapShot.transforms [i].position.y = positionsY [i];
					newSnapShot.transforms [i].rotation = rotations [i];
					newSnapShot.transforms [i].velocity.x = velocitiesX [i];
					newSnapShot.transforms [i].velocity.y = velocitiesY [i];
				}
				newSnapShot.time = Time.realtimeSinceStartup; // Time when the client received the packet.
				snapshots.Enqueue (newSnapShot);
			}
		}

	void UNetVersion(){}
	public override int GetNetworkChannel()
	{
		return 2; // override to take less traffic.
	}
	public override bool OnSerialize(NetworkWriter writer, bool forceAll)
	{
		bool dirty = base.OnSerialize(writer, forceAll);
		return dirty;
	}
	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
		base.OnDeserialize(reader, initialState);
	}
}
