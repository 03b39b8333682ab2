/*
 * Packs two sets of boolean attributes, one for keys and one for files, into a single int each.
 * Every property reads or sets one fixed bit and leaves the other bits alone.
 */
namespace Clarion.Driver
{
    public unsafe struct KeyState
    {
        #region Fields

        private int attrval;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Bit layout: dup 0x01, opt 0x02, nocase 0x04, autoinc 0x08, primary 0x10, ndx 0x20, dyn
        /// 0x40. For example, a duplicate primary key holds 0x11. Setting false clears only that
        /// bit.
        /// </summary>
        public bool dup { get { if ((attrval & 0x01) != 0) return true; else return false; } set { if (value) attrval |= 0x01; else attrval &= ~0x01; } }
        public bool opt { get { if ((attrval & 0x02) != 0) return true; else return false; } set { if (value) attrval |= 0x02; else attrval &= ~0x02; } }
        public bool nocase { get { if ((attrval & 0x04) != 0) return true; else return false; } set { if (value) attrval |= 0x04; else attrval &= ~0x04; } }
        public bool autoinc { get { if ((attrval & 0x08) != 0) return true; else return false; } set { if (value) attrval |= 0x08; else attrval &= ~0x08; } }
        public bool primary { get { if ((attrval & 0x10) != 0) return true; else return false; } set { if (value) attrval |= 0x10; else attrval &= ~0x10; } }
        public bool ndx { get { if ((attrval & 0x20) != 0) return true; else return false; } set { if (value) attrval |= 0x20; else attrval &= ~0x20; } }
        public bool dyn { get { if ((attrval & 0x40) != 0) return true; else return false; } set { if (value) attrval |= 0x40; else attrval &= ~0x40; } }

        #endregion Properties
    }

    public unsafe struct _fileAttr
    {
        #region Fields

        /// <summary>
        /// Only the low six bits are used by the properties below. Higher bits are kept but never
        /// read.
        /// </summary>
        private int attrval;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Bit layout: encrypt 0x01, create 0x02, reclaim 0x04, threaded 0x08, oem 0x10, cdrom
        /// 0x20. For example, create plus threaded gives 0x0A.
        /// </summary>
        public bool encrypt { get { if ((attrval & 0x01) != 0) return true; else return false; } set { if (value) attrval |= 0x01; else attrval &= ~0x01; } }
        public bool create { get { if ((attrval & 0x02) != 0) return true; else return false; } set { if (value) attrval |= 0x02; else attrval &= ~0x02; } }
        public bool reclaim { get { if ((attrval & 0x04) != 0) return true; else return false; } set { if (value) attrval |= 0x04; else attrval &= ~0x04; } }
        public bool threaded { get { if ((attrval & 0x08) != 0) return true; else return false; } set { if (value) attrval |= 0x08; else attrval &= ~0x08; } }
        public bool oem { get { if ((attrval & 0x10) != 0) return true; else return false; } set { if (value) attrval |= 0x10; else attrval &= ~0x10; } }
        public bool cdrom { get { if ((attrval & 0x20) != 0) return true; else return false; } set { if (value) attrval |= 0x20; else attrval &= ~0x20; } }

        #endregion Properties
    }
}
