using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A gate on the path that opens once RequiredStars stars have flown into it.
/// </summary>
public class StarGateWayPoint : Waypoint
{
    public int RequiredStars;
    /// <summary>
    /// Where the flying stars land.
    /// </summary>
    public RectTransform FlyToPlace;
    public Text StarsText;
    /// <summary>
    /// Their lengths time the star flight; the animator plays them on the Wooble and Shutter
    /// triggers.
    /// </summary>
    public AnimationClip WoobleAnimation;
    public AnimationClip ShutterAnimation;

    private Animator _animator;

    public int CurrentStars { get; private set; }

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    public override bool CanMoveOver()
    {
        return CurrentStars >= RequiredStars;
    }

    public void SetStars(int stars)
    {
        CurrentStars = stars;
        StarsText.text = CurrentStars + "/" + RequiredStars;
    }

    public void AddStar()
    {
        SetStars(CurrentStars + 1);
    }

    /// <summary>
    /// Shows the gate open without its opening animation.
    /// </summary>
    public void Open()
    {
        _animator.SetBool("Open", true);
    }

    public void Wooble()
    {
        _animator.SetTrigger("Wooble");
    }

    /// <summary>
    /// The opening animation once the last required star is in.
    /// </summary>
    public void Shutter()
    {
        _animator.SetTrigger("Shutter");
    }
}
