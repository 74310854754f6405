/// <summary>
/// Names the level editor operations; only a board change is defined.
/// </summary>
public enum LevelEditorOperation
{
    BoardChanged
}
