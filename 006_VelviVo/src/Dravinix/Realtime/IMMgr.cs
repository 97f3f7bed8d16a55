namespace Dravinix.Realtime
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Threading.Tasks;
    using Mono.Data.Sqlite;
    using Newtonsoft.Json;
    using UnityEngine;
    using Debug = UnityEngine.Debug;

    /// <summary>
    /// Chat store per player: one message table per conversation plus one record table holding
    /// unread count and oldest-synced id per conversation. Logout must run before another ClientId
    /// logs in, since table names are built from it.
    /// </summary>
    public class IMMgr : MonoSingleton<IMMgr>
    {
        /// <summary>
        /// Per conversation, messages kept sorted by id ascending and free of duplicate ids;
        /// MergeMsg is the only place that fills them.
        /// </summary>
        public Dictionary<int, List<Message>> AllMsgs = new Dictionary<int, List<Message>>();

        [ShowInInspector]
        private Dictionary<int, int> UnreadMsgCount = new Dictionary<int, int>();

        /// <summary>
        /// Oldest message id the server has reported per conversation; paging stops once the
        /// requested id is at or below it, and 0 means not known.
        /// </summary>
        [ShowInInspector]
        private Dictionary<int, long> MinMsgId = new Dictionary<int, long>();

        /// <summary>
        /// CreateAt of the newest loaded message per conversation; Logout does not clear it.
        /// </summary>
        public Dictionary<int, long> lastConvTm = new Dictionary<int, long>();

        private const string CreateTableSql = @"CREATE TABLE {0} (
                                    id    INTEGER NOT NULL,
                                    SenderId INTEGER NOT NULL,
                                    Content TEXT NOT NULL,
                                    CreateAt  INTEGER NOT NULL,
                                    ReadStatus INTEGER NOT NULL DEFAULT 0,
                                    PRIMARY KEY(id)
                                )";

        private const string CreateRecordTableSql = @"CREATE TABLE {0} (
                                    id  INTEGER NOT NULL,
                                    ConvId INTEGER NOT NULL,
                                    UnreadCount  INTEGER NOT NULL DEFAULT 0,
                                    MinMsgId INTEGER NOT NULL DEFAULT 0,
                                    PRIMARY KEY(id AUTOINCREMENT)
                                )";

        private const string CreateUniqueConvIdIndexSql = @"CREATE UNIQUE INDEX {0} ON {1} (
                                            ConvId
                                       )";

        private string _recordTableName;
        private bool _inited;

        protected override void Construct()
        {
            // Commands arrive already on the main thread, so database and dictionary work in the
            // handler needs no locking.
            RealtimeMgr.OnCommandReceived += ProcessCmdInMainThread;
            RealtimeMgr.OnDisconnectedEvent += OnDisconnected;
            RealtimeMgr.OnReconnectedEvent += OnReconnected;
        }

        protected override void Release()
        {
            RealtimeMgr.OnCommandReceived -= ProcessCmdInMainThread;
            RealtimeMgr.OnDisconnectedEvent -= OnDisconnected;
            RealtimeMgr.OnReconnectedEvent -= OnReconnected;
        }

        private string GetMsgTableName(int convId)
        {
            return $"im_msg_{RealtimeMgr.Inst.ClientId}_{convId}";
        }

        private string RecordTableName 
        { 
            get
            {
                // Cached for the first ClientId seen; Logout clears it so the next account gets
                // its own table name.
                return _recordTableName ??= "im_record_" + RealtimeMgr.Inst.ClientId; 
            }
        }

        /// <summary>
        /// 退出登录时调用
        /// </summary>
        public void Logout()
        {
            // Resetting _inited lets Init create and load the next account's tables.
            _recordTableName = null;
            _inited = false;
            AllMsgs.Clear();
            UnreadMsgCount.Clear();
            MinMsgId.Clear();
        }

        private void ProcessCmdInMainThread(Dictionary<string, object> dict, string rawMsg)
        {
            string cmd = (string)dict["cmd"];
            if (cmd.Equals("syncMsg", StringComparison.OrdinalIgnoreCase))
            {
                // Conversation 0 is treated as none, so a command without convId is ignored.
                int convId = dict.Get("convId", 0);
                if (convId != 0)
                {
                    // Not awaited; a failure shows only in the returned CommandResult, which is
                    // discarded here.
                    SyncMsg(convId);
                }
            }
        }

        /// <summary>
        /// 初始化表以及获取本地消息
        /// </summary>
        public void Init()
        {
            if (_inited)
            {
                return;
            }
            // The record table must exist before GetLocalMsg reads unread counts from it.
            CreateTable();
            GetLocalMsg();
            _inited = true;
        }

        private void CreateTable()
        {
            if (!SqliteHelperMgr.Helper.HasTable(RecordTableName))
            {
                string sql = string.Format(CreateRecordTableSql, RecordTableName);
                SqliteHelperMgr.Helper.ExecuteSql(sql);
                // The unique index on ConvId keeps one record row per conversation, which the
                // update-then-insert in SaveMsgs relies on.
                string indexName = RecordTableName + "_convid_index";
                sql = string.Format(CreateUniqueConvIdIndexSql, indexName, RecordTableName);
                SqliteHelperMgr.Helper.ExecuteSql(sql);
            }
        }
        /// <summary>
        /// 获取本地消息
        /// </summary>
        public void GetLocalMsg()
        {
            List<int> convIds = GetAllConvIds();
            if (convIds.Count == 0)
            {
                return;
            }
            foreach (int convId in convIds)
            {
                string msgTablename = GetMsgTableName(convId);
                if (!SqliteHelperMgr.Helper.HasTable(msgTablename))
                {
                    continue;
                }
                // Takes only the newest 20 rows; older ones are paged in by LoadLocalMsg.
                SqliteDataReader dataReader = SqliteHelperMgr.Helper.ExecuteQuery($"SELECT * FROM {msgTablename} ORDER BY id DESC LIMIT 20");
                try
                {
                    var msgs = new List<Message>();
                    while (dataReader.Read())
                    {
                        var msg = new Message(msgTablename);
                        msg.Import(dataReader);
                        msg.WrapperMsg();
                        msgs.Add(msg);
                    }
                    MergeMsg(convId, msgs, false);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                finally
                {
                    dataReader.Close();
                }
                // Unread count and oldest id come from the record table, not from the 20 loaded
                // rows, so they cover messages not yet in memory.
                LoadUnreadAndUnsyncMsgCount(convId, out int unreadMsgCount, out long minMsgId);
                MinMsgId[convId] = minMsgId;
                UnreadMsgCount[convId] = unreadMsgCount;
            }
        }

        public void SyncAllMsg()
        {
            List<int> convIds = GetAllConvIds();
            if (convIds.Count == 0)
            {
                return;
            }
            // convId - maxId
            Dictionary<int, long> convInfo = new Dictionary<int, long>(convIds.Count);
            foreach (int convId in convIds)
            {
                long maxMsgId = 0;
                string msgTablename = GetMsgTableName(convId);
                if (SqliteHelperMgr.Helper.HasTable(msgTablename))
                {
                    // MAX(id) on an empty table gives NULL, which is not a long, so maxMsgId stays
                    // 0 and the server is asked for everything.
                    SqliteDataReader dataReader = SqliteHelperMgr.Helper.ExecuteQuery($"SELECT MAX(id) FROM {msgTablename}");
                    try
                    {
                        while (dataReader.Read())
                        {
                            if (dataReader.GetValue(0) is long)
                            {
                                maxMsgId = dataReader.GetInt64(0);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    finally
                    {
                        dataReader.Close();
                    }
                }
                // Conversations with no local table are still sent with 0 so the server can return
                // their full history.
                convInfo[convId] = maxMsgId;
            }
            RealtimeMgr.Inst.Realtime.RunCommandAsync("SyncConvsMsg", new Dictionary<string, object>
            {
                { "conv", convInfo }
            }).OnCommandSuccess(t =>
            {
                if (t.ContainsKey("data"))
                {
                    ProcessConvs(t["data"] as Dictionary<string, object>);
                    foreach (var convId in convIds)
                    {
                        // Every known conversation is told to refresh, not just the ones present
                        // in the reply.
                        Messenger<int, bool>.Broadcast("UpdateConvMsg", convId, false);
                    }
                }
            });
        }

        private static bool ContainMsg(List<Message> msgs, Message msg)
        {
            foreach (var message in msgs)
            {
                if (msg.id == message.id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Skips ids already held, sorts ascending, and updates lastConvTm. With isNewMsg the
        /// unread count grows by the whole incoming list, including ids that were already in
        /// memory.
        /// </summary>
        private void MergeMsg(int convId, List<Message> msgs, bool isNewMsg)
        {
            if (msgs == null || msgs.Count == 0)
            {
                return;
            }
            if (!AllMsgs.ContainsKey(convId))
            {
                AllMsgs[convId] = new List<Message>(msgs.Count);
            }
            foreach (var msg in msgs)
            {
                if (ContainMsg(AllMsgs[convId], msg))
                {
                    continue;
                }
                AllMsgs[convId].Add(msg);
            }
            // Local pages arrive newest-first and server batches in any order, so a full sort
            // restores ascending id order.
            AllMsgs[convId].Sort((x, y) => x.id.CompareTo(y.id));
            if (AllMsgs[convId].Count > 0)
            {
                lastConvTm[convId] = AllMsgs[convId][AllMsgs[convId].Count - 1].CreateAt;
            }

            if (isNewMsg)
            {
                if (UnreadMsgCount.ContainsKey(convId))
                {
                    // Example: 3 unread plus a batch of 2 gives 5.
                    UnreadMsgCount[convId] += msgs.Count;
                }
                else
                {
                    UnreadMsgCount[convId] = msgs.Count;
                }
            }
        }

        static List<int> GetAllConvIds()
        {
            var convIds = new List<int>();
            foreach (var playerFriendInfo in ProfileMgr.FriendSysProfile.GetFriendList())
            {
                if (playerFriendInfo.convId != 0)
                {
                    convIds.Add(playerFriendInfo.convId);
                }
            }
            
            // The team conversation counts only while the player is in a team and it has a nonzero
            // id.
            if (Singleton<UserProfile>.Inst.InTeam
                && ProfileMgr.TeamProfile.ConvId != 0)
            {
                convIds.Add(ProfileMgr.TeamProfile.ConvId);
            }

            return convIds;
        }

        /// <summary>
        /// Asks the server for everything newer than the local maximum id; the table is created
        /// first so MAX(id) has something to query.
        /// </summary>
        private async Task<CommandResult> SyncMsg(int convId)
        {
            long localMaxId = 0;
            string msgTablename = GetMsgTableName(convId);
            if (!SqliteHelperMgr.Helper.HasTable(msgTablename))
            {
                SqliteHelperMgr.Helper.ExecuteSql(string.Format(CreateTableSql, msgTablename));
            }

            SqliteDataReader dataReader = SqliteHelperMgr.Helper.ExecuteQuery($"SELECT MAX(id) FROM {msgTablename}");
            try
            {
                while (dataReader.Read())
                {
                    if (dataReader.GetValue(0) is long)
                    {
                        localMaxId = dataReader.GetInt64(0);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                dataReader.Close();
            }
            CommandResult result = await RealtimeMgr.Inst.Realtime.RunCommandAsync("SyncConvMsg", new Dictionary<string, object>() { { "convId", convId }, { "localId", localMaxId } });
            if (result.Success && result.ContainsKey("data"))
            {
                ProcessConvs(result["data"] as Dictionary<string, object>);
                // The true flag marks the refresh as caused by a pushed sync, unlike the false
                // sent for local loads and full syncs.
                Messenger<int, bool>.Broadcast("UpdateConvMsg", convId, true);
            }
            return result;
        }

        /// <summary>
        /// 加载本地消息(前翻页)
        /// </summary>
        public void LoadLocalMsg(int convId, long msgId)
        {
            // msgId at or below the known oldest id means there is nothing older to fetch locally
            // or remotely.
            if (msgId <= GetMinMsgId(convId))
            {
                return;
            }
            var getMore = false;
            string msgTablename = GetMsgTableName(convId);
            if (SqliteHelperMgr.Helper.HasTable(msgTablename))
            {
                // Returns the 20 ids just below msgId, newest first.
                SqliteDataReader dataReader = SqliteHelperMgr.Helper.ExecuteQuery($"SELECT * FROM {msgTablename} WHERE id < @msgId ORDER BY id DESC LIMIT 20",
                    new SqliteParameter("@msgId") { Value = msgId });
                try
                {
                    var msgs = new List<Message>();
                    while (dataReader.Read())
                    {
                        var msg = new Message(msgTablename);
                        msg.Import(dataReader);
                        msg.WrapperMsg();
                        msgs.Add(msg);
                    }
                    MergeMsg(convId, msgs, false);
                    if (msgs.Count > 0)
                    {
                        getMore = true;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                finally
                {
                    dataReader.Close();
                }
            }
            // An empty local page falls back to the server; its own refresh happens only through
            // ProcessConvs, not a broadcast here.
            if (!getMore)
            {
                GetMoreMsg(convId, msgId);
            }
            else
            {
                Messenger<int, bool>.Broadcast("UpdateConvMsg", convId, false);
            }
        }

        private void ProcessConvs(Dictionary<string, object> data)
        {
            if (data != null)
            {
                foreach (KeyValuePair<string, object> kv in data)
                {
                    // Reply keys are conversation ids as strings; a non-numeric key throws out of
                    // the whole loop.
                    var convId = Convert.ToInt32(kv.Key);
                    var convInfo = kv.Value as Dictionary<string, object>;
                    if (convInfo != null)
                    {
                        var msgs = convInfo.ContainsKey("msgs") ? convInfo["msgs"] as List<object> : null;
                        // A missing minMsgId is stored as 0 in the record table but does not
                        // overwrite the in-memory MinMsgId.
                        var minMsgId = convInfo.ContainsKey("minMsgId") ? Convert.ToInt64(convInfo["minMsgId"]) : 0;
                        ProcessMsgs(msgs, minMsgId, convId);
                    }
                }
            }
        }

        [InspectorButton]
        private async Task<CommandResult> GetMoreMsg(int convId, long lastMsgId)
        {
            string msgTablename = GetMsgTableName(convId);
            if (!SqliteHelperMgr.Helper.HasTable(msgTablename))
            {
                SqliteHelperMgr.Helper.ExecuteSql(string.Format(CreateTableSql, msgTablename));
            }

            CommandResult result = await RealtimeMgr.Inst.Realtime.RunCommandAsync("GetMoreMsg", new Dictionary<string, object>() { { "convId", convId }, { "msgId", lastMsgId } });
            if (result.Success)
            {
                // Unlike SyncMsg, "data" is read without checking it exists.
                ProcessConvs(result["data"] as Dictionary<string, object>);
            }
            return result;
        }

        private void ProcessMsgs(List<object> list, long minMsgId, int convId)
        {
            List<Message> msgs = null;
            if (list != null && list.Count > 0)
            {
                var tablename = GetMsgTableName(convId);
                msgs = new List<Message>(list.Count);
                long maxID = 0;
                // Every list entry must be a dictionary with id, from, data and timestamp, or the
                // cast or lookup throws.
                foreach (Dictionary<string, object> dict in list)
                {
                    var msg = new Message(tablename)
                    {
                        id = Convert.ToInt64(dict["id"]),
                        SenderId = Convert.ToInt32(dict["from"]),
                        Content = (string)dict["data"],
                        CreateAt = Convert.ToInt64(dict["timestamp"]),
                    };
                    if (msg.id > maxID)
                    {
                        maxID = msg.id;
                    }
                    msg.WrapperMsg();
                    msgs.Add(msg);
                }
            }

            // Memory is updated only after the batch is written, so a rolled-back write leaves
            // memory unchanged; SaveMsgs also removes duplicates from msgs first.
            if (SaveMsgs(msgs, minMsgId, convId))
            {
                if (minMsgId != 0)
                {
                    MinMsgId[convId] = minMsgId;
                }
                // Called even when msgs is null, which MergeMsg treats as nothing to add.
                MergeMsg(convId, msgs, true);
            }
        }

        /// <summary>
        /// Inserts messages and upserts the conversation's record row in one transaction; returns
        /// false after rollback so callers skip the in-memory merge.
        /// </summary>
        private bool SaveMsgs(List<Message> msgs, long minMsgId, int convId)
        {
            SqliteTransaction transaction = SqliteHelperMgr.Helper.BeginTransaction();
            try
            {
                string msgTablename = GetMsgTableName(convId);
                if (!SqliteHelperMgr.Helper.HasTable(msgTablename))
                {
                    SqliteHelperMgr.Helper.ExecuteSql(string.Format(CreateTableSql, msgTablename));
                }
                var cnt = 0;
                if (msgs != null)
                {
                    var needRemovedIds = new List<long>();
                    foreach (var msg in msgs)
                    {
                        try
                        {
                            SqliteHelperMgr.Helper.Insert(msg, true);
                        }
                        catch (SqliteException e)
                        {
                            // 消息重复
                            if (e.ErrorCode != SQLiteErrorCode.Constraint)
                            {
                                // Any other SQLite error aborts the batch and rolls everything
                                // back.
                                throw e;
                            }
                            needRemovedIds.Add(msg.id);
                        }
                    }
                    msgs.RemoveAll(msg => needRemovedIds.Contains(msg.id));
                    // Number of messages actually new to the database.
                    cnt = msgs.Count;
                }
             

                string sql = "UPDATE {0} SET  MinMsgId = @MinMsgId WHERE ConvId = @ConvId";
                // Only MinMsgId is updated on an existing row; the @UnreadCount parameter is
                // unused in this statement, so the stored unread count is not raised here.
                var rowsAffected = SqliteHelperMgr.Helper.ExecuteSql(string.Format(sql, RecordTableName), true,
                    new SqliteParameter("@ConvId") { Value = convId },
                    new SqliteParameter("@MinMsgId") { Value = minMsgId },
                    new SqliteParameter("@UnreadCount") { Value = cnt });
                // No row yet: the first batch creates it, with the new-message count as its unread
                // count.
                if (rowsAffected == 0)
                {
                    sql = "INSERT INTO {0} (ConvId,UnreadCount,MinMsgId) VALUES (@ConvId, @UnreadCount,@MinMsgId)";
                    SqliteHelperMgr.Helper.ExecuteSql(string.Format(sql, RecordTableName), true,
                        new SqliteParameter("@ConvId") { Value = convId },
                        new SqliteParameter("@MinMsgId") { Value = minMsgId },
                        new SqliteParameter("@UnreadCount") { Value = cnt }
                    );
                }
                transaction.Commit();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                transaction.Rollback();
                return false;
            }
        }

        private void LoadUnreadAndUnsyncMsgCount(int convId, out int unreadMsgCount, out long minMsgId)
        {
            unreadMsgCount = 0;
            minMsgId = 0;
            SqliteDataReader
                dataReader = SqliteHelperMgr.Helper.ExecuteQuery($"SELECT UnreadCount,MinMsgId FROM {RecordTableName} WHERE ConvId = @ConvId",
                    new SqliteParameter("@ConvId") { Value = convId });
            try
            {
                // ConvId is unique, so at most one row is read; none leaves both values 0.
                while (dataReader.Read())
                {
                    unreadMsgCount = dataReader.GetInt32(0);
                    minMsgId = dataReader.GetInt64(1);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                dataReader.Close();
            }
        }

        public void ReadConv(int convId)
        {
            try
            {
                // Clears the stored and in-memory counts together so a restart does not bring back
                // the unread badge.
                SqliteHelperMgr.Helper.ExecuteSql($"UPDATE {RecordTableName} SET UnreadCount = 0 WHERE ConvId = @ConvId", 
                    true, new SqliteParameter("@ConvId") { Value = convId });
                UnreadMsgCount[convId] = 0;
                Messenger<int>.Broadcast("ReadConvMsg", convId);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private void OnDisconnected()
        {
        }

        private void OnReconnected()
        {
        }

        public List<Message> GetMsgs(int convId)
        {
            if (AllMsgs.ContainsKey(convId))
            {
                // Returns the live list; callers that change it change the cache.
                return AllMsgs[convId];
            }
            return null;
        }

        public int GetUnreadMsgCount(int convId)
        {
            if (UnreadMsgCount.ContainsKey(convId))
            {
                return UnreadMsgCount[convId];
            }
            return 0;
        }

        public int GetUnreadMsgCount(List<int> convIds)
        {
            int total = 0;
            foreach(var convId in convIds)
            {
                if (UnreadMsgCount.ContainsKey(convId))
                {
                    total += UnreadMsgCount[convId];
                }
            }
            return total;
        }

        public int GetUnreadMsgCount()
        {
            int total = 0;
            foreach(var kv in UnreadMsgCount)
            {
                total = total + kv.Value;
            }
            return total;
        }

        public bool HasUnreadMsg(int convId)
        {
            return GetUnreadMsgCount(convId) > 0;
        }

        public bool HasUnreadMsg()
        {
            foreach (var kv in UnreadMsgCount)
            {
                if(kv.Value > 0)
                {
                    return true;
                }
            }
            return false;
        }

        public long GetMinMsgId(int convId)
        {
            if (!MinMsgId.ContainsKey(convId))
            {
                return 0;
            }
            return MinMsgId[convId];
        }
    }
}
