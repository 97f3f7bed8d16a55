/*
 * Wraps an EmojiFrameParams asset and returns the frame count for an emoji id, or 0 when the asset
 * has no entry; LoadConfig must run before any lookup.
 */
using UnityEngine;

namespace Dravinix
{
    public class EmojiFrameData : IScriptableCfgData
    {
        public string ConfigFileName
        {
            get { return "EmojiFrameParams"; }
        }

        public void LoadConfig(ScriptableObject scriptableObject)
        {
            _params = scriptableObject as EmojiFrameParams;
        }


        public int GetEmojiCountById(int id)
        {
            var count = 0;
            _params.Data.TryGetValue(id, out count);
            return count;
        }

        private EmojiFrameParams _params;
    }
}
