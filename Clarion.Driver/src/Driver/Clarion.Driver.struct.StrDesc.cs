/*
 * Pairs an sbyte pointer str with a uint len.
 */
namespace Clarion.Driver
{
    public unsafe  partial struct StrDesc
    {
        public  sbyte* str;
        public  uint len;
    }
}
