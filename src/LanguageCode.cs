/// <summary>
/// The languages the game ships. Member names are the upper-case codes, since
/// LocalizationSettings.GetLanguageEnum matches codes against the member names.
/// </summary>
public enum LanguageCode
{
    EN,
    FR,
    NL,
    IT,
    ES,
    PT,
    JA,
    KO,
    ZH,
    RU,
    AR,
    TH,
    ID,
    MS
}
