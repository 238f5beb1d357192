// A stand-in for FreeSql, which the package registry does not serve: only the members that this
// library calls, storing rows in a SQLite file through System.Data.SQLite.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace FreeSql
{
    public class SqliteSelect<T> where T : class
    {
        private readonly SqliteFreeSql _orm;
        private readonly List<Func<T, bool>> _where = new List<Func<T, bool>>();

        internal SqliteSelect(SqliteFreeSql orm)
        {
            _orm = orm;
        }

        public SqliteSelect<T> Where(Expression<Func<T, bool>> exp)
        {
            _where.Add(exp.Compile());
            return this;
        }

        public List<T> ToList()
        {
            // Reads the whole table and filters it in memory with the compiled predicates, whereas
            // FreeSql turns the expression into a SQL WHERE clause.
            return _orm.ReadAll<T>().Where(row => _where.All(w => w(row))).ToList();
        }

        public SqliteGrouping<TKey, T> GroupBy<TKey>(Expression<Func<T, TKey>> exp)
        {
            return new SqliteGrouping<TKey, T>(this, exp.Compile());
        }
    }

    public class SqliteGrouping<TKey, T> where T : class
    {
        private readonly SqliteSelect<T> _select;
        private readonly Func<T, TKey> _key;

        internal SqliteGrouping(SqliteSelect<T> select, Func<T, TKey> key)
        {
            _select = select;
            _key = key;
        }

        public Task<List<TReturn>> ToListAsync<TReturn>(Expression<Func<SqliteGroupingAggregate<TKey, T>, TReturn>> select)
        {
            var selector = select.Compile();
            // Groups and counts in memory over all matching rows, whereas FreeSql runs the GROUP
            // BY in the database.
            return Task.Run(() => _select.ToList()
                .GroupBy(_key)
                .Select(g => selector(new SqliteGroupingAggregate<TKey, T>(g)))
                .ToList());
        }
    }

    public class SqliteGroupingAggregate<TKey, T>
    {
        private readonly IGrouping<TKey, T> _group;

        internal SqliteGroupingAggregate(IGrouping<TKey, T> group)
        {
            _group = group;
        }

        public TKey Key
        {
            get { return _group.Key; }
        }

        public int Count()
        {
            return _group.Count();
        }
    }

    public class SqliteInsert<T> where T : class
    {
        private readonly SqliteFreeSql _orm;
        private readonly T _source;

        internal SqliteInsert(SqliteFreeSql orm, T source)
        {
            _orm = orm;
            _source = source;
        }

        public int ExecuteAffrows()
        {
            var columns = SqliteFreeSql.Columns(typeof(T));
            var sql = $"INSERT INTO \"{typeof(T).Name}\" ({string.Join(", ", columns.Select(c => $"\"{c.Name}\""))}) "
                + $"VALUES ({string.Join(", ", columns.Select((c, i) => "@p" + i))})";
            return _orm.NonQuery(typeof(T), sql, columns.Select(c => c.GetValue(_source)));
        }
    }

    public class SqliteUpdate<T> where T : class
    {
        private readonly SqliteFreeSql _orm;
        private readonly Dictionary<string, object> _sets = new Dictionary<string, object>();
        private readonly List<Func<T, bool>> _where = new List<Func<T, bool>>();
        private T _source;

        internal SqliteUpdate(SqliteFreeSql orm)
        {
            _orm = orm;
        }

        public SqliteUpdate<T> Set<TMember>(Expression<Func<T, TMember>> column, TMember value)
        {
            var body = column.Body is UnaryExpression unary ? unary.Operand : column.Body;
            _sets[((MemberExpression)body).Member.Name] = value;
            return this;
        }

        /// <summary>
        /// Writes every column of the source to the row with its Id.
        /// </summary>
        public SqliteUpdate<T> SetSource(T source)
        {
            _source = source;
            return this;
        }

        public SqliteUpdate<T> Where(Expression<Func<T, bool>> exp)
        {
            _where.Add(exp.Compile());
            return this;
        }

        public int ExecuteAffrows()
        {
            var id = typeof(T).GetProperty("Id");
            var sets = _source == null
                ? _sets
                : SqliteFreeSql.Columns(typeof(T)).Where(c => c.Name != "Id").ToDictionary(c => c.Name, c => c.GetValue(_source));
            var ids = _source == null
                ? _orm.ReadAll<T>().Where(row => _where.All(w => w(row))).Select(row => id.GetValue(row)).ToList()
                : new List<object> { id.GetValue(_source) };
            var sql = $"UPDATE \"{typeof(T).Name}\" SET {string.Join(", ", sets.Keys.Select((c, i) => $"\"{c}\" = @p{i}"))} WHERE \"Id\" = @p{sets.Count}";
            return ids.Sum(rowId => _orm.NonQuery(typeof(T), sql, sets.Values.Concat(new[] { rowId })));
        }
    }
}
