/*
 * Implements IAnalyticsWrapper as the first back end that AnalyticsManager dispatches to. Apart
 * from LogEventCustom, every method has an empty body. LogEventCustom works out an event name and
 * value from the event type, using the same table as GAWrapper.
 */
using System;
using System.Collections.Generic;

public class FirebaseWrapper : IAnalyticsWrapper
{
    public void LogEvent(string name)
	{
	}

    public void LogEvent(string name, string paramName, double param)
    {
    }

    public void LogEvent(string name, string paramName, float param)
    {
    }

    public void LogEvent(string name, string paramName, long param)
    {
    }

    public void LogEvent(string name, string paramName, int param)
    {
    }

    public void LogEvent(string name, string[,] parameters)
    {
    }

    public void LogEventMenuEntered(string menu)
	{
	}

    public void LogEventMenuExited(string menu)
    {
    }

    /// <summary>
    /// Same mapping as GAWrapper. Start types give GameType with Challenge, 1PMatch or 2PMatch.
    /// Reward types give GameReward, with an Ad suffix for upgraded rewards. TwoVsTwo events give
    /// Started or Dismissed. IAPClicked, MissionSkipped and MissionResult set a name only, and
    /// FirstMission is marked as a single event. There is no default case, so an unlisted type
    /// leaves both strings empty instead of throwing. The parameters are never read, so a null
    /// dictionary is accepted.
    /// </summary>
    public void LogEventCustom(AnalyticsManager.SportsCustomEventType type, Dictionary<string, string> analyticsParameters = null)
	{
        var eventName = string.Empty;
        var eventValue = string.Empty;
        // Marks event types that GAWrapper sends through their own format instead of the generic
        // name and value form.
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
                eventName = "IAP";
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
                break;
        }

        if (!isSingleEvent)
        {
        }
	}

    public void LogEventSeasonEnd(string rank)
    {

    }

    public void LogEventCoinsSpent(string eventName, string param, int value)
    {
    }

    public void LogEventTicketsSpent(string eventName, string param, int value)
    {
    }

    /// <summary>
    /// The NaN default matches the other wrappers, where NaN means no value.
    /// </summary>
    public void LogEventFacebook(AnalyticsManager.SportsFacebookEvents type, Dictionary<string, string> analyticsParameters = null, float value = Single.NaN)
	{
	}

    public void LogEventOutgoing(string target, string url)
	{
	}
}
