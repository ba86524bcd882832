/*
 * Reward UI whose Setup passes both parameters straight to the base class.
 */
using UnityEngine;
using UnityEngine.UI;
public class CharacterRewardScript : LeagueRewardUIScript {

    public override void Setup(int param1, int param2 = -1) {
        base.Setup(param1, param2);
    }
}
