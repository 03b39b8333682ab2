/*
 * Declares a raw I_FILE array with current and maximum counts and a lock pointer.
 */
namespace Clarion.Driver {
    public unsafe interface ICFiles {
        I_FILE* pFileList { get; set; }
        int nListSize { get; set; }
        int nMaxSize { get; set; }
        uint* m_Lock { get; }
    }
}
