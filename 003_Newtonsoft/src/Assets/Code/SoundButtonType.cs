/*
 * Names the two volume settings a sound button can control: sound effects or music.
 */
namespace Assets.Code
{
    public enum SoundButtonType
    {
        soundEffectsVolume,
        musicVolume
    }
}
