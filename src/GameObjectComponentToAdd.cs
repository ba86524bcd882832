/*
 * Carries no logic; GameobjectTest attaches it to each GameObject that it builds from scratch.
 */
using UnityEngine;

public class GameObjectComponentToAdd : MonoBehaviour
{
	void Start ()
	{
		
	}

	void Update ()
	{
		
	}
}
