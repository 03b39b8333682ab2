/*
 * Defines three justification values, numbered 0, 1 and 2 in declaration order.
 */
namespace Clarion.Driver
{
    public enum JustifyKind : int
    {
        JUSTIFY_LEFT,
        JUSTIFY_RIGHT,
        JUSTIFY_CENTER
    }
}
