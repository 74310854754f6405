/*
 * Single shared movable box, created lazily on the first Instance access. It passes true for
 * movable and false for kills hero.
 */
namespace Radiant.Boxes
{
    public sealed class MovableBox : ABoxesBoardObject
    {
        private MovableBox() : base(BoardObjectType.MovableBox, true, false)
        {
        }

        public static MovableBox Instance
        {
            get { return (s_instance == null) ? s_instance = new MovableBox() : s_instance; }
        }

        private static MovableBox s_instance;
    }
}
