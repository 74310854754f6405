/*
 * Drives the main menu. The two edition buttons set the edition and starting difficulty on the
 * shared UserProfileController before opening it. An in-scene age toggle group edits the active
 * profile's stored Hour of Code difficulty, and clicking Hiro plays a random animation. Difficulty
 * 0, 1 and 2 match the three age ranges, and a negative value means no age has been chosen.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuControl : MonoBehaviour {

    private UserProfileController _userProfileController;

    [Header("Age Selector for Hour Of Code")]
    public GameObject AgeSelectorToggleGroup3d;
    public Toggle Age6To8;
    public Toggle Age9To11;
    public Toggle Age12Plus;

    [Header("Camera pan")]
    public Transform CameraEndDefault;
    public Transform CameraEndLandscape;

    [Header("Hiro")]
    public Animator HiroController;
    [Range(0, 10)]
    public int NumberOfClickAnimations = 5;

    public void BoxIslandButtonClicked() {
        SoundController.PlayButtonClick();

        _userProfileController.SelectedGameEdition = GameEdition.BoxIsland;
        // Box Island starts at difficulty 0, so the profile screen goes straight to avatar
        // selection unless a stored value replaces it.
        _userProfileController.SelectedDifficulty = 0;

        if (Managers.UserProfileManager.HasActiveProfile) {
            _userProfileController.SelectedDifficulty = Managers.UserProfileManager.GetSelectedDifficulty(GameEdition.BoxIsland);
        }
        _userProfileController.OpenUserProfiles();
    }

    public void HourOfCodeButtonClicked() {
        SoundController.PlayButtonClick();

        _userProfileController.SelectedGameEdition = GameEdition.HourOfCode;
        // -1 marks that no age has been chosen yet; OpenUserProfiles opens the age selector for a
        // negative value when a profile is active.
        _userProfileController.SelectedDifficulty = -1;

        if (Managers.UserProfileManager.HasActiveProfile) {
            _userProfileController.SelectedDifficulty = Managers.UserProfileManager.GetSelectedDifficulty(GameEdition.HourOfCode);
        }

        _userProfileController.OpenUserProfiles();
    }

    public void AgeTogglePressed(int difficultySelected){
        if (Managers.UserProfileManager.HasActiveProfile) {
            Managers.UserProfileManager.SetSelectedDifficulty(GameEdition.HourOfCode, difficultySelected); 
        }
    }

    public void HiroClicked(){
        if (!HiroController.GetBool("IsPlayingClickAnimation")){
            // Random.Range with ints excludes the upper bound, so with 5 animations ClickAction is
            // 0 to 4. MainMenuHiroStateMachineBehaviour sets and clears the
            // IsPlayingClickAnimation guard, so clicks made during an animation are dropped.
            HiroController.SetInteger("ClickAction", Random.Range(0,NumberOfClickAnimations));
            HiroController.SetTrigger("PlayClickAnimation");
        }
    }

    public void Awake() {
        SoundController.PlaySong(SoundController.SongType.Menu);
        _userProfileController = FindObjectOfType<UserProfileController>();
    }

    public System.Collections.IEnumerator Start() {
        ShowAgeSelector();
        if (CameraEndDefault) {
            var cameraEndPoint = CameraEndDefault;
            // An aspect of 1.5 or wider picks the landscape end point: a 16:9 screen (about 1.78)
            // pans to CameraEndLandscape, and a 4:3 screen (about 1.33) pans to CameraEndDefault.
            // The rotation target comes from CameraEndDefault in both cases.
            var ratio = Camera.main.aspect >= 1.5f ? AspectRatio.RATIO_1_5 : AspectRatio.RATIO_4_3;

            if (ratio == AspectRatio.RATIO_1_5) {
                cameraEndPoint = CameraEndLandscape;
            }

            yield return new WaitForSeconds(0.3f);
            iTween.MoveTo(Camera.main.gameObject, iTween.Hash("position", cameraEndPoint, "time", 1.0f, "easeType", iTween.EaseType.easeOutBack));
            iTween.RotateTo(Camera.main.gameObject, CameraEndDefault.rotation.eulerAngles, 2.0f);
        }
    }

    public void ShowAgeSelector() {
        if (Managers.UserProfileManager.HasActiveProfile) {
            int difficulty = Managers.UserProfileManager.GetSelectedDifficulty(GameEdition.HourOfCode);
            // A negative stored difficulty leaves the toggle group in whatever active state it
            // already has.
            if (difficulty < 0) {
                return;
            }

            if (AgeSelectorToggleGroup3d) {
                AgeSelectorToggleGroup3d.SetActive(true);
                // Add Age Toggle events
                Age6To8.onValueChanged.AddListener(
                    delegate (bool b) {
                        if (b) {
                            AgeTogglePressed(0);
                        }
                    }
                );
                Age9To11.onValueChanged.AddListener(
                    delegate (bool b) {
                        if (b) {
                            AgeTogglePressed(1);
                        }
                    }
                );
                Age12Plus.onValueChanged.AddListener(
                    delegate (bool b) {
                        if (b) {
                            AgeTogglePressed(2);
                        }
                    }
                );
                // Set display for current active profile
                Age6To8.isOn = difficulty == 0;
                Age9To11.isOn = difficulty == 1;
                Age12Plus.isOn = difficulty == 2;
            }
        }
    }

    public void HideAgeSelector() {
        AgeSelectorToggleGroup3d.SetActive(false);
    }
}
