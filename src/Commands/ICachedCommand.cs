/*
 * Contract for a command that runs through a shared DbCommandCache, dialect and transaction.
 */
using System.Data.Common;
using Microsoft.Extensions.Logging;

namespace YesSql.Commands;

internal interface ICachedCommand
{
    Task ExecuteAsync(DbCommandCache commandCache, DbTransaction transaction, ISqlDialect dialect, ILogger logger, CancellationToken cancellationToken);
}
