/*
 * Declares packet state: counters, receive flags, size, command offset and request number, plus
 * pointers to a REMOTEANSWER, a REMOTEBLOCK and three other CIPPacket instances.
 */
namespace Clarion.Driver {
    public unsafe interface ICIPPacket {
        bool bInit { get; set; }
        uint nCount { get; set; }
        int nPosCnt { get; set; }
        bool m_bRecv { get; set; }
        bool m_bReceive { get; set; }
        int m_nSize { get; set; }
        int m_nCmdOffs { get; set; }
        int m_nReqNum { get; set; }
        REMOTEANSWER* m_pAns { get; set; }
        REMOTEBLOCK* m_pBlock { get; set; }
        CIPPacket* m_pNext { get; set; }
        CIPPacket* m_pLast { get; set; }
        CIPPacket* m_pCurnt { get; set; }
    }
}
