/*
 * Small helper types for report layout. ClaRESET and ClaTALLY hold break and container references.
 * skiplist and resizelist record vertical regions from top to bottom and shift them as other
 * regions are removed or resized. splitdesc is a plain record of split state.
 */
using System.Collections;
using System.Windows.Forms;
using System.Web;

namespace Clarion.Controls.Reports
{
    public class ClaRESET
    {
        BREAK m_Break;
        public ClaRESET(BREAK br)
        {
            m_Break = br;
        }

        public BREAK BreakValue
        {
            get
            {
                return m_Break;
            }
            set
            {
                m_Break = value;
            }
        }
    }

    public class ClaTALLY
    {
        CRepControlContainer[] m_Points;
        public ClaTALLY(params CRepControlContainer[] points)
        {
            m_Points = points;
        }

        public CRepControlContainer[] Points
        {
            get
            {
                return m_Points;
            }
        }
    }

    public class skipdesc
    {
        public int top;
        public int bottom;

        public skipdesc(int t, int b)
        {
            top = t;
            bottom = b;
        }
    }

    public class resizedesc : skipdesc
    {
        public int delta;

        /// <summary>
        /// delta is the change in bottom edge. A region 10..40 that grows to 10..55 has a delta of
        /// 15.
        /// </summary>
        public resizedesc(int t, int ob, int nb) : base(t, ob)
        {
            delta = nb - ob;
        }
    }

    public class skiplist : ArrayList
    {
        public void addregion(int t, int b)
        {
            Add(new skipdesc(t, b));
        }

        /// <summary>
        /// Half-open test: regions that only touch do not overlap. A region 10..20 against 20..30
        /// gives false.
        /// </summary>
        public bool findoverlap(int t, int b)
        {
            int i = this.Count;

            while (i-- > 0)
            {
                skipdesc p = (skipdesc)this[i];
                if (p.top < b && p.bottom > t)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Removes the span t..b. Regions at or below b move up by its height, so 30..50 with
        /// 10..20 removed becomes 20..40. Regions starting inside the span are pulled to t, so
        /// 15..25 becomes 10..15. Regions starting above t are left unchanged.
        /// </summary>
        public void skipregion(int t, int b)
        {
            int delta = b - t;

            int i = this.Count;
            while (i-- > 0)
            {
                skipdesc p = (skipdesc)this[i];
                if (p.top >= b)
                {
                    p.bottom -= delta;
                    p.top -= delta;
                }
                else if (p.top >= t)
                {
                    if (p.bottom <= b)
                        p.bottom = t;
                    else
                        p.bottom -= delta;
                    p.top = t;
                }
            }
        }
    }

    public class resizelist : skiplist
    {
        public void addregion(int t, int ob, int nb)
        {
            Add(new resizedesc(t, ob, nb));
        }

        /// <summary>
        /// Applies s.delta to every other region. Those at or below s's old bottom move by s.delta:
        /// 150..170 after s grows by 20 becomes 170..190. Those starting inside s have s.delta
        /// subtracted from their own delta. Entries are cast to resizedesc, so only the
        /// three-argument addregion may be used on this list.
        /// </summary>
        public void resizeregion(resizedesc s)
        {
            int ddelta = -s.delta;
            int i = Count;

            while (i-- > 0)
            {
                resizedesc g = (resizedesc)this[i];
                if (g != s)
                {
                    if (g.top >= s.bottom)
                    {
                        g.bottom -= ddelta;
                        g.top -= ddelta;
                    }
                    else if (g.top >= s.top)
                        g.delta += ddelta;
                }
            }
        }
    }

    public class splitdesc
    {
        public int line;
        public int newline;
        public bool play1;
        public bool play2;
        public bool target1;
        public int lastsplitpoint;

        public ClaCtlPos pos = default(ClaCtlPos);
    }
}
