using System;
using System.Linq;
using Dravinix;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Part 020: system mail sent by the game server is kept in SQLite, listed newest first and marked read.
    public class MailStorageTests
    {
        /// <summary>
        /// Builds one server mail as JSON. Only id, CreateAt and title vary; CreateAt decides the
        /// listing order, and the receiver and status fields are the same for every mail.
        /// </summary>
        static string MailJson(int id, int createAt, string title) =>
            $"{{\"id\":{id},\"Title\":\"{title}\",\"Content\":\"c{id}\",\"CreateAt\":{createAt},\"ReceiverId\":7,\"SenderId\":0,\"Type\":1,\"ReceiveStatus\":0,\"ReadStatus\":0,\"Attachment\":\"\"}}";

        [Fact]
        public void SyncedMailIsStoredListedNewestFirstAndMarkedRead()
        {
            EngineLoop.Reset();
            // A new value in every test, so what a test reads back is not mail stored by an
            // earlier test.
            MailHandler.HostNameMd5 = Guid.NewGuid().ToString("N");
            var handler = new GameObject("SysMailHandler").AddComponent<SysMailHandler>();
            handler.Init();
            Assert.Empty(handler.Mails);
            Assert.Equal("", handler.GetLocalUnStatus());   // what SyncMail sends first; it creates the table

            // Syncing writes to the store. Init is called again after each change so Mails is read
            // back from the store, not from what was just synced.
            handler.UpdateSyncMailResult(new JsonRPCResult($"{{\"SysMails\":[{MailJson(1, 100, "old")},{MailJson(2, 200, "new")}]}}"));
            handler.Init();
            Assert.Equal(new[] { "new", "old" }, handler.Mails.Select(m => m.Title));

            handler.Read(handler.Mails.Single(m => m.Title == "old"));
            handler.Init();
            Assert.Equal((int)SysMail.ReadStatusTypes.JustRead, handler.Mails.Single(m => m.Title == "old").ReadStatus);
            Assert.Equal((int)SysMail.ReadStatusTypes.NotRead, handler.Mails.Single(m => m.Title == "new").ReadStatus);
        }

        [Fact]
        public void MailDeletedByTheServerLeavesTheStore()
        {
            EngineLoop.Reset();
            MailHandler.HostNameMd5 = Guid.NewGuid().ToString("N");
            var handler = new GameObject("SysMailHandler").AddComponent<SysMailHandler>();
            handler.Init();
            // Called only for its effect: it creates the table that the sync below writes into.
            handler.GetLocalUnStatus();
            handler.UpdateSyncMailResult(new JsonRPCResult($"{{\"SysMails\":[{MailJson(5, 100, "gone")}]}}"));
            // A later sync that carries only a delete list; the ids arrive as strings.
            handler.UpdateSyncMailResult(new JsonRPCResult("{\"SysMailStatus\":[],\"SysMailDelete\":[\"5\"],\"SysMails\":[]}"));
            handler.Init();
            Assert.Empty(handler.Mails);
        }

        [Fact]
        public void MailDeletedByTheServerOutsideTheLoadedPageLeavesTheStore()
        {
            EngineLoop.Reset();
            MailHandler.HostNameMd5 = Guid.NewGuid().ToString("N");
            var handler = new GameObject("SysMailHandler").AddComponent<SysMailHandler>();
            handler.Init();
            handler.GetLocalUnStatus();
            // 51 mails with ids 1 to 51, created at 100 to 5100. That is one more than a page of
            // 50.
            var mails = string.Join(",", Enumerable.Range(1, 51).Select(id => MailJson(id, id * 100, "m" + id)));
            handler.UpdateSyncMailResult(new JsonRPCResult($"{{\"SysMails\":[{mails}]}}"));
            handler.Init();   // one page: the 50 newest, without mail 1
            // Mail 1 is only in the store, while mail 51 is on the loaded page. Both must go,
            // which leaves 49 mails, all on one page.
            handler.UpdateSyncMailResult(new JsonRPCResult("{\"SysMailStatus\":[],\"SysMailDelete\":[\"1\",\"51\"],\"SysMails\":[]}"));
            handler.Init();
            Assert.Equal(49, handler.Mails.Count);
            Assert.DoesNotContain(handler.Mails, m => m.id == 1);
        }
    }
}
