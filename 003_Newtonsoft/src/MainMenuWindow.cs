/*
 * Base class for overlay windows that show and hide together with an optional blur and input
 * blocker. When an animator is assigned, the window shows through its OnScreen bool; otherwise
 * Window is toggled. Opening pushes UndoAction onto the input manager and closing removes it.
 */
using UnityEngine;

public class MainMenuWindow : MonoBehaviour {

    public GameObject Window;
    public GameObject Blocker;
    public UnityStandardAssets.ImageEffects.BlurOptimized Blur;
    public System.Action OnCloseCallback;
    public Animator EnterScreenAnimator;

    /// <summary>
    /// Subclasses override this to change what the back action does. OpenWindow and CloseWindow
    /// both read it, so the entry that is removed matches the one that was pushed.
    /// </summary>
    protected virtual System.Action UndoAction {
        get { return CloseWindow; }
    }

    public virtual void CloseWindow() {
        SoundController.PlayButtonClick();

        if (Blur != null) {
            Blur.enabled = false;
        }
        if (Blocker != null) {
            Blocker.SetActive(false);
        }

        if (EnterScreenAnimator){
            EnterScreenAnimator.SetBool("OnScreen", false);
        }else{
            Window.SetActive(false);
        }

        if (OnCloseCallback != null) {
            OnCloseCallback();
        }

        Managers.InputManager.RemoveUndo(UndoAction);
    }

    public virtual void OpenWindow() {
        if (Blur != null) {
            Blur.enabled = true;
        }
        if (Blocker != null) {
            Blocker.SetActive(true);
        }

        if (EnterScreenAnimator){
            EnterScreenAnimator.SetBool("OnScreen", true);
        }else{
            Window.SetActive(true);
        }
            
        Managers.InputManager.PushUndo(UndoAction);
    }
}
