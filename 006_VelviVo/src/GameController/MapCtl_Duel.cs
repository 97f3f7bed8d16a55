/*
 * Runs a one-on-one duel against a single configured NPC plane, with a limited number of spawns
 * for each side. Both sides get revivalTimes + 1 spawns, and each spawn passes the remaining life
 * count to the unit and raises a revival counter. Destroying the NPC scores for the player and
 * respawns it after ReviveTime until its spawns run out, which completes the mission. The player's
 * destruction scores for the AI and respawns the player the same way until that fails the mission.
 * On timeout the higher player score wins; a static instance exposes both scores.
 */
using UnityEngine;
using Dravinix;
using Photon;
using Dravinix.ObscuredTypes;

namespace GameController
{
    public class MapCtl_Duel : MapModeBasicCtl
    {
        /// <summary>
        /// Delay in seconds before the NPC's first spawn and before every respawn of either side.
        /// </summary>
        public static float ReviveTime = 3;

        private Map_DuelData duelData;
        private ObscuredInt revivalLimit;
        private ObscuredInt playerRevival;
        private ObscuredInt aiRevival;
        private ObscuredInt playerScore;
        private ObscuredInt aiScore;

        /// <summary>
        /// Set at the end of Start and cleared in OnDestroy, so the static getters return 0 while
        /// no duel controller is live and during MissionStart.
        /// </summary>
        private static MapCtl_Duel inst = null;

        public static int GetPlayerScore()
        {
            return inst?.playerScore ?? 0;
        }

        public static int GetAiScore()
        {
            return inst?.aiScore ?? 0;
        }

        protected void Start()
        {
            AddListener();
            MissionStart();
            inst = this;
        }
        protected void OnDestroy()
        {
            RemoveListener();
            inst = null;
        }

        protected override void InitLevelData()
        {
            duelData = CfgDataCollection.GetMapDuelDataMgr().GetDuelData((int)missionID);
            basicLevelData = duelData;

        }

        protected override void MissionStart()
        {
            base.MissionStart();
            InitLevelData();
            // Total spawns per side, the first one included: revivalTimes 2 gives 3 spawns.
            revivalLimit = duelData.revivalTimes + 1;
            playerRevival = 0;
            aiRevival = 0;
            playerScore = 0;
            aiScore = 0;

            CreatePlayer();
            // The NPC appears after ReviveTime rather than at once; it is invoked by name, so the
            // string must match CreateNPC exactly.
            Invoke("CreateNPC", ReviveTime);

            FightTimeMgr.Inst.Timing(duelData.time);

            UIMsgAtStart();
        }

        private void UIMsgAtStart()
        {
            BattlefieldMsgNotifier.Inst.RepeatUpdateDisplayTime();
            BattlefieldMsgNotifier.Inst.InitFightStatus("Icon_Score", "0:0");

            string title = LocalizeUtils.GetGameModeName(GameMode);
            string content = LocalizeUtils.GetGameModeInfo(GameMode);
            BattlefieldMsgNotifier.Inst.DelayShowGameMode(title, content);
        }

        private void CreatePlayer()
        {
            // 获取创建数据
            var isTrialPlane = GameRoomMgr.Inst.IsPlaneTrial;
            string currentPlaneCode = isTrialPlane ? GameRoomMgr.Inst.TrialPlaneCode : ProfileMgr.PlaneProfile.CurrentPlane;
            string naviCode = ProfileMgr.LocalUserProfile.GetEggPlane(currentPlaneCode);
            string cannonCode = ProfileMgr.WeaponProfile.ActiveCannonTrim;
            string missileCode = ProfileMgr.WeaponProfile.ActiveMissileTrim;
            string bombCode = ProfileMgr.WeaponProfile.ActiveBombTrim;

            Vector3 birthPosition = CfgDataCollection.GetBirthPointCfgData().GetPlayerPoint(GameMode, terrain);
            Vector3 birthAngle = CfgDataCollection.GetBirthPointCfgData().GetPlayerAngle(GameMode, terrain);

            // The life count passed is the number of spawns left, counting this one: with
            // revivalLimit 3 the player gets 3, then 2, then 1.
            Game.CloudContainer.CreatePlayerPlane(currentPlaneCode, naviCode, cannonCode, missileCode, bombCode, birthPosition, birthAngle, (byte)(revivalLimit - playerRevival), isTrialPlane);

            // Counted after creating, so playerRevival equals the spawns already made, which
            // OnPlayerDestroy compares with revivalLimit.
            playerRevival++;
        }

        private void CreateNPC()
        {
            var aiInfo = new UnitPos(SpecificType.LocalNPC, duelData.aiLev);
            aiInfo.unitCode = duelData.aiID;
            aiInfo.camp = Camp.RedCamp;
            aiInfo.alias = LocalizeUtils.GetPlaneName(aiInfo.unitCode);
            Vector3 playerPoint = BattlefieldUnitsMgr.Inst.PlayerPosition;
            // There is one opponent, so spawn index 1 is always used.
            aiInfo.position = CfgDataCollection.GetBirthPointCfgData().GetAIPoint(playerPoint, GameMode, terrain, 1);
            aiInfo.angle = Quaternion.LookRotation(playerPoint - aiInfo.position).eulerAngles;
            aiInfo.lifeCount = (byte)(revivalLimit - aiRevival);
            Game.CloudContainer.CreateUnit(aiInfo);

            aiRevival++;
        }

        /// <summary>
        /// A tie counts as a loss: the mission completes only if the player's score is strictly
        /// higher.
        /// </summary>
        protected override void Timeout()
        {
            if (playerScore > aiScore)
            {
                MissionCompleted();
            }
            else
            {
                MissionFailed();
            }
        }

        private void RefreshFightStatus()
        {
            BattlefieldMsgNotifier.Inst.UpdateFightStatus(playerScore + ":" + aiScore);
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

        private void OnAIDestroyByMission(UnitManager unitManager)
        {
            RewardAfterAiDestroy(unitManager);
        }

        private void OnAIDestroy()
        {
            playerScore++;
            RefreshFightStatus();
            // aiRevival counts spawns made, so with revivalLimit 3 the third NPC destruction finds
            // 3 < 3 false and ends the mission as a win.
            if (aiRevival < revivalLimit)
            {
                //生成新敌机
                Invoke("CreateNPC", ReviveTime);
            }
            else
            {
                MissionCompleted();
            }
        }

        private void OnPlayerDestroy()
        {
            aiScore++;
            RefreshFightStatus();
            Singleton<BattleEventsCollector>.Inst.PlayerPlaneDestroy();
            // Same rule as for the NPC: once the last of revivalLimit player spawns is destroyed,
            // the mission fails.
            if (playerRevival < revivalLimit)
            {
                //自动复活
                Invoke("CreatePlayer", ReviveTime);
            }
            else
            {
                // 任务失败
                MissionFailed();
            }
        }

        private void OnSurrender()
        {
            MissionFailed();
        }

    }
}
