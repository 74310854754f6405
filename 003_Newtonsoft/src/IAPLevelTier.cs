/// <summary>
/// In order of purchase, 0 to 3: Tier0 is nothing bought, Tier3 everything.
/// </summary>
public enum IAPLevelTier
{
    Tier0,
    Tier1,
    Tier2,
    Tier3
}
