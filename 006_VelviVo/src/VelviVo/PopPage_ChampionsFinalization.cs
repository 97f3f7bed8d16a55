/*
 * Drives the finalization-stage popup of the champions league. It picks a season config, refreshes
 * season time, rank, score and challenge availability once per second, and opens the challenge
 * popup when allowed. OnBringIn resolves cfgItem and starts the repeating RefershPerSecond, which
 * OnDismiss cancels. When the ChampionsFromBeBattle flag popped from SGData is true,
 * OnFinishBringIn re-evaluates CanTapChallenge and calls _tapChallenge without tips.
 * CanTapChallenge, fed by Forbid2Joined and today's loss count, is the gate _tapChallenge checks
 * before opening the challenge page.
 */
using UIBinding;
using Dravinix;
using Dravinix.Base.EF5;

namespace VelviVo {
    /// <summary>
    /// 属性绑定对决赛弹窗上下文对象
    /// <para>对应场景节点: PopPage_ChampionsFinalization</para>
    /// </summary>
    public class PopPage_ChampionsFinalization : AbstractPage
    {
        private readonly Property<string> _privateSeasonTitleProperty = new Property<string>();
        private readonly Property<string> _privateSeasonTimeProperty = new Property<string>();
        private readonly Property<int> _privateSeasonScoreProperty = new Property<int>();
        private readonly Property<string> _privateSeasonRankProperty = new Property<string>();
        private readonly Property<string> _privateBattleLeftTimeProperty = new Property<string>();
        private readonly Property<bool> _privateCanTapChallengeProperty = new Property<bool>();
        private readonly Property<bool> _privateOutOfChampionsFinalizationProperty = new Property<bool>();
        private readonly Property<bool> _privateIsGlobalProperty = new Property<bool>();
        private readonly Property<bool> _privateInChampionsFinalizationProperty = new Property<bool>();

        /// <summary>
        /// 对决赛标题
        /// <para>对应节点对象: PopPage_ChampionsFinalization(AbstractPage) / Frame/TitleBackSection/TitleText (TextMeshProUGUI)</para>
        /// </summary>
        public string SeasonTitle
        {
            get { return _privateSeasonTitleProperty.GetValue(); }
            set { _privateSeasonTitleProperty.SetValue(value); }
        }

        /// <summary>
        /// 对决赛时间
        /// <para>对应节点对象: PopPage_ChampionsFinalization(AbstractPage) / Frame/FightingFinalsInformation/TheRemainingTimeText/Time (TextMeshProUGUI)</para>
        /// </summary>
        public string SeasonTime
        {
            get { return _privateSeasonTimeProperty.GetValue(); }
            set { _privateSeasonTimeProperty.SetValue(value); }
        }

        /// <summary>
        /// 玩家本人积分
        /// <para>对应节点对象: PopPage_ChampionsFinalization(AbstractPage) / Frame/FightingFinalsInformation/MyScore/NumberText (TextMeshProUGUI)</para>
        /// </summary>
        public int SeasonScore
        {
            get { return _privateSeasonScoreProperty.GetValue(); }
            set { _privateSeasonScoreProperty.SetValue(value); }
        }

        /// <summary>
        /// 玩家本人排名
        /// <para>对应节点对象: PopPage_ChampionsFinalization(AbstractPage) / Frame/FightingFinalsInformation/MyRanking/NumberText (TextMeshProUGUI)</para>
        /// </summary>
        public string SeasonRank
        {
            get { return _privateSeasonRankProperty.GetValue(); }
            set { _privateSeasonRankProperty.SetValue(value); }
        }

        /// <summary>
        /// 当前场次对决赛剩余时间
        /// <para>对应节点对象: PopPage_ChampionsFinalization(AbstractPage) / Frame/FightingFinalsInformation/CurrentTheRemainingTimeText/Time (TextMeshProUGUI)</para>
        /// </summary>
        public string BattleLeftTime
        {
            get { return _privateBattleLeftTimeProperty.GetValue(); }
            set { _privateBattleLeftTimeProperty.SetValue(value); }
        }

        /// <summary>
        /// 对象显隐
        /// <para>对应节点对象: PopPage_ChampionsFinalization(AbstractPage) / Frame/TimeButton</para>
        /// </summary>
        public bool CanTapChallenge
        {
            get { return _privateCanTapChallengeProperty.GetValue(); }
            set { _privateCanTapChallengeProperty.SetValue(value); }
        }

        /// <summary>
        /// 对象显隐
        /// <para>对应节点对象: PopPage_ChampionsFinalization(AbstractPage) / Frame/End</para>
        /// </summary>
        public bool OutOfChampionsFinalization
        {
            get { return _privateOutOfChampionsFinalizationProperty.GetValue(); }
            set { _privateOutOfChampionsFinalizationProperty.SetValue(value); }
        }

        /// <summary>
        /// 对象显隐
        /// <para>对应节点对象: PopPage_ChampionsFinalization(AbstractPage) / Frame/ChallengeButton</para>
        /// </summary>
        public bool IsGlobal
        {
            get { return _privateIsGlobalProperty.GetValue(); }
            set { _privateIsGlobalProperty.SetValue(value); }
        }

        /// <summary>
        /// 对象显隐
        /// <para>对应节点对象: PopPage_ChampionsFinalization(AbstractPage) / Frame/FightingFinalsInformation</para>
        /// </summary>
        public bool InChampionsFinalization
        {
            get { return _privateInChampionsFinalizationProperty.GetValue(); }
            set { _privateInChampionsFinalizationProperty.SetValue(value); }
        }

        public override void OnCreate()
        {
            // Computed once at creation; the bound challenge button is shown only when
            // IsChinaVersion returns false.
            IsGlobal = !GameConfigExtensions.IsChinaVersion();
        }

        private ChampionsLeagueCfgItem cfgItem = null;
        public override void OnBringIn()
        {
            // A cfgItem passed by the opener takes priority; the active season is looked up only
            // when none was passed.
            cfgItem = Param.Get<ChampionsLeagueCfgItem>("cfgItem");
            if (cfgItem == null) { // 读取当前对决赛的cfgItem
                cfgItem = CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
            }

            // With no season config the page opens with no title and no timer, so none of the
            // per-second fields are updated.
            if (cfgItem == null) {
                return;
            }

            SeasonTitle = LanguageManager.GetValue("ChampionsCupKnockOut", cfgItem.SeasonId).ToTitleUpper();
            // Unity calls the method named by this string, first with no delay and then every
            // second. The string must match the method name exactly, and OnDismiss cancels it by
            // the same name.
            InvokeRepeating("RefershPerSecond", 0, 1);
        }

        public override void OnFinishBringIn()
        {
            base.OnFinishBringIn();
            // Takes the challenge path only when this SGData flag is true. It applies the same
            // eligibility rule as RefershPerSecond directly, so _tapChallenge sees a freshly
            // computed value.
            if (SGData.PopBool("ChampionsFromBeBattle", false, SGData.DataScope.Game)) {
                int left;
                if (cfgItem != null && cfgItem.IsInFinalizationBattleTime(out left, ProfileMgr.ChampionsLeagueProfile.TodayJoinedBattleIndex)) { //在对决赛中，而且是对决战时间，可以点击挑战
                    // Five or more losses today close the challenge regardless of the forbid rule.
                    if (ProfileMgr.ChampionsLeagueProfile.TodayLoseCnt >= 5) { //当天的失败次数已经大于五次
                        //今日挑战次数已用尽
                        CanTapChallenge = false;
                    } else {
                        CanTapChallenge = !Forbid2Joined;
                    }
                }

                // Called with showTips false: if challenge is allowed the challenge popup opens,
                // otherwise nothing is shown.
                _tapChallenge(false);
            }
            InChampionsFinalization = cfgItem != null && cfgItem.IsInFinalization();
        }
        
        public override void OnDismiss(bool destroyed)
        {
            base.OnDismiss(destroyed);
            CancelInvoke("RefershPerSecond");
        }

        private void RefershPerSecond() {
            if (cfgItem == null) { // 读取当前对决赛的cfgItem
                cfgItem = CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
            }
            // With no active season, every bound value is reset and the page is marked as outside
            // the finalization.
            if (cfgItem == null) {
                SeasonTitle = "";
                SeasonTime = "";
                BattleLeftTime = "";
                SeasonScore = 0;
                SeasonRank = LanguageManager.GetValue("NotListed");
                CanTapChallenge = false;
                OutOfChampionsFinalization = true;
                return;
            }
            
            var rank = ProfileMgr.ChampionsLeagueProfile.FinalizationRank;
            SeasonScore = ProfileMgr.ChampionsLeagueProfile.TotalScore;
            // A rank of 0 shows NotListed; any other rank, for example 7, is formatted through
            // RankingNumber.
            if (rank != 0) {
                SeasonRank = LanguageManager.GetValue("RankingNumber", rank);
            } else {
                SeasonRank = LanguageManager.GetValue("NotListed");
            }

            if (!cfgItem.IsInFinalization()) { //不在对决赛时间内
                SeasonTime = LanguageManager.GetValue("KnockOutIsOver");
                BattleLeftTime = "";
                CanTapChallenge = false;
                OutOfChampionsFinalization = true;
                return;
            }
            OutOfChampionsFinalization = false;
            
            int timeLeft = 0;
            // Inside a battle window, timeLeft is what remains of that window and is shown with
            // KnockOutInProgress. Today's joined battle index selects which window is checked.
            if (cfgItem.IsInFinalizationBattleTime(out timeLeft, ProfileMgr.ChampionsLeagueProfile.TodayJoinedBattleIndex)) { //在对决赛中，而且是对决战时间，可以点击挑战
                if (ProfileMgr.ChampionsLeagueProfile.TodayLoseCnt >= 5) { //当天的失败次数已经大于五次
                    //今日挑战次数已用尽
                    CanTapChallenge = false;
                } else {
                    CanTapChallenge = !Forbid2Joined;
                }
                BattleLeftTime = LanguageManager.GetValue("KnockOutInProgress", TimeFormatter.FormatTime(timeLeft));
            } else {
                CanTapChallenge = false;
                // Outside a window, a positive time to the next window shows a countdown. Zero or
                // less means no window remains, and the page is marked out.
                timeLeft = cfgItem.GetNextFinalizationBattleLeftTime(ProfileMgr.ChampionsLeagueProfile.TodayJoinedBattleIndex);
                if (timeLeft > 0) { //在对决赛内，但是没有进入时间
                    BattleLeftTime = LanguageManager.GetValue("ChallengeStartsIn", TimeFormatter.FormatTime(timeLeft));
                } else { //在对决赛内，单也不在对决战时间内 - 当天活动时间已结束
                    CanTapChallenge = false;
                    OutOfChampionsFinalization = true;
                }
            }
            // Reached only inside the finalization, so on this path SeasonTime always shows the
            // time until it ends.
            SeasonTime = LanguageManager.GetValue("KnockOutEndsIn", TimeFormatter.FormatTime(cfgItem.GetFinalizationLeftTime()));
        }

        private bool Forbid2Joined {
            get {
                // True only when the player gave up exactly the previous season and the current
                // season is past the first. Season 5 with give-up season 4 is forbidden, give-up
                // season 3 is not, and season 1 never is.
                return cfgItem != null && cfgItem.SeasonId - ProfileMgr.GameEtcProfile.ChampionsLeagueGiveUpSeasonId == 1 && cfgItem.SeasonId > 1;
            }
        }

        public void OnTapChallenge() {
            // The forbid check runs before _tapChallenge, so a forbidden player gets the dialog
            // rather than the ChallengeNotStart tip.
            if (Forbid2Joined) {
                ShowForbidMsg();
                return;
            }
            _tapChallenge(true);
        }

        //赛季重要弃权不能进入对决赛 给予提示
        [InspectorButton]
        void ShowForbidMsg() {
            // Shows the dialog with the Tip and ForbiddenMatchMsg keys.
            DialogPage.Show("Tip", "ForbiddenMatchMsg");
        }

        private void _tapChallenge(bool showTips) {
            // A negative time left in the finalization ends the path before any tip is shown.
            if (cfgItem == null || cfgItem.GetFinalizationLeftTime() < 0) {
                return;
            }
            var minLv = CfgDataCollection.GetMiscCfgData().ChampionsLeagueLevelLimit;
            // The level gate comes before CanTapChallenge, so an under-level player sees the
            // unlock condition with minLv even during a battle window.
            if (UserProfile.Inst.Level < minLv) { // 等级不足
                if(showTips) {
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("ChampionsCupUnlockCond", minLv));
                }
                return;
            }
            if (CanTapChallenge) { // 可以挑战
                // The challenge popup receives the config, the current title text and the
                // ChampionsLeague game mode.
                PageMgr.ShowPopPage("PopPage_ChampionsFinalizationChallenge", PageParam.Hash("cfgItem", cfgItem, "title", SeasonTitle, "gameMode", GameMode.ChampionsLeague));
            } else {
                // When challenge is closed, the tip separates an exhausted day (five or more
                // losses) from every other reason, which all show ChallengeNotStart.
                if (ProfileMgr.ChampionsLeagueProfile.TodayLoseCnt >= 5) {
                    if (showTips) {
                        MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("TodayChallengeChanceUsedUp")); // 本日对战机会已用完
                    }
                } else {
                    if (showTips) {
                        MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("ChallengeNotStart")); // 挑战还没有开始
                    }
                }
            }
        }
    }
}
