/*
 * Shared regexes, each built once, that match part names by their underscore suffix.
 */
using System.Text.RegularExpressions;

public class RegexPools
{
    //此处正则获取飞机编号，因为飞机都是SIML模型，所以不考虑其他的
    public static Regex planeCodeRegex = new Regex(@"\w+_[A-Z]");

    /// <summary>
    /// Unanchored, so names ending in _SpoilerL or _SpoilerR match too.
    /// </summary>
    public static Regex SpoilerRegex = new Regex(@"\w+_Spoiler");
    public static Regex SpoilerLRegex = new Regex(@"\w+_SpoilerL");
    public static Regex SpoilerRRegex = new Regex(@"\w+_SpoilerR");
    public static Regex WingQRegex = new Regex(@"\w+_WingQ[LR]$");
    /// <summary>
    /// The .* lets _WingQL and _WingQR names match here as well.
    /// </summary>
    public static Regex WingMRegex = new Regex(@"\w+_Wing.*[LR]$");
    public static Regex TailHRegex = new Regex(@"\w+_TailH[LR]");
    public static Regex TailVRegex = new Regex(@"\w+_TailV");
}
