using System.Reflection;
using Dravinix;
using Dravinix.ObscuredTypes;
using GameController;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The map's sweep and pilotless missions: each controller reads its level 1 from data/config and counts the kills
    // the battle reports to it (AIDestroyByMission) against that level's targets.
    public class MapModeSweepPilotlessTests
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // Only a flagged balloon counts as a sweep target; any other kill is replaced (queued), the last target is not.
        [Fact]
        public void ASweepCountsOnlyFlaggedBalloonsAndEndsItsWavesAtTheLevelsTarget()
        {
            var (go, sweep) = Controller<MapCtl_Sweep>();
            try
            {
                var level = (Map_SweepData)Get(sweep, "sweepData");
                Assert.Equal(1, level.killTgtAmt);
                Assert.True(level.time < 60);
                Set(sweep, "targetCnt", (ObscuredInt)level.killTgtAmt);
                Set(sweep, "currentKillCnt", (ObscuredInt)0);
                var queue = (System.Collections.Generic.Queue<SpecificType>)Get(sweep, "destroyAiTypeQueue");

                Kill(sweep, Unit(SpecificType.AIPlane, UnitType.AIPlane, 0));
                Kill(sweep, Unit(SpecificType.BalloonBomb, UnitType.Etc, 0));
                Assert.Equal(0, (int)(ObscuredInt)Get(sweep, "currentKillCnt"));
                Assert.Equal(new[] { SpecificType.AIPlane, SpecificType.BalloonBomb }, queue.ToArray());

                Kill(sweep, Unit(SpecificType.BalloonBomb, UnitType.Etc, 1));
                Assert.Equal(1, (int)(ObscuredInt)Get(sweep, "currentKillCnt"));
                Assert.Equal(2, queue.Count);
            }
            finally { Object.DestroyImmediate(go); }
        }

        // A drone as the unit factory makes it (an Etc unit of type Pilotless) counts toward the drone target when
        // flagged, a plane toward the plane target; the mission goes on while either target is unmet.
        [Fact]
        public void APilotlessMissionCountsFlaggedDronesAndPlanesAndGoesOnUntilBothTargetsAreMet()
        {
            var (go, pilotless) = Controller<MapCtl_Pilotless>();
            try
            {
                var level = (Map_PilotlessData)Get(pilotless, "pilotlessData");
                Assert.Equal((1, 1), (level.targetPlaneAmt, level.targetPilotlessAmt));
                Set(pilotless, "targetPlaneCnt", (ObscuredInt)level.targetPlaneAmt);
                Set(pilotless, "targetPlilotlessCnt", (ObscuredInt)level.targetPilotlessAmt);
                Set(pilotless, "existTargetPlilotlessCnt", (ObscuredInt)level.pilotlessTgtInitAmt);
                Set(pilotless, "isFighting", true);

                Kill(pilotless, Unit(SpecificType.AIPlane, UnitType.AIPlane, 0));
                Kill(pilotless, Unit(SpecificType.Pilotless, UnitType.Etc, 1));
                Assert.Equal(0, (int)(ObscuredInt)Get(pilotless, "currentKillPlaneCnt"));
                Assert.Equal(1, (int)(ObscuredInt)Get(pilotless, "currentKillPilotlessCnt"));
                Assert.Equal(0, (int)(ObscuredInt)Get(pilotless, "existTargetPlilotlessCnt"));
                Assert.True((bool)Get(pilotless, "isFighting"));
            }
            finally { Object.DestroyImmediate(go); }
        }

        // The controller on a battle object not yet started, its mission 1 read as MissionStart reads it.
        static (GameObject, T) Controller<T>() where T : MapModeBasicCtl
        {
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            Loader.Init();
            var go = new GameObject("BattleManager");
            go.SetActive(false);
            var controller = go.AddComponent<T>();
            typeof(BaseMissionController).GetProperty("missionID", Any).SetValue(controller, (ObscuredInt)1);
            typeof(T).GetMethod("InitLevelData", Any).Invoke(controller, null);
            return (go, controller);
        }

        static UnitManager Unit(SpecificType specificType, UnitType unitType, int flag)
        {
            var go = new GameObject(specificType.ToString());
            go.SetActive(false);
            var unit = go.AddComponent<UnitManager>();
            unit.SpecificType = specificType;
            unit.UnitType = unitType;
            typeof(UnitManager).GetProperty("UnitFlag").SetValue(unit, flag);
            return unit;
        }

        static void Kill(MapModeBasicCtl controller, UnitManager unit)
        {
            controller.GetType().GetMethod("OnAIDestroyByMission", Any).Invoke(controller, new object[] { unit });
            Object.DestroyImmediate(unit.gameObject);
        }

        static FieldInfo Field(object o, string name)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
                if (t.GetField(name, Any | BindingFlags.DeclaredOnly) is FieldInfo f) return f;
            return null;
        }

        static object Get(object o, string name) => Field(o, name).GetValue(o);
        static void Set(object o, string name, object value) => Field(o, name).SetValue(o, value);
    }
}
