namespace YesSql;

/// <summary>
/// Statistics assigned to an IInstrumentedCommand.
/// </summary>
public class YesSqlStatistics
{
}
