/*
 * Holds a raw I_CONN array and its size. Unlike the file and view lists, the lock here is a
 * settable uint value, not a pointer.
 */
namespace Clarion.Driver {
    public unsafe interface ICHostList {
        I_CONN* m_pConnList { get; set; }
        int m_nSize { get; set; }
        uint m_Lock { get; set; }
    }
}
