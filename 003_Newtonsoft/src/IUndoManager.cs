/*
 * Holds undo actions that can be pushed, removed or looked up, along with an enable flag and a key
 * listener.
 */
using System;

public interface IUndoManager
{
    void PushUndo(Action undoAction);
    void RemoveUndo(Action undoAction);
    bool Contains(Action undoAction);

    IKeyBoardInputListener InputListener { get; }
    bool AllowUndo { get; set; }

    void Initialize();
}
