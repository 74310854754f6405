/*
 * Enemies set both flags that SimpleBoardObject names isMovable and killsHero.
 */
namespace Radiant.Boxes
{
    public abstract class Enemy : ABoxesBoardObject
    {
        protected Enemy(BoardObjectType enemyType) : base(enemyType, true, true)
        {
        }
    }
}
