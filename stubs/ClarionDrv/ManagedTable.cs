// Stands in for the native driver library (ClarionDrv.dll): one data file on disk in a plain format
// of its own, shared by every FILE of the process that opens the same path.
//
// Format: the 8 bytes "CLAFLAT1", then Int32 record length, Int32 memo count, Int32 slot count;
// then per slot a byte (1 = record, 0 = deleted) and for a record its bytes and, per memo, an Int32
// length and that many bytes.
// A file of several tables (named "file\!table", one disk file holding many tables): the 8 bytes
// "CLAMULT1", Int32 table count, then per table its name (a BinaryWriter string), an Int32 length
// and that many bytes: the table's section, laid out as a one-table file after its magic.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Clarion.Driver
{
    public class ManagedTable
    {
        const string MAGIC = "CLAFLAT1";
        const string MULTI_MAGIC = "CLAMULT1";

        static readonly Dictionary<string, ManagedTable> m_htTables = new Dictionary<string, ManagedTable>();
        static readonly object m_oSections = new object();      // one table at a time rewrites a file of several

        public readonly string Path;
        public readonly string TableName;                    // the table inside Path; null when Path holds one table
        public int RecLen;
        public int NumMemos;
        public List<byte[]> Recs = new List<byte[]>();      // slot n holds record number n + 1
        public List<byte[][]> Memos = new List<byte[][]>();
        public int Version;                                  // changes with every write

        // who has it open, with which access mode
        public readonly List<ClaManagedDriver.FileState> Openers = new List<ClaManagedDriver.FileState>();
        public ClaManagedDriver.FileState LockedBy;
        public readonly Dictionary<int, ClaManagedDriver.FileState> Held = new Dictionary<int, ClaManagedDriver.FileState>();

        // LOGOUT: the state to go back to on ROLLBACK, null outside a transaction
        List<byte[]> m_savedRecs;
        List<byte[][]> m_savedMemos;

        ManagedTable(string sPath, string sTable)
        {
            Path = sPath;
            TableName = sTable;
        }

        public static ManagedTable Get(string sPath)
        {
            return Get(sPath, null);
        }

        public static ManagedTable Get(string sPath, string sTable)
        {
            string sKey = sTable == null ? sPath : sPath + "\\!" + sTable.ToUpperInvariant();
            lock (m_htTables)
            {
                ManagedTable t;
                if (!m_htTables.TryGetValue(sKey, out t))
                {
                    t = new ManagedTable(sPath, sTable);
                    m_htTables[sKey] = t;
                }
                return t;
            }
        }

        /// <summary>True when a table kept in the disk file sPath is open.</summary>
        public static bool InUse(string sPath)
        {
            foreach (ManagedTable t in All())
                if (t.Path == sPath && t.Openers.Count > 0)
                    return true;
            return false;
        }

        public static List<ManagedTable> All()
        {
            lock (m_htTables)
            {
                return new List<ManagedTable>(m_htTables.Values);
            }
        }

        public bool InTransaction { get { return m_savedRecs != null; } }

        /// <summary>True when sPath is a file of one table (sTable null) or of several tables.</summary>
        public static bool IsTableFile(string sPath, string sTable)
        {
            if (!File.Exists(sPath))
                return false;
            using (FileStream fs = File.OpenRead(sPath))
            {
                byte[] b = new byte[MAGIC.Length];
                return fs.Read(b, 0, b.Length) == b.Length && Encoding.ASCII.GetString(b) == (sTable == null ? MAGIC : MULTI_MAGIC);
            }
        }

        /// <summary>The tables of a file of several tables, each with its section, in file order.</summary>
        static List<KeyValuePair<string, byte[]>> ReadSections(string sPath)
        {
            List<KeyValuePair<string, byte[]>> l = new List<KeyValuePair<string, byte[]>>();
            if (!IsTableFile(sPath, ""))
                return l;
            using (BinaryReader r = new BinaryReader(File.OpenRead(sPath)))
            {
                r.ReadBytes(MULTI_MAGIC.Length);
                int n = r.ReadInt32();
                for (int i = 0; i < n; i++)
                {
                    string sName = r.ReadString();
                    l.Add(new KeyValuePair<string, byte[]>(sName, r.ReadBytes(r.ReadInt32())));
                }
            }
            return l;
        }

        static int IndexOf(List<KeyValuePair<string, byte[]>> l, string sTable)
        {
            for (int i = 0; i < l.Count; i++)
                if (string.Equals(l[i].Key, sTable, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        /// <summary>Writes the tables of a file of several tables.</summary>
        static void WriteSections(string sPath, List<KeyValuePair<string, byte[]>> l)
        {
            string sTemp = sPath + ".tmp";
            using (BinaryWriter w = new BinaryWriter(File.Create(sTemp)))
            {
                w.Write(Encoding.ASCII.GetBytes(MULTI_MAGIC));
                w.Write(l.Count);
                foreach (KeyValuePair<string, byte[]> kv in l)
                {
                    w.Write(kv.Key);
                    w.Write(kv.Value.Length);
                    w.Write(kv.Value);
                }
            }
            if (File.Exists(sPath))
                File.Delete(sPath);
            File.Move(sTemp, sPath);
        }

        /// <summary>True when the file of several tables sPath holds the table sTable.</summary>
        public static bool HasTable(string sPath, string sTable)
        {
            return IndexOf(ReadSections(sPath), sTable) >= 0;
        }

        /// <summary>Drops the table sTable from the file of several tables sPath.</summary>
        public static void RemoveTable(string sPath, string sTable)
        {
            lock (m_oSections)
            {
                List<KeyValuePair<string, byte[]>> l = ReadSections(sPath);
                l.RemoveAt(IndexOf(l, sTable));
                WriteSections(sPath, l);
            }
        }

        /// <summary>Reads the file unless the table is already open in this process.</summary>
        public void Load()
        {
            if (Openers.Count > 0)
                return;
            Recs.Clear();
            Memos.Clear();
            if (TableName != null)
            {
                List<KeyValuePair<string, byte[]>> l = ReadSections(Path);
                using (BinaryReader r = new BinaryReader(new MemoryStream(l[IndexOf(l, TableName)].Value)))
                    ReadBody(r);
            }
            else
            {
                using (BinaryReader r = new BinaryReader(File.OpenRead(Path)))
                {
                    string sMagic = Encoding.ASCII.GetString(r.ReadBytes(MAGIC.Length));
                    if (sMagic != MAGIC)
                        throw new InvalidDataException(Path);
                    ReadBody(r);
                }
            }
            Version++;
        }

        void ReadBody(BinaryReader r)
        {
            RecLen = r.ReadInt32();
            NumMemos = r.ReadInt32();
            int n = r.ReadInt32();
            for (int i = 0; i < n; i++)
            {
                if (r.ReadByte() == 0)
                {
                    Recs.Add(null);
                    Memos.Add(null);
                    continue;
                }
                Recs.Add(r.ReadBytes(RecLen));
                byte[][] m = new byte[NumMemos][];
                for (int j = 0; j < NumMemos; j++)
                    m[j] = r.ReadBytes(r.ReadInt32());
                Memos.Add(m);
            }
        }

        /// <summary>Writes the table; inside a transaction the file waits for COMMIT.</summary>
        public void Save()
        {
            Version++;
            if (InTransaction)
                return;
            if (TableName != null)
            {
                MemoryStream ms = new MemoryStream();
                using (BinaryWriter w = new BinaryWriter(ms))
                    WriteBody(w);
                lock (m_oSections)
                {
                    List<KeyValuePair<string, byte[]>> l = ReadSections(Path);
                    KeyValuePair<string, byte[]> kv = new KeyValuePair<string, byte[]>(TableName, ms.ToArray());
                    int i = IndexOf(l, TableName);
                    if (i >= 0)
                        l[i] = kv;
                    else
                        l.Add(kv);
                    WriteSections(Path, l);
                }
                return;
            }
            string sTemp = Path + ".tmp";
            using (BinaryWriter w = new BinaryWriter(File.Create(sTemp)))
            {
                w.Write(Encoding.ASCII.GetBytes(MAGIC));
                WriteBody(w);
            }
            if (File.Exists(Path))
                File.Delete(Path);
            File.Move(sTemp, Path);
        }

        void WriteBody(BinaryWriter w)
        {
            w.Write(RecLen);
            w.Write(NumMemos);
            w.Write(Recs.Count);
            for (int i = 0; i < Recs.Count; i++)
            {
                if (Recs[i] == null)
                {
                    w.Write((byte)0);
                    continue;
                }
                w.Write((byte)1);
                w.Write(Recs[i]);
                for (int j = 0; j < NumMemos; j++)
                {
                    byte[] m = Memos[i] == null || Memos[i][j] == null ? new byte[0] : Memos[i][j];
                    w.Write(m.Length);
                    w.Write(m);
                }
            }
        }

        public static void CreateEmpty(string sPath, string sTable, int nRecLen, int nMemos)
        {
            ManagedTable t = Get(sPath, sTable);
            t.RecLen = nRecLen;
            t.NumMemos = nMemos;
            t.Recs.Clear();
            t.Memos.Clear();
            t.m_savedRecs = null;
            t.m_savedMemos = null;
            t.Save();
        }

        public int Count
        {
            get
            {
                int n = 0;
                foreach (byte[] r in Recs)
                    if (r != null)
                        n++;
                return n;
            }
        }

        public bool IsLive(int nPtr)
        {
            return nPtr >= 1 && nPtr <= Recs.Count && Recs[nPtr - 1] != null;
        }

        public int Add(byte[] rec, byte[][] memos)
        {
            Recs.Add(rec);
            Memos.Add(memos);
            Save();
            return Recs.Count;
        }

        public void Put(int nPtr, byte[] rec, byte[][] memos)
        {
            Recs[nPtr - 1] = rec;
            Memos[nPtr - 1] = memos;
            Save();
        }

        public void Delete(int nPtr)
        {
            Recs[nPtr - 1] = null;
            Memos[nPtr - 1] = null;
            Held.Remove(nPtr);
            Save();
        }

        public void Empty()
        {
            Recs.Clear();
            Memos.Clear();
            Held.Clear();
            Save();
        }

        /// <summary>Drops deleted slots; the records are numbered anew.</summary>
        public void Pack()
        {
            for (int i = Recs.Count - 1; i >= 0; i--)
            {
                if (Recs[i] == null)
                {
                    Recs.RemoveAt(i);
                    Memos.RemoveAt(i);
                }
            }
            Held.Clear();
            Save();
        }

        #region transactions
        public void BeginTransaction()
        {
            m_savedRecs = new List<byte[]>(Recs);
            m_savedMemos = new List<byte[][]>(Memos);
        }

        public void Commit()
        {
            m_savedRecs = null;
            m_savedMemos = null;
            Save();
        }

        public void Rollback()
        {
            Recs = m_savedRecs;
            Memos = m_savedMemos;
            m_savedRecs = null;
            m_savedMemos = null;
            Held.Clear();
            Version++;
        }
        #endregion
    }
}
