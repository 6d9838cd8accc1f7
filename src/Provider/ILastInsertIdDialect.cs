using System.Data.Common;

namespace YesSql.Provider;

/// <summary>
/// Optional capability for dialects that can read the generated identity after an insert.
/// </summary>
public interface ILastInsertIdDialect
{
    /// <summary>
    /// Check CanReadLastInsertId on the same connection before calling ReadLastInsertId.
    /// </summary>
    bool CanReadLastInsertId(DbConnection connection);

    long ReadLastInsertId(DbConnection connection);
}
