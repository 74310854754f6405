/// <summary>
/// Screens at least 1.5 wide count as RATIO_1_5, narrower ones as RATIO_4_3.
/// </summary>
public enum AspectRatio
{
    RATIO_4_3,
    RATIO_1_5
}
