/*
 * Carries per-line mapping data attached to positions: a hidden flag, plus an original line offset
 * and an original file, which CASTPosition adds to or substitutes for the raw line and file.
 * Fields that are not set stay false, 0 and empty.
 */
using System;

namespace Clarion
{
    public class CASTPragma : IDisposable
    {
        public CASTPragma(bool bHidden)
        {
            Hidden = bHidden;
        }

        public CASTPragma(int iOrigLine)
        {
            OrigLine = iOrigLine;
        }

        public CASTPragma(int iOrigLine, string sOrigFile)
        {
            OrigLine = iOrigLine;
            OrigFile = sOrigFile;
        }

        // iDisposable.Dispose()
        public void Dispose()
        {
            OrigFile = string.Empty;
            GC.SuppressFinalize(this);
        }

        // data
        public static readonly CASTPragma Default = new CASTPragma(false);

        public bool Hidden;

        public int OrigLine = 0;
        public string OrigFile = string.Empty;
    }
}
