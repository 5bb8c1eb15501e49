/*
 * Maps model classes to tables in one per-user SQLite file by reflection. Readable and writable
 * properties of primitive, enum, string, decimal or DateTime type become columns. The table name
 * comes from [Table] or else the class name, and the key is the [Key] property or else the first
 * column. Every call opens a new connection, creates the tips table and two model tables if they
 * are missing, and disposes the connection on return. Reads and writes also create their own table
 * first, so no setup call is needed. The Async variants run the synchronous work on the thread
 * pool.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Reflection;
using Microsoft.Data.Sqlite;
using ZalveLix.Models;

namespace ZalveLix
{
    /// <summary>用户的本地 SQLite 数据库（UserDataDir/data.db）：行对应模型的公共属性，[Key] 为主键</summary>
    public static class VSQLite
    {
        /// <summary>
        /// Recomputed on each use, so a change of UserDataDir takes effect with the next call.
        /// </summary>
        static string Path => System.IO.Path.Combine(V.UserDataDir, "data.db");

        static SqliteConnection Open()
        {
            Directory.CreateDirectory(V.UserDataDir);
            var connection = new SqliteConnection($"Data Source={Path}");
            connection.Open();
            // tips is not mapped from a model; its schema is fixed here.
            Execute(connection, "create table if not exists tips(id text primary key, sync_op text)");
            Execute(connection, CreateSql(typeof(CloudPhoneMountModel2)));
            Execute(connection, CreateSql(typeof(PhoneWindowDataModel)));
            return connection;
        }

        static int Execute(SqliteConnection connection, string sql, Action<SqliteCommand> bind = null)
        {
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            bind?.Invoke(command);
            return command.ExecuteNonQuery();
        }

        static string Table(Type type) => type.GetCustomAttribute<TableAttribute>()?.Name ?? type.Name;

        static PropertyInfo[] Columns(Type type) => type.GetProperties().Where(p => p.CanRead && p.CanWrite && IsSimple(p.PropertyType)).ToArray();

        /// <summary>
        /// Nullable types are unwrapped, so int? counts as int. Collections and nested models are
        /// not columns.
        /// </summary>
        static bool IsSimple(Type t) => (Nullable.GetUnderlyingType(t) ?? t) is var u && (u.IsPrimitive || u.IsEnum || u == typeof(string) || u == typeof(decimal) || u == typeof(DateTime));

        /// <summary>
        /// When no property has [Key], the first column is the key. A type with no simple
        /// properties makes First throw.
        /// </summary>
        static PropertyInfo Key(Type type) => Columns(type).FirstOrDefault(p => p.GetCustomAttribute<KeyAttribute>() != null) ?? Columns(type).First();

        /// <summary>
        /// Example: class Foo with a [Key] long Id and a string Name gives "create table if not
        /// exists Foo(Id integer primary key, Name)". Only a long key becomes integer primary key,
        /// which SQLite uses as the rowid. Columns get no declared type, and an existing table
        /// keeps the columns it has.
        /// </summary>
        static string CreateSql(Type type) =>
            $"create table if not exists {Table(type)}({string.Join(", ", Columns(type).Select(p => p.Name + (p == Key(type) ? (p.PropertyType == typeof(long) ? " integer primary key" : " primary key") : "")))})";

        public static void CreateTable<T>()
        {
            using var connection = Open();
            Execute(connection, CreateSql(typeof(T)));
        }

        public static int ExecuteNonQuery(string sql)
        {
            using var connection = Open();
            return Execute(connection, sql);
        }

        public static Task<int> ExecuteNonQueryAsync(string sql) => Task.Run(() => ExecuteNonQuery(sql));

        /// <summary>写入一行，替换同键的行</summary>
        public static void Insert<T>(T model) => Write(model, "replace");

        /// <summary>仅当键不存在时写入</summary>
        public static void InsertNew<T>(T model) => Write(model, "insert or ignore");

        public static Task InsertAsync<T>(T model) => Task.Run(() => Insert(model));

        static void Write<T>(T model, string verb)
        {
            var columns = Columns(typeof(T));
            using var connection = Open();
            Execute(connection, CreateSql(typeof(T)));
            // Each value is bound as a $Name parameter, with null sent as DBNull. With replace, a
            // row holding the same key is deleted and written anew; with insert or ignore, the
            // existing row stays.
            Execute(connection, $"{verb} into {Table(typeof(T))}({string.Join(", ", columns.Select(p => p.Name))}) values({string.Join(", ", columns.Select(p => "$" + p.Name))})",
                c => { foreach (var p in columns) c.Parameters.AddWithValue("$" + p.Name, p.GetValue(model) ?? DBNull.Value); });
        }

        public static List<T> Select<T>() where T : new() => Read<T>(null, null);

        public static T Select<T, TKey>(TKey key) where T : new() => Read<T>(Key(typeof(T)).Name, key).FirstOrDefault();

        public static Task<T> SelectByPrimaryKeyAsync<T>(string key) where T : new() => Task.Run(() => Select<T, string>(key));

        static List<T> Read<T>(string keyName, object key) where T : new()
        {
            var columns = Columns(typeof(T));
            using var connection = Open();
            Execute(connection, CreateSql(typeof(T)));
            using var command = connection.CreateCommand();
            // The key column name comes from reflection; the key value is always bound as a
            // parameter.
            command.CommandText = $"select * from {Table(typeof(T))}" + (keyName == null ? "" : $" where {keyName} = $key");
            if (keyName != null) command.Parameters.AddWithValue("$key", key);
            using var reader = command.ExecuteReader();
            var list = new List<T>();
            while (reader.Read())
            {
                var row = new T();
                foreach (var p in columns)
                {
                    var i = reader.GetOrdinal(p.Name);
                    // NULL columns leave the property at the value its parameterless constructor
                    // set.
                    if (reader.IsDBNull(i)) continue;
                    var type = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                    // Enums are stored as integers and read back with GetInt64. Other values go
                    // through Convert.ChangeType; for example, a stored 1 read into a bool
                    // property becomes true.
                    p.SetValue(row, type.IsEnum ? Enum.ToObject(type, reader.GetInt64(i)) : Convert.ChangeType(reader.GetValue(i), type));
                }
                list.Add(row);
            }
            return list;
        }
    }
}
