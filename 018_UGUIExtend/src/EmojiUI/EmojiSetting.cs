/*
 * Holds shared emoji settings: a lazily loaded atlas texture, its grid layout and the text tag
 * format. EmojiTexture calls TextureLoader with EmojiAtlas on first use, and again whenever the
 * cached texture is null, so the loader must be assigned first.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

namespace EmojiUI
{
    public static class EmojiSetting
    {
        public static Func<string, Texture> TextureLoader;
        static Texture _emojiTexture;
        public static Texture EmojiTexture
        {
            get
            {
                if (_emojiTexture == null)
                {
                    _emojiTexture = TextureLoader("EmojiAtlas");
                }

                return _emojiTexture;
            }
        }

        public static int SpriteRowCount = 4;
        public static int SpriteColCount = 4;
        public static int MaxEmojiCount = 16;

        public static Vector2 Step = new Vector2(0.25f, 0.25f);

        public static Regex SpecialRegex = new Regex(@"/\d\dE", RegexOptions.Singleline);

        public static int ReplaceCount = 4;

        public static string TagFormat = "/{0}E";

        public static string GetEmojiText(int emojiIndex)
        {
            // Index 5 gives /05E, which SpecialRegex matches; 100 gives /100E, which it does not.
            return string.Format(TagFormat, emojiIndex.ToString().PadLeft(2, '0'));
        }
    }
}
