/*
 * Defines the IP connection driver struct. It embeds a CConnection and exposes that connection's
 * socket, SSL handle, position, packet number and state flags as pass-through properties. Connect,
 * handshake, send and view operations are forwarded through That to the CIPDriver_ object found
 * from the struct's address.
 */
using System;
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
    public unsafe partial struct CIPDriver : ICIPDriver, ICConnection
    {
        /// <summary>
        /// Each property below reads and writes the embedded _conn directly, so the driver and its
        /// connection share one set of state.
        /// </summary>
        public unsafe byte* m_pSSL { get { return _conn.m_pSSL; } set { _conn.m_pSSL = value; } }

        public nint m_Socket { get { return _conn.m_Socket; } set { _conn.m_Socket = value; } }
        public bool m_bConnected { get { return _conn.m_bConnected; } set { _conn.m_bConnected = value; } }
        public uint m_nPosition { get { return _conn.m_nPosition; } set { _conn.m_nPosition = value; } }
        public uint m_nConnNum { get { return _conn.m_nConnNum; } set { _conn.m_nConnNum = value; } }
        public int m_nPacketNum { get { return _conn.m_nPacketNum; } set { _conn.m_nPacketNum = value; } }
        public int m_SockErr { get { return _conn.m_SockErr; } set { _conn.m_SockErr = value; } }
        public bool m_bCheck { get { return _conn.m_bCheck; } set { _conn.m_bCheck = value; } }
        public bool m_bLostSession { get { return _conn.m_bLostSession; } set { _conn.m_bLostSession = value; } }

        /// <summary>
        /// Read-only. It hands out the connection's output lock pointer itself.
        /// </summary>
        public uint* m_OutLock { get { return _conn.m_OutLock; } }

        #region Fields

        private CConnection _conn;
        /// <summary>
        /// The resend flag belongs to the driver itself and is not held in the embedded connection.
        /// </summary>
        private bool _bResend;
        #endregion Fields

        #region Properties

        public bool m_bResend { get { return _bResend; } set { _bResend = value; } }

        #endregion Properties

        #region Methods

        private CViews _Views;
        /// <summary>
        /// Creates the managed CIPDriver_ with the given check flag and returns its struct address.
        /// </summary>
        public static CIPDriver* @new(bool bCheck) { return new CIPDriver_(bCheck).@_; }
        public void delete() { That.delete(); }
        #region Helper

        /// <summary>
        /// Uses the address reported by the embedded connection, so That resolves the managed
        /// object through the connection's identity.
        /// </summary>
        public CIPDriver* @_ { get { return (CIPDriver*)_conn.@_; } }

        private CIPDriver_ That => (CIPDriver_)__Cla_Class.This((uint)@_);

        public int Connect(DrvFCB* Fcb) { return That.Connect(Fcb); }
        public int Disconnect() { return That.Disconnect(); }
        public int Handshake(DrvFCB* Fcb) { return That.Handshake(Fcb); }
        public int CheckConnect(DrvFCB* Fcb) { return That.CheckConnect(Fcb); }
        public int CheckAnswer(CIPPacket* pPacket, DrvFCB* Fcb, ClaVCBBLK* Vcb) { return That.CheckAnswer(pPacket, Fcb, Vcb); }
        public void CloseThread() { That.CloseThread(); }
        /// <summary>
        /// Get and Remove take a view block and are passed to the managed object unchanged.
        /// </summary>
        public uint Get(ClaVCBBLK* Vcb) { return That.Get(Vcb); }
        public void Remove(ClaVCBBLK* Vcb) { That.Remove(Vcb); }
        public DrvKCB* FindKeyByLabel(DrvFCB* Fcb, sbyte* szLabel, int nLen) { return That.FindKeyByLabel(Fcb, szLabel, nLen); }
        public int Send(DrvFCB* Fcb, sbyte* pBuf, int nSize, int nPosition) { return That.Send(Fcb, pBuf, nSize, nPosition); }
        public int SendPacket(CIPPacket* pPacket, DrvFCB* Fcb, ClaVCBBLK* Vcb) { return That.SendPacket(pPacket, Fcb, Vcb); }
        #endregion Helper

        #endregion Methods
    }
}
