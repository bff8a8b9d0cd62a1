/// <summary>
/// The language of the text tables (GlobalConst.myLanguage, sent as an int at login).
/// </summary>
public enum LanguageType
{
    Chinese_Simple,
    Chinese_Tradition,
    English,
    Wuxia,
}
