using System.Collections;

namespace Clarion.Controls.Reports
{
    /// <summary>
    /// Tallies held back until their band is placed on a page: each entry is a STRING with the
    /// value it had when the band was formatted (page totals and page-reset fields). Bands,
    /// breaks and print records carry them from formatting to the page.
    /// </summary>
    public class delayinfo
    {
        private ArrayList m_delays = new ArrayList();

        /// <summary>Holds back a tally of ctrl with the value it has now.</summary>
        public void delay(STRING ctrl, ClaAny val)
        {
            m_delays.Add(new delayrec(ctrl, val));
        }

        /// <summary>Takes over copies of the held-back tallies of other, in place of its own.</summary>
        public void delay(delayinfo other)
        {
            kill();
            adddelay(other);
        }

        /// <summary>Adds copies of the held-back tallies of other to its own.</summary>
        public void adddelay(delayinfo other)
        {
            if (other == null || other == this)
                return;
            foreach (delayrec dr in other.m_delays)
                m_delays.Add(new delayrec(dr));
        }

        public bool delayed()
        {
            return m_delays.Count > 0;
        }

        /// <summary>Runs the held-back tallies once, now that the page is known.</summary>
        public void dodelayedtally()
        {
            ArrayList delays = m_delays;
            m_delays = new ArrayList();
            foreach (delayrec dr in delays)
                dr.tally();
        }

        public void kill()
        {
            m_delays.Clear();
        }
    }
}
