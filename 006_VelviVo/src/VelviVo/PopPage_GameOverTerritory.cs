/*
 * Territory war end page on the horizontal layout. OnBringIn builds PvP rows from non-spectating
 * players, split into teammates and opponents. Each refresh sets the EmpireWar subtitle. Once the
 * battle is over and a TerritoryController is active, it also fills the region result text, the
 * territory score gained and the controller's score text.
 */
using System.Collections.Generic;
using UIBinding;
using GameController;
using Photon;
using UnityEngine;
using Dravinix;
using Dravinix.Base;
using Dravinix.Base.EF5;

namespace VelviVo
{
    // 领地战结算界面
    public class PopPage_GameOverTerritory : PopPage_GameOverHorizontal
    {
        protected readonly Property<string> _privateTerritoryNameProperty = new Property<string>();
        protected readonly IntProperty _privateTerritoryScoreProperty = new IntProperty();

        private readonly Collection<PVPScoreItem> _privatePVPItems = new Collection<PVPScoreItem>();

        public string TerritoryName
        {
            get => _privateTerritoryNameProperty.GetValue();
            set => _privateTerritoryNameProperty.SetValue(value);
        }

        public int TerritoryScore
        {
            get => _privateTerritoryScoreProperty.GetValue();
            set => _privateTerritoryScoreProperty.SetValue(value);
        }

        public Collection<PVPScoreItem> PVPItems => _privatePVPItems;

        public override void OnBringIn()
        {
            base.OnBringIn();
            DispBattleInfo = true;
            InitPvpItems();
        }

        public override void OnRefresh()
        {
            base.OnRefresh();
            Fighted();
        }

        private void Fighted()
        {
            SubTitle = LanguageManager.GetValue("EmpireWar");

            if (!BattleManager.IsGameOver)
            {
                return;
            }

            var gameController = BattlefieldMgr.Inst.GameController as TerritoryController;
            // The cast gives null when the active controller is of another type; the page then
            // keeps only the subtitle and the reward list.
            if (!gameController)
            {
                return;
            }

            var regionId = gameController.RegionId;
            var ter = CfgDataCollection.GetTerritoryCfgData().GetTerritoryCfgItem(regionId);
            var gameResult = FightStatusDataMgr.GameResult;
            var role = BattleContext.CurrentPlayerTerritoryRole;
            // The result text and the gained score both come from the region's territory config
            // entry, the battle result and the local player's role.
            TerritoryName = LocalizeUtils.GetTerritoryRegionResult(regionId, ter.level, gameResult, role);
            TerritoryScore = GetGainScore(ter, role == TerritoryWarRole.Attacker, gameResult == GameResult.Victory);
            Score = gameController.ScoreText;
        }

        /// <summary>
        /// Picks one of four config scores from role and outcome. An attacker who wins gets
        /// score_OffensiveSuccess, an attacker who does not win gets score_OffensiveFailure, and
        /// any non-attacker uses the defence pair. The caller passes gameResult == Victory, so win
        /// is false for every other result.
        /// </summary>
        protected int GetGainScore(TerritoryCfgItem territory, bool attacker, bool win)
        {
            int gainScore;
            if (attacker)
            {
                gainScore = win ? territory.score_OffensiveSuccess : territory.score_OffensiveFailure;
            }
            else
            {
                gainScore = win ? territory.score_DefenceSucces : territory.score_DefenceFailure;
            }

            return gainScore;
        }

        private void InitPvpItems()
        {
            var teammates = new List<PlayerAgent>(4);
            var opponents = new List<PlayerAgent>(4);
            foreach (var userInfo in BattlefieldMgr.Inst.AllPlayers)
            {
                //观战
                if (userInfo.IsSpectator)
                    continue;
                if (GameRoomMgr.Inst.IsTeammate(userInfo))
                {
                    teammates.Add(userInfo);
                }
                else
                {
                    opponents.Add(userInfo);
                }
            }

            // Rows pair teammates and opponents by index, padding the shorter side with null.
            var maxCount = Mathf.Max(teammates.Count, opponents.Count);
            for (var i = 0; i < maxCount; i++)
            {
                var teammate = i < teammates.Count ? teammates[i] : null;
                var opponent = i < opponents.Count ? opponents[i] : null;
                PVPItems.GetOrAddItem(i).Init(GameRoomMgr.Inst.GameMode, teammate, opponent);
            }
        }
    }
}
