/*
 * Base class for a draggable UI token that the player links into chains and trees of placements to
 * build an action tree. Pointer-down claims the token for one pointer id and raises its sorting.
 * Begin-drag detaches it and splices its default child into the slot it leaves. Drag follows the
 * pointer, drives the trash bin and opens the nearest free placement as a drop target. End-drag
 * either trashes the token or attaches it to that placement. Update then eases the token into
 * place, or fades it until DeactivateAndReset disables it, resets its state and detaches its
 * children.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Radiant.Core.ActionTree;
using Radiant.Boxes.Action;
using Radiant.Boxes;

/// <summary>
/// Abstract class type "Token" that serves as a Display / physics object.
/// 
/// Use this class whenever dealing with Tokens rather than a Token's Action directly.
/// </summary>
public abstract class AToken : UIBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler, IEndDragHandler, System.IEquatable<AToken>
{
    private const float TOKEN_HOVER_OVER_FINGER_MOVE_SPEED = 15f;
    /// <summary>
    /// Rates passed to iTween.FloatUpdate every frame by MoveToPlacement and Fade. Larger values
    /// close the remaining gap faster.
    /// </summary>
    private const float MOVE_TO_PLACEMENT_SPEED = 15f;
    private const float FADE_TO_DEACTIVATE_SPEED = 5f;

    /// <summary>
    /// Sorting order this token's canvas gets while selected or settling. PlaceOnTop gives directly
    /// attached child tokens 999, so they draw just beneath it.
    /// </summary>
    protected const int TOKEN_ON_TOP_ORDER = 1000;
    protected const float TOKEN_SELECTION_GLOW_FADE = 0.085f;

    /// <summary>
    /// Cached in Awake. Fade lowers its alpha, and OnEndDrag turns off interaction and raycasts on
    /// child tokens bound for the trash. DeactivateAndReset puts alpha back to 1 and turns both
    /// flags on again.
    /// </summary>
    private CanvasGroup _canvasGroupForToken;

    //Optional field for Tokens that need to stretch its separated parts very long vertically like If-Else Token
    public GameObject StretchLayout;

    public TokenLock TokenLock;

    /// <summary>
    /// Canvas on the token's own object. PlaceOnTop, HideSelectedGlow and ResetCanvas toggle its
    /// sorting override so a selected or moving token draws above the others.
    /// </summary>
    public Canvas TokenCanvas { get; private set; }

    [Header("Sounds")]
    public AudioEmitter TokenTouchSound;
    public AudioEmitter TokenCombineSound;
    public AudioEmitter TokenDropSound;

    /// <summary>
    /// Preassembled makes Update skip fading and sliding, and makes AllowedInteraction reject every
    /// pointer event.
    /// </summary>
    public TokenInteractionType InteractionType { get; protected set; }

    public ActionType TokenType { get; protected set; }
    public LayoutElement LayoutElement { get; private set; }

    public bool IsTutorialSpawnedToken { get; set; }

    public abstract Color DesaturatedColor { get; }
    [Header("Token Image components")]
    public Image[] ColoredImages;
    /// <summary>
    /// Token position minus pointer position, captured on pointer down. OnDrag adds it back so the
    /// token keeps the spot where it was grabbed instead of centring under the pointer.
    /// </summary>
    public Vector2 ClickOffset { get; set; }
    /// <summary>
    /// Child transform named "GrapPoint", looked up once in Awake. It is null when no such child
    /// exists.
    /// </summary>
    public Transform DragOffsetForFirstDrag { get; private set; }
    /// <summary>
    /// Default placement of the start token. OnDrag falls back to it when no other placement
    /// qualifies as a drop target.
    /// </summary>
    private IPlacement _onStartPlacement
    {
        get { return UIController.OnStartToken.DefaultPlacement; }
    }
    public RectTransform rectTransform { get; private set; }
    /// <summary>
    /// Set by DropedIntoPlace and cleared when the token detaches. Parent is derived from it, so a
    /// token with no placement has no parent.
    /// </summary>
    public IPlacement InPlacement { get; private set; }
    public bool BeingDragged { get; private set; }
    public bool IsMovingToPlacement { get; private set; }
    public bool IsFadingAndDeactivating { get; private set; }
    public abstract IPlacement DefaultPlacement { get; }
    public abstract IEnumerable<IPlacement> Placements { get; }
    public abstract void AllowInteractionRecursive(System.Func<AToken, bool> allowInteraction);
    public abstract IActionTreeNode<BoxesGameBoard, ABoxesAction> GetActionTreeNode(System.Action<ABoxesAction, AToken> registerTokenCallback);
    public AToken Parent
    {
        get { return this.InPlacement != null ? this.InPlacement.Parent : null;  }
    }

    private TokenTrashCloud _trashCloud;
    /// <summary>
    /// Placement currently opened as the drop target during a drag. It is kept after the drop until
    /// MoveToPlacement sees the token arrive, then closed and cleared.
    /// </summary>
    private IPlacement _closestPlacement;


    /// <summary>
    /// Predicate consulted by AllowedInteraction. Awake sets it to always-true, DeactivateAndReset
    /// to always-false, and subclasses may assign their own.
    /// </summary>
    public System.Func<AToken, bool> AllowInteraction
    {
        get;
        protected set;
    }
    public static readonly System.Func<AToken, bool> AllowInteractionFunc = (t) => { return true; };
    public static readonly System.Func<AToken, bool> NotAllowInteractionFunc = (t) => { return false; };

    protected override void Awake()
    {
        base.Awake();
        _canvasGroupForToken = GetComponent<CanvasGroup>();
        LayoutElement = GetComponent<LayoutElement>();

        AllowInteraction = AllowInteractionFunc;

        // The cast throws if the transform is not a RectTransform. Equality and GetHashCode rely
        // on this being the same object as transform.
        this.rectTransform = (RectTransform)this.transform;
        this.DragOffsetForFirstDrag = this.rectTransform.Find("GrapPoint");
        _trashCloud = GetComponentInChildren<TokenTrashCloud>();

        this.TokenCanvas = GetComponent<Canvas>();

    }

    protected override void Start()
    {
        base.Start();

        if (StretchLayout != null)
        {
            // The layout components are removed one frame later, not here, so they get one layout
            // pass first.
            StartCoroutine(DisableLayout());
        }
    }

    /// <summary>
    /// Waits until the end of the first frame so the layout group and size fitter have sized
    /// StretchLayout once. It then destroys them and every child LayoutElement, so later layout
    /// passes stop resizing these parts.
    /// </summary>
    private IEnumerator<YieldInstruction> DisableLayout()
    {
        yield return new WaitForEndOfFrame();
        Destroy(StretchLayout.GetComponent<HorizontalLayoutGroup>());
        Destroy(StretchLayout.GetComponent<ContentSizeFitter>());

        LayoutElement[] layoutElemets = StretchLayout.GetComponentsInChildren<LayoutElement>();
        for (var i = 0; i < layoutElemets.Length; i++)
        {
            Destroy(layoutElemets[i]);
        }
    }

    /// <summary>
    /// Returns the token to an inactive, detached state. Child tokens in all placements are reset
    /// first, depth first. Then this token leaves its own placement, hides its trash cloud,
    /// releases one capped spawner slot and disables its GameObject. AllowInteraction stays false
    /// until something sets it again.
    /// </summary>
    protected virtual void DeactivateAndReset()
    {
        AllowInteraction = NotAllowInteractionFunc;
        this.rectTransform.SetParent(UIController.CodeCanvas.parent);
        IsFadingAndDeactivating = false;
        _canvasGroupForToken.alpha = 1;
        _canvasGroupForToken.interactable = true;
        _canvasGroupForToken.blocksRaycasts = true;

        //Go down the action tree and deactivate any attached Tokens
        foreach (IPlacement placement in Placements)
        {
            // Unity's implicit bool: false when the field is unassigned or the token was
            // destroyed.
            if (placement.TokenInPlacement)
            {
                placement.TokenInPlacement.DeactivateAndReset();
            }
        }

        if (InPlacement != null)
        {
            IPlacement p = InPlacement;
            InPlacement = null;
            //This selected token being detached must occur before closing the placement. otherwise it will reset the placement's rect trnasform belonging to the tree
            p.DetachedChild();
            p.ClosePlacement(true);
        }
        _trashCloud.Hide(true);


        // Only spawners with a positive MaxSpawnCount track a count. For example, a spawner capped
        // at 3 with SpawnedTokenCount 3 drops to 2, letting one more token of this type spawn.
        // When several spawners share the type, only the first is adjusted.
        if (UIController.ToolBox != null && UIController.ToolBox.TokenSpawners != null)
        {
            ATokenSpawner tokenSpawner = UIController.ToolBox.TokenSpawners.Where(t => t.TokenType == TokenType).FirstOrDefault();
            if (tokenSpawner != null)
            {
                if (tokenSpawner.MaxSpawnCount > 0)
                {
                    tokenSpawner.SpawnedTokenCount -= 1;
                }
            }
        }

        this.gameObject.SetActive(false);

    }


    public virtual void Setup(ActionType type, TokenInteractionType interactionType)
    {
        this.TokenType = type;
        this.InteractionType = interactionType;
    }
    public void DesaturateToken()
    {
        foreach(Image image in ColoredImages)
        {
            image.color = this.DesaturatedColor;
        }
    }
    void Update()
    {
        // Start tokens, tutorial-spawned tokens and preassembled tokens never fade or slide into
        // place here.
        if (TokenType == ActionType.OnStart || IsTutorialSpawnedToken)
        {
            return;
        }
        if (InteractionType == TokenInteractionType.Preassembled)
        {
            return;
        }
        // Fade can call DeactivateAndReset and disable the object, but MoveToPlacement still runs
        // once in the same frame.
        Fade();
        MoveToPlacement();
    }

    /// <summary>
    /// After a drop the token is attached with a leftover local offset from its placement. Each
    /// frame eases x and y toward 0, and z becomes 0 because of the two-argument Vector3
    /// constructor.
    /// </summary>
    private void MoveToPlacement()
    {
        if (IsMovingToPlacement)
        {
            this.rectTransform.localPosition = new Vector3(iTween.FloatUpdate(this.rectTransform.localPosition.x, 0, MOVE_TO_PLACEMENT_SPEED),
                            iTween.FloatUpdate(this.rectTransform.localPosition.y, 0, MOVE_TO_PLACEMENT_SPEED));;

            if (this.DefaultPlacement.TokenInPlacement)
            {
                // Gives the token in the default placement the opposite offset, so it moves
                // against its parent. For example, a parent at (20,-10) puts its child at
                // (-20,10).
                this.DefaultPlacement.TokenInPlacement.rectTransform.localPosition = -this.rectTransform.localPosition;
            }

            // Arrival is judged on the sizes of the x and y offsets adding up to within 0.1 units.
            // Sorting then drops back to normal, and the target and this token's own placements close.
            if (0.1f > Mathf.Abs(this.rectTransform.localPosition.x) + Mathf.Abs(this.rectTransform.localPosition.y))
            {
                TokenCanvas.sortingOrder = 0;
                TokenCanvas.overrideSorting = false;
                ResetChildCanvases();

                IsMovingToPlacement = false;
                // This assumes _closestPlacement is set. OnEndDrag assigns it before setting
                // IsMovingToPlacement, and nothing clears it until this block runs.
                _closestPlacement.TokenIsMovingIntoPlacement = false;
                _closestPlacement.ClosePlacement(true);
                foreach (IPlacement p in Placements)
                {
                    p.ClosePlacement(true);
                }
                _closestPlacement = null;
            }
        }
    }

    /// <summary>
    /// Eases alpha toward 0 and deactivates once it falls below 0.3, without waiting for full
    /// transparency. DeactivateAndReset restores alpha 1 for the next use.
    /// </summary>
    void Fade()
    {
        if (IsFadingAndDeactivating)
        {
            _canvasGroupForToken.alpha = iTween.FloatUpdate(_canvasGroupForToken.alpha, 0, FADE_TO_DEACTIVATE_SPEED);

            if (_canvasGroupForToken.alpha < 0.3f)
            {
                DeactivateAndReset();
            }
        }
    }

    /// <summary>
    /// Adds up the preferred height of each token from GetAllChildTokens and of its default
    /// placement. If and RepeatUntil tokens also add their inner branch. For example, two plain
    /// tokens of 50 with default placements of 10 give 120.
    /// </summary>
    public float TreeHeight()
    {
        float totalHeight = 0;

        foreach (AToken child in GetAllChildTokens())
        {
            totalHeight += child.LayoutElement.preferredHeight;
            totalHeight += child.DefaultPlacement.LayoutElement.preferredHeight;

            if(child.TokenType == ActionType.If || child.TokenType == ActionType.RepeatUntil)
            {
                // If and RepeatUntil tokens are cast to TwoBranchToken to add their inner branch
                // height. Any other class with those types would throw here.
                totalHeight += ((TwoBranchToken)child).InsideBranchPlacement.LayoutElement.preferredHeight;
            }
        }
        return totalHeight;
    }

    public abstract IEnumerable<AToken> GetAllChildTokens();

    /// <summary>
    /// Forwards the notice up the Parent chain to the root. The base version only forwards, so
    /// overrides are what react to the attachment.
    /// </summary>
    public virtual void TokenAttachedToChain()
    {
        if (Parent != null)
        {
            Parent.TokenAttachedToChain();
        }
    }

    /// <summary>
    /// Follows Parent links until a token with no placement is reached. The cost is one call per
    /// level.
    /// </summary>
    protected virtual AToken GetRootToken()
    {
        return this.Parent == null ? this : this.Parent.GetRootToken();
    }
    
    /// <summary>
    /// Depth grows by one per level: the direct parent gets 1 from OnBeginDrag, its parent gets 2,
    /// and so on up to the root.
    /// </summary>
    public virtual void OnChildDetach(AToken detachedToken, int depth)
    {
        if(this.Parent != null)
        {
            this.Parent.OnChildDetach(detachedToken, depth + 1);
        }
    }
    /// <summary>
    /// The combine sound plays only while the token is sliding in after a drag, so preassembled or
    /// instant attachments are silent. InPlacement is set in every case.
    /// </summary>
    public virtual void DropedIntoPlace(IPlacement placement)
    {
        if(this.InteractionType != TokenInteractionType.Preassembled && IsMovingToPlacement)
        {
            TokenCombineSound.Play();
        }

        this.InPlacement = placement;
    }

    public IPlacement LastDefaultPlacement
    {
        get
        {
            return Placement.LastDefaultPlacement(this);
        }
    }

    public void ExecutionEnds()
    {

    }
    public void ExecutionStarts()
    {

    }
    #region Event Handlers
    /// <summary>
    /// Checks if token can be interacted with and if not, makes sure this Token is not being dragged by anything
    /// </summary>
    /// <returns><c>true</c>, if can be interacted, <c>false</c> otherwise.</returns>
    /// <param name="eventData">Event data.</param>
    protected bool AllowedInteraction(PointerEventData eventData)
    {
        // Four cases reject: the token is still sliding into place, it is preassembled, another
        // pointer id owns it, or the AllowInteraction predicate says no. Clearing pointerDrag
        // stops the EventSystem from sending further drag events for this gesture.
        if (IsMovingToPlacement || InteractionType == TokenInteractionType.Preassembled || !IsCorrectPointer(eventData.pointerId)
            || !AllowInteraction(this))
        {
            eventData.pointerDrag = null;
            eventData.Use();
            return false;
        }
        return true;
    }

    protected Vector2 ClampMovementToScreen(Vector2 newPosition)
    {
        // Example: with a clamp rect from x 0 to 1920, a requested x of -30 becomes 0 and 2000
        // becomes 1920.
        Rect clampZone = UIController.CanvasScreenRect;
        return new Vector2(Mathf.Clamp(newPosition.x, clampZone.xMin, clampZone.xMax),
                                            Mathf.Clamp(newPosition.y, clampZone.yMin, clampZone.yMax));
    }

    public virtual void OnPointerClick(PointerEventData eventData)
    {
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        if (!AllowedInteraction(eventData))
        {
            return;
        }
        SetMyPointer(eventData);
        ClickOffset = this.rectTransform.position.ToVector2() - eventData.position;

        TokenTouchSound.Play();
        ShowSelectedGlow();
    }
    public virtual void OnPointerUp(PointerEventData eventData)
    {
        
        if (!AllowedInteraction(eventData))
        {
            return;
        }
        else if(IsFadingAndDeactivating)
        {
            return;
        }

        UnsetMyPointer(eventData);

        HideSelectedGlow();
    }

    //Only register the pointer if none has been registered yet. Then release it when the event has called pointer up.
    private int PressedWithPointerID = -1;

    /// <summary>
    /// With -1 free, any pointer passes. Once finger 0 has pressed, events from finger 1 are
    /// rejected until pointer up or drag end releases it.
    /// </summary>
    private bool IsCorrectPointer(int id)
    {
        return PressedWithPointerID == -1 || PressedWithPointerID == id;
    }
    private void SetMyPointer(PointerEventData eventData)
    {
        if (PressedWithPointerID == -1)
        {
            PressedWithPointerID = eventData.pointerId;
        }
    }
    private void UnsetMyPointer(PointerEventData eventData)
    {
        PressedWithPointerID = -1;
    }
    /// <summary>
    /// Ignored while a simulation runs. On a real start the trash bin shows and the token reparents
    /// to the code canvas, keeping its screen position, and moves last to draw on top.
    /// </summary>
    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        if (!AllowedInteraction(eventData))
        {
            return;
        }
        else if (GameController.HasInstance && GameController.SimulationController.IsSimulating)
        {
            return;
        }

        SetMyPointer(eventData);
        UIController.TrashBin.ShowTrashBin();
        //The hiro message for dragging any token is displayed first and then the messages for specific dragging actions will 
        //Hide the common message and not show. So this call must be below specific calls for each type of drag Actions
        HiroPortraitController.OnTokenDragStart(false);
        rectTransform.SetParent(UIController.CodeCanvas, true);
        rectTransform.SetAsLastSibling();
        // Detaching from a placement: the default child is lifted out of this token's
        // DefaultPlacement and attached to the vacated slot so the chain closes up. Tokens in the
        // other placements stay attached and travel with it. The vacated slot is reopened and kept
        // as the drop target, so releasing without moving puts the token back.
        if (InPlacement != null)
        {
            if (DefaultPlacement.TokenInPlacement != null)
            {
                DefaultPlacement.TokenInPlacement.ResetCanvas();
            }
            IPlacement tempPlacement = InPlacement;
            InPlacement = null;
            tempPlacement.DetachedChild();

            this._closestPlacement = tempPlacement;

            AToken defaultChild = DefaultPlacement.TokenInPlacement;

            if (defaultChild)
            {
                DefaultPlacement.DetachedChild();
                DefaultPlacement.ClosePlacement(true);
                tempPlacement.AttachChild(defaultChild);
            }

            tempPlacement.OpenPlacement(this, true);
            
            tempPlacement.Parent.OnChildDetach(this, 1);
        }
        this.rectTransform.localScale = UIController.TokenScaleWhileDragging;
    }


    /// <summary>
    /// Moves the token with the pointer, clamped to the screen, then handles the trash zone, then
    /// picks a drop target.
    /// </summary>
    public virtual void OnDrag(PointerEventData eventData)
    {
        
        if (!AllowedInteraction(eventData))
        {
            return;
        }

        else if (GameController.HasInstance && GameController.SimulationController.IsSimulating)
        {
            return;
        }

        SetMyPointer(eventData);
        this.rectTransform.position = ClampMovementToScreen(eventData.position + ClickOffset);
        BeingDragged = true;
        TokenPoolController.TimeStampForLastTokenInteraction = Time.time;
        bool trashIsBeingOpened = false;

        //Check if the dragged token is being dragged into the trash zone
        bool trashZoneCheck = Utils.Contains(UIController.ToolBox.rectTransform, eventData.position);
        if (!UIController.TrashBin.Shown)
        {
            if (!trashZoneCheck)
            {
                UIController.TrashBin.ShowTrashBin();
            }
        }
        else if (trashZoneCheck)
        {
            //Trash
            _trashCloud.Show();

            //Open the trash lid
            UIController.TrashBin.OpenLid();
            trashIsBeingOpened = true;
        }
        else
        {
            _trashCloud.Hide(false);

            //Close the trashLid
            UIController.TrashBin.CloseLid();
        }


        // Over the trash, any open drop target is closed and the placement search is skipped for
        // this frame.
        if (trashIsBeingOpened)
        {
            if (_closestPlacement != null)
            {
                _closestPlacement.ClosePlacement(false);
                _closestPlacement = null;
            }
            return;
        }

        // GetClosestPlacements is lazy, so FirstOrDefault runs the full filter and sort on every
        // drag event.
        IEnumerable<IPlacement> closestPlacements = GetClosestPlacements();

        IPlacement currentClosestPlacement = closestPlacements.FirstOrDefault();

        // With nothing nearby, a start placement already chosen is kept. Otherwise the old target
        // closes, and the start placement opens only if it is empty.
        if (currentClosestPlacement == null)
        {
            if (_closestPlacement == _onStartPlacement) return;

            if (_closestPlacement != null)
            {
                _closestPlacement.ClosePlacement(false);
                _closestPlacement = null;
            }

            if (_onStartPlacement.TokenInPlacement == null)
            {
                _closestPlacement = _onStartPlacement;
                _onStartPlacement.OpenPlacement(this, false);
            }
            return;
        }

        // The target is reopened only when the nearest placement changes, not on every drag event.
        if (_closestPlacement != currentClosestPlacement)
        {
            if (_closestPlacement != null)
            {
                _closestPlacement.ClosePlacement(false);
            }
            _closestPlacement = currentClosestPlacement;
            currentClosestPlacement.OpenPlacement(this, false);
        }

    }

    /// <summary>
    /// Every pooled placement that is active, accepts tokens and does not belong to a tree whose
    /// root is being dragged, nearest first by world distance. The last rule excludes the dragged
    /// token's own slots once BeingDragged is set.
    /// </summary>
    protected virtual IEnumerable<IPlacement> GetClosestPlacements()
    {
        return from p in TokenPoolController.AllPlacements
               where p.RectTransform.gameObject.activeInHierarchy
                                                && p.AllowTokensToAttach
                                                && !p.Parent.GetRootToken().BeingDragged
               orderby (this.rectTransform.position - p.RectTransform.position).magnitude
               select p;
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        if (!AllowedInteraction(eventData))
        {
            return;
        }

        UnsetMyPointer(eventData);
        _trashCloud.Hide(false);

        this.rectTransform.SetParent(UIController.CodeCanvas);
        BeingDragged = false;

        // Released left of the code canvas's x position means trash. If the bin is hidden, the
        // token is reset at once. Otherwise the cloud explodes, and each token from
        // GetAllChildTokens fades out with raycasts off so it cannot be grabbed mid-fade.
        if(UIController.CodeCanvas.position.x > eventData.position.x)
        {
            HiroPortraitController.OnTokenDragEnd(true);
            if (!UIController.TrashBin.Shown)
            {
                DeactivateAndReset();
            }
            else
            {
                this.ShowSelectedGlow();

                UIController.TrashBin.CloseAndExplodeCloud(_trashCloud);

                foreach (AToken child in GetAllChildTokens())
                {
                    child.IsFadingAndDeactivating = true;
                    child._canvasGroupForToken.interactable = false;
                    child._canvasGroupForToken.blocksRaycasts = false;

                }
            }

            if (_closestPlacement != null)
            {
                _closestPlacement.ClosePlacement(true);
                _closestPlacement = null;
            }
            return;
        }

        HiroPortraitController.OnTokenDragEnd(false);

        this.HideSelectedGlow();
        this.transform.localScale = UIController.TokenScale;
        UIController.TrashBin.HideTrashBin();

        // A target exists, so every placement closes and the token attaches to the target. It is
        // raised above the rest while it slides, and the chain root is notified. With no target
        // the token stays where it was released and only the drop sound plays.
        if (_closestPlacement != null)
        {
            IsMovingToPlacement = true;
            _closestPlacement.TokenIsMovingIntoPlacement = true;
            //close all the other placements

            foreach (IPlacement p in TokenPoolController.AllPlacements)
            {
                p.ClosePlacement(true);
            }

            _closestPlacement.AttachChild(this);

            this.PlaceOnTop();

            if (this.Parent != null)
            {
                this.Parent.TokenAttachedToChain();
            }

                
        }
        else
        {
            TokenDropSound.Play();
        }
    }
    /// <summary>
    /// Clears any stale sorting on this token and its direct children, then raises them again.
    /// Subclasses can extend it with their own glow.
    /// </summary>
    public virtual void ShowSelectedGlow()
    {
        HideSelectedGlow();
        PlaceOnTop();
    }

    /// <summary>
    /// Raises only this token and the tokens directly in its placements. Deeper descendants keep
    /// their own sorting.
    /// </summary>
    private void PlaceOnTop()
    {
        TokenCanvas.overrideSorting = true;
        TokenCanvas.sortingOrder = TOKEN_ON_TOP_ORDER;
        foreach (IPlacement placement in Placements)
        {
            if (placement.TokenInPlacement != null)
            {
                Canvas childCanvas = placement.TokenInPlacement.TokenCanvas;
                childCanvas.overrideSorting = true;
                childCanvas.sortingOrder = 999;
            }
        }
    }

    public virtual void HideSelectedGlow()
    {
        TokenCanvas.sortingOrder = 0;
        TokenCanvas.overrideSorting = false;
        ResetChildCanvases();
    }
    /// <summary>
    /// Like PlaceOnTop, it reaches only one level down.
    /// </summary>
    public void ResetChildCanvases()
    {
        foreach (IPlacement placement in Placements)
        {
            if (placement.TokenInPlacement != null)
            {
                placement.TokenInPlacement.ResetCanvas();
            }
        }
    }

    public void ResetCanvas()
    {
        TokenCanvas.sortingOrder = 0;
        TokenCanvas.overrideSorting = false;
    }
    #endregion

    #region Utilities
    /// <summary>
    /// Overlap test done by Utils in code-canvas space. A null argument returns false instead of
    /// throwing.
    /// </summary>
    public bool Intersects(IPlacement placement)
    {
        if (placement == null) return false;
        return Utils.Intersects(this.rectTransform, placement.RectTransform, UIController.CodeCanvas);
    }
    public bool Intersects(RectTransform transform)
    {
        if (transform == null) return false;
        return Utils.Intersects(this.rectTransform, transform, UIController.CodeCanvas);
    }
    #endregion

    #region Equatable

    /// <summary>
    /// Two tokens are equal when they are the same object or share a RectTransform. The hash uses
    /// transform, the same object as rectTransform, so equal tokens hash alike.
    /// </summary>
    public override bool Equals(object o)
    {
        return Equals(o as AToken);
    }

    public bool Equals(AToken other)
    {
        if (object.ReferenceEquals(this, other)) return true;

        if (other == null) return false;

        return rectTransform.Equals(other.rectTransform);
    }

    public override int GetHashCode()
    {
        return transform.GetHashCode();
    }
    #endregion

}
