using UnityEngine;

/// <summary>
/// A gate on the path that opens once its tier is bought. Its opening is shown once; the
/// HasSeenTierNGateOpen setting records that.
/// </summary>
public class IAPGateWaypoint : Waypoint
{
    public IAPLevelTier GateTier;

    private Animator _animator;

    public RectTransform RectTransform { get { return (RectTransform)transform; } }

    /// <summary>
    /// Open for a bought tier whose opening has not been shown yet.
    /// </summary>
    public bool ShouldPlayOpenAnimation { get { return CanMoveOver() && !HasSeenGateOpen; } }

    /// <summary>
    /// A Tier0 gate is never closed, so it has nothing to show.
    /// </summary>
    private bool HasSeenGateOpen
    {
        get
        {
            switch (GateTier)
            {
                case IAPLevelTier.Tier1:
                    return Managers.SettingsManager.HasSeenTier1GateOpen;
                case IAPLevelTier.Tier2:
                    return Managers.SettingsManager.HasSeenTier2GateOpen;
                case IAPLevelTier.Tier3:
                    return Managers.SettingsManager.HasSeenTier3GateOpen;
                default:
                    return true;
            }
        }
        set
        {
            switch (GateTier)
            {
                case IAPLevelTier.Tier1:
                    Managers.SettingsManager.HasSeenTier1GateOpen = value;
                    break;
                case IAPLevelTier.Tier2:
                    Managers.SettingsManager.HasSeenTier2GateOpen = value;
                    break;
                case IAPLevelTier.Tier3:
                    Managers.SettingsManager.HasSeenTier3GateOpen = value;
                    break;
            }
        }
    }

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    /// <summary>
    /// A gate whose opening is still to be shown stays closed until PlayOpenAniation.
    /// </summary>
    private void Start()
    {
        _animator.SetBool("Open", CanMoveOver() && !ShouldPlayOpenAnimation);
    }

    public override bool CanMoveOver()
    {
        return Managers.SettingsManager.UnlockedTier >= GateTier;
    }

    public void PlayOpenAniation()
    {
        _animator.SetBool("Open", true);
        HasSeenGateOpen = true;
    }
}
