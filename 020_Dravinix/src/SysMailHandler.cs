/*
 * Keeps a per-player local SQLite copy of system mail and keeps it in step with the server. Init
 * builds the table name from the player id and a host hash, then loads the newest rows into Mails.
 * SyncMail sends the highest local id and the ids still marked ReceiveStatus 1, and
 * UpdateSyncMailResult applies the reply's status changes, deletions and new mails to both the
 * table and Mails. Receive, Read, ReceiveAll, ReadAll and DeleteAll change status or remove rows
 * in the table and in Mails, and most of them end by broadcasting MSG_SysMailUpdate so views can
 * refresh. _tableName must be set before any query runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Mono.Data.Sqlite;
using Dravinix.GameFramework;

namespace Dravinix
{
    public class SysMailHandler : MonoSingleton<SysMailHandler>
    {
        /// <summary>
        /// CheckTable fills {0} with _tableName through string.Format. ReceiveStatus, ReadStatus
        /// and CreateAt are the columns this class filters and sorts on, and id is the key that all
        /// lookups and deletes use.
        /// </summary>
        private const string CreateTableSql = @"CREATE TABLE IF NOT EXISTS {0} (
                                    id    INTEGER NOT NULL,
                                    Title TEXT NOT NULL,
                                    Content   TEXT NOT NULL,
                                    CreateAt  INTEGER NOT NULL,
                                    ReceiverId    INTEGER NOT NULL,
                                    Attachment    TEXT,
                                    Type  INTEGER NOT NULL,
                                    SenderId  INTEGER NOT NULL,
                                    ReceiveStatus INTEGER NOT NULL,
                                    ReadStatus    INTEGER NOT NULL,
                                    PRIMARY KEY(id AUTOINCREMENT)
                                )";

        /// <summary>
        /// Holds "mailsys_&lt;PlayerId&gt;_&lt;hash&gt;", so each player and host pair gets its own
        /// table. It stays null until UpdateHostNameMd5 runs, and SyncMail checks for that.
        /// </summary>
        [ShowInInspector] private string _tableName;

        /// <summary>
        /// Holds at most one page of rows, newest first, from LoadMails, with synced mails inserted
        /// at the front. It is null until Init runs.
        /// </summary>
        public List<SysMail> Mails;

        public void UpdateHostNameMd5(string hostNameMd5)
        {
            // For example, PlayerId 1001 with hash "ab12" gives the table name
            // "mailsys_1001_ab12".
            _tableName = "mailsys_" + ClientData.PlayerId + "_" + hostNameMd5;
        }

        public void Init()
        {
            // The table name has to be set first, because LoadMails queries it.
            UpdateHostNameMd5(MailHandler.HostNameMd5);
            Mails = LoadMails();
        }

        /// <summary>
        /// Returns an empty list while the table does not exist yet; CheckTable creates it during
        /// the first SyncMail. Pages use LIMIT offset,count: page 2 with limit 50 gives LIMIT
        /// 100,50, which is rows 101–150 by CreateAt descending.
        /// </summary>
        private List<SysMail> LoadMails(int page = 0, int limit = 50)
        {
            var mails = new List<SysMail>();
            if (!SqliteHelperMgr.Helper.HasTable(_tableName))
            {
                return new List<SysMail>();
            }

            SqliteDataReader reader =
                SqliteHelperMgr.Helper.ExecuteQuery(
                    $"SELECT * FROM {_tableName} ORDER BY CreateAt DESC LIMIT {page * limit},{limit} ");
            while (reader.Read())
            {
                var mail = new SysMail(_tableName);
                mail.Import(reader);
                // Rows whose Content contains this fixed text are left out of Mails but stay in
                // the table.
                if (mail.Content.Contains("微信公众号"))
                {
                    continue;
                }

                mails.Add(mail);
            }

            reader.Close();
            return mails;
        }

        [InspectorButton]
        public void SyncMail()
        {
            // Without a table name, no request is sent.
            if (string.IsNullOrEmpty(_tableName))
            {
                return;
            }

            long localId = MailHandler.GetLocalMaxMailId(_tableName);
            // GetLocalUnStatus also creates the table if it is missing. The reply goes to
            // UpdateSyncMailResult together with the client version, platform and channel.
            string localUnSatus = GetLocalUnStatus();
            AsyncJsonRPC.Request("MailLogic:SyncSysMail",
                    GameConfig.Version,
                    GameConfig.Platform.ToString(),
                    GameConfig.ChannelId,
                    localId,
                    localUnSatus
                ).
                OnRequestSuccess(UpdateSyncMailResult);
        }

        public long GetLocalMailId()
        {
            return MailHandler.GetLocalMaxMailId(_tableName);
        }

        /// <summary>
        /// Creates the table only when it is missing. On failure it logs the SQL and the exception
        /// and then rethrows, so callers such as GetLocalUnStatus and SyncMail stop there.
        /// </summary>
        private void CheckTable()
        {
            if (!SqliteHelperMgr.Helper.HasTable(_tableName))
            {
                string createTableSql = string.Format(CreateTableSql, _tableName);
                try
                {
                    SqliteHelperMgr.Helper.ExecuteSql(createTableSql);
                }
                catch (Exception exception)
                {
                    UnityEngine.Debug.LogError(createTableSql);
                    UnityEngine.Debug.LogException(exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Collects the ids of rows with ReceiveStatus = 1 and returns them joined with "," by
        /// MailHandler.JoinList, for example ids 5 and 9 joined into one string.
        /// </summary>
        public string GetLocalUnStatus()
        {
            var ids = new List<long>();
            CheckTable();
            SqliteDataReader reader =
                SqliteHelperMgr.Helper.ExecuteQuery(
                    $"SELECT id FROM {_tableName} WHERE ReceiveStatus = 1");
            while (reader.Read())
            {
                ids.Add(reader.GetInt64(0));
            }

            reader.Close();

            return MailHandler.JoinList(ids, ",");
        }

        /// <summary>
        /// Runs in a fixed order: status changes, then deletions, then new mails. Status changes
        /// and deletions are handled only when the reply has SysMailStatus. New mails are handled
        /// whenever SysMails is a list.
        /// </summary>
        public void UpdateSyncMailResult(JsonRPCResult result)
        {
            if (result.ContainsKey("SysMailStatus"))
            {
                var changedStatusList = result["SysMailStatus"] as List<object>;
                // UpdateStatus writes ReceiveStatus to the table in one transaction before the
                // loop below mirrors it onto the loaded mails. Only ReceiveStatus changes, in both
                // places.
                UpdateStatus(changedStatusList);

                if (changedStatusList != null)
                {
                    foreach (Dictionary<string, object> status in changedStatusList)
                    {
                        if (status == null)
                        {
                            continue;
                        }

                        int mailId = status.GetInt("id");
                        int receiveStatus = status.GetInt("ReceiveStatus");
                        if (Mails == null)
                        {
                            continue;
                        }

                        // Only the first loaded mail with this id is updated.
                        foreach (var mail in Mails.Where(mail => mail.id == mailId))
                        {
                            mail.ReceiveStatus = receiveStatus;
                            break;
                        }
                    }
                }

                // The deletion list is read only inside the SysMailStatus branch, so deletions
                // apply only when the reply also carries status data.
                var sysMailDelete = result["SysMailDelete"] as List<object>;
                if (sysMailDelete != null)
                {
                    foreach (string deleteIdStr in sysMailDelete)
                    {
                        // The ids arrive as strings. int.Parse throws on text that is not numeric,
                        // and that ends the rest of this handler.
                        var id = int.Parse(deleteIdStr);
                        MailHandler.Delete(_tableName, id);
                        if (Mails == null)
                        {
                            continue;
                        }

                        // ToList makes a copy, so Mails can be changed inside the loop. The database
                        // row was already deleted above, whether or not the mail is loaded.
                        foreach (var mail in Mails.Where(mail => mail.id == id).ToList())
                        {
                            SqliteHelperMgr.Helper.Delete(mail, false);
                            Mails.Remove(mail);
                        }
                    }
                }
            }

            // The reply's SysMails entry is read whether or not SysMailStatus was present.
            var mailList = result["SysMails"] as List<object>;
            if (mailList != null)
            {
                var newMailList = new List<SysMail>();
                foreach (Dictionary<string, object> mailTable in mailList)
                {
                    var mail = new SysMail(_tableName);
                    mail.Import(mailTable);
                    if (mail.Content != null && mail.Content.Contains("微信公众号"))
                    {
                        continue;
                    }

                    // Duplicates are found by id, and only among the mails loaded in Mails.
                    if (!MailExist(mail))
                    {
                        newMailList.Add(mail);
                    }
                }

                if (Mails != null)
                {
                    // Inserting at index 0 puts the new batch ahead of the older mails and keeps
                    // the batch in server order.
                    Mails.InsertRange(0, newMailList);
                }

                // The batch is saved even when Mails is null, so the table gets the mails before
                // any later Init loads them.
                SaveMails(newMailList);

                // This broadcast runs whenever SysMails is a list, even an empty one.
                Broadcast();
            }
        }

        private bool MailExist(SysMail sysMail)
        {
            if (Mails != null)
            {
                foreach (SysMail mail1 in Mails)
                {
                    if (mail1.id == sysMail.id)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// All updates share one transaction. If any update throws, the exception is logged and the
        /// whole batch rolls back, and it is not rethrown, so UpdateSyncMailResult still goes on to
        /// update Mails.
        /// </summary>
        private void UpdateStatus(IEnumerable<object> statusList)
        {
            SqliteTransaction tsc = SqliteHelperMgr.Helper.BeginTransaction();
            try
            {
                foreach (Dictionary<string, object> status in statusList)
                {
                    if (status == null)
                    {
                        continue;
                    }

                    int id = status.GetInt("id");
                    int receiveStatus = status.GetInt("ReceiveStatus");
                    int readStatus = status.GetInt("ReadStatus");
                    SqliteHelperMgr.Helper.ExecuteSql(
                        $"UPDATE {_tableName} SET ReceiveStatus = @ReceiveStatus WHERE id = @id", true,
                        new SqliteParameter("@ReceiveStatus", receiveStatus),
                        new SqliteParameter("@id", id)
                    );
                }

                tsc.Commit();
            }
            catch (System.Exception exception)
            {
                UnityEngine.Debug.LogException(exception);
                tsc.Rollback();
            }
        }

        /// <summary>
        /// Inserts the whole batch in one transaction. An exception rolls back every insert in the
        /// batch and is logged but not rethrown, while the mails already added to Mails stay there.
        /// </summary>
        private void SaveMails(List<SysMail> mails)
        {
            SqliteTransaction tsc = SqliteHelperMgr.Helper.BeginTransaction();

            try
            {
                foreach (var mail in mails)
                {
                    SqliteHelperMgr.Helper.Insert(mail, true);
                }

                tsc.Commit();
            }
            catch (System.Exception exception)
            {
                UnityEngine.Debug.LogException(exception);
                tsc.Rollback();
            }
        }

        /// <summary>
        /// Claims one mail's reward through a blocked request. On success with MailId, it marks the
        /// row as received in the table and, only if a row changed, sets the passed mail to
        /// JustReceive and JustRead. successTip and the broadcast run whenever MailId is present.
        /// </summary>
        public void Receive(SysMail mail, Action successTip)
        {
            Client.BlockedRequest("MailLogic:ReceiveSysMailReward", mail.id).
                OnRequestSuccess(
                    result =>
                    {
                        if (result.ContainsKey("MailId"))
                        {
                            int mailId = result.GetInt("MailId");
                            if (MailHandler.SetReceive(_tableName, mailId) > 0)
                            {
                                mail.ReceiveStatus = (int)SysMail.ReceiveStatusTypes.JustReceive;
                                mail.ReadStatus = (int)SysMail.ReadStatusTypes.JustRead;
                            }

                            if (successTip != null)
                            {
                                successTip();
                            }

                            Broadcast();
                        }
                    });
        }

        /// <summary>
        /// Changes only the local table, with no server call. The broadcast runs even when no row
        /// changed.
        /// </summary>
        public void Read(SysMail mail)
        {
            long mailId = mail.id;
            if (MailHandler.SetRead(_tableName, mailId) > 0)
            {
                mail.ReadStatus = (int)SysMail.ReadStatusTypes.JustRead;
            }

            Broadcast();
        }

        [InspectorButton]
        public void ReceiveAll()
        {
            // Finds the unreceived ids in the table. When there are none, the method returns
            // before any request is sent.
            SqliteDataReader reader = SqliteHelperMgr.Helper.ExecuteQuery(
                $"SELECT id FROM {_tableName} WHERE ReceiveStatus = @ReceiveStatus", MailHandler.UnReceiveParameter);
            var ids = new List<long>();
            while (reader.Read())
            {
                ids.Add(reader.GetInt64(0));
            }

            reader.Close();

            if (ids.Count <= 0)
            {
                return;
            }

            Client.BlockedRequest("MailLogic:ReceiveAllSysMailReward", MailHandler.JoinList(ids, ",")).
                OnRequestSuccess(
                    result =>
                    {
                        if (result.ContainsKey("FailedIds"))
                        {
                            // The ids list and the server's FailedIds go to
                            // MailHandler.ProcessFaildIds before the loop below marks each id in
                            // ids.
                            MailHandler.ProcessFaildIds(ids, result["FailedIds"] as List<object>);
                        }

                        // Each remaining id is marked read and received on its loaded mail, if it
                        // has one, and received in the table.
                        foreach (long id in ids)
                        {
                            foreach (var mail in Mails)
                            {
                                if (mail.id == id)
                                {
                                    mail.ReadStatus = (int)SysMail.ReadStatusTypes.JustRead;
                                    mail.ReceiveStatus = (int)SysMail.ReceiveStatusTypes.JustReceive;
                                    break;
                                }
                            }

                            MailHandler.SetReceive(_tableName, id);
                        }

                        Broadcast();
                    });
        }

        [InspectorButton]
        public void DeleteAll()
        {
            // Selects mails that are JustReceive, or JustRead with ReceiveStatus None. A read mail
            // with ReceiveStatus None is deleted, while a NotReceived mail stays whatever its read
            // state is.
            SqliteDataReader reader = SqliteHelperMgr.Helper.ExecuteQuery(
                $"SELECT id FROM {_tableName} " +
                "WHERE ReceiveStatus = @ReceiveStatus1 " +
                "OR (ReadStatus = @ReadStatus AND ReceiveStatus = @ReceiveStatus2)",
                new SqliteParameter("@ReceiveStatus1") { Value = (int)SysMail.ReceiveStatusTypes.JustReceive },
                new SqliteParameter("@ReadStatus") { Value = (int)SysMail.ReadStatusTypes.JustRead },
                new SqliteParameter("@ReceiveStatus2") { Value = (int)SysMail.ReceiveStatusTypes.None });

            var ids = new List<long>();
            while (reader.Read())
            {
                ids.Add(reader.GetInt64(0));
            }

            reader.Close();

            if (ids.Count <= 0)
            {
                return;
            }

            // Matching mails are removed from Mails first, then each row is deleted from the
            // table, and a single broadcast follows.
            Mails.RemoveAll(mail => ids.Contains(mail.id));
            foreach (long id in ids)
            {
                MailHandler.Delete(_tableName, id);
            }

            Broadcast();
        }

        [InspectorButton]
        public void ReadAll()
        {
            // Each unread id from the table is set to JustRead on its loaded mail and in the
            // table, with a single broadcast at the end.
            List<long> ids = MailHandler.GetAllUnReadIds(_tableName);

            if (ids.Count <= 0)
            {
                return;
            }

            foreach (long id in ids)
            {
                foreach (var mail in Mails)
                {
                    if (mail.id == id)
                    {
                        mail.ReadStatus = (int)SysMail.ReadStatusTypes.JustRead;
                        break;
                    }
                }

                MailHandler.SetRead(_tableName, id);
            }

            Broadcast();
        }

        /// <summary>
        /// Counts loaded mails that are unread or not yet received, so a read mail whose
        /// ReceiveStatus is NotReceived still counts. Mails beyond the loaded page are not counted.
        /// </summary>
        public int MailsCnt => Mails == null
            ? 0
            : Mails.Count(
                mail => mail != null &&
                        (mail.ReadStatus == (int)SysMail.ReadStatusTypes.NotRead ||
                         mail.ReceiveStatus == (int)SysMail.ReceiveStatusTypes.NotReceived));

        /// <summary>
        /// Listeners for MSG_SysMailUpdate refresh from Mails or MailsCnt.
        /// </summary>
        private void Broadcast()
        {
            Messenger.Broadcast("MSG_SysMailUpdate");
        }

        /// <summary>
        /// Nothing happens here; state is set up by Init.
        /// </summary>
        protected override void Construct()
        {
        }

        protected override void Release()
        {
        }
    }
}
