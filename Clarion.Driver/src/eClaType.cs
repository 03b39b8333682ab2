/*
 * Type codes stored in fields such as RtlField.Type, with gaps between some values. TYP_BYTE and
 * TYP_SBYTE are equal, so a switch can hold a case for only one of them. TYP_DATE_TIME alone is
 * negative.
 */
namespace Clarion
{
    public enum eClaType
    {
        TYP_BYTE = 1,
        TYP_SBYTE = 1,
        TYP_SHORT = 2,
        TYP_USHORT = 3,
        TYP_DATE = 4,
        TYP_TIME = 5,
        TYP_LONG = 6,
        TYP_ULONG = 7,
        TYP_SREAL = 8,
        TYP_REAL = 9,
        TYP_DECIMAL = 10,
        TYP_PDECIMAL = 11,
        TYP_BFLOAT4 = 13,
        TYP_BFLOAT8 = 14,
        TYP_STRING = 18,
        TYP_CSTRING = 19,
        TYP_PSTRING = 20,
        TYP_GROUP = 22,
        TYP_ASTRING = 43,
        TYP_DATE_TIME = -1 
    }
}
