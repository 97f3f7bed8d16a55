using System;
using System.Linq;
using Dravinix;
using Dravinix.GameFramework;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Part 020: team mail, team and war logs and battle reports kept in SQLite under the persistent data folder by the
    // handlers the MailHandler prefab carries, as Level2 instantiates and inits it; each sync runs its RPC to the
    // game-server stand-in (the table is made first), then the server's records are stored.
    public class MailLogJobTests
    {
        const int Port = 27184;

        static MailHandler NewMailHandler(int teamId)
        {
            EngineLoop.Reset();
            Identifys.SetUserToken("mail-token", "7");
            new GameObject("TimeManager", typeof(TimeManager));
            ServerConfig.SetServerAddress(JObject.Parse($"{{\"ServerList\":[{{\"id\":\"mail-test\",\"url\":\"http://127.0.0.1:{Port}/index\"}}]}}"));
            GameConfig.ServerId = "mail-test";
            ClientData.PlayerId = 7;
            ClientData.TeamId = teamId;
            ClientData.HostNameMD5 = Guid.NewGuid().ToString("N");
            var go = new GameObject("MailHandler");
            var mail = go.AddComponent<MailHandler>();
            mail.SysMailHandler = go.AddComponent<SysMailHandler>();
            mail.TeamMailHandler = go.AddComponent<TeamMailHandler>();
            mail.TeamLogHandler = go.AddComponent<TeamLogHandler>();
            mail.WarLogHandler = go.AddComponent<WarLogHandler>();
            mail.BattleReportHandler = go.AddComponent<BattleReportHandler>();
            mail.LocalSyncInterval = float.MaxValue;
            return mail;
        }

        static JsonRPCResult Result(string json) => new JsonRPCResult(json);

        [Fact]
        public void TeamMailAndTeamLogAreKeptFromTheJoinTimeNewestFirstAndReadMailIsDeleted()
        {
            using var server = JobWait.StartServer(Port);
            var mail = NewMailHandler(5);
            mail.Init(playerId => 150);
            mail.TeamLogHandler.SyncLog();
            Assert.Equal(0, mail.TeamMailHandler.GetLocalMailId());
            JobWait.Settle();

            string TeamMail(int id, int at) => $"{{\"id\":{id},\"SenderName\":\"s\",\"SenderTitle\":1,\"Title\":\"t{id}\",\"Content\":\"c\",\"CreateAt\":{at},\"ReceiverId\":7,\"SenderId\":9,\"ReadStatus\":0}}";
            mail.TeamMailHandler.UpdateSyncMailResult(Result($"{{\"TeamMails\":[{TeamMail(1, 100)},{TeamMail(2, 200)},{TeamMail(3, 300)}]}}"));
            mail.TeamLogHandler.UpdateSyncLogResult(Result("{\"TeamLogs\":[{\"id\":1,\"Content\":\"old\",\"CreateAt\":100},{\"id\":2,\"Content\":\"a\",\"CreateAt\":200},{\"id\":3,\"Content\":\"b\",\"CreateAt\":300}]}"));
            Assert.Equal(3, mail.TeamMailHandler.GetLocalMailId());

            mail.Init(playerId => 150);
            Assert.Equal(new[] { "t3", "t2" }, mail.TeamMailHandler.Mails.Select(m => m.Title));
            Assert.Equal(new[] { "b", "a" }, mail.TeamLogHandler.Logs.Select(l => l.Content));
            Assert.Equal(2, mail.TeamMailHandler.MailsCnt);

            mail.TeamMailHandler.Read(mail.TeamMailHandler.Mails.Single(m => m.Title == "t2"));
            Assert.Equal(1, mail.TeamMailHandler.MailsCnt);
            mail.TeamMailHandler.DeleteAll();
            mail.Init(playerId => 150);
            Assert.Equal(new[] { "t3" }, mail.TeamMailHandler.Mails.Select(m => m.Title));
        }

        [Fact]
        public void WarLogsAndBattleReportsAreKeptNewestFirstAndCollectedReportsSurviveDeleteAll()
        {
            using var server = JobWait.StartServer(Port);
            var mail = NewMailHandler(0);
            mail.Init(playerId => 0);
            mail.BattleReportHandler.CreateTableIfNotExist();   // what Level2's SyncBattleReport does before its request
            mail.WarLogHandler.SyncLog();
            JobWait.Settle();

            mail.WarLogHandler.UpdateSyncLogResult(Result("{\"WarLogs\":[{\"id\":4,\"Content\":\"x\",\"CreateAt\":100},{\"id\":5,\"Content\":\"y\",\"CreateAt\":200}]}"));
            string Report(int id, int at) => $"{{\"id\":{id},\"GameMode\":1,\"GameResult\":1,\"BattleDetail\":\"\",\"ResultDetail\":\"\",\"CreateAt\":{at},\"PlayerId\":7,\"ReadStatus\":0,\"FriendlyFlag\":0,\"Collect\":0}}";
            mail.BattleReportHandler.UpdateSyncBattleReportResult(Result($"{{\"BattleReports\":[{Report(1, 100)},{Report(2, 300)},{Report(3, 200)}]}}"));

            mail.Init(playerId => 0);
            Assert.Equal(new[] { "y", "x" }, mail.WarLogHandler.Logs.Select(l => l.Content));
            var reports = mail.BattleReportHandler.BattleReports;
            Assert.Equal(new long[] { 2, 3, 1 }, reports.Select(r => r.id));
            Assert.Equal(3, mail.BattleReportHandler.GetLocalReportId());

            // The collect toggle asks the server first; then every report is read, and delete keeps the collected one.
            var collected = false;
            mail.BattleReportHandler.Collect(reports[2], on => collected = on);
            JobWait.Settle();
            Assert.True(collected);
            mail.BattleReportHandler.ReadAll();
            Assert.Equal(0, mail.BattleReportHandler.MailsCnt);
            mail.BattleReportHandler.DeleteAll();
            mail.Init(playerId => 0);
            Assert.Equal(new long[] { 1 }, mail.BattleReportHandler.BattleReports.Select(r => r.id));
            Assert.Equal(1, mail.BattleReportHandler.BattleReports[0].Collect);
        }

        // A battle report's detail as the mail page opens it (the report's result "w" and the viewer's "id" put in): a
        // report that lists no players ("ps") shows its result, the score and two empty rows.
        [Fact]
        public void ABattleReportListingNoPlayersShowsItsDetailWithEmptyRows()
        {
            using var server = GameSignIn.NewPlayer(Port, "mail", tip => { });
            var page = new GameObject("PopPage_BattleDetail").AddComponent<VelviVo.PopPage_BattleDetail>();
            page.Param = PageParam.Hash("data", "{\"w\":1,\"id\":7,\"_s1\":0,\"_s2\":3}", "gameModeId", (int)Dravinix.Base.EF5.GameMode.PHOTON_VER_1V1, "shareVisible", true);
            page.OnBringIn();
            Assert.Equal((true, "3:0", 2), (page.VictoryVisible, page.Score, page.PVPItems.Count));
        }
    }
}
