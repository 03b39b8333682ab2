using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Clarion
{
    /// <summary>
    /// The Windows calls of the List control (scrolling its areas) and of the report TEXT control
    /// (formatting a rich edit box onto a device context). Where user32 is not there, the same
    /// result comes through Windows Forms: the scrolled area is repainted, and the text is laid
    /// out and drawn with the box's own font, colour and alignment.
    /// </summary>
    internal static class NativeMethods
    {
        private static readonly bool s_windows = Path.DirectorySeparatorChar == '\\';

        public const int SW_INVALIDATE = 0x0002;
        public const int EM_GETLINECOUNT = 0x00BA;
        public const int EM_FORMATRANGE = 0x0400 + 57;
        public const int EM_DISPLAYBAND = 0x0400 + 51;

        public static readonly HandleRef NullHandleRef = new HandleRef(null, IntPtr.Zero);

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public RECT(Rectangle r)
            {
                left = r.Left;
                top = r.Top;
                right = r.Right;
                bottom = r.Bottom;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public class COMRECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public COMRECT(Rectangle r)
            {
                left = r.Left;
                top = r.Top;
                right = r.Right;
                bottom = r.Bottom;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CHARRANGE
        {
            public int cpMin;
            public int cpMax;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct FORMATRANGE
        {
            public IntPtr hdc;
            public IntPtr hdcTarget;
            public RECT rc;
            public RECT rcPage;
            public CHARRANGE chrg;
        }

        /// <summary>Pixels at the given dots per inch to twips (1/1440 inch).</summary>
        public static float ToTwips(float pixels, float dpi)
        {
            return pixels * 1440f / dpi;
        }

        /// <summary>Twips to pixels at the given dots per inch.</summary>
        public static int FromTwips(int twips, float dpi)
        {
            return (int)Math.Round(twips * dpi / 1440f);
        }

        [DllImport("user32.dll", EntryPoint = "ScrollWindowEx")]
        private static extern int ScrollWindowExW(HandleRef hWnd, int nXAmount, int nYAmount, COMRECT rectScrollRegion, ref RECT rectClip, HandleRef hrgnUpdate, ref RECT prcUpdate, int flags);

        public static int ScrollWindowEx(HandleRef hWnd, int nXAmount, int nYAmount, COMRECT rectScrollRegion, ref RECT rectClip, HandleRef hrgnUpdate, ref RECT prcUpdate, int flags)
        {
            if (s_windows)
                return ScrollWindowExW(hWnd, nXAmount, nYAmount, rectScrollRegion, ref rectClip, hrgnUpdate, ref prcUpdate, flags);
            // The moved area is drawn again in its new place.
            Control control = hWnd.Wrapper as Control ?? Control.FromHandle(hWnd.Handle);
            if (control != null && (nXAmount != 0 || nYAmount != 0))
            {
                Rectangle area = Rectangle.FromLTRB(rectClip.left, rectClip.top, rectClip.right, rectClip.bottom);
                prcUpdate = rectClip;
                control.Invalidate(area);
            }
            return 1;
        }

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessageW(IntPtr hWnd, int msg, int wParam, int lParam);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessageW(IntPtr hWnd, int msg, int wParam, ref FORMATRANGE lParam);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessageW(IntPtr hWnd, int msg, int wParam, ref RECT lParam);

        public static int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam)
        {
            if (s_windows)
                return SendMessageW(hWnd, msg, wParam, lParam);
            RichTextBox box = Control.FromHandle(hWnd) as RichTextBox;
            if (box != null && msg == EM_GETLINECOUNT)
                return box.TextLength == 0 ? 1 : box.GetLineFromCharIndex(box.TextLength) + 1;
            // EM_FORMATRANGE with no range only frees what the box cached: nothing is cached here.
            return 0;
        }

        public static int SendMessage(IntPtr hWnd, int msg, int wParam, ref RECT lParam)
        {
            if (s_windows)
                return SendMessageW(hWnd, msg, wParam, ref lParam);
            // EM_DISPLAYBAND: the band was already drawn when it was formatted for display.
            return 1;
        }

        public static int SendMessage(IntPtr hWnd, int msg, int wParam, ref FORMATRANGE lParam)
        {
            if (s_windows)
                return SendMessageW(hWnd, msg, wParam, ref lParam);
            RichTextBox box = Control.FromHandle(hWnd) as RichTextBox;
            if (box == null || msg != EM_FORMATRANGE)
                return 0;
            return FormatRange(box, wParam != 0, ref lParam);
        }

        /// <summary>
        /// Lays out the characters chrg.cpMin..cpMax of the box in the band rc (twips), word
        /// wrapped at its width. Lines are taken while they fit, but always at least one; rc.bottom
        /// becomes the bottom of the last line taken. Draws them when render is set. Returns the
        /// index of the first character not taken.
        /// </summary>
        private static int FormatRange(RichTextBox box, bool render, ref FORMATRANGE fmt)
        {
            string text = box.Text;
            int start = Math.Max(0, Math.Min(fmt.chrg.cpMin, text.Length));
            int end = fmt.chrg.cpMax < 0 ? text.Length : Math.Min(fmt.chrg.cpMax, text.Length);
            if (start >= end)
            {
                fmt.rc.bottom = fmt.rc.top;
                return text.Length;
            }

            using (Graphics g = Graphics.FromHdc(fmt.hdc))
            {
                float dpix = g.DpiX, dpiy = g.DpiY;
                int width = Math.Max(1, FromTwips(fmt.rc.right - fmt.rc.left, dpix));
                int height = FromTwips(fmt.rc.bottom - fmt.rc.top, dpiy);
                Font font = box.Font;
                int lineHeight = (int)Math.Ceiling(font.GetHeight(g));
                StringFormat sf = new StringFormat(StringFormat.GenericTypographic);
                sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;

                int pos = start, used = 0;
                float left = FromTwips(fmt.rc.left, dpix), top = FromTwips(fmt.rc.top, dpiy);
                using (Brush brush = new SolidBrush(box.ForeColor))
                {
                    while (pos < end && (used == 0 || used + lineHeight <= height))
                    {
                        int lineEnd = NextLineBreak(g, font, sf, text, pos, end, width);
                        string line = text.Substring(pos, lineEnd - pos).TrimEnd('\r', '\n');
                        if (render)
                        {
                            float x = left;
                            float w = g.MeasureString(line, font, PointF.Empty, sf).Width;
                            if (box.SelectionAlignment == HorizontalAlignment.Right)
                                x = left + width - w;
                            else if (box.SelectionAlignment == HorizontalAlignment.Center)
                                x = left + (width - w) / 2;
                            g.DrawString(line, font, brush, x, top + used, sf);
                        }
                        used += lineHeight;
                        pos = lineEnd;
                    }
                }
                fmt.rc.bottom = fmt.rc.top + (int)ToTwips(used, dpiy);
                return pos;
            }
        }

        /// <summary>
        /// The end of the display line that starts at pos: just after a line break, or after the
        /// last word that fits in width (a word longer than the width is cut).
        /// </summary>
        private static int NextLineBreak(Graphics g, Font font, StringFormat sf, string text, int pos, int end, int width)
        {
            int lastFit = -1;
            for (int i = pos; i < end; i++)
            {
                char c = text[i];
                if (c == '\n')
                    return i + 1;
                if (c == ' ' || c == '\t' || i == end - 1)
                {
                    int candidate = i + 1;
                    if (g.MeasureString(text.Substring(pos, candidate - pos).TrimEnd(), font, PointF.Empty, sf).Width <= width)
                        lastFit = candidate;
                    else
                        break;
                }
            }
            if (lastFit > pos)
                return lastFit;
            // No whole word fits: take as many characters as fit, but at least one.
            int n = pos + 1;
            while (n < end && text[n] != '\n' && g.MeasureString(text.Substring(pos, n + 1 - pos), font, PointF.Empty, sf).Width <= width)
                n++;
            return n;
        }
    }
}
