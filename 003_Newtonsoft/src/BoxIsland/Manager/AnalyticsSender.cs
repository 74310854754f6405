/*
 * Forwards analytics calls through one shared instance to Unity's static Analytics API and returns
 * each AnalyticsResult unchanged. It also holds two enable flags that start off inside the Unity
 * editor and on in player builds.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

namespace BoxIsland.Manager
{
    public class AnalyticsSender : IAnalyticsSender
    {
        /// <summary>
        /// Private, so the static field below is the only instance. Both flags are the negation of
        /// Application.isEditor: running in the editor gives false, a player build gives true.
        /// </summary>
        private AnalyticsSender()
        {
            this.AnalyticsEnabled = !UnityEngine.Application.isEditor;
            this.CustomAnalyticsEnabled = !UnityEngine.Application.isEditor;
        }

        /// <summary>
        /// Built by the static initializer, so every caller of Instance gets this same object.
        /// </summary>
        private static readonly AnalyticsSender instance = new AnalyticsSender();
        public static AnalyticsSender Instance
        {
            get
            {
                return AnalyticsSender.instance;
            }
        }

        public bool AnalyticsEnabled { get; set; }
        public bool CustomAnalyticsEnabled { get; set; }

        public AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            return Analytics.CustomEvent(customEventName, eventData);
        }

        public AnalyticsResult SetUserBirthYear(int birthYear)
        {
            return Analytics.SetUserBirthYear(birthYear);
        }

        public AnalyticsResult SetUserGender(Gender gender)
        {
            return Analytics.SetUserGender(gender);
        }

        public AnalyticsResult SetUserId(string userId)
        {
            return Analytics.SetUserId(userId);
        }

        public AnalyticsResult Transaction(string productId, decimal amount, string currency)
        {
            return Analytics.Transaction(productId, amount, currency);
        }

        /// <summary>
        /// This overload also passes the store receipt data and its signature along with the
        /// purchase.
        /// </summary>
        public AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            return Analytics.Transaction(productId, amount, currency, receiptPurchaseData, signature);
        }
    }
}
