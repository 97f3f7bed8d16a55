using System.Reflection;
using Dravinix;
using Dravinix.Base;
using Dravinix.Base.EF5;
using Dravinix.ObscuredTypes;
using GameController;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The map's blitz and spy missions: the mode's controller reads its level from the mode's data by the battle's
    // mission id, decides on a kill whether the mission is won, and its battle manager has the result calculated as
    // the battle ends (the scene's game-over pages are left out: the manager is marked finished beforehand).
    public class MapModeBlitzSpyTests
    {
        /// <summary>
        /// Reaches public and non-public instance members, since the mission state below is set by
        /// reflection.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Builds a mission without its scene. It sets up the engine loop, assets, loader, and time
        /// and realtime managers, then the controller with its battle manager.
        /// </summary>
        static T StartMission<T>(GameMode mode, TerrainName terrain, string posId) where T : MapModeBasicCtl
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            Loader.Init();
            new GameObject("TimeManager").AddComponent<TimeManager>();
            new GameObject("RealtimeMgr").AddComponent<Dravinix.Realtime.RealtimeMgr>();
            ClientData.ClientId = "local_10001";
            var ctl = new GameObject("BattleManager").AddComponent<T>();
            var battle = ctl.gameObject.AddComponent<BattleManager>();
            battle.GameController = ctl;
            // Done before any kill, because the mission can end on the first OnAIDestroy call.
            battle.ManualFinish();
            var field = typeof(BaseMissionController);
            // The property is an ObscuredInt. Reflection applies no implicit conversion, so a
            // plain int would be refused. Id 1 is the level looked up in the mode's data below.
            field.GetProperty("missionID", Any).SetValue(ctl, (ObscuredInt)1);
            field.GetField("GameMode", Any).SetValue(ctl, mode);
            field.GetField("battleMgr", Any).SetValue(ctl, battle);
            // Starts as fighting, so the tests can see a win turn it off.
            field.GetField("isFighting", Any).SetValue(ctl, true);
            Singleton<BattleEventsCollector>.Inst.StartBattle(mode, terrain, 1, "C01", "", posId);
            typeof(T).GetMethod("InitLevelData", Any).Invoke(ctl, null);
            return ctl;
        }

        static bool Fighting(MapModeBasicCtl ctl) => (bool)typeof(BaseMissionController).GetField("isFighting", Any).GetValue(ctl);

        [Fact]
        public void BlitzIsWonWhenItsKillsReachTheLevelsTargetWithTheLevelsReward()
        {
            var ctl = StartMission<MapCtl_Blitz>(GameMode.Map_Blitz, TerrainName.XS, "p4");
            var level = CfgDataCollection.GetMapBlitzDataMgr().GetBlitzData(1);
            // Set from the level data, so the kill count below follows the data rather than a
            // fixed number.
            typeof(MapCtl_Blitz).GetField("targetAICnt", Any).SetValue(ctl, (ObscuredInt)level.tgtAiAmt);
            // One kill short of the target: with a target of 5, kills 1 to 4 happen here and the
            // mission is still fighting. The fifth, below, wins.
            for (int kill = 1; kill < level.tgtAiAmt; kill++) typeof(MapCtl_Blitz).GetMethod("OnAIDestroy", Any).Invoke(ctl, null);
            Assert.True(Fighting(ctl));
            typeof(MapCtl_Blitz).GetMethod("OnAIDestroy", Any).Invoke(ctl, null);
            Assert.False(Fighting(ctl));
            Assert.Equal(GameResult.Win, FightStatusDataMgr.GameResult);
            Assert.Equal(level.reward.Find(r => r.CostType == "gold").CostValue, FightStatusDataMgr.RewardGold);
            // The next battle starts from no reward.
            FightStatusDataMgr.StartBattle();
            Assert.Equal(0, FightStatusDataMgr.RewardGold);
        }

        [Fact]
        public void SpyEndsWithAWinOnlyOnceNoEnemyOfThePlayerIsLeft()
        {
            var ctl = StartMission<MapCtl_Spy>(GameMode.Map_Spy, TerrainName.HY, "p5");
            var units = new GameObject("BattlefieldUnitsMgr").AddComponent<BattlefieldUnitsMgr>();
            var enemy = new GameObject("AIPlane").AddComponent<UnitManager>();
            enemy.Camp = Camp.RedCamp;
            units.AddToList(enemy);
            // While a red-camp unit is still listed, a kill alone does not end the spy mission.
            typeof(MapCtl_Spy).GetMethod("OnAIDestroy", Any).Invoke(ctl, null);
            Assert.True(Fighting(ctl));
            // Once the last enemy is gone, the next kill event finds none left and wins.
            units.RemoveUnit(enemy);
            typeof(MapCtl_Spy).GetMethod("OnAIDestroy", Any).Invoke(ctl, null);
            Assert.False(Fighting(ctl));
            Assert.Equal(GameResult.Win, FightStatusDataMgr.GameResult);
            // Compared with the first reward entry of spy level 1, where blitz looks up its gold
            // entry.
            Assert.Equal(CfgDataCollection.GetMapSpyDataMgr().GetSpyData(1).reward[0].CostValue, FightStatusDataMgr.RewardGold);
        }
    }
}
