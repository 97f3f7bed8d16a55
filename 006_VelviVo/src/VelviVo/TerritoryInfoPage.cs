/*
 * Drives a territory detail page. InitPage reads the territory's config and its profile record,
 * then sets bound properties for the name, level, reward list, occupier, current bidder, the bid
 * or abandon buttons and the battle time. While the component is enabled, it listens for
 * MSG_TerritoryUpdate and reruns InitPage with the territory id stored by the last InitPage call,
 * so refreshes depend on that id. GetDeclareStatue runs an ordered chain of checks and returns the
 * first one that fails; it decides the bid button's enabled state, OnTapBid and ShowArrow.
 * ShowDeclareTips turns each status into a tip or a dialog, and OnTapTeam and OnTapAbandon act on
 * the ids that InitPage left behind.
 */
using Common;
using System;
using System.Collections.Generic;
using UnityEngine;
using Dravinix;
using UIBinding;
using UIBindingExtend;

namespace VelviVo
{
    public class TerritoryInfoPage : UGUIMonoContext
    {
        /// <summary>
        /// Result of a declaration check, which ShowDeclareTips maps to a message. GetDeclareStatue
        /// never returns ConcurrencyBid, HigherPrice or NotEnoughMoneyT, but ShowDeclareTips still
        /// handles them.
        /// </summary>
        public enum DeclareStatus
        {
            Success,
            RecordError,
            CfgError,
            NotInBid,
            PermissionDenied,
            Abandoned,
            MemberNotEnough,

            OnlyDeclareLev1,
            NeedDeclareLink,
            NotDeclareDistrict,

            NotRepeatDeclare,
            OutLimitDeclareRegion,
            OutLimitRegion,
            OutLimitPrice,
            ConcurrencyBid,
            HigherPrice,
            NotEnoughMoneyT,

            CannotBidCore,
            CannotBidPeriphery,
            CannotBidNew
        }

        /// <summary>
        /// Team ids of the owner and the current bidder, where 0 means none, and OnTapTeam ignores
        /// 0. They are written only at the end of InitPage, so an early return for a missing record
        /// leaves their earlier values in place.
        /// </summary>
        public int ownerId = 0;
        public int bidderId = 0;
        /// <summary>
        /// Set by InitPage. OnTerritoryUpdate refreshes only while this is above zero, and the tap
        /// handlers use it to find the record.
        /// </summary>
        private int _territoryId;

        private readonly Property<string> _privateTerritoryNameProperty = new Property<string>();
        private readonly Property<string> _privateTerritoryIconProperty = new Property<string>();
        private readonly Property<string> _privateTerritoryLevProperty = new Property<string>();
        private readonly Property<string> _privateJoinPlaneProperty = new Property<string>();
        private readonly UIBinding.Collection<OutputItem> _privateItemList = new UIBinding.Collection<OutputItem>();
        private readonly Property<string> _privateLegionAvatarProperty = new Property<string>();
        private readonly Property<string> _privateOccupierProperty = new Property<string>();
        private readonly Property<string> _privateDeclareLegionAvatarProperty = new Property<string>();
        private readonly Property<string> _privateDeclaratorProperty = new Property<string>();
        private readonly BoolProperty _privateVsVisibleProperty = new BoolProperty();
        private readonly BoolProperty _privateBidVisibleProperty = new BoolProperty();
        private readonly IntProperty _privateMaxCostProperty = new IntProperty();
        private readonly Property<string> _privateBattleTmProperty = new Property<string>();
        private readonly BoolProperty _privateCanDeclareProperty = new BoolProperty();
        private readonly Property<string> _privateDeclareLbProperty = new Property<string>();
        private readonly BoolProperty _privateAbandonVisibleProperty = new BoolProperty();
        private readonly BoolProperty _privateFightingProperty = new BoolProperty();
        private readonly BoolProperty _privateDeclareVisibleProperty = new BoolProperty();
        private readonly BoolProperty _privateOccupyVisibleProperty = new BoolProperty();
        private readonly BoolProperty _privateBattleTmVisibleProperty = new BoolProperty();

        public string TerritoryName { get { return _privateTerritoryNameProperty.GetValue(); } set { _privateTerritoryNameProperty.SetValue(value); } }
        public string TerritoryIcon { get { return _privateTerritoryIconProperty.GetValue(); } set { _privateTerritoryIconProperty.SetValue(value); } }
        public string TerritoryLev { get { return _privateTerritoryLevProperty.GetValue(); } set { _privateTerritoryLevProperty.SetValue(value); } }
        public string JoinPlane { get { return _privateJoinPlaneProperty.GetValue(); } set { _privateJoinPlaneProperty.SetValue(value); } }
        public UIBinding.Collection<OutputItem> ItemList { get { return _privateItemList; } }

        public string LegionAvatar { get { return _privateLegionAvatarProperty.GetValue(); } set { _privateLegionAvatarProperty.SetValue(value); } }
        public string Occupier { get { return _privateOccupierProperty.GetValue(); } set { _privateOccupierProperty.SetValue(value); } }

        public string DeclareLegionAvatar { get { return _privateDeclareLegionAvatarProperty.GetValue(); } set { _privateDeclareLegionAvatarProperty.SetValue(value); } }
        public string Declarator { get { return _privateDeclaratorProperty.GetValue(); } set { _privateDeclaratorProperty.SetValue(value); } }

        public bool VsVisible
        {
            get { return _privateVsVisibleProperty.GetValue(); }
            set { _privateVsVisibleProperty.SetValue(value); }
        }
        public bool BidVisible { get { return _privateBidVisibleProperty.GetValue(); } set { _privateBidVisibleProperty.SetValue(value); } }
        public int MaxCost { get { return _privateMaxCostProperty.GetValue(); } set { _privateMaxCostProperty.SetValue(value); } }
        public string BattleTm { get { return _privateBattleTmProperty.GetValue(); } set { _privateBattleTmProperty.SetValue(value); } }
        public bool CanDeclare { get { return _privateCanDeclareProperty.GetValue(); } set { _privateCanDeclareProperty.SetValue(value); } }
        public string DeclareLb { get { return _privateDeclareLbProperty.GetValue(); } set { _privateDeclareLbProperty.SetValue(value); } }
        public bool AbandonVisible { get { return _privateAbandonVisibleProperty.GetValue(); } set { _privateAbandonVisibleProperty.SetValue(value); } }
        public bool Fighting { get { return _privateFightingProperty.GetValue(); } set { _privateFightingProperty.SetValue(value); } }
        public bool DeclareVisible { get { return _privateDeclareVisibleProperty.GetValue(); } set { _privateDeclareVisibleProperty.SetValue(value); } }
        public bool OccupyVisible { get { return _privateOccupyVisibleProperty.GetValue(); } set { _privateOccupyVisibleProperty.SetValue(value); } }
        public bool BattleTmVisible { get { return _privateBattleTmVisibleProperty.GetValue(); } set { _privateBattleTmVisibleProperty.SetValue(value); } }

        #region unity event
        /// <summary>
        /// The subscription follows the enable and disable cycle, so every AddListener has a
        /// matching RemoveListener and a disabled page does not refresh.
        /// </summary>
        private void OnEnable()
        {
            AddListener();
        }

        private void OnDisable()
        {
            RemoveListener();
        }
        #endregion

        #region event
        private void AddListener()
        {
            Messenger.AddListener("MSG_TerritoryUpdate", OnTerritoryUpdate);
        }

        private void RemoveListener()
        {
            Messenger.RemoveListener("MSG_TerritoryUpdate", OnTerritoryUpdate);
        }
        #endregion

        #region public method
        /// <summary>
        /// The first argument is unboxed as an int: 0 selects the owner and any other value selects
        /// the bidder. Nothing happens for an empty slot (id 0) or for the player's own team;
        /// otherwise the team info popup opens. A first element that is not a boxed int throws
        /// InvalidCastException.
        /// </summary>
        public void OnTapTeam(object[] isBidder)
        {
            var teamId = (int)isBidder[0] == 0 ? ownerId : bidderId;
            if (teamId == 0)
                return;
            if (teamId == Singleton<UserProfile>.Inst.TeamId)
                return;
            Singleton<TeamInfoMgr>.Inst.ShowTeamInfo(teamId, "PopPage_Tabs");
        }

        /// <summary>
        /// Team membership is checked first so that players outside a team get their own tip. Then
        /// the full declaration check runs, and only Success opens the fee popup, passing the
        /// territory id under SelectRegion.
        /// </summary>
        public void OnTapBid()
        {
            if (!Singleton<UserProfile>.Inst.InTeam)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("JoinEmpireWarFailedTip2", Color.white);
                return;
            }

            var status = GetDeclareStatue(_territoryId);
            if (status != DeclareStatus.Success)
            {
                ShowDeclareTips(status);
                return;
            }
            PageMgr.ShowPopPage("PopPage_DeclareWarFee", PageParam.Hash("SelectRegion", _territoryId));
        }

        /// <summary>
        /// The checks run in this order: the record exists (otherwise it returns silently), the
        /// player is BadgeBearer or Commander, the player's team owns the territory, and the
        /// territory is in its bid period. Only after all of them does a confirmation dialog
        /// appear, whose OK callback asks the profile to abandon.
        /// </summary>
        public void OnTapAbandon()
        {
            var regionRecord = ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(_territoryId);
            if (regionRecord == null)
                return;
            TeamTitleEnum title = ProfileMgr.TeamProfile.Myself.TeamTitle;
            if (title != TeamTitleEnum.BadgeBearer && title != TeamTitleEnum.Commander)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("AbandonTerritoryTip1", Color.white);
                return;
            }

            int teamId = Singleton<UserProfile>.Inst.TeamId;
            if (regionRecord.owner != teamId)
            {
                // The error tip is the localized message followed by the player's team id, for
                // example "...42" for team 42.
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("ErrorEmpireData") + teamId.ToString(), Color.white);
                return;
            }

            var tCfg = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(_territoryId);
            double bidRemainSecond = 0;
            double now = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            // Only the boolean result matters here; the remaining-seconds and full-count outputs
            // are not read.
            if (!CfgDataCollection.GetTerritoryCfgData().IsTerritoryInBidPeriod(regionRecord.bTime, tCfg.tag, now, out bidRemainSecond, out bool isDeclareTerrCountFull))
            {
                MonoSingletonAC<TipsMgr>.Inst.Create("AbandonTerritoryTip2", Color.white);
                return;
            }

            DialogPage.Show(LanguageManager.GetValue("Tip"),
                LanguageManager.GetValue("AbandonTerritoryConfirmMsg"),
                string.Empty,
                LanguageManager.GetValue("Cancel"),
                null,
                LanguageManager.GetValue("OK"),
                () =>
                {
                    // The lambda reads _territoryId when OK is pressed, not when the dialog opens,
                    // so an InitPage call in between changes which territory is abandoned.
                    ProfileMgr.TerritoryProfile.AbandonTerritory(_territoryId);
                },
                true, true, null, "H_BTN_Red_S");
        }

        /// <summary>
        /// Config-only fields (name, icon, level, join limit, rewards) are filled before the record
        /// lookup, so they show even when no record exists. For example, a config level of 3 gives
        /// the icon name BigMap_City_3. After that, the record decides the occupier, bidder,
        /// buttons and battle time.
        /// </summary>
        public void InitPage(int territoryId)
        {
            _territoryId = territoryId;
            var teamId = Singleton<UserProfile>.Inst.TeamId;
            var tCfg = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(territoryId);
            TerritoryName = LocalizeUtils.GetTerritoryRegionName(tCfg.id);
            // Server time is read once here and reused for every comparison with the record's
            // bTime below.
            double time = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            TerritoryIcon = "BigMap_City_" + tCfg.level.ToString();
            TerritoryLev = UIDataUtils.FormatRegionDeepClr(tCfg.level, LocalizeUtils.GetTerritoryRegionLev(tCfg.level));
            JoinPlane = LocalizeUtils.GetTerritoryPlaneLevLimit(tCfg.level);
            InitOutPutList(tCfg);

            var territoryRecord = ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(territoryId);
            int bidSeq = ProfileMgr.TerritoryProfile.GetThisWeekBidSeq();
            if (territoryRecord == null)
            {
                // With no record, only these three flags are reset. OccupyVisible, DeclareVisible,
                // AbandonVisible, CanDeclare, the texts and ownerId/bidderId keep the values from
                // the previous call.
                BidVisible = false;
                Fighting = false;
                BattleTmVisible = false;
                return;
            }
            // The Abandoned suffix is added when the player's team abandoned this territory in
            // this week's bid sequence.
            TerritoryName += territoryRecord.IsAbandonByTeam(teamId, bidSeq) ? "(" + LanguageManager.GetValue("Abandoned") + ")" : string.Empty;
            OccupyVisible = territoryRecord.owner != 0;
            bool isMyTerrotory = OccupyVisible && territoryRecord.owner == Singleton<UserProfile>.Inst.TeamId;
            // Unoccupied territories show an NPC team name built from the server region and the
            // record id. LegionAvatar is set only when the territory is occupied, so otherwise it
            // keeps its earlier value.
            Occupier = OccupyVisible ? territoryRecord.TeamName : TerritoryUtils.GetNpcTeamName(ProfileUtils.GetServerRegion(), territoryRecord.id);
            if (OccupyVisible) LegionAvatar = territoryRecord.TeamAvatar.ToString();

            // This local hides the bidderId field, which is assigned only at the end through
            // this.bidderId.
            int bidderId = territoryRecord.GetCurrentBidder(bidSeq);
            // For the current sequence, the bidder is cleared once the battle is Completed, or
            // once it is Arranged or Fighting and the time is more than 720 past bTime. For
            // example, with bTime 1000, time 1721 clears the bidder and time 1720 keeps it.
            if (territoryRecord.btSeq == bidSeq)
            {
                if (territoryRecord.btState == TerritoryBtState.Completed)
                    bidderId = 0;
                else if ((territoryRecord.btState == TerritoryBtState.Arranged || territoryRecord.btState == TerritoryBtState.Fighting) &&
                    time > territoryRecord.bTime + 720)
                    bidderId = 0;
            }

            // A bidder of 0 hides the declarer block and shows the localized Null label;
            // DeclareLegionAvatar is not touched in that case.
            if (bidderId == 0)
            {
                DeclareVisible = false;
                Declarator = LanguageManager.GetValue("Null");
            }
            else
            {
                DeclareVisible = true;
                Declarator = territoryRecord.BidderTeamName;
                DeclareLegionAvatar = territoryRecord.BidderTeamAvatar.ToString();
            }

            double bidRemainSecond = 0;
            // These flags are collected across the branches below and written to the bound
            // properties in one place at the end. showNextBidTime becomes Fighting, and
            // showMyTerritory becomes AbandonVisible.
            bool showNextBidTime = false, showBidBtn = false, showBattleTm = false, showMyTerritory = false, isDeclareTerrCountFull = false;
            // bidRemainSecond from this call is used in the branch for territories outside the bid
            // period.
            bool isTerrBidState = CfgDataCollection.GetTerritoryCfgData().IsTerritoryInBidPeriod(territoryRecord.bTime, tCfg.tag, time, out bidRemainSecond, out isDeclareTerrCountFull);
            // MaxCost shows the current bid price for this week's sequence, whatever branch
            // follows.
            MaxCost = territoryRecord.GetCurrentBidPrice(ProfileMgr.TerritoryProfile.GetThisWeekBidSeq());
            // During the bid period, the owner's team sees the abandon area with CanDeclare true,
            // and every other team sees the bid button.
            if (isTerrBidState)
            {
                if (isMyTerrotory)
                {
                    showMyTerritory = true;
                    CanDeclare = true;
                }
                else
                {
                    showBidBtn = true;
                    // A team that abandoned this territory in the current sequence gets a disabled
                    // button with no remaining-count suffix.
                    if (territoryRecord.IsAbandonByTeam(teamId, bidSeq))
                    {
                        CanDeclare = false;
                        DeclareLb = LanguageManager.GetValue("DeclareWarButton");
                    }
                    else
                    {
                        // The button is enabled only when GetDeclareStatue returns Success. The
                        // label shows the remaining declarations over the limit: with a limit of 3
                        // and the team bidding on 1, it reads DeclareWarButton(2/3).
                        CanDeclare = GetDeclareBtnVisible();
                        int myBidTerritoryCount = ProfileMgr.TerritoryProfile.BidTerritoryCount(teamId);
                        int bidCntLimit = CfgDataCollection.GetTerritoryCfgData().BidCntLimit;
                        DeclareLb = LanguageManager.GetValue("DeclareWarButton") + "(" + (bidCntLimit - myBidTerritoryCount).ToString() + "/" + bidCntLimit.ToString() + ")";
                    }
                }
            }
            else
            {
                // Outside the bid period, the battle time is considered only when the bid window
                // has no seconds left and a bidder exists. Before arrangement it shows when the
                // results are announced. When Arranged or Fighting, it shows the battle start if
                // that is still ahead; once the start has passed, it sets showNextBidTime instead.
                bool isArrageTimeVisible = false;
                if (!(bidRemainSecond > 0) && bidderId > 0)
                {
                    // This uses the numeric order of the TerritoryBtState values, so every state
                    // declared before Arranged takes this branch.
                    if (territoryRecord.btState < TerritoryBtState.Arranged)
                    {
                        isArrageTimeVisible = true;
                        var second = CfgDataCollection.GetTerritoryCfgData().GetSecondToArrange(tCfg.tag, time);
                        if (second > 0)
                        {
                            // The announcement time is local now plus the config's seconds to
                            // arrangement, passed through RoundSecondToMinute and formatted with
                            // the seconds fixed at 00. For example, hour 9 and minute 5 give
                            // "09:05:00", coloured inside the localized tip.
                            DateTime dt = TimeFormatter.RoundSecondToMinute(DateTime.Now.AddSeconds(second));
                            string shmsStr = string.Format("{0:D2}:{1:D2}:{2:D2}", dt.Hour, dt.Minute, 0);
                            BattleTm = LanguageManager.GetValue("AnnounceDeclarationResultTip", LanguageManager.GetRT(shmsStr, "color", "#F8CE62FF"));
                        }
                        else
                        {
                            // A countdown that is not positive shows a placeholder instead of a
                            // time.
                            BattleTm = "...";
                        }
                    }
                    else if (territoryRecord.btState == TerritoryBtState.Arranged || territoryRecord.btState == TerritoryBtState.Fighting)
                    {
                        if (time < territoryRecord.bTime)
                        {
                            isArrageTimeVisible = true;
                            // bTime is converted to local time and rounded to the minute, then
                            // shown as a weekly time after a coloured "BattleTime:" prefix.
                            DateTime dt = TimeUtil.TimestampToLocalTime(territoryRecord.bTime);
                            dt = TimeFormatter.RoundSecondToMinute(dt);

                            BattleTm = TimeFormatter.ConvertDateToWeeklyTime(dt);
                            string battleTime = LanguageManager.GetValue("BattleTime") + LanguageManager.GetValue(":");
                            BattleTm = LanguageManager.GetRT(battleTime, "color", "#F8CE62FF") + TimeFormatter.ConvertDateToWeeklyTime(dt);
                        }
                        else
                        {
                            showNextBidTime = true;
                        }
                    }
                }

                // When neither a battle time nor the fighting state applies, the page falls back
                // to a disabled button: the abandon area for the owner, and a plain declare label
                // without a count for everyone else.
                if (isArrageTimeVisible)
                {
                    showBattleTm = true;
                }
                else if (!showNextBidTime)
                {
                    if (isMyTerrotory)
                    {
                        showMyTerritory = true;
                        CanDeclare = false;
                    }
                    else
                    {
                        showBidBtn = true;
                        DeclareLb = LanguageManager.GetValue("DeclareWarButton");
                        CanDeclare = false;
                    }
                }
            }

            // All visibility flags are written together here, so each branch only sets its locals;
            // ownerId and bidderId are saved for OnTapTeam.
            AbandonVisible = showMyTerritory;
            BidVisible = showBidBtn;
            Fighting = showNextBidTime;
            BattleTmVisible = showBattleTm;
            ownerId = territoryRecord.owner;
            this.bidderId = bidderId;
        }
        #endregion
        #region private method
        /// <summary>
        /// Reuses OutputItem entries by index through UIBindingHelper.GetItem and fills each
        /// entry's icon, reward, amount and bubble direction. It then calls Remove(count) until the
        /// list is no longer than the reward list. For example, 5 existing items and 3 rewards
        /// update indices 0 to 2, then remove twice.
        /// </summary>
        private void InitOutPutList(TerritoryCfgItem cfg)
        {
            var rc = CfgDataUtils.ParseRewardList(cfg.rwd);
            for (int i = 0, length = rc.Count; i < length; i++)
            {
                var item = UIBindingHelper.GetItem<OutputItem>(i, ItemList);
                item.Icon = UIDataUtils.GetRewardIcon(rc[i], false);
                item.rewardItem = rc[i];
                item.Amount = rc[i].amount;
                item.direction = BubbleDirection.Bottom;
            }
            int count = rc.Count;
            while (ItemList.Count > count)
            {
                ItemList.Remove(count);
            }
        }

        /// <summary>
        /// Handler for MSG_TerritoryUpdate, which rebuilds the whole page. It is skipped until
        /// InitPage has stored a positive territory id.
        /// </summary>
        private void OnTerritoryUpdate()
        {
            if (_territoryId > 0)
            {
                InitPage(_territoryId);
            }
        }
        #endregion
        /// <summary>
        /// Returns the first failing check in a fixed order, so when several conditions fail the
        /// earlier one decides the message. The order is: record, config, bid period, season zone
        /// rules, title, abandonment, member count, area link or level-1 rule, repeat bid, bid
        /// count, owned plus bid count, and price cap. Success means every check passed.
        /// </summary>
        public static DeclareStatus GetDeclareStatue(int territoryId)
        {
            var regionRecord = ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(territoryId);
            if (regionRecord == null)
            {
                return DeclareStatus.RecordError;
            }
            var tCfg = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(territoryId);
            if (tCfg == null)
            {
                return DeclareStatus.CfgError;
            }
            double bidRemainSecond = 0;
            double now = MonoSingleton<TimeManager>.Inst.ServerTimestamp;
            bool isTerrBidState = CfgDataCollection.GetTerritoryCfgData().IsTerritoryInBidPeriod(regionRecord.bTime, tCfg.tag, now, out bidRemainSecond, out bool isDeclareTerrCountFull);
            if (!isTerrBidState)
            {
                return DeclareStatus.NotInBid;
            }
            // In a new territory season, the team's TerritoryBoard value decides which zone types
            // are blocked: 1 blocks Peripheral and NewSeason, 2 blocks Core and NewSeason, and 3
            // blocks Core and Peripheral. Any other value blocks nothing. Outside a new season,
            // only elite teams are blocked, and only from Peripheral.
            if (ProfileMgr.SeasonProfile.IsTerritoryNewSeason)
            {
                switch (ProfileMgr.TeamProfile.TerritoryBoard)
                {
                    case 1:
                        {
                            if (tCfg.type == TerritoryType.Peripheral)
                            {
                                return DeclareStatus.CannotBidPeriphery;
                            }
                            if (tCfg.type == TerritoryType.NewSeason)
                            {
                                return DeclareStatus.CannotBidNew;
                            }
                        }
                        break;
                    case 2:
                        {
                            if (tCfg.type == TerritoryType.Core)
                            {
                                return DeclareStatus.CannotBidCore;
                            }
                            if (tCfg.type == TerritoryType.NewSeason)
                            {
                                return DeclareStatus.CannotBidNew;
                            }
                        }
                        break;
                    case 3://新赛季预赛 不允许宣战核心区 外围
                        {
                            if (tCfg.type == TerritoryType.Core)
                            {
                                return DeclareStatus.CannotBidCore;
                            }
                            if (tCfg.type == TerritoryType.Peripheral)
                            {
                                return DeclareStatus.CannotBidPeriphery;
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            else if (tCfg.type == TerritoryType.Peripheral && ProfileMgr.TeamProfile.IsEliteTeam())
            {
                return DeclareStatus.CannotBidPeriphery;
            }

            int bidSeq = ProfileMgr.TerritoryProfile.GetThisWeekBidSeq();
            int teamId = Singleton<UserProfile>.Inst.TeamId;

            int maxOwnTerritoryCount = CfgDataCollection.GetTerritoryCfgData().MaxOwnTerritoryCount;//联盟能拥有的地区数量限制
            int bidTerritoryCount = ProfileMgr.TerritoryProfile.BidTerritoryCount(teamId);
            int ownTerritoryCount = ProfileMgr.TerritoryProfile.OwnTerritoryCount(teamId);
            int maxBidCnt = CfgDataCollection.GetMiscCfgData().MaxBidCnt;
            int teamMemberCount = ProfileMgr.TeamProfile.TeamMemberCount;
            int memberCntPerGroup = CfgDataCollection.GetTerritoryCfgData().MemberCntPerGroup;
            TeamMember member = ProfileMgr.TeamProfile.Myself;
            // A missing member record is treated as SquadLeader, which then fails the title check
            // as PermissionDenied.
            var title = member != null ? member.TeamTitle : TeamTitleEnum.SquadLeader;
            if (title != TeamTitleEnum.BadgeBearer && title != TeamTitleEnum.Commander)
            {
                return DeclareStatus.PermissionDenied;
            }
            else if (regionRecord.IsAbandonByTeam(teamId, bidSeq))
            {
                return DeclareStatus.Abandoned;
            }
            else if (teamMemberCount < memberCntPerGroup)
            {
                return DeclareStatus.MemberNotEnough;
            }
            else if (AnyTeamRegionInArea(teamId, tCfg.tag))//判断该区是否已经拿有该联盟拥有地区
            {
                if (!AnyTeamRegionLinkTo(teamId, tCfg.id))
                {
                    if (!AnyTeamRegionPhysicsLink(tCfg.id, teamId))
                    {
                        return DeclareStatus.NeedDeclareLink;
                    }
                    else
                    {
                        return DeclareStatus.NotDeclareDistrict;
                    }
                }
            }
            else if (tCfg.level > 1)//没有一级区
            {
                return DeclareStatus.OnlyDeclareLev1;
            }
            // The limits from here on apply only to territories that passed the area rules above.
            if (regionRecord.GetCurrentBidder(bidSeq) == teamId)
            {
                return DeclareStatus.NotRepeatDeclare;
            }
            // For example, with MaxBidCnt 2 and the team already bidding on 2 territories, this
            // returns OutLimitDeclareRegion.
            if (bidTerritoryCount >= maxBidCnt)
            {
                return DeclareStatus.OutLimitDeclareRegion;
            }
            // Owned plus bid territories must stay below the ownership cap. For example, with a
            // cap of 5, 3 owned and 2 bids, 5 >= 5 gives OutLimitRegion.
            if (ownTerritoryCount + bidTerritoryCount >= maxOwnTerritoryCount)
            {
                return DeclareStatus.OutLimitRegion;
            }
            // The price cap comes from the bid price config for the territory's level; a current
            // bid at or above maxPrice returns OutLimitPrice.
            var bcfg = CfgDataCollection.GetTerritoryCfgData().GetBidPriceCfgItem(tCfg.level);
            if (regionRecord.GetCurrentBidPrice(bidSeq) >= bcfg.maxPrice)
            {
                return DeclareStatus.OutLimitPrice;
            }

            return DeclareStatus.Success;
        }

        /// <summary>
        /// Success shows nothing. OutLimitRegion opens a modal dialog instead of a tip, and values
        /// not listed fall back to the common failure tip. PermissionDenied passes a string that is
        /// already localized, while the other cases pass keys, and some calls omit the colour
        /// argument.
        /// </summary>
        public static void ShowDeclareTips(DeclareStatus status)
        {
            switch (status)
            {
                case DeclareStatus.Success:
                    break;
                case DeclareStatus.RecordError:
                case DeclareStatus.CfgError:
                    MonoSingletonAC<TipsMgr>.Inst.Create("DeclarationCommonFailedTip");
                    break;
                case DeclareStatus.NotInBid:
                    MonoSingletonAC<TipsMgr>.Inst.Create("NotInDeclarationPeriod", Color.white);
                    break;
                case DeclareStatus.PermissionDenied:
                    MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("DeclareWarFailedTip1"));
                    break;
                case DeclareStatus.Abandoned:
                    MonoSingletonAC<TipsMgr>.Inst.Create("DeclareWarFailedTip9");
                    break;
                case DeclareStatus.MemberNotEnough:
                    MonoSingletonAC<TipsMgr>.Inst.Create("DeclareWarFailedTip3");
                    break;
                case DeclareStatus.OnlyDeclareLev1:
                    MonoSingletonAC<TipsMgr>.Inst.Create("NoOccupiedTerritoryTip");
                    break;
                case DeclareStatus.NeedDeclareLink:
                    MonoSingletonAC<TipsMgr>.Inst.Create("DeclareWarFailedTip2");
                    break;
                case DeclareStatus.NotDeclareDistrict:
                    MonoSingletonAC<TipsMgr>.Inst.Create("DeclareWarFailedTip8");
                    break;
                case DeclareStatus.NotRepeatDeclare:
                    MonoSingletonAC<TipsMgr>.Inst.Create("DeclareWarFailedTip5");
                    break;
                case DeclareStatus.OutLimitDeclareRegion:
                    MonoSingletonAC<TipsMgr>.Inst.Create("DeclareWarFailedTip6");
                    break;
                case DeclareStatus.OutLimitRegion:
                    DialogPage.Show("Tip", "DeclareWarFailedTip7", string.Empty, "OK", null, true, true);
                    break;
                case DeclareStatus.OutLimitPrice:
                    MonoSingletonAC<TipsMgr>.Inst.Create("DeclareWarFailedTip4");
                    break;
                case DeclareStatus.ConcurrencyBid:
                case DeclareStatus.HigherPrice:
                    MonoSingletonAC<TipsMgr>.Inst.Create("DeclarationFailedTip");
                    break;
                case DeclareStatus.NotEnoughMoneyT:
                    MonoSingletonAC<TipsMgr>.Inst.Create("DeclarationFeeNotEnough");
                    break;
                case DeclareStatus.CannotBidCore:
                    MonoSingletonAC<TipsMgr>.Inst.Create("CannotDeclareCoreTip");
                    break;
                case DeclareStatus.CannotBidPeriphery:
                    MonoSingletonAC<TipsMgr>.Inst.Create("CannotDeclareFrontlineTip");
                    break;
                case DeclareStatus.CannotBidNew:
                    MonoSingletonAC<TipsMgr>.Inst.Create("CannotDeclareNewZoneTip");
                    break;
                default:
                    MonoSingletonAC<TipsMgr>.Inst.Create("DeclarationCommonFailedTip");
                    break;
            }
        }

        public static bool AnyTeamRegionInArea(int teamId, int area)//同area国家内是否有该teamId拥有的地区
        {
            // Counts the team's owned territories that carry the given area tag, the same tag
            // GetDeclareStatue takes from the config; any count above zero is true.
            return ProfileMgr.TerritoryProfile.GetOwnTerritoryCountInArea(teamId, area) > 0;
        }

        public static bool AnyTeamRegionLinkTo(int teamId, int tgtRegionId)//地区是否有联盟拥有的地区/枢纽
        {
            return ProfileMgr.TerritoryProfile.HasAnyOwnTerritoryLinkTo(teamId, tgtRegionId);
        }

        /// <summary>
        /// Asks OutlineMgr whether the target region has a neighbour among the team's owned
        /// territories. GetDeclareStatue uses it only to choose between two failure messages.
        /// </summary>
        public static bool AnyTeamRegionPhysicsLink(int tgtRegionId, int teamId)//地区周围是否拥有本联盟地区
        {
            return MonoSingleton<OutlineMgr>.Inst.HaveNeighbour(tgtRegionId, ProfileMgr.TerritoryProfile.GetOwnTerritory(teamId));
        }

        /// <summary>
        /// Instance shortcut for the page's own territory, used by InitPage to enable the declare
        /// button.
        /// </summary>
        private bool GetDeclareBtnVisible()
        {
            return GetDeclareStatue(_territoryId) == DeclareStatus.Success;
        }

        /// <summary>
        /// Static form that needs no page instance and accepts any territory id; it is true only
        /// when every declaration check passes.
        /// </summary>
        public static bool ShowArrow(int territoryId)
        {
            return GetDeclareStatue(territoryId) == DeclareStatus.Success;
        }
    }
}
