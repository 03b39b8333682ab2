using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Clarion
{
    public class RTLMetafileSupport
    {
        [DllImport("gdi32", CharSet = CharSet.Unicode)]
        private static extern unsafe int CopyEnhMetaFileW(int h, char* s);
        //see http://msdn.microsoft.com/library/ms533263.aspx
        //note: CopyEnhMetaFile returns the handle to the new metafile
        //..so if we don't close that, we are leaking a handle!
        //..handles can be reclaimed from the process by calling DeleteEnhMetaFile


        [DllImport("gdi32", CharSet = CharSet.Unicode)]
        private static extern int DeleteEnhMetaFile(int h);

        /// <summary>
        /// Writes the metafile to the given path. It always returns true, whatever the copy
        /// returns.
        /// </summary>
        public static unsafe bool SaveMetaAs(System.Drawing.Imaging.Metafile mf, string file)
        {
            // Marshal the pointer to an integer, as we're trying to marshal
            // a manageded object to native code.
            int h = mf.GetHenhmetafile().ToInt32();
            // One extra character for the terminator; the buffer is on the stack, so very long
            // paths use stack space.
            char* pf = stackalloc char[file.Length + 1];  
            StrSet(pf, file);
            // Save out to file
            int newh = CopyEnhMetaFileW(h, pf);
            // Need to delete the new windows metafile, it's a new handle
            DeleteEnhMetaFile(newh);
            return true;
        }

        /// <summary>
        /// p must hold at least s.Length + 1 characters.
        /// </summary>
        public static unsafe void StrSet(char* p, string s)
        {
            int i = 0;
            int l = s.Length;
            for (i = 0; i < l; i++)
                p[i] = s[i];
            p[i] = '\0';
        }

    }
}
