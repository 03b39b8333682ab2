/*
 * BLOCK_SIZE works out to 98304, which is FIELD_SIZE's 65536 plus half again.
 */
namespace Clarion.Driver
{
    public unsafe partial struct MAX
    {

        public const int BLOCK_SIZE = (64 * 1024 + 32 * 1024);
        public const int FIELD_SIZE = 64 * 1024;
        public const int DIM = 20;
    }
}
