/*
 * Fills an in-memory SQLite table inside one transaction, reusing a single cached insert command
 * whose parameter is added only on first use, then reads the table back twice through Dapper
 * streaming with prefixed parameters. Both phases share the one connection, and the cache is
 * disposed before the commit without closing that connection.
 */
using System.Data;
using Dapper;
using Microsoft.Data.Sqlite;
using YesSql.Commands;
using YesSql.Data;

// Inserts one row per argument through a command cache, then streams the rows back.
using var connection = new SqliteConnection("Data Source=:memory:");
connection.Open();
connection.Execute("create table t (id integer primary key, name text)");

using (var transaction = connection.BeginTransaction())
{
    var cache = new DbCommandCache(connection, transaction);
    foreach (var name in args)
    {
        var command = cache.GetCommand("insert into t (name) values (@name)", out var created);
        // created is true only on the first lookup of this SQL text, so the parameter is added
        // once and its value is replaced on each later pass.
        if (created)
        {
            DbCommandCache.AddParameter(command, "@name", DbType.String);
        }

        var parameter = command.Parameters["@name"];
        DbCommandCache.SetStringValue(parameter, name);
        command.ExecuteNonQuery();
        Console.WriteLine($"insert {Show(name)}: created {created}, size {parameter.Size}");
    }

    cache.Dispose();
    Console.WriteLine($"cache disposed, connection {connection.State}");
    transaction.Commit();
}

await Print("from id 2 on (template)", PrefixedParameters.FromTemplate(new { id = 2 }), "select id, name from t where id >= @id order by id");
await Print("key @id = 1 (dictionary)", PrefixedParameters.FromDictionary(new() { ["@id"] = 1 }), "select id, name from t where id = @id");

async Task Print(string title, PrefixedParameters parameters, string sql)
{
    Console.WriteLine(title + ":");
    await foreach (var (id, name) in connection.QueryStreamAsync<(long, string)>(new CommandDefinition(sql, parameters)))
    {
        Console.WriteLine($"  {id} {Show(name)}");
    }
}

// A 25-character name prints as its first 20 characters followed by "... (25 chars)".
static string Show(string name) => name.Length > 20 ? $"{name[..20]}... ({name.Length} chars)" : name;
