/*
 * Aggregate kinds; FN_NA, value zero, is the enum default.
 */
using System; using System.Diagnostics;
using Clarion;

namespace Clarion.Controls.Reports
{
    public enum EAggrFunc
    {
        FN_NA     , FN_CNT    , FN_SUM    , FN_AVE    , FN_MIN    , FN_MAX    , FN_PAGENO
    }

}
