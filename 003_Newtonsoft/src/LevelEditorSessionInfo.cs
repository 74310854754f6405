/*
 * Data holder for a level editor session: board and operation history, toolbox selections per
 * component type, and camera position.
 */
using System.Collections.Generic;
using Radiant.Boxes;
using Radiant.Boxes.Action;

public class LevelEditorSessionInfo
{
    public LevelEditorSessionInfo() {}

    public IEnumerable<SavedGameBoard> BoardHistory { get; set; }

    public IEnumerable<LevelEditorOperation> OperationHistory { get; set; }

    public Dictionary<ToolboxComponentType, IEnumerable<ActionType>> ToolBoxSelection { get; set; }

    public UnityEngine.Vector3 CameraPosition { get; set; }
}
