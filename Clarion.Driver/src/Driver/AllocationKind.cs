/*
 * Names where storage lives: unknown, on the heap, or inline.
 */
namespace Clarion.Driver
{
    public enum AllocationKind
    {
        ST_UNKNOWN = 0,
        ST_HEAP = 1,
        ST_INLINE = 2,
    }
}
