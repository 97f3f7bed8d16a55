/*
 * Shows the end-of-match popup for the "ChampionsCup" mode on top of the horizontal game-over
 * page. When brought in, it turns on the battle-info panel and fills PVPItems with rows that pair
 * the n-th teammate with the n-th opponent. On each refresh, once the battle manager reports the
 * game over, it writes the score line, the reputation clamped to 0–100, a result-decision tip with
 * both HP percentages for end causes 3 and 4, and the return-button label picked from a stored
 * battle id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UIBinding;
using Dravinix;
using Photon;
using Mathf = UnityEngine.Mathf;

namespace VelviVo
{
    public class PopPage_GameOverChampionsLeague : PopPage_GameOverHorizontal
    {
        private readonly Property<string> _privateReputationTextProperty = new Property<string>();

        public string ReputationText
        {
            get { return _privateReputationTextProperty.GetValue(); }
            set { _privateReputationTextProperty.SetValue(value, false); }
        }

        private readonly Property<string> _privateLeftHpDesProperty = new Property<string>();

        public string LeftHpDes
        {
            get { return _privateLeftHpDesProperty.GetValue(); }
            set { _privateLeftHpDesProperty.SetValue(value, false); }
        }

        private readonly Property<string> _privateDrawTipsProperty = new Property<string>();

        public string DrawTips
        {
            get { return _privateDrawTipsProperty.GetValue(); }
            set { _privateDrawTipsProperty.SetValue(value, false); }
        }

        private readonly Property<string> _privateMyHpProperty = new Property<string>();

        public string MyHp
        {
            get { return _privateMyHpProperty.GetValue(); }
            set { _privateMyHpProperty.SetValue(value, false); }
        }

        private readonly Property<string> _privateOtherHpProperty = new Property<string>();

        public string OtherHp
        {
            get { return _privateOtherHpProperty.GetValue(); }
            set { _privateOtherHpProperty.SetValue(value, false); }
        }

        /// <summary>
        /// One row per index, filled by InitPvpItems; rows are fetched with GetOrAddItem, so
        /// existing rows are reused rather than recreated.
        /// </summary>
        private readonly Collection<ScoreItem> _privatePVPItems = new Collection<ScoreItem>();

        public Collection<ScoreItem> PVPItems
        {
            get { return _privatePVPItems; }
        }

        public override void OnBringIn()
        {
            base.OnBringIn();
            // Set after the base call, so it replaces any value assigned while the base page was
            // being brought in.
            DispBattleInfo = true;
            InitPvpItems();
        }

        public override void OnRefresh()
        {
            base.OnRefresh();

            // Returns after the base refresh when the battle is not over, so the fields below keep
            // whatever text they already had.
            if (!BattleManager.IsGameOver)
            {
                return;
            }

            SubTitle = LanguageManager.GetValue("ChampionsCup");
            // Teammate score first, e.g. 3 and 1 give "3:1".
            Score = FightStatusDataMgr.TeammateScore.ToString() + ":" + FightStatusDataMgr.OpponentScore.ToString();
            // The clamp keeps the shown value in 0–100, e.g. 130 shows as 100 and -5 as 0.
            ReputationText = LanguageManager.GetValue("ReputationScore") +
                             LanguageManager.GetValue(":") +
                             Mathf.Clamp(ProfileMgr.ReputationProfile.ReputationValue, 0, 100);

            // Only causes 3 and 4 fill the tip and the percentages; every other cause blanks
            // DrawTips and LeftHpDes.
            if (FightStatusDataMgr.Cause == 3 ||
                FightStatusDataMgr.Cause == 4)
            {
                DrawTips = FightStatusDataMgr.Cause == 3 ? LanguageManager.GetValue("HPDecideResult") : LanguageManager.GetValue("PerformanceDecideResult");
                // The scale is multiplied by 100 and rounded to one decimal, e.g. 0.4567 becomes
                // "45.7%".
                MyHp = Math.Round(FightStatusDataMgr.MyHpScale * 100f, 1) + "%";
                OtherHp = Math.Round(FightStatusDataMgr.OtherHpScale * 100f, 1) + "%";
            }
            else
            {
                DrawTips = "";
                LeftHpDes = "";
            }

            // Read from game-scope data with a default of 0. A positive id that is not a multiple
            // of 3 (e.g. 4) selects "ReturnRoom", while 0, 3 or 6 select "Return".
            var id = SGData.GetInt("ChampionsLeagueBattleId", 0, SGData.DataScope.Game);
            if (id > 0 && id % 3 != 0)
            {
                MenuBtnTxt = LanguageManager.GetValue("ReturnRoom");
            }
            else
            {
                MenuBtnTxt = LanguageManager.GetValue("Return");
            }
        }

        public void ClickMask()
        {
            // Mask taps do nothing once the game is over; before that they hide the popup and show
            // the HUD base page.
            if (BattleManager.IsGameOver)
            {
                return;
            }
            Hide(false);
            PageMgr.ShowBasePage("HUDPage");
        }

        public override void OnTapMenu()
        {
            base.OnTapMenu();
        }

        #region Helper

        protected override bool CanShowFailHelp()
        {
            // The base refresh copies this into ShowHelp, so fail help is never built for this
            // mode.
            return false;
        }

        private void InitPvpItems()
        {
            var blues = new List<PlayerAgent>(4);
            var reds = new List<PlayerAgent>(4);
            foreach (var player in BattlefieldMgr.Inst.AllPlayers)
            {
                if (GameRoomMgr.Inst.IsTeammate(player))
                {
                    blues.Add(player);
                }
                else
                {
                    reds.Add(player);
                }
            }
            // The row count is the larger side, e.g. 3 teammates and 2 opponents give 3 rows, with
            // a null opponent in the last row.
            var count = Mathf.Max(blues.Count, reds.Count);
            for (int i = 0; i < count; i++)
            {
                var blue = i < blues.Count ? blues[i] : null;
                var red = i < reds.Count ? reds[i] : null;
                PVPItems.GetOrAddItem(i).Init(GameRoomMgr.Inst.GameMode, blue, red);
            }
        }

        #endregion
    }
}
