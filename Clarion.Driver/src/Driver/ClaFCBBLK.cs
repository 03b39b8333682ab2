namespace Clarion.Driver
{
    /// <summary>
    /// File control block shared with the native driver; field order and types are the binary
    /// layout and must not change.
    /// </summary>
    public unsafe struct ClaFCBBLK
    {
        /// <summary>
        /// The driver checks this against the size it expects, so it must be set before the block
        /// is passed in.
        /// </summary>
        public uint cbSize;             // should be sizeof(ClaFCBBLK)
        public void *pipe;                 // pipe to use for data transfer
        public void *patcher;              // driver will set this value
        public void *rblock;               // driver will set this value
        public StrDesc phyname;             // file pathspec
        public StrDesc drvstr;              // connect string
        public StrDesc oname;               // table/owner name
        public void *rec_buf;              // default record buffer
        public uint rec_len;
        public void *t_desc;
        /// <summary>
        /// Both arrays end at a NULL entry; num_keys and num_memos give the counts.
        /// </summary>
        public ClaKEYDESC **k_desc;          // key descriptor array; NULL terminated
        public ClaMEMODESC **m_desc;         // memo descriptor array; NULL terminated
        /// <summary>
        /// A byte count, so at most 255 keys or memos.
        /// </summary>
        public byte num_keys;
        public byte num_memos;
        public byte fil_attr;
        public byte fil_flags;
        public void *fblock;
        public void *dynPipe;              // for build dynamic files
        public void *dynBlock;             // for build dynamic files
    };
}
