/*
 * Drives the level editor, the stress-test play-through and the debug log through World.Do
 * scripts: clicks at screen points or object names, typing, keys and waits. A "show" step returns
 * the visible text. The tests then check the editor's CurrentBoard, saved files, console output
 * and StandIn.Exceptions. The board, undo history, session and camera carry over a World.Start
 * with keepData, which several tests use to check a restart. At turns board coordinates into
 * screen points around the screen's centre.
 */
using System.IO;
using System.Linq;
using Host;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using Radiant.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The level editor, the stress-test play-through and the debug log, each opened with its scene.</summary>
    public class ToolsTests
    {
        /// <summary>
        /// Looked up on each access, so after a restart it finds the new scene's controller.
        /// </summary>
        private static LevelEditorController Editor => Object.FindObjectOfType<LevelEditorController>();

        /// <summary>The screen point over tile (x, y) of the editor's board (oasis and volcano).</summary>
        private static string At(int x, int y)
        {
            var board = Editor.CurrentBoard;
            // Tiles sit 50 points apart around (512, 384), shifted back by half the board. On a 4
            // x 5 board, tile (0, 0) lands at 512 - 100 = 412 and 384 - 125 = 259.
            return (512 + 50 * x - 25 * board.BoardWidth) + "," + (384 + 50 * y - 25 * board.BoardHeight);
        }

        [Fact]
        public void EditALevelUndoRedoAndComeBackAfterARestart()
        {
            World.Start("LevelEditor");
            // After a one-second wait for the scene, the two fixed clicks leave a 4 x 5 board.
            World.Do("wait 1", "click 870,700", "click 890,740");
            Assert.Equal((4, 5), (Editor.Width, Editor.Height));
            // Tools are picked by clone name and index. As the asserts show, tools 2, 8 and 13
            // place a blue tile, the hero and a star.
            World.Do("click Tool(Clone)#2", "click " + At(0, 0), "click Tool(Clone)#8", "click " + At(1, 1), "click Tool(Clone)#13", "click " + At(2, 2));
            var board = Editor.CurrentBoard;
            Assert.Equal(TileType.BlueTile, board.Tiles[0, 0]);
            Assert.Equal(new Location(1, 1), board.HeroLocation);
            Assert.Equal(new Location(2, 2), board.StarsLocations.Single());
            // The line-of-sight tool takes a facing before it places anything. The enemy at (3, 4)
            // faces west with vision 3.
            World.Do("click LOSTool(Clone)", "click West", "click 50,50", "click " + At(3, 4));
            var enemy = (LineOfSightEnemy)Editor.CurrentBoard.BoardObjects[3, 4];
            Assert.Equal((Direction.West, 3), (enemy.LookInDirection, enemy.VisionLength));
            World.Do("rightclick " + At(2, 2));
            Assert.Empty(Editor.CurrentBoard.StarsLocations);
            // Two undos revert the star removal and then the enemy, and one redo brings the enemy
            // back.
            World.Do("key LeftControl+Z", "key LeftControl+Z");
            Assert.Null(Editor.CurrentBoard.BoardObjects[3, 4]);
            World.Do("key LeftControl+Y");
            Assert.NotNull(Editor.CurrentBoard.BoardObjects[3, 4]);
            // After a red tile goes on (3, 0), a restart with kept data restores the size, the
            // tile and the hero. The undo history survives too: one undo turns the tile white
            // again.
            World.Do("click Tool(Clone)#3", "click " + At(3, 0));
            World.Start("LevelEditor", keepData: true);
            board = Editor.CurrentBoard;
            Assert.Equal((4, 5, TileType.RedTile), (board.BoardWidth, board.BoardHeight, board.Tiles[3, 0]));
            Assert.Equal(new Location(1, 1), board.HeroLocation);
            World.Do("key LeftControl+Z");
            Assert.Equal(TileType.WhiteTile, Editor.CurrentBoard.Tiles[3, 0]);
            Assert.NotNull(GameObject.Find("OasisEnvironment"));
            // The Forest button replaces the oasis environment with the forest one.
            World.Do("click Forest");
            Assert.Equal((null, "ForestEnvironment"), (GameObject.Find("OasisEnvironment"), GameObject.Find("ForestEnvironment")?.name));
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void UndoGoesBackToTheFloorBoardAndANewEditDropsTheRedos()
        {
            World.Start("LevelEditor");
            // Tool 10 places a movable box at (1, 1).
            World.Do("wait 1", "click Tool(Clone)#2", "click " + At(0, 0), "click Tool(Clone)#10", "click " + At(1, 1));
            var editor = Editor;
            // Undo removes only the box and keeps the blue tile, and redo restores the box.
            editor.UndoAction();
            Assert.Null(editor.CurrentBoard.BoardObjects[1, 1]);
            Assert.Equal(TileType.BlueTile, editor.CurrentBoard.Tiles[0, 0]);
            editor.RedoAction();
            Assert.Equal(BoardObjectType.MovableBox, editor.CurrentBoard.BoardObjects[1, 1].Type);
            // Three edits lie over the empty floor board, which undo never pops.
            for (int i = 0; i < 4; i++) editor.UndoAction();
            Assert.Equal(0, editor.Width);
            // One redo brings back the first edit, whose tile (0, 0) is still white. Placing a red
            // tile then clears the remaining redos, so the next RedoAction does not restore the
            // blue tile.
            editor.RedoAction();
            World.Do("click Tool(Clone)#3", "click " + At(2, 2));
            editor.RedoAction();
            Assert.Equal((TileType.WhiteTile, TileType.RedTile), (editor.CurrentBoard.Tiles[0, 0], editor.CurrentBoard.Tiles[2, 2]));
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void TheSessionFileKeepsHistoryAndCameraAndIsNullWithoutAFile()
        {
            World.Start("LevelEditor");
            // With the working-board file deleted, LoadBoardFromLastSession returns null.
            File.Delete(Application.persistentDataPath + "/LevelEditor/WorkingBoard.json");
            Assert.Null(Editor.LoadBoardFromLastSession());
            World.Do("wait 1", "click 890,740");
            Camera.main.transform.position = new Vector3(1, 10, 2);
            // The saved session lists board heights newest first, down to the empty floor of
            // height 0, along with two operations and the camera position.
            Editor.SaveSession();
            var session = Editor.LoadBoardFromLastSession();
            Assert.Equal(new[] { 5, 3, 0 }, session.BoardHistory.Select(b => b.Height));
            Assert.Equal(2, session.OperationHistory.Count());
            Assert.Equal(new Vector3(1, 10, 2), session.CameraPosition);
            // A restart restores the height-5 board and the camera, and undo steps back to height
            // 3.
            World.Start("LevelEditor", keepData: true);
            Assert.Equal((5, new Vector3(1, 10, 2)), (Editor.Height, Camera.main.transform.position));
            Editor.UndoAction();
            Assert.Equal(3, Editor.Height);
        }

        /// <summary>A 3 x 3 board with the hero at (1, 0) and a star at (1, 2) and at each of the extra places.</summary>
        private static void HeroAndStars(params (int x, int y)[] extra)
        {
            World.Start("LevelEditor");
            World.Do("wait 1", "click Tool(Clone)#8", "click " + At(1, 0), "click Tool(Clone)#13", "click " + At(1, 2));
            // The star tool stays selected, so each extra click places another star.
            foreach (var (x, y) in extra) World.Do("click " + At(x, y));
        }

        [Fact]
        public void DescribeAndSaveALevelThatTheGameLoads()
        {
            HeroAndStars();
            // The save panel describes the board, here reporting one star.
            Assert.Contains("\"There are 1 stars in the board\"", World.Do("click SaveButton", "show"));
            // Fills the name, both token counts, toolbox option 1 with a count of 3, the forced
            // tutorial flag, the pre-assembled code and the edition. The JSON preview follows each
            // change.
            World.Do("type Name MyLevel", "type OptimalTokens 2", "type SubOptimalTokens 4", "click ToolboxOption(Clone)#1",
                "type ToolboxOption(Clone)#1 3", "click ForcedTutorial", "type PreAssembled Forward", "click HourOfCodeEdition");
            var json = World.Do("type Solution Forward Forward", "show");
            Assert.Contains("\"Forward Forward\"</color>", json);
            Assert.Contains("\"IsForcedTutorial\":</color> <color=\"blue\">true", json);
            World.Do("click SaveLevelButton");
            // The level is written under GeneratedLevels, in a folder named for the edition, using
            // the typed name.
            var saved = JsonUtility.FromJson<LevelInfo>(File.ReadAllText(Application.dataPath + "/GameAssets/Resources/GeneratedLevels/HourOfCode/MyLevel.json"));
            Assert.Equal((2, 4, "Forward Forward", "Forward", true), (saved.OptimalTokenCount, saved.SubOptimalTokenCount, saved.Solution, saved.PreAssembled, saved.IsForcedTutorial));
            Assert.Equal((ActionType.Forward, 3), (saved.ToolBoxSetup.Single().Key, saved.ToolBoxSetup.Single().Value));
            var board = saved.GetGameBoard();
            // Reading the file back gives the editor's board, compared through ToString, with the
            // hero and star in place.
            Assert.Equal(Editor.CurrentBoard.ToString(), board.ToString());
            Assert.Equal((new Location(1, 0), new Location(1, 2)), (board.HeroLocation, board.StarsLocations.Single()));
            Assert.Empty(StandIn.Exceptions);
        }

        [Theory]
        [InlineData("Forward(", "Unable to parse Solution")]
        [InlineData("Right", "Solution does not bring to victory")]
        [InlineData("Forward Forward", "Solution only takes 1 stars out of 2")]
        [InlineData("Forward Forward Right", "")]
        public void ASolutionIsKeptOnlyIfItTakesEveryStarToVictory(string solution, string warning)
        {
            // Stars sit at (1, 2) and (2, 2), with the hero at (1, 0). Forward Forward takes one
            // star, Right alone takes none, and Forward Forward Right takes both. A winning
            // solution is typed first, so each case shows whether the new text replaces it: only a
            // winning one is kept, and anything else clears Solution and shows the warning.
            HeroAndStars((2, 2));
            World.Do("click SaveButton", "type Solution Forward Forward Right", "type Solution " + solution);
            var panel = Editor.SavePanel;
            Assert.Equal(warning, panel.SolutionWarningText.text);
            Assert.Equal(warning == "" ? solution : "", panel.Solution);
            // The JSON preview shows whatever Solution now holds.
            Assert.Contains("\"Solution\":</color> <color=\"brown\">\"" + panel.Solution + "\"", panel.OutputJsonContent.text);
        }

        [Fact]
        public void LoadALevelFromTheListByItsName()
        {
            World.Start("LevelEditor");
            // The search lists entries by edition and name, showing the forest level and hiding
            // others.
            World.Do("wait 1", "click LoadButton", "type Search forest");
            var shown = World.Do("show");
            Assert.Contains("\"Forest BoxAndEnemies\"", shown);
            Assert.DoesNotContain("FirstSteps", shown);
            // Loading the selected entry sets the 4 x 4 board and the save panel's name and
            // solution, then closes the load panel.
            World.Do("click FileSelector(Clone)", "click LoadLevelButton");
            var board = Editor.CurrentBoard;
            Assert.Equal((4, 4, new Location(0, 0)), (board.BoardWidth, board.BoardHeight, board.HeroLocation));
            Assert.IsType<LineOfSightEnemy>(board.BoardObjects[3, 3]);
            Assert.Equal(("BoxAndEnemies", "Forward Forward Forward Right Right"), (Editor.SavePanel.FileName, Editor.SavePanel.Solution));
            Assert.False(Editor.LoadPanel.gameObject.activeSelf);

            // A name with an underscore is found by its name as written.
            var boards = Path.Combine(System.AppContext.BaseDirectory, "Resources", "BoardBuilderBoards");
            var named = Path.Combine(boards, "Forest_Two_Words.json");
            // A copy under an underscored name is written into the board folder, and Refresh
            // rereads the folder. The search matches despite letter case, and the listing replaces
            // only the first underscore with a space. The copy is deleted in finally so it does
            // not stay in the board folder.
            File.WriteAllText(named, File.ReadAllText(Path.Combine(boards, "Forest_BoxAndEnemies.json")).Replace("\"BoxAndEnemies\"", "\"Two_Words\""));
            try { Assert.Contains("\"Forest Two_Words\"", World.Do("click LoadButton", "click RefreshButton", "type Search two_words", "show")); }
            finally { File.Delete(named); }
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void StressTestPlaysThroughMenuMapAndThreeLevelsAndQuits()
        {
            var log = new StringWriter();
            var console = System.Console.Out;
            // Console output is captured to read the section markers, and the original writer is
            // restored in finally.
            System.Console.SetOut(log);
            try
            {
                World.Start("StressTest");
                // Runs 120 units of 0.25 frames, long enough for the play-through to reach its
                // quit.
                StandIn.Run(120, 0.25f);
            }
            finally { System.Console.SetOut(console); }
            Assert.True(StandIn.QuitCalled);
            // Section markers are lines starting with =====, trimmed of equals signs, spaces and
            // carriage returns.
            var sections = log.ToString().Split('\n').Where(l => l.StartsWith("=====")).Select(l => l.Trim('=', ' ', '\r'));
            Assert.Equal(new[] { "Main Menu | BEGIN", "Main Menu | END", "World Map | BEGIN", "World Map | END", "Oasis | BEGIN", "Oasis | END",
                "Forest Light | BEGIN", "Forest Light | END", "Volcano | BEGIN", "Volcano | END", "END OF PROFILE" }, sections);
            var profile = Managers.UserProfileManager;
            // The play-through creates its profile in the green slot and earns stars on levels 3,
            // 10 and 14.
            Assert.Equal("Stres Test", profile.ProfileNames[AvatarType.Green]);
            Assert.True(profile.GetStarsForLevel(3) > 0 && profile.GetStarsForLevel(10) > 0 && profile.GetStarsForLevel(14) > 0);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void DebugLogListsLoggedEntriesAsTheyComeAndClears()
        {
            World.Start("DebugLog");
            Radiant.Logger.Warning("first entry");
            // Entries logged before and after a frame wait both appear, and the clear button
            // removes them.
            World.Do("wait 1");
            Radiant.Logger.Info("second entry");
            var shown = World.Do("show");
            Assert.Contains("first entry", shown);
            Assert.Contains("second entry", shown);
            Assert.DoesNotContain("entry", World.Do("click ClearButton", "show"));
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void TheGoalToolPlacesTheVictoryAndTheEraserClearsTheTile()
        {
            World.Start("Empty");
            var tile = new GameObject("Tile").AddComponent<Tile>();
            // Each call instantiates the tool prefab from Resources, sets it up for one object
            // type, applies it to the same tile and returns the resulting change.
            TileChanges Tool(BoardObjectType type)
            {
                var tool = Object.Instantiate(Resources.Load<GameObject>("Tools/Tool")).GetComponent<TileManipulator>();
                tool.Setup(type);
                return tool.Manipulate(tile);
            }
            // The balloon patch places the victory object, while the tool for None places a null
            // board object, erasing the tile.
            Assert.True(Tool(BoardObjectType.BalloonPatch).PlacingVictoryObject);
            var eraser = Tool(BoardObjectType.None);
            Assert.True(eraser.PlacingBoardObject);
            Assert.Null(eraser.BoardObject);
        }
    }
}
