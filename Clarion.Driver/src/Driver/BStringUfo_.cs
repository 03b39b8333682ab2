/*
 * Wraps a wide-character BString behind the Ufo value interface. The value slot at _->address
 * holds only a pointer, so the recorded size is pointer-sized and the content length comes from
 * the string itself. A copy flag decides whether the wrapper owns a cloned string, which Free and
 * FromMem then release. ToMem and FromMem mirror each other: a type byte, a byte length, then the
 * raw character bytes.
 */
using System;
namespace Clarion.Driver
{
    public unsafe class BStringUfo_: StringUfo_
    {
        public BStringUfo* _ { get { return (BStringUfo*)an; } }

        protected BStringUfo_(Clarion.RefWraps.IClaReference o) : base(sizeof(BStringUfo), o){ }

        /// <summary>
        /// When copy is nonzero the string is cloned and owned; otherwise the caller's pointer is
        /// stored and the caller keeps ownership.
        /// </summary>
        public BStringUfo_(ushort *bs, sbyte copy):this(null){ this.Init(null,(uint)sizeof(ushort *),copy); if(copy!=0) *(IntPtr*)_->address = (IntPtr)Cla.CloneBString(bs); else *(IntPtr*)_->address = (IntPtr)bs; _->size=(uint)sizeof(ushort *); }
        public BStringUfo_(ushort *bs, sbyte copy, Clarion.RefWraps.IClaReference o):this(o) { this.Init(null,(uint)sizeof(ushort *),copy); if(copy!=0) *(IntPtr*)_->address = (IntPtr)Cla.CloneBString(bs); else *(IntPtr*)_->address = (IntPtr)bs; _->size=(uint)sizeof(ushort *); }
        public ushort* BSTR() { return (ushort *)(*(IntPtr*)_->address); }
        /// <summary>
        /// Byte count at two bytes per character, so a 5-character string gives 10.
        /// </summary>
        private uint MemSize() {return (Cla.BStringLen(BSTR())*2); }

        public override VarUfo* AClone(sbyte copy) { return (VarUfo*)BStringUfo.@new(BSTR(),0,@object); }
        public override void ANSIOEMTRANS() { }
        public override void Clear(sbyte way) { Cla.ClearBString(ref *(ushort**)_->address,way); }
        public override Ufo* Select(uint l, uint h) { return Ufo__Select(l,h); }
        public override void Free()
        {
            if((_->flags&CopyMask)!=0)
                Cla.ClearBString(ref *(ushort**)_->address);
            VarUfo__Free();
        }
        public override void FromMem(ref vmem v)
        {
            // Raises error 11 when the stored type byte is not a BString.
            if(Type()!=v.get_char()) error(11);
            var memsize = v.get_unsigned();/* get the bstring byte length */
            if((_->flags&CopyMask)!=0)
                Cla.ClearBString(ref *(ushort**)_->address);
            else 
                this.Init(null, (uint)sizeof(ushort *), 1);/* create an empty bstring */
            *(IntPtr*)_->address = (IntPtr)Cla.MakeBString(memsize/2);/* may have null terminators */
            v.get_chars(BSTR(),memsize);
        }
        public override int Hash()
        {
            uint size=this.MemSize();
            int hash=HASHINIT;
            byte *p=(byte *)BSTR();

            // Each byte is folded in with the count still remaining, so for 10 bytes that count
            // runs from 9 down to 0.
            for(; size!=0; p++)
                hash=hashbyte(hash,*p,--size);

            return hash;
        }

        public override int Null()
        {
            if(Cla.BStringSize(BSTR())==0) return 1;
            return 0;
        }
        public override void OEMANSITRANS() { }
        public override void Pop()
        {
            Cla.Stack2BString(ref *(ushort**)_->address);
        }
        public override void Push()
        {
            Cla.PushBString(BSTR());
        }
        public override void ToMem(ref vmem v)
        {
            uint len=MemSize();
            v.put_char((byte)Type());/* vartype */
            v.put_unsigned(len);/* byte length */
            v.put_chars(BSTR(),len);
        }
        public override uint Type() { return (uint)TypeKind.TYP_BSTRING; }
        /// <summary>
        /// Copies only the character bytes, with no type or length header, and returns their count.
        /// </summary>
        public override uint Store(void *StoreTo)
        {
            uint len=MemSize();
            Clarion.mem.cpy(StoreTo,BSTR(),len);
            return len;
        }
    }
}
