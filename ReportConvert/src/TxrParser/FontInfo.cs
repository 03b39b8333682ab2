/*
 * Converts optional font settings into a System.Drawing.Font, taking the typeface, style and size
 * from SystemFonts.DefaultFont wherever they are unset.
 */
using System;
using System.Drawing;

namespace ReportConvert.TxrParser
{

    public struct FontInfo
    {
        /// <summary>
        /// Style keeps a weight in the bits below 0x1000 and flags in the higher bits; a weight of
        /// 700 or more means bold.
        /// </summary>
        public const int Bold = 700;
        public const int Italic = 0x1000;
        public const int Underline = 0x2000;
        public const int Strikeout = 0x4000;

        public string Typeface;
        public int? Size;
        public int? Color;
        public int? Style;
        public int? Charset;

        public Font ToFont()
        {
            Font defFont = SystemFonts.DefaultFont;

            string typeface;
            float size;
            FontStyle style;
            GraphicsUnit unit;

            // A null Charset converts to 0, and a value above 255 makes Convert.ToByte throw an
            // OverflowException.
            byte charset = Convert.ToByte(Charset);

            if (Typeface != null) {
                typeface = Typeface;
            } else {
                typeface = defFont.Name;
            }
            if (Style != null) {
                style = FontStyle.Regular;
                // Masking with 0x0FFF isolates the weight: Style 0x1000 | 700 (4796) gives Bold
                // and Italic, while 0x2000 | 400 gives only Underline.
                if ((Style.Value & (FontInfo.Italic - 1)) >= FontInfo.Bold) {
                    style |= FontStyle.Bold;
                }
                if ((Style.Value & FontInfo.Italic) != 0) {
                    style |= FontStyle.Italic;
                }
                if ((Style.Value & FontInfo.Strikeout) != 0) {
                    style |= FontStyle.Strikeout;
                }
                if ((Style.Value & FontInfo.Underline) != 0) {
                    style |= FontStyle.Underline;
                }
            } else {
                style = defFont.Style;
            }
            if (Size != null) {
                // An explicit size is always taken in points; the default font keeps its own unit.
                size = Size.Value;
                unit = GraphicsUnit.Point;
            } else {
                size = defFont.Size;
                unit = defFont.Unit;
            }

            return new Font(typeface, size, style, unit, charset);
		}
    }
}
