// The game's own SQLite helper over one open database file: SQL with parameters, queries, tables and DBModel rows (own code written from its users).
using System;
using System.Collections.Generic;
using System.Text;
using Mono.Data.Sqlite;
using UnityEngine;

namespace SqliteORM
{
    public class SqliteHelper
    {
        private readonly SqliteConnection _connection;

        public SqliteHelper(string dbPath)
        {
            DbPath = dbPath;
            _connection = new SqliteConnection("URI=file:" + dbPath);
            _connection.Open();
        }

        public string DbPath { get; }

        // Commands run on this connection join the open transaction until it is committed or rolled back.
        public SqliteTransaction BeginTransaction()
        {
            return _connection.BeginTransaction();
        }

        public bool HasTable(string tableName)
        {
            using (var cmd = Command("SELECT COUNT(*) FROM sqlite_master WHERE type = 'table' AND name = @name",
                new SqliteParameter("@name", tableName)))
                return Convert.ToInt64(cmd.ExecuteScalar()) > 0;
        }

        public bool HasColumn(string tableName, string columnName)
        {
            using (var cmd = Command("PRAGMA table_info(" + Quote(tableName) + ")"))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                    if (string.Equals(reader.GetString(1), columnName, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        // Returns the number of rows changed; with throwOnError false an error is logged and -1 returned.
        public int ExecuteSql(string sql, bool throwOnError = true, params SqliteParameter[] parameters)
        {
            try
            {
                using (var cmd = Command(sql, parameters))
                    return cmd.ExecuteNonQuery();
            }
            catch (Exception e)
            {
                if (throwOnError) throw;
                Debug.LogError(sql);
                Debug.LogException(e);
                return -1;
            }
        }

        // The caller reads and closes the reader.
        public SqliteDataReader ExecuteQuery(string sql, params SqliteParameter[] parameters)
        {
            return Command(sql, parameters).ExecuteReader();
        }

        // Inserts the model's fields as a row of its table; an id of 0 lets SQLite choose it and is then read back.
        public int Insert<T>(DBModel<T> model, bool throwOnError = true) where T : DBModel<T>
        {
            var names = new List<string>();
            var parameters = new List<SqliteParameter>();
            foreach (var field in DBModel<T>.Columns)
            {
                var value = field.GetValue(model);
                if (field.Name == "id" && model.id == 0) continue;
                var p = "@p" + parameters.Count;
                names.Add(Quote(field.Name));
                parameters.Add(new SqliteParameter(p, value is Enum ? Convert.ToInt64(value) : value));
            }
            var sql = new StringBuilder("INSERT INTO ").Append(Quote(model.TableName))
                .Append(" (").Append(string.Join(",", names)).Append(") VALUES (");
            for (int i = 0; i < parameters.Count; i++) sql.Append(i > 0 ? "," : "").Append(parameters[i].ParameterName);
            sql.Append(")");
            var rows = ExecuteSql(sql.ToString(), throwOnError, parameters.ToArray());
            if (rows > 0 && model.id == 0)
                using (var cmd = Command("SELECT last_insert_rowid()"))
                    model.id = Convert.ToInt64(cmd.ExecuteScalar());
            return rows;
        }

        public int Delete<T>(DBModel<T> model, bool throwOnError = true) where T : DBModel<T>
        {
            return ExecuteSql("DELETE FROM " + Quote(model.TableName) + " WHERE id = @id", throwOnError,
                new SqliteParameter("@id", model.id));
        }

        private SqliteCommand Command(string sql, params SqliteParameter[] parameters)
        {
            var cmd = _connection.CreateCommand();
            cmd.CommandText = sql;
            if (parameters != null)
                foreach (var p in parameters)
                    cmd.Parameters.Add(p);
            return cmd;
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
