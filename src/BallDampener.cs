/*
 * Halves the velocity of colliders tagged Football when they enter this trigger.
 */
using UnityEngine;

public class BallDampener : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        if(other.tag == "Football")
        {
            other.attachedRigidbody.velocity = other.attachedRigidbody.velocity * 0.5f;
        }
    }
}
