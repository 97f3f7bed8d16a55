/*
 * The game-over popup for versus battles, built on the horizontal game-over page. OnBringIn sets
 * the mode flags, builds the paired PVP score rows, decides the season-win flag and picks at most
 * one event-loot preview. OnRefresh fills the score and reputation texts and decides whether a
 * rematch is possible by counting active room players. After that, Update counts down the rematch
 * window every frame and disconnects when it runs out. OnTapRematch and Rematch share the
 * _rematching, _canRematch and _rematchCountDown state with that loop.
 */
using Photon;
using Photon.Pun;
using Dravinix.Base.EF5;
using Dravinix;
using System;
using System.Collections.Generic;
using System.Linq;
using TalkingData;
using Dravinix.Aot;
using static Dravinix.BattleFlag;
using Dravinix.Realtime;
using Dravinix.Singleton;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Dravinix.Audio;
using Dravinix.Base;
using Dravinix.Effect;
using Dravinix.CfgData;
using Dravinix.GameFramework;
using Dravinix.LanviRo;

namespace VelviVo
{
    public class PopPage_GameOverVersus : PopPage_GameOverHorizontal
    {
        #region Binding

        public bool SeasonManualWin
        {
            get { return _privateSeasonManualWinProperty.GetValue(); }
            set { _privateSeasonManualWinProperty.SetValue(value); }
        }

        public bool IsInfiniteBattle
        {
            get { return _privateIsInfiniteBattleProperty.GetValue(); }
            set { _privateIsInfiniteBattleProperty.SetValue(value); }
        }
        
        public UIBinding.Collection<PVPScoreItem> PVPItems
        {
            get { return _privatePVPItems; }
        }


        public bool ActLootVisible
        {
            get { return _privateActLootVisibleProperty.GetValue(); }
            set { _privateActLootVisibleProperty.SetValue(value); }
        }

        public string ActLootTip
        {
            get { return _privateActLootTipProperty.GetValue(); }
            set { _privateActLootTipProperty.SetValue(value); }
        }

        public string ActLootIcon
        {
            get { return _privateActLootIconProperty.GetValue(); }
            set { _privateActLootIconProperty.SetValue(value); }
        }

        private readonly UIBinding.BoolProperty _privateSeasonManualWinProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Property<bool> _privateIsInfiniteBattleProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Collection<PVPScoreItem> _privatePVPItems = new UIBinding.Collection<PVPScoreItem>();
        private readonly UIBinding.Property<bool> _privateActLootVisibleProperty = new UIBinding.Property<bool>();
        private readonly UIBinding.Property<string> _privateActLootTipProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateActLootIconProperty = new UIBinding.Property<string>();

        #endregion

        /// <summary>
        /// The reward chosen in OnBringIn. Its icon feeds ActLootIcon, and OnTapAnniversaryLoot
        /// shows it in a bubble.
        /// </summary>
        private RewardContentItem _lootReward;


        #region override methods

        public override void OnBringIn()
        {
            base.OnBringIn();

            // The same two SeasonManual modes are checked again in OnRefresh and OnTapBattleInfo
            // to swap in the infinite-battle behaviour.
            IsInfiniteBattle = BattleContext.GameMode == GameMode.SeasonManual || BattleContext.GameMode == GameMode.SeasonManual_Friend;

            //基础积分
            DispBattleInfo = GameModeHelper.IsPvpAndFriendly(MonoSingletonAC<GameRoomMgr>.Inst.GameMode,
                MonoSingletonAC<GameRoomMgr>.Inst.ActMode,
                MonoSingletonAC<GameRoomMgr>.Inst.IsFriendlyBattle);
            // && binds tighter than ||, so spectators always get score rows. Other viewers get
            // them only when battle info is shown and the mode is not infinite.
            if (DispBattleInfo && !IsInfiniteBattle || BattleContext.IsSpectator)
            {
                InitPvpItems();
            }

            //季节对战胜利且符合条件
            SeasonManualWin = ProfileMgr.SeasonManualProfile.IsTreasureOpen() &&
                              FightStatusDataMgr.GameResult == GameResult.Victory &&
                              ProfileMgr.SeasonManualProfile.GetDailyWinCount() < 1 &&
                              BattleInfoState == DetailState.Reward;

            // A loot preview is considered only for non-friendly pure PvP victories. Otherwise
            // ActLootVisible is left unchanged.
            if (FightStatusDataMgr.GameResult == GameResult.Victory && !GameRoomMgr.Inst.IsFriendlyBattle &&
                GameModeHelper.IsPurePvp(GameRoomMgr.Inst.GameMode, GameRoomMgr.Inst.ActMode))
            {
                // While an egg-plane config is active, only its loot can appear, and the other
                // events are not checked. If no actor entry matches, nothing is shown.
                var eggPlaneConfig = CfgDataCollection.GetEggPlaneCfgData().GetActiveConfig();
                if (eggPlaneConfig != null)
                {
                    var actorsProperties = GameRoomMgr.Inst.ActorsProperties;
                    if (actorsProperties != null)
                    {
                        // Scans the actor property dictionaries for the entry whose actorId equals
                        // this player and whose code under key 56 equals the config's
                        // EggPlaneCode. The loop stops at the first match.
                        for (int i = 0, length = actorsProperties.Length; i < length; i++)
                        {
                            Dictionary<byte, object> actorProperties = actorsProperties[i];
                            var eggPlaneCode = actorProperties.Get((byte) 56, (string) null);
                            var actorId = actorProperties.Get((byte) 52, 0);
                            if (actorId == UserProfile.Inst.PlayerId && eggPlaneConfig.EggPlaneCode == eggPlaneCode)
                            {
                                ActLootVisible = true;
                                ActLootTip = LanguageManager.GetValue("EggPlaneLoot_" + eggPlaneConfig.Id);
                                // The loot is computed from the fight seed and the player id, plus
                                // the profile's loot record.
                                var loot = eggPlaneConfig.GetLoot(FightStatusDataMgr.Seed, UserProfile.Inst.PlayerId, ProfileMgr.EggPlaneProfile.LootDic);
                                // The loot string with ":1" appended is parsed into a reward item,
                                // which then supplies the icon.
                                _lootReward = new RewardContentItem(loot + ":1");
                                ActLootIcon = _lootReward.GetRewardIcon();
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // The events are tried in order: anniversary, themed, Christmas, then spring
                    // festival. The first active one supplies the loot.
                    if (CfgDataCollection.GetAnniversaryPartyCfgData().IsOpen())
                    {
                        ActLootVisible = true;
                        ActLootTip = LanguageManager.GetValue("AnniversaryLoot");
                        var loot = CfgDataCollection.GetAnniversaryPartyCfgData().CalcLootItem(FightStatusDataMgr.Seed, UserProfile.Inst.PlayerId, ProfileMgr.AnniversaryEventProfile.LootList);
                        _lootReward = new RewardContentItem(loot + ":1");
                        ActLootIcon = _lootReward.GetRewardIcon();
                    }
                    else if (CfgDataCollection.GetThemedEventCfgData().IsActive())
                    {
                        ActLootVisible = true;
                        ActLootTip = LanguageManager.GetValue("ThemedEventLoot");
                        var loot = CfgDataCollection.GetThemedEventCfgData().GetActivePeriod().GetLoot(FightStatusDataMgr.Seed, UserProfile.Inst.PlayerId, ProfileMgr.ThemedEventProfile.LootList);
                        _lootReward = new RewardContentItem(loot + ":1");
                        ActLootIcon = _lootReward.GetRewardIcon();
                    }
                    else if (CfgDataCollection.GetChristmasActCfgData().IsActive())
                    {
                        ActLootVisible = true;
                        ActLootTip = LanguageManager.GetValue("EggPlaneLoot_1");
                        var loot = CfgDataCollection.GetChristmasActCfgData().GetLoot(FightStatusDataMgr.Seed, UserProfile.Inst.PlayerId, ProfileMgr.ChristmasActProfile.LootList);
                        _lootReward = new RewardContentItem(loot + ":1");
                        ActLootIcon = _lootReward.GetRewardIcon();
                    }
                    else
                    {
                        // This branch assigns the flag directly, so it becomes false when the
                        // spring event is inactive. The earlier branches only ever set it true.
                        ActLootVisible = CfgDataCollection.GetSpringFestActCfgData().IsActive();
                        if (ActLootVisible)
                        {
                            ActLootTip = LanguageManager.GetValue("EggPlaneLoot_2");
                            var loot = CfgDataCollection.GetSpringFestActCfgData().GetLoot(FightStatusDataMgr.Seed, UserProfile.Inst.PlayerId, ProfileMgr.SpringFestActProfile.LootList);
                            _lootReward = new RewardContentItem(loot + ":1");
                            ActLootIcon = _lootReward.GetRewardIcon();
                        }
                    }
                }
            }
        }

        public override void OnRefresh()
        {
            base.OnRefresh();

            // In the season modes both the score and reputation texts are cleared.
            if (BattleContext.GameMode == GameMode.SeasonManual ||
                BattleContext.GameMode == GameMode.SeasonManual_Friend)
            {
                Score = string.Empty;
                ReputationText = string.Empty;
            }
            else
            {
                SubTitle = LanguageManager.GetValue(GameRoomMgr.Inst.IsFriendlyBattle
                    ? "TeamBattleTitle"
                    : "Versus");
                // For example, teammate score 3 and opponent score 1 show as "3:1".
                Score = FightStatusDataMgr.TeammateScore + ":" + FightStatusDataMgr.OpponentScore;
                // The reputation is clamped to 0–100 for display, so 120 shows as 100 and −5 as 0.
                ReputationText = LanguageManager.GetValue("ReputationScore") + LanguageManager.GetValue(":")
                                 + Mathf.Clamp(ProfileMgr.ReputationProfile.ReputationValue, 0,
                                     100);
            }
            
            // Rematch is offered only in non-friendly Normal mode.
            RematchVisible = !GameRoomMgr.Inst.IsFriendlyBattle &&
                             GameRoomMgr.Inst.GameMode == GameMode.Normal;
            if (RematchVisible)
            {
                // Counts room players that are not inactive. With the opponent gone, the count is
                // 1, _canRematch becomes false and the "OppLeft" tip is shown.
                int numTrueAndNoInact = 0;
                if (PhotonNetwork.CurrentRoom != null && PhotonNetwork.PlayerList != null)
                {
                    foreach (Photon.Realtime.Player player in PhotonNetwork.PlayerList)
                    {
                        if (!player.IsInactive)
                        {
                            numTrueAndNoInact++;
                        }
                    }
                }

                _canRematch = numTrueAndNoInact > 1;
                if (!_canRematch)
                {
                    RematchTip = LanguageManager.GetValue("OppLeft");
                }
            }
        }

        /// <summary>
        /// Unity calls this every frame. Nothing happens until bring-in has finished, while a
        /// battle is running, or when rematch is hidden.
        /// </summary>
        private void Update()
        {
            if (!IsFinishedBringIn)
            {
                return;
            }

            if (GameRoomMgr.Inst.IsInBattle)
            {
                return;
            }

            if (!RematchVisible)
            {
                return;
            }

            if (RematchVisible)
            {
                // The countdown runs only while no rematch has been requested and a rematch is
                // possible.
                if (!_rematching && _canRematch)
                {
                    if (_rematchCountDown > 0)
                    {
                        if (PhotonNetwork.CurrentRoom != null)
                        {
                            RematchEnable = true;
                            // F0 rounds to whole seconds, so 12.6 displays as "13".
                            RematchCountDown = _rematchCountDown.ToString("F0");
                        }
                        else
                        {
                            RematchEnable = false;
                            RematchTip = LanguageManager.GetValue("OppLeft");
                            RematchCountDown = string.Empty;
                        }
                    }
                    else
                    {
                        // Once the window has run out the button is disabled and the connection is
                        // dropped. Later frames only repeat these assignments.
                        RematchEnable = false;
                        RematchTip = LanguageManager.GetValue("OppLeft");
                        RematchCountDown = string.Empty;
                        if (PhotonNetwork.IsConnected)
                        {
                            PhotonNetwork.Disconnect();
                        }
                    }

                    // Unscaled time keeps the window at real seconds even if the game's time scale
                    // changes.
                    _rematchCountDown -= Time.unscaledDeltaTime;
                }
            }
            else
            {
                RematchEnable = false;
                RematchTip = LanguageManager.GetValue("OppLeft");
                RematchCountDown = string.Empty;
            }

            // Past the early returns, this opens the Versus page whenever a group exists and that
            // page is not already active.
            if (GroupMgr.Inst.CurrentGroup != null && !PageMgr.IsPageActive(typeof(PopPage_Versus).Name))
            {
                PageMgr.ShowBasePage(typeof(PopPage_Versus).Name);
            }
        }

        public void ClickMask()
        {
            // The tap is ignored while the game-over flag is set. Otherwise the popup hides and
            // the HUD page returns.
            if (BattleManager.IsGameOver)
            {
                return;
            }

            Hide(false);
            PageMgr.ShowBasePage(typeof(HUDPage).Name);
        }

        public override void OnTapMenu()
        {
            // When watching, the room is closed, the battle finished and the connection dropped.
            // Then the Level3 scene loads, with the next scene name taken from SGData (default
            // "Level2_3D"). The early return skips the base menu handling.
            if (MonoSingleton<BattlefieldMgr>.Inst.IsInWatching)
            {
                GameRoomMgr.Inst.ManualClose();

                MonoSingleton<BattleManager>.Inst.ManualFinish();

                if (PhotonNetwork.IsConnected)
                {
                    PhotonNetwork.Disconnect();
                }

                ClientData.NextScene2LoadName = SGData.PopString("ReturnSceneName", "Level2_3D", SGData.DataScope.Game);
                Loader.LoadSceneAsync("Level3", LoadSceneMode.Single, 100);
                return;
            }

            base.OnTapMenu();
        }

        #endregion

        #region Rematch 再战

        public bool RematchVisible
        {
            get { return _privateRematchVisibleProperty.GetValue(); }
            set { _privateRematchVisibleProperty.SetValue(value); }
        }

        public string RematchTip
        {
            get { return _privateRematchTipProperty.GetValue(); }
            set { _privateRematchTipProperty.SetValue(value); }
        }

        public string RematchCountDown
        {
            get { return _privateRematchCountDownProperty.GetValue(); }
            set { _privateRematchCountDownProperty.SetValue(value); }
        }

        public bool RematchEnable
        {
            get { return _privateRematchEnableProperty.GetValue(); }
            set { _privateRematchEnableProperty.SetValue(value); }
        }

        public string ReputationText
        {
            get { return _privateReputationTextProperty.GetValue(); }
            set { _privateReputationTextProperty.SetValue(value); }
        }

        /// <summary>
        /// The rematch window in seconds. Update decreases it, and Rematch passes the rest, rounded
        /// up, to GroupMgr.
        /// </summary>
        private float _rematchCountDown = 20;
        private readonly UIBinding.BoolProperty _privateRematchVisibleProperty = new UIBinding.BoolProperty(true);
        private readonly UIBinding.Property<string> _privateRematchTipProperty = new UIBinding.Property<string>();
        private readonly UIBinding.Property<string> _privateRematchCountDownProperty = new UIBinding.Property<string>();
        private readonly UIBinding.BoolProperty _privateRematchEnableProperty = new UIBinding.BoolProperty();
        private readonly UIBinding.Property<string> _privateReputationTextProperty = new UIBinding.Property<string>();
        /// <summary>
        /// Set in OnRefresh from the active-player count and read by Update.
        /// </summary>
        private bool _canRematch;

        public void OnTapRematch()
        {
            // Guards against repeated taps. The reputation check runs before any state changes.
            if (_rematching)
            {
                return;
            }
            
            if (!ProfileMgr.ReputationProfile.CanBattle())
            {
                TipsMgr.Inst.Create("JoinEmpireWarFailedTip6");
                return;
            }

            // Set before the request goes out, so Update stops the countdown and Rematch no longer
            // shows the opponent-request tip.
            _rematching = true;
            GameRoomMgr.Inst.Rematch();
            PhotonClient.RaiseEvent(69, null, true);
        }

        /// <summary>
        /// Set only by OnTapRematch in this class.
        /// </summary>
        private bool _rematching;

        public void Rematch(Dictionary<byte, object> data)
        {
            // Without a local request of its own, this client shows that the opponent asked for a
            // rematch.
            if (!_rematching)
            {
                RematchTip = LanguageManager.GetValue("RecOppRematchAction");
            }

            // This client rejoins only when its id is in the string array under key 217. It
            // disconnects first, then calls GroupMgr.Rematch with the remaining window rounded up,
            // so 7.2 s becomes 8.
            if (data.Get((byte) 217, (string[]) null).Contains(RealtimeMgr.Inst.ClientId))
            {
                PhotonNetwork.Disconnect();
                GroupMgr.Rematch(data.Get((byte) 2, (string) null),
                    GameRoomMgr.Inst.GameMode,
                    ActMode.None,
                    MonoSingleton<BattlefieldMgr>.Inst.Player.Plane,
                    MonoSingleton<BattlefieldMgr>.Inst.Player.EggPlaneCode,
                    0,
                    GameRoomMgr.Inst.MyCamp,
                    GameRoomMgr.Inst.IsFriendlyBattle,
                    Mathf.CeilToInt(_rematchCountDown));
            }
        }

        public override void OnTapBattleInfo()
        {
            // The season modes open the infinite-battle score page instead of the base battle
            // info.
            if (BattleContext.GameMode == GameMode.SeasonManual
                || BattleContext.GameMode == GameMode.SeasonManual_Friend)
            {
                PageMgr.ShowPopPage(typeof(PopPage_InfiniteBattleScore).Name);
                return;
            }

            base.OnTapBattleInfo();
        }
        #endregion
        #region view logic

        /// <summary>
        /// Splits non-spectators into teammates and the others, then pairs them by index. With 3
        /// teammates and 2 others, rows 0–2 are built and row 2 gets a null second player.
        /// </summary>
        void InitPvpItems()
        {
            var camp0 = new List<PlayerAgent>(4);
            var camp1 = new List<PlayerAgent>(4);
            foreach (var playerAgent in MonoSingleton<BattlefieldMgr>.Inst.AllPlayers)
            {
                if (playerAgent.IsSpectator)
                    continue;

                if(MonoSingletonAC<GameRoomMgr>.Inst.IsTeammate(playerAgent))
                    camp0.Add(playerAgent);
                else
                    camp1.Add(playerAgent);
            }

            var maxCountIndex = Mathf.Max(camp0.Count , camp1.Count);
            for (int i = 0; i < maxCountIndex; i++)
            {
                var playerAgent = i < camp0.Count ? camp0[i] : null;
                var playerAgent2 = i < camp1.Count ? camp1[i] : null;

                PVPItems.GetOrAddItem(i).Init(GameRoomMgr.Inst.GameMode, playerAgent, playerAgent2);
            }
        }

        /// <summary>
        /// Used for every loot kind, not only the anniversary one, because _lootReward is whichever
        /// reward OnBringIn chose.
        /// </summary>
        private void OnTapAnniversaryLoot()
        {
            MonoSingletonAC<ActivityManager>.Inst.ShowOARewardBubble(_lootReward, BubbleDirection.RightDown, 0, 0);
        }

        #endregion
    }
}
