/*
 * Sends every analytics call to GameAnalytics as a design event whose id is built from
 * colon-separated parts. All calls go through SendAnalytic except the multi-parameter overload.
 * Single-number overloads turn the number into a float value and ignore paramName. LogEventCustom
 * sends a few types at once in their own format and builds the rest from the parameter dictionary.
 * A NaN value is the shared marker for an event without a number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameAnalyticsSDK;

public class GAWrapper : IAnalyticsWrapper
{
	public void LogEvent(string name)
	{
        SendAnalytic("Generic:" + name);
    }

    /// <summary>
    /// paramName is not part of the id. The double is narrowed to float, and long and int convert
    /// implicitly, so large longs lose precision.
    /// </summary>
    public void LogEvent(string name, string paramName, double param)
    {
        SendAnalytic("Generic:" + name, (float)param);
    }

    public void LogEvent(string name, string paramName, float param)
    {
        SendAnalytic("Generic:" + name, param);
    }

    public void LogEvent(string name, string paramName, long param)
    {
        SendAnalytic("Generic:" + name, param);
    }

    public void LogEvent(string name, string paramName, int param)
    {
        SendAnalytic("Generic:" + name, param);
    }

    /// <summary>
    /// Column 0 of each row is the key, and the remaining columns are joined with commas: the row
    /// {"level", "3", "won"} gives level = "3,won". A one-column array gives empty values, and a
    /// repeated key makes Dictionary.Add throw. The result goes to AnalyticsController.Event rather
    /// than SendAnalytic.
    /// </summary>
    public void LogEvent(string name, string[,] parameters)
    {
        Dictionary<string, String> analyticsParameters = new Dictionary<string, string>();
        for (int i = 0; i < parameters.GetLength(0); i++)
        {
            string key = parameters[i, 0];
            string value = String.Empty;
            for (int v = 1; v < parameters.GetLength(1); v++)
            {
                value += parameters[i, v];
                if (v + 1 < parameters.GetLength(1))
                {
                    value += ",";
                }
            }
            analyticsParameters.Add(key, value);
        }
        AnalyticsController.Event(name, new[] { "Multi" }, analyticsParameters);
    }

    public void LogEventMenuEntered(string menu)
	{
        SendAnalytic("MenuEntered:" + menu);
	}

    public void LogEventMenuExited(string menu)
    {
        SendAnalytic("MenuExited:" + menu);
    }

    public void LogEventCustom(AnalyticsManager.SportsCustomEventType type, Dictionary<string, string> analyticsParameters = null)
	{
        var eventName = string.Empty;
        var eventValue = string.Empty;
        var isSingleEvent = false;

        switch (type)
        {
            case AnalyticsManager.SportsCustomEventType.StartMission:
                eventName = "GameType";
                eventValue = "Challenge";
                break;
            case AnalyticsManager.SportsCustomEventType.StartNormalMatchAI:
                eventName = "GameType";
                eventValue = "1PMatch";
                break;
            case AnalyticsManager.SportsCustomEventType.StartNormalMatch2P:
                eventName = "GameType";
                eventValue = "2PMatch";
                break;
            case AnalyticsManager.SportsCustomEventType.MissionModeRewardUpgraded:
                eventName = "GameReward";
                eventValue = "ChallengeRewardAd";
                break;
            case AnalyticsManager.SportsCustomEventType.MissionModeNormalReward:
                eventName = "GameReward";
                eventValue = "ChallengeReward";
                break;
            case AnalyticsManager.SportsCustomEventType.MatchModeRewardUpgraded:
                eventName = "GameReward";
                eventValue = "MatchRewardAd";
                break;
            case AnalyticsManager.SportsCustomEventType.MatchModeNormalReward:
                eventName = "GameReward";
                eventValue = "MatchReward";
                break;
            case AnalyticsManager.SportsCustomEventType.TwoVsTwoClicked:
                eventName = "TwoVsTwo";
                eventValue = "Started";
                break;
            case AnalyticsManager.SportsCustomEventType.TwoVsTwoDismissed:
                eventName = "TwoVsTwo";
                eventValue = "Dismissed";
                break;
            case AnalyticsManager.SportsCustomEventType.IAPClicked:
                isSingleEvent = true;
                eventName = "IAP";
                // Needs a dictionary with an SKU key. The event is sent here as IAP:SKU:<sku>, and
                // the generic path below is skipped.
                eventValue = "SKU:" + analyticsParameters["SKU"];
                SendAnalytic(eventName + ":" + eventValue);
                break;
            case AnalyticsManager.SportsCustomEventType.MissionSkipped:
                eventName = "ChallengeSkipped";
                break;
            case AnalyticsManager.SportsCustomEventType.MissionResult:
                eventName = "ChallengeResult";
                break;
            case AnalyticsManager.SportsCustomEventType.FirstMission:
                isSingleEvent = true;
                eventName = "FirstMission";

                // Needs Level and Type keys; for Level 4 and Type Boss the id is
                // FirstMission:4:Boss.
                SendAnalytic(eventName + ":" + analyticsParameters["Level"] + ":" + analyticsParameters["Type"]);
                break;
            default:
                // Any type added to the enum must get a case here, or logging it throws.
                throw new ArgumentOutOfRangeException();
        }

        var useValue = false;
        float value = 0;

        var sendValue = string.Empty;
	    // Generic path: the key "value" is parsed with Single.Parse and sent as the event value,
	    // which throws on non-numeric text. Every other key appends :key:value in the dictionary's
	    // enumeration order. StartMission with {Level: 3, value: 5} sends
	    // GameType:Challenge:Level:3 with value 5. MissionSkipped with {Level: 3} has an empty
	    // eventValue and sends ChallengeSkipped::Level:3.
	    if (!isSingleEvent)
	    {
	        if (analyticsParameters != null && analyticsParameters.Count > 0)
	        {
	            foreach (var key in analyticsParameters.Keys)
	            {
	                if (key == "value")
	                {
	                    useValue = true;
	                    value = Single.Parse(analyticsParameters["value"]);
	                }
	                else
	                {
	                    sendValue += ":" + key + ":" + analyticsParameters[key];
	                }
	            }

	            if (useValue)
	            {
	                SendAnalytic(eventName + ":" + eventValue + sendValue, value);
	            }
	            else
	            {
	                SendAnalytic(eventName + ":" + eventValue + sendValue);
                }
	        }
	        else
	        {
	            // Null or empty parameters send just name:value, for example GameType:1PMatch.
	            SendAnalytic(eventName + ":" + eventValue);
            }
	    }
	}

    public void LogEventSeasonEnd(string rank)
	{
        // The rank goes into the id, and the stars from the LeagueManager singleton become the
        // value.
        SendAnalytic("Season reward collected:" + rank, SingletonBase<LeagueManager>.Instance.starsEarnedLastSeason);
	}

    public void LogEventCoinsSpent(string eventName, string param, int value)
    {
        SendAnalytic("Ingame Currency Used:Coins used:" + eventName + ":" + param, value);
    }

    public void LogEventTicketsSpent(string eventName, string param, int value)
    {
        SendAnalytic("Ingame Currency Used:Tickets used:" + eventName + ":" + param, value);
    }

    public void LogEventFacebook(AnalyticsManager.SportsFacebookEvents type, Dictionary<string, string> analyticsParameters = null, float value = Single.NaN)
	{
        switch (type)
        {
            case AnalyticsManager.SportsFacebookEvents.Login:
                // Login requires a dictionary with a Popup key. The Rewards and Tickets events
                // send value, or no value when it is left at NaN.
                SendAnalytic("Facebook:Login:Popup:" + analyticsParameters["Popup"]);
                break;
            case AnalyticsManager.SportsFacebookEvents.Logout:
                SendAnalytic("Facebook:Logout");
                break;
            case AnalyticsManager.SportsFacebookEvents.RewardsGained:
                SendAnalytic("Facebook:Rewards", value);
                break;
            case AnalyticsManager.SportsFacebookEvents.TicketsGained:
                SendAnalytic("Facebook:Tickets Claimed", value);
                break;
        }
	}

    public void LogEventOutgoing(string target, string url)
	{
        SendAnalytic(target + ":" + url);
	}

    /// <summary>
    /// Single path to GameAnalytics: NaN selects the overload without a value. Debug builds first
    /// log the id and any value to the console.
    /// </summary>
    private void SendAnalytic(string eventString, float value = float.NaN)
    {
        if (Debug.isDebugBuild)
        {
            if (float.IsNaN(value))
            {
                Debug.Log("Sending Event: " + eventString);
            }
            else
            {
                Debug.Log("Sending Event: " + eventString + " Value: " + value.ToString());
            }
        }

        if (float.IsNaN(value))
        {
            GameAnalytics.NewDesignEvent(eventString);
        }
        else
        {
            GameAnalytics.NewDesignEvent(eventString, value);
        }
    }
}
