// The game's small JSON reader/writer: objects become Dictionary<string, object>, arrays List<object>, numbers long or double.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Dravinix.MiniJSON
{
    /// <summary>
    /// Only FormatException marks bad input; Deserialize turns it into null.
    /// </summary>
    public static class Json
    {
        /// <summary>Parses JSON text; returns null for null, empty or malformed text.</summary>
        public static object Deserialize(string json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            var parser = new Parser(json);
            try
            {
                parser.SkipWhite();
                var value = parser.ReadValue();
                parser.SkipWhite();
                // Text after the first value makes the whole input invalid: "1 2" gives null.
                return parser.AtEnd ? value : null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// A value of another shape gives null, e.g. "[1]" read as a Dictionary.
        /// </summary>
        public static T Deserialize<T>(string json) where T : class => Deserialize(json) as T;

        public static string Serialize(object obj)
        {
            var sb = new StringBuilder();
            Write(sb, obj);
            return sb.ToString();
        }

        /// <summary>
        /// Case order matters. string must come before IEnumerable, since a string is a sequence of
        /// chars, and IDictionary must come before IEnumerable, since a dictionary is enumerable
        /// too.
        /// </summary>
        private static void Write(StringBuilder sb, object value)
        {
            switch (value)
            {
                case null: sb.Append("null"); return;
                case string s: WriteString(sb, s); return;
                case char c: WriteString(sb, c.ToString()); return;
                case bool b: sb.Append(b ? "true" : "false"); return;
                // "R" round-trips the value; the invariant culture keeps '.' as the decimal point
                // whatever the device locale.
                case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); return;
                case double d: sb.Append(d.ToString("R", CultureInfo.InvariantCulture)); return;
                case decimal m: sb.Append(m.ToString(CultureInfo.InvariantCulture)); return;
                // Enums match none of these cases and fall to the default case, so they are
                // written as their quoted name.
                case int or long or short or sbyte or byte or uint or ulong or ushort:
                    sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture)); return;
                case IDictionary dict:
                    sb.Append('{');
                    bool first = true;
                    foreach (DictionaryEntry e in dict)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        // Keys are written through ToString, so an int or byte key 177 becomes
                        // "177".
                        WriteString(sb, e.Key.ToString());
                        sb.Append(':');
                        Write(sb, e.Value);
                    }
                    sb.Append('}');
                    return;
                case IEnumerable list:
                    sb.Append('[');
                    bool firstItem = true;
                    foreach (var item in list)
                    {
                        if (!firstItem) sb.Append(',');
                        firstItem = false;
                        Write(sb, item);
                    }
                    sb.Append(']');
                    return;
                // Any other object is written as its quoted ToString text, without its fields.
                default: WriteString(sb, value.ToString()); return;
            }
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        private sealed class Parser
        {
            private readonly string _s;
            /// <summary>
            /// Index of the next unread character.
            /// </summary>
            private int _i;

            public Parser(string s) { _s = s; }

            public bool AtEnd => _i >= _s.Length;

            public void SkipWhite()
            {
                while (_i < _s.Length && char.IsWhiteSpace(_s[_i])) _i++;
            }

            private char Next()
            {
                // Running out of text throws, so truncated input makes Deserialize return null.
                if (_i >= _s.Length) throw new FormatException();
                return _s[_i++];
            }

            public object ReadValue()
            {
                SkipWhite();
                if (AtEnd) throw new FormatException();
                char c = _s[_i];
                switch (c)
                {
                    case '{': return ReadObject();
                    case '[': return ReadArray();
                    case '"': return ReadString();
                    case 't': Expect("true"); return true;
                    case 'f': Expect("false"); return false;
                    case 'n': Expect("null"); return null;
                    default:
                        if (c == '-' || (c >= '0' && c <= '9')) return ReadNumber();
                        throw new FormatException();
                }
            }

            private void Expect(string word)
            {
                // Only lower-case literals match; "True" is rejected.
                if (string.CompareOrdinal(_s, _i, word, 0, word.Length) != 0) throw new FormatException();
                _i += word.Length;
            }

            private Dictionary<string, object> ReadObject()
            {
                var dict = new Dictionary<string, object>();
                // Steps over the '{' that ReadValue looked at but did not consume.
                _i++;
                SkipWhite();
                // A trailing comma such as {"a":1,} fails, because after a comma a quoted key is
                // required.
                if (!AtEnd && _s[_i] == '}') { _i++; return dict; }
                while (true)
                {
                    SkipWhite();
                    if (AtEnd || _s[_i] != '"') throw new FormatException();
                    string key = ReadString();
                    SkipWhite();
                    if (Next() != ':') throw new FormatException();
                    // For a duplicate key, the later value wins.
                    dict[key] = ReadValue();
                    SkipWhite();
                    char c = Next();
                    if (c == '}') return dict;
                    if (c != ',') throw new FormatException();
                }
            }

            private List<object> ReadArray()
            {
                var list = new List<object>();
                _i++;
                SkipWhite();
                // [1,] fails, because after the comma ReadValue meets ']'.
                if (!AtEnd && _s[_i] == ']') { _i++; return list; }
                while (true)
                {
                    list.Add(ReadValue());
                    SkipWhite();
                    char c = Next();
                    if (c == ']') return list;
                    if (c != ',') throw new FormatException();
                }
            }

            private string ReadString()
            {
                var sb = new StringBuilder();
                // Steps over the opening quote.
                _i++;
                while (true)
                {
                    char c = Next();
                    if (c == '"') return sb.ToString();
                    if (c != '\\') { sb.Append(c); continue; }
                    c = Next();
                    switch (c)
                    {
                        case '"': case '\\': case '/': sb.Append(c); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            // Exactly four hex digits are read. A surrogate pair arrives as two
                            // escapes, each appended as one char, so the pair is rebuilt.
                            if (_i + 4 > _s.Length || !int.TryParse(_s.AsSpan(_i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int code))
                                throw new FormatException();
                            sb.Append((char)code);
                            _i += 4;
                            break;
                        default: throw new FormatException();
                    }
                }
            }

            /// <summary>
            /// The scan accepts any run of digits, signs, '.', 'e' and 'E'; TryParse decides
            /// validity, so "1-2" throws.
            /// </summary>
            private object ReadNumber()
            {
                int start = _i;
                bool isFloat = false;
                while (_i < _s.Length)
                {
                    char c = _s[_i];
                    if (c == '.' || c == 'e' || c == 'E') isFloat = true;
                    else if (!(c == '-' || c == '+' || (c >= '0' && c <= '9'))) break;
                    _i++;
                }
                string text = _s.Substring(start, _i - start);
                // Text without '.', 'e' or 'E' becomes long. 9223372036854775808 does not fit and
                // becomes a double.
                if (!isFloat && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l)) return l;
                if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return d;
                throw new FormatException();
            }
        }
    }
}
