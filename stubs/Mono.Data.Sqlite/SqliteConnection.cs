// Replacement for Mono.Data.Sqlite's SqliteConnection: hands on to Microsoft.Data.Sqlite (a real SQLite file).
using System;
using System.Data;
using System.Data.Common;
using MS = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    public sealed class SqliteConnection : DbConnection
    {
        internal readonly MS.SqliteConnection Inner;
        internal SqliteTransaction ActiveTransaction;
        private string _connectionString;

        public SqliteConnection() : this(string.Empty) { }

        public SqliteConnection(string connectionString)
        {
            _connectionString = connectionString ?? string.Empty;
            Inner = new MS.SqliteConnection(Translate(_connectionString));
        }

        public override string ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = value ?? string.Empty; Inner.ConnectionString = Translate(_connectionString); }
        }

        public override string Database => Inner.Database;
        public override string DataSource => Inner.DataSource;
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => Inner.State;

        public override void ChangeDatabase(string databaseName) { Inner.ChangeDatabase(databaseName); }
        public override void Open() { SqliteException.Run(() => { Inner.Open(); return 0; }); }

        public override void Close()
        {
            if (ActiveTransaction != null) ActiveTransaction.Dispose();
            Inner.Close();
        }

        public new SqliteTransaction BeginTransaction() { return (SqliteTransaction)BeginDbTransaction(IsolationLevel.Unspecified); }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            var inner = SqliteException.Run(() => Inner.BeginTransaction(isolationLevel));
            ActiveTransaction = new SqliteTransaction(this, inner);
            return ActiveTransaction;
        }

        public new SqliteCommand CreateCommand() { return new SqliteCommand(null, this); }
        protected override DbCommand CreateDbCommand() { return CreateCommand(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) { Close(); Inner.Dispose(); }
            base.Dispose(disposing);
        }

        // Turns Mono's forms ("URI=file:path", "Data Source=path;Version=3;" ...) into Microsoft.Data.Sqlite's.
        internal static string Translate(string connectionString)
        {
            string dataSource = null;
            bool readOnly = false, failIfMissing = false;
            foreach (var part in connectionString.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq <= 0) continue;
                string key = part.Substring(0, eq).Trim().ToLowerInvariant().Replace(" ", "");
                string value = part.Substring(eq + 1).Trim();
                switch (key)
                {
                    case "uri":
                    case "datasource":
                    case "filename":
                        dataSource = StripFileScheme(value);
                        break;
                    case "readonly":
                        readOnly = IsTrue(value);
                        break;
                    case "failifmissing":
                        failIfMissing = IsTrue(value);
                        break;
                }
            }
            var b = new MS.SqliteConnectionStringBuilder { Pooling = false };
            if (dataSource != null) b.DataSource = dataSource;
            b.Mode = readOnly ? MS.SqliteOpenMode.ReadOnly : failIfMissing ? MS.SqliteOpenMode.ReadWrite : MS.SqliteOpenMode.ReadWriteCreate;
            return b.ToString();
        }

        private static bool IsTrue(string v) { return v.Equals("true", StringComparison.OrdinalIgnoreCase) || v == "1" || v.Equals("yes", StringComparison.OrdinalIgnoreCase); }

        private static string StripFileScheme(string v)
        {
            if (v.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) v = v.Substring(7);
            else if (v.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) v = v.Substring(5);
            return v;
        }
    }
}
