namespace ClarionCompiler
{
    using System;
    using Clarion;
    using System.Text;

    /// <summary>
    /// This class represents all Dramerio IDs: keywords, constants, variables,
    /// procedures, attributes, etc.
    /// </summary>
    public class CIDInfo
    {
        /// <summary>
        /// The separator between GROUP/QUEUE/RECORD fields.
        /// </summary>
        public static String m_strDOT = ".";

        /// <summary>
        /// Namespace prefix.
        /// </summary>
        public static String m_strNS = CLexAnalyzer.GetID(@"NS").Name;

        /// <summary>
        /// Extension of Dramerio main source files.
        /// </summary>
        public static String m_strCLW = CLexAnalyzer.GetID(@".CLW").Name;

        /// <summary>
        /// Extension of Compiled C# source files.
        /// </summary>
        public static String m_strCLN = CLexAnalyzer.GetID(@".CLN").Name;

        /// <summary>
        /// Macro directive.
        /// </summary>
        public static String m_strLINE = CLexAnalyzer.GetID(@"LINE").Name;

        /// <summary>
        /// External(''CLASTRING'',''CTL_ChangeCLAString'') - the original 
        /// type of a STRING object. 
        /// When it is used in GETBYTEARRAY procedure, this type means,
        /// that a STRING value should be converted from the char-encoding
        /// to the byte-encoding.
        /// </summary>
        public static String m_strCLASTRING = CLexAnalyzer.GetID(@"CLASTRING").Name;

        /// <summary>
        /// External(''CLADECIMAL'',''CTL_CastBigDecimalToBigDecimal'') - the 
        /// original type of an intermediate expression. 
        /// </summary>
        public static String m_strCLADECIMAL = CLexAnalyzer.GetID(@"CLADECIMAL").Name;

        /// <summary>
        /// Sign of a DECIMAL.
        /// </summary>
        public static String m_strSIGNED = CLexAnalyzer.GetID(@"SIGNED").Name;

        /// <summary>
        /// Unsign of a DECIMAL.
        /// </summary>
        public static String m_strUNSIGNED = CLexAnalyzer.GetID(@"UNSIGNED").Name;

        /// <summary>
        /// These static fields are filled in textual order when the type is first used. If any
        /// GetID call throws, the whole type fails to initialize.
        /// </summary>
        public static String m_strRECORD = CLexAnalyzer.GetID(@"__CLA_CLA_RECORD").Name;

        public static String m_strGET = CLexAnalyzer.GetID(@"GET_").Name;
        public static String m_strSET = CLexAnalyzer.GetID(@"SET_").Name;

        public static String m_strGET_INDEXER = CLexAnalyzer.GetID(@"GET_INDEXER").Name;
        public static String m_strSET_INDEXER = CLexAnalyzer.GetID(@"SET_INDEXER").Name;
        public static String m_strVALUE = CLexAnalyzer.GetID(@"VALUE").Name;

        /// <summary>
        /// PRAGMA("region") in Dramerio is like #region in C#.
        /// </summary>
        public static String m_strRegion = CLexAnalyzer.GetID(@"region").Name;
        /// <summary>
        /// PRAGMA("endregion") in Dramerio is like #endregion in C#.
        /// </summary>
        public static String m_strEndRegion = CLexAnalyzer.GetID(@"endregion").Name;

        /// <summary>
        /// Extension of Dramerio equates source files.
        /// </summary>
        public static String m_strEQUATES_CLW = CLexAnalyzer.GetID(@"EQUATES.CLW").Name;
        /// <summary>
        /// Extension of C# equates source files.
        /// </summary>
        public static String m_strEQUATES_CLN = CLexAnalyzer.GetID(@"EQUATES.CLN").Name;

        # region 32-bit BUILTINS
        /// <summary>
        /// Extension of Dramerio built-ins source files.
        /// </summary>
        public static String m_strBUILTINS_CLW = CLexAnalyzer.GetID(@"BUILTINS.CLW").Name;
        /// <summary>
        /// Extension of C# built-ins source files.
        /// </summary>
        public static String m_strBUILTINS_CLN = CLexAnalyzer.GetID(@"BUILTINS.CLN").Name;
        #endregion

        /// <summary>
        /// This is the type of a lexem (keywords, id, etc.)
        /// </summary>
        public LexemEnum Kind;

        /// <summary>
        /// Additional information for IDKEYWORD only.
        /// </summary>
        public KeywordEnum Keyword;

        /// <summary>
        /// ID string, unconverted.
        /// </summary>
        private String m_strID = String.Empty;
        /// <summary>
        /// ID string, converted to upper case.
        /// </summary>
        private String m_strIDup = String.Empty;

        /// <summary>
        /// Default CTor.
        /// </summary>
        public CIDInfo()
        {
        }

        /// <summary>
        /// CTor from a copy.
        /// </summary>
        public CIDInfo(CIDInfo oID)
        {
            // Copies the fields directly instead of using the Name setter. The lookup is skipped,
            // and the values are taken exactly as the source object holds them.
            Kind = oID.Kind;
            Keyword = oID.Keyword;
            m_strID = oID.Name;
            m_strIDup = oID.NameUp;
        }

        /// <summary>
        /// CTor with all fields.
        /// </summary>
        public CIDInfo(LexemEnum eKind, KeywordEnum eKeyword, String strID, String strIDup)
        {
            Kind = eKind;
            Keyword = eKeyword;

            // The two strings are stored as passed. Nothing checks that strIDup is really the
            // upper-case form of strID.
            m_strID = strID;
            m_strIDup = strIDup;
        }

        /// <summary>
        /// Getter/Setter property for Name.
        /// </summary>
        public String Name
        {
            get
            {
                return m_strID;
            }
            set
            {
                // Both the given name and the upper-case form go through the lexer's ID lookup, so
                // Name and NameUp always come from the same entry and stay consistent.
                m_strID = CLexAnalyzer.GetID(value).Name;
                m_strIDup = CLexAnalyzer.GetID(m_strID).NameUp;
            }
        }

        /// <summary>
        /// Read-only property for NameUp.
        /// </summary>
        public String NameUp
        {
            get
            {
                return m_strIDup;
            }
        }

        /// <summary>
        /// Convert value to string form.
        /// </summary>
        /// <returns>Converted string.</returns>
        public override String ToString()
        {
            // m_strID can be null when a constructor receives null, so an empty string is returned
            // instead.
            return m_strID ?? String.Empty;
        }
        
        /// <summary>
        /// An empty ID.
        /// </summary>
        public static readonly CIDInfo Empty = new CIDInfo();

    }


    /// <summary>
    /// This class represents an equate.
    /// </summary>
    public class CEquateInfo
    {
        /// <summary>
        /// The type of the equate value. Set to LexemEnum.NoToken if no value.
        /// </summary>
        public LexemEnum Kind;

        /// <summary>
        /// The value of the equate. This could be:
        /// 1) TID -- string;
        /// 2) TINTEGER -- int;
        /// 3) TREAL -- double;
        /// If the value was not set, this is null.
        /// </summary>
        public Object Data;

        /// <summary>
        /// This is the equate name in UP converted form.
        /// </summary>
        private String m_strID;

        /// <summary>
        /// This is the equate source text, exactly as is in the source.
        /// </summary>
        public String Text = String.Empty;

        /// <summary>
        /// This is the complete source position of the equate.
        /// </summary>
        public CASTPosition Pos = CASTPosition.Empty;

        /// <summary>
        /// This is a basic CTor.
        /// </summary>
        public CEquateInfo(CTokenInfo oToken, String sText)
        {
            // Position, kind and data all come from the token that defined the equate.
            Pos = oToken.Pos;

            Kind = oToken.Kind;
            // A token without an ID leaves the name null, and ToString then returns an empty
            // string.
            if (oToken.ID != null)
            {
                // The name is taken as the token holds it, without going through the Name setter's
                // lookup.
                m_strID = oToken.ID.Name;
            }
            // Data stays null when the token carries no value.
            if (oToken.Data != null)
            {
                Data = oToken.Data;
            }
            Text = sText;
        }


        /// <summary>
        /// Kind keeps its default enum value and Data stays null. Only the position and text are
        /// known.
        /// </summary>
        public CEquateInfo(CASTPosition oPos, String sText)
        {
            Pos = oPos;

            Text = sText;
        }

        /// <summary>
        /// This is a universal CTor. 
        /// </summary>
        public CEquateInfo(LexemEnum oKind, Object oData, String sName, String sText)
        {
            Kind = oKind;
            Data = oData;
            // Goes through the setter, so the name is normalized by the lexer's lookup.
            Name = sName;
            Text = sText;
        }

        /// <summary>
        /// Read-write property for Name.
        /// Omit the qualifier.
        /// </summary>
        public String Name
        {
            get
            {
                return m_strID;
            }
            set
            {
                m_strID = CLexAnalyzer.GetID(value).Name;
            }
        }

        /// <summary>
        /// Read-only property for NameUp.
        /// </summary>
        public String NameUp
        {
            get
            {
                // Recomputed through the lookup on every read instead of being cached.
                return CLexAnalyzer.GetID(m_strID).NameUp;
            }
        }

        /// <summary>
        /// Read-write property for Data, StringBuilder form only
        /// (initial state).
        /// </summary>
        public StringBuilder SBData
        {
            get
            {
                // Same rule as in the token: a String in Data is replaced by a new, empty
                // StringBuilder on first access through SBData.
                if (Data is String)
                {
                    // Here might be a NameUp operation.
                    Data = new StringBuilder();
                }
                return (StringBuilder)Data;
            }
            set
            {
                Data = value;
            }
        }

        /// <summary>
        /// Read-only property for Data, String form.
        /// </summary>
        public String StrData
        {
            get
            {
                // A String in Data reads as empty. Only StringBuilder content is returned, and a
                // null Data throws.
                if (Data is String)
                {
                    return String.Empty;
                }
                return ((StringBuilder)Data).ToString();
            }
        }

        /// <summary>
        /// Read-write property for Data, Integer form.
        /// Converts any form of Data to the integer value. Boolean object
        /// represented always in integer form, not as "true"/"false".
        /// </summary>
        public int IntData
        {
            get
            {
                // The conversion is done by the runtime support helper, so booleans read as
                // integers here.
                return RTLSupport.CastObjectToInt(Data);
            }
            set
            {
                Data = value;
            }
        }

        /// <summary>
        /// Convert value to string form: the equate name.
        /// </summary>
        /// <returns>Converted string.</returns>
        public override String ToString()
        {
            return m_strID ?? String.Empty;
        }
    }


    /// <summary>
    /// This class represents a token: a lexem, an identifier, etc.
    /// </summary>
    public class CTokenInfo
    {
        /// <summary>
        /// This is the type of a lexem (keywords, id, etc.)
        /// </summary>
        public LexemEnum Kind;

        /// <summary>
        /// This is an index of a lexem/token/procedure in the compiled file.
        /// </summary>
        public int Index;

        /// <summary>
        /// This is the offset in symbols of the 1st character of 
        /// the token start, from the start of the file.
        /// </summary>
        public int Position;
        /// <summary>
        /// This is the offset in symbols of the 1st character 
        /// after the token end, from the start of the file.
        /// </summary>
        public int PositionEnd;
        /// <summary>
        /// This is the number of a line in the file (0-based),
        /// where the token starts.
        /// </summary>
        public int Line;
        /// <summary>
        /// This is an offset within a line, where the token starts.
        /// </summary>
        public int Column;
        /// <summary>
        /// This is the number of a line in the file (0-based),
        /// where the token ends.
        /// </summary>
        public int LineEnd;
        /// <summary>
        /// This is an offset within a line, where the token ends ('\0' char).
        /// </summary>
        public int ColumnEnd;
        /// <summary>
        /// This is the full path the token source file.
        /// </summary>
        public String File = String.Empty;

        /// <summary>
        /// This is the set of specific flags for a token.
        /// This is a bitwise OR of any of the following flags:
        /// _GenID
        /// _Lambda
        /// </summary>
        public EState Flags;
 
        /// <summary>
        /// This is the pragma state at the token placement.
        /// </summary>
        public CASTPragma Pragma = CASTPragma.Default;

        /// <summary>
        /// Flags is a bit set stored in a long. Each flag below is a single bit, 1 through 8, so
        /// flags combine with '|'. For example, _GenID | _AtAt = 9.
        /// </summary>
        [System.FlagsAttribute]
        public enum EState : long
        {
            /// <summary>
            /// No flags.
            /// </summary>
            Empty = 0,

            /// <summary>
            /// This token must be generated as an ID always.
            /// </summary>
            _GenID = 1 << 0,

            /// <summary>
            /// This token is preceded by '->', escape detection.
            /// </summary>
            _Lambda = 1 << 1,

            /// <summary>
            /// This is the string token that needs encoding. Set to false for ''
            /// or if encoding operation was completed already (in case of _AtAt).
            /// </summary>
            _NeedEncoding = 1 << 2,

            /// <summary>
            /// Double at sign escape: treat anything like an ID.
            /// </summary>
            _AtAt = 1 << 3
        }

        /// <summary>
        /// This is the element ID (type or object name).
        /// CIDInfo is the only basic type that indicates ownership of an object.
        /// Kind+m_oID is the only unique identifier of a token, though
        /// this ID may include '.' or '&' symbols (namespaces, referencing).
        /// </summary>
        public CIDInfo ID;

        /// <summary>
        /// This is the value for convertable type (string, number, etc.)
        /// </summary>
        public Object Data;

        /// <summary>
        /// Default CTor.
        /// </summary>
        public CTokenInfo()
        {
        }

        /// <summary>
        /// CTor for copy.
        /// </summary>
        public CTokenInfo(CTokenInfo oToken)
        {
            Kind = oToken.Kind;
            Index = oToken.Index;
            Position = oToken.Position;
            PositionEnd = oToken.PositionEnd;
            Line = oToken.Line;
            Column = oToken.Column;
            LineEnd = oToken.LineEnd;
            ColumnEnd = oToken.ColumnEnd;
            File = oToken.File;
            Flags = oToken.Flags;
            Pragma = oToken.Pragma;
            if (oToken.ID != null)
            {
                // The ID is deep-copied, so renaming the copy's ID does not touch the original.
                // Data is only a reference copy, so a StringBuilder in Data is shared by both
                // tokens.
                ID = new CIDInfo(oToken.ID);
            }
            // Shared reference: appending through SBData on either token changes both.
            Data = oToken.Data;
        }

        /// <summary>
        /// Read-write property for Data, StringBuilder form only
        /// (initial state only).
        /// </summary>
        public StringBuilder SBData
        {
            get
            {
                // A String in Data is thrown away and replaced by a new, empty StringBuilder. A
                // null Data is returned as null. Any other type, such as an int, makes the cast
                // throw.
                if (Data is String)
                {
                    // Here might be a NameUp operation.
                    Data = new StringBuilder();
                }
                return (StringBuilder)Data;
            }
            set
            {
                Data = value;
            }
        }
        /// <summary>
        /// Read-only property for Data, String form.
        /// </summary>
        public String StrData
        {
            get
            {
                // A String in Data reads as empty, not as its value. A null Data causes a
                // NullReferenceException on ToString.
                if (Data is String)
                {
                    return String.Empty;
                }
                return ((StringBuilder)Data).ToString();
            }
        }
        /// <summary>
        /// Read-write property for Data, Integer form.
        /// Converts any form of Data to the integer value. Boolean object
        /// represented always in integer form, not as "true"/"false".
        /// </summary>
        public int IntData
        {
            get
            {
                return RTLSupport.CastObjectToInt(Data);
            }
            set
            {
                Data = value;
            }
        }

        /// <summary>
        /// Convenience property for (Flags & EState._GenID) != 0.
        /// </summary>
        public Boolean GenID
        {
            get
            {
                // Tests only this bit, whatever other flags are set.
                if ((Flags & EState._GenID) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    Flags |= EState._GenID;
                }
                else
                {
                    // Clears only this bit and leaves the other flags as they are.
                    Flags &= ~EState._GenID;
                }
            }
        }
        /// <summary>
        /// Convenience property for (Flags & EState._Lambda) != 0.
        /// </summary>
        public Boolean Lambda
        {
            get
            {
                if ((Flags & EState._Lambda) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    Flags |= EState._Lambda;
                }
                else
                {
                    Flags &= ~EState._Lambda;
                }
            }
        }
        /// <summary>
        /// Convenience property for (Flags & EState._NeedEncoding) != 0.
        /// </summary>
        public Boolean NeedEncoding
        {
            get
            {
                if ((Flags & EState._NeedEncoding) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    Flags |= EState._NeedEncoding;
                }
                else
                {
                    Flags &= ~EState._NeedEncoding;
                }
            }
        }
        /// <summary>
        /// Convenience property for (Flags & EState._AtAt) != 0.
        /// </summary>
        public Boolean AtAt
        {
            get
            {
                if ((Flags & EState._AtAt) != 0)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    Flags |= EState._AtAt;
                }
                else
                {
                    Flags &= ~EState._AtAt;
                }
            }

        }

        /// <summary>
        /// Form a position object for this token.
        /// </summary>
        public CASTPosition Pos
        {
            get
            {
                // The position carries only the start of the token. The end fields are not
                // included.
                return new CASTPosition(
                    Index,
                    Position,
                    Line,
                    Column,
                    File,
                    Pragma
                    );
            }
        }

        /// <summary>
        /// Form a complete error object for this position.
        /// </summary>
        public CASTRegion Reg(int iPositionEnd, int iLineEnd, int iColumnEnd)
        {
            return new CASTRegion(
                Index,
                Position,
                Line,
                Column,
                iPositionEnd,
                iLineEnd,
                iColumnEnd,
                File,
                Pragma
                );
        }
        /// <summary>
        /// Form a complete region object (no diff. between END FUNC and FUNC).
        /// </summary>
        public CASTRegion Reg(CTokenInfo oToken)
        {
            return new CASTRegion(
                Index,
                Position,
                Line,
                Column,
                oToken.PositionEnd,
                oToken.LineEnd,
                oToken.ColumnEnd,
                File,
                oToken.Pragma
                );
        }
        // No difference between END FUNC and FUNC.
        public CASTBodyRegion BodyReg(CTokenInfo oToken)
        {
            // Same bounds as Reg(CTokenInfo), but a body region object is built instead.
            return new CASTBodyRegion(
                Index,
                Position,
                Line,
                Column,
                oToken.PositionEnd,
                oToken.LineEnd,
                oToken.ColumnEnd,
                File,
                oToken.Pragma
                );
        }

        /// <summary>
        /// Convert value to string form.
        /// </summary>
        /// <returns>Converted string.</returns>
        public override String ToString()
        {
            // Identifier-like kinds and any unlisted kind return ID.Name, so those tokens need a
            // non-null ID.
            switch (Kind)
            {
                case LexemEnum.ID:
                case LexemEnum.LABEL:
                case LexemEnum.SLABEL:
                case LexemEnum.RLABEL:
                    return ID.Name;
                case LexemEnum.LINEBREAK:
                    // A line break is written as CR LF.
                    return "\r\n";
                case LexemEnum.LPAR:
                    return "(";
                case LexemEnum.RPAR:
                    return ")";
                case LexemEnum.LBRA:
                    return "[";
                case LexemEnum.RBRA:
                    return "]";
                case LexemEnum.COMMA:
                    return ",";
                case LexemEnum.COLON:
                    return ":";
                case LexemEnum.PLUS:
                    return "+";
                case LexemEnum.MINUS:
                    return "-";
                case LexemEnum.MUL:
                    return "*";
                case LexemEnum.DIV:
                    return "/";
                case LexemEnum.MOD:
                    return "%";
                case LexemEnum.POW:
                    return "^";
                case LexemEnum.LT:
                    return "<";
                case LexemEnum.GT:
                    return ">";
                case LexemEnum.EQ:
                    return "=";
                case LexemEnum.CAT:
                    return "&";
                case LexemEnum.AEQ:
                    return "&=";
                case LexemEnum.DAS:
                    return ":=:";
                case LexemEnum.LCURL:
                    return "{";
                case LexemEnum.RCURL:
                    return "}";
                case LexemEnum.PSEP:
                    return "$";
                case LexemEnum.DOT:
                    return ".";
                case LexemEnum.SEMICOLON:
                    return ";";
                // The special angle-bracket kinds print the same characters as LT and GT.
                case LexemEnum._LT_:
                    return "<";
                case LexemEnum._GT_:
                    return ">";
                case LexemEnum.LAMBDA:
                    return "->";
                case LexemEnum.EOF:
                    // Ctrl-Z (0x1A) is the traditional end-of-file character.
                    return "\x1A";
                default:
                    return ID.Name;
            }
        }
    }


    /// <summary>
    /// This class represents simple comments.
    /// </summary>
    public class CCommentInfo
    {
        /// <summary>
        /// text of the comment without leading '!' 
        /// (or '!!' in case of 'IsXML').
        /// </summary>
        public String Text;
        /// <summary>
        /// true starts from "!!!" (not "!!!!").
        /// (in this case text without leading "!!!")
        /// </summary>
        public Boolean IsXML;

        /// <summary>
        /// Indicates first comment in the line.
        /// </summary>
        public Boolean IsNewLine;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CCommentInfo()
        {
            
        }

        /// <summary>
        /// CTor.
        /// </summary>
        public CCommentInfo(String strText, Boolean bNewLine)
        {
            IsNewLine = bNewLine;

            // Exactly three leading '!' mark an XML comment; four or more do not. For example,
            // "!!! a" is XML, but "!!!! a" and "!! a" are not. strText must not be null, because
            // StartsWith is called on it.
            IsXML = strText.StartsWith("!!!") && !strText.StartsWith("!!!!");
            if (IsXML)
            {
                // Strips exactly the three '!' characters. Anything after them, including a
                // leading space, is kept in Text.
                Text = strText.Substring(3);
            }
            else
            {
                // Non-XML text is stored with whatever leading '!' characters it has.
                Text = strText;
            }
        }

        /// <summary>
        /// Returns the comment text for output. The XML form gets its "!!!" prefix back; other comments
        /// are returned unchanged.
        /// </summary>
        public String GenOriginComment()
        {
            if (IsXML)
            {
                // The three '!' characters stripped by the constructor are put back in front of the text.
                return "!!!" + Text;
            }

            return Text;
        }
    }
}
