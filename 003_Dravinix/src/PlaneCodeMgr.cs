/*
 * Maps plane codes to display data read from a JSON config: names, prefab names, shadow textures,
 * hangar placement, scale, pod positions, missile and bomb prefabs, and boss plane codes. Load
 * clears most of the maps and fills them section by section through ParseFromDic, handling the
 * nested missile and bomb tables separately. Lookups generally try an egg code first, then the
 * plane code, and fall back to a "Default" entry, a fixed value or the input itself. Some lookups
 * first strip the code's last two characters with ProcessPlaneCode. Missile and bomb lookups chain
 * GetPlaneName into GetPlanePrefabName, so those tables are keyed by prefab name rather than by
 * plane code.
 */
using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;
using UnityEngine;

namespace Dravinix
{
    public class PlaneCodeMgr : TextCfgData
    {
        public override string ConfigFileName
        {
            get
            {
                return "planeCode";
            }
        }

        private Dictionary<string, string> planeNameDic = new Dictionary<string, string>();
        private Dictionary<string, string> eggPlaneNameDic = new Dictionary<string, string>();//彩蛋机信息
        private Dictionary<string, string> planePrefabDic = new Dictionary<string, string>();
        private Dictionary<string, string> eggPlanePrefabDict = new Dictionary<string, string>();//彩蛋机信息
        /// <summary>
        /// Plane prefab name to an inner map from missile name to missile prefab name.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> missilePrefabDic = new Dictionary<string, Dictionary<string, string>>();
        private Dictionary<string, Dictionary<string, string>> bombPrefabDic = new Dictionary<string, Dictionary<string, string>>();
        private Dictionary<string, string> planeShadowDic = new Dictionary<string, string>();
        /// <summary>
        /// Values are vector strings, turned into Vector3 by DataUtil.ParseVector3 at lookup time
        /// rather than at load time.
        /// </summary>
        private Dictionary<string, string> planeDisplayPositionDic_3DHangar = new Dictionary<string, string>();
        private Dictionary<string, string> planeDisplayRotationDic_3DHangar = new Dictionary<string, string>();
        private Dictionary<string, string> planeDisplayScaleDic = new Dictionary<string, string>();
        private Dictionary<string, string> planePodPositionDic = new Dictionary<string, string>();
        private Dictionary<string, string> planeMissileScaleDic = new Dictionary<string, string>();
        private Dictionary<string, string> bossPlaneDict = new Dictionary<string, string>();
        /// <summary>
        /// Public, and replaced as a whole during Load; it becomes null when the JSON value is not
        /// a list, a case that AIPlaneHideMissileInBattle handles.
        /// </summary>
        public List<string> AiPrefabMissileHideInBattle = new List<string>();

        protected override void Load(string txt)
        {
            // Only these maps are cleared. The others are written by key assignment, so a reload
            // overwrites matching keys and keeps any keys missing from the new text.
            this.planePrefabDic.Clear();
            this.missilePrefabDic.Clear();
            this.bombPrefabDic.Clear();
            this.planeShadowDic.Clear();
            this.planeNameDic.Clear();
            this.eggPlaneNameDic.Clear();//彩蛋机名称信息
            this.eggPlanePrefabDict.Clear();
            this.planeDisplayPositionDic_3DHangar.Clear();
            AiPrefabMissileHideInBattle.Clear();

            // If the text is not a JSON object, dict is null and the first ParseFromDic call
            // throws inside the try, where the exception is logged.
            Dictionary<string, object> dict = Json.Deserialize(txt) as Dictionary<string, object>;
            // An exception in any section is logged and ends the load at that point; sections
            // parsed before it keep their entries.
            try
            {
                ParseFromDic(dict, "planePrefab", this.planePrefabDic);
                ParseFromDic(dict, "eggPlanePrefab", this.eggPlanePrefabDict);
                ParseFromDic(dict, "planeShadow", this.planeShadowDic);
                ParseFromDic(dict, "planeName", this.planeNameDic);
                ParseFromDic(dict, "eggPlaneName", this.eggPlaneNameDic);//<---获取彩蛋数据
                ParseFromDic(dict, "planeDisplayPosition_3D", this.planeDisplayPositionDic_3DHangar);
                ParseFromDic(dict, "planeDisplayRotation_3D", this.planeDisplayRotationDic_3DHangar);
                ParseFromDic(dict, "planeDisplayScale", this.planeDisplayScaleDic);
                ParseFromDic(dict, "planePodPosition", this.planePodPositionDic);
                ParseFromDic(dict, "planeMissileScale", this.planeMissileScaleDic);
                ParseFromDic(dict, "planeTexture", this.planeMissileScaleDic);
                ParseFromDic(dict, "BossPlaneNames", this.bossPlaneDict);
                object v;
                if (dict.TryGetValue("aiPrefabMissileHideInBattle", out v))
                {
                    // Replaces the list object. A non-list value leaves it null, and a non-string
                    // element makes the cast throw.
                    AiPrefabMissileHideInBattle = (v as List<object>)?.ConvertAll(o => (string)o);
                }
                // A missing or non-object missile or bomb section is skipped without logging,
                // unlike the ParseFromDic sections, which log a missing key.
                if (dict.TryGetValue("missilePrefab", out v) && v is Dictionary<string, object>)
                {
                    this.ParseMissilePrefab((Dictionary<string, object>)v);
                }
                if (dict.TryGetValue("bombPrefab", out v) && v is Dictionary<string, object>)
                {
                    this.ParseBombPrefab((Dictionary<string, object>)v);
                }

            }
            //捕获异常。打印
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }
        }

        static string ProcessPlaneCode(string planeCode)
        {
            // Codes matching the pooled plane-code pattern lose their last two characters, and
            // other codes pass through unchanged; the shadow and prefab lookups use this trimmed
            // code.
            if (global::RegexPools.planeCodeRegex.IsMatch(planeCode))
            {
                return planeCode.Substring(0, planeCode.Length - 2);
            }
            else
            {
                return planeCode;
            }
        }

        private void ParseMissilePrefab(Dictionary<string, object> dict)
        {
            foreach (KeyValuePair<string, object> item in dict)
            {
                // Entries whose value is not an object are skipped, and an existing inner map for
                // the same prefab is replaced, not merged.
                if (item.Value is Dictionary<string, object>)
                {
                    Dictionary<string, object> missileNames = (Dictionary<string, object>)(item.Value);
                    Dictionary<string, string> missilePrefabNameDic = new Dictionary<string, string>();
                    foreach (KeyValuePair<string, object> missileItem in missileNames)
                    {
                        missilePrefabNameDic[missileItem.Key] = missileItem.Value.ToString();
                    }
                    this.missilePrefabDic[item.Key] = missilePrefabNameDic;
                }
            }
        }

        private void ParseBombPrefab(Dictionary<string, object> dict)
        {
            foreach (KeyValuePair<string, object> item in dict)
            {
                if (item.Value is Dictionary<string, object>)
                {
                    Dictionary<string, object> missileNames = (Dictionary<string, object>)(item.Value);
                    Dictionary<string, string> bombPrefabNameDic = new Dictionary<string, string>();
                    foreach (KeyValuePair<string, object> missileItem in missileNames)
                    {
                        bombPrefabNameDic[missileItem.Key] = missileItem.Value.ToString();
                    }
                    this.bombPrefabDic[item.Key] = bombPrefabNameDic;
                }
            }
        }

        /// <summary>
        /// Copies one flat section into destDic as strings. A missing section only logs and leaves
        /// destDic as it was; a section that is not an object gives a null d, the loop then throws,
        /// and Load catches the exception.
        /// </summary>
        private void ParseFromDic(Dictionary<string, object> srcDic, string key, Dictionary<string, string> destDic)
        {
            if (!srcDic.ContainsKey(key))
            {
                Debug.LogError(key + " 数据不存在");
                return;
            }
            Dictionary<string, object> d = srcDic[key] as Dictionary<string, object>;
            foreach (KeyValuePair<string, object> item in d)
            {
                // Values are stored through ToString, so JSON numbers are kept as their text form.
                destDic[item.Key] = item.Value.ToString();
            }
        }

        public string GetPlaneName(string planeCode, string eggPlaneCode = "")
        {
            // An egg code with a name entry wins. Otherwise the plane code's name is used, and a
            // code with no name entry is returned as is. No trimming happens here, unlike the
            // prefab lookup.
            string retStr = "";

            //---------优先获取彩蛋数据-------------
            if (string.IsNullOrEmpty(eggPlaneCode) == false)
            {
                if (this.eggPlaneNameDic.TryGetValue(eggPlaneCode, out retStr))
                {
                    return retStr;
                }
            }

            string originalStr = planeCode;
            if (this.planeNameDic.TryGetValue(planeCode, out retStr))
            {
                return retStr;
            }

            return originalStr;
        }

        public string GetEggPlaneName(string eggPlaneCode)
        {
            string retStr = "";
            if (string.IsNullOrEmpty(eggPlaneCode) == false)
            {
                // TryGetValue sets retStr to null on a miss, so an unknown egg code returns null
                // while an empty egg code returns "".
                this.eggPlaneNameDic.TryGetValue(eggPlaneCode, out retStr);
                return retStr;
            }
            return retStr;
        }

        public List<string> GetPlaneNameList(List<string> planeCodeList)
        {
            List<string> list = new List<string>();
            foreach (string s in planeCodeList)
            {
                list.Add(this.GetPlaneName(s));
            }
            return list;
        }

        public string GetPlaneShadowTexture(string planeCode)
        {
            planeCode = ProcessPlaneCode(planeCode);
            string val = planeCode;
            string str;
            // Looks up the trimmed code and falls back to that trimmed code when no shadow entry
            // exists.
            if (this.planeShadowDic.TryGetValue(planeCode, out str))
            {
                val = str;
            }
            return val;
        }

        public Vector3 GetPlaneDisplayPosition_3DHangar(string planeCode, string eggPlaneCode)
        {
            Vector3 pos = Vector3.zero;
            string posStr;
            // When an egg code is given, it replaces the plane code as the key. If the egg code
            // has no entry, the plane code is not tried; the lookup goes to "Default" and then to
            // the zero vector.
            if (this.planeDisplayPositionDic_3DHangar.TryGetValue(string.IsNullOrEmpty(eggPlaneCode) ? planeCode : eggPlaneCode, out posStr))
            {
                pos = DataUtil.ParseVector3(posStr);
            }
            else
            {
                if (this.planeDisplayPositionDic_3DHangar.TryGetValue("Default", out posStr))
                {
                    pos = DataUtil.ParseVector3(posStr);
                }
            }
            return pos;
        }

        public Vector3 GetGetPlaneDisplayRotation_3DHangar(string planeCode)
        {
            Vector3 rotation = Vector3.zero;
            string posStr;
            // Rotation is keyed by the plane code only, with the same "Default" and zero fallbacks
            // as position.
            if (this.planeDisplayRotationDic_3DHangar.TryGetValue(planeCode, out posStr))
            {
                rotation = DataUtil.ParseVector3(posStr);
            }
            else
            {
                if (this.planeDisplayRotationDic_3DHangar.TryGetValue("Default", out posStr))
                {
                    rotation = DataUtil.ParseVector3(posStr);
                }
            }
            return rotation;
        }

        public float GetPlaneDisplayScale(string planeCode)
        {
            float colourOffset = 0.0f;
            // A code matching the pattern is adjusted by its last letter, with each step past 'A'
            // adding 0.02, so a final 'C' adds 0.04 to the base scale of the trimmed code. With a
            // stored "1.2" the result is 1.24; with no entry the base is 1.0.
            if (global::RegexPools.planeCodeRegex.IsMatch(planeCode))
            {
                colourOffset = (planeCode[planeCode.Length - 1] - 'A') * (0.02f);
                planeCode = planeCode.Substring(0, planeCode.Length - 2);
            }

            float result = 1.0f;
            string str;
            if (this.planeDisplayScaleDic.TryGetValue(planeCode, out str))
            {
                // Invariant culture makes '.' parse as the decimal point whatever the device
                // locale is.
                result = float.Parse(str, System.Globalization.CultureInfo.InvariantCulture);
            }
            return result + colourOffset;
        }

        public Vector3 GetPlanePodPosition(string podName)
        {
            // Pods without an entry sit at the origin.
            Vector3 pos = new Vector3(0, 0, 0);
            string posStr;
            if (this.planePodPositionDic.TryGetValue(podName, out posStr))
            {
                pos = DataUtil.ParseVector3(posStr);
            }
            return pos;
        }

        public Vector3 GetPlaneMissileScale(string missileName)
        {
            // Missiles without an entry keep unit scale.
            Vector3 scale = new Vector3(1, 1, 1);
            string scaleStr;
            if (this.planeMissileScaleDic.TryGetValue(missileName, out scaleStr))
            {
                scale = DataUtil.ParseVector3(scaleStr);
            }
            return scale;
        }

        /// <summary>
        /// 根据飞机代号获得预制名称
        /// </summary>
        /// <param name="_planeName"></param>
        /// <param name="eggPlaneCode"></param>
        public string GetPlanePrefabName(string _planeName, string eggPlaneCode = "")
        {
            string retStr = "";

            //---------优先获取彩蛋数据-------------
            if (string.IsNullOrEmpty(eggPlaneCode) == false)
            {
                if (this.eggPlanePrefabDict.TryGetValue(eggPlaneCode, out retStr))
                {
                    return retStr;
                }
            }

            // Trimming happens after the egg check, so egg codes are looked up untrimmed; a name
            // with no prefab entry is returned in its trimmed form.
            _planeName = ProcessPlaneCode(_planeName);

            string originalStr = _planeName;
            if (this.planePrefabDic.TryGetValue(_planeName, out retStr))
            {
                originalStr = retStr;
            }
            return originalStr;
        }

        /// <summary>
        /// 将彩蛋机类型转换为原始飞机类型
        /// </summary>
        /// <param name="planeCode"></param>
        /// <param name="eggPlaneCode">彩蛋机信息</param>
        public static string GetRealPlaneCode(string planeCode, out string eggPlaneCode)
        {
            // A code with an egg attribute entry comes back as its suit plane code, and the input
            // is passed out as eggPlaneCode. Any other code comes back unchanged with eggPlaneCode
            // set to "".
            eggPlaneCode = "";
            var cfgInfo = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneAttrAdd(planeCode);
            if (cfgInfo != null)
            {
                eggPlaneCode = planeCode;//将彩蛋机编码赋值出去
                return cfgInfo.SuitPlaneCode;//如果是彩蛋机，则返回原始机体编码
            }
            return planeCode;//返回原始机体编码
        }

        //根据飞机预制名称
        public string GetMissilePrefabNameWithPlanePrefabName(string planePrefabName, string missileName)
        {
            string prefabName = missileName;
            Dictionary<string, string> missileNames;
            string missilePrefabName;
            // Falls back to the missile name itself when either level of the lookup misses.
            if (this.missilePrefabDic.TryGetValue(planePrefabName, out missileNames))
            {
                if (missileNames.TryGetValue(missileName, out missilePrefabName))
                {
                    prefabName = missilePrefabName;
                }
            }
            return prefabName;
        }

        public string GetMissilePrefabNameWithPlaneCode(string planeCode, string eggPlaneCode, string missileName)
        {
            // The plane code becomes a display name, the display name becomes a prefab name (egg
            // entries take priority at both steps), and the prefab name keys the missile table.
            string planeName = GetPlaneName(planeCode, eggPlaneCode);
            var planePrefabName = GetPlanePrefabName(planeName, eggPlaneCode);
            return GetMissilePrefabNameWithPlanePrefabName(planePrefabName, missileName);
        }

        //根据炸弹预制名称
        public string GetBombPrefabNameWithPlaneCode(string planeCode, string eggPlaneCode, string bombName)
        {
            string planeName = GetPlaneName(planeCode, eggPlaneCode);
            var planePrefabName = GetPlanePrefabName(planeName, eggPlaneCode);
            Dictionary<string, string> bombNames;
            string bombPrefabName;
            // The bomb table is tried first. On a miss, the missile table is tried with the bomb
            // name, and if that also misses, the bomb name itself is returned.
            if (this.bombPrefabDic.TryGetValue(planePrefabName, out bombNames) && bombNames.TryGetValue(bombName, out bombPrefabName))
            {
                return bombPrefabName;
            }
            return GetMissilePrefabNameWithPlanePrefabName(planePrefabName, bombName);
        }

        public string GetPlaneTexture(string planeCode)
        {
            return planeCode;
        }

        public string GetPlaneBlueprintTexture(string planeCode)
        {
            // Blueprint textures use the plane code with a fixed prefix added.
            return "RW_BP_" + planeCode;
        }


        //获取boss机编码
        public string GetBossPlaneName(string bossName)
        {
            string realPlaneCode;
            // Boss names with an entry map to a plane code; other names go through GetPlaneName,
            // which returns the name itself when unmapped.
            if (bossPlaneDict.TryGetValue(bossName, out realPlaneCode))
            {
                return realPlaneCode;
            }
            return GetPlaneName(bossName);
        }

        public bool AIPlaneHideMissileInBattle(string planePrefabName)
        {
            // The null check covers the case where Load found a non-list
            // aiPrefabMissileHideInBattle value.
            if (AiPrefabMissileHideInBattle == null || AiPrefabMissileHideInBattle.Count == 0)
            {
                return false;
            }
            return AiPrefabMissileHideInBattle.Contains(planePrefabName);
        }
    }
}
