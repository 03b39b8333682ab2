/*
 * Keeps a process-wide list of server connections keyed by host name, each with its port and a
 * count of threads using it. CHostList is the native-layout handle, and each of its methods looks
 * up the managed CHosts_ object bound to its address and forwards the call. CHosts_ keeps the list
 * in static fields, so all instances share it, and List creates one CHostList on first use. Add
 * registers a connection, OpenThread counts a thread, Get finds a live connection for a host, and
 * CloseThread sends a close-thread command and frees the connection when its last thread leaves.
 */
using System.Runtime.CompilerServices;
using DorbeVo.Clarion.Driver;
using System.Collections.Generic;
using System.Net.Security;
using System.Net;

namespace Clarion.Driver
{
    public unsafe partial struct CHostList : ICHostList
    {
        private I_CONN* _pConnList;
        private int _nSize;
        private uint _Lock;

        public I_CONN* m_pConnList
        {
            get { return _pConnList; }
            set { _pConnList = value; }
        }

        public int m_nSize
        {
            get { return _nSize; }
            set { _nSize = value; }
        }

        public uint m_Lock
        {
            get { return _Lock; }
            set { _Lock = value; }
        }

        /// <summary>
        /// Builds a CHosts_ and returns its native record; the managed object is found again
        /// through That.
        /// </summary>
        public static CHostList* @new()
        {
            return new CHosts_().@_;
        }

        public void delete()
        {
            That.delete();
        }

        private CHosts_ That
        {
            get { return (CHosts_)__Cla_Class.This((uint)@_); }
        }

        public CConnection* Get(sbyte* szHost)
        {
            return That.Get(szHost);
        }

        public void Load()
        {
            That.Load();
        }

        public void Unload()
        {
            That.Unload();
        }

        public void Add(DrvFCB* Fcb)
        {
            That.Add(Fcb);
        }

        public void OpenThread(CConnection* pDrv)
        {
            That.OpenThread(pDrv);
        }

        public void CloseThread(CConnection* pDrv)
        {
            That.CloseThread(pDrv);
        }

        public void Lock()
        {
            That.Lock();
        }

        public void Unlock()
        {
            That.Unlock();
        }
    }

    public unsafe class CHosts_ : __Cla_Class
    {
        public const int REMOTECMD_CLOSE_THREAD = -102;

        private static string m_sLock = string.Empty;
        private static CHostList* m_Servers = null;

        /// <summary>
        /// Creates the shared CHostList on first use; the lock keeps two threads from both creating
        /// one.
        /// </summary>
        public static CHostList* List
        {
            get
            {
                lock (m_sLock)
                {
                    if (m_Servers == null)
                        m_Servers = CHostList.@new();
                    return m_Servers;
                }
            }
        }

        public CHostList* @_ { get { return (CHostList*)an; } }

        /// <summary>
        /// The list: m_nSize I_CONN slots in native memory. A slot with a null pDrv is free for Add
        /// to reuse.
        /// </summary>
        private static I_CONN* m_pConnList;
        private static uint m_nSize;
        private static uint m_Lock;

        public void Load()
        {
        }

        /// <summary>
        /// Frees the driver and host string of each occupied slot, then the array, leaving an empty
        /// list; a second call finds a null array and only resets the size.
        /// </summary>
        public void Unload()
        {
            if (m_pConnList != null)
            {
                for (int i = 0; i < m_nSize; i++)
                {
                    if (m_pConnList[i].pDrv != null)
                    {
                        mem.free(m_pConnList[i].pDrv);
                        mem.free(m_pConnList[i].szHost);
                    }
                }
                mem.free(m_pConnList);
            }
            m_pConnList = null;
            m_nSize = 0;
        }

        public CHosts_()
        {
            @const(sizeof(CHostList));
        }

        static CHosts_()
        {
            m_sLock = string.Empty;
            m_Servers = null;
            m_pConnList = null;
            m_nSize = 0;
        }

        ~CHosts_()
        {
            Unload();
        }

        /// <summary>
        /// Returns the first slot whose driver is connected and whose host matches
        /// case-insensitively; a host with only a disconnected entry yields null.
        /// </summary>
        public CConnection* Get(sbyte* szHost)
        {
            for (int i = 0; i < m_nSize; i++)
            {
                if (m_pConnList[i].pDrv != null && (*m_pConnList[i].pDrv).IsConnected())
                {
                    if (mem.stricmp(szHost, m_pConnList[i].szHost) == 0)
                        return m_pConnList[i].pDrv;
                }
            }
            return null;
        }

        /// <summary>
        /// Ignores calls lacking an FCB, driver or host. A host already present, compared
        /// case-insensitively and without the port, is left alone. Otherwise the first free slot is
        /// used, or the array grows by one: a new block is allocated, the old entries copied, and
        /// the old block freed. Example: with 2 slots and slot 1 free the entry goes into slot 1;
        /// with both in use the array grows to 3 and slot 2 is filled.
        /// </summary>
        public void Add(DrvFCB* Fcb)
        {
            if (Fcb == null)
                return;

            if (Fcb->ip.Drv == null || Fcb->ip.szHost == null)
                return;
            int n = 0;
            if (m_pConnList != null)
            {
                for (; n < m_nSize; n++)
                {
                    if (m_pConnList[n].pDrv != null)
                    {
                        if (mem.stricmp(Fcb->ip.szHost, m_pConnList[n].szHost) == 0)
                            return;
                    }
                }
                n = 0;
                for (; n < m_nSize; n++)
                {
                    if (m_pConnList[n].pDrv == null)
                        break;
                }
                if (n == m_nSize)
                {
                    m_nSize++;
                    var list = (I_CONN*)mem.alloc((uint)sizeof(I_CONN) * m_nSize);
                    mem.cpy(list, m_pConnList, (uint)sizeof(I_CONN) * (m_nSize - 1));
                    mem.free(m_pConnList);
                    m_pConnList = list;
                }
            }
            else
            {
                m_nSize++;
                m_pConnList = (I_CONN*)mem.alloc((uint)sizeof(I_CONN) * m_nSize);
            }

            m_pConnList[n].pDrv = (CConnection*)Fcb->ip.Drv;
            // The host string is copied, so the slot owns it and Unload or CloseThread frees it.
            m_pConnList[n].szHost = mem.strdup(Fcb->ip.szHost);
            m_pConnList[n].nPort = Fcb->ip.nPort;
            m_pConnList[n].nThreads = 0;
        }

        /// <summary>
        /// Adds one thread to the entry holding this driver; a driver not in the list is ignored.
        /// </summary>
        public void OpenThread(CConnection* pDrv)
        {
            if (pDrv != null)
            {
                for (int n = 0; n < m_nSize; n++)
                {
                    if (m_pConnList[n].pDrv != null && m_pConnList[n].pDrv == pDrv)
                    {
                        m_pConnList[n].nThreads++;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// For the entry holding pDrv, lets the driver close its thread state, then, if DNS returns
        /// at least one address for the host, sends a REMOTECMD_CLOSE_THREAD packet through a
        /// zeroed temporary FCB carrying the driver, host and port.
        /// </summary>
        public void CloseThread(CConnection* pDrv)
        {
            if (pDrv != null)
            {
                for (int n = 0; n < m_nSize; n++)
                {
                    if (m_pConnList[n].pDrv != null && m_pConnList[n].pDrv == pDrv)
                    {
                        CIPDriver* close = (CIPDriver*)pDrv;
                        (*close).CloseThread();
                        string host = new string(m_pConnList[n].szHost);

                        var hostEntry = Dns.GetHostEntry(host);
                        IPAddress[] addresses = hostEntry.AddressList;
                        if (addresses.Length > 0)
                        {
                            DrvFCB fcb;
                            CIPPacket* pPacket = CIPPacket.@new();
                            mem.set(&fcb, 0, (uint)sizeof(DrvFCB));
                            fcb.ip.Drv = close;
                            fcb.ip.Pkt = pPacket;
                            fcb.ip.szHost = m_pConnList[n].szHost;
                            fcb.ip.nPort = m_pConnList[n].nPort;
                            (*pPacket).Init();
                            (*pPacket).AddCmd(REMOTECMD_CLOSE_THREAD, &fcb, 0);
                            (*close).SendPacket(pPacket, &fcb, null);
                            (*pPacket).delete();
                        }
                        // The last thread releases the connection: it is disconnected, the driver
                        // and host memory freed, and the slot cleared for reuse; nThreads then
                        // drops to 0.
                        if (m_pConnList[n].nThreads == 1)
                        {
                            (*m_pConnList[n].pDrv).Disconnect();
                            mem.free(m_pConnList[n].pDrv);
                            mem.free(m_pConnList[n].szHost);
                            m_pConnList[n].pDrv = null;
                            m_pConnList[n].szHost = null;
                        }
                        m_pConnList[n].nThreads--;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Lock and Unlock bracket the critical section m_Lock, which is static and so shared by
        /// all instances.
        /// </summary>
        public void Lock()
        {
            mem.EnterCriticalSection(m_Lock);
        }

        public void Unlock()
        {
            mem.LeaveCriticalSection(m_Lock);
        }
    }
}
