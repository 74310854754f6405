/*
 * Keeps a last-in, first-out list of undo callbacks and runs the newest one when the keyboard
 * listener reports Escape. Code registers callbacks with PushUndo and withdraws them with
 * RemoveUndo. On Escape, the top entry is popped and invoked, and an empty list quits the
 * application instead. The listener is hooked up lazily on the first PushUndo or the first
 * InputListener access. AllowUndo and UndoInProgress decide whether Escape does anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BoxIsland.Manager
{
    public class UndoManager : IUndoManager
    {
        private static readonly UndoManager instance = new UndoManager();
        /// <summary>
        /// Filled on first access from UnitySingleton&lt;KeyBoardInputListener&gt;.Instance by the
        /// InputListener getter.
        /// </summary>
        private static IKeyBoardInputListener _inputListener;
        private bool hasInitialize;
        /// <summary>
        /// The last element is the top of the stack. A List is used rather than a Stack so
        /// RemoveUndo can take out an entry below the top.
        /// </summary>
        private readonly List<Action> _undoStack;

        private UndoManager()
        {
            _undoStack = new List<Action>();
            AllowUndo = true;
        }

        public static UndoManager Instance
        {
            get { return instance; }
        }

        public IKeyBoardInputListener InputListener
        {
            get
            {
                if (_inputListener == null)
                {
                    _inputListener = UnitySingleton<KeyBoardInputListener>.Instance;
                }
                if (!hasInitialize)
                {
                    // Initialize sets hasInitialize before it reads InputListener, so this nested
                    // call returns at once instead of recursing.
                    Initialize();
                }
                return _inputListener;
            }
        }

        public void Initialize()
        {
            if (hasInitialize)
            {
                return;
            }

            // Must come before the InputListener reads below. Otherwise the getter would see the
            // flag still false and call Initialize again without end.
            hasInitialize = true;
            InputListener.MonitorKeys(KeyCode.Escape);

            // Guarded by hasInitialize, so KeyPressed is subscribed only once.
            InputListener.KeyPressed += KeyPressed;
        }

        public bool UndoInProgress { get; private set; }

        public int UndoCount
        {
            get { return _undoStack.Count; }
        }

        private int TopIndex
        {
            get { return _undoStack.Count - 1; }
        }

        public bool AllowUndo { get; set; }

        private void KeyPressed(KeyCode key)
        {
            if (key == KeyCode.Escape)
            {
                PerformUndo();
            }
        }

        public void ClearUndoStack()
        {
            _undoStack.Clear();
        }

        public bool Contains(Action undoAction)
        {
            // Uses delegate equality: the same method on the same target matches, even if it is a
            // different delegate instance.
            return _undoStack.Contains(undoAction);
        }

        public void PushUndo(Action undoAction)
        {
            if (!hasInitialize)
            {
                Initialize();
            }
            _undoStack.Add(undoAction);
        }

        public void RemoveUndo(Action undoAction)
        {
            if (_undoStack.Count == 0)
            {
                Debug.LogError("PopUndoAction was call but UndoStack is empty");
                return;
            }
            // Removals requested while an undo runs are dropped, because the running action was
            // already taken off the list in PerformUndo.
            if (UndoInProgress)
            {
                return;
            }

            // LastIndexOf removes the newest matching entry. If the same delegate was pushed at
            // positions 0 and 2, the one at 2 goes and the one at 0 stays.
            int index = _undoStack.LastIndexOf(undoAction);
            if (index >= 0)
            {
                _undoStack.RemoveAt(index);
            }
            else
            {
                Debug.LogError("Invalid argument! undoAction is not present in stack.");
            }
        }

        private bool PerformUndo()
        {
            // Blocked presses return false, so Escape during a running undo or with AllowUndo off
            // does nothing.
            if (!AllowUndo || UndoInProgress) return false;

            if (_undoStack.Count == 0)
            {
                // With nothing left to undo, Escape quits the application.
                Application.Quit();
                return true;
            }

            UndoInProgress = true;
            // The action is removed before it runs, so the entries it pushes stay and a stack it
            // clears is left empty.
            var action = _undoStack[TopIndex];
            _undoStack.RemoveAt(TopIndex);
            // If the action throws, UndoInProgress is still cleared, so later undo and remove
            // calls work.
            try
            {
                action.Invoke();
            }
            finally
            {
                UndoInProgress = false;
            }
            return true;
        }
    }
}
