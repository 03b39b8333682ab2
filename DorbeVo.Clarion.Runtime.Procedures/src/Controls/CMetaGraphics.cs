/*
 * Records Clarion-style drawing commands (lines, boxes, ellipses, arcs, chords, polygons, text,
 * pie charts and images) into an image obtained from the report's printer, so the image can be
 * drawn later onto a page. The image and a pixel-unit Graphics are created lazily by GetGraphics
 * on the first drawing call, and every drawing method outlines with a fresh pen built from the
 * current PenColor, PenWidth and PenStyle. Angles are tenths of a degree measured counterclockwise
 * from three o'clock, and are negated before they reach GDI+, which measures clockwise. GetMeta or
 * Dispose closes the Graphics, and Print draws the finished image and then drops it. The next
 * drawing call after either of these starts a new image.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing;
using System.Drawing.Drawing2D;
using Clarion.Controls.Reports;
using System.Windows.Forms;

namespace Clarion.Controls
{
    public class CMetaGraphics : IDisposable
    {
        /// <summary>
        /// Null until the first drawing call. GetMeta and Dispose set it back to null, and because
        /// GetGraphics tests only this field, the next drawing call then replaces m_Meta with a
        /// new, empty image.
        /// </summary>
        Graphics m_grGraphics;
        /// <summary>
        /// The image that drawing calls record into. Print sets it to null once the image has been
        /// drawn.
        /// </summary>
        Image m_Meta;

        Color m_PenColor = Color.Black;
        int m_PenWidth = 1;
        DashStyle m_PenStyle;
        REPORT m_rep;
        /// <summary>
        /// Text cursor used by TYPE and by SHOW when x is -1. It starts at (0,0) and is moved only
        /// by TYPE.
        /// </summary>
        int m_textx;
        int m_texty;
        /// <summary>
        /// Maps Clarion pen style numbers 0 to 6 to dash styles. Entries 0 and 6 are both Solid, so
        /// a pen set to style 6 reads back as 0. The default m_PenStyle is Solid, the enum's zero
        /// value.
        /// </summary>
        DashStyle[] m_PenStyleTrans = 
        {
            DashStyle.Solid,
            DashStyle.Dash,
            DashStyle.Dot,
            DashStyle.DashDot,
            DashStyle.DashDotDot,
            DashStyle.Custom,
            DashStyle.Solid
        };

        public CMetaGraphics(REPORT rep)
        {
            m_rep = rep;
        }

        /// <summary>
        /// Flushes and disposes the Graphics so that everything drawn so far is committed to the
        /// image. The image itself is kept and returned, and the result is null if nothing has been
        /// drawn.
        /// </summary>
        public Image GetMeta()
        {
            if ((m_Meta != null) && (m_grGraphics != null))
            {
                m_grGraphics.Flush();
                m_grGraphics.Dispose();
                m_grGraphics = null;
            }
            return m_Meta;
        }

        Image CreMeta()
        {
            // The printer's metafile, or a bitmap where metafiles are not recorded.
            return new ClaMetafile(m_rep.m_printer.CreateMeta()).m_Metafile;
        }

        /// <summary>
        /// Draws the recorded image at the origin of gr, then forgets it, so a second call draws
        /// nothing until new drawing is done. The width and height arguments are not read or
        /// changed.
        /// </summary>
        public void Print(Graphics gr, ref int width, ref int height)
        {
            if (m_Meta != null)
            {
                gr.DrawImage(GetMeta(), 0, 0);
                m_Meta = null;
            }
        }

        /// <summary>
        /// PageUnit is set to Pixel, so every coordinate passed to the drawing methods is a pixel
        /// of the created image.
        /// </summary>
        Graphics GetGraphics()
        {
            if (m_grGraphics == null)
            {
                Image m = CreMeta();
                Graphics gr = Graphics.FromImage(m);
                gr.PageUnit = GraphicsUnit.Pixel;
                m_grGraphics = gr;
                m_Meta = m;
            }
            return m_grGraphics;
        }

        public int PenWidth
        {
            get
            {
                return m_PenWidth;
            }

            set
            {
                m_PenWidth = value;
            }
        }
        public int PenColor
        {
            get
            {
                // Packs the colour as R + G*256 + B*65536. For example, pure green (0,255,0) gives
                // 65280. Whether the setter gives the same colour back depends on
                // ClaCOLOR.GetColor.
                int color = m_PenColor.R + m_PenColor.G * 256 + m_PenColor.B * 65536;
                return color;
            }
            set
            {
                m_PenColor = ClaCOLOR.GetColor(value);
            }
        }
        public int PenStyle
        {
            get
            {
                return Array.IndexOf(m_PenStyleTrans, m_PenStyle,0,7);
            }
            set
            {
                // Values outside 0..6 are ignored, and the previous style is kept.
                if (value >= 0 && value < 7)
                    m_PenStyle = m_PenStyleTrans[value];
            }
        }

        /// <summary>
        /// A new pen is built on each call, so changing a pen property affects only later drawing
        /// calls.
        /// </summary>
        Pen GetPen()
        {
            return new Pen(m_PenColor, m_PenWidth) {DashStyle = m_PenStyle} ;
        }

        public void LINE(int x, int y, int width, int height)
        {
            Graphics gr = GetGraphics();
            // width and height are offsets from the start point, not a size. LINE(10,10,50,0)
            // draws a horizontal line from (10,10) to (60,10).
            gr.DrawLine(GetPen(), x, y, x + width, y + height);
        }

        public void BOX(int x, int y, int width, int height, int color)
        {
            Rectangle rect = new Rectangle(x, y, width, height);
            Graphics grf = GetGraphics();
            grf.DrawRectangle(GetPen(), rect);
            // A colour of -1 means outline only. Otherwise the fill is painted after the outline,
            // over the same rectangle.
            if (color != -1)
            {
                Brush brush = new SolidBrush(ClaCOLOR.GetColor(color));
                grf.FillRectangle(brush, rect);
            }
        }

        public void ELLIPSE(int x, int y, int width, int height, int color)
        {
            Graphics gr = GetGraphics();
            Rectangle rect = new Rectangle(x, y, width, height);
            gr.DrawEllipse(GetPen(), rect);
            if (color != -1)
            {
                Brush brush = new SolidBrush(ClaCOLOR.GetColor(color));
                gr.FillEllipse(brush, rect);
            }
        }

        public void ARC(int x, int y, int width, int height, int startangle, int endangle)
        {
            Graphics gr = GetGraphics();
            Rectangle rect = new Rectangle(x, y, width, height);
            // Integer division drops the last digit of the tenths. startangle 0 and endangle 900
            // give a start of 0 and a sweep of -90, which is a counterclockwise quarter arc from
            // three o'clock up to twelve o'clock.
            gr.DrawArc(GetPen(), rect, (-startangle / 10), (-(endangle - startangle) / 10));
        }

        public void CHORD(int x, int y, int width, int height, int startangle, int endangle, int fill)
        {
            Graphics grf = GetGraphics();
            GraphicsPath gp = new GraphicsPath();
            Rectangle rect = new Rectangle(x, y, width, height);
            gp.AddArc(rect, (-startangle / 10), (-(endangle - startangle) / 10));
            // Closing the figure joins the two ends of the arc with a straight line, which is what
            // turns the arc into a chord.
            gp.CloseFigure();
            grf.DrawPath(GetPen(), gp);
            if (fill != -1)
            {
                Color c = ClaCOLOR.GetColor(fill);
                grf.FillPath(new System.Drawing.SolidBrush(c), gp);
            }
        }

        public void ROUNDBOX(int x, int y, int width, int height, int fill)
        {
            Rectangle rect = new Rectangle(x, y, width, height);
            Brush fillBrush = null;
            // A null brush is passed when fill is -1, for an unfilled rounded box.
            if (fill != -1)
                fillBrush = new SolidBrush(ClaCOLOR.GetColor(fill));
            Clarion.Controls.Reports.BOX.DrawRoundRect(GetGraphics(), rect, GetPen(), fillBrush);
        }

        public void BLANK(int x, int y, int width, int height)
        {
            // A width or height of -1 is widened to 100000 pixels, so the white fill runs to the
            // far edge of the image.
            if (width == -1)
                width = 100000;
            if (height == -1)
                height = 100000;

            Rectangle rect = new Rectangle(x, y, width, height);
            Brush brush = new SolidBrush(Color.White);
            GetGraphics().FillRectangle(brush, rect);
        }

        public void POLYGON(int[] coords, int fill)
        {
            Graphics grf = GetGraphics();
            // coords holds flat x,y pairs. An odd trailing value is dropped by the integer
            // division, and {0,0,10,0,5,8} gives three points.
            int nPoints = coords.Length / 2;
            Point[] points = new Point[nPoints];
            for (int i = 0; i < nPoints; i++)
            {
                points[i].X = coords[i * 2];
                points[i].Y = coords[i * 2 + 1];
            }
            grf.DrawPolygon(GetPen(), points);
            if (fill != -1)
            {
                Brush brush = new SolidBrush(ClaCOLOR.GetColor(fill));
                grf.FillPolygon(brush,points);
            }
        }

        public void SHOW(int x, int y, string text)
        {
            Graphics gr = GetGraphics();
            // Text is drawn only when the current target is a report control container, whose font
            // and colour are used. Otherwise nothing is drawn.
            CRepControlContainer t = RTLProcs.TARGET as CRepControlContainer;
            if (t != null)
            {
                // An x of -1 means: draw at the text cursor. The y argument is then ignored.
                if (x == -1)
                {
                    x = m_textx;
                    y = m_texty;
                }
                ClaFONT f = t.GetClaFont();
                Font font = f.GetFont();
                Color color = f.GetColor();
                gr.DrawString(text, font, new SolidBrush(color), new Point(x, y));
                SizeF size = gr.MeasureString(text, font);
                // This changes only the local x. Moving the text cursor is left to TYPE.
                x += (int)size.Width;
            }
        }

        public void TYPE(string text)
        {
            Graphics gr = GetGraphics();
            CRepControlContainer t = RTLProcs.TARGET as CRepControlContainer;
            if (t != null)
            {
                ClaFONT f = t.GetClaFont();
                Font font = f.GetFont();
                SizeF size = gr.MeasureString(text, font);
                Rectangle rect = t.GetArea();
                // Wraps when the text would pass the right edge of the target's area. With the
                // cursor at x 90, text 20 wide and a right edge of 100, the cursor moves to x 0
                // and down one font height before drawing.
                if (m_textx + size.Width > rect.Right)
                {
                    m_textx = 0;
                    m_texty += font.Height;
                }
                SHOW(-1, -1, text);
                m_textx += (int)size.Width;
            }
        }

        /// <summary>
        /// Returns the point on the ellipse bounded by (x,y,w,h) at the given parametric angle, in
        /// tenths of a degree, with screen y pointing down. An angle of 900 gives (x+w/2, y), the
        /// top centre.
        /// </summary>
        Point getstartpoint(int x, int y, int w, int h, int angle)
        {
            Point pt = new Point(0, 0);
            double phi = angle * (3.1415926 / 1800.0);
            int y0 = (int)(w * Math.Cos(phi) / 2.0);
            int y1 = (int)(h * Math.Sin(phi) / 2.0);
            pt.X = x + w / 2 + y0;
            pt.Y = y + h / 2 - y1;
            return pt;
        }

        /// <summary>
        /// Inverse of getstartpoint: gives the direction from the ellipse centre to pt, in tenths
        /// of a degree, over the range -900 to 2700.
        /// </summary>
        int GetAngle(int x, int y, int w, int h, Point pt)
        {
            double dx = pt.X - (x + w / 2);
            double dy = (y + h / 2) - pt.Y;

            // A point within one pixel of the vertical centre line returns 900 or -900 directly,
            // which avoids dividing by a dx near zero.
            if ((dx > -1.0) && (dx < 1.0))
            {
                if (dy > 0)
                    return 900;
                return -900;
            }

            double a = Math.Atan(dy / dx);
            int i = (int)(a * (1800.0 / 3.1415926));
            // Atan covers only -900..900, so points left of the centre are moved into the
            // 900..2700 range. A point straight left gives 0 + 1800 = 1800.
            if (dx < 0)
                i += 1800;
            return i;
        }

        /// <summary>
        /// Flattens points into the x,y pair layout that POLYGON expects.
        /// </summary>
        int[] PointsToArray(Point[] points)
        {
            int n = points.Length;
            int[] ret = new int[n * 2];
            for (int i = 0; i < n; i++)
            {
                ret[i * 2] = points[i].X;
                ret[i * 2 + 1] = points[i].Y;
            }
            return ret;
        }

        /// <summary>
        /// Draws a pie chart in which each delta is a slice size and wholevalue is a full circle,
        /// with values running clockwise from twelve o'clock. Slice i is filled with colors[i]. A
        /// positive depth draws the pie as a disc of that thickness, with visible side walls and
        /// cut faces.
        /// </summary>
        public void PIE(int x, int y, int w, int h, int[] deltas, int[] colors, int depth, int wholevalue, int startangle)
        {
            int n = deltas.Length;
            int m = colors.Length;

            // n is taken from the shorter of deltas and colors, and trailing zero slices are
            // dropped.
            if (n > m) n = m;
            while (n > 0 && deltas[n - 1] == 0) n--;

            int sum = 0;
            for (int i = 0; i < n; i++) sum += deltas[i];
            // The whole circle is never smaller than the slices' total. With all slices zero and
            // wholevalue 0, nothing is drawn.
            if (wholevalue < sum)
                wholevalue = sum;
            if (wholevalue == 0) return;

            startangle %= wholevalue;
            // e is where the last slice ends. For deltas {10,20}, a wholevalue of 100 and a
            // startangle of 0, e is 30.
            int e = (startangle + sum) % wholevalue;
            bool hasrightedge = false;
            if (depth > 0)
            {
                // The top ellipse is made shorter by depth, so the disc with its walls fits the
                // requested height.
                h -= depth;
                if (sum != wholevalue)
                {
                    Point[] pts = new Point[4];

                    pts[0].X = x + w / 2;
                    pts[0].Y = y + h / 2;
                    pts[3].X = pts[0].X;
                    pts[3].Y = pts[0].Y + depth;

                    // The flat cut faces matter only when the pie is not full. A gap end that lies
                    // in the first half of the circle (e*2 < wholevalue, the right side) shows the
                    // last slice's face. The example above gives 60 < 100, so that face is drawn
                    // in colors[n-1].
                    if (e + e < wholevalue)
                    {
                        pts[1] = getstartpoint(x, y, w, h, -(int)(e * 3600L / wholevalue) + 900);
                        pts[2].X = pts[1].X;
                        pts[2].Y = pts[1].Y + depth;
                        POLYGON(PointsToArray(pts), colors[n - 1]);
                        hasrightedge = true;
                    }
                    // A gap start that lies in the second half (the left side) shows the first
                    // slice's face, in colors[0].
                    if (startangle + startangle > wholevalue)
                    {
                        pts[1] = getstartpoint(x, y, w, h, -(int)(startangle * 3600L / wholevalue) + 900);
                        pts[2].X = pts[1].X;
                        pts[2].Y = pts[1].Y + depth;
                        POLYGON(PointsToArray(pts), colors[0]);
                    }
                }
            }

            // When the right-hand face was drawn, slices are painted from the last back to the
            // first, otherwise from the first forward. Slices painted later cover earlier ones
            // where they overlap. In both loops the first argument passed to pieslice is the
            // larger value.
            if (hasrightedge)
            {
                while (n-- != 0)
                {
                    if (deltas[n] != 0)
                        pieslice(x, y, w, h, e, e - deltas[n], depth, colors[n], wholevalue);
                    e -= deltas[n];
                }
            }
            else
            {
                for (int i = 0; i < n; i++)
                {
                    if (deltas[i] != 0)
                        pieslice(x, y, w, h, startangle + deltas[i], startangle, depth, colors[i], wholevalue);
                    startangle += deltas[i];
                }
            }
        }

        /// <summary>
        /// Converts value positions to angles with angle = 900 - value*3600/wholevalue. With a
        /// wholevalue of 100, values 10 and 0 become 540 and 900. The side wall is drawn before the
        /// top face so the top covers it. The angles pass through getstartpoint and GetAngle so
        /// that the arc ends match the drawn points on the ellipse. The end is kept at or above the
        /// start by adding 3600.
        /// </summary>
        void pieslice(int x, int y, int w, int h, int start, int end, int depth, int fill, int wholevalue)
        {
            Color color = ClaCOLOR.GetColor(fill);
            start = (int)(start * 3600L / wholevalue);
            start = -start + 900; /* convert from engineering format */
            end = (int)(end * 3600L / wholevalue);
            end = -end + 900;

            if (depth > 0)
                piedrop(x, y, w, h, start, end, depth, color);

            Rectangle rc = new Rectangle(x, y, w, h);
            Graphics gr = GetGraphics();

            Point pt0 = getstartpoint(x, y, w, h, start);
            int k = GetAngle(x, y, w, h, pt0);
            Point pt1 = getstartpoint(x, y, w, h, end);
            int l = GetAngle(x, y, w, h, pt1);
            if (l < k)
                l += 3600;

            gr.FillPie(new System.Drawing.SolidBrush(color), rc, (-k / 10), (-(l - k) / 10));
            gr.DrawPie(GetPen(), rc, (-k / 10), (-(l - k) / 10));
        }

        /// <summary>
        /// Draws the visible side wall below a slice. Angles are first normalised to 0..3599.
        /// </summary>
        void piedrop(int x, int y, int w, int h, int start, int end, int depth, Color fill)
        {
            while (start < 0) start += 3600;
            start %= 3600;
            while (end < 0) end += 3600;
            end %= 3600;

            // Only the lower half (1800..3600) has a visible wall. The slice is clipped to it, and
            // the call returns without drawing when the slice lies wholly in the upper half.
            if (start < 1800)
            {
                if (end < 1800 && start < end) return;
                start = 1800;
            }
            if (end < 1800)
            {
                if (start < end) return;
                end = 0;
            }

            GraphicsPath path = new GraphicsPath();

            Point pt0 = getstartpoint(x, y, w, h, start);
            Point pt1 = getstartpoint(x, y, w, h, end);
            int a0 = GetAngle(x, y, w, h, pt0);
            int a1 = GetAngle(x, y, w, h, pt1);
            if (a1 < a0)
                a1 += 3600;

            // The outline runs along the top arc, down the end edge by depth, back along the lower
            // arc with the opposite sweep, and up the start edge, which closes the wall.
            path.AddArc(x, y, w, h, (-a0 / 10), (-(a1 - a0) / 10));
            path.AddLine(pt1.X, pt1.Y, pt1.X, pt1.Y + depth);
            path.AddArc(x, y + depth, w, h, (-a1 / 10), ((a1 - a0) / 10));
            path.AddLine(pt0.X, pt0.Y + depth, pt0.X, pt0.Y);

            Graphics gr = GetGraphics();

            gr.FillPath(new System.Drawing.SolidBrush(fill), path);
            gr.DrawPath(GetPen(), path);
        }

        public void IMAGE(int x, int y, int width, int height, string filename)
        {
            // The file is loaded again on every call.
            Image image = Image.FromFile(filename);
            Clarion.Controls.Reports.IMAGE.Draw(GetGraphics(), image, new Rectangle(x, y, width, height), false, false);
        }

        public void Flush()
        {
            if (m_grGraphics != null)
                m_grGraphics.Flush();
        }

        /// <summary>
        /// Closes only the Graphics. The recorded image stays in m_Meta for GetMeta or Print.
        /// </summary>
        public void Dispose()
        {
            if (m_grGraphics != null)
            {
                m_grGraphics.Flush();
                m_grGraphics.Dispose();
                m_grGraphics = null;
            }
        }
    }
}
