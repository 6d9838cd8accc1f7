using Dapper;
using Microsoft.Data.Sqlite;

namespace YesSql.Tests;

/// <summary>
/// Opens an in-memory SQLite database with a table t(id, name) holding the given names.
/// </summary>
internal static class Database
{
    public static SqliteConnection Open(params string[] names)
    {
        var connection = new SqliteConnection("Data Source=:memory:");
        connection.Open();
        connection.Execute("create table t (id integer primary key, name text)");
        connection.Execute("insert into t (name) values (@name)", names.Select(name => new { name }));
        return connection;
    }
}
