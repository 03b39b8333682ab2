using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using Clarion.Controls.Reports;

namespace Clarion.Controls
{
    /// <summary>
    /// A formatted report band: its drawing, the controls drawn later on the page (page numbers,
    /// TEXT) and the spans of the controls drawn. The drawing is recorded in the metafile the
    /// printer made; where metafiles cannot be recorded (libgdiplus), it goes to a transparent
    /// bitmap of the same frame and resolution instead.
    /// </summary>
    public class ClaMetafile
    {
        /// <summary>A delayed control and the shift of its area from where the band put it.</summary>
        internal class DelayedCtl
        {
            public CRepControl m_Ctrl;
            public Point m_Offset;

            public DelayedCtl(CRepControl ctrl, Point offset)
            {
                m_Ctrl = ctrl;
                m_Offset = offset;
            }
        }

        public Image m_Metafile;
        public ArrayList m_DelayList = new ArrayList();
        internal ArrayList m_CtlPos = new ArrayList();

        public ClaMetafile(Metafile mf)
        {
            if (ClaPrinter.RecordsMeta)
            {
                m_Metafile = mf;
            }
            else
            {
                Bitmap bmp = new Bitmap(Math.Max(1, mf.Width), Math.Max(1, mf.Height), PixelFormat.Format32bppArgb);
                bmp.SetResolution(ClaPrinter.MetaDpiX, ClaPrinter.MetaDpiY);
                m_Metafile = bmp;
                mf.Dispose();
            }
        }

        internal void AddDelayed(CRepControl ctrl, Point offset)
        {
            m_DelayList.Add(new DelayedCtl(ctrl, offset));
        }

        /// <summary>Draws the band with its top left corner at x,y.</summary>
        public void Play(Graphics g, int x, int y)
        {
            Draw(g, x, y, Rectangle.Empty);
        }

        /// <summary>Draws the delayed controls for a band placed at pt.</summary>
        public void PaintDelayed(Graphics g, Point pt)
        {
            foreach (DelayedCtl dc in m_DelayList)
            {
                ClaGraphics final = new ClaGraphics(g, new Point(pt.X + dc.m_Offset.X, pt.Y + dc.m_Offset.Y));
                dc.m_Ctrl.Print(final);
            }
        }

        /// <summary>
        /// Copies the band into gr without the rows skipdesc.top..bottom (a skipped region); where
        /// top is below bottom (a grown region) the rows from bottom down move down to top instead.
        /// Delayed controls and control spans move with their rows.
        /// </summary>
        public void DoSkip(ClaGraphics gr, skipdesc sk)
        {
            int keep = Math.Min(sk.top, sk.bottom);
            int shift = sk.top - sk.bottom;
            Draw(gr.m_Graphics, 0, 0, new Rectangle(0, 0, Width, keep));
            Draw(gr.m_Graphics, 0, shift, new Rectangle(0, sk.bottom, Width, Math.Max(0, Height - sk.bottom)));

            ClaMetafile target = gr.Target;
            foreach (DelayedCtl dc in m_DelayList)
            {
                int top = dc.m_Ctrl.m_Area.Y + dc.m_Offset.Y;
                if (top < keep)
                    target.AddDelayed(dc.m_Ctrl, dc.m_Offset);
                else if (top >= sk.bottom)
                    target.AddDelayed(dc.m_Ctrl, new Point(dc.m_Offset.X, dc.m_Offset.Y + shift));
            }
            foreach (Rectangle r in m_CtlPos)
            {
                if (r.Y < keep)
                    target.m_CtlPos.Add(r);
                else if (r.Y >= sk.bottom)
                    target.m_CtlPos.Add(new Rectangle(r.X, r.Y + shift, 0, r.Height));
            }
        }

        /// <summary>
        /// Cuts the band in two at splitpoint, or higher up where a control would be cut through
        /// (unless that leaves nothing in front): the part above goes to front, the rest, moved to
        /// the top, to back. A TEXT across the cut is split between the two. Returns the height of
        /// the front part.
        /// </summary>
        public int Split(ClaGraphics front, ClaGraphics back, int splitpoint)
        {
            int cut = splitpoint;
            bool moved = true;
            while (moved)
            {
                moved = false;
                foreach (Rectangle r in m_CtlPos)
                {
                    if (r.Y > 0 && r.Y < cut && r.Bottom > cut)
                    {
                        cut = r.Y;
                        moved = true;
                    }
                }
            }
            if (cut <= 0)
                cut = splitpoint;

            Draw(front.m_Graphics, 0, 0, new Rectangle(0, 0, Width, cut));
            Draw(back.m_Graphics, 0, -cut, new Rectangle(0, cut, Width, Math.Max(0, Height - cut)));

            foreach (DelayedCtl dc in m_DelayList)
            {
                int top = dc.m_Ctrl.m_Area.Y + dc.m_Offset.Y;
                if (top >= cut)
                {
                    back.Target.AddDelayed(dc.m_Ctrl, new Point(dc.m_Offset.X, dc.m_Offset.Y - cut));
                    continue;
                }
                front.Target.AddDelayed(dc.m_Ctrl, dc.m_Offset);
                TEXT txt = dc.m_Ctrl as TEXT;
                if (txt != null && top + txt.GetAreaReal(front.m_Graphics).Height > cut)
                {
                    TEXT rest = txt.Split(front.m_Graphics, cut - top);
                    back.Target.AddDelayed(rest, new Point(dc.m_Offset.X, 0));
                }
            }
            foreach (Rectangle r in m_CtlPos)
            {
                if (r.Y < cut)
                    front.Target.m_CtlPos.Add(r);
                else
                    back.Target.m_CtlPos.Add(new Rectangle(r.X, r.Y - cut, 0, r.Height));
            }
            return cut;
        }

        private int Width
        {
            get { return m_Metafile.Width; }
        }

        private int Height
        {
            get { return m_Metafile.Height; }
        }

        /// <summary>
        /// Draws the rows of source (all when empty) at their own place moved by x,y, pixel for
        /// pixel.
        /// </summary>
        private void Draw(Graphics g, int x, int y, Rectangle source)
        {
            if (source.IsEmpty)
                source = new Rectangle(0, 0, Width, Height);
            if (source.Width <= 0 || source.Height <= 0)
                return;
            System.Drawing.Drawing2D.Matrix transform = g.Transform;
            g.ResetTransform();
            Rectangle dest = new Rectangle(source.X + x, source.Y + y, source.Width, source.Height);
            g.DrawImage(m_Metafile, dest, source, GraphicsUnit.Pixel);
            g.Transform = transform;
        }
    }
}
