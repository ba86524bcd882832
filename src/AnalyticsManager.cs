/*
 * Fans each analytics call out to a list of IAnalyticsWrapper back ends. OnAwake fills the list
 * with a FirebaseWrapper and then a GAWrapper, so every public logging method reaches both, in
 * that order. The list only exists after OnAwake, so no logging method may run before it. OnAwake
 * also starts an AppsflyerManager without keeping a reference to it. The manager's only logic of
 * its own is in LogEventFacebook, which lets login and logout through once per player, using flags
 * stored on the player data.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;
using GameAnalyticsSDK;

public class AnalyticsManager : SingletonBase<AnalyticsManager>
{
#region Enums

    /// <summary>
    /// Event kinds that each back end turns into its own event name and value in LogEventCustom.
    /// GAWrapper throws on any member its switch does not list, so a new member needs a case there.
    /// </summary>
    public enum SportsCustomEventType
    {
        StartMission,
        StartNormalMatchAI,
        StartNormalMatch2P,
        MissionModeRewardUpgraded,
        MissionModeNormalReward,
        MatchModeRewardUpgraded,
        MatchModeNormalReward,
        TwoVsTwoClicked,
        TwoVsTwoDismissed,
        IAPClicked,
        MissionSkipped,
        MissionResult,
        FirstMission
    }

    /// <summary>
    /// Facebook events passed to LogEventFacebook, where Login and Logout are filtered before they
    /// reach the back ends.
    /// </summary>
    public enum SportsFacebookEvents
    {
        Login,
        Logout,
        RewardsGained,
        TicketsGained
    }

    #endregion
    private FirebaseWrapper _firebaseWrapper;
    private GAWrapper _gaWrapper;

    /// <summary>
    /// Back ends in dispatch order; every forwarding method loops over this list by index.
    /// </summary>
    private IList<IAnalyticsWrapper> _analytics;

    /// <summary>
    /// Name and value pair; the int and float constructors store the number as its ToString text in
    /// the current culture.
    /// </summary>
    public class AnalyticsParameter
    {
        public string paramName;
        public string paramValue;

        public AnalyticsParameter(string name, string value)
        {
            paramName = name;
            paramValue = value;
        }

        public AnalyticsParameter(string name, int value)
        {
            paramName = name;
            paramValue = value.ToString();
        }

        public AnalyticsParameter(string name, float value)
        {
            paramName = name;
            paramValue = value.ToString();
        }
    }

	/// <summary>
	/// Builds the back end list before any logging call can loop over it; adding a wrapper here is
	/// enough for it to receive every event.
	/// </summary>
	protected override void OnAwake ()
	{
        _analytics = new List<IAnalyticsWrapper>();
	    _firebaseWrapper = new FirebaseWrapper();
	    _gaWrapper = new GAWrapper();
        _analytics.Add(_firebaseWrapper);
        _analytics.Add(_gaWrapper);
        new AppsflyerManager().Initialize();
	}

	#region Wrappers
	public void LogEvent(string name)
	{
        for (var i = 0; i < _analytics.Count; i++)
        {
            _analytics[i].LogEvent(name);
        }
	}

    public void LogEvent(string name, string[,] parameters)
	{
	    for (var i = 0; i < _analytics.Count; i++)
	    {
	        _analytics[i].LogEvent(name, parameters);
        }
	}

    public void LogEvent(string name, string paramName, double param)
	{
        for (var i = 0; i < _analytics.Count; i++)
        {
            _analytics[i].LogEvent(name, paramName, param);
        }
	}

    public void LogEvent(string name, string paramName, float param)
	{
        for (var i = 0; i < _analytics.Count; i++)
        {
            _analytics[i].LogEvent(name, paramName, param);
        }
    }

    public void LogEvent(string name, string paramName, long param)
	{
        for (var i = 0; i < _analytics.Count; i++)
        {
            _analytics[i].LogEvent(name, paramName, param);
        }
    }

    public void LogEvent(string name, string paramName, int param)
	{
        for (var i = 0; i < _analytics.Count; i++)
        {
            _analytics[i].LogEvent(name, paramName, param);
        }
    }

    public void LogEventMenuEntered(string menu)
	{
        for (var i = 0; i < _analytics.Count; i++)
        {
            _analytics[i].LogEventMenuEntered(menu);
        }
	}

    public void LogEventMenuExited(string menu)
    {
        for (var i = 0; i < _analytics.Count; i++)
        {
            _analytics[i].LogEventMenuExited(menu);
        }
    }

    public void LogEventSeasonEnd(string rank)
    {
        for (var i = 0; i < _analytics.Count; i++)
        {
            _analytics[i].LogEventSeasonEnd(rank);
        }
    }

    public void LogEventCustom(SportsCustomEventType type, Dictionary<string, string> analyticsParameters = null)
	{
        for (var i = 0; i < _analytics.Count; i++)
        {
            _analytics[i].LogEventCustom(type, analyticsParameters);
        }
	}

    public void LogEventCoinsSpent(string eventName, string param, int value)
    {
        for (var i = 0; i < _analytics.Count; i++)
        {
            _analytics[i].LogEventCoinsSpent(eventName, param, value);
        }
    }

    public void LogEventTicketsSpent(string eventName, string param, int value)
    {
        for (var i = 0; i < _analytics.Count; i++)
        {
            _analytics[i].LogEventTicketsSpent(eventName, param, value);
        }
    }

    /// <summary>
    /// Login and Logout are dispatched once per player. The matching PlayerData flag is checked and
    /// set before the loop, and a repeat call returns early, so the flag stays set even if a back
    /// end then throws. Other types pass straight through. The value defaults to NaN, which
    /// GAWrapper treats as no value. For Login, GAWrapper reads analyticsParameters["Popup"], so
    /// the dictionary must carry that key.
    /// </summary>
    public void LogEventFacebook(SportsFacebookEvents type, Dictionary<string, string> analyticsParameters = null, float value = float.NaN)
	{
        if (type == SportsFacebookEvents.Login)
        {
            if (GameManager.instance.PlayerData.hasLoggedInToFacebook)
            {
                return;
            }
            GameManager.instance.PlayerData.hasLoggedInToFacebook = true;
        }

        if (type == SportsFacebookEvents.Logout)
        {
            if (GameManager.instance.PlayerData.hasLoggedOutOfFacebook)
            {
                return;
            }
            GameManager.instance.PlayerData.hasLoggedOutOfFacebook = true;
        }

        for (var i = 0; i < _analytics.Count; i++)
        {
            _analytics[i].LogEventFacebook(type, analyticsParameters, value);
        }
	}

    public void LogEventOutgoing(string target, string url)
	{
        for (var i = 0; i < _analytics.Count; i++)
        {
            _analytics[i].LogEventOutgoing(target, url);
        }
	}
    #endregion
}
