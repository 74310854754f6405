/*
 * A selectable avatar tile that reports selection and activation through the OnSelected and
 * OnClick callbacks set by its owner. Pointer clicks and submits share one path. A flag set in
 * OnSelect makes the press that selects the tile only select it, so OnClick fires on a later
 * press.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AvatarButton : Selectable, IPointerClickHandler, ISubmitHandler {

    public Image AvatarImage { get; set; }
    public Action<AvatarType> OnClick { get; set; }
    public Action<AvatarType> OnSelected { get; set; }
    private bool _selected = false;
    public AvatarType AvatarType;
    public Text AvatarName;
    public GameObject GlowContainer;
    /// <summary>
    /// Set by OnSelect and cleared by every click or submit; while it is true, SubmitOrClick skips
    /// OnClick.
    /// </summary>
    private bool _wasFirstClick;

    protected override void Awake() {
        base.Awake();
        AvatarImage = GetComponent<Image>();
    }

    public void OnPointerClick(PointerEventData eventData) {
        SubmitOrClick();
    }

    public void OnSubmit(BaseEventData eventData) {
        SubmitOrClick();
    }

    private void SubmitOrClick() {
        SoundController.PlayButtonClick();

        if (!_wasFirstClick) {
            if (OnClick != null) {
                OnClick(AvatarType);
            }
        }

        _wasFirstClick = false;
    }

    public override void OnSelect(BaseEventData eventData) {
        base.OnSelect(eventData);
        Selected = true;
        _wasFirstClick = true;

        if (OnSelected != null) {
            OnSelected(AvatarType);
        }
    }

    public bool Selected {
        get { return _selected; }
        set {
            GlowContainer.SetActive(value);
            _selected = value;
        }
    }
}
