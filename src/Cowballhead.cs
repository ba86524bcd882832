/*
 * Passes collisions on the head object to the linked Cowball as ball collisions.
 */
using UnityEngine;

public class Cowballhead : MonoBehaviour {

    public Cowball CowballScript;

    void OnCollisionEnter2D(Collision2D collision)
    {
        CowballScript.HeadCollision(collision);
    }
}
