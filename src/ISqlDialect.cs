namespace YesSql;

/// <summary>
/// The SQL dialect a provider implements. Optional capabilities are in YesSql.Provider.
/// </summary>
public interface ISqlDialect
{
}
