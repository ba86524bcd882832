/*
 * Keeps a fixed number of child ChallengeItem objects active at once. Start hides every child,
 * then turns on SpawnAtOnce of them, either in order or at random. ItemCollected hides the
 * collected item, moves it to the visited list and turns on a replacement. It then calls every
 * registered listener. When the unvisited items run short, the visited ones are returned so the
 * cycle repeats.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemCollection : MonoBehaviour
{
	public int SpawnAtOnce = 1;

	public bool Randomize;

	private int spawned;

	private List<ItemCollection.ItemCollectedDelegate> listeners = new List<ItemCollection.ItemCollectedDelegate>();

	private List<ChallengeItem> unvisited;

	private List<ChallengeItem> visited;

	private bool started;

	private void Start()
	{
		this.started = true;
		// The default overload skips inactive objects, so only children active at Start join the
		// pool.
		ChallengeItem[] componentsInChildren = base.transform.GetComponentsInChildren<ChallengeItem>();
		foreach (ChallengeItem challengeItem in componentsInChildren)
		{
			challengeItem.gameObject.SetActive(false);
		}
		this.unvisited = new List<ChallengeItem>(componentsInChildren);
		this.visited = new List<ChallengeItem>();
		this.spawned = 0;
		for (int j = 0; j < this.SpawnAtOnce; j++)
		{
			if (this.Randomize)
			{
				// Collects the positions of unvisited items that are not yet active, so a random
				// pick never chooses one already shown.
				List<int> indexes = new List<int>();
				int num = 0;
				foreach (ChallengeItem challengeItem2 in this.unvisited)
				{
					if (!challengeItem2.gameObject.activeInHierarchy)
					{
						indexes.Add(num);
					}
					num++;
				}
				int idx = UnityEngine.Random.Range(0, indexes.Count);
				this.TurnOn(indexes[idx]);
			}
			else
			{
				this.TurnOn(this.spawned);
			}
			this.spawned++;
		}
	}

	private void TurnOn(int idx)
	{
		this.unvisited[idx].triggered = false;
		this.unvisited[idx].gameObject.SetActive(true);
	}

	public void ItemCollected(int id)
	{
		if (!this.started)
		{
			return;
		}
		ChallengeItem challengeItem = null;
		int num = 0;
		for (int i = 0; i < this.unvisited.Count; i++)
		{
			if (this.unvisited[i].id == id)
			{
				challengeItem = this.unvisited[i];
				break;
			}
			num++;
		}
		// num is the position of the matching item in unvisited.
		this.unvisited.RemoveAt(num);
		challengeItem.gameObject.SetActive(false);
		challengeItem.triggered = true;
		// Visited items are recycled before the collected item is added to visited, so it stays
		// out one extra round. Example: 5 items with SpawnAtOnce 2; after the third collection
		// unvisited falls to 2, and the first two collected items return.
		if (this.unvisited.Count <= this.SpawnAtOnce)
		{
			for (int j = 0; j < this.visited.Count; j++)
			{
				this.visited[j].triggered = false;
				this.visited[j].gameObject.SetActive(false);
				this.unvisited.Add(this.visited[j]);
			}
			this.visited.Clear();
		}
		this.visited.Add(challengeItem);
		// spawned counts active items, so one slot is now free. Example in order mode: with
		// [a,b,c,d] and a,b active, collecting a leaves [b,c,d] and spawned 1, so TurnOn(1)
		// activates c.
		this.spawned--;
		if (this.spawned < this.SpawnAtOnce)
		{
			for (int k = this.spawned; k < this.SpawnAtOnce; k++)
			{
				if (this.Randomize)
				{
					List<int> indexes = new List<int>();
					int num2 = 0;
					foreach (ChallengeItem challengeItem2 in this.unvisited)
					{
						if (!challengeItem2.gameObject.activeInHierarchy)
						{
							indexes.Add(num2);
						}
						num2++;
					}
					int idx = UnityEngine.Random.Range(0, indexes.Count);
					this.TurnOn(indexes[idx]);
				}
				else
				{
					this.TurnOn(this.spawned);
				}
				this.spawned++;
			}
		}
		foreach (ItemCollection.ItemCollectedDelegate itemCollectedDelegate in this.listeners)
		{
			itemCollectedDelegate();
		}
	}

	public void AddDelegate(ItemCollection.ItemCollectedDelegate del)
	{
		// Delegates compare equal by target and method, so registering the same handler twice has
		// no effect.
		if (!this.listeners.Contains(del))
		{
			this.listeners.Add(del);
		}
	}

	public delegate void ItemCollectedDelegate();
}
