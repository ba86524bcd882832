/*
 * A network behaviour with no members or callbacks of its own.
 */
using UnityEngine;
using UnityEngine.Networking;

public class SpawnManager : NetworkBehaviour {
}
