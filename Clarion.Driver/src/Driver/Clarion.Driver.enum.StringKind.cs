/*
 * Defines four int-backed string kinds, numbered 0 to 3 in declaration order.
 */
namespace Clarion.Driver
{
    public enum StringKind : int
    {
        ST_STRING,
        ST_ASTRING,
        ST_BSTRING,
        ST_VARIANT,
    }
}
