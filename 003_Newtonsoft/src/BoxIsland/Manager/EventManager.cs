/*
 * Turns gameplay and store outcomes into analytics events and mail-event API records, and keeps
 * per-level play time in the user profile. A level session starts with LevelStarts, which records
 * the start time and loads stored totals. LogSimulation then closes the session through LevelEnds,
 * sends a simulation event and, for a successful run, level-complete and three-star events.
 * Session state lives in private fields shared across these calls, so LevelStarts must run before
 * LogSimulation for the level number and timings to be meaningful. Most event methods return early
 * with a debug warning when AnalyticsEnabled is false, while mail-event records are gated
 * separately by CustomAnalyticsEnabled.
 */
using System;
using System.Collections.Generic;
using BoxIsland.IAP;
using BoxIsland.MailEventAPI;
using UnityEngine;
using UnityEngine.Purchasing;
using SmartLocalization;
namespace BoxIsland.Manager
{
	public class EventManager : IEventManager
	{
		/// <summary>
		/// Level numbers whose first completion unlocks an achievement in LevelUnlocked; completing
		/// any other level unlocks none.
		/// </summary>
		const int JUNIOR_LEVEL = 30;
		const int CHAMPION_LEVEL = 60;
		const int MASTER_LEVEL = 100;
		/// <summary>
		/// A purchase counts as following Hour of Code play only when the summed Hour of Code stars
		/// exceed this, so exactly 10 stars does not qualify.
		/// </summary>
		const int HOUR_OF_CODE_STAR_THREASHOLD = 10;
	
		/// <summary>
		/// Level of the current session, set in LevelStarts and used in every event and profile
		/// write until the next LevelStarts.
		/// </summary>
		int _currentLevel;
		/// <summary>
		/// Accumulated seconds loaded from the profile in LevelStarts and written back, with this
		/// session added, in LevelEnds: _totalLevelTime grows until the level has any stars,
		/// _threeStarsTime until it has three.
		/// </summary>
		double _totalLevelTime;
		double _threeStarsTime;
		/// <summary>
		/// Set in LevelStarts when the matching total should grow; LevelEnds adds time only for set
		/// flags and then clears them, so a second LevelEnds without a new LevelStarts adds
		/// nothing.
		/// </summary>
		bool _isLevelUnfinished;
		bool _isLevelNotFullySolved;
		double _levelStartTime; //Unix time in seconds

		private EventManager()
		{
			// Debug warnings are on from the start; callers can switch them off through the
			// property.
			EnableDebugLog = true;
		}

		/// <summary>
		/// Created once when the type is initialised; the private constructor leaves Instance as
		/// the only way to reach it.
		/// </summary>
		private static readonly EventManager instance = new EventManager();
		/// <summary>
		/// Static field filled from the sender singleton the first time this type is used; the
		/// AnalyticsSender property exposes it.
		/// </summary>
		private static IAnalyticsSender _analyticsManager = BoxIsland.Manager.AnalyticsSender.Instance;

		public IAnalyticsSender AnalyticsSender { get { return _analyticsManager; } }
		public static EventManager Instance { get { return instance; } }
		public bool EnableDebugLog { get; set; }

		/// <summary>
		/// LevelEnds runs first so the times saved and sent include this attempt. The simulation
		/// event is always attempted, while completion events follow only for a run with stars that
		/// was not interrupted.
		/// </summary>
		public void LogSimulation (int stars, int tokenCount, bool interrupted)
		{
			//Level ends
			LevelEnds ();

			//Simulated
			Simulated (stars, tokenCount, interrupted);

			// The profile's star count is read as it stands at this point: stored 0 with stars 3
			// sends both the level-complete and three-star events with IsRetry false, while stored
			// 2 with stars 3 sends only the three-star event with IsRetry true.
			if (stars > 0 && !interrupted) 
			{
				//Level unlocked
				var isFirstComplete = Managers.UserProfileManager.GetStarsForLevel (_currentLevel) == 0;
				if (isFirstComplete) 
				{
					LevelUnlocked (stars, tokenCount, isFirstComplete);
				}

				//Three stars
				if (stars == 3 && Managers.UserProfileManager.GetStarsForLevel (_currentLevel) != 3) 
				{
					ThreeStars (isFirstComplete, tokenCount);
				}
			}
		}

		/// <summary>
		/// Starts timing a level session; stored totals are read here so LevelEnds can add this
		/// session to them.
		/// </summary>
		public void LevelStarts (int levelSelected)
		{
			_currentLevel = levelSelected;
			// Seconds since the Unix epoch as a double, keeping fractions of a second; LevelEnds
			// subtracts a value computed the same way.
			_levelStartTime = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
			// Flags left by a level that never ended are dropped.
			_isLevelUnfinished = _isLevelNotFullySolved = false;

			//Need to send time window since total level
			if (Managers.UserProfileManager.GetStarsForLevel (levelSelected) == 0) 
			{
				// Only a level without stars adds to its time-to-first-completion total.
				_isLevelUnfinished = true;
				_totalLevelTime = Managers.UserProfileManager.GetTimeSpent (levelSelected);
			}

			//Need to send time window for three stars
			if (Managers.UserProfileManager.GetStarsForLevel (levelSelected) != 3) 
			{
				// A level below three stars keeps adding to its time-to-three-stars total, which
				// also counts earlier completions with fewer stars.
				_threeStarsTime = Managers.UserProfileManager.GetThreeStarsTimeSpent (levelSelected);
				_isLevelNotFullySolved = true;
			}
		}

		public void LevelEnds () 
		{
			var now = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
			// Example: start 1000.0 s, now 1045.5 s and a stored total of 120 gives 165.5 saved.
			var elapsedTime = now - _levelStartTime;
			if (_isLevelUnfinished) 
			{
				_totalLevelTime += elapsedTime;
				Managers.UserProfileManager.SetTimeSpent (_currentLevel, _totalLevelTime);
				_isLevelUnfinished = false;
			}
			if (_isLevelNotFullySolved) 
			{
				_threeStarsTime += elapsedTime;
				Managers.UserProfileManager.SetThreeStarsTimeSpent (_currentLevel, _threeStarsTime);
				_isLevelNotFullySolved = false;
			}
		}

		/// <summary>
		/// Sent for every finished or interrupted simulation, whatever the star count.
		/// </summary>
		void Simulated (int numberOfStars, int tokenCount, bool userInterrupted)
		{
			if (!AnalyticsSender.AnalyticsEnabled) 
			{
				if (EnableDebugLog)
					Debug.LogWarning ("No events will be sent when playing from the editor");
				return;
			}

			AnalyticsSender.CustomEvent (GetCustomNameForGameEdition ("Simulation"), new Dictionary<string, object> () 
			{
				{ "LevelID", _currentLevel },
				{ "NumberOfStars", numberOfStars },
				{ "TokenCount", tokenCount },
				{ "UserInterrupted", userInterrupted }
			});
		}

		/// <summary>
		/// Adds edition and difficulty to event names only in the Hour of Code edition, so
		/// "Simulation" at difficulty 1 becomes "Simulation_HourOfCode_Age9-11". A difficulty other
		/// than 0, 1 or 2 gives the suffix "normal".
		/// </summary>
		static string GetCustomNameForGameEdition (string name)
		{
			if (Managers.GameEditionManager.ActiveEdition == GameEdition.HourOfCode) 
			{
				string diffString = "normal";
				switch (Managers.GameEditionManager.ActiveDifficulty) {
				case 0:
					diffString = "Age6-8";
					break;
				case 1:
					diffString = "Age9-11";
					break;
				case 2:
					diffString = "Age12+";
					break;
				}
				return name + "_HourOfCode_" + diffString;
			} 
			else 
			{
				return name;
			}
		}

		/// <summary>
		/// The mail-event record and achievement checks depend only on CustomAnalyticsEnabled, so
		/// they still go out when AnalyticsEnabled is false and the later return skips the rest.
		/// </summary>
		void LevelUnlocked (int numberOfStars, int tokenCount, bool isFirstComplete)
		{
			//Send to mail event API
			if (AnalyticsSender.CustomAnalyticsEnabled) 
			{
				// Time is the accumulated seconds cut to whole seconds, so 165.9 becomes 165.
				Managers.MailEventManager.GenerateEvent (APIEventType.LEVEL_COMPLETE, new LevelCompleteEventData () 
				{
					LevelNumber = _currentLevel, 
					StarCount = numberOfStars,
				 	TokenCount = tokenCount,
					Time = (long)_totalLevelTime,
					IsRetry = !isFirstComplete
				});
				//Check for achievements
				if (_currentLevel == JUNIOR_LEVEL) 
				{
					AchievementUnlocked (AchivementType.JUNIOR_CODER);
				} else if (_currentLevel == CHAMPION_LEVEL) 
				{
					AchievementUnlocked (AchivementType.CHAMPION_CODER);
				} else if (_currentLevel == MASTER_LEVEL) 
				{
					AchievementUnlocked (AchivementType.MASTER_CODER);
				}
			}
            
			//Send to Unity Analytics
			if (!AnalyticsSender.AnalyticsEnabled) 
			{
				if (EnableDebugLog)
					Debug.LogWarning ("No events will be sent when playing from the editor");
				return;
			}

			// Reached only when AnalyticsEnabled is true, so the all-levels check is skipped
			// entirely otherwise.
			HasFinishedAllLevels ();

			// Two events: one shared name with the level in a field, such as "Level_007" for level
			// 7 through the D3 format, and one whose name carries the level itself.
			AnalyticsSender.CustomEvent (GetCustomNameForGameEdition ("LevelComplete"), new Dictionary<string, object> () 
			{
				{ "LevelName", "Level_" + _currentLevel.ToString ("D3") },
				{ "Stars", numberOfStars },
				{ "Tokens", tokenCount },
				{ "Time", _totalLevelTime }
			});

			AnalyticsSender.CustomEvent (GetCustomNameForGameEdition ("LevelComplete_" + _currentLevel.ToString ("D3")), new Dictionary<string, object> () 
			{
				{ "Stars", numberOfStars },
				{ "Tokens", tokenCount },
				{ "Time", _totalLevelTime }
			});
		}

		/// <summary>
		/// Checks levels 1 to 19 and stops at the first one without stars; the 20th is the level being
		/// completed, whose stars are stored after this call. The event is sent once, because the
		/// profile flag is set afterwards.
		/// </summary>
		void HasFinishedAllLevels ()
		{
			if (Managers.GameEditionManager.ActiveEdition == GameEdition.HourOfCode && !Managers.UserProfileManager.HasFinishedAllLevels) 
			{
				var hasFinished = true;
				// Stars are summed only up to the first level without stars; when all 19 have
				// stars, TotalStars is their sum and leaves out level 20.
				int totalNumberOfStars = 0;
				for (int i = 1; i < 20; ++i)
				{
					var numberOfStars = Managers.UserProfileManager.GetStarsForLevel (i);
					totalNumberOfStars += numberOfStars;
					if (numberOfStars == 0)
					{
						hasFinished = false;
						break;
					}
				}
				if (hasFinished) {
					AnalyticsSender.CustomEvent (GetCustomNameForGameEdition ("HasCompletedAllLevels"), new Dictionary<string, object> () 
					{
						{ "TotalStars", totalNumberOfStars },
						{ "TotalTokens", Managers.UserProfileManager.TotalTokens }
					});

					Managers.UserProfileManager.HasFinishedAllLevels = true;
				}
			}
		}

		/// <summary>
		/// Time is the accumulated time-to-three-stars; no mail-event record is sent for this case.
		/// </summary>
		void ThreeStars (bool isFirstComplete, int tokenCount)
		{
			//Send to Unity Analytics
			if (!AnalyticsSender.AnalyticsEnabled) 
			{
				if (EnableDebugLog)
					Debug.LogWarning ("No events will be sent when playing from the editor");
				return;
			}
			
			AnalyticsSender.CustomEvent (GetCustomNameForGameEdition ("ThreeStars"), new Dictionary<string, object> () 
			{
				{ "LevelName", "Level_" + _currentLevel.ToString ("D3") },
				{ "Time", _threeStarsTime },
				{ "Tokens", tokenCount },
				{ "IsRetry", !isFirstComplete }
			});
			
			AnalyticsSender.CustomEvent (GetCustomNameForGameEdition ("ThreeStars_" + _currentLevel.ToString ("D3")), new Dictionary<string, object> () 
			{
				{ "Time", _threeStarsTime },
				{ "Tokens", tokenCount },
				{ "IsRetry", !isFirstComplete }
			});
		}

		/// <summary>
		/// Sends at most once per settings store: the settings flag is set after the first send,
		/// and calls made while AnalyticsEnabled is false neither send nor set it.
		/// </summary>
		public void FunnelUsed (bool cornerButtonUsed)
		{
			if (!AnalyticsSender.AnalyticsEnabled) 
			{
				if (EnableDebugLog)
					Debug.LogWarning ("No events will be sent when playing from the editor");
				return;
			}
			if (Managers.SettingsManager.HasUsedHourOfCodeFunnel)
				return;
			AnalyticsSender.CustomEvent ("FunnelUsed", new Dictionary<string, object> () 
			{
				{ "CornerButtonUsed", cornerButtonUsed }
			});
			Managers.SettingsManager.HasUsedHourOfCodeFunnel = true;
		}

		/// <summary>
		/// Public so other code can report achievements; gated only by CustomAnalyticsEnabled.
		/// </summary>
		public void AchievementUnlocked (AchivementType type)
		{
			if (!AnalyticsSender.CustomAnalyticsEnabled)
				return;

			Managers.MailEventManager.GenerateEvent (APIEventType.ACHIVEMENT, new AchivementEventData () 
			{
				Achievement = type
			});
		}

		/// <summary>
		/// Sends two separate records: the token total from the profile and the star total from the
		/// level manager.
		/// </summary>
		public void SendStats ()
		{
			if (!AnalyticsSender.CustomAnalyticsEnabled)
				return;
				
			Managers.MailEventManager.GenerateEvent (APIEventType.TOKEN_STATS, new TokenStatsEventData () 
			{
				TokenCount = Managers.UserProfileManager.TotalTokens
			});
			
			Managers.MailEventManager.GenerateEvent (APIEventType.STAR_STATS, new StarStatsEventData () 
			{
				StarCount = Managers.LevelManager.TotalNumberOfStarsReceived
			});
		}

		public void LogMailEventSendError (int returnCode, APIEventType eventType)
		{
			if (!AnalyticsSender.AnalyticsEnabled) 
			{
				if (EnableDebugLog)
					Debug.LogWarning ("No events will be sent when playing from the editor");
				return;
			}
			// The return code is prefixed so it is sent as a string, so 3 becomes "code_3".
			AnalyticsSender.CustomEvent ("MailEventValidationError", new Dictionary<string, object> () 
			{
				{ "RetrunCodeStr", "code_" + returnCode},
				{ "EventType", eventType.ToString() }
			});
		}

		public void LogIAPPurchaseSuccess (string productID, IAPLevelTier newTier)
		{
			if (!AnalyticsSender.AnalyticsEnabled) 
			{
				if (EnableDebugLog)
					Debug.LogWarning ("No events will be sent when playing from the editor");
				return;
			}
			// Stars across Hour of Code difficulties 0, 1 and 2, the same three age bands used in
			// GetCustomNameForGameEdition.
			int a6_8Stars = Managers.UserProfileManager.GetTotalStars (GameEdition.HourOfCode, 0);
			int a9_11Stars = Managers.UserProfileManager.GetTotalStars (GameEdition.HourOfCode, 1);
			int a12plusStars = Managers.UserProfileManager.GetTotalStars (GameEdition.HourOfCode, 2);
			int totalStars = a6_8Stars + a9_11Stars + a12plusStars;
			AnalyticsSender.CustomEvent ("IAPPurchaseSuccess", new Dictionary<string, object> () 
			{
				{ "ProductID", productID },
				{ "NewTier",  newTier.ToString () },
				{ "HourOfCodeStars", totalStars }
			});
			// Above the threshold, a breakdown event is sent, followed by one event for the band
			// with the most stars.
			if (totalStars > HOUR_OF_CODE_STAR_THREASHOLD) 
			{
				AnalyticsSender.CustomEvent ("PurchaseAfterHourOfCode", new Dictionary<string, object> () 
				{
					{ "ProductID", productID },
					{ "HourOfCode_Stars_Age6_8", a6_8Stars },
					{ "HourOfCode_Stars_Age9_11", a9_11Stars },
					{ "HourOfCode_Stars_Age12+", a12plusStars }
				});
				// Ties go to the higher band: 6-8 wins only when strictly above both others, and
				// otherwise 9-11 must beat 12+. So 8, 8, 2 reports 9-11 and 5, 8, 8 reports 12+.
				if (a6_8Stars > a9_11Stars && a6_8Stars > a12plusStars)
				{
					AnalyticsSender.CustomEvent ("PurchaseAfterHourOfCode_Age6_8", new Dictionary<string, object> () 
                    {
                        { "ProductID", productID },
                        { "HourOfCode_Stars", a6_8Stars },
                    });
				}
				else if (a9_11Stars > a12plusStars)
				{
					AnalyticsSender.CustomEvent ("PurchaseAfterHourOfCode_Age9_11", new Dictionary<string, object> () 
					{
						{ "ProductID", productID },
						{ "HourOfCode_Stars", a9_11Stars },
					});
				}
				else
				{
					AnalyticsSender.CustomEvent ("PurchaseAfterHourOfCode_Age12plus", new Dictionary<string, object> () 
					{
						{ "ProductID", productID },
						{ "HourOfCode_Stars", a12plusStars },
					});
				}
			}
		}

		public void LogIAPPurchaseError (PurchaseError error, IAPLevelTier tier)
		{
			if (!AnalyticsSender.AnalyticsEnabled) 
			{
				if (EnableDebugLog)
					Debug.LogWarning ("No events will be sent when playing from the editor");
				return;
			}
			AnalyticsSender.CustomEvent ("IAPPurchaseError", new Dictionary<string, object> () 
			{
				{ "Error", error.ToString ()},
				{ "Tier", tier.ToString() }
			});
		}

		public void LogIAPInitializeError (InitializationFailureReason error)
		{
			if (!AnalyticsSender.AnalyticsEnabled) 
			{
				if (EnableDebugLog)
					Debug.LogWarning ("No events will be sent when playing from the editor");
				return;
			}
			AnalyticsSender.CustomEvent ("IAPInitializeError", new Dictionary<string, object> () 
			{
				{ "Error", error.ToString ()}
			});
		}

		public void LogIAPRestoreError (RestoreError error)
		{
			if (!AnalyticsSender.AnalyticsEnabled) 
			{
				if (EnableDebugLog)
					Debug.LogWarning ("No events will be sent when playing from the editor");
				return;
			}
			AnalyticsSender.CustomEvent ("IAPRestoreError", new Dictionary<string, object> () 
			{
				{ "Error", error.ToString ()}
			});
		}

		public void LogRestoreProgressionFromVersion_1_0 ()
		{
			if (!AnalyticsSender.AnalyticsEnabled) 
			{
				if (EnableDebugLog)
					Debug.LogWarning ("No events will be sent when playing from the editor");
				return;
			}
			AnalyticsSender.CustomEvent ("RestoreProgressionFromVersion_1_0", new Dictionary<string, object> ());
		}

		/// <summary>
		/// Sends the chosen language together with the device system language so the two can be
		/// compared.
		/// </summary>
		public void LanguageSelected (Language language)
		{
			//Send to Unity Analytics
			if (!AnalyticsSender.AnalyticsEnabled) 
			{
				if (EnableDebugLog)
					Debug.LogWarning ("No events will be sent when playing from the editor");
				return;
			}
			
			AnalyticsSender.CustomEvent ("LanguageSelected", new Dictionary<string, object> () 
			{
				{ "SelectedLanguage", language.ToString() },
				{ "SystemLanguage", Application.systemLanguage.ToString() }
			});
		}

		public void DefaultLanguageUsed (Language language)
		{
			//Send to Unity Analytics
			if (!AnalyticsSender.AnalyticsEnabled) 
			{
				if (EnableDebugLog)
					Debug.LogWarning ("No events will be sent when playing from the editor");
				return;
			}
			
			AnalyticsSender.CustomEvent ("DefaultLanguageUsed", new Dictionary<string, object> () 
			{
				{ "SelectedLanguage", language.ToString() },
				{ "SystemLanguage", Application.systemLanguage.ToString() }
			});
		}

		/// <summary>
		/// The marker event is sent before SetUserId is applied; unlike the other senders, this
		/// method has no AnalyticsEnabled check.
		/// </summary>
		public void SetUserId (string userID)
		{
			AnalyticsSender.CustomEvent ("UnifiedUserID", new Dictionary<string, object> ());
			AnalyticsSender.SetUserId (userID);
		}
	}
}
