/*
 * Analytics sending: whether it is enabled, a custom-event switch, custom events and the user id.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

public interface IAnalyticsSender
{
    bool AnalyticsEnabled { get; }
    bool CustomAnalyticsEnabled { get; set; }
    AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData);
    AnalyticsResult SetUserId(string userId);
}
