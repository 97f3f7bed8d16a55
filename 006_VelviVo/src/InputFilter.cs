/*
 * Cleans user-typed text for display. It masks surrogate characters and banned words, optionally
 * truncates the result, and handles newlines.
 */
using System;
using System.Text.RegularExpressions;
using ToolGood.Words;
using UnityEngine;
using UnityEngine.UI;

public static class InputFilter
{
    /// <summary>
    /// Matches each UTF-16 surrogate code unit, so a character outside the Basic Multilingual
    /// Plane, such as most emoji, becomes two asterisks.
    /// </summary>
    static readonly Regex WordRegex = new Regex(@"\p{Cs}");

    /// <summary> 过滤换行、emoji及字库屏蔽词 </summary>
    public static string Filter(string text, out bool containFilterWorld, int maxLength = 0)
    {
        containFilterWorld = false;
        // Null or empty text returns an empty string and leaves the flag false.
        if (string.IsNullOrEmpty(text)) return string.Empty;
        
        text = WordRegex.Replace(text, "*");
        text = FilterWordManager.Filter(text, out containFilterWorld);
        // Truncation happens after masking, so the limit counts the filtered text. A maxLength of
        // zero or less means no limit.
        if (maxLength > 0 && text.Length > maxLength)
        {
            text = text.Substring(0, maxLength);
        }

        return text;
    }

    /// <summary> 过滤换行、emoji及字库屏蔽词 </summary>
    public static string Filter(string text, int maxLength = 0)
    {
        if (string.IsNullOrEmpty(text)) return string.Empty;
        bool containFilterWorld;
        text = WordRegex.Replace(text, "*");
        text = FilterWordManager.Filter(text, out containFilterWorld);
        if (maxLength > 0 && text.Length > maxLength)
        {
            text = text.Substring(0, maxLength);
        }

        return text;
    }

    /// <summary> 过滤换行 </summary>
    public static string RemoveNewline(string text)
    {
        // Null passes through unchanged.
        if (text == null) return null;

        var result = text.Replace("\n", "").Replace("\r", "");
        return result.Replace("\n", "").Replace("\r", "");
    }

    /// <summary> 保留行数 </summary>
    public static string SplitNewline(string text, int maxline = 8)
    {
        // Splitting on both characters makes "\r\n" yield an empty part. For example, "a\r\nb"
        // becomes "a", "", "b" and returns "a\n\nb".
        var parts = text.Split('\n', '\r');
        var sb = new System.Text.StringBuilder();
        // Keeps at most maxline parts joined by "\n"; a maxline of zero returns an empty string.
        var count = Mathf.Min(parts.Length, maxline);
        for (int i = 0; i < count; i++)
        {
            sb.Append(parts[i]);
            if (i != count - 1)
                sb.Append("\n");
        }

        return sb.ToString();
    }
}
