namespace Clarion.Driver
{
    /// <summary>
    /// View control block; the first four fields match the start of ClaFCBBLK.
    /// </summary>
    public unsafe struct ClaVCBBLK
    {
        public uint cbSize;     
        public void *pipe;          // pipe to use for data transfer
        public void *patcher;       // driver will set this value
        public void *rblock;        // driver will set this value
        public sbyte *ViewDescriptor;
        /// <summary>
        /// Array of key or file pointers for the view.
        /// </summary>
        public void **k;
        public sbyte *filter;
        public sbyte *order;
    };
}
