/*
 * Shows one infinite-battle round: its name, description, countdown, the player's season score and
 * rank, and a row of plane slots, and lets the player open plane selection, info, ranking pages or
 * start group matching. OnBringIn subscribes to slot taps and group updates, calls Refresh and
 * starts a one-second repeating RefreshTimeStr; OnDismiss removes these. Refresh reads the round
 * config and season from the page Param, fills the bound properties, then fills the slots and the
 * time text. The slot count that RefreshPlaneList leaves in SelectedPlaneCnt decides whether
 * RefreshTimeStr enables the match button. InfiniteBattleRankItem is a bound row for ranking
 * lists.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Dravinix;
using Dravinix.Realtime;
using Object = UnityEngine.Object;

namespace VelviVo
{
    public class PopPage_InfiniteBattle : AbstractPage
    {
        #region Params
        /// <summary>
        /// Round being shown, read from the "battleCfgItem" page parameter in Refresh; almost every
        /// method uses it without a null check, so Refresh must have run first.
        /// </summary>
        private InfiniteBattleCfgItem curDispInfiniteBattleCfgItem;
        /// <summary>
        /// Season read from the "curSeason" parameter; its BattleEndTime against its own NowTime
        /// decides "season ended" in RefreshTimeStr, OnTapItem and OnTapMatch.
        /// </summary>
        private InfiniteBattleSeasonCfgItem curSeason;
        /// <summary>
        /// Codes of owned planes placed in slots; rental slots are not added. Refresh creates it
        /// and RefreshPlaneList only clears it, so it is null until Refresh has run.
        /// </summary>
        private List<string> curSelectedPlaneCodeList;
        /// <summary>
        /// Number of filled slots, owned plus rental, so rental planes count toward
        /// MinSelectPlaneCnt when RefreshTimeStr enables the button.
        /// </summary>
        private int SelectedPlaneCnt;
        public ScrollRect ScrollRect;
        /// <summary>
        /// Saved plane codes for this round after unusable ones are removed; may be null, and is
        /// what matching and the selection page receive.
        /// </summary>
        public List<string> planeList;

        #endregion
        #region UI_Info

        /// <summary>
        /// Each bound property below forwards get and set to its private UIBinding field, which the
        /// view reads.
        /// </summary>
        public string TopIcon { get { return _privateTopIconProperty.GetValue(); } set { _privateTopIconProperty.SetValue(value, false); } }
        public string LeftTime { get { return _privateLeftTimeProperty.GetValue(); } set { _privateLeftTimeProperty.SetValue(value, false); } }
        public string Des { get { return _privateDesProperty.GetValue(); } set { _privateDesProperty.SetValue(value, false); } }
        public string SeasonScore { get { return _privateSeasonScoreProperty.GetValue(); } set { _privateSeasonScoreProperty.SetValue(value, false); } }
        public string SeasonRank { get { return _privateSeasonRankProperty.GetValue(); } set { _privateSeasonRankProperty.SetValue(value, false); } }
        public bool CanTapBtn { get { return _privateCanTapBtnProperty.GetValue(); } set { _privateCanTapBtnProperty.SetValue(value, false); } }
        public int BtnState { get { return _privateBtnStateProperty.GetValue(); } set { _privateBtnStateProperty.SetValue(value, false); } }
        public string WarnTips { get { return _privateWarnTipsProperty.GetValue(); } set { _privateWarnTipsProperty.SetValue(value, false); } }
        public string Title { get { return _privateTitleProperty.GetValue(); } set { _privateTitleProperty.SetValue(value, false); } }
        public string UsedPlaneTips { get { return _privateUsedPlaneTipsProperty.GetValue(); } set { _privateUsedPlaneTipsProperty.SetValue(value, false); } }
        /// <summary>
        /// Slot items are fetched by index in RefreshPlaneList; a selected item is routed to
        /// OnTapItem.
        /// </summary>
        public UIBinding.Collection<InfiniteBattlePlaneChoosedItem> PlaneList { get { return _privatePlaneList; } }

        private readonly UIBinding.Property<string> _privateTopIconProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateLeftTimeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateDesProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateSeasonScoreProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateSeasonRankProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<bool> _privateCanTapBtnProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Property<int> _privateBtnStateProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<string> _privateWarnTipsProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateTitleProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateUsedPlaneTipsProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Collection<InfiniteBattlePlaneChoosedItem> _privatePlaneList = new UIBinding.Collection<InfiniteBattlePlaneChoosedItem>();

        #endregion
        #region Interface

        public override void OnCreate()
        {

        }

        public override void OnBringIn()
        {
            // Starts each opening with the slot row scrolled to its left end.
            ScrollRect.horizontalNormalizedPosition = 0;
            // Ignore-finger mode stays on while the page is up; RefreshTimeStr turns it back on
            // each second if it was switched off, and OnDismiss turns it off.
            UGUIMapController.IgnoreFinger(true);
            PlaneList.OnItemSelect += OnTapItem;
            // A group update re-runs the whole Refresh, which rebuilds the slots as well as the
            // text.
            InfiniteBattleGroupMgr.OnGroupUpdateEvent += Refresh;
            Refresh();

            // Invoked by method name, so renaming RefreshTimeStr breaks the timer without a
            // compile error; the first tick comes after one second, and the Refresh above fills
            // the text at once.
            InvokeRepeating("RefreshTimeStr", 1, 1);
        }
        public override void OnDismiss(bool destroyed)
        {
            UGUIMapController.IgnoreFinger(false);

            base.OnDismiss(destroyed);
            // Removing the handlers added in OnBringIn keeps repeated openings from stacking
            // duplicate Refresh and OnTapItem calls.
            PlaneList.OnItemSelect -= OnTapItem;
            InfiniteBattleGroupMgr.OnGroupUpdateEvent -= Refresh;

            // Stops every pending Invoke on this component, including the repeating time refresh.
            CancelInvoke();
        }
        private void Refresh()
        {
            curSelectedPlaneCodeList = new List<string>();

            // Param.Get falls back to null, so a missing parameter makes the dereferences below
            // throw.
            curDispInfiniteBattleCfgItem = Param.Get("battleCfgItem", (InfiniteBattleCfgItem)null);
            curSeason = Param.Get("curSeason", (InfiniteBattleSeasonCfgItem)null);

            Des = LocalizeUtils.GetInfiniteBattleDes(curDispInfiniteBattleCfgItem.BattleTypeEnum, curDispInfiniteBattleCfgItem.BattlePlaneCategory);
            Title = LocalizeUtils.ToTitleUpper(LocalizeUtils.GetInfiniteBattleNameLong(curDispInfiniteBattleCfgItem.BattleTypeEnum));
            SeasonScore = ProfileMgr.InfiniteBattleProfile.SeasonScore.ToString();
            // Ranks up to 500 are shown as numbers and larger ones as "--"; for example 120 shows
            // "120" and 501 shows "--".
            if (ProfileMgr.InfiniteBattleProfile.SeasonRank <= 500)
                SeasonRank = ProfileMgr.InfiniteBattleProfile.SeasonRank.ToString();
            else
                SeasonRank = "--";
            UsedPlaneTips = LanguageManager.GetValue("BattlePlane", curDispInfiniteBattleCfgItem.BattlePlaneCategory);
            TopIcon = UIDataUtils.GetMapInfiniteBattleTopIconByPlaneCat(curDispInfiniteBattleCfgItem.BattlePlaneCategory);
            // Must run before RefreshTimeStr, which reads the SelectedPlaneCnt set here.
            RefreshPlaneList();
            RefreshTimeStr();
        }
        private void RefreshTimeStr()
        {
            if (!MonoSingleton<UGUIMapController>.Inst.ignoreFinger)
                UGUIMapController.IgnoreFinger(true);
            var data = CfgDataCollection.GetInfiniteBattleCfgData();
            // Three windows by config time: up to and including MatchStartTime shows a countdown
            // and disables the button; from start until before MatchEndTime shows time left; after
            // that the entrance is closed. At exactly MatchStartTime the first branch wins,
            // matching OnTapMatch, which also rejects that instant.
            if (data.NowTime <= curDispInfiniteBattleCfgItem.MatchStartTime)
            {
                // Seconds left come from the TimeSpan difference and are formatted with the
                // Dynamic unit type.
                LeftTime = LanguageManager.GetValue("AirSupRoundStartIn", curDispInfiniteBattleCfgItem.BattleDailyIndex, TimeFormatter.FormatTime((curDispInfiniteBattleCfgItem.MatchStartTime - data.NowTime).TotalSeconds, TimeFormatter.TimeUnitType.Dynamic));
                CanTapBtn = false;
            }
            else if (data.NowTime >= curDispInfiniteBattleCfgItem.MatchStartTime && data.NowTime < curDispInfiniteBattleCfgItem.MatchEndTime)
            {
                LeftTime = LanguageManager.GetValue("RoundInMatch", curDispInfiniteBattleCfgItem.BattleDailyIndex, TimeFormatter.FormatTime((double)curDispInfiniteBattleCfgItem.GetTime2EndMathLeftTime(data.NowTime), TimeFormatter.TimeUnitType.Dynamic));
                // Enabled only if enough slots are filled and the profile still allows joining
                // this daily round index.
                CanTapBtn = SelectedPlaneCnt >= curDispInfiniteBattleCfgItem.MinSelectPlaneCnt && ProfileMgr.InfiniteBattleProfile.TodayCanJoinBattle(curDispInfiniteBattleCfgItem.BattleDailyIndex);
            }
            else
            {
                // Season end is judged with the season's own NowTime, not the round config's
                // clock, and only picks which closed message to show.
                if (curSeason.BattleEndTime < curSeason.NowTime)
                {
                    LeftTime = LanguageManager.GetValue("SeasonEndTip");
                    CanTapBtn = false;
                }
                else
                {
                    LeftTime = LanguageManager.GetValue("EntranceClosed");
                    CanTapBtn = false;
                }
            }
            // Filled and enabled shows the match prompt; filled but disabled shows nothing; no
            // filled slot shows the not-chosen tip whatever the time window.
            if (SelectedPlaneCnt > 0)
            {
                if (CanTapBtn)
                {
                    WarnTips = LanguageManager.GetValue("PleaseMatchTip");
                }
                else
                {
                    WarnTips = string.Empty;
                }
            }
            else
            {
                WarnTips = LanguageManager.GetValue("NotChoosePlaneTip");
            }
        }

        private void RefreshPlaneList()
        {
            // Throws if Refresh has not yet created the list.
            curSelectedPlaneCodeList.Clear();
            // The save key comes from the round config, so each config keeps its own saved plane
            // choice.
            planeList = ProfileMgr.LocalUserProfile.GetChoosePlanes_InfiniteBattle(curDispInfiniteBattleCfgItem.GetLocalProfileSavePlaneKey());
            var basicPlaneCode = CfgDataCollection.GetPlaneEtcInfoCfgData().GetBasicPlaneByPlaneCategory(curDispInfiniteBattleCfgItem.BattlePlaneCategory);
            var maxSelectCnt = curDispInfiniteBattleCfgItem.MaxSelectPlaneCnt;
            // Removes codes the player can no longer use: GetRealPlaneCode splits a code into a
            // real code and an egg code; a plain plane is dropped when not owned, an egg variant
            // when CanUseEggPlane is false.
            planeList?.RemoveAll(planeCode =>
            {
                string realCode;
                string eggCode;
                realCode = PlaneCodeMgr.GetRealPlaneCode(planeCode, out eggCode);
                if (string.IsNullOrEmpty(eggCode))
                {
                    return !ProfileMgr.PlaneProfile.IsPlaneOwned(realCode);
                }
                else
                {
                    return !ProfileMgr.EggPlaneProfile.CanUseEggPlane(eggCode);
                }
            }
);
            var selectedPlaneCnt = planeList == null ? 0 : planeList.Count;
            // Rental slots fill the room left after owned planes, capped by the rent count.
            // Example: max 5, 3 owned, rent 4 gives min(2, 4) = 2, so slots 0-2 show owned planes
            // and 3-4 the basic plane. If owned exceeds max the result is negative and no rental
            // slot is filled.
            var useBattlePlayerCnt = Mathf.Min(curDispInfiniteBattleCfgItem.MaxSelectPlaneCnt - selectedPlaneCnt, ProfileMgr.InfiniteBattleProfile.RentPlaneCnt);
            SelectedPlaneCnt = 0;
            // Only MaxSelectPlaneCnt slots are drawn, so owned planes beyond that stay in
            // planeList but not in a slot or curSelectedPlaneCodeList; OnTapMatch rejects that
            // case.
            for (int i = 0; i < maxSelectCnt; i++)
            {
                InfiniteBattlePlaneChoosedItem item = UIBinding.UIBindingHelper.GetItem<InfiniteBattlePlaneChoosedItem>(i, PlaneList);
                // Slot i holds an owned plane when i < owned count, else a rental when its offset
                // past the owned planes is under the rental count; other slots are empty.
                if (selectedPlaneCnt > i || (i - selectedPlaneCnt) < useBattlePlayerCnt)
                {
                    // Rental slots all show the category's basic plane.
                    var planeCode = selectedPlaneCnt > i ? planeList[i] : basicPlaneCode;
                    string realCode;
                    string eggCode;
                    realCode = PlaneCodeMgr.GetRealPlaneCode(planeCode, out eggCode);
                    if (selectedPlaneCnt > i)
                    {
                        curSelectedPlaneCodeList.Add(planeCode);
                        // Owned planes show their own score (by full code) and displayed level (by
                        // real code); rentals below show the basic score cast to int and level 1.
                        item.Score = ProfileMgr.PlaneProfile.GetPlaneScore(planeCode);
                        item.PlaneLevel = LanguageManager.GetValue("Lev", ProfileMgr.PlaneLevelProfile.GetDisplayPlaneLevel(realCode).ToString());
                    }
                    else
                    {
                        item.Score = (int)ProfileMgr.PlaneProfile.GetPlaneBasicScore(realCode);
                        item.PlaneLevel = LanguageManager.GetValue("Lev", 1);
                    }
                    item.HavPlane = true;
                    item.PlaneIcon = UIDataUtils.GetPlaneTexturePath(planeCode);
                    item.PlaneName = LocalizeUtils.GetPlaneName(planeCode);
                    var planeNature = CfgDataCollection.GetPlaneEtcInfoCfgData().GetPlaneNature(realCode);
                    item.TypeIcon = UIDataUtils.GetPlaneNatureIcon(planeNature);
                    // Egg variants get the icon from their egg attribute config; plain planes
                    // clear it so a reused slot does not keep an old icon.
                    if (!string.IsNullOrEmpty(eggCode))
                    {
                        var eggPlaneInfo = CfgDataCollection.GetEggPlaneAttrAddCfgData().GetEggPlaneAttrAdd(eggCode);
                        item.EggActIcon = eggPlaneInfo.Icon;
                    }
                    else
                    {
                        item.EggActIcon = "";
                    }
                    // Counts rental slots too.
                    SelectedPlaneCnt++;
                }
                else
                {
                    // An empty slot only clears HavPlane; its other fields keep their earlier
                    // values.
                    item.HavPlane = false;
                }
            }
        }
        public void OnTapItem(UIBinding.ItemContext itemContext)
        {
            // Reacts only to plane slot items.
            if (itemContext as InfiniteBattlePlaneChoosedItem != null)
            {
                if (curSeason.BattleEndTime < curSeason.NowTime)
                {
                    TipsMgr.Inst.Create(LanguageManager.GetValue("SeasonEndTip"));
                    return;
                }
                // Uses a strict less-than, so selection can still open at exactly MatchEndTime,
                // while OnTapMatch rejects that instant.
                if (curDispInfiniteBattleCfgItem.MatchEndTime < CfgDataCollection.GetInfiniteBattleCfgData().NowTime)
                {
                    TipsMgr.Inst.Create(LanguageManager.GetValue("EntranceClosed"));
                    return;
                }
                // The selection page gets a copy of planeList and RefreshPlaneList as callback to
                // reload the saved choice; the button state then follows on the next timer tick.
                PageMgr.ShowPopPage("PopPage_SelectInfiniteBattlePlane",
                    PageParam.Hash(
                        "battleCfgItem", curDispInfiniteBattleCfgItem,
                        "curSeason", curSeason,
                        "callBack", new Action(RefreshPlaneList),
                        "planeList", planeList != null ? new List<string>(planeList) : null
                    ));
                PlaneList.SelectedItem = null;
            }
        }
        public void OnTapInfo()
        {
            // Each of the three battle types shows a title and five heading/message pairs; only
            // the season-time text differs by China version. Other types show nothing.
            if (curDispInfiniteBattleCfgItem.BattleTypeEnum == InfiniteBattleTypeEnum.IBT_CaptureFlag)
            {
                PageHepler.ShowInfoPageWithTitle(LanguageManager.GetValue("AceSup_CaptureFlagIntroTitle"), new object[]
                    {
                        LanguageManager.GetValue("SeasonTimeTitle"),
                        GameConfigExtensions.IsChinaVersion() ? LanguageManager.GetValue("SeasonTimeIntroMsg") : LanguageManager.GetValue("SeasonTimeIntroMsg_Global"),
                        LanguageManager.GetValue("RuleTitle"),
                        LanguageManager.GetValue("AirSupremacy_CaptureFlagRuleMsg"),
                        LanguageManager.GetValue("ChoosePlane"),
                        LanguageManager.GetValue("ChoosePlaneIntroMsg"),
                        LanguageManager.GetValue("BattleIntroTitle"),
                        LanguageManager.GetValue("AirSupremacy_CaptureFlagBattleIntroMsg"),
                        LanguageManager.GetValue("RewardsIntroTitle"),
                        LanguageManager.GetValue("AirSupremacy_CaptureFlagRewardsIntroMsg")
                    });
            }
            else if (curDispInfiniteBattleCfgItem.BattleTypeEnum == InfiniteBattleTypeEnum.IBT_Scuffle)
            {
                PageHepler.ShowInfoPageWithTitle(LanguageManager.GetValue("AceSup_ScuffleIntroTitle"), new object[]
                    {
                        LanguageManager.GetValue("SeasonTimeTitle"),
                        GameConfigExtensions.IsChinaVersion() ? LanguageManager.GetValue("SeasonTimeIntroMsg") : LanguageManager.GetValue("SeasonTimeIntroMsg_Global"),
                        LanguageManager.GetValue("RuleTitle"),
                        LanguageManager.GetValue("AirSupremacy_ScuffleRuleMsg"),
                        LanguageManager.GetValue("ChoosePlane"),
                        LanguageManager.GetValue("ChoosePlaneIntroMsg"),
                        LanguageManager.GetValue("BattleIntroTitle"),
                        LanguageManager.GetValue("AirSupremacy_ScuffleBattleIntroMsg"),
                        LanguageManager.GetValue("RewardsIntroTitle"),
                        LanguageManager.GetValue("AirSupremacy_ScuffleRewardsIntroMsg")
                    });
            }
            else if (curDispInfiniteBattleCfgItem.BattleTypeEnum == InfiniteBattleTypeEnum.IBT_FleetRaid)
            {
                PageHepler.ShowInfoPageWithTitle(LanguageManager.GetValue("AceSup_FleetRaidIntroTitle"), new object[]
                    {
                        LanguageManager.GetValue("SeasonTimeTitle"),
                        GameConfigExtensions.IsChinaVersion() ? LanguageManager.GetValue("SeasonTimeIntroMsg") : LanguageManager.GetValue("SeasonTimeIntroMsg_Global"),
                        LanguageManager.GetValue("RuleTitle"),
                        LanguageManager.GetValue("AirSupremacy_FleetRaidRuleMsg"),
                        LanguageManager.GetValue("ChoosePlane"),
                        LanguageManager.GetValue("ChoosePlaneIntroMsg"),
                        LanguageManager.GetValue("BattleIntroTitle"),
                        LanguageManager.GetValue("AirSupremacy_FleetRaidBattleIntroMsg"),
                        LanguageManager.GetValue("RewardsIntroTitle"),
                        LanguageManager.GetValue("AirSupremacy_FleetRaidRewardsIntroMsg")
                    });
            }
        }
        /// <summary>
        /// Checks run in order and each failure shows a tip and stops: too few owned plus rental
        /// planes, too many owned, season ended, round closed, round not started, daily round
        /// unavailable, then reputation. Example: minimum 3, 2 owned, rent 1 passes the first
        /// check.
        /// </summary>
        public void OnTapMatch()
        {
            int myPlaneCnt = planeList != null ? planeList.Count : 0;
            // Counts planeList entries, not filled slots, so owned planes beyond the slot limit
            // are caught by the next check.
            if (myPlaneCnt + ProfileMgr.InfiniteBattleProfile.RentPlaneCnt < curDispInfiniteBattleCfgItem.MinSelectPlaneCnt)
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("PlaneRequiredTip"));
                return;
            }
            if (myPlaneCnt > curDispInfiniteBattleCfgItem.MaxSelectPlaneCnt)
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("MaxPlaneTip", curDispInfiniteBattleCfgItem.MaxSelectPlaneCnt));
                return;
            }
            if (curSeason.BattleEndTime < curSeason.NowTime)
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("SeasonEndTip"));
                return;
            }
            var data = CfgDataCollection.GetInfiniteBattleCfgData();
            if (data.NowTime >= curDispInfiniteBattleCfgItem.MatchEndTime)
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("EntranceClosed"));
                return;
            }
            if (data.NowTime <= curDispInfiniteBattleCfgItem.MatchStartTime)
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("MatchUpNotStart"));
                return;
            }
            if (!ProfileMgr.InfiniteBattleProfile.TodayCanJoinBattle(curDispInfiniteBattleCfgItem.BattleDailyIndex))
            {
                TipsMgr.Inst.Create(LanguageManager.GetValue("CurrentRoundUnavailable"));
                return;
            }
            if (!PageHepler.CheckReputation())
            {
                return;
            }
            // Sends the owned plane list and rent count for this category and game mode; on
            // success the versus page opens with the round index and the same list, otherwise a
            // connection-failed dialog.
            InfiniteBattleGroupMgr.GroupAutoMatch(planeList, ProfileMgr.InfiniteBattleProfile.RentPlaneCnt, curDispInfiniteBattleCfgItem.BattlePlaneCategory, curDispInfiniteBattleCfgItem.GetGameMode()).OnCommandComplete(t =>
            {
                if (t.Success)
                {
                    PageMgr.ShowBasePage("PopPage_InfiniteBattleVersus",
                        PageParam.Hash(
                             "roundIndex", curDispInfiniteBattleCfgItem.BattleDailyIndex,
                             "planeList", planeList
                        ));
                }
                else
                {
                    DialogPage.Show(LanguageManager.GetValue("ConnectFailed"), LanguageManager.GetValue("ConnectFailedMsg"), string.Empty,
                        LanguageManager.GetValue("Ok"), null, true, true, null);
                }
            });
            // Runs right after the command is issued, so the page hides before the match result
            // arrives, whether it succeeds or fails.
            Hide(true);
        }

        public void OnTapRankIcon()
        {
            // Opens the rank-score page for this season with index 1; OnTapScore opens the same
            // page with index 2.
            PageMgr.ShowPopPage("PopPage_InfiniteBattleRankScore",
                   PageParam.Hash(
                       "curSeason", curSeason,
                       "index", 1
                   ));
        }

        public void OnTapScore()
        {
            PageMgr.ShowPopPage("PopPage_InfiniteBattleRankScore",
                   PageParam.Hash(
                       "curSeason", curSeason,
                       "index", 2
                   ));
        }
        #endregion
    }

    /// <summary>
    /// Row context for ranking lists; TeamId and PlayerId are plain fields not bound to the view,
    /// and the background properties are protected so subclasses can reach them.
    /// </summary>
    public class InfiniteBattleRankItem : UIBinding.ItemContext
    {
        #region UI_Info
        public int TeamId;
        public int PlayerId;
        public string BKGSprite { get { return _privateBKGSpriteProperty.GetValue(); } set { _privateBKGSpriteProperty.SetValue(value, false); } }
        public Color BKGColor { get { return _privateBKGColorProperty.GetValue(); } set { _privateBKGColorProperty.SetValue(value, false); } }
        public int Rank { get { return _privateRankProperty.GetValue(); } set { _privateRankProperty.SetValue(value, false); } }
        public string RankSprite { get { return _privateRankSpriteProperty.GetValue(); } set { _privateRankSpriteProperty.SetValue(value, false); } }
        public int Level { get { return _privateLevelProperty.GetValue(); } set { _privateLevelProperty.SetValue(value, false); } }
        public string UserAlias { get { return _privateUserAliasProperty.GetValue(); } set { _privateUserAliasProperty.SetValue(value, false); } }
        public string AliasType { get { return _privateAliasTypeProperty.GetValue(); } set { _privateAliasTypeProperty.SetValue(value, false); } }
        public int Score { get { return _privateScoreProperty.GetValue(); } set { _privateScoreProperty.SetValue(value, false); } }

        protected readonly UIBinding.Property<string> _privateBKGSpriteProperty = new UIBinding.Property<string>();
        protected readonly UIBinding.ColorProperty _privateBKGColorProperty = new UIBinding.ColorProperty();
        private readonly UIBinding.Property<int> _privateRankProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<string> _privateRankSpriteProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<int> _privateLevelProperty = new UIBinding.Property<int>();
        private readonly UIBinding.Property<string> _privateUserAliasProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateAliasTypeProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<int> _privateScoreProperty = new UIBinding.Property<int>();
        #endregion
    }

}
