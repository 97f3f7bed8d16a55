/*
 * Keeps each plane's level, read from a JSON object that maps a plane code to a number, and
 * answers level and upgrade questions with config caps and owned blueprint counts. Each level
 * query starts from GetPlaneLevel, which clamps the stored value into the range from 1 to the
 * plane's max level. The upgrade checks compare owned blueprints with the per-level cost from
 * config, and UpgradePlane only sends the server request.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class PlaneLevelProfile : JsonProfile, IProfile
    {
        private Dictionary<string, int> _levelDic = new Dictionary<string, int>();

        protected override void Load(string json)
        {
            _levelDic.Clear();
            try
            {
                var dict = Json.Deserialize(json) as Dictionary<string, object>;
                if (dict != null)
                {
                    foreach (var kvp in dict)
                    {
                        // Each value is read through ToString and int.Parse; the first failure is
                        // logged and the catch ends the load, so entries read before it stay and
                        // later entries are lost.
                        _levelDic[kvp.Key] = int.Parse(kvp.Value.ToString());
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
        }

        public int GetPlaneLevel(string planeCode)
        {
            int lv;
            _levelDic.TryGetValue(planeCode, out lv);
            int maxLv = CfgDataCollection.GetPlaneUpgradeCfgData().GetPlaneMaxLevel(planeCode);
            // A plane with no stored entry reads 0 and is clamped up to 1.
            lv = Mathf.Clamp(lv, 1, maxLv);
            return lv;
        }

        public int GetDisplayPlaneLevel(string planeCode)
        {
            int lv = GetPlaneLevel(planeCode);
            if (CfgDataCollection.GetSeasonManualCfgData().IsSeasonThemePlane(planeCode))
            {
                // Season theme planes get a config bonus on top of the real level, and the result
                // is then capped by the category maximum; for example, level 5 with a bonus of 3
                // and a category max of 7 gives 7.
                lv += CfgDataCollection.GetMiscCfgData().SznManPlnAddLv;
            }

            var planeCategory = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(planeCode);
            var ml = CfgDataCollection.GetPlaneUpgradeCfgData().GetPlaneMaxLevelByPlaneCategory(planeCategory);
            return Mathf.Min(lv, ml);
        }

        public int GetPlaneInitLevel(string planeCode)
        {
            if (CfgDataCollection.GetSeasonManualCfgData().IsSeasonThemePlane(planeCode))
                return 1 + CfgDataCollection.GetMiscCfgData().SznManPlnAddLv;
            return 1;
        }

        public int GetPlaneUpgradeToLevelWithOwnedBp(string planeCode)
        {
            int currentLevel = GetPlaneLevel(planeCode);
            var ownBlueprint = ProfileMgr.BlueprintProfile.GetOwnBlueprint(planeCode);
            if (ownBlueprint <= 0)
            {
                return currentLevel;
            }

            int upgradeLevel = currentLevel;
            int maxLevel = CfgDataCollection.GetPlaneUpgradeCfgData().GetPlaneMaxLevel(planeCode);
            // The loop spends blueprints level by level; for example, at level 2 with 25 owned and
            // a cost of 10 per level, it reaches 3 (15 left), then 4 (5 left), and stops because 5
            // is less than 10, giving 4.
            for (; currentLevel < maxLevel; currentLevel++)
            {
                int bp = CfgDataCollection.GetPlaneUpgradeCfgData().GetUpgradeBlueprint(planeCode, currentLevel);
                if (ownBlueprint < bp)
                {
                    break;
                }

                upgradeLevel = currentLevel + 1;

                ownBlueprint -= bp;
                // Hitting zero stops the loop even when the next level would cost nothing.
                if (ownBlueprint <= 0)
                {
                    break;
                }
            }

            return upgradeLevel;
        }

        public float GetUpgradeBlueprintProgress(string planeCode)
        {
            int currentLevel = GetPlaneLevel(planeCode);
            var ownBlueprint = ProfileMgr.BlueprintProfile.GetOwnBlueprint(planeCode);
            int needBlueprint =
                CfgDataCollection.GetPlaneUpgradeCfgData().GetUpgradeBlueprint(planeCode, currentLevel);
            float progress = 0;
            // A cost of 0 leaves the progress at 0; otherwise, for example, 30 owned against 40
            // needed gives 0.75, and the value is clamped to at most 1.
            if (needBlueprint != 0)
            {
                progress = (float)ownBlueprint / needBlueprint;
            }

            progress = Mathf.Clamp(progress, 0, 1);
            return progress;
        }

        public UniTask<JsonRPCResult> UpgradePlane(string planeCode, string resId)
        {
            return Client.BlockedRequest("PlaneLogic:UpgradePlaneLevel", planeCode, resId);
        }

        public bool IsLevelFull(string planeCode)
        {
            int lv = GetPlaneLevel(planeCode);
            int maxLV = CfgDataCollection.GetPlaneUpgradeCfgData().GetPlaneMaxLevel(planeCode);
            return lv >= maxLV;
        }

        /// <summary>
        /// 获取可以升级的战机的数量
        /// </summary>
        /// <returns></returns>
        public int GetCanUpgradePlaneNum()
        {
            int count = 0;
            IList<PlaneEtcInfo> info = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfoList();
            for (int i = 0; i < info.Count; i++)
            {
                if (info[i].IsOpen)
                {
                    string typeId = info[i].ID;
                    if (ProfileMgr.PlaneProfile.IsPlaneUsable(typeId, true))
                    {
                        var planeLV = GetPlaneLevel(typeId);
                        var planeMaxLV =
                            CfgDataCollection.GetPlaneUpgradeCfgData().GetPlaneMaxLevelByPlaneCategory(info[i].Category);
                        if (planeLV < planeMaxLV)
                        {
                            var blueprint = ProfileMgr.BlueprintProfile.GetOwnBlueprint(typeId);
                            var blueprintNeed = CfgDataCollection.GetPlaneUpgradeCfgData()
                                .GetUpgradeBlueprint(typeId, planeLV);
                            // A plane is counted when the owned blueprints cover the cost of the
                            // next level only.
                            if (blueprint >= blueprintNeed)
                            {
                                count++;
                            }
                        }
                    }
                }
            }

            return count;
        }
        
    }
}
