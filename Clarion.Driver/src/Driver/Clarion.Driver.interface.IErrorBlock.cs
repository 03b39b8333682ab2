/*
 * Declares error state: three numeric codes, a ClaFCBBLK pointer, and three get-only sbyte string
 * pointers.
 */
namespace Clarion.Driver
{
    public unsafe interface IErrorBlock
    {
        uint OSError { get; set; }
        int ErrCode { get; set; }
        int cerrno { get; set; }
        ClaFCBBLK* FileError { get; set; }
        sbyte* ErrStr { get;  }
        sbyte* FErrStr { get; }
        sbyte* FErrNum { get; }
    }
}
