/*
 * Declares the analytics calls the game makes: named events with no parameter, one typed parameter
 * or a table of parameters, plus menu entry and exit, the event types defined in AnalyticsManager,
 * season end, coins and tickets spent, and outgoing links.
 */
using System.Collections.Generic;

public interface IAnalyticsWrapper
{
    void LogEvent(string name);

    void LogEvent(string name, string[,] parameters);

    void LogEvent(string name, string paramName, double param);

    void LogEvent(string name, string paramName, float param);

    void LogEvent(string name, string paramName, long param);

    void LogEvent(string name, string paramName, int param);

    void LogEventMenuEntered(string menu);

    void LogEventMenuExited(string menu);

    /// <summary>
    /// analyticsParameters defaults to null, so implementations have to accept a call made without
    /// it.
    /// </summary>
    void LogEventCustom(AnalyticsManager.SportsCustomEventType type, Dictionary<string, string> analyticsParameters = null);

    void LogEventSeasonEnd(string rank);

    void LogEventCoinsSpent(string eventName, string param, int value);

    void LogEventTicketsSpent(string eventName, string param, int value);

    /// <summary>
    /// value defaults to NaN, which is unequal to every number including 0, so an omitted value can
    /// be told apart from a real one.
    /// </summary>
    void LogEventFacebook(AnalyticsManager.SportsFacebookEvents type, Dictionary<string, string> analyticsParameters = null, float value = float.NaN);

    void LogEventOutgoing(string target, string url);
}
