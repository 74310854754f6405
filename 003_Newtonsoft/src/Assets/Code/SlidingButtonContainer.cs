/*
 * Opens and closes a sliding button panel on click, and can show a transparent overlay that closes
 * the panel again when clicked. Awake builds the overlay's click trigger once and wires the exit
 * button's scene navigation. ToggleButton handles both opening and closing: it flips _isOpen, adds
 * or removes the overlay trigger, and while the panel is open it swaps the start token's
 * interaction callback for one that closes the panel. It also pushes itself onto the input undo
 * stack when opening and removes itself when closing.
 */
using System;
using static Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets.Code {
    public class SlidingButtonContainer : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler {
        public bool UseTransparentOverlay = true;
        public RectTransform TransparencyPanel;
        public Transform ButtonContainer;
        public Animator ImageAnimator;
        public Animator ButtonAnimator;
        
        /// <summary>
        /// Changes only in ToggleButton, and decides whether the trigger, the interaction override
        /// and the undo entry are added or removed.
        /// </summary>
        private bool _isOpen;
        /// <summary>
        /// Built once so the same instance can be added to and removed from the overlay's trigger
        /// list; null when UseTransparentOverlay is false.
        /// </summary>
        private EventTrigger.Entry _panelTrigger;
        
        /// <summary>
        /// Start token callback saved on open so it can be put back on close.
        /// </summary>
        private Func<AToken, bool> _onStartTokenOldAllow;

        private void Awake() {
            if (UseTransparentOverlay) {
                _panelTrigger = new EventTrigger.Entry {
                    callback = new EventTrigger.TriggerEvent()
                };
                _panelTrigger.callback.AddListener(_ => ToggleButton());
            }

            // If this child path is not found, no exit handler is wired.
            var exitButtonObject = transform.Find("SettingsButton/Mask/SettingsButtonLayout/ExitButton");
            if (exitButtonObject != null) {
                var exitButton = exitButtonObject.GetComponent<Button>();
                exitButton.onClick.AddListener(() => {
                    // In a level scene, BoxIsland edition players below unlocked level 6 go to the
                    // main menu rather than the world map.
                    if (Application.loadedLevelName.Contains("LevelScene")) {
                        if (GameEditionManager.ActiveEdition == GameEdition.BoxIsland && UserProfileManager.UnlockedLevel < SceneController.WORLDMAP_ENABLE_ON_LEVEL) {
                            SceneController.LoadMainMenu();
                        }
                        else {
                            GameController.BackToWorldMap();
                        }
                    }
                    else {
                        SceneController.LoadMainMenu();
                    }
                });
            }
        }

        public void OnPointerDown(PointerEventData eventData) {
            ImageAnimator.SetBool("Pressed", true);
        }

        public void OnPointerUp(PointerEventData eventData) {
            ImageAnimator.SetBool("Normal", true);
        }

        public void ToggleButton() {
            // Clicks during a simulation are ignored, so the panel state cannot change
            // mid-simulation.
            if (GameController.HasInstance && GameController.SimulationController.IsSimulating) {
                return;
            }

            _isOpen = !_isOpen;
            SoundController.PlayButtonClick();
            ButtonAnimator.enabled = true;
            // Inverts the animator's current OnScreen value instead of setting it from _isOpen, so
            // the flag and the animator must stay in step.
            ButtonAnimator.SetBool("OnScreen", !ButtonAnimator.GetBool("OnScreen"));

            if (UseTransparentOverlay && TransparencyPanel) {
                if (!_isOpen) {
                    TransparencyPanel.GetComponent<EventTrigger>().triggers.Remove(_panelTrigger);
                }
                else {
                    TransparencyPanel.GetComponent<EventTrigger>().triggers.Add(_panelTrigger);
                }
                TransparencyPanel.gameObject.SetActive(_isOpen);
            }
            if (_isOpen) {
                if (UIController.OnStartToken != null) {
                    _onStartTokenOldAllow = UIController.OnStartToken.AllowInteraction;
                    // While open, an interaction with the start token closes the panel and returns
                    // false for that interaction.
                    UIController.OnStartToken.AllowInteractionRecursive(_ => {
                        ToggleButton();
                        return false;
                    });
                }
                // Undo then calls ToggleButton, which closes the panel.
                InputManager.PushUndo(ToggleButton);
            }
            else {
                if (_onStartTokenOldAllow != null) {
                    UIController.OnStartToken.AllowInteractionRecursive(_onStartTokenOldAllow);
                }

                InputManager.RemoveUndo(ToggleButton);
            }
        }

        public void OnPointerClick(PointerEventData eventData) {
            ToggleButton();
        }
    }
}
