/*
 * Collects compiler diagnostics for the current thread and turns them into CodeDom results or a
 * log file. Every Report overload ends in the string overload that takes an error number. That
 * overload builds a CCompilerError, keeps at most one entry per source position using a
 * file_line_column key, and keeps a running count of real errors. Coded messages are first looked
 * up by enum name in a resource table and formatted. Initialize must set up the per-thread state
 * before the first report on a thread. The results are read back through GetCompilerResults,
 * LogoutErrors, HasErrors and the count methods.
 */
using System;
using System.IO;
using System.CodeDom.Compiler;
using int_t = System.Int32;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Reflection;

using Clarion;

namespace Clarion
{
    //======================================================
    public class CError
    {
        //-----------------------------------------
        // static constructor
        static CError()
        {
            // Runs once, on first use of CError. It sets only the filter flag and the resource
            // manager and removes the old log; the thread-static list and tables come from
            // Initialize.
            m_bFiltered = false;
            try
            {
                // Deletes any log left by an earlier run, relative to the current directory. Any
                // failure, such as a locked file, is ignored.
                File.Delete(m_strErrorLog);
            }
            catch (Exception) { }
            m_rm = new ResourceManager("ClarionCompiler2.Errors", typeof(CError).Assembly);
        }

        private static string GetStr(Enum ecode, out string errcode, params object[] prms)
        {
            // The numeric value of the enum keys the message cache and forms the error number. For
            // example, code 42 gives "CLA00042".
            int_t oCode = Convert.ToInt32(ecode);

            string Str = (string)m_htUsedStrings[oCode];
            errcode = String.Format("CLA{0:D5}", oCode);


            if (Str == null)
            {
                try
                {
                    // The resource key is the enum member's name, not its number.
                    Str = m_rm.GetString(ecode.ToString());
                    m_htUsedStrings[oCode] = Str;
                }
                catch (Exception)
                {
                    // An exception leaves the text empty and uncached, so the lookup is tried
                    // again on the next report with this code.
                    Str = string.Empty;
                }
            }

            // prms fill the {0}, {1} and further placeholders of the resource text.
            return String.Format(Str, prms);
        }

        public static string GetErrMsg(Enum ecode, params object[] prms)
        {
            string strErr;
            string s = GetStr(ecode, out strErr, prms);
            // Prefixes the formatted text, so code 42 reads "error CLA00042: " followed by the
            // message.
            s = "error " + strErr + ": " + s;
            return s;
        }

        //-----------------------------------------
        public static void Initialize()
        {
            // Resets all per-thread state. Until this runs on a thread, that thread's list and
            // tables are null.
            m_iSkipErrors = 0;
            m_iErrsAsWarns = 0;
            m_htUsedPositions = new Hashtable();
            m_htUsedStrings = new Hashtable();
            m_arrErrors = new List<CCompilerError>();
            m_iErrors = 0;
        }

        //-----------------------------------------
        public static CompilerResults GetCompilerResults()
        {
	        return GetCompilerResults(null);
        }

        //-----------------------------------------
        public static CompilerResults GetCompilerResults(string fileContent)
        {
            string[] sourceLines=null;
            string errorContent=null;
            bool bSourceInError = false;
            if (!string.IsNullOrEmpty(fileContent))
            {
                bSourceInError= true;
                // Splits on Environment.NewLine, so sourceLines[L - 1] holds line L, counting from
                // 1.
                sourceLines = fileContent.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            }

            CompilerResults oResults = new CompilerResults(new TempFileCollection());
            // Sorts the stored list itself by token Index. List.Sort is not stable, so entries
            // with equal Index may change places.
            m_arrErrors.Sort(new CErrComparator());
            foreach (CCompilerError arrError in m_arrErrors)
            {
                // Skip-marker entries are left out of the results.
                if (arrError.ErrorText.EndsWith(m_strSKIPERROR) == false)
                {
                    CompilerError err;
                    // With source text, the line is reported as 0 and the source line is appended
                    // to the message. For DummyFile, the file name is replaced by the text "At
                    // column " and a further line puts a caret under the column; column 5 gives
                    // four spaces, then ^.
                    if (bSourceInError)
                    {
                        //Get erroneous line content
                        if (arrError.CErr.Line > 0 && arrError.CErr.Line <sourceLines.Length)
                        {
                            // Reached only when the line lies between 1 and one less than the
                            // number of split lines; any other line gives empty content.
                            errorContent = sourceLines[arrError.CErr.Line - 1];
                        }
                        else errorContent = "";

                        //Pass error details to error window
                        if (arrError.CErr.FileName.Equals(DummyFile, StringComparison.OrdinalIgnoreCase))
                        {
                            //Show Error details
                            err = new CompilerError("At column " , 0, arrError.CErr.Column,
                                arrError.CErr.ErrorNumber, arrError.CErr.ErrorText + System.Environment.NewLine + errorContent + System.Environment.NewLine + "^".PadLeft(arrError.CErr.Column));
                        }
                        else
                        {
                            err = new CompilerError(arrError.CErr.FileName, 0, arrError.CErr.Column,
                                arrError.CErr.ErrorNumber, arrError.CErr.ErrorText + System.Environment.NewLine + errorContent);
                        }
                        oResults.Errors.Add(err);
                    }
                    else
                    {
                        // Without source text, each entry goes in as a plain copy with its real
                        // file, line and column.
                        oResults.Errors.Add(arrError.CErr);
                    }
                }
            }
            return oResults;
        }

        //-----------------------------------------
        public static void LogoutErrors(bool bCommandLine)
        {
            // Runs only when a visible entry exists, warnings included, and then overwrites
            // errors.log.
            if (HasErrors(true))
            {
                try
                {
                    StreamWriter oErrLogFile = new StreamWriter(m_strErrorLog, false);
                    m_arrErrors.Sort(new CErrComparator());
                    foreach (CCompilerError arrError in m_arrErrors)
                    {
                        string strErrType = "error";
                        string strErrFile = arrError.FileName;
                        if (arrError.IsWarning)
                            strErrType = "warning";
                        // Builds the prefix, for example "warning CLA00042: ".
                        strErrType = strErrType + " " + arrError.ErrorNumber + ": ";
                        if (arrError.ErrorText.EndsWith(m_strSKIPERROR) == false)
                        {
                            if (strErrFile.Length == 0)
                            {
                                oErrLogFile.WriteLine("{0}", strErrType + arrError.ErrorText);
                                if (bCommandLine)
                                    Console.WriteLine("{0}", strErrType + arrError.ErrorText);
                            }
                            else if (arrError.Column == 0)
                            {
                                if (arrError.Line == 0)
                                {
                                    oErrLogFile.WriteLine("{0} : {1}", strErrFile, strErrType + arrError.ErrorText);
                                    if (bCommandLine)
                                        Console.WriteLine("{0} : {1}", strErrFile, strErrType + arrError.ErrorText);
                                }
                                else
                                {
                                    oErrLogFile.WriteLine("{0}({1}) : {2}", strErrFile, arrError.Line,
                                                          strErrType + arrError.ErrorText);
                                    if (bCommandLine)
                                        Console.WriteLine("{0}({1}) : {2}", strErrFile, arrError.Line,
                                                          strErrType + arrError.ErrorText);

                                }
                            }
                            else
                            {
                                oErrLogFile.WriteLine("{0}({1},{2}) : {3}", strErrFile, arrError.Line, arrError.Column,
                                                      strErrType + arrError.ErrorText);
                                if (bCommandLine)
                                    Console.WriteLine("{0}({1},{2}) : {3}", strErrFile, arrError.Line, arrError.Column,
                                                      strErrType + arrError.ErrorText);
                            }
                        }
                    }
                    oErrLogFile.Close();
                }
                catch (Exception) { }
            }
        }

        //-----------------------------------------
        public static void Report(string strErr)
        {
            // Each of these overloads drops the report while SkipErrors is active. Otherwise it
            // forwards with the missing arguments defaulted: no position, not a warning, no
            // overwrite.
            if (m_iSkipErrors == 0)
                Report(strErr, null, false);
        }

        //-----------------------------------------
        public static void Report(Enum ecode, params string[] prms)
        {
            if (m_iSkipErrors == 0)
                Report(ecode, null, false, prms);
        }

        //-----------------------------------------
        public static void Report(string strErr, CASTPosition oPos)
        {
            if (m_iSkipErrors == 0)
                Report(strErr, oPos, false);
        }
        //-----------------------------------------
        public static void Report(Enum ecode, CASTPosition oPos, params string[] prms)
        {
            if (m_iSkipErrors == 0)
                Report(ecode, oPos, false, prms);
        }

        //-----------------------------------------
        public static void Report(string strErr, CASTPosition oPos, bool bWarning)
        {
            if (m_iSkipErrors == 0)
                Report(strErr, oPos, bWarning, false);
        }

        //-----------------------------------------
        public static void Report(Enum ecode, CASTPosition oPos, bool bWarning, params string[] prms)
        {
            if (m_iSkipErrors == 0)
                Report(ecode, oPos, bWarning, false, prms);
        }

        //-----------------------------------------
        public static void Report(string strErr, CASTPosition oPos, bool bWarning, bool bOverwrite)
        {
            // String reports that come without an error number get the fixed number CLA0000.
            if (m_iSkipErrors == 0)
                Report(strErr, oPos, bWarning, bOverwrite, "CLA0000");
        }

        //-----------------------------------------
        public static void Report(Enum ecode, CASTPosition oPos, bool bWarning, bool bOverwrite, params string[] prms)
        {
            // The filter applies only to coded reports: while it is set, every code except the
            // filter code is dropped, and string reports still pass. This overload does not check
            // the skip counter itself; the string overload it calls does.
            if (m_bFiltered && !object.Equals(ecode, m_FilterCode))
                return;

            string strErrNum;
            string strErr = GetStr(ecode, out strErrNum, prms);
            Report(strErr, oPos, bWarning, bOverwrite, strErrNum);
        }

        //-----------------------------------------
        public static void Report(string strErr, CASTPosition oPos, bool bWarning, bool bOverwrite, string strErrNum)
        {
            // While ForceWarning is active, every report becomes a warning before anything is
            // stored.
            if (m_iErrsAsWarns != 0)
                bWarning = true;

            if (m_iSkipErrors == 0)
            {
                // The key uses the mapped file and line, so two positions that map to the same
                // user line and column share one entry. Differences in file-name case give
                // separate keys.
                string strKey = (oPos == null) ? null : oPos.UserFile + "_" + oPos.UserLine + "_" + oPos.Column;

                // Reports without a position are always added and never merged.
                if (oPos == null || !m_htUsedPositions.Contains(strKey))
                {
                    CCompilerError oErr = null;
                    if (oPos != null)
                    {
                        oErr = new CCompilerError(oPos.UserFile, oPos.UserLine, oPos.Column, strErrNum, strErr, oPos.Index);
                    }
                    else
                    {
                        oErr = new CCompilerError(string.Empty, 0, 0, strErrNum, strErr, 0);
                    }
                    oErr.IsWarning = bWarning;
                    m_arrErrors.Add(oErr);
                    // Only real errors raise the count; warnings and skip markers are stored but
                    // not counted.
                    if (bWarning == false && strErr.EndsWith(m_strSKIPERROR) == false)
                        ++m_iErrors;
                    if (oPos != null)
                        m_htUsedPositions[strKey] = oErr;
                }
                else
                {
                    if (oPos != null)
                    {
                        CCompilerError oError = (CCompilerError)m_htUsedPositions[strKey];

                        // An existing entry is replaced only when bOverwrite is set, when an error
                        // arrives where a warning was, or when the existing entry is a skip
                        // marker. For example, a warning at a.clw(12,5) followed by an error there
                        // becomes that error, while a second error at the same place is dropped.
                        if (bOverwrite || (oError.IsWarning && !bWarning) || oError.ErrorText.EndsWith(m_strSKIPERROR))
                        {
                            // Keeps the count in step with the swap. An error replaced by a
                            // warning or a marker lowers the count; a warning or marker replaced
                            // by an error raises it; replacing like with like leaves it unchanged.
                            if (oError.IsWarning == false && oError.ErrorText.EndsWith(m_strSKIPERROR) == false)
                            {
                                if (bWarning == true || strErr.EndsWith(m_strSKIPERROR) == true)
                                    --m_iErrors;
                            }
                            else if (bWarning == false && strErr.EndsWith(m_strSKIPERROR) == false)
                            {
                                ++m_iErrors;
                            }
                            // The entry is edited in place, so it keeps its file, line, column,
                            // Index and place in the list.
                            oError.ErrorText = strErr;
                            oError.ErrorNumber = strErrNum;
                            oError.IsWarning = bWarning;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The filter flag and code are static but not thread-static, so a filter set on one thread
        /// affects coded reports on every thread.
        /// </summary>
        public static void SetFilter(Enum code)
        {
            m_bFiltered = true;
            m_FilterCode = code;
        }

        public static void ClearFilter()
        {
            m_bFiltered = false;
        }

        //-----------------------------------------
        public static void SkipErrorAt(CASTPosition oPos)
        {
            // Stores an uncounted marker at the position. It replaces a warning already there, or
            // claims a free position until a later report replaces it, but leaves an existing
            // error. The overload with bOverwrite set also replaces an error and lowers the count.
            Report(m_strSKIPERROR, oPos, false, false);
        }

        //-----------------------------------------
        public static void SkipErrorAt(CASTPosition oPos, bool bOverwrite)
        {
            Report(m_strSKIPERROR, oPos, false, bOverwrite);
        }

        //-----------------------------------------
        public static void SkipErrors(bool bSkipErrors)
        {
            // Works as a counter, so calls nest: each true needs a matching false before reports
            // are accepted again.
            if (bSkipErrors)
                ++m_iSkipErrors;
            else
                --m_iSkipErrors;
        }

        //-----------------------------------------
        public static void ForceWarning(bool bForce)
        {
            // A nesting counter like the one in SkipErrors; while it is above zero, every stored
            // report is a warning.
            if (bForce)
                ++m_iErrsAsWarns;
            else
                --m_iErrsAsWarns;
        }

        //-----------------------------------------
        public static bool HasErrors()
        {
            return HasErrors(false);
        }

        public static int GetErrorCount()
        {
	        // Counts only real errors, not warnings or markers, whereas GetErrorListCount counts
	        // every stored entry.
	        return m_iErrors;
        }

        public static int GetErrorListCount()
        {
	        return m_arrErrors.Count;
        }


        /// <summary>
        /// Rolls the list back to its first newSz entries, for example to a count saved earlier
        /// from GetErrorListCount. It also frees each removed entry's position key, so that
        /// position can be reported again. Each pass removes the element at newSz, and the list
        /// shifts the next one down into that slot.
        /// </summary>
        public static void CutErrorListToSize(int newSz)
        {
            while (m_arrErrors.Count > newSz)
            {
                CCompilerError err = m_arrErrors[newSz];
                string key = err.GetPosID();
                if (m_htUsedPositions.Contains(key))
                {
                    m_htUsedPositions.Remove(key);
                }
                m_arrErrors.RemoveAt(newSz);
            }
        }
        //-----------------------------------------
        public static bool HasErrors(bool bTreatWarningsAsErrors)
        {
            foreach (CCompilerError arrError in m_arrErrors)
            {
                // Skip markers never count; warnings count only when bTreatWarningsAsErrors is
                // set.
                if (arrError.IsWarning == false || bTreatWarningsAsErrors == true)
                    if (arrError.ErrorText.EndsWith(m_strSKIPERROR) == false)
                        return true;
            }
            return false;
        }


        //-----------------------------data-----------------------
        // static constants
        protected const string m_strErrorLog = "errors.log";
        /// <summary>
        /// Marks an entry as a skip marker. The match uses EndsWith, so any message ending with
        /// this text is treated as a marker.
        /// </summary>
        protected const string m_strSKIPERROR = "<SKIPERROR>";
        /// <summary>
        /// GetCompilerResults compares file names to this without case to switch to the caret-style
        /// message.
        /// </summary>
        public const string DummyFile = @"c:\AppGen__DummyFile_.clw";

        // static data
        static ResourceManager m_rm;

        // static locals
        static bool m_bFiltered;
        static Enum m_FilterCode;

        /// <summary>
        /// ThreadStatic fields start at 0 or null on each thread, and no initializer sets them, so
        /// Initialize must run on each thread.
        /// </summary>
        [ThreadStatic]
        protected static int_t m_iSkipErrors;

        [ThreadStatic]
        protected static int_t m_iErrsAsWarns;

        /// <summary>
        /// Caches resource texts by numeric error code.
        /// </summary>
        [ThreadStatic]
        protected static Hashtable m_htUsedStrings;

        /// <summary>
        /// Maps file_line_column keys to the entry stored for that position.
        /// </summary>
        [ThreadStatic]
        protected static Hashtable m_htUsedPositions;

        [ThreadStatic]
        static List<CCompilerError> m_arrErrors;

        [ThreadStatic]
        protected static int_t m_iErrors;
    }
}
