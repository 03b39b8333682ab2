/*
 * Saves a GDI+ Metafile to disk by passing its enhanced metafile handle and a null-terminated
 * UTF-16 copy of the path to CopyEnhMetaFileW.
 */
using System.Runtime.InteropServices;
using System.Drawing.Imaging;

namespace Clarion
{
    public class RTLMetafileSupport
    {
        #region GDI Wrapper Code

        [DllImport("gdi32")]
        private static extern unsafe int CopyEnhMetaFileW(int h, char* s);

        [DllImport("gdi32")]
        private static extern int DeleteEnhMetaFile(int h);

        #endregion

        public static unsafe bool SaveMetaAs(Metafile mf, string file)
        {
            int handle = (int)mf.GetHenhmetafile();                           // get the GDI+ reference 

            char* n = stackalloc char[file.Length + 1];                       // create a C string
            RTLMetafileSupport.StrSet(n, file);                               // set the designation
            int h = CopyEnhMetaFileW(handle, n);                               // store the metafile there

            // The handle of the copy is needed only to create the file, so it is released at once;
            // the file on disk remains.
            DeleteEnhMetaFile(h);                                              // delete the win32 handle (GDI+ deletes handle)

            return true;
        }

        public static unsafe void StrSet(char* p, string s)
        {
            int i = 0, n = s.Length;

            for (i = 0; i < n; i++)
                p[i] = s[i];
            // p must hold s.Length + 1 chars, the extra one for the terminating zero.
            p[i] = (char)0;
        }
    }
}
