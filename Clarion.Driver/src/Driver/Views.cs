/*
 * Keeps a table that maps local view blocks to remote view numbers and to the thread that added
 * them. Unlike the file table, every method here takes the critical section itself. Add reuses a
 * cleared slot or doubles the array. Remove clears one view, and RemoveThread clears every view a
 * thread added. Get returns 0 for a view it does not know.
 */
using System.Runtime.InteropServices;

namespace Clarion.Driver
{
    public unsafe partial struct CViews  : ICViews
    {
        #region Fields

        private I_VIEW* _pViewList;
        private int _nListSize;
        private int _nMaxSize;
        private uint _Lock;
        #endregion Fields

        #region Properties

        public I_VIEW* pViewList { get { return _pViewList; } set { _pViewList = value; } }
        public int nListSize { get { return _nListSize; } set { _nListSize = value; } }
        public int nMaxSize { get { return _nMaxSize; } set { _nMaxSize = value; } }

        #endregion Properties

        #region Methods

        public static CViews* @new() { return new CViews_().@_; }
        public void delete() { That.delete(); }

        #region Helper

        private CViews_ That => (CViews_)__Cla_Class.This((uint)@_);
        public void Add(ClaVCBBLK* Vcb, uint nRemoteView) { That.Add(Vcb, nRemoteView); }
        public uint Get(ClaVCBBLK* Vcb) { return That.Get(Vcb); }
        public void Remove(ClaVCBBLK* Vcb) { That.Remove(Vcb); }
        public void RemoveThread(uint hThreadId) { That.RemoveThread(hThreadId); }
        public void Lock() { That.Lock(); }
        public void Unlock() { That.Unlock(); }
        #endregion Helper

        #endregion Methods
    }
    public unsafe partial class CViews_ : __Cla_Class
    {
        #region Methods

        public CViews* @_ { get { return (CViews*)this.an; } }

        #region Ctor, Dtor

        /// <summary>
        /// Frees the table memory and releases the critical section used by Lock.
        /// </summary>
        protected override void destruct()
        {
            if (@_->pViewList != null)
            { mem.free(@_->pViewList); @_->pViewList = null; }
            mem.DeleteCriticalSection(*@_->m_Lock);
        }
        #endregion Ctor, Dtor

        #region Helper

        public void Add(ClaVCBBLK* Vcb, uint nRemoteView)
        {
            int i;
            Lock();
            for (i = 0; i < @_->nListSize; i++)
            {
                // The list pointer is tested inside the loop, so an unallocated list leaves i at 0
                // when nListSize is 0.
                if (@_->pViewList != null && @_->pViewList[i].Vcb == null) break;
            }
            if (i == @_->nListSize)
            {
                if (@_->nListSize == @_->nMaxSize)
                {
                    // Doubles capacity when full and zeroes the new half. For example, 8 of 8
                    // slots used gives capacity 16, with slots 8 to 15 cleared.
                    @_->nMaxSize = @_->nListSize * 2;
                    @_->pViewList = (I_VIEW*)mem.realloc(@_->pViewList, (uint)(@_->nMaxSize * sizeof(I_VIEW)));
                    mem.set(((@_->pViewList) + (@_->nListSize)), (byte)0, (uint)(@_->nListSize * sizeof(I_VIEW)));
                }
                @_->nListSize++;
            }
            @_->pViewList[i].Vcb = Vcb;
            @_->pViewList[i].nRemoteView = nRemoteView;
            // The owner id lets RemoveThread drop every view this thread opened.
            @_->pViewList[i].nOwner = mem.CurrentThreadId();
            Unlock();
        }

        public uint Get(ClaVCBBLK* Vcb)
        {
            // A result of 0 means a null input, no table, or no match.
            uint result = 0;
            if (@_->pViewList != null && Vcb != null)
            {

                Lock();
                for (int i = 0; i < @_->nListSize; i++)
                {
                    if (@_->pViewList[i].Vcb == Vcb)
                    {
                        result = @_->pViewList[i].nRemoteView; break;
                    }
                }
                Unlock();

            }

            return result;
        }

        public void Remove(ClaVCBBLK* Vcb)
        {
            if (@_->pViewList != null && Vcb != null)
            {
                Lock();
                for (int i = 0; i < @_->nListSize; i++)
                {
                    if (@_->pViewList[i].Vcb == Vcb)
                    { @_->pViewList[i].Vcb = null; break; }
                }
                Unlock();
            }
        }

        public void RemoveThread(uint hThreadId)
        {
            Lock();
            for (int i = 0; i < @_->nListSize; i++)
            {
                // Unlike Remove, this keeps scanning and clears every slot the thread owns.
                if (@_->pViewList != null && @_->pViewList[i].nOwner == hThreadId)
                { @_->pViewList[i].Vcb = null; }
            }
            Unlock();
        }

        public void Lock()
        { mem.EnterCriticalSection(*@_->m_Lock); }

        public void Unlock()
        { mem.LeaveCriticalSection(*@_->m_Lock); }

        #endregion Helper

        #endregion Methods
    }
}
