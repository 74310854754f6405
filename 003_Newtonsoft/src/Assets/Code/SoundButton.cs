/*
 * Toggles mute for either sound effects or music and shows the matching sprite. Start reads the
 * initial muted flag from SoundController for the configured type. Each click flips the local
 * flag, refreshes the sprite and writes the new value back to SoundController.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Code
{
    public class SoundButton : MonoBehaviour, IPointerClickHandler
    {
        public Sprite soundSprite;
        public Sprite mutedSoundSprite;

        public SoundButtonType SoundButtonType;

        private bool _soundMuted;
        private Image _buttonImage;

        void Awake()
        {
            // Cached for updateSprite, so the button needs an Image on the same object.
            _buttonImage = GetComponent<Image>();
        }

        void Start()
        {
            switch (SoundButtonType)
            {
                case SoundButtonType.soundEffectsVolume:
                    _soundMuted = SoundController.IsSFXMuted;
                    break;
                case SoundButtonType.musicVolume:
                    _soundMuted = SoundController.IsMusicMuted;
                    break;
            }
             updateSprite();
        }

        public void updateSprite()
        {
            _buttonImage.sprite = _soundMuted ? mutedSoundSprite : soundSprite;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            SoundController.PlayButtonClick();
            // The flag flips first, so the sprite and SoundController both get the new state.
            _soundMuted = !_soundMuted;
            updateSprite();
            switch (SoundButtonType)
            {
                case SoundButtonType.soundEffectsVolume:                                        
                    SoundController.SetMuteSFX(_soundMuted);                    
                    break;
                case SoundButtonType.musicVolume:
                    SoundController.SetMuteMusic(_soundMuted);                    
                    break;
            }
        }
    }
}
