/*
 * On Start it collects every LanguageButton below it, inactive ones included. Selecting a language
 * plays a click, lights only the matching buttons, saves the setting and switches the language
 * manager by language code.
 */
using UnityEngine;

public class LanguageWindow : MainMenuWindow
{
    private LanguageButton[] _buttons;

    public void Start()
    {
        _buttons = GetComponentsInChildren<LanguageButton>(true);
    }

    public void SelectLanguage(Language lang)
    {
        SoundController.PlayButtonClick();

        foreach (var button in _buttons)
        {
            if (button.Language == lang)
            {
                button.ShowGlow();
            }
            else
            {
                button.HideGlow();
            }
        }

        Managers.SettingsManager.Language = lang;
        Managers.LanguageManager.ChangeLanguage(LanguageConversion.GetLanguageCode(lang));
    }
}
