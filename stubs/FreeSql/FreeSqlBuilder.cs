// A stand-in for FreeSql, which the package registry does not serve: only the members that this
// library calls, storing rows in a SQLite file through System.Data.SQLite.
namespace FreeSql
{
    public enum DataType
    {
        Sqlite
    }

    public class FreeSqlBuilder
    {
        private string _connectionString;

        public FreeSqlBuilder UseConnectionString(DataType dataType, string connectionString)
        {
            _connectionString = connectionString;
            return this;
        }

        public IFreeSql Build()
        {
            return new SqliteFreeSql(_connectionString);
        }
    }
}
