/*
 * Runs a defence mission. On Start it subscribes to battle events, loads the level config for
 * missionID, spawns the player and starts the fight timer. After the intro delay it spawns a first
 * wave of red-camp AI planes. At most maxAiAmt AI are alive at once, and no more than tgtAiAmt are
 * spawned in total. Each AI destruction counts a kill and refreshes the kills/target display, then
 * either completes the mission at the target or schedules a replacement three seconds later.
 * Player destruction or surrender fails the mission.
 */
using System.Collections;
using UnityEngine;
using Dravinix;
using Photon;
using Dravinix.ObscuredTypes;

namespace GameController
{
    public class MapCtl_Defence : MapModeBasicCtl
    {

        /// <summary>
        /// Config row for this mission, set by InitLevelData and read by MissionStart and CreatAI;
        /// it is also handed to basicLevelData for the base class.
        /// </summary>
        private Map_DefenceData defenceData;
        // 已有AI个数
        private ObscuredInt existAICnt;
        // 最大AI个数
        private ObscuredInt maxAICnt;
        // 目标AI个数
        private ObscuredInt targetAICnt;
        // 已创建AI个数
        private ObscuredInt createdCnt;
        // 已击毁AI个数
        private ObscuredInt kills;

        /// <summary>
        /// Subscribes before starting the mission; OnDestroy removes the same four handlers so the
        /// static Messenger keeps no handler of a destroyed controller.
        /// </summary>
        protected void Start()
        {
            AddListener();
            MissionStart();
        }
        protected void OnDestroy()
        {
            RemoveListener();
        }

        protected override void InitLevelData()
        {
            defenceData = CfgDataCollection.GetMapDefenceDataMgr().GetDefenceData((int)missionID);
            basicLevelData = defenceData;
        }

        protected override void MissionStart()
        {
            base.MissionStart();
            // Must run before the counters below are set, since they all come from defenceData.
            InitLevelData();
            CreatePlayer();
            maxAICnt = defenceData.maxAiAmt;
            targetAICnt = defenceData.tgtAiAmt;
            createdCnt = 0;
            kills = 0;
            // The first wave waits for the notifier's first-wave wait, info display time and
            // wave-start delay added together.
            float createWaitTime = BattlefieldMsgNotifier.FirstWaveWaitTime + BattlefieldMsgNotifier.InfoTotalTime + BattlefieldMsgNotifier.WaveStartDelayTime;
            // Started by name, so the string must match the coroutine method exactly; the delay is
            // passed as its single argument.
            StartCoroutine("CreateAIFirstWave", createWaitTime);

            int time = defenceData.time;
            FightTimeMgr.Inst.Timing(time);

            UIMsgAtStart();
        }

        private void UIMsgAtStart()
        {
            BattlefieldMsgNotifier.Inst.RepeatUpdateDisplayTime();
            // The status starts at 0 kills out of the target, e.g. "0/10", the same format
            // OnAIDestroy writes.
            BattlefieldMsgNotifier.Inst.InitFightStatus("Plane_Versus_E", "0" + "/" + targetAICnt);

            string title = LocalizeUtils.GetGameModeName(GameMode);
            string content = LocalizeUtils.GetGameModeInfo(GameMode);
            BattlefieldMsgNotifier.Inst.DelayShowGameMode(title, content);
        }

        private void CreatePlayer()
        {
            var isTrialPlane = GameRoomMgr.Inst.IsPlaneTrial;
            string currentPlaneCode = isTrialPlane ? GameRoomMgr.Inst.TrialPlaneCode : ProfileMgr.PlaneProfile.CurrentPlane;
            string naviCode = ProfileMgr.LocalUserProfile.GetEggPlane(currentPlaneCode);
            string cannonCode = ProfileMgr.WeaponProfile.ActiveCannonTrim;
            string missileCode = ProfileMgr.WeaponProfile.ActiveMissileTrim;
            string bombCode = ProfileMgr.WeaponProfile.ActiveBombTrim;

            Vector3 birthPosition = CfgDataCollection.GetBirthPointCfgData().GetPlayerPoint(GameMode, terrain);
            Vector3 birthAngle = CfgDataCollection.GetBirthPointCfgData().GetPlayerAngle(GameMode, terrain);

            Game.CloudContainer.CreatePlayerPlane(currentPlaneCode, naviCode, cannonCode, missileCode, bombCode, birthPosition, birthAngle, 1, isTrialPlane);
        }

        /// <summary>
        /// Spawns maxAICnt planes, one per frame, with wave indices 1, 2, 3 and so on; existAICnt
        /// is reset here so the alive cap in CreatAI counts from zero.
        /// </summary>
        private IEnumerator CreateAIFirstWave(float delay)
        {
            yield return Yielders.GetWaitForSeconds(delay);

            int createNum = 0;
            existAICnt = 0;
            for (int i = 0; i < maxAICnt; i++)
            {
                CreatAI(createNum + 1, true);
                createNum++;
                yield return null;
            }
        }

        private void CreatAIAfterAIDestroy()
        {
            if (CreatAI(1, false))
            {
                TextManager.Inst.ShowNewEnemyComing();
            }
        }

        /// <summary>
        /// Returns false only once createdCnt has reached targetAICnt; otherwise it returns true,
        /// including when the alive cap stops a spawn. Example: with tgtAiAmt 10 and maxAiAmt 3,
        /// the first wave creates 3, and each kill frees a slot for one more until 10 have been
        /// created.
        /// </summary>
        private bool CreatAI(int idxInWave, bool isFirstWave)
        {
            if (createdCnt >= targetAICnt)
            {
                return false;
            }
            var lev = defenceData.aiLev;
            if (existAICnt < maxAICnt)
            {
                var playerPoint = BattlefieldUnitsMgr.Inst.PlayerPosition;
                var unitInfo = new UnitPos(SpecificType.AIPlane, lev);
                unitInfo.camp = Camp.RedCamp;
                // 教学第一波AI初始朝向玩家
                if (isFirstWave && defenceData.level == 1)
                {                    
                    // In level 1's first wave each AI is placed 3500 units ahead of the player and
                    // shifted 300 units to the player's right per index. Index 1 is straight
                    // ahead, index 2 at 300 and index 3 at 600, all at the player's height.
                    var player = BattlefieldUnitsMgr.Inst.Player;
                    var right = player.transform.right;
                    Vector3 aiPoint = playerPoint + player.transform.forward * 3500f;
                    aiPoint += right * 300f * (idxInWave - 1);
                    aiPoint.y = playerPoint.y;
                    unitInfo.position = aiPoint;
                }
                else
                {
                    unitInfo.position = CfgDataCollection.GetBirthPointCfgData().GetAIPoint(playerPoint, GameMode, terrain, idxInWave);
                }
                
                // Every AI is turned to face the player's position from its spawn point.
                unitInfo.angle = Quaternion.LookRotation(playerPoint - unitInfo.position).eulerAngles;
                // 创建驾驶员
                Game.CloudContainer.CreateUnit(unitInfo);
                // Both counters rise together. existAICnt feeds the alive cap and drops on each
                // kill, while createdCnt only rises and ends spawning at the target.
                existAICnt++;

                // 计入已刷出任务数量

                createdCnt++;
            }
            return true;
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

        /// <summary>
        /// Only grants the reward; kills are counted in OnAIDestroy, which listens to a separate
        /// event.
        /// </summary>
        private void OnAIDestroyByMission(UnitManager unitManager)
        {
            RewardAfterAiDestroy(unitManager);
        }

        /// <summary>
        /// kills is compared with the target after incrementing, so the tenth kill with a target of
        /// 10 completes the mission instead of scheduling another spawn.
        /// </summary>
        private void OnAIDestroy()
        {
            kills++;
            existAICnt--;
            BattlefieldMsgNotifier.Inst.UpdateFightStatus(kills + "/"+ targetAICnt);

            if (kills >= targetAICnt)
            {
                MissionCompleted();
            }
            else
            {
                //生成新敌机
                Invoke("CreatAIAfterAIDestroy", 3.0f);
            }
        }

        private void OnPlayerDestroy()
        {
            // 任务失败
            MissionFailed();
        }

        private void OnSurrender()
        {
            MissionFailed();
        }
    }
}
