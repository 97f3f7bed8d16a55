/*
 * Keeps a team's log entries in a local SQLite table and fetches new ones from the server. Update
 * compares the stored team id with ClientData. On joining a team, it sets the team id and the join
 * time from the callback given to Init, then reloads and syncs. On leaving, it clears the team id
 * and Logs. Synced entries older than the join time are dropped before they reach Logs and the
 * table, and listeners get MSG_TeamLogUpdate.
 */
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace Dravinix
{
    public class TeamLogHandler : MonoSingleton<TeamLogHandler>
    {
        private const string CreateTableSql = @"CREATE TABLE IF NOT EXISTS {0} (
                                    id    INTEGER NOT NULL,
                                    Content   TEXT NOT NULL,
                                    CreateAt  INTEGER NOT NULL,
                                    PRIMARY KEY(id AUTOINCREMENT)
                                )";

        /// <summary>
        /// Holds "teamlog_&lt;teamId&gt;_&lt;hash&gt;", with no player id in it. It is set only
        /// while _teamId is nonzero, so after leaving a team it keeps the old name.
        /// </summary>
        [ShowInInspector] private string _tableName;

        [ShowInInspector] private int _teamId;

        /// <summary>
        /// Entries with CreateAt below this value are never loaded or saved. It is 0 after leaving
        /// a team.
        /// </summary>
        [ShowInInspector] private long _transferTime;

        public List<TeamLog> Logs;

        /// <summary>
        /// Maps a player id to that player's join time. Init must set it before Update sees the
        /// player in a team, because Update calls it there.
        /// </summary>
        private Func<int, long> GetRealyJoinTime;

        /// <summary>
        /// Loads logs only when a team id is set; with team id 0, Logs keeps its current value.
        /// </summary>
        public void Init(Func<int, long> getRealyJoinTime)
        {
            GetRealyJoinTime = getRealyJoinTime;
            if (_teamId != 0)
            {
                UpdateHostNameMd5(MailHandler.HostNameMd5);
                Logs = LoadLogs();
            }
        }

        private List<TeamLog> LoadLogs(int page = 0, int limit = 50)
        {
            var logs = new List<TeamLog>();
            if (!SqliteHelperMgr.Helper.HasTable(_tableName))
            {
                return new List<TeamLog>();
            }

            // For example, _transferTime 5000 keeps only entries with CreateAt ≥ 5000, newest
            // first, 50 per page.
            SqliteDataReader reader =
                SqliteHelperMgr.Helper.ExecuteQuery(
                    $"SELECT * FROM {_tableName} WHERE CreateAt >= {_transferTime} ORDER BY CreateAt  DESC LIMIT {page * limit},{limit} ");
            while (reader.Read())
            {
                var log = new TeamLog(_tableName);
                log.Import(reader);

                logs.Add(log);
            }

            reader.Close();
            return logs;
        }

        public void UpdateHostNameMd5(string hostNameMd5)
        {
            if (_teamId != 0)
            {
                _tableName = "teamlog_" + _teamId + "_" + hostNameMd5;
            }
        }

        private void Update()
        {
            if (_teamId == 0)
            {
                if (ClientData.InTeam)
                {
                    // The join time is set before JoinTeam, so Init loads with the right filter
                    // and table name.
                    SetTeamId(ClientData.TeamId, GetRealyJoinTime(ClientData.PlayerId));
                    JoinTeam();
                }
            }
            else
            {
                if (!ClientData.InTeam)
                {
                    // UpdateHostNameMd5 skips team id 0, so _tableName is left unchanged here.
                    SetTeamId(0, 0);
                    LeftTeam();
                }
            }
        }

        public void SetTeamId(int teamId, long transferTime)
        {
            _teamId = teamId;
            _transferTime = transferTime;
            UpdateHostNameMd5(MailHandler.HostNameMd5);
        }

        public void JoinTeam()
        {
            Init(GetRealyJoinTime);
            SyncLog();
        }

        public void LeftTeam()
        {
            _teamId = 0;
            Logs?.Clear();
        }

        [InspectorButton]
        public void SyncLog()
        {
            if (_teamId != 0)
            {
                long id = GetLocalLogId();
                AsyncJsonRPC.Request("TeamLogic:SyncTeamLog",
                        id,
                        _teamId /*teamId*/
                    ).
                    OnRequestSuccess(UpdateSyncLogResult);
            }
        }

        /// <summary>
        /// Empties the current table but leaves Logs as it is and sends no broadcast.
        /// </summary>
        public void CleanLog()
        {
            SqliteHelperMgr.Helper.ExecuteSql(
                $"DELETE FROM {_tableName}", false);
        }
        public void UpdateSyncLogResult(JsonRPCResult result)
        {
            if (result.ContainsKey("TeamLogs"))
            {
                var mailList = result["TeamLogs"] as List<object>;
                if (mailList != null)
                {
                    var newMailList = new List<TeamLog>();
                    foreach (Dictionary<string, object> mailTable in mailList)
                    {
                        var log = new TeamLog(_tableName);
                        log.Import(mailTable);

                        // Drops entries from before the join time and ids already in Logs.
                        if (log.CreateAt >= _transferTime && !LogExist(log))
                        {
                            newMailList.Add(log);
                        }
                    }

                    if (Logs != null)
                    {
                        Logs.InsertRange(0, newMailList);
                    }

                    SaveLogs(newMailList);
                }

                // This broadcast runs whenever TeamLogs is present, even if its value is not a
                // list.
                Broadcast();
            }
        }

        private bool LogExist(TeamLog teamLog)
        {
            if (Logs != null)
            {
                foreach (TeamLog mail1 in Logs)
                {
                    if (mail1.id == teamLog.id)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void SaveLogs(List<TeamLog> logs)
        {
            SqliteTransaction tsc = SqliteHelperMgr.Helper.BeginTransaction();

            try
            {
                foreach (var mail in logs)
                {
                    SqliteHelperMgr.Helper.Insert(mail, true);
                }

                tsc.Commit();
            }
            catch (Exception exception)
            {
                UnityEngine.Debug.LogException(exception);
                tsc.Rollback();
            }
        }

        /// <summary>
        /// Outside a team this returns 0. Otherwise it creates the table first, so the max-id query
        /// has a table to read.
        /// </summary>
        private long GetLocalLogId()
        {
            if (_teamId == 0)
            {
                return 0;
            }

            CreateTableIfNotExist();
            return MailHandler.GetLocalMaxMailId(_tableName);
        }

        /// <summary>
        /// On failure it logs the SQL and the exception and then rethrows, which stops SyncLog
        /// before any request is sent.
        /// </summary>
        private void CreateTableIfNotExist()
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

        private void Broadcast()
        {
            Messenger.Broadcast("MSG_TeamLogUpdate");
        }

        protected override void Construct()
        {
        }

        protected override void Release()
        {
        }
    }
}
