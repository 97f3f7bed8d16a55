/*
 * Drives the shared end-of-match popup that the mode-specific pages derive from. Bringing it in
 * subscribes fail-help taps and runs OnRefresh, which sets the result text, color, sound and
 * panels for the finished game mode, then starts DoAnimtion to play the reward tweens one after
 * another. The menu button first completes those animations, then runs a coroutine that waits for
 * the finish-page controller and, offline, for the result post before leaving the battle;
 * _menuButtonEnabled blocks repeated taps while it runs. OnTapShare serializes per-player stats to
 * JSON for the share popup, and OnTapBattleInfo cycles the info panel through the three
 * DetailState values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UIBinding;
using UnityEngine;
using ValueType = UIBinding.ValueType;
using Time = UnityEngine.Time;
using System.Linq;
using Dravinix;
using Dravinix.Base;
using Dravinix.Base.EF5;
using Photon;

namespace VelviVo
{
    public abstract class PopPage_GameOverPage : AbstractPage
    {
        /// <summary>
        /// Cleared when a return starts and set again when the coroutine finishes or gives up, so
        /// taps in between are ignored.
        /// </summary>
        private bool _menuButtonEnabled = true;

        /// <summary>
        /// Kept from the last DoAnimtion run so FinishAnimation can complete them; null until
        /// DoAnimtion has passed its first wait.
        /// </summary>
        private TweenGameResultRewardItem[] tweens;

        protected abstract bool CanShowFailHelp();

        public virtual void OnTapMenu()
        {
            if (_menuButtonEnabled)
            {
                // Runs before StartCoroutine because FinishAnimation calls StopAllCoroutines,
                // which would otherwise stop the coroutine just started.
                FinishAnimation();
                StartCoroutine(OnTapMenuCoroutine());
                _menuButtonEnabled = false;
            }
        }

        private IEnumerator OnTapMenuCoroutine()
        {
            float waitingTime = 0;
            // Waits frame by frame while the controller is blocked; unscaled time keeps counting
            // when the time scale is 0. After 1.5 s it re-enables the button and ends without
            // leaving, so the player can tap again.
            while (FightFinishPageController.Inst.IsBlocked)
            {
                yield return null;
                waitingTime += Time.unscaledDeltaTime;
                if (waitingTime >= 1.5f)
                {
                    _menuButtonEnabled = true;
                    yield break;
                }
            }
            if (!BattleContext.IsOnlineGame())
            {
                // Offline games wait until the result post succeeds, with no time limit; until
                // then the button stays disabled.
                while (!BattleManager.Inst.OfflineGameResultPostSuccess)
                {
                    yield return null;
                }
            }
            // Scout-exercise stage 3 returns to the airbase, and every other case returns to
            // Level2, which reads Level2.NextPageId if a fail-help item set it.
            if (GameRoomMgr.Inst.GameMode == GameMode.ScoutExerciseArea && GameRoomMgr.Inst.Stage == 3)
            {
                Dravinix.LevelManager.BackToMyAirbase();
            }
            else
            {
                Dravinix.LevelManager.BackToLevel2();
            }
            _menuButtonEnabled = true;
        }

        public override void OnCreate()
        {
            DispBattleInfo = true;
        }

        public bool IsAnimationFinished { get; private set; }

        public override void OnBringIn()
        {
            FailHelpList.OnItemSelect += OnTapFailItem;
            // Coming back from the share page skips the label reset and the refresh, so the result
            // already on screen and its animation state stay as they are.
            if (Param.Get("returnFromSocial", false)) return;
            MenuBtnTxt = LanguageManager.GetValue("Return");
            OnRefresh();
        }


        public override void OnRefresh()
        {
            // Clears the reward list and tips and resets the panel to Reward, which also makes
            // ResultVisible true, before the mode branches fill in new values.
            Bounds.Clear();
            InfiniteBattleTips = "";
            BattleInfoState = DetailState.Reward;
            bool isVict = FightStatusDataMgr.GameResult == GameResult.Win;
            VictoryVisible = isVict;
            PlayWinEffect = isVict;
            PlayResultSound();

            var gameMode = FightStatusDataMgr.GameMode;
            // Both ranges are inclusive: TrainGround through TrainGround + 4, and Col through
            // ScoutExerciseArea, hide the battle info; other modes show it unless they are map
            // modes.
            if ((gameMode >= GameMode.TrainGround && gameMode <= GameMode.TrainGround + 4) || (gameMode >= GameMode.Col && gameMode <= GameMode.ScoutExerciseArea))
            {
                DispBattleInfo = false;
            }
            else
            {
                DispBattleInfo = !GameEnumHelper.IsMapMode(gameMode);
            }

            if (gameMode == GameMode.Col)
            {
                Result = isVict ? LanguageManager.GetValue("Result_MapComplete") : LanguageManager.GetValue("GAMEOVER");
                ResultColor = isVict ? new Color32(193, 239, 114, 255) : new Color32(255, 136, 105, 255);
            }
            else if (gameMode == GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG)
            {
                // Draw is tested first, because isVict is false for a draw and would otherwise
                // give "Result_MapFailed".
                Result = FightStatusDataMgr.GameResult == GameResult.Draw ? LanguageManager.GetValue("Result_Planish")
                    : isVict ? LanguageManager.GetValue("Victory") : LanguageManager.GetValue("Result_MapFailed");
                ResultColor = isVict ? new Color32(193, 239, 114, 255) : new Color32(255, 136, 105, 255);
                InfiniteBattleTips = LocalizeUtils.GetInfiniteBattleRankResultTips(FightStatusDataMgr.InfiniteBattleRank,
                    FightStatusDataMgr.GameResult);
                SubTitle = LanguageManager.GetValue("AirSupremacy_CaptureFlag");
            }
            else if (gameMode == GameMode.PHOTON_INFINITE_BATTLE_SINGLESCUFFLE)
            {
                Result = LocalizeUtils.GetInfiniteBattleRankStr(FightStatusDataMgr.InfiniteBattleRank);
                // Color follows rank rather than the result, e.g. rank 2 gets the win color and
                // rank 5 the other; the tips are always looked up as for a win.
                ResultColor = FightStatusDataMgr.InfiniteBattleRank <= 3 ? new Color32(193, 239, 114, 255) : new Color32(255, 136, 105, 255);
                InfiniteBattleTips = LocalizeUtils.GetInfiniteBattleRankResultTips(FightStatusDataMgr.InfiniteBattleRank,
                    GameResult.Win);
                SubTitle = LanguageManager.GetValue("AirSupremacy_Scuffle");
            }
            else if (gameMode == GameMode.PHOTON_INFINITE_BATTLE_FLEETSTRIKE)
            {
                Result = FightStatusDataMgr.GameResult == GameResult.Draw ? LanguageManager.GetValue("Result_Planish")
                    : isVict ? LanguageManager.GetValue("Victory") : LanguageManager.GetValue("Result_MapFailed");
                ResultColor = isVict ? new Color32(193, 239, 114, 255) : new Color32(255, 136, 105, 255);
                // Only a win gets "AceSupCheerUp_1"; a draw and a loss both get "AceSupCheerUp_3".
                InfiniteBattleTips = FightStatusDataMgr.GameResult == GameResult.Win ? LanguageManager.GetValue("AceSupCheerUp_1") : LanguageManager.GetValue("AceSupCheerUp_3");
                SubTitle = LanguageManager.GetValue("AirSupremacy_FleetRaid");
            }
            else
            {
                if (isVict)
                {
                    Result = LanguageManager.GetValue("Result_MapComplete");
                }
                else
                {
                    // A non-win falls to "Result_Planish" for a draw and "Result_MapFailed" for
                    // anything else.
                    Result = LanguageManager.GetValue(FightStatusDataMgr.GameResult == GameResult.Draw ? "Result_Planish" : "Result_MapFailed");
                }
                ResultColor = isVict ? new Color32(193, 239, 114, 255) : new Color32(255, 136, 105, 255);
            }

            // Each subclass decides; the list is built only when it returns true.
            ShowHelp = CanShowFailHelp();
            if (ShowHelp)
            {
                InitFailHelp();
            }
            // Starts a new tween pass on every refresh.
            StartCoroutine(DoAnimtion());
            HasSpectator = GameRoomMgr.Inst.HasSpectator;
        }

        private void PlayResultSound()
        {
            // Default clip, so any result other than Win or Draw plays "GameLost".
            string clip = "GameLost";
            if (FightStatusDataMgr.GameResult == GameResult.Win)
            {
                clip = "GameWin";
            }
            else if (FightStatusDataMgr.GameResult == GameResult.Draw)
            {
                clip = "GamePlanish";
            }
            UnitsAudioHelper.PlayUIClip(clip);
        }

        /// <summary>
        /// Fills slots 0 to 2 in order, reusing existing items through GetItem; idx ends at 3 and
        /// is passed on with the list to trim the entries beyond those filled.
        /// </summary>
        private void InitFailHelp()
        {
            int idx = 0;

            FailHelpContext helpItem1 = UIBindingHelper.GetItem<FailHelpContext>(idx++, FailHelpList);
            helpItem1.Icon = "Bottom_Icon_Blueprint";
            helpItem1.Name = LanguageManager.GetValue("UpgradeBlueprint");
            helpItem1.Desc = LanguageManager.GetValue("UpgradeBlueprintDesc");
            helpItem1.RedirectPageId = 6;

            FailHelpContext helpItem2 = UIBindingHelper.GetItem<FailHelpContext>(idx++, FailHelpList);
            helpItem2.Icon = "Bottom_Icon_Armory";
            helpItem2.Name = LanguageManager.GetValue("UpgradeTechnology");
            helpItem2.Desc = LanguageManager.GetValue("UpgradeTechnologyDesc");
            helpItem2.RedirectPageId = 5;

            FailHelpContext helpItem3 = UIBindingHelper.GetItem<FailHelpContext>(idx++, FailHelpList);
            helpItem3.Icon = "Icon_Change_Weapons_02";
            helpItem3.Name = LanguageManager.GetValue("BattleEndHelp_2");
            helpItem3.Desc = LanguageManager.GetValue("BattleEndHelpMsg_2");
            helpItem3.RedirectPageId = 19;

            PageHepler.RemoveMoreoutItem(idx, FailHelpList);
        }

        private void OnTapFailItem(ItemContext item)
        {
            var helpItem = item as FailHelpContext;
            if (helpItem != null)
            {
                // Taps do nothing until the Loot tutorial stage is complete; after that the chosen
                // page id is stored and the normal return path runs, including its double-tap
                // guard.
                if (ProfileMgr.TutorialProfile.IsComplete(TutorialStage.Loot))
                {
                    Level2.NextPageId = helpItem.RedirectPageId;
                    OnTapMenu();
                }
            }
        }

        [InspectorButton]
        protected IEnumerator DoAnimtion()
        {
            IsAnimationFinished = false;
            yield return Yielders.GetWaitForSecondsRealtime(0.2f);
            tweens = GetComponentsInChildren<TweenGameResultRewardItem>();
            foreach (var tween in tweens)
            {
                yield return StartCoroutine(tween.DoTween());
            }
            IsAnimationFinished = true;
        }

        private void FinishAnimation()
        {
            // Stops DoAnimtion and any other coroutine on this component, then forces each
            // collected tween to its end state.
            StopAllCoroutines();

            if (tweens != null)
            {
                foreach (var tween in tweens)
                {
                    tween.Complete();
                }
            }
            IsAnimationFinished = true;
        }

        protected void OnTapShare()
        {
            // One dictionary per player with short keys; the serialized detailDat below carries
            // this list under "ps".
            List<object> list = new List<object>();
            foreach (var ply in BattlefieldMgr.Inst.AllPlayers)
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("tn", ply.TeamName);
                dict.Add("ta", ply.TeamAvatar);
                dict.Add("id", ply.PlayerId);
                dict.Add("_lv", ply.Level);
                dict.Add("_nm", ply.NickName);
                dict.Add("c", (int)ply.Camp);
                dict.Add("_dc", ply.DieCount);
                dict.Add("_kc", ply.KillCount);
                dict.Add("_pr", ply.Premium);
                dict.Add("_eq", ply.StrengthenEquip);

                if (FightStatusDataMgr.GameMode == GameMode.Territory_ThreeP)
                {
                    var territoryController = BattlefieldMgr.Inst.GameController as GameController.TerritoryController;
                    dict.Add("_td", territoryController.GetPlayerDamage(ply.HashCode));
                    dict.Add("_tdr", territoryController.GetPlayerBeDamage(ply.HashCode));
                }
                else if (FightStatusDataMgr.GameMode == GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG)
                {
                    var infiniteController = BattlefieldMgr.Inst.GameController as GameController.InfiniteBattleCampFlagController;
                    dict.Add("_td", infiniteController.GetPlayerDamage(ply.HashCode));
                    dict.Add("_s", infiniteController.GetPlayerScore(ply.HashCode));
                    dict.Add("_lc", ply.TotalLifeCount);
                    dict.Add("_r", infiniteController.GetPlayerRank(ply.HashCode));
                    dict.Add("fc", ply.Score);
                    // The indexer replaces the "c" added above; Add with an existing key would
                    // throw.
                    dict["c"] = ply.InfiniteBattleCamp;
                }
                else if (FightStatusDataMgr.GameMode == GameMode.PHOTON_INFINITE_BATTLE_SINGLESCUFFLE)
                {
                    var singleController = BattlefieldMgr.Inst.GameController as GameController.InfiniteBattleSingleScuffleController;
                    dict.Add("_td", singleController.GetPlayerDamage(ply.HashCode));
                    dict.Add("_s", singleController.GetPlayerScore(ply.HashCode));
                    dict.Add("_lc", ply.TotalLifeCount);
                    dict.Add("_r", singleController.GetPlayerRank(ply.HashCode));
                }
                else if (FightStatusDataMgr.GameMode == GameMode.PHOTON_INFINITE_BATTLE_FLEETSTRIKE)
                {
                    var strikeController = BattlefieldMgr.Inst.GameController as GameController.InfiniteBattleFleetStrikeController;
                    var playerData = strikeController.GetPlayerRecord(ply.HashCode);
                    dict.Add("_td", playerData.totalDamage);
                    dict.Add("_s", playerData.Score);
                    dict.Add("_lc", ply.TotalLifeCount);
                    dict.Add("_r", strikeController.GetPlayerRank(ply.HashCode));
                    dict["c"] = ply.InfiniteBattleCamp;
                }
                else
                {
                    var pvp = BattlefieldMgr.Inst.GameController as GameController.PvpController;
                    dict.Add("_td", pvp.GetPlayerDamage(ply.HashCode));
                    dict.Add("_tdr", pvp.GetPlayerBeDamage(ply.HashCode));
                }
                list.Add(dict);
            }

            // Plain modes send the game mode number; an activity mode sends 1000 plus its value,
            // e.g. ActMode 7 sends 1007.
            var mode = FightStatusDataMgr.ActMode == 0 ? (int)FightStatusDataMgr.GameMode : 1000 + (int)FightStatusDataMgr.ActMode;
            var detailDat = new Dictionary<string, object>
            {
                {"md", mode},
                {"ps", list},
                {"id", UserProfile.Inst.id},
                {"w", FightStatusDataMgr.GameResult == GameResult.Win ? 1 : FightStatusDataMgr.GameResult == GameResult.Draw ? 0 : -1}
            };
            if (FightStatusDataMgr.GameMode == GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG)
            {
                var infiniteController = BattlefieldMgr.Inst.GameController as GameController.InfiniteBattleCampFlagController;
                detailDat.Add("_s1", infiniteController.GetCampScore(1));
                detailDat.Add("_s2", infiniteController.GetCampScore(2));
                detailDat.Add("_s3", infiniteController.GetCampScore(3));
            }
            else if (FightStatusDataMgr.GameMode == GameMode.PHOTON_INFINITE_BATTLE_FLEETSTRIKE)
            {
                detailDat.Add("_s1", FightStatusDataMgr.TeammateScore);
                detailDat.Add("_s2", FightStatusDataMgr.OpponentScore);
            }
            else if (FightStatusDataMgr.GameMode != GameMode.PHOTON_INFINITE_BATTLE_SINGLESCUFFLE)
            {
                // _s1 holds the blue side's score and _s2 the red side's, e.g. a Red player's own
                // score goes to _s2. Camp-flag sends three camp scores and single scuffle sends
                // none.
                detailDat.Add("_s1",
                    GameRoomMgr.Inst.MyCamp == Camp.Blue ? FightStatusDataMgr.TeammateScore : FightStatusDataMgr.OpponentScore);
                detailDat.Add("_s2",
                    GameRoomMgr.Inst.MyCamp == Camp.Red ? FightStatusDataMgr.TeammateScore : FightStatusDataMgr.OpponentScore);
            }
            // Passes OnTapMenu as the callback and marks the share as coming from the result page.
            var param = PageParam.Hash(
                            "type", SocialShareType.BattleDetail, "data", Dravinix.MiniJSON.Json.Serialize(detailDat),
                            "cb", new Action(OnTapMenu), "fromResult", true);

            PageMgr.ShowPopPage("PopPage_ShareToSocial", param);
        }

        /// <summary>
        /// OnTapBattleInfo steps through these in order and wraps from DataDetail back to Reward.
        /// </summary>
        public enum DetailState
        {
            Reward,
            DataOverview,
            DataDetail,
        }

        public readonly IntProperty _privateBattleInfoStateProperty = new IntProperty();

        public DetailState BattleInfoState
        {
            get { return (DetailState)_privateBattleInfoStateProperty.GetValue(); }
            set
            {
                // The result block is visible only in Reward; the state itself is stored as an int
                // in the bound property.
                ResultVisible = value == DetailState.Reward;
                _privateBattleInfoStateProperty.SetValue((int)value, false);
            }
        }

        public virtual void OnTapBattleInfo()
        {
            switch (BattleInfoState)
            {
                case DetailState.Reward:
                    BattleInfoState = DetailState.DataOverview;
                    // Leaving DataDetail or entering DataOverview hides any open tab page, so the
                    // detail page is shown only in DataDetail.
                    if (CurrentShownTabPage != null)
                        CurrentShownTabPage.Hide();
                    break;
                case DetailState.DataOverview:
                    BattleInfoState = DetailState.DataDetail;
                    // Builds one detail per entry in FightStatusDataMgr.Players and copies team
                    // name, avatar and spectator flag from the first agent with the same PlayerId.
                    // Entries with no matching agent keep the values BattleDetailData gave them,
                    // and spectators are then filtered out.
                    ShowTabPage("BattleDetailDataPage", PageParam.Hash("playerId", UserProfile.Inst.id, "battleDetails", Dravinix.FightStatusDataMgr.Players.Select(player =>
                    {
                        var detail = new BattleDetailData(player.Value);
                        foreach (var agent in BattlefieldMgr.Inst.AllPlayers)
                        {
                            if (agent.PlayerId == detail.PlayerId)
                            {
                                detail.TeamName = agent.TeamName;
                                detail.TeamAvatar = agent.TeamAvatar;
                                detail.IsSpectator = agent.IsSpectator;
                                break;
                            }
                        }
                        return detail;
                    }).Where(detail => !detail.IsSpectator).ToList(), "gameMode", Dravinix.FightStatusDataMgr.GameMode));
                    break;
                case DetailState.DataDetail:
                    BattleInfoState = DetailState.Reward;
                    if (CurrentShownTabPage != null)
                        CurrentShownTabPage.Hide();
                    break;
            }
        }

        public readonly BoolProperty _privateResultVisibleProperty = new BoolProperty();

        public bool ResultVisible
        {
            get { return _privateResultVisibleProperty.GetValue(); }
            set { _privateResultVisibleProperty.SetValue(value, false); }
        }

        protected readonly BoolProperty _privateVictoryVisibleProperty = new BoolProperty();

        public bool VictoryVisible
        {
            get { return _privateVictoryVisibleProperty.GetValue(); }
            set { _privateVictoryVisibleProperty.SetValue(value, false); }
        }

        protected readonly BoolProperty _privatePlayWinEffectProperty = new BoolProperty();

        public bool PlayWinEffect
        {
            get { return _privatePlayWinEffectProperty.GetValue(); }
            set { _privatePlayWinEffectProperty.SetValue(value, false); }
        }

        protected readonly Property<String> _privateResultProperty = new Property<string>();

        public String Result
        {
            get { return _privateResultProperty.GetValue(); }
            set { _privateResultProperty.SetValue(value, false); }
        }

        protected readonly UIBinding.ColorProperty _privateResultColorProperty = new UIBinding.ColorProperty();

        public Color ResultColor
        {
            get { return _privateResultColorProperty.GetValue(); }
            set { _privateResultColorProperty.SetValue(value, false); }
        }

        protected readonly BoolProperty _privateHasBoundsProperty = new BoolProperty();

        public bool HasBounds
        {
            get { return _privateHasBoundsProperty.GetValue(); }
            set { _privateHasBoundsProperty.SetValue(value, false); }
        }

        protected readonly Property<String> _privateScoreProperty = new Property<string>();

        public String Score
        {
            get { return _privateScoreProperty.GetValue(); }
            set { _privateScoreProperty.SetValue(value, false); }
        }

        protected readonly Property<String> _privateSubTitleProperty = new Property<string>();
        /// <summary>
        /// The only property object exposed publicly, so other code can bind to the subtitle
        /// directly.
        /// </summary>
        public Property<String> SubTitleProperty { get { return _privateSubTitleProperty; } }
        public String SubTitle
        {
            get { return SubTitleProperty.GetValue(); }
            set { SubTitleProperty.SetValue(value, false); }
        }

        protected readonly Property<String> _privateInfiniteBattleTipsProperty = new Property<string>();

        public String InfiniteBattleTips
        {
            get { return _privateInfiniteBattleTipsProperty.GetValue(); }
            set { _privateInfiniteBattleTipsProperty.SetValue(value, false); }
        }

        protected readonly Property<String> _privateStageProperty = new Property<string>();

        public String Stage
        {
            get { return _privateStageProperty.GetValue(); }
            set { _privateStageProperty.SetValue(value, false); }
        }

        protected readonly Collection<BoundItem> _privateBounds = new Collection<BoundItem>();

        public Collection<BoundItem> Bounds
        {
            get { return _privateBounds; }
        }

        protected readonly Property<String> _privateBoundsTipProperty = new Property<string>();

        public String BoundsTip
        {
            get { return _privateBoundsTipProperty.GetValue(); }
            set { _privateBoundsTipProperty.SetValue(value, false); }
        }

        protected readonly IntProperty _privateTeamChestContributeScoreProperty = new IntProperty();

        public int TeamChestContributeScore
        {
            get { return _privateTeamChestContributeScoreProperty.GetValue(); }
            set { _privateTeamChestContributeScoreProperty.SetValue(value, false); }
        }

        protected readonly BoolProperty _privateShowHelpProperty = new BoolProperty();

        public bool ShowHelp
        {
            get { return _privateShowHelpProperty.GetValue(); }
            set { _privateShowHelpProperty.SetValue(value, false); }
        }

        protected readonly Collection<FailHelpContext> _privateFailHelpList = new Collection<FailHelpContext>();

        public Collection<FailHelpContext> FailHelpList
        {
            get { return _privateFailHelpList; }
        }

        protected readonly Property<string> _privateMenuBtnTxtProperty = new Property<string>();

        public string MenuBtnTxt
        {
            get { return _privateMenuBtnTxtProperty.GetValue(); }
            set { _privateMenuBtnTxtProperty.SetValue(value, false); }
        }

        protected readonly Property<bool> _privateDispBattleInfoProperty = new Property<bool>();

        public bool DispBattleInfo
        {
            get { return _privateDispBattleInfoProperty.GetValue(); }
            set { _privateDispBattleInfoProperty.SetValue(value, false); }
        }

        /// <summary>
        /// Copied from GameRoomMgr at the end of every OnRefresh.
        /// </summary>
        public readonly Property<bool> _privateHasSpectatorProperty = new Property<bool>();

        public bool HasSpectator
        {
            get { return _privateHasSpectatorProperty.GetValue(); }
            set { _privateHasSpectatorProperty.SetValue(value, false); }
        }
    }
}
