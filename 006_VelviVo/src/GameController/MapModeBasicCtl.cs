/*
 * Shared base for the map modes. It polls the countdown every frame and fails the mission on
 * timeout. It also pays and records rewards for destroyed enemy units, and funnels win and loss
 * into one shutdown that runs once per fight. Derived modes load their record through
 * InitLevelData and assign basicLevelData so that kill rewards can be scaled.
 */
namespace GameController
{
    using UnityEngine;
    using Dravinix;

    public abstract class MapModeBasicCtl : BaseMissionController
    {
        protected Map_BasicLevelData basicLevelData;

        /// <summary>
        /// Implementations load the mode's record and also assign basicLevelData.
        /// </summary>
        protected abstract void InitLevelData();

        protected override void MissionStart()
        {
            base.MissionStart();
        }

        /// <summary>
        /// Runs every frame while the component is enabled. Finish disables it, which stops further
        /// timeout checks.
        /// </summary>
        protected virtual void Update()
        {
            if (MonoSingletonAC<FightTimeMgr>.Inst.IsTimeOut())
            {
                Timeout();
            }
        }

        /// <summary>
        /// By default, running out of time means failure; derived modes may override this.
        /// </summary>
        protected virtual void Timeout()
        {
            MissionFailed();
        }
        
        /// <summary>
        /// Ignored for null units and once the fight is over. Destroy events are recorded even when
        /// no gold is found; only a positive amount is scaled and shown.
        /// </summary>
        protected void RewardAfterAiDestroy(UnitManager unitManager)
        {
            if (unitManager == null)
            {
                return;
            }

			if (!isFighting)
			{
				return;
			}

            // Units without an NPC action keep id 0 for both the gold lookup and the event.
            int aiId = 0;
            INpcAction npcAction = unitManager.Action as INpcAction;
            if (npcAction != null)
            {
                aiId = npcAction.AIId;
            }

            // Without level data, the scale is 1.
            float rewardScale = (basicLevelData == null ? 1 : basicLevelData.rewardScale);
            int gold = 0;

            // Planes are matched by UnitType and the other groups by SpecificType. A unit that
            // matches none of them gives no gold and records no event.
            if (unitManager.UnitType == UnitType.AIPlane)
            {
				gold = CfgDataCollection.GetAIPlaneGoldCfgData().GetAIPlaneGold(aiId);
                Singleton<BattleEventsCollector>.Inst.AddEvent_UnitDestroy_AIPlane(aiId);
            }
            else if (unitManager.SpecificType == SpecificType.RadarUnit ||
                unitManager.SpecificType == SpecificType.BalloonBomb ||
                unitManager.SpecificType == SpecificType.AAGun ||
                unitManager.SpecificType == SpecificType.AAMissile)
            {
                gold = EtcUnitAttrUtils.GetKillEtcUnitRewardGold(unitManager.SpecificType, aiId);
                switch (unitManager.SpecificType)
				{
                    case SpecificType.RadarUnit:
                        Singleton<BattleEventsCollector>.Inst.AddEvent_UnitDestroy_RadarUnit(aiId);
                        break;
                    case SpecificType.BalloonBomb:
                        Singleton<BattleEventsCollector>.Inst.AddEvent_UnitDestroy_BalloonBomb(aiId);
                        break;
                    case SpecificType.AAGun:
                        Singleton<BattleEventsCollector>.Inst.AddEvent_UnitDestroy_AAGun(aiId);
                        break;
                    case SpecificType.AAMissile:
                        Singleton<BattleEventsCollector>.Inst.AddEvent_UnitDestroy_AAMissile(aiId);
                        break;
                }
			}
            else if (unitManager.SpecificType == SpecificType.Pilotless)
            {
                gold = CfgDataCollection.GetAIPlaneGoldCfgData().GetAIPlaneGold(aiId);
                Singleton<BattleEventsCollector>.Inst.AddEvent_UnitDestroy_Pilotless(aiId);
            }

            if (gold > 0)
            {
                // The scaled amount is rounded down: 150 gold at scale 0.75 gives 112.
                gold = Mathf.FloorToInt(rewardScale * gold);
                MonoSingletonAC<BattlefieldMsgNotifier>.Inst.DisplayRewardGold(gold);
            }
        }

        /// <summary>
        /// While fighting, only the first call to MissionCompleted or MissionFailed records a
        /// result. Finish clears isFighting, so any later call returns early.
        /// </summary>
        protected void MissionCompleted()
        {
            if (isFighting == false)
            {
                return;
            }

            
            Singleton<BattleEventsCollector>.Inst.AddEvent_MissionResult(Dravinix.Base.GameResult.Win);
            Finish();
        }

        protected void MissionFailed()
        {
            if (isFighting == false)
            {
                return;
            }

            Singleton<BattleEventsCollector>.Inst.AddEvent_MissionResult(Dravinix.Base.GameResult.Lose);
            Finish();
        }

        /// <summary>
        /// Clearing isFighting first makes late handlers ignore the ended fight. Cancelling every
        /// Invoke and coroutine then drops pending waves and spawns before the local result is
        /// computed.
        /// </summary>
        private void Finish()
        {
            isFighting = false;
            
            CancelInvoke();
            StopAllCoroutines();
           
            battleMgr.CalcGameResult_Local();

            // Passes the game room's trial plane code to the profile's local trial record.
            ProfileMgr.BattleRecordProfile.SetPlaneTrialed_Local(MonoSingletonAC<Photon.GameRoomMgr>.Inst.TrialPlaneCode);
            enabled = false;
        }
    }
}
