/*
 * Tests the block-language parser and the action tree on small boards from TestBoards. Run parses
 * a program and returns only the final board. Tree wraps the parse in a BoxesActionTree, whose
 * Perform yields one record per executed step. The tests cover conditions and loops, the step log
 * and its limits, printing parsed code back, and rejecting bad text. The expected locations show
 * the hero 'P' on the bottom row starting at (0, 0), with Forward raising y and Right raising x.
 */
using System;
using System.Linq;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using Radiant.Boxes.Parser;
using Radiant.Core;
using Radiant.Core.ActionTree;
using Xunit;

namespace Game.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Parses the text and performs the root on the board in one call, returning the board left
        /// at the end.
        /// </summary>
        private static BoxesGameBoard Run(string program, BoxesGameBoard board)
        {
            return BoxesParser.ParseTree(program).Perform(board);
        }

        /// <summary>
        /// Perform on the wrapped tree yields records holding the action and the board after it, so
        /// tests can count, name and inspect each step.
        /// </summary>
        private static BoxesActionTree Tree(string program)
        {
            return new BoxesActionTree(BoxesParser.ParseTree(program));
        }

        [Theory]
        [InlineData('B', 1, 2)]
        [InlineData('.', 0, 2)]
        public void IfRunsItsBlockOnlyWhenTheConditionHolds(char tile, int x, int y)
        {
            var board = TestBoards.Parse("...", tile + "..", "P..");
            // Forward moves the hero to (0, 1), the second row's first tile. If that tile is 'B',
            // Right gives (1, 1) and the last Forward gives (1, 2). On '.' the block is skipped
            // and the hero ends at (0, 2).
            Assert.Equal(new Location(x, y), Run("Forward if(OnBlueTile){Right}Forward", board).HeroLocation);
        }

        [Fact]
        public void RepeatUntilStopsOnTheConditionAndFailsOnAnEndlessLoop()
        {
            var board = TestBoards.Parse("....", "R...", "....", "P...");
            // The condition is checked before each pass: (0, 0) and (0, 1) are not red, so two
            // Forwards stop the hero on the red tile at (0, 2).
            Assert.Equal(new Location(0, 2), Run("RepeatUntil(OnRedTile){Forward}", board).HeroLocation);
            Assert.Throws<InvalidOperationException>(() => Run("RepeatUntil(OnBlueTile){Forward Backward}", board));
            // The tree records 1 step, then 3 a pass, and the 31st pass throws.
            Assert.Equal(94, Tree("RepeatUntil(OnBlueTile){Forward Backward}").Perform(board).Count());
        }

        [Theory]
        [InlineData(0)]
        [InlineData(3)]
        public void RepeatTimesRunsItsBlockThatManyTimes(int count)
        {
            var board = TestBoards.Parse("....", "....", "....", "P...");
            // A count of 0 skips the block, so Right alone ends at (1, 0). A count of 3 gives
            // three Forwards and then Right, ending at (1, 3).
            Assert.Equal(new Location(1, count), Run($"RepeatTimes({count}){{Forward}}Right", board).HeroLocation);
        }

        [Theory]
        [InlineData("Forward Right", "Forward Right")]
        [InlineData("if(OnBlueTile){Forward}Right", "if Right")]
        [InlineData("RepeatTimes(2){Forward}", "RepeatTimes Forward RepeatTimes Forward")]
        [InlineData("RepeatUntil(OnGreenTile){}", "RepeatUntil")]
        public void PerformRecordsEachStep(string program, string steps)
        {
            var pairs = Tree(program).Perform(TestBoards.Parse("...", "...", "P..")).ToList();
            // A loop node is recorded once per pass, ahead of its block. An if whose condition
            // fails is recorded without its block, and an empty RepeatUntil records a single step.
            Assert.Equal(steps, string.Join(" ", pairs.Select(p => p.Action.Name)));
        }

        [Fact]
        public void PerformStopsPastDepth30AndAfter1000Steps()
        {
            var board = TestBoards.Parse("...", "...", "P..");
            // Forty flat steps still yield only 31 records. The 31st is a Forward, which is why
            // the last board holds the hero at (0, 1).
            var chain = Tree(string.Join(" ", Enumerable.Repeat("Forward Backward", 20))).Perform(board).ToList();
            Assert.Equal(31, chain.Count);
            Assert.Equal(new Location(0, 1), chain.Last().GameBoard.HeroLocation);
            // This loop would take 4000 steps, yet the tree stops recording at 1001.
            Assert.Equal(1001, Tree("RepeatTimes(2000){Forward Backward}").Perform(board).Count());
        }

        [Theory]
        [InlineData("Forward Forward Right Forward", null)]
        [InlineData("Right RepeatUntil(OnRedTile){Forward if(OnBlueTile){Left}Forward}Backward", null)]
        [InlineData("RepeatTimes(3){Forward Left}", null)]
        [InlineData("RepeatUntil(OnGreenTile){}", null)]
        [InlineData(" Forward\r\n  if ( OnYellowTile ) {\n Left }\tRepeatUntil(None){}", "Forward if(OnYellowTile){Left}RepeatUntil(None){}")]
        public void ParsedProgramPrintsBackAsTheSameText(string code, string printed)
        {
            // A null expected text means the code should print back unchanged. The last case shows
            // spaces, tabs and line breaks dropped from the printed form.
            Assert.Equal(printed ?? code, Tree(code).DisplayCompactActionTree());
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData(" \n ")]
        [InlineData("Jump")]
        [InlineData("ForwardForward")]
        [InlineData("Forward(")]
        [InlineData("Forward }")]
        [InlineData("if(OnPurpleTile){}")]
        [InlineData("if(1){}")]
        [InlineData("RepeatTimes(x){}")]
        [InlineData("RepeatTimes(3){Forward")]
        [InlineData("RepeatTimes(3)Forward")]
        public void UnreadableOrEmptyTextGivesNoProgram(string code)
        {
            IActionTreeNode<BoxesGameBoard, ABoxesAction> root;
            // Each bad input makes TryParseTree fail with a null root, and ParseTree return null
            // rather than throw. The cases span null and blank text, unknown or run-together
            // words, stray brackets, unknown or numeric conditions, a non-numeric count, an
            // unclosed block and a block without braces.
            Assert.False(BoxesParser.TryParseTree(code, out root));
            Assert.Null(root);
            Assert.Null(BoxesParser.ParseTree(code));
        }

        [Fact]
        public void DisplayActionTreeIndentsBlocks()
        {
            // Block lines carry the printer's own source indentation; what follows a block goes one level deeper.
            Assert.Equal("Code:\r\n{\r\n    RepeatTimes (2)\n            {\n                Forward();\n            }\n                Right();\r\n}",
                Tree("RepeatTimes(2){Forward}Right").DisplayActionTree());
        }
    }
}
