/*
 * Keeps war logs in a per-host SQLite table and in an in-memory list ordered newest first. Init
 * sets the table name from MailHandler.HostNameMd5 and loads the first page. SyncLog sends the
 * highest stored id to the server, and UpdateSyncLogResult prepends and stores the returned logs
 * that are not already in the list, then broadcasts MSG_WarLogUpdate. The table name must be set
 * through UpdateHostNameMd5 before any query, since every SQL statement is built from it.
 */
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace Dravinix
{
    public class WarLogHandler: MonoSingletonAC<WarLogHandler>
    {
        /// <summary>
        /// Template for string.Format, where {0} is the table name; id is the primary key.
        /// </summary>
        const string CreateTableSql = @"CREATE TABLE IF NOT EXISTS {0} (
                                    id    INTEGER NOT NULL,
                                    Content   TEXT NOT NULL,
                                    CreateAt  INTEGER NOT NULL,
                                    PRIMARY KEY(id)
                                )";
        
        [ShowInInspector]
        string _tableName;

        public List<WarLog> Logs;

        public void Init()
        {
            UpdateHostNameMd5(MailHandler.HostNameMd5);
            Logs = LoadLogs();
        }

        /// <summary>
        /// Reads one page, newest CreateAt first, with offset page * limit, so page 2 with limit 50
        /// gives LIMIT 100,50. A missing table yields an empty list and is not created here.
        /// </summary>
        List<WarLog> LoadLogs(int page = 0, int limit = 50)
        {
            var logs = new List<WarLog>();
            if (!SqliteHelperMgr.Helper.HasTable(_tableName))
            {
                return new List<WarLog>();
            }
            var reader = SqliteHelperMgr.Helper.ExecuteQuery(
                $@"SELECT * FROM {_tableName} ORDER BY CreateAt DESC LIMIT {page * limit},{limit} ");
            while (reader.Read())
            {
                var log = new WarLog(_tableName);
                log.Import(reader);
                logs.Add(log);
            }
            reader.Close();
            return logs;
        }

        public void UpdateHostNameMd5(string hostNameMd5)
        {
            // Each host name hash gets its own table, so hash ab12 gives warlog_ab12.
            _tableName = "warlog_" + hostNameMd5;
        }
        
        [InspectorButton]
        public void SyncLog()
        {
            // Creates the table if needed first; if that fails the exception propagates and no
            // request is sent.
            var localLogId = GetLocalLogId();
            var todayTimestamp = (int)TimeUtil.GetMondayTimestamp(
                MonoSingleton<TimeManager>.Inst.ServerTimestamp, 
                TimeManager.ServerTimezoneOffsetSeconds);
            AsyncJsonRPC.Request(
                    "TerritoryLogic:SyncWarLog", localLogId, todayTimestamp)
                .OnRequestSuccess(UpdateSyncLogResult);
        }

        public void CleanLog()
        {
            // Only the stored rows are deleted; the Logs list keeps its entries.
            SqliteHelperMgr.Helper.ExecuteSql(
                    $"DELETE FROM {_tableName}", false
                );
        }

        public void UpdateSyncLogResult(JsonRPCResult result)
        {
            if (result.ContainsKey("WarLogs"))
            {
                if (result[("WarLogs")] is List<object> warLogs)
                {
                    var list = new List<WarLog>();
                    // Each log is checked by id against the Logs list only, not against the other
                    // logs in the same reply.
                    foreach (Dictionary<string, object> warLog in warLogs)
                    {
                        var mail = new WarLog(_tableName);
                        mail.Import(warLog);
                        if (!LogExist(mail))
                        {
                            list.Add(mail);
                        }
                    }
                    
                    // Without a loaded list, the new logs are still written to the database.
                    if (Logs != null)
                    {
                        Logs.InsertRange(0, list);
                    }
                    SaveLogs(list);
                }
            }

            // Runs even when the reply has no WarLogs entry.
            Broadcast();
        }

        private bool LogExist(WarLog warLog)
        {
            if (Logs != null)
            {
                foreach (var log in Logs)
                {
                    if (log.id == warLog.id)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void SaveLogs(List<WarLog> logs)
        {
            // All inserts commit together; on an exception the batch is rolled back and the
            // exception is logged but not rethrown, so the caller still broadcasts.
            var tr = SqliteHelperMgr.Helper.BeginTransaction();
            try
            {
                foreach (var log in logs)
                {
                    SqliteHelperMgr.Helper.Insert(log, true);
                }
                tr.Commit();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
                tr.Rollback();
            }
        }

        long GetLocalLogId()
        {
            CreateTableIfNotExist();
            // The table is created just before this call, so the lookup always runs against an
            // existing table.
            return MailHandler.GetLocalMaxMailId(_tableName);
        }

        void CreateTableIfNotExist()
        {
            if (!SqliteHelperMgr.Helper.HasTable(_tableName))
            {
                var sql = string.Format(CreateTableSql, _tableName);
                try
                {
                    SqliteHelperMgr.Helper.ExecuteSql(sql, true);
                }
                catch (Exception e)
                {
                    // The failing statement is logged before rethrowing, so the generated table
                    // name shows in the log.
                    UnityEngine.Debug.LogError(sql);
                    UnityEngine.Debug.LogException(e);
                    throw;
                }
            }
        }

        void Broadcast()
        {
            Messenger.Broadcast("MSG_WarLogUpdate");
        }

        /// <summary>
        /// Empty overrides; loading happens in Init instead.
        /// </summary>
        protected override void Construct()
        {
            
        }

        protected override void Release()
        {
            
        }
    }
}
