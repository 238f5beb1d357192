// A stand-in for FreeSql, which the package registry does not serve: only the members that this
// library calls, storing rows in a SQLite file through System.Data.SQLite.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace FreeSql
{
    /// <summary>
    /// Keeps each entity class in a table named after the class, with a column for each public
    /// read/write property and Id as the primary key.
    /// </summary>
    internal class SqliteFreeSql : IFreeSql
    {
        private readonly string _connectionString;
        private readonly object _sync = new object();
        private SQLiteTransaction _transaction;

        public SqliteFreeSql(string connectionString)
        {
            _connectionString = connectionString;
        }

        public SqliteSelect<T> Select<T>() where T : class
        {
            return new SqliteSelect<T>(this);
        }

        public SqliteInsert<T> Insert<T>(T source) where T : class
        {
            return new SqliteInsert<T>(this, source);
        }

        public SqliteUpdate<T> Update<T>() where T : class
        {
            return new SqliteUpdate<T>(this);
        }

        /// <summary>
        /// Holds _sync for the whole handler, so commands from other threads wait until it ends;
        /// FreeSql instead binds its transaction to the calling thread and lets other threads run
        /// meanwhile.
        /// </summary>
        public void Transaction(Action handler)
        {
            lock (_sync)
            {
                using (var connection = new SQLiteConnection(_connectionString))
                {
                    connection.Open();
                    using (_transaction = connection.BeginTransaction())
                    {
                        try
                        {
                            handler();
                            _transaction.Commit();
                        }
                        finally
                        {
                            _transaction = null;
                        }
                    }
                }
            }
        }

        internal static PropertyInfo[] Columns(Type table)
        {
            return table.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite)
                .ToArray();
        }

        internal List<T> ReadAll<T>()
        {
            var columns = Columns(typeof(T));
            return Execute(typeof(T), command =>
            {
                command.CommandText = $"SELECT {string.Join(", ", columns.Select(c => $"\"{c.Name}\""))} FROM \"{typeof(T).Name}\"";
                var rows = new List<T>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = (T)Activator.CreateInstance(typeof(T));
                        for (int i = 0; i < columns.Length; i++)
                        {
                            columns[i].SetValue(row, FromDb(reader.GetValue(i), columns[i].PropertyType));
                        }
                        rows.Add(row);
                    }
                }
                return rows;
            });
        }

        internal int NonQuery(Type table, string sql, IEnumerable<object> values)
        {
            return Execute(table, command =>
            {
                command.CommandText = sql;
                int i = 0;
                foreach (var value in values)
                {
                    command.Parameters.AddWithValue("@p" + i++, ToDb(value));
                }
                return command.ExecuteNonQuery();
            });
        }

        /// <summary>
        /// Runs the work on the open transaction, or else on a connection of its own, after making
        /// sure that the table exists.
        /// </summary>
        private TResult Execute<TResult>(Type table, Func<SQLiteCommand, TResult> work)
        {
            lock (_sync)
            {
                var connection = _transaction?.Connection ?? new SQLiteConnection(_connectionString);
                try
                {
                    if (_transaction == null)
                    {
                        connection.Open();
                    }
                    using (var command = connection.CreateCommand())
                    {
                        command.Transaction = _transaction;
                        // Issues CREATE TABLE IF NOT EXISTS before every command, whereas FreeSql
                        // creates tables only when automatic structure sync is turned on.
                        command.CommandText = $"CREATE TABLE IF NOT EXISTS \"{table.Name}\" ("
                            + string.Join(", ", Columns(table).Select(c => $"\"{c.Name}\" {SqlType(c.PropertyType)}{(c.Name == "Id" ? " PRIMARY KEY" : "")}"))
                            + ")";
                        command.ExecuteNonQuery();
                        return work(command);
                    }
                }
                finally
                {
                    if (_transaction == null)
                    {
                        connection.Dispose();
                    }
                }
            }
        }

        private static string SqlType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(long) || type == typeof(int))
            {
                return "INTEGER";
            }
            if (type == typeof(float))
            {
                return "REAL";
            }
            return type == typeof(byte[]) ? "BLOB" : "TEXT";
        }

        private static object ToDb(object value)
        {
            if (value is DateTime time)
            {
                return time.ToString("o", CultureInfo.InvariantCulture);
            }
            return value ?? DBNull.Value;
        }

        private static object FromDb(object value, Type type)
        {
            if (value is DBNull)
            {
                return null;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(DateTime))
            {
                return DateTime.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            return type == typeof(byte[]) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
