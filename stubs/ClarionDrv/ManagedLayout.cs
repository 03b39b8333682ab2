// Stands in for the native driver library (ClarionDrv.dll): reads a file's record layout from its
// type description (t_desc) and its keys from the key descriptors, and orders records by key.
using System;
using System.Collections.Generic;
using System.Text;

namespace Clarion.Driver
{
    /// <summary>One entry of the type description: a field or a group.</summary>
    public class ManagedField
    {
        public int Id;
        public eClaType Type;
        public int Offset;      // from the start of the record
        public int Size;        // one element
        public int Info;        // places of a DECIMAL
        public int Elements = 1;
        public int NFields;     // GROUP: entries nested in it
        public string Label = string.Empty;
        public string Name = string.Empty;
        public string Picture = string.Empty;

        public int TotalSize { get { return Size * Elements; } }
    }

    /// <summary>One KEY or INDEX of a file.</summary>
    public class ManagedKey
    {
        public const int DUP = 0x01, OPT = 0x02, NOCASE = 0x04, PRIMARY = 0x10, INDEX = 0x20;

        public int Num;
        public string Label = string.Empty;
        public string Name = string.Empty;
        public int Attr;
        public int[] Fields;    // field ids
        public bool[] Desc;

        public bool Dup { get { return (Attr & (DUP | INDEX)) != 0; } }
        public bool NoCase { get { return (Attr & NOCASE) != 0; } }
        public bool Opt { get { return (Attr & OPT) != 0; } }
        public bool Primary { get { return (Attr & PRIMARY) != 0; } }
    }

    /// <summary>The layout of a file's record and its keys.</summary>
    public class ManagedLayout
    {
        public List<ManagedField> Fields = new List<ManagedField>();
        public List<ManagedKey> Keys = new List<ManagedKey>();
        public int RecLen;

        const int PROP_COMMENT = 1, PROP_NAME = 2, PROP_PICTURE = 4, PROP_OFFSET = 8, PROP_DIMENSIONS = 16;

        unsafe byte* m_p;

        public unsafe ManagedLayout(ClaFile* pClaFile)
        {
            RecLen = pClaFile->rec_len;
            if (pClaFile->t_desc != null)
            {
                m_p = (byte*)pClaFile->t_desc;
                ManagedField root = ReadEntry();
                root.Offset = 0;
                Fields.Add(root);
                BuildGroup(0);
            }
            for (int i = 0; i < pClaFile->num_keys; i++)
            {
                ClaKey* k = pClaFile->k_desc[i];
                ManagedKey key = new ManagedKey();
                key.Num = i + 1;
                key.Label = k->lname == null ? string.Empty : new string(k->lname);
                key.Name = k->pname == null ? string.Empty : new string(k->pname);
                key.Attr = k->key_attr;
                key.Fields = new int[k->num_comps];
                key.Desc = new bool[k->num_comps];
                for (int j = 0; j < k->num_comps; j++)
                {
                    key.Fields[j] = Math.Abs(k->comps[j]);
                    key.Desc[j] = k->comps[j] < 0;
                }
                Keys.Add(key);
            }
        }

        int BuildGroup(int nGroup)
        {
            ManagedField g = Fields[nGroup];
            int offset = g.Offset;
            int i = 1;
            for (; i <= g.NFields; i++)
            {
                ManagedField fd = ReadEntry();
                fd.Offset += offset;
                fd.Id = Fields.Count;
                Fields.Add(fd);
                offset = fd.Offset + fd.TotalSize;
                if (fd.Type == eClaType.TYP_GROUP)
                    i += BuildGroup(fd.Id);
            }
            return g.NFields;
        }

        unsafe ManagedField ReadEntry()
        {
            ManagedField fd = new ManagedField();
            fd.Type = (eClaType)(*m_p++);
            byte props = *m_p++;
            switch (fd.Type)
            {
                case eClaType.TYP_DECIMAL:
                case eClaType.TYP_PDECIMAL:
                    fd.Size = *m_p++;
                    fd.Info = *m_p++;
                    break;
                case eClaType.TYP_STRING:
                case eClaType.TYP_CSTRING:
                case eClaType.TYP_PSTRING:
                case eClaType.TYP_ASTRING:
                    fd.Size = GetSized();
                    if ((props & PROP_PICTURE) != 0)
                        fd.Picture = GetCString();
                    break;
                case eClaType.TYP_GROUP:
                    fd.Size = *(int*)m_p; m_p += 4;
                    fd.NFields = *(int*)m_p; m_p += 4;
                    fd.Info = *(int*)m_p; m_p += 4;
                    break;
                default:
                    fd.Size = CFile.TypeSize(fd.Type);
                    break;
            }
            if ((props & PROP_NAME) != 0)
                fd.Label = GetCString();
            if ((props & PROP_COMMENT) != 0)
                fd.Name = GetCString();
            if ((props & PROP_OFFSET) != 0)
                fd.Offset = GetSized();
            if ((props & PROP_DIMENSIONS) != 0)
            {
                int n = *m_p++;
                for (int i = 0; i < n; i++)
                    fd.Elements *= GetSized();
            }
            return fd;
        }

        unsafe int GetSized()
        {
            byte b = *m_p++;
            int v = b & 31;
            for (int s = (b >> 5) & 3; s != 0; s--)
                v = (v << 8) | *m_p++;
            return (b & 128) != 0 ? -v : v;
        }

        unsafe string GetCString()
        {
            StringBuilder sb = new StringBuilder();
            while (*m_p != 0)
                sb.Append((char)*m_p++);
            m_p++;
            return sb.ToString();
        }

        public ManagedKey KeyOf(int nNum)
        {
            foreach (ManagedKey k in Keys)
                if (k.Num == nNum)
                    return k;
            return null;
        }

        /// <summary>Index of the field with this label (case ignored), or -1.</summary>
        public int FieldByLabel(string sLabel)
        {
            for (int i = 1; i < Fields.Count; i++)
                if (string.Equals(Fields[i].Label, sLabel, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        #region field values
        /// <summary>
        /// The value of a field as something that orders as the field does: a byte string for
        /// strings (trailing blanks cut), a number otherwise.
        /// </summary>
        public object Value(byte[] rec, int nField, bool bNoCase)
        {
            ManagedField f = Fields[nField];
            int o = f.Offset;
            switch (f.Type)
            {
                case eClaType.TYP_BYTE: return (long)rec[o];
                case eClaType.TYP_SHORT: return (long)BitConverter.ToInt16(rec, o);
                case eClaType.TYP_USHORT: return (long)BitConverter.ToUInt16(rec, o);
                case eClaType.TYP_LONG: return (long)BitConverter.ToInt32(rec, o);
                case eClaType.TYP_ULONG: return (long)BitConverter.ToUInt32(rec, o);
                case eClaType.TYP_SREAL: return (double)BitConverter.ToSingle(rec, o);
                case eClaType.TYP_REAL: return BitConverter.ToDouble(rec, o);
                case eClaType.TYP_DATE: return (long)((rec[o + 2] + (rec[o + 3] << 8)) * 10000 + rec[o + 1] * 100 + rec[o]);
                case eClaType.TYP_TIME: return (long)(rec[o + 3] * 1000000 + rec[o + 2] * 10000 + rec[o + 1] * 100 + rec[o]);
                case eClaType.TYP_DECIMAL:
                case eClaType.TYP_PDECIMAL:
                    return Packed(rec, o, f.Size, f.Info, f.Type == eClaType.TYP_PDECIMAL);
                case eClaType.TYP_BFLOAT4:
                case eClaType.TYP_BFLOAT8:
                    return BFloat(rec, o, f.Type == eClaType.TYP_BFLOAT8);
                case eClaType.TYP_CSTRING:
                    {
                        int n = 0;
                        while (n < f.TotalSize && rec[o + n] != 0) n++;
                        return Text(rec, o, n, bNoCase);
                    }
                case eClaType.TYP_PSTRING:
                    return Text(rec, o + 1, Math.Min(rec[o], f.TotalSize - 1), bNoCase);
                default:
                    return Text(rec, o, f.TotalSize, bNoCase);
            }
        }

        static byte[] Text(byte[] rec, int o, int n, bool bNoCase)
        {
            while (n > 0 && (rec[o + n - 1] == (byte)' ' || rec[o + n - 1] == 0))
                n--;
            byte[] b = new byte[n];
            Array.Copy(rec, o, b, 0, n);
            if (bNoCase)
            {
                string s = Encoding.Default.GetString(b).ToUpperInvariant();
                b = Encoding.Default.GetBytes(s);
            }
            return b;
        }

        static decimal Packed(byte[] rec, int o, int size, int places, bool bPacked)
        {
            decimal v = 0;
            int nibbles = size * 2;
            bool neg;
            int first, last;
            if (bPacked)
            {
                int sign = rec[o + size - 1] & 0x0F;
                neg = sign == 13;
                first = 0; last = nibbles - 2;
            }
            else
            {
                neg = (rec[o] >> 4) != 0;
                first = 1; last = nibbles - 1;
            }
            for (int i = first; i <= last; i++)
            {
                int b = rec[o + i / 2];
                int d = (i % 2 == 0) ? (b >> 4) : (b & 0x0F);
                v = v * 10 + (d > 9 ? 0 : d);
            }
            for (int i = 0; i < places; i++)
                v /= 10;
            return neg ? -v : v;
        }

        static unsafe double BFloat(byte[] rec, int o, bool b8)
        {
            fixed (byte* p = &rec[0])
            {
                CGroupBuffer buf = new CGroupBuffer((sbyte*)p, rec.Length);
                return b8 ? buf.BFloat8_double(o) : buf.BFloat4_float(o);
            }
        }

        static int CompareValues(object a, object b)
        {
            byte[] ba = a as byte[];
            if (ba != null)
            {
                byte[] bb = (byte[])b;
                int n = Math.Min(ba.Length, bb.Length);
                for (int i = 0; i < n; i++)
                    if (ba[i] != bb[i])
                        return ba[i] < bb[i] ? -1 : 1;
                return ba.Length.CompareTo(bb.Length);
            }
            return ((IComparable)a).CompareTo(b);
        }

        static bool IsBlank(object v)
        {
            byte[] b = v as byte[];
            if (b != null)
                return b.Length == 0;
            return Convert.ToDouble(v) == 0;
        }
        #endregion

        #region keys
        public object[] KeyImage(ManagedKey key, byte[] rec)
        {
            object[] img = new object[key.Fields.Length];
            for (int i = 0; i < img.Length; i++)
                img[i] = Value(rec, key.Fields[i], key.NoCase);
            return img;
        }

        /// <summary>An OPT key leaves out the records whose key fields are all blank.</summary>
        public bool InKey(ManagedKey key, object[] img)
        {
            if (!key.Opt)
                return true;
            foreach (object v in img)
                if (!IsBlank(v))
                    return true;
            return false;
        }

        public int CompareImages(ManagedKey key, object[] a, object[] b)
        {
            for (int i = 0; i < a.Length && i < b.Length; i++)
            {
                int c = CompareValues(a[i], b[i]);
                if (c != 0)
                    return key.Desc[i] ? -c : c;
            }
            return 0;
        }

        /// <summary>The key fields' bytes, as POSITION hands them out.</summary>
        public byte[] KeyBytes(ManagedKey key, byte[] rec)
        {
            List<byte> l = new List<byte>();
            foreach (int f in key.Fields)
            {
                ManagedField fd = Fields[f];
                for (int i = 0; i < fd.TotalSize; i++)
                    l.Add(rec[fd.Offset + i]);
            }
            return l.ToArray();
        }

        /// <summary>A record with only the key fields taken from the bytes KeyBytes made.</summary>
        public byte[] RecordFromKeyBytes(ManagedKey key, byte[] bytes)
        {
            byte[] rec = new byte[RecLen];
            int p = 0;
            foreach (int f in key.Fields)
            {
                ManagedField fd = Fields[f];
                Array.Copy(bytes, p, rec, fd.Offset, Math.Min(fd.TotalSize, bytes.Length - p));
                p += fd.TotalSize;
            }
            return rec;
        }
        #endregion

        /// <summary>Blank record: strings filled with spaces, everything else zero.</summary>
        public byte[] BlankRecord()
        {
            byte[] rec = new byte[RecLen];
            for (int i = 1; i < Fields.Count; i++)
            {
                ManagedField f = Fields[i];
                if (f.Type == eClaType.TYP_STRING || f.Type == eClaType.TYP_ASTRING)
                    for (int j = 0; j < f.TotalSize && f.Offset + j < RecLen; j++)
                        rec[f.Offset + j] = (byte)' ';
            }
            // fields laid over a string (a DATE_TIME's date and time) are numbers again
            for (int i = 1; i < Fields.Count; i++)
            {
                ManagedField f = Fields[i];
                if (f.Type == eClaType.TYP_DATE || f.Type == eClaType.TYP_TIME)
                    for (int j = 0; j < f.TotalSize && f.Offset + j < RecLen; j++)
                        rec[f.Offset + j] = 0;
            }
            return rec;
        }
    }
}
