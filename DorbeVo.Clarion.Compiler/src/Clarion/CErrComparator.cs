/*
 * Orders errors by ascending token Index, so sorted lists follow token order rather than report
 * order. Entries reported without a position have Index 0 and sort first.
 */
using System.Collections.Generic;

namespace Clarion
{
    //======================================================
    internal class CErrComparator : IComparer<CCompilerError>
    {
        //-----------------------------------------
        public int Compare(CCompilerError oErrX, CCompilerError oErrY)
        {
            return oErrX.Index.CompareTo(oErrY.Index);
        }
    }
}
