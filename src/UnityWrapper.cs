/*
 * An empty MonoBehaviour; its Start and Update do nothing.
 */
using UnityEngine;

public class UnityWrapper : MonoBehaviour {

	void Start () {
	}
	
	void Update () {
	
	}
}
