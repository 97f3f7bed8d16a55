/*
 * Keeps each plane's character slots, parsed from a JSON profile, and sends slot operations to the
 * server. Load clears every map and pulls out the temporary-result object and the three per-slot
 * counter objects. It then reads the "alter" map and treats every remaining list-valued key as a
 * plane code, whose list positions become slot ids. The query methods only read these maps, so
 * they show the state of the last Load. The request methods send a blocking request and run the
 * caller's callback on success; only Giveup changes local state itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class PlaneCharacterProfile : JsonProfile, IProfile
    {
        /// <summary>
        /// Marks an empty slot: Load assigns it when a character id is not found in config, and the
        /// query methods skip slots holding it.
        /// </summary>
        public static string NoneType = "0";

        /// <summary>
        /// Plane code to its slot list, where a character's list index is its slot id; filled only
        /// by Load.
        /// </summary>
        private Dictionary<string, List<CharacterInfo>> data = new Dictionary<string, List<CharacterInfo>>();
        public Dictionary<string, List<CharacterInfo>> Alternatives { get; } = new Dictionary<string, List<CharacterInfo>>();

        /// <summary>
        /// Plane code to slot to a pending character from the "tmpValue" object;
        /// GetPlaneNewSloatChar reads it and Giveup removes entries from it.
        /// </summary>
        private Dictionary<string, Dictionary<int, CharacterInfo>> tmpValue = new Dictionary<string, Dictionary<int, CharacterInfo>>();
        /// <summary>
        /// These three counter maps are plane code to slot to count; their getters return 0 for a
        /// missing plane or slot.
        /// </summary>
        private Dictionary<string, Dictionary<int, int>> devCnt = new Dictionary<string, Dictionary<int, int>>();
        private Dictionary<string, Dictionary<int, int>> devSubCnt = new Dictionary<string, Dictionary<int, int>>();
        private Dictionary<string, Dictionary<int, int>> stCnt = new Dictionary<string, Dictionary<int, int>>();

        private const string TmpValueKey = "tmpValue";
        private const string DevCntKey = "devCnt";
        private const string StrengthenKey = "stCnt";
        private const string DevSubCntKey = "devSubCnt";

        protected override void Load(string json)
        {
            // Clearing first keeps a reload from mixing old and new entries, and keeps data.Add
            // below from throwing on a plane code that is already present.
            data.Clear();
            tmpValue.Clear();
            devCnt.Clear();
            stCnt.Clear();
            devSubCnt.Clear();

            var profileDict = Json.Deserialize(json) as Dictionary<string, object>;
            // Non-object JSON leaves the maps empty, but Alternatives keeps its old contents
            // because its Clear comes later.
            if (profileDict == null)
                return;

            if (profileDict.ContainsKey(TmpValueKey))
            {
                LoadTmpValue(profileDict[TmpValueKey] as Dictionary<string, object>);
                // Each consumed key is removed so that the final loop does not read it as a plane
                // code.
                profileDict.Remove(TmpValueKey);
            }
            if (profileDict.ContainsKey(DevCntKey))
            {
                LoadDevCnt(profileDict[DevCntKey] as Dictionary<string, object>, devCnt);
                profileDict.Remove(DevCntKey);
            }
            if (profileDict.ContainsKey(DevSubCntKey))
            {
                LoadDevCnt(profileDict[DevSubCntKey] as Dictionary<string, object>, devSubCnt);
                profileDict.Remove(DevSubCntKey);
            }
            if (profileDict.ContainsKey(StrengthenKey))
            {
                LoadDevCnt(profileDict[StrengthenKey] as Dictionary<string, object>, stCnt);
                profileDict.Remove(StrengthenKey);
            }

            Alternatives.Clear();
            // "alter" is not removed, but its value is an object, so the List<object> cast in the
            // plane loop gives null and the key is skipped.
            var alters = DataUtil.TryGetDictionary(profileDict, "alter");
            if (alters != null)
            {
                foreach (var kvp in alters)
                {
                    // Each alternative entry must carry "id", and "lv" defaults to 1; a value that
                    // is not a list throws here.
                    var alist = (List<object>)kvp.Value;
                    Alternatives[kvp.Key] = alist.Select(item => {
                        var dict = (Dictionary<string, object>)item;
                        return new CharacterInfo
                        {
                            CharFullTypeId = dict["id"] as string,
                            CharLevel = dict.GetInt("lv", 1)
                        };
                    }).ToList();
                }
            }
            foreach (var kvp in profileDict)
            {
                String planeCode = kvp.Key;
                List<CharacterInfo> characterGroup = new List<CharacterInfo>();
                List<object> characters = kvp.Value as List<object>;
                if (characters != null)
                {
                    // The list position is the slot id, so the third entry becomes slot 2.
                    for (int sloat = 0; sloat < characters.Count; sloat++)
                    {
                        var characterInfo = characters[sloat] as Dictionary<string, object>;
                        CharacterInfo info = new CharacterInfo();
                        info.SlotId = sloat;
                        info.CharLevel = characterInfo.GetInt("lv", 1);
                        // For slot 0 the stored "id" is ignored, and the id is looked up from
                        // config using the plane code and the stored level.
                        info.CharFullTypeId = sloat == 0
                            ? GetExclusiveCharID(planeCode, info.CharLevel)
                            : characterInfo["id"] as string;
                        //"lk":""运营配置后，为猝发孔与专属位上锁","id":"1","lv":2
                        info.Locked = DataUtil.TryGetInt(characterInfo, "lk" ) == 1;
                        
                        // An id that config does not know is turned into an empty slot, so the
                        // check below marks that slot Activated rather than Developmented.
                        if (info.CharFullTypeId != NoneType)
                        {
                            var cfg = CfgDataCollection.GetPlaneCharacterCfgData()
                                .GetPlaneCharacterByFullTypeId(info.CharFullTypeId);
                            if (cfg == null)
                                info.CharFullTypeId = NoneType;
                        }
                        
                        if (info.CharFullTypeId == NoneType)
                        {
                            info.SlotState = CharacterSlotState.Activated;
                        }
                        else
                        {
                            info.SlotState = CharacterSlotState.Developmented;
                        }

                        characterGroup.Add(info);
                    }

                    data.Add(planeCode, characterGroup);
                }
            }
        }
        
        /// <summary>
        /// 专属插槽等级，读取随专属星级改变
        /// </summary>
        /// <param name="planeCode">专属机型ID</param>
        /// <param name="level">码表读入的等级</param>
        /// <returns></returns>
        private string GetExclusiveCharID(string planeCode, int level)
        {
            // Two lookups are needed: the plane's exclusive character type first, then the
            // concrete id for that type at the given level.
            string charType = CfgDataCollection.GetPlaneSpecAttrCfgData().GetPlaneExclusiveChar(planeCode);
            return CfgDataCollection.GetPlaneCharacterMiscCfgData().GetExclusiveCharID(charType, level);
        }

        private void LoadTmpValue(Dictionary<string, object> dict)
        {
            if (dict == null)
                return;
            foreach (var kvp in dict)
            {
                string planeCode = kvp.Key;
                Dictionary<int, CharacterInfo> ci = new Dictionary<int, CharacterInfo>();
                var charinfo = kvp.Value as Dictionary<string, object>;
                // A plane whose value is not an object ends the whole load here, so later planes
                // get no pending entries.
                if (charinfo == null) return;
                foreach (var cinfo in charinfo)
                {
                    // Keys carry a "t" prefix, for example "t2" becomes slot 2.
                    int sloat = GetSloatIdInTmpValue(cinfo.Key);
                    var curInfo = cinfo.Value as Dictionary<string, object>;
                    CharacterInfo info = new CharacterInfo();
                    info.CharFullTypeId = curInfo["id"] as string;
                    info.CharLevel = curInfo.GetInt("lv", 1);
                    // Two keys that strip to the same number, such as "t2" and "2", make Add throw
                    // an ArgumentException.
                    ci.Add(sloat, info);
                }

                tmpValue.Add(planeCode, ci);
            }
        }

        private void LoadDevCnt(Dictionary<string, object> dict, Dictionary<string, Dictionary<int, int>> cntDic)
        {
            if (dict == null)
                return;
            foreach (var kvp in dict)
            {
                string planeCode = kvp.Key;
                Dictionary<int, int> devInfo = new Dictionary<int, int>();
                var cInfo = kvp.Value as Dictionary<string, object>;
                // As in LoadTmpValue, a non-object value stops the loop for every remaining plane.
                if (cInfo == null)
                    return;
                foreach (var currInfo in cInfo)
                {
                    // Keys carry a "c" prefix, for example "c1" becomes slot 1.
                    int sloat = GetSloatIdInDevCnt(currInfo.Key);
                    // Convert.ToInt32 accepts any boxed numeric value or numeric string; other
                    // values throw.
                    int slotCnt = Convert.ToInt32(currInfo.Value);
                    devInfo.Add(sloat, slotCnt);
                }

                cntDic.Add(planeCode, devInfo);
            }
        }

        public int GetDevCnt(string planeCode, int sloat)
        {
            Dictionary<int, int> dict;
            // TryGetValue leaves dict null for an unknown plane, and devCount at 0 for an unknown
            // slot, which gives the 0 results.
            devCnt.TryGetValue(planeCode, out dict);
            if (dict == null)
            {
                return 0;
            }
            int devCount;
            dict.TryGetValue(sloat, out devCount);
            return devCount;
        }

        public int GetDevSubCnt(string planeCode, int sloat)
        {
            Dictionary<int, int> dict;
            devSubCnt.TryGetValue(planeCode, out dict);
            if (dict == null)
            {
                return 0;
            }
            int devSubCount;
            dict.TryGetValue(sloat, out devSubCount);
            return devSubCount;
        }

        public int GetStrengthenCnt(string planeCode, int sloat)
        {
            Dictionary<int, int> dict;
            stCnt.TryGetValue(planeCode, out dict);
            if (dict == null)
            {
                return 0;
            }
            int strengthenCount;
            dict.TryGetValue(sloat, out strengthenCount);
            return strengthenCount;
        }

        public List<CharacterInfo> GetPlaneChar(string planeCode)
        {
            if (data.ContainsKey(planeCode))
            {
                // The stored list itself is returned, so a caller that changes it changes the
                // profile.
                return data[planeCode];
            }

            return null;
        }

        public CharacterInfo GetDefaultCharInfo(PlaneCharacter PlaneCharacter)
        {
            // The result is built from config, not from the loaded profile: it takes the quality's
            // minimum level and the Locked state, and SlotId keeps its default.
            CharacterInfo info = new CharacterInfo();
            info.CharFullTypeId = PlaneCharacter.CharFullTypeId;
            int minLevel = 0, maxLevel = 0;
            CfgDataCollection.GetPlaneCharacterMiscCfgData()
                .GetPlaneCharQualityMinMaxLevel(PlaneCharacter.CharQuality, out minLevel, out maxLevel);
            info.CharLevel = minLevel;
            info.SlotState = CharacterSlotState.Locked;
            return info;
        }

        /// <summary>
        /// 为强化及重生 获取已开启机孔的机师ID 机师typeId
        /// </summary>
        /// <param name="planeCode"></param>
        /// <returns></returns>
        public List<string> GetExistPlaneCharFullTypeIds(string planeCode)
        {
            List<string> ret = new List<string>();
            PlaneCharacterCfgData cfg = CfgDataCollection.GetPlaneCharacterCfgData();
            if (data.ContainsKey(planeCode))
            {
                foreach (var charInfo in data[planeCode])
                {
                    if (charInfo.CharFullTypeId != NoneType)
                    {
                        // Each result is the type id converted from the full type id, in slot
                        // order; an unknown plane gives an empty list.
                        ret.Add(cfg.GetTypeIdByFullTypeId(charInfo.CharFullTypeId));
                    }
                }
            }

            return ret;
        }

        public List<object> GetPlaneCharsWithListObject(string planeCode)
        {
            List<object> ret = new List<object>();
            // An unknown plane gives null, while a plane with only empty slots gives an empty
            // list; the dictionaries use the same "id"/"lv" shape that Load reads.
            if (data.ContainsKey(planeCode))
            {
                foreach (var charInfo in data[planeCode])
                {
                    Dictionary<string, object> charDict = new Dictionary<string, object>();
                    if (charInfo.CharFullTypeId == NoneType)
                        continue;
                    charDict.Add("id", charInfo.CharFullTypeId);
                    charDict.Add("lv", charInfo.CharLevel);
                    ret.Add(charDict);
                }

                return ret;
            }

            return null;
        }

        public CharacterInfo GetPlaneSloatChar(string planeCode, int sloat)
        {
            // The bounds check is in IsSloatActive, so an index at or past the slot count returns
            // null instead of throwing.
            if (IsSloatActive(planeCode, sloat))
            {
                return data[planeCode][sloat];
            }

            return null;
        }

        public CharacterInfo GetPlaneNewSloatChar(string planeCode, int sloat)
        {
            if (tmpValue.ContainsKey(planeCode) && tmpValue[planeCode].ContainsKey(sloat))
            {
                return tmpValue[planeCode][sloat];
            }

            return null;
        }

        public bool IsSloatActive(string planeCode, int sloat)
        {
            // A slot counts as active when its index is below the loaded slot count; for example,
            // a plane with 3 slots has slots 0 to 2 active.
            if (data.ContainsKey(planeCode) && data[planeCode].Count > sloat)
            {
                return true;
            }

            return false;
        }

        public int GetSloatIdByFullTypeId(string planeCode, string charFullTypeId)
        {
            List<CharacterInfo> chars = GetPlaneChar(planeCode);
            // The first matching slot wins, and -1 means no slot holds that id.
            for (int i = 0; i < chars.Count; i++)
            {
                if (chars[i].CharFullTypeId == charFullTypeId)
                {
                    return i;
                }
            }

            return -1;
        }

        #region 客户端服务器通信方法
        
        /// <summary>
        /// 机师开发
        /// </summary>
        /// <param name="planeCode"></param>
        /// <param name="sloat"></param>
        /// <param name="callBack"></param>
        public void Development(string planeCode, int sloat, Action callBack = null)
        {
            //#斗篷玩法,#新增传参,猝发插槽开发的时候是否强制开发,后端不用重复判断了
            bool mustSuc = false;
            // Slot 0 is never sent as a forced development; other slots use their loaded lock
            // flag.
            if (sloat != 0)
            {
                var ci = GetPlaneSloatChar(planeCode, sloat);
                if (ci != null)
                    mustSuc = ci.Locked;
            }
            
            // The callback runs only when the request succeeds; on failure nothing local changes.
            Client.BlockedRequest("PlaneCharLogic:Development", planeCode, sloat, mustSuc).OnRequestSuccess(result =>
            {
                if (callBack != null)
                {
                    callBack.Invoke();
                    //GA
                    if (DataUtil.TryGetInt(result, "#mustSuc") == 1)
                    {
                        GA.GameAnalysis.GA_DevelopmentCharacter(GetPlaneNewSloatChar(planeCode,sloat).PlaneCharacter.CharQuality);
                    }
                }
            });
        }

        /// <summary>
        /// 机师更替
        /// </summary>
        /// <param name="planeCode"></param>
        /// <param name="sloat"></param>
        /// <param name="callBack"></param>
        public void Replace(string planeCode, int sloat, Action callBack = null)
        {
            Client.BlockedRequest("PlaneCharLogic:Replace", planeCode, sloat).OnRequestSuccess(result =>
            {
                if (callBack != null)
                {
                    callBack.Invoke();
                }
            });
        }

        /// <summary>
        /// 机师放弃操作
        /// </summary>
        /// <param name="planeCode"></param>
        /// <param name="sloat"></param>
        /// <param name="callBack"></param>
        public void Giveup(string planeCode, int sloat, Action callBack = null)
        {
            // For a plane with no pending entries, nothing is sent to the server.
            if (!tmpValue.ContainsKey(planeCode))
                return;
            if (tmpValue[planeCode].ContainsKey(sloat))
            {
                // The pending entry is removed before the request is sent, so it stays removed
                // whatever the server answers.
                tmpValue[planeCode].Remove(sloat);
            }
            Client.BlockedRequest("PlaneCharLogic:Giveup", planeCode, sloat).OnRequestSuccess(result =>
            {
                if (callBack != null)
                {
                    callBack.Invoke();
                }
            });
        }

        /// <summary>
        /// 猝发模式（激活）
        /// </summary>
        /// <param name="planeCode"></param>
        /// <param name="sloat"></param>
        /// <param name="callBack"></param>
        public void ActivateSubSlot(string planeCode, int sloat, Action callBack)
        {
            Client.BlockedRequest("PlaneCharLogic:ActivateSubSlot", planeCode, sloat).OnRequestSuccess(result =>
            {
                if (callBack != null)
                {
                    callBack.Invoke();
                }
            });
        }

        /// <summary>
        /// 上锁
        /// </summary>
        /// <param name="planeCode"></param>
        /// <param name="sloat"></param>
        /// <param name="locked"></param>
        /// <param name="callBack"></param>
        public void SetLocked(string planeCode, int sloat, bool locked, Action callBack)
        {
            Client.BlockedRequest("PlaneCharLogic:SetLocked", planeCode, sloat, locked).OnRequestSuccess(result =>
            {
                if (callBack != null)
                {
                    callBack.Invoke();
                }
            });
        }
        
        #endregion

        public int GetSloatIdInTmpValue(string val)
        {
            // Every "t" is stripped before parsing, so "t12" gives 12; any other non-digit text
            // throws a FormatException.
            return int.Parse(val.Replace("t", ""));
        }

        public int GetSloatIdInDevCnt(string val)
        {
            return int.Parse(val.Replace("c", ""));
        }
        /// <summary>
        /// 重生消耗机师部分提示
        /// </summary>
        /// <param name="planeCode"></param>
        /// <returns></returns>
        public List<CharacterInfo> GetAlternativeCharacters(string planeCode)
        {
            List<CharacterInfo> info;
            Alternatives.TryGetValue(planeCode, out info);
            // The result is never null: an unknown plane gets a new empty list.
            return info ?? new List<CharacterInfo>();
        }
    }
}
