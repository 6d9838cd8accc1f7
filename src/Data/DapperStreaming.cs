/*
 * Yields Dapper-mapped rows one at a time as an async stream instead of buffering the whole
 * result.
 */
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;
using Dapper;

namespace YesSql.Data;

internal static class DapperStreaming
{
    public static async IAsyncEnumerable<T> QueryStreamAsync<T>(
        this DbConnection connection,
        CommandDefinition command,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        // The reader, and so the connection, stays busy until enumeration ends or is disposed;
        // SequentialAccess needs columns read in order.
        await using var reader = await connection.ExecuteReaderAsync(
            command,
            CommandBehavior.SequentialAccess | CommandBehavior.SingleResult);

        var parser = reader.GetRowParser<T>();

        while (await reader.ReadAsync(cancellationToken))
        {
            yield return parser(reader);
        }
    }
}
