/*
 * Base for board pieces; CanMoveInto admits tiles whose object IsMovable.
 */
namespace Radiant.Core.Board
{
    public abstract class ABoardObject
    {
        protected ABoardObject() { }
        public abstract bool IsMovable { get; }
    }
}
