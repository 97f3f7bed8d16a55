/*
 * Mirrors an online wave mission whose wave state arrives in server battlefield updates, with no
 * local timers. The controller writes the current and end wave into the HUD and shows a wave or
 * boss banner when the wave number changes. Listeners are added in Awake and removed in OnDestroy.
 * A Ltalex unit's init opens a story dialog shortly afterwards, and the local player's death
 * clears the last Photon room.
 */
using System.Collections.Generic;
using Launch;
using Photon;
using Dravinix;
using VelviVo;

namespace GameController
{
    /// <summary>
    /// 杜鲁莫斯坦模式控制控制器
    /// </summary>
    public class GameCtl_LtGenVictor : BaseOnlineMissileController
    {
        /// <summary>
        /// Reset to 0 in UIMsgAtStart and compared against each update to detect a wave change.
        /// </summary>
        int currentWave;
        int maxWave;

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

        protected override void MissionStart()
        {
            base.MissionStart();

            UIMsgAtStart();
        }

        private void UIMsgAtStart()
        {
            // If the mission id has no level data, level 1's data is used instead.
            OfficerMissionLevelData levelData = CfgDataCollection.GetLtGenVictorMissionCfgData().GetLevelData((int)missionID);
            if (levelData == null)
            {
                levelData = CfgDataCollection.GetLtGenVictorMissionCfgData().GetLevelData(1);
            }

            currentWave = 0;
            maxWave = levelData.MaxWave;
            // The HUD starts at "1/max" until the first server update arrives.
            BattlefieldMsgNotifier.Inst.InitFightStatus("Icon_Wave", "1/"+maxWave);
            string modeName = LocalizeUtils.GetGameModeName(GameRoomMgr.Inst.GameMode);
            string modeInfo = LocalizeUtils.GetGameModeInfo(GameRoomMgr.Inst.GameMode);
            BattlefieldMsgNotifier.Inst.DelayShowGameMode(modeName, modeInfo);
        }

        public override void UpdateBattlefieldInfo(Dictionary<byte, object> dict)
        {
            // Missing keys read as 0.
            int wave = dict.GetInt((byte)UserDataKey.CurrentWave, 0);
            maxWave = dict.GetInt((byte)UserDataKey.EndWave, 0);
            // The clamp keeps the display from showing wave 0, so wave 0 with maxWave 10 is shown
            // as "1/10".
            BattlefieldMsgNotifier.Inst.UpdateFightStatus(string.Format("{0}/{1}", UnityEngine.Mathf.Clamp(wave, 1, maxWave), maxWave));

            if (isFighting)
            {
                // Banners appear only when the wave number changes, so repeated updates for the
                // same wave show nothing new.
                if (wave!= currentWave)
                {
                    currentWave = wave;
                    // With maxWave 5, waves 1 to 4 get the plain wave banner and wave 5 (or
                    // higher) gets the boss banner.
                    if (currentWave < maxWave)
                    {
                        BattlefieldMsgNotifier.Inst.ShowWaveInfo(currentWave);
                    }
                    else
                    {
                        string modeName = LanguageManager.GetValue("LtGenVictor");
                        string value = LanguageManager.GetValue("BossComing", modeName);
                        string waveString = string.Format("{0} {1}", LanguageManager.GetValue("Wave"), currentWave);
                        BattlefieldMsgNotifier.Inst.ShowGameInfoUseGameModeRes(waveString, value);
                    }
                }
            }
        }

        #region 侦听游戏事件
        void AddListener()
        {
            Messenger<UnitManager>.AddListener("AIUnitInit", OnAIUnitInit);
            Messenger<byte, byte>.AddListener("UnitDie", UnitDie);
        }
        void RemoveListener()
        {
            Messenger<UnitManager>.RemoveListener("AIUnitInit", OnAIUnitInit);
            Messenger<byte, byte>.RemoveListener("UnitDie", UnitDie);
        }

        /// <summary>
        /// Matches the dying unit's hash code against the local player's; any other unit's death is
        /// ignored.
        /// </summary>
        static void UnitDie(byte hashCode, byte lifeCount)
        {
            //在线模式下叉叉战死直接退出房间
            if (MonoSingleton<BattlefieldMgr>.Inst.Player != null && hashCode == MonoSingleton<BattlefieldMgr>.Inst.Player.HashCode)
            {
                PhotonHelper.ClearLastPhotonRoom();
            }
        }
        void OnAIUnitInit(UnitManager unitMgr)
        {
            if (unitMgr.Action.SpecificType == SpecificType.Ltalex)
            {
                // The dialog is delayed by 0.2 seconds.
                MonoSingletonAC<Invoker>.Inst.InvokeDelay(ShowStoryDialog, 0.2f);
            }
        }

        private void ShowStoryDialog()
        {
            // The drama is chosen by mission id, so each mission level can have its own lines.
            int dramaID = (int)missionID;
            var texts = CfgDataCollection.GetStoryDramaCfgData().GetDrama_LtGenVictor(dramaID);
            if (texts.Count <= 0)
            {
                return;
            }
            PageParam param = PageParam.Hash(
                "dialogText", texts,
                "autoContinue", true,
                "allowSkip", false,
                "activeCollider", false,
                "alpha", 0f
            );
            // The portrait is added after the hash is built, directly on the param object.
            param["leftFigure"] = FigureTextureEnum.Victory;
            PageAdapter.ShowStoryDialogSmall(param, null);
        }
        #endregion
    }
}
