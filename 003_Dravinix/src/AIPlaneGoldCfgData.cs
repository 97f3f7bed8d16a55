/*
 * Loads a table of gold amounts keyed by AI plane id from a JSON object, and looks amounts up by
 * id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class AIPlaneGoldCfgData : TextCfgData
    {
        private AIPlaneAttr[] _attrList;

        private Dictionary<int, int> aiPlaneGoldDic = new Dictionary<int, int>();
        public override string ConfigFileName { get { return "aiPlaneGold"; } }

        protected override void Load(string txt)
        {            
            LoadAiPlaneGold(txt);
        }

        private void LoadAiPlaneGold(string txt)
        {
            try
            {
                // Cleared inside the try, so on a parse error the entries read before it stay, and
                // the error is only logged.
                aiPlaneGoldDic.Clear();

                var dic = Json.Deserialize(txt) as Dictionary<string, object>;
                foreach (var keyValue in dic)
                {
                    int aiPlaneID = int.Parse(keyValue.Key);
                    int aiPlaneGold = Convert.ToInt32(keyValue.Value);

                    aiPlaneGoldDic[aiPlaneID] = aiPlaneGold;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        public int GetAIPlaneGold(int aiID)
        {
            int gold;
            // An unknown id leaves gold at its default of 0.
            aiPlaneGoldDic.TryGetValue(aiID, out gold);
            return gold;
        }
    }
}
