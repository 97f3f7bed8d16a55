/*
 * Shows both camps' scores for an online score mode, with the local player's camp first, and pops
 * an overtime banner when event code 30 arrives. Scores come only from server battlefield updates.
 */
using System.Collections.Generic;
using Launch;
using Photon;
using Dravinix;
using VelviVo;

namespace GameController
{
    /// <summary>
    /// 歼敌模式控制控制器
    /// </summary>
    public class GameCtl_ScoreChallenge : BaseOnlineMissileController
    {
        public int RedScore;
        public int BlueScore;
        /// <summary>
        /// The HUD text used at start before any server update arrives.
        /// </summary>
        public string ScoreText = "0:0";

        public override void OnEventCall(byte eventCode, object content, int senderId)
        {
            // Base handling runs first; the banner is only added on top of it.
            base.OnEventCall(eventCode, content, senderId);
            if (eventCode == 30)
            {
                BattlefieldMsgNotifier.Inst.ShowGameInfoUseGameModeRes(LanguageManager.GetValue("PVPOverTime"), LanguageManager.GetValue("PVPOverTimeInfo"));
            }
        }

        protected override void MissionStart()
        {
            base.MissionStart();

            UIMsgAtStart();
        }

        private void UIMsgAtStart()
        {
            BattlefieldMsgNotifier.Inst.InitFightStatus("Icon_Integral", ScoreText);
            string modeName = LocalizeUtils.GetGameModeName(GameRoomMgr.Inst.GameMode);
            string modeInfo = LocalizeUtils.GetGameModeInfo(GameRoomMgr.Inst.GameMode);
            BattlefieldMsgNotifier.Inst.DelayShowGameMode(modeName, modeInfo);
        }

        public override void UpdateBattlefieldInfo(Dictionary<byte, object> dict)
        {
            // Missing score keys read as 0.
            RedScore = dict.GetInt((byte)UserDataKey.RedScore, 0);
            BlueScore = dict.GetInt((byte)UserDataKey.BlueScore, 0);
            // With Red 3 and Blue 5, a Blue player sees "5:3" and anyone else sees "3:5".
            if (GameRoomMgr.Inst.MyCamp == Camp.Blue)
            {
                ScoreText = BlueScore + ":" + RedScore;
            }
            else
            {
                ScoreText = RedScore + ":" + BlueScore;
            }
            BattlefieldMsgNotifier.Inst.UpdateFightStatus(ScoreText);
        }
    }
}
