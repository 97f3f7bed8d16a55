using System;
using System.Collections.Generic;
using System.Linq;
using Dravinix;
using Dravinix.Base;
using Dravinix.Base.EF5;
using Dravinix.BattleResultCalc;
using Dravinix.GameFramework;
using ExitGames.Client.Photon;
using Photon;
using Photon.Pun;
using Newtonsoft.Json.Linq;
using UnityEngine;
using VelviVo;
using Xunit;

namespace Game.Tests
{
    // The leaderboards, the profile, the pilot academy and the world war: the profiles' requests (LeaderboardLogic,
    // ProfileLogic, PilotAcademyLogic, TerritoryLogic) against the game-server stand-in, each answer imported into the
    // profiles as Level1 sets the RPC client up, with the config tables under data/config.
    public class WorldJobTests
    {
        const int Port = 27260;
        readonly List<string> tips = new List<string>();

        System.IDisposable NewPlayer() => GameSignIn.NewPlayer(Port, "world", tips.Add);

        static JsonRPCResult Call(string method, params object[] args) => JobWait.Wait(Client.BlockedRequest(method, args));
        static long Profile(string key) => (long)Call("UpdateUserProfile")[key];
        static List<object> Rows(JsonRPCResult result, string key) => (List<object>)result[key];
        // A value of the game's (internal) player profile, as the pages read it.
        static object Player(string property)
        {
            var type = typeof(ProfileMgr).Assembly.GetType("Dravinix.UserProfile");
            return type.GetProperty(property).GetValue(type.BaseType.GetProperty("Inst").GetValue(null));
        }

        [Fact]
        public void TopPlayersAndTeamsAreTheServersPlayersAndTheirTeamsOnTheirBoards()
        {
            using var server = NewPlayer();
            var top = Rows(Call("LeaderboardLogic:GetTopPlayersLeaderboard"), "TopPlayers").Select(r => new Leaderboard((List<object>)r)).ToList();
            var me = Assert.Single(top);
            Assert.Equal(Profile("id"), me.PlayerId);
            Assert.StartsWith("Pilot", me.UserAlias);
            Assert.Equal(0, CfgDataCollection.GetRankEtcCfgData().GetRank(me.Medal));   // no medal yet: no tier of the ladder
            Assert.Equal(2, CfgDataCollection.GetRankEtcCfgData().GetRank(150));

            Assert.Empty(Rows(Call("LeaderboardLogic:GetTopTeamsLeaderboard", 1), "TopTeams"));
            Assert.True(Call("TeamLogic:CreateTeam", "Eagles", "11", 0, 0, "").Success);
            var newcomers = Rows(Call("LeaderboardLogic:GetTopTeamsLeaderboard", 1), "TopTeams").Select(r => new TeamLeaderboard((List<object>)r));
            Assert.Contains(("Eagles", 1), newcomers.Select(t => (t.TeamName, t.TeamMemberCount)));
            Assert.Empty(Rows(Call("LeaderboardLogic:GetTopTeamsLeaderboard", 0), "TopTeams"));   // the elite board: teams older than 180 days
        }

        [Fact]
        public void AliasAndAvatarChangesAreKeptAndAnEmptyAliasOrUnknownAvatarIsRefused()
        {
            using var server = NewPlayer();
            Assert.True(ProfileMgr.UserAliasProfile.CanUserAliasChange);
            Assert.True(Call("ProfileLogic:ChangeAlias", "Ace").Success);
            Assert.Equal("Ace", ClientData.UserAlias);
            Assert.False(ProfileMgr.UserAliasProfile.CanUserAliasChange);   // the free change is used
            Assert.False(Call("ProfileLogic:ChangeAlias", "  ").Success);
            Assert.Equal("Ace", ClientData.UserAlias);

            Assert.True(ProfileMgr.AvatarProfile.IsOwn("8"));
            Assert.True(Call("ProfileLogic:ChangeAvatar", "8").Success);
            Assert.Equal("8", Player("UserAvatar"));
            Assert.False(Call("ProfileLogic:ChangeAvatar", "99").Success);
            Assert.Equal("8", Player("UserAvatar"));
        }

        // The profile's champions tab: the league's rewards come with the player's data, one a season ("S" and its
        // number); the wall lists them by season, and with no wall chosen the latest three are the ones shown.
        [Fact]
        public void ChampionsHonoursAreListedBySeasonAndTheLatestThreeAreShown()
        {
            using var server = NewPlayer();
            const string rewards = "{\"rwd\":{\"S10\":\"JB-1\",\"S2\":\"JB-2\",\"S12\":\"JB-3\",\"S9\":\"JB-1\"}}";
            ProfileMgr.ImportGameData(new JsonRPCResult(new Dictionary<string, object> { { "ChampionsLeaguehRwd", rewards } }));
            var tab = new GameObject("Person_ChampionsLeague").AddComponent<Person_ChampionsLeague>();
            tab.OnBringIn();
            var honours = tab.ChampionsHonourList.Items.Where(h => !h.Empty).ToList();
            Assert.Equal(new[] { "S2", "S9", "S10", "S12" }, honours.Select(h => h.SeasonTitle));
            Assert.Equal(new[] { "S9", "S10", "S12" }, honours.Where(h => h.Selected).Select(h => h.SeasonTitle));
            tab.OnDismiss(false);
        }

        [Fact]
        public void AcademyTaskIsReceivedOnceAndItsMedalOpensTheFirstSumBox()
        {
            using var server = NewPlayer();
            var academy = ProfileMgr.PilotAcademyProfile;
            var cfg = CfgDataCollection.GetPilotAcademyCfgData();
            Assert.True(academy.PilotAcademyEnable);
            Assert.False(academy.IsOutOfDate());
            // The page's four tabs: the day's checkpoints and tasks, its exchange and its daily bonus.
            Assert.Equal(PilotAcademyType.Consumption, PilotAcademyType.Exchange);
            Assert.Equal(cfg.GetPilotAcademyInfos((int)PilotAcademyType.Benefits, 1), cfg.GetPilotAcademyInfos((int)PilotAcademyType.OtherBonus, 1));
            Assert.Equal(1, academy.GetTaskProgress((int)PilotAcademyType.Checkpoint, 1001));   // the player's level
            Assert.Equal(RewardTaskState.Unfinish, academy.GetSumRwdTaskState(1));
            var gold = Profile("Gold");

            Assert.True(Call("PilotAcademyLogic:ReceiveCheckpoint", 1001).Success);
            Assert.True(academy.IsReceived((int)PilotAcademyType.Checkpoint, 1001));
            Assert.Equal(gold + 100, Profile("Gold"));
            Assert.Equal(RewardTaskState.ReceivAble, academy.GetSumRwdTaskState(1));
            Assert.Equal(RewardTaskState.Unfinish, academy.GetSumRwdTaskState(2));
            Assert.False(Call("PilotAcademyLogic:ReceiveCheckpoint", 1001).Success);   // received already
            Assert.False(Call("PilotAcademyLogic:ReceiveSumTask", 2).Success);   // three medals needed

            Assert.True(JobWait.Wait(academy.ReceiveSumReward(1)).Success);
            Assert.Equal(RewardTaskState.Received, academy.GetSumRwdTaskState(1));
            Assert.Equal(gold + 300, Profile("Gold"));
        }

        [Fact]
        public void WarIsDeclaredByATeamsCommanderForTheFeeAndLoggedForTheWarLogPage()
        {
            using var server = NewPlayer();
            int Refusal(JsonRPCResult r) => r.TryGetValue("#Error", out var e) ? System.Convert.ToInt32(e) : 0;
            Assert.Equal((int)TerritoryInfoPage.DeclareStatus.CfgError, Refusal(Call("TerritoryLogic:BidTerritory", 1101, 50)));   // no team

            Assert.True(Call("TeamLogic:CreateTeam", "Eagles", "11", 0, 0, "").Success);
            // The territories' rows, as the realtime stand-in's GetTerritoryData hands them to TerritoryDataMgr.
            ProfileMgr.TerritoryProfile.LoadTerritoryData((List<object>)Dravinix.MiniJSON.Json.Deserialize(GameServerStandIn.GameServer.TerritoryData().Rows.ToJsonString()));
            Assert.Equal(TeamTitleEnum.Commander, ProfileMgr.TeamProfile.Myself.TeamTitle);   // the team's maker, as the server's title 3
            Assert.Equal(TerritoryInfoPage.DeclareStatus.Success, TerritoryInfoPage.GetDeclareStatue(2101));
            Assert.Equal(TerritoryInfoPage.DeclareStatus.OnlyDeclareLev1, TerritoryInfoPage.GetDeclareStatue(1102));
            Assert.Equal((int)TerritoryInfoPage.DeclareStatus.HigherPrice, Refusal(Call("TerritoryLogic:BidTerritory", 1101, 40)));   // under the base price
            Assert.Equal((int)TerritoryInfoPage.DeclareStatus.OutLimitPrice, Refusal(Call("TerritoryLogic:BidTerritory", 1101, 600)));
            var diamonds = Profile("Diamond");

            Assert.Equal(0, Refusal(Call("TerritoryLogic:BidTerritory", 1101, 50)));
            var record = ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(1101);
            Assert.Equal((ProfileMgr.TeamProfile.TeamId, 50, TerritoryBtState.Arranged), (record.GetCurrentBidder(ProfileMgr.TerritoryProfile.GetThisWeekBidSeq()), record.bidPrice, record.btState));
            Assert.Equal(diamonds - 50, Profile("Diamond"));   // no war money: the fee in diamonds, one a unit
            Assert.Equal(TerritoryInfoPage.DeclareStatus.NotRepeatDeclare, TerritoryInfoPage.GetDeclareStatue(1101));
            Assert.Equal((int)TerritoryInfoPage.DeclareStatus.NotRepeatDeclare, Refusal(Call("TerritoryLogic:BidTerritory", 1101, 60)));
            Assert.Equal(ProfileMgr.TeamProfile.TeamId, (int)GameServerStandIn.GameServer.TerritoryData().Rows.Single(r => (int)r[0] == 1101)[4]);   // as the realtime stand-in hands it out

            // The war log page: the declaration, synced into part 020's SQLite table (the mail handler Level2 holds makes
            // its tables), listed on both tabs (all, the team's).
            ClientData.HostNameMD5 = System.Guid.NewGuid().ToString("N");
            var go = new GameObject("MailHandler");
            var mail = go.AddComponent<MailHandler>();
            mail.SysMailHandler = go.AddComponent<SysMailHandler>();
            mail.TeamMailHandler = go.AddComponent<TeamMailHandler>();
            mail.TeamLogHandler = go.AddComponent<TeamLogHandler>();
            mail.WarLogHandler = go.AddComponent<WarLogHandler>();
            mail.BattleReportHandler = go.AddComponent<BattleReportHandler>();
            mail.LocalSyncInterval = float.MaxValue;
            mail.Init(playerId => 0);
            mail.BattleReportHandler.CreateTableIfNotExist();   // what Level2's SyncBattleReport does before the war log's first sync
            var logs = mail.WarLogHandler;
            logs.SyncLog();
            for (int i = 0; i < 100 && (logs.Logs.Count == 0); i++) { EngineLoop.Step(); System.Threading.Thread.Sleep(10); }
            Assert.Equal("{\"FST_DEC\":[\"Eagles\",1101,\"\",%]}".Replace("%", ProfileMgr.TeamProfile.TeamId.ToString()), Assert.Single(logs.Logs).Content);
            var page = new GameObject("PopPage_WarLog", typeof(UIBinding.RootModelView)).AddComponent<PopPage_WarLog>();
            foreach (var tab in new[] { 0, 1 })
            {
                page.ClickTabBtn(new object[] { tab });
                var log = Assert.Single(Assert.Single(page.ItemList.Items).SubList.Items).Log;
                Assert.Equal(LanguageManager.GetValue("ResultList_Declare", "<b>Eagles</b>", UIDataUtils.FormatRegionLightClr(1101, true), "<b></b>"), log);
            }
        }

        [Fact]
        public void TerritoryBattleIsRefusedToANewMemberAndLostForItsSpectatorWithNoAttackerJoined()
        {
            using var server = NewPlayer();
            Assert.True(Call("TeamLogic:CreateTeam", "Eagles", "11", 0, 0, "").Success);
            Assert.True(Call("TerritoryLogic:BidTerritory", 1101, 50).Success);
            var record = ProfileMgr.TerritoryProfile.GetTerritoryRegionRecord(1101);
            Assert.InRange(record.bTime - TimeManager.Inst.ServerTimestamp, 50, 61);   // the battle a minute on
            Assert.Equal(new List<int> { 1101 }, ProfileMgr.TerritoryProfile.AllBattleInSeq(ProfileMgr.TeamProfile.TeamId, ProfileMgr.TerritoryProfile.GetThisWeekBidSeq()));
            // A new player's member of under ten hours may not fight yet: the join is refused with the game's tip (the tip
            // prefab and its parent as the garage scene and the host hold them).
            typeof(Host.Program).GetMethod("RegisterTipsPrefab", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
            new GameObject("TipsParent", typeof(RectTransform));
            Assert.False(TBUtils.CheckJoinRule());
            Assert.Equal(LanguageManager.GetValue("JoinEmpireWarFailedTip1"), GameObject.Find("TipsParent").GetComponentInChildren<TextTipData>().text.text);

            // At the battle's time no attacker is in its group: the guard keeps the territory, and the war log says so.
            GameServerStandIn.GameServer.TerritoryBattleOver(1101, ProfileMgr.TeamProfile.TeamId, "Eagles");
            ProfileMgr.TerritoryProfile.LoadTerritoryData((List<object>)Dravinix.MiniJSON.Json.Deserialize(GameServerStandIn.GameServer.TerritoryData().Rows.ToJsonString()));
            Assert.Equal((0, TerritoryBtState.Completed), (record.owner, record.btState));
            var logs = (List<object>)Call("TerritoryLogic:SyncWarLog", 1, 0)["WarLogs"];
            var content = (string)((Dictionary<string, object>)Assert.Single(logs))["Content"];
            Assert.Equal($"{{\"ATK\":[{record.btSeq},\"Eagles\",\"\",1101,0,1,{ProfileMgr.TeamProfile.TeamId}]}}", content);
            // Its spectator (the attacking side, red) gets the battle's data: the game's result calculation reads it as the
            // territory's battle, lost, and only watched.
            new GameObject("RealtimeMgr").AddComponent<Dravinix.Realtime.RealtimeMgr>();
            ClientData.ClientId = "local_world_1";
            var quick = "{\"GameMode\":\"Territory\",\"idMap\":{\"1\":\"local_world_1\"},\"Players\":{\"1\":{\"c\":1,\"_pt\":1}},\"Events\":[],"
                + "\"Battle\":{\"Territory\":1101,\"Win\":2,\"Red\":0,\"Blue\":0,\"owner\":0,\"bidder\":" + ProfileMgr.TeamProfile.TeamId + "}}";
            var result = (Dravinix.BattleResultCalc.BattleResultDataTerritory)BattleResultCalcSimulator.CalcResult(quick, out var watched);
            Assert.Equal((GameResult.Lose, 1101, 1L), (result.GameResult, result.TerritoryId, System.Convert.ToInt64(watched["_pt"])));
        }

        // A fought territory battle: the room the realtime stand-in's StartGame hands a member who may fight (the team's red
        // side against the territory table's guard robot, blue) loads in the game's territory mode with the territory's id,
        // which the game's room manager keeps; the player's hit that downs the guard ends it, and the game's territory result
        // reads the attackers' win with the kill and the territory level's attacker rewards.
        [Fact]
        public void ATerritoryRoomCarriesItsTerritoryAndDowningTheGuardIsTheAttackersWin()
        {
            const string me = "local_world_10001";
            EngineLoop.Reset();
            Assert.True(ResourcePackageUtils.InitDefaultPackage().GetAwaiter().GetResult());
            Loader.Init();
            new GameObject("TimeManager", typeof(TimeManager));
            CustomTypes.Register();
            ClientData.ClientId = me;
            new GameObject("RealtimeMgr").AddComponent<Dravinix.Realtime.RealtimeMgr>();
            HashCodeMgr.Reset();   // as Level1 does
            var got = new List<EventData>();
            Action<EventData> receive = got.Add;
            PhotonNetwork.NetworkingClient.EventReceived += receive;
            if (!MonoSingletonAC<PhotonClientHandler>.Exist()) new GameObject("PhotonClientHandler", typeof(PhotonClientHandler));
            try
            {
                var joined = PhotonHelper.JoinOrCreateRoom("127.0.0.1", Guid.NewGuid().ToString(), "{\"terrain\":\"HY\",\"gameMode\":51,\"actMode\":0,\"territoryId\":1101,\"actors\":["
                    + "{\"camp\":\"Red\",\"virtual\":false,\"props\":{\"217\":\"" + me + "\",\"52\":10001,\"7\":\"Pilot\",\"69\":1002,\"189\":\"C1\",\"190\":\"M1\",\"66\":0,\"191\":1,\"149\":\"C01\",\"161\":1}},"
                    + "{\"camp\":\"Blue\",\"virtual\":true,\"props\":{\"217\":\"guard_1\",\"52\":0,\"7\":\"Guard 1\",\"149\":\"C01\",\"191\":1,\"69\":0}}]}", false);
                for (int i = 0; i < 60 && !joined.IsCompleted; i++) EngineLoop.Step();
                Assert.True(joined.IsCompleted && joined.Result);
                object Next(byte code)
                {
                    for (int i = 0; i < 60 && !got.Exists(e => e.Code == code); i++) EngineLoop.Step();
                    var ev = got.First(e => e.Code == code);
                    got.Remove(ev);
                    return ev[ev.CustomDataKey];
                }

                var load = (Dictionary<byte, object>)Next(PlaneEventCode.StartLoadBattlefield);
                Assert.Equal(GameMode.Territory, ((Dictionary<byte, object>)load[1]).Get<GameMode>(47));
                MonoSingletonAC<GameRoomMgr>.Inst.StartLoadBattlefield(load).MoveNext();   // as the Photon plugin starts it
                Assert.Equal((GameMode.Territory, 1101, Camp.Red), (MonoSingletonAC<GameRoomMgr>.Inst.GameMode, MonoSingletonAC<GameRoomMgr>.Inst.TerritoryId, MonoSingletonAC<GameRoomMgr>.Inst.MyCamp));

                PhotonClient.RaiseEvent(PlaneEventCode.BattleSceneLoaded);
                var units = (Dictionary<byte, object>[])Next(PlaneEventCode.UnitsJoinBattlefield);
                var mine = units.Single(u => ((Dictionary<byte, object>)u[0]).Get<string>(217) == me);
                var guard = units.Single(u => u != mine);
                PhotonClient.RaiseEvent(PlaneEventCode.ApplyDamage, new MissileDamageData { HashCode = guard.Get<byte>(186), AttackerHashCode = mine.Get<byte>(186), Damage = guard.Get<float>(103), FireId = 1 });
                var status = (Dictionary<string, object>)Dravinix.MiniJSON.Json.Deserialize((string)((object[])Next(PlaneEventCode.GameOverAndPostResult))[0]);
                Assert.Equal("Territory", status["GameMode"]);
                var result = (BattleResultDataTerritory)BattleResultCalc_Territory.CalcResult(status, mine.Get<byte>(186));
                var rwd = CfgDataCollection.GetTerritoryBattleRwdCfgData();
                Assert.Equal((GameResult.Win, 1101, 1, rwd.GetCfgValue(1, "awe")), (result.GameResult, result.TerritoryId, result.KillPlaneCnt, result.Exp));
                Assert.Equal(rwd.GetCfgValue(1, "kg") + rwd.GetCfgValue(1, "awg"), result.Rewards.Single(r => r.CostType == "gold").CostValue);
            }
            finally { PhotonNetwork.NetworkingClient.EventReceived -= receive; PhotonNetwork.Disconnect(); EngineLoop.Run(0.2f); }
        }
    }
}
