/*
 * Wraps a record file for generated record classes. It builds an unmanaged file description
 * (record buffer, type descriptor, keys and memos) from serialized file info, an XML definition or
 * an existing description, and hands nearly every file operation to a driver fetched lazily for
 * this instance. Generated subclasses move field values between their own storage and the shared
 * record buffer through __CLA_Store and __CLA_Retrieve; StoreRec and RetrieveRec wrap these and
 * also copy non-blob memo text in and out of each memo's fixed-size area. Keys and memos are
 * registered by number as unmanaged descriptions first, and the managed CKey and CBlob objects are
 * attached to them later by RegKey and RegMemo. The InitParams overloads fill a ClaData parameter
 * block with three reusable scratch strings before a driver call, and ToXML reads properties back
 * to write the file definition as XML.
 */
using System;
using ClarionCompilerFile;

namespace Clarion
{
    public abstract partial class CFile : System.Collections.IEnumerable
    {
        /// <summary>
        /// Memo attribute bits. IsBinary and IsBlob each test one of them against a memo's
        /// memo_attr, so a single memo can carry both bits at once.
        /// </summary>
        public const int CLA_BINARY_ATTR = 0x0002;
        public const int CLA_BLOB_ATTR = 0x0004;

        /// <summary>
        /// Field flag bits. Each is a distinct power of two, so several can be OR-ed into one value
        /// and then tested separately.
        /// </summary>
        public const int CLA_FIELD_HAS_NAME = 0x0001;
        public const int CLA_FIELD_HAS_LABEL = 0x0002;
        public const int CLA_FIELD_HAS_PICTURE = 0x0004;
        public const int CLA_FIELD_HAS_OVER = 0x0008;
        public const int CLA_FIELD_HAS_DIM = 0x0010;

        /// <summary>
        /// Implemented per record type. Store copies the record's field values into the given
        /// buffer and Retrieve copies them back out; StoreRec and RetrieveRec call them while
        /// holding a lock on that buffer.
        /// </summary>
        public abstract void __CLA_Store(CGroupBuffer oRecord);
        public abstract void __CLA_Retrieve(CGroupBuffer oRecord);
        /// <summary>
        /// Returns the record object itself; GetProperty hands it out for PROP.Record without
        /// asking the driver.
        /// </summary>
        public abstract CGroup __CLA_GetRecord();

        /// <summary>
        /// Three unmanaged scratch strings that InitParams lends to the driver through ClaData.
        /// Each starts at 16384 bytes, and nAlloc1 to nAlloc3 hold their current sizes so
        /// mem.EnsureSize can grow them in place of allocating per call.
        /// </summary>
        unsafe sbyte* str1;
        unsafe sbyte* str2;
        unsafe sbyte* str3;
        int nAlloc1;
        int nAlloc2;
        int nAlloc3;
        /// <summary>
        /// Filled by the Driver property on first use and reused after that.
        /// </summary>
        Clarion.Driver.CDriver m_oDrv;
        /// <summary>
        /// Managed view over rec_buf and rec_len of the current description; it also serves as the
        /// lock object for StoreRec and RetrieveRec.
        /// </summary>
        CGroupBuffer m_pBuffer;
        /// <summary>
        /// Unmanaged file description owned by this instance; the finalizer frees its strings,
        /// record buffer and descriptor arrays.
        /// </summary>
        unsafe ClaFile* m_pClaFile = null;
        /// <summary>
        /// Registration tables searched by 1-based key or memo number. The entries are structs, so
        /// any change has to read the entry, alter the copy and write it back.
        /// </summary>
        System.Collections.Generic.List<ClaKeyEntry> m_pKeys = null;
        System.Collections.Generic.List<ClaMemoEntry> m_pMemos = null;
        unsafe sbyte* m_sDrvName = null;
        /// <summary>
        /// Mode of the last successful Open or Share. 0 means closed, which Close and InitParams
        /// test and Status reports.
        /// </summary>
        uint m_nMode;
        ClaString m_sName;
        ClaString m_sOwner;
        ClaString m_sDriverString;
        /// <summary>
        /// Key order chosen by the last keyed Set overload; GetEnumerator passes it on, with null
        /// meaning no key order.
        /// </summary>
        CKey m_CurKey;

        /// <summary>
        /// Leaves m_pClaFile and m_pBuffer unset, so a SetupFile overload must run before anything
        /// touches the record buffer or locks on it.
        /// </summary>
        public CFile()
        {
            Init(null, null, null);
        }

        public unsafe CFile(byte[] arrFileInfo, ClaString sName, ClaString sOwner, ClaString sDriverString)
        {
            // Init has to come first because NewClaFile registers keys and memos in the lists that
            // Init creates.
            Init(sName, sOwner, sDriverString);

            m_pClaFile = NewClaFile(arrFileInfo);
            // The buffer view is built only after NewClaFile has set rec_buf and rec_len.
            m_pBuffer = new CGroupBuffer(m_pClaFile->rec_buf, m_pClaFile->rec_len);
        }

        /// <summary>
        /// The driver is destroyed while the description still exists, and the unmanaged blocks are
        /// released only when the runtime is initialized; otherwise just the pointer is dropped.
        /// </summary>
        unsafe ~CFile()
        {
            if (m_pClaFile != null)
            {
                // Destroy is called only when the description's pipe is set.
                if (m_pClaFile->pipe != null)
                {
                    // The property value is discarded; only the read itself matters here, ahead of
                    // the Destroy call.
                    _ = CLegacy.RTL;
                    this.Driver.Destroy(this);
                }
                if (CLegacy.RTLInitialized)
                {
                    // Each owned string, the record buffer and the three descriptor arrays are
                    // freed before the structure is zeroed and freed itself.
                    mem.free(m_pClaFile->phyname);
                    mem.free(m_pClaFile->drvstr);
                    mem.free(m_pClaFile->oname);
                    mem.free(m_pClaFile->rec_buf);
                    mem.free(m_pClaFile->t_desc);
                    mem.free(m_pClaFile->k_desc);
                    mem.free(m_pClaFile->m_desc);
                    mem.set(m_pClaFile, 0, (uint)sizeof(ClaFile));
                    mem.free(m_pClaFile);
                }
                m_pClaFile = null;
            }
            
            if (CLegacy.RTLInitialized)
            {
                // Every registered key description is freed together with its physical name, label
                // and component array.
                for (int i = 0, iCount = m_pKeys.Count; i < iCount; i++)
                {
                    var pClaKey = m_pKeys[i].m_pClaKey;
                    mem.free(pClaKey->pname);
                    mem.free(pClaKey->lname);
                    mem.free(pClaKey->comps);
                    mem.set(pClaKey, 0, (uint)sizeof(ClaKey));
                    mem.free(pClaKey);
                }

                // Every registered memo description is freed together with its name, label and
                // data area.
                for (int i = 0, iCount = m_pMemos.Count; i < iCount; i++)
                {
                    var pClaMemo = m_pMemos[i].m_pClaMemo;
                    mem.free(pClaMemo->memo_name);
                    mem.free(pClaMemo->memo_label);
                    mem.free(pClaMemo->memo_data);
                    mem.set(pClaMemo, 0, (uint)sizeof(ClaMemo));
                    mem.free(pClaMemo);
                }

                // The driver name copy made by NewClaFile, followed by the three InitParams
                // scratch buffers.
                mem.free(m_sDrvName);

                mem.free(str1);
                mem.free(str2);
                mem.free(str3);
            }
        }

        /// <summary>
        /// Shared by both constructors: empty key and memo lists, mode 0 (closed), no key order,
        /// and three 16384-byte scratch buffers. The pointers and sizes are zeroed first so that
        /// EnsureSize starts from nothing and allocates fresh blocks.
        /// </summary>
        unsafe void Init(ClaString sName, ClaString sOwner, ClaString sDriverString)
        {
            m_pKeys = new System.Collections.Generic.List<ClaKeyEntry>();
            m_pMemos = new System.Collections.Generic.List<ClaMemoEntry>();
            m_nMode = 0;
            m_sName = sName;
            m_sOwner = sOwner;
            m_sDriverString = sDriverString;
            m_CurKey = null;
            str1 = str2 = str3 = null;
            nAlloc1 = nAlloc2 = nAlloc3 = 0;
            mem.EnsureSize(ref str1, ref nAlloc1, 16384);
            mem.EnsureSize(ref str2, ref nAlloc2, 16384);
            mem.EnsureSize(ref str3, ref nAlloc3, 16384);
        }

        public unsafe void SetupFile(ClaFile* win32File, sbyte* driver)
        {
            // The driver name is round-tripped through ClaString to get its byte form. The pinned
            // copy stays fixed only for the NewClaFile call; an empty result falls back to the
            // caller's pointer.
            byte[] arrBytes = new ClaString(new string(driver)).GetBytes();
            if (arrBytes.Length > 0)
            {
                fixed (byte* p = &arrBytes[0])
                {
                    m_pClaFile = NewClaFile(win32File, (sbyte*)p);
                }
            }
            else
                m_pClaFile = NewClaFile(win32File, driver);
            // The buffer view is rebuilt over the record buffer of the new description.
            m_pBuffer = new CGroupBuffer(m_pClaFile->rec_buf, m_pClaFile->rec_len);
        }

        public unsafe void SetupFile(System.Xml.XmlDocument xmlDefinition, int bufferLen)
        {
            // Builds the description from an XML file definition instead of serialized bytes, then
            // points the buffer view at it as the other paths do.
            m_pClaFile = NewClaFile(xmlDefinition, bufferLen);
            m_pBuffer = new CGroupBuffer(m_pClaFile->rec_buf, m_pClaFile->rec_len);
        }

        /// <summary>
        /// Only records the order used by enumeration; the driver is not told about it.
        /// </summary>
        public void SetKeyOrder(CKey key)
        {
            m_CurKey = key;
        }

        /// <summary>
        /// Resolved once through CDriver.GetDriver and cached, so later changes that would select
        /// another driver do not affect this instance.
        /// </summary>
        public Clarion.Driver.CDriver Driver
        {
            get
            {
                if (m_oDrv == null)
                    m_oDrv = Clarion.Driver.CDriver.GetDriver(this);
                return m_oDrv;
            }
        }

        /// <summary>
        /// Generated records lay their fields over the buffer at this address. An address that does
        /// not fit in 32 bits is reported as 0, so the fields keep their own storage and reach the
        /// buffer through StoreRec and RetrieveRec.
        /// </summary>
        public unsafe uint GetRec()
        {
            if (m_pClaFile != null && (ulong)m_pClaFile->rec_buf <= uint.MaxValue)
            {
                return (uint)m_pClaFile->rec_buf;
            }
            return 0;
        }

        public ClaString FileName { get { return m_sName; } }
        public unsafe sbyte* DrvName { get { return m_sDrvName; } }
        public string Owner { get { return (string)m_sOwner; } }

        /// <summary>
        /// The enumerator receives whatever key order is current at the time of the call.
        /// </summary>
        public virtual System.Collections.IEnumerator GetEnumerator()
        {
            return new ClaFileEnumerator(this, m_CurKey);
        }

        public static void InitRTL()
        {
            CLegacy.RTL.InitRTL();
        }

        public static unsafe DRVREG* Details(ushort id)
        {
            return CLegacy.RTL.Details(id);
        }

        /// <summary>
        /// Looks the memo up by its 1-based number; an unknown number gives false.
        /// </summary>
        public unsafe bool IsBinary(int nMemoNum)
        {
            ClaMemo* pClaMemo = GetClaMemo(nMemoNum);

            if (pClaMemo != null)
            {
                return 0 != (pClaMemo->memo_attr & CLA_BINARY_ATTR);
            }
            return false;
        }

        /// <summary>
        /// Same lookup as IsBinary, testing the blob bit instead; an unknown number gives false.
        /// </summary>
        public unsafe bool IsBlob(int nMemoNum)
        {
            ClaMemo* pClaMemo = GetClaMemo(nMemoNum);

            if (pClaMemo != null)
            {
                return 0 != (pClaMemo->memo_attr & CLA_BLOB_ATTR);
            }
            return false;
        }

        /// <summary>
        /// Declared size of the memo's fixed area; an unknown number gives 0.
        /// </summary>
        public unsafe int GetMemoSize(int nMemoNum)
        {
            ClaMemo* pClaMemo = GetClaMemo(nMemoNum);

            if (pClaMemo != null)
                return pClaMemo->memo_size;
            return 0;
        }
        
        /// <summary>
        /// Attaches the managed key to the description registered under the same number. The struct
        /// is copied out, changed and stored back because the List indexer returns a copy. Only the
        /// first match is updated, and a key whose id matches no entry is ignored.
        /// </summary>
        public void RegKey(CKey pKey)
        {
            for (int i = 0, Count = m_pKeys.Count; i < Count; ++i)
            {
                if (m_pKeys[i].m_KeyNum == pKey.GetId())
                {
                    var pEntry = m_pKeys[i];
                    pEntry.m_pKey = pKey;
                    m_pKeys[i] = pEntry;
                    break;
                }
            }
        }

        /// <summary>
        /// Attaches the managed blob to its registered memo. Until this runs, StoreRec, RetrieveRec
        /// and the memo paths of GetProperty and SetProperty skip that memo.
        /// </summary>
        public void RegMemo(CBlob pMemo)
        {
            for (int i = 0, Count = m_pMemos.Count; i < Count; ++i)
            {
                if (m_pMemos[i].m_MemoNum == pMemo.GetId())
                {
                    var pEntry = m_pMemos[i];
                    pEntry.m_pMemo = pMemo;
                    m_pMemos[i] = pEntry;
                    break;
                }
            }
        }

        /// <summary>
        /// The InternalProc methods below mostly hand the call to the driver with this file; the
        /// few with bodies also keep local state in step: open mode, memo lengths and key order.
        /// </summary>
        [Clarion.InternalProc()]
        public void Add() { this.Driver.Add(this); }
        [Clarion.InternalProc()]
        public void Add(int Length) { this.Driver.Add(this, Length); }
        [Clarion.InternalProc()]
        public void Append() { this.Driver.Append(this); }
        [Clarion.InternalProc()]
        public void Append(int Length) { this.Driver.Append(this, Length); }
        [Clarion.InternalProc()]
        public void Bind() { this.Driver.Bind(this); }
        [Clarion.InternalProc()]
        public void BindPre(string sPreName, int nField) { this.Driver.BindPre(this, sPreName, nField); }
        [Clarion.InternalProc()]
        public int Bof() { return this.Driver.Bof(this); }
        [Clarion.InternalProc()]
        public int BlobSize(int nBlob) { return this.Driver.BlobSize(this, nBlob); }
        [Clarion.InternalProc()]
        public void BlobTake(int nBlob, int iIndexBegin, int iIndexEnd, byte[] arrBytes) { this.Driver.BlobTake(this, nBlob, iIndexBegin, iIndexEnd, arrBytes); }
        [Clarion.InternalProc()]
        public object BlobYield(int nBlob, int iIndexBegin, int iIndexEnd, ref int nLen) { return this.Driver.BlobYield(this, nBlob, iIndexBegin, iIndexEnd, ref nLen); }
        [Clarion.InternalProc()]
        public void Buffer(int aBufSize, int nBehind, int nAhead, int nTimeout) { this.Driver.Buffer(this, aBufSize, nBehind, nAhead, nTimeout); }
        [Clarion.InternalProc()]
        public void Buffer(CView o, int aBufSize, int nBehind, int nAhead, int nTimeout) { this.Driver.Buffer(o, aBufSize, nBehind, nAhead, nTimeout); }
        [Clarion.InternalProc()]
        public void Build() { this.Driver.Build(this); }
        [Clarion.InternalProc()]
        public void Build(CKey pKey) { this.Driver.Build(this, pKey); }
        [Clarion.InternalProc()]
        public void Build(CKey pKey, string sComponents) { this.Driver.Build(this, pKey, sComponents); }
        [Clarion.InternalProc()]
        public void Build(CKey pKey, string sComponents, string sFilter) { this.Driver.Build(this, pKey, sComponents, sFilter); }
        [Clarion.InternalProc()]
        public int Bytes() { return this.Driver.Bytes(this); }
        [Clarion.InternalProc()]
        public void Clear()
        {
            // The driver clears the record first, then every attached memo's Length is set to 0 so
            // memo text does not outlive the cleared record.
            this.Driver.Clear(this);

            for (int i = 0; i < m_pMemos.Count; i++)
            {
                if (m_pMemos[i].m_pMemo != null)
                {
                    CBlob pBlob = m_pMemos[i].m_pMemo;
                    pBlob.Length = 0;
                }
            }
        }
        [Clarion.InternalProc()]
        public void ClearRec()
        {
            // StoreRec writes the generated fields and memo text into the buffer before the driver
            // acts on it, so the driver sees a buffer that matches the record.
            StoreRec();
            this.Driver.ClearRec(this);
        }
        [Clarion.InternalProc()]
        public void Close()
        {
            // On a closed file this sets file error 37 and returns without calling the driver.
            if (0 == m_nMode)
            {
                RTL.ErrData.SetFileError(37, (string)FileName); // File %s is not opened
                return;
            }

            this.Driver.Close(this);
            // The mode is cleared whether or not the driver reported an error, and the attached
            // memos are emptied as well.
            m_nMode = 0;

            for (int i = 0; i < m_pMemos.Count; i++)
            {
                if (m_pMemos[i].m_pMemo != null)
                {
                    CBlob pBlob = m_pMemos[i].m_pMemo;
                    pBlob.Length = 0;
                }
            }
        }

        [Clarion.InternalProc()]
        public void Close(CView o)
        {
            this.Driver.Close(o);
        }
        [Clarion.InternalProc()]
        public void Copy(string sNewFile) { this.Driver.Copy(this, sNewFile); }
        [Clarion.InternalProc()]
        public void Create() { this.Driver.Create(this); }
        [Clarion.InternalProc()]
        public void Delete() { this.Driver.Delete(this); }
        [Clarion.InternalProc()]
        public void Delete(CView o) { this.Driver.Delete(o); }
        [Clarion.InternalProc()]
        public int Duplicate() { return this.Driver.Duplicate(this); }
        [Clarion.InternalProc()]
        public int Duplicate(CKey pKey) { return this.Driver.Duplicate(this, pKey); }
        [Clarion.InternalProc()]
        public void Empty() { this.Driver.Empty(this); }
        [Clarion.InternalProc()]
        public int Eof() { return this.Driver.Eof(this); }
        [Clarion.InternalProc()]
        public void Flush() { this.Driver.Flush(this); }
        [Clarion.InternalProc()]
        public void Flush(CView o) { this.Driver.Flush(o); }
        [Clarion.InternalProc()]
        public void FreeState(int nSavedState) { this.Driver.FreeState(this, nSavedState); }
        [Clarion.InternalProc()]
        public void Get(CKey pKey) { this.Driver.Get(this, pKey); }
        [Clarion.InternalProc()]
        public void Get(int nPtr) { this.Driver.Get(this, nPtr); }

        [Clarion.InternalProc()]
        public void Get(int nPtr, int nLen) { this.Driver.Get(this, nPtr, nLen); }

        /// <summary>
        /// The record pointer is passed on as unsigned; a negative value wraps, for example -1
        /// becomes 4294967295.
        /// </summary>
        [Clarion.InternalProc()]
        public void Get(CKey pKey, int nPtr) { this.Driver.Get(this, pKey, (uint)nPtr); }

        [Clarion.InternalProc()]
        public string GetNulls() { return this.Driver.GetNulls(this); }

        [Clarion.InternalProc()]
        public unsafe object GetProperty(PROP nProp, int nIndex)
        {
            // PROP.Record and PROP.Key are answered locally. PROP.Value with a negative index
            // reads a non-blob memo's text from its attached CBlob, and everything else goes to
            // the driver.
            if (nProp == PROP.Record)
            {
                return __CLA_GetRecord();
            }
            else if (nProp == PROP.Key)
            {
                return GetKey(nIndex);
            }

            if (nProp == PROP.Value && nIndex < 0)
            {
                for (int i = 0, iCount = m_pMemos.Count; i < iCount; i++)
                {
                    // Index -1 selects the first entry in m_pMemos, -2 the second, and so on,
                    // which follows list order rather than memo number.
                    if (-(i + 1) == nIndex)
                    {
                        if (m_pMemos[i].m_pMemo != null)
                        {
                            var pClaMemo = m_pMemos[i].m_pClaMemo;
                            CBlob pBlob = m_pMemos[i].m_pMemo;
                            if (!pBlob.IsBlob)
                            {
                                byte[] b = pBlob.GetBytes();
                                // The text is cut to memo_size; for example, 12 bytes in a 10-byte
                                // memo return the first 10. Each byte becomes the char with the
                                // same code, 0 to 255.
                                int iLen = b.Length > pClaMemo->memo_size ? pClaMemo->memo_size : b.Length;

                                char[] arrChars = new char[iLen + 1];
                                if (b.Length > 0)
                                {
                                    fixed (byte* p = &b[0])
                                    {
                                        for (int j = 0; j < iLen; j++)
                                        {
                                            arrChars[j] = (char)p[j];
                                        }
                                    }
                                }

                                return new string(arrChars, 0, iLen);
                            }
                        }
                    }
                }
            }
            // Blobs, memos with no attached CBlob, and indexes that match no memo all fall through
            // to the driver.
            return this.Driver.GetProperty(this, nProp, nIndex);
        }
        
        [Clarion.InternalProc()]
        public object GetProperty(CView o, PROP nProp, int nIndex) { return this.Driver.GetProperty(o, nProp, nIndex); }

        [Clarion.InternalProc()]
        public object GetKeyProperty(CKey pKey, PROP nProp, int nIndex) { return this.Driver.GetKeyProperty(this, pKey, nProp, nIndex); }

        [Clarion.InternalProc()]
        public object GetBlobProperty(int nBlob, PROP nProp, int nIndex) { return this.Driver.BlobGetProperty(this, nBlob, nProp, nIndex); }
        
        [Clarion.InternalProc()]
        public int GetState(bool bSaveBlob) { return this.Driver.GetState(this, bSaveBlob); }
        
        [Clarion.InternalProc()]
        public void Hold() { this.Driver.Hold(this); }
        
        [Clarion.InternalProc()]
        public void Hold(CView o) { this.Driver.Hold(o); }
        
        [Clarion.InternalProc()]
        public void Hold(int nSeconds) { this.Driver.Hold(this, nSeconds); }
        
        [Clarion.InternalProc()]
        public void Hold(CView o, int nSeconds) { this.Driver.Hold(o, nSeconds); }

        [Clarion.InternalProc()]
        public void Lock(int nSeconds) { this.Driver.Lock(this, nSeconds); }

        [Clarion.InternalProc()]
        public string Name() { return this.Driver.Name(this); }

        [Clarion.InternalProc()]
        public void Next() { this.Driver.Next(this); }

        [Clarion.InternalProc()]
        public void Next(CView o) { this.Driver.Next(o); }

        [Clarion.InternalProc()]
        public void NoMemo() { this.Driver.NoMemo(this); }

        [Clarion.InternalProc()]
        public bool Null(int nFld) { return this.Driver.Null(this, nFld); }

        [Clarion.InternalProc()]
        public void SetNull(int nFld) { this.Driver.SetNull(this, nFld); }

        [Clarion.InternalProc()]
        public void SetNoNull(int nFld) { this.Driver.SetNoNull(this, nFld); }

        [Clarion.InternalProc()]
        public void Open(int Mode)
        {
            uint nMode = (uint)Mode;
            // The driver always receives a non-zero mode.
            if (0 == nMode) // Invalid mode
                nMode = 64;


            // Attached memo lengths are cleared before opening, so nothing from a previous open is
            // carried over.
            for (int i = 0; i < m_pMemos.Count; i++)
            {
                if (m_pMemos[i].m_pMemo != null)
                {
                    CBlob pBlob = m_pMemos[i].m_pMemo;
                    pBlob.Length = 0;
                }
            }
            this.Driver.Open(this, nMode);

            // The mode is recorded only when the error code is 0 after the call, so a failed open
            // leaves Status as it was.
            int iErr = RTL.ErrData.CurrentErrorCode;
            if (iErr == 0)
            {
                m_nMode = nMode;
            }

        }

        [Clarion.InternalProc()]
        public void Open(CView o) { this.Driver.Open(o); }

        [Clarion.InternalProc()]
        public void Pack() { this.Driver.Pack(this); }

        [Clarion.InternalProc()]
        public int Pointer() { return this.Driver.Pointer(this); }

        [Clarion.InternalProc()]
        public int Pointer(CKey pKey) { return this.Driver.Pointer(this, pKey); }

        [Clarion.InternalProc()]
        public ClaString Position() { return this.Driver.Position(this); }

        [Clarion.InternalProc()]
        public ClaString Position(CView o) { return this.Driver.Position(o); }

        [Clarion.InternalProc()]
        public ClaString Position(CKey pKey) { return this.Driver.Position(this, pKey); }

        [Clarion.InternalProc()]
        public void Previous() { this.Driver.Previous(this); }

        [Clarion.InternalProc()]
        public void Previous(CView o) { this.Driver.Previous(o); }

        [Clarion.InternalProc()]
        public void Put() { this.Driver.Put(this); }

        [Clarion.InternalProc()]
        public void Put(CView o) { this.Driver.Put(o); }

        [Clarion.InternalProc()]
        public void Put(int nPtr) { this.Driver.Put(this, nPtr); }

        [Clarion.InternalProc()]
        public void Put(int nPtr, int nLen) { this.Driver.Put(this, nPtr, nLen); }

        [Clarion.InternalProc()]
        public int Records() { return this.Driver.Records(this); }

        [Clarion.InternalProc()]
        public uint Records(CView o) { return this.Driver.Records(o); }

        [Clarion.InternalProc()]
        public int Records(CKey pKey) { return this.Driver.Records(this, pKey); }

        [Clarion.InternalProc()]
        public void Reget(ClaString sPosition)
        {
            // An empty position skips the driver call entirely, leaving the record and the error
            // state unchanged.
            if (sPosition.Length != 0)
            {
                this.Driver.Reget(this, sPosition);
            }
        }

        [Clarion.InternalProc()]
        public void Reget(CView o, ClaString sPosition)
        {
            if (sPosition.Length != 0)
            {
                this.Driver.Reget(o, sPosition);
            }
        }

        [Clarion.InternalProc()]
        public void Reget(CKey pKey, ClaString sPosition)
        {
            if (sPosition.Length != 0)
            {
                this.Driver.Reget(this, pKey, sPosition);
            }
        }

        [Clarion.InternalProc()]
        public void Release() { this.Driver.Release(this); }

        [Clarion.InternalProc()]
        public void Release(CView o) { this.Driver.Release(o); }

        [Clarion.InternalProc()]
        public void Remove() { this.Driver.Remove(this); }

        [Clarion.InternalProc()]
        public void Rename(string sNewFile) { this.Driver.Rename(this, sNewFile); }

        [Clarion.InternalProc()]
        public void Reset(ClaString sPosition)
        {
            // As with Reget, an empty position makes this a no-op.
            if (sPosition.Length != 0)
            {
                this.Driver.Reset(this, sPosition);
            }
        }

        [Clarion.InternalProc()]
        public void Reset(CView o, ClaString sPosition)
        {
            if (sPosition.Length != 0)
            {
                this.Driver.Reset(o, sPosition);
            }
        }

        [Clarion.InternalProc()]
        public void Reset(CView o, CFile f) { this.Driver.Reset(o, f); }

        [Clarion.InternalProc()]
        public void Reset(CKey pKey, ClaString sPosition)
        {
            if (sPosition.Length != 0)
            {
                this.Driver.Reset(this, pKey, sPosition);
            }
        }

        [Clarion.InternalProc()]
        public void RestoreState(int nSavedState, bool bRestore) { this.Driver.RestoreState(this, nSavedState, bRestore); }

        [Clarion.InternalProc()]
        public string Send(string sMessage) { return this.Driver.Send(this, sMessage); }

        [Clarion.InternalProc()]
        public void Set()
        {
            // The driver is positioned first, then the key order is cleared because this Set walks
            // without a key. The keyed overloads below record their key instead, while the CView
            // overloads leave the order alone.
            this.Driver.Set(this);
            SetKeyOrder(null);
        }
        [Clarion.InternalProc()]
        public void Set(CView o) { this.Driver.Set(o); }
        [Clarion.InternalProc()]
        public void Set(CKey pKey)
        {
            this.Driver.Set(this, pKey);
            SetKeyOrder(pKey);
        }
        [Clarion.InternalProc()]
        public void Set(int nPtr)
        {
            this.Driver.Set(this, nPtr);
            SetKeyOrder(null);
        }
        [Clarion.InternalProc()]
        public void SetKey(CKey pKey)
        {
            this.Driver.SetKey(this, pKey);
            SetKeyOrder(pKey);
        }
        [Clarion.InternalProc()]
        public void Set(CKey pKey, CKey pKey2)
        {
            this.Driver.Set(this, pKey, pKey2);
            SetKeyOrder(pKey);
        }
        [Clarion.InternalProc()]
        public void Set(CKey pKey, CKey pKey2, int nPtr)
        { 
            this.Driver.Set(this, pKey, pKey2, (uint)nPtr);
            SetKeyOrder(pKey);
        }
        [Clarion.InternalProc()]
        public void Set(CKey pKey, int nPtr)
        {
            this.Driver.Set(this, pKey, (uint)nPtr);
            SetKeyOrder(pKey);
        }
        [Clarion.InternalProc()]
        public void Set(CView o, int nPtr) { this.Driver.Set(o, nPtr); }
        [Clarion.InternalProc()]
        public void SetNulls(string sNullValue) { this.Driver.SetNulls(this, sNullValue); }

        [Clarion.InternalProc()]
        public unsafe void SetProperty(PROP nProp, int nIndex, object o)
        {
            if (o.GetType() == typeof(string))
            {
                string s = (string)o;

                if (nProp == PROP.Value)
                {
                    for (int i = 0, iCount = m_pMemos.Count; i < iCount; i++)
                    {
                        // Indexing matches GetProperty: -1 is the first entry of m_pMemos.
                        if (-(i + 1) == nIndex)
                        {
                            ClaMemo* pClaMemo = m_pMemos[i].m_pClaMemo;
                            CBlob pBlob = m_pMemos[i].m_pMemo;
                            if (!pBlob.IsBlob)
                            {
                                pBlob.AssignString(s);
                                return;
                            }
                        }
                    }
                }

                this.Driver.SetProperty(this, nProp, nIndex, new ClaString(s));
            }
        }

        [Clarion.InternalProc()]
        public void SetProperty(CView o, PROP nProp, int nIndex, ClaString obj) { this.Driver.SetProperty(o, nProp, nIndex, obj); }

        [Clarion.InternalProc()]
        public void SetKeyProperty(CKey pKey, PROP nProp, int nIndex, object o)
        {
            // As in SetProperty, only strings are passed on, and other value types are ignored.
            if (o.GetType() == typeof(string))
            {
                string s = (string)o;
                this.Driver.SetKeyProperty(this, pKey, nProp, nIndex, new ClaString(s));
            }
        }

        [Clarion.InternalProc()]
        public void SetBlobProperty(int nBlob, PROP nProp, int nIndex, object o)
        {
            // Unlike the other setters, the value reaches the driver as it is, whatever its type.
            this.Driver.BlobSetProperty(this, nBlob, nProp, nIndex, o);
        }

        [Clarion.InternalProc()]
        public void Share(int nMode)
        {
            // Works like Open: memo lengths are cleared first and the mode is kept only on
            // success. A mode of 0, however, is passed on unchanged.
            for (int i = 0; i < m_pMemos.Count; i++)
            {
                if (m_pMemos[i].m_pMemo != null)
                {
                    CBlob pBlob = m_pMemos[i].m_pMemo;
                    pBlob.Length = 0;
                }
            }
            
            this.Driver.Share(this, (uint)nMode);

            int iErr = RTL.ErrData.CurrentErrorCode;
            if (iErr == 0)
            {
                m_nMode = (uint)nMode;
            }
        }

        [Clarion.InternalProc()]
        public void Skip(int nCount) { this.Driver.Skip(this, nCount); }

        [Clarion.InternalProc()]
        public void Skip(CView o, int nCount) { this.Driver.Skip(o, nCount); }

        /// <summary>
        /// Reports the mode of the last successful Open or Share, or 0 before any open and after
        /// Close.
        /// </summary>
        [Clarion.InternalProc()]
        public int Status() { return (int)m_nMode; }

        [Clarion.InternalProc()]
        public void Stream() { this.Driver.Stream(this); }

        [Clarion.InternalProc()]
        public void Unlock() { this.Driver.Unlock(this); }

        [Clarion.InternalProc()]
        public void Watch() { this.Driver.Watch(this); }

        [Clarion.InternalProc()]
        public void Watch(CView o) { this.Driver.Watch(o); }

        public object this[PROP nProp]
        {
            // The single-argument indexer is the two-argument form with index 0.
            get { return GetProperty(nProp, 0); }
            set { SetProperty(nProp, 0, value); }
        }

        public object this[PROP nProp, int nIndex]
        {
            get { return GetProperty(nProp, nIndex); }
            set { SetProperty(nProp, nIndex, value); }
        }

        [Clarion.InternalProc()]
        public unsafe void InitParams(ClaData* p, eClaOp nOp)
        {
            // While the file is closed, the stored name, owner and driver string are pushed into
            // the driver before any operation other than CLOSE or DESTROY, so they apply to the
            // coming call.
            if (m_nMode == 0 && nOp != eClaOp.CLOSE && nOp != eClaOp.DESTROY)
            {
                if (m_sName != null && m_sName.Length > 0)
                {
                    this.Driver.SetProperty(this, PROP.Name, m_sName);
                }
                if (m_sOwner != null && m_sOwner.Length > 0)
                {
                    this.Driver.SetProperty(this, PROP.Owner, m_sOwner);
                }
                if (m_sDriverString != null && m_sDriverString.Length > 0)
                {
                    this.Driver.SetProperty(this, PROP.DriverString, m_sDriverString);
                }
            }

            // The block is zeroed so no value from an earlier call survives. Each slot then gets
            // its scratch buffer, a length of 16384 and its allocated size as the maximum.
            mem.set(p, 0, (uint)sizeof(ClaData));

            mem.EnsureSize(ref str1, ref nAlloc1, 16384);
            mem.EnsureSize(ref str2, ref nAlloc2, 16384);
            mem.EnsureSize(ref str3, ref nAlloc3, 16384);

            p->nOp = nOp;
            p->nLen1 = 16384;
            p->maxLen1 = nAlloc1;
            p->s1 = str1;
            p->nLen2 = 16384;
            p->maxLen2 = nAlloc2;
            p->s2 = str2;
            p->nLen3 = 16384;
            p->maxLen3 = nAlloc3;
            p->s3 = str3;
        }
        
        [Clarion.InternalProc()]
        public unsafe void InitParams(ClaData* p, eClaOp nOp, int n)
        {
            // Slot 1 carries the decimal text of n; for example, 42 gives "42" with nLen1 2.
            // StrCopy writes a terminating zero after the digits.
            var a = System.Convert.ToString(n, 10);
            
            InitParams(p, nOp);

            mem.EnsureSize(ref str1, ref nAlloc1, a.Length);

            this.StrCopy(p->s1, a);
            p->nLen1 = a.Length;
            p->maxLen1 = nAlloc1;
        }

        [Clarion.InternalProc()]
        public unsafe void InitParams(ClaData* p, eClaOp nOp, string s)
        {
            InitParams(p, nOp);

            // The buffer is grown to s.Length + 1 to fit the terminating zero, and s1 is
            // reassigned because EnsureSize takes the pointer by ref and may replace the block.
            mem.EnsureSize(ref str1, ref nAlloc1, s.Length + 1);
            p->s1 = str1;

            this.StrCopy(p->s1, s);
            p->nLen1 = s.Length;
            p->maxLen1 = nAlloc1;
        }

        [Clarion.InternalProc()]
        public unsafe void InitParams(ClaData* p, eClaOp nOp, ClaString s)
        {
            InitParams(p, nOp);

            // Raw bytes are copied without a terminating zero; the receiver relies on nLen1, which
            // is taken from s.Length.
            byte[] arrBytes = s.GetBytes();
            mem.EnsureSize(ref str1, ref nAlloc1, arrBytes.Length);
            p->s1 = str1;
            for (int i = 0; i < arrBytes.Length; i++)
            {
                p->s1[i] = (sbyte)arrBytes[i];
            }
            p->nLen1 = s.Length;
            p->maxLen1 = nAlloc1;
        }

        [Clarion.InternalProc()]
        public unsafe void InitParams(ClaData* p, eClaOp nOp, int n, string s)
        {
            // Slot 1 carries the digits of n and slot 2 the zero-terminated string; slot 3 keeps
            // its 16384-byte scratch.
            var a = System.Convert.ToString(n, 10);

            InitParams(p, nOp);

            mem.EnsureSize(ref str1, ref nAlloc1, a.Length);
            mem.EnsureSize(ref str2, ref nAlloc2, s.Length + 1);
            p->s1 = str1;
            p->s2 = str2;

            this.StrCopy(p->s1, a);
            p->nLen1 = a.Length;
            p->maxLen1 = nAlloc1;
            StrCopy(p->s2, s);
            p->nLen2 = s.Length;
            p->maxLen2 = nAlloc2;
        }

        [Clarion.InternalProc()]
        public unsafe void InitParams(ClaData* p, eClaOp nOp, int n, ClaString s)
        {
            var a = System.Convert.ToString(n, 10);

            // Unlike the other overloads, this one does not call the two-argument InitParams, so
            // it never pushes name, owner or driver string to the driver; it zeroes and fills the
            // block itself.
            mem.set(p, 0, (uint)sizeof(ClaData));

            mem.EnsureSize(ref str1, ref nAlloc1, a.Length);
            mem.EnsureSize(ref str2, ref nAlloc2, s.Length + 1);
            mem.EnsureSize(ref str3, ref nAlloc3, 16384);

            p->nOp = nOp;
            p->nLen1 = a.Length;
            p->maxLen1 = nAlloc1;
            p->s1 = str1;
            p->nLen2 = s.Length;
            p->maxLen2 = nAlloc2;
            p->s2 = str2;
            p->nLen3 = 16384;
            p->maxLen3 = nAlloc3;
            p->s3 = str3;

            StrCopy(p->s1, a);
            StrCopy(p->s2, (string)s);
        }

        [Clarion.InternalProc()]
        public unsafe void InitParams(ClaData* p, eClaOp nOp, string z1, string z2)
        {
            // Two zero-terminated strings in slots 1 and 2, each buffer grown to its length plus 1
            // first.
            InitParams(p, nOp);

            mem.EnsureSize(ref str1, ref nAlloc1, z1.Length + 1);
            mem.EnsureSize(ref str2, ref nAlloc2, z2.Length + 1);
            p->s1 = str1;
            p->s2 = str2;

            StrCopy(p->s1, z1);
            p->nLen1 = z1.Length;
            p->maxLen1 = nAlloc1;
            StrCopy(p->s2, z2);
            p->nLen2 = z2.Length;
            p->maxLen2 = nAlloc2;
        }
        [Clarion.InternalProc()]
        public unsafe void StoreRec()
        {
            // The lock keeps StoreRec and RetrieveRec on the same file from interleaving their
            // buffer and memo copies.
            lock (m_pBuffer)
            {
                __CLA_Store(m_pBuffer);

                for (int i = 0, iCount = m_pMemos.Count; i < iCount; i++)
                {
                    if (m_pMemos[i].m_pMemo != null)
                    {
                        var pClaMemo = m_pMemos[i].m_pClaMemo;
                        CBlob pBlob = m_pMemos[i].m_pMemo;
                        if (!pBlob.IsBlob)
                        {
                            byte[] b = pBlob.GetBytes();
                            // Memo text is cut to memo_size, and the rest of the area is padded
                            // with spaces. For example, with memo_size 10 and "abc", 3 bytes are
                            // copied and 7 spaces follow.
                            int iLen = b.Length > pClaMemo->memo_size ? pClaMemo->memo_size : b.Length;
                            
                            if (b.Length > 0)
                            {
                                fixed (byte* p = &b[0])
                                {
                                    mem.cpy(pClaMemo->memo_data, p, (uint)iLen);
                                }
                            }
                            // When the text is empty, iLen is 0 and the whole area becomes spaces.
                            mem.set(pClaMemo->memo_data + iLen, 0x20, (uint)(pClaMemo->memo_size - iLen));
                        }
                    }
                }
            }
        }

        [Clarion.InternalProc()]
        public unsafe void RetrieveRec()
        {
            lock (m_pBuffer)
            {
                __CLA_Retrieve(m_pBuffer);

                for (int i = 0, iCount = m_pMemos.Count; i < iCount; i++)
                {
                    if (m_pMemos[i].m_pMemo != null)
                    {
                        var pClaMemo = m_pMemos[i].m_pClaMemo;
                        CBlob pBlob = m_pMemos[i].m_pMemo;
                        if (!pBlob.IsBlob)
                        {
                            // The whole memo area is copied back, padding included, so text stored
                            // as "abc" in a 10-byte memo returns with 7 trailing spaces.
                            byte[] b = new byte[pClaMemo->memo_size];

                            if (b.Length > 0)
                            {
                                fixed (byte* p = &b[0])
                                {
                                    mem.cpy(p, pClaMemo->memo_data, (uint)pClaMemo->memo_size);
                                }
                            }

                            pBlob.AssignString(b);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Raw description pointer, owned by this instance and freed by its finalizer.
        /// </summary>
        public unsafe ClaFile* GetClaFile() { return m_pClaFile; }

        /// <summary>
        /// m_pKey stays null until RegKey attaches the managed key with the same number.
        /// </summary>
        private struct ClaKeyEntry
        {
            public int m_KeyNum;
            public unsafe ClaKey* m_pClaKey;
            public CKey m_pKey;
        }

        /// <summary>
        /// m_pMemo stays null until RegMemo attaches the managed blob with the same number.
        /// </summary>
        private struct ClaMemoEntry
        {
            public int m_MemoNum;
            public unsafe ClaMemo* m_pClaMemo;
            public CBlob m_pMemo;
        }

        /// <summary>
        /// Appends without checking for duplicates, so all lookups return the first entry with a
        /// given number.
        /// </summary>
        public unsafe void AddClaKey(ClaKey* pClaKey, int n)
        {
            ClaKeyEntry qt;
            qt = new ClaKeyEntry();
            qt.m_KeyNum = n;
            qt.m_pClaKey = pClaKey;
            m_pKeys.Add(qt);
        }

        /// <summary>
        /// Returns null when the number is unknown, and also when no CKey has been attached to it
        /// yet.
        /// </summary>
        public CKey GetKey(int nKeyNum)
        {
            for (int i = 0, iCount = m_pKeys.Count; i < iCount; ++i)
            {
                if (m_pKeys[i].m_KeyNum == nKeyNum)
                {
                    return m_pKeys[i].m_pKey;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches on pKey.GetId(), the same id that RegKey used to attach the key.
        /// </summary>
        public unsafe ClaKey* GetClaKey(CKey pKey)
        {
            for (int i = 0, iCount = m_pKeys.Count; i < iCount; ++i)
            {
                if (m_pKeys[i].m_KeyNum == pKey.GetId())
                {
                    return m_pKeys[i].m_pClaKey;
                }
            }
            return null;
        }

        /// <summary>
        /// Deep-copies an existing key description: both names are duplicated with their lengths,
        /// the component numbers are copied into a new array, and parent is set to pClaFile. The
        /// result is registered under n, so this instance frees it.
        /// </summary>
        public unsafe ClaKey* NewClaKey(ClaFile* pClaFile, ClaKey* win32Key, int n)
        {
            ClaKey* p;
            p = (ClaKey*)mem.alloc((uint)sizeof(ClaKey));
            mem.set(p, 0, (uint)sizeof(ClaKey));

            p->name_len = win32Key->name_len;
            p->pname = mem.strdup(win32Key->pname, win32Key->name_len);
            p->lname_len = win32Key->lname_len;
            p->lname = mem.strdup(win32Key->lname, win32Key->lname_len);
            p->key_attr = win32Key->key_attr;
            p->num_comps = win32Key->num_comps;
            p->comps = (int*)mem.alloc((uint)(sizeof(int) * p->num_comps));

            int i;
            for (i = 0; i < p->num_comps; i++)
            {
                p->comps[i] = win32Key->comps[i];
            }

            p->parent = pClaFile;

            AddClaKey(p, n);
            return p;
        }

        /// <summary>
        /// Walks the fields by their nStructSize and recurses into groups. nField is shared by
        /// reference across the recursion, so numbering continues through nested groups.
        /// </summary>
        unsafe int CountDateTimesInGroup(RtlGroup* oGroup, ref int nField, int maxField)
        {
            int retval = 0;
            // Offsets inside the runtime description are relative to the structure that holds
            // them, so the address is rebuilt by adding the base pointer.
            RtlField* pField = (RtlField*)(((int)oGroup->Group) + (long)oGroup);
            // nField is the field number of the declaration (a group counts once, then its
            // members), so only the fields numbered below maxField are looked at.
            for (int i = 0; i < oGroup->nFieldNum && ++nField < maxField; i++)
            {
                // A nested group is not a DATE_TIME itself, but the DATE_TIME fields inside it are
                // counted.
                if (pField->Type == eClaType.TYP_GROUP)
                {
                    retval += CountDateTimesInGroup((RtlGroup*)pField, ref nField, maxField);
                }
                else
                {
                    if (pField->Type == eClaType.TYP_DATE_TIME)
                        retval++;
                }
                // Each descriptor stores its own size, so adding nStructSize steps to the next
                // sibling.
                pField = (RtlField*)(pField->nStructSize + (long)pField);
            }

            return retval;
        }

        unsafe int FixupKeyComponent(RtlFile* pFile, int fieldId)
        {
            // count the DateTime fields before the key component.... Ugh...
            // Add that to our field count to get an adjusted field id
            //  ( results in one of the _time, _date, _group id's... )
            // return that.
            RtlGroup* typeDesc = (RtlGroup*)(*(int*)(((int)pFile->TypeDesc) + (long)pFile) + (long)pFile);

            // Each DATE_TIME field ahead of the component expands into three extra descriptor
            // entries (the wrapping group, its date part and its time part), so the key component
            // id is shifted by three per such field. For example, two DATE_TIME fields before
            // field 7 give 2 * 3 + 7 = 13.
            // A descending component is the negative field number; it keeps its sign.
            int nField = 0;
            int nId = Math.Abs(fieldId);
            // nField starts at 0 and is passed by reference, so the recursive count stops at the
            // component's own field number.
            nId += CountDateTimesInGroup(typeDesc, ref nField, nId) * 3;
            return fieldId < 0 ? -nId : nId;
        }

        /// <summary>
        /// Builds a key description from the runtime key record. Both names are located by offsets
        /// from pKey and copied with a terminating zero, and each component is translated by
        /// FixupKeyComponent into a descriptor id that includes the entries added by DATE_TIME
        /// expansion.
        /// </summary>
        public unsafe ClaKey* NewClaKey(RtlFile* pRtlFile, ClaFile* pClaFile, RtlKey* pKey, int n)
        {
            ClaKey* p;
            p = (ClaKey*)mem.alloc((uint)sizeof(ClaKey));
            mem.set(p, 0, (uint)sizeof(ClaKey));

            p->name_len = mem.strlen((void*)((long)pKey + pKey->sPhysicalName));
            p->pname = (sbyte*)mem.alloc((uint)(p->name_len + 1));
            mem.strcpy(p->pname, (sbyte*)((long)pKey + pKey->sPhysicalName));
            p->lname_len = mem.strlen((void*)((long)pKey + pKey->sLabelName));
            p->lname = (sbyte*)mem.alloc((uint)(p->lname_len + 1));
            mem.strcpy(p->lname, (sbyte*)((long)pKey + pKey->sLabelName));
            p->key_attr = pKey->nAttributes;
            p->num_comps = pKey->nCompNum;
            p->comps = (int*)mem.alloc((uint)(sizeof(int*) * p->num_comps));

            int i;
            for (i = 0; i < p->num_comps; i++)
            {
                // The component list is an int array stored at offset Comps from pKey.
                p->comps[i] = FixupKeyComponent(pRtlFile, ((int*)((long)pKey + (int)pKey->Comps))[i]);
            }

            p->parent = pClaFile;

            AddClaKey(p, n);
            return p;
        }

        /// <summary>
        /// Appends without checking for duplicates, as AddClaKey does.
        /// </summary>
        public unsafe void AddClaMemo(ClaMemo* pClaMemo, int n)
        {
            ClaMemoEntry qt;
            qt = new ClaMemoEntry();
            qt.m_MemoNum = n;
            qt.m_pClaMemo = pClaMemo;
            m_pMemos.Add(qt);
        }

        /// <summary>
        /// Returns null for an unknown number or for a memo that has no attached blob yet.
        /// </summary>
        public CBlob GetMemo(int nMemoNum)
        {
            for (int i = 0, iCount = m_pMemos.Count; i < iCount; ++i)
            {
                if (m_pMemos[i].m_MemoNum == nMemoNum)
                {
                    return m_pMemos[i].m_pMemo;
                }
            }
            return null;
        }

        public unsafe ClaMemo* GetClaMemo(int nMemoNum)
        {
            for (int i = 0, iCount = m_pMemos.Count; i < iCount; ++i)
            {
                if (m_pMemos[i].m_MemoNum == nMemoNum)
                {
                    return m_pMemos[i].m_pClaMemo;
                }
            }
            return null;
        }

        private unsafe ClaFile* NewClaFile(System.Xml.XmlDocument xmlDefinition, int bufferLen)
        {
            // The XML is converted into serialized file-info bytes and then built by the byte
            // path; only the document's first child node is read.
            var xmlDef = new CFileInfo(new ClaXmlFile(xmlDefinition.FirstChild));
            return NewClaFile(xmlDef.m_arrFileInfo);
        }

        private unsafe ClaFile* NewClaFile(byte[] pFileInfo)
        {
            sbyte *pFileInfoMem;
            // The info is copied into unmanaged memory because every reference inside it is an
            // offset from the start of the block. The copy is freed at the end, so everything kept
            // is copied out before then.
            pFileInfoMem = (sbyte *)mem.alloc((uint)pFileInfo.Length);

            RtlFile* pFile = (RtlFile*)pFileInfoMem;

            ClaFile* pClaFile;
            pClaFile = (ClaFile*)mem.alloc((uint)sizeof(ClaFile));

            mem.ArrayCopy(pFileInfoMem, pFileInfo);

            mem.set(pClaFile, 0, (uint)sizeof(ClaFile));

            // Get driver name
            int name_len = mem.strlen((void*)((long)pFile + pFile->sDriverName)) + 1;
            // name_len includes the terminating zero.
            m_sDrvName = (sbyte*)mem.alloc((uint)name_len);
            mem.strcpy(m_sDrvName, (sbyte*)((long)pFile + pFile->sDriverName));

            String sName = new String(m_sDrvName);
            // For this driver name (compared ignoring case), the entry assembly must carry one of
            // the listed names and a public key equal byte for byte to the stored key for that
            // name; otherwise an InvalidOperationException is thrown before any further setup.
            if (sName.Equals("DCTFORMAT", StringComparison.CurrentCultureIgnoreCase))
            {
                System.Reflection.Assembly asm = System.Reflection.Assembly.GetEntryAssembly();
                System.Reflection.AssemblyName ascmNmae = asm.GetName();
                byte[] arrKey = null;
                bool bValidAssembly = ascmNmae.Name.Equals("Clarion", StringComparison.OrdinalIgnoreCase) ||
                                      ascmNmae.Name.Equals("ReportWriter", StringComparison.OrdinalIgnoreCase) ||
                                      ascmNmae.Name.Equals("ClarionLAC", StringComparison.OrdinalIgnoreCase);
                if (bValidAssembly)
                {
                    arrKey = Public.clarionKey;
                }
                else if (ascmNmae.Name.Equals("ClarionCL", StringComparison.OrdinalIgnoreCase))
                {
                    bValidAssembly = true;
                    arrKey = Public.clarionclKey;
                }
                else if (ascmNmae.Name.Equals("ClarionCLDev", StringComparison.OrdinalIgnoreCase))
                {
                    bValidAssembly = true;
                    arrKey = Public.clarioncldevKey;
                }
                if (bValidAssembly)
                {
                    byte[] arrPublicKey = ascmNmae.GetPublicKey();

                    // The lengths must match first; the loop then stops at the first byte that
                    // differs.
                    bValidAssembly = arrKey.Length == arrPublicKey.Length;
                    if (bValidAssembly)
                    {
                        for (int i = 0; i < arrKey.Length && bValidAssembly != false; ++i)
                        {
                            bValidAssembly = arrKey[i] == arrPublicKey[i];
                        }
                    }

                }
                if (!bValidAssembly)
                {
                    throw new InvalidOperationException();
                }
            }

            pClaFile->cbSize = (uint)sizeof(ClaFile);

            // A zero offset means the string is absent, so the pointer stays null and the length
            // stays 0 from the zeroing above.
            if (pFile->sPhysFileName != 0)
            {
                pClaFile->phyname_len = mem.strlen((void*)(pFile->sPhysFileName + (long)pFile));
                pClaFile->phyname = (sbyte*)mem.alloc((uint)(pClaFile->phyname_len + 1));
                mem.strcpy(pClaFile->phyname, (sbyte*)(pFile->sPhysFileName + (long)pFile));
            }

            if (pFile->sDriverString != 0)
            {
                pClaFile->drvstr_len = mem.strlen((void*)(pFile->sDriverString + (long)pFile));
                pClaFile->drvstr = (sbyte*)mem.alloc((uint)(pClaFile->drvstr_len + 1));
                mem.strcpy(pClaFile->drvstr, (sbyte*)(pFile->sDriverString + (long)pFile));
            }

            if (pFile->sOwner != 0)
            {
                pClaFile->oname_len = mem.strlen((void*)(pFile->sOwner + (long)pFile));
                pClaFile->oname = (sbyte*)mem.alloc((uint)(pClaFile->oname_len + 1));
                mem.strcpy(pClaFile->oname, (sbyte*)(pFile->sOwner + (long)pFile));
            }

            // The type descriptor is built first because it yields the record length that sizes
            // rec_buf.
            pClaFile->rec_len = InitTypeDesc(pClaFile, pFile);
            pClaFile->rec_buf = (sbyte*)mem.alloc((uint)pClaFile->rec_len);

            // create the keys
            if (pFile->nKeyNum > 0)
            {
                // Keys are numbered 1 to nKeyNum in the order of the offset list, so k_desc[i]
                // holds key i + 1.
                pClaFile->num_keys = pFile->nKeyNum;
                pClaFile->k_desc = (ClaKey**)mem.alloc((uint)(sizeof(ClaKey*) * pFile->nKeyNum));
                Int32* key_list;
                key_list = (Int32*)(pFile->Keys + (long)pFile);
                for (int i = 0; i < pClaFile->num_keys; ++i)
                {
                    RtlKey* pKey = (RtlKey*)(key_list[i] + (long)pFile);
                    pClaFile->k_desc[i] = NewClaKey(pFile, pClaFile, pKey, i + 1);
                }
            }

            // create the memos
            if (pFile->nMemoNum > 0)
            {
                // Memos are numbered the same way, 1 to nMemoNum, with m_desc[i] holding memo i +
                // 1.
                pClaFile->num_memos = pFile->nMemoNum;
                pClaFile->m_desc = (ClaMemo**)mem.alloc((uint)(sizeof(ClaMemo*) * pFile->nMemoNum));
                Int32* memo_list;
                memo_list = (Int32*)(pFile->Memos + (long)pFile);
                for (int i = 0; i < pClaFile->num_memos; ++i)
                {
                    RtlMemo* pMemo = (RtlMemo*)(memo_list[i] + (long)pFile);
                    pClaFile->m_desc[i] = NewClaMemo(pMemo, i + 1);
                }
            }

            pClaFile->fil_attr = pFile->nAttributes;

            // InitTypeDesc changed field types inside this copy while expanding DATE_TIME fields;
            // the caller's byte array is not touched.
            mem.free(pFileInfoMem);

            return pClaFile;
        }

        // New - Converts the TypeDesc into a runtime record buffer layout
        private unsafe int InitTypeDesc(ClaFile* pClaFile, RtlFile* pFile)
        {
            // Builds t_desc in a 64000-byte work block. The root GroupDesc sits at offset 0,
            // AddField writes the root field, and AddGroup appends every field after it, advancing
            // the shared byte offset iCurTypeField. Finally the root's m_nSize records the bytes
            // used, and the accumulated record length is returned.
            int iCurTypeField = 0;  // Current nField in t_desc;
            int nHold = 0;
            int d = 0;

            sbyte* pWorkMem = (sbyte*)mem.alloc(64000);  // Temporary alloc for the new TypeDesc
            GroupDesc* pDesc = (GroupDesc*)pWorkMem;
            // TypeDesc is the offset of an int that holds the offset of the first field, both
            // relative to pFile.
            RtlField* startField = (RtlField*)((*(int*)(((int)pFile->TypeDesc) + (long)pFile)) + (long)pFile);

            pClaFile->t_desc = pWorkMem;
            mem.set(pDesc, 0, (uint)sizeof(GroupDesc));

            // Create the root GroupDesc node for the file 
            AddField(pClaFile, startField, ref iCurTypeField, null, ref nHold, ref d);

            // Recursively process the rest of the fields
            AddGroup(pClaFile, (RtlGroup*)startField, ref iCurTypeField, pDesc);

            // iCurTypeField is a byte offset into t_desc, so the root's size is the whole
            // descriptor length.
            pDesc->m_Data.m_nSize = iCurTypeField;

            return pDesc->m_Data.m_nRecLen;
        }

        private unsafe void AddGroup(ClaFile* pClaFile, RtlGroup* oGroup, ref int p, GroupDesc* pDesc)
        {
            // p is the byte offset in t_desc where the next descriptor goes, shared by reference
            // with every nested call. Each child adds to pDesc's field count and record length.
            int iGroupPos = 0;
            int iHold = 0;

            RtlField* pField = (RtlField*)(((int)oGroup->Group) + (long)oGroup);
            for (int i = 0; i < oGroup->nFieldNum; ++i)
            {
                if (pField->Type == eClaType.TYP_GROUP)
                {
                    // The nested group's GroupDesc starts at the current offset and is cleared
                    // before AddField writes its field entry.
                    GroupDesc* pNested = (GroupDesc*)(pClaFile->t_desc + p);
                    mem.set(pNested, 0, (uint)sizeof(GroupDesc));

                    AddField(pClaFile, pField, ref p, null, ref iHold, ref iGroupPos);
                    AddGroup(pClaFile, (RtlGroup*)pField, ref p, pNested);

                    // Manually Set the group size
                    pNested->m_Data.m_nSize = (int)((long)pClaFile->t_desc + p - (long)pNested);
                    // Get the recordLength of the entire group
                    int nGroupSize = pNested->m_Data.m_nRecLen;
                    // Dimensions multiply the group's record length; for example, a 10-byte group
                    // with dimensions 3 and 4 adds 120 to the parent.
                    if (pField->DimSize > 0)
                    {
                        int nDim = 1;
                        for (int j = 0; j < pField->DimSize; ++j)
                        {
                            nDim *= ((int*)(pField->Dim + (long)pField))[j];
                        }

                        nGroupSize *= nDim;
                    }

                    pDesc->m_Data.m_nRecLen += nGroupSize;
                    // The parent takes the nested group's field count here, and the group itself
                    // is counted by the increment at the end of the loop.
                    pDesc->m_Data.m_nFieldNum += pNested->m_Data.m_nFieldNum;
                }
                else
                {
                    if (pField->Type == eClaType.TYP_DATE_TIME)
                    {
                        // Set the field to a string and save its field id
                        pField->Type = eClaType.TYP_STRING;
                        // A DATE_TIME field is first written as a STRING descriptor, and its id is
                        // kept for the group that follows.
                        int dtId = AddFieldDesc(pClaFile, pField, ref p, pDesc, null, ref iHold, ref iGroupPos);

                        // Create a group surrounding the _date and _time field
                        // all string fields should be no diminsion on the outer group. 
                        int orgDim = pField->DimSize;
                        // The length is captured after the string field, so the growth from _DATE
                        // and _TIME can be measured below.
                        int orgRecSize = pDesc->m_Data.m_nRecLen;
                        GroupDesc* dtGroup = (GroupDesc*)(pClaFile->t_desc + p);
                        mem.set(dtGroup, 0, (uint)sizeof(GroupDesc));  // clear the group

                        // Set Datetime field attributes to a group
                        pField->Type = eClaType.TYP_GROUP;
                        // The negative string id travels to AddField in Offset; Offset and DimSize
                        // are cleared right after so the _DATE and _TIME parts carry neither.
                        pField->Offset = -dtId;

                        // Add the datetime group
                        AddField(pClaFile, pField, ref p, new ClaString("_GROUP"), ref iHold, ref iGroupPos, 8);

                        // clear any size/dims the group might have.
                        pField->Offset = 0;
                        pField->DimSize = 0;

                        // Setup the _date field
                        pField->Type = eClaType.TYP_DATE;
                        AddFieldDesc(pClaFile, pField, ref p, pDesc, new ClaString("_DATE"), ref iHold, ref iGroupPos);

                        // Setup the _time field
                        pField->Type = eClaType.TYP_TIME;
                        AddFieldDesc(pClaFile, pField, ref p, pDesc, new ClaString("_TIME"), ref iHold, ref iGroupPos);

                        // Setup the datetime field 
                        pField->Type = eClaType.TYP_DATE_TIME;
                        pField->DimSize = orgDim; // restore the dim size and array
                        
                        // update the _group structure information now that we have information
                        dtGroup->m_Data.m_nRecLen = pDesc->m_Data.m_nRecLen - orgRecSize; // subtract previous fields' size
                        dtGroup->m_Data.m_nFieldNum = 2; // the _date and _time fields
                        dtGroup->m_Data.m_nSize = (int)((long)pClaFile->t_desc + p - (long)dtGroup); // group field + nested fields

                        // The parent's length is put back, so the date and time parts overlay the
                        // string and add no length, while dtGroup keeps their combined size.
                        pDesc->m_Data.m_nRecLen = orgRecSize;
                        // The +3 covers the group, date and time; with the loop's +1 for the
                        // string, that makes four entries, which matches the shift of three per
                        // DATE_TIME in FixupKeyComponent.
                        pDesc->m_Data.m_nFieldNum += 3;
                        
                    }
                    else // A normal non-group field
                    {
                        AddFieldDesc(pClaFile, pField, ref p, pDesc, null, ref iHold, ref iGroupPos);
                    }
                }
                pDesc->m_Data.m_nFieldNum++;  // this was an iterator, everyone should have this incremented... 
                // Type was set back to DATE_TIME above, but nStructSize is read unchanged to step
                // on.
                pField = (RtlField*)(pField->nStructSize + (long)pField);
            }
        }

        /// <summary>
        /// Writes n at offset p in t_desc as 1 to 4 bytes and returns the offset after them. Bit
        /// 0x80 of the first byte is the sign, bits 0x60 give the byte count minus one, and the
        /// remaining bits hold the magnitude, high byte first. For example, 300 is written as 0x21
        /// 0x2C, and -5 as 0x85.
        /// </summary>
        private unsafe int AddNumber(ClaFile* pClaFile, int n, int p)
        {
            byte neg = 0;

            if (n < 0)
            {
                neg = 0x80;
                n = -n;
            }

            if (n < 0x20)
            {
                pClaFile->t_desc[p++] = (sbyte)(neg | n);
            }
            else if (n < 0x2000)  //2^13
            {
                pClaFile->t_desc[p++] = (sbyte)(neg | 0x20 | (n >> 8));
                pClaFile->t_desc[p++] = (sbyte)n;
            }
            else if (n < 0x200000) //2^21
            {
                pClaFile->t_desc[p++] = (sbyte)(neg | 0x40 | (n >> 16));
                pClaFile->t_desc[p++] = (sbyte)(n >> 8);
                pClaFile->t_desc[p++] = (sbyte)n;
            }
            else
            {
                pClaFile->t_desc[p++] = (sbyte)(neg | 0x60 | (n >> 24));
                pClaFile->t_desc[p++] = (sbyte)(n >> 16);
                pClaFile->t_desc[p++] = (sbyte)(n >> 8);
                pClaFile->t_desc[p++] = (sbyte)n;
            }

            return p;
        }

        /// <summary>
        /// Copies each char's low 8 bits and then a terminating zero, so the target needs s.Length
        /// + 1 bytes; a char above 255 loses its high bits.
        /// </summary>
        public unsafe void StrCopy(sbyte *p, string s)
        {
            int i = 0;
            int n = s.Length;

            while (i < n)
            {
                *p = (sbyte)s[i];
                ++i;
                ++p;
            }
            *p++ = 0;
        }

        // Static method for ensuring clarion record labels are valid
        private static string ToValidClarionLabel(string name, string type)
        {
            if (String.IsNullOrEmpty(name))
            {
                // With no name, the label is the type plus a GUID in "N" form: 32 hex digits
                // without hyphens.
                return type + System.Guid.NewGuid().ToString("N");
            }
            // Remove any foldering from the name
            int pathIndex = name.LastIndexOf('\\');
            if (pathIndex != -1)
            {
                name = name.Substring(pathIndex + 1, name.Length - pathIndex - 1);
            }
            int extIndex = name.LastIndexOf('.');
            if (extIndex != -1)
            {
                name = name.Substring(0, extIndex);
            }
            var sb = new System.Text.StringBuilder();
            // The "File" prefix is used whatever the type; for example, "C:\data\9 orders.tps"
            // becomes "9 orders" and then "File9_orders".
            if (!Char.IsLetter(name, 0))
            {
                sb.Append("File");
            }
            foreach (var c in name)
            {
                if (Char.IsLetterOrDigit(c) || c == ':')
                    sb.Append(c);
                else
                    sb.Append('_');
            }

            return sb.ToString();
        }

        private void KeyToXML(System.Xml.XmlWriter writer, int keyNo)
        {
            
            // keyNo is zero-based, while key numbers start at 1.
            CKey key = GetKey(keyNo + 1);

            writer.WriteStartElement("Key");

            // by default, clarion label is name property
            string name = (string)key.GetProp(PROP.Name);
            string label = (string)key.GetProp(PROP.Label);

            if (String.IsNullOrEmpty(label))
            {
                label = ToValidClarionLabel(name, "Key");
            }

            writer.WriteAttributeString("label", label);
            writer.WriteAttributeString("version", "1");
            writer.WriteAttributeString("compatible", "1");
            writer.WriteAttributeString("type", key.GetProp(PROP.Type).ToString());

            // A primary key is written as primary only; the duplicates attribute is checked only
            // when the primary flag is empty.
            if (!String.IsNullOrEmpty((string)key.GetProp(PROP.Primary)))
            {
                writer.WriteAttributeString("primary", "true");
            }
            else if (!String.IsNullOrEmpty((string)key.GetProp(PROP.Dup)))
            {
                writer.WriteAttributeString("duplicates", "true");
            }

            if (!String.IsNullOrEmpty((string)key.GetProp(PROP.NoCase)))
            {
                writer.WriteAttributeString("nocase", "true");
            }

            if (!String.IsNullOrEmpty((string)key.GetProp(PROP.Opt)))
            {
                writer.WriteAttributeString("opt", "true");
            }

            if (!String.IsNullOrEmpty(name))
            {
                writer.WriteAttributeString("name", name);
            }

            int numComponents;
            // When Components does not parse as an integer, no Field elements are written.
            if (int.TryParse((string)key.GetProp(PROP.Components), out numComponents))
            {
                for (int j = 0; j < numComponents; j++)
                {
                    writer.WriteStartElement("Field");

                    // Each component's field number comes from the key, and its label is read back
                    // from the file's own field properties.
                    writer.WriteAttributeString("label", (string)GetProperty(PROP.Label, int.Parse((string)key.GetProp(PROP.Field, j + 1))));
                    if (!String.IsNullOrEmpty((string)key.GetProp(PROP.Ascending, j + 1)))
                    {
                        writer.WriteAttributeString("ascending", "true");
                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        private void MemoToXML(System.Xml.XmlWriter writer, int memoNumber)
        {
            // memoNumber is 1-based and negated for the file properties, matching the negative
            // memo indexes of GetProperty.
            string type = (string)GetProperty(PROP.Type, -memoNumber);
            string name = (string)GetProperty(PROP.Name, -memoNumber);
            string label = (string)GetProperty(PROP.Label, -memoNumber);

            if (String.IsNullOrEmpty(label))
            {
                label = ToValidClarionLabel(name, "Memo");
            }

            writer.WriteStartElement("Memo");
            writer.WriteAttributeString("label", label);
            writer.WriteAttributeString("version", "1");
            writer.WriteAttributeString("compatible", "1");

            // Any type other than exactly "MEMO" is written as a blob.
            if (type == "MEMO")
            {
                writer.WriteAttributeString("size", (string)GetProperty(PROP.Size, -memoNumber));
            }
            else  // BLOB
            {
                writer.WriteAttributeString("blob", "true");
            }

            if (!String.IsNullOrEmpty((string)GetProperty(PROP.Binary, -memoNumber)))
            {
                writer.WriteAttributeString("binary", "true");
            }

            writer.WriteEndElement();
        }

        private int FieldToXML(System.Xml.XmlWriter writer, int fieldNo)
        {
            // Type of field
            string type = (string)GetProperty(PROP.Type, fieldNo);
            // Handle Clarion 'name'
            string name = (string)GetProperty(PROP.Name, fieldNo);
            // Clarion field label
            string label = (string)GetProperty(PROP.Label, fieldNo);
            if (String.IsNullOrEmpty(label))
            {
                label = ToValidClarionLabel(name, "Field");
            }
            writer.WriteStartElement("Field");
            writer.WriteAttributeString("label", label);
            writer.WriteAttributeString("version", "1");
            writer.WriteAttributeString("compatible", "1");
            writer.WriteAttributeString("type", type);
            string picture;

            switch (type.ToUpperInvariant())
            {
                case "STRING":
                case "CSTRING":
                case "PSTRING":
                case "DECIMAL":
                case "PDECIMAL":
                    // Size is written only for the string and decimal types; other types get no
                    // size, places or picture.
                    writer.WriteAttributeString("size", (string)GetProperty(PROP.Size, fieldNo));
                    // Of the types listed, only DECIMAL and PDECIMAL end in L, so STRING, CSTRING
                    // and PSTRING take the picture branch only when they start with S.
                    if (type.ToUpperInvariant().EndsWith("L"))
                    {
                        writer.WriteAttributeString("places", (string)GetProperty(PROP.Places, fieldNo));
                    }
                    else
                        if (type[0] == 'S' || type[0] == 's')
                        {
                            picture = (string)GetProperty(PROP.Picture, fieldNo);
                            if (!String.IsNullOrEmpty(picture))
                            {
                                writer.WriteAttributeString("picture", picture);
                            }
                        }
                    break;

                default:
                    break;
            }

            int overlay;
            // A failed parse leaves overlay at 0, so no over attribute is written. Otherwise the
            // overlaid field's number is turned into its label.
            int.TryParse((string)GetProperty(PROP.Over, fieldNo), out overlay);
            if (overlay != 0)
            {
                writer.WriteAttributeString("over", (string)GetProperty(PROP.Label, overlay));
            }
            if (!String.IsNullOrEmpty(name))
            {
                writer.WriteAttributeString("name", name);
            }

            int dim;
            int.TryParse((string)GetProperty(PROP.Dim, fieldNo), out dim);
            // Only one dimension is written, as dim1, and only when it is positive.
            if (dim > 0)
            {
                writer.WriteAttributeString("dim1", dim.ToString());
            }

            int numFields = 0;
            if (type.ToUpperInvariant() == "GROUP")
            {
                // A group's members are written inside its element before the element is closed.
                numFields = int.Parse((string)GetProperty(PROP.Fields, fieldNo));
                GroupToXML(writer, fieldNo, numFields);
            }

            writer.WriteEndElement();
            return numFields;
        }

        private void GroupToXML(System.Xml.XmlWriter writer, int start, int fields)
        {
            // fieldNo jumps past each group's members, which the group has already written. For
            // example, with start 0 and fields 5, where field 2 is a group of 2, the loop visits
            // 1, 2 and 5.
            for (int fieldNo = start + 1; fieldNo <= (start + fields); fieldNo++)
            {
                fieldNo += FieldToXML(writer, fieldNo);
            }
        }

        public string ToXML()
        {
            var sb = new System.Text.StringBuilder();
            var settings = new System.Xml.XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "  ";
            settings.OmitXmlDeclaration = true;
            // The writer targets the StringBuilder with two-space indenting and no XML
            // declaration.
            var writer = System.Xml.XmlWriter.Create(sb, settings);

            writer.WriteStartElement("File");

            // Tag Definition
            // Label is handled differently.  In the runtime system, every file opened 
            // must have a label (or name), and it gets converted to uppercase for consistency.
            // In XML, label is a required attribute of every element.
            // Get name from CFile
            string name = (string)GetProperty(PROP.Name, 0);

            // The name is turned into a valid label; a missing name gives "File" plus a GUID.
            writer.WriteAttributeString("label", ToValidClarionLabel(name, "File"));
            writer.WriteAttributeString("version", "1");
            writer.WriteAttributeString("compatible", "1");
            writer.WriteAttributeString("driver", (string)GetProperty(PROP.Driver, 0));
            string driverString = (string)GetProperty(PROP.DriverString, 0);
            if (!String.IsNullOrEmpty(driverString))
            {
                writer.WriteAttributeString("driverString", driverString);
            }

            // Write file flags
            if (!String.IsNullOrEmpty((string)GetProperty(PROP.Reclaim, 0)))
            {
                writer.WriteAttributeString("reclaim", "true");
            }
            if (!String.IsNullOrEmpty((string)GetProperty(PROP.OEM, 0)))
            {
                writer.WriteAttributeString("oem", "true");
            }
            string owner = (string)GetProperty(PROP.Owner, 0);
            if (!String.IsNullOrEmpty(owner))
            {
                writer.WriteAttributeString("owner", owner);
            }
            if (!String.IsNullOrEmpty((string)GetProperty(PROP.Encrypt, 0)))
            {
                writer.WriteAttributeString("encrypt", "true");
            }
            if (!String.IsNullOrEmpty(name))
            {
                writer.WriteAttributeString("name", name);
            }
            string prefix = (string)GetProperty(PROP.Pre, 0);
            if (!String.IsNullOrEmpty(prefix))
            {
                writer.WriteAttributeString("prefix", prefix);
            }
            if (!String.IsNullOrEmpty((string)GetProperty(PROP.Create, 0)))
            {
                writer.WriteAttributeString("create", "true");
            }
            if (!String.IsNullOrEmpty((string)GetProperty(PROP.Thread, 0)))
            {
                writer.WriteAttributeString("thread", "true");
            }

            // Write Keys
            int numKeys;
            // When Keys does not parse as an integer, no key elements are written.
            if (int.TryParse((string)GetProperty(PROP.Keys, 0), out numKeys))
            {
                for (int i = 0; i < numKeys; i++)
                {
                    KeyToXML(writer, i);
                }
            }

            // Write Memos
            int memos = 0;
            int.TryParse((string)GetProperty(PROP.Memos, 0), out memos);
            int blobs = 0;
            int.TryParse((string)GetProperty(PROP.Blobs, 0), out blobs);
            // Memos and blobs share a single numbering, 1 to memos + blobs.
            for (int i = 0; i < memos + blobs; i++)
            {
                MemoToXML(writer, i + 1);
            }

            // Write Columns/Fields
            // Start off with a FileGroup, and process the rest of the fields

            int fields = 0;
            int.TryParse((string)GetProperty(PROP.Fields, 0), out fields);

            // Root fields start after field 0, the same numbering that FieldToXML uses for groups.
            GroupToXML(writer, 0, fields);

            writer.WriteEndElement();
            // Closing flushes the writer, so the builder holds the complete text before it is
            // read.
            writer.Close();
            
            return sb.ToString();
        }
    }
}
