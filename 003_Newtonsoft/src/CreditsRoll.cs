/*
 * Runs an auto-scrolling credits panel. StartScroll measures the sizes again, registers the undo
 * hook and lets Update move the ScrollRect from top to bottom. Once the view reaches the bottom
 * with no pointer held, a timer runs for AutoCloseDelay seconds and then FadeAway fades the panel.
 * Two seconds later, Disable resets all state, deactivates the object and calls the close handler
 * once. Holding the pointer pauses both the scroll and the timer.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsRoll : MonoBehaviour
{
    private const float FADE_TIME = 1;
    [Range(5f, 50f)] public float ScrollDuration = 40f;
    public Image Logo;
    public ScrollRect CreditsScrollRect;
    public RectTransform CreditsRectTransform;
    public CanvasGroup CanvasGroup;
    public Image BlackBackground;

    [Range(1, 10)] public int AutoCloseDelay = 5;
    public bool AllowScrolling = true;
    public GameObject MainMenu;

    private float _contentSize;
    private float _scrollRectSize;
    private bool _isPointerDown;
    private bool _scrolling;
    private bool _isFadingAway;
    private System.Action _onClose;
    private float _autoCloseTimer;

    private void Start()
    {
        _contentSize = CreditsScrollRect.content.sizeDelta.y;
        _scrollRectSize = CreditsRectTransform.rect.height;
        CreditsScrollRect.vertical = AllowScrolling;
    }

    private void OnEnable()
    {
        if (MainMenu)
        {
            MainMenu.SetActive(false);
        }
    }

    public void StartScroll(System.Action handler)
    {
        _onClose = handler;
        _scrolling = true;
        // Start is called again so the content and viewport heights are measured at the moment
        // scrolling begins.
        Start();
        // Registers FadeAway with the input manager's undo stack, and FadeAway removes it again.
        Managers.InputManager.PushUndo(FadeAway);
    }

    public void ResetCredits()
    {
        CreditsScrollRect.verticalNormalizedPosition = 1;
    }

    public void Update()
    {
        if (!_scrolling) return;
        if (!_isPointerDown)
        {
            if (CreditsScrollRect.verticalNormalizedPosition > 0)
            {
                // The content size cancels out, so the step is 1/ScrollDuration per second. At the
                // default of 40, the normalized position falls from 1 to 0 in 40 seconds whatever
                // the content length.
                CreditsScrollRect.verticalNormalizedPosition -= ((_contentSize/ScrollDuration)/_contentSize) *Time.deltaTime;
                _autoCloseTimer = 0;
            }

            else if (!_isFadingAway)
            {
                _autoCloseTimer += Time.deltaTime;
                if (_autoCloseTimer > AutoCloseDelay)
                {
                    FadeAway();
                }
            }
        }
        else
        {
            _autoCloseTimer = 0;
        }
    }

    public void FadeAway()
    {
        if (MainMenu)
        {
            MainMenu.SetActive(true);
        }

        CanvasGroup.interactable = false;
        CreditsScrollRect.vertical = false;
        _isFadingAway = true;
        BlackBackground.CrossFadeAlpha(0,2,false);
        // Disable runs after the same two seconds the black background takes to fade.
        StartCoroutine(Utils.Wait(2, Disable));
        // Tweens the canvas group alpha from 0.4 to 0 over FADE_TIME through SetCreditsAlpha.
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", 0.4f, "to", 0f, "time", FADE_TIME,
            "onupdate", "SetCreditsAlpha", "onupdatetarget", gameObject, "oncompletetarget", gameObject));
        Managers.InputManager.RemoveUndo(FadeAway);
    }

    public void SetCreditsAlpha(float alpha)
    {
        CanvasGroup.alpha = alpha;
    }

    public void Disable()
    {
        ResetCredits();
        _scrolling = false;
        CanvasGroup.alpha = 1;
        CanvasGroup.interactable = true;
        CreditsScrollRect.vertical = true;
        _autoCloseTimer = 0;
        _isFadingAway = false;
        gameObject.SetActive(false);
        // The handler is cleared after the call, so it fires once per StartScroll.
        if (_onClose != null)
        {
            _onClose();
            _onClose = null;
        }
    }

    /// <summary>
    /// special behavior for logo image
    /// </summary>
    public void UpdateImageAlpha(Vector2 position)
    {
        if(!_scrolling) return;
        // Logo alpha falls linearly as the view nears either end of the content. For example, with
        // content 2000, view 800 and position.y 0.9, the view is 200 from the top, so alpha is 1 -
        // 200/400 = 0.5.
        float halfScrollRectSize = _scrollRectSize / 2;
        float distanceFromTopEdge = (1-position.y) * _contentSize;
        float distanceFromBottomEdge = (position.y) * _contentSize;
        if (distanceFromTopEdge < halfScrollRectSize)
        {
            Color newColor = Logo.color;
            newColor.a = 1-((distanceFromTopEdge/halfScrollRectSize));
            Logo.color = newColor;
        }
        else if(distanceFromBottomEdge < halfScrollRectSize)
        {
            Color newColor = Logo.color;
            newColor.a = 1-((distanceFromBottomEdge/halfScrollRectSize));
            Logo.color = newColor;
        }
    }

    public void PointerUp()
    {
        _isPointerDown = false;    
    }

    public void PointerDown()
    {
        // Pauses the auto-scroll only when dragging is allowed.
        _isPointerDown = AllowScrolling;    
    }
}
