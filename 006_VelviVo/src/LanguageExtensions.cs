// Extension-method forms of LanguageManager's I18N lookups on a key, as the callers write them (own code).
public static class LanguageExtensions
{
    public static string GetValue(this string key) => LanguageManager.GetValue(key);
    public static string GetValue(this string key, params object[] args) => LanguageManager.GetValue(key, args);
    public static string Localize(this string key) => LanguageManager.GetValue(key);
    public static string Localize(this string key, params object[] args) => LanguageManager.GetValue(key, args);
    public static string GetAddColonValue(this string key, AppendPos pos = AppendPos.Rear) => LanguageManager.GetAddColonValue(key, pos);
    public static string FormatWith(this string format, params object[] args) => string.Format(format, args);
}
