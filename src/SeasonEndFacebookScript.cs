/*
 * Season-end panel that gives coins for up to three Facebook friends. When enabled with a
 * logged-in user, it shows the rewards view and a coroutine walks the cached friend list.
 * Otherwise it shows the login view, and OnClickFacebook logs in and then streams friend scores
 * into AddFriend. AddFriend adds each reward to PlayerData and tallies goldGained, which OnDisable
 * passes to AddCoins before destroying the panel. A 10-second Timeout started by LoadingFriends
 * destroys the panel if loading is still set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SeasonEndFacebookScript : MonoBehaviour
{
    public GameObject Login;
    public Text LoginTitle;
    public Text LoginDesc;

    public GameObject Rewards;
    public Text RewardsTitle;

    public Button LoadingButton;
    public Button OkButton;

    public GameObject FriendList;
    public GameObject FriendTemplate;

    /// <summary>
    /// Caps rewarded friends; PopulateFriendList also stops after its third friend.
    /// </summary>
    private int MaxFriends = 3;

    /// <summary>
    /// Friends rewarded by this panel so far; it is never reset.
    /// </summary>
    private int friendsLoaded;
    private int goldGained;
    /// <summary>
    /// Set by LoadingFriends and cleared by LoadingDone; Timeout destroys the panel only while it
    /// is true.
    /// </summary>
    private bool loading;

    private void OnEnable()
    {
        // Both buttons start hidden; the loading, no-friends or done states later show one of
        // them.
        OkButton.gameObject.SetActive(false);
        LoadingButton.gameObject.SetActive(false);

        Rewards.SetActive(false);
        Login.SetActive(false);

        if (SingletonBase<FacebookManager>.Instance.isLoggedIn)
        {
            SetupRewards();
            LoadingFriends();
            StartCoroutine(PopulateFriendList());
        }
        else
        {
            SetupLogin();
        }
    }

    private void OnDisable()
    {
        // AddFriend already added each amount to PlayerData.coins; AddCoins only rolls the coin
        // counter up by goldGained.
        if (goldGained != 0)
        {
            SingletonBase<GameManager>.Instance.AddCoins(goldGained);
        }

        goldGained = 0;

        // Disabling destroys the panel, so each instance is shown only once.
        Destroy(gameObject);
    }

    private void SetupRewards()
    {
        Rewards.SetActive(true);
        Login.SetActive(false);
    }

    private void SetupLogin()
    {
        Rewards.SetActive(false);
        Login.SetActive(true);
    }

    public void OnClickFacebook()
    {
        // Switches to the rewards view with the loading button before the login result arrives.
        LoadingFriends();
        SetupRewards();
        SingletonBase<FacebookManager>.Instance.LoginWithCallback(AfterLogin);
    }

    private IEnumerator PopulateFriendList()
    {
        var counter = 0;
        // The friends' scores may not have loaded yet after the login.
        foreach (var facebookFriend in SingletonBase<FacebookManager>.Instance.Friends ?? new System.Collections.Generic.List<FacebookManager.Friend>())
        {
            counter++;
            AddFriend(facebookFriend);
            yield return new WaitForSeconds(0.1f);
            // Stops after three friends, matching MaxFriends.
            if (counter > 2) break;
        }
        
        LoadingDone();
        
        // Saves after AddFriend has already added coins to PlayerData.
        SingletonBase<GameManager>.Instance.SaveGame();
    }

    private void AfterLogin(bool success)
    {
        if (success)
        {
            // Passes LoadingEnded and AddFriend as callbacks for the score request.
            SingletonBase<FacebookManager>.Instance.GetScores(LoadingEnded, AddFriend);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void LoadingEnded()
    {
        // FriendList children are the entries AddFriend created; with none, the panel shows an
        // invite message instead.
        if (FriendList.transform.childCount > 0)
        {
            SingletonBase<GameManager>.Instance.SaveGame();
            LoadingDone();
        }
        else
        {
            DidntFindFriends();
        }
    }

    private void AddFriend(FacebookManager.Friend friend)
    {
        // Past the cap, a friend only ends the loading state and gives no reward.
        if (friendsLoaded < MaxFriends)
        {
            friendsLoaded++;
            // The reward and star sprite both follow the friend's last rank; a LastRank of 2 loads
            // sprite "star_2".
            var amount = SingletonBase<LeagueManager>.Instance.GetFriendRewardFromRank(friend.LastRank);
            var GObj = Instantiate(FriendTemplate);
            GObj.SetActive(true);
            GObj.GetComponent<FacebookFriendReward>().Initialize(friend.Name,
                SingletonBase<AssetManager>.Instance.GetSprite("star_" + friend.LastRank, true),
                friend.profilePicture, amount);

            GObj.transform.SetParent(FriendList.transform);
            // Coins are credited immediately; goldGained is tracked separately for OnDisable.
            SingletonBase<GameManager>.Instance.PlayerData.coins += amount;
            SingletonBase<AnalyticsManager>.Instance.LogEventFacebook(AnalyticsManager.SportsFacebookEvents.RewardsGained, null,
                    amount);
            goldGained += amount;
            FoundFriend();
        }
        else
        {
            LoadingDone();
        }
    }

    private void LoadingFriends()
    {
        StartCoroutine(Timeout());
        loading = true;
        OkButton.gameObject.SetActive(false);
        LoadingButton.gameObject.SetActive(true);
        RewardsTitle.text = SingletonBase<LocalizationManager>.Instance.GetString("loading");
    }

    private void FoundFriend()
    {
        RewardsTitle.text = SingletonBase<LocalizationManager>.Instance.GetString("season_rewards_from_friends");
    }

    private void DidntFindFriends()
    {
        RewardsTitle.text = SingletonBase<LocalizationManager>.Instance.GetString("invite_your_friends_to_play");
        OkButton.gameObject.SetActive(true);
        LoadingButton.gameObject.SetActive(false);
    }

    private void LoadingDone()
    {
        loading = false;
        OkButton.gameObject.SetActive(true);
        LoadingButton.gameObject.SetActive(false);
    }

    private IEnumerator Timeout()
    {
        // Counts down with Time.deltaTime, so a zero time scale stalls the timeout.
        var time = 10f;
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }

        if (loading)
        {
            Destroy(gameObject);
        }
    }
}
