/*
 * Drives the matchmaking versus screen: it fills friend and enemy slot collections and text and
 * flag properties for UI binding from the current group, tracks elapsed waiting time, and runs a
 * countdown before the battlefield may load. OnBringIn reads the ChampionsLeagueGroupType
 * parameter, which decides through GetCurrentGroup which manager supplies the group, prepares
 * placeholder slots for the game mode, calls RefreshPage and subscribes it to that manager's
 * update event. OnDismiss unsubscribes from the same manager before resetting the type to 0, so
 * that order must hold. Update polls the group while the component is enabled: a plain Group
 * reports MatchSuccess, while a CLGroup is judged by the seconds left until BattleTime. Either
 * path sets _matchSuccess and starts PlayAnimation, which ends by allowing the battlefield to
 * load. ClickCancel leaves the group or cancels the match depending on rematch state, group type
 * and auto-start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UIBinding;
using Photon;
using Dravinix;
using Dravinix.Base.EF5;
using Dravinix.Realtime;

namespace VelviVo
{
    public class PopPage_Versus : AbstractPage
    {
        /// <summary>
        /// RefreshPage always puts the local player's own team here, even when that player is in
        /// the Right camp, so Friend means "my side" rather than a fixed camp.
        /// </summary>
        private readonly Collection<UGUIVersusItem> _privateFriend = new Collection<UGUIVersusItem>();
        /// <summary>
        /// Holds the team opposite the local player's, filled by RefreshPage.
        /// </summary>
        private readonly Collection<UGUIVersusItem> _privateEnemy = new Collection<UGUIVersusItem>();
        /// <summary>
        /// Stays empty while waiting; PlayAnimation writes the countdown numbers and then the "GO"
        /// text into it.
        /// </summary>
        private readonly Property<string> _privateMatchBeginTextProperty = new Property<string>();
        /// <summary>
        /// Starts true, but Update overwrites it on each frame while the match is still pending.
        /// </summary>
        private readonly BoolProperty _privateCancelableProperty = new BoolProperty(true);
        private readonly Property<string> _privateVersusIconProperty = new Property<string>();
        private readonly BoolProperty _privateIs4V4Property = new BoolProperty();
        private readonly BoolProperty _privateHasSpectatorProperty = new BoolProperty();
        private readonly BoolProperty _privateIsSpectatorProperty = new BoolProperty();
        /// <summary>
        /// Recomputed by RefreshPage; ClickCancel only blocks a tap when this is true and
        /// Cancelable is false.
        /// </summary>
        private readonly BoolProperty _privateCancelVisibleProperty = new BoolProperty();
        /// <summary>
        /// Whole units elapsed since _matchStartTime, truncated by the int cast in Update.
        /// </summary>
        private readonly Property<int> _privateTotalMatchTimeProperty = new Property<int>();
        private readonly Property<string> _privateMatchTimeTipsProperty = new Property<string>();
        private readonly Property<string> _privateMatchPlaneTipsProperty = new Property<string>();
        private readonly Property<string> _privateMatchTimeLeftProperty = new Property<string>();
        private readonly Property<string> _privateCancelBtnTxtProperty = new Property<string>();
        private readonly Property<string> _privateGroupStageProperty = new Property<string>();
        
        /// <summary>
        /// Read from a plain Group in OnBringIn. When true, the cancel button stays visible, the
        /// rematch waiting hints are shown, and a lost group sends the player to level 2 instead of
        /// the previous page.
        /// </summary>
        private bool _isRematch;

        /// <summary>
        /// Zero selects GroupMgr. CLGroupMgr.MatchGroupType selects CLGroupMgr.CurrentGroup, and
        /// any other value selects CLGroupMgr.CurrentCLGroup. OnDismiss resets it to 0 only after
        /// it has been used to unsubscribe.
        /// </summary>
        private int _championsLeagueGroupType;
        
        /// <summary>
        /// Replaced with the group's mode in OnBringIn; it decides slot layout, slot setup and the
        /// plane-choice context.
        /// </summary>
        private GameMode gameMode = GameMode.Smart; // 中立

        /// <summary>
        /// Server timestamp taken in OnBringIn and used as the zero point for TotalMatchTime.
        /// </summary>
        private double _matchStartTime;
        
        /// <summary>
        /// Once true, Update skips all matching logic, so PlayAnimation is started only once.
        /// </summary>
        private bool _matchSuccess;
        
        /// <summary>
        /// Seconds to BattleTime, captured when the countdown begins; PlayAnimation uses it instead
        /// of 3 for the battle group type.
        /// </summary>
        private double CutDownLeftTime;

        /// <summary>
        /// When true, cancelling a fresh plain-group match leaves the group instead of calling
        /// CancelMatch.
        /// </summary>
        private bool _autoStart;
        
        public Collection<UGUIVersusItem> Friend => _privateFriend;
        public Collection<UGUIVersusItem> Enemy => _privateEnemy;
        public string MatchBeginText
        {
            get => _privateMatchBeginTextProperty.GetValue();
            set => _privateMatchBeginTextProperty.SetValue(value);
        }
        public bool Cancelable
        {
            get => _privateCancelableProperty.GetValue();
            set => _privateCancelableProperty.SetValue(value);
        }
        public string VersusIcon
        {
            get => _privateVersusIconProperty.GetValue();
            set => _privateVersusIconProperty.SetValue(value);
        }
        public bool Is4V4
        {
            get => _privateIs4V4Property.GetValue();
            set => _privateIs4V4Property.SetValue(value);
        }
        public bool HasSpectator
        {
            get => _privateHasSpectatorProperty.GetValue();
            set => _privateHasSpectatorProperty.SetValue(value);
        }
        public bool IsSpectator
        {
            get => _privateIsSpectatorProperty.GetValue();
            set => _privateIsSpectatorProperty.SetValue(value);
        }
        public bool CancelVisible
        {
            get => _privateCancelVisibleProperty.GetValue();
            set => _privateCancelVisibleProperty.SetValue(value);
        }
        public int TotalMatchTime
        {
            get => _privateTotalMatchTimeProperty.GetValue();
            set => _privateTotalMatchTimeProperty.SetValue(value);
        }
        public string MatchTimeTips
        {
            get => _privateMatchTimeTipsProperty.GetValue();
            set => _privateMatchTimeTipsProperty.SetValue(value);
        }
        
        public string MatchPlaneTips
        {
            get => _privateMatchPlaneTipsProperty.GetValue();
            set => _privateMatchPlaneTipsProperty.SetValue(value);
        }
        public string MatchTimeLeft
        {
            get => _privateMatchTimeLeftProperty.GetValue();
            set => _privateMatchTimeLeftProperty.SetValue(value);
        }
        public string CancelBtnTxt
        {
            get => _privateCancelBtnTxtProperty.GetValue();
            set => _privateCancelBtnTxtProperty.SetValue(value);
        }
        
        public string GroupStage
        {
            get => _privateGroupStageProperty.GetValue();
            set => _privateGroupStageProperty.SetValue(value);
        }
        
        public override void OnCreate()
        {

        }

        /// <summary>
        /// Resets the per-showing state, then sets up slots only if a current group exists. With no
        /// group nothing is subscribed, and the next Update sees null and closes the page.
        /// </summary>
        public override void OnBringIn()
        {
            if (MonoSingleton<Han>.Exist())
            {
                MonoSingleton<Han>.Inst.Active3DCamera(true);
            }

            // These texts are cleared here because only some game modes fill them below.
            MatchTimeTips = "";
            MatchPlaneTips = "";
            GroupStage = "";
            CancelBtnTxt = LanguageManager.GetValue("Cancel");
            TotalMatchTime = 0;
            
            // The elapsed-time clock restarts on each showing, not when the group was created.
            _matchStartTime = TimeManager.Inst.ServerTimestamp;
            _matchSuccess = false;
            
            if (PageMgr.IsPageActive("Territory_NoticeTips"))
            {
                PageMgr.Hide("Territory_NoticeTips");
            }

            if (PageMgr.IsPageActive("ChampionsLeague_NoticeTips"))
            {
                PageMgr.Hide("ChampionsLeague_NoticeTips");
            }
            
            // 在地图
            if (MonoSingleton<UGUIMapController>.Exist() && MonoSingleton<UGUIMapController>.Inst.InMap)
            {
                // 这里将UGUIMapController的IgnoreFinger设置为true，目的是为了不拦截
                // 显示放大镜模式下，地球选择界面的FingerGestures的事件
                UGUIMapController.IgnoreFinger(true);
            }

            // Update disables the component when it closes the page, so each showing must turn it
            // back on.
            enabled = true;

            // Must be read before GetCurrentGroup, which branches on this value.
            _championsLeagueGroupType = Param.TryPopGet("ChampionsLeagueGroupType", 0);
            
            var curGroup = GetCurrentGroup();

            if (curGroup != null)
            {
                _autoStart = Param.TryGet("AutoStart", false);
                
                _isRematch = false;
                // An exact type comparison, so only Group itself, not a subclass, can mark a
                // rematch.
                if (curGroup.GetType() == typeof(Group))
                {
                    _isRematch = (curGroup as Group).IsRematch;
                }
            
                VersusIcon = "VS_1";
                gameMode = curGroup.GameMode;
                Is4V4 = gameMode == GameMode.PHOTON_VER_4V4;

                MatchBeginText = string.Empty;
                // The single-opponent modes use only slot 0 on each side; any further slots
                // already in the collections are hidden.
                if (gameMode == GameMode.PHOTON_VER_1V1 || gameMode == GameMode.CLG_SC || gameMode == GameMode.ChampionsLeague || gameMode == GameMode.ChampionsLeague_Group
                    || gameMode == GameMode.ChampionsLeague_Final
                    || gameMode == GameMode.ChampionsLeague_1v1 || gameMode == GameMode.ChampionsLeague_1v1_Normal
                    || gameMode == GameMode.ChampionsLeague_1v1_Final
                   )
                {
                    UIBindingHelper.GetItem<UGUIVersusItem>(0, Friend).Init(true, LanguageManager.GetValue("WaitingTeammate"));
                    UIBindingHelper.GetItem<UGUIVersusItem>(0, Enemy).Init(false, LanguageManager.GetValue("WaitingOpponent"));
                    
                    if (Friend.Count > 1)
                    {
                        for (int i = 1; i < Friend.Count; i++)
                        {
                            Friend.GetItem(i).Visible = false;
                        }
                    }

                    if (Enemy.Count > 1)
                    {
                        for (int i = 1; i < Enemy.Count; i++)
                        {
                            Enemy.GetItem(i).Visible = false;
                        }
                    }

                    // With no active season configuration the page goes straight back; otherwise
                    // the tip is filled with the season's plane category limit.
                    if (gameMode == GameMode.ChampionsLeague_1v1)
                    {
                        MatchTimeTips = LanguageManager.GetValue("KnockOutMatchTimeTip");
                        var seasonCfg = CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
                        if (seasonCfg == null)
                        {
                            PageMgr.ReturnPage();
                        }
                        else
                        {
                            MatchPlaneTips = LanguageManager.GetValue("KnockOutUsePlaneTip", seasonCfg.MaxUsePlaneCategory,PlaneCategory.Limitless, seasonCfg.MaxUsePlaneCategory);
                        }
                    }

                    // Group and final rounds relabel the cancel button as quitting the room and
                    // show the stage in the tip.
                    if (gameMode == GameMode.ChampionsLeague_1v1_Normal || gameMode == GameMode.ChampionsLeague_1v1_Final)
                    {
                        CancelBtnTxt = LanguageManager.GetValue("QuitRoom");
                        var gameModeTxt = gameMode == GameMode.ChampionsLeague_1v1_Normal ? "GroupMatchTip" : "FinalMatchTip";
                        if (curGroup is CLGroup clGroup)
                        {
                            // Stage is split into decimal digits. For example, Stage 30205 gives
                            // 30205/10000 = 3, 30205/100%10 = 2, and 30205%10 = 5.
                            GroupStage = LanguageManager.GetValue(gameModeTxt, clGroup.Stage / 10000,clGroup.Stage/100%10,clGroup.Stage%10);
                        }
                    }
                }
                else if (gameMode == GameMode.PHOTON_VER_2V2)
                {
                    // 对战类型
                    UIBindingHelper.GetItem<UGUIVersusItem>(0, Friend).Init(true, LanguageManager.GetValue("WaitingTeammate"));
                    UIBindingHelper.GetItem<UGUIVersusItem>(0, Enemy).Init(false, LanguageManager.GetValue("WaitingOpponent"));
                    UIBindingHelper.GetItem<UGUIVersusItem>(1, Friend).Init(true, LanguageManager.GetValue("WaitingTeammate"));
                    UIBindingHelper.GetItem<UGUIVersusItem>(1, Enemy).Init(false, LanguageManager.GetValue("WaitingOpponent"));

                    if (Friend.Count > 2)
                    {
                        for (int i = 2; i < Friend.Count; i++)
                        {
                            Friend.GetItem(i).Visible = false;
                        }
                    }

                    if (Enemy.Count > 2)
                    {
                        for (int i = 2; i < Enemy.Count; i++)
                        {
                            Enemy.GetItem(i).Visible = false;
                        }
                    }
                }
                else if (gameMode == GameMode.PHOTON_VER_4V4)
                {
                    // 对战类型
                    UIBindingHelper.GetItem<UGUIVersusItem>(0, Friend).Init(true, LanguageManager.GetValue("WaitingTeammate"));
                    UIBindingHelper.GetItem<UGUIVersusItem>(0, Enemy).Init(false, LanguageManager.GetValue("WaitingOpponent"));
                    UIBindingHelper.GetItem<UGUIVersusItem>(1, Friend).Init(true, LanguageManager.GetValue("WaitingTeammate"));
                    UIBindingHelper.GetItem<UGUIVersusItem>(1, Enemy).Init(false, LanguageManager.GetValue("WaitingOpponent"));
                    UIBindingHelper.GetItem<UGUIVersusItem>(2, Friend).Init(true, LanguageManager.GetValue("WaitingTeammate"));
                    UIBindingHelper.GetItem<UGUIVersusItem>(2, Enemy).Init(false, LanguageManager.GetValue("WaitingOpponent"));
                    UIBindingHelper.GetItem<UGUIVersusItem>(3, Friend).Init(true, LanguageManager.GetValue("WaitingTeammate"));
                    UIBindingHelper.GetItem<UGUIVersusItem>(3, Enemy).Init(false, LanguageManager.GetValue("WaitingOpponent"));
                }
                
                // Runs once right away so the current members show before any update event
                // arrives.
                RefreshPage();
                
                // The event source must match the one OnDismiss unsubscribes from, and both are
                // chosen by the same type value.
                if (_championsLeagueGroupType == 0)
                {
                    GroupMgr.OnGroupUpdateEvent += RefreshPage;
                }
                else
                {
                    CLGroupMgr.OnGroupUpdateEvent += RefreshPage;
                }
            }
        }

        public override void OnFinishBringIn()
        {
            base.OnFinishBringIn();
            // Declines every pending invite while the invite bubble is open, so none can be
            // accepted during matchmaking.
            if (PageMgr.IsPageActive("Bubble_InviteTips"))
            {
                MonoSingletonAC<InviteTipsMgr>.Inst.DisagreeAll();
            }
        }

        public override void OnDismiss(bool destroyed)
        {
            // This has to run before _championsLeagueGroupType is reset below, or the wrong event
            // would be unsubscribed.
            if (_championsLeagueGroupType == 0)
            {
                GroupMgr.OnGroupUpdateEvent -= RefreshPage;
            }
            else
            {
                CLGroupMgr.OnGroupUpdateEvent -= RefreshPage;
            }
            
            // Turned back off whenever the map controller exists, even if it was not switched on
            // in OnBringIn.
            if (MonoSingleton<UGUIMapController>.Exist())
            {
                // 关闭，重新激活FingerGestures的事件
                UGUIMapController.IgnoreFinger(false);
            }

            _championsLeagueGroupType = 0;
        }

        /// <summary>
        /// Rebuilds both slot columns from the group's actor properties. It stops early when there
        /// is no group, when a plain Group has already matched (the slots stay frozen), or when
        /// there are no actors.
        /// </summary>
        private void RefreshPage()
        {
            var curGroup = GetCurrentGroup();
            if (curGroup == null)
            {
                return;
            }

            if (curGroup.GetType() == typeof(Group) && (curGroup as Group).MatchSuccess)
            {
                return;
            }
            
            // A rematch always shows cancel. Otherwise a plain Group shows it only to the master,
            // and any other group shows it only if its exact type is CLGroup.
            CancelVisible = _isRematch;
            if (!CancelVisible && curGroup.GetType() == typeof(Group))
            {
                CancelVisible = (curGroup as Group).IsMaster();
            }
            else if (!CancelVisible)
            {
                CancelVisible = curGroup.GetType() == typeof(CLGroup);
            }

            var actorProperties = curGroup.ActorProperties;
            if (actorProperties.Count == 0)
            {
                return;
            }

            var friendList = new List<Dictionary<string, object>>();
            var enemyList = new List<Dictionary<string, object>>();

            // 先把玩家放第一个
            Dictionary<string, object> myTeamPG = null; //自己队伍属性
            var myCamp = Camp.None;
            var myId = RealtimeMgr.Inst.ClientId;
            bool isPlayer = false;
            // If the local client has no entry, myCamp stays None and isPlayer stays false, so the
            // local client is treated as a spectator and is not inserted into any slot.
            if (actorProperties.TryGetValue(myId, out myTeamPG))
            {
                myCamp = (Camp)myTeamPG.Get(PropKey.Camp, 0);
                isPlayer = myTeamPG.Get(PropKey.Spectator, 0) == 0;
            }
            // Skips the local client and any actor whose spectator flag is nonzero; actors with a
            // camp other than Left or Right are dropped.
            foreach (var kvp in actorProperties)
            {
                if (kvp.Key == myId)
                {
                    continue;
                }

                var p = kvp.Value;
                if (p.Get(PropKey.Spectator, 0) != 0)
                {
                    continue;
                }
                Camp camp = (Camp)p.Get(PropKey.Camp, 0);                
                switch (camp)
                {
                    case Camp.Left:
                        friendList.Add(p);
                        break;
                    case Camp.Right:
                        enemyList.Add(p);
                        break;
                    default:
                        break;
                }
            }
            // Example: when the local camp is Right, the Right actors become myTeamList and fill
            // Friend, and the Left actors fill Enemy.
            var myTeamList = myCamp == Camp.Right ? enemyList : friendList;
            var otherTeamList = myCamp == Camp.Right ? friendList : enemyList;

            // Both teams are sorted in ascending order by clan rank, and then by MMR, before the
            // local player is added.
            System.Comparison<Dictionary<string, object>> cmp = Comparison;
            myTeamList.Sort(cmp);
            otherTeamList.Sort(cmp);
            
            // The local player always takes slot 0 of their own side, ahead of the sorted
            // teammates.
            if (isPlayer)
            {
                myTeamList.Insert(0, myTeamPG);
            }
            
            // Filled slots get actor data; the remaining slots get null through the loop after
            // this one.
            int i = 0;
            while (i < myTeamList.Count)
            {
                Friend.GetItem(i).Setup(myTeamList[i], gameMode, OnTapChangePlane);
                i++;
            }

            while (i < Friend.Count)
            {
                Friend.GetItem(i).Setup(null, gameMode, OnTapChangePlane);
                i++;
            }

            int j = 0;
            while (j < otherTeamList.Count)
            {
                Enemy.GetItem(j).Setup(otherTeamList[j], gameMode, OnTapChangePlane);
                j++;
            }

            while (j < Enemy.Count)
            {
                Enemy.GetItem(j).Setup(null, gameMode, OnTapChangePlane);
                j++;
            }

            // Only groups that implement ISpectatedGroup can report spectators; IsSpectator is
            // true exactly when the local client is not a player.
            var spectatedGroup = curGroup as ISpectatedGroup;
            HasSpectator = spectatedGroup != null && (spectatedGroup.SpectatorCount > 0);
            IsSpectator = !isPlayer;
        }

        /// <summary>
        /// Missing keys count as 0. Example: ranks 1 and 2 return -1, so rank 1 sorts first; equal
        /// ranks fall back to comparing MMR.
        /// </summary>
        private static int Comparison(Dictionary<string, object> dic1, Dictionary<string, object> dic2)
        {
            long rank1 = dic1.Get(PropKey.ClanRank, 0L);
            long rank2 = dic2.Get(PropKey.ClanRank, 0L);
            long mmr1 = dic1.Get(PropKey.MMR, 0L);
            long mmr2 = dic2.Get(PropKey.MMR, 0L);
            if (rank1 != rank2)
            {
                return rank1.CompareTo(rank2);
            }
            return mmr1.CompareTo(mmr2);
        }
        
        /// <summary>
        /// Steps VersusIcon through VS_1 to VS_8 at about 0.083 s each, for roughly 0.67 s in
        /// total. It then shows a countdown, then "GO", and after 0.5 s more allows the battlefield
        /// to load.
        /// </summary>
        [InspectorButton]
        private IEnumerator PlayAnimation()
        {
            MatchBeginText = string.Empty;

            int index = 1;
            while (index <= 8)
            {
                VersusIcon = "VS_" + index;
                ++index;
                yield return Yielders.GetWaitForSecondsRealtime(0.08333325f);
            }
            
            // The default is three one-second ticks: 3, 2, 1.
            var countDown = 3.0;

            // 冠军赛分轮赛阶段特殊处理时间
            if (_championsLeagueGroupType == CLGroupMgr.BattleGroupType)
            {
                // The value is used unrounded. For example, 4.5 shows 4.5, 3.5, 2.5, 1.5 and 0.5,
                // and a value of 0 or less skips straight to "GO".
                countDown = CutDownLeftTime;
            }
            
            while (countDown > 0)
            {
                // Replays the tweens registered under the "VSText" id on each tick.
                DOTween.Restart("VSText");
                MatchBeginText = countDown.ToString();
                yield return Yielders.GetWaitForSecondsRealtime(1);
                --countDown;
            }

            MatchBeginText = LanguageManager.GetValue("GO");
            
            yield return Yielders.GetWaitForSecondsRealtime(0.5f);
            GameRoomMgr.Inst.SetCanLoadBattlefield(true);
        }

        /// <summary>
        /// Runs only while the component is enabled. Before success it tracks elapsed time and
        /// group state; after success it only maintains the time text.
        /// </summary>
        private void Update()
        {
            var curGroup = GetCurrentGroup();
            if (_matchSuccess)
            {
                // After success, the battle group type keeps checking BattleTime and sets the load
                // flag on each frame once BattleTime has passed.
                if (_championsLeagueGroupType != CLGroupMgr.BattleGroupType)
                {
                    MatchTimeLeft = "";
                }
                else
                {
                    MatchTimeLeft = LanguageManager.GetValue("MatchStartSoon");
                    if (curGroup != null)
                    {
                        if (curGroup is CLGroup clGroup)
                        {
                            var offsetLeftTime = clGroup.BattleTime - TimeManager.Inst.ServerTimestamp;
                            if (offsetLeftTime < 0)
                            {
                                GameRoomMgr.Inst.SetCanLoadBattlefield(true);
                            }
                        }
                    }
                }

                return;
            }
            
            // Counts up from the bring-in timestamp in the units of ServerTimestamp.
            TotalMatchTime = (int)(TimeManager.Inst.ServerTimestamp - _matchStartTime);
            if (curGroup != null)
            {
                if (curGroup.GetType() == typeof(Group))
                {
                    MatchTimeLeft = "";

                    var rematchGroup = curGroup as Group;
                    // A plain Group can be cancelled until it reports MatchSuccess; after that the
                    // button text changes to entering battle.
                    Cancelable = !rematchGroup.MatchSuccess;
                    if (!Cancelable)
                    {
                        CancelBtnTxt = LanguageManager.GetValue("EnteringBattle");                        
                    }

                    if (_isRematch)
                    {
                        // 重赛界面
                        for (var i = 0; i < Friend.Count; i++)
                        {
                            // The rematch hints ask for new members once MatchWillBegin is true,
                            // and for the old ones before that.
                            Friend.GetItem(i).WaitingHint = LanguageManager.GetValue(rematchGroup.MatchWillBegin ? "WaitingNewTeammate" : "WaitingOldTeammate");
                        }

                        for (var i = 0; i < Enemy.Count; i++)
                        {
                            Enemy.GetItem(i).WaitingHint = LanguageManager.GetValue(rematchGroup.MatchWillBegin ? "WaitingNewOpponent" : "WaitingOldOpponent");
                        }
                    }

                    // Success triggers the coroutine once, because the next frame takes the early
                    // branch at the top.
                    _matchSuccess = rematchGroup.MatchSuccess;
                    if (_matchSuccess)
                    {
                        StartCoroutine(PlayAnimation());
                    }
                    // 如果匹配成功，就不需要取消匹配了
                    else if (!_isRematch && !rematchGroup.MatchWillBegin)
                    {
                        enabled = false;
                        PageMgr.ReturnPage();
                    }

                    // 如果是赛季匹配赛，在这里判断是否已经超时
                    if (_championsLeagueGroupType == CLGroupMgr.MatchGroupType && CLGroupMgr.Inst.CheckInChampionsLeagueFinalizationAndOutOfBattleTime())
                    {
                        MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("TodayChallengeEnded"));
                        CLGroupMgr.Inst.LeaveGroup();
                        return;
                    }
                }
                else if (curGroup.GetType() == typeof(CLGroup))
                {
                    // 冠军赛
                    var rematchGroup = curGroup as CLGroup;
                    // Seconds until the scheduled battle, which can be negative once BattleTime
                    // has passed.
                    var cutDownLeftTime = rematchGroup.BattleTime - TimeManager.Inst.ServerTimestamp;
                    
                    // Example: with 25 left and not in battle, Cancelable is true; with 8 left, or
                    // while InBattle, it is false.
                    Cancelable = rematchGroup.GroupState != ChampionsLeague_GroupState.InBattle && cutDownLeftTime > 10;
                    
                    // 倒数时间
                    if (rematchGroup.GroupState == ChampionsLeague_GroupState.InBattle
                        || rematchGroup.BattleTime - TimeManager.Inst.ServerTimestamp <= 10)
                    {
                        CutDownLeftTime = cutDownLeftTime;
                        StartCoroutine(PlayAnimation());
                        _matchSuccess = true;
                    }

                    // 该匹配到什么时间
                    if (cutDownLeftTime <= 3)
                    {
                        MatchTimeLeft = LanguageManager.GetValue("MatchStartSoon");
                    }
                    else
                    {
                        var formatStr = TimeFormatter.FormatTimeByColor(cutDownLeftTime, TimeFormatter.TimeUnitType.S,
                            "#F2CB68");
                        MatchTimeLeft = LanguageManager.GetValue("BattleStartsIn", formatStr);
                    }

                    // 冠军赛结束了，提前关掉
                    if (cutDownLeftTime <= 10 && PageMgr.IsPageActive("PopPage_ChampionsFinalizationChallenge"))
                    {
                        PageMgr.Hide("PopPage_ChampionsFinalizationChallenge");
                    }

                    // Once BattleTime has passed, the load flag is set without waiting for the
                    // animation to end.
                    if (cutDownLeftTime < 0)
                    {
                        GameRoomMgr.Inst.SetCanLoadBattlefield(true);
                        return;                        
                    }
                }
            }
            else
            {
                // The group is gone, so Update stops and the page returns. A rematch goes back to
                // level 2 instead.
                enabled = false;

                if (!_isRematch)
                {
                    PageMgr.ReturnPage();
                }
                else
                {
                    LevelManager.BackToLevel2();
                }

                MatchTimeLeft = "";
            }
        }
        
        public void ClickCancel()
        {
            // A tap is ignored only when the button is both visible and not cancelable.
            if (!Cancelable && CancelVisible)
            {
                return;
            }
            
            if (GetCurrentGroup() != null)
            {
                // A rematch always leaves the group, using the manager chosen by the group type.
                if (_isRematch)
                {
                    if (_championsLeagueGroupType == 0)
                    {
                        GroupMgr.Inst.LeaveGroup();
                    }
                    else
                    {
                        CLGroupMgr.Inst.LeaveGroup();
                    }
                }
                else
                {
                    // For a plain group, a normal match is cancelled, while an auto-started one
                    // leaves the group. A champions-league group always leaves.
                    if (_championsLeagueGroupType == 0)
                    {
                        // 如果是发邀请匹配，则直接不是取消匹配
                        if (!_autoStart)
                        {
                            GroupMgr.Inst.CancelMatch();
                        }
                        else
                        {
                            GroupMgr.Inst.LeaveGroup();
                        }
                    }
                    else
                    {
                        CLGroupMgr.Inst.LeaveGroup();
                    }
                }
            }
        }

        /// <summary>
        /// Maps _championsLeagueGroupType to its source: 0 to GroupMgr, MatchGroupType to
        /// CLGroupMgr.CurrentGroup, and every other value to CLGroupMgr.CurrentCLGroup.
        /// </summary>
        private IGroup GetCurrentGroup()
        {
            if (_championsLeagueGroupType == 0)
            {
                return GroupMgr.Inst.CurrentGroup;
            }
            
            if (_championsLeagueGroupType == CLGroupMgr.MatchGroupType)
            {
                return CLGroupMgr.Inst.CurrentGroup;
            }
            // 如果是不是均不是，那就是冠军赛的房间
            return CLGroupMgr.Inst.CurrentCLGroup;
        }

        /// <summary>
        /// Passed to each slot through Setup. It needs an active season and a current CLGroup, and
        /// it refuses with a tip once fewer than 10 seconds remain before BattleTime.
        /// </summary>
        public void OnTapChangePlane(string curChoosedPlane)
        {
            var seasonCfg = CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason();
            if (seasonCfg == null)
            {
                return;
            }

            string seasonTitle = string.Empty;
            if (gameMode == GameMode.ChampionsLeague_1v1_Normal)
            {
                seasonTitle = LanguageManager.GetValue("GroupMatchNumber", seasonCfg.SeasonId);               
            }
            else if (gameMode == GameMode.ChampionsLeague_1v1_Final)
            {
                seasonTitle = LanguageManager.GetValue("FinalMatchNumber", seasonCfg.SeasonId);
            }

            var curGroup = GetCurrentGroup();
            if (curGroup == null)
            {
                return;
            }
            
            var clGroup = curGroup as CLGroup;
            if(clGroup == null)
            {
                return;
            }
            if (clGroup.BattleTime - TimeManager.Inst.ServerTimestamp < 10)
            {
                MonoSingletonAC<TipsMgr>.Inst.Create(LanguageManager.GetValue("PlaneDetermined"));
                return;
            }
            
            // The picker is limited to the season's plane category. An empty planeCode changes
            // nothing. Otherwise the egg code, if there is one, else the plane code, is stored
            // locally, and both codes are sent to CLGroupMgr.
            PageHepler.ChoosePlane(gameMode, ActMode.None, seasonCfg.MaxUsePlaneCategory, curChoosedPlane,
                delegate(string planeCode, string eggPlaneCode)
                {
                    if (!string.IsNullOrEmpty(planeCode))
                    {
                        ProfileMgr.LocalUserProfile.SetChoosePlane_ChampionsLeague(gameMode,string.IsNullOrEmpty(eggPlaneCode)? planeCode : eggPlaneCode);
                        CLGroupMgr.Inst.ChangePlane(planeCode, eggPlaneCode);                        
                    }
                }
            );
        }
    }
}
