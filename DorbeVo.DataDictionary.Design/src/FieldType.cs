/*
 * Enumerates the data types a field can have, with each member fixed to its numeric code. The
 * codes are not contiguous, so an integer cast to this enum may match no named member.
 */
namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Describes the data type of a field.
    /// </summary>
    public enum FieldType
    {
        /// <summary>
        /// The only negative code, so a range check that starts at ENDGROUP (0) leaves it out.
        /// </summary>
        DATE_TIME = -1,
        ENDGROUP = 0,
        BYTE = 1,
        SHORT = 2,
        USHORT = 3,
        DATE = 4,
        TIME = 5,
        LONG = 6,
        ULONG = 7,
        SREAL = 8,
        REAL = 9,
        DECIMAL = 10,
        PDECIMAL = 11,
        SBYTE = 12,
        BFLOAT4 = 13,
        BFLOAT8 = 14,
        ANY = 15,
        SIGNED = 16,
        UNSIGNED = 17,
        STRING = 18,
        CSTRING = 19,
        PSTRING = 20,
        MEMO = 21,
        GROUP = 22,
        CLASS = 23,
        LIKE = 24,
        /// <summary>
        /// Code 25 is skipped here, and the later codes also leave gaps up to REPORT at 47.
        /// </summary>
        QUEUE = 26,
        BLOB = 27,
        PICTURE = 29,
        TYPE = 31,
        FILE = 32,
        KEY = 33,
        WINDOW = 36,
        VIEW = 37,
        BSTRING = 42,
        ASTRING = 43,
        REPORT = 47,
        /// <summary>
        /// The data dictionary's own kinds, numbered past the language's type codes.
        /// </summary>
        Undefined = 100, None = 101, AnyType = 102, Application = 103, BlobPointer = 104, Double = 105,
        Float = 106, FROMBASE = 107, FString = 108, GRID = 109, IMAGE = 110, Index = 111, Interface = 112,
        MULTI_GROUP = 113, MULTI_QUEUE = 114, PictureString = 115, QWORD = 116, Reference = 117,
        Related = 118, UString = 119
    }
}
