/*
 * Single shared static enemy, created lazily on the first Instance access and reused by every
 * later call.
 */
namespace Radiant.Boxes
{
    public sealed class StaticEnemy : Enemy
    {
        private StaticEnemy() : base(BoardObjectType.StaticEnemy)
        {
        }

        public static StaticEnemy Instance
        {
            get { return (s_instance == null) ? s_instance = new StaticEnemy() : s_instance; }
        }

        private static StaticEnemy s_instance;
    }
}
