/*
 * Submits the trimmed email through the mail event manager's coroutine. First it hides all result
 * texts, shows loading and locks both buttons. The callback unlocks the buttons, hides loading and
 * shows one outcome text. On success it also records the email in settings and, after two seconds,
 * runs OnSuccess, or CloseWindow when none is set.
 */
using System;
using BoxIsland.MailEventAPI;
using UnityEngine;
using UnityEngine.UI;

public class EmailWindow : MainMenuWindow
{
    public GameObject LoadingText;
    public Text InvaliEmailWarning;
    public Text AlreadyRegisteredWarning;
    public Text NetWorkErrorWarning;
    public Text RegisterSuccess;

    public InputField EmailInput;
    public Button RegisterButton;
    public Button ExitButton;

    public Action OnSuccess { get; set; }

    public void OnRegister()
    {
        InvaliEmailWarning.gameObject.SetActive(false);
        AlreadyRegisteredWarning.gameObject.SetActive(false);
        NetWorkErrorWarning.gameObject.SetActive(false);
        RegisterSuccess.gameObject.SetActive(false);
        LoadingText.SetActive(true);

        // Both buttons stay locked until the callback runs, so a second request cannot start while
        // one is pending.
        RegisterButton.interactable = false;
        ExitButton.interactable = false;

        var email = EmailInput.text.Trim();

        StartCoroutine(Managers.MailEventManager.SubscribeEmail(email, (success, reponse) =>
        {
            RegisterButton.interactable = true;

            if (!success)
            {
                var error = reponse as APIError;
                // Failures are told apart by status code: 409 shows "already registered", 0 shows
                // a network error, and any other code, such as 400, shows the invalid-email text.
                if (error.StatusCode == 409)
                {
                    AlreadyRegisteredWarning.gameObject.SetActive(true);
                } else if (error.StatusCode == 0)
                {
                    NetWorkErrorWarning.gameObject.SetActive(true);
                } else
                {
                    InvaliEmailWarning.gameObject.SetActive(true);
                }
            }
            else
            {
                Managers.SettingsManager.RegisterEmail(email);
                RegisterSuccess.gameObject.SetActive(true);
                StartCoroutine(Utils.Wait(2.0f, OnSuccess ?? CloseWindow));
            }

            ExitButton.interactable = true;
            OnEmailUpdate();
            LoadingText.SetActive(false);
        }));
    }

    public void OnEmailUpdate()
    {
        EmailInput.interactable = true;
        RegisterButton.interactable = true;
    }
}
