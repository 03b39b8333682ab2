namespace Clarion.Driver
{
    /// <summary>
    /// A growable zero-terminated text in native memory: filled from the string stack (PopString)
    /// or from a block, and read through @_.
    /// </summary>
    public unsafe class DynStr
    {
        private sbyte* m_str;
        private uint m_len;

        public DynStr() { Set(null, 0); }

        public DynStr(sbyte* s) { Set(s, s == null ? 0 : (uint)mem.strlen(s)); }

        ~DynStr()
        {
            if (m_str != null)
                mem.free(m_str);
        }

        public sbyte* @_ { get { return m_str; } }

        public uint Length { get { return m_len; } }

        public void Set(sbyte* s, uint n)
        {
            sbyte* p = (sbyte*)mem.alloc(n + 1);
            if (n != 0)
                mem.cpy(p, s, n);
            p[n] = 0;
            if (m_str != null)
                mem.free(m_str);
            m_str = p;
            m_len = n;
        }

        // Takes the string on the top of the runtime's string stack.
        public void PopString()
        {
            STACKEDSTRING* s = STRINGSTACK.CURRENT()->pop();
            if (s == null)
            {
                Set(null, 0);
                return;
            }
            s->@string();
            Set(s->st.str, s->st.len);
            s->kill();
        }
    }
}
