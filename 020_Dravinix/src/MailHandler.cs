/*
 * Coordinates local storage for several mail kinds and their periodic server sync.
 * UpdateHostNameMd5 pushes the host hash to each sub-handler so they can build their table names,
 * and Init sets team ids before initialising each handler. Update calls SyncMail once
 * LocalSyncInterval seconds have passed; SyncMail requests system and team mail and hands the one
 * result to both handlers. The static helpers run shared SQL against any handler's table by name,
 * with shared parameter objects for the read and receive status values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SqliteORM;
using Mono.Data.Sqlite;
using System.Text;
using System.Linq;
using Dravinix.GameFramework;
using Dravinix.MiniJSON;
using Dravinix.Common;

namespace Dravinix
{
    public class MailHandler : MonoSingleton<MailHandler>
    {
        /// <summary>
        /// Seconds of real time between automatic syncs.
        /// </summary>
        public float LocalSyncInterval = 300f;

        /// <summary>
        /// Starts at float.MinValue so the first Update finds the interval exceeded and syncs at
        /// once.
        /// </summary>
        [ShowInInspector(AttributeColor.Gray)]
        float _lastSyncTime = float.MinValue;

        public SysMailHandler SysMailHandler;
        public TeamMailHandler TeamMailHandler;
        public BattleReportHandler BattleReportHandler;
        public TeamLogHandler TeamLogHandler;
        public WarLogHandler WarLogHandler;

        /// <summary>
        /// Empty until UpdateHostNameMd5 runs, and SyncMail does nothing while it is empty.
        /// </summary>
        public static string HostNameMd5;

        /// <summary>
        /// Shared parameter instances with ReceiveStatus 2, 1 or 0 and ReadStatus 1 or 0, bound by
        /// name in the queries below and by other handlers.
        /// </summary>
        public static SqliteParameter ReceiveParameter = new SqliteParameter("@ReceiveStatus") { Value = 2 };
        public static SqliteParameter UnReceiveParameter = new SqliteParameter("@ReceiveStatus") { Value = 1 };
        public static SqliteParameter NoneReceiveParameter = new SqliteParameter("@ReceiveStatus") { Value = 0 };
        public static SqliteParameter ReadParameter = new SqliteParameter("@ReadStatus") { Value = 1 };
        public static SqliteParameter UnReadParameter = new SqliteParameter("@ReadStatus") { Value = 0 };

        protected override void Construct()
        {
            gameObject.name = "MailHandler";
        }

        /// <summary>
        /// v3.2.0
        /// Load Local Teamail, TeamLog and Set TeamId for Sync
        /// </summary>
        /// <param name="getRealyJoinTime"></param>
        public void Init(Func<int, long> getRealyJoinTime)
        {
            // The hash is set first so every handler has its table name before it loads.
            UpdateHostNameMd5(ClientData.HostNameMD5);
            if (ClientData.InTeam)
            {
                // Team ids and the join time are set before TeamMailHandler and TeamLogHandler
                // initialise.
                long joinTime = getRealyJoinTime(ClientData.PlayerId);
                TeamMailHandler.SetTeamId(ClientData.TeamId, joinTime);
                TeamLogHandler.SetTeamId(ClientData.TeamId, joinTime);
            }
            SysMailHandler.Init();
            TeamMailHandler.Init(getRealyJoinTime);
            TeamLogHandler.Init(getRealyJoinTime);
            WarLogHandler.Init();
            BattleReportHandler.Init();
        }

        public void UpdateHostNameMd5(string hostNameMd5)
        {
            HostNameMd5 = hostNameMd5;
            SysMailHandler.UpdateHostNameMd5(hostNameMd5);
            TeamMailHandler.UpdateHostNameMd5(hostNameMd5);
            BattleReportHandler.UpdateHostNameMd5(hostNameMd5);
            TeamLogHandler.UpdateHostNameMd5(hostNameMd5);
            WarLogHandler.UpdateHostNameMd5(hostNameMd5);
        }

        protected override void Release()
        {
        }

        void Update()
        {
            // realtimeSinceStartup ignores the time scale, so the interval is measured in real
            // seconds even while the game is paused.
            if (Time.realtimeSinceStartup - _lastSyncTime > LocalSyncInterval)
            {
                SyncMail();
            }
        }

        /// <summary>
        /// When Local TableName Exist, Sync Mail
        /// First Sync Sys mail, if Team ok , sync Team mail
        /// </summary>
        public void SyncMail()
        {
            // Returning before _lastSyncTime is set makes Update retry every frame until the hash
            // is known.
            if (string.IsNullOrEmpty(HostNameMd5))
            {
                return;
            }
            _lastSyncTime = Time.realtimeSinceStartup;
            long sysMailId = SysMailHandler.GetLocalMailId();
            string sysUnstatus = SysMailHandler.GetLocalUnStatus();
            // A player outside a team sends 0 as the team mail id.
            long teamMailId = ClientData.InTeam ? TeamMailHandler.GetLocalMailId() : 0L;

            // v3.2.0 直接调用 接口 拿 mails, tailogs
            AsyncJsonRPC.Request("MailLogic:SyncMail", GameConfig.Version, GameConfig.Platform.ToString(), GameConfig.ChannelId, sysMailId, sysUnstatus, teamMailId)
                    .OnRequestSuccess(result =>
                    {
                        SysMailHandler.UpdateSyncMailResult(result);
                        TeamMailHandler.UpdateSyncMailResult(result);
                    });
        }

        #region sqlite操作

        /// <summary>
        /// Table names cannot be bound as SQLite parameters, so they are formatted into the text
        /// while the id is bound; callers treat a result above 0 as a changed row.
        /// </summary>
        public static int SetRead(string tableName, long id)
        {
            return SqliteHelperMgr.Helper.ExecuteSql(string.Format("UPDATE {0} SET ReadStatus = @ReadStatus WHERE id = @id", tableName),
                false,
                ReadParameter,
                new SqliteParameter("@id") { Value = id });
        }

        public static int SetReceive(string tableName, long id)
        {
            // Receiving also marks the mail read, setting ReadStatus 1 and ReceiveStatus 2 in one
            // statement.
            return SqliteHelperMgr.Helper.ExecuteSql(string.Format("UPDATE {0} SET ReadStatus = @ReadStatus, ReceiveStatus = @ReceiveStatus WHERE id = @id", tableName),
                false,
                ReadParameter,
                ReceiveParameter,
                new SqliteParameter("@id") { Value = id });
        }

        public static int SetCollect(string tableName, long id, int collect)
        {
            return SqliteHelperMgr.Helper.ExecuteSql(string.Format("UPDATE {0} SET Collect = @collect WHERE id = @id", tableName),
                false,
                new SqliteParameter("@collect") { Value = collect },
                new SqliteParameter("@id") { Value = id });
        }

        public static int Delete(string tableName, long id)
        {
            return SqliteHelperMgr.Helper.ExecuteSql(string.Format("DELETE FROM {0} WHERE id = @id", tableName),
                false,
                new SqliteParameter("@id", id));
        }

        public static string JoinList<T>(IList<T> list, string separator)
        {
            // Example: [1, 2, 3] with "," yields "1,2,3", and an empty list yields an empty
            // string.
            if (list.Count > 0)
            {
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < list.Count; ++i)
                {
                    if (i > 0)
                    {
                        builder.Append(separator);
                    }
                    builder.Append(list[i].ToString());
                }
                return builder.ToString();
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// v3.2.0
        /// 通过名字拉取dbseq
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static long GetLocalMaxMailId(string tableName)
        {
            long maxId = 0;
            if (SqliteHelperMgr.Helper.HasTable(tableName))
            {
                var nameParameter = new SqliteParameter("@name") { Value = tableName };
                // sqlite_sequence keeps the largest id ever issued to an AUTOINCREMENT table, even
                // after those rows are deleted, and has no row for it until the first insert.
                var reader = SqliteHelperMgr.Helper.ExecuteQuery("SELECT seq FROM sqlite_sequence WHERE name = @name", nameParameter);
                try
                {
                    while (reader.Read())
                    {
                        // A value that is not a 64-bit integer is skipped, so maxId stays 0.
                        if (reader.GetValue(0) is Int64)
                        {
                            maxId = reader.GetInt64(0);
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                finally
                {
                    // The reader is closed even when reading throws, because the exception is only
                    // logged.
                    reader.Close();
                }
            }
            return maxId;
        }

        /// <summary>
        /// v3.2.0
        /// 返回所有未读teamlog and teammail 的 消息id
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static List<long> GetAllUnReadIds(string tableName)
        {
            var ret = new List<long>();
            var reader = SqliteHelperMgr.Helper.ExecuteQuery(string.Format("SELECT id FROM {0} WHERE ReadStatus = @ReadStatus", tableName),
                UnReadParameter);
            while (reader.Read())
            {
                ret.Add(reader.GetInt64(0));
            }
            reader.Close();
            return ret;
        }

        /// <summary>
        /// v3.2.0 
        /// 返回所有已读teamlog and teammail 的 消息id
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static List<long> GetAllReadIds(string tableName)
        {
            var ret = new List<long>();
            var reader = SqliteHelperMgr.Helper.ExecuteQuery(string.Format("SELECT id FROM {0} WHERE ReadStatus = @ReadStatus", tableName),
                ReadParameter);
            while (reader.Read())
            {
                ret.Add(reader.GetInt64(0));
            }
            reader.Close();
            return ret;
        }

        public static void ProcessFaildIds(List<long> ids, List<object> failedIds)
        {
            // A null failedIds leaves ids unchanged.
            if (failedIds != null)
            {
                foreach (var id in failedIds)
                {
                    // Failed ids may arrive as any numeric type, so each is converted to long
                    // before matching; Remove drops only the first equal id.
                    ids.Remove(Convert.ToInt64(id));
                }
            }
        }

        #endregion

    }
}
