using System.Collections.Generic;
using Dravinix;
using Dravinix.Base;
using Dravinix.Base.EF5;
using Dravinix.BattleResultCalc;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The map's duel (p2) and survival (p3) missions: the level data their controllers and buildings read, where the
    // duel's NPC is born, and how the battle the controller ends is counted into the result sent to the server.
    public class MapModeDuelSurvivalTests
    {
        static BattleResultData Result(string mode, int won, int kills, int deaths)
        {
            var events = won == 1 ? "{\"e\":50,\"t\":30,\"m\":1}" : "{\"e\":50,\"t\":30,\"m\":0}";
            for (int i = 0; i < kills; i++) events = "{\"e\":1,\"t\":7,\"m\":1}," + events;
            var json = "{\"GameMode\":\"" + mode + "\",\"MissionID\":1,\"PosID\":\"p2\",\"Events\":[" + events + "],\"Players\":{\"1\":{\"_dc\":" + deaths + "}}}";
            return BattleResultCalc_MapMode.CalcResult(Dravinix.MiniJSON.Json.Deserialize(json) as Dictionary<string, object>, 1);
        }

        static void LoadConfig()
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            Loader.Init();
        }

        // The duel's NPC (level 1: one revival, so two lives a side) is born from the duel's own entry, ahead of the
        // player 3 s into the battle rather than at its side; a won duel pays the level's reward and sends the
        // player's kills and deaths as the two scores; a lost one pays nothing.
        [Fact]
        public void TheDuelsNpcIsBornAheadAndItsScoresAndRewardAreCountedFromTheLevel()
        {
            LoadConfig();
            var duel = CfgDataCollection.GetMapDuelDataMgr().GetDuelData(1);
            Assert.Equal(1, duel.revivalTimes);
            Assert.Equal(SpecificType.Aircraft, SpecificType.LocalNPC);  // the type the unit factory arms
            var player = new Vector3(0, 2000, -2400);
            for (int i = 0; i < 10; i++)
                Assert.True(CfgDataCollection.GetBirthPointCfgData().GetAIPoint(player, GameMode.Map_Duel, TerrainName.HL, 1).z > -700);

            var won = Result("Map_Duel", 1, 2, 1);
            Assert.Equal(GameResult.WIN, won.GameResult);
            Assert.Equal((2, 1, 2), (won.TeammateScore, won.OpponentScore, won.KillPlaneCnt));
            Assert.Equal(100, won.VicGold);
            var lost = Result("Map_Duel", 0, 0, 2);
            Assert.Equal((GameResult.LOSE, 0, 2, 0), (lost.GameResult, lost.TeammateScore, lost.OpponentScore, lost.VicGold));
        }

        // Survival level 1 is two waves of one level-1 AI plane each within 30 s; a won survival pays the row's reward,
        // a lost one (the player shot down, or the time up) pays none.
        [Fact]
        public void TheSurvivalsWavesAndRewardAreReadFromItsRow()
        {
            LoadConfig();
            var survival = CfgDataCollection.GetMapSurvivalDataMgr().GetSurvivalData(1);
            Assert.Equal(2, survival.MaxWave);
            Assert.All(survival.waveList, w => Assert.Equal((1, 1), (w.unitList[0].level, w.unitList[0].amount)));
            Assert.Equal((30, 1f), (survival.time, survival.rewardScale));

            var won = Result("Map_Survival", 1, 2, 0);
            Assert.Equal((GameResult.WIN, 100, 2), (won.GameResult, won.VicGold, won.KillPlaneCnt));
            var lost = Result("Map_Survival", 0, 1, 0);
            Assert.Equal((GameResult.LOSE, 0), (lost.GameResult, lost.VicGold));
        }
    }
}
