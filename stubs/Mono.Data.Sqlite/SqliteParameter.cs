// Replacement for Mono.Data.Sqlite's SqliteParameter and its collection: copied into Microsoft.Data.Sqlite's at execution.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using MS = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    public sealed class SqliteParameter : DbParameter
    {
        private DbType? _dbType;

        public SqliteParameter() { }
        public SqliteParameter(string parameterName) { ParameterName = parameterName; }
        public SqliteParameter(string parameterName, object value) { ParameterName = parameterName; Value = value; }
        public SqliteParameter(string parameterName, DbType dbType) { ParameterName = parameterName; _dbType = dbType; }

        public override DbType DbType { get { return _dbType ?? DbType.String; } set { _dbType = value; } }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; } = string.Empty;
        public override int Size { get; set; }
        public override string SourceColumn { get; set; } = string.Empty;
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() { _dbType = null; }

        internal MS.SqliteParameter ToInner()
        {
            var p = new MS.SqliteParameter { ParameterName = ParameterName ?? string.Empty, Value = Value ?? DBNull.Value };
            if (_dbType.HasValue) p.DbType = _dbType.Value;
            if (Size > 0) p.Size = Size;
            return p;
        }
    }

    public sealed class SqliteParameterCollection : DbParameterCollection
    {
        private readonly List<SqliteParameter> _items = new List<SqliteParameter>();

        public override int Count => _items.Count;
        public override object SyncRoot => ((ICollection)_items).SyncRoot;

        public new SqliteParameter this[int index] { get { return _items[index]; } set { _items[index] = value; } }
        public new SqliteParameter this[string name] { get { return _items[IndexOf(name)]; } set { _items[IndexOf(name)] = value; } }

        public SqliteParameter Add(SqliteParameter parameter) { _items.Add(parameter); return parameter; }
        public SqliteParameter Add(string parameterName, DbType dbType) { return Add(new SqliteParameter(parameterName, dbType)); }
        public override int Add(object value) { _items.Add((SqliteParameter)value); return _items.Count - 1; }
        public override void AddRange(Array values) { foreach (var v in values) Add(v); }
        public void AddRange(SqliteParameter[] values) { _items.AddRange(values); }
        public override void Clear() { _items.Clear(); }
        public override bool Contains(object value) { return _items.Contains(value as SqliteParameter); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)_items).CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
        public override int IndexOf(object value) { return _items.IndexOf(value as SqliteParameter); }
        public override int IndexOf(string parameterName) { return _items.FindIndex(p => p.ParameterName == parameterName); }
        public override void Insert(int index, object value) { _items.Insert(index, (SqliteParameter)value); }
        public override void Remove(object value) { _items.Remove(value as SqliteParameter); }
        public override void RemoveAt(int index) { _items.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { _items.RemoveAt(IndexOf(parameterName)); }
        protected override DbParameter GetParameter(int index) { return _items[index]; }
        protected override DbParameter GetParameter(string parameterName) { return _items[IndexOf(parameterName)]; }
        protected override void SetParameter(int index, DbParameter value) { _items[index] = (SqliteParameter)value; }
        protected override void SetParameter(string parameterName, DbParameter value) { _items[IndexOf(parameterName)] = (SqliteParameter)value; }

        internal void CopyInto(MS.SqliteParameterCollection target)
        {
            target.Clear();
            foreach (var p in _items) target.Add(p.ToInner());
        }
    }
}
