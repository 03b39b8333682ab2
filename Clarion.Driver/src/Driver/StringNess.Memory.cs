namespace Clarion.Driver
{
    public partial class StringNess_
    {
        // The field's size, then its bytes.
        public unsafe void ToMem(ref VarUfo u, ref vmem v)
        {
            uint n = (*this._).size;
            v.put_unsigned(n);
            v.put_chars(u.address, n);
        }

        // As ToMem wrote it; a longer value is cut to the field, a shorter one padded with blanks.
        public unsafe void StringNess__FromMem(ref VarUfo u, ref vmem v)
        {
            uint n = v.get_unsigned();
            uint size = (*this._).size;
            sbyte* tmp = (sbyte*)mem.alloc(n + 1);
            v.get_chars(tmp, n);
            Cla.storestr(u.address, size, tmp, n);
            mem.free(tmp);
        }
    }
}
