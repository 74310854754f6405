/*
 * Kinds of objects on the board. Values are explicit, with nothing between None and 8.
 */
namespace Radiant.Boxes
{
    public enum BoardObjectType
    {
        None,
        DeathTrap=8,
        PlayerCharacter=10,
        PlayerTrail=11,
        MovableBox=12,
        StaticEnemy=13,
        LineOfSightEnemy=14,
        BalloonPatch=15,
        Star=16
    }
}
