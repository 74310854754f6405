/*
 * A language choice in the language window. On Start it lights its child "Glow" object only if its
 * language matches the saved setting. Clicks go to the parent window, which turns the glows on or
 * off.
 */
using UnityEngine;

public class LanguageButton : MonoBehaviour
{
    public Language Language;

    private GameObject _glow;
    private LanguageWindow _languageWindow;

    public void Start()
    {
        _languageWindow = GetComponentInParent<LanguageWindow>();
        _glow = transform.Find("Glow").gameObject;

        if (Language == Managers.SettingsManager.Language)
        {
            _glow.SetActive(true);
        }
        else
        {
            _glow.SetActive(false);
        }
    }

    public void Clicked()
    {
        _languageWindow.SelectLanguage(Language);
    }

    public void HideGlow()
    {
        _glow.SetActive(false);
    }

    public void ShowGlow()
    {
        _glow.SetActive(true);
    }
}
