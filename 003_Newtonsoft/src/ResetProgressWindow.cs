/*
 * A confirmation window for wiping player progression. Confirming resets and closes, while
 * cancelling or the back action returns to the parents window.
 */
using System;
using UnityEngine;

public class ResetProgressWindow : MainMenuWindow {

    public MainMenuWindow ParentsWindow;

    protected override Action UndoAction {
        get { return CancelResetProgess; }
    }

    public void ConfirmResetProgess() {
        Managers.UserProfileManager.ResetPlayerProgression();
        CloseWindow();
    }

    public void CancelResetProgess() {
        CloseWindow();
        ParentsWindow.OpenWindow();
    }

}
