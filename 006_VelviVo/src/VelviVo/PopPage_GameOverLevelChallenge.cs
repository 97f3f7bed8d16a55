/*
 * Level challenge end page in the vertical layout. On bring-in it pairs teammates and opponents
 * into PvP score rows, and each refresh shows the act mode name, the team score and the clamped
 * reputation. OnTapMenu leaves a watched match directly, and ClickMask returns to the HUD while
 * the battle is still running.
 */
using System.Collections.Generic;
using UIBinding;
using Photon;
using Photon.Pun;
using UnityEngine;
using Dravinix;
using Dravinix.Base.EF5;

namespace VelviVo
{
    // 关卡挑战
    public class PopPage_GameOverLevelChallenge : PopPage_GameOverVertical
    {
        private readonly Property<string> _privateReputationTextProperty = new Property<string>();
        private readonly Collection<PVPScoreItem> _privatePVPItems = new Collection<PVPScoreItem>();

        public string ReputationText
        {
            get => _privateReputationTextProperty.GetValue();
            set => _privateReputationTextProperty.SetValue(value);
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
            SubTitle = FightStatusDataMgr.ActMode.GetActModeName();
            Score = FightStatusDataMgr.TeammateScore + ":" + FightStatusDataMgr.OpponentScore;
            // Reputation is clamped to 0..100 before display, so 130 shows 100 and -5 shows 0.
            ReputationText = LanguageManager.GetValue("ReputationScore") + LanguageManager.GetValue(":") +
                Mathf.Clamp(ProfileMgr.ReputationProfile.ReputationValue, 0, 100);
        }

        public override void OnTapMenu()
        {
            // When only watching, the room is closed, the battle is finished and Photon is
            // disconnected if connected, before returning through LevelManager.BackToLevel2.
            if (BattlefieldMgr.Inst.IsInWatching)
            {
                GameRoomMgr.Inst.ManualClose();
                BattleManager.Inst.ManualFinish();
                if (PhotonNetwork.IsConnected)
                    PhotonNetwork.Disconnect();
                LevelManager.BackToLevel2();
            }
            else
            {
                base.OnTapMenu();
            }
        }

        public void ClickMask()
        {
            // Once the battle is over the mask does nothing; before that it hides this page and
            // shows HUDPage.
            if (BattleManager.IsGameOver)
            {
                return;
            }
            Hide(false);
            PageMgr.ShowBasePage("HUDPage", null);
        }

        private void InitPvpItems()
        {
            var teammates = new List<PlayerAgent>(4);
            var opponents = new List<PlayerAgent>(4);
            foreach (var userInfo in BattlefieldMgr.Inst.AllPlayers)
            {
                if (GameRoomMgr.Inst.IsTeammate( userInfo))
                {
                    teammates.Add(userInfo);
                }
                else
                {
                    opponents.Add(userInfo);
                }
            }

            // Rows pair the i-th teammate with the i-th opponent, and the shorter side pads with
            // null. For example, 3 teammates and 2 opponents give 3 rows, the last with a null
            // opponent.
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
