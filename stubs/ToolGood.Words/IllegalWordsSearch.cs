// Replacement for ToolGood.Words' IllegalWordsSearch: own multi-keyword search (Aho-Corasick), Latin letters matched case-insensitively.
using System.Collections.Generic;

namespace ToolGood.Words
{
    public class IllegalWordsSearch
    {
        private sealed class Node
        {
            public readonly Dictionary<char, Node> Next = new Dictionary<char, Node>();
            public Node Fail;
            public int Length; // longest keyword ending here (0 = none), after following the fail chain
        }

        private Node _root = new Node();

        public void SetKeywords(ICollection<string> keywords)
        {
            var root = new Node();
            foreach (var word in keywords)
            {
                if (string.IsNullOrEmpty(word)) continue;
                var node = root;
                foreach (var c in word)
                {
                    var k = Fold(c);
                    if (!node.Next.TryGetValue(k, out var child)) node.Next[k] = child = new Node();
                    node = child;
                }
                node.Length = word.Length;
            }
            // Breadth-first: fail links, and each node inherits the longest match of its fail chain.
            var queue = new Queue<Node>();
            foreach (var child in root.Next.Values) { child.Fail = root; queue.Enqueue(child); }
            while (queue.Count > 0)
            {
                var node = queue.Dequeue();
                foreach (var pair in node.Next)
                {
                    var child = pair.Value;
                    var f = node.Fail;
                    while (f != null && !f.Next.ContainsKey(pair.Key)) f = f.Fail;
                    child.Fail = f == null ? root : f.Next[pair.Key];
                    if (child.Fail.Length > child.Length) child.Length = child.Fail.Length;
                    queue.Enqueue(child);
                }
            }
            _root = root;
        }

        // Every char inside any found keyword becomes replaceChar.
        public string Replace(string text, char replaceChar = '*')
        {
            if (string.IsNullOrEmpty(text)) return text;
            char[] result = null;
            var node = _root;
            for (int i = 0; i < text.Length; i++)
            {
                var c = Fold(text[i]);
                while (node != _root && !node.Next.ContainsKey(c)) node = node.Fail;
                if (node.Next.TryGetValue(c, out var next)) node = next;
                if (node.Length == 0) continue;
                if (result == null) result = text.ToCharArray();
                for (int j = i - node.Length + 1; j <= i; j++) result[j] = replaceChar;
            }
            return result == null ? text : new string(result);
        }

        private static char Fold(char c) { return c >= 'A' && c <= 'Z' ? (char)(c + 32) : c; }
    }
}
