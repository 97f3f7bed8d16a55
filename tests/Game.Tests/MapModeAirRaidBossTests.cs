using System;
using System.Linq;
using System.Reflection;
using Dravinix;
using Dravinix.Base.EF5;
using UnityEngine;
using VelviVo;
using Xunit;

namespace Game.Tests
{
    // The map's air raid (p8) and boss (p9) missions, through the steps their controllers and the map take, with the
    // battle prefabs the host builds.
    public class MapModeAirRaidBossTests
    {
        static void Setup()
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            Loader.Init();
            var host = typeof(Host.Program);
            ((System.Collections.IDictionary)host.GetField("BattlePrefabCache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            YooAsset.AssetProvider.Resolver = (Func<string, Type, UnityEngine.Object>)Delegate.CreateDelegate(typeof(Func<string, Type, UnityEngine.Object>),
                host.GetMethod("ResolveBattlePrefab", BindingFlags.NonPublic | BindingFlags.Static));
        }

        // MapCtl_AirRaid.CreateEtcAI: level 1's unit pack and the terrain's coordinate give a radar that the unit factory
        // builds with its table's HP; the type it reports when destroyed is the one the level counts toward its target.
        [Fact]
        public void TheAirRaidsRadarIsBuiltWithItsHpAndItsKillCountsTowardTheLevelsTarget()
        {
            Setup();
            var level = CfgDataCollection.GetMapAirRaidDataMgr().GetAirRaidData(1);
            var pack = CfgDataCollection.GetMapAirRaidUnitCoordMgr().GetEtcUnitPackList(1).Single();
            var coord = CfgDataCollection.GetEtcUnitCoordCfgData().GetUnitCoord(TerrainName.HL, pack.unitType, pack.GetCoordIdxList(TerrainName.HL).Single());
            var radar = new CloudContainer().CreateUnit(new UnitPos(pack.unitType, pack.unitLev) { camp = Camp.EnemySideByPlayer, position = coord.Position, angle = coord.Angle }).UnitManager;
            Assert.IsType<RadarUnitAction>(radar.Action);
            Assert.Equal(100f, (float)radar.Action.HP);
            Assert.Equal(new Vector3(0, 1500, 3000), radar.transform.position);
            Assert.Equal(1, level.tagetAmt[radar.SpecificType]);
        }

        // UGUIMapBuilding_Common.ShowBoss reads the boss level's data as the map loads; the boss of its last wave is a
        // plane the unit factory arms and gives its AI.
        [Fact]
        public void TheBossBuildingShowsItsLevelAndItsBossIsAnArmedAIPlane()
        {
            Setup();
            var building = new GameObject("p9").AddComponent<UGUIMapBuilding_Common>();
            building.SetBuildingData(new MapBuilding_Boss { PosId = "p9", BuildingType = MapBuildingType.Boss, GameMode = GameMode.Map_Boss, MatchLevel = 1 });
            Assert.Equal("1", building.Level);
            Assert.Equal("Icon_Boss", building.Icon);
            var boss = CfgDataCollection.GetMapBossDataMgr().GetBossData(1);
            Assert.Equal(1, boss.MaxWave);
            var plane = new CloudContainer().CreateUnit(new UnitPos(SpecificType.Boss, boss.bossID) { camp = Camp.EnemySideByPlayer, position = new Vector3(0, 2000, 0) }).UnitManager;
            Assert.IsType<AIPlaneAction>(plane.Action);
            Assert.Equal(UnitType.AIPlane, plane.UnitType);
            Assert.True(((AIPlaneAction)plane.Action).PlaneProperty.TotalHP > 0);
        }

        // BattleResultCalc_MapMode: a won boss mission pays the level's reward and every entry of its boss reward, and
        // the victory gold adds up the gold of both.
        [Fact]
        public void AWonBossMissionPaysEveryBossRewardEntry()
        {
            Setup();
            var json = "{\"GameMode\":\"Map_Boss\",\"MissionID\":1,\"PosID\":\"p9\",\"Events\":[{\"e\":50,\"t\":30,\"m\":1}],\"Players\":{\"1\":{}}}";
            var won = Dravinix.BattleResultCalc.BattleResultCalc_MapMode.CalcResult(Dravinix.MiniJSON.Json.Deserialize(json) as System.Collections.Generic.Dictionary<string, object>, 1);
            var boss = CfgDataCollection.GetMapBossDataMgr().GetBossData(1);
            Assert.Equal(Dravinix.Base.GameResult.WIN, won.GameResult);
            Assert.Equal(boss.reward.Concat(boss.bossReward).Where(r => r.CostType == "gold").Sum(r => r.CostValue), won.VicGold);
        }

        // PopPage_WipeOut, opened twice from the boss building's dialog, shows the level's reward scaled both times the
        // same, and the level's own reward, which a won mission pays, keeps its amount.
        [Fact]
        public void TheWipeOutPopupShowsTheSameScaledRewardEachTimeAndLeavesTheLevelsReward()
        {
            Setup();
            new GameObject("TimeManager", typeof(TimeManager));   // Level1 makes it
            var reward = CfgDataCollection.GetMapBossDataMgr().GetBossData(1).reward;
            var amounts = reward.Select(r => r.CostValue).ToArray();
            var page = new GameObject("PopPage_WipeOut").AddComponent<PopPage_WipeOut>();
            var shown = new System.Collections.Generic.List<int[]>();
            for (int i = 0; i < 2; i++)
            {
                page.Param = PageParam.Hash("buildingData", new MapBuilding_Boss { PosId = "p9", BuildingType = MapBuildingType.Boss, GameMode = GameMode.Map_Boss, MatchLevel = 1 });
                page.OnBringIn();
                shown.Add(page.RewardList.Items.Select(r => r.Amount).ToArray());
                page.OnDismiss(false);
            }
            Assert.Equal(shown[0], shown[1]);
            Assert.Equal(amounts, reward.Select(r => r.CostValue));
        }
    }
}
