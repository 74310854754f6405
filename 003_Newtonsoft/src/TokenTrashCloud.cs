/*
 * Drives the cloud's Animator Show flag. Hide with snap fires a Reset trigger and zeroes the scale
 * at once instead of animating out. TrashBin reads RectTransfrom.
 */
using UnityEngine;

public class TokenTrashCloud : MonoBehaviour
{
    Animator _cloudAnimator;
    public RectTransform RectTransfrom { get; private set; }

    void Start()
    {
        _cloudAnimator = GetComponent<Animator>();
        RectTransfrom = GetComponent<RectTransform>();
    }

    internal void Show()
    {
        _cloudAnimator.SetBool("Show", true);
    }

    internal void Hide(bool snap = false)
    {
        if (snap)
        {
            _cloudAnimator.SetTrigger("Reset");
            transform.localScale = Vector3.zero;
        }
        else
            _cloudAnimator.SetBool("Show", false);
    }
}
