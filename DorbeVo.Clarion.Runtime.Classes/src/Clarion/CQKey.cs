/*
 * Keeps a list of queue records in order under one sort definition, either a compare delegate or
 * an array of signed, one-based field numbers, and answers binary-search lookups against it. Each
 * definition yields two comparers. The sort comparer breaks ties on each record's aux key, which
 * QSort sets to the record's current index just before sorting, so equal records keep their prior
 * order. The find comparer ignores the aux key, so every record with an equal key matches. QAdd
 * inserts a record and then checks only its neighbours; if the order breaks, the sorted flag and
 * the stored definition are cleared, and FindExact then falls back to a linear scan.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;

namespace Clarion {
#pragma warning disable 611
//------------------------------------------------------
public class CQKey : ArrayList
{
    /// <summary>
    /// True only after a QSort has run and no later insert has broken the order; FindExact uses it
    /// to choose between a binary search and a linear one.
    /// </summary>
    bool        m_bSorted;
    /// <summary>
    /// At most one of m_cf and m_Keys is non-null at a time. MatchKey checks whichever is set to
    /// tell whether a requested order is the current one.
    /// </summary>
    QueCompareFunc m_cf;
    int[]       m_Keys;
    /// <summary>
    /// The sort comparer breaks ties on aux keys. The find comparer on the next line judges
    /// equality on the definition alone.
    /// </summary>
    IComparer   m_SortComp;
    IComparer   m_FindComp;

    /// <summary>
    /// Copies init and sorts it at once under cf. Every element must be an IQRecord, or the cast in
    /// the aux-key pass throws.
    /// </summary>
    public CQKey(QueCompareFunc cf, ICollection init)
        : base( init )
    {
        m_cf = cf;
        m_SortComp = new CCFComparer( cf, true );
        m_FindComp = new CCFComparer( cf, false );
        QSort();
    }

    public CQKey(int[] keys, ICollection init)
        : base(init)
    {
        m_Keys = keys;
        m_SortComp = new CKeysComparer(keys, true);
        m_FindComp = new CKeysComparer(keys, false);
        QSort();
    }

    /// <summary>
    /// No comparers are set here. The find and add methods pass m_FindComp, which stays null until
    /// one of the public QSort overloads runs.
    /// </summary>
    public CQKey()
        : base()
    {
        m_bSorted = false;
    }

    //----------------
    public void QSort(int[] keys) {
        m_cf = null;
        m_Keys = keys;

        m_SortComp = new CKeysComparer(keys, true);
        m_FindComp = new CKeysComparer(keys, false);
        QSort();
    }
    public void QSort(QueCompareFunc cf) {
        m_Keys = null;
        m_cf = cf;

        m_SortComp = new CCFComparer(cf, true);
        m_FindComp = new CCFComparer(cf, false);
        QSort();
    }
    //----------------
    void QSort() {
        for (int i = 0; i < Count; ++i) {
            ((IQRecord)this[i]).__CLA___SetAuxKey(i);
        }
        Sort( m_SortComp );
        m_bSorted = true;
    }

    //----------------
    public bool IsSorted() {
        return m_bSorted;
    }

    //----------------
    public void SetNotSorted() {
        m_bSorted = false;
    }


    //----------------
    public bool MatchKey(QueCompareFunc cf) {
        if (m_cf == null) {
            return false;
        }

        return m_cf.Equals( cf );
    }

    /// <summary>
    /// Needs the same length and the same values in the same positions. So {1,-2} and {1,2} differ,
    /// because the sign gives the direction.
    /// </summary>
    public bool MatchKey(int[] keys) {
        if (m_Keys == null) {
            return false;
        }
        int iSavedLen = m_Keys.Length;
        int iNewLen = keys.Length;
        if (iSavedLen != iNewLen) {
            return false;
        }
        for (int i = 0; i < iSavedLen; ++i) {
            if (m_Keys[i] != keys[i]) {
                return false;
            }
        }
        return true;
    }

    //----------------
    public bool CheckSorted(int pos) {
        if (!m_bSorted) {
            return false;
        }

        IQRecord rec = (IQRecord)this[pos];
        if (pos > 0) {
            IQRecord recPrev = (IQRecord)this[pos - 1];
            int comp = m_FindComp.Compare(recPrev, rec);
            if (comp > 0) {
                m_bSorted = false;
                m_Keys = null;
                m_cf = null;
                return false;
            }
        }

        if (pos + 1 < Count) {
            IQRecord recNext = (IQRecord)this[pos + 1];
            int comp = m_FindComp.Compare(rec, recNext);
            if (comp > 0) {
                m_bSorted = false;
                m_Keys = null;
                m_cf = null;
                return false;
            }
        }

        return true;
    }

    //----------------
    public int QAdd(IQRecord rec, int pos) {
        // -1 means append at the end.
        if (pos == -1) {
            pos = Count;
        }

        Insert(pos, rec);
        // The result is ignored here; the call only updates the sorted state.
        CheckSorted(pos);
        return pos;
    }

    //----------------
    public int QAdd(IQRecord rec) {
        // FindLast returns the index of the last equal record, or the complement of the insertion
        // point when nothing matches. With keys [1,3,3,5], adding 3 gets 2 and inserts at 3, after
        // the last 3. Adding 4 gets ~3 and also inserts at 3, ahead of the 5. Equal records
        // therefore stay in insertion order.
        int pos = FindLast(rec);
        if (pos < 0) {
            pos = ~pos;
        }
        else {
            ++pos;
        }
        QAdd( rec, pos );
        return pos;
    }

    //----------------
    int FindSimple(IQRecord rec) {
        // BinarySearch may land on any one of several equal records. When none is equal, it
        // returns the bitwise complement of the index of the next larger element.
        return BinarySearch(rec, m_FindComp);
    }
    public int FindFirst(IQRecord rec) {
        int pos = FindSimple(rec);

        // A negative value means not found and is passed through unchanged; index 0 is already the
        // first.
        if (pos <= 0) {
            return pos;
        }

        // Walks left until the previous record differs. With keys [2,5,5,5] and a hit at 3, it
        // returns 1.
        for (int i = pos; i > 0; --i) {
            if (m_FindComp.Compare( this[i - 1], this[i] ) != 0) {
                return i;
            }
        }
        return 0;
    }

    //----------------
    int FindLast(IQRecord rec) {
        int pos = FindSimple(rec);
        if (pos < 0) {
            return pos;
        }

        // Already the last element, so there is nothing to the right to scan.
        if (pos == Count - 1) {
            return pos;
        }

        for (int i = pos; i < Count - 1; ++i) {
            if (m_FindComp.Compare( this[i], this[i + 1] ) != 0) {
                return i;
            }
        }
        return Count - 1;
    }
    //----------------
    public int FindExact(IQRecord rec) {
        // Without a valid order, IndexOf scans the whole list using Equals. With one, the scan is
        // limited to the run of equal keys from FindFirst to FindLast, which finds the exact
        // record among duplicates; a run from 2 to 4 gives a count of 3.
        if (!m_bSorted) {
            return IndexOf( rec );
        }

        int first = FindFirst( rec );
        if (first < 0) {
            return -1;
        }

        int last = FindLast( rec );
        int DataLen = last + 1 - first;

        return IndexOf( rec, first, DataLen );
    }

    //----------------
    public void QDelete(int pos)
    {
        RemoveAt(pos);
    }

    //----------------
    public void QDelete(IQRecord rec)
    {
        // Does nothing when the record is absent. Removing an element leaves the rest in order, so
        // the sorted flag is not touched.
        int pos = FindExact(rec);
        if (pos < 0) {
            return;
        }
        QDelete(pos);
    }


    //--------------------------
    class CCFComparer : IComparer
    {
        QueCompareFunc  m_cf;
        bool m_bCmpAuxKey;

        public CCFComparer(QueCompareFunc cf, bool bCmpAuxKey)
        {
            m_cf = cf;
            m_bCmpAuxKey = bCmpAuxKey;
        }

        /// <summary>
        /// The delegate's result decides. Only when it reports equal, and only in the sort
        /// comparer, does the aux key set the order.
        /// </summary>
        public int Compare(Object val1, Object val2)
        {
            int res = m_cf(val1, val2);
            if (res == 0 && m_bCmpAuxKey) {
                return ((IQRecord)val1).__CLA___GetAuxKey().CompareTo( ((IQRecord)val2).__CLA___GetAuxKey() );
            }
            return res;
        }
    }

    class CKeysComparer : IComparer
    {
        private int[] m_Keys;
        private bool m_bCmpAuxKey;

        public CKeysComparer(int[] keys, bool bCmpAuxKey)
        {
            m_Keys = keys;
            m_bCmpAuxKey = bCmpAuxKey;
        }

        /// <summary>
        /// Each key is a one-based field number, and its sign gives the direction. Keys {2,-1}
        /// compare field index 1 ascending, then field index 0 descending. Only when every field
        /// ties does the aux key decide, and only in the sort comparer.
        /// </summary>
        public int Compare(Object val1, Object val2)
        {
            try
            {
                int cKeys = m_Keys.Length;
                int key;
                IQRecord rec1 = (IQRecord)val1;
                IQRecord rec2 = (IQRecord)val2;

                for (int iKey = 0; iKey < cKeys; iKey++)
                {
                    key = m_Keys[iKey];

                    short sign = 1;
                    if (key < 0)
                    {
                        key = -key;
                        sign = -1;
                    }
                    key--;

                    int res = rec1.__CLA___Compare(rec2, key);
                    res *= sign;
                    if (res != 0)
                    {
                        return res;
                    }
                }
                if (m_bCmpAuxKey) {
                    return rec1.__CLA___GetAuxKey().CompareTo( rec2.__CLA___GetAuxKey() );
                }
                return 0;
            }
            catch (Exception)
            {
                // Any failure, such as an argument that is not an IQRecord, raises an assertion
                // and then reports the two as equal.
                Trace.Assert(false);
                return 0;
            }
        }
    }
}
}
