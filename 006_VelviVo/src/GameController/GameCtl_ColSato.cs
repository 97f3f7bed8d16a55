/*
 * Online ColSato mode controller. At mission start it reads the wave count from config for the
 * current missionID, falling back to level 1, then shows the wave counter and the mode intro.
 * Server battlefield updates carry the current wave (key 143) and the maximum (key 144); each new
 * wave is announced, with the final wave shown as a boss arrival. Boss AI initialization triggers
 * a story dialog after a short delay. A local player death clears the last Photon room. Listeners
 * live from Awake to OnDestroy, so they persist even after the base Update disables the component.
 */
using System;
using System.Collections.Generic;
using static Game;
using Config;
using Photon;
using Dravinix;
using UnityEngine;
using VelviVo;

namespace GameController
{
    public class GameCtl_ColSato : BaseOnlineMissileController
    {
        private int currentWave;
        private int maxWave;

        protected override void MissionStart()
        {
            base.MissionStart();
            UIMsgAtStart();
        }

        private void UIMsgAtStart()
        {
            // No config entry for this mission falls back to level 1's data.
            var officerLevelData = CfgDataCollection.GetColSatoMissionCfgData().GetLevelData((int)missionID);
            if (officerLevelData == null)
            {
                officerLevelData = CfgDataCollection.GetColSatoMissionCfgData().GetLevelData(1);
            }

            currentWave = 0;
            maxWave = officerLevelData.MaxWave;

            // The counter starts at "1/max" even though currentWave is 0 until the first server
            // update.
            BattlefieldMsgNotifier.Inst.InitFightStatus("Icon_Wave", "1/" + maxWave);
            string modeName = LocalizeUtils.GetGameModeName(GameRoomMgr.Inst.GameMode);
            string gameModeInfo = LocalizeUtils.GetGameModeInfo(GameRoomMgr.Inst.GameMode);
            BattlefieldMsgNotifier.Inst.DelayShowGameMode(modeName, gameModeInfo);
        }

        public override void UpdateBattlefieldInfo(Dictionary<byte, object> dict)
        {
            // Missing keys read as 0.
            int tempWave = dict.GetInt((byte)143, 0);
            maxWave = dict.GetInt((byte)144, 0);

            // Clamp keeps the display in range. For example, with maxWave 5, a wave of 0 shows
            // "1/5" and a wave of 7 shows "5/5".
            BattlefieldMsgNotifier.Inst.UpdateFightStatus(string.Format("{0}/{1}", Mathf.Clamp(tempWave, 1, maxWave), maxWave));
            
            // Announcements happen only while fighting and only when the wave number changes, so
            // repeated updates do not repeat the message. Waves below the max show normal wave
            // info; the max wave or higher shows the boss message.
            if (isFighting && tempWave != currentWave)
            {
                currentWave = tempWave;
                
                if (currentWave < maxWave)
                {
                    BattlefieldMsgNotifier.Inst.ShowWaveInfo(currentWave);
                }
                else
                {
                    var missionName = LanguageManager.GetValue("ColSato");
                    var bossComing = LanguageManager.GetValue("BossComing", missionName);
                    var waveNumber = $"{LanguageManager.GetValue("Wave")} {currentWave}";
                    BattlefieldMsgNotifier.Inst.ShowGameInfoUseGameModeRes(waveNumber, bossComing);
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();
            AddListener();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveListener();
        }

        private void AddListener()
        {
            Messenger<UnitManager>.AddListener("AIUnitInit", OnAIUnitInit);
            Messenger<byte, byte>.AddListener("UnitDie", UnitDie);
        }

        private void RemoveListener()
        {
            Messenger<UnitManager>.RemoveListener("AIUnitInit", OnAIUnitInit);
            Messenger<byte, byte>.RemoveListener("UnitDie", UnitDie);
        }

        private static void UnitDie(byte hashCode, byte lifeCount)
        {
            // Static handler; it acts only when the dying unit's hash equals the local player's.
            if (BattlefieldMgr.Inst.Player != null && hashCode== BattlefieldMgr.Inst.Player.HashCode)
            {
                PhotonHelper.ClearLastPhotonRoom();
            }
        }

        private void OnAIUnitInit(UnitManager unitMgr)
        {
            if (unitMgr.Action.SpecificType == SpecificType.Boss)
            {
                // The dialog appears 0.2 seconds after a boss initializes; other AI units are
                // ignored.
                Invoker.Inst.InvokeDelay(ShowStoryDialog, 0.2f);
            }
        }
        
        private void ShowStoryDialog()
        {
            var missionID = (int) this.missionID;
            List<DialogText> dialogText = CfgDataCollection.GetStoryDramaCfgData().GetDrama_ColSato(missionID);
            // Nothing is shown when the drama config has no lines for this mission.
            if (dialogText.Count <= 0) return;

            var param = PageParam.Hash
            (
                "dialogText", dialogText, "autoContinue", true, "allowSkip", false, "activeCollider", false, "alpha", 0f
            );
            // The portrait is added after building the hash, next to the other display options.
            param["leftFigure"] = FigureTextureEnum.RajSato;
            PageAdapter.ShowStoryDialogSmall(param, null);
        }
    }
}
