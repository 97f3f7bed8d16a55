/*
 * ScriptableObject asset, created from the Unity Create menu, that stores an IntIntDictionary.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace Dravinix
{
    [CreateAssetMenu(fileName = "EmojiFrameParams.asset", menuName = "EmojiFrameParams")]
    public class EmojiFrameParams : ScriptableObject
    {
        public IntIntDictionary Data;
    }
}
