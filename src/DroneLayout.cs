/*
 * Slot positions of one drone layout and the item in each slot.
 */
using UnityEngine;

public class DroneLayout {

	public int positionAmount;
	public Vector2[] positions;
	public DroneMenuItem[] items;
}
