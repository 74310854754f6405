/*
 * Shows one dismissable tutorial panel: it starts hidden, PlayTutorial pushes DismissTutorial onto
 * the InputManager's undo entries and stores the callback, and a pointer press or that entry
 * dismisses it, playing the hide animation before calling back.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using static Managers;

public class HeroTutorial : MonoBehaviour, IPointerDownHandler
{
    private const float HIDE_ANIMATION_LENGTH = 0.5f;

    private Animator _tutorialAnimator;
    private System.Action _doneCallback;

    protected void Awake()
    {
        _tutorialAnimator = GetComponentInChildren<Animator>();
        gameObject.SetActive(false);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Only the first press dismisses; the undo entry is gone once the hide has started.
        if (InputManager.Contains(DismissTutorial))
            DismissTutorial();
    }

    public void PlayTutorial(System.Action doneCallback)
    {
        Managers.InputManager.PushUndo(DismissTutorial);

        _doneCallback = doneCallback;
    }

    private void DismissTutorial()
    {
        InputManager.RemoveUndo(DismissTutorial);
        // AllowUndo is set back only after the panel is hidden and the callback has run, and that
        // callback may already have started the next tutorial.
        InputManager.AllowUndo = false;

        _tutorialAnimator.SetTrigger("HideTutorial");

        StartCoroutine(Utils.Wait(HIDE_ANIMATION_LENGTH, () => 
        {
            gameObject.SetActive(false);
            _doneCallback.Invoke();

            InputManager.AllowUndo = true;
        }));
    }
}
