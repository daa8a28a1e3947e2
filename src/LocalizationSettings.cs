/*
 * Holds localization asset settings and maps a language code string to the LanguageCode enum.
 */
using UnityEngine;
using System;

[System.Serializable]
public class LocalizationSettings : ScriptableObject {
    public string[] sheetTitles;
    public bool useSystemLanguagePerDefault = true;
    public string defaultLangCode = "EN";

    /// <summary>
    /// Upper-cases the input and compares it with each enum name, so "en" gives EN; an unknown code
    /// logs an error and falls back to EN.
    /// </summary>
    public static LanguageCode GetLanguageEnum(string langCode) {
        langCode = langCode.ToUpper();
        foreach (LanguageCode lang in Enum.GetValues(typeof(LanguageCode))) {
            if (lang + string.Empty == langCode) {
                return lang;
            }
        }
        Debug.LogError("ERORR: There is no language: [" + langCode + "]");
        return LanguageCode.EN;
    }
}
