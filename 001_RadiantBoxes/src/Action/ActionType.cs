/*
 * Names the kinds of actions; numbering starts at 1, so 0 has no name.
 */
namespace Radiant.Boxes.Action
{
    public enum ActionType
    {
        Forward = 1,
        Left,
        Right,
        Backward,
        RepeatTimes,
        RepeatUntil,
        If,
        OnStart
    }
}
