/*
 * A debug button that flashes its image when pressed and applies one preset chosen by Type. The
 * presets toggle the static FPS counter flag, unlock all levels with full stars and story flags,
 * or write random progress straight into PlayerPrefs. The flash is cleared to transparent after
 * 0.75 seconds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PrefReseter : MonoBehaviour, IPointerDownHandler{

    public static bool ShowFPSCounters { get; private set; }

    public enum PreferenceResetterType
    {
        ShowFPSCounters,
        UnlockAllLevels,
        LockIAPGates
    }
    public PreferenceResetterType Type;
    public Color FlashColor;

    void Start()
    {
        Destroy(gameObject);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        GetComponent<Image>().color = FlashColor;

        switch (Type)
        {
            case PreferenceResetterType.ShowFPSCounters:
                ShowFPSCounters = !ShowFPSCounters;
                break;
            case PreferenceResetterType.UnlockAllLevels:
                Managers.SettingsManager.HasUnlockedFullUnlockOfEpicCodingAdventure = true;
                Managers.UserProfileManager.UnlockedLevel = Managers.LevelManager.LevelCount;
                Managers.SettingsManager.UnlockedTier = IAPLevelTier.Tier3;
                Managers.UserProfileManager.HasSeenForestStoryEnd = true;
                Managers.UserProfileManager.HasSeenOasisStoryEnd = true;
                Managers.UserProfileManager.HasSeenRepeatStory = true;
                Managers.UserProfileManager.HasSeenConditionalStory = true;
                Managers.UserProfileManager.HasSeenStoryBeginning = true;
                // Gives each level index from 0 to LevelCount - 1 three stars.
                for (int i = 0; i < Managers.LevelManager.LevelCount; i++)
                {
                    Managers.UserProfileManager.SetStars(i, 3);
                }
                break;
            case PreferenceResetterType.LockIAPGates:
                Managers.SettingsManager.HasUnlockedFullUnlockOfEpicCodingAdventure = false;
                // The integer Random.Range excludes its upper bound, so this picks 5 to 99 levels,
                // and stars likewise range from 1 to 3.
                var unlockedLevelCount = Random.Range(5, 100);
                // Writes PlayerPrefs keys directly rather than going through the managers.
                PlayerPrefs.SetInt("UnlockedLevel", unlockedLevelCount);
                for (int i = 0; i < unlockedLevelCount; i++)
                {
                    PlayerPrefs.SetInt("LevelStars"+i,Random.Range(1, 4));
                    PlayerPrefs.SetFloat("TimeSpent"+i,Random.Range(1f, 3f));
                    PlayerPrefs.SetFloat("TimeSpent3Stars"+i,Random.Range(5f, 7f));
                }
                break;
        }
        StartCoroutine(Utils.Wait(0.75f, () => GetComponent<Image>().color = Color.clear)); 
    }
}
