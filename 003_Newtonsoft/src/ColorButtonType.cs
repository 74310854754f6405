/// <summary>
/// Four colour buttons; in declared order Red is 0 and Blue is 3.
/// </summary>
public enum ColorButtonType
{
    Red,
    Yellow,
    Green,
    Blue
}
