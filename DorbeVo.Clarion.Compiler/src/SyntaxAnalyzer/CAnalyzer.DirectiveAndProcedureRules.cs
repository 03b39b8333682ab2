using System;
using System.Collections.Generic;
using System.IO;

using Clarion;
using ClarionCompiler.AST;

namespace ClarionCompiler.SyntaxAnalyzer
{
  public partial class CAnalyzer : CASTElement
  {
    public void line1()
    {
      if (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.ID)
      {
        if (m_arrTokensStack[m_iStackPos - 1].ID.Keyword == KeywordEnum.DEFAULT)
          m_oPre.Lex.PragmaLine = CASTPragma.Default;
        else if (m_arrTokensStack[m_iStackPos - 1].ID.Keyword == KeywordEnum.HIDDEN)
          m_oPre.Lex.PragmaLine = new CASTPragma(true);
        else
          CError.Report(ErrorCode.ERR_Undefined, m_arrTokensStack[m_iStackPos - 1].Pos, m_arrTokensStack[m_iStackPos - 1].ID.Name, CIDInfo.m_strLINE);
      }
      m_bPragma = false;
    }
    
    /// <summary>
    /// Handles a LINE directive given a number. A non-integer argument is ignored without an error.
    /// </summary>
    public void line2()
    {
      if (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.INT)
        m_oPre.Lex.PragmaLine = new CASTPragma(m_arrTokensStack[m_iStackPos - 1].IntData - m_arrTokensStack[m_iStackPos - 1].Line - 1);

      m_bPragma = false;
    }
    
    public void line3()
    {
      if (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.INT && m_arrTokensStack[m_iStackPos].Kind == LexemEnum.STR)
      {
        bool bOK = false;
        // The string is trimmed and passed through GetID, so the stored name is that identifier's
        // Name, not the raw text.
        string sFile = CLexAnalyzer.GetID(m_arrTokensStack[m_iStackPos].StrData.Trim()).Name;
        m_oPre.Lex.PragmaLine = new CASTPragma(m_arrTokensStack[m_iStackPos - 1].IntData - m_arrTokensStack[m_iStackPos - 1].Line - 1, sFile);
        try
        {
          // The name "?" is special only when m_htFiles holds text under that key. The current
          // file is then re-included using that stored text, starting at the given line.
          if (sFile == "?" && m_htFiles.ContainsKey(sFile))
          {
            // The current file's entry is removed before the re-include, keyed by its NameUp form.
            string sNameUp = CLexAnalyzer.GetID(m_sFile).NameUp;
            if (m_htFiles.ContainsKey(sNameUp))
              m_htFiles.Remove(sNameUp);

            // The lexer is replaced by the include, so the code/data state is copied onto the new
            // lexer.
            m_oPre.Include(m_arrTokensStack[m_iStackPos - 1].Pos, m_sFile, (string)m_htFiles[sFile], null, false, false, m_arrTokensStack[m_iStackPos - 1].IntData);
            m_oPre.Lex.InCode(m_bInCode);
            bOK = true;
          }
          else
          {          
            string sShortFile = Path.GetFileName(sFile);
            char[] arrInvalidPathChars = Path.GetInvalidPathChars();
            char[] arrInvalidFileNameChars = Path.GetInvalidFileNameChars();
            if (sFile.IndexOfAny(arrInvalidPathChars) == -1 && sShortFile.IndexOfAny(arrInvalidFileNameChars) == -1)
            {
              if (m_oPre.Lex.PragmaLine.OrigFile.Length < 256)
                bOK = true;
            }
          }
        }
        catch { }

        if (!bOK)
          CError.Report(ErrorCode.ERR_WrongPragmaLine, m_arrTokensStack[m_iStackPos - 1].Pos);
      }

      m_bPragma = false;
    }
    
    public void pragma()
    {
      m_bErrPragma = false;
      if (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.STR)
      {
        CASTPosition oPos = m_arrTokensStack[m_iStackPos - 1].Pos;

        string sPragma = m_arrTokensStack[m_iStackPos - 1].StrData;
        // Only when a comma follows at least one character: the first comma and then the last ')'
        // are each replaced with a quote. For example, "define(x, on)" becomes "define(x' on'".
        int nPos = sPragma.IndexOf(',');
        if (nPos > 0)
        {
          sPragma = sPragma.Substring(0, nPos) + '\'' + sPragma.Substring(nPos + 1);
          nPos = sPragma.LastIndexOf(')');
          if (nPos > 0)
            sPragma = sPragma.Substring(0, nPos) + '\'' + sPragma.Substring(nPos + 1);
        }
        
        // Padding with spaces to the token's column keeps the included text's columns aligned with
        // the original position.
        sPragma = new string(' ', m_arrTokensStack[m_iStackPos - 1].Column) + sPragma;
        m_oMod.CompileMode = ECompileMode.PRAGMA;
        m_oPre.Include(oPos, m_sFile, sPragma, null, false, true, oPos.Line);
        if (m_arrComments != null)
          m_arrComments.Clear();
      }
    }
    
    /// <summary>
    /// Handles a SECTION marker inside a file included for one named section. The first matching
    /// name, compared without case, starts the section. Any SECTION string after that removes the
    /// lexer, which ends the include.
    /// </summary>
    public void section()
    {
      if (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.STR && m_oPre.Sections[m_oPre.CurntLex] != null)
      {
        // Ins records per lexer whether its section has begun. Until it has, non-matching SECTION
        // names are ignored.
        if (!m_oPre.Ins[m_oPre.CurntLex])
        {
          string sSectionCur = m_arrTokensStack[m_iStackPos - 1].StrData;
          string sSection = m_oPre.Sections[m_oPre.CurntLex];
          if (sSection.Equals(sSectionCur, StringComparison.CurrentCultureIgnoreCase))
          {
            m_oPre.Ins[m_oPre.CurntLex] = true;
            m_bSkipError = false;
          }
        }
        else
        {
          m_oPre.RemoveLexer();
          m_bSkipError = false;
        }
      }
      if (m_arrComments != null)
        m_arrComments.Clear();
    }
    
    /// <summary>
    /// Marks the start of an OMIT/COMPILE header; omitcompile1 and omitcompile2 clear it.
    /// </summary>
    public void omitcompile0()
    {
      m_bInOmitCompile = true;
    }

    /// <summary>
    /// Completes OMIT/COMPILE with only a terminator string. The keyword is three tokens down, the
    /// string one down, and the region runs from the keyword to the current token.
    /// </summary>
    public void omitcompile1()
    {
      m_bInOmitCompile = false;
      if (m_arrTokensStack[m_iStackPos - 3].Kind == LexemEnum.OMIT)
      {
        if (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.STR)
        {
          // For OMIT the flag starts true. It is forced false in REPORT mode when the cursor's
          // file is the token's file, and also while m_bFindClass is set.
          bool bInclude = true;
          if (m_oMod.CompileMode == ECompileMode.REPORT && m_posCursor != null && m_posCursor.File.Equals(m_oToken.File, StringComparison.CurrentCultureIgnoreCase))
            bInclude = false;
          if (m_bFindClass)
            bInclude = false;
          // If the preprocessor rejects the terminator, an error is reported and no omit region is
          // recorded.
          CASTBodyRegion bdReg = m_arrTokensStack[m_iStackPos - 3].BodyReg(m_arrTokensStack[m_iStackPos]);
          if (!m_oPre.OmitCompile(m_arrTokensStack[m_iStackPos - 1].StrData, bInclude, bdReg))
            CError.Report(ErrorCode.ERR_SyntaxStrange, bdReg);
          else
            m_oMod.OmitRegions.Add(new CASTAttribute(bdReg, bInclude));
        }
      }
      else if (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.STR)
      {
        // The COMPILE branch always passes false and reports its own error code.
        CASTBodyRegion bdReg = m_arrTokensStack[m_iStackPos - 3].BodyReg(m_arrTokensStack[m_iStackPos]);
        if (!m_oPre.OmitCompile(m_arrTokensStack[m_iStackPos - 1].StrData, false, bdReg))
          CError.Report(ErrorCode.ERR_SyntaxStrangeCompile, bdReg);
        else
          m_oMod.OmitRegions.Add(new CASTAttribute(bdReg, false));
      }
      if (m_arrComments != null)
        m_arrComments.Clear();
    }
    
    /// <summary>
    /// Completes OMIT/COMPILE with a terminator and an expression. The keyword is five tokens down
    /// and the string three down. The expression is the top element and is popped at the end.
    /// </summary>
    public void omitcompile2()
    {
      m_bInOmitCompile = false;
      if (m_arrTokensStack[m_iStackPos - 5].Kind == LexemEnum.OMIT)
      {
        if (m_arrTokensStack[m_iStackPos - 3].Kind == LexemEnum.STR)
        {
          // Unlike the plain form, OMIT starts false here. Only in COMPILE mode with a real value
          // is the expression consulted.
          bool bInclude = false;

          // The expression is parented to m_arrElements[0] before Evaluate so that it has a scope
          // to resolve names in.
          CASTExpression oValue = (CASTExpression)m_arrElements[m_iElementsNum - 1];
          oValue.InitParent = m_arrElements[0];
          object oValueInit = oValue.Evaluate();
          if (m_oMod.CompileMode == ECompileMode.REPORT && m_posCursor != null && m_posCursor.File.Equals(m_oToken.File, StringComparison.CurrentCultureIgnoreCase))
            bInclude = false;
          else if (m_oMod.CompileMode == ECompileMode.COMPILE && oValueInit != CASTExpression.NotAValue)
          {
            string sValueInit = oValueInit.ToString();
            int nValue;
            // For OMIT: an integer above 0 gives true, and 0 or below keeps false. A
            // "True"/"False" text gives that value, and any other text gives true. So "2" gives
            // true, "0" false and "abc" true.
            if (Int32.TryParse(sValueInit, out nValue))
            {
              if (nValue > 0)
                bInclude = true;
            }
            else if (!Boolean.TryParse(oValueInit.ToString(), out bInclude))
              bInclude = true;
          }
          // Find-class mode overrides every computed result.
          if (m_bFindClass)
            bInclude = false;
          CASTBodyRegion bdReg = m_arrTokensStack[m_iStackPos - 5].BodyReg(m_arrTokensStack[m_iStackPos]);
          if (!m_oPre.OmitCompile(m_arrTokensStack[m_iStackPos - 3].StrData, bInclude, bdReg))
            CError.Report(ErrorCode.ERR_SyntaxStrange, bdReg);
          else
            m_oMod.OmitRegions.Add(new CASTAttribute(bdReg, bInclude));
          // Drops the evaluated expression from the element stack.
          --m_iElementsNum;
        }
      }
      else if (m_arrTokensStack[m_iStackPos - 3].Kind == LexemEnum.STR)
      {
        // For COMPILE the flag starts true and the mapping is inverted. An integer above 0 gives
        // false and 0 or below keeps true. A boolean text is negated, and other text gives true.
        // So "1" gives false and "false" gives true.
        bool bInclude = true;
        CASTExpression oValue = (CASTExpression)m_arrElements[m_iElementsNum - 1];
        oValue.InitParent = m_arrElements[0];
        object oValueInit = oValue.Evaluate(); 
        if (m_oMod.CompileMode == ECompileMode.REPORT && m_posCursor != null && m_posCursor.File.Equals(m_oToken.File, StringComparison.CurrentCultureIgnoreCase))
          bInclude = false;
        else if (m_oMod.CompileMode == ECompileMode.COMPILE && oValueInit != CASTExpression.NotAValue)
        {
          int nValue;
          if (Int32.TryParse(oValueInit.ToString(), out nValue))
          {
            if (nValue > 0)
              bInclude = false;
          }
          else if (!Boolean.TryParse(oValueInit.ToString(), out bInclude))
            bInclude = true;
          else
            bInclude = !bInclude;
        }
        if (m_bFindClass)
          bInclude = false;
        CASTBodyRegion bdReg = m_arrTokensStack[m_iStackPos - 5].BodyReg(m_arrTokensStack[m_iStackPos]);
        if (!m_oPre.OmitCompile(m_arrTokensStack[m_iStackPos - 3].StrData, bInclude, bdReg))
          CError.Report(ErrorCode.ERR_SyntaxStrangeCompile, bdReg);
        else
          m_oMod.OmitRegions.Add(new CASTAttribute(bdReg, bInclude));
        --m_iElementsNum;
      }
      if (m_arrComments != null)
        m_arrComments.Clear();
    }
    
    /// <summary>
    /// Performs the include described by m_posIncFile, m_sIncFile, m_sIncSection and m_bIncOnce. It
    /// does nothing in find-class mode.
    /// </summary>
    public void include()
    {
      if (m_bFindClass)
        return;
      bool bIsNamespace = true;
      // In REPORT mode, includes are followed only from the equates or built-ins lexer.
      if (m_oMod.CompileMode == ECompileMode.REPORT && !m_oPre.Lex.IsEquates && !m_oPre.Lex.IsBuiltIns)
        bIsNamespace = false;
      if (bIsNamespace && m_oPre.Include(m_posIncFile, m_sIncFile, null, m_sIncSection, m_bIncOnce, false, 1))
      {
        m_oPre.Lex.InCode(m_bInCode);
        if (m_arrComments != null)
          m_arrComments.Clear();
      }
    }
    
    /// <summary>
    /// String form where the file name is the current token: fills the include fields and includes
    /// at once.
    /// </summary>
    public void includestr()
    {
      if (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.STR)
      {
        m_posIncFile = m_arrTokensStack[m_iStackPos - 1].Pos;
        m_sIncFile = m_arrTokensStack[m_iStackPos].StrData;
        m_sIncSection = null;
        m_bIncOnce = false;
        include();
      }
    }
    
    /// <summary>
    /// INCLUDE('file') form: stores the file and keyword position in the fields that include()
    /// reads, clearing any section or ONCE left from before.
    /// </summary>
    public void include0()
    {
      if (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.STR)
      {
        m_posIncFile = m_arrTokensStack[m_iStackPos - 3].Pos;
        m_sIncFile = m_arrTokensStack[m_iStackPos - 1].StrData;
        m_sIncSection = null;
        m_bIncOnce = false;
      }
      // Runs even when the argument is not a string, so the lexer always leaves profile mode.
      m_oPre.Lex.InProfile = false;
    }
    
    /// <summary>
    /// INCLUDE('file','section') form: the file is three tokens down and the section one down. It
    /// also sets m_bIncludeNamespace.
    /// </summary>
    public void include1()
    {
      if (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.STR && m_arrTokensStack[m_iStackPos - 3].Kind == LexemEnum.STR)
      {
        m_posIncFile = m_arrTokensStack[m_iStackPos - 5].Pos;
        m_sIncFile = m_arrTokensStack[m_iStackPos - 3].StrData;
        m_sIncSection = m_arrTokensStack[m_iStackPos - 1].StrData;
        m_bIncludeNamespace = true;
        m_bIncOnce = false;
      }
      m_oPre.Lex.InProfile = false;
    }
    
    /// <summary>
    /// Accepts ONCE either as its own token kind or as an identifier with the ONCE keyword;
    /// anything else is reported.
    /// </summary>
    public void incattr()
    {
      if (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.ONCE || m_arrTokensStack[m_iStackPos].Kind == LexemEnum.ID && m_arrTokensStack[m_iStackPos].ID.Keyword == KeywordEnum.ONCE)
        m_bIncOnce = true;
      else
        CError.Report(ErrorCode.ERR_UnexpectedTokenEx, m_arrTokensStack[m_iStackPos].Pos, m_arrTokensStack[m_iStackPos].ID.Name);
    }

    /// <summary>
    /// Closes a procedure or namespace body. It scans open statements from the top and discards
    /// markers of other kinds. It stops at the first procedure or namespace, moves that statement's
    /// later elements into it, and leaves the node itself on the element stack.
    /// </summary>
    public void _body(bool bInline)
    {
      // Saved so that, if no procedure or namespace is found above the bottom marker, the
      // discarded markers are restored.
      int nStatements = m_iStatementsNum;
      m_bInCode = false;
      m_oPre.Lex.InCode(m_bInCode);
      m_oPre.Lex.InQuery = false;
      while (m_iStatementsNum > 1)
      {
        CASTElement oElement = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
        if (oElement is CASTProcedureDefinition)
        {
          CASTProcedureDefinition oProcDef = (CASTProcedureDefinition)oElement;
          oProcDef.Inline = bInline;
          oProcDef.IsEnumerator = m_bEnumerator;
          oProcDef.CodePos = m_oCodePos;
          oProcDef.BodyReg.PositionEnd = m_iPositionEnd;
          oProcDef.BodyReg.LineEnd = m_iLineEnd;
          oProcDef.BodyReg.ColumnEnd = m_iColumnEnd;
          // An inline procedure already registered returns at once, before its code is attached or
          // any marker is popped.
          if (bInline && m_arrProcedures.Count > 0)
          {
            for (int i = 0; i < m_arrProcedures.Count; i++)
              if (m_arrProcedures[i] == oProcDef)
                return;
          }
          // Code is attached only once. Each element is parented to m_oName while being added and
          // then reparented to the procedure.
          if (!oProcDef.CodeExists)
          {
            for (int i = m_arrStatements[m_iStatementsNum - 1] + 1, j = 0; i < m_iElementsNum; ++i, ++j)
            {
              m_arrElements[i].InitParent = m_oName;
              if (!oProcDef.CodeExists)
                oProcDef.Code = new CASTStatementCollection();
              oProcDef.Code.AddChild(m_arrElements[i]);
              m_arrElements[i].InitParent = oProcDef;
            }
          }
          if (bInline)
          {
            int p = m_arrProcedures.Count;
            for (; p > 0; --p)
            {
              if (m_arrProcedures[p - 1].Pos.Line < oProcDef.Pos.Line)
                break;
            }
            if (p < m_arrProcedures.Count)
              m_arrProcedures.Insert(p, oProcDef);
            else
              m_arrProcedures.Add(oProcDef);
          }
          
          // Pops the marker and truncates the elements to the marker's index; the increment below
          // then keeps the procedure itself on the stack.
          --m_iStatementsNum;
          m_iElementsNum = m_arrStatements[m_iStatementsNum];
        }
        else if (oElement is CASTNamespace)
        {
          // Children are attached only in COMPILE mode, but the namespace region end is always
          // updated.
          CASTNamespace oName = (CASTNamespace)oElement;
          for (int i = m_arrStatements[m_iStatementsNum - 1] + 1; i < m_iElementsNum; ++i)
          {
            if (m_oMod.CompileMode == ECompileMode.COMPILE)
            {
              m_arrElements[i].InitParent = oName;
              oName.AddChild(m_arrElements[i], m_oMod, ref m_bAddName);
            }
          }
          oName.Reg.PositionEnd = m_iPositionEnd;
          oName.Reg.LineEnd = m_iLineEnd;
          oName.Reg.ColumnEnd = m_iColumnEnd;
          // The namespace's own marker stays open; only its children are dropped from the element
          // stack.
          m_iElementsNum = m_arrStatements[m_iStatementsNum - 1];
        }
        else
        {
          // Markers of other kinds are discarded, so the search continues in the enclosing
          // statement.
          --m_iStatementsNum;
          continue;
        }
        ++m_iElementsNum;
        return;
      }
      m_iStatementsNum = nStatements;
    }

    public void body1()
    {
      _body(false);
    }
    
    /// <summary>
    /// Closes a ROUTINE body. It moves the statement's later elements into the routine's code, pops
    /// the routine off the stack, and attaches it to the enclosing procedure or namespace.
    /// </summary>
    public void body2()
    {
      m_bInCode = false;
      m_oPre.Lex.InCode(m_bInCode);
      m_oPre.Lex.InQuery = false;
      if (m_iStatementsNum > 1)
      {
        CASTElement oElement = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
        if (oElement is CASTRoutineDefinition)
        {
          CASTRoutineDefinition oRtnDef = (CASTRoutineDefinition)oElement;
          for (int i = m_arrStatements[m_iStatementsNum - 1] + 1; i < m_iElementsNum; ++i)
          {
            m_arrElements[i].InitParent = m_oName;
            if (!oRtnDef.CodeExists)
              oRtnDef.Code = new CASTStatementCollection();
            oRtnDef.Code.AddChild(m_arrElements[i]);
            m_arrElements[i].InitParent = oRtnDef;
          }
          oRtnDef.CodePos = m_oCodePos;
          oRtnDef.BodyReg.PositionEnd = m_iPositionEnd;
          oRtnDef.BodyReg.LineEnd = m_iLineEnd;
          oRtnDef.BodyReg.ColumnEnd = m_iColumnEnd;
          // The truncation removes the routine element itself, so the element now on top is what
          // encloses it.
          --m_iStatementsNum;
          m_iElementsNum = m_arrStatements[m_iStatementsNum];
          // A procedure directly below takes the routine. Otherwise, in COMPILE mode, a namespace
          // at element 1 takes it; else it is attached nowhere.
          if (m_arrElements[m_iElementsNum - 1] is CASTProcedureDefinition)
          {
            CASTProcedureDefinition oProc = (CASTProcedureDefinition)m_arrElements[m_iElementsNum - 1];
            oRtnDef.InitParent = m_oName;
            oProc.AddChild(oRtnDef);
            oRtnDef.InitParent = oProc;
          }
          else if (m_arrElements[1] is CASTNamespace)
          {
            CASTNamespace oName = (CASTNamespace)m_arrElements[1];
            if (this.m_oMod.CompileMode == ECompileMode.COMPILE)
            {
              oRtnDef.InitParent = oName;
              oName.AddChild(oRtnDef);
            }
          }
        }
      }
    }
    
    /// <summary>
    /// Finishes a procedure header. It finds the nearest procedure definition on the stack, moves
    /// its parameter declarations into it, and records where the header ends and the body begins.
    /// </summary>
    public void procdef()
    {
      m_bInData = true;
      for (int i = m_iElementsNum - 1; i > -1; --i)
      {
        if (m_arrElements[i] is CASTProcedureDefinition)
        {
          CASTProcedureDefinition oProc = (CASTProcedureDefinition)m_arrElements[i];

          for (int j = i + 1; j < m_iElementsNum; ++j)
          {
            if (m_arrElements[j] is CASTParameterDecl)
            {
              CASTParameterDecl oParm = (CASTParameterDecl)m_arrElements[j];
              // A null OriginalName means only a type was written. The type's name becomes the
              // parameter name and its type becomes ANY, so a lone "x" yields a parameter named x
              // of type ANY. Reference, const or dotted types cannot be used this way and are
              // reported.
              if (oParm.OriginalName == null)
              {
                if (oParm.Type.IsReference || oParm.IsConst || oParm.Type.Name.IndexOf('.') > -1)
                  CError.Report(ErrorCode.ERR_InvalidParameterType, oParm.Type.Pos);

                oParm.OriginalName = oParm.Type.Name;
                oParm.Type = new CASTType(EClarType.ANY);
              }
              oParm.InitParent = m_oName;
              if (!oProc.ParametersExists)
                oProc.Parameters = new CASTParameterCollection();
              oProc.Parameters.Add(oParm);
              oParm.InitParent = oProc;
            }
          }
          oProc.BodyReg.PositionBody = m_iPositionEnd;
          oProc.BodyReg.LineBody = m_iLineEnd;
          oProc.BodyReg.ColumnBody = m_iColumnEnd;
          oProc.Reg.PositionEnd = m_iPositionEnd;
          oProc.Reg.LineEnd = m_iLineEnd;
          oProc.Reg.ColumnEnd = m_iColumnEnd;
          // Every element after the procedure is dropped, including any that were not parameters.
          m_iElementsNum = i + 1;
          AddComments(oProc);
          break;
        }
      }
    }

    /// <summary>
    /// Registers the procedure that starts the top statement in m_arrProcedures. It skips one
    /// already present by reference and otherwise inserts it in line order, as in _body.
    /// </summary>
    public void _procdef()
    {
      CASTElement oElement = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
      if (oElement is CASTProcedureDefinition)
      {
        CASTProcedureDefinition oProc = (CASTProcedureDefinition)oElement;
        int i;
        if (m_arrProcedures.Count > 0)
        {
          for (i = 0; i < m_arrProcedures.Count; i++)
            if (m_arrProcedures[i] == oProc)
              return;
        }
        int j = m_arrProcedures.Count;
        for (; j > 0; --j)
        {
          if (m_arrProcedures[j - 1].Pos.Line < oProc.Pos.Line)
            break;
        }
        if (j < m_arrProcedures.Count)
          m_arrProcedures.Insert(j, oProc);
        else
          m_arrProcedures.Add(oProc);
      }
    }
    
    /// <summary>
    /// Starts a plain labelled procedure: the label is two tokens down and the current token ends
    /// the header. A CASTType on top of the stack is popped and supplies generic parameters.
    /// </summary>
    public void procdef1()
    {
      if (m_arrTokensStack[m_iStackPos - 2].Kind == LexemEnum.SLABEL)
      {
        CASTType oDataType = null;
        if (m_arrElements[m_iElementsNum - 1] is CASTType)
        {
          oDataType = (CASTType)m_arrElements[m_iElementsNum - 1];
          --m_iElementsNum;
        }
        CASTProcedureDefinition oProc = new CASTProcedureDefinition(m_arrTokensStack[m_iStackPos - 2].ID.Name);
        // The body region starts at the label and ends at the current token; procdef and _body
        // extend it later.
        oProc.BodyReg = m_arrTokensStack[m_iStackPos - 2].BodyReg(m_arrTokensStack[m_iStackPos]);
        oProc.ChunkName = CLexAnalyzer.GetID(m_arrTokensStack[m_iStackPos - 2].ID.Name).NameUp;
        oProc.InitParent = m_oName;
        // Names containing "__CLN__" are reported as invalid but the procedure is still built.
        if (oProc.OriginalName.Contains("__CLN__"))
          CError.Report(ErrorCode.ERR_InvalidIdentifier, oProc.Pos, oProc.OriginalName);

        if (oDataType != null && oDataType.GenericArgsExists)
        {
          foreach (CASTElement oArg in oDataType.GenericArgs)
          {
            CASTGenericParam oGenericParam = new CASTGenericParam((CASTType)oArg);
            oGenericParam.InitParent = m_oName;
            if (!oProc.GenericParamsExists)
              oProc.GenericParams = new CASTGenericParamCollection();
            oProc.GenericParams.Add(oGenericParam);
            oGenericParam.InitParent = oProc;
          }
        }
        // Pushes the procedure and opens a statement at its index, so the header and body elements
        // that follow belong to it.
        AddStatement(AddObject(oProc));
        _procdef();
      }
      // Runs even when no label matched. The current token's index, line, column and end position
      // seed both the RPAR and LPAR fields and m_iPositionEnd, and the lexer enters profile mode.
      m_iIndexRPAR = m_arrTokensStack[m_iStackPos].Index;
      m_iLineRPAR = m_arrTokensStack[m_iStackPos].LineEnd;
      m_iColumnRPAR = m_arrTokensStack[m_iStackPos].ColumnEnd;
      m_iPositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
      m_iLineLPAR = m_iLineRPAR;
      m_iColumnLPAR = m_iColumnRPAR;
      m_iIndexLPAR = m_iIndexRPAR;
      m_oPre.Lex.InProfile = true;
    }
    
    /// <summary>
    /// Starts a method defined as Label.Name: the label is five tokens down and the method name two
    /// down. Up to two CASTType elements are popped, the upper one for the method's generic
    /// arguments and the lower one for the owning type.
    /// </summary>
    public void procdef2()
    {
      if (m_arrTokensStack[m_iStackPos - 5].Kind == LexemEnum.SLABEL && m_arrTokensStack[m_iStackPos - 2].Kind == LexemEnum.ID)
      {
        CASTType oDataTypeSub = null;
        CASTType oDataType = null;
        if (m_arrElements[m_iElementsNum - 1] is CASTType)
        {
          oDataTypeSub = (CASTType)m_arrElements[m_iElementsNum - 1];
          --m_iElementsNum;
        }
        if (m_arrElements[m_iElementsNum - 1] is CASTType)
        {
          oDataType = (CASTType)m_arrElements[m_iElementsNum - 1];
          --m_iElementsNum;
        }
        // Without a type on the stack, the owning type is built from the label token.
        if (oDataType == null)
          oDataType = new CASTType(m_arrTokensStack[m_iStackPos - 5], m_arrTokensStack[m_iStackPos - 5].Pos);
        CASTProcedureDefinition oProc = new CASTProcedureDefinition(m_arrTokensStack[m_iStackPos - 2].ID.Name, oDataType);
        oProc.BodyReg = m_arrTokensStack[m_iStackPos - 5].BodyReg(m_arrTokensStack[m_iStackPos]);
        if (oProc.OriginalName.Contains("__CLN__"))
          CError.Report(ErrorCode.ERR_InvalidIdentifier, oProc.Pos, oProc.OriginalName);
        
        // ChunkName combines the label and the member name and is stored in NameUp form. Label
        // "Cls" and method "Init" give the NameUp of "Cls.Init"; CONSTRUCT is renamed ".Construct"
        // with chunk "Cls..Construct", and DESTRUCT becomes "Dispose".
        switch (m_arrTokensStack[m_iStackPos - 2].ID.Keyword)
        {
          case KeywordEnum.CONSTRUCT:
            oProc.IsConstructor = true;
            oProc.OriginalName = ".Construct";
            oProc.ChunkName = CLexAnalyzer.GetID(m_arrTokensStack[m_iStackPos - 5].ID.Name + "..Construct").NameUp;
            break;
          case KeywordEnum.DESTRUCT:
            oProc.IsDestructor = true;
            oProc.OriginalName = "Dispose";
            oProc.ChunkName = CLexAnalyzer.GetID(m_arrTokensStack[m_iStackPos - 5].ID.Name + ".Dispose").NameUp;
            break;
          default:
            oProc.ChunkName = CLexAnalyzer.GetID(m_arrTokensStack[m_iStackPos - 5].ID.Name + "." + m_arrTokensStack[m_iStackPos - 2].ID.Name).NameUp;
            break;
        }
        if (oDataTypeSub != null && oDataTypeSub.GenericArgsExists)
        {
          foreach (CASTElement oArg in oDataTypeSub.GenericArgs)
          {
            CASTGenericParam oGenericParam = new CASTGenericParam((CASTType)oArg);
            oGenericParam.InitParent = m_oName;
            if (!oProc.GenericParamsExists)
              oProc.GenericParams = new CASTGenericParamCollection();
            oProc.GenericParams.Add(oGenericParam);
            oGenericParam.InitParent = oProc;
          }
        }
        AddStatement(AddObject(oProc));
        _procdef();
      }
      // As in procdef1, this runs on every path, setting the RPAR/LPAR fields from the current
      // token and turning profile mode on.
      m_iIndexRPAR = m_arrTokensStack[m_iStackPos].Index;
      m_iLineRPAR = m_arrTokensStack[m_iStackPos].LineEnd;
      m_iColumnRPAR = m_arrTokensStack[m_iStackPos].ColumnEnd;
      m_iPositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
      m_iLineLPAR = m_iLineRPAR;
      m_iColumnLPAR = m_iColumnRPAR;
      m_iIndexLPAR = m_iIndexRPAR;
      m_oPre.Lex.InProfile = true;
    }
  }
}
