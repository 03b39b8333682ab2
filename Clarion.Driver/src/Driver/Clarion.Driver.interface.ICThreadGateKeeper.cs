/*
 * Holds a raw I_DRIVER array together with its count, m_nCount.
 */
namespace Clarion.Driver {
    public unsafe interface ICThreadGateKeeper {
        I_DRIVER* m_pDrvList { get; set; }
        int m_nCount { get; set; }
    }
}
