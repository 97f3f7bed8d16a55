/*
 * Masks banned words in text. Init builds the search once from the China or Global list, one word
 * per line. Filter needs Init to have run and reports whether anything changed.
 */
using System;
using ToolGood.Words;
using Dravinix;

public static class FilterWordManager {
    static IllegalWordsSearch _wordsSearch;

    public static bool Initialized {
        get { return _wordsSearch != null; }
    }

    public static void Init() {
        if (_wordsSearch == null) {
            var filterWords = Loader.LoadFilterWords(GameConfigExtensions.IsChinaVersion() ? "China" : "Global");
            var keywords = filterWords.text.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            _wordsSearch = new IllegalWordsSearch();
            _wordsSearch.SetKeywords(keywords);
        }
    }

    public static string Filter(string text, out bool containFilterWorld) {
        if (string.IsNullOrWhiteSpace(text)) {
            containFilterWorld = false;
            return text;
        }
        // Each match becomes '*' characters; the flag is true exactly when the output differs from
        // the input.
        string filteredText = _wordsSearch.Replace(text, '*');
        containFilterWorld = !string.Equals(text, filteredText);
        return filteredText;
    }
}
