/*
 * Serializable struct of three int fields, copied by value on assignment.
 */
using Clarion;using System; using System.Diagnostics;

namespace Clarion.Controls.Reports
{
    [Serializable]
    public struct ClaCtlPos
    {
        public int x;
        public int y;
        public int h;

    }

}
