using System;
using System.Collections;
using System.IO;

namespace Clarion
{
    public class CLineInfo : IDisposable
    {
        public static readonly CLineInfo Empty =
            new CLineInfo(0, string.Empty, CASTPragma.Default);
        /// <summary>
        /// Maps upper-case file names to tables that map a line number to its record.
        /// </summary>
        public static Hashtable Positions = new Hashtable();

        public CLineInfo(int iLine, string sFile, CASTPragma oPragma)
        {
            Line = iLine;
            File = sFile;
            Pragma = oPragma;
        }

        public CLineInfo(CLineInfo oPos)
        {
            Line = oPos.Line;
            File = oPos.File;
            Pragma = oPos.Pragma;
        }

        // IDisposable.Dispose()
        public void Dispose()
        {
            File = string.Empty;
            Pragma = null;
            GC.SuppressFinalize(this);
        }

        // property
        public string FileName
        {
            get { return Path.GetFileName(File); }
        }

        // object.Equals()
        public override bool Equals(object o)
        {
            if (o != null && o is CLineInfo)
            {
                CLineInfo li = (CLineInfo)o;
                if (Line == li.Line && File.Equals(li.File, StringComparison.CurrentCultureIgnoreCase))
                    return true;
            }
            return false;
        }

        // object.GetHashCode()
        public override int GetHashCode()
        {
            // GetHashCode hashes File without case, as Equals compares it, so objects that
            // compare equal give the same hash code.
            return (Line << 8) + StringComparer.CurrentCultureIgnoreCase.GetHashCode(File);
        }

        public static CLineInfo GetPos(int iLine, string sFile, CASTPragma Pragma)
        {
            CLineInfo oLineInfo;
            // Keys by the upper-case form, so "a.clw" and "A.CLW" share one table.
            string sFUp = IDInfo.GetID(sFile).NameUp;
            Hashtable htPosFile = (Hashtable)Positions[sFUp];

            if (htPosFile == null)
            {
                htPosFile = new Hashtable();

                lock (Positions)
                {
                    Positions[sFUp] = htPosFile;
                }
            }

            lock (htPosFile)
            {
                oLineInfo = (CLineInfo)htPosFile[iLine];

                if (oLineInfo == null)
                {
                    oLineInfo = new CLineInfo(iLine, sFile, Pragma);
                    htPosFile[oLineInfo.Line] = oLineInfo;
                }
            }
            return oLineInfo;
        }

        public static CLineInfo GetPos(CLineInfo oPos)
        {
            CLineInfo oLineInfo;
            string sFUp = IDInfo.GetID(oPos.File).NameUp;
            Hashtable htPosFile = (Hashtable)Positions[sFUp];

            if (htPosFile == null)
            {
                htPosFile = new Hashtable();

                lock (Positions)
                {
                    Positions[sFUp] = htPosFile;
                }
            }

            lock (htPosFile)
            {
                oLineInfo = (CLineInfo)htPosFile[oPos.Line];

                if (oLineInfo == null)
                {
                    // Stores a copy, so the caller's own object is not the one that gets shared.
                    oLineInfo = new CLineInfo(oPos);
                    htPosFile[oLineInfo.Line] = oLineInfo;
                }
            }
            return oLineInfo;
        }

        public int Line;
        public string File = string.Empty;
        public CASTPragma Pragma = CASTPragma.Default;
    }
}
