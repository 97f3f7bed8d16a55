// The game's own text-to-colour reading (own code written from its users): "#RRGGBB[AA]" or "r,g,b[,a]" with 0-1 or 0-255 parts.
using System.Globalization;
using UnityEngine;

public static class ColorStringExtensions
{
    public static Color ToColor(this string text)
    {
        text = (text ?? string.Empty).Trim();
        if (text.IndexOf(',') < 0)
        {
            // A missing '#' is added, so "FF0000" reads like "#FF0000".
            ColorUtility.TryParseHtmlString(text.StartsWith("#") ? text : "#" + text, out Color html);
            return html;
        }
        string[] parts = text.Split(',');
        float[] v = { 0f, 0f, 0f, 1f };
        bool bytes = false;
        for (int i = 0; i < parts.Length && i < 4; i++)
        {
            // A non-number part throws FormatException. Parts past the fourth are ignored.
            v[i] = float.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
            // One part above 1 puts every given part on the 0-255 scale: "255,128,0" gives about
            // (1, 0.502, 0) with alpha 1.
            bytes |= v[i] > 1f;
        }
        if (bytes)
        {
            for (int i = 0; i < parts.Length && i < 4; i++) v[i] /= 255f;
        }
        return new Color(v[0], v[1], v[2], v[3]);
    }
}
