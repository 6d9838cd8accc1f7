/*
 * Binds Dapper parameters through PrefixedParameters and records the names that reach the command.
 * A template's member names always gain the @ prefix, while a dictionary key keeps @ only where
 * the SQL holds that prefixed name.
 */
using System.Data;
using Dapper;
using YesSql.Data;

namespace YesSql.Tests;

public sealed class PrefixedParametersTests
{
    /// <summary>
    /// Records the parameter names the command carries once the wrapped parameters are bound.
    /// </summary>
    private sealed class Recorder(SqlMapper.IDynamicParameters inner) : SqlMapper.IDynamicParameters
    {
        public List<string> Names { get; } = [];

        public void AddParameters(IDbCommand command, SqlMapper.Identity identity)
        {
            // Names are read after the inner parameters have bound, so they show what the command
            // actually carries.
            inner.AddParameters(command, identity);
            Names.AddRange(command.Parameters.Cast<IDataParameter>().Select(p => p.ParameterName));
        }
    }

    [Fact]
    public void TemplatePrefixesEveryUnprefixedName()
    {
        using var connection = Database.Open("a", "b", "c");
        var parameters = new Recorder(PrefixedParameters.FromTemplate(new { id = 2, name = "c" }));

        var names = connection.Query<string>("select name from t where id >= @id and name <> @name", parameters);

        // Rows with id 2 or more are b and c, and excluding name c leaves only b.
        Assert.Equal(["b"], names);
        Assert.Equal(["@id", "@name"], parameters.Names);
    }

    [Theory]
    [InlineData("@id", "select name from t where id = @id", "@id")]
    [InlineData("@id", "select name from t where id = :id", "id")]
    [InlineData("id", "select name from t where id = @id", "id")]
    [InlineData("$id", "select name from t where id = $id", "$id")]
    public void DictionaryPrefixesOnlyWhereKeyAndSqlHoldThePrefixedName(string key, string sql, string expected)
    {
        using var connection = Database.Open("a", "b", "c");
        var parameters = new Recorder(PrefixedParameters.FromDictionary(new() { [key] = 2 }));

        var name = connection.QuerySingle<string>(sql, parameters);

        Assert.Equal("b", name);
        Assert.Equal([expected], parameters.Names);
    }
}
