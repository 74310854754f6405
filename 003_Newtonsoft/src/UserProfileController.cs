/*
 * Runs the profile picker shown over the main menu: choosing an avatar slot, naming or renaming a
 * profile, deleting one, and picking an age for Hour of Code. MainMenuControl sets
 * SelectedGameEdition and SelectedDifficulty and then calls OpenUserProfiles, which leads to the
 * age selector or the avatar grid. Screens show and hide through each animator's OnScreen bool,
 * and back navigation uses undo entries pushed and removed on the input manager. Profile names
 * live in UserProfileManager, keyed by avatar, and the avatar labels are refreshed from them after
 * each change.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class UserProfileController : UIBehaviour {

    /// <summary>
    /// Tells FinshedInputtingName whether to create or rename a profile, and tells
    /// CloseEditNameScreen whether to return to the avatar grid.
    /// </summary>
    private enum UserProfileWindowState {
        AvatarSelection,
        EditName,
        CreateNewAvatar,
        DeleteAvatar,
        AgeSelection
    }


    private const float BACKGROUND_CROSSFADE_TIME = 0.5f;
    private const string AGE_SELECTOR_TOGGLE_TEXT = "HourOfCodeAvatarYearsText";
    private Image _background;

    [Header("Screens")]
    public Animator AvatarSelectionScreen;
    public Animator AgeSelectorScreen;
    public Animator EditNameScreen;
    public Animator DeleteAvatarScreen;

    [Header("Buttons")]
    public AvatarButton[] AvatarButtons;
    public Text ChooseButtonText;
    public Button ChooseButton;
    public Button EditButton;
    public Button DeleteButton;

    [Header("Edit Name Screen")]
    public Image EditNameAvatarImage;
    public InputField EditNameInputField;
    public Button ConfirmNameButton;

    [Header("Delete Avatar Screen")]
    public Image DeleteAcatarImage;
    public Image BackgroundFade;
    public Text DeleteAvatarName;

    [Header("Age Selection")]
    public Toggle Age6To8;
    public Toggle Age9To11;
    public Toggle Age12Plus;
    public Button ConfirmAgeButton;

    public GameEdition SelectedGameEdition { get; set; }
    public int SelectedDifficulty { get; set; }

    private UserProfileWindowState _profileControllerState;
    private bool _ageListenersAdded;

    /// <summary>
    /// Fetched from the manager on each access rather than cached, so it reflects creations and
    /// deletions made through the manager.
    /// </summary>
    private Dictionary<AvatarType, string> _profiles {
        get { return Managers.UserProfileManager.ProfileNames; }
    }

    public AvatarType CurrentSelected { get; set; }

    private Dictionary<AvatarType, AvatarButton> _avatars;
    private MainMenuControl _mainMenuControl;

    protected override void Start() {
        _background = GetComponent<Image>();
        _mainMenuControl = FindObjectOfType<MainMenuControl>();

        _avatars = new Dictionary<AvatarType, AvatarButton>();
        // Each AvatarType value needs a button in AvatarButtons, or First throws. The button's
        // callbacks are wired here, and its label gets the saved name or an empty string.
        foreach (AvatarType avatar in System.Enum.GetValues(typeof(AvatarType))) {
            var button = AvatarButtons.First(i => i.AvatarType == avatar);
            button.OnClick = AvatarClicked;
            button.OnSelected = Select;
            button.AvatarName.text = _profiles.ContainsKey(avatar) ? _profiles[avatar] : string.Empty;
            _avatars.Add(avatar, button);
        }

        // Selecting Green runs AvatarButton.OnSelect, which lights its glow and calls Select.
        _avatars[AvatarType.Green].Select();

        // Replaces any inspector value with the Text under ChooseButton, which the mode setups
        // write to.
        ChooseButtonText = ChooseButton.GetComponentInChildren<Text>();
    }

    private void SetupChooseMode() {
        _profileControllerState = UserProfileWindowState.AvatarSelection;
        ChooseButtonText.text = Managers.LanguageManager.GetTextValue("AvatarWindowChooseButtonText");
        // Edit and Delete stay visible here but cannot be pressed, since the current slot has no
        // profile.
        EditButton.interactable = DeleteButton.interactable = false;
    }

    private void SetupGoMode() {
        _profileControllerState = UserProfileWindowState.AvatarSelection;
        ChooseButtonText.text = Managers.LanguageManager.GetTextValue("AvatarWindowGoButtonText");
        // Reactivates the buttons that ConfirmDeleteButtonClicked hides once the last profile is
        // gone.
        EditButton.gameObject.SetActive(true);
        DeleteButton.gameObject.SetActive(true);
        EditButton.interactable = DeleteButton.interactable = true;
    }

    public void OpenUserProfiles() {
        Managers.InputManager.PushUndo(CloseUserProfiles);
        _background.enabled = true;
        _background.CrossFadeAlpha(1.0f, BACKGROUND_CROSSFADE_TIME, false);

        if (_profiles.Count > 0 && _profiles.ContainsKey(CurrentSelected)) {
            SetupGoMode();
        } else {
            SetupChooseMode();
        }

        // With an active profile, a negative difficulty means that profile has no Hour of Code age
        // stored, so the age step comes first. Box Island passes 0 and skips this step.
        if (SelectedDifficulty < 0 && Managers.UserProfileManager.HasActiveProfile) {
            OpenAgeSelector();
        } else {
            OpenAvatarSelection();
        }


    }

    public void CloseUserProfiles() {
        // The image is disabled only after the 0.5 second fade, so the fade-out stays visible.
        StartCoroutine((Utils.Wait(BACKGROUND_CROSSFADE_TIME, () => { _background.enabled = false; })));
        _background.CrossFadeAlpha(0, BACKGROUND_CROSSFADE_TIME, false);
        CloseAvatarSelection();
        Managers.InputManager.RemoveUndo(CloseUserProfiles);
    }

    private void Select(AvatarType avatar) {
        // Re-selecting the current slot does nothing. AvatarButton.OnSelect has already lit the
        // new slot's glow, so only the old slot is cleared here.
        if (CurrentSelected == avatar) { return; }
        _avatars[CurrentSelected].Selected = false;
        CurrentSelected = avatar;
        // Explicit navigation makes "up" from the Choose button return to the selected avatar.
        ChooseButton.navigation = new Navigation() {
            mode = Navigation.Mode.Explicit,
            selectOnUp = _avatars[avatar]
        };

        if (_profiles.ContainsKey(avatar)) {
            SetupGoMode();
        } else {
            SetupChooseMode();
        }
    }

    public void AvatarClicked(AvatarType avatar) {
        // A click on another slot only selects it. A click on the selected slot either enters the
        // game with its profile or starts naming a new one.
        if (avatar == CurrentSelected) {
            if (_profiles.ContainsKey(avatar)) {
                Managers.GameEditionManager.ChangeActiveEdition(this.SelectedGameEdition, this.SelectedDifficulty);
                Managers.UserProfileManager.ActivateProfile(avatar, SelectedGameEdition, SelectedDifficulty);

                // The close entry is removed here because leaving for the world map does not go
                // through CloseUserProfiles.
                Managers.InputManager.RemoveUndo(CloseUserProfiles);
                SceneController.LoadWorldMap();
            } else {

                CloseAvatarSelection();
                OpenEditNameScreen();
                // The state is set after OpenEditNameScreen and the field is emptied, so
                // FinshedInputtingName creates a profile rather than renaming one.
                _profileControllerState = UserProfileWindowState.CreateNewAvatar;
                EditNameInputField.text = string.Empty;
            }
        } else {
            Select(avatar);
        }
    }

    public void FinshedInputtingName() {
        var name = EditNameInputField.text;
        // A blank or all-space entry, such as three spaces, trims to empty and returns to the grid
        // without saving; a real name is saved as typed, without trimming. OpenAvatarSelection is
        // called because CloseEditNameScreen does not reopen the grid in the create state.
        if (string.IsNullOrEmpty(name.Trim())) { 
            CloseEditNameScreen();
            OpenAvatarSelection();
            return; 
        }

        if (_profileControllerState == UserProfileWindowState.CreateNewAvatar) {
            Managers.UserProfileManager.CreateProfile(CurrentSelected, name);
        } else {
            Managers.UserProfileManager.EditProfileName(CurrentSelected, name);
        }

        // Only names still held by the manager are written, so a removed profile's label is
        // cleared separately.
        foreach (KeyValuePair<AvatarType, string> pair in _profiles) {
            _avatars[pair.Key].AvatarName.text = pair.Value;
        }

        // A new Hour of Code profile goes on to the age selector. Otherwise SetupGoMode resets the
        // state before CloseEditNameScreen runs, so that call reopens the grid and turns undo back
        // on.
        if (SelectedGameEdition == GameEdition.HourOfCode && _profileControllerState == UserProfileWindowState.CreateNewAvatar) {
            CloseEditNameScreen();
            OpenAgeSelector();
        } else {
            SetupGoMode();
            CloseEditNameScreen();
            OpenAvatarSelection();
        }
    }

    public void CheckName(string name) {
        // Confirm is enabled only for a name that contains a character other than whitespace.
        ConfirmNameButton.interactable = !string.IsNullOrEmpty(name.Trim());
    }

    public void ChooseButtonClicked() {
        SoundController.PlayButtonClick();
        AvatarClicked(CurrentSelected);
    }

    public void EditButtonClicked() {
        SoundController.PlayButtonClick();
        CloseAvatarSelection();
        OpenEditNameScreen();
        _profileControllerState = UserProfileWindowState.EditName;
        // Edit can only be pressed in Go mode, where the selected slot has a name, so this lookup
        // finds an entry.
        EditNameInputField.text = _profiles[CurrentSelected];
        EditNameInputField.MoveTextEnd(true);
    }

    public void DeleteButtonClicked() {
        SoundController.PlayButtonClick();
        OpenDeleteAvatarScreen();
        _profileControllerState = UserProfileWindowState.DeleteAvatar;
    }

    public void ConfirmDeleteButtonClicked() {
        SoundController.PlayButtonClick();
        Managers.UserProfileManager.DeleteProfile(CurrentSelected);
        CloseDeleteAvatarScreen();
        OpenAvatarSelection();
        // The deleted slot's label is cleared first because the refresh loop below covers only the
        // remaining profiles.
        _avatars[CurrentSelected].AvatarName.text = string.Empty;
        foreach (KeyValuePair<AvatarType, string> pair in _profiles) {
            _avatars[pair.Key].AvatarName.text = pair.Value;
        }
        if (_profiles.Count == 0) {
            EditButton.gameObject.SetActive(false);
            DeleteButton.gameObject.SetActive(false);
        }

        // Reset to -1 so the next OpenUserProfiles with an active profile asks for the age again.
        if(SelectedGameEdition == GameEdition.HourOfCode) {
            SelectedDifficulty = -1;
        }

        _mainMenuControl.HideAgeSelector();

        ChooseButtonText = ChooseButton.GetComponentInChildren<Text>();
        // The selected slot no longer has a profile, so the Choose label and the disabled Edit and
        // Delete buttons apply.
        SetupChooseMode();
    }

    public void ConfirmAgeSelection() {
        // The toggles are checked in order, and a later toggle that is on overwrites an earlier
        // one. With none on, the previous SelectedDifficulty stays; if that is still negative,
        // such as -1 from Hour of Code, the screen stays open.
        if (Age6To8.isOn) {
            SelectedDifficulty = 0;
        }
        if (Age9To11.isOn) {
            SelectedDifficulty = 1;
        }
        if (Age12Plus.isOn) {
            SelectedDifficulty = 2;
        }

        if(SelectedDifficulty < 0) {
            Debug.LogError("No difficulty selected");
            return;
        }

        Managers.InputManager.RemoveUndo(CloseAgeSelector);
        AgeSelectorScreen.SetBool("OnScreen", false);

        // The choice is stored only for an active profile; the in-menu age toggles are then
        // refreshed to show it.
        if (Managers.UserProfileManager.HasActiveProfile) {
            Managers.UserProfileManager.SetSelectedDifficulty(SelectedGameEdition, SelectedDifficulty);
            _mainMenuControl.ShowAgeSelector();

        }
        SetupGoMode();
        OpenAvatarSelection();
    }

    public void OpenAgeSelector() {
        string avageYearsText = Managers.LanguageManager.GetTextValue(AGE_SELECTOR_TOGGLE_TEXT);
        // Each label joins a fixed age range with the localized years word, for example "6 - 8 "
        // followed by that word.
        Age6To8.GetComponentInChildren<Text>().text = "6 - 8 "     + avageYearsText;
        Age9To11.GetComponentInChildren<Text>().text = "9 - 11 "   + avageYearsText;
        Age12Plus.GetComponentInChildren<Text>().text = "12+ "     + avageYearsText;
        Managers.InputManager.PushUndo(CloseAgeSelector);
        AgeSelectorScreen.SetBool("OnScreen", true);

        Age6To8.isOn = Age9To11.isOn = Age12Plus.isOn = false;

        // Listeners are added on the first open only, so they never pile up across opens.
        if (_ageListenersAdded) return;
        _ageListenersAdded = true;
        Age6To8.onValueChanged.AddListener(
            delegate(bool b) {
                AgeToggelPressed(b,0);
            }
        );
        Age9To11.onValueChanged.AddListener(
            delegate(bool b) {
                AgeToggelPressed(b,1);
            }
        );
        Age12Plus.onValueChanged.AddListener(
            delegate(bool b) {
                AgeToggelPressed(b,2);
            }
        );
      
    }

    public void CloseAgeSelector() {
        Managers.InputManager.RemoveUndo(CloseAgeSelector);
        AgeSelectorScreen.SetBool("OnScreen", false);
        // Backing out of the age step closes the whole profile screen, not just this panel.
        CloseUserProfiles();
    }

    private void AgeToggelPressed(bool isOn, int difficulty){
        // Confirm can be pressed while at least one of the three toggles is on, whichever toggle
        // changed.
        ConfirmAgeButton.interactable = Age6To8.isOn || Age9To11.isOn || Age12Plus.isOn;
    }

    public void OpenAvatarSelection() {
        AvatarSelectionScreen.SetBool("OnScreen", true);
    }

    public void CloseAvatarSelection() {
        AvatarSelectionScreen.SetBool("OnScreen", false);
    }

    public void OpenEditNameScreen() {
        EditNameScreen.SetBool("OnScreen", true);
        // Undo is off while a name is typed; CloseEditNameScreen turns it back on.
        Managers.InputManager.AllowUndo = false;
    }

    public void CloseEditNameScreen(){
        EditNameScreen.SetBool("OnScreen",false);
        // In the create state, neither the grid nor undo is restored here. This is why
        // FinshedInputtingName resets the state through SetupGoMode first on its path back to the
        // grid.
        if(_profileControllerState != UserProfileWindowState.CreateNewAvatar){
            OpenAvatarSelection();
            StartCoroutine(Utils.WaitSingleFrame(() => { Managers.InputManager.AllowUndo = true; }));
        }
    }

    public void OpenDeleteAvatarScreen() {
        Managers.InputManager.PushUndo(CloseDeleteAvatarScreen);
        DeleteAvatarScreen.SetBool("OnScreen", true);
        // The confirmation copies the selected avatar's sprite, name and outline colour; both name
        // labels need an Outline component.
        DeleteAcatarImage.sprite = _avatars[CurrentSelected].AvatarImage.sprite;
        DeleteAvatarName.text = _profiles[CurrentSelected];
        BackgroundFade.enabled = true;
        BackgroundFade.CrossFadeAlpha(1.0f, BACKGROUND_CROSSFADE_TIME, false);

        var outline = _avatars[CurrentSelected].AvatarName.GetComponent<Outline>();
        DeleteAvatarName.GetComponent<Outline>().effectColor = outline.effectColor;
    }

    public void CloseDeleteAvatarScreen() {
        DeleteAvatarScreen.SetBool("OnScreen", false);
        _profileControllerState = UserProfileWindowState.AvatarSelection;
        // BackgroundFade is disabled only after its 0.5 second fade finishes.
        StartCoroutine((Utils.Wait(BACKGROUND_CROSSFADE_TIME, () => { BackgroundFade.enabled = false; })));
        BackgroundFade.CrossFadeAlpha(0, BACKGROUND_CROSSFADE_TIME, false);
        Managers.InputManager.RemoveUndo(CloseDeleteAvatarScreen);
    }
}
