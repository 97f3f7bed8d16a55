/*
 * Parses a JSON table of plane characters, keyed by full type id, into PlaneCharacter records and
 * answers lookups over them. Load reads the headLine entry first to map column names to positions.
 * It then splits every other entry's '|'-separated row using that map, and finally sorts the list
 * by required plane nature. Lookups scan the sorted list for the first matching full type id.
 * GetPlaneSubCharacters combines this list with three other config tables to build candidate
 * groups per 7-character type id, and uses Nature2Int, filled in the constructor, to turn a
 * plane's nature into the integer compared against RequirePlaneNature.
 */
namespace Dravinix
{
    using System;
    using UnityEngine;
    using System.Collections.Generic;
    using System.Linq;
    using System.Globalization;
    using MiniJSON;

    public class PlaneCharacterCfgData : TextCfgData
    {
        /// <summary>
        /// Column name to column position, rebuilt by LoadHeadLine each time Load runs; the row
        /// parsing in Load reads every column position through it.
        /// </summary>
        private Dictionary<string, int> headLineIndex;

        public override string ConfigFileName
        {
            get
            {
                return "planeCharacter";
            }
        }

        /// <summary>
        /// Parsed records in the order left by the sort in Load. Load adds to this list without
        /// clearing it, so loading twice keeps the earlier entries as well.
        /// </summary>
        private List<PlaneCharacter> data = new List<PlaneCharacter>();

        protected override void Load(string cfgDataContent)
        {
            var cfgDict = (Dictionary<string, object>)Json.Deserialize(cfgDataContent);
            // Must run before the loop because every column lookup below indexes headLineIndex; a
            // required column missing from the header throws KeyNotFoundException.
            LoadHeadLine(cfgDict);
            foreach (var kv in cfgDict)
            {
                if (kv.Key != "headLine")
                {
                    string fullTypeId = kv.Key;
                    string typeId = GetTypeIdByFullTypeId(fullTypeId);
                    string[] infos = ((string)kv.Value).Split('|');
                    var planeChar = new PlaneCharacter();

                    // Columns read through the headLineIndex indexer must exist in the header;
                    // numeric ones go through Convert.ToInt32, so an empty cell throws
                    // FormatException.
                    planeChar.CharType = (PlaneCharType)Convert.ToInt32(infos[headLineIndex["type"]]);
                    planeChar.PlaneCharDispType = (PlaneCharDispType)Convert.ToInt32(infos[headLineIndex["dispType"]]);
                    planeChar.RequirePlaneNature = Convert.ToInt32(infos[headLineIndex["planeNature"]]);
                    planeChar.UseMode = (PlaneCharUseMode)Convert.ToInt32(infos[headLineIndex["useMode"]]);

                    var attK = infos[headLineIndex["attrType"]];
                    // Enum.Parse accepts either the enum member name or its numeric text and
                    // throws on anything else.
                    planeChar.PlaneAttrType = (PlaneAttrType)Enum.Parse(typeof(PlaneAttrType), infos[headLineIndex["attrType"]]);
                    // attrType2 is optional in two ways: the column may be absent from the header,
                    // or a row may be shorter than it or leave it empty. In either case
                    // PlaneAttrType_2 keeps its default value.
                    if (headLineIndex.ContainsKey("attrType2"))
                    {
                        int index = headLineIndex["attrType2"];
                        if (infos.Length > index && !string.IsNullOrEmpty(infos[index]))
                        {
                            planeChar.PlaneAttrType_2 = (PlaneAttrType)Enum.Parse(typeof(PlaneAttrType), infos[index]);
                        }
                    }
                    planeChar.CharTypeId = typeId;
                    planeChar.CharFullTypeId = fullTypeId;
                    planeChar.ConId = infos[headLineIndex["conId"]];
                    planeChar.CharQuality = (PlaneCharQuality)Enum.Parse(typeof(PlaneCharQuality), infos[headLineIndex["quality"]]);
                    // An empty time cell yields 0 instead of a parse error.
                    if (!string.IsNullOrEmpty(infos[headLineIndex["time"]]))
                    {
                        planeChar.Time = Convert.ToInt32(infos[headLineIndex["time"]]);
                    }
                    else
                    {
                        planeChar.Time = 0;
                    }

                    string att1K = infos[headLineIndex["attr1"]];
                    planeChar.CharValue01List = new List<float>();
                    planeChar.CharValue02List = new List<float>();
                    // attr1 is a comma list and must be filled: "1.5,2" gives [1.5, 2], while an
                    // empty cell yields one empty piece that Convert.ToDecimal rejects with
                    // FormatException.
                    var splits = att1K.Split(',');
                    for (int i = 0; i < splits.Length; i++)
                    {
                        // Going through decimal with the invariant culture, so '.' is always the
                        // decimal separator.
                        planeChar.CharValue01List.Add((float)Convert.ToDecimal(splits[i], CultureInfo.InvariantCulture));
                    }
                    // Unlike attr1, attr2 may be cut off the end of the row or left empty, which
                    // leaves CharValue02List empty rather than null.
                    int attr2Index = headLineIndex["attr2"];
                    if (infos.Length > attr2Index && !string.IsNullOrEmpty(infos[attr2Index]))
                    {
                        var splits2 = infos[attr2Index].Split(',');
                        for (int i = 0; i < splits2.Length; i++)
                        {
                            planeChar.CharValue02List.Add((float)Convert.ToDecimal(splits2[i], CultureInfo.InvariantCulture));
                        }
                    }
                    data.Add(planeChar);
                }
            }
            // Orders by RequirePlaneNature with 6 mapped to 0, so those rows sort first; natures
            // 3, 6, 2 come out as 6, 2, 3. List.Sort is unstable, so rows with equal keys need not
            // keep their JSON order, which matters because lookups return the first match.
            data.Sort((left, right) =>
            {
                int leftPlaneNature = left.RequirePlaneNature == 6 ? 0 : left.RequirePlaneNature;
                int rightPlaneNature = right.RequirePlaneNature == 6 ? 0 : right.RequirePlaneNature;
                return leftPlaneNature - rightPlaneNature;
            });
        }


        private void LoadHeadLine(Dictionary<string, object> dict)
        {
            // A missing headLine entry throws KeyNotFoundException, and a repeated column name
            // makes Add throw ArgumentException.
            string headLine = (string)dict["headLine"];
            string[] headLines = headLine.Split('|');
            headLineIndex = new Dictionary<string, int>();
            for (int i = 0; i < headLines.Length; i++)
            {
                headLineIndex.Add(headLines[i], i);
            }
        }

        public PlaneCharacter GetPlaneCharacterByFullTypeId(string fullTypeId)
        {
            // The length check only logs; the search below still runs with the given id.
            if (fullTypeId.Length != 9)
            {
                Debugger.LogError(" CharFullTypeId 错误,应该为九位 fullTypeId => " + fullTypeId);
            }
            // Linear scan. When ids repeat, the first one in sorted order wins; no match returns
            // null.
            List<PlaneCharacter> enumerable = data.Where(item => item.CharFullTypeId == fullTypeId).ToList();
            if (enumerable == null || enumerable.Count == 0)
            {
                return null;
            }
            PlaneCharacter planeCharacter = enumerable.First();
            return planeCharacter;
        }

        /// <summary>
        /// These accessors dereference the lookup result directly, so an unknown id raises
        /// NullReferenceException instead of returning a default.
        /// </summary>
        public PlaneAttrType GetPlaneAttrType(string fullTypeId)
        {
            return GetPlaneCharacterByFullTypeId(fullTypeId).PlaneAttrType;
        }

        public PlaneAttrType GetPlaneAttrType2(string fullTypeId)
        {
            return GetPlaneCharacterByFullTypeId(fullTypeId).PlaneAttrType_2;
        }

        public PlaneCharType GetPlaneCharType(string fullTypeId)
        {
            return GetPlaneCharacterByFullTypeId(fullTypeId)
                .CharType;
        }

        public PlaneCharQuality GetPlaneQuality(string fullTypeId)
        {
            return GetPlaneCharacterByFullTypeId(fullTypeId)
                .CharQuality;
        }

        public string GetTypeIdByFullTypeId(string fullTypeId)
        {
            // A seven-character id is already the type id; longer ids are cut to their first seven
            // characters, so "123456789" gives "1234567". Shorter input makes Substring throw
            // ArgumentOutOfRangeException.
            if (fullTypeId.Length == 7)
            {
                return fullTypeId;
            }
            return fullTypeId.Substring(0, 7);
        }

        public Dictionary<string, List<PlaneCharacter>> GetPlaneSubCharacters(string planeCode, PlaneCategory planeCat, List<String> excudeTypeIds)
        {
            // Three lookups in other tables: the qualities allowed for the category, the plane's
            // nature as an integer via Nature2Int (a nature outside its four keys throws
            // KeyNotFoundException), and a list of full ids from the spec table, which may be
            // null.
            List<PlaneCharQuality> canDissoveredPlaneCharQualifies = CfgDataCollection.GetPlaneCharacterMiscCfgData().GetPlaneCharQualities(planeCat);
            int planeNatureInt = Nature2Int[CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode).Nature];
            List<string> exclusiveCharIds = CfgDataCollection.GetPlaneSpecAttrCfgData().GetPlaneRandomExchars(planeCode);
            Dictionary<string, List<PlaneCharacter>> retDic = new Dictionary<string, List<PlaneCharacter>>();
            foreach (PlaneCharacter planeCharacter in data)
            {
                // Exclusion by type id is checked first, so it also removes characters that the
                // exclusive list would otherwise admit.
                if (excudeTypeIds.Contains(planeCharacter.CharTypeId))
                {
                    continue;
                }
                // A character is admitted if its nature matches or its requirement is 1, and its
                // quality is allowed for the category. It is also admitted, regardless of nature
                // and quality, if its full id is in the exclusive list.
                if ((planeCharacter.RequirePlaneNature == planeNatureInt || planeCharacter.RequirePlaneNature == 1) && canDissoveredPlaneCharQualifies.Contains(planeCharacter.CharQuality)
                    ||
                    (exclusiveCharIds != null && exclusiveCharIds.Contains(planeCharacter.CharFullTypeId)))
                {
                    // Groups by the 7-character type id, so several full ids sharing one type id
                    // end up in one list, in sorted order.
                    List<PlaneCharacter> retList = null;
                    if (retDic.ContainsKey(planeCharacter.CharTypeId))
                    {
                        retList = retDic[planeCharacter.CharTypeId];
                    }
                    else
                    {
                        retList = new List<PlaneCharacter>();
                        retDic.Add(planeCharacter.CharTypeId, retList);
                    }
                    retList.Add(planeCharacter);
                }
            }
            return retDic;
        }

        public PlaneCharacter GetPlaneExclusiveChar(string planeCode)
        {
            // Returns null when the id from the spec table has no entry in data.
            return GetPlaneCharacterByFullTypeId(GetPlaneExclusiveCharID(planeCode));
        }

        public string GetPlaneExclusiveCharID(string planeCode)
        {
            return CfgDataCollection.GetPlaneSpecAttrCfgData().GetPlaneExclusiveChar(planeCode);
        }

        /// <summary>
        /// Filled by the constructor with four natures; GetPlaneSubCharacters compares these values
        /// with RequirePlaneNature.
        /// </summary>
        Dictionary<PlaneNature, int> Nature2Int;

        public PlaneCharacterCfgData()
        {
            Nature2Int = new Dictionary<PlaneNature, int>();
            Nature2Int.Add(PlaneNature.FIGHTER, 2);
            Nature2Int.Add(PlaneNature.ATTACKER, 3);
            Nature2Int.Add(PlaneNature.BOMBER, 4);
            Nature2Int.Add(PlaneNature.COMMON, 5);
        }

        /// <summary>
        /// 判断插槽位置1 插槽位置2 是否满足开启条件
        /// </summary>
        /// <param name="slot">要判断的位置下标</param>
        /// <param name="techProgress">研究进度</param>
        /// <returns>插槽位置1 插槽位置2 是否满足开启条件</returns>
        public bool PlaneCharSlot0orSlot1CanActivate(string planeCode, int slot, float techProgress)
        {
            // Slot 0 always returns false. Slot 1 needs techProgress at or above the configured
            // threshold (with a threshold of 50, 49.9 fails and 50 passes). Any other slot returns
            // true.
            if (slot == 0)
            {
                return false;
            }
            else if (slot == 1)
            {
                var reqireProgress = CfgDataCollection.GetMiscCfgData().UnlockCharRequireTechProgressSloat1;
                if (techProgress < reqireProgress)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
