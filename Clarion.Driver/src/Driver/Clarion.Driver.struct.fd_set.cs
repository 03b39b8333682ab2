/*
 * Holds fd_count and an inline fixed array of 64 uints, indexed 0 to 63, 260 bytes in all.
 */
namespace Clarion.Driver
{
    public unsafe partial struct fd_set 
    {
        public uint fd_count;
        public fixed uint fd_array[64];
    }
}
