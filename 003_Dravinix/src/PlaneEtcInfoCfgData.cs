/*
 * Holds the plane table loaded from the planeEtcInfo JSON text and answers questions about planes:
 * lookup by code, unlock state, purchase pricing, push lists and random picks. Load fills
 * DataList, sorted by Ord, and PlaneIDs, and remembers the first loaded row as the basic plane;
 * every query scans DataList, so Load must run first. Player state is never stored here: callers
 * pass level, medal count and callbacks for ownership, sales and boss kills. IsPlaneUnlockedByInfo
 * is the shared unlock test that the purchase, list and push-list methods all build on. Two other
 * configs, reached through CfgDataCollection, further filter the push lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class PlaneEtcInfoCfgData : TextCfgData
    {
        #region Fields
        /// <summary>
        /// Fixed default plane code per category, read by IsBasicPlane and
        /// GetBasicPlaneByPlaneCategory; basicPlaneInfo comes from the loaded data instead.
        /// </summary>
        private static readonly Dictionary<PlaneCategory, string> BasicPlanes = new Dictionary<PlaneCategory, string>()
        {
            {PlaneCategory.FIGHTER,"C01"},
            {PlaneCategory.HEAVY,"B01"},
            {PlaneCategory.ATTACKER ,"A01"},
            {PlaneCategory.STEALTH ,"S01"},
        };

        /// <summary>
        /// First row read by Load, captured before sorting, so it follows the JSON enumeration
        /// order rather than Ord; it also pads the random pick in GetPlaneEtcInfoList.
        /// </summary>
        private PlaneEtcInfo basicPlaneInfo;
        /// <summary>
        /// Plane codes in load order; this array is not re-sorted with DataList, so index i here
        /// need not match DataList[i].
        /// </summary>
        private string[] _planeIDs;
        #endregion Fields

        #region Properties

        public PlaneEtcInfo[] DataList { get; private set; }

        public string[] PlaneIDs
        {
            get
            {
                return _planeIDs;
            }
        }

        #endregion Properties

        #region Methods
        /// <summary>
        /// True only when the category has a fixed code and that code equals plane, e.g. (FIGHTER,
        /// "C01") is true and (FIGHTER, "B01") is false.
        /// </summary>
        public static bool IsBasicPlane(PlaneCategory planeCategory, string plane)
        {
            return BasicPlanes.ContainsKey(planeCategory) && BasicPlanes[planeCategory] == plane;
        }

        #region 基础

        public override string ConfigFileName { get { return "planeEtcInfo"; } }
        protected override void Load(string txt)
        {
            // The top-level object holds one "id" entry whose value is the '|'-separated column
            // header, plus one entry per plane whose value is that plane's row text.
            Dictionary<string, object> dataDic = Json.Deserialize(txt) as Dictionary<string, object>;
            basicPlaneInfo = null;
            // Sized Count - 1 because the "id" entry is not a plane, e.g. 31 entries give 30
            // planes.
            _planeIDs = CfgDataUtils.NewArrayIfNullOrLengthNotEqual(_planeIDs, dataDic.Count - 1);

            DataList = CfgDataUtils.NewArrayIfNullOrLengthNotEqual(DataList, dataDic.Count - 1);
            int index = 0;
            string[] keys = null;
            foreach (KeyValuePair<string, object> ele in dataDic)
            {
                if (ele.Key == "id")
                {
                    // Rows rely on this header having been read earlier in the enumeration, since
                    // each PlaneEtcInfo is built from its row text together with these keys.
                    keys = ele.Value.ToString().Split('|');
                    continue;
                }

                PlaneEtcInfo cfgData = new PlaneEtcInfo(ele.Value.ToString(), keys);
                DataList[index] = cfgData;
                _planeIDs[index] = cfgData.ID;
                index++;
                if (basicPlaneInfo == null)
                {
                    basicPlaneInfo = cfgData;
                }
            }

            // Orders DataList by ascending Ord, and every list built by scanning DataList then
            // follows this order.
            Array.Sort(DataList, (x, y) =>
            {
                return x.Ord - y.Ord;
            });

        }
        #endregion 基础


        #region 功能

        /// <summary>
        /// Returns the code of the first loaded row, not the per-category default from BasicPlanes.
        /// </summary>
        public string GetBasicPlane()
        {
            return basicPlaneInfo.ID;
        }

        /// <summary>
        /// Categories missing from BasicPlanes fall back to the fighter code, e.g. MAIL returns
        /// "C01".
        /// </summary>
        public string GetBasicPlaneByPlaneCategory(PlaneCategory cat)
        {
            string planeCode;
            if (!BasicPlanes.TryGetValue(cat, out planeCode))
            {
                planeCode = BasicPlanes[PlaneCategory.FIGHTER];
            }
            return planeCode;
        }

        /// <summary>
        /// Linear scan that returns the first row whose ID matches; null, empty or unknown codes
        /// yield null. Most lookups in this class go through here.
        /// </summary>
        public PlaneEtcInfo GetPlaneEtcInfo(string planeCode)
        {
            if (string.IsNullOrEmpty(planeCode))
            {
                return null;
            }

            PlaneEtcInfo target = null;
            for (int i = 0, iMax = DataList.Length; i < iMax; i++)
            {
                PlaneEtcInfo elem = DataList[i];
                if (elem == null)
                {
                    continue;
                }

                if (elem.ID == planeCode)
                {
                    target = elem;
                    break;
                }
            }
            return target;
        }

        /// <summary>
        /// Unknown codes are treated as PASSIVE.
        /// </summary>
        public PlaneNature GetPlaneNature(string planeCode)
        {
            PlaneEtcInfo info = GetPlaneEtcInfo(planeCode);
            if (info == null)
            {
                return PlaneNature.PASSIVE;
            }

            return info.Nature;
        }

        /// <summary>
        /// Unknown codes give the cast value -1 rather than throwing.
        /// </summary>
        public PlaneCategory GetPlaneCategory(string planeCode)
        {
            PlaneEtcInfo info = GetPlaneEtcInfo(planeCode);
            if (info != null)
            {
                return info.Category;
            }

            return (PlaneCategory)(-1);
        }

        /// <summary>
        /// Open planes for which IsPushPlane(false) holds, in Ord order; unlock state and ownership
        /// are not checked here.
        /// </summary>
        public List<string> GetPushPlaneList()
        {
            List<string> resultList = new List<string>();
            for (int i = 0, imax = DataList.Length; i < imax; i++)
            {
                PlaneEtcInfo info = DataList[i];
                if (info.IsOpen == false)
                {
                    continue;
                }

                if (IsPushPlaneByInfo(info))
                {
                    resultList.Add(info.ID);
                }
            }
            return resultList;
        }

        /// <summary>
        /// Same test as IsPushPlaneByInfo, but it looks the plane up first; unknown codes are not
        /// push planes.
        /// </summary>
        public bool IsPushPlane(string planeCode)
        {
            PlaneEtcInfo info = GetPlaneEtcInfo(planeCode);
            if (info == null)
            {
                return false;
            }

            return info.IsPushPlane(false);
        }


        public bool IsPushPlaneByInfo(PlaneEtcInfo info)
        {
            if (info == null)
            {
                return false;
            }
            return info.IsPushPlane(false);
        }

        /// <summary>
        /// Finds the plane just before planeCode in its unlock chain, which holds the open,
        /// unrestricted planes of the same unlock type ordered by UnlockArg. E.g. with UnlockArgs
        /// X=5, Y=10 and Z=20, Z gives Y and X gives X itself. A plane that is first in the chain,
        /// or not in it at all, returns its own code.
        /// </summary>
        public string FindPreSameUnlockTypePlane(string planeCode)
        {
            string preTypePlaneID = planeCode;

            PlaneEtcInfo info = GetPlaneEtcInfo(planeCode);
            PlaneUnlockType type = info.UnlockType;

            List<PlaneEtcInfo> sameTypePlanes = new List<PlaneEtcInfo>();
            for (int i = 0; i < DataList.Length; i++)
            {
                PlaneEtcInfo elem = DataList[i];
                if (elem.IsOpen && elem.AvailableLimt == PlaneAvailableLimit.none && elem.UnlockType == type)
                {
                    sameTypePlanes.Add(elem);
                }
            }

            // Ascending UnlockArg; planes with equal UnlockArg have no guaranteed order, since
            // List.Sort is unstable.
            sameTypePlanes.Sort((x, y) => { return x.UnlockArg - y.UnlockArg; });

            int planeIndex = -1;
            for (int i = 0; i < sameTypePlanes.Count; i++)
            {
                if (sameTypePlanes[i].ID == planeCode)
                {
                    planeIndex = i;
                    break;
                }
            }

            if (planeIndex > 0)
            {
                preTypePlaneID = sameTypePlanes[planeIndex - 1].ID;
            }

            return preTypePlaneID;
        }

        /// <summary>
        /// Allows early purchase only for basic-unlock planes that have no availability limit or an
        /// activity limit. The first plane in the chain can always be bought early; any other plane
        /// needs its predecessor owned. An activity-limited plane is left out of the chain
        /// FindPreSameUnlockTypePlane builds, so it gets its own code back and passes.
        /// </summary>
        public bool CanAdvanceBuy(string planeCode, Func<string, bool> isPlaneOwned)
        {
            bool can = false;

            PlaneEtcInfo info = GetPlaneEtcInfo(planeCode);

            if (info.AvailableLimt != PlaneAvailableLimit.none && info.AvailableLimt != PlaneAvailableLimit.activity)
            {
                return can;
            }

            if (info.UnlockType != PlaneUnlockType.basic)
            {
                return can;
            }

            string preType = FindPreSameUnlockTypePlane(planeCode);
            if (!string.IsNullOrEmpty(preType))
            {
                if (planeCode == preType)
                {
                    can = true;
                }
                else
                {
                    can = isPlaneOwned(preType);
                }
            }

            return can;
        }

        /// <summary>
        /// Looks the row up and applies IsPlaneUnlockedByInfo to it.
        /// </summary>
        public bool IsPlaneUnlocked(string planeCode, int level, int currentSeasonMedal, Func<int, bool> isKilledBoss)
        {
            PlaneEtcInfo info = GetPlaneEtcInfo(planeCode);
            return IsPlaneUnlockedByInfo(info, level, currentSeasonMedal, isKilledBoss);
        }

        /// <summary>
        /// Decides unlock by the row's UnlockType: basic compares level, every medal variant
        /// compares currentSeasonMedal, boss asks the callback with UnlockArg, and limitedTime
        /// checks the row's date. E.g. basic with UnlockArg 10 unlocks at level 10. Achievement
        /// planes never unlock here, and unlisted types always do.
        /// </summary>
        public bool IsPlaneUnlockedByInfo(PlaneEtcInfo info, int level, int currentSeasonMedal, Func<int, bool> isKilledBoss)
        {
            bool unlocked = false;
            switch (info.UnlockType)
            {
                case PlaneUnlockType.basic:
                    if (level >= info.UnlockArg)
                    {
                        unlocked = true;
                    }
                    break;
                case PlaneUnlockType.boss:
                    unlocked = isKilledBoss(info.UnlockArg);
                    break;
                case PlaneUnlockType.medalA:
                    if (currentSeasonMedal >= info.UnlockArg)
                    {
                        unlocked = true;
                    }
                    break;
                case PlaneUnlockType.medalB:
                    if (currentSeasonMedal >= info.UnlockArg)
                    {
                        unlocked = true;
                    }
                    break;
                case PlaneUnlockType.medalC:
                    if (currentSeasonMedal >= info.UnlockArg)
                    {
                        unlocked = true;
                    }
                    break;
                case PlaneUnlockType.medal:
                    if (currentSeasonMedal >= info.UnlockArg)
                    {
                        unlocked = true;
                    }
                    break;
                case PlaneUnlockType.medalS:
                    if (currentSeasonMedal >= info.UnlockArg)
                    {
                        unlocked = true;
                    }
                    break;
                case PlaneUnlockType.limitedTime:
                    unlocked = info.IsAfterUnlockDate();
                    break;
                case PlaneUnlockType.achievement:
                    break;

                default:
                    unlocked = true;
                    break;
            }
            return unlocked;
        }

        /// <summary>
        /// Writes a purchase flag and the price to show. Unknown codes give flag 0. Push planes
        /// skip the unlock check: one already sold costs SecBuyCost and is Promoted, any other
        /// costs Cost and is Normal. For the rest the price starts as Cost; an unlocked plane is
        /// Normal, a locked one that passes CanAdvanceBuy costs AdvCost and is Upgrade, and any
        /// other stays CanNotBuy at Cost.
        /// </summary>
        public void GetPurchaseInfo(string planeCode, int playerLevel, int currentSeasonMedal, ref int flag, ref ResCost cost, Func<string, bool> isSelledPlane, Func<string, bool> isPlaneOwned, Func<int, bool> isKilledBoss)
        {
            PlaneEtcInfo info = GetPlaneEtcInfo(planeCode);
            if (info == null)
            {
                flag = 0;
                return;
            }

            flag = (int)PlanePurchaseFlag.CanNotBuy;
            if (IsPushPlane(planeCode))
            {
                if (isSelledPlane(planeCode))
                {
                    cost.SetValue(info.SecBuyCost.CostType, info.SecBuyCost.CostValue);
                    flag = (int)PlanePurchaseFlag.Promoted;

                    return;
                }
                else
                {
                    cost.SetValue(info.Cost.CostType, info.Cost.CostValue);
                    flag = (int)PlanePurchaseFlag.Normal;
                    return;
                }
            }

            cost.SetValue(info.Cost.CostType, info.Cost.CostValue);

            if (IsPlaneUnlockedByInfo(info, playerLevel, currentSeasonMedal, isKilledBoss))
            {
                flag = (int)PlanePurchaseFlag.Normal;
            }
            else
            {
                if (CanAdvanceBuy(planeCode, isPlaneOwned))
                {
                    cost.SetValue(info.AdvCost.CostType, info.AdvCost.CostValue);
                    flag = (int)PlanePurchaseFlag.Upgrade;
                }
            }
        }

        /// <summary>
        /// Lists the open, unrestricted planes the player may use: basic planes reached by lev,
        /// then any plane unlocked by the full check with playerLevel, then any owned plane. A
        /// basic plane therefore passes if either lev or playerLevel reaches its UnlockArg.
        /// </summary>
        public List<string> GetCurrentUnlockedAndOwnedPlane(int lev, int playerLevel, int currentSeasonMedal, Func<string, bool> isPlaneOwned, Func<int, bool> isKilledBoss)
        {
            var planeList = new List<string>();
            for (int i = 0, iMax = DataList.Length; i < iMax; i++)
            {
                PlaneEtcInfo info = DataList[i];
                if (!info.IsOpen)
                {
                    continue;
                }

                if (info.AvailableLimt != PlaneAvailableLimit.none)
                {
                    continue;
                }

                string planeID = info.ID;

                if (info.UnlockType == PlaneUnlockType.basic && lev >= info.UnlockArg)
                {
                    planeList.Add(planeID);
                }
                else if (IsPlaneUnlockedByInfo(info, playerLevel, currentSeasonMedal, isKilledBoss))
                {
                    planeList.Add(planeID);
                }
                else if (isPlaneOwned(planeID))
                {
                    planeList.Add(planeID);
                }
            }
            return planeList;
        }

        /// <summary>
        /// Fills four caller lists by category (FIGHTER to C, HEAVY to B, ATTACKER to A, STEALTH to
        /// S) with push planes the player could buy now, each list sorted by ascending PushOrd.
        /// Results reach the caller only through non-null lists, because a null argument is
        /// replaced by a local list.
        /// </summary>
        public void GetCurrentUnlockedPushPlane(int playerLevel, int currentSeasonMedal, List<string> C, List<string> B, List<string> A, List<string> S, Func<string, bool> isPlaneOwned, Func<string, bool> isAddSpecialPlaneToPushList, Func<string, bool> isSelledPlane, Func<int, bool> isKilledBoss)
        {
            var CList = new List<PlaneEtcInfo>();
            var BList = new List<PlaneEtcInfo>();
            var AList = new List<PlaneEtcInfo>();
            var SList = new List<PlaneEtcInfo>();

            if (C == null)
            {
                C = new List<string>();
            }
            if (B == null)
            {
                B = new List<string>();
            }
            if (A == null)
            {
                A = new List<string>();
            }
            if (S == null)
            {
                S = new List<string>();
            }
            // Existing content is cleared, so the lists hold only this call's results.
            C.Clear();
            B.Clear();
            A.Clear();
            S.Clear();

            for (int i = 0, iMax = DataList.Length; i < iMax; i++)
            {
                PlaneEtcInfo info = DataList[i];
                if (info == null)
                {
                    continue;
                }

                string planeID = info.ID;
                // A plane is kept only if it passes every check in this order: open, push plane,
                // allowed by the anniversary config, unlocked, not owned, accepted by
                // isAddSpecialPlaneToPushList, allowed by the festival pack config, and not
                // already sold.
                if (!info.IsOpen)
                {
                    continue;
                }
                if (!IsPushPlaneByInfo(info))
                {
                    continue;
                }
                if (!CfgDataCollection.GetAnniversaryManualCfgData().CheckPushPlane(planeID))
                {

                    continue;
                }

                if (!IsPlaneUnlockedByInfo(info, playerLevel, currentSeasonMedal, isKilledBoss))
                {
                    continue;
                }
                if (isPlaneOwned(planeID))
                {
                    continue;
                }

                if (!isAddSpecialPlaneToPushList(planeID))
                {
                    continue;
                }

                if (!CfgDataCollection.GetFestivalPlaneIapPackData().IsAddPushPlaneList(planeID))
                {
                    continue;
                }

                if (isSelledPlane(planeID))
                {
                    continue;
                }

                switch (info.Category)
                {
                    case PlaneCategory.FIGHTER:
                        CList.Add(info);
                        break;
                    case PlaneCategory.HEAVY:
                        BList.Add(info);
                        break;
                    case PlaneCategory.ATTACKER:
                        AList.Add(info);
                        break;
                    case PlaneCategory.STEALTH:
                        SList.Add(info);
                        break;
                    default:
                        {
                            // Planes of other categories are logged and left out of all four
                            // lists.
                            Debug.LogError("unkowned PlaneCategory:" + info.Category);
                        }
                        break;
                }
            }

            CList.Sort((x, y) =>
            {
                return x.PushOrd - y.PushOrd;
            });

            BList.Sort((x, y) =>
            {
                return x.PushOrd - y.PushOrd;
            });

            AList.Sort((x, y) =>
            {
                return x.PushOrd - y.PushOrd;
            });

            SList.Sort((x, y) =>
            {
                return x.PushOrd - y.PushOrd;
            });

            for (int i = 0; i < CList.Count; i++)
            {
                C.Add(CList[i].ID);
            }

            for (int i = 0; i < BList.Count; i++)
            {
                B.Add(BList[i].ID);
            }

            for (int i = 0; i < AList.Count; i++)
            {
                A.Add(AList[i].ID);
            }

            for (int i = 0; i < SList.Count; i++)
            {
                S.Add(SList[i].ID);
            }

        }

        /// <summary>
        /// Non-push planes that are open, unlocked and not owned, kept in Ord order.
        /// </summary>
        public List<PlaneEtcInfo> GetCurrentUnlockedAndDontOwnedPlane(int playerLevel, int currentSeasonMedal, Func<string, bool> isPlaneOwned, Func<int, bool> isKilledBoss)
        {
            var planeInfoList = new List<PlaneEtcInfo>();
            for (int i = 0, iMax = DataList.Length; i < iMax; i++)
            {
                PlaneEtcInfo info = DataList[i];
                if (IsPushPlaneByInfo(info))
                {
                    continue;
                }

                if (!info.IsOpen)
                {
                    continue;
                }

                if (!IsPlaneUnlockedByInfo(info, playerLevel, currentSeasonMedal, isKilledBoss))
                {
                    continue;
                }

                if (isPlaneOwned(info.ID))
                {
                    continue;
                }

                //赠送不显示
                if (info.AvailableLimt == PlaneAvailableLimit.gift)
                {
                    continue;
                }

                //活动不显示
                if (info.AvailableLimt == PlaneAvailableLimit.activity)
                {
                    continue;
                }

                planeInfoList.Add(info);
            }

            return planeInfoList;
        }

        /// <summary>
        /// Maps the unlock type to a localized condition text formatted with UnlockArg; limitedTime
        /// and other types give an empty string. The row is looked up through CfgDataCollection
        /// rather than through this instance.
        /// </summary>
        public string GetUnlockMsg(string planeCode)
        {
            var info = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);
            string unlockMsg = "";

            switch (info.UnlockType)
            {
                case PlaneUnlockType.basic:
                    unlockMsg = LanguageManager.GetValue("UnlockCond_level", info.UnlockArg);
                    break;

                case PlaneUnlockType.achievement:
                    unlockMsg = LanguageManager.GetValue("UnlockCond_achi", info.UnlockArg);
                    break;

                case PlaneUnlockType.boss:
                    unlockMsg = LanguageManager.GetValue("UnlockCond_boss", info.UnlockArg);
                    break;

                case PlaneUnlockType.medal:
                    unlockMsg = LanguageManager.GetValue("UnlockCond_medal", info.UnlockArg);
                    break;
                case PlaneUnlockType.medalA:
                    unlockMsg = LanguageManager.GetValue("UnlockCond_medalA", info.UnlockArg);
                    break;
                case PlaneUnlockType.medalB:
                    unlockMsg = LanguageManager.GetValue("UnlockCond_medalB", info.UnlockArg);
                    break;
                case PlaneUnlockType.medalC:
                    unlockMsg = LanguageManager.GetValue("UnlockCond_medalC", info.UnlockArg);
                    break;
                case PlaneUnlockType.medalS:
                    unlockMsg = LanguageManager.GetValue("UnlockCond_medalS", info.UnlockArg);
                    break;
            }

            return unlockMsg;
        }

        /// <summary>
        /// Codes of all planes in one category, open or not, in Ord order.
        /// </summary>
        public List<string> GetPlaneList(PlaneCategory category)
        {
            var planeIds = new List<string>();
            foreach (var item in DataList)
            {
                if (item.Category == category)
                {
                    planeIds.Add(item.ID);
                }
            }

            return planeIds;
        }
        public List<string> GetPlaneList(List<PlaneCategory> categoryList)
        {
            var planeIds = new List<string>();
            foreach (var item in DataList)
            {
                if (categoryList.Contains(item.Category))
                {
                    planeIds.Add(item.ID);
                }
            }

            return planeIds;
        }
        public List<string> GetPlaneList()
        {
            var planeIds = new List<string>();
            foreach (var item in DataList)
            {
                planeIds.Add(item.ID);
            }

            return planeIds;
        }

        /// <summary>
        /// Only rows flagged IsOpen are included.
        /// </summary>
        public List<string> GetOpenPlaneList()
        {
            var planeIds = new List<string>();
            foreach (var item in DataList)
            {
                if (item.IsOpen)
                {
                    planeIds.Add(item.ID);
                }
            }

            return planeIds;
        }

        public List<string> GetOpenPlaneList(PlaneCategory category)
        {
            var planeIds = new List<string>();
            foreach (var item in DataList)
            {
                if (item.IsOpen && item.Category == category)
                {
                    planeIds.Add(item.ID);
                }
            }

            return planeIds;
        }

        public List<PlaneEtcInfo> GetPlaneEtcInfoList(PlaneCategory category)
        {
            var planeInfos = new List<PlaneEtcInfo>();
            foreach (var item in DataList)
            {
                if (item.Category == category)
                {
                    planeInfos.Add(item);
                }
            }

            return planeInfos;
        }

        /// <summary>
        /// Returns the internal array itself, so any change the caller makes alters this config's
        /// data.
        /// </summary>
        public PlaneEtcInfo[] GetPlaneEtcInfoList()
        {
            return DataList;
        }

        /// <summary>
        /// Randomly picks num rows from the categories whose value lies between lowCat and highCat
        /// inclusive.
        /// </summary>
        public List<PlaneEtcInfo> GetPlaneEtcInfoList(PlaneCategory lowCat, PlaneCategory highCat, int num)
        {
            var catlist = new List<PlaneCategory> { PlaneCategory.FIGHTER, PlaneCategory.HEAVY, PlaneCategory.ATTACKER, PlaneCategory.STEALTH, PlaneCategory.MAIL };
            var planelist = new List<PlaneEtcInfo>();
            foreach (var cat in catlist)
            {
                // The product is zero or negative only when cat lies between the two bounds, so
                // the order of lowCat and highCat does not matter; a category equal to either
                // bound gives zero and is kept.
                if ((cat - lowCat) * (cat - highCat) <= 0)
                {
                    planelist.AddRange(GetPlaneEtcInfoList(cat));
                }
            }

            // If too few rows match, the basic plane is repeated until there are num entries, so
            // the result can contain it more than once.
            while (planelist.Count < num)
            {
                planelist.Add(basicPlaneInfo);
            }

            // Each of the first num slots is swapped with a random slot anywhere in the list;
            // Random.Range with ints excludes its upper bound. Those first num slots are then
            // taken as the result.
            for (var i = 0; i < num; i++)
            {
                var tmp = planelist[i];
                var n = UnityEngine.Random.Range(0, planelist.Count);
                planelist[i] = planelist[n];
                planelist[n] = tmp;
            }

            var pickedPlanes = new List<PlaneEtcInfo>();
            for (var i = 0; i < num; i++)
            {
                pickedPlanes.Add(planelist[i]);
            }

            return pickedPlanes;
        }

        /// <summary>
        /// Chooses num codes by the given weights through RandomUtils and maps each one to its row;
        /// codes that are not found give null entries.
        /// </summary>
        public List<PlaneEtcInfo> GetPlaneEtcInfoList(List<string> planeIDList, List<float> probList, int num)
        {
            var ids = RandomUtils.RandomChoose(planeIDList, probList, num, false);
            var planeInfoList = new List<PlaneEtcInfo>();
            foreach (var planecode in ids)
            {
                planeInfoList.Add(GetPlaneEtcInfo(planecode));
            }

            return planeInfoList;
        }

        /// <summary>
        /// True only for a known code whose row is open.
        /// </summary>
        public bool IsValidPlane(string planeCode)
        {
            if (string.IsNullOrEmpty(planeCode))
            {
                return false;
            }

            bool exist = false;
            foreach (var info in this.DataList)
            {
                if (info.IsOpen && info.ID == planeCode)
                {
                    exist = true;
                    break;
                }
            }
            return exist;
        }

        /// <summary>
        /// 获取开发配置中飞机角色缩放比例
        /// </summary>
        /// <param name="planeCode"></param>
        /// <returns></returns>
        public int GetDevPlaneCharScale(string planeCode)
        {
            // Null or empty codes default to a scale of 1.
            if (string.IsNullOrEmpty(planeCode))
            {
                return 1;
            }

            return GetPlaneEtcInfo(planeCode).PlaneCharDevScale;
        }

        /// <summary>
        /// Logs every row and then the basic plane, so Load must have run first.
        /// </summary>
        public void DataTest()
        {
            foreach (var item in DataList)
            {
                Debug.Log(item);
            }
            Debug.Log("first plane is " + basicPlaneInfo.ToString());
        }
        #endregion 功能

        #endregion Methods

    }
}
