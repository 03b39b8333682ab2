/*
 * Holds a start and an end character position in a struct with sequential layout, so its two ints
 * sit in memory in declaration order.
 */
using System.Windows.Forms;

namespace Clarion.Controls
{
    /***************************************************************************/
    /*                         CHARRANGE.CS                                    */
    /***************************************************************************/

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public struct CharRange
    {
        public int m_nStartPos;
        public int m_nEndPos;

        public CharRange(int start, int end)
        {
            m_nStartPos = start;
            m_nEndPos = end;
        }
    };
}
