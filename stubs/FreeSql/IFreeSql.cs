// A stand-in for FreeSql, which the package registry does not serve: only the members that this
// library calls, storing rows in a SQLite file through System.Data.SQLite.
using System;
using FreeSql;

public interface IFreeSql
{
    SqliteSelect<T> Select<T>() where T : class;

    SqliteInsert<T> Insert<T>(T source) where T : class;

    SqliteUpdate<T> Update<T>() where T : class;

    /// <summary>
    /// Commits what the handler writes together, or nothing when it throws; the exception goes on
    /// to the caller.
    /// </summary>
    void Transaction(Action handler);
}
