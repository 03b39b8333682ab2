namespace Clarion.Driver
{
    public unsafe partial struct ValueUfo
    {
        // Where the held long, real and string are.
        public int* l { get { fixed (int* p = &_l) return p; } }
        public double* r { get { fixed (double* p = &_r) return p; } }
        public StrDesc* s { get { fixed (StrDesc* p = &_s) return p; } }
    }
}
