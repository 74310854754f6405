/*
 * Checks that LevelInfo saves a board and gives back an equal one, keeping a line-of-sight enemy's
 * facing and reach. Also checks that the static Logger keeps only entries made while enabled,
 * hands each one to MemLogger's callback, and flattens detail objects into text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Radiant;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using Radiant.Boxes.Event;
using Radiant.Core;
using Xunit;

namespace Game.Tests
{
    public class SaveAndLogTests
    {
        [Fact]
        public void LevelInfoSavesABoardAndRestoresIt()
        {
            // Rows with spaces are split per token, so the E2S token in the middle row becomes the
            // enemy at (2, 1), which the asserts read as facing south with vision 2.
            var board = TestBoards.Parse("E . B", "# * E2S", "P R .");
            var level = new LevelInfo(board, new Dictionary<ActionType, int> { { ActionType.Forward, 2 } }, 3, 4, false, "Forward", "");
            var restored = level.GetGameBoard();
            Assert.Equal(board, restored);
            var enemy = (LineOfSightEnemy) restored.BoardObjects[2, 1];
            Assert.Equal(Direction.South, enemy.LookInDirection);
            Assert.Equal(2, enemy.VisionLength);
            // A SavedGameBoard built from null converts to a board equal to a newly constructed
            // one.
            Assert.Equal(new BoxesGameBoard(), new SavedGameBoard(null).ToGameBoard());
        }

        [Fact]
        public void LoggerKeepsEnabledEntriesAndCallsBack()
        {
            var seen = new List<LogEntry>();
            Action<LogEntry> callback = seen.Add;
            // MemLogger.Instance is shared by every test, so the callback is detached in finally
            // to stop it collecting later entries.
            MemLogger.Instance.OnEntryAddedCallback += callback;
            try
            {
                Logger.Enabled = true;
                Logger.Info("hello", new { Level = 3, Name = (string) null });
                Logger.Warning(new InvalidOperationException("boom"), "careful");
                Logger.Error(new InvalidOperationException("boom"), new[] { 1, 2 });
                Logger.Enabled = false;
                // Logged while disabled, this entry reaches neither the log nor the callback.
                Logger.Error("unseen");
            }
            finally
            {
                // Logger.Enabled is static, so it is switched back on even if a call above throws.
                Logger.Enabled = true;
                MemLogger.Instance.OnEntryAddedCallback -= callback;
            }

            Assert.Equal(seen, Logger.Log.Skip(Logger.Log.Count() - 3));
            // The warning keeps its own message, while the error given an exception and an array
            // takes its message from the exception.
            Assert.Equal(new[] { "hello", "careful", "boom" }, seen.Select(e => e.Message));
            Assert.Equal(new[] { LogSeverity.Info, LogSeverity.Warning, LogSeverity.Error }, seen.Select(e => e.Severity));
            Assert.Equal("3", seen[0].Details["Level"]);
            // Details are keyed by property name, or by the type name for an array, whose items
            // are joined with a comma and a space.
            Assert.Equal("1, 2", seen[2].Details["Int32[]"]);
            // Null properties are left out, each property begins on a new line, and a struct's
            // fields are prefixed with its type name.
            Assert.Equal(Environment.NewLine + "Level : 3", Logger.ExtractDetail(new { Level = 3, Name = (string) null }));
            Assert.Equal(Environment.NewLine + "Location.X : 1" + Environment.NewLine + "Location.Y : 2", Logger.ExtractDetail(new Location(1, 2)));
        }
    }
}
