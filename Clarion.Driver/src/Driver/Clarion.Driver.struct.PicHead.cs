/*
 * Five uint fields laid out in order, 20 bytes with no padding.
 */
namespace Clarion.Driver
{
    public partial struct PicHead
    {
        public uint token;
        public uint dtype;
        public uint blnk;
        public uint width;
        public uint prod_ilka;
    }
}
