/*
 * Mirrors an arena background by setting flipX on the sprites of its "Stadium" and "Crowd"
 * children, skipping any child or renderer that is missing, then returns that same background.
 */
using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

public class MultiplayerUtilities
{
    public static ArenaBackground FlipBackground(ArenaBackground background) {
        foreach (var name in new String[] { "Stadium", "Crowd" }) {
            var trans = background.transform.Find(name);
            if (trans != null) {
                var sprite = trans.GetComponent<SpriteRenderer>();
                if (sprite != null)
                    sprite.flipX = true;
            }
        }
        return background;
    }
}
