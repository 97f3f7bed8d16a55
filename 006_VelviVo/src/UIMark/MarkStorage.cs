/*
 * Keeps per-player "seen" records for UI badges in three local stores and saves them through
 * ProfileMgr.LocalUserProfile. Single-use records map a main key to the sub keys already clicked,
 * and the empty sub key stands for the main key itself. Multiple-use records are a list of keys
 * waiting for a click. Period records keep the last period text seen per key, so a badge comes
 * back whenever the period changes. Construct loads all three stores and folds the single-use
 * clicks kept in the temporary store into the main one; the typed properties and Have/Checked
 * pairs only pick a key for each feature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dravinix;
using Utils = Dravinix.Utils;

namespace UIMark
{
    /// <summary>
    /// Reached as MarkStorage.Inst; all state lives in the fields at the end of the class, which
    /// Construct fills.
    /// </summary>
    public class MarkStorage : MonoSingletonAC<MarkStorage>
    {
        /// <summary>
        /// The getter is true until the key is recorded. Assigning false records it, while
        /// assigning true is ignored, so these flags only go one way. The properties below follow
        /// the same pattern.
        /// </summary>
        public bool NeedCheckGroupPage
        {
            get => NeedSingleClick(CusMarkId.CheckGroupPage);
            set { if (!value) SingleUseClick(CusMarkId.CheckGroupPage); }
        }

        public bool NeedCheckFriendPage
        {
            get => NeedSingleClick(CusMarkId.CheckFriendPage);
            set { if (!value) SingleUseClick(CusMarkId.CheckFriendPage); }
        }

        public bool NeedCheckTeamPage
        {
            get => NeedSingleClick(CusMarkId.CheckTeamPage);
            set { if (!value) SingleUseClick(CusMarkId.CheckTeamPage); }
        }

        /// <summary>
        /// The key is the text of the ConstMark member name through nameof, so renaming that member
        /// changes the stored key and old records stop matching.
        /// </summary>
        public bool NeedCheckFirstRewardPage
        {
            get => NeedSingleClick(nameof(ConstMark.CheckFirstRewardPageRed));
            set { if (!value) SingleUseClick(nameof(ConstMark.CheckFirstRewardPageRed)); }
        }

        public bool NeedCheckCommonUserGuide
        {
            get => NeedSingleClick(nameof(ConstMark.CheckCommonUserGuideMark));
            set { if (!value) SingleUseClick(nameof(ConstMark.CheckCommonUserGuideMark)); }
        }

        public bool NeedCheckPrivacy
        {
            get => NeedSingleClick(nameof(ConstMark.CheckPrivacyMark));
            set { if (!value) SingleUseClick(nameof(ConstMark.CheckPrivacyMark)); }
        }

        public bool NeedCheckSettingCustom
        {
            get => NeedSingleClick(nameof(ConstMark.CheckSettingCustomMark));
            set { if (!value) SingleUseClick(nameof(ConstMark.CheckSettingCustomMark)); }
        }

        /// <summary>
        /// This is false whenever Utils.NeedBindAccount() is false, whatever is recorded; the
        /// &amp;&amp; then skips the storage lookup.
        /// </summary>
        public bool NeedCheckSettingBindAccount
        {
            get => Utils.NeedBindAccount() && NeedSingleClick(nameof(ConstMark.CheckSettingBindAccountMark));
            set { if (!value) SingleUseClick(nameof(ConstMark.CheckSettingBindAccountMark)); }
        }

        /// <summary>
        /// The index text is the sub key, so each index is recorded on its own: checking index 2
        /// leaves index 3 still needing a click.
        /// </summary>
        public bool NeedCheckPilotExchangePage(int idx) => NeedSingleClick(CusMarkId.PilotExchange, idx.ToString());

        public void CheckedPilotExchangePage(int idx) => SingleUseClick(CusMarkId.PilotExchange, idx.ToString());

        /// <summary>
        /// In each Have/Checked pair, Have is true until Checked stores that exact value, and it
        /// turns true again for a different value. For example, stored 5 and asked 6 gives true.
        /// </summary>
        public bool HaveFestivalGift(int festivalId) => NeedPeriodClick(CusMarkId.FestivalGift, festivalId);

        public void CheckedFestivalGift(int festivalId) => PeriodSet(CusMarkId.FestivalGift, festivalId);

        public bool HaveFestivalPush(int productId) => NeedPeriodClick(CusMarkId.FestivalPush, productId);

        public void CheckedFestivalPush(int productId) => PeriodSet(CusMarkId.FestivalPush, productId);

        public bool HaveUsualPush(string pushPlaneCode) => NeedPeriodClick(CusMarkId.UsualPush, pushPlaneCode);

        public void CheckedUsualPush(string pushPlaneCode) => PeriodSet(CusMarkId.UsualPush, pushPlaneCode);

        public bool HaveNewPlayerGift(int status) => NeedPeriodClick(CusMarkId.NewPlayerGift, status);

        public void CheckedNewPlayerGift(int status) => PeriodSet(CusMarkId.NewPlayerGift, status);

        public bool HaveDailyStoreGift(int day) => NeedPeriodClick(CusMarkId.DailyStoreGift, day);

        public void CheckedDailyStoreGift(int day) => PeriodSet(CusMarkId.DailyStoreGift, day);
        
        public bool NeedCheckWorldMap
        {
            get => NeedSingleClick(nameof(ConstMark.CheckWorldMapMark));
            set { if (!value) SingleUseClick(nameof(ConstMark.CheckWorldMapMark)); }
        }

        public bool IsInTerritoryPeriod(int period) => NeedPeriodClick(nameof(ConstMark.TerritoryPeriodMark), period);

        public void CheckTerritoryPeriod(int period) => PeriodSet(nameof(ConstMark.TerritoryPeriodMark), period);

        /// <summary>
        /// Counts the listed props for which MiscResProfile.IsResEnough accepts the configured
        /// limit for the player's current level. For example, if 3 of the 10 codes pass, it returns
        /// 3.
        /// </summary>
        public int GetBpPropFullStockCount()
        {
            PeriodGet<int>(CusMarkId.SubBpProp);
            var cfg = CfgDataCollection.GetBpPropMiscCfgData();
            int lv = Singleton<UserProfile>.Inst.Level;

            int count = 0;
            for (int i = 0; i < blueprintPropList.Count; i++)
            {
                string prop = blueprintPropList[i];
                var limitN = cfg.GetLimitAmount(prop, lv);
                if (ProfileMgr.MiscResProfile.IsResEnough(prop, limitN)) count++;
            }

            return count;
        }

        /// <summary>
        /// Every change is saved as it is made, which is why Release has nothing to flush.
        /// </summary>
        protected override void Construct()
        {
            LoadCommonDic();
        }

        protected override void Release()
        {
        }

        /// <summary>
        /// The temporary store holds single-use clicks saved since the last merge. They are unioned
        /// into the main store and the main store is saved; only then is the temporary key deleted,
        /// so those clicks still exist in storage until the merge has been written. tmpSingleUseDic
        /// itself starts empty on each run.
        /// </summary>
        private void LoadCommonDic()
        {
            var tmpDic = new Dictionary<string, List<string>>();
            LoadDic<string, string>(TMP_SINGLE_USE, tmpDic);
            LoadDic<string, string>(SINGLE_USE, singleUseDic);
            CombineDicToA(singleUseDic, tmpDic);
            SaveDic<string, string>(SINGLE_USE, singleUseDic);
            DeleteCache(TMP_SINGLE_USE);
            multipleUseList = LoadList<string>(MULTIPLE_USE);
            LoadDic<string, string>(PERIOD_USE, periodUseDic);
        }

        /// <summary>
        /// Merges b into a key by key. Shared keys get the union of both lists without duplicates:
        /// a[k]=[""] and b[k]=["","3"] give ["","3"]. New keys take b's list object.
        /// </summary>
        private void CombineDicToA<T, TR>(Dictionary<T, List<TR>> a, Dictionary<T, List<TR>> b)
        {
            foreach (var kv in b)
            {
                if (a == null)
                {
                    a = new Dictionary<T, List<TR>>();
                }

                if (a.ContainsKey(kv.Key))
                {
                    a[kv.Key] = a[kv.Key].Union(kv.Value).ToList();
                }
                else
                {
                    a.Add(kv.Key, kv.Value);
                }
            }
        }

        public void SingleUseClick(CusMarkId mainKey, params string[] subKeys)
        {
            SingleUseClick(mainKey.ToString(), subKeys);
        }

        /// <summary>
        /// Except drops sub keys already recorded and also repeats in the input: recorded ["1"] and
        /// given ["1","2","2"] leaves ["2"], which is then journaled and added. Only the temporary
        /// store is written here; the main store is saved at the next Construct. A null array does
        /// nothing.
        /// </summary>
        public void SingleUseClick(string mainKey, params string[] subKeys)
        {
            if (subKeys == null)
            {
                return;
            }

            if (!singleUseDic.ContainsKey(mainKey))
            {
                singleUseDic.Add(mainKey, new List<string>());
            }

            subKeys = subKeys.Except(singleUseDic[mainKey]).ToArray();
            AddToTmpDic(mainKey, subKeys);
            singleUseDic[mainKey].AddRange(subKeys);
        }

        public void SingleUseClick(CusMarkId mainKey)
        {
            SingleUseClick(mainKey.ToString());
        }

        /// <summary>
        /// Records the main key itself as the empty sub key, which is what NeedSingleClick checks
        /// by default; repeated calls change nothing.
        /// </summary>
        public void SingleUseClick(string mainKey)
        {
            if (!singleUseDic.ContainsKey(mainKey))
            {
                AddToTmpDic(mainKey, string.Empty);
                singleUseDic.Add(mainKey, new List<string> {string.Empty});
                return;
            }

            if (!singleUseDic[mainKey].Contains(string.Empty))
            {
                AddToTmpDic(mainKey, string.Empty);
                singleUseDic[mainKey].Add(string.Empty);
            }
        }

        /// <summary>
        /// Appends to this run's journal and saves the whole journal on every call, so each click
        /// is stored at once.
        /// </summary>
        private void AddToTmpDic(string mainKey, params string[] subKey)
        {
            if (!tmpSingleUseDic.ContainsKey(mainKey))
            {
                tmpSingleUseDic.Add(mainKey, new List<string>());
            }

            tmpSingleUseDic[mainKey].AddRange(subKey);
            SaveDic<string, string>(TMP_SINGLE_USE, tmpSingleUseDic);
        }

        public void MultipleUseClick(CusMarkId mainKey)
        {
            MultipleUseClick(mainKey.ToString());
        }

        /// <summary>
        /// Clears a waiting key and saves only if the key was in the list.
        /// </summary>
        public void MultipleUseClick(string mainKey)
        {
            if (multipleUseList.Remove(mainKey))
            {
                SaveList(MULTIPLE_USE, multipleUseList);
            }
        }

        public void MultipleUseSet(CusMarkId mainKey)
        {
            MultipleUseSet(mainKey.ToString());
        }

        /// <summary>
        /// Marks a key as waiting and saves only when it was not already present.
        /// </summary>
        public void MultipleUseSet(string mainKey)
        {
            if (!multipleUseList.Contains(mainKey))
            {
                multipleUseList.Add(mainKey);
                SaveList(MULTIPLE_USE, multipleUseList);
            }
        }

        /// <summary>
        /// Union also removes duplicates, and the list is saved only if it grew: ["a"] plus
        /// ("a","b") becomes ["a","b"] and is saved.
        /// </summary>
        public void MultipleUseSet(params string[] keys)
        {
            int oldCount = multipleUseList.Count;
            multipleUseList = multipleUseList.Union(keys).ToList();
            if (oldCount < multipleUseList.Count)
            {
                SaveList(MULTIPLE_USE, multipleUseList);
            }
        }

        public void PeriodSet<T>(CusMarkId mainKey, T period)
        {
            PeriodSet(mainKey.ToString(), period);
        }

        /// <summary>
        /// Stores the period as its ToString text and saves only when the key is new or the text
        /// changed. Because the comparison is by text, int 3 and string "3" count as the same
        /// period.
        /// </summary>
        public void PeriodSet<T>(string mainKey, T period)
        {
            string periodStr = period.ToString();
            if (!periodUseDic.ContainsKey(mainKey))
            {
                periodUseDic.Add(mainKey, periodStr);
                SaveDic<string, string>(PERIOD_USE, periodUseDic);
                return;
            }

            if (!periodUseDic[mainKey].Equals(periodStr))
            {
                periodUseDic[mainKey] = periodStr;
                SaveDic<string, string>(PERIOD_USE, periodUseDic);
            }
        }

        public bool NeedSingleClick(CusMarkId mainKey, string subKey = "")
        {
            return NeedSingleClick(mainKey.ToString(), subKey);
        }

        /// <summary>
        /// True when the main key has no record or lacks this sub key; the default empty sub key
        /// asks about the main key itself.
        /// </summary>
        public bool NeedSingleClick(string mainKey, string subKey = "")
        {
            return !singleUseDic.ContainsKey(mainKey) || !singleUseDic[mainKey].Contains(subKey);
        }

        public bool NeedMultipleClick(CusMarkId mainKey)
        {
            return NeedMultipleClick(mainKey.ToString());
        }

        /// <summary>
        /// True while the key is set and not yet clicked.
        /// </summary>
        public bool NeedMultipleClick(string mainKey)
        {
            return multipleUseList.Contains(mainKey);
        }

        public bool NeedPeriodClick<T>(CusMarkId mainKey, T period)
        {
            return NeedPeriodClick(mainKey.ToString(), period);
        }

        /// <summary>
        /// True when no period is stored or the stored text differs from period.ToString(). With
        /// "4" stored, asking 4 gives false and asking 5 gives true.
        /// </summary>
        public bool NeedPeriodClick<T>(string mainKey, T period)
        {
            return !periodUseDic.TryGetValue(mainKey, out var stored) || !stored.Equals(period.ToString());
        }

        public bool PeriodHasKey(CusMarkId mainKey)
        {
            return PeriodHasKey(mainKey.ToString());
        }

        public bool PeriodHasKey(string mainKey)
        {
            return periodUseDic.ContainsKey(mainKey);
        }

        public T PeriodGet<T>(CusMarkId mainKey)
        {
            return PeriodGet<T>(mainKey.ToString());
        }

        /// <summary>
        /// Returns default(T) for a missing key. Otherwise it converts the stored text with
        /// Convert.ChangeType, which throws when the text does not fit T, such as "abc" as int.
        /// </summary>
        public T PeriodGet<T>(string mainKey)
        {
            if (!periodUseDic.TryGetValue(mainKey, out var stored))
            {
                return default(T);
            }

            return (T) Convert.ChangeType(stored, typeof(T));
        }

        /// <summary>
        /// These static members pass straight through to ProfileMgr.LocalUserProfile, keyed by the
        /// store names at the end of the class.
        /// </summary>
        public static void DeleteCache(string storeKey)
        {
            ProfileMgr.LocalUserProfile.DeleteCache(storeKey);
        }

        public static void LoadDic<T, R>(string storeKey, Dictionary<R, T> dic)
        {
            ProfileMgr.LocalUserProfile.LoadDic<T, R>(storeKey, dic);
        }

        public static void SaveDic<T, R>(string storeKey, Dictionary<T, R> dic)
        {
            ProfileMgr.LocalUserProfile.SaveDic<T, R>(storeKey, dic);
        }

        /// <summary>
        /// This overload is chosen for dictionaries of lists, like the single-use stores; the one
        /// above takes plain key-value dictionaries, like the period store.
        /// </summary>
        public static int LoadDic<T, R>(string storeKey, Dictionary<T, List<R>> dic)
        {
            return ProfileMgr.LocalUserProfile.LoadDic<T, R>(storeKey, dic);
        }

        public static void SaveDic<T, R>(string storeKey, Dictionary<T, List<R>> dic)
        {
            ProfileMgr.LocalUserProfile.SaveDic<T, R>(storeKey, dic);
        }

        public static List<T> LoadList<T>(string storeKey)
        {
            return ProfileMgr.LocalUserProfile.LoadList<T>(storeKey);
        }

        public static void SaveList<T>(string storeKey, List<T> list)
        {
            ProfileMgr.LocalUserProfile.SaveList<T>(storeKey, list);
        }

        public static bool HasSaveKey(string storeKey)
        {
            return ProfileMgr.LocalUserProfile.HasSaveKey(storeKey);
        }

        /// <summary>
        /// Prop codes counted by GetBpPropFullStockCount, each checked against its level limit from
        /// config.
        /// </summary>
        private readonly List<string> blueprintPropList = new List<string>
        {
            "LTZHK_C", "LTZHK_B", "LTZHK_A", "LTZHK_S", "LTJZ_C", "LTJZ_B", "LTJZ_A", "LTJZ_S", "LTJZ_RY", "CJJB"
        };

        /// <summary>
        /// Maps a main key to its clicked sub keys, with the empty string standing for the main key
        /// itself; it is saved whole only during Construct.
        /// </summary>
        private Dictionary<string, List<string>> singleUseDic = new Dictionary<string, List<string>>();
        /// <summary>
        /// Keys waiting for a click; the list is replaced when loaded and by
        /// MultipleUseSet(params).
        /// </summary>
        private List<string> multipleUseList = new List<string>();
        /// <summary>
        /// Sub keys clicked during this run, saved under TMP_SINGLE_USE on every click and merged
        /// into the main store at the next Construct.
        /// </summary>
        private Dictionary<string, List<string>> tmpSingleUseDic = new Dictionary<string, List<string>>();
        /// <summary>
        /// Maps a main key to the last period recorded, as text.
        /// </summary>
        private Dictionary<string, string> periodUseDic = new Dictionary<string, string>();

        /// <summary>
        /// Storage keys; changing one leaves data saved under the old name unread.
        /// </summary>
        private readonly string SINGLE_USE = "singleUse";
        private readonly string MULTIPLE_USE = "multipleUse";
        private readonly string TMP_SINGLE_USE = "tmpSingleUse";
        private readonly string PERIOD_USE = "periodUse";
    }

    #region Mark Utils
    /// <summary>
    /// Tags a mark method with the ConstMark it serves and a Record flag; the subclasses below put
    /// it on their refresh handlers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MarkTagAttribute : Attribute
    {
        public ConstMark MarkId;
        public bool Record;

        public MarkTagAttribute(ConstMark markId, bool record = false)
        {
            MarkId = markId;
            Record = record;
        }
    }
    #endregion
}
