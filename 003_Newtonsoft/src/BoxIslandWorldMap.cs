/*
 * Drives the world map of one island: it places the player, opens star and purchase gates from the
 * profile's star counts, and runs the intro animations before input is enabled. Start sorts both
 * gate arrays so that later passes meet gates in order. SetupWorldMapLevels then sets up gates and
 * waypoints, locks scrolling and buttons, and marks animations as playing. PlayAnimations works as
 * a priority chain: each branch starts one animation and calls PlayAnimations again when it ends,
 * after clearing its own trigger. Only the final branch re-enables scrolling and the buttons.
 */
using System;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public sealed class BoxIslandWorldMap : AWorldMapController
{
    // Constants -----------------------------------------------------------
    private const float BALLOON_PATCH_ANIMATES_TO_PILE = 0.5f;
    // Fields --------------------------------------------------------------
    private IAPWindow _iapWindow;

    // Editor --------------------------------------------------------------
    public GameObject ButtonsContainer;
    public Button StoryPlayButton;
    public Button OpenPurchaseWindowButton;
    public RectTransform GreenBoxCharacter;
    public StoryButton StoryEndButton;
    public GameObject StarGatesContainer;
    public FlyingStarsController FlyingStars;
    public GameObject IAPCanvasPrefab;

    [Header("Construction Areas")]
    public GameObject LandingSite;
    public Image BeforeConstruction;
    public Image ConstructionSite;

    // Fields --------------------------------------------------------------
    private StarGateWayPoint _closestStarGate;
    private StarGateWayPoint[] _starGates;
    private IAPGateWaypoint[] _iapGates;

    // MonoBehaviour -------------------------------------------------------
    protected override void Start() {
        // Sorted by ascending RequiredStars, because SetupGates takes the first locked gate it
        // meets as the closest one.
        _starGates = StarGatesContainer.GetComponentsInChildren<StarGateWayPoint>()
                                       .OrderBy(element => element.RequiredStars)
                                       .ToArray();

        // Ordered by tier so that the purchase-button check and PlayIAPGateAnimation handle lower
        // tiers first.
        _iapGates = GetComponentsInChildren<IAPGateWaypoint>()
                        .OrderBy(gate => (int)gate.GateTier)
                        .ToArray();

        // The landing site and the construction images are exclusive: after the story end has been
        // seen, only the construction site shows.
        if (Managers.UserProfileManager.HasSeenOasisStoryEnd) {
            BeforeConstruction.enabled = false;
            ConstructionSite.enabled   = true;
            LandingSite.SetActive(false);
        }
        else {
            BeforeConstruction.enabled = true;
            ConstructionSite.enabled   = false;
            LandingSite.SetActive(true);
        }

        base.Start();
    }

    // Methods -------------------------------------------------------------
    private void SetupGates() {
        _closestStarGate = null;
        // Stars still waiting to be flown to a gate are left out. For example, with 25 stars in
        // total and 8 new ones, gates see 17.
        int stars = Managers.LevelManager.TotalNumberOfStarsReceived - Managers.UserProfileManager.NewCollectedStars;

        foreach (var gate in _starGates) {
            gate.SetStars(stars);

            // Every gate still gets SetStars. With gates at 10, 20 and 30 and 17 stars, gate 10
            // opens, gate 20 becomes the closest, and gate 30 stays locked.
            if (gate.RequiredStars > stars) {
                if (_closestStarGate == null) {
                    _closestStarGate = gate;
                }
                continue;
            }

            gate.Open();
        }

        // SelectedLevel is 1-based (see the index below), and it is clamped so that the player
        // never stands beyond the furthest reachable level.
        Managers.UserProfileManager.SelectedLevel = Mathf.Min(Managers.UserProfileManager.SelectedLevel, MaxReachableLevel);

        // Purchase gates only matter once the furthest reachable level has at least one star.
        if (Managers.UserProfileManager.GetStarsForLevel(MaxReachableLevel) > 0) {
            foreach (var iapGate in _iapGates) {
                var gate = iapGate;
                if (!gate.CanMoveOver()) {
                    // First throws if no level button lists this gate among its waypoints, so each
                    // purchase gate must belong to some button.
                    var targetButton = LevelButtons.First(i => i.Waypoints.Contains(gate));
                    // LevelNumber - 1 == MaxReachableLevel picks the button just past the
                    // reachable range. For example, with MaxReachableLevel 5 it is level 6.
                    if ((targetButton.LevelNumber - 1) == MaxReachableLevel) {
                        OpenPurchaseWindowButton.gameObject.SetActive(true);
                        if (Managers.UserProfileManager.SelectedLevel == MaxReachableLevel) {
                            OpenIAPWindow();
                        }
                        break;
                    }
                }
            }
        }
        // Converts the 1-based SelectedLevel to an array index.
        UpdateLevelButtons(LevelButtons[Managers.UserProfileManager.SelectedLevel - 1]);
    }

    protected override ILevelButton SetupWorldMapLevels() {
        // An empty scene yields null, and no gates or waypoints are set up.
        if (LevelButtons.Length == 0) {
            Debug.Log("Levels could not be found in scene.");
            return null;
        }
        SetupGates();
        ShowWaypoints();

        var finishedGame = Managers.LevelManager.HasFinishedGame;
        if (StoryEndButton) {
            StoryEndButton.gameObject.SetActive(finishedGame);
        }
        if (GreenBoxCharacter) {
            GreenBoxCharacter.gameObject.SetActive(!finishedGame);
        }

        var selectedLevelButton = LevelButtons[Managers.UserProfileManager.SelectedLevel - 1];
        PlayerCharacter.transform.position = selectedLevelButton.CharacterAnchor.position;
        // Buttons and scrolling stay locked until PlayAnimations reaches its final branch or
        // FirstRunDone runs.
        ButtonsContainer.SetActive(false);
        _worldMapScrollRect.vertical = false;
        _worldMapScrollRect.horizontal = false;

        // On a first visit the view starts on the green box character, because PlayScrollAnimation
        // then scrolls from there to the player.
        if (Managers.UserProfileManager.HasSeenWorldMap) {
            var center = Utils.GetCenterVectorForItem(_worldMapScrollRect, selectedLevelButton.RectTransform);
            UpdateScrollRectPosition(center.y);
        }
        else {
            Vector2 center = Utils.GetCenterVectorForItem(_worldMapScrollRect, GreenBoxCharacter);
            UpdateScrollRectPosition(center.y);
        }

        // Cleared again by the last branch of PlayAnimations or by PlayCharacterAnimations.
        _isPlayingAnimations = true;
        return selectedLevelButton;
    }

    /// <summary>
    /// Order of priority: first-visit scroll, new stars, purchase gate opening, jump to the next
    /// level, then idle. Each handler clears its own condition before calling back here.
    /// </summary>
    protected override void PlayAnimations() {
        if (!Managers.UserProfileManager.HasSeenWorldMap) {
            PlayScrollAnimation();
        }
        else if (Managers.UserProfileManager.NewCollectedStars > 0) {
            PlayStarGateAnimation();
        }
        else if (Managers.SettingsManager.ShouldPlayIAPGateAnimation) {
            PlayIAPGateAnimation();
        }
        else if (Managers.UserProfileManager.SelectedLevel < MaxReachableLevel && Managers.UserProfileManager.JumpToNextLevel) {
            PlayCharacterAnimations();
        }
        else {
            CenterOn(SelectedLevel.RectTransform);
            _isPlayingAnimations = false;
            _worldMapScrollRect.vertical = true;
            _worldMapScrollRect.horizontal = true;
            ButtonsContainer.SetActive(true);
        }
    }

    private void PlayIAPGateAnimation() {
        var result = false;
        foreach (var iapGate in _iapGates) {
            if (iapGate.ShouldPlayOpenAnimation) {
                CenterOn(iapGate.RectTransform);
                iapGate.PlayOpenAniation();
                result = true;
                break;
            }
        }

        // The flag stays set after a gate plays, so the next pass scans the gates again. It is
        // cleared only when a pass finds no gate to open.
        Managers.SettingsManager.ShouldPlayIAPGateAnimation = result;
        if (result) {
            // Waits 1.5 seconds so that the open animation can run before the chain goes on.
            StartCoroutine(Utils.Wait(1.5f, PlayAnimations));
        }
        else {
            PlayAnimations();
        }
    }

    private void PlayScrollAnimation() {
        Vector2 greenGuyNormalizedPosition = Utils.GetCenterVectorForItem(_worldMapScrollRect, GreenBoxCharacter);
        Vector2 playerNormalizedPosition = Utils.GetCenterVectorForItem(_worldMapScrollRect, PlayerCharacter);
        StartCoroutine(Utils.Wait(BALLOON_PATCH_ANIMATES_TO_PILE, () => {
            // Tweens the normalized vertical scroll from the green box to the player over 3
            // seconds. iTween calls UpdateScrollRectPosition and FirstRunDone by name, so those
            // strings must match the method names.
            iTween.ValueTo(gameObject, iTween.Hash("from", greenGuyNormalizedPosition.y,
                                                   "to", playerNormalizedPosition.y,
                                                   "time", 3f,
                                                   "onupdate", "UpdateScrollRectPosition",
                                                   "onupdatetarget", gameObject,
                                                   "oncomplete", "FirstRunDone",
                                                   "oncompletetarget", gameObject));
        }));
    }

    /// <summary>
    /// Setting HasSeenWorldMap before calling PlayAnimations stops the scroll branch from being
    /// chosen again.
    /// </summary>
    public void FirstRunDone() {
        _worldMapScrollRect.vertical = true;
        _worldMapScrollRect.horizontal = true;
        Managers.UserProfileManager.HasSeenWorldMap = true;
        PlayAnimations();
    }

    private void PlayStarGateAnimation() {
        var starsToSpend = Managers.UserProfileManager.NewCollectedStars;

        if (_closestStarGate != null) {
            // The callback takes off only the stars the flight consumed, then rebuilds the gates
            // with the higher count before the chain continues.
            FlyingStars.FlyTo(_closestStarGate, starsToSpend, SelectedLevel, (consumed) => {
                Managers.UserProfileManager.NewCollectedStars -= consumed;
                SetupGates();
                PlayAnimations();
            });
        }
        else {
            // With no locked gate left, the pending stars are dropped so that the star branch
            // ends.
            Managers.UserProfileManager.NewCollectedStars = 0;
            SetupGates();
            PlayAnimations();
        }
    }

    public void PlayCharacterAnimations() {
        // Runs through a zero-delay coroutine instead of directly.
        StartCoroutine(Utils.Wait(0, () => {
            Managers.UserProfileManager.JumpToNextLevel = false;
            _isPlayingAnimations = false;
            if ((Managers.UserProfileManager.SelectedLevel) < LevelButtons.Length) {
                // Since SelectedLevel is 1-based, LevelButtons[SelectedLevel] is the next level.
                // For example, a SelectedLevel of 3 selects level 4.
                SetSelectedLevel(LevelButtons[Managers.UserProfileManager.SelectedLevel]);
            }
            else {
                Managers.UserProfileManager.SelectedLevel = LevelButtons.Length - 1;
            }
            PlayAnimations();
        }));
    }

    public void OpenIAPWindow() {
        // The purchase canvas is created once and reused on later calls.
        if (_iapWindow == null) {
            var instance = Instantiate(IAPCanvasPrefab);
            _iapWindow = instance.GetComponentInChildren<IAPWindow>();
        }
        StartCoroutine(Utils.WaitSingleFrame(() => {
            _iapWindow.OpenWindow();
        }));
    }

    private void ShowWaypoints() {
        // Pairs each non-null waypoint with its button, for buttons up to one past the furthest
        // reachable level.
        var waypoints = from button in LevelButtons
                        from waypoint in button.Waypoints
                        where waypoint != null
                        where button.LevelNumber - 1 <= MaxReachableLevel
                        select new {
                            Button = button,
                            Waypoint = waypoint
                        };
        foreach (var waypointButton in waypoints) {
            // Waypoints that are already interactable are never locked again here.
            if (waypointButton.Waypoint.Interactable) continue;

            // Levels inside the reachable range become interactable. The button just past it is
            // handled below.
            waypointButton.Waypoint.Interactable = waypointButton.Button.LevelNumber <= MaxReachableLevel;

            var finishedLevel = Managers.UserProfileManager.GetStarsForLevel(MaxReachableLevel) > 0;
            var isCurrentLevel = (waypointButton.Button.LevelNumber - 1) == MaxReachableLevel;
            if (isCurrentLevel) {
                if (finishedLevel) {
                    waypointButton.Waypoint.Interactable = true;
                    // A blocking story waypoint on the next level replaces the normal play button
                    // with the story play button, which triggers that waypoint.
                    if ((waypointButton.Waypoint is StoryWaypoint) && !waypointButton.Waypoint.CanMoveOver()) {
                        waypointButton.Waypoint.ShowGlow();
                        StoryPlayButton.gameObject.SetActive(true);
                        PlayButton.gameObject.SetActive(false);
                        StoryPlayButton.onClick.AddListener((waypointButton.Waypoint as StoryWaypoint).StoryWaypointPressed);
                    }
                }
            }
        }
    }
}
