/*
 * Drives one client connection to a remote data server over TCP. Connect resolves the host from
 * the FCB, first as a literal address and then by DNS lookup taking the first IPv4 entry, then
 * opens a stream socket and sets m_bConnected. Send and RecvBlock then move length-framed blocks,
 * and Disconnect shuts the socket down. Sockets are passed around as native handles, and a static
 * table maps each handle to its managed Socket for the lowercase socket, connect, select, recv,
 * send, shutdown and closesocket helpers. Failures go through SetFileError with a zero or
 * FILEERROR return instead of exceptions, and Send calls the subclass's CheckConnect while waiting
 * on a stalled link.
 */
using System.Runtime.CompilerServices;
using DorbeVo.Clarion.Driver;
using System;
using System.Data;
using System.Linq;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Clarion.Driver
{
    public abstract unsafe partial class CConnection_ : __Cla_Class
    {
        /// <summary>
        /// Largest byte count handed to one socket send, and also the mask that strips the top
        /// continuation bit from a block length header in RecvBlock and SendBlock, leaving a 31-bit
        /// size.
        /// </summary>
        public const int SOCKET_BUFF_SIZE = 0x7fffffff;
        /// <summary>
        /// Seconds Send keeps retrying a stalled write; SOCKET_WAIT_TIMEOUT2 is the seconds it then
        /// spends calling CheckConnect before marking the session lost.
        /// </summary>
        public const int SOCKET_WAIT_TIMEOUT1 = 15;
        public const int SOCKET_WAIT_TIMEOUT2 = 60;
        public const int SOCKET_ERROR = -1;
        public const int AF_INET = 2;
        public const UInt32 INADDR_NONE = 0xffffffff;
        public const int SOCK_STREAM = 1;
        public const int IPPROTO_TCP = 6;
        public const int FD_SETSIZE = 64;

        public const int RA_VER1 = 2;
        public const int RA_VER2 = 0;
        public const int RA_VER3 = 0;
        public const int RA_VER4 = 63;

        public const string szLicense = "IPDRV";
        public const string RA_CLIENT_HELLO = "IPDRIVER";
        public const string RA_SERVER_HELLO = "SVDATASERVER";
        public const string RA_SERVER_HELLO_SLL = "OPENSSLHELLOFROMSERVER";
        public const string CERTF = "client.pem";
        public const string KEYF = "client.pem"; /* certificate and key file names */

        /// <summary>
        /// Command codes placed in packets; CHosts_ sends the same value -102 as its close-thread
        /// command.
        /// </summary>
        public const int REMOTECMD_INIT_REMOTE_FILE = -100;
        public const int REMOTECMD_INIT_REMOTE_VIEW = -101;
        public const int REMOTECMD_CLOSE_THREAD = -102;
        public const int REMOTECMD_RECONNECT = -103;
        /// <summary>
        /// Result codes passed to SetFileError as the error number; this class itself uses
        /// RC_ERROR_BAD_CONNECTION and RC_ERROR_INVALID_PACKET.
        /// </summary>
        public const int RC_SUCCESS = 0;
        public const int RC_ERROR_ACCESS_DENIED = 1;
        public const int RC_ERROR_OBJECT_NOT_FOUND = 2;
        public const int RC_ERROR_NOT_SUPPORTED = 3;
        public const int RC_ERROR_NOT_IMPLEMENTED = 4;
        public const int RC_ERROR_UKNOWN_COMMAND = 5;
        public const int RC_ERROR_DUPLICATE_OBJECT = 6;
        public const int RC_ERROR_INVALID_PACKET = 7;
        public const int RC_ERROR_INTERNAL = 8;
        public const int RC_ERROR_INVALID_DATA_DLL = 9;
        public const int RC_ERROR_EMPTY_PARAMETER = 10;
        public const int RC_ERROR_TIMEOUT_OPERATION = 11;
        public const int RC_ERROR_TABLE_OPERATION = 12;
        public const int RC_ERROR_ADMIN_RIGHTS = 13;
        public const int RC_ERROR_READ_ONLY_OBJECT = 14;
        public const int RC_ERROR_BUILD_IN_PROGRESS = 15;
        public const int RC_ERROR_INVALID_REQUEST = 16;
        public const int RC_ERROR_ACTIVE_ADMIN = 17;
        public const int RC_ERROR_INVALID_PASSWORD = 18;
        public const int RC_ERROR_DELETE_SYSTEM_OBJ = 19;
        public const int RC_ERROR_DELETE_LOCKED_OBJ = 20;
        public const int RC_ERROR_INVALID_USER_NAME = 21;
        public const int RC_ERROR_NOT_ALPHA_NUMERIC = 22;
        public const int RC_ERROR_INVALID_OBJECT = 23;
        public const int RC_ERROR_CLEAR_ADMIN_FLAG = 24;
        public const int RC_ERROR_TOO_MANY_SESSIONS = 25;
        public const int RC_ERROR_DISABLE_NEW_SESSIONS = 26;
        public const int RC_ERROR_INVALID_TABLE = 27;
        public const int RC_ERROR_INVALID_PERMISSION = 28;
        public const int RC_ERROR_HANDSHAKE_FAILED = 29;
        public const int RC_ERROR_BAD_CONNECTION = 30;
        public const int RC_ERROR_INVALID_VIEW = 31;
        public const int RC_ERROR_TABLE_NOT_FOUND = 32;

        public const int ACCDNID = 5;
        public const int FLNTOP = 37;
        public const int BADDEC = 47;
        public const int FLALOP = 52;
        public const int NODRVFUNC = 80;
        /// <summary>
        /// Connect returns FILEERROR after setting the error text whenever resolving or connecting
        /// fails.
        /// </summary>
        public const int FILEERROR = 90;
        public const int TRIGGERERROR = 100;

        public bool m_bResend;

        public CViews* m_Views;

        /// <summary>
        /// Last socket error code, stored by the socket helpers whenever the caught exception is a
        /// SocketException; Connect prints it in its failure message.
        /// </summary>
        private int m_nError;

        public abstract int Handshake(DrvFCB* Fcb);
        public abstract int CheckConnect(DrvFCB* Fcb);
        public abstract int CheckAnswer(CIPPacket* pPacket, DrvFCB* Fcb, ClaVCBBLK* Vcb);

        /// <summary>
        /// Native CConnection record this managed object is bound to; the socket handle, the
        /// connection flags and the outgoing lock all live there.
        /// </summary>
        public CConnection* @_ { get { return (CConnection*)an; } }

        /// <summary>
        /// Finalizer releases the views list and the critical section behind m_OutLock that Enter
        /// and Leave use.
        /// </summary>
        ~CConnection_()
        {
            (*m_Views).delete();
            mem.DeleteCriticalSection(*@_->m_OutLock);
        }

        /// <summary>
        /// Has the shape of a RemoteCertificateValidationCallback: a certificate is accepted only
        /// when SslPolicyErrors is None, so a name mismatch or a broken chain returns false.
        /// </summary>
        public static bool ValidateServerCertificate(
              object sender,
              System.Security.Cryptography.X509Certificates.X509Certificate certificate,
              System.Security.Cryptography.X509Certificates.X509Chain chain,
              System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
                return true;

            return false;
        }
        public int Connect(DrvFCB* Fcb)
        {
            int nRetCode = 0;
            // Already connected and not in check mode: return success at once. In check mode
            // (m_bCheck) a fresh socket is opened even when m_bConnected is set.
            if (@_->m_bConnected && !@_->m_bCheck)
                return nRetCode;

            sbyte* buf = stackalloc sbyte[256];
            //try an IP address
            IPAddress address = null;
            string str = new(Fcb->ip.szHost);
            try
            {
                // IPAddress.Parse throws on anything that is not a literal address; the catch
                // turns that into null so the host name path below runs.
                address = IPAddress.Parse(str);
            }
            catch (Exception)
            {
                address = null;
            }
            if (address == null)
            {
                // its not an IP try its an DNS
                IPHostEntry hostInfo = null;
                IPAddress[] addresses = null;
                try
                {
                    // Lookup exceptions are swallowed; a missing or empty address list is reported
                    // by the else branch instead.
                    hostInfo = Dns.GetHostEntry(str);
                    addresses = hostInfo.AddressList;
                }
                catch { }
                if (addresses != null && addresses.Length > 0)
                {
                    // Find an IPv4 address
                    for (int i = 0, n = addresses.Length; i < n; ++i)
                    {
                        // Only IPv4 entries are taken because the socket below is created for
                        // InterNetwork.
                        if (addresses[i].AddressFamily == AddressFamily.InterNetwork)
                        {
                            address = addresses[i];
                            break;
                        }
                    }
                }
                else
                {
                    // In check mode the message describes a terminated connection rather than a
                    // name that would not resolve.
                    if (@_->m_bCheck)
                        SetFileError("The TCP/IP connection was unexpectedly terminated by the server", RC_ERROR_BAD_CONNECTION);
                    else
                    {
                        mem.sprintf(buf, "Unable to resolve the host name ({0})", str);
                        SetFileError(new string(buf), RC_ERROR_BAD_CONNECTION);
                    }
                    nRetCode = FILEERROR;
                }
            }
            if (nRetCode == 0)
            {
                // socket registers the new Socket in m_htSockets and returns its native handle,
                // which is what m_Socket stores.
                @_->m_Socket = socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // connect returns 0 or SOCKET_ERROR; on failure m_nError holds the socket error
                // code when one was available.
                nRetCode = connect(@_->m_Socket, address, Fcb->ip.nPort);
                if (nRetCode != 0)
                {
                    if (@_->m_bCheck)
                        SetFileError("The TCP/IP connection was unexpectedly terminated by the server", RC_ERROR_BAD_CONNECTION);
                    else
                    {
                        mem.sprintf(buf, "Connect to the server failed ({0:d})", m_nError);
                        SetFileError(buf, RC_ERROR_BAD_CONNECTION);
                    }
                    // The failed socket is closed and its table entry removed, so its handle can
                    // no longer be looked up; the next Connect creates a new socket.
                    closesocket(@_->m_Socket);
                    lock (m_htSockets)
                        m_htSockets.Remove(@_->m_Socket);
                    nRetCode = FILEERROR;
                }
                else
                    @_->m_bConnected = true;
            }
            return nRetCode;
        }

        /// <summary>
        /// Process-wide map from native socket handle to managed Socket, shared by every
        /// connection; each read and write takes the lock on the dictionary itself.
        /// </summary>
        private static Dictionary<nint, Socket> m_htSockets = new Dictionary<nint, Socket>();

        /// <summary>
        /// The Dictionary indexer throws KeyNotFoundException for a handle that was never
        /// registered or has been removed.
        /// </summary>
        private static Socket GetSocket(nint s)
        {
            lock (m_htSockets)
                return m_htSockets[s];
        }

        /// <summary>
        /// Returns sock.Handle as the key, so callers keep a plain handle and reach the Socket
        /// again through GetSocket.
        /// </summary>
        private nint socket(AddressFamily family, SocketType stream, ProtocolType protocol)
        {
            Socket sock = new Socket(family, stream, protocol);
            nint hSocket = sock.Handle;
            lock (m_htSockets)
                m_htSockets[hSocket] = sock;
            return hSocket;
        }

        private int connect(nint s, IPAddress address, int nPort)
        {
            int nRes = 0;
            Socket sock = GetSocket(s);
            try
            {
                sock.Connect(new IPEndPoint(address, nPort));
            }
            catch (Exception e)
            {
                if (e is SocketException)
                {
                    SocketException se = (SocketException)e;
                    m_nError = se.ErrorCode;
                }
                nRes = SOCKET_ERROR;
            }
            return nRes;
        }

        /// <summary>
        /// Socket.Select removes sockets that are not ready from the lists, so the result is the
        /// number left across all three: 0 on timeout, SOCKET_ERROR on an exception. Example: Send
        /// passes one socket in checkWrite and gets 1 when it is writable, 0 after the timeout.
        /// </summary>
        private int select(ArrayList checkRead, ArrayList checkWrite, ArrayList checkError, int microSeconds)
        {
            int nRes = 0;
            try
            {
                Socket.Select(checkRead, checkWrite, checkError, microSeconds);
                if (checkRead != null)
                    nRes += checkRead.Count;
                if (checkWrite != null)
                    nRes += checkWrite.Count;
                if (checkError != null)
                    nRes += checkError.Count;
            }
            catch (Exception e)
            {
                if (e is SocketException)
                {
                    SocketException se = (SocketException)e;
                    m_nError = se.ErrorCode;
                }
                nRes = SOCKET_ERROR;
            }
            return nRes;
        }

        /// <summary>
        /// Receives into a managed array, then copies the nRes bytes received into buf. Receive
        /// returning 0 means the peer closed the connection. With len 0 the &amp;buffer[0] pin
        /// throws inside the try, so the call returns SOCKET_ERROR.
        /// </summary>
        private int recv(nint s, sbyte* buf, int len, SocketFlags flags)
        {
            int nRes = 0;
            byte[] buffer = new byte[len];
            try
            {
                nRes = GetSocket(s).Receive(buffer, len, flags);
                fixed (byte* pBuffer = &buffer[0])
                    mem.cpy(buf, pBuffer, (uint)nRes);
            }
            catch (Exception e)
            {
                if (e is SocketException)
                {
                    SocketException se = (SocketException)e;
                    m_nError = se.ErrorCode;
                }
                nRes = SOCKET_ERROR;
            }
            return nRes;
        }

        /// <summary>
        /// Copies len bytes starting at buf + off into a managed array and sends them; the result
        /// is the count Socket.Send reports or SOCKET_ERROR.
        /// </summary>
        private int send(nint s, sbyte* buf, int off, int len, SocketFlags flags)
        {
            int nRes = 0;
            byte[] buffer = new byte[len];
            fixed (byte* pBuffer = &buffer[0])
                mem.cpy(pBuffer, buf + off, (uint)len);
            try
            {
                nRes = GetSocket(s).Send(buffer, 0, len, flags);
            }
            catch (Exception e)
            {
                if (e is SocketException)
                {
                    SocketException se = (SocketException)e;
                    m_nError = se.ErrorCode;
                }
                nRes = SOCKET_ERROR;
            }
            return nRes;
        }

        private void shutdown(nint s, SocketShutdown how)
        {
            GetSocket(s).Shutdown(how);
        }

        private void closesocket(nint s)
        {
            GetSocket(s).Close();
        }

        /// <summary>
        /// m_pSSL is dropped first, then the socket is shut down both ways and closed. When not
        /// connected nothing happens, and the return is always 0.
        /// </summary>
        public int Disconnect()
        {
            if (@_->m_bConnected)
            {
                if (@_->m_pSSL != null)
                {
                    @_->m_pSSL = null;
                }
                shutdown(@_->m_Socket, SocketShutdown.Both);
                closesocket(@_->m_Socket);
                @_->m_bConnected = false;
            }
            return 0;
        }

        /// <summary>
        /// Live only if the connected flag is set and no socket error is recorded; CHosts_.Get
        /// relies on this to pass over dead entries.
        /// </summary>
        public bool IsConnected()
        {
            return (@_->m_bConnected && @_->m_SockErr == 0);
        }

        /// <summary>
        /// Linear search of the FCB's keys for one whose label length equals nLen and whose first
        /// nLen bytes compare equal via mem.cmp; returns null when nothing matches or keyCnt is 0.
        /// </summary>
        public DrvKCB* FindKeyByLabel(DrvFCB* Fcb, sbyte* szLabel, int nLen)
        {
            for (int i = 0; i < Fcb->keyCnt; i++)
            {
                var kcb = Fcb->keyArr + i;
                var kh = kcb->kcbHnd;
                if (nLen == kh->lname.len && mem.cmp(kh->lname.str, szLabel, (int)kh->lname.len) == 0)
                    return kcb;
            }
            return null;
        }
        /// <summary>
        /// Reads one reply of one or more framed blocks into pIn. Each block starts with a 4-byte
        /// header whose low 31 bits give the block size including the header, with the top bit set
        /// when more blocks follow. Example: header 0x80000010 gives a 16-byte block, so 12 more
        /// bytes are read, an acknowledgement is sent and the next header read; 0x00000010 ends the
        /// loop. Returns the sum of block sizes, or 0 if a Recv or Send fails or a size under 4
        /// arrives.
        /// </summary>
        public int RecvBlock(DrvFCB* Fcb, CIPPacket* pIn)
        {
            int nRC;
            int nRecved = 0;
            // Scratch packet for acknowledgements; every return path deletes it.
            CIPPacket* ptmp = CIPPacket.@new();
            for (; ; )
            {
                int nBlkTot = 0;
                int nBlkIn = 0;
                REMOTEBLOCK* pOut;
                Fcb->ip.nTotal = 0;
                int n;
                while (nBlkIn == 0)
                {
                    // A completed header of value 0 leaves nBlkIn at 0; resetting nBlkTot throws
                    // it away and reads a fresh header, so zero headers are skipped.
                    if (nBlkTot == sizeof(int))
                        nBlkTot = 0;
                    // Recv can return fewer bytes than asked, so the header is assembled across
                    // calls at offset nBlkTot.
                    nRC = Recv(Fcb, (sbyte*)&n + nBlkTot, sizeof(int) - nBlkTot);
                    if (nRC == 0)
                    {
                        (*ptmp).delete();
                        return 0;
                    }
                    nBlkTot += nRC;
                    if (nBlkTot == sizeof(int))
                        nBlkIn = n;
                }
                Fcb->ip.nTotal = nBlkTot;

                // pIn is reset only before the first block, so later blocks are appended to the
                // same packet.
                if (nRecved == 0)
                    (*pIn).Recv();
                int nBlkOut = nBlkIn;
                nBlkOut &= SOCKET_BUFF_SIZE;
                if (nBlkOut < sizeof(int))
                {
                    SetFileError("Invalid packet received from the server", RC_ERROR_INVALID_PACKET);
                    (*ptmp).delete();
                    return 0;
                }

                // The header bytes already sit in n; writing nSize puts them into the block, and
                // the loop below fills the rest from offset 4.
                pOut = (*pIn).Append(nBlkOut);
                pOut->nSize = nBlkOut;

                // nTotal started at 4 for the header, so the loop ends once the whole block,
                // header included, has arrived.
                do
                {
                    nRC = Recv(Fcb, (sbyte*)pOut + nBlkTot, nBlkOut - nBlkTot);
                    if (nRC == 0)
                    {
                        (*ptmp).delete();
                        return 0;
                    }
                    nBlkTot += nRC;
                    Fcb->ip.nTotal += nRC;
                } while (Fcb->ip.nTotal < nBlkOut);
                nRecved += nBlkOut;

                // Top bit clear: this was the last block.
                if ((nBlkIn & 0x80000000L) == 0)
                    break;

                (*ptmp).Init();
                // Each continued block is answered with a freshly initialized packet, stamped with
                // the next packet number, before the next header is read.
                pOut = (*ptmp).Get();
                pOut->nPacketNum = GetPacketNum();
                if (Send(Fcb, (sbyte*)pOut, pOut->nSize, 0) == 0)
                {
                    (*ptmp).delete();
                    return 0;
                }
            }
            (*ptmp).delete();
            return nRecved;
        }
        /// <summary>
        /// Writes nSize bytes of pBuf starting at offset nPosition, keeping progress in
        /// Fcb-&gt;ip.nTotal and setting ip.bSend while busy. Returns nSize on success and 0 on
        /// failure; if the session is already marked lost it only sets the error.
        /// </summary>
        public int Send(DrvFCB* Fcb, sbyte* pBuf, int nSize, int nPosition)
        {
            if (!@_->m_bLostSession)
            {
                ArrayList list = new ArrayList();

                Fcb->ip.bSend = true;
                Fcb->ip.nTotal = nPosition;

                int nSent;
                // Each select call waits at most one second.
                int usTimeout = 1000000;

                while (true)
                {
                    uint tBeg = mem.GetTickCount();
                    uint tCurr;
                    while (true)
                    {
                        tCurr = mem.GetTickCount();
                        // After 15 seconds without completing the write the retry loop stops;
                        // every partial write restarts this clock.
                        if ((tCurr - tBeg) > CConnection_.SOCKET_WAIT_TIMEOUT1 * 1000)
                            break;

                        list.Clear();
                        list.Add(GetSocket(@_->m_Socket));
                        nSent = select(null, list, null, usTimeout);
                        if (nSent != SOCKET_ERROR && nSent != 0)
                        {
                            int iLeft = nSize - Fcb->ip.nTotal;
                            // At most SOCKET_BUFF_SIZE bytes per call; the remainder goes out in
                            // later passes.
                            int sendSize = (iLeft < SOCKET_BUFF_SIZE ? iLeft : SOCKET_BUFF_SIZE);
                            if (@_->m_pSSL == null)
                                nSent = send(@_->m_Socket, pBuf, Fcb->ip.nTotal, sendSize, SocketFlags.None);

                            if (nSent != SOCKET_ERROR && nSent != 0)
                            {
                                Fcb->ip.nTotal += nSent;
                                if (Fcb->ip.nTotal < nSize)
                                {
                                    // Partial write: restart the stall timer and go round for the
                                    // remainder from the new offset.
                                    tBeg = mem.GetTickCount();
                                    continue;
                                }

                                Fcb->ip.bSend = false;
                                return Fcb->ip.nTotal;
                            }
                        }

                        // Keeps a failed poll from spinning: pauses 100 ms if this pass took under
                        // 100 ms.
                        if (mem.GetTickCount() - tCurr < 100)
                            mem.sleep(100);
                    }

                    // Outside check mode a stalled write leads to up to 60 seconds of CheckConnect
                    // calls. When it returns 0 the outer loop resumes sending from the current
                    // offset; on timeout the session is marked lost and later Send calls fail at
                    // once. In check mode the send just fails.
                    if (!@_->m_bCheck)
                    {
                        tBeg = mem.GetTickCount();
                        while (true)
                        {
                            tCurr = mem.GetTickCount();
                            if ((tCurr - tBeg) > CConnection_.SOCKET_WAIT_TIMEOUT2 * 1000)
                            {
                                @_->m_bLostSession = true;
                                break;
                            }

                            if (CheckConnect(Fcb) == 0 || @_->m_bLostSession)
                                break;

                            // Pauses a full second between CheckConnect attempts when an attempt
                            // returned in under 100 ms.
                            if (mem.GetTickCount() - tCurr < 100)
                                mem.sleep(1000);
                        }
                        if (@_->m_bLostSession)
                            break;
                    }
                    else
                        break;
                }
            }
            else
                SetFileError("The TCP/IP connection was unexpectedly terminated by the server", RC_ERROR_BAD_CONNECTION);

            Fcb->ip.bSend = false;
            return 0;
        }

        /// <summary>
        /// Stamps the block with a new packet number and sends its size with the top continuation
        /// bit masked off.
        /// </summary>
        public int SendBlock(DrvFCB* Fcb, REMOTEBLOCK* pOut)
        {
            pOut->nPacketNum = GetPacketNum();
            return Send(Fcb, (sbyte*)pOut, pOut->nSize & SOCKET_BUFF_SIZE, 0);
        }

        /// <summary>
        /// Formats the text into a 256-byte stack buffer and the number into a 32-byte one, then
        /// passes both to Cla.setfileerror with the number first.
        /// </summary>
        public void SetFileError(string txt, int nErr)
        {
            sbyte* msgstr = stackalloc sbyte[32];
            sbyte* buf = stackalloc sbyte[256];

            mem.sprintf(buf, "{0}", txt);
            mem.sprintf(msgstr, "{0:d}", nErr);

            Cla.setfileerror(msgstr, buf);
        }

        /// <summary>
        /// Same as the string overload, taking a null-terminated native string.
        /// </summary>
        public void SetFileError(sbyte* txt, int nErr)
        {
            sbyte* msgstr = stackalloc sbyte[32];
            sbyte* buf = stackalloc sbyte[256];

            mem.sprintf(buf, "{0}", new string(txt));
            mem.sprintf(msgstr, "{0:d}", nErr);

            Cla.setfileerror(msgstr, buf);
        }

        /// <summary>
        /// Stores nLen bytes into memo nMemoNum. Blob memos, attribute bit 4, go to
        /// IPDriver.Blob_Set. Otherwise a buffer smaller than nLen is replaced by a new one of
        /// exactly nLen bytes and memoLen updated, while a large enough buffer keeps its size and
        /// the bytes past nLen are overwritten with a fill byte. Example: memoLen 100 and nLen 40
        /// copy 40 bytes and fill the other 60.
        /// </summary>
        public void SetFileMemo(DrvFCB* Fcb, int nMemoNum, void* pBuf, uint nLen)
        {
            var mcb = Fcb->memoArr + nMemoNum;
            if ((mcb->memoAttr & 4/*MCB_BLOB*/) > 0)
            {
                IPDriver.Blob_Set(mcb, (sbyte*)pBuf, nLen);
                return;
            }
            if (mcb->memoLen < nLen) /* Buffer overflow */
            {
                if (mcb->memoBuf != null)
                    mem.free(mcb->memoBuf);
                mcb->memoBuf = mem.alloc(nLen);
                mem.cpy(mcb->memoBuf, pBuf, nLen);
                mcb->memoLen = nLen;
                return;
            }
            mem.cpy(mcb->memoBuf, pBuf, nLen);
            mem.set((byte*)mcb->memoBuf + nLen, RC_ERROR_TABLE_NOT_FOUND, mcb->memoLen - nLen);
        }
        /// <summary>
        /// Pre-increments the connection's counter, so each call returns one more than the previous
        /// call.
        /// </summary>
        public int GetPacketNum()
        {
            return ++@_->m_nPacketNum;
        }
        /// <summary>
        /// Enter and Leave bracket the critical section m_OutLock; each Enter needs a matching
        /// Leave on the same thread.
        /// </summary>
        public void Enter()
        {
            mem.EnterCriticalSection(*@_->m_OutLock);
        }
        public void Leave()
        {
            mem.LeaveCriticalSection(*@_->m_OutLock);
        }
    }
}
