/*
 * Enemy with a fixed vision length and look direction, both set once in the constructor and read
 * back when a board is saved into SavedGameBoard.
 */
namespace Radiant.Boxes
{
    public sealed class LineOfSightEnemy : Enemy
    {
        private readonly int _visionLength;
        private readonly Direction _lookDirection;

        public LineOfSightEnemy(int visionLength, Direction lookDirection) : base(BoardObjectType.LineOfSightEnemy)
        {
            _visionLength = visionLength;
            _lookDirection = lookDirection;
        }

        public int VisionLength
        {
            get { return _visionLength; }
        }

        public Direction LookInDirection
        {
            get { return _lookDirection; }
        }

    }
}
