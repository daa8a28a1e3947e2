using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The texts of the current language, read from Resources/Languages/&lt;CODE&gt;.xml:
/// &lt;language code="EN"&gt;&lt;entry key="PLAY"&gt;Play&lt;/entry&gt;...&lt;/language&gt;.
/// Each value is stored XML-escaped inside the element (as the translation sheet exports it), so after
/// the XML reader has decoded the file, UnescapeXML decodes the value: "l&amp;amp;apos;achat" gives "l'achat".
/// </summary>
public static class Language
{
    private static Dictionary<string, string> texts;
    private static LanguageCode currentLanguage;

    /// <summary>
    /// The language whose texts Get returns. Until SetLanguage is called, the default language.
    /// </summary>
    public static LanguageCode CurrentLanguage
    {
        get
        {
            EnsureLoaded();
            return currentLanguage;
        }
    }

    /// <summary>
    /// Loads the given language. A missing or unreadable file is reported and the default language is
    /// loaded instead.
    /// </summary>
    public static void SetLanguage(LanguageCode code)
    {
        if (Load(code))
        {
            return;
        }
        LanguageCode fallback = GetDefaultLanguage();
        if (fallback == code || !Load(fallback))
        {
            // Nothing to show: every Get reports its key as missing and returns it.
            texts = new Dictionary<string, string>();
            currentLanguage = fallback;
        }
    }

    /// <summary>
    /// The text for key in the current language; a key the language lacks is reported and returned as is.
    /// </summary>
    public static string Get(string key)
    {
        EnsureLoaded();
        string text;
        if (key != null && texts.TryGetValue(key, out text))
        {
            return text;
        }
        Debug.LogError("Language " + currentLanguage + " has no text for key [" + key + "]");
        return key;
    }

    private static void EnsureLoaded()
    {
        if (texts == null)
        {
            SetLanguage(GetDefaultLanguage());
        }
    }

    private static LanguageCode GetDefaultLanguage()
    {
        LocalizationSettings settings = Resources.Load<LocalizationSettings>("LocalizationSettings");
        if (settings == null)
        {
            Debug.LogError("No LocalizationSettings in Resources, defaulting to " + LanguageCode.EN);
            return LanguageCode.EN;
        }
        return LocalizationSettings.GetLanguageEnum(settings.defaultLangCode);
    }

    private static bool Load(LanguageCode code)
    {
        TextAsset file = Resources.Load<TextAsset>("Languages/" + code);
        if (file == null)
        {
            Debug.LogError("No language file Resources/Languages/" + code);
            return false;
        }
        Dictionary<string, string> loaded = new Dictionary<string, string>();
        try
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(file.text);
            foreach (XmlElement entry in document.DocumentElement.GetElementsByTagName("entry"))
            {
                loaded[entry.GetAttribute("key")] = entry.InnerText.UnescapeXML();
            }
        }
        catch (XmlException e)
        {
            Debug.LogError("Language file Resources/Languages/" + code + " is not valid XML: " + e.Message);
            return false;
        }
        texts = loaded;
        currentLanguage = code;
        return true;
    }
}
