/*
 * Describes the app-wide settings: mail API credentials, audio mutes, the user profile JSON string
 * and its version flag, language, full-unlock flags, the unlocked purchase tier, registered
 * emails, tier gate flags and per-environment choices. DeleteAll removes them.
 */
using System.Collections.Generic;

public interface ISettingsManager
{
    string MailEventAPIUserID { get; set; }
    string MailEventAPIUserKey { get; set; }

    bool IsMusicMuted { get; set; }
    bool IsSFXMuted { get; set; }
    string UserProfileJsonString { get; set; }
    bool HasUsedHourOfCodeFunnel { get; set; }
    /// <summary>
    /// This value is nullable, so "no last active profile" is distinct from every AvatarType value.
    /// </summary>
    AvatarType? LastActiveProfile { get; set;  }
    Language ParseCode(string code);
    Language Language { get; set; }

    bool HasUnlockedFullUnlockOfEpicCodingAdventure { get; set; }
    bool WasGivenAFullUnlockOfEpicCodingAdventure { get; set; }

    /// <summary>
    /// These are per-environment choices: whether a variant exists, which variant is selected, and
    /// whether the resolution is downscaled for that environment or for any environment.
    /// </summary>
    bool HasVariantFor(EnvironmentType environment);
    string GetSelectedVariantFor(EnvironmentType environment);
    void SetSelectedVariantFor(EnvironmentType environment, string variant);
    void SetIsDownScaleResoultionFor(EnvironmentType environment, bool value);
    bool GetIsDownScaleResoultionFor(EnvironmentType environment);
    bool HasDownScaledForAnyEvnironment();

    IAPLevelTier UnlockedTier { get; set; }

    IEnumerable<string> RegisteredEmails { get; }
    void RegisterEmail(string email);

    bool HasSeenTier1GateOpen { get; set; }
    bool HasSeenTier2GateOpen { get; set; }
    bool HasSeenTier3GateOpen { get; set; }

    bool ShouldPlayIAPGateAnimation { get; set; }

    bool IsUserProfileJsonStringVersion3 { get; set; }

    void DeleteAll();
}
