/*
 * Restarts rounds as the base scene does and does nothing when a helmet is hit.
 */
using UnityEngine;

public class DemoScene : BaseScene
{
    protected override void RestartRound()
    {
        base.RestartRound();
    }

    protected override void HandleHits()
    {
    }

}
