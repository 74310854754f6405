// Stand-in for UnityEngine.Analytics (Unity Analytics): keeps each custom event with its data in
// Analytics.Events, readable by tests, prints a line for it, and answers Ok to every call; sends nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public enum Gender { }

    public static class Analytics
    {
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            Console.WriteLine("CustomEvent: " + customEventName + " " + string.Join(", ", eventData.Select(pair => pair.Key + "=" + pair.Value)));
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult SetUserBirthYear(int birthYear) { return AnalyticsResult.Ok; }

        public static AnalyticsResult SetUserGender(Gender gender) { return AnalyticsResult.Ok; }

        public static AnalyticsResult SetUserId(string userId) { return AnalyticsResult.Ok; }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency) { return AnalyticsResult.Ok; }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature) { return AnalyticsResult.Ok; }
    }
}
