/*
 * Holds a blob size, a byte buffer pointer, an int handle and a touched flag.
 */
namespace Clarion.Driver
{
    public unsafe partial struct IPDRV_MCB_FIELDS
    {
        public uint blob_size;
        public byte* blob_buf;
        public int blob_handle;
        public bool blob_touched;
    }
}
