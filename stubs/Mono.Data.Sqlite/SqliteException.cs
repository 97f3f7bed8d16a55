// Replacement for Mono.Data.Sqlite's SqliteException and SQLiteErrorCode: carries the SQLite result code.
using System;
using System.Data.Common;
using MS = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    public enum SQLiteErrorCode
    {
        Ok = 0,
        Error = 1,
        Constraint = 19,
    }

    public sealed class SqliteException : DbException
    {
        public SqliteException(SQLiteErrorCode errorCode, string message, Exception inner = null) : base(message, inner)
        {
            ErrorCode = errorCode;
        }

        public new SQLiteErrorCode ErrorCode { get; }

        // Runs a Microsoft.Data.Sqlite call and rethrows its errors as this type, primary result code kept.
        internal static T Run<T>(Func<T> call)
        {
            try { return call(); }
            catch (MS.SqliteException e) { throw new SqliteException((SQLiteErrorCode)(e.SqliteErrorCode & 0xFF), e.Message, e); }
        }
    }
}
