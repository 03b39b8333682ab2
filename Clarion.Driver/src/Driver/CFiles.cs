/*
 * Keeps one process-wide table of open file blocks, each with the id of the thread that added it,
 * created on first use by List. Add reuses a cleared slot or grows the array by doubling it.
 * Remove only clears the Fcb, so the slot can be used again. Check takes the critical section
 * itself, while Add, Get and Remove do not, so callers must wrap those three in Lock/Unlock. Check
 * returns true only for the owning thread. When another thread asks, it registers the file's
 * connection with CThreads_.List and returns false.
 */
using System.Runtime.InteropServices;
using System.Threading;

namespace Clarion.Driver
{
    public unsafe partial struct CFiles : ICFiles
    {
        #region Fields

        private I_FILE* _pFileList;
        private int _nListSize;
        private int _nMaxSize;
        private uint _Lock;
        #endregion Fields

        #region Properties

        public I_FILE* pFileList { get { return _pFileList; } set { _pFileList = value; } }
        public int nListSize { get { return _nListSize; } set { _nListSize = value; } }
        public int nMaxSize { get { return _nMaxSize; } set { _nMaxSize = value; } }
        #endregion Properties

        #region Methods

        public static CFiles* @new() { return new CFiles_().@_; }
        public void delete() { That.delete(); }

        #region Helper

        private CFiles_ That => (CFiles_)__Cla_Class.This((uint)@_);
        public void Add(DrvFCB* Fcb) { That.Add(Fcb); }
        public bool Check(DrvFCB* Fcb) { return That.Check(Fcb); }
        public uint Get(DrvFCB* Fcb) { return That.Get(Fcb); }
        public void Remove(DrvFCB* Fcb) { That.Remove(Fcb); }
        public void Lock() { That.Lock(); }
        public void Unlock() { That.Unlock(); }
        #endregion Helper

        #endregion Methods
    }

    public unsafe partial class CFiles_ : __Cla_Class
    {
        #region Fields

        /// <summary>
        /// The monitor that List locks to create the shared table.
        /// </summary>
        public static string m_sLock = string.Empty;
        private static CFiles* m_Files = null;

        #endregion Fields

        #region Properties

        public static CFiles* List
        {
            get
            {
                // The lock guards only the creation, so two threads calling List at the same time
                // create the table once.
                lock (m_sLock)
                {
                    if (m_Files == (void*)0) m_Files = CFiles.@new();
                }
                return m_Files;
            }
        }

        #endregion Properties

        #region Methods

        public CFiles* @_ { get { return (CFiles*)this.an; } }

        #region Ctor, Dtor

        /// <summary>
        /// Frees the table memory and releases the critical section behind Lock/Unlock.
        /// </summary>
        ~CFiles_()
        {
            if (@_->pFileList != null) { mem.free(@_->pFileList); @_->pFileList = null; }
            mem.DeleteCriticalSection(*@_->m_Lock);
        }

        #endregion Ctor, Dtor

        #region Helper

        public void Add(DrvFCB* Fcb)
        {
            int i;
            // Looks for the first slot whose Fcb was cleared by Remove. If there is none, i ends
            // equal to nListSize.
            for (i = 0; i < @_->nListSize; i++)
            {
                if (@_->pFileList[i].Fcb == null) break;
            }

            if (i == @_->nListSize)
            {
                // Doubles capacity when full and zeroes the new upper half. For example, 4 of 4
                // slots used gives capacity 8, with slots 4 to 7 cleared.
                if (@_->nListSize == @_->nMaxSize)
                {
                    @_->nMaxSize = @_->nListSize * 2;
                    @_->pFileList = (I_FILE*)mem.realloc(@_->pFileList, (uint)(@_->nMaxSize * sizeof(I_FILE)));
                    mem.set(@_->pFileList + @_->nListSize, (byte)0, (uint)(@_->nListSize * sizeof(I_FILE)));
                }
                @_->nListSize++;
            }
            @_->pFileList[i].Fcb = Fcb;
            // The slot records the calling thread as owner. Check and Get compare against this id.
            @_->pFileList[i].nOwner = mem.CurrentThreadId();
        }

        public bool Check(DrvFCB* Fcb)
        {
            bool fl = false;
            // Returns false without taking the lock when the table or the Fcb is null.
            if (@_->pFileList == null || Fcb == null) return fl;
            Lock();

            for (int i = 0; i < @_->nListSize; i++)
            {
                if (@_->pFileList[i].Fcb == Fcb)
                {
                    // If another thread asks about the file, its connection is handed to
                    // CThreads_.List and fl stays false.
                    if (@_->pFileList[i].nOwner != mem.CurrentThreadId())
                    {
                        CThreads_.List->Add((CConnection*)Fcb->ip.Drv);
                        break;
                    }
                    fl = true;
                    break;
                }
            }
            Unlock();
            return fl;
        }

        public uint Get(DrvFCB* Fcb)
        {
            if (@_->pFileList == null || Fcb == null) return 0;
            for (int i = 0; i < @_->nListSize; i++)
            {
                // Returns the owner thread id of the first matching slot, or 0 when the file is
                // not listed.
                if (@_->pFileList[i].Fcb == Fcb) return @_->pFileList[i].nOwner;
            }
            return 0;
        }

        public void Remove(DrvFCB* Fcb)
        {
            if (@_->pFileList == null || Fcb == null) return;
            for (int i = 0; i < @_->nListSize; i++)
            {
                if (@_->pFileList[i].Fcb == Fcb)
                {
                    // Clears only the Fcb. nListSize is unchanged, so Add can reuse the slot.
                    @_->pFileList[i].Fcb = null; return;
                }
            }
        }

        /// <summary>
        /// Lock and Unlock enter and leave the critical section that m_Lock points to. They must be
        /// paired on the same thread.
        /// </summary>
        public void Lock()
        { mem.EnterCriticalSection(*@_->m_Lock); }

        public void Unlock()
        { mem.LeaveCriticalSection(*@_->m_Lock); }

        #endregion Helper

        #endregion Methods
    }
}
