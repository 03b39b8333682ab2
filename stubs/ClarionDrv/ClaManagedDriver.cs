// Stands in for the native driver library (ClarionDrv.dll) that is not in the tree: a managed
// file driver compiled into DorbeVo.Clarion.FileIO. CDriver.GetDriver hands it out when the native
// library is missing. Each FILE is kept on disk in the plain format ManagedTable describes; keys are
// ordered from the record layout, and errors are the runtime's error codes (ErrData). A name
// "file\!table" is the table "table" inside the disk file "file", which holds many tables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Clarion.RTL;

namespace Clarion.Driver
{
    public partial class ClaManagedDriver : CDriver
    {
        static readonly ClaManagedDriver m_oInstance = new ClaManagedDriver();

        public static ClaManagedDriver Instance
        {
            get { return m_oInstance; }
        }

        // access mode bits of OPEN and SHARE
        const uint ACCESS_MASK = 0x0F, WRITE_ONLY = 0x01, READ_WRITE = 0x02;
        const uint DENY_MASK = 0xF0, DENY_ALL = 0x10, DENY_WRITE = 0x20, DENY_READ = 0x30;

        readonly ConditionalWeakTable<CFile, FileState> m_htStates = new ConditionalWeakTable<CFile, FileState>();
        readonly object m_oLock = new object();
        List<ManagedTable> m_arrLogout;     // tables in the running transaction

        /// <summary>What the driver keeps for one FILE object.</summary>
        public class FileState
        {
            public CFile File;
            public ManagedLayout Layout;
            public ManagedTable Table;      // null while closed
            public uint Mode;
            public string NameProp;
            public string OwnerProp;
            public string DriverStringProp;
            public int CurPtr;              // record last read or written
            public byte[][] Blobs;          // BLOB contents of the current record
            public bool HoldNext;

            // the sequence SET starts: SeqKey null is record order
            public bool SeqSet;
            public ManagedKey SeqKey;
            public bool SeqBegin;
            public object[] SeqImg;
            public int NextBound;
            public int PrevBound;

            public Dictionary<int, object[]> States = new Dictionary<int, object[]>();
            public int NextState = 1;

            // key orders made for the table version they were made from
            public ManagedTable OrdersTable;
            public Dictionary<object, KeyValuePair<int, List<int>>> Orders = new Dictionary<object, KeyValuePair<int, List<int>>>();
        }

        #region helpers
        unsafe FileState State(CFile o)
        {
            lock (m_oLock)
            {
                FileState st;
                if (!m_htStates.TryGetValue(o, out st))
                {
                    st = new FileState();
                    st.File = o;
                    st.Layout = new ManagedLayout(o.GetClaFile());
                    st.Blobs = new byte[o.GetClaFile()->num_memos][];
                    m_htStates.Add(o, st);
                }
                return st;
            }
        }

        static void Ok()
        {
            ErrData.ClearError();
        }

        static void Err(int nCode, FileState st)
        {
            ErrData.SetFileError(nCode, st == null ? string.Empty : ShownName(st));
        }

        static unsafe string ShownName(FileState st)
        {
            ClaString sName = st.File.FileName;
            if (sName != null && sName.ToString().Trim().Length > 0)
                return sName.ToString().Trim();
            if (st.NameProp != null && st.NameProp.Trim().Length > 0)
                return st.NameProp.Trim();
            ClaFile* cf = st.File.GetClaFile();
            if (cf->phyname != null)
                return new string(cf->phyname).Trim();
            return string.Empty;
        }

        /// <summary>The full path of the file: its name, with ".dat" when it has no extension.</summary>
        static string PathOf(FileState st)
        {
            return PathOf(ShownName(st));
        }

        /// <summary>The table a name "file\!table" names inside its file; null for a file of one table.</summary>
        static string TableOf(FileState st)
        {
            string sName = ShownName(st);
            int i = sName.IndexOf("\\!");
            return i < 0 ? null : sName.Substring(i + 2);
        }

        static string PathOf(string sName)
        {
            int i = sName.IndexOf("\\!");
            if (i >= 0)
                sName = sName.Substring(0, i);
            if (Path.DirectorySeparatorChar != '\\')
                sName = sName.Replace('\\', Path.DirectorySeparatorChar);
            if (!Path.HasExtension(sName))
                sName += ".dat";
            return Path.GetFullPath(sName);
        }

        static unsafe byte[] ReadBuffer(CFile o)
        {
            ClaFile* cf = o.GetClaFile();
            byte[] b = new byte[cf->rec_len];
            if (b.Length > 0)
                Marshal.Copy((IntPtr)cf->rec_buf, b, 0, b.Length);
            return b;
        }

        static unsafe void WriteBuffer(CFile o, byte[] rec)
        {
            ClaFile* cf = o.GetClaFile();
            int n = Math.Min(rec.Length, cf->rec_len);
            if (n > 0)
                Marshal.Copy(rec, 0, (IntPtr)cf->rec_buf, n);
        }

        static unsafe bool IsBlobMemo(ClaMemo* m)
        {
            return (m->memo_attr & CFile.CLA_BLOB_ATTR) != 0;
        }

        /// <summary>The memo and blob contents of the record being written.</summary>
        static unsafe byte[][] GatherMemos(FileState st)
        {
            ClaFile* cf = st.File.GetClaFile();
            byte[][] memos = new byte[cf->num_memos][];
            for (int i = 0; i < cf->num_memos; i++)
            {
                ClaMemo* m = cf->m_desc[i];
                if (IsBlobMemo(m))
                {
                    memos[i] = st.Blobs[i] == null ? new byte[0] : (byte[])st.Blobs[i].Clone();
                }
                else
                {
                    memos[i] = new byte[m->memo_size];
                    if (m->memo_size > 0)
                        Marshal.Copy((IntPtr)m->memo_data, memos[i], 0, m->memo_size);
                }
            }
            return memos;
        }

        static unsafe void ScatterMemos(FileState st, byte[][] memos)
        {
            ClaFile* cf = st.File.GetClaFile();
            for (int i = 0; i < cf->num_memos; i++)
            {
                ClaMemo* m = cf->m_desc[i];
                byte[] data = memos == null || i >= memos.Length || memos[i] == null ? new byte[0] : memos[i];
                if (IsBlobMemo(m))
                {
                    st.Blobs[i] = (byte[])data.Clone();
                }
                else if (m->memo_size > 0)
                {
                    byte[] b = new byte[m->memo_size];
                    for (int j = 0; j < b.Length; j++)
                        b[j] = j < data.Length ? data[j] : (byte)' ';
                    Marshal.Copy(b, 0, (IntPtr)m->memo_data, b.Length);
                }
            }
        }

        /// <summary>Puts record nPtr into the FILE's buffer and record fields.</summary>
        static void Load(FileState st, int nPtr)
        {
            WriteBuffer(st.File, st.Table.Recs[nPtr - 1]);
            ScatterMemos(st, st.Table.Memos[nPtr - 1]);
            st.File.RetrieveRec();
            st.CurPtr = nPtr;
        }

        bool CheckOpen(FileState st)
        {
            if (st.Table == null)
            {
                Err(ErrData.notOpen, st);
                return false;
            }
            return true;
        }

        bool CheckWrite(FileState st)
        {
            if (!CheckOpen(st))
                return false;
            if ((st.Mode & ACCESS_MASK) != WRITE_ONLY && (st.Mode & ACCESS_MASK) != READ_WRITE)
            {
                Err(ErrData.accessDenied, st);
                return false;
            }
            if (st.Table.LockedBy != null && st.Table.LockedBy != st)
            {
                Err(ErrData.isLocked, st);
                return false;
            }
            return true;
        }

        /// <summary>Record numbers of the key in key order, OPT-blank records left out.</summary>
        List<int> Order(FileState st, ManagedKey key)
        {
            object oCacheKey = (object)key ?? st;
            KeyValuePair<int, List<int>> cached;
            if (st.OrdersTable != st.Table)
            {
                st.Orders.Clear();
                st.OrdersTable = st.Table;
            }
            else if (st.Orders.TryGetValue(oCacheKey, out cached) && cached.Key == st.Table.Version)
            {
                return cached.Value;
            }

            List<int> l = new List<int>();
            List<object[]> imgs = new List<object[]>();
            ManagedTable t = st.Table;
            for (int i = 0; i < t.Recs.Count; i++)
            {
                if (t.Recs[i] == null)
                    continue;
                if (key != null)
                {
                    object[] img = st.Layout.KeyImage(key, t.Recs[i]);
                    if (!st.Layout.InKey(key, img))
                        continue;
                    imgs.Add(img);
                }
                l.Add(i + 1);
            }
            if (key != null)
            {
                int[] idx = new int[l.Count];
                for (int i = 0; i < idx.Length; i++)
                    idx[i] = i;
                Array.Sort(idx, (a, b) =>
                {
                    int c = st.Layout.CompareImages(key, imgs[a], imgs[b]);
                    return c != 0 ? c : l[a].CompareTo(l[b]);
                });
                List<int> sorted = new List<int>(l.Count);
                foreach (int i in idx)
                    sorted.Add(l[i]);
                l = sorted;
            }
            st.Orders[oCacheKey] = new KeyValuePair<int, List<int>>(st.Table.Version, l);
            return l;
        }

        /// <summary>The record that would make a key without DUP hold a value twice, or 0.</summary>
        int DuplicateOf(FileState st, ManagedKey key, byte[] rec, int nSelf)
        {
            if (key.Dup)
                return 0;
            object[] img = st.Layout.KeyImage(key, rec);
            if (!st.Layout.InKey(key, img))
                return 0;
            ManagedTable t = st.Table;
            for (int i = 0; i < t.Recs.Count; i++)
            {
                if (t.Recs[i] == null || i + 1 == nSelf)
                    continue;
                if (st.Layout.CompareImages(key, img, st.Layout.KeyImage(key, t.Recs[i])) == 0)
                    return i + 1;
            }
            return 0;
        }

        bool CheckDuplicates(FileState st, byte[] rec, int nSelf)
        {
            foreach (ManagedKey key in st.Layout.Keys)
            {
                if (DuplicateOf(st, key, rec, nSelf) != 0)
                {
                    Err(ErrData.duplicateKey, st);
                    return false;
                }
            }
            return true;
        }

        bool TakeHold(FileState st, int nPtr)
        {
            if (!st.HoldNext)
                return true;
            FileState holder;
            if (st.Table.Held.TryGetValue(nPtr, out holder) && holder != st)
            {
                Err(ErrData.isHeld, st);
                return false;
            }
            st.Table.Held[nPtr] = st;
            st.HoldNext = false;
            return true;
        }

        void ReleaseHolds(FileState st)
        {
            if (st.Table == null)
                return;
            List<int> mine = new List<int>();
            foreach (KeyValuePair<int, FileState> kv in st.Table.Held)
                if (kv.Value == st)
                    mine.Add(kv.Key);
            foreach (int n in mine)
                st.Table.Held.Remove(n);
        }

        static byte[] PtrBytes(int nPtr)
        {
            return new byte[] { (byte)(nPtr >> 24), (byte)(nPtr >> 16), (byte)(nPtr >> 8), (byte)nPtr };
        }

        static int PtrFromBytes(byte[] b, int o)
        {
            return (b[o] << 24) | (b[o + 1] << 16) | (b[o + 2] << 8) | b[o + 3];
        }

        static ManagedKey KeyOf(FileState st, CKey pKey)
        {
            return pKey == null ? null : st.Layout.KeyOf(pKey.GetId());
        }
        #endregion

        #region open, create, close
        public override void Open(CFile o, uint nMode)
        {
            FileState st = State(o);
            if (st.Table != null)
            {
                Err(ErrData.isOpen, st);
                return;
            }
            string sPath = PathOf(st);
            string sTable = TableOf(st);
            if (!File.Exists(sPath))
            {
                Err(ErrData.fileNotFound, st);
                return;
            }
            if (!ManagedTable.IsTableFile(sPath, sTable))
            {
                Err(ErrData.badFile, st);
                return;
            }
            if (sTable != null && !ManagedTable.HasTable(sPath, sTable))
            {
                Err(ErrData.fileNotFound, st);
                return;
            }
            ManagedTable t = ManagedTable.Get(sPath, sTable);
            lock (t)
            {
                foreach (FileState other in t.Openers)
                {
                    if (Conflicts(other.Mode, nMode) || Conflicts(nMode, other.Mode))
                    {
                        Err(ErrData.accessDenied, st);
                        return;
                    }
                }
                t.Load();
                if (t.RecLen != st.Layout.RecLen || t.NumMemos != st.Blobs.Length)
                {
                    Err(ErrData.invalidFile, st);
                    return;
                }
                t.Openers.Add(st);
            }
            st.Table = t;
            st.Mode = nMode;
            st.CurPtr = 0;
            st.SeqSet = false;
            Ok();
        }

        // true when an opener with mode a keeps out an opener asking for mode b
        static bool Conflicts(uint a, uint b)
        {
            uint deny = a & DENY_MASK;
            uint want = b & ACCESS_MASK;
            if (deny == DENY_ALL)
                return true;
            if (deny == DENY_WRITE && (want == WRITE_ONLY || want == READ_WRITE))
                return true;
            if (deny == DENY_READ && want != WRITE_ONLY)
                return true;
            return false;
        }

        public override void Share(CFile o, uint nMode)
        {
            Open(o, nMode);
        }

        public override void Create(CFile o)
        {
            FileState st = State(o);
            string sPath = PathOf(st);
            string sTable = TableOf(st);
            ManagedTable t = ManagedTable.Get(sPath, sTable);
            if (t.Openers.Count > 0)
            {
                Err(t.Openers.Contains(st) ? ErrData.isOpen : ErrData.accessDenied, st);
                return;
            }
            try
            {
                string sDir = Path.GetDirectoryName(sPath);
                if (!Directory.Exists(sDir))
                {
                    Err(ErrData.pathNotFound, st);
                    return;
                }
                ManagedTable.CreateEmpty(sPath, sTable, st.Layout.RecLen, st.Blobs.Length);
                Ok();
            }
            catch (UnauthorizedAccessException)
            {
                Err(ErrData.accessDenied, st);
            }
            catch (IOException)
            {
                Err(ErrData.noCreate, st);
            }
        }

        public override void Close(CFile o)
        {
            FileState st = State(o);
            if (st.Table != null)
            {
                lock (st.Table)
                {
                    ReleaseHolds(st);
                    if (st.Table.LockedBy == st)
                        st.Table.LockedBy = null;
                    st.Table.Openers.Remove(st);
                }
            }
            st.Table = null;
            st.CurPtr = 0;
            st.SeqSet = false;
            Ok();
        }

        public override void Remove(CFile o)
        {
            FileState st = State(o);
            string sPath = PathOf(st);
            string sTable = TableOf(st);
            if (sTable == null ? ManagedTable.InUse(sPath) : ManagedTable.Get(sPath, sTable).Openers.Count > 0)
            {
                Err(ErrData.accessDenied, st);
                return;
            }
            if (!File.Exists(sPath) || sTable != null && !ManagedTable.HasTable(sPath, sTable))
            {
                Err(ErrData.fileNotFound, st);
                return;
            }
            if (sTable == null)
                File.Delete(sPath);
            else
                ManagedTable.RemoveTable(sPath, sTable);
            Ok();
        }

        public override void Copy(CFile o, string sNewFile)
        {
            FileState st = State(o);
            string sPath = PathOf(st);
            if (!File.Exists(sPath))
            {
                Err(ErrData.fileNotFound, st);
                return;
            }
            File.Copy(sPath, PathOf(sNewFile), true);
            Ok();
        }

        public override void Rename(CFile o, string sNewFile)
        {
            FileState st = State(o);
            string sPath = PathOf(st);
            if (ManagedTable.Get(sPath).Openers.Count > 0)
            {
                Err(ErrData.accessDenied, st);
                return;
            }
            if (!File.Exists(sPath))
            {
                Err(ErrData.fileNotFound, st);
                return;
            }
            string sNew = PathOf(sNewFile);
            if (File.Exists(sNew))
                File.Delete(sNew);
            File.Move(sPath, sNew);
            Ok();
        }

        public override void Destroy(CFile o)
        {
            Close(o);
        }

        /// <summary>
        /// FLUSH only clears the error here, as STREAM and BUFFER below do. In the Clarion runtime
        /// these calls control how writes and reads are buffered. Here, record writes behave the
        /// same whether or not they were called.
        /// </summary>
        public override void Flush(CFile o) { Ok(); }
        public override void Stream(CFile o) { Ok(); }
        /// <summary>
        /// The buffer size, read-behind, read-ahead and timeout arguments are all ignored.
        /// </summary>
        public override void Buffer(CFile o, int aBufSize, int nBehind, int nAhead, int nTimeout) { Ok(); }
        /// <summary>
        /// WATCH only clears the error here. In the Clarion runtime, a PUT after a watched read
        /// posts the record-changed error when another station changed the record in the meantime.
        /// This driver never checks for that, so such a PUT overwrites the other change without an
        /// error.
        /// </summary>
        public override void Watch(CFile o) { Ok(); }
        /// <summary>
        /// NOMEMO is ignored. In the Clarion runtime it makes the next read skip the MEMO and BLOB
        /// fields, but Load here always fills them from the stored record.
        /// </summary>
        public override void NoMemo(CFile o) { Ok(); }

        /// <summary>
        /// BUILD only checks that the file is open, posting notOpen otherwise. It rebuilds nothing
        /// because Order works out key orders from the records when they are needed, whereas the
        /// Clarion runtime rebuilds the stored keys.
        /// </summary>
        public override void Build(CFile o) { if (CheckOpen(State(o))) Ok(); }
        /// <summary>
        /// BUILD(key) likewise rebuilds nothing and does not look at the key.
        /// </summary>
        public override void Build(CFile o, CKey pKey) { if (CheckOpen(State(o))) Ok(); }

        public override void Pack(CFile o)
        {
            FileState st = State(o);
            if (!CheckWrite(st))
                return;
            st.Table.Pack();
            st.CurPtr = 0;
            Ok();
        }

        public override void Empty(CFile o)
        {
            FileState st = State(o);
            if (!CheckWrite(st))
                return;
            uint deny = st.Mode & DENY_MASK;
            if (deny != DENY_ALL && deny != DENY_WRITE)
            {
                Err(ErrData.needExclusiveAccess, st);
                return;
            }
            st.Table.Empty();
            st.CurPtr = 0;
            Ok();
        }
        #endregion

        #region record buffer
        public override void Clear(CFile o)
        {
            FileState st = State(o);
            WriteBuffer(o, st.Layout.BlankRecord());
            for (int i = 0; i < st.Blobs.Length; i++)
                st.Blobs[i] = null;
            ScatterMemos(st, null);
            o.RetrieveRec();
        }

        public override void ClearRec(CFile o)
        {
            FileState st = State(o);
            for (int i = 0; i < st.Blobs.Length; i++)
                st.Blobs[i] = null;
        }
        #endregion

        #region writing
        public override void Add(CFile o)
        {
            FileState st = State(o);
            o.StoreRec();
            if (!CheckWrite(st))
                return;
            byte[] rec = ReadBuffer(o);
            if (!CheckDuplicates(st, rec, 0))
                return;
            st.CurPtr = st.Table.Add(rec, GatherMemos(st));
            Ok();
        }

        /// <summary>
        /// The length is ignored and the whole record buffer is written. In the Clarion runtime the
        /// length limits how many bytes of the record are written. The length overloads of APPEND,
        /// PUT and GET below ignore their lengths in the same way.
        /// </summary>
        public override void Add(CFile o, int Length) { Add(o); }

        /// <summary>APPEND writes the record without looking at the keys.</summary>
        public override void Append(CFile o)
        {
            FileState st = State(o);
            o.StoreRec();
            if (!CheckWrite(st))
                return;
            st.CurPtr = st.Table.Add(ReadBuffer(o), GatherMemos(st));
            Ok();
        }

        public override void Append(CFile o, int Length) { Append(o); }

        public override void Put(CFile o)
        {
            FileState st = State(o);
            o.StoreRec();
            if (!CheckWrite(st))
                return;
            if (!st.Table.IsLive(st.CurPtr))
            {
                Err(ErrData.noRecord, st);
                return;
            }
            PutAt(st, st.CurPtr);
        }

        void PutAt(FileState st, int nPtr)
        {
            byte[] rec = ReadBuffer(st.File);
            if (!CheckDuplicates(st, rec, nPtr))
                return;
            st.Table.Put(nPtr, rec, GatherMemos(st));
            st.CurPtr = nPtr;
            Ok();
        }

        public override void Put(CFile o, int nPtr)
        {
            FileState st = State(o);
            o.StoreRec();
            if (!CheckWrite(st))
                return;
            if (!st.Table.IsLive(nPtr))
            {
                Err(ErrData.recordNotFound, st);
                return;
            }
            PutAt(st, nPtr);
        }

        public override void Put(CFile o, int nPtr, int nLen) { Put(o, nPtr); }

        public override void Delete(CFile o)
        {
            FileState st = State(o);
            if (!CheckWrite(st))
                return;
            if (!st.Table.IsLive(st.CurPtr))
            {
                Err(ErrData.noRecord, st);
                return;
            }
            st.Table.Delete(st.CurPtr);
            Ok();
        }

        public override int Duplicate(CFile o)
        {
            FileState st = State(o);
            o.StoreRec();
            if (!CheckOpen(st))
                return 0;
            byte[] rec = ReadBuffer(o);
            foreach (ManagedKey key in st.Layout.Keys)
                if (DuplicateOf(st, key, rec, st.CurPtr) != 0)
                {
                    Ok();
                    return 1;
                }
            Ok();
            return 0;
        }

        public override int Duplicate(CFile o, CKey pKey)
        {
            FileState st = State(o);
            o.StoreRec();
            if (!CheckOpen(st))
                return 0;
            ManagedKey key = KeyOf(st, pKey);
            Ok();
            return key != null && DuplicateOf(st, key, ReadBuffer(o), st.CurPtr) != 0 ? 1 : 0;
        }
        #endregion

        #region reading by key and position
        public override void Get(CFile o, CKey pKey)
        {
            FileState st = State(o);
            o.StoreRec();
            if (!CheckOpen(st))
                return;
            ManagedKey key = KeyOf(st, pKey);
            if (key == null)
            {
                Err(ErrData.invalidKey, st);
                return;
            }
            object[] img = st.Layout.KeyImage(key, ReadBuffer(o));
            foreach (int n in Order(st, key))
            {
                if (st.Layout.CompareImages(key, img, st.Layout.KeyImage(key, st.Table.Recs[n - 1])) == 0)
                {
                    if (!TakeHold(st, n))
                        return;
                    Load(st, n);
                    Ok();
                    return;
                }
            }
            Err(ErrData.recordNotFound, st);
        }

        public override void Get(CFile o, int nPtr)
        {
            FileState st = State(o);
            if (!CheckOpen(st))
                return;
            if (!st.Table.IsLive(nPtr))
            {
                Err(ErrData.recordNotFound, st);
                return;
            }
            if (!TakeHold(st, nPtr))
                return;
            Load(st, nPtr);
            Ok();
        }

        public override void Get(CFile o, int nPtr, int nLen) { Get(o, nPtr); }
        public override void Get(CFile o, CKey pKey, uint nPtr) { Get(o, (int)nPtr); }

        public override void Reget(CFile o, ClaString sPosition)
        {
            byte[] b = sPosition.GetBytes();
            if (b.Length < 4)
            {
                Err(ErrData.badParameter, State(o));
                return;
            }
            Get(o, PtrFromBytes(b, 0));
        }

        // a position is read from its start: stored in a longer string it ends in padding
        public override void Reget(CFile o, CKey pKey, ClaString sPosition)
        {
            FileState st = State(o);
            ManagedKey key = KeyOf(st, pKey);
            int n = key == null ? 0 : st.Layout.KeyBytes(key, new byte[st.Layout.RecLen]).Length;
            byte[] b = sPosition.GetBytes();
            if (b.Length < n + 4)
            {
                Err(ErrData.badParameter, st);
                return;
            }
            Get(o, PtrFromBytes(b, n));
        }

        public override int Pointer(CFile o)
        {
            FileState st = State(o);
            Ok();
            return st.CurPtr;
        }

        public override int Pointer(CFile o, CKey pKey)
        {
            return Pointer(o);
        }

        public override ClaString Position(CFile o)
        {
            FileState st = State(o);
            if (!CheckOpen(st))
                return new ClaString();
            Ok();
            return new ClaString(PtrBytes(st.CurPtr));
        }

        /// <summary>POSITION(key): the key fields' bytes, then the record number.</summary>
        public override ClaString Position(CFile o, CKey pKey)
        {
            FileState st = State(o);
            if (!CheckOpen(st))
                return new ClaString();
            ManagedKey key = KeyOf(st, pKey);
            byte[] rec = st.Table.IsLive(st.CurPtr) ? st.Table.Recs[st.CurPtr - 1] : ReadBuffer(o);
            byte[] kb = key == null ? new byte[0] : st.Layout.KeyBytes(key, rec);
            byte[] b = new byte[kb.Length + 4];
            Array.Copy(kb, b, kb.Length);
            Array.Copy(PtrBytes(st.CurPtr), 0, b, kb.Length, 4);
            Ok();
            return new ClaString(b);
        }

        public override int Records(CFile o)
        {
            FileState st = State(o);
            if (!CheckOpen(st))
                return 0;
            Ok();
            return st.Table.Count;
        }

        public override int Records(CFile o, CKey pKey)
        {
            FileState st = State(o);
            if (!CheckOpen(st))
                return 0;
            Ok();
            return Order(st, KeyOf(st, pKey)).Count;
        }

        public override int Bytes(CFile o)
        {
            FileState st = State(o);
            Ok();
            if (st.Table != null && st.CurPtr == 0 && File.Exists(st.Table.Path))
                return (int)new FileInfo(st.Table.Path).Length;
            return st.Layout.RecLen;
        }
        #endregion

        #region sequential reading
        public override void Set(CFile o)
        {
            FileState st = State(o);
            if (!CheckOpen(st))
                return;
            StartSequence(st, null, true, null, 0, 0);
            Ok();
        }

        public override void Set(CFile o, int nPtr)
        {
            FileState st = State(o);
            if (!CheckOpen(st))
                return;
            StartSequence(st, null, false, new object[0], nPtr, nPtr);
            Ok();
        }

        /// <summary>SET(file, key): record order from the record whose key matches the buffer.</summary>
        public override void Set(CFile o, CKey pKey)
        {
            FileState st = State(o);
            o.StoreRec();
            if (!CheckOpen(st))
                return;
            ManagedKey key = KeyOf(st, pKey);
            int nFrom = int.MaxValue;
            if (key != null)
            {
                object[] img = st.Layout.KeyImage(key, ReadBuffer(o));
                foreach (int n in Order(st, key))
                {
                    if (st.Layout.CompareImages(key, st.Layout.KeyImage(key, st.Table.Recs[n - 1]), img) >= 0)
                    {
                        nFrom = n;
                        break;
                    }
                }
            }
            StartSequence(st, null, false, new object[0], nFrom, nFrom);
            Ok();
        }

        /// <summary>SET(key): key order from the first (NEXT) or last (PREVIOUS) record.</summary>
        public override void SetKey(CFile o, CKey pKey)
        {
            FileState st = State(o);
            if (!CheckOpen(st))
                return;
            StartSequence(st, KeyOf(st, pKey), true, null, 0, 0);
            Ok();
        }

        /// <summary>SET(key, key): key order from the key value in the buffer.</summary>
        public override void Set(CFile o, CKey pKey, CKey pKey2)
        {
            FileState st = State(o);
            o.StoreRec();
            if (!CheckOpen(st))
                return;
            ManagedKey key = KeyOf(st, pKey);
            StartSequence(st, key, false, key == null ? new object[0] : st.Layout.KeyImage(key, ReadBuffer(o)), 0, int.MaxValue);
            Ok();
        }

        public override void Set(CFile o, CKey pKey, CKey pKey2, uint nPtr)
        {
            FileState st = State(o);
            o.StoreRec();
            if (!CheckOpen(st))
                return;
            ManagedKey key = KeyOf(st, pKey);
            StartSequence(st, key, false, key == null ? new object[0] : st.Layout.KeyImage(key, ReadBuffer(o)), (int)nPtr, (int)nPtr);
            Ok();
        }

        /// <summary>SET(key, pointer): key order from the record at that pointer.</summary>
        public override void Set(CFile o, CKey pKey, uint nPtr)
        {
            FileState st = State(o);
            if (!CheckOpen(st))
                return;
            ManagedKey key = KeyOf(st, pKey);
            if (!st.Table.IsLive((int)nPtr))
            {
                Err(ErrData.recordNotFound, st);
                return;
            }
            object[] img = key == null ? new object[0] : st.Layout.KeyImage(key, st.Table.Recs[(int)nPtr - 1]);
            StartSequence(st, key, false, img, (int)nPtr, (int)nPtr);
            Ok();
        }

        public override void Reset(CFile o, ClaString sPosition)
        {
            FileState st = State(o);
            if (!CheckOpen(st))
                return;
            byte[] b = sPosition.GetBytes();
            int nPtr = b.Length >= 4 ? PtrFromBytes(b, 0) : 0;
            StartSequence(st, st.SeqKey, false, new object[0], nPtr, nPtr);
            if (st.SeqKey != null)
                st.SeqImg = st.Table.IsLive(nPtr) ? st.Layout.KeyImage(st.SeqKey, st.Table.Recs[nPtr - 1]) : new object[0];
            Ok();
        }

        /// <summary>RESET(key, position): key order from the position POSITION(key) gave.</summary>
        public override void Reset(CFile o, CKey pKey, ClaString sPosition)
        {
            FileState st = State(o);
            if (!CheckOpen(st))
                return;
            ManagedKey key = KeyOf(st, pKey);
            byte[] b = sPosition.GetBytes();
            int n = key == null ? 0 : st.Layout.KeyBytes(key, new byte[st.Layout.RecLen]).Length;
            if (key == null || b.Length < n + 4)
            {
                Err(ErrData.badParameter, st);
                return;
            }
            int nPtr = PtrFromBytes(b, n);
            byte[] kb = new byte[n];
            Array.Copy(b, kb, kb.Length);
            object[] img = st.Layout.KeyImage(key, st.Layout.RecordFromKeyBytes(key, kb));
            StartSequence(st, key, false, img, nPtr, nPtr);
            Ok();
        }

        static void StartSequence(FileState st, ManagedKey key, bool bBegin, object[] img, int nNext, int nPrev)
        {
            st.SeqSet = true;
            st.SeqKey = key;
            st.SeqBegin = bBegin;
            st.SeqImg = img;
            st.NextBound = nNext;
            st.PrevBound = nPrev;
        }

        // compares record n with the sequence position; bNext tells which bound applies
        int CompareToPosition(FileState st, int n, bool bNext)
        {
            if (st.SeqKey != null && st.SeqImg != null && st.SeqImg.Length > 0)
            {
                int c = st.Layout.CompareImages(st.SeqKey, st.Layout.KeyImage(st.SeqKey, st.Table.Recs[n - 1]), st.SeqImg);
                if (c != 0)
                    return c;
            }
            return n.CompareTo(bNext ? st.NextBound : st.PrevBound);
        }

        /// <summary>The record NEXT or PREVIOUS would read, or 0.</summary>
        int Step(FileState st, bool bNext)
        {
            if (!st.SeqSet)
                StartSequence(st, null, true, null, 0, 0);
            List<int> order = Order(st, st.SeqKey);
            if (st.SeqBegin)
                return order.Count == 0 ? 0 : (bNext ? order[0] : order[order.Count - 1]);
            // the order is sorted, so the position splits it in two
            int lo = 0, hi = order.Count;
            while (lo < hi)
            {
                int mid = (lo + hi) / 2;
                if (bNext ? CompareToPosition(st, order[mid], true) >= 0 : CompareToPosition(st, order[mid], false) > 0)
                    hi = mid;
                else
                    lo = mid + 1;
            }
            if (bNext)
                return lo < order.Count ? order[lo] : 0;
            return lo > 0 ? order[lo - 1] : 0;
        }

        void MoveTo(FileState st, int n)
        {
            st.SeqBegin = false;
            st.SeqImg = st.SeqKey == null ? new object[0] : st.Layout.KeyImage(st.SeqKey, st.Table.Recs[n - 1]);
            st.NextBound = n + 1;
            st.PrevBound = n - 1;
        }

        void Read(CFile o, bool bNext)
        {
            FileState st = State(o);
            if (!CheckOpen(st))
                return;
            int n = Step(st, bNext);
            if (n == 0)
            {
                Err(ErrData.noRecord, st);
                return;
            }
            if (!TakeHold(st, n))
                return;
            MoveTo(st, n);
            Load(st, n);
            Ok();
        }

        public override void Next(CFile o) { Read(o, true); }
        public override void Previous(CFile o) { Read(o, false); }

        public override void Skip(CFile o, int nCount)
        {
            FileState st = State(o);
            if (!CheckOpen(st))
                return;
            bool bNext = nCount >= 0;
            for (int i = Math.Abs(nCount); i > 0; i--)
            {
                int n = Step(st, bNext);
                if (n == 0)
                    break;
                MoveTo(st, n);
            }
            Ok();
        }

        public override int Eof(CFile o)
        {
            FileState st = State(o);
            if (!CheckOpen(st))
                return 1;
            Ok();
            return Step(st, true) == 0 ? 1 : 0;
        }

        public override int Bof(CFile o)
        {
            FileState st = State(o);
            if (!CheckOpen(st))
                return 1;
            Ok();
            return Step(st, false) == 0 ? 1 : 0;
        }
        #endregion

        #region BLOB and MEMO
        unsafe int BlobIndex(FileState st, int nBlob)
        {
            ClaFile* cf = st.File.GetClaFile();
            for (int i = 0; i < cf->num_memos; i++)
                if (cf->m_desc[i]->memo_num == nBlob)
                    return i;
            return -1;
        }

        public override int BlobSize(CFile o, int nBlob)
        {
            FileState st = State(o);
            int i = BlobIndex(st, nBlob);
            Ok();
            return i < 0 || st.Blobs[i] == null ? 0 : st.Blobs[i].Length;
        }

        /// <summary>Writes bytes iIndexBegin..iIndexEnd (inclusive) of the current record's blob.</summary>
        public override void BlobTake(CFile o, int nBlob, int iIndexBegin, int iIndexEnd, byte[] arrBytes)
        {
            FileState st = State(o);
            int i = BlobIndex(st, nBlob);
            if (i < 0)
            {
                Err(ErrData.badMemo, st);
                return;
            }
            byte[] cur = st.Blobs[i] ?? new byte[0];
            int nLen = Math.Min(iIndexEnd - iIndexBegin + 1, arrBytes.Length);
            if (nLen < 0)
                nLen = 0;
            int nEnd = iIndexBegin + nLen;
            byte[] b = new byte[Math.Max(cur.Length, nEnd)];
            Array.Copy(cur, b, cur.Length);
            Array.Copy(arrBytes, 0, b, iIndexBegin, nLen);
            st.Blobs[i] = b;
            Ok();
        }

        public override object BlobYield(CFile o, int nBlob, int iIndexBegin, int iIndexEnd, ref int nLen)
        {
            FileState st = State(o);
            int i = BlobIndex(st, nBlob);
            int iLen = iIndexEnd + 1 - iIndexBegin;
            byte[] arr = new byte[iLen > 0 ? iLen : 1];
            byte[] cur = i < 0 || st.Blobs[i] == null ? new byte[0] : st.Blobs[i];
            nLen = Math.Max(0, Math.Min(iLen, cur.Length - iIndexBegin));
            if (nLen > 0)
                Array.Copy(cur, iIndexBegin, arr, 0, nLen);
            Ok();
            return arr;
        }

        public override object BlobGetProperty(CFile o, int nBlob, PROP nProp, int nIndex)
        {
            if (nProp == PROP.Size)
                return BlobSize(o, nBlob).ToString();
            return string.Empty;
        }

        public override void BlobSetProperty(CFile o, int nBlob, PROP nProp, int nIndex, object obj)
        {
            FileState st = State(o);
            int i = BlobIndex(st, nBlob);
            if (nProp == PROP.Size && i >= 0)
            {
                int n;
                int.TryParse(obj.ToString(), out n);
                byte[] b = new byte[Math.Max(0, n)];
                if (st.Blobs[i] != null)
                    Array.Copy(st.Blobs[i], b, Math.Min(b.Length, st.Blobs[i].Length));
                st.Blobs[i] = b;
            }
            Ok();
        }
        #endregion

        #region locking
        public override void Hold(CFile o)
        {
            FileState st = State(o);
            if (!CheckOpen(st))
                return;
            ReleaseHolds(st);
            st.HoldNext = true;
            Ok();
        }

        /// <summary>
        /// The seconds are ignored. In the Clarion runtime, HOLD(file, seconds) keeps trying for
        /// that long before posting the held-record error. Here, a record held by another opener
        /// fails at once with isHeld at the next read.
        /// </summary>
        public override void Hold(CFile o, int nSeconds) { Hold(o); }

        public override void Release(CFile o)
        {
            FileState st = State(o);
            ReleaseHolds(st);
            st.HoldNext = false;
            Ok();
        }

        /// <summary>
        /// nSeconds is ignored. The Clarion runtime keeps trying for that many seconds before
        /// posting the already-locked error, but this returns isLocked at once when another opener
        /// has the lock.
        /// </summary>
        public override void Lock(CFile o, int nSeconds)
        {
            FileState st = State(o);
            if (!CheckOpen(st))
                return;
            lock (st.Table)
            {
                if (st.Table.LockedBy != null && st.Table.LockedBy != st)
                {
                    Err(ErrData.isLocked, st);
                    return;
                }
                st.Table.LockedBy = st;
            }
            Ok();
        }

        public override void Unlock(CFile o)
        {
            FileState st = State(o);
            if (st.Table != null && st.Table.LockedBy == st)
                st.Table.LockedBy = null;
            Ok();
        }
        #endregion

        #region transactions
        public override void Logout(int nTimeout)
        {
            List<CFile> files = new List<CFile>();
            lock (m_oLock)
            {
                foreach (ManagedTable t in OpenTables())
                    foreach (FileState st in t.Openers)
                        files.Add(st.File);
            }
            Logout(nTimeout, files.ToArray());
        }

        IEnumerable<ManagedTable> OpenTables()
        {
            List<ManagedTable> l = new List<ManagedTable>();
            foreach (ManagedTable t in ManagedTable.All())
                if (t.Openers.Count > 0)
                    l.Add(t);
            return l;
        }

        /// <summary>
        /// The timeout is ignored: the tables begin the transaction at once. In the Clarion
        /// runtime, LOGOUT waits up to that many seconds for the files to become available.
        /// </summary>
        public override void Logout(int nTimeout, params CFile[] Files)
        {
            lock (m_oLock)
            {
                if (m_arrLogout != null)
                {
                    ErrData.SetError(ErrData.logoutActive);
                    return;
                }
                List<ManagedTable> tables = new List<ManagedTable>();
                foreach (CFile f in Files)
                {
                    FileState st = State(f);
                    if (st.Table == null)
                    {
                        Err(ErrData.notOpen, st);
                        return;
                    }
                    if (!tables.Contains(st.Table))
                        tables.Add(st.Table);
                }
                foreach (ManagedTable t in tables)
                    t.BeginTransaction();
                m_arrLogout = tables;
            }
            Ok();
        }

        public override void Commit() { EndLogout(true); }
        public override void Rollback() { EndLogout(false); }

        void EndLogout(bool bCommit)
        {
            lock (m_oLock)
            {
                if (m_arrLogout == null)
                {
                    ErrData.SetError(ErrData.noLogout);
                    return;
                }
                foreach (ManagedTable t in m_arrLogout)
                {
                    if (bCommit)
                        t.Commit();
                    else
                        t.Rollback();
                }
                m_arrLogout = null;
            }
            Ok();
        }
        #endregion

        #region saved states
        public override int GetState(CFile o, bool bSaveBlob)
        {
            FileState st = State(o);
            o.StoreRec();
            object[] s = new object[] { ReadBuffer(o), bSaveBlob ? GatherMemos(st) : null, st.CurPtr,
                st.SeqSet, st.SeqKey, st.SeqBegin, st.SeqImg, st.NextBound, st.PrevBound };
            int n = st.NextState++;
            st.States[n] = s;
            Ok();
            return n;
        }

        public override void RestoreState(CFile o, int nSavedState, bool bRestore)
        {
            FileState st = State(o);
            object[] s;
            if (!st.States.TryGetValue(nSavedState, out s))
            {
                Err(ErrData.badParameter, st);
                return;
            }
            st.CurPtr = (int)s[2];
            st.SeqSet = (bool)s[3];
            st.SeqKey = (ManagedKey)s[4];
            st.SeqBegin = (bool)s[5];
            st.SeqImg = (object[])s[6];
            st.NextBound = (int)s[7];
            st.PrevBound = (int)s[8];
            if (bRestore)
            {
                WriteBuffer(o, (byte[])s[0]);
                if (s[1] != null)
                    ScatterMemos(st, (byte[][])s[1]);
                o.RetrieveRec();
            }
            Ok();
        }

        public override void FreeState(CFile o, int nSavedState)
        {
            State(o).States.Remove(nSavedState);
            Ok();
        }
        #endregion

        #region properties
        static string Flag(bool b) { return b ? "1" : string.Empty; }

        static string TypeName(eClaType t)
        {
            switch (t)
            {
                case eClaType.TYP_BYTE: return "BYTE";
                case eClaType.TYP_SHORT: return "SHORT";
                case eClaType.TYP_USHORT: return "USHORT";
                case eClaType.TYP_DATE: return "DATE";
                case eClaType.TYP_TIME: return "TIME";
                case eClaType.TYP_LONG: return "LONG";
                case eClaType.TYP_ULONG: return "ULONG";
                case eClaType.TYP_SREAL: return "SREAL";
                case eClaType.TYP_REAL: return "REAL";
                case eClaType.TYP_DECIMAL: return "DECIMAL";
                case eClaType.TYP_PDECIMAL: return "PDECIMAL";
                case eClaType.TYP_BFLOAT4: return "BFLOAT4";
                case eClaType.TYP_BFLOAT8: return "BFLOAT8";
                case eClaType.TYP_STRING: return "STRING";
                case eClaType.TYP_CSTRING: return "CSTRING";
                case eClaType.TYP_PSTRING: return "PSTRING";
                case eClaType.TYP_ASTRING: return "ASTRING";
                case eClaType.TYP_GROUP: return "GROUP";
                default: return string.Empty;
            }
        }

        public override unsafe object GetProperty(CFile o, PROP nProp, int nIndex)
        {
            FileState st = State(o);
            ClaFile* cf = o.GetClaFile();
            ManagedLayout l = st.Layout;
            ManagedField f = nIndex > 0 && nIndex < l.Fields.Count ? l.Fields[nIndex] : null;
            ClaMemo* m = null;
            for (int i = 0; nIndex < 0 && i < cf->num_memos; i++)
                if (cf->m_desc[i]->memo_num == -nIndex)
                    m = cf->m_desc[i];

            switch (nProp)
            {
                case PROP.Name:
                    if (f != null) return f.Name;
                    if (m != null) return m->memo_name == null ? string.Empty : new string(m->memo_name);
                    return ShownName(st);
                case PROP.Label:
                    if (f != null) return f.Label;
                    if (m != null) return m->memo_label == null ? string.Empty : new string(m->memo_label);
                    return string.Empty;
                case PROP.Type:
                    if (f != null) return TypeName(f.Type);
                    if (m != null) return IsBlobMemo(m) ? "BLOB" : "MEMO";
                    return string.Empty;
                case PROP.Size:
                    if (f != null) return f.Size.ToString();
                    if (m != null) return m->memo_size.ToString();
                    return l.RecLen.ToString();
                case PROP.Places:
                    return f != null ? f.Info.ToString() : string.Empty;
                case PROP.Dim:
                    return f != null && f.Elements > 1 ? f.Elements.ToString() : string.Empty;
                case PROP.Picture:
                    return f != null ? f.Picture : string.Empty;
                case PROP.Binary:
                    return m != null ? Flag((m->memo_attr & CFile.CLA_BINARY_ATTR) != 0) : string.Empty;
                case PROP.Fields:
                    if (f != null) return f.NFields.ToString();
                    return (l.Fields.Count - 1).ToString();
                case PROP.Keys:
                    return l.Keys.Count.ToString();
                case PROP.Memos:
                case PROP.Blobs:
                    {
                        int n = 0;
                        for (int i = 0; i < cf->num_memos; i++)
                            if (IsBlobMemo(cf->m_desc[i]) == (nProp == PROP.Blobs))
                                n++;
                        return n.ToString();
                    }
                case PROP.Blob:
                    return o.GetMemo(nIndex);
                case PROP.Driver:
                    return new string(o.DrvName);
                case PROP.Owner:
                    return st.OwnerProp ?? (cf->oname == null ? string.Empty : new string(cf->oname));
                case PROP.DriverString:
                    return st.DriverStringProp ?? (cf->drvstr == null ? string.Empty : new string(cf->drvstr));
                case PROP.Encrypt: return Flag((cf->fil_attr & 0x02) != 0);
                case PROP.Create: return Flag((cf->fil_attr & 0x04) != 0);
                case PROP.Reclaim: return Flag((cf->fil_attr & 0x08) != 0);
                case PROP.Thread: return Flag((cf->fil_attr & 0x10) != 0);
                case PROP.OEM: return Flag((cf->fil_attr & 0x20) != 0);
                case PROP.Held: return Flag(st.Table != null && st.Table.Held.ContainsValue(st));
                case PROP.Logout: return Flag(st.Table != null && st.Table.InTransaction);
                default:
                    return string.Empty;
            }
        }

        public override void SetProperty(CFile o, PROP nProp, ClaString sVal)
        {
            SetProperty(o, nProp, 0, sVal);
        }

        public override void SetProperty(CFile o, PROP nProp, int nIndex, ClaString sVal)
        {
            FileState st = State(o);
            switch (nProp)
            {
                case PROP.Name: st.NameProp = sVal == null ? null : sVal.ToString(); break;
                case PROP.Owner: st.OwnerProp = sVal == null ? null : sVal.ToString(); break;
                case PROP.DriverString: st.DriverStringProp = sVal == null ? null : sVal.ToString(); break;
            }
        }

        public override object GetKeyProperty(CFile o, CKey pKey, PROP nProp, int nIndex)
        {
            FileState st = State(o);
            ManagedKey key = KeyOf(st, pKey);
            if (key == null)
                return string.Empty;
            bool bComp = nIndex >= 1 && nIndex <= key.Fields.Length;
            switch (nProp)
            {
                case PROP.Name: return key.Name;
                case PROP.Label: return key.Label;
                case PROP.Type: return (key.Attr & ManagedKey.INDEX) != 0 ? "INDEX" : "KEY";
                case PROP.Components: return key.Fields.Length.ToString();
                case PROP.Field: return bComp ? key.Fields[nIndex - 1].ToString() : string.Empty;
                case PROP.Ascending: return bComp ? Flag(!key.Desc[nIndex - 1]) : string.Empty;
                case PROP.Dup: return Flag(key.Dup);
                case PROP.NoCase: return Flag(key.NoCase);
                case PROP.Opt: return Flag(key.Opt);
                case PROP.Primary: return Flag(key.Primary);
                default: return string.Empty;
            }
        }

        public override void SetKeyProperty(CFile o, CKey pKey, PROP nProp, int nIndex, ClaString sVal)
        {
        }

        public override string Name(CFile o)
        {
            return ShownName(State(o));
        }
        #endregion
    }
}
