/*
 * Keeps a player's team mail in a local SQLite table indexed on CreateAt and fetches new mail from
 * the server. Update follows ClientData: on joining a team it sets the team id and join time,
 * reloads Mails and syncs, and on leaving it clears the team id and Mails. SyncMail sends only the
 * highest local id. The reply is filtered to mail at or after the join time and not already
 * loaded, then added to Mails and saved. Read, ReadAll and DeleteAll change the table and Mails
 * together and broadcast MSG_TeamMailUpdate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Data.Sqlite;

namespace Dravinix
{
    public class TeamMailHandler : MonoSingleton<TeamMailHandler>
    {
        private const string CreateTableSql = @"CREATE TABLE IF NOT EXISTS {0} (
                                    id    INTEGER NOT NULL,
                                    SenderName TEXT NOT NULL,
                                    SenderTitle INTEGER NOT NULL,
                                    Title TEXT NOT NULL,
                                    Content   TEXT NOT NULL,
                                    CreateAt  INTEGER NOT NULL,
                                    ReceiverId    INTEGER NOT NULL,
                                    SenderId  INTEGER NOT NULL,
                                    ReadStatus    INTEGER NOT NULL,
                                    PRIMARY KEY(id AUTOINCREMENT)
                                )";

        /// <summary>
        /// {0} takes the index name and {1} the table name. This statement has no IF NOT EXISTS, so
        /// it runs only in the same step that creates the table.
        /// </summary>
        private const string CreateCreateAtIndexSql = @"CREATE INDEX {0} ON {1} (
                                            CreateAt
                                       )";

        /// <summary>
        /// Holds "mailteam_&lt;PlayerId&gt;_&lt;teamId&gt;_&lt;hash&gt;", so a table belongs to one
        /// player in one team on one host.
        /// </summary>
        [ShowInInspector] private string _tableName;

        [ShowInInspector] private string _createAtIndexName;

        [ShowInInspector] private int _teamId;

        public List<TeamMail> Mails;

        private Func<int, long> GetRealyJoinTime;

        /// <summary>
        /// This is the lower bound on CreateAt for loaded and synced mail. Only SetTeamId changes
        /// it; Init does not.
        /// </summary>
        private long _transferTime;

        public void UpdateHostNameMd5(string hostNameMd5)
        {
            if (_teamId != 0)
            {
                _tableName = "mailteam_" + ClientData.PlayerId + "_" + _teamId + "_" + hostNameMd5;
                _createAtIndexName = _tableName + "_createat_index";
            }
        }

        public void Init(Func<int, long> getRealyJoinTime)
        {
            GetRealyJoinTime = getRealyJoinTime;
            // Unlike TeamLogHandler, Init takes the team id from ClientData rather than keeping
            // whatever SetTeamId stored.
            _teamId = ClientData.TeamId;
            if (_teamId != 0)
            {
                UpdateHostNameMd5(MailHandler.HostNameMd5);
                Mails = LoadMails();
            }
        }

        public void JoinTeam()
        {
            Init(GetRealyJoinTime);
            SyncMail();
        }

        public void LeftTeam()
        {
            _teamId = 0;
            Mails?.Clear();
        }

        private void Update()
        {
            if (_teamId == 0)
            {
                if (ClientData.InTeam)
                {
                    // The join time is set before JoinTeam, so the LoadMails called from Init
                    // filters by it.
                    SetTeamId(ClientData.TeamId, GetRealyJoinTime(ClientData.PlayerId));
                    JoinTeam();
                }
            }
            else
            {
                if (!ClientData.InTeam)
                {
                    // UpdateHostNameMd5 skips team id 0, so the old table and index names are left
                    // in place.
                    SetTeamId(0, 0);
                    LeftTeam();
                }
            }
        }

        [InspectorButton]
        public void SyncMail()
        {
            if (_teamId != 0)
            {
                // GetLocalMailId creates the table and index if they are missing, so the max-id
                // query has something to read.
                long id = GetLocalMailId();
                AsyncJsonRPC.Request("MailLogic:SyncTeamMail",
                        id
                    ).
                    OnRequestSuccess(UpdateSyncMailResult);
            }
        }

        private List<TeamMail> LoadMails(int page = 0, int limit = 50)
        {
            var mails = new List<TeamMail>();
            if (!SqliteHelperMgr.Helper.HasTable(_tableName))
            {
                return new List<TeamMail>();
            }

            // For example, with _transferTime 5000 only mail whose CreateAt is at least 5000 is
            // loaded, newest first, 50 rows per page by default.
            SqliteDataReader reader =
                SqliteHelperMgr.Helper.ExecuteQuery(
                    $"SELECT * FROM {_tableName} WHERE CreateAt >= {_transferTime}  ORDER BY CreateAt DESC LIMIT {page * limit},{limit} ");
            while (reader.Read())
            {
                var mail = new TeamMail(_tableName);
                mail.Import(reader);

                mails.Add(mail);
            }

            reader.Close();
            return mails;
        }

        public void SetTeamId(int teamId, long transferTime)
        {
            _teamId = teamId;
            _transferTime = transferTime;
            UpdateHostNameMd5(MailHandler.HostNameMd5);
        }

        public long GetLocalMailId()
        {
            if (_teamId == 0)
            {
                return 0;
            }

            CreateTableIfNotExist();
            return MailHandler.GetLocalMaxMailId(_tableName);
        }

        /// <summary>
        /// Creates the table and its CreateAt index in one transaction. If either statement fails,
        /// both roll back, the SQL is logged and the exception is rethrown, so this path never
        /// leaves a table without its index.
        /// </summary>
        public void CreateTableIfNotExist()
        {
            if (_teamId == 0)
            {
                return;
            }

            if (!SqliteHelperMgr.Helper.HasTable(_tableName))
            {
                SqliteTransaction tsc = SqliteHelperMgr.Helper.BeginTransaction();
                string createTableSql = string.Format(CreateTableSql, _tableName);
                string createCreateAtIndexSql = string.Format(CreateCreateAtIndexSql, _createAtIndexName, _tableName);
                try
                {
                    SqliteHelperMgr.Helper.ExecuteSql(createTableSql);
                    SqliteHelperMgr.Helper.ExecuteSql(createCreateAtIndexSql);
                    tsc.Commit();
                }
                catch (System.Exception exception)
                {
                    Debugger.LogError(createTableSql);
                    Debugger.LogError(createCreateAtIndexSql);
                    UnityEngine.Debug.LogException(exception);
                    tsc.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Mail from before the join time, and ids already in Mails, are dropped. The rest go to
        /// the front of Mails in server order and into the table. The broadcast runs whenever
        /// TeamMails is present.
        /// </summary>
        public void UpdateSyncMailResult(JsonRPCResult result)
        {
            if (result.ContainsKey("TeamMails"))
            {
                var mailList = result["TeamMails"] as List<object>;
                if (mailList != null)
                {
                    var newMailList = new List<TeamMail>();
                    foreach (Dictionary<string, object> mailTable in mailList)
                    {
                        var mail = new TeamMail(_tableName);
                        mail.Import(mailTable);

                        if (mail.CreateAt >= _transferTime && !MailExist(mail))
                        {
                            newMailList.Add(mail);
                        }
                    }

                    if (Mails != null)
                    {
                        Mails.InsertRange(0, newMailList);
                    }

                    SaveMails(newMailList);
                }

                Broadcast();
            }
        }

        private bool MailExist(TeamMail teamMail)
        {
            if (Mails != null)
            {
                foreach (TeamMail mail1 in Mails)
                {
                    if (mail1.id == teamMail.id)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void SaveMails(IEnumerable<TeamMail> mails)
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
        /// The mail is marked Read, and listeners are told, only when the table update changed a
        /// row.
        /// </summary>
        public void Read(TeamMail mail)
        {
            long mailId = mail.id;
            if (MailHandler.SetRead(_tableName, mailId) > 0)
            {
                mail.ReadStatus = (int)MailReadStatus.Read;
                Broadcast();
            }
        }

        [InspectorButton]
        public void ReadAll()
        {
            // Each unread id is marked Read on its loaded mail and in the table, with a single
            // broadcast at the end.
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
                        mail.ReadStatus = (int)MailReadStatus.Read;
                        break;
                    }
                }

                MailHandler.SetRead(_tableName, id);
            }

            Broadcast();
        }

        [InspectorButton]
        public void DeleteAll()
        {
            // Removes every read mail: first from Mails, then each row from the table. When there
            // are none, it returns without a broadcast.
            List<long> ids = MailHandler.GetAllReadIds(_tableName);

            if (ids.Count <= 0)
            {
                return;
            }

            Mails.RemoveAll(mail => ids.Contains(mail.id));
            foreach (long id in ids)
            {
                MailHandler.Delete(_tableName, id);
            }

            Broadcast();
        }

        /// <summary>
        /// Counts loaded mails whose status is UnRead; mails beyond the loaded page are not
        /// counted.
        /// </summary>
        public int MailsCnt => Mails == null
            ? 0
            : Mails.Count(
                mail => mail != null &&
                        (mail.ReadStatus == (int)MailReadStatus.UnRead));

        /// <summary>
        /// Listeners for MSG_TeamMailUpdate refresh from Mails or MailsCnt.
        /// </summary>
        private void Broadcast()
        {
            Messenger.Broadcast("MSG_TeamMailUpdate");
        }

        protected override void Construct()
        {
        }

        protected override void Release()
        {
        }
    }
}
