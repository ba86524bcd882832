/*
 * Logs into PlayFab with the device's unique identifier as a custom ID, creating the account if
 * needed. On success it stores the PlayFab ID, raises PlayfabInitialized and starts four cloud
 * script calls. Each callback reads one string field from the JSON result: campaigns go into
 * GameManager.activeCampaigns, the YouTube and Everyplay lists become dictionaries of video ID to
 * author, and a cross-promo title goes into GameManager. Initialize must be called first; in debug
 * builds it does nothing when GameManager disables PlayFab for debug.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class PlayfabManager
{
    /// <summary>
    /// NA until the login callbacks set NewAccount, OldAccount or Error.
    /// </summary>
    public LoginResult loginResult;

    public string playfabId;
    public Dictionary<string, string> youtubeContent;
    public Dictionary<string, string> everyplayContent;

    /// <summary>
    /// Set true only in the login success callback, just before the event is raised.
    /// </summary>
    public bool Initialized { get; private set; }

    public enum LoginResult
    {
        NA,
        NewAccount,
        OldAccount,
        Error
    };

    public delegate void InitializedEvent();

    /// <summary>
    /// Static, so subscribers need no instance; it is raised once per successful login.
    /// </summary>
    public static event InitializedEvent PlayfabInitialized;

    public readonly string titleId = "YOUR_PLAYFAB_TITLE_ID";
    public readonly string keychainDeviceIDKey = "device_id";
    public readonly string keychainService = "driveaheadsports";

    public void Initialize()
    {
        if (Debug.isDebugBuild && SingletonBase<GameManager>.Instance.playfabDisabledInDebug)
        {
            return;
        }

        PlayFabSettings.TitleId = titleId;
        Login(titleId);
    }

    private void Login(string titleId)
    {
        // The device identifier ties the account to this device; CreateAccount lets the first
        // login create it.
        string deviceId = SystemInfo.deviceUniqueIdentifier;


        var request = new LoginWithCustomIDRequest
        {
            TitleId = titleId,
            CreateAccount = true,
            CustomId = deviceId
        };

        PlayFab.PlayFabClientAPI.LoginWithCustomID(request, (result) =>
        {
            this.playfabId = result.PlayFabId;
                // The PlayFab ID is also copied into PlayerData so it is stored with the player's
                // data.
                SingletonBase<GameManager>.Instance.PlayerData.playfabID = result.PlayFabId;


            Initialized = true;

            if (PlayfabInitialized != null)
            {
                // Raised before the queries start, so listeners can't rely on campaign, video or
                // cross-promo data yet.
                PlayfabInitialized();
            }

            StartDataQuery();
            StartYouTubeQuery();
            StartEveryplayQuery();
            StartCrossPromoQuery();

            // loginResult is set only after the event and the queries, so PlayfabInitialized
            // handlers still see the previous value.
            if (result.NewlyCreated)
            {
                this.loginResult = LoginResult.NewAccount;
            }
            else
            {
                this.loginResult = LoginResult.OldAccount;

            }
        }, (error) =>
        {
            this.loginResult = LoginResult.Error;
            ErrorCallback(error);
        });
    }

    private void ErrorCallback(PlayFabError error)
    {
    }

    private void StartDataQuery()
    {
        var request = new ExecuteCloudScriptRequest { FunctionName = "activeCampaigns" };
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request, OnCampaigns, ErrorCallback);
    }

    private void OnCampaigns(ExecuteCloudScriptResult result)
    {
        var jsonResult = (PlayFab.Json.JsonObject)result.FunctionResult;
        object localObj;
        // A result without this field leaves the existing campaigns unchanged.
        if (!jsonResult.TryGetValue("campaigns", out localObj))
        {
            return;
        }

        string activeCampaigns = (string)localObj;
        // Spaces are removed before splitting, so "A-US, A-DE-iOS" becomes the entries "A-US" and
        // "A-DE-iOS"; the first adds US to campaign A, and the second is skipped as non-Android.
        activeCampaigns = activeCampaigns.Replace(" ", string.Empty);
        var splits = activeCampaigns.Split(char.Parse(","));

        foreach (var campaign in splits)
        {
            var campaignData = campaign.Split(char.Parse("-"));
            // Entries with fewer than two or more than three dash-separated parts are skipped.
            if (campaignData.Length < 2 || campaignData.Length > 3)
            {
                continue;
            }

            var campaignName = campaignData[0];
            var campaignCountry = campaignData[1];
            var campaignPlatform = campaignData.Length > 2 ? campaignData[2] : "ALL";

            // Only entries marked Android, or with no platform part, which defaults to ALL, are
            // kept.
            if (!campaignPlatform.Equals("Android") && !campaignPlatform.Equals("ALL"))
            {
                Debug.Log("Did not add non-Android campaign " + campaignName);
                continue;
            }

            var gmanCampaigns = SingletonBase<GameManager>.Instance.activeCampaigns;

            // Countries collect in a set per campaign, so repeated countries are ignored and
            // entries from earlier calls remain.
            if (!gmanCampaigns.ContainsKey(campaignName))
            {
                gmanCampaigns.Add(campaignName, new HashSet<string>());
                Debug.Log("Added campaign " + campaignName);
            }

            gmanCampaigns[campaignName].Add(campaignCountry);
            Debug.Log("Added country " + campaignCountry + " to campaign " + campaignName);
        }
    }

    private void StartYouTubeQuery()
    {
        var request = new ExecuteCloudScriptRequest { FunctionName = "youtubeContent" };
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request, OnYoutubeContent, ErrorCallback);
    }

    private void OnYoutubeContent(ExecuteCloudScriptResult result)
    {
        var jsonResult = (PlayFab.Json.JsonObject)result.FunctionResult;
        object localObj;
        if (!jsonResult.TryGetValue("youtubeVideos", out localObj))
        {
            return;
        }

        // The dictionary is replaced on each response that has the field.
        youtubeContent = new Dictionary<string, string>();

        var youtubeVideos = ((string)localObj);
        // Entries are semicolon-separated "videoId,author" pairs, so "abc,Ann;def,Bob" yields two
        // entries; a repeated ID makes Add throw and ends the loop.
        var splits = youtubeVideos.Split(char.Parse(";"));

        for (int i = 0; i < splits.Length; i++)
        {
            var videoInfo = splits[i].Split(char.Parse(","));
            Debug.Log("video: https://www.youtube.com/watch?v=" + videoInfo[0] + " author: " + videoInfo[1]);
            youtubeContent.Add(videoInfo[0], videoInfo[1]);
        }
    }

    private void StartCrossPromoQuery()
    {
        // The current language is passed as the function parameter in its ToString form.
        var request = new ExecuteCloudScriptRequest { FunctionName = "crosspromoContent", FunctionParameter = (SingletonBase<LocalizationManager>.Instance.GetCurrentLanguage()).ToString()};
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request, OnCrossPromo, ErrorCallback);
    }

    private void OnCrossPromo(ExecuteCloudScriptResult result)
    {
        var jsonResult = (PlayFab.Json.JsonObject)result.FunctionResult;
        object localObj;
        if (!jsonResult.TryGetValue("crossPromoTitle", out localObj))
        {
            return;
        }

        SingletonBase<GameManager>.Instance.CrosspromoTitle = ((string)localObj);
    }

    private void StartEveryplayQuery()
    {
        var request = new ExecuteCloudScriptRequest { FunctionName = "everyplayContent" };
        PlayFab.PlayFabClientAPI.ExecuteCloudScript(request, OnEveryplayContent, ErrorCallback);
    }

    private void OnEveryplayContent(ExecuteCloudScriptResult result)
    {
        var jsonResult = (PlayFab.Json.JsonObject)result.FunctionResult;
        object localObj;
        if (!jsonResult.TryGetValue("everyplayVideos", out localObj))
        {
            return;
        }

        // Built the same way as the YouTube list: a new dictionary of semicolon-separated
        // "videoId,author" pairs.
        everyplayContent = new Dictionary<string, string>();

        var everyplayVideos = ((string)localObj);
        var splits = everyplayVideos.Split(char.Parse(";"));

        for (int i = 0; i < splits.Length; i++)
        {
            var videoInfo = splits[i].Split(char.Parse(","));
            Debug.Log("video: https://api.everyplay.com/videos/" + videoInfo[0] + " author: " + videoInfo[1]);
            everyplayContent.Add(videoInfo[0], videoInfo[1]);
        }
    }
}
