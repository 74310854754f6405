using System.Linq;
using Radiant.Boxes;

namespace Game.Tests
{
    /// <summary>Builds boards from rows written top row first, one character a tile unless spaced.</summary>
    internal static class TestBoards
    {
        public static BoxesGameBoard Parse(params string[] rows)
        {
            return BoardFactory.ParseBoard(string.Join("\n", rows.Select(r => r.Contains(" ") ? r : string.Join(" ", r.ToCharArray()))));
        }
    }
}
