/*
 * Parses Clarion program and member sources into modules of a shared compile unit. The
 * constructors copy settings from the compile unit and allocate fixed 1000-entry stacks.
 * ProcessFilesAndSources first moves the program file to the front of the input. It then runs
 * Initialize once per distinct file or in-memory source, and once per queued linked file. After
 * the program file, each call gets the first module's equates and last token index. Once all files
 * are parsed, it checks that at most one module is a program and copies the program's namespace
 * name into generated member namespaces. FindClass and FindProgram are static probes that parse
 * with error reporting switched off around the parse.
 */
namespace ClarionCompiler.SyntaxAnalyzer
{
    using ClarionCompiler.AST;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;

    public partial class CAnalyzer : ClarionCompiler.AST.CASTElement
    {
        private bool m_bAddName;
        private bool m_bArgs;
        /// <summary>
        /// Queue of linked file names that ProcessFilesAndSources reads from the front and removes
        /// one entry at a time after parsing it.
        /// </summary>
        private ArrayList m_arrLinkedFiles;
        private List<CASTProcedureDefinition> m_arrProcedures;
        private Dictionary<string, CASTProcedureDecl> m_htMethods;
        private bool m_bC7File;
        private bool m_bDebug;
        private bool m_bErrPragma;
        private bool m_bErrQuery;
        private bool m_bErrToken;
        private bool m_bEnumerator;
        private bool m_bExit;
        private bool m_bFinish;
        private bool m_bFindClass;
        private bool m_bGlobalEquates;
        private bool m_bInCode;
        private bool m_bInData;
        private bool m_bInOmitCompile;
        private bool m_bIncludeNamespace;
        private bool m_bIncOnce;
        private bool m_bIsMember;
        private bool m_bIsProgram;
        private bool m_bNewToken;
        private bool m_bNoCode;
        private bool m_bNoData;
        private bool m_bPragma;
        private bool m_bQuery;
        private bool m_bRetVal;
        private bool m_bReport;
        private bool m_bSkipError;
        /// <summary>
        /// Token index carried from one parsed file to the next; starts at 1, is handed to the
        /// preprocessor, and is overwritten with the final token index at the end of Initialize.
        /// </summary>
        private int m_iIndex;
        private int[] arrStmts;
        private int[] arrElmnts;
        private int[] m_arrStatements;
        private int m_iCommas;
        private int m_iElementsNum;
        private CTokenInfo[] m_arrTokensStack;
        private CStateEntry[] arrStatesStack;
        private CStateEntry[] arrCheckStack;
        private CStateEntry[] arrBackupStates;
        private int[] arrBackupStmts;
        private int[] arrBackupElmnts;
        private int iBackupPos;
        private CStateEntry oState;
        /// <summary>
        /// 0x3e8 equals 1000, the same size the constructor uses for every token, state and backup
        /// stack.
        /// </summary>
        private const int STACKSIZE = 0x3e8;
        private const int MIN_CNT = 3;
        private int m_iErrCol;
        private int m_iErrLine;
        private System.Collections.Generic.List<ClarionCompiler.AST.CASTElement> m_arrElements;
        private int m_iLine;
        private int m_iLineLPAR;
        private int m_iColumnLPAR;
        private int m_iIndexLPAR;
        private int m_iLineRPAR;
        private int m_iColumnRPAR;
        private int m_iIndexRPAR;
        private int m_iLines;
        private CTokenInfo m_oToken;
        private ClarionCompiler.AST.CASTModule m_oMod;
        private ClarionCompiler.AST.CASTNamespace m_oName;
        private ClarionCompiler.AST.CASTCompileUnit m_oCU;
        private PreProccesor m_oPre;
        private ClarionCompiler.AST.CASTElement m_oReport;
        private ClarionCompiler.AST.EASTBinaryOperatorType m_binOperatorType;
        private string[] m_arrIncDirs;
        private Clarion.CASTPosition m_posIncFile;
        private Clarion.CASTPosition m_posCursor;
        private int m_iPositionEnd;
        private int m_iLineEnd;
        private int m_iColumnEnd;
        private int m_iStackPos;
        private int m_iStatementsNum;
        /// <summary>
        /// Include path table shared with every preprocessor this analyzer creates; the constructor
        /// or ProcessFilesAndSources can replace it with a caller-supplied table.
        /// </summary>
        private Hashtable m_htIncludePaths;
        private object m_oRedFile;
        private Type m_oRedType;
        private Clarion.CASTPosition m_oCodePos;
        private string m_sProgram;
        private string m_sFile;
        private string m_strErr;
        private string m_sIncFile;
        private string m_sIncSection;
        /// <summary>
        /// File text keyed by the upper-case ID name of a file; RegionText cuts region text out of
        /// these strings.
        /// </summary>
        private Hashtable m_htFiles;
        /// <summary>
        /// Equates table of the program module; it is null until Initialize runs, then either the
        /// new module's own table or the one passed in for a member file.
        /// </summary>
        private Hashtable m_htProgEquates;
        /// <summary>
        /// Member-level equates of the module currently being parsed, taken from its MembEquates.
        /// </summary>
        private Hashtable m_htEquates;
        private Hashtable m_htNamespaces;
        /// <summary>
        /// Equates supplied to the constructor, stored as given, including null.
        /// </summary>
        private Hashtable m_htCmdLinEquates;

        /// <summary>
        /// After the base setup, FindProgram may reorder arrFiles or arrSources in place so the
        /// program file sits at index 0; its boolean result is discarded here.
        /// </summary>
        public CAnalyzer(ClarionCompiler.AST.CASTCompileUnit oCU, string[] arrIncDirs, Hashtable equates, Hashtable files, Hashtable paths, ArrayList arrFiles, string[] arrSources) : this(oCU, arrIncDirs, equates, files, paths)
        {
            if ((arrFiles != null) || (arrSources != null))
            {
                // FindProgram iterates files only when sources is null, so a null arrFiles is only
                // reached when arrSources is non-null.
                FindProgram(arrFiles, arrSources, this.m_oCU, this.m_htFiles, this.m_htIncludePaths, this.m_arrIncDirs, this.m_oRedFile, this.m_oRedType, this.m_iIndex);
            }
        }

        /// <summary>
        /// A null files or paths argument keeps the empty table created by the three-argument
        /// constructor.
        /// </summary>
        public CAnalyzer(ClarionCompiler.AST.CASTCompileUnit oCU, string[] arrIncDirs, Hashtable equates, Hashtable files, Hashtable paths) : this(oCU, arrIncDirs, equates)
        {
            if (files != null)
            {
                this.m_htFiles = files;
            }
            if (paths != null)
            {
                this.m_htIncludePaths = paths;
            }
        }

        /// <summary>
        /// Base constructor: copies mode flags from the compile unit and allocates fixed-size
        /// stacks of 1000 entries each, so the parser's stack depth is bounded by that size.
        /// </summary>
        public CAnalyzer(ClarionCompiler.AST.CASTCompileUnit oCU, string[] arrIncDirs, Hashtable equates)
        {
            this.m_oCU = oCU;
            this.m_arrIncDirs = arrIncDirs;
            this.m_oRedFile = oCU.RedFile;
            this.m_oRedType = oCU.RedType;
            this.m_htCmdLinEquates = equates;
            this.m_htFiles = new Hashtable();
            this.m_htIncludePaths = new Hashtable();
            this.m_bC7File = oCU.C7File;
            this.m_bNoData = oCU.NoData;
            this.m_bNoCode = oCU.NoCode;
            this.m_bDebug = oCU.DebugMode;
            // The token index starts at 1 for the first file; Initialize later replaces it with
            // the index reached after each parse.
            this.m_iIndex = 1;
            this.m_oPre = null;
            this.m_binOperatorType = ClarionCompiler.AST.EASTBinaryOperatorType.Add;
            this.m_arrLinkedFiles = new ArrayList();
            this.m_arrProcedures = new List<ClarionCompiler.AST.CASTProcedureDefinition>();
            this.m_htMethods = new Dictionary<string, ClarionCompiler.AST.CASTProcedureDecl>();
            this.m_arrComments = new ArrayList();
            this.m_htNamespaces = new Hashtable();
            // Left null here; Initialize always assigns it before parsing.
            this.m_htProgEquates = null;
            this.m_oToken = new CTokenInfo();
            this.m_arrTokensStack = new CTokenInfo[1000];
            this.m_arrStatements = new int[1000];
            this.m_arrElements = new System.Collections.Generic.List<ClarionCompiler.AST.CASTElement>();
            this.arrStatesStack = new CStateEntry[1000];
            this.arrCheckStack = new CStateEntry[1000];
            this.arrBackupStates = new CStateEntry[1000];
            this.arrBackupStmts = new int[1000];
            this.arrBackupElmnts = new int[1000];
            this.arrStmts = new int[1000];
            this.arrElmnts = new int[1000];
        }

        /// <summary>
        /// Parses the text with code and data suppressed and errors skipped. It inspects the first
        /// namespace of the resulting module and stops at the first class declaration found there.
        /// sName receives that class's full name whenever a class is found, even if the result is
        /// NoNamespace or Conditional. The result is Error when there is no module, namespace or
        /// class, and NoNamespace when the namespace name was generated. It is Conditional when the
        /// namespace or class line lies strictly inside an omit region, and OK otherwise.
        /// </summary>
        public static FindClassState FindClass(string sFile, ref string sName)
        {
            FindClassState conditional;
            ClarionCompiler.AST.CASTCompileUnit oCU = new ClarionCompiler.AST.CASTCompileUnit();
            Clarion.CError.Initialize();
            Clarion.CError.SkipErrors(true);
            oCU.NoCode = true;
            oCU.NoData = true;
            CAnalyzer analyzer = new CAnalyzer(oCU, null, null, null, null);
            // The sFile argument goes into the source-text parameter of Initialize with an empty
            // file name, so it is parsed as text rather than opened from disk.
            analyzer.Initialize(string.Empty, sFile, null, 0, null, ECompileMode.NORMAL, null, true);
            Clarion.CError.SkipErrors(false);
            if (oCU.Modules.Count == 0)
            {
                return FindClassState.Error;
            }
            ClarionCompiler.AST.CASTModule module = (ClarionCompiler.AST.CASTModule) oCU.Modules[0];
            if (module.Namespaces.Count == 0)
            {
                return FindClassState.Error;
            }
            ClarionCompiler.AST.CASTNamespace first = (ClarionCompiler.AST.CASTNamespace) module.Namespaces.GetFirst();
            foreach (ClarionCompiler.AST.CASTDeclaration decl in first.Data.Items)
            {
                ClarionCompiler.AST.CASTClassDecl o;
                if (decl is ClarionCompiler.AST.CASTClassDecl)
                {
                    o = (ClarionCompiler.AST.CASTClassDecl) decl;
                    sName = o.FullName;
                    if (first.GeneratedName)
                    {
                        conditional = FindClassState.NoNamespace;
                        return conditional;
                    }
                    // Relies on omit regions being in line order. Once a region starts after both
                    // the namespace and the class, no later region can enclose them.
                    for (int j = 0; j < module.OmitRegions.Count; j++)
                    {
                        ClarionCompiler.AST.CASTAttribute attribute = (ClarionCompiler.AST.CASTAttribute) module.OmitRegions[j];
                        if ((attribute.BodyReg.Line > first.Pos.Line) && (attribute.BodyReg.Line > o.Pos.Line))
                        {
                            break;
                        }
                        if ((attribute.BodyReg.Line < first.Pos.Line) && (attribute.BodyReg.LineEnd > first.Pos.Line))
                        {
                            conditional = FindClassState.Conditional;
                            return conditional;
                        }
                        if ((attribute.BodyReg.Line < o.Pos.Line) && (attribute.BodyReg.LineEnd > o.Pos.Line))
                        {
                            conditional = FindClassState.Conditional;
                            return conditional;
                        }
                    }
                    conditional = FindClassState.OK;
                    return conditional;
                }
            }
            conditional = FindClassState.Error;
            return conditional;
        }

        public ArrayList LinkedFiles
        {
            get
            {
                return this.m_arrLinkedFiles;
            }
        }

        /// <summary>
        /// Probes each file or source with a throwaway preprocessor until one reports itself as a
        /// program file. It swaps that entry with entry 0 in the caller's list or array and returns
        /// whether one was found. Example: files [a, b, c] with b the program become [b, a, c].
        /// Error reporting is switched off for the probe and switched back on before returning.
        /// </summary>
        public static bool FindProgram(ArrayList files, string[] sources, ClarionCompiler.AST.CASTCompileUnit oCU, Hashtable htFiles, Hashtable htIncludePaths, string[] arrIncDirs, object oRedFile, Type oRedType, int iIndex)
        {
            bool bFound = false;
            PreProccesor preProccesor;
            preProccesor = new PreProccesor(oCU, null, htFiles, htIncludePaths, null, null, null, false);
            Clarion.CError.Initialize();
            Clarion.CError.SkipErrors(true);
            if (sources == null)
            {
                for (int i = 0; i < files.Count; i++)
                {
                    preProccesor.Initialize((string)files[i], null, null, arrIncDirs, oRedFile, oRedType, iIndex, 1);
                    // A disk file must have opened before it can count as the program; in-memory
                    // sources skip this check.
                    if (preProccesor.FileOpened && preProccesor.IsProgramFile())
                    {
                        if (i > 0)
                        {
                            string str = (string)files[i];
                            files[i] = files[0];
                            files[0] = str;
                        }
                        bFound = true;
                        break;
                    }
                }
            }
            else
            {
                for (int j = 0; j < sources.Length; j++)
                {
                    // In-memory sources get the synthetic name "_dummyfile_" plus their index, the
                    // same names ProcessFilesAndSources later uses for them.
                    preProccesor.Initialize("_dummyfile_" + j, sources[j], null, arrIncDirs, oRedFile, oRedType, iIndex, 1);
                    if (preProccesor.IsProgramFile())
                    {
                        if (j > 0)
                        {
                            string strSource = sources[j];
                            sources[j] = sources[0];
                            sources[0] = strSource;
                        }
                        bFound = true;
                        break;
                    }
                }
            }
            Clarion.CError.SkipErrors(false);
            return bFound;
        }

        public bool FileIsIncluded(ClarionCompiler.AST.CASTModule curModule, string fullFileName)
        {
            // Membership is tested on the upper-case ID name of the given file name, which must
            // match how the module's Includes keys were stored.
            return curModule.Includes.Contains(CLexAnalyzer.GetID(fullFileName).NameUp);
        }

        /// <summary>
        /// Returns true as soon as any equate the old member module used is missing from the
        /// program module or has different Data. A module that used no equates never needs
        /// reparsing.
        /// </summary>
        public bool NeedMemberReparsing(ClarionCompiler.AST.CASTModule oldModule, ClarionCompiler.AST.CASTModule progModule)
        {
            foreach (string key in oldModule.UsedEquates.Keys)
            {
                CEquateInfo info = (CEquateInfo) oldModule.UsedEquates[key];
                CEquateInfo info2 = (CEquateInfo) progModule.Equates[key];
                if (info2 == null)
                {
                    return true;
                }
                if (!info.Data.Equals(info2.Data))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up the file's text by upper-case ID name and returns the region's slice. An end
        /// past the text is clamped: with a text length of 100, position 90 and end 120, only 10
        /// characters remain, so Substring(90) returns those 10. A missing table, region or text,
        /// or an end not after the position, gives an empty string.
        /// </summary>
        public string RegionText(Clarion.CASTRegion oReg)
        {
            if ((this.m_htFiles != null) && (oReg != null))
            {
                string str = (string) this.m_htFiles[CLexAnalyzer.GetID(oReg.File).NameUp];
                if ((str != null) && ((oReg.PositionEnd - oReg.Position) > 0))
                {
                    if ((str.Length - oReg.Position) < (oReg.PositionEnd - oReg.Position))
                    {
                        return str.Substring(oReg.Position);
                    }
                    return str.Substring(oReg.Position, oReg.PositionEnd - oReg.Position);
                }
            }
            return string.Empty;
        }

        public void ProcessFilesAndSources(ArrayList arrFiles, string[] arrSources, Hashtable files, Hashtable paths)
        {
            // Set of upper-case full paths already parsed, so a file listed twice or linked
            // repeatedly is parsed only once.
            Hashtable hashtable = new Hashtable();
            if (files != null)
            {
                this.m_htFiles = files;
            }
            if (paths != null)
            {
                this.m_htIncludePaths = paths;
            }
            if (this.m_htFiles == null)
            {
                this.m_htFiles = new Hashtable();
            }
            if (this.m_htIncludePaths == null)
            {
                this.m_htIncludePaths = new Hashtable();
            }
            if ((arrFiles != null) || (arrSources != null))
            {
                FindProgram(arrFiles, arrSources, this.m_oCU, this.m_htFiles, this.m_htIncludePaths, this.m_arrIncDirs, this.m_oRedFile, this.m_oRedType, this.m_iIndex);
            }
            // Existing chunks are cleared before the files are parsed again.
            this.m_oCU.ClearChunks();
            if (arrSources == null)
            {
                // When arrSources is null, arrFiles must be non-null, since its Count is read
                // without a check.
                for (int d = 0; d < arrFiles.Count; d++)
                {
                    string fileNameUp = CLexAnalyzer.GetID(Path.GetFullPath((string) arrFiles[d])).NameUp;
                    if (!hashtable.ContainsKey(fileNameUp))
                    {
                        hashtable[fileNameUp] = string.Empty;
                        // Only the first entry, which FindProgram has tried to make the program
                        // file, is parsed with its own fresh equates and a token index of 0. Every
                        // later file reuses the first module's equates and continues from its
                        // LastIndex.
                        if (d == 0)
                        {
                            this.Initialize((string) arrFiles[d], null, null, 0, null, ECompileMode.NORMAL, null, false);
                        }
                        else
                        {
                            this.Initialize((string) arrFiles[d], null, ((ClarionCompiler.AST.CASTModule) this.m_oCU.Modules[0]).Equates, ((ClarionCompiler.AST.CASTModule) this.m_oCU.Modules[0]).LastIndex, null, ECompileMode.NORMAL, null, false);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < arrSources.Length; i++)
                {
                    if (i == 0)
                    {
                        this.Initialize("_dummyfile_" + i, arrSources[i], null, 0, null, ECompileMode.NORMAL, null, false);
                        continue;
                    }
                    this.Initialize("_dummyfile_" + i, arrSources[i], ((ClarionCompiler.AST.CASTModule) this.m_oCU.Modules[0]).Equates, ((ClarionCompiler.AST.CASTModule) this.m_oCU.Modules[0]).LastIndex, null, ECompileMode.NORMAL, null, false);
                }
            }
            // Count is re-read on every pass, so any linked files added while a linked file is
            // being parsed are handled by this same loop.
            while (this.LinkedFiles.Count > 0)
            {
                string strLinkedFile = (string) this.LinkedFiles[0];
                string nameUp = CLexAnalyzer.GetID(Path.GetFullPath(strLinkedFile)).NameUp;
                if (!hashtable.ContainsKey(nameUp))
                {
                    hashtable[nameUp] = string.Empty;
                    this.Initialize(strLinkedFile, null, ((ClarionCompiler.AST.CASTModule) this.m_oCU.Modules[0]).Equates, ((ClarionCompiler.AST.CASTModule) this.m_oCU.Modules[0]).LastIndex, null, ECompileMode.NORMAL, null, false);
                }
                this.LinkedFiles.RemoveAt(0);
            }
            // The program checks run only when parsing reported no errors.
            if (!Clarion.CError.HasErrors())
            {
                ClarionCompiler.AST.CASTModule module = null;
                string strOriginalName = string.Empty;
                foreach (ClarionCompiler.AST.CASTModule module3 in this.m_oCU.Modules)
                {
                    // A second program module reports ERR_TWO_PROGRAM_FILES with both names and
                    // ends the scan.
                    if (module3.IsProgram)
                    {
                        if (module == null)
                        {
                            module = module3;
                        }
                        else
                        {
                            Clarion.CError.Report(Clarion.ErrorCode.ERR_TWO_PROGRAM_FILES, new string[] { module.Name, module3.Name });
                            break;
                        }
                        // Only the first namespace in the Values enumeration of the program module
                        // supplies the name.
                        foreach (ClarionCompiler.AST.CASTNamespace namespace2 in module3.Namespaces.Values)
                        {
                            strOriginalName = namespace2.OriginalName;
                            break;
                        }
                    }
                }
                // Member namespaces whose names were generated take the program's namespace name;
                // explicitly named ones keep theirs.
                if (!Clarion.CError.HasErrors() && (strOriginalName.Length > 0))
                {
                    foreach (ClarionCompiler.AST.CASTModule module4 in this.m_oCU.Modules)
                    {
                        if (!module4.IsProgram)
                        {
                            foreach (ClarionCompiler.AST.CASTNamespace namespace3 in module4.Namespaces.Values)
                            {
                                if (namespace3.GeneratedName)
                                {
                                    namespace3.OriginalName = strOriginalName;
                                }
                            }
                        }
                    }
                }
            }
            // Cleanup runs whether or not errors were reported.
            this.Cleanup();
        }

        /// <summary>
        /// Parses one file or source in normal mode, with no cursor position and class search off,
        /// by delegating to Initialize.
        /// </summary>
        public void Process(string sFile, string sSrc, Hashtable oProgEquates, int nLastIndex, IContentGetter oCont, bool bSetMember)
        {
            this.Initialize(sFile, sSrc, oProgEquates, nLastIndex, oCont, ECompileMode.NORMAL, null, false);
        }
        /// <summary>
        /// Resets every per-file flag, counter and parenthesis position. It creates a new module
        /// and namespace, starts a preprocessor over the input and adds the module to the compile
        /// unit. It then runs Process and records the token index reached, for the next file.
        /// </summary>
        private void Initialize(string sFile, string sSrc, Hashtable oProgEquates, int nLastIndex, IContentGetter oCont, ECompileMode CompileMode, Clarion.CASTPosition posCursor, bool bFindClass)
        {
            this.m_oMod = new ClarionCompiler.AST.CASTModule();
            this.m_oName = new ClarionCompiler.AST.CASTNamespace();
            this.m_oReport = null;
            this.m_bIsProgram = false;
            this.m_bIsMember = false;
            this.m_bNewToken = false;
            this.m_bErrToken = false;
            this.m_bFinish = false;
            this.m_bExit = false;
            this.m_bIncOnce = false;
            this.m_bAddName = false;
            this.m_bIncludeNamespace = false;
            this.m_bSkipError = false;
            this.m_bReport = false;
            this.m_bFindClass = bFindClass;
            this.m_bRetVal = false;
            this.m_bInCode = false;
            this.m_bInData = false;
            this.m_bInOmitCompile = false;
            this.m_bGlobalEquates = false;
            this.m_bPragma = false;
            this.m_bQuery = false;
            this.m_bErrQuery = false;
            this.m_bEnumerator = false;
            this.m_iErrCol = 0;
            this.m_iErrLine = 0;
            this.m_iStackPos = 0;
            this.m_iElementsNum = 0;
            this.m_iStatementsNum = 0;
            this.m_iCommas = 0;
            this.m_iLine = 1;
            this.m_iLines = 0;
            this.m_iLineLPAR = 0;
            this.m_iColumnLPAR = 0;
            this.m_iIndexLPAR = 0;
            this.m_iLineRPAR = 0;
            this.m_iColumnRPAR = 0;
            this.m_iIndexRPAR = 0;
            this.m_posIncFile = new Clarion.CASTPosition();
            this.m_posCursor = posCursor;
            this.m_sProgram = string.Empty;
            this.m_strErr = string.Empty;
            // A null equates table marks a program or stand-alone file, so token numbering
            // restarts at 0. A member continues from nLastIndex, except in command-line mode,
            // where the index already in the token is kept.
            if (oProgEquates == null)
            {
                this.m_oToken.Index = 0;
            }
            else if (!this.m_oCU.CommandLineMode)
            {
                this.m_oToken.Index = nLastIndex;
            }
            // For members, the program's equates table becomes this module's Equates, so the
            // member reads and extends the same table rather than a copy.
            if (oProgEquates == null)
            {
                this.m_htProgEquates = this.m_oMod.Equates;
            }
            else
            {
                this.m_htProgEquates = oProgEquates;
                this.m_oMod.Equates = this.m_htProgEquates;
            }
            this.m_htEquates = this.m_oMod.MembEquates;
            // The preprocessor runs in report mode only when CompileMode is REPORT; it shares the
            // comment list and both equate tables with this analyzer.
            this.m_oPre = new PreProccesor(this.m_oCU, this.m_oMod, this.m_htFiles, this.m_htIncludePaths, this.m_arrComments, this.m_htProgEquates, this.m_htEquates, CompileMode == ECompileMode.REPORT);
            this.m_oPre.Initialize(sFile, sSrc, oCont, this.m_arrIncDirs, this.m_oRedFile, this.m_oRedType, this.m_iIndex, this.m_iLine);
            // The file name reported by the preprocessor, not the sFile argument, is used for the
            // token, the module name and chunk removal.
            this.m_sFile = this.m_oPre.GetFile();
            this.m_oToken.Position = 0;
            this.m_oToken.PositionEnd = 0;
            this.m_oToken.Line = 0;
            this.m_oToken.Column = 0;
            this.m_oToken.File = this.m_sFile;
            this.m_oMod.InitParent = this.m_oCU;
            // The token was just reset to position, line and column 0, so the module and namespace
            // regions start at the beginning of the file.
            this.m_oMod.Reg = this.m_oToken.BodyReg(this.m_oToken);
            this.m_oMod.OriginalName = this.m_sFile;
            this.m_oMod.CompileMode = CompileMode;
            this.m_oName.BodyReg = this.m_oToken.BodyReg(this.m_oToken);
            this.m_oCU.Modules.Add(this.m_oMod);
            if (!this.m_oCU.CommandLineMode)
            {
                // Outside command-line mode, any chunk previously held for this file is removed
                // before it is parsed again.
                this.m_oCU.RemoveChunk(this.m_sFile);
            }
            // The module and then the namespace are pushed as the first two statements, so Process
            // starts with both already on the statement stack.
            this.AddStatement(this.AddObject(this.m_oMod));
            this.AddStatement(this.AddObject(this.m_oName));
            this.Process();
            // Saves the final token index so that the next file parsed by this analyzer continues
            // numbering from here.
            this.m_iIndex = this.m_oToken.Index;
        }
    }
}
