using System.Data;
using Dapper;

namespace YesSql.Data;

/// <summary>
/// Wraps Dapper parameter binding and prefixes unprefixed parameter names with '@'.
/// </summary>
internal sealed class PrefixedParameters : SqlMapper.IDynamicParameters
{
    private readonly object? _template;
    private readonly Dictionary<string, object?>? _parameters;

    /// <summary>
    /// The factories set exactly one of template or parameters, and AddParameters relies on that
    /// when it falls back to the dictionary.
    /// </summary>
    private PrefixedParameters(object? template, Dictionary<string, object?>? parameters)
    {
        _template = template;
        _parameters = parameters;
    }

    public static PrefixedParameters FromTemplate(object? template) => new(template, null);

    public static PrefixedParameters FromDictionary(Dictionary<string, object?> parameters) => new(null, parameters);

    /// <summary>
    /// Dapper binds first. Names lacking a prefix then get '@' added, while names starting with
    /// '$', ':', '?' or '@' are kept.
    /// </summary>
    void SqlMapper.IDynamicParameters.AddParameters(IDbCommand command, SqlMapper.Identity identity)
    {
        // Let Dapper bind normally.
        ((SqlMapper.IDynamicParameters)new DynamicParameters(_template ?? _parameters!))
            .AddParameters(command, identity);

        var commandText = command.CommandText;

        foreach (IDataParameter parameter in command.Parameters)
        {
            var name = parameter.ParameterName;

            // Already prefixed (@, :, ?, $) — leave as-is.
            if (string.IsNullOrEmpty(name) || name[0] is '$' or ':' or '?' or '@')
            {
                continue;
            }

            // With a template every unprefixed name is renamed. For example, "id" becomes "@id" on
            // the dictionary path only if key "@id" exists and "@id" occurs in the SQL.
            var prefixed = "@" + name;

            // Dictionary path: only rename when the prefixed key is present and the
            // prefixed name appears in the command text.
            if (_parameters is null || (_parameters.ContainsKey(prefixed) && commandText.Contains(prefixed, StringComparison.Ordinal)))
            {
                parameter.ParameterName = prefixed;
            }
        }
    }
}
