/*
 * Extends the CodeDom CompilerError with the token index of the reported position, which error
 * sorting uses. It also offers a plain CompilerError copy and a position key string.
 */
using System;
using System.CodeDom.Compiler;
using int_t = System.Int32;
using System.Security.Permissions;

namespace Clarion
{
    //======================================================
    [Serializable]
    public class CCompilerError : CompilerError
    {
        //-----------------------------------------
        public CCompilerError(string strFile, int_t iLine, int_t iCol, string strErrNum, string strMsg, int_t iIndex)
            : base(strFile, iLine, iCol, strErrNum, strMsg)
        {
            m_iIndex = iIndex;
        }

        //-----------------------------------------
        // property
        public int_t Index
        {
            get { return m_iIndex; }
        }

        //-----------------------------------------
        // property
        public CompilerError CErr
        {
            get
            {
                // Builds a new plain copy on each access. The copy carries file, line, column,
                // number, text and the warning flag, but not Index.
                CompilerError oErr = new CompilerError(this.FileName, Line, Column, ErrorNumber, ErrorText);
                oErr.IsWarning = IsWarning;
                return oErr;
            }
        }

        //-----------------------------------------
        public string GetPosID()
        {
            // Produces the same file_line_column text that CError builds as its position key,
            // because CError creates each error from its position's UserFile, UserLine and Column.
            // For example, "a.clw", 12 and 5 give "a.clw_12_5", which CutErrorListToSize uses to
            // free that key.
            return FileName + "_" + Line + "_" + Column;
        }

        private int_t m_iIndex;
    }

}
