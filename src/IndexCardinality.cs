/*
 * Three-valued cardinality; None is listed first, so it is the default value.
 */
namespace YesSql;

internal enum IndexCardinality
{
    None,

    Single,

    Multiple,
}
