/*
 * Looks up localized text by key and changes the active language by its code.
 */
using SmartLocalization;

public interface ILanguageManager
{
    string GetTextValue(string localizedKey);
    void ChangeLanguage(string languageCode);
}
