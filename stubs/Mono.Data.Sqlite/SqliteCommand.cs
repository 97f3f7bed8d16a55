// Replacement for Mono.Data.Sqlite's SqliteCommand: hands on to Microsoft.Data.Sqlite, joining the connection's open transaction as Mono does.
using System.Data;
using System.Data.Common;
using MS = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    public sealed class SqliteCommand : DbCommand
    {
        internal readonly MS.SqliteCommand Inner = new MS.SqliteCommand();
        private SqliteConnection _connection;
        private SqliteTransaction _transaction;
        private readonly SqliteParameterCollection _parameters = new SqliteParameterCollection();

        public SqliteCommand() { }
        public SqliteCommand(string commandText) { CommandText = commandText; }
        public SqliteCommand(SqliteConnection connection) { Connection = connection; }
        public SqliteCommand(string commandText, SqliteConnection connection) { CommandText = commandText; Connection = connection; }
        public SqliteCommand(string commandText, SqliteConnection connection, SqliteTransaction transaction)
        {
            CommandText = commandText; Connection = connection; Transaction = transaction;
        }

        public override string CommandText { get { return Inner.CommandText; } set { Inner.CommandText = value ?? string.Empty; } }
        public override int CommandTimeout { get { return Inner.CommandTimeout; } set { Inner.CommandTimeout = value; } }
        public override CommandType CommandType { get { return Inner.CommandType; } set { Inner.CommandType = value; } }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get { return Inner.UpdatedRowSource; } set { Inner.UpdatedRowSource = value; } }

        public new SqliteConnection Connection
        {
            get { return _connection; }
            set { _connection = value; Inner.Connection = value == null ? null : value.Inner; }
        }
        protected override DbConnection DbConnection { get { return _connection; } set { Connection = (SqliteConnection)value; } }

        public new SqliteTransaction Transaction { get { return _transaction; } set { _transaction = value; } }
        protected override DbTransaction DbTransaction { get { return _transaction; } set { _transaction = (SqliteTransaction)value; } }

        public new SqliteParameterCollection Parameters => _parameters;
        protected override DbParameterCollection DbParameterCollection => _parameters;

        public new SqliteParameter CreateParameter() { return new SqliteParameter(); }
        protected override DbParameter CreateDbParameter() { return CreateParameter(); }

        public override void Cancel() { Inner.Cancel(); }
        public override void Prepare() { Sync(); SqliteException.Run(() => { Inner.Prepare(); return 0; }); }

        public override int ExecuteNonQuery() { Sync(); return SqliteException.Run(() => Inner.ExecuteNonQuery()); }
        public override object ExecuteScalar() { Sync(); return SqliteException.Run(() => Inner.ExecuteScalar()); }
        public new SqliteDataReader ExecuteReader() { return ExecuteReader(CommandBehavior.Default); }
        public new SqliteDataReader ExecuteReader(CommandBehavior behavior) { return (SqliteDataReader)ExecuteDbDataReader(behavior); }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            Sync();
            return new SqliteDataReader(SqliteException.Run(() => Inner.ExecuteReader(behavior)));
        }

        // Copies the parameters over and uses the connection's open transaction (Mono needs none named; Microsoft does).
        private void Sync()
        {
            _parameters.CopyInto(Inner.Parameters);
            var tx = _transaction != null && _transaction.Connection != null ? _transaction
                : _connection == null ? null : _connection.ActiveTransaction;
            Inner.Transaction = tx == null ? null : tx.Inner;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
