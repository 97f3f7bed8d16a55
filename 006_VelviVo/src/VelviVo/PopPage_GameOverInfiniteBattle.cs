/*
 * Shows the end-of-battle ranking for the infinite battle modes on top of the horizontal reward
 * list. OnBringIn records the game mode, runs the base bring-in and then Refresh. Refresh checks
 * the battlefield's GameController against three controller types and fills the Scores rows from
 * the first one that matches. Each variant orders players by rank and asks its controller for
 * damage, score and row colour; camp-flag games also fill the three camp totals and the leading
 * camp. OnRefresh keeps the base reward list but blanks Score and ReputationText.
 */
using System.Collections.Generic;
using UIBinding;
using GameController;
using Photon;
using UnityEngine;
using Dravinix;
using Dravinix.Base;
using Dravinix.Base.EF5;
using GameModeHelper = Dravinix.Base.EF5.GameModeHelper;

namespace VelviVo
{
    // 无限战斗成绩结算界面
    public class PopPage_GameOverInfiniteBattle : PopPage_GameOverHorizontal
    {
        private readonly Property<string> _privateReputationTextProperty = new Property<string>();

        private readonly Property<string> _privateClientClamp01TotalScoreProperty = new Property<string>();
        private readonly Property<string> _privateClientClamp02TotalScoreProperty = new Property<string>();
        private readonly Property<string> _privateClientClamp03TotalScoreProperty = new Property<string>();
        /// <summary>
        /// Holds BattleContext.GameMode cast to int, set in OnBringIn before base.OnBringIn runs.
        /// </summary>
        private readonly Property<int> _privateGameModeProperty = new Property<int>();

        private readonly Property<int> _privateMyRankProperty = new Property<int>();
        /// <summary>
        /// Receives FirstRankClientCamp from the camp-flag controller and is set only on that path.
        /// </summary>
        private readonly Property<int> _privateCampScoreTweenAniProperty = new Property<int>();
        /// <summary>
        /// One row per player, fetched by position through UIBindingHelper.GetItem.
        /// </summary>
        private readonly Collection<InfiniteBattleScoreItem> _privateScores = new Collection<InfiniteBattleScoreItem>();

        public string ReputationText
        {
            get => _privateReputationTextProperty.GetValue();
            set => _privateReputationTextProperty.SetValue(value);
        }

        public string ClientClamp01TotalScore
        {
            get => _privateClientClamp01TotalScoreProperty.GetValue();
            set => _privateClientClamp01TotalScoreProperty.SetValue(value);
        }

        public string ClientClamp02TotalScore
        {
            get => _privateClientClamp02TotalScoreProperty.GetValue();
            set => _privateClientClamp02TotalScoreProperty.SetValue(value);
        }

        public string ClientClamp03TotalScore
        {
            get => _privateClientClamp03TotalScoreProperty.GetValue();
            set => _privateClientClamp03TotalScoreProperty.SetValue(value);
        }

        public int GameMode
        {
            get => _privateGameModeProperty.GetValue();
            set => _privateGameModeProperty.SetValue(value);
        }

        public int MyRank
        {
            get => _privateMyRankProperty.GetValue();
            set => _privateMyRankProperty.SetValue(value);
        }

        public int CampScoreTweenAni
        {
            get => _privateCampScoreTweenAniProperty.GetValue();
            set => _privateCampScoreTweenAniProperty.SetValue(value);
        }

        public Collection<InfiniteBattleScoreItem> Scores => _privateScores;

        public override void OnBringIn()
        {
            // DispBattleInfo and GameMode are set before base.OnBringIn, so they are already in
            // place for anything the base runs.
            DispBattleInfo = true;
            GameMode = (int)BattleContext.GameMode;
            base.OnBringIn();
            Refresh();
        }

        /// <summary>
        /// Reward entries come from the base refresh; Score and ReputationText are then blanked on
        /// every refresh.
        /// </summary>
        public override void OnRefresh()
        {
            base.OnRefresh();
            Score = "";
            ReputationText = "";
        }

        /// <summary>
        /// The checks run in order and stop at the first match; a controller of none of the three
        /// types leaves Scores untouched.
        /// </summary>
        private void Refresh()
        {
            var campFlagController = BattlefieldMgr.Inst.GameController as InfiniteBattleCampFlagController;
            if (campFlagController != null)
            {
                RefreshCampFlagMode(campFlagController);
                return;
            }

            var singleScuffleController = BattlefieldMgr.Inst.GameController as InfiniteBattleSingleScuffleController;
            if (singleScuffleController != null)
            {
                RefreshSingleScuffle(singleScuffleController);
                return;
            }

            var fleetStrikeController = BattlefieldMgr.Inst.GameController as InfiniteBattleFleetStrikeController;
            if (fleetStrikeController != null)
            {
                RefreshFleetStrike(fleetStrikeController);
            }
        }

        private void RefreshCampFlagMode(InfiniteBattleCampFlagController campFlagController)
        {
            RefreshBattleScore(campFlagController);
            var index = 0;
            var playerAgents = new List<PlayerAgent>(BattlefieldMgr.Inst.AllPlayers);
            // Sorts by rank ascending through subtraction: ranks 3 and 1 give 2, so the rank-1
            // player comes first.
            playerAgents.Sort((a, b) =>
            {
                return  campFlagController.GetPlayerRank(a.HashCode) -
                        campFlagController.GetPlayerRank(b.HashCode);
            });
            foreach (var agent in playerAgents)
            {
                var item = UIBindingHelper.GetItem(index++, Scores);
                // Camp-flag rows pass the agent's own Score as the third argument, where the
                // scuffle path passes 0 and fleet strike passes a star value.
                item.Init(agent, campFlagController.GetPlayerRank(agent.HashCode), agent.Score,
                    campFlagController.GetPlayerDamage(agent.HashCode), campFlagController.GetPlayerScore(agent.HashCode));
                // Row colour depends on the player's camp, mapped through GetClientCamp, and on
                // whether the row is the local player.
                item.BgColor = campFlagController.GetEnemyCampScorePageAndKillInfoColor(campFlagController.GetClientCamp(agent.InfiniteBattleCamp), item.IsMySelf);
                item.DispRankState = false;
            }
        }

        private void RefreshSingleScuffle(InfiniteBattleSingleScuffleController scuffleController)
        {
            // The local player's rank, looked up by BattleContext.PlayerHashCode.
            MyRank = scuffleController.GetPlayerRank(BattleContext.PlayerHashCode);
            var index = 0;
            var playerAgents = new List<PlayerAgent>(BattlefieldMgr.Inst.AllPlayers);
            playerAgents.Sort((a, b) => { return scuffleController.GetPlayerRank(a.HashCode) - scuffleController.GetPlayerRank(b.HashCode); });
            foreach (var agent in playerAgents)
            {
                var item = UIBindingHelper.GetItem(index++, Scores);
                item.Init(agent, scuffleController.GetPlayerRank(agent.HashCode), 0, scuffleController.GetPlayerDamage(agent.HashCode), scuffleController.GetPlayerScore(agent.HashCode));
                item.BgColor = scuffleController.GetEnemyCampScorePageColor(item.IsMySelf);
                item.DispRankState = false;
            }
        }

        private void RefreshFleetStrike(InfiniteBattleFleetStrikeController fleetStrikeController)
        {
            // The leaderboard is used in the order the controller returns it; this path does not
            // sort.
            var fleetStrikePlayerDatas = fleetStrikeController.GetLeaderboard();

            var index = 0;
            var playerPlaneCat = BattleContext.BattlePlaneCat;
            foreach (var data in fleetStrikePlayerDatas)
            {
                var item = UIBindingHelper.GetItem(index++, Scores);
                var playerAgent = BattlefieldMgr.Inst.GetPlayerAgent(data.playerCode);
                // index has already been incremented, so the rank passed is the 1-based position:
                // the first entry fetches row 0 and gets rank 1.
                item.Init(playerAgent, index, fleetStrikeController.GetPlayerStar(playerPlaneCat, data), (int)data.totalDamage, data.Score);
                item.BgColor = fleetStrikeController.GetRankInfoColor(playerAgent.InfiniteBattleCamp, item.IsMySelf);
                item.DispRankState = false;
            }

            // Score puts the local side first: with MeIsBlue, Blue 5 and Red 3 it reads "5:3",
            // otherwise "3:5".
            Score = fleetStrikeController.MeIsBlue
                ? $"{fleetStrikeController.BlueScore}:{fleetStrikeController.RedScore}"
                : $"{fleetStrikeController.RedScore}:{fleetStrikeController.BlueScore}";
        }

        private void RefreshBattleScore(InfiniteBattleCampFlagController gameCampFlagController)
        {
            // Camp totals are read for client camps 1, 2 and 3 only.
            CampScoreTweenAni = gameCampFlagController.FirstRankClientCamp;
            ClientClamp01TotalScore = gameCampFlagController.GetCampScore(1).ToString();
            ClientClamp02TotalScore = gameCampFlagController.GetCampScore(2).ToString();
            ClientClamp03TotalScore = gameCampFlagController.GetCampScore(3).ToString();
        }
    }
}
