// Halo behind a text; the sprite for the halo is loaded through SpriteLoader, which the game's Loader sets.
using System;
using UnityEngine;

namespace UIEffect
{
    public class TextHalo : MonoBehaviour
    {
        public static Func<string, Sprite> SpriteLoader;
    }
}
