/*
 * Data shapes for analytics events. EventRequest is the record that MailEventManager builds,
 * stores in the persistent queue and posts as JSON. The smaller classes are payloads whose
 * serialized fields are flattened into its EventData map.
 */
using System;
using System.Collections.Generic;

namespace BoxIsland.MailEventAPI
{
    public class EventRequest
    {
        public string EventID { get; set; }
        public string UserID { get; set; }
        public int EventType { get; set; }
        public string ProfileID { get; set; }
        public string ProfileName { get; set; }
        /// <summary>
        /// Whole seconds since the Unix epoch in UTC, as filled in by
        /// MailEventManager.GetTimestamp.
        /// </summary>
        public long Timestamp { get; set; }
        public Dictionary<string, Object> EventData { get; set; }
    }

    public class AchivementEventData
    {
        public AchivementType Achievement { get; set; }
    }

    public class LevelCompleteEventData
    {
        public int LevelNumber { get; set; }
        public int TokenCount { get; set; }
        public long Time { get; set; }
        public bool IsRetry { get; set; }
        public int StarCount { get; set; }
    }

    public class TokenStatsEventData
    {
        public int TokenCount { get; set; }
    }

    public class StarStatsEventData
    {
        public int StarCount { get; set; }
    }
}
