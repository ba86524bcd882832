/*
 * Computes and pays the end-of-match coin rewards offered by the reward drones: a normal reward
 * paid directly and a bigger one paid through a rewarded ad. UpdateCoinTexts, claimNormalReward
 * and claimBigReward each repeat the same selection. The defaults are 5 and 45, mission mode uses
 * the daily challenge award, and other modes pay 10 and 60 when player one's score reached the
 * match length against the AI. Both claims then hand off to GameUI to hide the drones, and the
 * big-reward button stays locked for two seconds after use.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class DroneReward : MonoBehaviour
{
    public Text normalRewardAmountText;
    public Text adRewardAmountText;
    public Button claimBigRewardButton;
    /// <summary>
    /// Counts down in Update, and while it is positive the big-reward button stays locked after a
    /// claim; it starts at 0, so the button is not held back at first.
    /// </summary>
    private float doubleTapDelay = 0;

    void Update()
    {

        if (claimBigRewardButton != null)
        {
            // The countdown keeps going negative after it runs out, and any value of zero or below
            // counts as expired.
            if (!claimBigRewardButton.IsInteractable() && doubleTapDelay <= 0)
            {
                claimBigRewardButton.interactable = true;
            }
        }

        doubleTapDelay -= Time.deltaTime;
    }

    public void UpdateCoinTexts()
    {
        if (normalRewardAmountText != null)
        {
            int normalRewardAmount = 5;

            // check for hardcoded coin rewards
            if (SingletonBase<GameManager>.Instance.matchSettings.gameMode == GameMode.FootballMission)
            {
                // In mission mode, when waitingForNewLevel is false, the default of 5 stands.
                if (SingletonBase<GameManager>.Instance.PlayerData.waitingForNewLevel)
                {
                    normalRewardAmount = SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.CoinRewardAward();
                }
            }
            else
            {
                // Example: with matchLength 5 and footballScore1 5 against an AI second player,
                // the shown amount becomes 10, while with p2AIOn false it stays 5.
                if (SingletonBase<GameManager>.Instance.footballScore1 >= SingletonBase<GameManager>.Instance.matchLength && SingletonBase<GameManager>.Instance.matchSettings.p2AIOn)
                {
                    normalRewardAmount = 10;
                }
            }

            normalRewardAmountText.text = normalRewardAmount.ToString();
        }

        if (adRewardAmountText != null)
        {
            int adRewardAmount = 45;

            // check for hardcoded coin rewards
            if (SingletonBase<GameManager>.Instance.matchSettings.gameMode == GameMode.FootballMission)
            {
                if (SingletonBase<GameManager>.Instance.PlayerData.waitingForNewLevel)
                {
                    adRewardAmount = SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.CoinRewardAward();

                    // The big reward maps the challenge award 20 to 70, 35 to 90 and 60 to 125,
                    // and any other award is shown unchanged.
                    if (adRewardAmount == 20)
                    {
                        adRewardAmount = 70;
                    }
                    else if (adRewardAmount == 35)
                    {
                        adRewardAmount = 90; 
                    }
                    else if (adRewardAmount == 60)
                    {
                        adRewardAmount = 125;
                    }
                }
            }
            else
            {
                if (SingletonBase<GameManager>.Instance.footballScore1 >= SingletonBase<GameManager>.Instance.matchLength && SingletonBase<GameManager>.Instance.matchSettings.p2AIOn)
                {
                    adRewardAmount = 60;
                }
            }

            adRewardAmountText.text = adRewardAmount.ToString();
        }
    }

    public void claimNormalReward()
    {
        int gift = 5;

        // check for hardcoded coin rewards
        if (SingletonBase<GameManager>.Instance.matchSettings.gameMode == GameMode.FootballMission)
        {
            if (SingletonBase<GameManager>.Instance.PlayerData.waitingForNewLevel)
            {
                gift = SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.CoinRewardAward();
            }
        }
        else
        {
            if (SingletonBase<GameManager>.Instance.footballScore1 >= SingletonBase<GameManager>.Instance.matchLength && SingletonBase<GameManager>.Instance.matchSettings.p2AIOn)
            {
                gift = 10;
            }
        }

        // The amount paid is gift times the multiplier, so a gift of 10 with a multiplier of 2
        // adds 20 coins; the same product is reported as income and passed to AddCoins.
        SingletonBase<GameManager>.Instance.PlayerData.coins += gift * SingletonBase<GameManager>.Instance.GetRewardMultiplier();

        SingletonBase<GameManager>.Instance.GotIncomeFromSource(gift * SingletonBase<GameManager>.Instance.GetRewardMultiplier(), "game reward");
        SingletonBase<GameManager>.Instance.SaveGame();

        SingletonBase<GameManager>.Instance.delayCoins = 0.5f;
        SingletonBase<GameManager>.Instance.AddCoins(gift * SingletonBase<GameManager>.Instance.GetRewardMultiplier());
        SingletonBase<GameManager>.Instance.delayCoins = 0.5f;

        hideRewardDronesAndShowEndGameMenu();

        if (SingletonBase<GameManager>.Instance.matchSettings.gameMode == GameMode.FootballMission)
        {
            SingletonBase<AnalyticsManager>.Instance.LogEventCustom(AnalyticsManager.SportsCustomEventType.MissionModeNormalReward, null);
        }
        else
        {

            SingletonBase<AnalyticsManager>.Instance.LogEventCustom(AnalyticsManager.SportsCustomEventType.MatchModeNormalReward, null);
        }
    }

    public void claimBigReward()
    {
        int gift = 45;

        // check for hardcoded coin rewards
        if (SingletonBase<GameManager>.Instance.matchSettings.gameMode == GameMode.FootballMission)
        {
            if (SingletonBase<GameManager>.Instance.PlayerData.waitingForNewLevel)
            {
                gift = SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.CoinRewardAward();

                if (gift == 20)
                {
                    gift = 70;
                }
                else if (gift == 35)
                {
                    gift = 90;
                }
                else if (gift == 60)
                {
                    gift = 125;
                }
            }
        }
        else
        {
            if (SingletonBase<GameManager>.Instance.footballScore1 >= SingletonBase<GameManager>.Instance.matchLength && SingletonBase<GameManager>.Instance.matchSettings.p2AIOn)
            {
                gift = 60;
            }
        }

        // delayCoins is cleared for the ad call and set back to 0.5 afterwards; the coin amount is
        // passed to ShowRewardedAd instead of being added here.
        SingletonBase<GameManager>.Instance.delayCoins = 0;
        SingletonBase<AdsHelper>.Instance.ShowRewardedAd(AdRewardType.Coins, "Big reward", gift, null);
        SingletonBase<GameManager>.Instance.delayCoins = 0.5f;

        hideRewardDronesAndShowEndGameMenu();
        if (claimBigRewardButton != null)
        {
            // Update re-enables the button once doubleTapDelay has counted down from 2 seconds to
            // zero.
            claimBigRewardButton.interactable = false;
            doubleTapDelay = 2f;
        }
    }

    public void hideRewardDronesAndShowEndGameMenu()
    {
        // Looks up the first active GameUI on every call, and throws a NullReferenceException if
        // none exists.
        FindObjectOfType<GameUI>().hideRewardDronesAndShowEndGameMenu();
    }
}
