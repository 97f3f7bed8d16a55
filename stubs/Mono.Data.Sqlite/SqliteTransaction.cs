// Replacement for Mono.Data.Sqlite's SqliteTransaction: hands on to Microsoft.Data.Sqlite.
using System.Data;
using System.Data.Common;
using MS = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    public sealed class SqliteTransaction : DbTransaction
    {
        internal readonly MS.SqliteTransaction Inner;
        private SqliteConnection _connection;

        internal SqliteTransaction(SqliteConnection connection, MS.SqliteTransaction inner)
        {
            _connection = connection;
            Inner = inner;
        }

        public new SqliteConnection Connection => _connection;
        protected override DbConnection DbConnection => _connection;
        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;

        public override void Commit() { SqliteException.Run(() => { Inner.Commit(); return 0; }); Finish(); }
        public override void Rollback() { SqliteException.Run(() => { Inner.Rollback(); return 0; }); Finish(); }

        private void Finish()
        {
            if (_connection != null && _connection.ActiveTransaction == this) _connection.ActiveTransaction = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) { Inner.Dispose(); Finish(); _connection = null; }
            base.Dispose(disposing);
        }
    }
}
