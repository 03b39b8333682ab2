/*
 * Pen line styles, numbered from zero in declared order.
 */
using System; using System.Diagnostics;
using Clarion;

namespace Clarion.Controls
{
    public enum EPenStyle
    {
        solid, dash, dot, dashdot, dashdotdot, nl, insideframe
    }

}
