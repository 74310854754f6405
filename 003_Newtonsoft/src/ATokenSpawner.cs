/*
 * Hands out new tokens of one ActionType when the player drags from a toolbox button, up to a
 * per-level limit. SetMaxSpawnCounter sets the limit. SpawnedTokenCount tracks how many were used
 * and refreshes the remaining-count label. Both feed AllowTokenSpawning, which turns the limit
 * into the button's interactable state. OnBeginDrag takes a token from the pool and hands the
 * running drag over to it.
 */
using Assets.Code.Token;
using Radiant.Boxes.Action;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ATokenSpawner : UIBehaviour, IDragHandler, IBeginDragHandler, IPointerDownHandler
{
    public ActionType TokenType;
    public bool AllowTokenSpawning
    {
        get { return Button.interactable; }
        set
        {
            // A true value sticks only while the limit allows more. -1 means unlimited and 0 never
            // allows. For example, a max of 3 with 3 spawned gives false.
            Button.interactable = value
                && MaxSpawnCount != 0
                && (MaxSpawnCount == -1 || MaxSpawnCount > _currentSpawnCount);
        }
    }

    public Button Button { get; private set; }

    protected override void Awake()
    {
        this.Button = GetComponent<Button>();
        _counterText = transform.Find("CounterText").GetComponent<Text>();
    }

    private int _currentSpawnCount = 0;

    public int MaxSpawnCount { get; private set; }
    private Text _counterText;

    public int SpawnedTokenCount
    {
        get { return _currentSpawnCount; }
        set
        {
            // With a limit of 0 or the unlimited -1, the count is not tracked, so the label and
            // button state stay as SetMaxSpawnCounter left them.
            if (MaxSpawnCount <= 0)
                return;

            this._currentSpawnCount = value;
            AllowTokenSpawning = value < MaxSpawnCount;
            UpdateCounterText();
        }
    }

    public void SetMaxSpawnCounter(int maxNumberOfTokens)
    {
        // Runs after MaxSpawnCount is set, so the setter checks this level's limit; the count is
        // never reset here.
        MaxSpawnCount = maxNumberOfTokens;
        AllowTokenSpawning = maxNumberOfTokens != 0;

        if (MaxSpawnCount < 0)
        {
            _counterText.text = string.Empty;
        }
        else
            UpdateCounterText();
    }

    void UpdateCounterText()
    {
        // Example: a max of 5 with 2 spawned shows 3.
        var remainingCount = MaxSpawnCount - SpawnedTokenCount;
        this._counterText.text = remainingCount.ToString();
    }

    /// <summary>
    /// The body is empty, but implementing IDragHandler is what lets the EventSystem choose this
    /// object as a drag target, so OnBeginDrag fires.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!AllowTokenSpawning)
            return;

        HiroPortraitController.OnTokenDragStart(true);

        SpawnedTokenCount += 1;

        var newToken = TokenPoolController.GetToken<AToken>(TokenType);
        newToken.gameObject.SetActive(true);
        newToken.rectTransform.SetParent(UIController.CodeCanvas.parent, false);
        newToken.rectTransform.localScale = UIController.TokenScaleWhileDragging;
        newToken.ShowSelectedGlow();
        // Pointing pointerDrag at the new token sends the rest of this drag to the token instead
        // of the spawner.
        eventData.pointerDrag = newToken.gameObject;
        newToken.ClickOffset = (newToken.rectTransform.position - newToken.DragOffsetForFirstDrag.position);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!AllowTokenSpawning)
            return;
        SoundController.PlayTokenSpawnerClick();
    }
}
