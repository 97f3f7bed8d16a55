using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix;
using Dravinix.Base;
using Dravinix.Base.EF5;
using Dravinix.BattleResultCalc;
using Dravinix.GameFramework;
using Dravinix.MiniJSON;
using ExitGames.Client.Photon;
using Photon;
using Photon.Pun;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests
{
    // PvP and the map's mission events in an online room: the game's own room code (PhotonHelper, PhotonClient) joins the
    // room a match hands it, and the room's battle, as its server's plain events bring it, ends in the result the game's
    // result calculation reads.
    public class PvpJobTests
    {
        const string Me = "local_pvp_10001";

        static string Actor(string camp, bool isVirtual, string clientId, string name) =>
            $"{{\"camp\":\"{camp}\",\"virtual\":{(isVirtual ? "true" : "false")},\"props\":{{\"217\":\"{clientId}\",\"52\":10001,\"7\":\"{name}\",\"189\":\"C1\",\"190\":\"M1\","
            + "\"66\":0,\"191\":1,\"182\":0,\"149\":\"C01\",\"56\":\"\",\"161\":1,\"155\":{},\"152\":[],\"153\":[],\"154\":[],\"67\":1}}";

        // Joins the room a match's data opens (as GroupMgr does on StartGame) and collects what its server sends.
        static List<EventData> JoinRoom(string roomData, out Action leave)
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            Loader.Init();
            new GameObject("TimeManager", typeof(TimeManager));   // Level1 makes it
            CustomTypes.Register();
            ClientData.ClientId = Me;
            var got = new List<EventData>();
            Action<EventData> receive = got.Add;
            PhotonNetwork.NetworkingClient.EventReceived += receive;
            leave = () => { PhotonNetwork.NetworkingClient.EventReceived -= receive; PhotonNetwork.Disconnect(); EngineLoop.Run(0.2f); };
            // The client's state handler lives across scenes (the engine's reset of an earlier test took it).
            if (!MonoSingletonAC<PhotonClientHandler>.Exist()) new GameObject("PhotonClientHandler", typeof(PhotonClientHandler));
            var joined = PhotonHelper.JoinOrCreateRoom("127.0.0.1", Guid.NewGuid().ToString(), roomData, false);
            for (int i = 0; i < 60 && !joined.IsCompleted; i++) EngineLoop.Step();
            Assert.True(joined.IsCompleted && joined.Result);
            return got;
        }

        static object Next(List<EventData> got, byte code)
        {
            for (int i = 0; i < 60 && !got.Exists(e => e.Code == code); i++) EngineLoop.Step();
            var ev = got.First(e => e.Code == code);
            got.Remove(ev);
            return ev[ev.CustomDataKey];
        }

        static void ShootDown(byte target, byte attacker, float hp) =>
            PhotonClient.RaiseEvent(PlaneEventCode.ApplyDamage, new MissileDamageData { HashCode = target, AttackerHashCode = attacker, Damage = hp, FireId = 1 });

        // The PvP page's 1v1: the room loads a 1v1 battle of the player (blue) against a virtual actor (red); once loaded,
        // both units join with their loadouts as the game's registered types; the player's hit that takes the virtual
        // actor's HP ends the battle, and the game's result calculation reads it as a win with a kill and medals.
        [Fact]
        public void A1v1RoomLoadsBothUnitsAndTheShotThatDownsTheVirtualActorIsAWin()
        {
            var got = JoinRoom("{\"terrain\":\"HY\",\"gameMode\":1,\"actMode\":0,\"autoStart\":true,\"actors\":[" + Actor("Blue", false, Me, "Pilot") + ","
                + Actor("Red", true, "robot_1", "AI 1") + "]}", out var leave);
            try
            {
                var load = (Dictionary<byte, object>)Next(got, PlaneEventCode.StartLoadBattlefield);
                var props = (Dictionary<byte, object>)load[1];
                Assert.Equal((GameMode.PHOTON_VER_1V1, TerrainName.HY), (props.Get<GameMode>(47), props.Get<TerrainName>(175)));
                var actors = (Dictionary<byte, object>[])load[0];
                Assert.Equal(new[] { (Camp.Blue, false), (Camp.Red, true) }, actors.Select(a => (a.Get<Camp>(37), a.Get<bool>(197))));

                PhotonClient.RaiseEvent(PlaneEventCode.BattleSceneLoaded);
                var units = (Dictionary<byte, object>[])Next(got, PlaneEventCode.UnitsJoinBattlefield);
                Assert.All(units, u => Assert.IsType<PlaneProperty>(u[122]));
                Assert.All(units, u => Assert.IsType<Coord>(u[162]));
                var me = units.Single(u => ((Dictionary<byte, object>)u[0]).Get<string>(217) == Me);
                var robot = units.Single(u => u != me);

                ShootDown(robot.Get<byte>(186), me.Get<byte>(186), robot.Get<float>(103) / 2);
                Assert.Equal(robot.Get<float>(103) / 2, ((Dictionary<byte, object>)Next(got, PlaneEventCode.UpdateUnitData)).Get<float>(103));
                ShootDown(robot.Get<byte>(186), me.Get<byte>(186), robot.Get<float>(103) / 2);
                var over = (object[])Next(got, PlaneEventCode.GameOverAndPostResult);
                var result = (BattleResultDataPvpMode)BattleResultCalc_Pvp.CalcResult((Dictionary<string, object>)Json.Deserialize((string)over[0]), me.Get<byte>(186));
                Assert.Equal((GameResult.Win, 1, 1, 0, 20), (result.GameResult, result.KillPlaneCnt, result.TeammateScore, result.OpponentScore, result.Medal));
            }
            finally { leave(); }
        }

        // The map's ColSato building (v4; LtGenVictor at v5 the same): the room flies its mission table's waves of NPC
        // planes for the stage, the next wave joining only once the last is down; the last wave down is a won stage.
        [Fact]
        public void AMissionRoomFliesItsWavesOneAfterTheOtherAndTheLastDownIsAWin()
        {
            var got = JoinRoom("{\"terrain\":\"HY\",\"gameMode\":61,\"actMode\":38,\"autoStart\":true,\"actors\":[" + Actor("Blue", false, Me, "Pilot") + "]}", out var leave);
            try
            {
                Assert.Equal(GameMode.ColSato, ((Dictionary<byte, object>)((Dictionary<byte, object>)Next(got, PlaneEventCode.StartLoadBattlefield))[1]).Get<GameMode>(47));
                PhotonClient.RaiseEvent(PlaneEventCode.BattleSceneLoaded);
                var me = ((Dictionary<byte, object>[])Next(got, PlaneEventCode.UnitsJoinBattlefield)).Single();
                var level = CfgDataCollection.GetColSatoMissionCfgData().GetLevelData(1);
                for (int wave = 1; wave <= level.MaxWave; wave++)
                {
                    var npcs = level.waveList[wave - 1].unitList.Sum(u => u.amount);
                    var joined = Enumerable.Range(0, npcs).Select(_ => (Dictionary<byte, object>)Next(got, PlaneEventCode.UnitJoinBattlefield)).ToList();
                    Assert.All(joined, u => Assert.Equal(PhotonUnitType.NPCPlane, u.Get<PhotonUnitType>(193)));
                    foreach (var npc in joined) ShootDown(npc.Get<byte>(186), me.Get<byte>(186), npc.Get<float>(103));
                    Assert.DoesNotContain(got, e => e.Code == PlaneEventCode.UnitJoinBattlefield && wave == level.MaxWave);
                }
                var over = (object[])Next(got, PlaneEventCode.GameOverAndPostResult);
                var status = (Dictionary<string, object>)Json.Deserialize((string)over[0]);
                Assert.Equal("ColSato", status["GameMode"]);
                Assert.Equal(GameResult.WIN, BattleResultCalc_OfficerMission.CalcResult(status, me.Get<byte>(186)).GameResult);
            }
            finally { leave(); }
        }
    
        // The event's page joins through the game-server stand-in: the week's event and its period open now come back into
        // the player's profile; a posted battle result the room reports won counts the next stage, a lost one does not.
        [Fact]
        public void JoiningAMissionEventRecordsItsPeriodAndOnlyAWonRoomResultCountsAStage()
        {
            using var server = GameServerStandIn.GameServer.Start(27231);
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            Loader.Init();
            typeof(ProfileMgr).Assembly.GetType("Dravinix.UserProfile").GetMethod("Init").Invoke(null, null);   // as Level1 does, before the first import
            Identifys.SetUserToken("pvp-token", "0");
            AsyncRPCHelper.Init(ProfileMgr.ImportGameData, (code, msg) => { }, tip => { }, on => { });
            new GameObject("TimeManager", typeof(TimeManager));
            ServerConfig.SetServerAddress(JObject.Parse("{\"ServerList\":[{\"id\":\"pvp-test\",\"url\":\"http://127.0.0.1:27231/index\"}]}"));
            GameConfig.ServerId = "pvp-test";
            Assert.True(JobWait.Wait(Client.Request("Login", new Dictionary<string, object>(), "pvp-device")).Success);

            ProfileMgr.GM_ColSatoProfile.JoinColSato();
            for (int i = 0; i < 200 && !ProfileMgr.GM_ColSatoProfile.IsJoined(); i++) { EngineLoop.Step(); System.Threading.Thread.Sleep(5); }
            Assert.True(ProfileMgr.GM_ColSatoProfile.IsJoined());
            Assert.Equal(TimeManager.Inst.ClientWeekFirstDay.ToString("yyyy-MM-dd"), ProfileMgr.GM_ColSatoProfile.GetActiveWeekStr());

            string Status(int win) => "{\"GameMode\":\"ColSato\",\"MissionID\":1,\"idMap\":{\"1\":\"me\"},\"Players\":{\"1\":{\"c\":2}},\"Battle\":{\"Blue\":0,\"Red\":0,\"Win\":" + win + "}}";
            Assert.True(JobWait.Wait(Client.Request("CalcPhotonBattleResult", Status(0), 1L, "sign")).Success);
            Assert.Equal(0, ProfileMgr.GM_ColSatoProfile.Stage);
            Assert.True(JobWait.Wait(Client.Request("CalcPhotonBattleResult", Status(1), 2L, "sign")).Success);
            Assert.Equal(1, ProfileMgr.GM_ColSatoProfile.Stage);
        }
    }
}
