namespace Clarion.Driver
{
    /// <summary>
    /// Memo descriptor passed to the driver; layout must match the native side.
    /// </summary>
    public unsafe struct ClaMEMODESC
    {
        public StrDesc memo_name; // memo name
        public StrDesc memo_label; // memo label (label: prefix stripped off)
        public void *memo_data; // start of memo
        public void *rt_mdesc;  // RUNTIME memo descriptor
        public byte memo_num;
        public byte memo_attr;
        public uint memo_size;
    };
}
