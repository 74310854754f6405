/*
 * Stores the game's settings in Unity PlayerPrefs behind a single shared instance, with most
 * members reading and writing one key each. Bools are stored as 1/0 ints, enums as ints or
 * language codes, and the email list as a JSON array through Newtonsoft. Reads return a fixed
 * default when a key is absent, so no setup call is needed before use. Some setters call
 * PlayerPrefs.Save at once, while others leave the write to the next save. Language and
 * UnlockedTier are derived: Language detects and stores the system language on its first read, and
 * UnlockedTier is overridden by the two full-unlock flags.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace BoxIsland.Manager
{
    /// <summary>
    /// Apart from the singleton, it keeps no values in memory. Every read goes straight to
    /// PlayerPrefs, so writes made through DeleteAll or by other code using the same keys are seen
    /// at once.
    /// </summary>
    public class SettingsManager : ISettingsManager
    {
        /// <summary>
        /// Created eagerly when the class is first used. The private constructor below keeps this
        /// as the only instance.
        /// </summary>
        private static readonly SettingsManager instance = new SettingsManager();

        private SettingsManager()
        {
        }

        public static SettingsManager Instance
        {
            get { return instance; }
        }

        public string MailEventAPIUserID
        {
            // Returns null rather than an empty string when the key was never set, so callers can
            // tell an unset ID from an empty one. The key property below behaves the same way.
            get { return PlayerPrefs.GetString("MailEventAPIUserID", null); }
            set { PlayerPrefs.SetString("MailEventAPIUserID", value); }
        }

        public string MailEventAPIUserKey
        {
            get { return PlayerPrefs.GetString("MailEventAPIUserKey", null); }
            set { PlayerPrefs.SetString("MailEventAPIUserKey", value); }
        }

        /// <summary>
        /// Every bool property here is stored as 1 for true and 0 for false. Any other stored int
        /// reads as false, and a missing key reads as false.
        /// </summary>
        public bool IsSFXMuted
        {
            get { return PlayerPrefs.GetInt("IsSFXMuted", 0) == 1; }
            set { PlayerPrefs.SetInt("IsSFXMuted", value ? 1 : 0); }
        }

        public bool IsMusicMuted
        {
            get { return PlayerPrefs.GetInt("IsMusicMuted", 0) == 1; }
            set { PlayerPrefs.SetInt("IsMusicMuted", value ? 1 : 0); }
        }

        public string UserProfileJsonString
        {
            // Reads as an empty string until something has been written.
            get { return PlayerPrefs.GetString("UserProfileJsonString", string.Empty); }
            set
            {
                PlayerPrefs.SetString("UserProfileJsonString", value);
                // PlayerPrefs.Save writes all pending PlayerPrefs changes to storage now, not just
                // this key.
                PlayerPrefs.Save();
            }
        }

        public bool IsUserProfileJsonStringVersion3
        {
            get { return PlayerPrefs.GetInt("IsUserProfileJsonStringVersion3", 0) == 1; }
            set
            {
                PlayerPrefs.SetInt("IsUserProfileJsonStringVersion3", (value ? 1 : 0));
                PlayerPrefs.Save();
            }
        }

        public bool HasUnlockedFullUnlockOfEpicCodingAdventure
        {
            get { return PlayerPrefs.GetInt("HasUnlockedFullUnlockOfEpicCodingAdventure", 0) == 1; }
            set
            {
                PlayerPrefs.SetInt("HasUnlockedFullUnlockOfEpicCodingAdventure", (value ? 1 : 0));
                PlayerPrefs.Save();
            }
        }

        public bool WasGivenAFullUnlockOfEpicCodingAdventure
        {
            get { return PlayerPrefs.GetInt("WasGivenAFullUnlockOfEpicCodingAdventure", 0) == 1; }
            set
            {
                PlayerPrefs.SetInt("WasGivenAFullUnlockOfEpicCodingAdventure", (value ? 1 : 0));
                PlayerPrefs.Save();
            }
        }

        public bool HasUsedHourOfCodeFunnel
        {
            get { return PlayerPrefs.GetInt("HasUsedHourOfCodeFunnel", 0) == 1; }
            set
            {
                PlayerPrefs.SetInt("HasUsedHourOfCodeFunnel", (value ? 1 : 0));
                PlayerPrefs.Save();
            }
        }

        public AvatarType? LastActiveProfile
        {
            get
            {
                // -1 is the marker for "no profile", so a fresh install reads as null.
                var result = PlayerPrefs.GetInt("LastActiveProfile", -1);
                if (result == -1)
                    return null;

                return (AvatarType)result;
            }
            set
            {
                // A null value is written as -1, so the getter returns null again.
                PlayerPrefs.SetInt("LastActiveProfile", (int)(value ?? (AvatarType)(-1)));
                PlayerPrefs.Save();
            }
        }

        public Language Language
        {
            get
            {
                // Once a code is stored, it is parsed with ParseCode, so an unrecognized stored
                // code reads as English.
                if (PlayerPrefs.HasKey("Language"))
                    return ParseCode(PlayerPrefs.GetString("Language"));

                //system language conversion
                var lang = GetSystemLanguage();
                // This path runs only while the Language key is missing. Writing the code on the
                // next line makes later reads take the stored branch, so DefaultLanguageUsed is
                // raised once per cleared prefs. No Save is called here.
                Managers.EventManager.DefaultLanguageUsed(lang);
                PlayerPrefs.SetString("Language", LanguageConversion.GetLanguageCode(lang));
                return lang;
            }
            set
            {
                // The event is raised before the new code is stored, so a handler that reads
                // Language during it still sees the previous value.
                Managers.EventManager.LanguageSelected(value);
                PlayerPrefs.SetString("Language", LanguageConversion.GetLanguageCode(value));
            }
        }

        public IAPLevelTier UnlockedTier
        {
            get
            {
                int currentTier;
                // Either flag forces tier 3 no matter what is stored. For example, a stored value
                // of 1 with WasGivenAFullUnlockOfEpicCodingAdventure true still reads as
                // (IAPLevelTier)3. With both flags false, the stored value is used, or 0 if none
                // is stored.
                if (WasGivenAFullUnlockOfEpicCodingAdventure || HasUnlockedFullUnlockOfEpicCodingAdventure)
                {
                    currentTier = 3;
                }
                else
                {
                    currentTier = PlayerPrefs.GetInt("UnlockedTier", 0);
                }
                return (IAPLevelTier)currentTier;
            }
            // Writes the stored tier even while a flag is forcing 3. Clearing both flags makes
            // this stored value visible again.
            set { PlayerPrefs.SetInt("UnlockedTier", (int)value); }
        }

        public bool HasSeenTier1GateOpen
        {
            get { return PlayerPrefs.GetInt("HasSeenTier1GateOpen", 0) == 1; }
            set
            {
                PlayerPrefs.SetInt("HasSeenTier1GateOpen", (value ? 1 : 0));
                PlayerPrefs.Save();
            }
        }

        public bool HasSeenTier2GateOpen
        {
            get { return PlayerPrefs.GetInt("HasSeenTier2GateOpen", 0) == 1; }
            set
            {
                PlayerPrefs.SetInt("HasSeenTier2GateOpen", (value ? 1 : 0));
                PlayerPrefs.Save();
            }
        }

        public bool HasSeenTier3GateOpen
        {
            get { return PlayerPrefs.GetInt("HasSeenTier3GateOpen", 0) == 1; }
            set
            {
                PlayerPrefs.SetInt("HasSeenTier3GateOpen", (value ? 1 : 0));
                PlayerPrefs.Save();
            }
        }

        public bool ShouldPlayIAPGateAnimation
        {
            get { return PlayerPrefs.GetInt("ShouldPlayIAPGateAnimation", 0) == 1; }
            set
            {
                PlayerPrefs.SetInt("ShouldPlayIAPGateAnimation", (value ? 1 : 0));
                PlayerPrefs.Save();
            }
        }

        public IEnumerable<string> RegisteredEmails
        {
            get
            {
                // Deserializes a fresh sequence on every read, defaulting to an empty JSON array.
                // An enumeration already obtained does not change when RegisterEmail runs later.
                return
                    JsonConvert.DeserializeObject<IEnumerable<string>>(PlayerPrefs.GetString("RegisteredEmails", "[]"));
            }
        }

        public void RegisterEmail(string email)
        {
            // Loading into a HashSet collapses duplicates. For example, with ["a"] stored,
            // registering "a" again writes back ["a"], and registering "b" writes back a two-entry
            // array.
            var registeredEmails =
                JsonConvert.DeserializeObject<HashSet<string>>(PlayerPrefs.GetString("RegisteredEmails", "[]"));

            registeredEmails.Add(email);

            // The whole set is reserialized and written back. No Save call follows, unlike the
            // flag setters.
            PlayerPrefs.SetString("RegisteredEmails", JsonConvert.SerializeObject(registeredEmails));
        }

        public Language ParseCode(string code)
        {
            // Looks the code up in LanguageConversion's table; any code not in the table gives
            // English.
            if (LanguageConversion.LanguageCodeDic.ContainsKey(code))
                return LanguageConversion.LanguageCodeDic[code];
            return global::Language.English;
        }

        /// <summary>
        /// Only languages the game supports map to themselves, the Chinese Simplified and
        /// Traditional variants to Chinese; all others fall back to English.
        /// </summary>
        private static Language GetSystemLanguage()
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Afrikaans:
                    return global::Language.English;
                case SystemLanguage.Arabic:
                    return global::Language.English;
                case SystemLanguage.Basque:
                    return global::Language.English;
                case SystemLanguage.Belarusian:
                    return global::Language.English;
                case SystemLanguage.Bulgarian:
                    return global::Language.English;
                case SystemLanguage.Catalan:
                    return global::Language.English;
                case SystemLanguage.Chinese:
                    return global::Language.Chinese;
                case SystemLanguage.ChineseSimplified:
                    return global::Language.Chinese;
                case SystemLanguage.ChineseTraditional:
                    return global::Language.Chinese;
                case SystemLanguage.Czech:
                    return global::Language.Czech;
                case SystemLanguage.Danish:
                    return global::Language.Danish;
                case SystemLanguage.Dutch:
                    return global::Language.Dutch;
                case SystemLanguage.English:
                    return global::Language.English;
                case SystemLanguage.Estonian:
                    return global::Language.English;
                case SystemLanguage.Faroese:
                    return global::Language.English;
                case SystemLanguage.Finnish:
                    return global::Language.Finnish;
                case SystemLanguage.French:
                    return global::Language.French;
                case SystemLanguage.German:
                    return global::Language.German;
                case SystemLanguage.Greek:
                    return global::Language.Greek;
                case SystemLanguage.Hebrew:
                    return global::Language.Hebrew;
                case SystemLanguage.Hungarian:
                    return global::Language.Hungarian;
                case SystemLanguage.Icelandic:
                    return global::Language.Icelandic;
                case SystemLanguage.Indonesian:
                    return global::Language.Indonesian;
                case SystemLanguage.Italian:
                    return global::Language.Italian;
                case SystemLanguage.Japanese:
                    return global::Language.Japanese;
                case SystemLanguage.Korean:
                    return global::Language.Korean;
                case SystemLanguage.Latvian:
                    return global::Language.English;
                case SystemLanguage.Lithuanian:
                    return global::Language.English;
                case SystemLanguage.Norwegian:
                    return global::Language.Norwegian;
                case SystemLanguage.Polish:
                    return global::Language.Polish;
                case SystemLanguage.Portuguese:
                    return global::Language.Portuguese;
                case SystemLanguage.Romanian:
                    return global::Language.Romanian;
                case SystemLanguage.Russian:
                    return global::Language.Russian;
                case SystemLanguage.SerboCroatian:
                    return global::Language.English;
                case SystemLanguage.Slovak:
                    return global::Language.English;
                case SystemLanguage.Slovenian:
                    return global::Language.English;
                case SystemLanguage.Spanish:
                    return global::Language.Spanish;
                case SystemLanguage.Swedish:
                    return global::Language.Swedish;
                case SystemLanguage.Thai:
                    return global::Language.English;
                case SystemLanguage.Turkish:
                    return global::Language.Turkish;
                case SystemLanguage.Ukrainian:
                    return global::Language.English;
                case SystemLanguage.Vietnamese:
                    return global::Language.Vietnamese;
                default:
                    return global::Language.English;
            }
        }

        public void DeleteAll()
        {
            // Clears every key in PlayerPrefs, including keys not named in this class. After this,
            // every read here returns its default, and the next Language read detects the system
            // language again.
            PlayerPrefs.DeleteAll();
        }

        public bool HasVariantFor(EnvironmentType environment)
        {
            // The key is "SelectedVariantFor" followed by the enum value's name, so each
            // environment value gets its own key. This tells whether GetSelectedVariantFor is
            // returning a stored value or its fallback.
            return PlayerPrefs.HasKey("SelectedVariantFor" + environment);
        }

        public string GetSelectedVariantFor(EnvironmentType environment)
        {
            // Returns "sd" when nothing has been stored for this environment.
            return PlayerPrefs.GetString("SelectedVariantFor" + environment, "sd");
        }

        public void SetSelectedVariantFor(EnvironmentType environment, string value)
        {
            PlayerPrefs.SetString("SelectedVariantFor" + environment, value);
        }

        public bool GetIsDownScaleResoultionFor(EnvironmentType environment)
        {
            return PlayerPrefs.GetInt("DownScaleResoultionFor" + environment, 0) == 1;
        }

        public void SetIsDownScaleResoultionFor(EnvironmentType environment, bool value)
        {
            // Each environment's flag is stored under its own key, built the same way as the
            // variant keys.
            PlayerPrefs.SetInt("DownScaleResoultionFor" + environment, (value ? 1 : 0));
            // The shared flag stays set while any environment is still downscaled.
            PlayerPrefs.SetInt("HasDownScaledForAnyEvnironment", (Radiant.Core.Utils.EnumValues<EnvironmentType>().Any(GetIsDownScaleResoultionFor) ? 1 : 0));
        }

        public bool HasDownScaledForAnyEvnironment()
        {
            // Reads the aggregate flag last written by SetIsDownScaleResoultionFor instead of
            // checking every environment. It reads false until that setter has run at least once.
            return PlayerPrefs.GetInt("HasDownScaledForAnyEvnironment", 0) == 1;
        }

        public int LastSelectedHourOfCodeDifficulty
        {
            get
            {
                // Reads -1 when no difficulty has been stored.
                return PlayerPrefs.GetInt("LastSelectedHourOfCodeDifficulty", -1);
            }
            set
            {
                PlayerPrefs.SetInt("LastSelectedHourOfCodeDifficulty", value);
                PlayerPrefs.Save();
            }
        }
    }
}
