/*
 * At start, places this object's TrailRenderer in sorting layer "ArenaObjects" at order 0.
 */
using UnityEngine;

public class ParticleSetup : MonoBehaviour {


    void Start()
    {
        GetComponent<TrailRenderer>().sortingLayerName = "ArenaObjects";
        GetComponent<TrailRenderer>().sortingOrder = 0;
    }

}
