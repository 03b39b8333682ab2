/*
 * Combinable bit flags for control layout options; each member is one distinct bit, and NA (zero)
 * means no flag is set.
 */
using System; using System.Diagnostics;
using Clarion;

namespace Clarion.Controls
{
    [Flags]
    public enum CtrlFlags
    {
        NA          =   0, 
        DFalone     =   1, 
        DFtogether  =   2,
        DFabsolute  =   4, 
        DFhide      =   8, 
        DFlandscape = 0x10, 
        DFskip      = 0x20,
    }


}
