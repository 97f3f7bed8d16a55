using System;
using System.Collections.Generic;
using Dravinix.MiniJSON;
using Dravinix.Base.EF5;
using System.Linq;
using DG.Tweening;
using UnityEngine;

#if USE_TALKINGDATA
using TalkingDataGA;
#endif

namespace Dravinix
{
    public class LocalUserProfile : IProfile
    {
        #region 记录基地升级
        private const string FacilityUpgrade = "Airbase_FacilityUpgrade";
        private Dictionary<int, int> _facilityUpgradeDic;

        private void LoadAirbase()
        {
            var facilityUpgradeValue = Prefs.GetString(FacilityUpgrade);
            if (string.IsNullOrEmpty(facilityUpgradeValue))
                _facilityUpgradeDic = new Dictionary<int, int>();
            else
                _facilityUpgradeDic =
                    Json.Deserialize<Dictionary<string, object>>(facilityUpgradeValue).ToDictionary(
                        kv => int.Parse(kv.Key), kv => int.Parse(kv.Value.ToString()));

            LoadChallengerRecord();
        }

        public void RecordFacilityUpgrade(Dictionary<int, int> facilityIdAndLevel)
        {
            if (facilityIdAndLevel != null && facilityIdAndLevel.Count > 0)
            {
                foreach (var pair in facilityIdAndLevel)
                {
                    _facilityUpgradeDic[pair.Key] = pair.Value;
                }
            }

            Prefs.SetString(FacilityUpgrade, Json.Serialize(_facilityUpgradeDic));
        }

        public void RemoveFacilityUpgrade()
        {
            _facilityUpgradeDic.Clear();
            Prefs.DeleteKey(FacilityUpgrade);
        }

        public bool IsUpgradeOutOfAirbase(AirbaseFacilityData facilityData, out int flag )
        {
            flag = -1;
            if (_facilityUpgradeDic.TryGetValue(facilityData.Id, out var level) && facilityData.IsBuild)
            {
                if (level == facilityData.Level)
                {
                    flag = 2;
                }
                else if(level < facilityData.Level)
                {
                    flag = level == 0 ? 0 : 1;
                }
                return flag >= 0;
            }
            return false;
        }
        
        
        //上赛季分数记录
        private const string LastSeasonScoreKey = "Airbase_LastSeasonScore";
        public int LastSeasonScore
        {
            get => Prefs.GetInt(LastSeasonScoreKey);
            set => Prefs.SetInt(LastSeasonScoreKey,value);
        }
        #endregion
        
        #region 本地玩家飞机解锁状态
        // airbase planes unlocked
        private const string AirbaseUnlocked = "Airbase_Unlocked";
        private readonly List<int> _airbaseUnlockedCfgIds = new List<int>();
        private bool _loaded = false;

        private void LoadAirbaseUnlockedRecord()
        {
            if (_loaded)
            {
                return;
            }

            _airbaseUnlockedCfgIds.Clear();

            var seasonId = ProfileMgr.AirbaseSeasonProfile.ServerSeasonId;
            var key = MakeSeasonKey(AirbaseUnlocked, seasonId);
            var valueStr = Prefs.GetString(key);
            if (!string.IsNullOrEmpty(valueStr))
            {
                var list = Json.Deserialize<List<object>>(valueStr);
                if (list != null)
                {
                    foreach (var id in list)
                    {
                        _airbaseUnlockedCfgIds.Add(Convert.ToInt32(id));
                    }
                }
            }

            _loaded = true;
        }

        public bool IsAirbaseUnlockedNewly(int cfgId)
        {
            LoadAirbaseUnlockedRecord();

            return !_airbaseUnlockedCfgIds.Contains(cfgId);
        }

        public void RecordAirbaseUnlocked(int cfgId)
        {
            CleanAirbaseUnlockedRecord();

            if (!_airbaseUnlockedCfgIds.Contains(cfgId))
            {
                _airbaseUnlockedCfgIds.Add(cfgId);

                var seasonId = ProfileMgr.AirbaseSeasonProfile.ServerSeasonId;
                var key = MakeSeasonKey(AirbaseUnlocked, seasonId);
                Prefs.SetString(key, Json.Serialize(_airbaseUnlockedCfgIds));
            }
        }

        private bool _cleaned = false;

        private void CleanAirbaseUnlockedRecord()
        {
            if (_cleaned)
                return;

            var seasonId = ProfileMgr.AirbaseSeasonProfile.ServerSeasonId;
            for (var i = 1; i < seasonId; i++)
            {
                var key = MakeSeasonKey(AirbaseUnlocked, i);
                if (Prefs.HasKey(key))
                {
                    Prefs.DeleteKey(key);
                }
            }

            _cleaned = true;
        }

        private string MakeSeasonKey(string key, int seasonId)
        {
            return $"{key}_{seasonId}";
        }
        #endregion

        #region 幽灵战斗相关
        private const string GHostEnterKey = "AirbaseGHostEnter";
        public void RecordGHostEntered()
        {
            Prefs.SetInt(GHostEnterKey, MakeGHostEnterValue());
        }

        private int MakeGHostEnterValue()
        {
            var serverTime = TimeManager.Inst.ServerNowTime;
            return  serverTime.Year * 100 + TimeUtil.WeekOfYear(serverTime);
        }

        public bool IsGHostEnteredThisTime()
        {
            var v = MakeGHostEnterValue();
            return Prefs.GetInt(GHostEnterKey) >= v;
        }
        #endregion
        
        #region 挑战者
        private const string ChallengerStoreKey = "Airbase_Challenger";
        private readonly List<int> _challengerIds = new List<int>();
        private string _lastChallengerStoreDate;
        
        public bool IsNewChallenger(int playerId)
        {
            return !_challengerIds.Contains(playerId);
        }

        private void LoadChallengerRecord()
        {
            var challengerJson = Prefs.GetString(ChallengerStoreKey);
            _challengerIds.Clear();
            _lastChallengerStoreDate = string.Empty;
            if(!string.IsNullOrEmpty(challengerJson))
            {
                var challengerData = Json.Deserialize<Dictionary<string, object>>(challengerJson);
                if (challengerData != null)
                {
                    var sd = DataUtil.TryGetString(challengerData, "sd", "");
                    _lastChallengerStoreDate = sd;
                    if (TimeManager.Inst.ServerNowTime.ToString("yyyy-MM-dd") == _lastChallengerStoreDate)
                    {
                        var challengers = DataUtil.TryGetIntList(challengerData, "challengers");
                        _challengerIds.AddRange(challengers);
                    }
                }
            }
        }

        public void StoreChallenger(int playerId)
        {
            var dateString = TimeManager.Inst.ServerNowTime.ToString("yyyy-MM-dd");
            if (dateString != _lastChallengerStoreDate)
            {
                _challengerIds.Clear();
                _lastChallengerStoreDate = dateString;
                _challengerIds.Add(playerId);
            }
            else
            {
                if (IsNewChallenger(playerId))
                {
                    _challengerIds.Add(playerId);
                }
            }
            var challengerData = new Dictionary<string, object>
            {
                { "sd", _lastChallengerStoreDate },
                { "challengers", _challengerIds }
            };
            Prefs.SetString(ChallengerStoreKey, Json.Serialize(challengerData));
        }
        #endregion

        #region local data
        public PlayerPrefsWithKeyWrapper Prefs { get; private set; }
        private static Dictionary<string, string> _keyCaches = new Dictionary<string, string>();
        public List<FunctionUnlockType> FunctionRecord { set; get; } = new List<FunctionUnlockType>();
        private List<string> newUnlockPlane = new List<string>();
        private Dictionary<string, string> eggPlaneDict = new Dictionary<string, string>();
        private Dictionary<string, string> shownEggPlaneDict = new Dictionary<string, string>();
        private Dictionary<string, string> choosePlaneDic = new Dictionary<string, string>();
        private Dictionary<string, int> mapGotChest = new Dictionary<string, int>();
        private static string Key_ChoosePlane = "ChoosePlane";
        private static string Key_BattleChestEtc = "BattleChestEtc";
        private List<int> checkedRedirectToStoreBulletin = new List<int>();

        public LocalUserProfile()
        {
            Prefs = new PlayerPrefsWithKeyWrapper(MakeKey);
        }

        public void Save()
        {
            if (Singleton<UserProfile>.Inst.id != 0)
            {
                SaveChoosePlane();
                SaveBattleChestEtc();
            }
            DravinixPlayerPrefs.Save();
        }

        public void ImportLocalUserData()
        {
            _storeDay = Prefs.GetString("StoreDay");
            _day = Prefs.GetString("Day");
            _eventDay = Prefs.GetString("EventDay");
            LoadNewUnlockPlane();
            WeaponRecordHelper.LoadLocalActiveWeapon();
            isControlPad = Prefs.GetBool("IsControlPad", false);
            ProfileMgr.LocalSettings.IsControlPad = isControlPad;
            isRevertY = Prefs.GetBool("IsRevertY", false);
            isOpenDFM = Prefs.GetBool("OpenDFM", false);
            isEnterLeague = Prefs.GetBool("IsEnterLeague", false);
            isInLeague = Prefs.GetBool("IsInLeague", false);
            isSeasonReset = Prefs.GetBool("IsSeasonReset", false);

            var curTodayDate = System.DateTime.Now.ToString("yyyy-MM-dd");
            var savedTodayDate = Prefs.GetString("MonthlyHint", string.Empty);

            RefreshIAPPackHint();

            isMonthlyHintShown = savedTodayDate != curTodayDate;

            LoadChoosePlane();

            CheckIfEnterNewDate();

            LoadBattleChestEtc();

            LoadCheckedRedirectToStoreBulletinRecord(Prefs.GetString("RedirectToStoreBulletin", string.Empty));

            LoadEggPlaneDict();

            LoadAirbase();

            LoadFunctionUnlockList();
        }

        private void LoadFunctionUnlockList()
        {
            FunctionRecord = this.LoadList<FunctionUnlockType>("FunctionRecord");
        }
        
        public void SaveFunctionUnlockList(FunctionUnlockType type)
        {
            if (!FunctionRecord.Contains(type))
            {
                FunctionRecord.Add(type);
                this.SaveList("FunctionRecord",FunctionRecord);
            }
        }

        #region token

        public string Token
        {
            get
            {
                return Prefs.GetString("Token", string.Empty);
            }
            set
            {
                Prefs.SetString("Token", value);
            }
        }

        #endregion

        #region day

        private string _day;
        public string Day
        {
            get
            {
                return _day;
            }
            set
            {
                _day = value;
                Prefs.SetString("Day", _day);
            }
        }
        #endregion
        #region Tutorial
        public string Tutorial
        {
            get
            {
                return Prefs.GetString("Tutorial");
            }
            set
            {
                Prefs.SetString("Tutorial", value);
            }
        }

        #endregion
        #region storeDay

        private string _storeDay;
        public string StoreDay
        {
            get
            {
                return _storeDay;
            }
            set
            {
                _storeDay = value;
                Prefs.SetString("StoreDay", _storeDay);
            }
        }

        #endregion
        private string _eventDay;
        public string EventDay
        {
            get
            {
                return _eventDay;
            }
            set
            {
                _eventDay = value;
                Prefs.SetString("EventDay", _eventDay);
            }
        }

        private static string MakeKey(string key)
        {
            if (_keyCaches.ContainsKey(key)) 
                return _keyCaches[key];

            if (Singleton<UserProfile>.Inst.id != 0)
            {
                _keyCaches[key] = Singleton<UserProfile>.Inst.id + "_" + key;
                return _keyCaches[key];
            }
      
            Debug.LogError("Id is not set " + key);
            return key;
        }

        public static void ClearKeyCaches()
        {
            _keyCaches.Clear();
        }
        #region Bulletin

        private string _bulletin;
        public string Bulletin
        {
            get
            {
                if (!string.IsNullOrEmpty(_bulletin))
                    return _bulletin;
                return _bulletin = Prefs.GetString("Bulletin", string.Empty);
            }
            set
            {
                _bulletin = value;
                Prefs.SetString("Bulletin", _bulletin);
            }
        }

        /// <summary>
        /// 根据上次IAP开启的时间刷新提示状态
        /// </summary>
        public void RefreshIAPPackHint()
        {
            DateTime tt = TimeManager.UNIX_START;

            if (!DateTime.TryParse(Prefs.GetString("LastIAPPackHint", string.Empty), out tt))
            {
                tt = TimeManager.UNIX_START;
            }

            var totalseconds = (double)(System.DateTime.Now - tt).TotalSeconds;

            var timeout = 7200;

            if (totalseconds > timeout)
            {
                isIAPPackHintShown = true;
                return;
            }

            isIAPPackHintShown = false;
        }
        #endregion
        #region plane

        public string CurrentPlane
        {
            get
            {
                return Prefs.GetString("CurrentPlane", "C01");
            }
            set
            {
                Prefs.SetString("CurrentPlane", value);
            }
        }

        public string GetCurrentPlane(PlaneCategory category)
        {
            return Prefs.GetString("CurrentPlane_" + category.ToString(), "");
        }

        public void SetCurrentPlane(PlaneCategory category, string value)
        {
            if (category == PlaneCategory.PlaneSwitch)
                category = PlaneCategory.Plane;
            Prefs.SetString("CurrentPlane_" + category.ToString(), value);
        }
        #endregion
        #region EggPlane

        public Dictionary<string, string> EggPlaneDict => eggPlaneDict;

        private void LoadEggPlaneDict()
        {
            eggPlaneActId = Prefs.GetInt("EggPlaneActId", 0);

            eggPlaneDict.Clear();
            string str = Prefs.GetString("EggPlaneDict", "[]");
            Dictionary<string, object> dict = null;
            try
            {
                dict = Json.Deserialize(str) as Dictionary<string, object>;
            }
            catch
            {
            }
            if (dict != null)
            {
                foreach (var it in dict)
                {
                    eggPlaneDict.Add(it.Key, it.Value.ToString());
                }
            }

            shownEggPlaneDict.Clear();
            str = Prefs.GetString("ShownEggPlaneDict", "[]");
            dict = null;
            try
            {
                dict = Json.Deserialize(str) as Dictionary<string, object>;
            }
            catch
            {
            }
            if (dict != null)
            {
                foreach (var it in dict)
                {
                    shownEggPlaneDict.Add(it.Key, it.Value.ToString());
                }
            }
        }

        // 检查是否有新的彩蛋飞机活动 如果有则记录
        private int eggPlaneActId;
        public bool CheckNewEggPlaneAct()
        {
            var eggPlaneActiveCfg = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            var eggPlaneActId = eggPlaneActiveCfg?.Id ?? 0;

            if (Singleton<UserProfile>.Inst.Level >= 8 && this.eggPlaneActId != eggPlaneActId)
            {
                this.eggPlaneActId = eggPlaneActId;
                Prefs.SetInt("EggPlaneActId", this.eggPlaneActId);
                // 活动开启 且 已解锁
                if (eggPlaneActId != 0)
                {
                    string eggPlaneId = eggPlaneActiveCfg.EggPlaneCode;
                    var eggPlaneAttrAdd =
                        CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneAttrAdd(eggPlaneId);
                    string plane = eggPlaneAttrAdd.SuitPlaneCode;
                    SetShownEggPlane(plane, eggPlaneId);
                    return true;
                }
            }
            return false;
        }

        public string GetEggPlane(string plane)
        {
            if (eggPlaneDict.ContainsKey(plane))
            {
                string eggPlaneId = eggPlaneDict[plane];
                if (ProfileMgr.EggPlaneProfile.CanUseEggPlane(eggPlaneId))
                    return eggPlaneId;
            }
            return "";
        }

        public void SetEggPlane(string plane, string eggPlaneId)
        {
            if (eggPlaneId == null)
            {
                eggPlaneDict.Remove(plane);
            }
            else
            {
                eggPlaneDict[plane] = eggPlaneId;
            }
            Prefs.SetString("EggPlaneDict", Json.Serialize(eggPlaneDict));
        }

        /// <summary>
        /// 获取设置过的彩蛋飞机编号
        /// </summary>
        public string GetShownEggPlane(string plane, bool clearTimeoutKey = false)
        {
            bool hasKey = shownEggPlaneDict.ContainsKey(plane);
            string eggPlaneId = hasKey ? shownEggPlaneDict[plane] : string.Empty;
            bool owned = ProfileMgr.EggPlaneProfile.OwnEggPlane(eggPlaneId);
            // 检查活动中的彩蛋是否过期
            var activePlaneEggCfg = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
            if (activePlaneEggCfg != null && (eggPlaneId == activePlaneEggCfg.EggPlaneCode || owned))
            {
                if (ProfileMgr.EggPlaneProfile.CanUseEggPlane(eggPlaneId))
                    SetEggPlane(plane, eggPlaneId);
                return eggPlaneId;
            }
            // 如果是永久拥有的彩蛋飞机
            if (owned)
            {
                SetEggPlane(plane, eggPlaneId);
                return eggPlaneId;
            }
            // 清理 已经消失的彩蛋  
            if (clearTimeoutKey)
            {
                if (hasKey && !eggPlaneId.IsNullOrWhiteSpace())
                {
                    SetEggPlane(plane, "");
                    SetShownEggPlane(plane, null);
                    return string.Empty;
                }
            }

            if (!hasKey)
            {
                return string.Empty;
            }
            

            return shownEggPlaneDict[plane];
        }

        /// <param name="eggPlaneId">为null就是取消彩蛋飞机</param>
        public void SetShownEggPlane(string plane, string eggPlaneId)
        {
            if (eggPlaneId == null)
            {
                shownEggPlaneDict.Remove(plane);
            }
            else if (shownEggPlaneDict.ContainsKey(plane) || !eggPlaneId.IsNullOrWhiteSpace())
            {
                shownEggPlaneDict[plane] = eggPlaneId;
            }
            Prefs.SetString("ShownEggPlaneDict", Json.Serialize(shownEggPlaneDict));
        }
        #endregion

        #region weapon

        public string GetCurrentWeapon(string key, string defaultWeapon)
        {
            return Prefs.GetString(key, defaultWeapon);
        }

        public void SetCurrentWeapon(string key, string weapon, bool isFree = false)
        {
            Prefs.SetString(key, weapon);
        }
        #endregion
        #region medal

        public bool GeneralMedalOpen
        {
            get
            {
                return Prefs.GetBool("GeneralMedalOpen", false);
            }
            set
            {
                Prefs.SetBool("GeneralMedalOpen", value);
                Messenger<List<int>>.Broadcast("MSG_RefrehMarkItem", new List<int>() { (int)MenuType.Merit });
            }
        }

        public string CareerNewChapter
        {
            get
            {
                return Prefs.GetString("CareerNewChapter", string.Empty);
            }
            set
            {
                Prefs.SetString("CareerNewChapter", value);
            }
        }

        public string CareerNewLevel
        {
            get
            {
                return Prefs.GetString("CareerNewLevel", string.Empty);
            }
            set
            {
                Prefs.SetString("CareerNewLevel", value);
            }
        }

        #endregion

        #region  Controller

        private bool isControlPad;
        public bool IsControlPad
        {
            get
            {
                return isControlPad;
            }
            set
            {
                isControlPad = value;
                ProfileMgr.LocalSettings.IsControlPad = value;
                Prefs.SetBool("IsControlPad", isControlPad);
                Messenger<bool>.Broadcast("MSG_SwitchOperationMode", isControlPad);
            }
        }

        public bool GetBattleRealControlPad(GameMode gameMode)
        {
            return IsControlPad;
        }

        private bool isRevertY;
        public bool IsRevertY
        {
            get
            {
                return isRevertY;
            }
            set
            {
                isRevertY = value;
                Prefs.SetBool("IsRevertY", isRevertY);
            }
        }

        #endregion

        #region  DFM
        private bool isOpenDFM;
        public bool IsOpenDFM
        {
            get
            {
                return isOpenDFM;
            }
            set
            {
                isOpenDFM = value;
                Prefs.SetBool("OpenDFM", isOpenDFM);
            }
        }
        #endregion
        #region  Appstore

        private bool isInLeague;
        public bool IsInLeague
        {
            get
            {
                return isInLeague;
            }
            set
            {
                isInLeague = value;
                Prefs.SetBool("IsInLeague", isInLeague);
            }
        }

        private bool isEnterLeague;
        public bool IsEnterLeague
        {
            get
            {
                return isEnterLeague;
            }
            set
            {
                isEnterLeague = value;
                Prefs.SetBool("IsEnterLeague", isEnterLeague);
            }
        }

        private bool isSeasonReset;
        public bool IsSeasonReset
        {
            get
            {
                return isSeasonReset;
            }
            set
            {
                isSeasonReset = value;
                Prefs.SetBool("IsSeasonReset", isSeasonReset);
            }
        }

        private bool isIAPPackHintShown;
        // 首次刷新IAP礼包此值为true 非首次false
        public bool IsIAPPackHintShown
        {
            get
            {
                return isIAPPackHintShown;
            }
            set
            {
                isIAPPackHintShown = value;
                if (!isIAPPackHintShown)
                {
                    //更改记录IAP礼包的时间
                    Prefs.SetString("LastIAPPackHint", System.DateTime.Now.ToString());
                }
            }
        }

        private bool isMonthlyHintShown;
        // 月卡打开的提示是否今天显示过 已显示过true 未显示过false
        public bool IsMonthlyHintShown
        {
            get
            {
                return isMonthlyHintShown;
            }
            set
            {
                isMonthlyHintShown = value;
                var curTodayDate = System.DateTime.Now.ToString("yyyy-MM-dd");
                Prefs.SetString("MonthlyHint", curTodayDate);
            }
        }
        #endregion

        #region Mode

        public bool IsChecked1v1
        {
            get
            {
                return Prefs.GetBool("IsChecked1v1", false);
            }
            set
            {
                Prefs.SetBool("IsChecked1v1", value);
            }
        }

        public bool IsChecked2v2
        {
            get
            {
                return Prefs.GetBool("IsChecked2v2", false);
            }
            set
            {
                Prefs.SetBool("IsChecked2v2", value);
            }
        }

        public bool IsChecked4v4
        {
            get
            {
                return Prefs.GetBool("IsChecked4v4", false);
            }
            set
            {
                Prefs.SetBool("IsChecked4v4", value);
            }
        }
        #endregion

        public bool CheckedWeaponOnSaleMsg
        {
            get
            {
                return Prefs.GetBool("CheckedWeaponOnSaleMsg", false);
            }
            set
            {
                Prefs.SetBool("CheckedWeaponOnSaleMsg", value);
            }
        }
        public bool CheckedTeamChatPageThisWeek
        {
            get
            {
                return Prefs.GetBool("CheckedTeamChatPageThisWeek", false);
            }
            set
            {
                Prefs.SetBool("CheckedTeamChatPageThisWeek", value);
            }
        }

        public bool CheckedPremiumPage
        {
            get
            {
                return Prefs.GetBool("CheckedPremiumPage", false);
            }
            set
            {
                Prefs.SetBool("CheckedPremiumPage", value);
            }
        }

        public bool NewPlaneActJumpAnim
        {
            get
            {
                return Prefs.GetBool("NewPlaneActJumpAnim", false);
            }
            set
            {
                Prefs.SetBool("NewPlaneActJumpAnim", value);
            }
        }

        public bool EggPlaneDrawSkip
        {
            get
            {
                return Prefs.GetBool("EggPlaneDrawSkip", false);
            }
            set
            {
                Prefs.SetBool("EggPlaneDrawSkip", value);
            }
        }

        private void LoadNewUnlockPlane()
        {
            newUnlockPlane.Clear();
            string str = Prefs.GetString("NewUnlockPlane", "[]");
            List<object> list = null;
            try
            {
                list = Json.Deserialize(str) as List<object>;
            }
            catch
            {
            }
            if (list != null)
            {
                foreach (var it in list)
                {
                    newUnlockPlane.Add(it.ToString());
                }
            }
        }

        public bool IsNewUnlockPlane(string planeCode)
        {
            return newUnlockPlane.Contains(planeCode);
        }

        public bool IsNewUnlockLab
        {
            get
            {
                return Prefs.GetBool("IsNewUnlockLab", false);
            }
            set
            {
                Prefs.SetBool("IsNewUnlockLab", value);
            }
        }

        public bool IsPVP4Unlock
        {
            get
            {
                return Prefs.GetBool("IsPVP4Unlock", false);
            }
            set
            {
                Prefs.SetBool("IsPVP4Unlock", value);
            }
        }

        public void ShowPlane(string planeCode)
        {
            if (newUnlockPlane.Contains(planeCode))
            {
                newUnlockPlane.Remove(planeCode);
                Prefs.SetString("NewUnlockPlane", Json.Serialize(newUnlockPlane));
            }
        }

        public void AddNewUnlockPlane(string planeCode)
        {
            AddNewUnlockPlane(new List<string>(){ planeCode});
        }

        public void AddNewUnlockPlane(List<string> newPlaneList)
        {
            bool dirty = false;
            if (newPlaneList.Count > 0)
            {
                foreach (var item in newPlaneList)
                {
                    if (!newUnlockPlane.Contains(item))
                    {
                        newUnlockPlane.Add(item);

                        dirty = true;
                    }
                }
            }

            if (dirty)
            {
                Prefs.SetString("NewUnlockPlane", Json.Serialize(newUnlockPlane));
            }
        }

        #region check new day
        private void CheckIfEnterNewDate()
        {
            var currentDate = TimeManager.Inst.ClientTrustyNowTime;
            var curDate = currentDate.ToString("yyyy-MM-dd");
            var lastDate = Prefs.GetString("lastDay", string.Empty);
            if (curDate != lastDate)
            {
                Prefs.SetString("lastDay", curDate);
                ResetAfterNewDay();
            }

            var curWeekFirstDay = TimeManager.GetWeekFirstDay(currentDate);
            var lastWeekFirstDay = Prefs.GetString("lastWeekFirstDay", string.Empty);
            var curWeekFirstDayDate = curWeekFirstDay.ToString("yyyy-MM-dd");
            if (curWeekFirstDayDate != lastWeekFirstDay)
            {
                Prefs.SetString("lastWeekFirstDay", curWeekFirstDayDate);
                ResetAfterNewWeek();
            }
        }

        private void ResetAfterNewWeek()
        {
            CheckedWeaponOnSaleMsg = false;
            CheckedTeamChatPageThisWeek = false;
            ClearChoosePlane();
        }

        private void ResetAfterNewDay()
        {
        }
        #endregion

        #region 冒险 Adventure
        // ColSato
        private string GetActivePeriodFlag_ColSato()
        {
            var periodFlag = string.Empty;
            if (GameFuncMgr.IsUnlockColSato())
            {
                var cfg = CfgDataCollection.GetColSatoCfgData();
                var outPeriodId = 0;
                var clientOpenTime = TimeManager.Inst.ClientTrustyNowTime;
                int status = (int)cfg.CalcOpenStatus(clientOpenTime, out outPeriodId);
                if (status > 0)
                {
                    // 上周一_开放阶段
                    periodFlag = ProfileMgr.ActivityModeProfile.LastWeekFirstDay + "_" + status;
                }
            }
            return periodFlag;
        }
        
        // LtGenVictor
        private string GetActivePeriodFlag_LtGenVictor()
        {
            var periodFlag = string.Empty;
            if (GameFuncMgr.IsUnlockLtGenVictor())
            {
                var cfg = CfgDataCollection.GetLtGenVictorCfgData();
                var outPeriodId = 0;
                var clientOpenTime = TimeManager.Inst.ClientTrustyNowTime;
                int status = (int)cfg.CalcOpenStatus(clientOpenTime, out outPeriodId);
                if (status > 0)
                {
                    // 上周一_开放阶段
                    periodFlag = ProfileMgr.ActivityModeProfile.LastWeekFirstDay + "_" + status;
                }
            }
            return periodFlag;
        }
        
        // 限时活动
        private string GetActivePeriodFlag_LimitTimeActivity(GameMode gameMode)
        {
            var periodFlag = string.Empty;

            if (GameFuncMgr.IsUnlockLimitedTimeAct())
            {
                var cfg = CfgDataCollection.GetLimitedTimeActivityCfgData();
                var clientOpenTime = TimeManager.Inst.ClientTrustyNowTime;
                double totalseconds = 0.0d;
                int periodId = 0;
                PeriodStatus period = cfg.CalcPeriodStatus(clientOpenTime, gameMode, out periodId, out totalseconds);
                if (period == PeriodStatus.Open)
                {
                    periodFlag = periodId.ToString();
                }
            }

            return periodFlag;
        }
        
        //无限战争
        private string GetActivePeriodFlag_InfiniteBattleActivity()
        {
            var periodFlag = string.Empty;
            if (GameFuncMgr.IsInfiniteBattleOpen())
            {
                var cfg = CfgDataCollection.GetInfiniteBattleCfgData();
                var currentSeason = cfg.CheckActiveSeason();
                if (currentSeason != null)
                {
                    periodFlag = currentSeason.SeasonId.ToString();
                }
            }

            return periodFlag;
        }

        // 是否存在新开放的活动(暂时只检测冒险类型) 
        public bool HasAnyNewOpenActivityGame()
        {
            string key = string.Empty;
            string periodFlag = string.Empty;
            string localPeriodFlag = string.Empty;
            periodFlag = GetActivePeriodFlag_ColSato();
            key = "APF_ColSato";
            localPeriodFlag = Prefs.GetString(key);
            if (!string.IsNullOrEmpty(periodFlag) && localPeriodFlag != periodFlag)
            {
                return true;
            }
            periodFlag = GetActivePeriodFlag_LtGenVictor();
            key = "APF_LtGenVictor";
            localPeriodFlag = Prefs.GetString(key);
            if (!string.IsNullOrEmpty(periodFlag) && localPeriodFlag != periodFlag)
            {
                return true;
            }
            periodFlag = GetActivePeriodFlag_LimitTimeActivity(GameMode.City_PVE_HARD);
            key = "APF_CLG_SC";
            localPeriodFlag = Prefs.GetString(key);
            if (!string.IsNullOrEmpty(periodFlag) && localPeriodFlag != periodFlag)
            {
                return true;
            }
            periodFlag = GetActivePeriodFlag_InfiniteBattleActivity();
            key = "APF_INFINITE";
            localPeriodFlag = Prefs.GetString(key);
            if (!string.IsNullOrEmpty(periodFlag) && localPeriodFlag != periodFlag)
            {
                return true;
            }
            return false;
        }

        public void MarkAllNewOpenActivityStale()
        {
            string key = string.Empty;
            string periodFlag = string.Empty;
            periodFlag = GetActivePeriodFlag_ColSato();
            key = "APF_ColSato";
            if (!string.IsNullOrEmpty(periodFlag))
            {
                Prefs.SetString(key, periodFlag);
            }
            periodFlag = GetActivePeriodFlag_LtGenVictor();
            key = "APF_LtGenVictor";
            if (!string.IsNullOrEmpty(periodFlag))
            {
                Prefs.SetString(key, periodFlag);
            }
            periodFlag = GetActivePeriodFlag_LimitTimeActivity(GameMode.City_PVE_HARD);
            key = "APF_CLG_SC";
            if (!string.IsNullOrEmpty(periodFlag))
            {
                Prefs.SetString(key, periodFlag);
            }
            periodFlag = GetActivePeriodFlag_InfiniteBattleActivity();
            key = "APF_INFINITE";
            if (!string.IsNullOrEmpty(periodFlag))
            {
                Prefs.SetString(key, periodFlag);
            }
        }

        // ColSato
        public string IsOpenNewPeriod_ColSato()
        {
            var periodFlag = string.Empty;
            var curPeriodFlag = GetActivePeriodFlag_ColSato();
            if (!string.IsNullOrEmpty(curPeriodFlag) && Prefs.GetString("ColSatoPeriod", string.Empty) != curPeriodFlag)
            {
                periodFlag = curPeriodFlag;
            }
            return periodFlag;
        }

        public void MarkPeriodStale_ColSato(string periodFlag)
        {
            Prefs.SetString("ColSatoPeriod", periodFlag);
        }
        
        // LtGenVictor  
        public string IsOpenNewPeriod_LtGenVictor()
        {
            var periodFlag = string.Empty;
            var curPeriodFlag = GetActivePeriodFlag_LtGenVictor();
            if (!string.IsNullOrEmpty(curPeriodFlag) && Prefs.GetString("LtGenVictorPeriod", string.Empty) != curPeriodFlag)
            {
                periodFlag = curPeriodFlag;
            }
            return periodFlag;
        }

        public void MarkPeriodStale_LtGenVictor(string periodFlag)
        {
            Prefs.SetString("LtGenVictorPeriod", periodFlag);
        }
        #endregion

        #region 斗技场 Arena

        public bool IsOpenDrGhost
        {
            get => Prefs.GetBool("OpenDrGhost", false);
            set => Prefs.SetBool("OpenDrGhost", value);
        }

        public int SeasonManualLevel
        {
            get => Prefs.GetInt("SeasonManualLevel", 1);
            set => Prefs.SetInt("SeasonManualLevel", value);
        }

        private void LoadChoosePlane()
        {
            choosePlaneDic.Clear();
            try
            {
                var content = Prefs.GetString(Key_ChoosePlane, string.Empty);
                if (!string.IsNullOrEmpty(content))
                {
                    var choosePlaneCode = Json.Deserialize(content) as Dictionary<string, object>;
                    if (choosePlaneCode != null)
                    {
                        List<string> ownPlanes = ProfileMgr.PlaneProfile.GetAllOwnedPlanes();
                        List<string> expPlanes = ProfileMgr.SeasonManualProfile.GetExperiencingPlaneList();
                        for (var i = 0; i < expPlanes.Count; i++)
                        {
                            var expPlane = expPlanes[i];
                            if (!ownPlanes.Contains(expPlane))
                                ownPlanes.Add(expPlane);
                        }

                        foreach (var it in choosePlaneCode)
                        {
                            var choosedCode = it.Value.ToString();
                            var eggPlaneId = "";
                            string noEggPlaneId;
                            noEggPlaneId = PlaneCodeMgr.GetRealPlaneCode(choosedCode, out eggPlaneId);
                            var split = it.Key.Split('_');
                            if (split.Length > 1)
                            {
                                var categoryName = split[1];
                                if (Enum.IsDefined(typeof(PlaneCategory), categoryName))
                                {
                                    PlaneCategory category = (PlaneCategory)Enum.Parse(typeof(PlaneCategory), categoryName);
                                    var basicCode = CfgDataCollection.GetPlaneEtcInfoCfgData().GetBasicPlaneByPlaneCategory(category);
                                    var usable = true;

                                    // 选择的飞机既不是该类别的基础飞机，又不在已拥有的飞机中
                                    // 表示当前选择是一个无效数据 将其清除
                                    if (basicCode != noEggPlaneId && !ownPlanes.Contains(noEggPlaneId))
                                    {
                                        usable = false;
                                    }

                                    if (!string.IsNullOrEmpty(eggPlaneId) && !ProfileMgr.EggPlaneProfile.CanUseEggPlane(eggPlaneId))
                                    {
                                        usable = false;
                                    }

                                    if (usable)
                                    {
                                        choosePlaneDic[it.Key] = choosedCode;
                                    }
                                }
                            }
                            else
                            {
                                choosePlaneDic[it.Key] = choosedCode;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debugger.LogError("读取已经选择的飞机记录出错!");
                Debugger.LogError(e.StackTrace);
            }
        }

        private void SaveChoosePlane()
        {
            Prefs.SetString(Key_ChoosePlane, Json.Serialize(choosePlaneDic));
        }

        private void ClearChoosePlane()
        {
            choosePlaneDic.Clear();
            SaveChoosePlane();
        }

        public string GetChoosePlane_ColSato(PlaneCategory planeCategory)
        {
            return GetChoosePlane("ColSato_" + planeCategory.ToString(), planeCategory, false);
        }
        
        
        public string GetChoosePlane_Territory(PlaneCategory planeCategory)
        {
            return GetChoosePlane("Territory_" + planeCategory.ToString(), planeCategory);
        }
        public string GetChoosePlane_LtGenVictor(PlaneCategory planeCategory)
        {
            return GetChoosePlane("LtGenVictor_" + planeCategory.ToString(), planeCategory, false);
        }
        
        public string GetChoosePlane_CommonPayActivity(PlaneCategory planeCategory)
        {
            return GetChoosePlane("CPA_" + planeCategory.ToString(), planeCategory, false);
        }

        public string GetChoosePlane_Group(GameMode gameMode)
        {
            return GetChoosePlane(gameMode.ToString(), (PlaneCategory)(-1));
        }

        public string GetChoosePlane_ChampionsLeague(GameMode gameMode, bool checkUsable = true)
        {
            var key = "ChoosePlaneChampionsLeague" + ((int)gameMode).ToString();
            if (choosePlaneDic.ContainsKey(key))
            {
                if (checkUsable)
                {
                    string choosedCode = choosePlaneDic[key];
                    string eggPlaneId = "";
                    string noEggPlaneId;
                    noEggPlaneId = PlaneCodeMgr.GetRealPlaneCode(choosedCode, out eggPlaneId);
                    if (string.IsNullOrEmpty(eggPlaneId))
                    {
                        if (!ProfileMgr.PlaneProfile.IsPlaneUsable(choosedCode))
                        {
                            return string.Empty;
                        }
                    
                        return noEggPlaneId;
                    }
                    else
                    {
                        if (!ProfileMgr.EggPlaneProfile.CanUseEggPlane(eggPlaneId))
                        {
                            return string.Empty;
                        }
                    
                        return eggPlaneId;
                    }
                }
                else
                {
                    return choosePlaneDic[key];
                }
            }

            return string.Empty;
        }

        public void SetChoosePlane_ChampionsLeague(GameMode gameMode, string planeCode)
        {
            var key = "ChoosePlaneChampionsLeague" + ((int)gameMode).ToString();
            if (choosePlaneDic.ContainsKey(key))
            {
                choosePlaneDic[key] = planeCode;
            }
            else
            {
                choosePlaneDic.Add(key, planeCode);
            }
            SaveChoosePlane();
        }

        public void SetChampionsRwdCanReceivePopPageShow(int seasonId)
        {
            var key = "ChampionsLeagueRwdShow_" + seasonId.ToString();
            Prefs.SetBool(key, true);
        }

        public bool GetChampionsRwdCanReceivePopPageShow(int seasonId)
        {
            var key = "ChampionsLeagueRwdShow_" + seasonId.ToString();
            return Prefs.HasKey(key) && Prefs.GetBool(key);
        }

        /// <summary>
        /// 记录无尽战争三个阶段每一个阶段的飞机配置
        /// </summary>
        /// <param name="planeCodes"></param>
        /// <param name="cat"></param>
        public void SetChoosePlanes_InfiniteBattle(List<string> planeCodes, string cat)
        {
            var key = "ChoosePlaneInfiniteBattle";

            var choice = new  Dictionary<string, object>();
            choice.Add("cat",cat);
            choice.Add("planes",planeCodes);

            if (choosePlaneDic.ContainsKey(key))
            {
                choosePlaneDic[key] = Json.Serialize(choice);
            }
            else
            {
                choosePlaneDic.Add(key, Json.Serialize(choice));
            }
            SaveChoosePlane();
        }

        public List<string> GetChoosePlanes_InfiniteBattle(string key)
        {
            var keyArea = "ChoosePlaneInfiniteBattle";

            if (choosePlaneDic.ContainsKey(keyArea))
            {
                var json = choosePlaneDic[keyArea];
                var choice = Json.Deserialize(json) as  Dictionary<string, object>;
                if(choice["cat"].ToString() != key || !choice.ContainsKey("planes") || choice["planes"] == null)
                    return null;

                return (choice["planes"] as List<object>).ConvertAll(o => o.ToString());
            }
            return null;
        }
        
        public void SetChoosePlane(string mode, PlaneCategory category, string planeCode)
        {
            var key = ChooseModeToKey(mode, category);
            if (string.IsNullOrEmpty(planeCode))
            {
                choosePlaneDic.Remove(key);
            }
            else
            {
                choosePlaneDic[key] = planeCode;
            }
            SaveChoosePlane();
        }

        public string GetChoosePlane(string mode, PlaneCategory category, bool checkUsable = true)
        {
            var key = ChooseModeToKey(mode, category);
            if (choosePlaneDic.ContainsKey(key))
            {
                string choosedCode = choosePlaneDic[key];

                if (!checkUsable)
                {
                    return choosedCode;
                }
                
                string eggPlaneId = "";
                string noEggPlaneId;
                noEggPlaneId = PlaneCodeMgr.GetRealPlaneCode(choosedCode, out eggPlaneId);
                if (string.IsNullOrEmpty(eggPlaneId))
                {
                    if (!ProfileMgr.PlaneProfile.IsPlaneUsable(noEggPlaneId))
                    {
                        return string.Empty;
                    }
                    
                    return noEggPlaneId;
                }
                
                if (!ProfileMgr.EggPlaneProfile.CanUseEggPlane(eggPlaneId))
                {
                    return string.Empty;
                }

                return eggPlaneId;
            }

            return string.Empty;
        }

        private static string ChooseModeToKey(string mode, PlaneCategory category)
        {
            var key = mode;
            switch (key)
            {
                case "ColSato":
                    key = "ColSato_" + category.ToString();
                    break;
                case "Territory":
                    key = "Territory_" + category.ToString();
                    break;
                case "LtGenVictor":
                    key = "LtGenVictor_" + category.ToString();
                    break;
                case "C_2v2":
                case "B_2v2":
                case "A_2v2":
                case "S_2v2":
                    key = "CPA_" + category.ToString();
                    break;
                case "PHOTON_VER_1V1":
                case "PHOTON_VER_2V2":
                case "PHOTON_VER_4V4":
                    key = "Group";
                    break;
            }
            return key;
        }
        #endregion

        #region 抽卡机 Gacha
        public string VungleShowRecord
        {
            get
            {
                return Prefs.GetString("VungleShowRecord", string.Empty);
            }
            set
            {
                Prefs.SetString("VungleShowRecord", value);
            }
        }
        #endregion
        #region 关卡宝箱

        private void LoadBattleChestEtc()
        {
            mapGotChest.Clear();
            try
            {
                var content = Prefs.GetString(Key_BattleChestEtc, string.Empty);
                if (!string.IsNullOrEmpty(content))
                {
                    var battleChestEtc = Json.Deserialize(content) as Dictionary<string, object>;
                    if (battleChestEtc != null)
                    {
                        foreach (var kv in battleChestEtc)
                        {
                            var k = kv.Key;
                            var v = Convert.ToInt32(kv.Value);
                            mapGotChest[k] = v;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debugger.LogError("宝箱槽位信息出错!");
                Debugger.LogError(e.StackTrace);
            }
        }

        public void SetBattleChestSlotMissionID(string slotId, int missionId)
        {
            mapGotChest[slotId] = missionId;
            SaveBattleChestEtc();
        }

        public int GetBattleChestSlotMissionID(string slotId)
        {
            if (!mapGotChest.TryGetValue(slotId, out var missionId))
            {
                missionId = -1;
            }
            return missionId;
        }

        private void SaveBattleChestEtc()
        {
            Prefs.SetString(Key_BattleChestEtc, Json.Serialize(mapGotChest));
        }        
        #endregion
        #region 本地数据的持久化保存

        #region Tutorial
        const string Tutorial_NewbieDay = "Tutorial_NewbieDay";   //新人日
        public string NewbieDay
        {
            get => Prefs.GetString(Tutorial_NewbieDay);
            set => Prefs.SetString(Tutorial_NewbieDay, value);
        }

        public void TryRecordNewbieDay(TutorialStage stage = TutorialStage.Stage_10)
        {
            if(stage == TutorialStage.Stage_10 && string.IsNullOrEmpty(NewbieDay))
            {
                NewbieDay = TimeManager.Inst.ClientTrustyNowTime.ToString("yyyy-MM-dd");
            }
        }
        const string Tutorial_CompletedStep = "Tutorial_CompletedStep";
        public string CompleteStepStr
        {
            get => Prefs.GetString(Tutorial_CompletedStep, string.Empty);
            set => Prefs.SetString(Tutorial_CompletedStep, value);
        }
        private List<string> _completedSteps;
        public List<string> CompleteSteps
        {
            get
            {
                if (_completedSteps == null)
                {
                    if (Json.Deserialize(CompleteStepStr) is List<object> stepList)
                    {
                        _completedSteps = stepList.Cast<string>().ToList();
                    }
                    else
                    {
                        _completedSteps = new List<string>();
                    }
                }
                return _completedSteps;
            }
        }
        #endregion Tutorial

        #region 举报

        private Dictionary<int, object> reportDict;
        public int ReportDataCount => reportDict?.Count ?? 0;
        private void TryLoadReportData()
        {
            if (this.reportDict == null)
            {
                var content = Prefs.GetString("ReportData", "[]");
                reportDict = new Dictionary<int, object>();
                var dict = Json.Deserialize<Dictionary<string, object>>(content);
                if (dict != null)
                {
                    foreach (var kv in dict)
                    {
                        reportDict.Add(int.Parse(kv.Key), kv.Value);
                    }
                }
            }
        }

        public bool CanReportPlayer(int playerId)
        {
            TryLoadReportData();
            if (!reportDict.ContainsKey(playerId))
                return true;
            
            var dt = TimeManager.Inst.GetServerTime(int.Parse(reportDict[playerId].ToString()));
            return !TimeManager.IsSameDay(dt, TimeManager.Inst.ServerNowTime);
        }

        public bool CanReceiveMsgFromPlayer(int playerId)
        {
            TryLoadReportData();
            if (!reportDict.ContainsKey(playerId))
                return true;
            var dt = TimeManager.Inst.GetServerTime(int.Parse(reportDict[playerId].ToString()));
            return (TimeManager.Inst.ServerNowTime - dt).TotalSeconds > 86400;
        }
        public void RecordReportData(int playerId)
        {
            TryLoadReportData();
            reportDict[playerId] = TimeManager.Inst.ServerTimestamp;
            Prefs.SetString("ReportData",Json.Serialize(reportDict));
        }
        public bool TryRefreshReportData()
        {
            TryLoadReportData();
            var needRemoveKeys = new List<int>();
            foreach(var kv in reportDict)
            {
                DateTime dt = TimeManager.Inst.GetServerTime(int.Parse(kv.Value.ToString()));
                if ((TimeManager.Inst.ServerNowTime - dt).TotalSeconds > 86400)
                    needRemoveKeys.Add(kv.Key);
            }
            if(needRemoveKeys.Count > 0)
            {
                foreach (var key in needRemoveKeys)
                {
                    reportDict.Remove(key);
                }

                Prefs.SetString("ReportData", Json.Serialize(reportDict));
                return true;
            }
            return false;

        }

        #endregion

        #region 自选头像

        public string OwnAvatar
        {
            get => Prefs.GetString("OwnAvatar", string.Empty);
            set => Prefs.SetString("OwnAvatar", value);
        }

        #endregion 
        #region 竞技机房公平竞技模式避免重复tip
        public bool DontTipSocialGlobalPrice
        {
            get
            {
                var tick = Prefs.GetInt("DontTipSocialGlobalPrice");
                return TimeUtil.IsSameDay(tick, TimeManager.Inst.ServerTimestamp, Singleton<UserProfile>.Inst.Zoom);
            }
            set => Prefs.SetInt("DontTipSocialGlobalPrice", value ? (int) TimeManager.Inst.ServerTimestamp : 0);
        }

        #endregion

        #region 公告跳转点击记录

        private void LoadCheckedRedirectToStoreBulletinRecord(string jsonCotnent)
        {
            checkedRedirectToStoreBulletin.Clear();

            if (Json.Deserialize(jsonCotnent) is List<object> list)
            {
                foreach (var it in list)
                {
                    var id = Convert.ToInt32(it);
                    checkedRedirectToStoreBulletin.Add(id);
                }
            }
        }

        public bool IsCheckedRedirectToStoreBulletin(int id)
        {
            return checkedRedirectToStoreBulletin.Contains(id);
        }

        public void AddCheckedRedirectToStoreBulletin(int id)
        {
            if (!checkedRedirectToStoreBulletin.Contains(id))
            {
                checkedRedirectToStoreBulletin.Add(id);
                Prefs.SetString("RedirectToStoreBulletin",Json.Serialize(checkedRedirectToStoreBulletin));
            }
        }

        #endregion

        #region 无尽战争时间记录
        public void SetTodayOpenInfiniteBattle(string time)
        {
            Prefs.SetString("TodayInfiniteBattleTime", time);
        }

        public string GetTodayOpenInfiniteBattle()
        {
            return Prefs.GetString("TodayInfiniteBattleTime", "");
        }
        #endregion
        public void SetAirBaseSeasonLevel(int seasonId, int level)
        {
            Prefs.SetInt($"AirBaseSeasonLevel_{seasonId}", level);
        }

        public int GetAirBaseSeasonLevel(int seasonId)
        {
            return Prefs.GetInt($"AirBaseSeasonLevel_{seasonId}", 0);
        }

        public void SetRankCompetitionActInBattleMark(int curIndex)
        {
            var key = "RankCompetitionInBattle" + TimeManager.Inst.ServerDateTimeAtServerTimeZoom.ToString("yy-MM-dd") + "_" + curIndex.ToString();
            Prefs.SetBool(key,true);
        }
        
        public bool GetRankCompetitionActInBattleMark(int curIndex)
        {
            var key = "RankCompetitionInBattle" + TimeManager.Inst.ServerDateTimeAtServerTimeZoom.ToString("yy-MM-dd") + "_" + curIndex.ToString();
            return Prefs.GetBool(key,false);
        }

        /// <summary>
        /// 记录本赛季本地获得的称号
        /// </summary>
        public void SetSeasonRank(string seasonStartAt,int rank)
        {
            Prefs.SetString("SeasonRank", $"{seasonStartAt}_{rank}");
        }
        /// <summary>
        /// 获得本地记录的赛季称号
        /// </summary>
        public (string seasonStartAt,int rank) GetSeasonRank()
        {
            var str = Prefs.GetString("SeasonRank", string.Empty);
            var strList = str.Split('_');
            if (strList.Length < 2)
                return (string.Empty, 0);

            return (strList[0], int.Parse(strList[1]));
        }
        #region old old
        public void DeleteCache(string storeKey)
        {
            Prefs.DeleteKey(storeKey);
        }

        public void LoadDic<T, R>(string storeKey, Dictionary<R, T> dic)
        {
            var content = Prefs.GetString(storeKey);
            try
            {
                if (!string.IsNullOrEmpty(content))
                {
                    var data = Json.Deserialize(content) as Dictionary<string, object>;
                    foreach (var it in data)
                    {
                        dic.Add((R)Convert.ChangeType(it.Key, typeof(R)), (T)Convert.ChangeType(it.Value, typeof(T)));
                    }
                }
                if (dic == null)
                {
                    dic = new Dictionary<R, T>();
                }
            }
            catch (Exception)
            {
            }
        }

        public void SaveDic<T, R>(string storeKey, Dictionary<T, R> dic)
        {
            Prefs.SetString(storeKey, Json.Serialize(dic));
        }

        public int LoadDic<T, R>(string storeKey, Dictionary<T, List<R>> dic)
        {
            var count = 0;
            var content = Prefs.GetString(storeKey);
            try
            {
                if (!string.IsNullOrEmpty(content))
                {
                    var data = Json.Deserialize(content) as Dictionary<string, object>;
                    foreach (var it in data)
                    {
                        var list = new List<R>();

                        var rawList = DataUtil.TryGetList(data, it.Key);

                        var length = rawList.Count;

                        for (int i = 0; i < length; i++)
                        {
                            list.Add((R)Convert.ChangeType(rawList[i], typeof(R)));
                        }

                        dic.Add((T)Convert.ChangeType(it.Key, typeof(T)), list);

                        count++;
                    }
                }
                if (dic == null)
                {
                    dic = new Dictionary<T, List<R>>();
                }
            }
            catch (Exception)
            {
            }

            return count;
        }

        public void SaveDic<T, R>(string storeKey, Dictionary<T, List<R>> dic)
        {
            Prefs.SetString(storeKey, Json.Serialize(dic));
        }

        public List<T> LoadList<T>(string storeKey)
        {
            var list = new List<T>();
            var content = Prefs.GetString(storeKey);
            try
            {
                if (!string.IsNullOrEmpty(content))
                {
                    var rawList = Json.Deserialize(content) as List<object>;
                    foreach (var it in rawList)
                    {
                        try
                        {
                            // Json.Serialize writes an enum as its name, which Convert.ChangeType
                            // cannot turn back into the enum.
                            list.Add(typeof(T).IsEnum
                                ? (T)Enum.Parse(typeof(T), it.ToString())
                                : (T)Convert.ChangeType(it, typeof(T)));
                        }
                        catch (Exception e)
                        {
                            Debugger.LogError("读取本地列表条目出错! " + storeKey);
                            Debugger.LogError(e.StackTrace);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debugger.LogError("读取本地列表出错! " + storeKey);
                Debugger.LogError(e.StackTrace);
            }

            return list;
        }

        public void SaveList<T>(string storeKey, List<T> list)
        {
            Prefs.SetString(storeKey, Json.Serialize(list));
        }

        public bool HasSaveKey(string storeKey)
        {
            return Prefs.HasKey(storeKey);
        }
        #endregion old old

        #region 观战 Spectator

        public bool AllowSpectator
        {
            get => Prefs.GetBool("AllowSpectator");
            set => Prefs.SetBool("AllowSpectator", value);
        }
        #endregion

        #region Season Rival 短赛季活动

        public int GetRookieRivalryRank(int actId, bool isAnim)
        {
            var key = isAnim ? $"RookieRivalryRankAnim_{actId}" : $"RookieRivalryRank_{actId}";
            return Prefs.GetInt(key, -1);
        }

        public void SetRookieRivalryRank(int actId, int rank, bool isAnim)
        {
            var key = isAnim ? $"RookieRivalryRankAnim_{actId}" : $"RookieRivalryRank_{actId}";
            Prefs.SetInt(key, rank <= 0 ? -1 : rank);
        }

        public int GetSeasonLotterySkipTweenId()
        {
            return Prefs.GetInt("SeasonLotterySkipTweenId", 0);
        }

        public void SetSeasonLotterySkipTweenId(int id)
        {
            Prefs.SetInt("SeasonLotterySkipTweenId", id);
        }

        public int GetSeasonLotteryDisableRemindExchangeId()
        {
            return Prefs.GetInt("SeasonLotteryDisableRemindExchangeId", 0);
        }
        
        public void SetSeasonLotteryDisableRemindExchange(int id)
        {
            Prefs.SetInt("SeasonLotteryDisableRemindExchangeId", id);
        }
        
        public int GetNewPlaneLotteryRemind()
        {
            return Prefs.GetInt("NewPlaneLotteryRemindId", 0);
        }
        
        public void SetNewPlaneLotteryRemind(int id)
        {
            Prefs.SetInt("NewPlaneLotteryRemindId", id);
        }

        public int GetSeasonGiftRemind()
        {
            return Prefs.GetInt("SeasonGiftRemindId", 0);
        }

        public void SetSeasonGiftRemind(int id)
        {
            Prefs.SetInt("SeasonGiftRemindId", id);
        }

        public int GetThemedEventExchangeRemindId()
        {
            return Prefs.GetInt("ThemedEventExchangeRemindId", 0);
        }

        public void SetThemedEventExchangeRemindId(int id)
        {
            Prefs.SetInt("ThemedEventExchangeRemindId", id);
        }
        #endregion

        #endregion

        #endregion
    }
}
