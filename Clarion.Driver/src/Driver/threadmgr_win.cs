/*
 * Tracks, for each thread, which connection drivers that thread has used. CThreadGateKeeper is the
 * native record holding the driver array, and its methods forward to a CThreads_ object.
 * CThreads_.List gives each thread its own record through a thread-static pointer, and @new keeps
 * one object per OS thread id. When Add records a driver for the first time on a thread, it also
 * calls CHosts_.List->OpenThread, so a host entry's thread count rises once per thread.
 */
using System.Runtime.CompilerServices;
using System.Collections;
using System.Collections.Generic;

namespace Clarion.Driver
{
    public unsafe partial struct CThreadGateKeeper : ICThreadGateKeeper
    {
        private I_DRIVER* _pDrvList;
        private int _nCount;

        public I_DRIVER* m_pDrvList
        {
            get { return _pDrvList; }
            set { _pDrvList = value; }
        }

        public int m_nCount
        {
            get { return _nCount; }
            set { _nCount = value; }
        }

        public static CThreadGateKeeper* @new()
        {
            return CThreads_.@new().@_;
        }

        public void delete()
        {
            That.delete();
        }

        private CThreads_ That
        {
            get { return (CThreads_)__Cla_Class.This((ulong)@_); }
        }

        public void Add(CConnection* pDrv)
        {
            That.Add(pDrv);
        }
    }

    public unsafe class CThreads_ : __Cla_Class
    {
        private static string m_sLock = string.Empty;
        /// <summary>
        /// ThreadStatic: each thread sees its own pointer, starting null, so List creates one
        /// record per thread.
        /// </summary>
        [System.ThreadStatic]
        private static CThreadGateKeeper* m_ThreadGateKeeper = null;
        private static Hashtable m_htData = new Hashtable();

        public static CThreadGateKeeper* List
        {
            get
            {
                lock (m_sLock)
                {
                    if (m_ThreadGateKeeper == null)
                        m_ThreadGateKeeper = CThreadGateKeeper.@new();
                    return m_ThreadGateKeeper;
                }
            }
        }

        public CThreadGateKeeper* @_ { get { return (CThreadGateKeeper*)an; } }

        private CThreads_()
        {
            @const(sizeof(CThreadGateKeeper));

            @_->m_pDrvList = null;
            @_->m_nCount = 0;
        }

        public static CThreads_ @new()
        {
            uint nThreadID = mem.GetCurrentThreadId();

            CThreads_ Threads = null;
            if (!m_htData.ContainsKey(nThreadID))
            {
                Threads = new CThreads_();
                m_htData[nThreadID] = Threads;
            }
            else
                Threads = (CThreads_)m_htData[nThreadID];

            return Threads;
        }
        ~CThreads_()
        {
            IPDriver.CloseThread(mem.CurrentThreadId());
        }

        /// <summary>
        /// A driver already in the list returns at once, so OpenThread is not counted twice for one
        /// thread. Otherwise a free slot or a one-larger array is used, the same way CHosts_.Add
        /// grows its list.
        /// </summary>
        public void Add(CConnection* pDrv)
        {
            int n = 0;
            if (@_->m_pDrvList != null)
            {
                for (; n < @_->m_nCount; n++)
                {
                    if (@_->m_pDrvList[n].pDrv == pDrv)
                        return;
                }
                n = 0;
                for (; n < @_->m_nCount; n++)
                {
                    if (@_->m_pDrvList[n].pDrv == null)
                        break;
                }
                if (n == @_->m_nCount)
                {
                    @_->m_nCount++;
                    var list = (I_DRIVER*)mem.alloc((uint)(sizeof(I_DRIVER) * @_->m_nCount));
                    mem.cpy(list, @_->m_pDrvList, (uint)(sizeof(I_DRIVER) * (@_->m_nCount - 1)));
                    mem.free(@_->m_pDrvList);
                    @_->m_pDrvList = list;
                }
            }
            else
            {
                @_->m_nCount++;
                @_->m_pDrvList = (I_DRIVER*)mem.alloc((uint)(sizeof(I_DRIVER) * @_->m_nCount));
            }

            @_->m_pDrvList[n].pDrv = pDrv;
            CHosts_.List->OpenThread(pDrv);
        }
    }
}
