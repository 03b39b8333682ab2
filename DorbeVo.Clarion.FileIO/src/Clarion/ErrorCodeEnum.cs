namespace Clarion
{
    /// <summary>
    /// Error codes CBlob sets when it moves blob data to and from disk files; the values are the
    /// runtime's error codes of ErrData.
    /// </summary>
    public enum ErrorCodeEnum : short
    {
        FileNotFound = RTL.ErrData.fileNotFound,
        DirectoryError = RTL.ErrData.pathNotFound,
        Access = RTL.ErrData.accessDenied,
        NameError = RTL.ErrData.badName,
        InvalidFileOperation = RTL.ErrData.invalidFile,
    }
}
