/*
 * Holds counts of miscellaneous resources keyed by id, loaded from a JSON object whose values are
 * converted to integers. Load clears the map first and logs the stack trace on any parse or
 * conversion failure, so a bad record keeps only entries converted before the error. Unknown, null
 * or empty ids read as 0, and IsResEnough compares that amount with the requested one.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;

namespace Dravinix
{
    /// <summary>
    /// 混合物资Profile
    /// </summary>
    public class MiscResProfile : JsonProfile, IProfile
    {
        private Dictionary<string, int> _dataDic = new Dictionary<string, int>();

        protected override void Load(string content)
        {
            _dataDic.Clear();
            try
            {
                Dictionary<string, object> dic = Json.Deserialize(content) as Dictionary<string, object>;
                if (dic != null)
                {
                    foreach (var kv in dic)
                    {
                        _dataDic[kv.Key] = Convert.ToInt32(kv.Value);
                    }
                }
            }
            catch (Exception e)
            {
                Debugger.LogErrorFormat("混合物件 存档解析错误: {0}", e.StackTrace);
            }
        }

        public int GetResAmount(string resId)
        {
            if (string.IsNullOrEmpty(resId))
            {
                return 0;
            }

            _dataDic.TryGetValue(resId, out var result);
            
            return result;
        }

        public bool IsResEnough(string resId, int amount)
        {
            return GetResAmount(resId) >= amount;
        }
    }
}
