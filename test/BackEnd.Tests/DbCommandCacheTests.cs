/*
 * Exercises DbCommandCache against SQLite: one command reused per SQL text inside a transaction
 * and disposed with the cache, case-sensitive lookup of the SQL, and the static helpers that set a
 * parameter's type, size and null value. Each test opens its own connection.
 */
using System.Data;
using Dapper;
using YesSql.Commands;

namespace YesSql.Tests;

public sealed class DbCommandCacheTests
{
    private const string Insert = "insert into t (name) values (@name)";

    [Fact]
    public void InsertsThroughOneCachedCommandInsideTheTransaction()
    {
        using var connection = Database.Open();
        using var transaction = connection.BeginTransaction();
        var cache = new DbCommandCache(connection, transaction);
        // Counts Disposed events to show that the cache disposes its one command exactly once.
        var disposed = 0;

        foreach (var name in new[] { "a", "b", "c" })
        {
            var command = cache.GetCommand(Insert, out var created);
            // Only the first of the three lookups creates the command, and later ones return it
            // with its parameter already in place.
            Assert.Equal(name == "a", created);
            if (created)
            {
                DbCommandCache.AddParameter(command, "@name", DbType.String);
                command.Disposed += (_, _) => disposed++;
            }

            Assert.Same(transaction, command.Transaction);
            Assert.Equal(Insert, command.CommandText);
            DbCommandCache.SetStringValue(command.Parameters["@name"], name);
            command.ExecuteNonQuery();
        }

        cache.Dispose();
        Assert.Equal(1, disposed);
        // Disposing the cache leaves the connection open, so the transaction can still commit
        // afterwards.
        Assert.Equal(ConnectionState.Open, connection.State);
        transaction.Commit();
        Assert.Equal(["a", "b", "c"], connection.Query<string>("select name from t order by id"));
    }

    [Fact]
    public void SqlThatDiffersOnlyInCaseIsAnotherCommandWithTheCachesTransaction()
    {
        using var connection = Database.Open();
        using var cache = new DbCommandCache(connection, null);
        using var transaction = connection.BeginTransaction();

        var lower = cache.GetCommand("select 1", out _);
        // The same text in upper case is a different key, so a second command is created.
        var upper = cache.GetCommand("SELECT 1", out var created);

        Assert.True(created);
        Assert.NotSame(lower, upper);
        // SQLite gives a new command the connection's current transaction; the cache's own (none) wins.
        Assert.Null(upper.Transaction);
    }

    [Fact]
    public void ParameterHelpersSetTypeSizeAndNull()
    {
        using var connection = Database.Open();
        using var command = connection.CreateCommand();
        command.CommandText = Insert;
        var parameter = DbCommandCache.AddParameter(command, "@name", DbType.AnsiString);
        Assert.Same(parameter, Assert.Single(command.Parameters));
        Assert.Equal(("@name", DbType.AnsiString), (parameter.ParameterName, parameter.DbType));

        // Strings of up to 4000 characters get size 4000 and longer ones get -1, so going from
        // 4000 to 4001 characters switches the size.
        DbCommandCache.SetStringValue(parameter, new string('x', 4000));
        Assert.Equal(4000, parameter.Size);
        DbCommandCache.SetStringValue(parameter, new string('x', 4001));
        Assert.Equal(-1, parameter.Size);
        // A null string binds DBNull with size -1, and the insert then stores SQL NULL.
        DbCommandCache.SetStringValue(parameter, null!);
        Assert.Equal((DBNull.Value, -1), (parameter.Value, parameter.Size));
        command.ExecuteNonQuery();
        Assert.Null(connection.ExecuteScalar<string>("select name from t"));

        DbCommandCache.SetStringSize(parameter, new string('x', 4000));
        Assert.Equal(4000, parameter.Size);
        DbCommandCache.SetStringSize(parameter, new string('x', 4001));
        Assert.Equal(-1, parameter.Size);
        // The assertion expects the integer overload, called with 12, to keep the size of 1 that
        // was set beforehand.
        parameter.Size = 1;
        DbCommandCache.SetStringSize(parameter, 12);
        Assert.Equal(1, parameter.Size);
    }
}
