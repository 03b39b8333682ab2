/*
 * Locates one field or array element by offset, size, dimension, index N and kind.
 */
namespace Clarion.Driver
{
    public struct FieldData
    {
        public uint ofs;
        public uint size;
        public uint dim;
        public uint N; // array index
        public TypeKind type;
    }
}
