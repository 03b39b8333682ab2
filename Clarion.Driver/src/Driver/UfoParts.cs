namespace Clarion.Driver
{
    // Where the embedded picture and string parts of the value kinds are.
    public unsafe partial struct PictureUfoD { public PictureNess* PictureNess { get { fixed (PictureNess* p = &_PictureNess) return p; } } }
    public unsafe partial struct PictureUfoL { public PictureNess* PictureNess { get { fixed (PictureNess* p = &_PictureNess) return p; } } }
    public unsafe partial struct PictureUfoR { public PictureNess* PictureNess { get { fixed (PictureNess* p = &_PictureNess) return p; } } }
    public unsafe partial struct StringUfo { public StringNess* StringNess { get { fixed (StringNess* p = &_StringNess) return p; } } }
}

namespace Clarion.Driver
{
    public unsafe partial struct field_descriptor
    {
        // The dimension sizes, ndims of them.
        public uint* dim { get { fixed (g* p = &_dim) return (uint*)p; } }
    }
}

namespace Clarion.Driver
{
    // The string kinds that carry the string part's members.
    public unsafe partial struct CstringUfo : IStringNess { }
    public unsafe partial struct AStringUfo : IStringNess { }
    public unsafe partial struct BStringUfo : IStringNess { }
}
