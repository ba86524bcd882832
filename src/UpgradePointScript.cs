/*
 * Passes both setup parameters unchanged to the LeagueRewardUIScript setup and adds no behavior of
 * its own.
 */
using UnityEngine;

public class UpgradePointScript : LeagueRewardUIScript
{
    public override void Setup(int param1, int param2 = -1)
    {
        base.Setup(param1, param2);
    }
}
