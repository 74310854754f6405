/*
 * Shows download progress and localized error messages. It drives the progress bar and the error
 * text through a "Show" bool on each one's Animator. HideScreen sets both to hidden and destroys
 * the screen and the bar after 0.6 seconds, which gives the hide animations time to play.
 */
using UnityEngine;
using UnityEngine.UI;

public class DownloadScreenUI : MonoBehaviour
{
    private const string DOWNLOAD_ERROR_TRANSLATION_KEY = "DownloadScreenDownloadErrorText";
    private const string WIRTE_TO_DISK_ERROR_TRANSLATION_KEY = "DownloadScreenWirteToDiskErrorText";
    public Slider ProgressBar;
    public Text ErrorText;

    public float DownloadProgress
    {
        set{ProgressBar.value = value;}
    }

    public void ShowProgressBar()
    {
        // Moves the bar out from under this screen to its parent, which is why HideScreen destroys
        // it separately.
        ProgressBar.transform.SetParent(transform.parent);
        var progressAnimator = ProgressBar.GetComponent<Animator>();
        progressAnimator.SetBool("Show", true);
    }

    public void HideProgressBar()
    {
        var progressAnimator = ProgressBar.GetComponent<Animator>();
        progressAnimator.SetBool("Show", false);
    }

    public void HideScreen()
    {
        HideErrorText();
        HideProgressBar();
        Destroy(gameObject, 0.6f);
        Destroy(ProgressBar.gameObject, 0.6f);
    }

    public void ShowDownloadErrorText()
    {
        // The text is looked up by key in the language manager, so the message follows the current
        // language.
        ErrorText.text = Managers.LanguageManager.GetTextValue(DOWNLOAD_ERROR_TRANSLATION_KEY);
        ShowErrorText();
    }

    public void ShowWirteToDiskErrorText()
    {
        ErrorText.text = Managers.LanguageManager.GetTextValue(WIRTE_TO_DISK_ERROR_TRANSLATION_KEY);
        ShowErrorText();
    }

    private void ShowErrorText()
    {
        var errorAnimator = ErrorText.GetComponent<Animator>();
        errorAnimator.SetBool("Show", true);
    }

    private void HideErrorText()
    {
        var errorAnimator = ErrorText.GetComponent<Animator>();
        errorAnimator.SetBool("Show", false);
    }
}
