/*
 * At start, turns off 2D collisions between every pair of colliders on this object and its
 * children, so parts of one assembly do not push each other apart.
 */
using UnityEngine;

public class IgnoreCollisionsBetweenChildren : MonoBehaviour
{
    private Collider2D[] colliders;

    private void Start()
    {
        colliders = this.GetComponentsInChildren<Collider2D>();

        if (colliders.Length <= 1)
            return;

        // Each unordered pair is visited once. For example, 4 colliders give 6 IgnoreCollision
        // calls.
        for (int i = 0; i <= colliders.Length-2; i++)
        {
            for (int j = i+1; j <= colliders.Length-1; j++)
            {
                Physics2D.IgnoreCollision(colliders[i], colliders[j]);
            }
        }
    }
}
