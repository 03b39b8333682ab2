/*
 * Bit flags for report bands and their options. Each member is a distinct single bit, so flags
 * combine with OR and are tested with AND; NA (zero) means none.
 */
using System; using System.Diagnostics;
using Clarion;

namespace Clarion.Controls.Reports
{
    [Flags]
    public enum PRFlags
    {
        NA            =   0,
        PRFgroupheader=1<<0,
        PRFgroupfooter=1<<1,
        PRFprintalone =1<<2,
        PRFpageheader =1<<3,
        PRFpagefooter =1<<4,
        PRFbesidenext =1<<5,
        PRFabsolute   =1<<6,
        PRFprinttogether= 1 << 7,

        PRFgroupbreak = 1 << 8,
    }

}
