// The project's red-dot (badge) manager: works out and records each UGUIMark's state (own code from the callers).
using System;
using System.Collections.Generic;
using System.Reflection;
using Dravinix;
using UnityEngine;

namespace UIMark
{
    /// <summary>
    /// A mark's state comes from the MarkMgr method named by its activeFunc, else from the method
    /// tagged [MarkTag] with its id; a mark with neither shows when any of its children in the
    /// markMisc table shows. A click runs recordFunc when set, else records the mark as seen.
    /// </summary>
    public class MarkMgr : MonoSingletonAC<MarkMgr>
    {
        // Asset names: [0] dot, [1] tiny counter, [2] counter; sprites: [0] red, [1] green.
        public static readonly string[] MarkPrefab = { "UIMark_Point", "UIMark_PointNumTiny", "UIMark_PointNum" };
        public static readonly string[] MarkSprite = { "UIMark_Red", "UIMark_Green" };

        public GameObject[] defaultMark;
        public Sprite[] defaultSprite;

        readonly Dictionary<ConstMark, MethodInfo> _tagged = new Dictionary<ConstMark, MethodInfo>();
        const string MapLogKey = nameof(ConstMark.MapLog);

        public static void Init()
        {
            Inst.LoadAssets();
            Messenger.Broadcast(nameof(MSG.MSG_RefreshAllMark));
        }

        protected override void Construct()
        {
            foreach (var m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (m.GetCustomAttribute<MarkTagAttribute>() is MarkTagAttribute tag && m.GetParameters().Length == 0)
                    _tagged[tag.MarkId] = m;
        }

        protected override void Release() { }

        void LoadAssets()
        {
            if (defaultMark == null || defaultMark.Length < MarkPrefab.Length)
                defaultMark = Array.ConvertAll(MarkPrefab, n => Loader.UIPrefabLoader(n));
            if (defaultSprite == null || defaultSprite.Length < MarkSprite.Length)
                defaultSprite = Array.ConvertAll(MarkSprite, n => Loader.SpriteLoader(n));
        }

        public void MarkVisible(UGUIMark mark)
        {
            var val = Evaluate(mark.Id, mark.activeFunc, 0);
            if (val is int n) mark.ActiveTip(n);
            else mark.ActiveTip(val is bool b && b);
        }

        public void RecordMark(UGUIMark mark)
        {
            var m = string.IsNullOrEmpty(mark.recordFunc) ? null : FindMethod(mark.recordFunc);
            if (m != null) m.Invoke(this, m.GetParameters().Length == 1 ? new object[] { mark } : null);
            else MarkStorage.Inst.SingleUseClick(mark.MainKey, mark.SubKey ?? string.Empty);
        }

        object Evaluate(ConstMark id, string func, int depth)
        {
            var m = string.IsNullOrEmpty(func) ? null : FindMethod(func);
            if (m != null || _tagged.TryGetValue(id, out m)) return m.Invoke(this, null);
            var refs = depth < 16 ? CfgDataCollection.GetMarkMiscCfg().GetMarkMisc((int)id)?.referenceIds : null;
            if (refs == null) return false;
            foreach (var child in refs)
            {
                if (child == (int)id) continue;
                var v = Evaluate((ConstMark)child, null, depth + 1);
                if (v is bool b && b || v is int n && n > 0) return true;
            }
            return false;
        }

        MethodInfo FindMethod(string name) =>
            GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        /// <summary>Store gifts not seen today (1 or 0); with check false they are marked seen first.</summary>
        public static int StoreGiftMark(bool check)
        {
            int day = TimeManager.Inst.ServerNowTime.DayOfYear;
            if (!check) MarkStorage.Inst.CheckedDailyStoreGift(day);
            return MarkStorage.Inst.HaveDailyStoreGift(day) ? 1 : 0;
        }

        public static int GetAnniversaryRewardNum() =>
            ProfileMgr.AnniversaryEventProfile.GetCanReceiveRwdNum() + ProfileMgr.AnniversaryRankProfile.GetRewardNum(-1);

        /// <summary>Remembers how many map log entries the player has seen.</summary>
        public static void SaveMapLogRecordValue() =>
            MarkStorage.Inst.PeriodSet(MapLogKey, ProfileMgr.MapLogProfile.GetMapLogList().Count);

        [MarkTag(ConstMark.MapLog)]
        int MapLogMark() =>
            Math.Max(0, ProfileMgr.MapLogProfile.GetMapLogList().Count - MarkStorage.Inst.PeriodGet<int>(MapLogKey));

        public bool LegendMedalHint() => ProfileMgr.LocalUserProfile.GeneralMedalOpen;

        /// <summary>Any level reward reached and not yet received.</summary>
        public bool HasLevelRwd()
        {
            int pos = 0;
            foreach (var kv in CfgDataCollection.GetExpCfgData().GetExpReward())
                if (VelviVo.Profile_LevelReward.GetRewardStatus(kv.Key, pos++) == RewardTaskState.CanReceive) return true;
            return false;
        }
    }
}
