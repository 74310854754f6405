/*
 * Checks the puzzle's board rules on text boards from TestBoards.Parse: whether a parsed program
 * ends on the victory tile, what a single move does to boxes, dangers and stars, when a
 * line-of-sight enemy kills the hero, and how Utils.DictionaryEquals compares. Rows are listed top
 * first, so the last row is y = 0 and the column is x.
 */
using System.Collections.Generic;
using System.Linq;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using Radiant.Boxes.Parser;
using Xunit;

namespace Game.Tests
{
    public class BoardTests
    {
        [Theory]
        [InlineData("Forward Forward Right Right", true)]
        [InlineData("Forward Right", false)]
        [InlineData("Left Forward", false)]
        public void ProgramOnParsedBoardWinsOnlyAtTheVictoryTile(string program, bool wins)
        {
            // With P at (0,0), Forward Forward goes to (0,2) and Right Right to V at (2,2);
            // "Forward Right" stops at (1,1) and "Left Forward" starts by leaving the board.
            var board = TestBoards.Parse("..V", "...", "P..");
            Assert.Equal(new Radiant.Core.Location(2, 2), board.VictoryLocation);
            Assert.Equal(wins, new BoxesActionTree(BoxesParser.ParseTree(program)).IsCorrectSolution(board));
        }

        [Theory]
        [InlineData("P...", ActionType.Right, ".P..", false, false)]
        [InlineData("P#..", ActionType.Right, ".P#.", false, false)]
        [InlineData("P##.", ActionType.Right, ".P##", false, false)]
        [InlineData(".P##", ActionType.Right, "..P#", false, false)]
        [InlineData("P#D.", ActionType.Right, ".P..", false, false)]
        [InlineData("PE..", ActionType.Right, ".P..", true, true)]
        [InlineData("PD..", ActionType.Right, ".P..", true, true)]
        [InlineData("P...", ActionType.Left, "....", false, true)]
        public void MovePushesBoxesAndEndsTheGameOnDangers(string row, ActionType move, string after, bool killed, bool gameOver)
        {
            // The row is y = 0 and is read back left to right; anything but the hero or a box
            // prints as E. A whole line of boxes moves one step, the outer box at the edge is
            // lost, a box pushed onto D is gone, stepping onto E or D kills, and stepping off the
            // board ends the game without a kill.
            var board = ActionFactory.GetSimpleAction(move).Perform(TestBoards.Parse("....", "....", "....", row));
            var codes = Enumerable.Range(0, 4).Select(x => board.BoardObjects[x, 0])
                .Select(o => o == null ? '.' : o.Type == BoardObjectType.PlayerCharacter ? 'P' : o.Type == BoardObjectType.MovableBox ? '#' : 'E');
            Assert.Equal(after, string.Concat(codes));
            Assert.Equal(killed, board.HeroKilled);
            Assert.Equal(gameOver, board.IsGameOver);
        }

        [Fact]
        public void MoveOntoAStarCollectsIt()
        {
            // The hero at (1,0) steps onto the star at (1,1); with no star left and no victory
            // tile, InVictoryState already holds.
            var board = ActionFactory.GetSimpleAction(ActionType.Forward).Perform(TestBoards.Parse("...", ".*.", ".P."));
            Assert.Equal(1, board.CollectedStars);
            Assert.Empty(board.StarsLocations);
            Assert.True(BoxesActionTree.InVictoryState(board));
        }

        [Theory]
        [InlineData(". . . E3W", true)]
        [InlineData(". # . E3W", false)]
        [InlineData(". . . E3WY", true)]
        [InlineData(". . . YE3W", true)]
        public void LineOfSightEnemyKillsAHeroInItsUnblockedVision(string bottomRow, bool killed)
        {
            // The hero at (0,1) steps back onto the bottom row, where the enemy at x = 3 kills it
            // across free cells; a box at x = 1 saves it, and a Y before or after the enemy code
            // changes nothing.
            var board = TestBoards.Parse("....", "....", "P...", bottomRow);
            Assert.Equal(killed, ActionFactory.GetSimpleAction(ActionType.Backward).Perform(board).HeroKilled);
        }

        [Fact]
        public void DictionaryEqualsPairsEachKeyWithItsValue()
        {
            var ab = new Dictionary<string, int> { { "a", 1 }, { "b", 2 } };
            // Insertion order doesn't matter, but swapped values differ, for list values too.
            Assert.True(Radiant.Core.Utils.DictionaryEquals(ab, new Dictionary<string, int> { { "b", 2 }, { "a", 1 } }));
            Assert.False(Radiant.Core.Utils.DictionaryEquals(ab, new Dictionary<string, int> { { "a", 2 }, { "b", 1 } }));
            Assert.False(Radiant.Core.Utils.DictionaryEquals(new Dictionary<string, List<int>> { { "a", new List<int> { 1 } }, { "b", new List<int> { 2 } } },
                new Dictionary<string, List<int>> { { "a", new List<int> { 2 } }, { "b", new List<int> { 1 } } }));
        }
    }
}
