using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using Clarion.Controls.Reports;

namespace Clarion.Controls
{
    /// <summary>
    /// The surface a report band is formatted on. Each control calls AddCtlPos with its place in
    /// the band and then draws at 0,0; page-dependent controls (page numbers, TEXT) are not drawn
    /// but added to the band's delayed list, and drawn on the page by a final surface whose origin
    /// is the band's place there.
    /// </summary>
    public class ClaGraphics : IDisposable
    {
        public Graphics m_Graphics;
        public Point m_Origin;
        public bool m_bFinal;
        private ClaMetafile m_Meta;
        private bool m_ownsGraphics;

        public ClaGraphics(ClaMetafile meta, bool bFinal)
        {
            m_Meta = meta;
            m_bFinal = bFinal;
            m_Origin = new Point(0, 0);
            m_Graphics = Graphics.FromImage(meta.m_Metafile);
            m_Graphics.PageUnit = GraphicsUnit.Pixel;
            if (!(meta.m_Metafile is System.Drawing.Imaging.Metafile))
                m_Graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
            m_ownsGraphics = true;
        }

        /// <summary>A final surface over a page, drawing at origin.</summary>
        internal ClaGraphics(Graphics page, Point origin)
        {
            m_Graphics = page;
            m_Origin = origin;
            m_bFinal = true;
            m_ownsGraphics = false;
        }

        /// <summary>The band this surface formats (none for a final surface).</summary>
        internal ClaMetafile Target
        {
            get { return m_Meta; }
        }

        /// <summary>
        /// The next control draws at x,y of the band; its span y..y+h is kept, so a split of the
        /// band does not cut through it.
        /// </summary>
        public void AddCtlPos(int x, int y, int h)
        {
            m_Graphics.ResetTransform();
            m_Graphics.TranslateTransform(x, y);
            if (m_Meta != null && h > 0)
                m_Meta.m_CtlPos.Add(new Rectangle(x, y, 0, h));
        }

        /// <summary>A page-dependent STRING, drawn when the band is placed on its page.</summary>
        public void AddDelay(STRING ctrl)
        {
            if (m_Meta != null)
                m_Meta.AddDelayed(ctrl, Point.Empty);
        }

        /// <summary>A TEXT with its content taken now, drawn when the band is placed.</summary>
        public void AddTEXT(TEXT ctrl)
        {
            if (m_Meta != null)
                m_Meta.AddDelayed(ctrl, Point.Empty);
        }

        public void Dispose()
        {
            if (m_ownsGraphics && m_Graphics != null)
            {
                m_Graphics.Flush();
                m_Graphics.Dispose();
            }
            m_Graphics = null;
        }
    }
}
