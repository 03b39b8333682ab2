using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace ClarionCompiler
{
    /// <summary>
    /// Owns one source text and its scan cursor. The two token objects are recycled: each GetToken
    /// turns the old current object into the new lookahead and overwrites its fields, so a caller
    /// must copy any field it needs past the next call.
    /// </summary>
    public class CLexAnalyzer
    {
        /// <summary>
        /// Control-Z, the DOS end-of-text mark; ScanToken dispatches the same character, written as
        /// a literal, to ScanOnCtrlZ.
        /// </summary>
        const char CTLZ = (char)0x1A;
        /// <summary>
        /// Character classes kept in m_arrCharType; ScanOnAny treats any positive class as a
        /// character that may continue an identifier, so letters, digits, '_' and ':' all do.
        /// </summary>
        const int CT_ALPHA = 1;
        const int CT_NUM = 2;
        const int CT_OTHERID = 4;
        /// <summary>
        /// Negative so that '#' is told apart: ScanOnAny's first-character test (!= 0) accepts it,
        /// but its continuation test (&gt; 0) stops on it, after which a single trailing '#' is
        /// taken into the name.
        /// </summary>
        const int CT_SHARP = -1;

        /// <summary>
        /// Template for DOT and END tokens; ScanOnDot copies its kind, keyword and name into the
        /// token's own ID.
        /// </summary>
        static CIDInfo oIDDot;
        /// <summary>
        /// Class of each character code 0 to 255, filled by the static constructor; every reader
        /// checks that a character is below 256 before indexing and falls back to Char.IsDigit or
        /// Char.IsLetter above that.
        /// </summary>
        static sbyte[] m_arrCharType;
        /// <summary>
        /// Identifier table shared by all instances, keyed both by the spelling first met and by
        /// its upper-case form; writes take a Monitor lock on it, plain lookups do not.
        /// </summary>
        static Hashtable m_htIDs;
        /// <summary>
        /// Equates of the program and of the current file, consulted in that order by InitID to
        /// follow identifier aliases; when m_htProgEquates is null no alias is followed.
        /// </summary>
        Hashtable m_htProgEquates;
        Hashtable m_htEquates;
        /// <summary>
        /// Per-instance cache for GetFullPath, keyed by the path as passed in, holding the result
        /// even when resolution left it unchanged.
        /// </summary>
        Hashtable m_htFullPaths;
        /// <summary>
        /// Current token, the one GetToken last returned; ScanToken also reads it as the token
        /// before the one being scanned.
        /// </summary>
        public CTokenInfo m_oToken;
        /// <summary>
        /// Lookahead token that ScanToken fills; GetToken rewrites its kind by context before
        /// promoting it.
        /// </summary>
        public CTokenInfo m_oTokenNext;
        /// <summary>
        /// Chooses CIDInfo.m_strCLW over m_strCLN as default extension, keeps '?' out of identifier
        /// tails, and makes ScanToken demote two keyword ranges to LABEL or ID.
        /// </summary>
        bool m_bC7File;
        /// <summary>
        /// With debug mode set, lines marked by '? ' in column 1 are kept; without it ScanOnQuest
        /// drops them.
        /// </summary>
        bool m_bDebug;
        /// <summary>
        /// True when the text was supplied or the resolved path names an existing file; OpenFile
        /// refuses to run without it.
        /// </summary>
        bool m_bExists;
        /// <summary>
        /// Cleared by a helper that consumed input without producing a token (a continuation, a
        /// dropped debug marker, an invalid character), which makes ScanToken loop once more.
        /// </summary>
        bool m_bLexemReady;
        /// <summary>
        /// False until the end of text is first reached: the first arrival yields LINEBREAK, every
        /// later one EOF.
        /// </summary>
        bool m_bHardEOF;
        /// <summary>
        /// True when the current ScanToken call has crossed a '|' continuation; ScanOnQuest then
        /// just skips a debug marker instead of making it a statement break.
        /// </summary>
        bool m_bSplittedLine;
        /// <summary>
        /// Parser-set context: inside CODE, inside a procedure profile, or inside an attribute
        /// list. GetToken uses these flags to recast keywords, and a LINEBREAK or SEMICOLON token
        /// clears the last two.
        /// </summary>
        bool m_bInCode;
        bool m_bInProfile;
        bool m_bAttributes;
        bool m_bPragma;
        /// <summary>
        /// Forces ScanOnAny to treat the text as an identifier even when its first character could
        /// not start one; set by ScanOnQuest for names starting with '?'.
        /// </summary>
        bool m_bIsID;
        /// <summary>
        /// Whether the integer part just scanned was base 10; ScanOnDot sets code 23 for a fraction
        /// after a non-decimal integer part.
        /// </summary>
        bool m_bScannedDecimal;
        /// <summary>
        /// Report mode; with it, a bad '{n}' repeat inside a string literal is not reported,
        /// through m_bSkipError.
        /// </summary>
        bool m_bReport;
        bool m_bSkipError;
        bool m_bEquates;
        bool m_bBuiltIns;
        /// <summary>
        /// Resolved path of the source; also the File of every token and, upper-cased through
        /// GetID, the key Initialize removes from CLineInfo.Positions.
        /// </summary>
        string m_sPath;
        public string m_sFile;
        /// <summary>
        /// Working copy of the text that the scanner indexes; Compile and Omit write NUL over end
        /// markers here while m_sFile stays as read.
        /// </summary>
        char[] m_sCont;
        int m_iIndex;
        /// <summary>
        /// Length of the text; every read of m_sCont is guarded against it.
        /// </summary>
        int m_iMaxPos;
        /// <summary>
        /// m_iSwitchPos marks where the lexeme being scanned starts and m_iCurPos is the scan
        /// cursor; a helper moves m_iCurPos past the lexeme and ScanToken then moves m_iSwitchPos
        /// up to it.
        /// </summary>
        int m_iCurPos;
        int m_iSwitchPos;
        /// <summary>
        /// Index of the last line-end character seen; a column is the position minus this, so the
        /// initial -1 makes index 0 column 1, and after CR LF at indexes 9 and 10 the character at
        /// 11 is column 1.
        /// </summary>
        int m_iPosOfCR;
        /// <summary>
        /// Pending lexical error code, read by ReportError and reset by it and by ScanToken.
        /// </summary>
        int m_iError;
        /// <summary>
        /// Text position of the latest COMPILE token; Compile counts lines and columns from there.
        /// </summary>
        int m_iCompilePos;
        /// <summary>
        /// Query nesting depth; while nonzero, some keywords stay alive in code and the end of text
        /// reads as EOF at once.
        /// </summary>
        int m_iInQuery;
        Clarion.CASTPragma m_PragmaLine;

        /// <summary>
        /// Builds the character classes and registers the keywords once per process, before any
        /// instance scans. Char.IsDigit and Char.IsLetter are asked for each code below 256, so
        /// Latin-1 letters such as accented ones count as CT_ALPHA.
        /// </summary>
        static CLexAnalyzer()
        {
            m_arrCharType = new sbyte[256];
            m_htIDs = new Hashtable();
            for (char c = (char)0; c < 256; ++c)
            {
                if (Char.IsDigit(c))
                    m_arrCharType[c] = CT_NUM;
                else if (Char.IsLetter(c))
                    m_arrCharType[c] = CT_ALPHA;
                else
                    m_arrCharType[c] = 0;
            }
            // These override the loop: '_' and ':' continue identifiers and '#' gets its own
            // class.
            m_arrCharType['_'] = CT_OTHERID;
            m_arrCharType[':'] = CT_OTHERID;
            m_arrCharType['#'] = CT_SHARP;

            InitIDs();
        }

        /// <summary>
        /// Settles the text or its path but reads nothing; OpenFile must follow. Supplied text
        /// wins, then text from oCont; only when neither gives any is a path searched, and
        /// m_bExists ends up true for supplied text or when the searched file exists.
        /// </summary>
        public CLexAnalyzer(string sFile, string sContents, IContentGetter oCont, string[] arrIncDirs, object oRedFile, Type oRedType, string sParent, bool bC7File, bool bDebugMode, bool bPragma, bool bReport, Clarion.CASTPosition oPos)
        {
            m_sPath = sFile;
            m_bC7File = bC7File;
            m_bDebug = bDebugMode;
            m_bPragma = bPragma;
            m_bReport = bReport;
            m_bSkipError = false;
            m_bEquates = false;
            m_htFullPaths = new Hashtable();
            if (sContents != null)
                m_sFile = sContents;
            else if ((oCont != null) && (oCont.GetContent(m_sPath) != null))
                m_sFile = oCont.GetContent(m_sPath);
            if (m_sFile == null)
            {
                // A name without any '.' gets the default extension, chosen by bC7File.
                if (sFile.IndexOf('.') == -1)
                    if (m_bC7File)
                        m_sPath = sFile + CIDInfo.m_strCLW;
                    else
                        m_sPath = sFile + CIDInfo.m_strCLN;
                // The redirection object or the built-in library locations may rewrite the name
                // before it is checked on disk.
                m_sPath = GetFullPath(oRedFile, oRedType, m_sPath, oPos);
                string t = Path.GetFileName(m_sPath);
                char[] ca = System.IO.Path.GetInvalidPathChars();
                char[] fa = System.IO.Path.GetInvalidFileNameChars();
                // Only names free of invalid path and file-name characters are probed on disk;
                // otherwise the path stays as resolved and m_bExists stays false.
                if ((m_sPath.IndexOfAny(ca) == -1) && (t.IndexOfAny(fa) == -1))
                {
                    // When resolution changed the name, its absolute form is taken only if a file
                    // exists there.
                    if (!m_sPath.Equals(sFile, StringComparison.CurrentCultureIgnoreCase))
                    {
                        string sFullPath = System.IO.Path.GetFullPath(m_sPath);
                        if (!m_sPath.Equals(sFullPath, StringComparison.CurrentCultureIgnoreCase) && File.Exists(sFullPath))
                            m_sPath = System.IO.Path.GetFullPath(m_sPath);
                    }
                    m_bExists = File.Exists(m_sPath);
                    // A name still not found and holding no backslash is searched for, in order,
                    // next to the parent file, in each include directory, in the application base,
                    // in its App_Include folder and beside this assembly; the first hit stops the
                    // search.
                    if (!m_bExists && (m_sPath.LastIndexOf('\\') == -1))
                    {
                        string sTemp = m_sPath;
                        // With no backslash present i is -1, so the name is kept whole.
                        int i = sTemp.LastIndexOf('\\');
                        m_sPath = sTemp.Substring(i + 1);
                        if (sParent != null)
                        {
                            sTemp = Path.GetDirectoryName(sParent);
                            m_bExists = File.Exists(Path.Combine(sTemp, m_sPath));
                        }
                        if (!m_bExists && (arrIncDirs != null))
                        {
                            int n = arrIncDirs.Length;
                            for (int i1 = 0; i1 < n; i1++)
                            {
                                sTemp = arrIncDirs[i1];
                                m_bExists = File.Exists(Path.Combine(sTemp, m_sPath));
                                if (m_bExists) break;
                            }
                        }
                        if (!m_bExists)
                        {
                            sTemp = AppDomain.CurrentDomain.BaseDirectory;
                            // The base directory is joined by plain concatenation, relying on its
                            // trailing separator, which the next step trims so that the final
                            // Path.Combine adds one back.
                            m_bExists = File.Exists(sTemp + m_sPath);
                            sTemp = sTemp.Substring(0, sTemp.Length - 1);
                        }
                        if (!m_bExists)
                        {
                            sTemp = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"App_Include\";
                            m_bExists = File.Exists(sTemp + m_sPath);
                            sTemp = sTemp.Substring(0, sTemp.Length - 1);
                        }
                        if (!m_bExists)
                        {
                            sTemp = Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(CLexAnalyzer)).Location);
                            m_bExists = File.Exists(Path.Combine(sTemp, m_sPath));
                        }
                        // sTemp holds the directory where the file was found or, when every probe
                        // failed, the last one tried, the assembly's directory.
                        m_sPath = Path.Combine(sTemp, m_sPath);
                    }
                    // From here the stored path is always absolute, whether or not the file
                    // exists.
                    m_sPath = System.IO.Path.GetFullPath(m_sPath);
                }
            }
            else
            {
                // Supplied text counts as an existing file, so OpenFile will not touch the disk.
                m_bExists = true;
            }
        }

        /// <summary>
        /// Maps a source name to the path to open, once per distinct name. With a redirection
        /// object, its Exists and OpenName methods are called by reflection with the name and ".";
        /// on any failure the error is reported at oPos and the name is kept. Without one,
        /// EQUATES.CLN, BUILTINS.CLN and PROPERTY.CLN, in any letter case, go to libsrc\dotnet two
        /// levels above this assembly's directory.
        /// </summary>
        public string GetFullPath(object oRedFile, Type oRedType, string sPath, Clarion.CASTPosition oPos)
        {
            string sFullPath = sPath;
            if (!m_htFullPaths.ContainsKey(sPath))
            {
                if ((oRedFile != null) && (oRedType != null))
                {
                    System.Reflection.MethodInfo oExists = oRedType.GetMethod("Exists");
                    try
                    {
                        if ((bool)oExists.Invoke(oRedFile, new object[] { sPath, "." }))
                        {
                            System.Reflection.MethodInfo oOpenName = oRedType.GetMethod("OpenName");
                            sFullPath = (string)oOpenName.Invoke(oRedFile, new object[] { sPath, "." });
                        }
                    }
                    catch (Exception ex)
                    {
                        // A method called through reflection has its exception wrapped, so the
                        // inner message is the one reported when present.
                        Clarion.CError.Report(Clarion.ErrorCode.ERROR_COMPILER_FILE_IO, oPos, new string[] { ex.InnerException == null ? ex.Message : ex.InnerException.Message });
                    }
                }
                else if (sFullPath.Equals("EQUATES.CLN", StringComparison.OrdinalIgnoreCase) ||
                         sFullPath.Equals("BUILTINS.CLN", StringComparison.OrdinalIgnoreCase) ||
                         sFullPath.Equals("PROPERTY.CLN", StringComparison.OrdinalIgnoreCase))
                {
                    sFullPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "..", "..", "libsrc", "dotnet", sFullPath);
                }
                // Cached even when unchanged, so the redirection object is asked only once per
                // name.
                m_htFullPaths[sPath] = sFullPath;
            }
            else
                sFullPath = (string)m_htFullPaths[sPath];
            return sFullPath;
        }

        /// <summary>
        /// Clears the process-wide CLineInfo.Positions table, dropping the entries of every file,
        /// not only this one.
        /// </summary>
        public void Cleanup()
        {
            Clarion.CLineInfo.Positions.Clear();
        }

        /// <summary>
        /// Loads the text when it was not supplied and resets every scanner field; false when the
        /// file is absent or cannot be read.
        /// </summary>
        public bool OpenFile()
        {
            if (!m_bExists)
                return false;
            if (m_sFile == null)
            {
                try
                {
                    // Encoding.GetEncoding(0) selects the system's default code page for decoding
                    // the file.
                    StreamReader oReader = new StreamReader(m_sPath, System.Text.Encoding.GetEncoding(0));
                    m_sFile = oReader.ReadToEnd();
                    oReader.Close();
                }
                catch
                {
                    // A read failure just returns false; nothing is reported here.
                    return false;
                }
            }
            // The scanner ends lines at CR; a text written with bare LF line ends gets CR LF.
            if (m_sFile.IndexOf('\n') >= 0 && m_sFile.IndexOf('\r') < 0)
                m_sFile = m_sFile.Replace("\n", "\r\n");
            // The scanner works on this array, not on m_sFile.
            m_sCont = m_sFile.ToCharArray();
            m_iMaxPos = m_sFile.Length;
            m_iCurPos = 0;
            m_iSwitchPos = 0;
            m_iPosOfCR = -1;
            m_iInQuery = 0;
            m_bHardEOF = false;
            m_bInCode = false;
            m_bInProfile = false;
            m_bAttributes = false;
            return true;
        }

        /// <summary>
        /// Prepares scanning and needs OpenFile first, because ScanToken reads the buffer. Stale
        /// line positions stored under this file's upper-case name are removed under a lock, the
        /// equate tables and the numbering start are stored, and one ScanToken fills the lookahead.
        /// </summary>
        public void Initialize(int iLineNum, int iIndex, Hashtable htProgEquates, Hashtable htEquates)
        {
            string strUpName;
            // GetID also registers the path in the identifier table.
            strUpName = GetID(m_sPath).NameUp;
            if (Clarion.CLineInfo.Positions.Contains(strUpName))
            {
                Hashtable htTmp;
                Monitor.Enter(htTmp = Clarion.CLineInfo.Positions);
                try
                {
                    Clarion.CLineInfo.Positions.Remove(strUpName);
                }
                finally
                {
                    Monitor.Exit(htTmp);
                }
            }
            // GetToken numbers returned tokens from iIndex upward.
            m_iIndex = iIndex;
            m_htProgEquates = htProgEquates;
            m_htEquates = htEquates;
            m_PragmaLine = Clarion.CASTPragma.Default;

            m_oToken = new CTokenInfo();
            m_oToken.File = m_sPath;
            m_oToken.Line = 0;
            m_oToken.LineEnd = 0;
            // A LINEBREAK predecessor makes the first lookahead count as standing at a line start
            // in GetToken's keyword rules.
            m_oToken.Kind = LexemEnum.LINEBREAK;

            m_oTokenNext = new CTokenInfo();
            m_oTokenNext.File = m_sPath;
            // Line numbering starts from iLineNum; each line end scanned adds one.
            m_oTokenNext.Line = iLineNum;
            m_oTokenNext.LineEnd = iLineNum;

            ScanToken();
        }

        /// <summary>
        /// Returns the next token and scans a new lookahead. Before promoting the lookahead it
        /// recasts keyword kinds by context; after scanning it may recast the promoted token by
        /// what now follows, and it turns some '&lt;', '&gt;' pairs into LT and GT.
        /// </summary>
        public CTokenInfo GetToken()
        {
            CTokenInfo oTemp = m_oToken;
            LexemEnum lastKind;

            // A statement break is inserted before ELSE or END: the lookahead object becomes
            // current and is relabelled SEMICOLON, while the old object becomes a copy of ELSE or
            // END and stays as lookahead, so no scan happens. For 'IF a THEN b ELSE c' the calls
            // yield b, ';', ELSE. Right after a SEMICOLON this branch is skipped, so the break is
            // never doubled.
            if (((m_oTokenNext.Kind == LexemEnum.ELSE) || (m_oTokenNext.Kind == LexemEnum.END)) && (m_oToken.Kind != LexemEnum.SEMICOLON))
            {
                m_oToken = m_oTokenNext;
                m_oTokenNext = oTemp;
                m_oTokenNext.Kind = m_oToken.Kind;
                m_oTokenNext.Index = m_oToken.Index;
                m_oTokenNext.Position = m_oToken.Position;
                m_oTokenNext.PositionEnd = m_oToken.PositionEnd;
                m_oTokenNext.Line = m_oToken.Line;
                m_oTokenNext.Column = m_oToken.Column;
                m_oTokenNext.LineEnd = m_oToken.LineEnd;
                m_oTokenNext.ColumnEnd = m_oToken.ColumnEnd;
                m_oTokenNext.Flags = m_oToken.Flags;
                m_oTokenNext.File = m_sPath;
                m_oTokenNext.Data = m_oToken.Data;
                // The ID is copied field by field into the recycled token's own CIDInfo so the two
                // tokens never share one.
                if (m_oTokenNext.ID == null)
                    m_oTokenNext.ID = new CIDInfo(m_oToken.ID);
                else
                {
                    m_oTokenNext.ID.Kind = m_oToken.ID.Kind;
                    m_oTokenNext.ID.Keyword = m_oToken.ID.Keyword;
                    m_oTokenNext.ID.Name = m_oToken.ID.Name;
                }
                m_oToken.Kind = LexemEnum.SEMICOLON;
            }
            else
            {
                // A line or statement end closes any profile or attribute list.
                if ((m_oToken.Kind == LexemEnum.LINEBREAK) || (m_oToken.Kind == LexemEnum.SEMICOLON))
                {
                    m_bInProfile = false;
                    m_bAttributes = false;
                }
                // Only kinds in the keyword span from ACCEPT up to SLAB are recast; every other
                // kind passes through.
                if ((m_oTokenNext.Kind >= LexemEnum.ACCEPT) && (m_oTokenNext.Kind < LexemEnum.SLAB))
                {
                    if (m_bPragma)
                    {
                        if (m_oTokenNext.Kind <= LexemEnum.RLAB)
                            m_oTokenNext.Kind = LexemEnum.ID;
                    }
                    else if (m_oTokenNext.Kind >= LexemEnum.PROGRAM)
                    {
                        // Inside a profile, keywords from PROGRAM on are plain names.
                        if (m_bInProfile)
                            m_oTokenNext.Kind = LexemEnum.ID;
                        else if (m_bInCode)
                        {
                            // In code, kinds below ACTION become ID outside queries, DATA and CODE
                            // are kept, and the rest become ID except GROUP and JOIN inside a
                            // query.
                            if (m_oTokenNext.Kind < LexemEnum.ACTION)
                            {
                                if (m_iInQuery == 0)
                                    m_oTokenNext.Kind = LexemEnum.ID;
                            }
                            else if ((m_oTokenNext.Kind == LexemEnum.DATA) || (m_oTokenNext.Kind == LexemEnum.CODE))
                            {
                                // alone on their line (see the scanner) they open a routine's
                                // DATA section and its CODE
                            }
                            else if ((m_iInQuery <= 0) || ((m_oTokenNext.Kind != LexemEnum.GROUP) && (m_oTokenNext.Kind != LexemEnum.JOIN)))
                                m_oTokenNext.Kind = LexemEnum.ID;
                        }
                        else if (m_bAttributes)
                        {
                            // In an attribute list, kinds below PUBLIC other than MODULE are
                            // names, and kinds from PUBLIC on stay attributes only right after a
                            // comma, so 'x,PUBLIC' keeps PUBLIC but a PUBLIC after anything else
                            // becomes ID, in its ID entry too.
                            if ((m_oTokenNext.Kind < LexemEnum.PUBLIC) && (m_oTokenNext.Kind != LexemEnum.MODULE))
                                m_oTokenNext.Kind = LexemEnum.ID;
                            else if ((m_oTokenNext.Kind >= LexemEnum.PUBLIC) && (m_oToken.Kind != LexemEnum.COMMA))
                            {
                                m_oTokenNext.Kind = LexemEnum.ID;
                                if (m_oTokenNext.ID != null)
                                    m_oTokenNext.ID.Kind = LexemEnum.ID;
                            }
                        }
                        else if ((m_oTokenNext.Kind >= LexemEnum.PUBLIC) || ((m_oToken.Kind != LexemEnum.LABEL) && (m_oToken.Kind != LexemEnum._GT_) &&
                                                                             (m_oToken.Kind != LexemEnum.LINEBREAK) && (m_oToken.Kind != LexemEnum.SEMICOLON)))
                            m_oTokenNext.Kind = LexemEnum.ID;
                    }
                }
                // Promote the lookahead and recycle the old current object as the new one,
                // carrying positions over; Line takes LineEnd so counting continues after a token
                // spanning lines, such as a block comment, and Flags start empty.
                m_oToken = m_oTokenNext;
                m_oTokenNext = oTemp;
                m_oTokenNext.Kind = m_oToken.Kind;
                m_oTokenNext.Index = m_oToken.Index;
                m_oTokenNext.Position = m_oToken.Position;
                m_oTokenNext.PositionEnd = m_oToken.PositionEnd;
                m_oTokenNext.Line = m_oToken.LineEnd;
                m_oTokenNext.Column = m_oToken.Column;
                m_oTokenNext.LineEnd = m_oToken.LineEnd;
                m_oTokenNext.ColumnEnd = m_oToken.ColumnEnd;
                m_oTokenNext.Flags = CTokenInfo.EState.Empty;
                m_oTokenNext.File = m_sPath;
                ScanToken();
                // '-' followed by '>' becomes one LAMBDA token; the extra ScanToken discards the
                // '>' lookahead.
                if ((m_oTokenNext.Kind == LexemEnum._GT_) && (m_oToken.Kind == LexemEnum.MINUS))
                {
                    m_oToken.Kind = LexemEnum.LAMBDA;
                    ScanToken();
                }
                lastKind = m_oTokenNext.Kind;
                switch (lastKind)
                {
                    // A label directly before '.' or '<' is treated as SLABEL.
                    case LexemEnum.DOT:
                        if (m_oToken.Kind == LexemEnum.LABEL)
                            m_oToken.Kind = LexemEnum.SLABEL;
                        break;
                    case LexemEnum._LT_:
                        if (m_oToken.Kind == LexemEnum.LABEL)
                            m_oToken.Kind = LexemEnum.SLABEL;
                        break;
                    case LexemEnum.END:
                        // In code, an END right after a label takes that label's ID, copied into
                        // END's own CIDInfo.
                        if (m_bInCode && (m_oToken.Kind == LexemEnum.LABEL))
                        {
                            if (m_oTokenNext.ID == null)
                                m_oTokenNext.ID = new CIDInfo(m_oToken.ID);
                            else
                            {
                                m_oTokenNext.ID.Kind = m_oToken.ID.Kind;
                                m_oTokenNext.ID.Keyword = m_oToken.ID.Keyword;
                                m_oTokenNext.ID.Name = m_oToken.ID.Name;
                            }
                        }
                        break;
                    case LexemEnum.FUNCTION:
                    case LexemEnum.PROCEDURE:
                        // Besides labels, kinds strictly between XOR and PROGRAM also become
                        // SLABEL before PROCEDURE or FUNCTION.
                        if ((m_oToken.Kind == LexemEnum.LABEL) || ((m_oToken.Kind > LexemEnum.XOR) && (m_oToken.Kind < LexemEnum.PROGRAM)))
                            m_oToken.Kind = LexemEnum.SLABEL;
                        break;
                    case LexemEnum.ROUTINE:
                        if (m_oToken.Kind == LexemEnum.LABEL)
                            m_oToken.Kind = LexemEnum.RLABEL;
                        break;
                }
            }
            // Every returned token gets the next index, an inserted SEMICOLON included.
            m_oToken.Index = m_iIndex++;
            // An error code still pending from scanning is reported at the lookahead's position,
            // then cleared.
            if (m_iError != 0)
                ReportError();
            switch (m_oToken.Kind)
            {
                // After '=', a '<' or '>' lookahead becomes LT or GT, so '=<' and '=>' read as EQ
                // followed by LT or GT.
                case LexemEnum.EQ:
                    switch (m_oTokenNext.Kind)
                    {
                        case LexemEnum._LT_:
                            m_oTokenNext.Kind = LexemEnum.LT;
                            break;
                        case LexemEnum._GT_:
                            m_oTokenNext.Kind = LexemEnum.GT;
                            break;
                    }
                    break;
                // PARAMS and CONST are keywords only inside a profile; elsewhere, in column 1 they
                // are labels, SLABEL before PROCEDURE and RLABEL before ROUTINE, and in other
                // columns they are IDs.
                case LexemEnum.PARAMS:
                case LexemEnum.CONST:
                    if (!m_bInProfile)
                        if (m_oToken.Column == 1)
                            if (m_oTokenNext.Kind == LexemEnum.PROCEDURE)
                                m_oToken.Kind = LexemEnum.SLABEL;
                            else if (m_oTokenNext.Kind == LexemEnum.ROUTINE)
                                m_oToken.Kind = LexemEnum.RLABEL;
                            else
                                m_oToken.Kind = LexemEnum.LABEL;
                        else
                            m_oToken.Kind = LexemEnum.ID;
                    break;
                // '<' followed by '>' becomes LT and GT, the pair written '<>'.
                case LexemEnum._LT_:
                    if (m_oTokenNext.Kind == LexemEnum._GT_)
                    {
                        m_oToken.Kind = LexemEnum.LT;
                        m_oTokenNext.Kind = LexemEnum.GT;
                    }
                    break;
                // After a '.', any keyword kind in the ACCEPT..SLAB span becomes ID, so a keyword
                // after '.' reads as a name.
                case LexemEnum.DOT:
                    if (m_oTokenNext.Kind >= LexemEnum.ACCEPT)
                    {
                        if (m_oTokenNext.Kind < LexemEnum.SLAB)
                            m_oTokenNext.Kind = LexemEnum.ID;
                    }
                    break;
                // After '~', '<' and '>' become LT and GT, as in '~<' and '~>'.
                case LexemEnum.NOT:
                    switch (m_oTokenNext.Kind)
                    {
                        case LexemEnum._LT_:
                            m_oTokenNext.Kind = LexemEnum.LT;
                            break;
                        case LexemEnum._GT_:
                            m_oTokenNext.Kind = LexemEnum.GT;
                            break;
                    }
                    break;
                // Remembers where COMPILE was so that a following Compile call can count lines
                // from it.
                case LexemEnum.COMPILE:
                    m_iCompilePos = m_oToken.Position;
                    break;
            }

            // Within attributes, an identifier starting with '#' is returned as UNKNOWN.
            if (m_bAttributes && m_oToken.Kind == LexemEnum.ID && m_oToken.ID.Name.Length > 0 && m_oToken.ID.Name[0] == '#')
                m_oToken.Kind = LexemEnum.UNKNOWN;

            m_oToken.Pragma = m_PragmaLine;
            return m_oToken;
        }

        public Clarion.CASTPragma PragmaLine
        {
            get { return m_PragmaLine; }
            set { m_PragmaLine = value; }
        }
        #region Public properties
        public bool IsEquates { get { return m_bEquates; } set { m_bEquates = value; } }
        public bool IsBuiltIns { get { return m_bBuiltIns; } set { m_bBuiltIns = value; } }
        public bool FileExists { get { return m_bExists; } }
        public string FilePath { get { return m_sPath; } }
        public string Content { get { return m_sFile; } }
        #endregion

        #region Private methods

        /// <summary>
        /// Fills the shared table with each lexem from ACCEPT up to SLAB under its enum name, each
        /// keyword from APPLICATION to UNSIGNED (QUEST spelt '?'), and a few extra names. For a
        /// name already in upper case CreateID stores a single entry whose kind or keyword is then
        /// set; for a mixed-case name such as '.Construct' only the entry under that spelling
        /// changes, not its upper-case twin.
        /// </summary>
        static void InitIDs()
        {
            oIDDot = new CIDInfo(LexemEnum.DOT, KeywordEnum.nil, CIDInfo.m_strDOT, CIDInfo.m_strDOT);
            for (LexemEnum lexem = LexemEnum.ACCEPT; lexem < LexemEnum.SLAB; ++lexem)
            {
                CIDInfo oID = CreateID(null, lexem.ToString());
                oID.Kind = lexem;
            }
            for (KeywordEnum keyword = KeywordEnum.APPLICATION; keyword <= KeywordEnum.UNSIGNED; ++keyword)
            {
                string sName = keyword == KeywordEnum.QUEST ? "?" : keyword.ToString();
                CIDInfo oID = CreateID(null, sName);
                oID.Keyword = keyword;
            }
            CIDInfo oTempID = CreateID(null, "ASSEMBLY:");
            oTempID.Keyword = KeywordEnum.ASSEMBLY;
            oTempID = CreateID(null, "RETURN:");
            oTempID.Keyword = KeywordEnum.RETURN;
            oTempID = CreateID(null, ".Construct");
            oTempID.Kind = LexemEnum.ID;
            oTempID = CreateID(null, "Dispose");
            oTempID.Kind = LexemEnum.ID;
            oTempID = CreateID(null, ".INDEXER");
            oTempID.Kind = LexemEnum.ID;
            oTempID = CreateID(null, ".SYSPROP");
            oTempID.Kind = LexemEnum.ID;
        }

        /// <summary>
        /// Finds or adds the table entry for strID and, given a token, copies kind, keyword and
        /// name into the token's own CIDInfo, so later changes to the token, such as the AT_
        /// keywords in ScanOnAny, leave the shared entry alone. A new spelling copies kind and
        /// keyword from its upper-case entry: once 'LOOP' is registered, 'Loop' gets LOOP's kind
        /// under the name 'Loop'.
        /// </summary>
        static CIDInfo CreateID(CTokenInfo oToken, string strID)
        {
            string key = null;
            // Exact-spelling lookup first, without the lock; only a miss takes the lock, where the
            // upper-case key is tried.
            CIDInfo oID = (CIDInfo)m_htIDs[strID];
            if (oID == null)
            {
                Hashtable htTmp;
                Monitor.Enter(htTmp = m_htIDs);
                try
                {
                    if ((oID = (CIDInfo)m_htIDs[key = strID.ToUpper()]) != null)
                        oID = new CIDInfo(oID.Kind, oID.Keyword, strID, key);
                    else
                    {
                        oID = new CIDInfo(LexemEnum.ID, KeywordEnum.nil, strID, key);
                        // An unknown name gets an ID entry under its spelling and an ID
                        // placeholder named in upper case; when strID is already upper case the
                        // next statement replaces that placeholder with oID.
                        m_htIDs[key] = new CIDInfo(LexemEnum.ID, KeywordEnum.nil, key, key);
                    }
                    m_htIDs[strID] = oID;
                }
                finally { Monitor.Exit(htTmp); }
            }
            if (oToken != null)
            {
                if (oToken.ID == null)
                    oToken.ID = new CIDInfo();
                oToken.ID.Kind = oID.Kind;
                oToken.ID.Keyword = oID.Keyword;
                oToken.ID.Name = oID.Name;
            }
            return oID;
        }

        /// <summary>
        /// Names the lexeme from m_iSwitchPos to m_iCurPos and, unless it stands in column 1,
        /// follows ID equates: program equates first, then file equates, until a name is in
        /// neither, is not an ID equate, or maps to itself. With A equated to B and B to C, 'A' in
        /// column 5 ends with C's table entry. m_htEquates must be set whenever m_htProgEquates is,
        /// since a miss in the first goes to the second.
        /// </summary>
        void InitID(CTokenInfo oToken)
        {
            CEquateInfo oInfo = null;
            string strValue;
            CIDInfo oID = CreateID(oToken, new string(m_sCont, m_iSwitchPos, m_iCurPos - m_iSwitchPos));
            strValue = oID.NameUp;
            while ((m_htProgEquates != null) && (oToken.Column > 1))
            {
                if (m_htProgEquates.ContainsKey(strValue))
                    oInfo = (CEquateInfo)m_htProgEquates[strValue];
                else
                {
                    if (m_htEquates.ContainsKey(strValue))
                        oInfo = (CEquateInfo)m_htEquates[strValue];
                    else
                        break;
                }
                if ((oInfo != null) && (oInfo.Kind == LexemEnum.ID) && !strValue.Equals(oInfo.NameUp, StringComparison.CurrentCultureIgnoreCase))
                    strValue = oInfo.NameUp;
                else
                    break;
            }
            // oInfo is the last equate followed, so its Name is the final alias; the token then
            // takes that name's kind, keyword and spelling.
            if ((oInfo != null) && (oInfo.Kind == LexemEnum.ID) && (oInfo.Name != oID.Name))
                CreateID(oToken, oInfo.Name);
        }

        /// <summary>
        /// Returns the table entry for a name, registering it on first sight; null gives null.
        /// </summary>
        public static CIDInfo GetID(string strID)
        {
            if (strID == null)
                return null;
            CIDInfo oID = (CIDInfo)m_htIDs[strID];
            if (oID != null)
                return oID;
            return CreateID(null, strID);
        }

        /// <summary>
        /// True when the name is registered under this spelling or in upper case.
        /// </summary>
        public static bool LexemExists(string sLexem)
        {
            if (m_htIDs.ContainsKey(sLexem))
                return true;
            if (m_htIDs.ContainsKey(sLexem.ToUpper()))
                return true;
            return false;
        }

        /// <summary>
        /// Reports the pending code at the lookahead's position. 22 comes from a string cut off by
        /// CR or the end, 21 from a bad '{n}' repeat, 23 from a malformed number, 29 from a stray
        /// character, 30 and 31 from failed number conversions, 52 from '!=' opening a comment.
        /// Codes 24 to 28 and any unlisted value report nothing; either way the code is cleared.
        /// </summary>
        void ReportError()
        {
            Clarion.ErrorCode iErrorCode = 0;
            switch (m_iError)
            {
                case 22:
                    iErrorCode = Clarion.ErrorCode.ERROR_INVALID_STRING; break;
                case 21:
                    iErrorCode = Clarion.ErrorCode.ERROR_INVALID_ESCAPE; break;
                case 23:
                    iErrorCode = Clarion.ErrorCode.ERROR_INVALID_NUMBER; break;
                case 29:
                    iErrorCode = Clarion.ErrorCode.ERROR_INVALID_CHARACTER; break;
                case 30:
                    iErrorCode = Clarion.ErrorCode.ERROR_INVALID_REAL; break;
                case 31:
                    iErrorCode = Clarion.ErrorCode.ERROR_INT_TOO_BIG; break;
                case 52:
                    iErrorCode = Clarion.ErrorCode.ERROR_OBSOLETE_NONMATCH; break;
                case 24:
                case 25:
                case 26:
                case 27:
                case 28:
                    break;
            }
            if (iErrorCode != 0)
                Clarion.CError.Report(iErrorCode, m_oTokenNext.Pos, new string[0]);
            m_iError = 0;
        }

        /// <summary>
        /// Handles the end of text or a Control-Z. The first time it yields LINEBREAK and counts a
        /// line, so outside queries a text whose last line has no line end still ends with a
        /// LINEBREAK; every later call yields EOF one column back, on the line before when the
        /// current token is a line break. The cursor steps past the character either way.
        /// </summary>
        void ScanOnCtrlZ()
        {
            if (m_bHardEOF)
            {
                m_oTokenNext.Kind = LexemEnum.EOF;
                m_oTokenNext.Column--;
                m_oTokenNext.ColumnEnd = m_oTokenNext.Column;
                if (m_oToken.Kind == LexemEnum.LINEBREAK)
                    m_oTokenNext.Line--;
            }
            else
            {
                m_oTokenNext.Kind = LexemEnum.LINEBREAK;
                m_oTokenNext.Line++;
            }
            m_oTokenNext.LineEnd = m_oTokenNext.Line;
            m_bHardEOF = true;
            m_iCurPos++;
        }

        /// <summary>
        /// '!~' opens a block comment running to the next '~!', returned whole, delimiters
        /// included, as one COMMENT token that may span lines; each LF inside advances LineEnd and
        /// m_iPosOfCR so columns after it count from its last line. Without a closing '~!' an error
        /// is reported and the rest of the line is a plain comment. '!=' not followed by '=' sets
        /// code 52 and still scans as a line comment.
        /// </summary>
        void ScanOnExclam()
        {
            if (((m_iCurPos + 1) < m_iMaxPos) && (m_sCont[m_iCurPos + 1] == '~'))
            {
                int i = m_sFile.IndexOf("~!", m_iCurPos + 2);
                int iStart;
                if (i != -1)
                {
                    iStart = m_iCurPos;
                    for (m_iCurPos++; m_iCurPos < i; m_iCurPos++)
                        if (m_sCont[m_iCurPos] == '\n')
                        {
                            m_oTokenNext.LineEnd++;
                            m_iPosOfCR = m_iCurPos;
                        }
                    m_oTokenNext.Kind = LexemEnum.COMMENT;
                    m_iCurPos = i + 2;
                    // The flag records whether the comment opens its line, that is, follows a
                    // LINEBREAK token.
                    m_oTokenNext.Data = new CCommentInfo(new string(m_sCont, iStart, m_iCurPos - iStart), m_oToken == null || m_oToken.Kind == LexemEnum.LINEBREAK);
                }
                else
                {
                    Clarion.CASTPosition oPosition = m_oTokenNext.Pos;
                    Clarion.CError.Report(Clarion.ErrorCode.ERROR_COMMENT_MISSING, oPosition, new string[0]);
                    ScanOnHorLine();
                }
            }
            else if (((m_iCurPos + 2) < m_iMaxPos) && (m_sCont[m_iCurPos + 1] == '=') && (m_sCont[m_iCurPos + 2] != '='))
            {
                m_iError = 52;
                ScanOnHorLine();
            }
            else
                ScanOnHorLine();
        }

        /// <summary>
        /// Skips to the CR. Opened by '!', it is a comment ending before the CR, which then scans
        /// as the next LINEBREAK. Opened by '|', ScanOnCR sees the '|' at m_iSwitchPos and joins
        /// the next line. Reached from a '? ' debug marker, the rest of the line is dropped and
        /// ScanOnCR returns LINEBREAK. Without a CR before the end, ScanOnCtrlZ takes over.
        /// </summary>
        void ScanOnHorLine()
        { // | continuation symbol
            int iStart = m_iCurPos;
            for (; ((m_iCurPos < m_iMaxPos) && (m_sCont[m_iCurPos] != '\r')); m_iCurPos++) { }
            if (m_sCont[iStart] == '!')
            {
                m_oTokenNext.Kind = LexemEnum.COMMENT;
                m_oTokenNext.Data = new CCommentInfo(new string(m_sCont, iStart, m_iCurPos - iStart), m_oToken == null || m_oToken.Kind == LexemEnum.LINEBREAK);
            }
            else if (m_iCurPos >= m_iMaxPos)
                ScanOnCtrlZ();
            else
                ScanOnCR();
        }

        /// <summary>
        /// Consumes CR and an optional LF, counts the line and records the line end for columns.
        /// When the lexeme began with '|' no LINEBREAK is made: m_iSwitchPos moves to the next line
        /// and ScanToken loops, so 'x = a + |' followed by 'b' on the next line scans as one line.
        /// </summary>
        void ScanOnCR()
        {
            m_iCurPos++;
            if (((m_iCurPos < m_iMaxPos) && (m_sCont[m_iCurPos] == '\n')))
                m_iCurPos++;
            m_oTokenNext.Line++;
            m_oTokenNext.LineEnd = m_oTokenNext.Line;
            m_iPosOfCR = m_iCurPos - 1;
            if ((m_iSwitchPos < m_iMaxPos) && (m_sCont[m_iSwitchPos] != '|'))
                m_oTokenNext.Kind = LexemEnum.LINEBREAK;
            else
            {
                m_iSwitchPos = m_iCurPos;
                m_bSplittedLine = true;
                m_bLexemReady = false;
            }
        }

        /// <summary>
        /// ':=:' makes one DAS token of three characters; any other ':' reaching here is COLON. A
        /// ':' after identifier characters never gets here, since ScanOnAny takes it into the name.
        /// </summary>
        void ScanOnColon()
        {
            
            if ((m_iSwitchPos + 2 < m_iMaxPos) && m_sCont[m_iSwitchPos + 1] == '=' && (m_sCont[m_iSwitchPos + 2] == ':'))
            {
                m_oTokenNext.Kind = LexemEnum.DAS;
                m_iCurPos += 3;
            }
            else
            {
                m_oTokenNext.Kind = LexemEnum.COLON;
                m_iCurPos++;
            }
        }

        /// <summary>
        /// Scans a quoted literal in two passes. The first finds the closing quote, a doubled ''
        /// standing for one quote; reaching CR or the end sets code 22. The second decodes the text
        /// between the quotes into SBData: 'x{3}' repeats the last character to 'xxx',
        /// '&lt;65,66&gt;' appends the characters with those codes, 'AB', and doubled '{{',
        /// '&lt;&lt;' or '' give one character each.
        /// </summary>
        void ScanOnApostr()
        {
            bool bEnd;
            m_oTokenNext.Kind = LexemEnum.STR;
            bEnd = false;
            for (; ((!bEnd) && (m_iError == 0)); )
            {
                m_iCurPos++;
                if ((m_iCurPos >= m_iMaxPos) || (m_sCont[m_iCurPos] == '\r'))
                    m_iError = 22;
                else
                    if (m_sCont[m_iCurPos] == '\'')
                {
                    m_iCurPos++;
                    if ((m_iCurPos >= m_iMaxPos) || (m_sCont[m_iCurPos] != '\''))
                        bEnd = true;
                }
            }
            bool bDecimalString = false;
            // After the first pass m_iCurPos is one past the closing quote, so iEnd indexes that
            // quote and i starts just after the opening one.
            int i = m_iSwitchPos + 1;
            int iEnd = m_iCurPos - 1;
            m_bSkipError = false;
            for (; ((i < iEnd) && (m_iError == 0)); i++)
            {
                char cChar = m_sCont[i];
                // A '{n}' repeat replaces the last decoded character by n copies, so 'a{0}'
                // removes it. No preceding character, no closing '}' or a count past the end sets
                // code 21, which ends the decode; in report mode m_bSkipError later makes
                // ScanToken drop that code.
                if ((cChar == '{') && (m_sCont[i + 1] != '{'))
                {
                    i++;
                    ulong iRepeats = ScanNumber(ref i, ref m_iError, ref bDecimalString);
                    if ((m_sCont[i] != '}') || (i > iEnd) || (m_oTokenNext.SBData.Length == 0))
                        m_iError = 21;
                    if (m_iError == 0)
                    {
                        char cLastChar = m_oTokenNext.SBData[m_oTokenNext.SBData.Length - 1];
                        m_oTokenNext.SBData.Length--;
                        m_oTokenNext.SBData.Append(cLastChar, (int)iRepeats);
                    }
                    else
                        if (m_bReport && m_iError == 21)
                            m_bSkipError = true;
                }
                else if ((cChar == '<') && (m_sCont[i + 1] != '<'))
                {
                    char c = ' ';
                    int iOldPos = i;
                    StringBuilder sbOld = new StringBuilder(m_oTokenNext.SBData.ToString());
                    do
                    {
                        i++;
                        for (; i < m_iMaxPos; i++)
                        {
                            c = m_sCont[i];
                            if ((c != ' ') && (c != '\t') && (c != 0))
                                break;
                        }
                        ulong iRepeats = ScanNumber(ref i, ref m_iError, ref bDecimalString);
                        if (m_iError == 0)
                        {
                            m_oTokenNext.SBData.Append((char)iRepeats);
                            if ((m_sCont[i] == '{'))
                            {
                                i++;
                                iRepeats = ScanNumber(ref i, ref m_iError, ref bDecimalString);
                                if (m_sCont[i] != '}')
                                    m_iError = 21;
                                if (m_iError == 0)
                                {
                                    char cLastChar = m_oTokenNext.SBData[m_oTokenNext.SBData.Length - 1];
                                    // iRepeats is unsigned; a count of 0 inside '<>' adds no
                                    // further copies.
                                    for (uint n = 0; n + 1 < iRepeats; n++)
                                        m_oTokenNext.SBData.Append(cLastChar);
                                    i++;
                                }
                            }
                        }
                        for (; i < m_iMaxPos; i++)
                        {
                            c = m_sCont[i];
                            if ((c != ' ') && (c != '\t') && (c != 0))
                                break;
                        }
                    } while ((c == ',') && (m_iError == 0));
                    if (c != '>')
                        m_iError = 21;
                    // A malformed escape is not an error: the code is cleared, the saved text
                    // restored, the '<' kept as a plain character and decoding resumes right after
                    // it.
                    if (m_iError != 0)
                    {
                        m_iError = 0;
                        m_oTokenNext.SBData = sbOld;
                        i = iOldPos;
                        m_oTokenNext.SBData.Append(m_sCont[i]);
                    }
                    else
                        m_oTokenNext.NeedEncoding = true;
                }
                else
                {
                    // The first of a doubled quote, '{' or '<' is kept and the second skipped.
                    m_oTokenNext.SBData.Append(cChar);
                    if ((cChar == '\'') || (cChar == '{') || (cChar == '<'))
                        i++;
                }
            }
        }

        void ScanOnAtsign()
        {
            char c1 = ' ';
            char c2 = ' ';
            if (m_iSwitchPos + 1 < m_iMaxPos)
                c1 = Char.ToUpper(m_sCont[m_iSwitchPos + 1]);
            if (m_iSwitchPos + 2 < m_iMaxPos)
                c2 = Char.ToUpper(m_sCont[m_iSwitchPos + 2]);
            if (c1 == '@')
            {
                m_iCurPos += 2;
                m_iSwitchPos += 2;
                m_oTokenNext.AtAt = true;
                ScanOnAny(true);
                return;
            }
            if ((c1 == 'F' && c2 == 'F') || (c1 == 'L' && c2 == 'F') || (c1 == 'C' && c2 == 'R'))
            {
                // Without digits after '@FF', '@LF' or '@CR' the token is a STR three characters
                // long with nothing appended to SBData.
                m_oTokenNext.Kind = LexemEnum.STR;
                m_iCurPos = m_iSwitchPos + 3;
                if (m_iCurPos < m_iMaxPos && Char.IsDigit(m_sCont[m_iCurPos]))
                {
                    bool bDecimal = false;
                    ulong iRepeats = ScanNumber(ref m_iCurPos, ref m_iError, ref bDecimal);
                    // A count that failed to scan is taken as one.
                    if (m_iError != 0) iRepeats = 1;
                    char cChar;
                    if (c1 == 'F')
                        cChar = '\f';
                    else if (c1 == 'L')
                        cChar = '\n';
                    else
                        cChar = '\r';
                    // iRepeats is unsigned; a count of 0 adds no copies before the '\r'.
                    for (uint i = 0; i + 1 < iRepeats; i++)
                        m_oTokenNext.SBData.Append(cChar);
                    m_oTokenNext.SBData.Append('\r');
                    return;
                }
            }
            else
            {
                // A picture runs until the end of text, a backslash, CR or LF, a '\K' being
                // skipped as two characters. For P and K pictures it ends just after the same
                // letter, in the same case, recurs, so '@P##-##P' ends at the second 'P'; other
                // pictures end at a blank, tab, NUL, comma or ')', but for N the test is off
                // inside '~...~' and within parentheses.
                m_oTokenNext.Kind = LexemEnum.PICT;
                bool bInNot = false;
                int iParameters = 0;
                bool bPictEnd = false;
                for (; !bPictEnd; )
                {
                    char c = ' ';
                    char cThird = ' ';
                    m_iCurPos++;
                    if (m_iCurPos + 1 < m_iMaxPos)
                        if (m_sCont[m_iCurPos] == '\\' && Char.ToUpper(m_sCont[m_iCurPos + 1]) == 'K')
                            m_iCurPos += 2;
                    if ((m_iCurPos < m_iMaxPos))
                        c = m_sCont[m_iCurPos];
                    if ((m_iSwitchPos + 1 < m_iMaxPos))
                        cThird = char.ToUpper(m_sCont[m_iSwitchPos + 1]);
                    if ((m_iCurPos >= m_iMaxPos) || (c == '\\') || (c == '\n') || (c == '\r'))
                        bPictEnd = true;
                    if (!bPictEnd)
                    {
                        if (cThird == 'P' || cThird == 'K')
                        {
                            if (m_iSwitchPos + 1 < m_iCurPos && (m_sCont[m_iSwitchPos + 1] == m_sCont[m_iCurPos]))
                            {
                                m_iCurPos++;
                                bPictEnd = true;
                            }
                        }
                        else
                            if (!bInNot && iParameters == 0)
                                if (c == ' ' || c == '\t' || c == 0 || c == ',' || c == ')')
                                    bPictEnd = true;
                    }
                    if (!bPictEnd)
                        if (cThird == 'N')
                        {
                            // The ')' closing an @N parameter list is tested for the end before
                            // the depth drops, so it stays part of the picture.
                            if (c == '~')
                                bInNot = !bInNot;
                            else if (!bInNot)
                            {
                                if (c == '(')
                                    iParameters++;
                                if (c == ')')
                                    iParameters--;
                            }
                        }
                }
                // One trailing 'B', in either case, belongs to the picture.
                if (m_iCurPos < m_iMaxPos && Char.ToUpper(m_sCont[m_iCurPos]) == 'B')
                    m_iCurPos++;
                m_oTokenNext.Data = new Clarion.CObjectPicture(new string(m_sCont, m_iSwitchPos + 1, m_iCurPos - m_iSwitchPos - 1));
            }
        }

        /// <summary>
        /// Narrows a scanned number to the smallest of int, uint, long and ulong that holds it, by
        /// strict comparisons: ulong 100 becomes int 100, 2147483647 (int.MaxValue itself) becomes
        /// uint, and 5000000000 becomes long. A ClaDecimal and any other type pass through
        /// unchanged.
        /// </summary>
        public static object GetLowestType(object oFrom)
        {
            if (oFrom is Clarion.ClaDecimal)
                return oFrom;
            if (oFrom is ulong)
            {
                ulong oVarULong = (ulong)oFrom;
                if (oVarULong < int.MaxValue)
                    return (int)oVarULong;
                if (oVarULong < uint.MaxValue)
                    return (uint)oVarULong;
                if (oVarULong < long.MaxValue)
                    return (long)oVarULong;
                return oVarULong;
            }
            else if (oFrom is long)
            {
                long oVarLong = (long)oFrom;
                if ((oVarLong > int.MinValue) && (oVarLong < int.MaxValue))
                    return (int)oVarLong;
                if ((oVarLong > 0x0L) && (oVarLong < uint.MaxValue))
                    return (uint)oVarLong;
                return oVarLong;
            }
            else if (oFrom is uint)
            {
                uint oVarUInt = (uint)oFrom;
                if (oVarUInt < int.MaxValue)
                    return (int)oVarUInt;
                return oVarUInt;
            }
            return oFrom;
        }

        /// <summary>
        /// Scans an integer and, when '.' and a digit follow, hands over to ScanOnDot, which
        /// rereads the whole text from m_iSwitchPos as a decimal or real. ScanObjNumber leaves
        /// m_bScannedDecimal true only for a base-10 part, so '0Fh.5' ends with code 23.
        /// </summary>
        void ScanOnDigit()
        {
            m_bScannedDecimal = true;
            m_oTokenNext.Kind = LexemEnum.INT;
            object iRepeats = ScanObjNumber(ref m_iCurPos, ref m_iError, ref m_bScannedDecimal);
            m_oTokenNext.Data = GetLowestType(iRepeats);
            if ((m_iCurPos + 1 < m_iMaxPos) && m_sCont[m_iCurPos] == '.' && Char.IsDigit(m_sCont[m_iCurPos + 1]))
                ScanOnDot();
        }

        /// <summary>
        /// In the numeric branch the text from m_iSwitchPos to the cursor is converted both to a
        /// double and to a ClaDecimal. A number with an exponent is REAL and keeps the double. A
        /// DECIMAL keeps the double only if the double prints back the same text once trailing
        /// zeros and '.' are cut: '5.0' cuts to '5' and matches, so it becomes a double, while '.5'
        /// prints as '0.5' and stays a ClaDecimal.
        /// </summary>
        void ScanOnDot()
        {
            if ((m_iCurPos + 1 < m_iMaxPos) && m_sCont[m_iCurPos] == '.' && Char.IsDigit(m_sCont[m_iCurPos + 1]))
            {
                // A lexeme starting with the '.' itself, like '.5', has no integer part to check.
                if (m_iSwitchPos < m_iMaxPos && m_sCont[m_iSwitchPos] == '.')
                    m_bScannedDecimal = true;
                m_iCurPos++;
                while (m_iCurPos < m_iMaxPos && Char.IsDigit(m_sCont[m_iCurPos]))
                    m_iCurPos++;
                if (m_iCurPos < m_iMaxPos && Char.ToUpper(m_sCont[m_iCurPos]) == 'E')
                {
                    m_oTokenNext.Kind = LexemEnum.REAL;
                    m_iCurPos++;
                    if (m_iCurPos < m_iMaxPos)
                        if (m_sCont[m_iCurPos] == '+' || m_sCont[m_iCurPos] == '-')
                            m_iCurPos++;
                    ScanNumber(ref m_iCurPos, ref m_iError, ref m_bScannedDecimal);
                }
                else
                    m_oTokenNext.Kind = LexemEnum.DECIMAL;
                if (!m_bScannedDecimal)
                    m_iError = 23;
                if (m_iError == 0)
                {
                    string sValue = new string(m_sCont, m_iSwitchPos, m_iCurPos - m_iSwitchPos);
                    // A fixed '.' separator keeps both the conversion and the printing independent
                    // of the current culture.
                    NumberFormatInfo oNFormat = new NumberFormatInfo();
                    oNFormat.NumberDecimalSeparator = CIDInfo.m_strDOT;
                    int iClaError = 0;
                    int iDecError = 0;
                    double dValue = 0;
                    try { dValue = Convert.ToDouble(sValue, oNFormat); }
                    catch (OverflowException) { iClaError = 31; }
                    catch { iClaError = 30; }
                    try { m_oTokenNext.Data = new Clarion.ClaDecimal(-1, -1, sValue); }
                    catch (OverflowException) { m_oTokenNext.Data = new Clarion.ClaDecimal(0); iDecError = 31; }
                    catch { m_oTokenNext.Data = new Clarion.ClaDecimal(0); iDecError = 30; }
                    // Trims trailing zeros and dots for the comparison below; the ClaDecimal was
                    // already built from the untrimmed text.
                    for (; ((sValue.Length > 1) && (sValue[sValue.Length - 1] == '0' || sValue[sValue.Length - 1] == '.')); sValue = sValue.Substring(0, sValue.Length - 1)) { }
                    if ((m_oTokenNext.Kind == LexemEnum.DECIMAL) && (dValue.ToString(oNFormat) != sValue))
                        m_iError = iDecError;
                    else
                    {
                        m_oTokenNext.Data = dValue;
                        m_iError = iClaError;
                    }
                }
            }
            else
            {
                // A lone '.' is DOT when the next character, below code 256, is an identifier
                // character or starts '@@', so 'x.y' gives DOT; before a blank, punctuation or a
                // line end, and at the end of text, it is END. Both carry oIDDot's name.
                char c = ' ';
                char cNext = ' ';
                if (m_iCurPos + 1 < m_iMaxPos)
                    c = m_sCont[m_iCurPos + 1];
                if ((m_iCurPos + 1 < m_iMaxPos) && c < 256)
                {
                    if (m_iCurPos + 2 < m_iMaxPos)
                        cNext = m_sCont[m_iCurPos + 2];
                    if ((m_arrCharType[c] != 0) || (c == '@' && cNext == '@'))
                        m_oTokenNext.Kind = LexemEnum.DOT;
                    else
                        m_oTokenNext.Kind = LexemEnum.END;
                }
                else if ((m_iCurPos + 1 < m_iMaxPos) && !Char.IsDigit(c) && !Char.IsLetter(c))
                    m_oTokenNext.Kind = LexemEnum.DOT;
                else
                    m_oTokenNext.Kind = LexemEnum.END;
                if (m_oTokenNext.ID == null)
                    m_oTokenNext.ID = new CIDInfo();
                m_oTokenNext.ID.Kind = oIDDot.Kind;
                m_oTokenNext.ID.Keyword = oIDDot.Keyword;
                m_oTokenNext.ID.Name = oIDDot.Name;
                ++m_iCurPos;
            }
        }

        /// <summary>
        /// '&amp;=' is one AEQ token; any other '&amp;' is CAT.
        /// </summary>
        void ScanOnAmper()
        {
            if ((m_iSwitchPos + 1 < m_iMaxPos) && m_sCont[m_iSwitchPos + 1] == '=')
            {
                m_oTokenNext.Kind = LexemEnum.AEQ;
                m_iCurPos += 2;
            }
            else
            {
                m_oTokenNext.Kind = LexemEnum.CAT;
                m_iCurPos++;
            }
        }

        /// <summary>
        /// '?' in column 1 followed by a blank marks a debug line. In debug mode only the marker
        /// goes: it becomes a statement break, or is just skipped when a continuation was crossed
        /// in this scan. Otherwise the rest of the line is dropped and a LINEBREAK returned. Any
        /// other '?' starts an identifier whose name includes the '?'.
        /// </summary>
        void ScanOnQuest()
        {
            if ((m_iSwitchPos + 1 < m_iMaxPos) && m_oTokenNext.Column == 1 && m_sCont[m_iSwitchPos + 1] == ' ')
            {
                if (m_bDebug)
                {
                    m_iCurPos++;
                    if (m_bSplittedLine)
                    {
                        m_iSwitchPos = m_iCurPos;
                        m_bLexemReady = false;
                    }
                    else
                        m_oTokenNext.Kind = LexemEnum.SEMICOLON;
                }
                else
                    ScanOnHorLine();
            }
            else
            {
                m_iCurPos++;
                m_bIsID = true;
                ScanOnAny(false);
            }
        }

        /// <summary>
        /// Scans a word: an optional leading '#', then letters, digits, '_' and ':' or letters and
        /// digits above code 255, then at most one trailing '#', '"' or, unless m_bC7File is set,
        /// '?'. InitID names it and the kind is then chosen. A first character that can start no
        /// word is skipped with code 29 and scanning goes on.
        /// </summary>
        void ScanOnAny(bool bID)
        {
            char c = ' ';
            bool bAny = false;
            if (m_iCurPos < m_iMaxPos)
                c = m_sCont[m_iCurPos];
            if (c == '#')
                m_iCurPos++;
            if (m_iCurPos < m_iMaxPos)
            {
                c = m_sCont[m_iCurPos];
                if (c < 256)
                    bAny = (m_arrCharType[c] != 0) ? true : false;
                else if (Char.IsDigit(c) || Char.IsLetter(c))
                    bAny = true;
            }
            if (m_bIsID || bAny)
            {
                m_bIsID = false;
                bAny = true;
                while ((m_iCurPos < m_iMaxPos) && (bAny != false))
                {
                    c = m_sCont[m_iCurPos];
                    if (c < 256)
                        bAny = (m_arrCharType[c] > 0) ? true : false;
                    else if (Char.IsDigit(c) || Char.IsLetter(c))
                        bAny = true;
                    else
                        bAny = false;
                    if (bAny == true)
                        m_iCurPos += 1;
                }
                if ((m_iCurPos < m_iMaxPos) && ((c == '#') || (c == '\"') || ((c == '?') && !m_bC7File)))
                    m_iCurPos++;
                InitID(m_oTokenNext);
                // In column 1 a word whose table kind lies outside the ACCEPT..PROGRAM span, or
                // any '@@' name, is LABEL; TRUE and FALSE keep their kinds; a '@@' name or a word
                // right before ')' is ID, except END before ')' inside a query; otherwise the
                // table kind stands.
                if (((m_oTokenNext.Column == 1) && ((m_oTokenNext.ID.Kind <= LexemEnum.ACCEPT) || (m_oTokenNext.ID.Kind >= LexemEnum.PROGRAM)))
                    || (bID && (m_oTokenNext.Column == 1)))
                    m_oTokenNext.Kind = LexemEnum.LABEL;
                else if (m_oTokenNext.ID.Kind == LexemEnum.TRUE || m_oTokenNext.ID.Kind == LexemEnum.FALSE)
                    m_oTokenNext.Kind = m_oTokenNext.ID.Kind;
                else if (bID || ((m_iCurPos < m_iMaxPos && m_sCont[m_iCurPos] == ')') && (m_iInQuery == 0 || m_oTokenNext.ID.Kind != LexemEnum.END)))
                    m_oTokenNext.Kind = LexemEnum.ID;
                else
                    m_oTokenNext.Kind = m_oTokenNext.ID.Kind;
                // '@@' forms of the CONSTRUCT, DESTRUCT, PARENT and SELF keywords get their AT_
                // keywords, changed in the token's own CIDInfo only.
                if (bID)
                {
                    if (m_oTokenNext.ID.Keyword == KeywordEnum.CONSTRUCT)
                        m_oTokenNext.ID.Keyword = KeywordEnum.AT_CONSTRUCT;
                    else if (m_oTokenNext.ID.Keyword == KeywordEnum.DESTRUCT)
                        m_oTokenNext.ID.Keyword = KeywordEnum.AT_DESTRUCT;
                    else if (m_oTokenNext.ID.Keyword == KeywordEnum.PARENT)
                        m_oTokenNext.ID.Keyword = KeywordEnum.AT_PARENT;
                    else if (m_oTokenNext.ID.Keyword == KeywordEnum.SELF)
                        m_oTokenNext.ID.Keyword = KeywordEnum.AT_SELF;
                }
                // CODE and DATA stay keywords only when alone on their statement: anything but
                // blanks between them and the last line end or ';' makes them ID, and anything but
                // blanks after them before a line end, '!' or ';' makes them LABEL in column 1 or
                // ID elsewhere.
                if ((m_oTokenNext.Kind == LexemEnum.CODE) || (m_oTokenNext.Kind == LexemEnum.DATA))
                {
                    for (int i = m_iSwitchPos - 1; (i > m_iPosOfCR) && (m_sCont[i] != ';'); i--)
                        if ((m_sCont[i] != ' ') && (m_sCont[i] != '\t') || (m_sCont[i] == 0))
                        {
                            m_oTokenNext.Kind = LexemEnum.ID;
                            break;
                        }
                    if (m_iCurPos < m_iMaxPos)
                        c = m_sCont[m_iCurPos];
                    else
                        c = ' ';
                    for (int i = m_iCurPos; ((i < m_iMaxPos) && (c != '\n') && (c != '\r') && (c != '!') && (c != ';')); i++)
                    {
                        if ((c != ' ') && (c != '\t') && (c != 0))
                        {
                            m_oTokenNext.Kind = (m_oTokenNext.Column == 1) ? LexemEnum.LABEL : LexemEnum.ID;
                            break;
                        }
                        if (i + 1 < m_iMaxPos)
                            c = m_sCont[i + 1];
                    }
                }
            }
            else
            {
                // The stray character is consumed and code 29 left for ScanToken to report;
                // clearing m_bLexemReady makes ScanToken scan on for a real token.
                m_iCurPos++;
                m_oTokenNext.Position = m_iSwitchPos;
                m_oTokenNext.PositionEnd = m_iSwitchPos;
                m_iSwitchPos = m_iCurPos;
                m_bLexemReady = false;
                m_iError = 29;
            }
        }

        /// <summary>
        /// Scans a number that must fit a ulong, as used for repeat counts and character codes. A
        /// value only a ClaDecimal could hold sets code 31 and gives 0; a scan that failed returns
        /// the boxed int 0, so it too ends with code 31.
        /// </summary>
        ulong ScanNumber(ref int iPos, ref int iError, ref bool bDecimal)
        {
            object oValue = ScanObjNumber(ref iPos, ref iError, ref bDecimal);
            if (oValue is ulong)
                return (ulong)oValue;
            else
            {
                iError = 31;
                return 0;
            }
        }

        /// <summary>
        /// Reads a run of letters and digits and picks its base from a final H, O or B, else 10.
        /// iMax is the largest digit value before the last character and iMaxMax over all of them,
        /// so for '1Fh' iMax is 15, below 16, and '1F' is read in base 16 as 31. Base 10 needs
        /// every character below 10: '12' works, '1G' gives code 23. The cursor ends after the run,
        /// suffix included.
        /// </summary>
        object ScanObjNumber(ref int iPos, ref int iError, ref bool bDecimal)
        {
            int iLevel = 0;
            int iMax = 0;
            int i = iPos;
            int iMaxMax = 0;
            char c = ' ';
            for (; i < m_iMaxPos; i++)
            {
                c = m_sCont[i];
                if (!Char.IsLetterOrDigit(c))
                    break;
                if (Char.IsDigit(c))
                    iLevel = c - '0';
                else
                    iLevel = (Char.ToUpper(c) - 'A') + 10;
                iMax = iMaxMax;
                iMaxMax = Math.Max(iMax, iLevel);
            }
            if (i > iPos)
            {
                char cChar = Char.ToUpper(m_sCont[i - 1]);
                if (cChar == 'H' && iMax < 16)
                    iMax = 16;
                else if (cChar == 'O' && iMax < 8)
                    iMax = 8;
                else if (cChar == 'B' && iMax < 2)
                    iMax = 2;
                else if (iMax < 10 && iMaxMax < 10)
                    iMax = 10;
                else
                    iError = 23;
            }
            else
                iError = 23;
            object oValue = 0;
            if (iError == 0)
            {
                // bDecimal reports base 10; for the other bases the suffix letter is cut from the
                // text.
                bDecimal = iMax == 10;
                int iLength = iMax == 10 ? i - iPos : i - iPos - 1;
                string sVal = new string(m_sCont, iPos, iLength);
                int iClaError = 0;
                int iDecError = 0;
                ulong oVarULong = 0;
                try { oVarULong = Convert.ToUInt64(sVal, iMax); }
                catch (OverflowException) {
                    if (sVal == "9223372036854775808")
                        oVarULong = 9223372036854775808;
                    else
                        iClaError = 31;
                }
                catch { iClaError = 30; }
                // Too big for a ulong: the value is kept as a ClaDecimal built from the text with
                // no error; if that also fails, the ulong result 0 is returned with the
                // conversion's code.
                if (iClaError != 0)
                {
                    try { oValue = new Clarion.ClaDecimal(-1, -1, sVal); }
                    catch (OverflowException) { oValue = new Clarion.ClaDecimal(0); iDecError = 31; }
                    catch { oValue = new Clarion.ClaDecimal(0); iDecError = 30; }
                }
                if (iClaError == 0 || iDecError != 0)
                {
                    oValue = oVarULong;
                    // The outcome code goes to m_iError, not through iError.
                    m_iError = iClaError;
                }
                else
                    m_iError = iDecError;
            }
            iPos = i;
            return oValue;
        }

        /// <summary>
        /// Scans one lexeme into m_oTokenNext. Blanks, tabs and NUL are skipped first, NUL because
        /// Compile and Omit blank out markers with it. The column is measured from the last line
        /// end, then the first character picks a helper. Afterwards a pending code is reported, the
        /// span recorded and m_iSwitchPos moved to the cursor; the loop repeats when a helper
        /// consumed input without making a token.
        /// </summary>
        void ScanToken()
        {
            char c;
            m_bSplittedLine = false;
            m_iError = 0;
            m_bIsID = false;
            m_bLexemReady = false;
            for (; !m_bLexemReady; )
            {
                m_oTokenNext.Data = string.Empty;
                m_bLexemReady = true;
                for (; (m_iSwitchPos < m_iMaxPos); )
                {
                    c = m_sCont[m_iSwitchPos];
                    if ((c != ' ') && (c != '\t') && (c != 0))
                        break;
                    m_iSwitchPos++;
                }
                m_iCurPos = m_iSwitchPos;
                m_oTokenNext.Column = m_iCurPos - m_iPosOfCR;
                m_oTokenNext.ColumnEnd = m_oTokenNext.Column;
                if (m_iSwitchPos >= m_iMaxPos)
                {
                    ScanOnCtrlZ();
                    // Inside a query the end of text is EOF at once, without the usual final
                    // LINEBREAK.
                    if (m_iInQuery > 0)
                    {
                        m_oTokenNext.Kind = LexemEnum.EOF;
                    }
                }
                else
                {
                    switch (m_sCont[m_iSwitchPos])
                    {
                        case '\x1A': ScanOnCtrlZ(); break;
                        case '!': ScanOnExclam(); break;
                        case '|': ScanOnHorLine(); break;
                        case '\r': ScanOnCR(); break;
                        case ':': ScanOnColon(); break;
                        case '\'': ScanOnApostr(); break;
                        case '@': ScanOnAtsign(); break;
                        case '0': ScanOnDigit(); break;
                        case '1': ScanOnDigit(); break;
                        case '2': ScanOnDigit(); break;
                        case '3': ScanOnDigit(); break;
                        case '4': ScanOnDigit(); break;
                        case '5': ScanOnDigit(); break;
                        case '6': ScanOnDigit(); break;
                        case '7': ScanOnDigit(); break;
                        case '8': ScanOnDigit(); break;
                        case '9': ScanOnDigit(); break;
                        case '.': ScanOnDot(); break;
                        case '&': ScanOnAmper(); break;
                        case '?': ScanOnQuest(); break;
                        case ';': m_oTokenNext.Kind = LexemEnum.SEMICOLON; m_iCurPos++; break;
                        case '(': m_oTokenNext.Kind = LexemEnum.LPAR; m_iCurPos++; break;
                        case ')': m_oTokenNext.Kind = LexemEnum.RPAR; m_iCurPos++; break;
                        case '[': m_oTokenNext.Kind = LexemEnum.LBRA; m_iCurPos++; break;
                        case ']': m_oTokenNext.Kind = LexemEnum.RBRA; m_iCurPos++; break;
                        case ',': m_oTokenNext.Kind = LexemEnum.COMMA; m_iCurPos++; break;
                        case '+': m_oTokenNext.Kind = LexemEnum.PLUS; m_iCurPos++; break;
                        case '-': m_oTokenNext.Kind = LexemEnum.MINUS; m_iCurPos++; break;
                        case '*': m_oTokenNext.Kind = LexemEnum.MUL; m_iCurPos++; break;
                        case '/': m_oTokenNext.Kind = LexemEnum.DIV; m_iCurPos++; break;
                        case '%': m_oTokenNext.Kind = LexemEnum.MOD; m_iCurPos++; break;
                        case '^': m_oTokenNext.Kind = LexemEnum.POW; m_iCurPos++; break;
                        case '~': m_oTokenNext.Kind = LexemEnum.NOT; m_iCurPos++; break;
                        case '<': m_oTokenNext.Kind = LexemEnum._LT_; m_iCurPos++; break;
                        case '>': m_oTokenNext.Kind = LexemEnum._GT_; m_iCurPos++; break;
                        case '=': m_oTokenNext.Kind = LexemEnum.EQ; m_iCurPos++; break;
                        case '{': m_oTokenNext.Kind = LexemEnum.LCURL; m_iCurPos++; break;
                        case '}': m_oTokenNext.Kind = LexemEnum.RCURL; m_iCurPos++; break;
                        case '$': m_oTokenNext.Kind = LexemEnum.PSEP; m_iCurPos++; break;
                        default: ScanOnAny(false); break;
                    }
                }
                // Report mode drops the code of a bad '{n}' repeat from ScanOnApostr.
                if (m_bSkipError)
                    m_iError = 0;
                if (m_iError != 0)
                    ReportError();
                m_oTokenNext.Position = m_iSwitchPos;
                m_oTokenNext.PositionEnd = m_iCurPos;
                m_oTokenNext.ColumnEnd = m_iCurPos - m_iPosOfCR;
                m_iSwitchPos = m_iCurPos;
            }
            // For C7 files, keyword kinds strictly between XOR and ACTION or between DATA and
            // PUBLIC are demoted at once: LABEL in column 1, ID elsewhere.
            if (m_bC7File)
            {
                if ((m_oTokenNext.Kind > LexemEnum.XOR && m_oTokenNext.Kind < LexemEnum.ACTION) ||
                    (m_oTokenNext.Kind > LexemEnum.DATA && m_oTokenNext.Kind < LexemEnum.PUBLIC))
                {
                    if (m_oTokenNext.Column == 1)
                        m_oTokenNext.Kind = LexemEnum.LABEL;
                    else
                        m_oTokenNext.Kind = LexemEnum.ID;
                }
            }
            else
            {
                // For other files, when the token before is a '.', keyword kinds strictly between
                // XOR and PROGRAM or between DATA and SLAB become ID.
                if (m_oToken.Kind == LexemEnum.DOT)
                    if ((m_oTokenNext.Kind > LexemEnum.XOR && m_oTokenNext.Kind < LexemEnum.PROGRAM) ||
                        (m_oTokenNext.Kind > LexemEnum.DATA && m_oTokenNext.Kind < LexemEnum.SLAB))
                        m_oTokenNext.Kind = LexemEnum.ID;
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Entering or leaving code also resets the query depth to zero.
        /// </summary>
        public void InCode(bool bInCode)
        {
            m_bInCode = bInCode;
            m_iInQuery = 0;
        }

        /// <summary>
        /// Each true opens a query level and each false closes one, never below zero; reads true
        /// while any level is open.
        /// </summary>
        public bool InQuery
        {
            get { return (m_iInQuery > 0); }
            set
            {
                if (value)
                    m_iInQuery++;
                else
                    if (m_iInQuery > 0) m_iInQuery--;
            }
        }

        /// <summary>
        /// Setting true opens a profile and closes attributes; setting false closes the profile and
        /// opens an attribute list, which the next LINEBREAK or SEMICOLON ends in GetToken.
        /// </summary>
        public bool InProfile
        {
            get { return m_bInProfile; }
            set
            {
                m_bInProfile = value;
                if (m_bInProfile)
                    m_bAttributes = false;
                else
                    m_bAttributes = true;
            }
        }

        public bool Attributes { get { return m_bAttributes; } }

        /// <summary>
        /// Next token index; GetToken hands it out and then adds one.
        /// </summary>
        public int Index { get { return m_iIndex; } set { m_iIndex = value; } }
        #endregion

        #region Public methods

        /// <summary>
        /// Handles a region whose text stays in the token stream: finds strOmitEnd from the
        /// lookahead's position in m_sFile, widens oPos from the COMPILE token's position to it,
        /// and writes NUL over the marker in the buffer so the scanner skips it as blank. False
        /// when the lookahead is at the end or no marker follows.
        /// </summary>
        public bool Compile(string strOmitEnd, Clarion.CASTRegion oPos)
        {
            bool bScanAfter = false;
            int iStart = m_oTokenNext.Position;
            int i;
            if (iStart >= m_iMaxPos)
                return false;
            int iEndPos = m_sFile.IndexOf(strOmitEnd, iStart);
            if (iEndPos == -1)
                return false;
            // When the lookahead already stands at the marker, ScanToken runs again after the
            // marker is blanked to replace it.
            if (m_oTokenNext.Position == iEndPos)
            {
                m_iCurPos = m_oTokenNext.Position;
                bScanAfter = true;
            }
            // Each LF starts a new line at column 1 of oPos; any other character widens it by one.
            for (i = m_iCompilePos; i < iEndPos; i++)
                if (m_sCont[i] == '\n')
                {
                    oPos.LineEnd += 1;
                    oPos.ColumnEnd = 1;
                } else
                    oPos.ColumnEnd += 1;
                // Blank the marker one character at a time, counting its width into the column.
                for (i = 0; i < strOmitEnd.Length; i++)
                {
                    m_sCont[iEndPos] = '\0';
                    oPos.ColumnEnd += 1;
                    iEndPos++;
                }
            if (bScanAfter)
                ScanToken();
            return true;
        }

        /// <summary>
        /// Skips a region up to strOmitEnd. If the lookahead already is that word as an ID, in the
        /// exact spelling, it just becomes LINEBREAK. Otherwise the marker is found from the
        /// lookahead's position, lines up to it are counted, the marker is blanked with NUL and
        /// scanning resumes right after it with a LINEBREAK lookahead. False when nothing is left
        /// or no marker follows.
        /// </summary>
        public bool Omit(string strOmitEnd, Clarion.CASTRegion oPos)
        {
            int iStart;
            int i;
            if (m_oTokenNext.Kind == LexemEnum.ID && m_oTokenNext.ID.Name == strOmitEnd)
            {
                m_oTokenNext.Kind = LexemEnum.LINEBREAK;
                oPos.LineEnd = m_oTokenNext.LineEnd;
                return true;
            }
            iStart = m_oTokenNext.Position;
            if (iStart >= m_iMaxPos)
                return false;
            i = m_sFile.IndexOf(strOmitEnd, iStart);
            if (i == -1)
                return false;
            // Counting starts at the cursor, the end of the lookahead, and adds one line per LF to
            // the lookahead.
            for (; m_iCurPos < i; m_iCurPos++)
            {
                if (m_sCont[m_iCurPos] == '\n')
                {
                    m_oTokenNext.Line++;
                    oPos.ColumnEnd = 1;
                }
                else
                    oPos.ColumnEnd += 1;
            }
            for (int n = 0; n < strOmitEnd.Length; n++)
            {
                m_sCont[i] = '\0';
                oPos.ColumnEnd += 1;
                i++;
            }
            m_iCurPos = i;
            // Column counting restarts from the position right after the marker.
            m_iPosOfCR = m_iCurPos;
            m_iSwitchPos = m_iCurPos;
            // The skipped region reads as one line break to the parser.
            m_oTokenNext.Kind = LexemEnum.LINEBREAK;
            m_oTokenNext.LineEnd = m_oTokenNext.Line;
            oPos.LineEnd = m_oTokenNext.LineEnd;
            return true;
        }

        #endregion
    }
}
