/*
 * Converts an integer id to and from a padded tag string. Encode replaces each decimal digit with
 * one of the characters listed for it, and Decode maps each character back to its digit before
 * parsing the result as an int.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dravinix
{
    public class TagUtils
    {
        /// <summary>
        /// No character is listed under two digits, so Decode can map each one back without
        /// ambiguity. Digit characters in a tag are looked up in the lists too, not read as
        /// themselves.
        /// </summary>
        private static readonly Dictionary<char, List<char>> EncodeArray = new Dictionary<char, List<char>>()
        {
            {'0', new List<char>() {'1', '3', '8', 'Z', 'C', 'V', 'U'}},
            {'1', new List<char>() {'B', 'X', 'S', 'Q'}},
            {'2', new List<char>() {'E', 'R', 'T'}},
            {'3', new List<char>() {'K', 'Y', 'O'}},
            {'4', new List<char>() {'4', '2', '0'}},
            {'5', new List<char>() {'5', '7'}},
            {'6', new List<char>() {'6', '9'}},
            {'7', new List<char>() {'G', 'D', 'W', 'P'}},
            {'8', new List<char>() {'F', 'N', 'A'}},
            {'9', new List<char>() {'M', 'L'}},
        };

        public static Int32 Decode(string playTag)
        {
            char[] chars = playTag.ToCharArray();

            for (int i = 0; i < chars.Length; ++i)
            {
                foreach (var kv in EncodeArray)
                {
                    // Characters found in no list, including lowercase letters, stay as they are,
                    // and parsing then fails and returns 0.
                    if (kv.Value.Contains(chars[i]))
                    {
                        chars[i] = kv.Key;
                        break;
                    }
                }
            }

            int id;
            Int32.TryParse(new string(chars), out id);
            return id;
        }

        public static string Encode(int id, int length = 9)
        {
            string strId = id.ToString();
            if (strId.Length < length)
            {
                strId = strId.PadLeft(length, '0');
            }

            char[] chars = new char[strId.Length];
            for (int i = 0; i < strId.Length; ++i)
            {
                var charList = EncodeArray[strId[i]];
                // The pick depends on both position and id, so equal digits need not encode alike.
                // For id 5 the first padded digit is 0, which has 7 options, and it gets index (0
                // * 5 + 3 + 5) % 7 = 1.
                int target = (i * 5 + 3 + id) % charList.Count;
                chars[i] = charList[target];
            }

            return new string(chars);
        }
    }
}
