/*
 * Two bytes, dy and mo, then a ushort yr at offset 2, four bytes in all.
 */
namespace Clarion.Driver
{
    public partial struct btdate
    {
        public  byte dy;
        public  byte mo;
        public  ushort yr;
    }
}
