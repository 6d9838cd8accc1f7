/*
 * Lets a command receive a YesSqlStatistics instance through a write-only property.
 */
namespace YesSql.Commands;
internal interface IInstrumentedCommand
{
    YesSqlStatistics Statistics { set; }
}
