/*
 * Holds references to a car's effect objects; it has no behaviour of its own.
 */
using UnityEngine;

public class CarEffectObjects : MonoBehaviour {
	public GameObject HeadLights;
	public GameObject starEffect;
	public GameObject superStarEffect;
	public GameObject starTrail;
	public GameObject superStarTrail;
	public SpriteRenderer[] tyreEffects;
}
