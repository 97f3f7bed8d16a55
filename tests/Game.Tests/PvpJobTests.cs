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
        // A new player signed in to the game-server stand-in (port 27231), its data imported as the game's client does.
        static System.IDisposable SignIn()
        {
            var server = JobWait.StartServer(27231);
            GameSignIn.Login(27231, "pvp", "pvp-device");
            return server;
        }

        static JsonRPCResult Post(string method, params object[] args) => JobWait.Wait(Client.Request(method, args));

        // A room's result as the room's server posts it: the player (hash 1, this client) and one opponent (hash 2).
        static string Result(string mode, int myCamp, string act, int blue, int red, params (int Killer, int Victim)[] kills) =>
            $"{{\"GameMode\":\"{mode}\",\"MissionID\":0,\"idMap\":{{\"1\":\"local_x_{ClientData.PlayerId}\",\"2\":\"robot_1\"}},"
            + $"\"Players\":{{\"1\":{{\"c\":{myCamp},\"md\":{ProfileMgr.MedalProfile.GetCurrentSeasonMedal()},\"act\":\"{act}\",\"_pt\":0}},\"2\":{{\"c\":{3 - myCamp},\"md\":0,\"act\":\"{act}\",\"_pt\":0}}}},"
            + $"\"Battle\":{{\"Blue\":{blue},\"Red\":{red},\"Win\":0}},\"Events\":[{string.Join(",", kills.Select(k => $"{{\"e\":100,\"p1\":{k.Killer},\"p2\":{k.Victim}}}"))}]}}";

        [Fact]
        public void JoiningAMissionEventRecordsItsPeriodAndOnlyAWonRoomResultCountsAStage()
        {
            using var server = SignIn();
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

        // The PvP result is settled at the server as the game's own result calculation shows it on the result page: a 1v1
        // win brings the rank table's kill and win gold, the win experience and the medals; a loss costs medals (at
        // least 2); past the misc table's count of rewarded wins a day, a win brings the kill gold alone.
        [Fact]
        public void AVersusResultIsSettledAtTheServerAsTheResultPageShowsIt()
        {
            using var server = SignIn();
            int Gold() => ProfileMgr.GetResAmount("gold");
            BattleResultDataPvpMode Shown(string result) => (BattleResultDataPvpMode)BattleResultCalc_Pvp.CalcResult((Dictionary<string, object>)Json.Deserialize(result), 1);

            var win = Result("PHOTON_VER_1V1", 2, "None", 1, 0, (1, 2));
            var shown = Shown(win);
            int gold = Gold();
            Assert.True(Post("CalcPhotonBattleResult", win, 1L, "sign").Success);
            Assert.Equal((gold + shown.GetRewardCnt("gold"), shown.Medal), (Gold(), ProfileMgr.MedalProfile.GetCurrentSeasonMedal()));
            Assert.Equal((150, 20), (shown.GetRewardCnt("gold"), shown.Medal));

            var loss = Result("PHOTON_VER_1V1", 2, "None", 0, 1);
            Assert.Equal(-2, Shown(loss).Medal);
            Assert.True(Post("CalcPhotonBattleResult", loss, 2L, "sign").Success);
            Assert.Equal(18, ProfileMgr.MedalProfile.GetCurrentSeasonMedal());

            for (int i = 1; i < CfgDataCollection.GetMiscCfgData().MaxRwdTimesEveryDay; i++) Assert.True(Post("CalcPhotonBattleResult", win, 3L + i, "sign").Success);
            Assert.Equal(CfgDataCollection.GetMiscCfgData().MaxRwdTimesEveryDay, ProfileMgr.BattleRecordProfile.DailyWinPvpCnt);
            gold = Gold();
            Assert.Equal(-1, Shown(Result("PHOTON_VER_1V1", 2, "None", 1, 0, (1, 2))).VicGold);
            Assert.True(Post("CalcPhotonBattleResult", Result("PHOTON_VER_1V1", 2, "None", 1, 0, (1, 2)), 99L, "sign").Success);
            Assert.Equal(gold + 50, Gold());
        }

        // The infinite battle's round today is the camp-flag round of class C (the season of its table), flown in an online
        // room by three camps: each actor and unit carries its camp; once loaded, the flags stand at their bases; a plane
        // that captures a flag scores for its camp, all are told the camp and the flag, which no one can capture again
        // while it revives; the result's camp and player scores rank the camps as the game's result calculation reads them.
        [Fact]
        public void ACampFlagRoomsFlagsAreCapturedOnceEachAndScoreForTheCapturingCamp()
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            new GameObject("TimeManager", typeof(TimeManager));
            var round = CfgDataCollection.GetInfiniteBattleCfgData().CheckActiveSeason()?.CheckActiveItem();
            Assert.Equal((GameMode.PHOTON_INFINITE_BATTLE_CAMPFLAG, PlaneCategory.C, 1), (round?.GetGameMode(), round?.BattlePlaneCategory, round?.MinSelectPlaneCnt));

            string Camp(string actor, int camp) => actor.Insert(1, $"\"campId\":{camp},");
            var got = JoinRoom("{\"terrain\":\"HY\",\"gameMode\":201,\"actors\":[" + Camp(Actor("Blue", false, Me, "Pilot"), 1) + "," + Camp(Actor("Blue", true, "robot_1", "AI 1"), 2) + ","
                + Camp(Actor("Blue", true, "robot_2", "AI 2"), 3) + "]}", out var leave);
            try
            {
                var actors = (Dictionary<byte, object>[])((Dictionary<byte, object>)Next(got, PlaneEventCode.StartLoadBattlefield))[0];
                Assert.Equal(new[] { 1, 2, 3 }, actors.Select(a => a.Get<int>(77)));
                PhotonClient.RaiseEvent(PlaneEventCode.BattleSceneLoaded);
                var units = (Dictionary<byte, object>[])Next(got, PlaneEventCode.UnitsJoinBattlefield);
                var flags = (object[])Next(got, PlaneEventCode.UpdateBattleFlagBase);
                Assert.All((BattleFlag[])flags[0], f => Assert.Equal(BattleFlagStatus.AtTheBase, f.flagStatus));
                Assert.Equal(3, ((BattleFlagBase[])flags[1]).Length);
                byte me = units[0].Get<byte>(186), robot = units[1].Get<byte>(186), other = units[2].Get<byte>(186);

                PhotonClient.RaiseEvent(PlaneEventCode.CaptureFlag, new Dictionary<byte, object> { [186] = robot, [107] = 0 });
                Assert.Equal(2, (int)Next(got, PlaneEventCode.CaptureFlag));
                Assert.Equal(BattleFlagStatus.ReviveIng, ((BattleFlag[])Next(got, PlaneEventCode.UpdateBattleFlag))[0].flagStatus);
                PhotonClient.RaiseEvent(PlaneEventCode.CaptureFlag, new Dictionary<byte, object> { [186] = other, [107] = 0 });
                for (int i = 0; i < 10; i++) EngineLoop.Step();
                Assert.DoesNotContain(got, e => e.Code == PlaneEventCode.CaptureFlag);

                ShootDown(robot, me, units[1].Get<float>(103));
                ShootDown(other, me, units[2].Get<float>(103));
                var status = (Dictionary<string, object>)Json.Deserialize((string)((object[])Next(got, PlaneEventCode.GameOverAndPostResult))[0]);
                var battle = (Dictionary<string, object>)status["Battle"];
                Assert.Equal(1, ((Dictionary<string, object>)battle["CaptureFlagCntDict"]).Get(robot.ToString(), 0));
                var camps = ((List<object>)battle["CampScoreList"]).Cast<Dictionary<string, object>>().ToList();
                Assert.Equal(camps.OrderByDescending(c => c.Get("Score", 0)).Select(c => c.Get("Owner", 0)), camps.Select(c => c.Get("Owner", 0)));
                Assert.Equal(CfgDataCollection.GetInfiniteBattleCampFlagCfgData().CaptureFlagScore, camps.Single(c => c.Get("Owner", 0) == 2).Get("Score", 0));
                var result = BattleResultCalc_InfiniteBattle.CalcResult((string)status["GameMode"], status, me);
                Assert.Equal((2 * CfgDataCollection.GetInfiniteBattleCampFlagCfgData().KillGold, camps.FindIndex(c => c.Get("Owner", 0) == 1) + 1), (result.KillGold, result.CampRank));
            }
            finally { leave(); }
        }

        // The paid activities on the map (v6, v7): the limited-time activity's score challenge and the common pay activity's
        // class challenge are joined for free the first time and at the ticket's price after; a room's result counts a win
        // or a loss in the activity the player joined (the score challenge by the room's mode, the class challenge by the
        // player's act mode), as the activity's page reads them.
        [Fact]
        public void PaidActivitiesAreJoinedFreeFirstAndCountTheirRoomsWinsAndLosses()
        {
            using var server = SignIn();
            void Wait(Func<bool> done) { for (int i = 0; i < 200 && !done(); i++) { EngineLoop.Step(); System.Threading.Thread.Sleep(5); } }
            LimitedTimeActivityRecordItem Challenge() => ProfileMgr.LimitedTimeActivityProfile.GetRecord(GameMode.CLG_SC);   // the profile's records are made anew at each load
            CommonPayActivityRecordItem ClassChallenge() => ProfileMgr.CommonPayActivityProfile.GetActModeRecord(ActMode.C_2v2);
            Assert.Equal(0, Challenge().GetJoinPrice().CostValue);
            Challenge().JoinActivity();
            Wait(() => Challenge().IsJoined());
            Assert.True(Challenge().IsJoined());
            Assert.Equal(("gold", 100), (Challenge().GetJoinPrice().CostType, Challenge().GetJoinPrice().CostValue));
            Assert.True(Post("CalcPhotonBattleResult", Result("CLG_SC", 2, "None", 1, 0, (1, 2)), 1L, "sign").Success);
            Assert.Equal((1, 0), (Challenge().SuccessCnt, Challenge().FailCnt));

            Assert.Equal(PlaneCategory.C, VelviVo.PopPage_CPA.GetTargetPlaneCategory(ActMode.C_2v2));
            Assert.True(Post("MapLogic:JoinCommonPayActivity", ActMode.C_2v2.ToString()).Success);
            Assert.True(ClassChallenge().IsJoined());
            Assert.True(Post("CalcPhotonBattleResult", Result("PHOTON_VER_2V2", 2, "C_2v2", 0, 1), 2L, "sign").Success);
            Assert.Equal((0, 1), (ClassChallenge().SuccessCnt, ClassChallenge().FailCnt));
            Assert.False(Post("MapLogic:JoinLTAct", "CLG_BB").Success);
        }

        // The Champions League's stake: the tables' season is now in its group stage, whose rounds take stakes; a stake of
        // gold on a player of a league round is taken from the player's gold and kept at the server, and comes back as the
        // profile's stake on that round, counted on the player staked on; a second stake on the same round is refused by
        // the game before it is sent.
        [Fact]
        public void ALeagueStakeTakesItsGoldOnceARound()
        {
            using var server = SignIn();
            Assert.True(CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason()?.IsInGroupCompetition());
            const int battle = 824030;
            int gold = ProfileMgr.GetResAmount("gold");
            ProfileMgr.ChampionsLeagueProfile.StakeGroup(battle, 1, ChampionsLeagueStakeType.Gold, 100);
            for (int i = 0; i < 200 && ProfileMgr.ChampionsLeagueProfile.GetChampionsLeagueStake(battle, ChampionsLeagueStakeType.Gold, 1) == null; i++) { EngineLoop.Step(); System.Threading.Thread.Sleep(5); }
            var stake = ProfileMgr.ChampionsLeagueProfile.GetChampionsLeagueStake(battle, ChampionsLeagueStakeType.Gold, 1);
            Assert.Equal((1, 100, Dravinix.Realtime.ChampionsLeague_GroupType.GroupCompetition_A, 82403), (stake.StakePlayerId, stake.StakeGold, stake.GroupType, stake.Stage));
            Assert.Equal((gold - 100, 1), (ProfileMgr.GetResAmount("gold"), ProfileMgr.ChampionsLeagueProfile.GetChampionsLeagueStakeCnt(battle, 1)));
            ProfileMgr.ChampionsLeagueProfile.StakeGroup(battle, 2, ChampionsLeagueStakeType.Gold, 100);
            for (int i = 0; i < 20; i++) { EngineLoop.Step(); System.Threading.Thread.Sleep(5); }
            Assert.Equal(gold - 100, ProfileMgr.GetResAmount("gold"));
        }

        // The stake page's record tab, for a stake on a round whose match the client has not loaded (no league group of
        // its battle id is known): the stake is listed with the player staked on and no opponent.
        [Fact]
        public void TheStakeRecordListsAStakeWhoseMatchIsNotLoaded()
        {
            using var server = SignIn();
            const int battle = 824030;
            ProfileMgr.ChampionsLeagueProfile.StakeGroup(battle, 1, ChampionsLeagueStakeType.Gold, 100);
            for (int i = 0; i < 200 && ProfileMgr.ChampionsLeagueProfile.GetChampionsLeagueStake(battle, ChampionsLeagueStakeType.Gold, 1) == null; i++) { EngineLoop.Step(); System.Threading.Thread.Sleep(5); }
            new GameObject("RealtimeMgr", typeof(Dravinix.Realtime.CLGroupMgr));   // the league's groups, none loaded
            var uiParent = new GameObject("UIParent", typeof(RectTransform), typeof(Canvas)).transform;
            new GameObject("PopParent", typeof(RectTransform)).transform.SetParent(uiParent, false);
            var page = (VelviVo.PopPage_ChampionsStake)VelviVo.PageMgr.ShowPopPage("PopPage_ChampionsStake", PageParam.Hash("cfgItem", CfgDataCollection.GetChampionsLeagueCfgData().CheckActiveSeason()));
            page.OnTapBtn(new object[] { 2 });
            EngineLoop.Step();
            var record = (VelviVo.PopPage_ChampionsStakeRecord)VelviVo.PageMgr.GetExistedPage("PopPage_ChampionsStakeRecord");
            var row = Assert.Single(record.StakeList.Items);
            Assert.Equal((1, 0, 100), (row.AttackerId, row.DefenderId, row.StakeGold));
        }

        // The map's airbase (v9): once the stand-in answers the building's refresh (AirbaseLogic:RefreshAllFacilities), the
        // airbase scene as the host builds it sets the season cup on its site (the slot table's) and shows the player's
        // AirbasePage with the player's alias and season score.
        [Fact]
        public void TheAirbaseBuildingEntersThePlayersAirbasePage()
        {
            using var server = SignIn();
            Assert.True(JobWait.Wait(ProfileMgr.AirbaseProfile.RequestRefreshAllFacilities(true)).Success);
            ProfileMgr.LocalUserProfile.ImportLocalUserData();   // as Level1 does
            new GameObject("AudioManager", typeof(AudioSource), typeof(BGMController));   // the start's music player, started
            EngineLoop.Step();
            var host = typeof(Host.Program);
            host.GetMethod("RegisterAirbasePrefabs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
            host.GetMethod("BuildLevel2Airbase", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { default(UnityEngine.SceneManagement.Scene) });
            for (int i = 0; i < 100 && VelviVo.PageMgr.GetExistedPage("AirbasePage") == null; i++) EngineLoop.Step();
            JobWait.Settle();   // the requests the airbase scene and page sent have their answers
            var page = (VelviVo.AirbasePage)VelviVo.PageMgr.GetExistedPage("AirbasePage");
            Assert.Equal(("Pilot" + ClientData.PlayerId, "0"), (page.UserAlias, page.SeasonScore));   // the stand-in names a new player so
            Assert.NotNull(MonoSingleton<AirbaseFacilitySiteMgr>.Inst.FindSite((int)AirbaseFacilityType.Cup).GetComponentInChildren<AirbaseCupFacility>());
        }

        // The airbase season (the season table's open season) puts the game's airbase robot (config_airBaseAIPlayer) on the
        // map's airbase cloud (k1); viewing it marks it viewed at the server, and a place holding no enemy airbase is refused.
        [Fact]
        public void TheAirbaseSeasonPutsTheGamesAirbaseRobotOnTheMapsAirbaseCloud()
        {
            using var server = SignIn();
            Assert.True(Post("AirbaseLogic:RefreshAllFacilities", true).Success);   // the airbase building's refresh, unthrottled
            Assert.Equal(1, ProfileMgr.AirbaseSeasonProfile.ServerSeasonId);
            Assert.True(ProfileMgr.AirbaseSeasonProfile.CanAttackOther());
            var enemy = (MapBuilding_AirbaseEnemy)ProfileMgr.MapBuildingProfile.GetMapBuilding("k1");
            Assert.Equal((true, 1, "AI 1", false), (enemy.IsAI, enemy.PlayerId, enemy.UserAlias, enemy.HasView));
            Assert.True(JobWait.Wait(ProfileMgr.MapBuildingProfile.ScoutEnemyAirbase("k1")).Success);
            Assert.True(((MapBuilding_AirbaseEnemy)ProfileMgr.MapBuildingProfile.GetMapBuilding("k1")).HasView);
            Assert.False(Post("MapLogic:ViewAirbaseEnemy", "p1").Success);
        }

        // The map's airbase attack (v9): the airbase's carrier (its BuffVal in the facility table) limits the attack to one
        // class-C plane; the server keeps the plane configured and answers the attack on the enemy's place with the room of
        // its airbase, whose centre joins the battlefield as an airbase facility; the centre's fall wins the attack, and the
        // won result frees the enemy's place on the map; a place holding no enemy airbase is refused.
        [Fact]
        public void AnAirbaseAttackIsWonWhenTheEnemysCentreFalls()
        {
            using var server = SignIn();
            Assert.True(Post("AirbaseLogic:RefreshAllFacilities", true).Success);
            Assert.Equal((PlaneCategory.C, 1), (ProfileMgr.AirbaseProfile.MaxAttackPlaneCategory, ProfileMgr.AirbaseProfile.MaxAttackPlaneCount));
            ProfileMgr.AirbaseProfile.ChangeAttackPlane(new List<string> { "C01" });
            Assert.True(JobWait.Wait(ProfileMgr.AirbaseProfile.ConfigAttackPlane()).Success);
            var ext = new Dictionary<string, object> { ["47"] = (int)GameMode.Airbase };
            var client = new Dictionary<int, object> { [217] = Me, [189] = "C1", [190] = "M1" };
            Assert.False(Post("AirbaseLogic:Attack", "p1", ProfileMgr.AirbaseProfile.AttackPlanes, ext, client).Success);
            var attack = Post("AirbaseLogic:Attack", "k1", ProfileMgr.AirbaseProfile.AttackPlanes, ext, client);
            var got = JoinRoom((string)DataUtil.TryGetDictionary(attack, "AttackInfo")["roomData"], out var leave);
            try
            {
                Assert.Equal(GameMode.Airbase, ((Dictionary<byte, object>)((Dictionary<byte, object>)Next(got, PlaneEventCode.StartLoadBattlefield))[1]).Get<GameMode>(47));
                PhotonClient.RaiseEvent(PlaneEventCode.BattleSceneLoaded);
                var units = (Dictionary<byte, object>[])Next(got, PlaneEventCode.UnitsJoinBattlefield);
                var me = units.Single(u => u.Get<PhotonUnitType>(193) == PhotonUnitType.Player);
                var centre = units.Single(u => u.Get<PhotonUnitType>(193) == PhotonUnitType.AirBaseFacility);
                Assert.Equal((AirbaseFacilityType.Center, 1000f), (AirbaseFacilityTypeUtils.GetFacilityType(centre.Get<int>(112)), ((UnitProperty)centre[122]).TotalHP));
                ShootDown(centre.Get<byte>(186), me.Get<byte>(186), centre.Get<float>(103));
                var status = (string)((object[])Next(got, PlaneEventCode.GameOverAndPostResult))[0];
                var battle = (Dictionary<string, object>)((Dictionary<string, object>)Json.Deserialize(status))["Battle"];
                Assert.Equal((1L, 1L), ((long)battle["Win"], (long)battle["centerLevel"]));
                Assert.True(Post("CalcPhotonBattleResult", status, 1L, "sign").Success);
                Assert.True(((MapBuilding_AirbaseEnemy)ProfileMgr.MapBuildingProfile.GetMapBuilding("k1")).IsEmpty);
            }
            finally { leave(); }
        }

        // Another airbase's facility panel (OtherFacilityMenu): the reinforce row belongs to the tactical command centre,
        // which gives the reinforce buff, and not to the centre, whose buff is the shield.
        [Fact]
        public void AnotherAirbasesReinforceRowIsTheTacticalCentresNotTheCentres()
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            Loader.Init();
            var centre = ViewOtherAirbaseUtils.GetFacilityDisplayData(AirbaseFacilityTypeUtils.GetFacilityId(AirbaseFacilityType.Center), 1, null, null);
            var tactical = ViewOtherAirbaseUtils.GetFacilityDisplayData(AirbaseFacilityTypeUtils.GetFacilityId(AirbaseFacilityType.战术指挥中心), 1, null, null);
            Assert.Equal(new[] { FacilityDisplayAttr.Hp }, centre.Select(d => d.displayAttr));
            Assert.Equal(new[] { FacilityDisplayAttr.Hp, FacilityDisplayAttr.ReinforceBuff }, tactical.Select(d => d.displayAttr));
        }

        // The airbase's resource tip (the produce speed): oil is produced at its facility's speed raised by oil's own
        // production buff, as the facility's stored output counts it, and not by steel's.
        [Fact]
        public void OilsProduceSpeedTakesOilsOwnProductionBuff()
        {
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            Loader.Init();
            ProfileMgr.Unload<AirbaseProfile>();
            var well = new AirbaseFacilityData(10101, new Dictionary<string, object> { ["lev"] = 1 });
            typeof(AirbaseFacilityData).GetProperty("Config").SetValue(well, new AirbaseFacilityConfig(10101, 1, new Dictionary<string, object> { ["ProduceResId"] = "SY", ["ProduceSpeed"] = 100 }));
            ProfileMgr.AirbaseProfile.Facility[10101] = well;
            ProfileMgr.AirbaseProfile.Buff[(int)AirbaseFacilityAttrType.ProduceBuffSY] = 0.5f;
            Assert.Equal(150f, ProfileMgr.AirbaseProfile.GetProduceSpeed("SY"));
            ProfileMgr.Unload<AirbaseProfile>();
        }
    }
}
