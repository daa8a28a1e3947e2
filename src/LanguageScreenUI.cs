/*
 * Language picker where each public setter passes one fixed language code to SetLanguage.
 * SetLanguage switches the localized text, returns to the settings screen, stores the code as the
 * last language on GameAnalytics and then saves through DataManager.
 */
using UnityEngine;
public class LanguageScreenUI : BasicScreenUI 
{
    /// <summary>
    /// Reference to the settings screen
    /// </summary>
    public SettingsScreenUI settingsScreen;
    /// <summary>
    /// Changes the games text language into the given language
    /// </summary>
    private void SetLanguage(LanguageCode lang)
    {
        // The language switches before Back is called, so the settings screen shown next already
        // uses the new language.
        LocalizedManager.GetInstance().SwitchLanguage(lang);
        settingsScreen.Back();
        // The code is stored before Save runs, so that save takes place with the new value already
        // set.
        GameAnalytics.GetInstance().lastLanguage = lang;
        DataManager.GetInstance().Save();
    }

    public void SetEnglish()
    {
        SetLanguage(LanguageCode.EN);
    }

    public void SetFrench()
    {
        SetLanguage(LanguageCode.FR);
    }

    public void SetDutch()
    {
        SetLanguage(LanguageCode.NL);
    }

    public void SetItalian()
    {
        SetLanguage(LanguageCode.IT);
    }

    public void SetSpanish()
    {
        SetLanguage(LanguageCode.ES);
    }

    public void SetPortugese()
    {
        SetLanguage(LanguageCode.PT);
    }

    public void SetJapanese()
    {
        SetLanguage(LanguageCode.JA);
    }

    public void SetKorean()
    {
        SetLanguage(LanguageCode.KO);
    }

    public void SetChinese()
    {
        SetLanguage(LanguageCode.ZH);
    }

    public void SetRussian()
    {
        SetLanguage(LanguageCode.RU);
    }

    public void SetArabic()
    {
        SetLanguage(LanguageCode.AR);
    }

    public void SetThai()
    {
        SetLanguage(LanguageCode.TH);
    }

    public void SetIndonesian()
    {
        SetLanguage(LanguageCode.ID);
    }

    public void SetMalaysian()
    {
        SetLanguage(LanguageCode.MS);
    }
}
