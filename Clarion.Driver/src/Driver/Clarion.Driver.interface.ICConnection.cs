/*
 * Declares a connection contract: socket and SSL handles, counters, error and session flags, and
 * connect, disconnect, handshake and answer-check calls over raw driver blocks.
 */
using System;

namespace Clarion.Driver {
    public unsafe interface ICConnection {
        byte* m_pSSL { get; set; }
        IntPtr m_Socket { get; set; }
        bool m_bConnected { get; set; }
        uint m_nPosition { get; set; }
        uint m_nConnNum { get; set; }
        int m_nPacketNum { get; set; }
        int m_SockErr { get; set; }
        bool m_bCheck { get; set; }
        bool m_bLostSession { get; set; }
        /// <summary>
        /// Get-only, so callers cannot replace the lock pointer, but they can still change the lock
        /// word through it.
        /// </summary>
        uint* m_OutLock { get; }
        int Connect(DrvFCB* Fcb);
        int Disconnect();
        int Handshake(DrvFCB* Fcb);
        int CheckConnect(DrvFCB* Fcb);
        int CheckAnswer(CIPPacket* pPacket, DrvFCB* Fcb, ClaVCBBLK* Vcb);
    }
}
