/*
 * Makes a container's height follow the inside-branch placement of the enclosing two-branch token,
 * but only recalculates during the first second after the last token interaction. Reset returns it
 * to the height captured in Awake.
 */
using UnityEngine;

public class RepeatScaler : MonoBehaviour
{
    private const int TIGHT_TOKEN_GRIP_OFFSET = 30;

    private IPlacement _placement;

    public RectTransform container;

    private float _defaultHeight;

    private float _targetHeight;

    void Awake()
    {
        _defaultHeight = _targetHeight = container.sizeDelta.y;

        TwoBranchToken twoBranch = GetComponentInParent<TwoBranchToken>();

        _placement = twoBranch.InsideBranchPlacement;
    }

    public void Reset()
    {
        _targetHeight = _defaultHeight;
        container.sizeDelta = new Vector2(container.sizeDelta.x, _defaultHeight);
    }

    void LateUpdate()
    {
        // The one-second window keeps the container from being resized every frame once
        // interaction stops.
        if(Time.time - TokenPoolController.TimeStampForLastTokenInteraction < 1)
        {
            // Example: a placement 130 high holding a token with tree height 80 gives 130 - 30 +
            // 80 = 180.
            float newHeight = _placement.RectTransform.sizeDelta.y - TIGHT_TOKEN_GRIP_OFFSET;

            if (_placement.TokenInPlacement != null)
                newHeight += _placement.TokenInPlacement.TreeHeight();

            if (container.sizeDelta.y != newHeight)
            {
                container.sizeDelta = new Vector2(container.sizeDelta.x, newHeight);
            }
        }
    }
}
