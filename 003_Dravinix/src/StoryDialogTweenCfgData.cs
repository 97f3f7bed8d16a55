/*
 * Loads per-figure texture settings for story dialogs from a JSON object and returns them by
 * FigureTextureEnum value. Load builds one StoryDialogTweenCfgItem per top-level key. GetCfgItem
 * looks items up by the enum value's name, so config keys must match those names exactly.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using Dravinix;
using Dravinix.Base.EF5;

namespace Dravinix
{
    public class StoryDialogTweenCfgData
        : Dravinix.TextCfgData
    {
        #region overrides
        public override string ConfigFileName
        {
            get { return "storyDialogTweenCfg"; }
        }

        protected override void Load(string txt)
        {
            // Each reload starts from an empty table, so keys removed from the config do not stay
            // behind.
            dataDic.Clear();
            var decodedDic = Dravinix.MiniJSON.Json.Deserialize(txt) as Dictionary<string, object>;
            foreach (KeyValuePair<string, object> kvp in decodedDic)
            {
                string key = kvp.Key;
                var itemDic = kvp.Value as Dictionary<string, object>;

                    var item = new StoryDialogTweenCfgItem();
                    item.textureName = DataUtil.TryGetString(itemDic, "texture", string.Empty);
                    item.textureSize = DataUtil.TryGetVector2(itemDic, "textureSize", Vector2.zero);
                    // The left anchor is read as a Vector2 and widened with z set to 0, while the
                    // right anchor is read as a full Vector3.
                    item.figureTextureAnchorLeft = (Vector3)DataUtil.TryGetVector2(itemDic, "textureAnchorLeft", Vector2.zero);
                    item.figureTextureAnchorRight = DataUtil.TryGetVector3(itemDic, "textureAnchorRight", Vector3.zero);

                    dataDic[key] = item; 
            }
        }
        #endregion
        #region helpers

        #endregion
        #region interface
        public StoryDialogTweenCfgItem GetCfgItem(FigureTextureEnum figureTexture)
        { 
            string key = figureTexture.ToString();
            StoryDialogTweenCfgItem item = null;
            // A missing figure logs an error and returns null, so callers must handle null.
            if (!dataDic.TryGetValue(key, out item))
            {
                UnityEngine.Debug.LogError(figureTexture.ToString() + " not config tween args");
                item = null;
            }
            return item;
        }

        #endregion
        #region fields
        private Dictionary<string, StoryDialogTweenCfgItem> dataDic = new Dictionary<string, StoryDialogTweenCfgItem>();

        public class StoryDialogTweenCfgItem
        {
			public string textureName;
			public Vector2 textureSize;	
			public Vector3 figureTextureAnchorLeft;
			public Vector3 figureTextureAnchorRight;

			public override string ToString ()
			{
				return string.Format ("[StoryDialogTweenCfgItem: textureName={0}, textureSize={1}, figureTextureAnchorLeft={2}, figureTextureAnchorRight={3}]", textureName, textureSize, figureTextureAnchorLeft, figureTextureAnchorRight);
			}
        }

        #endregion
    }
}
