/*
 * Serializable description of a level: the saved board, the optimal and sub-optimal token counts,
 * the toolbox contents, the solution and pre-assembled strings, and naming fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Radiant.Boxes.Action;

namespace Radiant.Boxes
{
    [Serializable]
    public class LevelInfo
    {
        public SavedGameBoard SavedGameBoard;
        public int OptimalTokenCount;
        public int SubOptimalTokenCount;
        public ToolboxInfo[] ToolBoxSetup;
        public String Solution;
        public String PreAssembled;
        public bool IsForcedTutorial;
        public String Name;
        public String LevelPackName;

        public LevelInfo() {}

        /// <summary>
        /// Name and LevelPackName are left unset here, and toolBoxSetup must not be null because
        /// Select on it throws.
        /// </summary>
        public LevelInfo(BoxesGameBoard gameBoard, Dictionary<ActionType, int> toolBoxSetup,int optimalTokenCount, int subOptimalTokenCount, bool isForcedTutorial, string solution, string preAssembled)
        {
            SavedGameBoard = new SavedGameBoard(gameBoard);
            // The action-to-count dictionary is flattened into ToolboxInfo pairs so it can be
            // stored as a serializable array.
            ToolBoxSetup = toolBoxSetup.Select(i => new ToolboxInfo() {Key = i.Key, Value = i.Value}).ToArray();
            OptimalTokenCount = optimalTokenCount;
            SubOptimalTokenCount = subOptimalTokenCount;
            IsForcedTutorial = isForcedTutorial;
            Solution = solution;
            PreAssembled = preAssembled;
        }

        public BoxesGameBoard GetGameBoard()
        {
            // Each call rebuilds a fresh board from the saved data rather than returning a shared
            // one.
            return SavedGameBoard.ToGameBoard();
        }

        [Serializable]
        public class ToolboxInfo
        {
            public ActionType Key;
            public int Value;
        }
    }
}
