/*
 * Starts a replay through the BaseScene on the scene manager object.
 */
using UnityEngine;

public class DroneReplay : MonoBehaviour
{
	public void WatchReplay()
	{
		
		BaseScene scene = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();
		scene.PlayReplay();
	}

}
