/*
 * Game event logging: level starts and ends, simulation results, funnel and achievement use,
 * mail-event and purchase outcomes, language choices and the user id. It also exposes the
 * analytics sender it goes through and a call that sends stats.
 */
using BoxIsland.IAP;
using BoxIsland.MailEventAPI;
using UnityEngine.Purchasing;

public interface IEventManager
{
    IAnalyticsSender AnalyticsSender { get; }
    void LogSimulation(int stars, int tokenCount, bool interrupted);
    void LevelStarts(int levelSelected);
    void LevelEnds();
    void FunnelUsed(bool cornerButtonUsed);
    void AchievementUnlocked(AchivementType type);
    void SendStats();
    void LogMailEventSendError(int returnCode, APIEventType eventType);
    void LogIAPPurchaseSuccess(string productID, IAPLevelTier newTier);
    void LogIAPPurchaseError(PurchaseError error, IAPLevelTier tier);
    void LogIAPInitializeError(InitializationFailureReason error);
    void LogIAPRestoreError(RestoreError error);
    void LogRestoreProgressionFromVersion_1_0();
    void LanguageSelected(Language language);
    void DefaultLanguageUsed(Language language);
    void SetUserId(string userID);
}
