/*
 * Numbers the value types as a byte-backed enum, so every member value must stay within 0 to 255.
 */
namespace Clarion.Driver
{
    public  enum TypeKind : byte
    {
        TYP_END,
        TYP_BYTE,
        TYP_SHORT,
        TYP_USHORT,
        TYP_BDATE,
        TYP_BTIME,
        TYP_LONG,
        TYP_ULONG,
        TYP_FLOAT,
        TYP_REAL,
        TYP_DECIMAL,
        TYP_PDECIMAL,
        TYP_STACKDECIMAL,
        TYP_BFLOAT4,
        TYP_BFLOAT8,
        TYP_UFO,
        TYP_TEMPUFO,
        /// <summary>
        /// The explicit 18 skips 17, which has no name. Later members count up from 18 to
        /// TYP_REPORTREF at 47, so inserting a member anywhere shifts every value after it.
        /// </summary>
        TYP_STRING = 18,
        TYP_CSTRING,
        TYP_PSTRING,
        TYP_MEMO,
        TYP_GROUP,
        TYP_CLASS,
        TYP_DIM,
        TYP_FIELD,
        TYP_QUEUE,
        TYP_TEMPSTR,
        TYP_STACKSTR,
        TYP_PICTURE,
        TYP_STDNUM,
        TYP_REFERENCE,
        TYP_FILEREF,
        TYP_KEYREF,
        TYP_QUEUEREF,
        TYP_CLASSREF,
        TYP_WINDOWREF,
        TYP_VIEWREF,
        TYP_BLOBREF,
        TYP_NAMEREF,
        TYP_INTERFACE,
        TYP_error,
        TYP_BSTRING,
        TYP_ASTRING,
        TYP_TEMPBSTRING,
        TYP_VARIANT,
        TYP_TEMPVARIANT,
        TYP_REPORTREF,
    }
}
