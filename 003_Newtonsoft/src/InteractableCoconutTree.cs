/*
 * Each interaction counts a press. If no animation is running, it plays CoconutDrop from the start
 * for presses one to four, and from 92 percent of the way in after that.
 */
using Radiant.Core;
using UnityEngine;

public class InteractableCoconutTree : MonoBehaviour, IInteractableWorldObject
{
    private Animator _treeAnimator;
    private int _pressCount;
    private bool _isPlayingAnimation;

    public void Interact(RaycastHit hit, float touchPressure)
    {
        _pressCount++;

        if (!_isPlayingAnimation)
        {
            _isPlayingAnimation = true;
            _treeAnimator.speed = 1;

            if (_pressCount <= 4)
            {
                _treeAnimator.Play("CoconutDrop", 0, 0);
            }
            else
            {
                _treeAnimator.Play("CoconutDrop", 0, .92f);
            }
        }
    }

    void Awake()
    {
        _treeAnimator = GetComponent<Animator>();
    }

    public void ShakeBeforeDroppingDone()
    {
        // Freezes the clip after the shake while three or fewer presses are counted. The fourth
        // press therefore runs on to the drop, where DroppingCoconutDone freezes it.
        if (_pressCount <= 3)
        {
            _treeAnimator.speed = 0f;
            _isPlayingAnimation = false;
        }
    }

    public void DroppingCoconutDone()
    {
        _treeAnimator.speed = 0f;
        _isPlayingAnimation = false;
    }

    public void ShakeAfterDropingCoconutDone()
    {
        _isPlayingAnimation = false;
    }
}
