/*
 * Plain property holders for event payloads: an achievement type, a finished level's number,
 * tokens, time, retry flag and stars, and standalone token and star totals.
 */
using BoxIsland.MailEventAPI;

namespace BoxIsland.Manager {
	public class AchivementEventData {
		public MailEventAPI.AchivementType Achievement {
			get; set;
		}
	}

	public class LevelCompleteEventData {
		public int LevelNumber { get; set; }
		public int TokenCount { get; set; }
		public long Time { get; set; }
		public bool IsRetry { get; set; }
		public int StarCount { get; set; }
	}

	public class TokenStatsEventData {
		public int TokenCount { get; set; }
	}

	public class StarStatsEventData {
		public int StarCount { get; set; }
	}
}
