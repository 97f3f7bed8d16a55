/*
 * Tracks which plane codes the player owns and answers the queries built on that set. Load fills
 * the list from a JSON array, keeping only non-empty, unique, config-valid codes. Usability widens
 * ownership with season-manual trial planes and, optionally, egg planes; the current and
 * per-category planes in LocalUserProfile are checked against it. The class also counts unseen
 * unlockable planes, finds the next level or medal unlock, and resolves the current plane's shop
 * state. Combat scores come from one shared PlaneAttrCalc that every score call reconfigures.
 * Purchases and sales go to the server through Client.BlockedRequest; the owned list changes only
 * when Load runs again.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UIMark;
using UnityEngine;
using Dravinix;
using Dravinix.MiniJSON;

namespace Dravinix
{
    public class PlaneProfile : JsonProfile, IProfile
    {
        #region Construction

        /// <summary>
        /// Fallback returned by CurrentPlane whenever the stored plane is not usable.
        /// </summary>
        public const string BasePlaneName = "C01"; // 起始机体

        /// <summary>
        /// HaveFirstPurchasePlane checks these codes, and IsAddSpecialPlaneToPushList gives them
        /// the same special case.
        /// </summary>
        public static readonly string[] FirstPurchasePlaneCode = {"A301", "A302"}; // 首购奖励飞机CODE

        /// <summary>
        /// Ordered by load order with no duplicates; GetOwnedPlaneIdx returns positions in this
        /// order.
        /// </summary>
        private List<string> ownerPlanes = new List<string>();

        /// <summary>
        /// Compared with the time elapsed since registration (ServerTime minus register time) for
        /// the two new-player planes in IsAddSpecialPlaneToPushList.
        /// </summary>
        private double afterPushPlaneTime = 950400d;

        /// <summary>
        /// Shared by every score method, and handed back through their out parameter, so a calc a
        /// caller received is reconfigured by the next score call.
        /// </summary>
        private readonly PlaneAttrCalc _planeAttrCalc = new PlaneAttrCalc();

        public PlaneProfile()
        {
            // The array is static, so each new instance replaces the one all instances share.
            // NoSeePlaneCnt indexes it by (int)Category, which requires every category value to
            // lie between 0 and the name count minus one.
            noSeeArr = new int[System.Enum.GetNames(typeof(PlaneCategory)).Length];
        }

        #endregion

        #region JsonProfile Methods

        protected override void Load(string json)
        {
            // ownerPlanes is cleared only when the JSON parses to a list, so other input leaves
            // the previous owned set in place.
            List<object> data = Json.Deserialize(json) as List<object>;
            if (data != null)
            {
                ownerPlanes.Clear();
                for (int i = 0, cnt = data.Count; i < cnt; i++)
                {
                    string planeCode = data[i].ToString();
                    // Entries are turned into strings and filtered by AddPlaneToOwnerPlanes, so
                    // blank, repeated or config-invalid codes are dropped.
                    AddPlaneToOwnerPlanes(planeCode);
                }
            }
        }

        #endregion

        public UniTask<JsonRPCResult> PurchasePlane(string planeCode, int flag)
        {
            // Only sends the request; ownerPlanes is not updated here.
            return Client.BlockedRequest("PlaneLogic:PurchasePlane", planeCode, flag);
        }

        public UniTask<JsonRPCResult> PurchasePushPlane(string planeCode, int flag)
        {
            // The plane's category is looked up from config and sent along with the code and flag.
            PlaneCategory category = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(planeCode);
            return Client.BlockedRequest("PlaneLogic:PurchasePushPlane", planeCode, flag, category);
        }

        #region 新增或删除飞机

        private void AddPlaneToOwnerPlanes(string planeCode)
        {
            // Skips null or empty codes, codes already held, and codes the plane config reports as
            // invalid.
            if (string.IsNullOrEmpty(planeCode))
            {
                return;
            }
            if (ownerPlanes.Contains(planeCode))
            {
                return;
            }
            if (CfgDataCollection.GetPlaneEtcInfoCfgData().IsValidPlane(planeCode))
            {
                ownerPlanes.Add(planeCode);
            }
        }

        #endregion

        #region 当前飞机

        #region 提供给外部的函数

        public string CurrentPlane
        {
            get
            {
                // The getter does not write the fallback back, so the stored value stays unchanged
                // until a usable plane is assigned.
                string planeId = ProfileMgr.LocalUserProfile.CurrentPlane;
                if (!IsPlaneUsable(planeId, true))
                {
                    // 玩家不拥有这个机体, 重置为默认机体
                    planeId = BasePlaneName;
                }
                return planeId;
            }
            set
            {
                // Unusable codes are ignored. A trial or egg plane becomes current, but
                // SetCurrentCategoryPlane records a category plane only for owned codes.
                if (IsPlaneUsable(value, true))
                {
                    ProfileMgr.LocalUserProfile.CurrentPlane = value;
                    SetCurrentCategoryPlane(value);
                }
            }
        }

        /// <summary>
        /// Ownership is checked first. Otherwise the code counts as usable while the season manual
        /// reports it as being experienced. With checkEggPlaneCode it also counts when a usable egg
        /// plane exists for it.
        /// </summary>
        public bool IsPlaneUsable(string planeCode, bool checkEggPlaneCode = false) // 界面不显示蛋机去租借按钮时，这里要加个标识
        {
            if (IsPlaneOwned(planeCode))
            {
                return true;
            }
            if (!checkEggPlaneCode)
            {
                return ProfileMgr.SeasonManualProfile.IsPlaneExperiencing(planeCode);
            }
            else
            {
                return ProfileMgr.SeasonManualProfile.IsPlaneExperiencing(planeCode) || ProfileMgr.EggPlaneProfile.HasUsableEggPlane(planeCode);
            }
        }

        /// <summary>
        /// Returns an empty string when nothing is stored for the category, when the stored plane
        /// is not owned, or when its configured category differs from the one asked for.
        /// </summary>
        public string GetCurrentCategoryPlane(PlaneCategory category)
        {
            string planeCode = ProfileMgr.LocalUserProfile.GetCurrentPlane(category);
            if (string.IsNullOrEmpty(planeCode))
            {
                return string.Empty;
            }
            if (IsPlaneOwned(planeCode) == false)
            {
                return string.Empty;
            }
            if (CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode).Category != category)
            {
                return string.Empty;
            }
            return planeCode;
        }

        public void SetCurrentCategoryPlane(string planeCode)
        {
            if (IsPlaneOwned(planeCode))
            {
                var info = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneEtcInfo(planeCode);
                ProfileMgr.LocalUserProfile.SetCurrentPlane(info.Category, planeCode);
            }
        }

        #endregion

        #endregion

        #region 内部实现

        #region 已拥有飞机

        public bool IsPlaneOwned(string plane)
        {
            return ownerPlanes.Contains(plane);
        }

        public int GetOwnedPlaneIdx(string planeCode)
        {
            return ownerPlanes.IndexOf(planeCode);
        }

        /// <summary>
        /// 返回该类型的飞机列表
        /// </summary>
        public List<string> GetOwnedPlanes(PlaneCategory category)
        {
            // Keeps ownership order and looks up the config category for each owned code.
            return ownerPlanes.Where(o => CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneCategory(o) == category).ToList();
        }

        public List<string> GetAllOwnedPlanes()
        {
            // Returns a copy, so callers can change the list without touching ownerPlanes.
            return ownerPlanes.ToList();
        }

        public int GetOwnedPlanesCount()
        {
            return GetAllOwnedPlanes().Count;
        }

        public bool HasPlane()
        {
            return GetAllOwnedPlanes().Count > 0;
        }

        public void BackupOwnedPlane(List<string> backupOwnedPlanes)
        {
            // Appends to the caller's list; a null list is ignored.
            backupOwnedPlanes?.AddRange(ownerPlanes);
        }

        /// <summary>
        /// 是否允许推送到推送列表
        /// </summary>
        public bool IsAddSpecialPlaneToPushList(string planeCode)
        {
            // Codes other than the four listed are always allowed.
            switch (planeCode)
            {
                case "B114":
                case "A103":
                    // 新手引导的专属机体，首次登陆后的一段时间内不推送，过时后才推送
                    double registerTime = ProfileMgr.RegisterRewardProfile.GetRegisterTime();
                    double dTime = MonoSingleton<TimeManager>.Inst.ServerTime - registerTime;
                    // Allowed only once elapsed time exceeds afterPushPlaneTime. For example,
                    // registering at T with ServerTime at T + 950401 gives 950400 - 950401 < 0,
                    // which is true.
                    return afterPushPlaneTime - dTime < 0;
                case "A301":
                case "A302":
                    // The first-purchase planes are allowed only when the IAP flag is set and one
                    // of them is already owned or sold; otherwise the break falls through to
                    // false.
                    if (ProfileMgr.GameEtcProfile.IsBuyIAPAfterVersion160)
                    {
                        return HaveFirstPurchasePlane;
                    }
                    break;
                default:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when the IAP flag is set and neither first-purchase plane is owned or sold.
        /// </summary>
        public bool CanReceiveFirstPurchaseReward => ProfileMgr.GameEtcProfile.IsBuyIAPAfterVersion160 && !HaveFirstPurchasePlane;

        public bool HaveFirstPurchasePlane
        {
            get
            {
                for (int i = 0, cnt = FirstPurchasePlaneCode.Length; i < cnt; i++)
                {
                    string planeCode = FirstPurchasePlaneCode[i];
                    // A code counts whether the player still owns it or GameEtcProfile reports it
                    // as sold.
                    if (IsPlaneOwned(planeCode) || ProfileMgr.GameEtcProfile.IsSelledPlane(planeCode))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        #endregion

        #region 未解锁飞机

        /// <summary>
        /// 更新未解锁飞机数量
        /// </summary>
        public void UpdateCategoryLockedPlaneCount(ref int CCategoryCount, ref int BCategoryCount, ref int ACategoryCount, ref int SCategoryCount)
        {
            // The counters are reset first, so the ref arguments hold only this call's totals.
            CCategoryCount = 0;
            BCategoryCount = 0;
            ACategoryCount = 0;
            SCategoryCount = 0;
            List<PlaneEtcInfo> planes = CfgDataCollection.GetPlaneEtcInfoCfgData().GetCurrentUnlockedAndDontOwnedPlane(
                Singleton<UserProfile>.Inst.Level,
                ProfileMgr.MedalProfile.GetCurrentSeasonMedal(),
                ProfileMgr.PlaneProfile.IsPlaneOwned,
                ProfileMgr.MapBuildingProfile.IsKilledBoss);
            // Planes already marked as seen are skipped. Categories other than C, B, A and S fall
            // outside the switch and are not counted.
            List<string> currentSeenPlanes = MonoSingleton<Han>.Inst.GetSeenUnlockPlanes();
            for (int i = 0, cnt = planes.Count; i < cnt; i++)
            {
                PlaneEtcInfo info = planes[i];
                if (info != null)
                {
                    if (currentSeenPlanes.Contains(info.ID))
                    {
                        continue;
                    }
                    switch (info.Category)
                    {
                        case PlaneCategory.C: CCategoryCount++; break;
                        case PlaneCategory.B: BCategoryCount++; break;
                        case PlaneCategory.A: ACategoryCount++; break;
                        case PlaneCategory.S: SCategoryCount++; break;
                    }
                }
            }
        }

        public static int[] noSeeArr;

        public int[] NoSeePlaneCnt()
        {
            // Zeroes and returns the same static array on each call, so an array returned earlier
            // changes on the next call.
            for(int i = 0; i < noSeeArr.Length; ++i) noSeeArr[i] = 0;

            List<string> currentSeenPlanes = MonoSingleton<Han>.Inst.GetSeenUnlockPlanes();
            PlaneEtcInfoCfgData planeCfg = CfgDataCollection.GetPlaneEtcInfoCfgData();
            foreach (var plane in planeCfg.GetPlaneEtcInfoList())
            {
                if (plane == null || plane.Category == PlaneCategory.None)
                {
                    continue;
                }

                if (currentSeenPlanes.Contains(plane.ID))
                {
                    continue;
                }

                // && binds tighter than ||. A plane counts if it is unlocked, open, not a push
                // plane and not one of the four limited kinds, or if it is owned and MarkStorage
                // reports it needs multiple clicks. Null, None-category and already-seen planes
                // are skipped before this test.
                if (planeCfg.IsPlaneUnlockedByInfo(plane, Singleton<UserProfile>.Inst.Level, ProfileMgr.MedalProfile.GetCurrentSeasonMedal(), ProfileMgr.MapBuildingProfile.IsKilledBoss) && plane.IsOpen
                    && planeCfg.IsPushPlaneByInfo(plane) == false
                    && plane.AvailableLimt != PlaneAvailableLimit.LimitTimeAndCount
                    && plane.AvailableLimt != PlaneAvailableLimit.EggPlane
                    && plane.AvailableLimt != PlaneAvailableLimit.Relic
                    && plane.AvailableLimt != PlaneAvailableLimit.Campaign
                    || IsPlaneOwned(plane.ID) && MarkStorage.Inst.NeedMultipleClick(plane.ID))
                {
                    noSeeArr[(int)plane.Category]++;
                }

                
            }
            return noSeeArr;
        }

        #endregion

        /// <summary>
        /// 卖机
        /// </summary>
        public UniTask<JsonRPCResult> SellPlane(string planeCode)
        {
            // Only sends the request; ownerPlanes changes on the next Load.
            return Client.BlockedRequest("PlaneLogic:SellPlane", planeCode);
        }

        #region 战力信息

        public int GetPlaneScore(string planeCode)
        {
            PlaneAttrCalc calc;
            // Uses the display level and the default score type, then truncates the float score
            // toward zero.
            return (int)GetPlaneScore(planeCode, out calc);
        }

        public float GetPlaneScore(string planeCode, out PlaneAttrCalc calc, bool useDispLevel = true, PlaneScoreType type = PlaneScoreType.None)
        {
            // Stats use the real code. The display code selects the egg-plane attribute bonus
            // further down.
            string realPlaneCode = PlaneCodeMgr.GetRealPlaneCode(planeCode, out var displayCode);
            _planeAttrCalc.SetPlane(realPlaneCode);
            // A usable plane gets its tech, active equipment and level, with a false character
            // ratio. Otherwise it is scored with no tech or equipment, at its initial level, with
            // a null ratio.
            if (IsPlaneUsable(realPlaneCode, true))
            {
                _planeAttrCalc.SetTech(ProfileMgr.TechProfile.GetTechRecordDic(realPlaneCode));
                _planeAttrCalc.SetEquipment(ProfileMgr.EquipProfile.GetAllActiveEquipments(realPlaneCode));

                if (useDispLevel)
                {
                    _planeAttrCalc.SetPlaneLevel(ProfileMgr.PlaneLevelProfile.GetDisplayPlaneLevel(realPlaneCode));
                }
                else
                {
                    _planeAttrCalc.SetPlaneLevel(ProfileMgr.PlaneLevelProfile.GetPlaneLevel(realPlaneCode));
                }
                _planeAttrCalc.SetCharacterScoreRatio(false);
            }
            else
            {
                // 如果这个机体没有拥有， 那么不考虑科技/装备/等级的加成
                _planeAttrCalc.SetTech(null);
                _planeAttrCalc.SetEquipment(null);

                var realLevel = ProfileMgr.PlaneLevelProfile.GetPlaneInitLevel(realPlaneCode);

                
                _planeAttrCalc.SetPlaneLevel(realLevel);
                _planeAttrCalc.SetCharacterScoreRatio(null);

            }

            // The egg-plane bonus is applied whether or not the plane is usable.
            var eggPlaneConfig = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneAttrAdd(displayCode);
            _planeAttrCalc.SetEggPlaneAffecteds(eggPlaneConfig);
            
            calc = _planeAttrCalc;
            return _planeAttrCalc.GetPlaneScore(type);
        }

        public float GetPlaneScoreWithFullTechAndLevel(string planeCode, out PlaneAttrCalc calc, PlaneScoreType type = PlaneScoreType.None)
        {
            string realPlaneCode = PlaneCodeMgr.GetRealPlaneCode(planeCode, out var displayCode);
            _planeAttrCalc.SetPlane(realPlaneCode);
            // Full tech and the configured max level apply regardless of ownership. Only equipment
            // and the character ratio depend on usability.
            _planeAttrCalc.SetTech(ProfileMgr.TechProfile.GetFullTech());
            _planeAttrCalc.SetPlaneLevel(CfgDataCollection.GetPlaneUpgradeCfgData().GetPlaneMaxLevel(realPlaneCode));
            if (IsPlaneUsable(realPlaneCode, true))
            {
                _planeAttrCalc.SetEquipment(ProfileMgr.EquipProfile.GetAllActiveEquipments(realPlaneCode));
                _planeAttrCalc.SetCharacterScoreRatio(false);
            }
            else
            {
                _planeAttrCalc.SetEquipment(null);
                _planeAttrCalc.SetCharacterScoreRatio(null);
            }
            
            var eggPlaneConfig = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneAttrAdd(displayCode);
            _planeAttrCalc.SetEggPlaneAffecteds(eggPlaneConfig);
            
            calc = _planeAttrCalc;
            return _planeAttrCalc.GetPlaneScore(type);
        }

        public float GetPlaneBasicScore(string planeCode, PlaneScoreType type = PlaneScoreType.None)
        {
            // The code is used as given, with no real-code mapping, and scored at level 1 with no
            // tech, equipment or character ratio.
            _planeAttrCalc.SetPlane(planeCode);
            _planeAttrCalc.SetTech(null);
            _planeAttrCalc.SetEquipment(null);
            var realLevel = 1;

            _planeAttrCalc.SetPlaneLevel(realLevel);
            _planeAttrCalc.SetCharacterScoreRatio(null);
            
            return _planeAttrCalc.GetPlaneScore(type);
        }

        #endregion 战力信息

        #region 下一架待解锁飞机

        public PlaneEtcInfo GetNextLevelUnlockPlane(int level, out PlaneEtcInfo prePlane)
        {
            prePlane = null;
            // Candidates have no availability limit, unlock by level, are open, and are not usable
            // (egg planes are not checked). They are ordered by UnlockArg, then ID. The first with
            // UnlockArg above level is returned, and prePlane is the candidate just before it. For
            // example, args 5, 10 and 15 at level 12 return the 15 plane with the 10 plane as
            // prePlane.
            foreach (var config in CfgDataCollection.GetPlaneEtcInfoCfgData().DataList
                                     .Where(config =>
                                                config.AvailableLimt == PlaneAvailableLimit.None &&
                                                config.UnlockType == PlaneUnlockType.Level && config.IsOpen &&
                                                !IsPlaneUsable(config.ID)).OrderBy(config => config.UnlockArg)
                                     .ThenBy(config => config.ID).ToArray())
            {
                if (level < config.UnlockArg)
                {
                    return config;
                }

                prePlane = config;
            }
            // When no candidate exceeds the level, both the result and prePlane are null.
            prePlane = null;
            return null;
        }

        public PlaneEtcInfo GetNextMedalUnlockPlane(int medal)
        {
            // Same filter and order as the level variant but for medal unlocks, returning the
            // first with UnlockArg above medal or null.
            return CfgDataCollection.GetPlaneEtcInfoCfgData().DataList
                .Where(config =>
                    config.AvailableLimt == PlaneAvailableLimit.None &&
                    config.UnlockType == PlaneUnlockType.Medal && config.IsOpen &&
                    !IsPlaneUsable(config.ID)).OrderBy(config => config.UnlockArg)
                .ThenBy(config => config.ID)
                .FirstOrDefault(config => medal < config.UnlockArg);
        }

        #endregion

        /// <summary>
        /// The order of checks decides the state. A positive experience status wins first: owned or
        /// status 2 gives Owner, status 3 gives CanBuy, otherwise Featured. A shown egg plane comes
        /// next: owned or renting gives Owner, and matching the active egg config gives
        /// RentEggPlane. Direct ownership, unlock conditions and advance purchase follow, with
        /// Locked as the fallback.
        /// </summary>
        public PlaneState GetCurrentPlaneState()
        {
            // Reads the plane code from Han rather than the CurrentPlane property.
            string plane = MonoSingleton<Han>.Inst.CurrentPlaneCode;
            double endTime;
            int experienceStatus = ProfileMgr.SeasonManualProfile.CheckExperiencePlaneStatus(plane, out endTime);
            if (experienceStatus > 0)
            {
                if (ProfileMgr.PlaneProfile.IsPlaneOwned(plane))
                {
                    return PlaneState.Owner;
                }
                if (experienceStatus == 3)
                {
                    return PlaneState.CanBuy;
                }
                if (experienceStatus == 2)
                {
                    return PlaneState.Owner;
                }
                return PlaneState.Featured;
            }
            string curEggPlane = ProfileMgr.LocalUserProfile.GetShownEggPlane(plane);
            //租赁的蛋机
            if (!curEggPlane.IsNullOrWhiteSpace())
            {
                if (ProfileMgr.EggPlaneProfile.OwnEggPlane(curEggPlane))
                {
                    return PlaneState.Owner;
                }
                if (ProfileMgr.EggPlaneProfile.IsRentingEggPlane(curEggPlane))
                {
                    return PlaneState.Owner;
                }

                EggPlaneConfig eggConfig = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                if (eggConfig != null && eggConfig.EggPlaneCode == curEggPlane)
                {
                    return PlaneState.RentEggPlane;
                }
            }
            //直接拥有
            if (ProfileMgr.PlaneProfile.IsPlaneOwned(plane))
            {
                return PlaneState.Owner;
            }
            //解锁条件达成
            if (CfgDataCollection.GetPlaneEtcInfoCfgData().IsPlaneUnlocked(plane,Singleton<UserProfile>.Inst.Level,ProfileMgr.MedalProfile.GetCurrentSeasonMedal(), ProfileMgr.MapBuildingProfile.IsKilledBoss))
            {
                return PlaneState.CanBuy;
            }
            if (CfgDataCollection.GetPlaneEtcInfoCfgData().CanAdvanceBuy(
                plane, ProfileMgr.PlaneProfile.IsPlaneOwned))
            {
                return PlaneState.CanBuyEarly;
            }
            return PlaneState.Locked;
        }

        #endregion
    }
}
