/*
 * Packs 27 boolean attribute flags into one 32-bit int, laid out as exactly 4 bytes so the struct
 * can stand in for that integer. Each property reads or writes a single bit, from create at bit 0
 * up to import at bit 26, and bits 27 to 31 belong to no property. The flags fall into runs:
 * create to reclaim at bits 0 to 3, a six-bit keys run at 4 to 9, a five-bit indeces run at 10 to
 * 14, a five-bit dynind run at 15 to 19, then single flags.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace Clarion
{
    [StructLayout(LayoutKind.Explicit, Size = 4)]
    public struct _attrval
    {
        /// <summary>
        /// All flag state lives here, and the default value 0 leaves every flag clear.
        /// </summary>
        [FieldOffset(0)]
        private int attrval;

        public bool create
        {
            get { if ((attrval & 1) != 0) return true; else return false; }
            // Setters touch only their own bit: setting create and then reclaim on 0 gives 1 | 8 =
            // 9, and clearing create afterwards gives 9 & ~1 = 8.
            set { if (value) attrval |= 1; else attrval &= ~1; }
        }

        public bool owner
        {
            get { if ((attrval & 2) != 0) return true; else return false; }
            set { if (value) attrval |= 2; else attrval &= ~2; }
        }

        public bool encrypt
        {
            get { if ((attrval & 4) != 0) return true; else return false; }
            set { if (value) attrval |= 4; else attrval &= ~4; }
        }

        public bool reclaim
        {
            get { if ((attrval & 8) != 0) return true; else return false; }
            set { if (value) attrval |= 8; else attrval &= ~8; }
        }

        /// <summary>
        /// This starts the keys run: keys at bit 4, then kseq, kseq2, kunique, kcase and kxnulls up
        /// to bit 9.
        /// </summary>
        public bool keys
        {
            get { if ((attrval & 16) != 0) return true; else return false; }
            set { if (value) attrval |= 16; else attrval &= ~16; }
        }

        public bool kseq
        {
            get { if ((attrval & 32) != 0) return true; else return false; }
            set { if (value) attrval |= 32; else attrval &= ~32; }
        }

        public bool kseq2
        {
            get { if ((attrval & 64) != 0) return true; else return false; }
            set { if (value) attrval |= 64; else attrval &= ~64; }
        }

        public bool kunique
        {
            get { if ((attrval & 128) != 0) return true; else return false; }
            set { if (value) attrval |= 128; else attrval &= ~128; }
        }

        public bool kcase
        {
            get { if ((attrval & 256) != 0) return true; else return false; }
            set { if (value) attrval |= 256; else attrval &= ~256; }
        }

        public bool kxnulls
        {
            get { if ((attrval & 512) != 0) return true; else return false; }
            set { if (value) attrval |= 512; else attrval &= ~512; }
        }

        /// <summary>
        /// The indeces run mirrors the keys run without a unique bit: indeces at bit 10, then iseq,
        /// iseq2, icase and ixnulls up to bit 14.
        /// </summary>
        public bool indeces
        {
            get { if ((attrval & 1024) != 0) return true; else return false; }
            set { if (value) attrval |= 1024; else attrval &= ~1024; }
        }

        public bool iseq
        {
            get { if ((attrval & 2048) != 0) return true; else return false; }
            set { if (value) attrval |= 2048; else attrval &= ~2048; }
        }

        public bool iseq2
        {
            get { if ((attrval & 4096) != 0) return true; else return false; }
            set { if (value) attrval |= 4096; else attrval &= ~4096; }
        }

        public bool icase
        {
            get { if ((attrval & 8192) != 0) return true; else return false; }
            set { if (value) attrval |= 8192; else attrval &= ~8192; }
        }

        public bool ixnulls
        {
            get { if ((attrval & 16384) != 0) return true; else return false; }
            set { if (value) attrval |= 16384; else attrval &= ~16384; }
        }

        /// <summary>
        /// dynind at bit 15 starts a run laid out like the indeces run, with dseq, dseq2, dcase and
        /// dxnulls following up to bit 19.
        /// </summary>
        public bool dynind
        {
            get { if ((attrval & 32768) != 0) return true; else return false; }
            set { if (value) attrval |= 32768; else attrval &= ~32768; }
        }

        public bool dseq
        {
            get { if ((attrval & 65536) != 0) return true; else return false; }
            set { if (value) attrval |= 65536; else attrval &= ~65536; }
        }

        public bool dseq2
        {
            get { if ((attrval & 131072) != 0) return true; else return false; }
            set { if (value) attrval |= 131072; else attrval &= ~131072; }
        }

        public bool dcase
        {
            get { if ((attrval & 262144) != 0) return true; else return false; }
            set { if (value) attrval |= 262144; else attrval &= ~262144; }
        }

        public bool dxnulls
        {
            get { if ((attrval & 524288) != 0) return true; else return false; }
            set { if (value) attrval |= 524288; else attrval &= ~524288; }
        }

        /// <summary>
        /// From here each flag stands alone, from memos at bit 20 through import at bit 26.
        /// </summary>
        public bool memos
        {
            get { if ((attrval & 1048576) != 0) return true; else return false; }
            set { if (value) attrval |= 1048576; else attrval &= ~1048576; }
        }

        public bool memobin
        {
            get { if ((attrval & 2097152) != 0) return true; else return false; }
            set { if (value) attrval |= 2097152; else attrval &= ~2097152; }
        }

        public bool sql
        {
            get { if ((attrval & 4194304) != 0) return true; else return false; }
            set { if (value) attrval |= 4194304; else attrval &= ~4194304; }
        }

        public bool oem
        {
            get { if ((attrval & 8388608) != 0) return true; else return false; }
            set { if (value) attrval |= 8388608; else attrval &= ~8388608; }
        }

        public bool logalias
        {
            get { if ((attrval & 16777216) != 0) return true; else return false; }
            set { if (value) attrval |= 16777216; else attrval &= ~16777216; }
        }

        public bool dsi
        {
            get { if ((attrval & 33554432) != 0) return true; else return false; }
            set { if (value) attrval |= 33554432; else attrval &= ~33554432; }
        }

        /// <summary>
        /// This is the highest flag in use, bit 26 = 67108864; the next unused bit is 27 =
        /// 134217728.
        /// </summary>
        public bool import
        {
            get { if ((attrval & 67108864) != 0) return true; else return false; }
            set { if (value) attrval |= 67108864; else attrval &= ~67108864; }
        }
    }
}
