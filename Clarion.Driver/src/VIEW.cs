using System;
namespace Clarion
{
    /// <summary>
    /// The layout must match the native driver structure field for field, in declaration order.
    /// </summary>
    unsafe public struct ClaFile
    {
        public uint cbSize;
        public void *pipe;
        public void *patcher;
        public void *rblock;          /* a fake stack based record block that is shared amongst key by the same view */

        public sbyte *phyname;        /* physical name, declared name */
        public int phyname_len;        /* physical name length */
        public sbyte *drvstr;         /* driver string like TOPSPEED, ACCESS, etc... */
        public int drvstr_len;         /* driver string length */
        public sbyte *oname;          /* owner name (if it is a shared file) */
        public int oname_len;          /* owner name length */
        public sbyte *rec_buf;        /* pointer to the beginning of the record buffer */
                            /* this is necessary to calculate the offsets of the memo fields */
        public int rec_len;
        public sbyte *t_desc;           /* type descriptor of the record group */
        public ClaKey **k_desc;             /* array of keys structures */
        public ClaMemo **m_desc;            /* array of memo structures */
        /// <summary>
        /// The key and memo counts are bytes, so at most 255 of each.
        /// </summary>
        public byte num_keys;
        public byte num_memos;
        public byte fil_attr;
        public byte fil_flags;
        public void *fblock;          /* runtime library data */
        public void *dynPipe;
        public void *dynBlock;
    }

    unsafe public struct ClaKey {
        public sbyte *pname;          /* physical key name */
        public int name_len;
        public sbyte *lname;          /* user defined key name */
        public int lname_len;
        public void *rt_kdesc;         /* rt only key descriptor!!! */
        public int key_attr;
        public byte num_comps;
        public Int32 *comps;            /* component descriptor */
        /// <summary>
        /// This back pointer is kept but unused, since file references can change.
        /// </summary>
        public ClaFile *parent;          /* file structure pointer (not used as references to files could change) */
    }

    unsafe public struct ClaMemo {
        public sbyte *memo_name;      /* memo field name */
        public int memo_name_len;      /* memo field name length */
        public sbyte *memo_label;     /* memo field label */
        public int memo_label_len;     /* memo field label length */
        public sbyte *memo_data;      /* pointer to the memo data in the record buffer */
        public void *rt_mdesc;         /* pointer to the rt memo descriptor */
        public byte memo_num;
        public byte memo_attr;
        public int memo_size;
    }


    /// <summary>
    /// The view layout is shared with native code, so fields must not be reordered.
    /// </summary>
    unsafe public struct ClaView  {
        public uint cbSize;
        public int pipe;
        public void *patcher;             /* patcher buffer */
        public void *rblock;              /* runtime library data */
        public sbyte *ViewDescriptor;
        public ClaFile **k;                /* pointers to open files */
        public sbyte *filter;
        public sbyte *order;
        /// <summary>
        /// Set when the view comes from .NET rather than native code.
        /// </summary>
        public byte fromDotNet;
    }
}
