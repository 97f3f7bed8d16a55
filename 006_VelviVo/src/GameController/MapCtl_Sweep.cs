/*
 * Runs a sweep mission, in which the player must destroy a configured number of flagged balloon
 * bombs before the countdown ends. A coroutine spawns the opening enemy planes and balloons after
 * the intro delay. Every mission kill that does not finish the mission schedules one replacement
 * three seconds later. The replacement's type is chosen from the type just destroyed and is capped
 * by how many enemy planes and balloons are alive. A queue of destroyed types links each kill to
 * its delayed replacement, while rewards, result recording and shutdown go through the base class.
 */
namespace GameController
{
    using static Game;
    using UnityEngine;
    using System.Collections;
    using Dravinix;
    using Dravinix.ObscuredTypes;
    using System.Collections.Generic;
    using System;

    public class MapCtl_Sweep : MapModeBasicCtl
    {
        Map_SweepData sweepData;
        /// <summary>
        /// The number of flagged kills needed to win, copied from the level's killTgtAmt when the
        /// mission starts.
        /// </summary>
        ObscuredInt targetCnt;
        /// <summary>
        /// Counts kills of units whose UnitFlag is 1; other kills never raise it.
        /// </summary>
        ObscuredInt currentKillCnt;

        /// <summary>
        /// Holds one entry per pending replacement. Each delayed CreateAfterAIDestroy call dequeues
        /// exactly one, so several kills within the three-second delay are answered in order.
        /// </summary>
        private Queue<SpecificType> destroyAiTypeQueue = new Queue<SpecificType>();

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
            sweepData = CfgDataCollection.GetMapSweepDataMgr().GetSweepData((int)this.missionID);
            basicLevelData = sweepData;
        }

        protected override void MissionStart()
        {
            base.MissionStart();

            // Must run before the counters, the timer and the spawning coroutine read sweepData.
            InitLevelData();

            float delay = BattlefieldMsgNotifier.FirstWaveWaitTime + BattlefieldMsgNotifier.InfoTotalTime + BattlefieldMsgNotifier.WaveStartDelayTime;
            // The coroutine is started by name with a delay argument. StopAllCoroutines in the
            // base class's Finish stops it if the mission ends during the wait or while units are
            // still spawning.
            StartCoroutine("FirstWave", delay);

            CreatePlayer();
            
            // Both counters are set before UIMsgAtStart, which prints "0/target" and passes the
            // target into the mode description.
            targetCnt = sweepData.killTgtAmt;
            currentKillCnt = 0;
            MonoSingletonAC<FightTimeMgr>.Inst.Timing(sweepData.time);

            UIMsgAtStart();
        }

        private void UIMsgAtStart()
        {
            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.RepeatUpdateDisplayTime();
            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.InitFightStatus("Icon_Balloonbomb", currentKillCnt + "/" + targetCnt);

            string modeName = LocalizeUtils.GetGameModeName(GameMode);
            string modeInfo = LocalizeUtils.GetGameModeInfo(GameMode, targetCnt);
            MonoSingletonAC<BattlefieldMsgNotifier>.Inst.DelayShowGameMode(modeName, modeInfo);           
        }

        private void CreatePlayer()
        {
            bool isTrialPlane = MonoSingletonAC<Photon.GameRoomMgr>.Inst.IsPlaneTrial;
            string planeCode = isTrialPlane ?
                MonoSingletonAC<Photon.GameRoomMgr>.Inst.TrialPlaneCode :
                ProfileMgr.PlaneProfile.CurrentPlane;
            string planeStyleCode = ProfileMgr.LocalUserProfile.GetEggPlane(planeCode);
            string cannonTrim = ProfileMgr.WeaponProfile.ActiveCannonTrim;
            string missileTrim = ProfileMgr.WeaponProfile.ActiveMissileTrim;
            string bombTrim = ProfileMgr.WeaponProfile.ActiveBombTrim;
            Vector3 birthPosition = CfgDataCollection.GetBirthPointCfgData().GetPlayerPoint(
                GameMode, terrain);
            Vector3 birthAngle = CfgDataCollection.GetBirthPointCfgData().GetPlayerAngle(
                GameMode, terrain);

            Game.CloudContainer.CreatePlayerPlane(planeCode, planeStyleCode, 
                cannonTrim, missileTrim, bombTrim, 
                birthPosition, birthAngle, lifeCount: 1, planeTrial: isTrialPlane);
        }

        IEnumerator FirstWave(float delay)
        {
            yield return Yielders.GetWaitForSeconds(delay);

            // Spawns one unit per frame: first aiPlaneAmt1 planes, then tgtAmt1 balloons.
            for (int i = 0; i < sweepData.aiPlaneAmt1; i++)
            {
                CreateAiPlane();
                yield return null;
            }

            for (int i = 0; i < sweepData.tgtAmt1; i++)
            {
                CreateBalloon();
                yield return null;
            }
        }

        private void CreateAiPlane()
        {
            UnitPos pos = new UnitPos(SpecificType.AIPlane, sweepData.aiPlaneLev);
            pos.camp = Camp.Red;
            // The spawn index is the number of enemy units already present rather than a running
            // counter. The plane is turned toward the player's current position.
            pos.position = CfgDataCollection.GetBirthPointCfgData().GetAIPoint(
                MonoSingleton<BattlefieldUnitsMgr>.Inst.PlayerPosition,
                GameMode, terrain, MonoSingleton<BattlefieldUnitsMgr>.Inst.EnemyUnitCount);
            pos.angle = Quaternion.LookRotation(
                MonoSingleton<BattlefieldUnitsMgr>.Inst.PlayerPosition
                - pos.position).eulerAngles;
            Game.CloudContainer.CreateUnit(pos);
        }

        private void CreateBalloon()
		{
            int level = sweepData.tgtLev;
            Vector3 position = GetBalloonBombBirthPoint();
            Vector3 angle = Vector3.zero;

            UnitPos pos = new UnitPos(SpecificType.BalloonBomb, level);
            pos.camp = Camp.Red;
            pos.position = position;
            pos.angle = angle;
            // Flag 1 marks the balloon as a mission target; OnAIDestroyByMission counts a kill
            // only for units that carry it.
            pos.unitFlag = 1;

            Game.CloudContainer.CreateUnit(pos);
        }

        /// <summary>
        /// Takes the first configured point within 2000 of the player that is clear of enemy units;
        /// on Ocean terrain only sea points are considered. If no such point exists, it uses a
        /// random configured point, shifted by up to 500 on x and z, and logs an error.
        /// </summary>
        private Vector3 GetBalloonBombBirthPoint()
		{
            Vector3 playerPosition = MonoSingleton<BattlefieldUnitsMgr>.Inst.PlayerPosition;
            bool isSea = terrain == TerrainName.Ocean;
            List<Vector3> nearbyPosition = CfgDataCollection.GetBirthPointCfgData().GetNearbyPositionList(playerPosition, 2000, isSea);

            Vector3 result = Vector3.zero;
            bool find = false;

            for (int i = 0; i < nearbyPosition.Count; i++)
			{
                if (IsValidBalloonBombBirthPoint(nearbyPosition[i]))
				{
                    result = nearbyPosition[i];
                    find = true;
                    break;
				}
			}

            if (!find)
			{
                result = CfgDataCollection.GetBirthPointCfgData().GetRandomPoint(isSea);

                // With integer arguments, Unity's integer overload is used, which returns a value
                // from -500 to 499.
                result.x += UnityEngine.Random.Range(-500, 500);
                result.z += UnityEngine.Random.Range(-500, 500);

                //若是没有找到合适的点，则出错
                Debug.LogError("未找到合适的气球炸弹生成点");
			}

            // Both paths get a height shift, an integer from -150 to 149.
            result.y += UnityEngine.Random.Range(-150, 150);
            return result;
		}

        /// <summary>
        /// A point is rejected when any unit within 200 of it is not reported as a teammate by
        /// IsTeammate. Comparing squared distances against 40000 avoids a square root, and units
        /// without a transform are ignored.
        /// </summary>
        private bool IsValidBalloonBombBirthPoint(Vector3 position)
		{
            bool result = true;
            float distanceSqr = 200 * 200;

            List<UnitManager> units = MonoSingleton<BattlefieldUnitsMgr>.Inst.GetAllUnits();
            for (int i = 0; i < units.Count; i++)
            {
                if (units[i].transform == null)
                {
                    continue;
                }

                if (MonoSingleton<BattlefieldUnitsMgr>.Inst.IsTeammate(units[i].Camp, units[i].InfiniteBattleCamp))
                {
                    continue;
                }

                if ((units[i].transform.position - position).sqrMagnitude < distanceSqr)
                {
                    result = false;
                    break;
                }
            }

            return result;
		}

        /// <summary>
        /// Counts living planes and balloons outside the player's camp, then picks the opposite of
        /// the destroyed type: a lost plane is replaced by a balloon, and anything else by a plane.
        /// The caps then override that choice. With aiPlaneAmt2 set to 4 and 4 enemy planes alive,
        /// a balloon is made whatever was lost. The plane cap is checked first, so when both caps
        /// are reached a balloon is still made.
        /// </summary>
        private void CreateAfterAIDestroy()
		{
            List<UnitManager> units = MonoSingleton<BattlefieldUnitsMgr>.Inst.GetAllUnits();

            int aiPlaneCnt = 0;
            int balloonCnt = 0;
            Camp playerCamp = MonoSingleton<BattlefieldUnitsMgr>.Inst.PlayerCamp;

            for (int i = 0; i < units.Count; i++)
			{
                if (units[i].Camp != playerCamp)
				{
                    SpecificType specificType = units[i].SpecificType;
                    if (specificType == SpecificType.AIPlane)
					{
                        aiPlaneCnt++;
					}
                    else if (specificType == SpecificType.BalloonBomb)
					{
                        balloonCnt++;
					}
				}
			}

            SpecificType queueSpecificType = SpecificType.AIPlane;
            // An empty queue falls back to AIPlane, which leads to a balloon.
            if (destroyAiTypeQueue.Count > 0)
			{
                queueSpecificType = destroyAiTypeQueue.Dequeue();
            }

            bool isMakeBalloonBomb = false;
            if (queueSpecificType == SpecificType.AIPlane)
            {
                isMakeBalloonBomb = true;
            }
            else
            {
                isMakeBalloonBomb = false;
            }

            if (aiPlaneCnt >= sweepData.aiPlaneAmt2)
			{
                isMakeBalloonBomb = true;
            }
            else if (balloonCnt >= sweepData.tgtAmt2)
            {
                isMakeBalloonBomb = false;
            }

            if (isMakeBalloonBomb)
            {
                CreateBalloon();
            }
            else
			{
                CreateAiPlane();
                // Only a new plane raises the on-screen new-enemy notice.
                MonoSingleton<TextManager>.Inst.ShowNewEnemyComing();
            }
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
        /// Rewards are paid before counting. Reaching the target completes the mission and returns
        /// before any replacement is queued. Every other kill, flagged or not, queues its type and
        /// schedules one replacement after three seconds.
        /// </summary>
        private void OnAIDestroyByMission(UnitManager unitManager)
        {
            RewardAfterAiDestroy(unitManager);

            SpecificType specificType = unitManager.SpecificType;
            bool isMissionTarget = (unitManager.UnitFlag == 1);
            if (isMissionTarget) 
			{
                currentKillCnt++;
                MonoSingletonAC<BattlefieldMsgNotifier>.Inst.UpdateFightStatus(currentKillCnt + "/" + targetCnt);

                if (currentKillCnt >= targetCnt)
                {
                    MissionCompleted();
                    return;
                }
            }           

            destroyAiTypeQueue.Enqueue(specificType);
            Invoke("CreateAfterAIDestroy", 3);
        }

        /// <summary>
        /// Subscribed but empty: in this mode, progress and replacements follow only the
        /// mission-kill event.
        /// </summary>
        private void OnAIDestroy()
        {
        }

        private void OnPlayerDestroy()
        {
            MissionFailed();
        }

        private void OnSurrender()	
		{
            MissionFailed();
        }
    }
}
