/*
 * Debug handlers that set the I2 Localization current language to English, Japanese or Dutch, each
 * doing nothing when that language is absent from the loaded sources.
 */
using I2.Loc;
using UnityEngine;

public class LanguageSwitcher : MonoBehaviour
{
    public void Debug_SwitchToEnglish()
    {
        if (LocalizationManager.HasLanguage("English"))
            LocalizationManager.CurrentLanguage = "English";
    }

    public void Debug_SwitchToJapanese()
    {
        if (LocalizationManager.HasLanguage("Japanese"))
            LocalizationManager.CurrentLanguage = "Japanese";
    }

    public void Debug_SwitchToDutch()
    {
        if (LocalizationManager.HasLanguage("Dutch"))
            LocalizationManager.CurrentLanguage = "Dutch";
    }
}
