/*
 * Represents a straight line control: the validator lists the attributes a LINE may declare, and
 * Draw strokes one segment with the inherited pen.
 */
using Clarion.Controls.Reports;
namespace Clarion.Controls.Windows
{
    public class LINE : CWinGraphicControl
    {
        public static CValidator GetValidator()
        {
            CGenericValidator val = new CGenericValidator(typeof(LINE), false, new object[] {
                    "LINE",
                    "AT",
                    "USE",
                    "DISABLE",
                    "COLOR",
                    "FULL",
                    "SCROLL",
                    "HIDE",
                    "LINEWIDTH",
                    "LAYOUT" }
                    );
            return val;
        }
        public override bool Draw(ClaGraphics cgr)
        {
            // Runs from (0,0) to the area's (Width, Height). A zero height draws a horizontal
            // line, and negative sizes point the line up or to the left.
            cgr.m_Graphics.DrawLine(GetPen(), 0, 0, m_Area.Width, m_Area.Height);
            return true;
        }
    }
}
