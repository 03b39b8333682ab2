/*
 * Pairs a uint lo with an int hi, in that order, eight bytes in all.
 */
namespace Clarion.Driver
{
    public unsafe partial struct INT64
    {
        public uint lo;
        public int hi;
    }
}
