/*
 * Keeps per-plane technology levels parsed from JSON and answers questions about them using the
 * tech config: the level of a slot, whether every slot is maxed, overall progress, whether a slot
 * is unlocked, and whether any unlocked slot can be afforded now. Load rebuilds _dataDic, and
 * every query reads it through GetTechLevel, which treats anything absent as level 0. Every loop
 * numbers slots from 1 to TotalTechNum. UpgradeTechnology sends the upgrade to the server, using a
 * tutorial endpoint until the first-plane intro stage is complete. On success it runs
 * HandleUpgradeTechnology and then the caller's callback.
 */
using System.Collections.Generic;
using Dravinix.MiniJSON;
using VelviVo;
using Cysharp.Threading.Tasks;

namespace Dravinix
{
    public class TechProfile : JsonProfile, IProfile
    {
        /// <summary>
        /// Maps plane code to a map of slot number to level. Only Load fills it, and a missing
        /// plane or a missing slot reads as level 0.
        /// </summary>
        Dictionary<string, Dictionary<int, int>> _dataDic = new Dictionary<string, Dictionary<int, int>>();

        protected override void Load(string json)
        {
            // Clearing first means a plane absent from the new JSON disappears instead of keeping
            // its old levels.
            _dataDic.Clear();
            // The expected shape is an object keyed by plane code whose values map slot-number
            // strings to levels, e.g. {P1: {1: 3, 2: 0}}.
            var allData = Json.Deserialize(json) as Dictionary<string, object>;

            if (allData != null)
            {
                foreach (var plane in allData)
                {
                    // A plane whose value is not an object still gets an empty map, so it is
                    // present with every slot at level 0.
                    var techDic = new Dictionary<int, int>();
                    var techData = plane.Value as Dictionary<string, object>;

                    if (techData != null)
                    {
                        foreach (var tech in techData)
                        {
                            // Both the key and the value are parsed from text. Non-numeric content
                            // makes int.Parse throw and ends the load partway, after the clear.
                            techDic[int.Parse(tech.Key)] = int.Parse(tech.Value.ToString());
                        }
                    }

                    _dataDic[plane.Key] = techDic;
                }
            }
        }

        /// <summary>
        /// Returns the stored map itself, so a caller that edits it changes the profile. An unknown
        /// plane gets a fresh empty map that is not stored.
        /// </summary>
        public Dictionary<int, int> GetTechRecordDic(string planeCode)
        {
            Dictionary<int, int> recrodDic;

            if (!_dataDic.TryGetValue(planeCode, out recrodDic))
            {
                recrodDic = new Dictionary<int, int>();
            }

            return recrodDic;
        }

        /// <summary>
        /// A null or empty plane code, an unknown plane and an unknown slot all give 0. TryGetValue
        /// already writes 0 on a miss, so the reset below only restates that.
        /// </summary>
        public int GetTechLevel(string planeCode, int techPos)
        {
            int level = 0;

            if (!string.IsNullOrEmpty(planeCode))
            {
                Dictionary<int, int> dict = null;

                if (_dataDic.TryGetValue(planeCode, out dict))
                {
                    if (!dict.TryGetValue(techPos, out level))
                    {
                        level = 0;
                    }
                }
            }

            return level;
        }

        public void UpgradeTechnology(string planeCode, int techPos, System.Action onSuccess = null)
        {
            if (!ProfileMgr.TutorialProfile.IsComplete(TutorialStage.FIRST_PLANE_INTRO))
            {
                // This flag is set for 3 (passed as 3f) before the tutorial request goes out.
                KVRepLite.SetKeyValue("BlockUpgradeTechRequest", true, 3f);

                Client.BlockedRequest("PlaneLogic:UpgradeTechInTutorial", planeCode, techPos).OnRequestCompleted(t =>
                {
                    if (t.Success)
                    {
                        // No earlier slot-0 state is passed here. HandleUpgradeTechnology
                        // therefore treats slot 0 as newly activated whenever it is active after
                        // the upgrade.
                        HandleUpgradeTechnology(planeCode);

                        onSuccess?.Invoke();
                    }
                });
            }
            else
            {
                // The slot-0 state is captured before the request. On success,
                // HandleUpgradeTechnology can then tell whether this upgrade is what activated it.
                var isFirst = ProfileMgr.PlaneCharacterProfile.IsSloatActive(planeCode, 0);
                Client.BlockedRequest("PlaneLogic:UpgradeTech", planeCode, techPos).OnRequestCompleted(t =>
                {
                    if (t.Success)
                    {
                        HandleUpgradeTechnology(planeCode, isFirst);

                        onSuccess?.Invoke();
                    }
                });
            }
        }

        /// <summary>
        /// Shows PopPage_PlaneCharUnlocked only when the tech-upgrade page is open, slot 0 was not
        /// active before and is active now. In every other case it reports a player-upgrade event
        /// to GameWatchdog instead.
        /// </summary>
        public void HandleUpgradeTechnology(string planeCode, bool charSloat0Actived = false)
        {
            var techUpgradePage = PageMgr.GetExistedPage("PopPage_TechUpgrade") as PopPage_TechUpgrade;
            if (techUpgradePage != null && !charSloat0Actived && ProfileMgr.PlaneCharacterProfile.IsSloatActive(planeCode, 0))
            {
                PageMgr.ShowPopPage("PopPage_PlaneCharUnlocked", PageParam.Hash("PlaneCode", planeCode));
            }
            else
            {
                GameWatchdog.SeekEvent_PlayerUpgrade();
            }
        }

        /// <summary>
        /// Maps each slot from 1 to TotalTechNum to its maximum level, which is the set of levels a
        /// fully upgraded plane would have. It reads only config, not _dataDic.
        /// </summary>
        public Dictionary<int, int> GetFullTech()
        {
            var specialTech = new Dictionary<int, int>();

            var cfg = CfgDataCollection.GetTechCfgData();
            int total = cfg.TotalTechNum;
            for (int i = 1; i <= total; i++)
            {
                int maxLvl = cfg.GetTechMaxLev(i);
                specialTech[i] = maxLvl;
            }

            return specialTech;
        }

        /// <summary>
        /// True when no slot is below its max, and it stops at the first slot that falls short.
        /// With TotalTechNum 0 the loop never runs and the result is true.
        /// </summary>
        public bool IsFullTech(string planeCode)
        {
            bool fullTech = true;

            var cfg = CfgDataCollection.GetTechCfgData();
            int total = cfg.TotalTechNum;
            for (int i = 1; i <= total; i++)
            {
                var lvl = GetTechLevel(planeCode, i);
                var maxLev = cfg.GetTechMaxLev(i);
                if (lvl < maxLev)
                {
                    fullTech = false;
                    break;
                }
            }

            return fullTech;
        }

        /// <summary>
        /// Divides the sum of levels by the sum of max levels, with each level clamped to its
        /// slot's max. Example: maxes 5 and 5 with levels 5 and 2 give 7/10 = 0.7. A total max of 0
        /// gives 0.
        /// </summary>
        public float CaclTechProgress(string planeCode)
        {
            float progress;
            var cfg = CfgDataCollection.GetTechCfgData();
            int total = cfg.TotalTechNum;
            int maxSum = 0;
            int lvlSum = 0;
            for (int i = 1; i <= total; i++)
            {
                int maxLev = cfg.GetTechMaxLev(i);
                int lvl = GetTechLevel(planeCode, i);
                if (lvl > maxLev)
                    lvl = maxLev;
                maxSum += maxLev;
                lvlSum += lvl;
            }

            if (maxSum != 0)
            {
                progress = (float)lvlSum / (float)maxSum;
            }
            else
            {
                progress = 0;
            }

            if (progress > 1)
            {
                progress = 1;
                UnityEngine.Debug.LogError("Some thing wrong!!!");
            }

            return progress;
        }
        /// <summary>
        /// True as soon as one open, not yet maxed slot has the price of its next level covered by
        /// ResHelper.IsResEnough (called with false). The price is looked up by plane code, slot
        /// and next level.
        /// </summary>
        public bool HasTechToUpgradeDirect(string planeCode)
        {
            bool isHasTech = false;
            var cfg = CfgDataCollection.GetTechCfgData();
            int total = cfg.TotalTechNum;
            for (int i = 1; i <= total; i++)
            {
                if (IsTechPosOpen(planeCode, i))
                {
                    var curLvl = GetTechLevel(planeCode, i);
                    var maxLev = cfg.GetTechMaxLev(i);
                    if (curLvl < maxLev)
                    {
                        var nextLvl = curLvl + 1;
                        if (ResHelper.IsResEnough(CfgDataCollection.GetTechCfgData().GetTechPrice(planeCode, i, nextLvl).costList, false))
                        {
                            isHasTech = true;
                            break;
                        }
                    }
                }
            }
            return isHasTech;
        }
        /// <summary>
        /// A slot with a level above 0 is open. Otherwise it opens if its GetPrePos list contains
        /// the slot itself, or if any listed prerequisite slot is at its max level. One satisfied
        /// entry is enough, and an empty list leaves the slot closed.
        /// </summary>
        public bool IsTechPosOpen(string planeCode, int techPos)
        {
            bool isOpen = false;
            var selfLvl = GetTechLevel(planeCode, techPos);
            if (selfLvl > 0)
            {
                isOpen = true;
            }
            else
            {
                var prepos = CfgDataCollection.GetTechCfgData().GetPrePos(techPos);
                foreach (var eachpreTech in prepos)
                {
                    if (eachpreTech == techPos)
                    {
                        isOpen = true;
                    }
                    else
                    {
                        var preLvl = CfgDataCollection.GetTechCfgData().GetTechMaxLev(eachpreTech);
                        if (GetTechLevel(planeCode, eachpreTech) >= preLvl)
                        {
                            isOpen = true;
                        }
                    }
                    if (isOpen)
                    {
                        break;
                    }
                }
            }

            return isOpen;
        }
        public string GetMaxTechPlane()
        {
            // Starting from the current plane means it wins ties and is returned when no owned
            // plane has strictly higher progress. It need not be in the owned list.
            string maxPlane = Han.Inst.CurrentPlaneCode;
            float maxProgress = CaclTechProgress(maxPlane);
            List<string> allOwnedPlanes = ProfileMgr.PlaneProfile.GetAllOwnedPlanes();
            for (int i = 0; i < allOwnedPlanes.Count; i++)
            {
                float progress = CaclTechProgress(allOwnedPlanes[i]);
                if (progress > maxProgress)
                {
                    maxProgress = progress;
                    maxPlane = allOwnedPlanes[i];
                }
            }

            return maxPlane;
        }
    }
}
