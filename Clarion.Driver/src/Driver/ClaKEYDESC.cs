namespace Clarion.Driver
{
    /// <summary>
    /// Key descriptor passed to the driver; layout must match the native side.
    /// </summary>
    public unsafe struct ClaKEYDESC
    {
        public StrDesc pname;         // physical name
        public StrDesc lname;         // label name (label: prefix stripped off)
        public void *rt_kdesc;        // RUNTIME key descriptor
        public uint key_attr;         // passed on FILE(KEY(...),...)
        /// <summary>
        /// A byte, so a key can have at most 255 components.
        /// </summary>
        public byte num_comps;        // number of components
        public ClaKEYCOMP* comps;      // components
        /// <summary>
        /// Points back to the owning file block.
        /// </summary>
        public ClaFCBBLK* parent;
    };
}
