// Stands in for the native driver library (ClarionDrv.dll): one data file on disk in a plain format
// of its own, shared by every FILE of the process that opens the same path.
//
// Format: the 8 bytes "CLAFLAT1", then Int32 record length, Int32 memo count, Int32 slot count;
// then per slot a byte (1 = record, 0 = deleted) and for a record its bytes and, per memo, an Int32
// length and that many bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Clarion.Driver
{
    public class ManagedTable
    {
        const string MAGIC = "CLAFLAT1";

        static readonly Dictionary<string, ManagedTable> m_htTables = new Dictionary<string, ManagedTable>();

        public readonly string Path;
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

        ManagedTable(string sPath)
        {
            Path = sPath;
        }

        public static ManagedTable Get(string sPath)
        {
            lock (m_htTables)
            {
                ManagedTable t;
                if (!m_htTables.TryGetValue(sPath, out t))
                {
                    t = new ManagedTable(sPath);
                    m_htTables[sPath] = t;
                }
                return t;
            }
        }

        public static List<ManagedTable> All()
        {
            lock (m_htTables)
            {
                return new List<ManagedTable>(m_htTables.Values);
            }
        }

        public bool InTransaction { get { return m_savedRecs != null; } }

        public static bool IsTableFile(string sPath)
        {
            if (!File.Exists(sPath))
                return false;
            using (FileStream fs = File.OpenRead(sPath))
            {
                byte[] b = new byte[MAGIC.Length];
                return fs.Read(b, 0, b.Length) == b.Length && Encoding.ASCII.GetString(b) == MAGIC;
            }
        }

        /// <summary>Reads the file unless the table is already open in this process.</summary>
        public void Load()
        {
            if (Openers.Count > 0)
                return;
            Recs.Clear();
            Memos.Clear();
            using (BinaryReader r = new BinaryReader(File.OpenRead(Path)))
            {
                string sMagic = Encoding.ASCII.GetString(r.ReadBytes(MAGIC.Length));
                if (sMagic != MAGIC)
                    throw new InvalidDataException(Path);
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
            Version++;
        }

        /// <summary>Writes the table; inside a transaction the file waits for COMMIT.</summary>
        public void Save()
        {
            Version++;
            if (InTransaction)
                return;
            string sTemp = Path + ".tmp";
            using (BinaryWriter w = new BinaryWriter(File.Create(sTemp)))
            {
                w.Write(Encoding.ASCII.GetBytes(MAGIC));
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
            if (File.Exists(Path))
                File.Delete(Path);
            File.Move(sTemp, Path);
        }

        public static void CreateEmpty(string sPath, int nRecLen, int nMemos)
        {
            ManagedTable t = Get(sPath);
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
