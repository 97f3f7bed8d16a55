/*
 * Drives the rank-competition activity panel. On bring-in it looks up the active activity config,
 * fills the background, time and description bindings, and starts two once-per-second timers.
 * RefreshLeftTime shows a countdown for the current in-battle stage. RefreshMark computes the
 * badge count from claimable rewards plus an unseen in-battle mark, and stores the daily battle
 * index it finds. OnTapGo reads that stored index to record the mark before opening the popup, so
 * it depends on RefreshMark having run. OnTapInfo builds an info page from the C, B, A and S
 * sub-rank configs.
 */
using UnityEngine;
using VelviVo;
using Dravinix;
using UIBinding;

namespace VelviVo {
    public class Activity_RankCompetition : AbstractPage {

        /// <summary>
        /// Only written by RefreshMark, through the out argument of GetInBattleStageCfgItem, and
        /// only on ticks where the claimable count is zero. OnTapGo passes it to
        /// SetRankCompetitionActInBattleMark.
        /// </summary>
        public int RankCompetitionActDailyBattleIndex;
        /// <summary>
        /// Cached on bring-in. The timers start only when it is non-null, and the tap handlers use
        /// it directly.
        /// </summary>
        private RankCompetitionActCfgItem ActCfgItem;

        [FieldBinding] public string Time { get { return _privateTimeProperty.GetValue(); } set { _privateTimeProperty.SetValue(value); } }
        private readonly Property<string> _privateTimeProperty = new Property<string>();

        [FieldBinding] public string Des { get { return _privateDesProperty.GetValue(); } set { _privateDesProperty.SetValue(value); } }
        private readonly Property<string> _privateDesProperty = new Property<string>();

        [FieldBinding] public string InBattleStageLeftTime { get { return _privateInBattleStageLeftTimeProperty.GetValue(); } set { _privateInBattleStageLeftTimeProperty.SetValue(value); } }
        private readonly Property<string> _privateInBattleStageLeftTimeProperty = new Property<string>();

        [FieldBinding] public string MarkCnt { get { return _privateMarkCntProperty.GetValue(); } set { _privateMarkCntProperty.SetValue(value); } }
        private readonly Property<string> _privateMarkCntProperty = new Property<string>();

        [FieldBinding] public string BgIcon { get { return _privateBgIconProperty.GetValue(); } set { _privateBgIconProperty.SetValue(value); } }
        private readonly Property<string> _privateBgIconProperty = new Property<string>();

        public override void OnCreate() {
        }

        public override void OnBringIn() {

            this.ActCfgItem = CfgDataCollection.GetRankCompetitionActCfgData().GetActiveActivity();
            // With no active activity the method returns before any binding is set or any timer
            // starts, so the badge and countdown are never refreshed.
            if (ActCfgItem == null) {
                return;
            }

            // The sprite name is derived from the config id: an Id of 3 gives
            // "ChallengeActivity_Bg_3".
            this.BgIcon = string.Format("ChallengeActivity_Bg_{0}", this.ActCfgItem.Id);

            ActivityInfo activity = MonoSingletonAC<ActivityManager>.Inst.GetActivity(ActivityType.RankCompetition);
            string tag = activity.tag;
            this.Time = activity.duration;
            this.Des = LocalizeUtils.GetActivityDes(tag);

            // A zero delay runs each refresh at once and then every second, until CancelInvoke in
            // OnDismiss stops both timers.
            InvokeRepeating("RefreshLeftTime", 0, 1);
            InvokeRepeating("RefreshMark", 0, 1);
        }

        public override void OnDismiss(bool destroyed) {
            // The badge text is cleared on dismiss, so a stale count does not show before the next
            // tick after bring-in.
            this.MarkCnt = "";
            CancelInvoke();
        }

        private void RefreshMark() {
            int cnt = MonoSingletonAC<ActivityManager>.Inst.GetCanReceiveCount(ActivityType.RankCompetition);
            int leftTime;
            // The in-battle mark adds to the count only when no reward is claimable. It needs an
            // active stage that the local profile has not yet marked for that battle index, and
            // then cnt becomes 1.
            if (cnt == 0) {
                if (ActCfgItem.GetInBattleStageCfgItem(out leftTime, out RankCompetitionActDailyBattleIndex) != null) {
                    if (!ProfileMgr.LocalUserProfile.GetRankCompetitionActInBattleMark(RankCompetitionActDailyBattleIndex)) {
                        cnt++;
                    }
                }
            }

            // Zero gives empty text, 1 to 9 give their digits, and anything larger gives "9+". For
            // example, cnt 12 shows "9+".
            this.MarkCnt = cnt == 0 ? string.Empty : cnt > 9 ? "9+" : cnt.ToString();
        }

        private void RefreshLeftTime() {
            int leftTime, index;
            RankCompetitionSubRankCfgItem cfgItem;
            // The stage index is discarded here; only the stage config and its remaining seconds
            // matter.
            cfgItem = ActCfgItem.GetInBattleStageCfgItem(out leftTime, out index);
            //非活跃
            if (cfgItem == null || leftTime <= 0) {
                // With no stage, or with the time used up, the countdown text is emptied.
                this.InBattleStageLeftTime = "";
                return;
            }

            // The localized text gets the stage category and the formatted remaining seconds as
            // arguments.
            string str = global::LanguageManager.GetValue("CurrentChallengeCountDown", cfgItem.Cat, TimeFormatter.FormatTime(leftTime));
            this.InBattleStageLeftTime = str;
        }

        private void OnTapGo() {
            RankCompetitionSubRankCfgItem cfgItem = ActCfgItem.GetActiveCfgItem();
            // "C" is the fallback category whenever no sub-rank is currently active.
            string cat = "C";
            if (cfgItem != null) {
                cat = cfgItem.Cat;
            }

            // Any non-empty badge triggers this, including one caused only by claimable rewards.
            // The mark is stored for the last index RefreshMark found, and later ticks then stop
            // counting it.
            if (!string.IsNullOrEmpty(this.MarkCnt)) {
                ProfileMgr.LocalUserProfile.SetRankCompetitionActInBattleMark(RankCompetitionActDailyBattleIndex);
            }

            PageMgr.ShowPopPage("PopPage_RankCompetition", PageParam.Hash("cat", cat));
        }

        private void OnTapInfo() {
            // The four sub-rank configs are fetched by category. Each supplies a period for the
            // sprint-time section.
            var subCfg = ActCfgItem.GetSubRankCfgItem("C");
            var subCfg01 = ActCfgItem.GetSubRankCfgItem("B");
            var subCfg02 = ActCfgItem.GetSubRankCfgItem("A");
            var subCfg03 = ActCfgItem.GetSubRankCfgItem("S");

            //说明
            string time = string.Format("{0:yyyy-M-d}~{1:yyyy-M-d}", subCfg.Period.startTime, subCfg.Period.endTime);
            // The "yyyy-M-d" format pads neither month nor day.
            string time01 = string.Format("{0:yyyy-M-d}~{1:yyyy-M-d}", subCfg01.Period.startTime, subCfg01.Period.endTime);
            string time02 = string.Format("{0:yyyy-M-d}~{1:yyyy-M-d}", subCfg02.Period.startTime, subCfg02.Period.endTime);
            string time03 = string.Format("{0:yyyy-M-d}~{1:yyyy-M-d}", subCfg03.Period.startTime, subCfg03.Period.endTime);
            // The China build uses a different text key. Both keys receive the four ranges in C,
            // B, A, S order, and the result is split into lines.
            string[] des1 = global::LanguageManager.GetValue(GameConfigExtensions.IsChinaVersion() ? "SprintTimeDes" : "SprintTimeDes_Global", time, time01, time02, time03).Split('\n');
            // The rule targets are read only from the C sub-rank, under the keys "K", "V" and "D".
            var target1 = subCfg.StageTarget["K"];
            var target2 = subCfg.StageTarget["V"];
            var target3 = subCfg.StageTarget["D"];     
            string[] des2 = global::LanguageManager.GetValue("EventRuleIntro", target1.target, target2.target, target3.target).Split('\n');

            // The page gets four titled sections. The first three pass line arrays; the last
            // passes a single unsplit string.
            PageHepler.ShowInfoPageWithTitle(
                global::LanguageManager.GetValue("LeaderboardSprintIntroTitle"),
                global::LanguageManager.GetValue("SprintTime"), des1,
                global::LanguageManager.GetValue("EventRule"), des2, 
                global::LanguageManager.GetValue("RankingRewardIntro"), global::LanguageManager.GetValue("RankingRewardIntroDes").Split('\n'),
                global::LanguageManager.GetValue("SprintGiftIntro"), global::LanguageManager.GetValue("SprintGiftIntroDes")
            );
        }
    }
}
