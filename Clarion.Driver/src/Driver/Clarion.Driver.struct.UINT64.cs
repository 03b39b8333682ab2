/*
 * Pairs uint lo and uint hi in that order; unlike INT64, hi is unsigned.
 */
namespace Clarion.Driver
{
    public unsafe partial struct UINT64
    {
        public uint lo;
        public uint hi;
    }
}
