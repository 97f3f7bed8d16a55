/*
 * Runs a blitz mission: after spawning the player and the intro messages, it fills the field with
 * maxAICnt enemy planes, then restores the number of live planes by spawning a replacement 3 s
 * after each loss. Each "AIDestroy" event raises the kill count shown as "kills/target", and
 * reaching targetAICnt completes the mission; rewards come from the separate "AIDestroyByMission"
 * event. Player destruction or surrender fails the mission.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Plugins.Options;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Game;
using Photon;
using Dravinix;
using Dravinix.ObscuredTypes;


namespace GameController
{
    public class MapCtl_Blitz : MapModeBasicCtl
    {
        private Map_BlitzData blitzData;
        /// <summary>
        /// Planes currently alive; CreatAI keeps this at or below maxAICnt.
        /// </summary>
        private ObscuredInt existAICnt;
        private ObscuredInt maxAICnt;
        /// <summary>
        /// Number of kills needed to complete the mission.
        /// </summary>
        private ObscuredInt targetAICnt;
        private ObscuredInt kills;

		private void Start()
        {
            AddListener();
            MissionStart();
        }

        private void OnDestroy()
        {
            RemoveListener();
        }

        protected override void InitLevelData()
        {
            blitzData = CfgDataCollection.GetMapBlitzDataMgr().GetBlitzData((int)missionID);
            basicLevelData = blitzData;
        }

        protected override void MissionStart()
        {
            base.MissionStart();
            InitLevelData();
            CreatePlayer();
            maxAICnt = blitzData.maxAiAmt;
            targetAICnt = blitzData.tgtAiAmt;
            kills = 0;

            // The first wave waits for the intro message times to elapse before spawning.
            float createFirstWaveAiDelay = BattlefieldMsgNotifier.FirstWaveWaitTime + BattlefieldMsgNotifier.InfoTotalTime + BattlefieldMsgNotifier.WaveStartDelayTime;
            StartCoroutine("CreateAIFirstWave",  createFirstWaveAiDelay);

            int time = blitzData.time;
            FightTimeMgr.Inst.Timing(time);

            UIMsgAtStart();
        }

        void UIMsgAtStart()
        {
            BattlefieldMsgNotifier.Inst.RepeatUpdateDisplayTime();

            // The counter starts at "0/target" and is updated in OnAIDestroy.
            BattlefieldMsgNotifier.Inst.InitFightStatus("Plane_Versus_E", 0 + "/" + targetAICnt);

            string modeName = LocalizeUtils.GetGameModeName(GameMode);
            string info = LocalizeUtils.GetGameModeInfo(GameMode, targetAICnt);
            BattlefieldMsgNotifier.Inst.DelayShowGameMode(modeName, info);

        }

        void CreatePlayer()
        {
            bool useTrialPlane = GameRoomMgr.Inst.IsPlaneTrial;
            string planeCode = useTrialPlane ? GameRoomMgr.Inst.TrialPlaneCode : ProfileMgr.PlaneProfile.CurrentPlane;
            string eggPlane = ProfileMgr.LocalUserProfile.GetEggPlane(planeCode);
            string cannonTrim = ProfileMgr.WeaponProfile.ActiveCannonTrim;
            string missileTrim = ProfileMgr.WeaponProfile.ActiveMissileTrim;
            string bombTrim = ProfileMgr.WeaponProfile.ActiveBombTrim;
            Vector3 pos = CfgDataCollection.GetBirthPointCfgData().GetPlayerPoint(GameMode, terrain);
            Vector3 angle = CfgDataCollection.GetBirthPointCfgData().GetPlayerAngle(GameMode, terrain);

            Game.CloudContainer.CreatePlayerPlane(planeCode, eggPlane, cannonTrim, missileTrim, bombTrim, pos, angle, 1, useTrialPlane);
        }

        IEnumerator CreateAIFirstWave(float delay)
        {
            yield return Yielders.GetWaitForSeconds(delay);

            // Resets the live count, then creates maxAICnt planes, one per frame, at spawn slots 1
            // to maxAICnt; with maxAICnt 4, the planes use slots 1–4.
            int createNum = 0;
            existAICnt = 0;
            for (int i = 0; i < maxAICnt; i++)
            {
                CreatAI(createNum + 1);
                createNum += 1;

                yield return null; // 间隔一帧
            }
        }

        void CreatAIAfterAIDestroy()
        {
            // The new-enemy message appears only if a plane was actually created.
            if (CreatAI(1))
            {
                TextManager.Inst.ShowNewEnemyComing();
            }
        }

        bool CreatAI(int idxInWave)
        {
            int level = blitzData.aiLev;
            // Returns false without spawning while the live count is at the cap. Placement uses
            // the player's current position and slot idxInWave, and the plane faces the player.
            if (existAICnt < maxAICnt)
            {
                UnitPos unitPos = new UnitPos(SpecificType.AerialVehicles, level);
                unitPos.camp = Camp.EnemySideByPlayer; // PVP的AI机是黄色标识

                unitPos.position = CfgDataCollection.GetBirthPointCfgData().GetAIPoint(BattlefieldUnitsMgr.Inst.PlayerPosition, GameMode, terrain, idxInWave);
                unitPos.angle = Quaternion.LookRotation(BattlefieldUnitsMgr.Inst.PlayerPosition - unitPos.position).eulerAngles;

                Game.CloudContainer.CreateUnit(unitPos);
                existAICnt += 1;
                return true;
            }

            return false;
        }

        private void AddListener()
        {
            Messenger.AddListener("AIDestroy", OnAIDestroy);
            Messenger<UnitManager>.AddListener("AIDestroyByMission", OnAIDestroyByMission);
            Messenger.AddListener("PlayerDestroy", OnPlayerDestroy);
            Messenger.AddListener("Surrender", OnSurrender);
        }

        private void RemoveListener()
        {
            Messenger.RemoveListener("AIDestroy", OnAIDestroy);
            Messenger<UnitManager>.RemoveListener("AIDestroyByMission", OnAIDestroyByMission);
            Messenger.RemoveListener("PlayerDestroy", OnPlayerDestroy);
            Messenger.RemoveListener("Surrender", OnSurrender);
        }

        void OnAIDestroyByMission(UnitManager unitManager)
        {
            // Only grants the reward; kills are counted in OnAIDestroy.
            RewardAfterAiDestroy(unitManager);
        }

        void OnAIDestroy()
        {
            // Each destruction adds a kill and frees a slot. With targetAICnt 10, kills 1–9 each
            // queue a replacement 3 s later and the 10th completes the mission; the cap is checked
            // again when the replacement fires.
            kills += 1;
            existAICnt -= 1;
            BattlefieldMsgNotifier.Inst.UpdateFightStatus(kills + "/" + targetAICnt);

            if (kills >= targetAICnt)
            {
                MissionCompleted();
            }
            else
            {
                Invoke("CreatAIAfterAIDestroy", 3.0f);
            }
        }

        void OnPlayerDestroy()
        {
            MissionFailed();
        }

        void OnSurrender()
        {
            MissionFailed();
        }
    }
}
