// Stands in for the native driver library (ClarionDrv.dll): VIEWs over the files the managed driver
// keeps. The view description is the one CViewInfo builds: a leading 0 short, the primary file's
// PROJECT list, the joins depth first, and an ending 0 short.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Clarion.RTL;

namespace Clarion.Driver
{
    public partial class ClaManagedDriver
    {
        class ViewNode
        {
            public CFile File;
            public FileState St;
            public ViewNode Parent;
            public ManagedKey JoinKey;      // JOIN(key, fields)
            public int[] JoinFields;        // fields of the parent's file
            public string JoinExpr;         // JOIN(file, expression)
            public bool Inner;
            public List<ViewNode> Children = new List<ViewNode>();
        }

        class ViewState
        {
            public CView View;
            public bool Open;
            public List<ViewNode> Nodes = new List<ViewNode>();    // in component order
            public List<int[]> Rows;
            public int Pos = -1;
            public string Filter;
            public string Order;
            public Dictionary<int, string> JoinExprs = new Dictionary<int, string>();
        }

        readonly ConditionalWeakTable<CView, ViewState> m_htViews = new ConditionalWeakTable<CView, ViewState>();

        unsafe ViewState ViewOf(CView v)
        {
            lock (m_oLock)
            {
                ViewState vs;
                if (m_htViews.TryGetValue(v, out vs))
                    return vs;
                vs = new ViewState();
                vs.View = v;
                vs.Filter = v.Filter;
                vs.Order = v.Order;
                ClaView* cv = v.GetClaView();
                byte* p = (byte*)cv->ViewDescriptor;
                byte* pEnd = p + mem.size(cv->ViewDescriptor);
                int nComp = 0;
                p += 2;                                                 // leading 0
                ViewNode root = NewNode(vs, v, cv, ref nComp, null);
                SkipProject(ref p);
                if (p < pEnd && *p != 0)
                    ReadJoins(vs, v, cv, ref p, ref nComp, root, *p);
                m_htViews.Add(v, vs);
                return vs;
            }
        }

        unsafe ViewNode NewNode(ViewState vs, CView v, ClaView* cv, ref int nComp, ViewNode parent)
        {
            ViewNode n = new ViewNode();
            n.File = v.Files[nComp];
            n.St = State(n.File);
            n.Parent = parent;
            ClaFile* cf = n.File.GetClaFile();
            for (int i = 0; i < cf->num_keys; i++)
                if (cf->k_desc[i] == cv->k[nComp])
                    n.JoinKey = n.St.Layout.KeyOf(i + 1);
            if (parent != null)
                parent.Children.Add(n);
            vs.Nodes.Add(n);
            nComp++;
            return n;
        }

        static unsafe void SkipProject(ref byte* p)
        {
            short n = *(short*)p;
            p += 2;
            for (int i = 0; i < n; i++)
            {
                if (*(short*)p == -1)
                    p += 2;
                p += 2;
            }
        }

        unsafe void ReadJoins(ViewState vs, CView v, ClaView* cv, ref byte* p, ref int nComp, ViewNode parent, int nCount)
        {
            for (int j = 0; j < nCount; j++)
            {
                p++;                                                    // sibling count
                ViewNode n = NewNode(vs, v, cv, ref nComp, parent);
                sbyte b = *(sbyte*)p++;
                if (b == -1)
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    while (*p != 0)
                        sb.Append((char)*p++);
                    p++;
                    n.JoinExpr = sb.ToString();
                    n.JoinKey = null;
                }
                else
                {
                    n.JoinFields = new int[b];
                    for (int i = 0; i < b; i++, p += 2)
                        n.JoinFields[i] = *(short*)p;
                }
                n.Inner = *p++ != 0;
                SkipProject(ref p);
                if (*p != 0)
                    ReadJoins(vs, v, cv, ref p, ref nComp, n, *p);
            }
        }

        static int CompareLoose(object a, object b)
        {
            if (a is byte[] && b is byte[])
            {
                byte[] ba = (byte[])a, bb = (byte[])b;
                int n = Math.Min(ba.Length, bb.Length);
                for (int i = 0; i < n; i++)
                    if (ba[i] != bb[i])
                        return ba[i] < bb[i] ? -1 : 1;
                return ba.Length.CompareTo(bb.Length);
            }
            if (a is byte[] || b is byte[])
                return string.CompareOrdinal(Text(a), Text(b));
            return Convert.ToDecimal(a).CompareTo(Convert.ToDecimal(b));
        }

        static string Text(object o)
        {
            byte[] b = o as byte[];
            return b != null ? System.Text.Encoding.Default.GetString(b) : Convert.ToString(o);
        }

        /// <summary>The records of the node's file that join the parent record.</summary>
        List<int> Matches(ViewNode n, int nParentRec)
        {
            List<int> l = new List<int>();
            if (nParentRec == 0)
                return l;
            ManagedLayout cl = n.St.Layout;
            ManagedLayout pl = n.Parent.St.Layout;
            byte[] prec = n.Parent.St.Table.Recs[nParentRec - 1];
            List<int> order = Order(n.St, n.JoinKey);
            foreach (int r in order)
            {
                byte[] rec = n.St.Table.Recs[r - 1];
                bool bMatch = true;
                int nFields = n.JoinKey == null || n.JoinFields == null ? 0 : Math.Min(n.JoinFields.Length, n.JoinKey.Fields.Length);
                for (int i = 0; i < nFields && bMatch; i++)
                {
                    object pv = pl.Value(prec, n.JoinFields[i], n.JoinKey.NoCase);
                    object cv = cl.Value(rec, n.JoinKey.Fields[i], n.JoinKey.NoCase);
                    bMatch = CompareLoose(pv, cv) == 0;
                }
                if (bMatch)
                    l.Add(r);
            }
            return l;
        }

        // every combination of the node's children for one record of the node
        List<int[]> Expand(ViewState vs, ViewNode n, int nRec, int[] row)
        {
            List<int[]> rows = new List<int[]>();
            int[] r0 = (int[])row.Clone();
            r0[vs.Nodes.IndexOf(n)] = nRec;
            rows.Add(r0);
            foreach (ViewNode c in n.Children)
            {
                List<int[]> next = new List<int[]>();
                foreach (int[] r in rows)
                {
                    List<int> m = Matches(c, nRec);
                    if (m.Count == 0)
                    {
                        if (!c.Inner)
                            next.Add(r);
                        continue;
                    }
                    foreach (int cr in m)
                        next.AddRange(Expand(vs, c, cr, r));
                }
                rows = next;
            }
            return rows;
        }

        void LoadRow(ViewState vs, int[] row)
        {
            for (int i = 0; i < vs.Nodes.Count; i++)
            {
                FileState st = vs.Nodes[i].St;
                if (row[i] != 0)
                {
                    Load(st, row[i]);
                }
                else
                {
                    WriteBuffer(st.File, st.Layout.BlankRecord());
                    ScatterMemos(st, null);
                    st.File.RetrieveRec();
                    st.CurPtr = 0;
                }
            }
        }

        /// <summary>The field an ORDER item names: view node index and field id.</summary>
        bool ResolveOrderItem(ViewState vs, string sItem, out int nNode, out int nField)
        {
            for (nNode = 0; nNode < vs.Nodes.Count; nNode++)
            {
                nField = vs.Nodes[nNode].St.Layout.FieldByLabel(sItem);
                if (nField > 0)
                    return true;
            }
            nField = -1;
            return false;
        }

        /// <summary>Builds the rows of the view; false with the error set when it cannot.</summary>
        bool BuildRows(ViewState vs)
        {
            foreach (ViewNode n in vs.Nodes)
            {
                if (n.St.Table == null)
                {
                    Err(ErrData.notOpen, n.St);
                    return false;
                }
                // A JOIN(file, expression) is refused here with noDriverSupport, and the
                // expressions given through PROP.JoinExpression are never used to build rows. The
                // Clarion view engine evaluates such joins.
                if (n.JoinExpr != null)
                {
                    ErrData.SetError(ErrData.noDriverSupport);
                    return false;
                }
            }
            bool bFilter = vs.Filter != null && vs.Filter.Trim().Length > 0;

            ViewNode root = vs.Nodes[0];
            List<int[]> rows = new List<int[]>();
            foreach (int r in Order(root.St, root.St.SeqSet ? root.St.SeqKey : null))
                rows.AddRange(Expand(vs, root, r, new int[vs.Nodes.Count]));

            if (vs.Order != null && vs.Order.Trim().Length > 0)
            {
                string[] items = vs.Order.Split(',');
                int[] nodes = new int[items.Length], fields = new int[items.Length];
                bool[] desc = new bool[items.Length];
                for (int i = 0; i < items.Length; i++)
                {
                    string s = items[i].Trim();
                    desc[i] = s.StartsWith("-");
                    s = s.TrimStart('+', '-').Trim();
                    // An ORDER item must be a bare field label of one of the view's files.
                    // Anything else ends the build with noDriverSupport, while Clarion also
                    // accepts expressions as ORDER items.
                    if (!ResolveOrderItem(vs, s, out nodes[i], out fields[i]))
                    {
                        ErrData.SetError(ErrData.noDriverSupport);
                        return false;
                    }
                }
                List<KeyValuePair<object[], int[]>> keyed = new List<KeyValuePair<object[], int[]>>();
                foreach (int[] row in rows)
                {
                    object[] v = new object[items.Length];
                    for (int i = 0; i < items.Length; i++)
                    {
                        FileState st = vs.Nodes[nodes[i]].St;
                        int r = row[nodes[i]];
                        v[i] = r == 0 ? new byte[0] : st.Layout.Value(st.Table.Recs[r - 1], fields[i], false);
                    }
                    keyed.Add(new KeyValuePair<object[], int[]>(v, row));
                }
                // stable: rows with equal ORDER values keep the primary order
                List<int> idx = new List<int>();
                for (int i = 0; i < keyed.Count; i++)
                    idx.Add(i);
                idx.Sort((a, b) =>
                {
                    for (int i = 0; i < items.Length; i++)
                    {
                        int c = CompareLoose(keyed[a].Key[i], keyed[b].Key[i]);
                        if (c != 0)
                            return desc[i] ? -c : c;
                    }
                    return a.CompareTo(b);
                });
                rows = new List<int[]>();
                foreach (int i in idx)
                    rows.Add(keyed[i].Value);
            }

            if (bFilter)
            {
                List<int[]> kept = new List<int[]>();
                foreach (int[] row in rows)
                {
                    LoadRow(vs, row);
                    string sResult = Evaluate(vs.Filter);
                    if (ErrData.CurrentErrorCode != 0)
                        return false;
                    if (sResult.Trim().Length > 0 && sResult.Trim() != "0")
                        kept.Add(row);
                }
                rows = kept;
            }
            vs.Rows = rows;
            vs.Pos = -1;
            return true;
        }

        static byte[] RowPosition(int[] row)
        {
            byte[] b = new byte[row.Length * 4];
            for (int i = 0; i < row.Length; i++)
                Array.Copy(PtrBytes(row[i]), 0, b, i * 4, 4);
            return b;
        }

        int FindRow(ViewState vs, byte[] pos)
        {
            for (int i = 0; i < vs.Rows.Count; i++)
            {
                byte[] b = RowPosition(vs.Rows[i]);
                bool bSame = b.Length == pos.Length;
                for (int k = 0; bSame && k < b.Length; k++)
                    bSame = b[k] == pos[k];
                if (bSame)
                    return i;
            }
            return -1;
        }

        #region view operations
        public override void Open(CView o)
        {
            ViewState vs = ViewOf(o);
            foreach (ViewNode n in vs.Nodes)
            {
                if (n.St.Table == null)
                {
                    Err(ErrData.notOpen, n.St);
                    return;
                }
            }
            vs.Open = true;
            vs.Rows = null;
            Ok();
        }

        public override void Close(CView o)
        {
            ViewState vs = ViewOf(o);
            vs.Open = false;
            vs.Rows = null;
            Ok();
        }

        public override void Set(CView o)
        {
            ViewState vs = ViewOf(o);
            if (BuildRows(vs))
                Ok();
        }

        /// <summary>
        /// The number is ignored here, and the rows are rebuilt as for a plain SET. In Clarion,
        /// SET(view, number) positions by the first number components of the ORDER.
        /// </summary>
        public override void Set(CView o, int nNumber)
        {
            Set(o);
        }

        void ReadView(CView o, int nStep)
        {
            ViewState vs = ViewOf(o);
            if (!vs.Open)
            {
                ErrData.SetError(ErrData.notOpen);
                return;
            }
            if (vs.Rows == null)
            {
                if (!BuildRows(vs))
                    return;
                if (nStep < 0)
                    vs.Pos = vs.Rows.Count;
            }
            int nPos = vs.Pos + nStep;
            if (nPos < 0 || nPos >= vs.Rows.Count)
            {
                ErrData.SetError(ErrData.noRecord);
                return;
            }
            vs.Pos = nPos;
            LoadRow(vs, vs.Rows[nPos]);
            Ok();
        }

        public override void Next(CView o) { ReadView(o, 1); }
        public override void Previous(CView o) { ReadView(o, -1); }

        public override void Skip(CView o, int nCount)
        {
            ViewState vs = ViewOf(o);
            if (vs.Rows == null && !BuildRows(vs))
                return;
            vs.Pos = Math.Max(-1, Math.Min(vs.Rows.Count, vs.Pos + nCount));
            Ok();
        }

        public override uint Records(CView o)
        {
            ViewState vs = ViewOf(o);
            if (vs.Rows == null && !BuildRows(vs))
                return 0;
            Ok();
            return (uint)vs.Rows.Count;
        }

        public override ClaString Position(CView o)
        {
            ViewState vs = ViewOf(o);
            if (vs.Rows == null || vs.Pos < 0 || vs.Pos >= vs.Rows.Count)
            {
                ErrData.SetError(ErrData.noRecord);
                return new ClaString();
            }
            Ok();
            return new ClaString(RowPosition(vs.Rows[vs.Pos]));
        }

        public override void Reget(CView o, ClaString sPosition)
        {
            ViewState vs = ViewOf(o);
            byte[] b = sPosition.GetBytes();
            if (b.Length != vs.Nodes.Count * 4)
            {
                ErrData.SetError(ErrData.badParameter);
                return;
            }
            int[] row = new int[vs.Nodes.Count];
            for (int i = 0; i < row.Length; i++)
            {
                row[i] = PtrFromBytes(b, i * 4);
                if (row[i] != 0 && !vs.Nodes[i].St.Table.IsLive(row[i]))
                {
                    Err(ErrData.recordNotFound, vs.Nodes[i].St);
                    return;
                }
            }
            LoadRow(vs, row);
            if (vs.Rows != null && FindRow(vs, b) >= 0)
                vs.Pos = FindRow(vs, b);    // the row read is the one PUT and DELETE act on
            Ok();
        }

        public override void Reset(CView o, ClaString sPosition)
        {
            ViewState vs = ViewOf(o);
            if (vs.Rows == null && !BuildRows(vs))
                return;
            int i = FindRow(vs, sPosition.GetBytes());
            vs.Pos = (i < 0 ? vs.Rows.Count : i) - 1;
            Ok();
        }

        public override void Reset(CView o, CFile pFile)
        {
            ViewState vs = ViewOf(o);
            if (vs.Rows == null && !BuildRows(vs))
                return;
            int nNode = vs.Nodes.FindIndex(n => n.File == pFile);
            int nPtr = nNode < 0 ? 0 : vs.Nodes[nNode].St.CurPtr;
            int i = nNode < 0 ? -1 : vs.Rows.FindIndex(r => r[nNode] == nPtr);
            vs.Pos = (i < 0 ? vs.Rows.Count : i) - 1;
            Ok();
        }

        /// <summary>PUT(view) writes back the records of the row last read.</summary>
        public override void Put(CView o)
        {
            ViewState vs = ViewOf(o);
            if (vs.Rows == null || vs.Pos < 0 || vs.Pos >= vs.Rows.Count)
            {
                ErrData.SetError(ErrData.noRecord);
                return;
            }
            int[] row = vs.Rows[vs.Pos];
            for (int i = 0; i < vs.Nodes.Count; i++)
            {
                if (row[i] == 0)
                    continue;
                FileState st = vs.Nodes[i].St;
                st.File.StoreRec();
                if (!CheckWrite(st))
                    return;
                PutAt(st, row[i]);
                if (ErrData.CurrentErrorCode != 0)
                    return;
            }
            Ok();
        }

        /// <summary>DELETE(view) deletes the primary record of the row last read.</summary>
        public override void Delete(CView o)
        {
            ViewState vs = ViewOf(o);
            if (vs.Rows == null || vs.Pos < 0 || vs.Pos >= vs.Rows.Count)
            {
                ErrData.SetError(ErrData.noRecord);
                return;
            }
            FileState st = vs.Nodes[0].St;
            if (!CheckWrite(st))
                return;
            st.Table.Delete(vs.Rows[vs.Pos][0]);
            Ok();
        }

        /// <summary>
        /// In this stub BUFFER, FLUSH, WATCH, HOLD and RELEASE only report success. The Clarion
        /// driver acts on them: for example, HOLD locks the records read through the view, and
        /// WATCH arms the concurrency check that a later PUT makes.
        /// </summary>
        public override void Buffer(CView o, int aBufSize, int nBehind, int nAhead, int nTimeout) { Ok(); }
        public override void Flush(CView o) { Ok(); }
        public override void Watch(CView o) { Ok(); }
        public override void Hold(CView o) { Ok(); }
        public override void Hold(CView o, int nSeconds) { Ok(); }
        public override void Release(CView o) { Ok(); }

        public override object GetProperty(CView o, PROP nProp, int nIndex)
        {
            ViewState vs = ViewOf(o);
            switch (nProp)
            {
                case PROP.Files:
                    return vs.Nodes.Count.ToString();
                case PROP.File:
                    return nIndex >= 1 && nIndex <= vs.Nodes.Count ? vs.Nodes[nIndex - 1].File : null;
                case PROP.Filter:
                    return vs.Filter ?? string.Empty;
                case PROP.Order:
                    return vs.Order ?? string.Empty;
                case PROP.JoinExpression:
                    {
                        string s;
                        return vs.JoinExprs.TryGetValue(nIndex, out s) ? s : string.Empty;
                    }
                default:
                    return string.Empty;
            }
        }

        public override void SetProperty(CView o, PROP nProp, int nIndex, ClaString sVal)
        {
            ViewState vs = ViewOf(o);
            string s = sVal == null ? null : sVal.ToString();
            switch (nProp)
            {
                case PROP.Filter: vs.Filter = s; vs.Rows = null; break;
                case PROP.Order: vs.Order = s; vs.Rows = null; break;
                case PROP.JoinExpression: vs.JoinExprs[nIndex] = s; break;
            }
            Ok();
        }
        #endregion
    }
}
