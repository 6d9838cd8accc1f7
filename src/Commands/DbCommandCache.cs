using System.Data;
using System.Data.Common;

namespace YesSql.Commands;

/// <summary>
/// Holds a set of expensive to build DbCommands.
/// </summary>
internal sealed class DbCommandCache : IDisposable
{
    private readonly DbConnection _connection;
    private readonly DbTransaction? _transaction;
    private readonly Dictionary<string, DbCommand> _commands;
    private const int DefaultStringLength = 4000;

    /// <summary>
    /// Commands are keyed by exact SQL text using ordinal comparison, and each one is bound to this
    /// connection and transaction.
    /// </summary>
    public DbCommandCache(DbConnection connection, DbTransaction? transaction)
    {
        _connection = connection;
        _transaction = transaction;
        _commands = new Dictionary<string, DbCommand>(StringComparer.Ordinal);
    }

    public DbConnection Connection => _connection;

    /// <summary>
    /// created is true only for a new command, so callers add parameters once. A cached command
    /// keeps the parameters it was given earlier.
    /// </summary>
    public DbCommand GetCommand(string sql, out bool created)
    {
        if (!_commands.TryGetValue(sql, out var command))
        {
            created = true;
            command = _connection.CreateCommand();
            command.Transaction = _transaction;
            command.CommandText = sql;
            _commands.Add(sql, command);
            return command;
        }

        created = false;
        return command;
    }

    /// <summary>
    /// Disposes only the cached commands, not the connection or the transaction.
    /// </summary>
    public void Dispose()
    {
        foreach (var command in _commands.Values)
        {
            command.Dispose();
        }

        _commands.Clear();
    }

    public static DbParameter AddParameter(DbCommand command, string name, DbType dbType)
    {
        var parameter = command.CreateParameter();
        parameter.ParameterName = name;
        parameter.DbType = dbType;
        command.Parameters.Add(parameter);

        return parameter;
    }

    public static void SetStringValue(DbParameter parameter, string value)
    {
        // The default for nvarchar is 255 chars as of ADO.NET 2.0, so we set the max size to -1 (nvarchar(max)).
        // This will prevent the need to set and reset the parameter Size property when the value changes sizes giving
        // it a performance boost (but can now exceed the default value). Also, we're setting it to the default
        // string size supported by SqlServer since an nvarchar(max) index isn't valid.
        parameter.Size = value is null || value.Length > DefaultStringLength ? -1 : DefaultStringLength;
        // A null string is sent as DBNull.Value, since ADO.NET providers need DBNull to send SQL
        // NULL.
        parameter.Value = (object?)value ?? DBNull.Value;
    }

    /// <summary>
    /// Only strings get a size: 4000 for up to 4000 chars, otherwise -1. For example, 4001 chars
    /// gives -1.
    /// </summary>
    public static void SetStringSize(DbParameter parameter, object value)
    {
        if (value is string s)
        {
            parameter.Size = s.Length > DefaultStringLength ? -1 : DefaultStringLength;
        }
    }
}
