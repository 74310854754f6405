/*
 * Describes a slot a token can move into. It opens for an incoming token, optionally by snapping,
 * and closes again. It attaches or detaches a child token and can signal that it is empty. It also
 * exposes its parent token, its layout element and flags for whether tokens may attach and whether
 * it stays open.
 */
using UnityEngine;

public interface IPlacement
{
    RectTransform RectTransform { get; }
    void OpenPlacement(AToken movingToken, bool snapOpen = false);
    void ClosePlacement(bool snapClose);
    bool TokenIsMovingIntoPlacement { get; set; }
    AToken TokenInPlacement { get; }
    AToken Parent { get; }
    UnityEngine.UI.LayoutElement LayoutElement { get; }
    void AttachChild(AToken child);
    void DetachedChild();
    bool AllowTokensToAttach { get; set; }
    bool IsAlwaysOpen { get; }
    void IndicateEmpty();
}
