/*
 * Pairs a DrvFCB pointer with an owner number; ICFiles holds arrays of these.
 */
namespace Clarion.Driver
{
    public unsafe partial struct I_FILE
    {
        public DrvFCB* Fcb;
        public uint nOwner;
    }
}
