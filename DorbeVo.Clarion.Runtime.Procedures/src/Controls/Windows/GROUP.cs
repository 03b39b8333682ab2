/*
 * Implements a group control: a container with a caption and an optional box around its children.
 * The validator lists the attributes a GROUP may declare. Init passes initialisation on to each
 * child. Draw, when BOXED is set, outlines the area with a gap in the top edge for the caption,
 * and always continues with the base drawing. The boxed, trn and text properties are exchanged as
 * 1/0 integers or strings through SetProperty and GetProperty.
 */
using Clarion.Controls.Reports;
using System.Drawing;
using System;
namespace Clarion.Controls.Windows
{
    public class GROUP : CWinControlContainer
    {
        public static CValidator GetValidator()
        {
            CGenericValidator val = new CGenericValidator(typeof(GROUP), true, new object[] {
                    "GROUP",
                    "AT",
                    "CURSOR",
                    "USE",
                    "LAYOUT",
                    "DISABLE",
                    "KEY",
                    "MSG",
                    "HLP",
                    "FONT",
                    "TIP",
                    "BOXED",
                    "FULL",
                    "SCROLL",
                    "HIDE",
                    "ALRT",
                    "SKIP",
                    "DROPID",
                    "COLOR",
                    "BEVEL",
                    "TRN"}
                    );
            return val;
        }
        /// <summary>
        /// Caption text; the parameterless constructor sets it to empty, and GetProperty reports
        /// null as an empty string.
        /// </summary>
        private string m_Text;
        /// <summary>
        /// Decides whether Draw paints the frame and caption.
        /// </summary>
        private bool m_bBoxed = false;
        public GROUP(string text)
        {
            m_Text = text;
        }
        public GROUP()
            : this(string.Empty)
        {
        }
        [ClaAttribute]
        public bool BOXED
        {
            get { return m_bBoxed; }
            set { m_bBoxed = value; }
        }
        [ClaAttribute]
        public CBevel BEVEL { get { return null;} set {} }
        /// <summary>
        /// Calls Init on every child in ClaControls, in collection order.
        /// </summary>
        public override void Init()
        {
            foreach (CWinControl wch in ClaControls)
            {
                wch.Init();
            }
        }
        /// <summary>
        /// Uses the average font height as the indent, for example 16. The caption is drawn at x=16
        /// with that height, and the frame top is lowered by half the indent (8) so the top edge
        /// runs through the caption. The gap spans from 8 to 8+16+captionWidth: a 50-pixel caption
        /// leaves x 8..74 open. With an empty caption, width stays 0, the left segment is skipped,
        /// and the top edge is drawn across the full width.
        /// </summary>
        public override bool Draw(ClaGraphics cgr)
        {
            if (m_bBoxed)
            {
                Graphics g = cgr.m_Graphics;
                Rectangle rect;
                Rectangle text = new Rectangle(0, 0, 0, 0);
                int iIndent = (int)GetAveFontSize(g).Height;

                rect = m_Area;
                rect.X = 0;
                rect.Y = 0;
                SetDefaultSize(ref rect, g);
                text.Y = rect.Y;
                text.X = rect.X + iIndent;
                text.Height = iIndent;
                text.Width = rect.Right - 2 * iIndent;

                FormatOutText(g, m_Text, text, 0, 0);
                rect.Y += iIndent / 2;
                rect.Height -= iIndent / 2;

                uint width = 0;
                if (m_Text.Length > 0)
                {
                    SizeF sz = g.MeasureString(m_Text, GetFont());
                    // Adds one pixel to the measured width so the gap is not narrower than the
                    // text.
                    width = (uint)sz.Width + 1;
                }
                // Caps the gap so that it plus the indent never exceeds the frame width.
                if (width + iIndent > rect.Width)
                    width = (uint)(rect.Width - iIndent);



                ClaFONT cfont = this.GetClaFont();

                Pen pen = new Pen(cfont.GetColor(), 1);

                int left = 0, right = 0;
                if (width > 0)
                {
                    left = iIndent / 2;
                    right = left + iIndent + (int)width;
                }
                if (left > 0)
                    g.DrawLine(pen, rect.Left + left, rect.Top, rect.Left, rect.Top);
                g.DrawLine(pen, rect.Left, rect.Top, rect.Left, rect.Bottom);
                g.DrawLine(pen, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
                g.DrawLine(pen, rect.Right, rect.Bottom, rect.Right, rect.Top);
                // The Math.Min stops the right top segment from ending past the right edge.
                g.DrawLine(pen, rect.Right, rect.Top, Math.Min(rect.Left + right, rect.Right), rect.Top);
            }
            // Runs whether or not the box was drawn, and its result is what Draw returns.
            return base.Draw(cgr);
        }

        /// <summary>
        /// The base class gets the first chance. The value is converted to int before the switch,
        /// so the conversion also runs when text is being set. Any nonzero value turns boxed or trn
        /// on; text is stored through ToString. Other properties return false.
        /// </summary>
        protected override bool SetProperty(
EProp prop,
object val)
        {
            bool ret = base.SetProperty(prop, val);
            if (ret == false)
            {
                int i = Clarion.RTLSupport.CastObjectToInt(val);
                switch (prop)
                {
                    case EProp.boxed:
                        m_bBoxed = !(i == 0);
                        break;
                    case EProp.trn:
                        // m_bTrn is not declared in GROUP and comes from a base class.
                        m_bTrn = !(i == 0);
                        break;
                    case EProp.text:
                        {
                            string sVal = val.ToString();
                            m_Text = sVal;
                        }
                        break;
                    default:
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Boolean flags are reported as 1 or 0, as SetProperty accepts them.
        /// </summary>
        protected override object GetProperty(EProp prop)
        {
            switch (prop)
            {
                case EProp.boxed:
                    return m_bBoxed ? 1 : 0;
                case EProp.trn:
                    return m_bTrn ? 1 : 0;
                case EProp.text:
                    if (m_Text == null)
                        return "";
                    return m_Text;
                default:
                    return base.GetProperty(prop);
            }
        }
    }
}
