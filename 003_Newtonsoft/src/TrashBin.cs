/*
 * Animates a trash bin. ShowTrashBin reveals it and scales it up, OpenLid and CloseLid tilt the
 * lid, and CloseAndExplodeCloud plays a burst where the token cloud sits, plays a sound and hides
 * the bin. Hiding closes an open lid first, shrinks and fades the bin, then turns its parts off
 * shortly after.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TrashBin : MonoBehaviour
{
    private const float FADE_TIME = 0.2f;

    private const float LID_ROATION_TIME = 0.2f;
    private const float TRASH_CLOUD_ANIMATION_SPEED = 1.3f;

    public RectTransform rectTransform { get; private set; }
    public bool Shown { get; private set; }
    public bool IsOpen { get; private set; }

    Image _binLid, _binBase;
    Image _trashbinBackground;

    GameObject _bin;

    private readonly Vector3 _binLidOpenDegree = new Vector3(0, 0, 25);

    Animator _deleteCloud;

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();

        _trashbinBackground = GetComponent<Image>();
        _binLid = transform.Find("Bin/Lid").GetComponent<Image>();
        _binBase = transform.Find("Bin/Base").GetComponent<Image>();
        _bin = transform.Find("Bin").gameObject;

        _deleteCloud = transform.Find("DeleteCloud").GetComponent<Animator>();
        _deleteCloud.speed = TRASH_CLOUD_ANIMATION_SPEED;

        // The bin starts hidden until ShowTrashBin runs.
        _binLid.enabled = false;
        _binBase.gameObject.SetActive(false);
        _trashbinBackground.enabled = false;
    }

    public void PlayTrashShound()
    {
        SoundController.PlayTrashSound();
    }

    public void OpenLid()
    {
        // The IsOpen guard keeps repeated calls from restarting the rotation.
        if (!IsOpen)
        {
            iTween.RotateTo(_binLid.gameObject, _binLidOpenDegree, LID_ROATION_TIME);
            IsOpen = true;
        }
    }

    public void CloseLid()
    {
        if (IsOpen)
        {
            iTween.RotateTo(_binLid.gameObject, Vector3.zero, LID_ROATION_TIME);
            IsOpen = false;
        }
    }

    public void CloseAndExplodeCloud(TokenTrashCloud tokenCloud)
    {
        // Does nothing once the bin is hidden, so a second call plays no extra burst.
        if (!Shown)
            return;

        var deleteCloudRectTransform = (_deleteCloud.transform as RectTransform);
        deleteCloudRectTransform.position = tokenCloud.RectTransfrom.position;
        // Layer -1 and normalized time 0 restart the clip from its start even if it is already
        // playing.
        _deleteCloud.Play("TrashBinDeleteCloud", -1, 0);

        PlayTrashShound();
        HideTrashBin();
    }

    public void ShowTrashBin()
    {
        _binBase.enabled = _binLid.enabled = _trashbinBackground.enabled = Shown = true;
        _binBase.gameObject.SetActive(true);
        // Cancels a pending HideTrashBinAfter, which would otherwise switch the parts off right
        // after this show.
        StopAllCoroutines();
        iTween.ScaleTo(_bin, Vector3.one, FADE_TIME);
        _trashbinBackground.CrossFadeAlpha(1, FADE_TIME, false);
    }

    public void HideTrashBin()
    {
        if (IsOpen)
        {
            CloseLid();
            // Waits out the 0.2 s lid rotation so the lid closes before the bin shrinks.
            StartCoroutine(Utils.Wait(LID_ROATION_TIME, () => Hide()));
        }
        else
            Hide();
    }

    private void Hide()
    {
        Shown = false;
        _trashbinBackground.CrossFadeAlpha(0.5f, FADE_TIME, false);
        iTween.ScaleTo(_bin, iTween.Hash("scale", new Vector3(0.7f, 0.7f), "time", FADE_TIME, "easetype", iTween.EaseType.spring));
        // The parts switch off 0.1 s in, partway through the 0.2 s shrink.
        StartCoroutine(HideTrashBinAfter(0.1f));
    }

    private IEnumerator HideTrashBinAfter(float time)
    {
        yield return new WaitForSeconds(time);
        _binLid.enabled = false;
        _binBase.gameObject.SetActive(false);
        _trashbinBackground.enabled = false;
    }
}
