using System.Drawing;

namespace ClaRTLProcs.Properties
{
    /// <summary>
    /// The List control's images. Their image files are not in the tree, so each is a blank
    /// placeholder of the size the control lays out; a new bitmap is handed out on each call,
    /// as the control disposes the one it takes.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap SortUp { get { return Blank(9, 5); } }
        internal static Bitmap SortDown { get { return Blank(9, 5); } }
        internal static Bitmap PlusImage { get { return Blank(9, 9); } }
        internal static Bitmap MinusImage { get { return Blank(9, 9); } }

        private static Bitmap Blank(int width, int height)
        {
            Bitmap bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
                g.Clear(Color.White);
            return bmp;
        }
    }
}
