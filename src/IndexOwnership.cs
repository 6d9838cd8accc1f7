/*
 * Three-valued ownership; Undeclared is listed first, so it is the default value.
 */
namespace YesSql;

internal enum IndexOwnership
{
    Undeclared,

    Exclusive,

    Shared,
}
