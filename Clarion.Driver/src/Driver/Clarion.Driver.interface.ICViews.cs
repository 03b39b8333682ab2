/*
 * Declares a raw I_VIEW array with current and maximum counts and a lock pointer.
 */
namespace Clarion.Driver {
    public unsafe interface ICViews {
        I_VIEW* pViewList { get; set; }
        int nListSize { get; set; }
        int nMaxSize { get; set; }
        uint* m_Lock { get; }
    }
}
