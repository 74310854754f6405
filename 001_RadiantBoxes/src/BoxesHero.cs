/*
 * A single hero object of type PlayerCharacter, created on first access to Instance and shared
 * afterwards.
 */
namespace Radiant.Boxes
{
    public class BoxesHero : ABoxesBoardObject
    {
        private static BoxesHero s_instance;

        public static BoxesHero Instance { get { return s_instance ?? (s_instance = new BoxesHero()); } }

        private BoxesHero() : base(BoardObjectType.PlayerCharacter, true, false) { }
    }
}
