// Stand-in for the FreeSql ORM: the members torveNex.DB calls, over Microsoft.Data.Sqlite.
// One table per entity class (its name), one column per public property; tables are created on
// first use when auto-sync is on. Where filters run on the rows read back; all values are
// parameters.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using FreeSql.DataAnnotations;
using Microsoft.Data.Sqlite;

namespace FreeSql
{
    public enum DataType { Sqlite }

    public class FreeSqlBuilder
    {
        private string connectionString;
        private bool autoSync;

        public FreeSqlBuilder UseConnectionString(DataType dataType, string connectionString)
        {
            this.connectionString = connectionString;
            return this;
        }

        public FreeSqlBuilder UseAutoSyncStructure(bool value)
        {
            autoSync = value;
            return this;
        }

        public IFreeSql Build() => new IFreeSql(connectionString, autoSync);
    }

    public class DbTableInfo
    {
        public string Name { get; set; }
    }

    public class IFreeSql
    {
        private readonly string dataSource;
        private readonly List<string> pragmas = new List<string>();
        private readonly bool autoSync;
        private readonly HashSet<Type> synced = new HashSet<Type>();

        internal IFreeSql(string connectionString, bool autoSync)
        {
            SQLitePCL.Batteries_V2.Init();
            this.autoSync = autoSync;
            // Keys Microsoft.Data.Sqlite does not know become PRAGMAs run on each connection.
            foreach (var part in connectionString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = part.Split(new[] { '=' }, 2);
                var key = kv[0].Trim().Replace(" ", "").ToLowerInvariant();
                var value = kv.Length > 1 ? kv[1].Trim() : "";
                if (key == "datasource") dataSource = value;
                else if (key == "journalmode") pragmas.Add("journal_mode=" + value);
                else if (key == "synchronous") pragmas.Add("synchronous=" + value);
                else if (key == "busytimeout") pragmas.Add("busy_timeout=" + int.Parse(value));
            }
        }

        public IFreeSql DbFirst => this;

        internal SqliteConnection Open()
        {
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = dataSource }.ToString());
            connection.Open();
            foreach (var pragma in pragmas)
                Execute(connection, "PRAGMA " + pragma, null);
            return connection;
        }

        internal static int Execute(SqliteConnection connection, string sql, IEnumerable<KeyValuePair<string, object>> parameters)
        {
            using (var command = Command(connection, sql, parameters))
                return command.ExecuteNonQuery();
        }

        internal static SqliteCommand Command(SqliteConnection connection, string sql, IEnumerable<KeyValuePair<string, object>> parameters)
        {
            var command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var p in parameters ?? Enumerable.Empty<KeyValuePair<string, object>>())
                command.Parameters.AddWithValue("@" + p.Key, p.Value ?? DBNull.Value);
            return command;
        }

        internal static IEnumerable<PropertyInfo> Columns(Type type) =>
            type.GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetCustomAttribute<ColumnAttribute>()?.IsIgnore != true);

        internal static PropertyInfo Key(Type type) =>
            Columns(type).FirstOrDefault(p => p.GetCustomAttribute<ColumnAttribute>()?.IsPrimary == true);

        // A text key marked identity (ComputerDataInfo.Id) is a plain primary key the row supplies.
        internal static bool IsIdentity(PropertyInfo p) => p.GetCustomAttribute<ColumnAttribute>()?.IsIdentity == true && p.PropertyType != typeof(string);

        internal void Sync(SqliteConnection connection, Type type)
        {
            if (!autoSync || type == typeof(object) || type.GetCustomAttribute<TableAttribute>()?.DisableSyncStructure == true || !synced.Add(type))
                return;
            var columns = Columns(type).Select(p =>
            {
                var column = p.GetCustomAttribute<ColumnAttribute>();
                var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                var sqlType = t == typeof(string) || t == typeof(DateTime) || t == typeof(Guid) ? "TEXT"
                    : t == typeof(double) || t == typeof(float) || t == typeof(decimal) ? "REAL" : "INTEGER";
                return $"\"{p.Name}\" {sqlType}"
                    + (IsIdentity(p) ? " PRIMARY KEY AUTOINCREMENT" : column?.IsPrimary == true ? " PRIMARY KEY" : "")
                    + (column?.IsNullable == false ? " NOT NULL" : "");
            });
            Execute(connection, $"CREATE TABLE IF NOT EXISTS \"{type.Name}\" ({string.Join(", ", columns)})", null);
        }

        internal static object ToValue(object value, Type type)
        {
            if (value == null || value is DBNull) return null;
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (t == typeof(DateTime)) return DateTime.Parse(value.ToString());
            if (t == typeof(Guid)) return Guid.Parse(value.ToString());
            if (t.IsEnum) return Enum.ToObject(t, value);
            return Convert.ChangeType(value, t);
        }

        internal static List<T> Read<T>(SqliteCommand command)
        {
            var list = new List<T>();
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var item = Activator.CreateInstance<T>();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        var property = typeof(T).GetProperty(reader.GetName(i));
                        if (property != null && property.CanWrite && !reader.IsDBNull(i))
                            property.SetValue(item, ToValue(reader.GetValue(i), property.PropertyType));
                    }
                    list.Add(item);
                }
            }
            return list;
        }

        public Insert<T> Insert<T>(T item) where T : class => new Insert<T>(this, new List<T> { item });
        public Insert<T> Insert<T>(List<T> items) where T : class => new Insert<T>(this, items);
        public Update<T> Update<T>() where T : class => new Update<T>(this);
        public Delete<T> Delete<T>() where T : class => new Delete<T>(this);
        public Select<T> Select<T>() where T : class => new Select<T>(this);

        public List<DbTableInfo> GetTablesByDatabase()
        {
            using (var connection = Open())
            using (var command = Command(connection, "SELECT name AS Name FROM sqlite_master WHERE type = 'table'", null))
                return Read<DbTableInfo>(command);
        }
    }

    public class Insert<T> where T : class
    {
        private readonly IFreeSql fsql;
        private readonly List<T> items;
        internal Insert(IFreeSql fsql, List<T> items) { this.fsql = fsql; this.items = items; }

        public int ExecuteAffrows()
        {
            var columns = IFreeSql.Columns(typeof(T)).Where(p => !IFreeSql.IsIdentity(p)).ToList();
            var sql = $"INSERT INTO \"{typeof(T).Name}\" ({string.Join(", ", columns.Select(c => $"\"{c.Name}\""))}) VALUES ({string.Join(", ", columns.Select(c => "@" + c.Name))})";
            using (var connection = fsql.Open())
            using (var transaction = connection.BeginTransaction())
            {
                fsql.Sync(connection, typeof(T));
                int rows = 0;
                foreach (var item in items)
                    rows += IFreeSql.Execute(connection, sql, columns.Select(c => new KeyValuePair<string, object>(c.Name, c.GetValue(item))));
                transaction.Commit();
                return rows;
            }
        }
    }

    public class Update<T> where T : class
    {
        private readonly IFreeSql fsql;
        private readonly List<T> items = new List<T>();
        internal Update(IFreeSql fsql) { this.fsql = fsql; }

        public Update<T> SetSource(T item) { items.Add(item); return this; }
        public Update<T> SetSource(List<T> source) { items.AddRange(source); return this; }

        /// <summary>Each item's row is found by its primary key.</summary>
        public int ExecuteAffrows()
        {
            var key = IFreeSql.Key(typeof(T));
            var columns = IFreeSql.Columns(typeof(T)).Where(p => p != key).ToList();
            var sql = $"UPDATE \"{typeof(T).Name}\" SET {string.Join(", ", columns.Select(c => $"\"{c.Name}\" = @{c.Name}"))} WHERE \"{key.Name}\" = @{key.Name}";
            using (var connection = fsql.Open())
            {
                fsql.Sync(connection, typeof(T));
                return items.Sum(item => IFreeSql.Execute(connection, sql, IFreeSql.Columns(typeof(T)).Select(c => new KeyValuePair<string, object>(c.Name, c.GetValue(item)))));
            }
        }
    }

    public class Delete<T> where T : class
    {
        private readonly IFreeSql fsql;
        private Expression<Func<T, bool>> condition;
        internal Delete(IFreeSql fsql) { this.fsql = fsql; }

        public Delete<T> Where(Expression<Func<T, bool>> condition) { this.condition = condition; return this; }

        public int ExecuteAffrows()
        {
            var key = IFreeSql.Key(typeof(T));
            var rows = new Select<T>(fsql).Where(condition).ToList();
            using (var connection = fsql.Open())
                return rows.Sum(row => IFreeSql.Execute(connection, $"DELETE FROM \"{typeof(T).Name}\" WHERE \"{key.Name}\" = @k", new[] { new KeyValuePair<string, object>("k", key.GetValue(row)) }));
        }
    }

    public class Select<T> where T : class
    {
        private readonly IFreeSql fsql;
        private Func<T, bool> condition = _ => true;
        private string sql;
        private object parameters;
        internal Select(IFreeSql fsql) { this.fsql = fsql; }

        public Select<T> Where(Expression<Func<T, bool>> condition)
        {
            this.condition = condition?.Compile() ?? (_ => true);
            return this;
        }

        /// <summary>The SQL replaces the table; the object's properties are its @parameters.</summary>
        public Select<T> WithSql(string sql, object parms = null)
        {
            this.sql = sql;
            parameters = parms;
            return this;
        }

        private SqliteCommand Command(SqliteConnection connection)
        {
            fsql.Sync(connection, typeof(T));
            var values = parameters?.GetType().GetProperties().Select(p => new KeyValuePair<string, object>(p.Name, p.GetValue(parameters)));
            return IFreeSql.Command(connection, sql ?? $"SELECT * FROM \"{typeof(T).Name}\"", values);
        }

        public List<TResult> ToList<TResult>()
        {
            using (var connection = fsql.Open())
            using (var command = Command(connection))
                return IFreeSql.Read<TResult>(command);
        }

        public List<T> ToList() => ToList<T>().Where(condition).ToList();

        public Task<List<T>> ToListAsync() => Task.Run(() => ToList());

        public long Count() => ToList().Count;

        public DataTable ToDataTable()
        {
            var table = new DataTable();
            using (var connection = fsql.Open())
            using (var command = Command(connection))
            using (var reader = command.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                    table.Columns.Add(reader.GetName(i), typeof(object));
                while (reader.Read())
                {
                    var values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    table.Rows.Add(values);
                }
            }
            return table;
        }
    }
}
