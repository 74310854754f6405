/*
 * Shows a hint hand that guides the player toward a solution tree. Setup stores the solution and
 * subscribes StartDifference to start-token attach and detach. StartDifference compares the
 * solution with the player's placement tree through GetDiff and, after a short delay, animates one
 * hand: to a spawner and its drop target, to a condition colour button, or to the play button once
 * the trees match. Each animation is an iTween chain whose completion callbacks call this object's
 * methods by name, looping until StopAll. Overlay pointer handlers forward presses to the hinted
 * control, and a play click ends the tutorial through Disable.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using static Managers;
using Radiant.Core.ActionTree;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using UnityEngine.UI;

using BoxesActionType = Radiant.Boxes.Action.ActionType;

public class AgnosticTutorialController : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler
{
    /// <summary>
    /// Seconds for one finger tilt on the play and colour hands.
    /// </summary>
    private const float FINGER_CLICK_TIME = 0.75f;
    /// <summary>
    /// Seconds for the drag hand to travel from the spawner to the drop point.
    /// </summary>
    private const float FINGER_DRAG_TIME = 0.75f;
    /// <summary>
    /// Shorter finger tilt used for the drag hand's press and release.
    /// </summary>
    private const float FINGER_DRAG_CLICK_TIME = 0.25f;

    public GameObject Overlay;
    public RectTransform DragHand;
    public RectTransform DragHandFinger;
    public RectTransform PlayButtonPointHand;
    public RectTransform PlayButtonPointHandFinger;
    public RectTransform ColorHand;
    public RectTransform ColorHandFinger;

    public OverlayTutorial[] BoxIslandOverlay;
    public OverlayTutorial[] HourOfCodeOverlay;

    private readonly Vector2 _spawnerOffset = new Vector2(150f, -75f);
    /// <summary>
    /// _colorOffest is added to the colour button's position and _playOffset to the play button's
    /// position when placing those hands.
    /// </summary>
    private readonly Vector2 _colorOffest = new Vector2(10f, 0f);
    private readonly Vector2 _playOffset = new Vector2(0f, 20f);

    /// <summary>
    /// Targets of the current hint, set by the Start methods and cleared by Reset; the pointer
    /// handlers test the pointer against them.
    /// </summary>
    private ATokenSpawner _spawner;
    private IPlacement _placement;
    /// <summary>
    /// Token created only for the drag demonstration; StopAll destroys it.
    /// </summary>
    private AToken _token;
    private ColorButton _condition;
    private Button _button;
    private Canvas _canvas;

    /// <summary>
    /// Pointer id of a press that landed on the hinted spawner; int.MinValue means none, so
    /// OnBeginDrag only takes over drags that began there.
    /// </summary>
    private int _pointer_down_id = int.MinValue;
    private IActionTreeNode<BoxesGameBoard, ABoxesAction> _solution;

    /// <summary>
    /// Local z rotations of a finger: 38 degrees is the raised pose and 47 the pressed pose.
    /// </summary>
    private Vector3 _finger_up_rot = new Vector3(0, 0, 38);
    private Vector3 _finger_down_rot = new Vector3(0, 0, 47);

    /// <summary>
    /// _IsUserDragging is set while the player drags out of the hinted spawner and is polled by
    /// Update; _paused marks a press on the spawner, so a release without a drag restarts the hint.
    /// </summary>
    private bool _IsUserDragging;
    private bool _paused = false;

    /// <summary>
    /// _overlayShown lets ShowOverlayTutorials pick a sequence at most once;
    /// _finishedShowingOverlayTutorials is set when a sequence runs to its end.
    /// </summary>
    private bool _overlayShown;
    private bool _finishedShowingOverlayTutorials;

    private void Awake()
    {
        _canvas = GetComponentInParent<Canvas>();
    }

    public void Update()
    {
        // While the player drags, each frame checks whether any token still reports BeingDragged;
        // when none does, the drop is over and the hint is rebuilt. StartDifference clears
        // _IsUserDragging through StopAll, so this fires once per drag.
        if (_IsUserDragging)
        {
            // check to see if they let go
            if (!TokenPoolController.AllTokens.Any(token => token.BeingDragged))
            {
                StartDifference();
            }
        }
    }

    public void ShowOverlayTutorials()
    {
        // Only the first call picks a sequence; later calls, and a first call that finds no entry
        // for the current edition, difficulty and level, go straight to AssembleTokenTree. When an
        // entry is found, AssembleTokenTree runs only after its last tutorial is dismissed.
        if (!_overlayShown && !_finishedShowingOverlayTutorials)
        {
            _overlayShown = true;
            OverlayTutorial[] tutorials;

            if (GameEditionManager.ActiveEdition == GameEdition.BoxIsland)
            {
                tutorials = BoxIslandOverlay;
            }
            else
            {
                tutorials = HourOfCodeOverlay;
            }

            // The first entry matching both difficulty and level wins.
            foreach (OverlayTutorial tutorial in tutorials)
            {
                if (tutorial.Difficulty == GameEditionManager.ActiveDifficulty)
                {
                    if (tutorial.Level == LevelManager.CurrentLevel)
                    {
                        StartOverlay(tutorial);
                        return;
                    }
                }
            }

            GameController.AssembleTokenTree();
        }
        else
        {
            GameController.AssembleTokenTree();
        }
    }

    /// <summary>
    /// Starts a hint session; a null solution makes StartDifference disable the tutorial at once.
    /// </summary>
    public void Setup(IActionTreeNode<BoxesGameBoard, ABoxesAction> solutionTree)
    {
        _solution = solutionTree;
        Enable();
        StartDifference();
    }

    private void Enable()
    {
        // StopAll must run before Reset, because it closes the demonstration's placement through
        // _placement, which Reset clears.
        StopAll();
        Reset();

        Overlay.SetActive(true);

        // Every attach or detach on the start token rebuilds the hint. The handlers are removed
        // first, so a reset's repeated Setup subscribes once, and again in Disable and OnDestroy.
        OnStartToken.OnAttached -= StartDifference;
        OnStartToken.OnDetached -= StartDifference;
        OnStartToken.OnAttached += StartDifference;
        OnStartToken.OnDetached += StartDifference;
    }

    private void Disable()
    {
        OnStartToken.OnAttached -= StartDifference;
        OnStartToken.OnDetached -= StartDifference;

        StopAll();
        Reset();

        Overlay.SetActive(false);

        // Turns toolbox spawning back on, since StartDifference turns it off once the tree is
        // solved and OnBeginDrag turns it off during a player drag.
        UIController.ToolBox.AllowTokenSpawning = true;
    }

    #region -- Utils

    /// <summary>
    /// Returns half the rect's size with y negated, scaled by the canvas scale factor; for example
    /// a 200 by 100 rect with scaleFactor 1.5 gives (150, -75). StartTokenDrag uses it to offset a
    /// token from the hand and from the drop placement.
    /// </summary>
    private Vector2 GetRectCenter(RectTransform rt)
    {
        Rect rect = rt.rect;
        return new Vector2(rect.width, -rt.rect.height) * _canvas.scaleFactor / 2;
    }

    /// <summary>
    /// Rotates the target in local space, then iTween calls the method named by the string on this
    /// GameObject; the press and release methods are referenced only by these strings, so renaming
    /// one breaks its chain.
    /// </summary>
    private void TweenFingerClick(GameObject target, string method, Vector3 rotation, float time = FINGER_CLICK_TIME)
    {
        iTween.RotateTo(target, iTween.Hash(
            "rotation", rotation,
            "time", time,
            "oncomplete", method,
            "oncompletetarget", this.gameObject,
            "islocal", true,
            "easetype", iTween.EaseType.easeOutCirc
        ));
    }

    #endregion

    /// <summary>
    /// Plays the entry's tutorials in order, activating each before PlayTutorial and chaining the
    /// next index through its done callback; past the last index, at once for an empty array, it
    /// assembles the token tree and marks the overlays finished.
    /// </summary>
    private void StartOverlay(OverlayTutorial tutorial, int pos = 0)
    {
        if (pos >= tutorial.Tutorials.Length)
        {
            GameController.AssembleTokenTree();
            _finishedShowingOverlayTutorials = true;
        }
        else
        {
            tutorial.Tutorials[pos].gameObject.SetActive(true);
            tutorial.Tutorials[pos].PlayTutorial(() => StartOverlay(tutorial, pos + 1));
        }
    }

    /// <summary>
    /// One mismatch: Correct is the expected action, Wrong the player's action or null for an empty
    /// slot, Placement where the expected token goes or null when only the colour differs, and
    /// Condition that colour or None.
    /// </summary>
    class TreeDifference
    {
        public TreeDifference(ABoxesAction correct, ABoxesAction wrong, IPlacement placement, Radiant.Boxes.Condition.ConditionType condition)
        {
            Correct = correct;
            Wrong = wrong;
            Placement = placement;
            Condition = condition;
        }

        public ABoxesAction Correct { get; private set; }
        public ABoxesAction Wrong { get; private set; }
        public Radiant.Boxes.Condition.ConditionType Condition { get; private set; }
        public IPlacement Placement { get; private set; }
    }


    [Serializable]
    // holder for which tutorials should be played on which levels
    public struct OverlayTutorial
    {
        /// <summary>
        /// Played in array order when Difficulty and Level match the active ones.
        /// </summary>
        public HeroTutorial[] Tutorials;

        public int Difficulty;
        public int Level;
    }


    /// <summary>
    /// Depth first, compares the node itself, then the In branch, then the Out branch, returning
    /// the first mismatch or null when the solution subtree matches. Only branches present in the
    /// solution are walked, so extra player tokens past its ends are not reported. Example:
    /// solution A with Out child B against a player tree holding A and an empty Out slot; A
    /// matches, then B meets a null action and yields Correct B, Wrong null and that slot's
    /// placement.
    /// </summary>
    private TreeDifference GetDiff(IActionTreeNode<BoxesGameBoard, ABoxesAction> correctNode, TreeNodeMapping<IPlacement> userNode)
    {
        if (userNode.Action == null)
        {
            return new TreeDifference(correctNode.Action, null, userNode.Data, Radiant.Boxes.Condition.ConditionType.None);
        }

        if (correctNode.Action.Type != userNode.Action.Type)
        {
            return new TreeDifference(correctNode.Action, userNode.Action, userNode.Data, Radiant.Boxes.Condition.ConditionType.None);
        }

        // If/RepeatUntil nodes of the same type still differ when their condition colours differ. That
        // case has no placement, only a colour to pick.
        if (correctNode.Action.Type == BoxesActionType.If || correctNode.Action.Type == BoxesActionType.RepeatUntil)
        {
            Radiant.Boxes.Condition.ConditionType correct = (correctNode.Action as Radiant.Core.Actions.IConditionalAction<BoxesGameBoard, Radiant.Boxes.BoxesConditional>).Condition.Type;
            Radiant.Boxes.Condition.ConditionType user = (userNode.Action as Radiant.Core.Actions.IConditionalAction<BoxesGameBoard, Radiant.Boxes.BoxesConditional>).Condition.Type;

            if (correct != user)
            {
                return new TreeDifference(correctNode.Action, userNode.Action, null, correct);
            }
        }

        IActionTreeNode<BoxesGameBoard, ABoxesAction> node = ActionTreeUtils.InNode(correctNode);

        if (node != null)
        {
            TreeDifference ret = GetDiff(node, userNode.InNode);

            if (ret != null)
            {
                return ret;
            }
        }

        node = ActionTreeUtils.OutNode(correctNode);

        if (node != null)
        {
            TreeDifference ret = GetDiff(node, userNode.OutNode);

            if (ret != null)
            {
                return ret;
            }
        }

        return null;
    }

    /// <summary>
    /// Rebuilds the hint from scratch; it runs from Setup, the start token's attach and detach
    /// events, the end of each drag demonstration, and the player's spawner, colour and drag
    /// interactions.
    /// </summary>
    public void StartDifference()
    {
        StopAll();
        Reset();

        if (_solution == null)
        {
            Disable();
            return;
        }

        // With their raycasters off, tokens no longer receive pointer events themselves.
        foreach (AToken token in TokenPoolController.AllTokens)
        {
            GraphicRaycaster raycaster = token.gameObject.GetComponent<GraphicRaycaster>();
            if (raycaster != null)
            {
                raycaster.enabled = false;
            }
        }

        // pick the first difference found
        TreeNodeMapping<IPlacement> user = UIController.OnStartToken.GetPlacementTree();
        TreeDifference diff = GetDiff(_solution, user);

        // No mismatch means the tree is solved, so the only hint left is the play button.
        if (diff == null)
        {
            UIController.ToolBox.AllowTokenSpawning = false;
            StartCoroutine(Utils.Wait(0.5f, () => { StartPlayHand(); }));
        }
        else if (diff.Condition != Radiant.Boxes.Condition.ConditionType.None)
        {
            // Targets the first colour button whose condition type equals the solution's; if none
            // matches, no hand is shown.
            foreach (KeyValuePair<ColorButtonType, ColorButton> color in UIController.ColorPicker.ColorButtons)
            {
                if (color.Value.conditionType == diff.Condition)
                {
                    StartCoroutine(Utils.Wait(0.5f, () => { StartColorHand(color.Value); }));
                    return;
                }
            }
        }
        else if (diff.Correct != null)
        {
            // Spawners of other types are disabled, so only the expected token can be taken.
            foreach (ATokenSpawner spawner in UIController.ToolBox.TokenSpawners)
            {
                if (spawner.TokenType == diff.Correct.Type)
                {
                    spawner.AllowTokenSpawning = true;
                    StartCoroutine(Utils.Wait(0.4f, () => { StartTokenSpawn(spawner, diff.Placement); }));
                }
                else
                {
                    spawner.AllowTokenSpawning = false;
                }
            }
        }
    }

    #region Puzzle Solving

    public void StartPlayHand()
    {
        // _button is set only here, so OnPointerClick reacts to the play button only while this
        // hand is shown.
        _button = GameObject.FindGameObjectWithTag("PlayButton").GetComponent<Button>();
        RectTransform rt = (RectTransform)_button.transform;

        PlayButtonPointHand.gameObject.SetActive(true);
        PlayButtonPointHand.transform.position = rt.position.ToVector2() + _playOffset;

        PlayPress();
    }

    /// <summary>
    /// PlayPress and PlayRelease call each other through iTween's completion callback, so the
    /// finger taps until StopAll stops the tweens; ColorPress and ColorRelease loop the same way.
    /// </summary>
    public void PlayPress()
    {
        PlayButtonPointHandFinger.transform.localEulerAngles = _finger_up_rot;
        TweenFingerClick(PlayButtonPointHandFinger.gameObject, "PlayRelease", _finger_down_rot);
    }

    public void PlayRelease()
    {
        PlayButtonPointHandFinger.transform.localEulerAngles = _finger_down_rot;
        TweenFingerClick(PlayButtonPointHandFinger.gameObject, "PlayPress", _finger_up_rot);
    }

    public void StartColorHand(ColorButton colorButton)
    {
        // Setting _condition lets OnPointerDown forward a press on this colour button.
        _condition = colorButton;

        RectTransform cond_rt = (RectTransform)_condition.transform;
        ColorHand.transform.position = cond_rt.position.ToVector2() + _colorOffest;

        ColorHand.gameObject.SetActive(true);

        ColorPress();
    }

    public void ColorPress()
    {
        ColorHandFinger.transform.localEulerAngles = _finger_up_rot;
        TweenFingerClick(ColorHandFinger.gameObject, "ColorRelease", _finger_down_rot);
    }

    public void ColorRelease()
    {
        ColorHandFinger.transform.localEulerAngles = _finger_down_rot;
        TweenFingerClick(ColorHandFinger.gameObject, "ColorPress", _finger_up_rot);
    }

    /// <summary>
    /// Starts the drag demonstration: the hand rests on the spawner, presses, carries a token to
    /// the placement, releases, and EndTokenDrag restarts through StartDifference, so the
    /// demonstration repeats.
    /// </summary>
    public void StartTokenSpawn(ATokenSpawner spawner, IPlacement placement)
    {
        StopAll();

        if (spawner == null)
        {
            UnityEngine.Debug.Log("Tutorial called with null spanwer");
        }

        if (placement == null)
        {
            UnityEngine.Debug.Log("Tutorial called with null placement");
        }

        TokenPoolController.TimeStampForLastTokenInteraction = Time.time;

        _spawner = spawner;
        _placement = placement;

        // Only the hinted placement accepts tokens, so the player's token cannot attach anywhere
        // else.
        foreach (IPlacement pos in TokenPoolController.AllPlacements)
        {
            pos.AllowTokensToAttach = pos == placement;
        }

        DragHand.gameObject.SetActive(true);
        DragHandFinger.transform.localEulerAngles = _finger_up_rot;

        Vector2 spawnerPosition = _spawner.transform.position.ToVector2();
        DragHand.transform.position = spawnerPosition;

        StartTokenPress();
    }

    public void StartTokenDrag()
    {
        DragHand.gameObject.SetActive(true);
        DragHandFinger.transform.localEulerAngles = _finger_down_rot;

        // The token is parented to DragHand so it follows the hand's tween, and its raycaster is
        // off so it never receives pointer events.
        _token = Instantiate(TokenPoolController.GetPrefabForTokenType(_spawner.TokenType));
        _token.Setup(_spawner.TokenType, TokenInteractionType.Normal);
        _token.IsTutorialSpawnedToken = true;
        _token.rectTransform.SetParent(DragHand, true);
        _token.rectTransform.SetAsFirstSibling();
        _token.ShowSelectedGlow();
        _token.ResetCanvas();
        _token.ResetChildCanvases();

        _token.gameObject.GetComponent<GraphicRaycaster>().enabled = false;

        // close all exisiting placements that are open
        foreach (IPlacement placement in _token.Placements)
        {
            placement.ClosePlacement(true);
        }

        Vector2 deltaToken = GetRectCenter(_token.rectTransform);
        _token.rectTransform.position = DragHand.position.ToVector2() - deltaToken;
        _token.rectTransform.localScale = UIController.TokenScale;

        // The target placement is opened with the token only to measure dropPosition, then closed
        // again before the move starts.
        _placement.OpenPlacement(_token, true);
        Vector2 dropPosition = _placement.RectTransform.position.ToVector2() + GetRectCenter(_token.rectTransform);

        Vector2 spawnerPosition = _spawner.transform.position.ToVector2();
        DragHand.transform.position = spawnerPosition;

        _placement.ClosePlacement(true);
        _token.gameObject.SetActive(false);

        // The token stays hidden for the first 0.3 seconds of the move, then reappears and the
        // target placement opens for it.
        StartCoroutine(Utils.Wait(0.3f, () => 
            {
                _token.gameObject.SetActive(true);
                _placement.OpenPlacement(_token, false);

                TokenPoolController.TimeStampForLastTokenInteraction = Time.time;
            }
        ));

        // On completion iTween calls StartTokenRelease by name.
        iTween.MoveTo(DragHand.gameObject, iTween.Hash(
            "position", new Vector3(dropPosition.x, dropPosition.y),
            "time", FINGER_DRAG_TIME,
            "oncomplete", "StartTokenRelease",
            "oncompletetarget", this.gameObject,
            "easetype", iTween.EaseType.easeInOutCubic));
    }

    public void StartTokenPress()
    {
        DragHandFinger.transform.localEulerAngles = _finger_up_rot;
        TweenFingerClick(DragHandFinger.gameObject, "StartTokenDrag", _finger_down_rot, FINGER_DRAG_CLICK_TIME);
    }

    public void StartTokenRelease()
    {
        DragHandFinger.transform.localEulerAngles = _finger_down_rot;
        TweenFingerClick(DragHandFinger.gameObject, "EndTokenDrag", _finger_up_rot, FINGER_DRAG_CLICK_TIME);
    }

    public void EndTokenDrag()
    {
        // StartDifference destroys the demonstration token through StopAll and schedules the next
        // hint, which differs if the tree changed.
        StartDifference();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A press on the hinted spawner stops the demonstration, is handed to the spawner with
        // pointerPress redirected, and its pointer id is kept for OnBeginDrag; a press on the
        // hinted colour button is forwarded as a click and the hint is rebuilt.
        if (containsMouse(_spawner, eventData))
        {
            StopAll();
            _pointer_down_id = eventData.pointerId;
            eventData.pointerPress = _spawner.gameObject;

            _spawner.OnPointerDown(eventData);
            _paused = true;
        }
        else if (containsMouse(_condition, eventData))
        {
            StopAll();
            _condition.GetComponent<Button>().OnPointerClick(eventData);
            StartDifference();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // if rules on pointer up, if there was a pointer down and they are not dragging, then start
        if (_spawner != null && _paused && !_IsUserDragging)
        {
            StartDifference();
        }

        // Only the recorded press is cleared; releases of other pointers leave it.
        if (eventData.pointerId == _pointer_down_id)
        {
            _pointer_down_id = int.MinValue;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // hit play button
        if (containsMouse(_button, eventData))
        {
            // Forwards the click to the real play button, then ends the tutorial.
            StopAll();
            _button.OnPointerClick(eventData);
            Disable();
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // start the drag
        if (_spawner != null && _pointer_down_id != int.MinValue && _pointer_down_id == eventData.pointerId)
        {
            // Redirecting pointerDrag sends this pointer's later drag events to the spawner, which
            // takes over the drag; Update then watches for its end.
            eventData.pointerDrag = _spawner.gameObject;

            _spawner.OnBeginDrag(eventData);
            _IsUserDragging = true;
            UIController.ToolBox.AllowTokenSpawning = false;
        }
    }

    #endregion

    #region -- MISC

    /// <summary>
    /// Both overloads treat a null target, or one without a RectTransform, as not under the
    /// pointer, which lets the handlers test targets that Reset cleared.
    /// </summary>
    private bool containsMouse(Component obj, PointerEventData data)
    {
        if (obj == null)
        {
            return false;
        }

        return containsMouse(obj.gameObject, data);
    }

    private bool containsMouse(GameObject obj, PointerEventData data)
    {
        if (obj == null || (obj.transform as RectTransform) == null)
        {
            return false;
        }

        return RectTransformUtility.RectangleContainsScreenPoint(obj.transform as RectTransform, data.position);
    }

    #endregion

    /// <summary>
    /// Cancels every hint in progress: pending delayed starts, all hand tweens and the
    /// demonstration token; the targets stay set until Reset.
    /// </summary>
    public void StopAll()
    {
        _paused = false;
        _IsUserDragging = false;
        StopAllCoroutines();

        iTween.Stop(DragHand.gameObject);
        iTween.Stop(DragHandFinger.gameObject);
        DragHand.gameObject.SetActive(false);

        iTween.Stop(PlayButtonPointHand.gameObject);
        iTween.Stop(PlayButtonPointHandFinger.gameObject);
        PlayButtonPointHand.gameObject.SetActive(false);

        iTween.Stop(ColorHand.gameObject);
        iTween.Stop(ColorHandFinger.gameObject);
        ColorHand.gameObject.SetActive(false);

        // _placement is set whenever _token exists, because Reset only runs right after StopAll.
        if (_token != null)
        {
            Destroy(_token.gameObject);
            _placement.ClosePlacement(false);
            _token = null;
        }

        TokenPoolController.TimeStampForLastTokenInteraction = Time.time;
    }

    private void Reset()
    {
        _spawner = null;
        _placement = null;
        _condition = null;
        _button = null;
    }

    public void OnDestroy()
    {
        // Unsubscribes so the start-token events stop calling into this destroyed controller.
        OnStartToken.OnAttached -= StartDifference;
        OnStartToken.OnDetached -= StartDifference;
    }
}
