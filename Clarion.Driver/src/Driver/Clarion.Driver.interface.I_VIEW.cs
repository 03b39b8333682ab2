/*
 * Associates a ClaVCBBLK pointer with owner and remote view numbers; ICViews stores arrays of
 * these.
 */
namespace Clarion.Driver
{
    public unsafe partial struct I_VIEW
    {
        public ClaVCBBLK* Vcb;
        public uint nOwner;
        public uint nRemoteView;
    }
}
