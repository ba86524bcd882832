/*
 * Compares the cost of creating amount objects by instantiating a prefab (J key) or by building
 * empty GameObjects and adding a component (K key). It logs the real elapsed time and shows it in
 * a Text. Both paths store their objects in one list, which ClearScene empties and destroys.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameobjectTest : MonoBehaviour
{
	public int amount = 1000;
	public GameObject prefab;
	public Text timeText;

	List<GameObject> objects;

	void Awake()
	{
		objects = new List<GameObject>();
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.J))
		{
			CreatePrefabs();
		}
		if(Input.GetKeyDown(KeyCode.K))
		{
			CreateGameObjects();
		}
	}
	public void CreatePrefabs()
	{
		// Real time ignores the time scale, and the whole loop runs inside one frame, so the
		// difference covers creation only.
		float startTime = Time.realtimeSinceStartup;
		Debug.Log("Creating prefabs at "+startTime);
		for(int i=0;i<amount;i++)
		{
			GameObject go = (GameObject) Instantiate(prefab, new Vector3(100, 100, 0), Quaternion.identity);
			objects.Add(go);
		}
		float endTime = Time.realtimeSinceStartup;
		float elapsedTime = endTime - startTime;

		Debug.Log("Finished creating prefabs at "+endTime);
		Debug.Log("prefabs time: "+elapsedTime);
		timeText.text = "elapsed time: "+ elapsedTime; 
	}

	public void CreateGameObjects()
	{
		float startTime = Time.realtimeSinceStartup;
		Debug.Log("Creating prefabs at "+startTime);
		for(int i=0;i<amount;i++)
		{
			var go = new GameObject();
			go.transform.position = new Vector3(100, 100, 0);
			go.AddComponent<GameObjectComponentToAdd>();
			objects.Add(go);
		}
		float endTime = Time.realtimeSinceStartup;
		float elapsedTime = endTime - startTime;

		Debug.Log("Finished creating prefabs at "+endTime);
		Debug.Log("gameobjects time: "+elapsedTime);
		timeText.text = "elapsed time: "+ elapsedTime; 
	}

	public void ClearScene()
	{
		// Snapshots and clears the list first, so the list is empty before the destroy calls run.
		GameObject[] currentObjects = objects.ToArray();
		objects.Clear();
		for(int i=0;i<currentObjects.Length;i++)
		{
			Destroy(currentObjects[i]);
		}
	}
}
