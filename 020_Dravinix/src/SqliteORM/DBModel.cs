// The game's own row model over SQLite: a row of table TableName whose columns are the public fields of T (own code written from its users).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Reflection;
using Dravinix.MiniJSON;

namespace SqliteORM
{
    public abstract class DBModel<T> where T : DBModel<T>
    {
        // Row id; the primary key of every table these models live in.
        public long id;

        // Public instance fields are the columns (properties and non-public fields are not stored).
        internal static readonly FieldInfo[] Columns = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance);

        protected DBModel(string tableName)
        {
            TableName = tableName;
        }

        public string TableName { get; }

        // Fills the fields from a row read from the table (columns without a field are skipped).
        public void Import(IDataRecord reader)
        {
            for (int i = 0; i < reader.FieldCount; i++)
            {
                var field = Find(reader.GetName(i));
                if (field != null && !reader.IsDBNull(i)) Set(field, reader.GetValue(i));
            }
        }

        // Fills the fields from a server record (keys matched to field names, case ignored).
        public void Import(Dictionary<string, object> dict)
        {
            if (dict == null) return;
            foreach (var pair in dict)
            {
                var field = Find(pair.Key);
                if (field != null && pair.Value != null) Set(field, pair.Value);
            }
        }

        internal static FieldInfo Find(string name)
        {
            foreach (var f in Columns)
                if (string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)) return f;
            return null;
        }

        private void Set(FieldInfo field, object value)
        {
            var type = field.FieldType;
            object v;
            if (type.IsInstanceOfType(value)) v = value;
            else if (type == typeof(string)) v = value is IDictionary || value is IList ? Json.Serialize(value) : Convert.ToString(value, CultureInfo.InvariantCulture);
            else if (type.IsEnum) v = value is string s ? Enum.Parse(type, s, true) : Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            else if (type == typeof(bool) && value is string b) v = b == "1" || b.Equals("true", StringComparison.OrdinalIgnoreCase);
            else v = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            field.SetValue(this, v);
        }
    }
}
