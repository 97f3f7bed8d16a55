/*
 * Keeps the player's battle reports in a per-player, per-host SQLite table and mirrors a page of
 * them in memory for the UI. UpdateHostNameMd5 must run first to set the table name, and Init then
 * loads the first 50 rows. SyncBattleReport makes sure the table exists, sends the largest local
 * id to the server and merges the returned reports: new ones are prepended in memory, saved in one
 * transaction and announced with MSG_BattleReportUpdate. Read, ReadAll, DeleteAll and Collect
 * change the table and the in-memory copies together and broadcast the same message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SqliteORM;
using Mono.Data.Sqlite;
using System.Data.Common;
using System.Linq;
using Dravinix;
using Dravinix.GameFramework;
using Dravinix.MiniJSON;
using Dravinix.Common;

namespace Dravinix
{
    public class BattleReportHandler : MonoSingleton<BattleReportHandler>
    {
        /// <summary>
        /// The AUTOINCREMENT key makes SQLite track the highest issued id in sqlite_sequence, which
        /// GetLocalReportId reads as the sync point.
        /// </summary>
        private const string CreateTableSql = @"CREATE TABLE IF NOT EXISTS {0} (
                                    id    INTEGER NOT NULL,
                                    GameMode INTEGER NOT NULL,
                                    GameResult  INTEGER NOT NULL,
                                    BattleDetail TEXT NOT NULL,
                                    ResultDetail TEXT NOT NULL,
                                    CreateAt  INTEGER NOT NULL,
                                    PlayerId    INTEGER NOT NULL,
                                    ReadStatus    INTEGER NOT NULL,
                                    FriendlyFlag INTEGER NOT NULL,
                                    Collect INTEGER NOT NULL,
                                    PRIMARY KEY(id AUTOINCREMENT)
                                )";

        /// <summary>
        /// Set only by UpdateHostNameMd5 and formatted straight into every SQL statement, so it
        /// stays null until that call.
        /// </summary>
        [ShowInInspector] string _tableName;
        //ui上显示的queue
        public List<BattleReport> BattleReports;



        protected override void Construct()
        {
        }

        protected override void Release()
        {
        }

        [InspectorButton]
        public void SyncBattleReport()
        {
            // The table must exist before syncing, because saving the result inserts into it.
            CreateTableIfNotExist();
            var id = GetLocalReportId();
            AsyncJsonRPC.Request("MailLogic:SyncBattleReport", id)
                    .OnRequestSuccess(UpdateSyncBattleReportResult);
        }

        public void UpdateSyncBattleReportResult(JsonRPCResult result)
        {
            var mailRawList = result["BattleReports"] as List<object>;
            // A result without a BattleReports list skips the merge, the save and the broadcast.
            if (mailRawList != null)
            {
                var mailList = new List<BattleReport>();
                foreach (Dictionary<string, object> raw in mailRawList)
                {
                    var mail = new BattleReport(_tableName);
                    mail.Import(raw);
                    // Duplicates are found by id only against the in-memory list, not against the
                    // table.
                    if (!ReportExist(mail))
                    {
                        mailList.Add(mail);
                    }
                }
                // Newest first by CreateAt, so a report at 300 comes before one at 200; the whole
                // list is sorted the same way after the insert.
                mailList.Sort((x, y) => -x.CreateAt.CompareTo(y.CreateAt));
                BattleReports?.InsertRange(0, mailList);
                Sort();

                // Only the new reports are saved; if any insert throws, the transaction is rolled
                // back and the error logged.
                SaveReports(mailList);

                Broadcast();
            }
        }

        bool ReportExist(BattleReport battleReport)
        {
            if (BattleReports != null)
            {
                foreach (var report in BattleReports)
                {
                    if (report.id == battleReport.id)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        void SaveReports(IEnumerable<BattleReport> reports)
        {
            var transaction = SqliteHelperMgr.Helper.BeginTransaction();
            try
            {
                foreach (var report in reports)
                {
                    SqliteHelperMgr.Helper.Insert(report, true);
                }
                transaction.Commit();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                transaction.Rollback();
            }
        }

        public long GetLocalReportId()
        {
            // The shared helper returns the seq recorded for this table, or 0 when the table or
            // its sequence row is missing.
            return MailHandler.GetLocalMaxMailId(_tableName);
        }

        public void CreateTableIfNotExist()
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
                    Debugger.LogError(sql);
                    Debug.LogException(e);
                    throw;
                }
            }
            // A table without FriendlyFlag gets the column with default 0, so its existing rows
            // still satisfy NOT NULL.
            if (!SqliteHelperMgr.Helper.HasColumn(_tableName, "FriendlyFlag"))
            {
                var sql = string.Format("ALTER TABLE {0} ADD COLUMN FriendlyFlag tinyint(1) NOT NULL DEFAULT 0", _tableName);
                SqliteHelperMgr.Helper.ExecuteSql(sql, true);
            }
        }

        public void UpdateHostNameMd5(string hostNameMd5)
        {
            // Example: player 42 with hash abc gives battlereport_v320_42_abc, so each player and
            // host has a separate table.
            _tableName = "battlereport_v320_" + ClientData.PlayerId + "_" + hostNameMd5;
        }

        //First Open
        //MailHandler.Init 第一次
        public void Init()
        {
            UpdateHostNameMd5(MailHandler.HostNameMd5);
            // Page 0 with limit 50 yields LIMIT 0,50, the first fifty rows.
            BattleReports = LoadBattleReport(0, 50);
            // This sort by CreateAt alone replaces the collected-first order that the query
            // returned.
            Sort();
        }


        //Get Local Mails
        //加载本地信件
        private List<BattleReport> LoadBattleReport(int page = 0, int limit = 50)
        {
            var res = new List<BattleReport>();
            if (!SqliteHelperMgr.Helper.HasTable(_tableName))
            {
                return new List<BattleReport>();
            }
            // Rows come collected first, then newest first, starting at offset page * limit.
            var reader = SqliteHelperMgr.Helper.ExecuteQuery(string.Format(
                    "SELECT * FROM {0} ORDER BY Collect DESC, CreateAt DESC LIMIT {1},{2} ",
                    _tableName, page * limit, (page + 1) * limit));
            while (reader.Read())
            {
                BattleReport report = new BattleReport(_tableName);
                report.Import(reader);

                res.Add(report);
            }
            reader.Close();
            return res;
        }

        private void Sort()
        {
            BattleReports?.Sort((x, y) => -x.CreateAt.CompareTo(y.CreateAt));
        }

        public void Read(BattleReport battleReport)
        {
            var id = battleReport.id;
            // The in-memory report is marked read and the UI notified only when the update touched
            // a row.
            if (MailHandler.SetRead(_tableName, id) > 0)
            {
                battleReport.ReadStatus = 1;
                Broadcast();
            }
        }

        [InspectorButton]
        public void ReadAll()
        {
            // Unread ids come from the table, so rows that are not loaded in memory are marked
            // read in SQLite with no in-memory match.
            var unreadIds = MailHandler.GetAllUnReadIds(_tableName);
            if (unreadIds.Count > 0)
            {
                foreach (var id in unreadIds)
                {
                    foreach (var report in BattleReports)
                    {
                        if (report.id == id)
                        {
                            report.ReadStatus = 1;
                            break;
                        }
                    }
                    MailHandler.SetRead(_tableName, id);
                }
                Broadcast();
            }
        }


        /// <summary>
        /// 删除所有已读战报
        /// </summary>
        public void DeleteAll()
        {
            var ids = new List<long>();
            // Only reports that are read and not collected are removed, from both the table and
            // the in-memory list.
            var reader = SqliteHelperMgr.Helper.ExecuteQuery(string.Format("SELECT id FROM {0} WHERE ReadStatus = @ReadStatus AND Collect = 0", _tableName),
                MailHandler.ReadParameter);
            while (reader.Read())
            {
                ids.Add(reader.GetInt64(0));
            }
            reader.Close();
            if (ids.Count > 0)
            {
                BattleReports.RemoveAll(mail => ids.Contains(mail.id));
                foreach (var id in ids)
                {
                    MailHandler.Delete(_tableName, id);
                }
                Broadcast();
            }
        }



        public int MailsCnt
        {
            // Counts unread reports among those held in memory, and 0 when the list is null.
            get { return BattleReports?.Count(mail => mail != null && mail.ReadStatus == 0) ?? 0; }
        }

        void Broadcast()
        {
            Messenger.Broadcast("MSG_BattleReportUpdate");
        }

        public void Collect(BattleReport battleReport, Action<bool> successTip = null)
        {
            // Toggles between 0 and 1: a collected report (1) becomes 0, and 0 becomes 1.
            int newCollect = 1 - battleReport.Collect;
            Client.BlockedRequest("MailLogic:CollectBattleReport", new object[] { battleReport.id })
                .OnRequestSuccess(_ =>
                {
                    // The local flag changes only after the server request succeeds; the tip still
                    // runs even if no local row was updated, getting true when the report is now
                    // collected.
                    if (MailHandler.SetCollect(_tableName, battleReport.id, newCollect) > 0)
                    {
                        battleReport.Collect = newCollect;
                    }
                    successTip?.Invoke(newCollect == 1);
                    Broadcast();
                });
        }
    }
}
