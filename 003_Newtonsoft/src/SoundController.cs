using UnityEngine;

/// <summary>
/// Plays the music and the one-shot sounds on two AudioSources of one kept object; the mute
/// choices are kept in the settings. Clips are loaded by name from Resources/Sounds.
/// </summary>
public static class SoundController
{
    public enum SongType { Menu, WorldMap, Oasis, Forest, Volcano }

    #region Constants
    private const float DEFAULT_VOLUME = 1f;
    private const float SIMULATION_VOLUME = 0.5f;
    private const float RESULTS_VOLUME = 0.3f;
    #endregion

    #region Fields
    private static AudioSource s_music;
    private static AudioSource s_effects;
    #endregion

    #region Properties
    public static bool IsMusicMuted { get { return Managers.SettingsManager.IsMusicMuted; } }
    public static bool IsSFXMuted { get { return Managers.SettingsManager.IsSFXMuted; } }

    private static AudioSource Music { get { CreateSources(); return s_music; } }
    private static AudioSource Effects { get { CreateSources(); return s_effects; } }
    #endregion

    #region Music
    /// <summary>
    /// Starts the song from the beginning, even when it is already playing.
    /// </summary>
    public static void PlaySong(SongType song)
    {
        Music.clip = Resources.Load<AudioClip>("Sounds/" + song);
        Music.Play();
    }

    public static void StopSong()
    {
        Music.Stop();
    }

    /// <summary>
    /// The music is turned down while a program runs and on the results, so their sounds are heard.
    /// </summary>
    public static void SetDefaultVolume()
    {
        Music.volume = DEFAULT_VOLUME;
    }

    public static void SetSimulationVolume()
    {
        Music.volume = SIMULATION_VOLUME;
    }

    public static void SetResultsVolume()
    {
        Music.volume = RESULTS_VOLUME;
    }

    public static void SetMuteMusic(bool mute)
    {
        Managers.SettingsManager.IsMusicMuted = mute;
        Music.mute = mute;
    }
    #endregion

    #region Sound effects
    public static void SetMuteSFX(bool mute)
    {
        Managers.SettingsManager.IsSFXMuted = mute;
        Effects.mute = mute;
    }

    public static void PlayButtonClick() { PlaySound("ButtonClick"); }
    public static void PlayPlayButtonClick() { PlaySound("PlayButtonClick"); }
    public static void PlayColorPaletteClick() { PlaySound("ColorPaletteClick"); }
    public static void PlayTokenSpawnerClick() { PlaySound("TokenSpawnerClick"); }
    public static void PlayTrashSound() { PlaySound("Trash"); }
    public static void PlayBrigdeToLevelScene() { PlaySound("BridgeToLevelScene"); }

    /// <summary>
    /// Each result star (index 0 to 2) has its own sound.
    /// </summary>
    public static void PlayResutlScreenStarSound(int index) { PlaySound("ResultScreenStar" + index); }

    private static void PlaySound(string name)
    {
        Effects.clip = Resources.Load<AudioClip>("Sounds/" + name);
        Effects.Play();
    }
    #endregion

    /// <summary>
    /// Made on first use and kept across scenes; the mute choices are applied here.
    /// </summary>
    private static void CreateSources()
    {
        if (s_music != null) return;
        var soundObject = new GameObject { name = "SoundController" };
        Object.DontDestroyOnLoad(soundObject);
        s_music = soundObject.AddComponent<AudioSource>();
        s_music.loop = true;
        s_music.mute = IsMusicMuted;
        s_effects = soundObject.AddComponent<AudioSource>();
        s_effects.mute = IsSFXMuted;
    }
}
