/*
 * Describes one record field: type code, byte offset, names, comment, group count, dimension,
 * length and numbering data.
 */
namespace Clarion.Driver;

public unsafe struct DrvFLD
{
    public byte fldType;
    public uint fldOfs;
    public sbyte* fldName;
    public sbyte* labName;
    public sbyte* fldComment;
    public uint grpCnt;
    public uint fldDim;
    public uint fldLen;
    public uint fldOvr;
    public uint fldOvrFld;
    public uint fldNum;
    public byte fldNameIsLabel;
    public _t t;
};
