using System.Collections.Generic;
using System.Reflection;
using Dravinix;
using Dravinix.Base;
using Dravinix.Base.EF5;
using Dravinix.BattleResultCalc;
using Dravinix.MiniJSON;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // DrGhost's battle from the map: the events its controller records make the result its calculation gives, and the
    // attacks its page allows come back one each cooling interval after RecordAttack.
    public class EventBattleTests
    {
        static void Init()
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            Loader.Init();
            new GameObject("TimeManager", typeof(TimeManager));   // Level1 makes it
        }

        static BattleResultData Fight(GameResult result, int kills)
        {
            var events = Singleton<BattleEventsCollector>.Inst;
            events.StartBattle(GameMode.DrGhost, TerrainName.KS, 0, "C01", "", null);
            for (int i = 0; i < kills; i++) events.AddEvent_UnitDestroy_AIPlane(1);
            events.AddEvent_PassWave(1);
            events.AddEvent_MissionResult(result);
            // The battle's events as CalcGameResult_Local hands them on: as JSON, read back by the result calculation.
            var list = typeof(BattleEventsCollector).GetField("_events", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(events);
            var raw = (Dictionary<string, object>)Json.Deserialize(Json.Serialize(new Dictionary<string, object> { ["Events"] = list }));
            return BattleResultCalc_DrGhost.CalcResult(raw, 1);
        }

        // The controller ends with Win once the table's last wave is passed, Lose when the player is shot down; only the
        // kills the mission table's waves hold (one plane up to wave 1) count.
        [Fact]
        public void DrGhostIsWonOnlyByTheControllersWinAndCountsTheKillsItsWavesHold()
        {
            Init();
            Assert.Equal(1, CfgDataCollection.GetDrGhostMissionCfgData().MaxWave);
            var won = Fight(GameResult.Win, 2);
            Assert.Equal(GameResult.WIN, won.GameResult);
            Assert.Equal(1, won.KillPlaneCnt);
            Assert.Equal(GameResult.LOSE, Fight(GameResult.Lose, 0).GameResult);
            Assert.Equal(GameResult.LOSE, Fight(GameResult.Victory, 1).GameResult);
        }

        // Attacks used come back one per cooling interval from the cooling start; all are back once it has run out.
        [Fact]
        public void DrGhostAttacksComeBackOnePerCoolingInterval()
        {
            Init();
            var cfg = CfgDataCollection.GetDrGhostCfgData();
            var now = MonoSingleton<TimeManager>.Inst.ServerTime;
            var profile = ProfileMgr.GM_DrGhostProfile;
            profile.LoadProfile(new Dictionary<string, object> { ["tms"] = 2, ["cst"] = now - cfg.CoolingInterval * 1.5 });
            Assert.Equal(cfg.AttackTimes - 1, profile.GetRestAttackTimes());
            Assert.InRange(profile.CoolingTime(), cfg.CoolingInterval / 2 - 5, cfg.CoolingInterval / 2);
            profile.LoadProfile(new Dictionary<string, object> { ["tms"] = 2, ["cst"] = now - cfg.CoolingInterval * 3 });
            Assert.Equal(cfg.AttackTimes, profile.GetRestAttackTimes());
            profile.LoadProfile(null);
        }
    }
}
