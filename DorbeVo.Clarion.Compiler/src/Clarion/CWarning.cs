/*
 * Forwards reports to CError with the warning flag set, so warnings go through the same skip,
 * forced-warning and per-position merging rules as errors, and coded warnings also through the
 * filter.
 */
using System;

namespace Clarion
{
    //======================================================
    public class CWarning : CError
    {
        //-----------------------------------------
        public static void DontReport()
        {
            // The flag is static rather than thread-static, and nothing in this class clears it.
            // After this call, every report made through CWarning on any thread is dropped.
            m_bDontReport = true;
        }

        //-----------------------------------------
        public static void Report(string strErr, CASTPosition oPos)
        {
            if (!m_bDontReport)
                CError.Report(strErr, oPos, true);
        }

        //-----------------------------------------
        public static void Report(Enum ecode, CASTPosition oPos, params string[] prms)
        {
            if (!m_bDontReport)
                CError.Report(ecode, oPos, true, prms);
        }

        //-----------------------------------------
        public static void Report(string strErr)
        {
            if (!m_bDontReport)
                CError.Report(strErr, null, true);
        }

        //-----------------------------------------
        public static void Report(Enum ecode, params string[] prms)
        {
            if (!m_bDontReport)
                CError.Report(ecode, null, true, prms);
        }

        static bool m_bDontReport;
    }
}
