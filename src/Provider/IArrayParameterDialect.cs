namespace YesSql.Provider;

/// <summary>
/// Optional capability for dialects that support inline array parameters.
/// </summary>
public interface IArrayParameterDialect
{
    /// <summary>
    /// Check support for the element type before using either operator string.
    /// </summary>
    bool SupportsArrayParameter(Type elementType);

    string InArrayOperator(string parameterName);

    string NotInArrayOperator(string parameterName);
}
