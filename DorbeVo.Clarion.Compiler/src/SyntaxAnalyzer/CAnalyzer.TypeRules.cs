/*
 * Semantic actions run when the parser reduces rules for procedure definitions, attributes, type
 * names, generics and parameters. Each reads tokens at fixed offsets below m_iStackPos in
 * m_arrTokensStack and rewrites the top of the element stack m_arrElements, whose live depth is
 * m_iElementsNum. Child nodes are gathered by scanning down to a boundary (a token index or a node
 * kind), attaching everything above it to a parent, cutting the stack back and pushing the parent
 * with AddObject. Types and parameter declarations built by the vartype, genrc and typename
 * actions are later folded by the omittype actions into attributes, generic argument lists and
 * parameter collections. procdef3 and the profile actions share the LPAR/RPAR position fields and
 * switch the lexer's InProfile flag, which _profile clears once it has stretched the nearest
 * declaration to the closing token.
 */
using System;
using System.Security.Cryptography;
using System.Reflection;
using ClarionCompiler.AST;
using Clarion;
using ErrorCode = Clarion.ErrorCode;
using System.Security;

namespace ClarionCompiler.SyntaxAnalyzer
{
  public partial class CAnalyzer : CASTElement
  {
    public void procdef3()
    {
      // Builds a procedure definition only when the three name tokens sit at offsets -8, -5 and
      // -2. The position fields and InProfile below are set even when this test fails.
      if (m_arrTokensStack[m_iStackPos - 8].Kind == LexemEnum.SLABEL && m_arrTokensStack[m_iStackPos - 5].Kind == LexemEnum.ID && m_arrTokensStack[m_iStackPos - 2].Kind == LexemEnum.ID)
      {
        CASTType tClassType = null;
        CASTType tReturnType = null;
        CASTType tClassName = null;

        // Up to three types are popped from the top, in this order: the class type, then the class
        // name, then the return type. Any that are absent stay null and are filled in below.
        if (m_arrElements[m_iElementsNum - 1] is CASTType)
        {
          tClassType = (CASTType)m_arrElements[m_iElementsNum - 1];
          m_iElementsNum--;
        }

        if (m_arrElements[m_iElementsNum - 1] is CASTType)
        {
          tClassName = (CASTType)m_arrElements[m_iElementsNum - 1];
          m_iElementsNum--;
        }

        if (m_arrElements[m_iElementsNum - 1] is CASTType)
        {
          tReturnType = (CASTType)m_arrElements[m_iElementsNum - 1];
          m_iElementsNum--;
        }

        // Fallback types come from the tokens themselves: the return type from the token at -8,
        // and the class name from the token at -5.
        if (tReturnType == null)
        {
          tReturnType = new CASTType(m_arrTokensStack[m_iStackPos - 8], m_arrTokensStack[m_iStackPos - 8].Pos);
        }

        if (tClassName == null)
        {
          tClassName = new CASTType(m_arrTokensStack[m_iStackPos - 5], m_arrTokensStack[m_iStackPos - 5].Pos);
        }
        CASTProcedureDefinition tDef = new CASTProcedureDefinition(m_arrTokensStack[m_iStackPos - 2].ID.Name, tReturnType, tClassName);
        // The body region runs from the token at -8 to the top token.
        tDef.BodyReg = m_arrTokensStack[m_iStackPos - 8].BodyReg(m_arrTokensStack[m_iStackPos]);

        // A name containing the reserved marker "__CLN__" is reported, but the definition is still
        // built.
        if (tDef.OriginalName.Contains("__CLN__"))
          CError.Report(ErrorCode.ATTEMPT_CCE, tDef.Pos, tDef.OriginalName);

        // ChunkName joins the three token names with dots and takes the NameUp form of the result.
        // For tokens A, B and C it is built from "A.B.C". Constructors use ".Construct" as the
        // last part, giving "A.B..Construct" with two dots. Destructors use "Dispose".
        switch (m_arrTokensStack[m_iStackPos - 2].ID.Keyword)
        {
          case KeywordEnum.CONSTRUCT:
            tDef.IsConstructor = true;
            tDef.OriginalName  = ".Construct";
            tDef.ChunkName     = CLexAnalyzer.GetID(m_arrTokensStack[m_iStackPos - 8].ID.Name + 
              "." + m_arrTokensStack[m_iStackPos - 5].ID.Name + "." +
              ".Construct").NameUp;
            break;
          case KeywordEnum.DESTRUCT:
            tDef.IsDestructor  = true;
            tDef.OriginalName  = "Dispose";
            tDef.ChunkName     = CLexAnalyzer.GetID(m_arrTokensStack[m_iStackPos - 8].ID.Name + 
              "." + m_arrTokensStack[m_iStackPos - 5].ID.Name + "." +
              "Dispose").NameUp;
            break;
          default:
            tDef.ChunkName = CLexAnalyzer.GetID(m_arrTokensStack[m_iStackPos - 8].ID.Name + 
              "." + m_arrTokensStack[m_iStackPos - 5].ID.Name + "." + 
              m_arrTokensStack[m_iStackPos - 2].ID.Name).NameUp;
            break;
        }

        // Each generic argument of the popped class type becomes a generic parameter of the
        // definition. As elsewhere in this file, the node is first attached to m_oName and then to
        // its new owner.
        if (tClassType != null && tClassType.GenericArgsExists)
        {
          foreach (CASTType tType in tClassType.GenericArgs)
          {
            CASTGenericParam tParam = new CASTGenericParam(tType);
            tParam.InitParent = m_oName;

            if (!tDef.GenericParamsExists)
              tDef.GenericParams = new CASTGenericParamCollection();
            tDef.GenericParams.Add(tParam);
            tParam.InitParent = tDef;
          }
        }

        // The definition is pushed as an object, recorded as a statement, and then handed to
        // _procdef.
        AddStatement(AddObject(tDef));

        _procdef();
      }

      // Both parentheses are set to the end of the top token, so the profile starts as an empty
      // range. profile1 and profile2 replace it when a parameter list follows.
      m_iIndexRPAR    = m_arrTokensStack[m_iStackPos].Index;
      m_iLineRPAR     = m_arrTokensStack[m_iStackPos].LineEnd;
      m_iColumnRPAR   = m_arrTokensStack[m_iStackPos].ColumnEnd;
      m_iPositionEnd  = m_arrTokensStack[m_iStackPos].PositionEnd;

      m_iLineLPAR     = m_iLineRPAR;
      m_iColumnLPAR   = m_iColumnRPAR;
      m_iIndexLPAR    = m_iIndexRPAR;

      // The flag stays set until profile0 or _profile clears it.
      m_oPre.Lex.InProfile = true;
    }

    public void profile0()
    {
      // Clears the flag without touching any declaration region.
      m_oPre.Lex.InProfile = false;
    }

    public void profile1()
    {
      // The opening parenthesis is the token at -1, so this covers a profile with nothing between
      // the parentheses.
      m_iIndexLPAR    = m_arrTokensStack[m_iStackPos - 1].Index;
      m_iLineLPAR     = m_arrTokensStack[m_iStackPos - 1].Line;
      m_iColumnLPAR   = m_arrTokensStack[m_iStackPos - 1].Column;
      m_iIndexRPAR    = m_arrTokensStack[m_iStackPos    ].Index;
      m_iLineRPAR     = m_arrTokensStack[m_iStackPos    ].LineEnd;
      m_iColumnRPAR   = m_arrTokensStack[m_iStackPos    ].ColumnEnd;
      m_iPositionEnd  = m_arrTokensStack[m_iStackPos    ].PositionEnd;
      _profile();
    }

    public void profile2()
    {
      // The opening parenthesis is the token at -2, with one symbol between it and the closing
      // token.
      m_iIndexLPAR    = m_arrTokensStack[m_iStackPos - 2].Index;
      m_iLineLPAR     = m_arrTokensStack[m_iStackPos - 2].Line;
      m_iColumnLPAR   = m_arrTokensStack[m_iStackPos - 2].Column;
      m_iIndexRPAR    = m_arrTokensStack[m_iStackPos    ].Index;
      m_iLineRPAR     = m_arrTokensStack[m_iStackPos    ].LineEnd;
      m_iColumnRPAR   = m_arrTokensStack[m_iStackPos    ].ColumnEnd;
      m_iPositionEnd  = m_arrTokensStack[m_iStackPos    ].PositionEnd;
      _profile();
    }

    /// <summary>
    /// Walks down from the top to the nearest CASTDeclaration. It sets that declaration's body
    /// start and overall end to the closing token's end, so the body begins after the profile. Only
    /// that one declaration is changed. If none is found, the lexer flag is still cleared.
    /// </summary>
    void _profile()
    {
      for (int i = m_iElementsNum - 1; i > -1; i--)
      {
        if (m_arrElements[i] is CASTDeclaration)
        {
          CASTDeclaration tMem = (CASTDeclaration)m_arrElements[i];
          tMem.BodyReg.PositionBody = m_iPositionEnd;
          tMem.BodyReg.LineBody     = m_iLineRPAR;
          tMem.BodyReg.ColumnBody   = m_iColumnRPAR;
          tMem.Reg.PositionEnd      = m_iPositionEnd;
          tMem.Reg.LineEnd          = m_iLineRPAR;
          tMem.Reg.ColumnEnd        = m_iColumnRPAR;
          break;
        }
      }
      m_oPre.Lex.InProfile = false;
    }

    public void types2()
    {
      // Acts only when a parameter declaration is on top. It is popped, and every element above
      // the last one at or before the token at -1 is moved into its Attributes. The cast requires
      // each of those elements to be a CASTAttribute.
      if (m_arrElements[m_iElementsNum - 1] is CASTParameterDecl)
      {
        CASTParameterDecl tParam = (CASTParameterDecl)m_arrElements[m_iElementsNum - 1];
        m_iElementsNum--;
        for (int i = m_iElementsNum - 1; i > -1; i--)
        {
          if (m_arrElements[i].Pos.Index <= m_arrTokensStack[m_iStackPos - 1].Index)
          {
            for (int j = i + 1; j < m_iElementsNum; j++)
            {
              m_arrElements[j].InitParent = m_oName;

              if (!tParam.AttributesExists)
                tParam.Attributes = new CASTAttributeCollection();
              tParam.Attributes.Add((CASTAttribute)m_arrElements[j]);
              m_arrElements[j].InitParent = tParam;
            }
            // The stack is cut back to the boundary element. If no element qualifies, the
            // attributes stay on the stack and the parameter is pushed above them.
            m_iElementsNum = i + 1;
            break;
          }
        }
        // The parameter's position moves to the token at -1 before it is pushed back.
        tParam.Pos = m_arrTokensStack[m_iStackPos - 1].Pos;
        AddObject(tParam);
      }
    }

    public void asmattr0()
    {
      // The target keyword is read from the token at -2. ASSEMBLY and RETURN set the matching
      // flag, and any other identifier is reported as an illegal name.
      CASTAttribute tAttribute = CreateAttribute(0);
      if (m_arrTokensStack[m_iStackPos - 2].Kind == LexemEnum.ID)
      {
        switch (m_arrTokensStack[m_iStackPos - 2].ID.Keyword)
        {
          case KeywordEnum.ASSEMBLY:
            tAttribute.Assembly = true;
            break;
          case KeywordEnum.RETURN:
            tAttribute.Return = true;
            break;
          default:
            CError.Report(ErrorCode.ILLEGAL_CHARACTER_OF_NAME, m_arrTokensStack[m_iStackPos - 2].Pos, m_arrTokensStack[m_iStackPos - 2].ID.Name);
            break;
        }
      }
      tAttribute.DotNetStyle = true;
      if (m_arrTokensStack[m_iStackPos - 1].ID.Name.IndexOf(':') == -1)
      {
        tAttribute.Name = m_arrTokensStack[m_iStackPos].ID.Name;
      }
      else
      {
        tAttribute.Name = m_arrTokensStack[m_iStackPos].ID.Name;
      }
      // A type left on top of the stack is discarded before the attribute is pushed.
      if (m_arrElements[m_iElementsNum - 1] is CASTType)
      {
        m_iElementsNum--;
      }
      AddObject(tAttribute);
    }

    public void asmattr1()
    {
      // Same as asmattr0, except the target keyword is the token at -1.
      CASTAttribute tAttribute = CreateAttribute(0);
      if (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.ID)
      {
        switch (m_arrTokensStack[m_iStackPos - 1].ID.Keyword)
        {
          case KeywordEnum.ASSEMBLY:
            tAttribute.Assembly = true;
            break;
          case KeywordEnum.RETURN:
            tAttribute.Return = true;
            break;
          default:
            CError.Report(ErrorCode.ILLEGAL_CHARACTER_OF_NAME, m_arrTokensStack[m_iStackPos - 1].Pos, m_arrTokensStack[m_iStackPos - 1].ID.Name);
            break;
        }
      }
      tAttribute.DotNetStyle = true;
      if (m_arrTokensStack[m_iStackPos - 1].ID.Name.IndexOf(':') == -1)
      {
        tAttribute.Name = m_arrTokensStack[m_iStackPos].ID.Name;
      }
      else
      {
        tAttribute.Name = m_arrTokensStack[m_iStackPos].ID.Name;
      }
      if (m_arrElements[m_iElementsNum - 1] is CASTType)
      {
        m_iElementsNum--;
      }
      AddObject(tAttribute);
    }

    public void dnetattr0()
    {
      // Creates a .NET-style attribute with no target keyword. A type on top of the stack is
      // dropped first.
      CASTAttribute tAttribute = CreateAttribute(0);
      tAttribute.DotNetStyle = true;
      if (m_arrElements[m_iElementsNum - 1] is CASTType)
      {
        m_iElementsNum--;
      }
      AddObject(tAttribute);
    }

    public void dnetattr1()
    {
      // Finds the nearest attribute below the top. Every element above it becomes one of its
      // arguments, and each must be a CASTExpression as the cast requires. The attribute's region
      // then spans from the token at -3 to the top token.
      for (int i = m_iElementsNum - 1; i > -1; i--)
      {
        if (m_arrElements[i] is CASTAttribute)
        {
          CASTAttribute tAttribute = (CASTAttribute)m_arrElements[i];
          for (int j = i + 1; j < m_iElementsNum; j++)
          {
            m_arrElements[j].InitParent = m_oName;

            if (!tAttribute.ArgumentsExists)
              tAttribute.Arguments = new CASTExpressionCollection();
            tAttribute.Arguments.Add((CASTExpression)m_arrElements[j]);
            m_arrElements[j].InitParent = tAttribute;
          }
          tAttribute.Reg = m_arrTokensStack[m_iStackPos - 3].Reg(m_arrTokensStack[m_iStackPos]);
          m_iElementsNum = i + 1;
          AddComments(tAttribute);

          // Assembly attributes go to the module's attribute list only in NORMAL compile mode. In
          // every mode they are popped, so only non-assembly attributes remain on the stack for
          // whatever follows.
          if (tAttribute.Assembly)
          {
            if (m_oMod.CompileMode == ECompileMode.NORMAL)
            {
              tAttribute.InitParent = m_oMod;

              if (!m_oMod.AttributesExists)
                m_oMod.Attributes = new CASTAttributeCollection();
              m_oMod.Attributes.Add(tAttribute);
            }
            m_iElementsNum--;
          }
          break;
        }
      }
    }

    public void typename1()
    {
      // In C7 files only, the STRING, DECIMAL, LONG and ULONG keywords give the top type a fixed
      // name from CIDInfo. Other keywords leave it as it is.
      if (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.ID && m_bC7File && m_arrElements[m_iElementsNum - 1] is CASTType)
      {
        CASTType tType = (CASTType)m_arrElements[m_iElementsNum - 1];
        switch (m_arrTokensStack[m_iStackPos].ID.Keyword)
        {
          case KeywordEnum.STRING:
            tType.OriginalName = CIDInfo.m_strCLASTRING;
            break;
          case KeywordEnum.DECIMAL:
            tType.OriginalName = CIDInfo.m_strCLADECIMAL;
            break;
          case KeywordEnum.LONG:
            tType.OriginalName = CIDInfo.m_strSIGNED;
            break;
          case KeywordEnum.ULONG:
            tType.OriginalName = CIDInfo.m_strUNSIGNED;
            break;
        }
      }
    }

    public void typename2()
    {
      // Joins a dotted name: the token at -2 absorbs the name and end position of the top token.
      // For A then B, token A becomes "A.B".
      if (m_arrTokensStack[m_iStackPos - 2].Kind == LexemEnum.ID)
      {
        m_arrTokensStack[m_iStackPos - 2].ID.Name += "." + m_arrTokensStack[m_iStackPos].ID.Name;
        m_arrTokensStack[m_iStackPos - 2].PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
        m_arrTokensStack[m_iStackPos - 2].LineEnd     = m_arrTokensStack[m_iStackPos].LineEnd;
        m_arrTokensStack[m_iStackPos - 2].ColumnEnd   = m_arrTokensStack[m_iStackPos].ColumnEnd;

        // When the two top types were built for exactly these two tokens, they are merged into the
        // lower one. That type takes the joined name and the generic arguments of the upper type,
        // and the upper type is popped.
        if (m_arrElements[m_iElementsNum - 2] is CASTType && m_arrElements[m_iElementsNum - 1] is CASTType)
        {
          CASTType tType1 = (CASTType)m_arrElements[m_iElementsNum - 2];
          CASTType tType2 = (CASTType)m_arrElements[m_iElementsNum - 1];
          if (tType1.Pos.Index == m_arrTokensStack[m_iStackPos - 2].Index && tType2.Pos.Index == m_arrTokensStack[m_iStackPos].Index)
          {
            // The merged type and the token both take the last part's index. This keeps them
            // matching on the next reduction: for A.B.C, the check above sees (A.B) at B's index
            // and merges again.
            m_arrTokensStack[m_iStackPos - 2].Index = m_arrTokensStack[m_iStackPos].Index;
            tType1.OriginalName = m_arrTokensStack[m_iStackPos - 2].ID.Name;
            tType1.Pos.Index = tType2.Pos.Index;

            if (tType2.GenericArgsExists)
            {
              foreach (CASTElement tGA in tType2.GenericArgs)
              {
                if (!tType1.GenericArgsExists)
                  tType1.GenericArgs = new CASTGenericArgCollection();

                if (tGA is CASTType)
                  ((CASTType)tGA).IsGenericArg = true;

                tType1.GenericArgs.Add(tGA);
                tGA.InitParent = tType1;
              }
            }
            m_iElementsNum--;
            return;
          }
        }

        // No matching pair was found, so the top type, if there is one, is renamed to the joined
        // name and moved to the token's position.
        m_arrTokensStack[m_iStackPos - 2].Index = m_arrTokensStack[m_iStackPos].Index;

        if (m_arrElements[m_iElementsNum - 1] is CASTType)
        {
          CASTType tType2 = (CASTType)m_arrElements[m_iElementsNum - 1];
          tType2.OriginalName = m_arrTokensStack[m_iStackPos - 2].ID.Name;
          tType2.Pos          = m_arrTokensStack[m_iStackPos - 2].Pos;
        }
      }
    }

    public void genrcargs0()
    {
      // Both parentheses are set to the end of the top token, just as in procdef3.
      m_iIndexRPAR    = m_arrTokensStack[m_iStackPos].Index;
      m_iLineRPAR     = m_arrTokensStack[m_iStackPos].LineEnd;
      m_iColumnRPAR   = m_arrTokensStack[m_iStackPos].ColumnEnd;
      m_iPositionEnd  = m_arrTokensStack[m_iStackPos].PositionEnd;

      m_iLineLPAR     = m_iLineRPAR;
      m_iColumnLPAR   = m_iColumnRPAR;
      m_iIndexLPAR    = m_iIndexRPAR;

      if (m_arrTokensStack[m_iStackPos] != null)
      {
        // After one of these structure keywords, the type is named by the token at -1 but
        // positioned at the keyword. Otherwise the top token itself names the type.
        if (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.CLASS     || m_arrTokensStack[m_iStackPos].Kind == LexemEnum.INTERFACE || 
            m_arrTokensStack[m_iStackPos].Kind == LexemEnum.QUEUE     || m_arrTokensStack[m_iStackPos].Kind == LexemEnum.STRUCT    || 
            m_arrTokensStack[m_iStackPos].Kind == LexemEnum.GROUP     || m_arrTokensStack[m_iStackPos].Kind == LexemEnum.PROCEDURE || 
            m_arrTokensStack[m_iStackPos].Kind == LexemEnum.FUNCTION)
        {
          if (m_arrTokensStack[m_iStackPos - 1] != null)
          {
            CASTType tType = new CASTType(m_arrTokensStack[m_iStackPos - 1], m_arrTokensStack[m_iStackPos].Pos);
            AddObject(tType);
            return;
          }
        }
        CASTType tArgType = new CASTType(m_arrTokensStack[m_iStackPos], m_arrTokensStack[m_iStackPos].Pos);
        AddObject(tArgType);
      }
    }

    public void genrcargs1()
    {
      m_iIndexRPAR    = m_arrTokensStack[m_iStackPos].Index;
      m_iLineRPAR     = m_arrTokensStack[m_iStackPos].LineEnd;
      m_iColumnRPAR   = m_arrTokensStack[m_iStackPos].ColumnEnd;
      m_iPositionEnd  = m_arrTokensStack[m_iStackPos].PositionEnd;

      m_iLineLPAR     = m_iLineRPAR;
      m_iColumnLPAR   = m_iColumnRPAR;
      m_iIndexLPAR    = m_iIndexRPAR;

      // The boundary is the last element at or before the token at -2. The generic name is the
      // token at -3 if that is an ID or SLABEL, and otherwise the token at -4.
      for (int i = m_iElementsNum - 1; i > -1; i--)
      {
        if (m_arrElements[i].Pos.Index <= m_arrTokensStack[m_iStackPos - 2].Index)
        {
          int iPos = m_arrTokensStack[m_iStackPos - 3].Kind == LexemEnum.ID || m_arrTokensStack[m_iStackPos - 3].Kind == LexemEnum.SLABEL ? 3 : 4;

          m_arrTokensStack[m_iStackPos - iPos].GenID = true;
          // Appends the .NET arity suffix, counted as the number of elements above the boundary. A
          // name X with two elements above becomes "X`2". The count includes any non-type
          // elements.
          m_arrTokensStack[m_iStackPos - iPos].ID.Name += "`" + (m_iElementsNum - i - 1);

          // A class declaration made for the same token is renamed to match.
          if (m_arrElements[i] is CASTClassDecl && m_arrTokensStack[m_iStackPos - iPos].Index == m_arrElements[i].Pos.Index)
          {
            CASTClassDecl tCDecl = (CASTClassDecl)m_arrElements[i];
            tCDecl.OriginalName = m_arrTokensStack[m_iStackPos - iPos].ID.Name;
          }

          CASTType tType = new CASTType(m_arrTokensStack[m_iStackPos - iPos], m_arrTokensStack[m_iStackPos - iPos].Pos);
          tType.IsGeneric = true;
          // Only CASTType elements above the boundary become generic arguments, each marked
          // ref-compatible and as a generic argument. All other elements there are dropped when
          // the stack is cut back.
          for (int j = i + 1; j < m_iElementsNum; j++)
          {
            if (m_arrElements[j] is CASTType)
            {
              CASTType tGenericType = (CASTType)m_arrElements[j];
              tGenericType.IsRefCompatible = true;
              tGenericType.InitParent = m_oName;

              if (!tType.GenericArgsExists)
                tType.GenericArgs = new CASTGenericArgCollection();

              if (tGenericType != null)
                tGenericType.IsGenericArg = true;

              tType.GenericArgs.Add(tGenericType);
              tGenericType.InitParent = tType;
            }
          }
          m_iElementsNum = i + 1;
          AddObject(tType);
          break;
        }
      }
    }

    public void genrctype0()
    {
      // A type already built for this token is reused, so no duplicate is pushed.
      if (m_arrElements[m_iElementsNum - 1] is CASTType && m_arrElements[m_iElementsNum - 1].Pos.Index == m_arrTokensStack[m_iStackPos].Index)
      {
        return;
      }
      if (m_arrTokensStack[m_iStackPos] != null)
      {
        CASTType tType = new CASTType(m_arrTokensStack[m_iStackPos], m_arrTokensStack[m_iStackPos].Pos);
        AddObject(tType);
      }
    }

    public void genrctype1()
    {
      if (m_arrElements[m_iElementsNum - 1] is CASTType)
      {
        CASTType tType = (CASTType)m_arrElements[m_iElementsNum - 1];
        // The top type takes the dimension count only when it was built for this token; a type
        // of an earlier token is left as it is and a new type is built below.
        if (m_arrElements[m_iElementsNum - 1].Pos.Index == m_arrTokensStack[m_iStackPos - 3].Index)
        {
          tType.Dimensions = m_arrTokensStack[m_iStackPos - 2].IntData;
          return;
        }
      }
      // The new type is named by the token at -3 and positioned at the top token. Its dimension
      // count comes from the token at -2.
      if (m_arrTokensStack[m_iStackPos - 3] != null)
      {
        CASTType tType = new CASTType(m_arrTokensStack[m_iStackPos - 3], m_arrTokensStack[m_iStackPos].Pos);
        tType.Dimensions = m_arrTokensStack[m_iStackPos - 2].IntData;
        AddObject(tType);
      }
    }

    public void genrctype2()
    {
      // Appends one extra dimension to the top type, growing ExtDims by one slot: [3] followed by
      // 5 gives [3, 5]. If the top element is not a type, nothing happens.
      if (m_arrElements[m_iElementsNum - 1] is CASTType)
      {
        CASTType tType = (CASTType)m_arrElements[m_iElementsNum - 1];
        if (tType.ExtDims == null)
          tType.ExtDims = new int[1];
        else
        {
          int[] arrDims = tType.ExtDims;
          Array.Resize<int>(ref arrDims, arrDims.Length + 1);
          tType.ExtDims = arrDims;
        }

        tType.ExtDims[tType.ExtDims.Length - 1] = m_arrTokensStack[m_iStackPos - 2].IntData;
      }
    }

    public void omittype0()
    {
      // Runs only for a parameter on top, and only if the token at -1 is missing or not a lambda.
      if (m_arrElements[m_iElementsNum - 1] is CASTParameterDecl)
      {
        if (m_arrTokensStack[m_iStackPos - 1] == null || m_arrTokensStack[m_iStackPos - 1].Lambda == false)
        {
          // Attributes just below the parameter are collected. The parameter is popped and the
          // attribute run is popped with it. The loop then walks up from the first attribute until
          // it reaches the parameter's old slot, which still holds it, adding each attribute. The
          // parameter is then pushed into the first attribute's slot.
          if (m_arrElements[m_iElementsNum - 2] is CASTAttribute)
          {
            CASTParameterDecl tParam = (CASTParameterDecl)m_arrElements[m_iElementsNum - 1];
            m_iElementsNum--;

            while (m_iElementsNum > 0 && m_arrElements[m_iElementsNum - 1] is CASTAttribute)
            {
              m_iElementsNum--;
            }

            for (int m = m_iElementsNum; m_arrElements[m] != tParam; m++)
            {
              m_arrElements[m].InitParent = m_oName;

              if (!tParam.AttributesExists)
                tParam.Attributes = new CASTAttributeCollection();
              tParam.Attributes.Add((CASTAttribute)m_arrElements[m]);
              m_arrElements[m].InitParent = tParam;
            }
            AddObject(tParam);
          }

          // The second test keeps procedure declarations out of this branch.
          if (m_arrElements[m_iElementsNum - 2] is CASTProcedureDefinition && !(m_arrElements[m_iElementsNum - 2] is CASTProcedureDecl))
          {
            CASTProcedureDefinition tPDef = (CASTProcedureDefinition)m_arrElements[m_iElementsNum - 2];
            CASTParameterDecl tPDecl = (CASTParameterDecl)m_arrElements[m_iElementsNum - 1];

            // An unnamed parameter of a procedure definition treats its type name as its name and
            // loses the type. A type that is a reference, const, or dotted cannot serve as a name
            // and is reported, though the rename still happens.
            if (tPDecl.OriginalName == null)
            {
              if (tPDecl.Type.IsReference || tPDecl.IsConst || tPDecl.Type.Name.IndexOf('.') > -1)
              {
                CError.Report(ErrorCode.NAME_EXPECTED, tPDecl.Type.Pos);
              }

              tPDecl.OriginalName = tPDecl.Type.Name;
              tPDecl.Type = null;
            }
            tPDecl.InitParent = m_oName;

            if (!tPDef.ParametersExists)
              tPDef.Parameters = new CASTParameterCollection();
            tPDef.Parameters.Add(tPDecl);
            tPDecl.InitParent = tPDef;
          }
          else if (m_arrElements[m_iElementsNum - 2] is CASTProcedureDecl)
          {
            CASTParameterDecl tPDecl = (CASTParameterDecl)m_arrElements[m_iElementsNum - 1];
            CASTProcedureDecl tPDecl2 = (CASTProcedureDecl)m_arrElements[m_iElementsNum - 2];
            tPDecl.InitParent = m_oName;

            if (!tPDecl2.ParametersExists)
              tPDecl2.Parameters = new CASTParameterCollection();
            tPDecl2.Parameters.Add(tPDecl);
            tPDecl.InitParent = tPDecl2;
          }
          else
            return;

          // Pops the parameter, which is now owned by the procedure below it.
          m_iElementsNum--;
        }
      }
    }

    public void omittype1()
    {
      // An expression on top becomes the default value of the parameter below it, and the
      // parameter's region is extended to the expression's end. The expression is popped even when
      // no parameter lies below it.
      if (m_arrElements[m_iElementsNum - 1] is CASTExpression)
      {
        if (m_arrElements[m_iElementsNum - 2] is CASTParameterDecl)
        {
          CASTExpression tExp = (CASTExpression)m_arrElements[m_iElementsNum - 1];
          CASTParameterDecl tParam = (CASTParameterDecl)m_arrElements[m_iElementsNum - 2];
          tExp.InitParent = tParam;
          tParam.DefaultValue = tExp;
          tParam.Reg.PositionEnd = tExp.Reg.PositionEnd;
          tParam.Reg.LineEnd     = tExp.Reg.LineEnd;
          tParam.Reg.ColumnEnd   = tExp.Reg.ColumnEnd;
        }
        m_iElementsNum--;
      }
      omittype0();
    }

    public void omittype2()
    {
      // Marks the parameter optional, then runs the same attachment as omittype0.
      if (m_arrElements[m_iElementsNum - 1] is CASTParameterDecl)
      {
        CASTParameterDecl tParam = (CASTParameterDecl)m_arrElements[m_iElementsNum - 1];
        tParam.IsOptional = true;
      }
      omittype0();
    }

    public void namedtype()
    {
      CASTElement tElement = m_arrElements[m_iElementsNum - 1];
      // An identifier after the type becomes the parameter's name, and the parameter's region ends
      // at that identifier.
      if (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.ID && tElement is CASTParameterDecl)
      {
        CASTParameterDecl tArgOrParamDecl = (CASTParameterDecl)tElement;
        tArgOrParamDecl.OriginalName = m_arrTokensStack[m_iStackPos].ID.Name;
        tArgOrParamDecl.Reg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
        tArgOrParamDecl.Reg.LineEnd     = m_arrTokensStack[m_iStackPos].LineEnd;
        tArgOrParamDecl.Reg.ColumnEnd   = m_arrTokensStack[m_iStackPos].ColumnEnd;
      }
    }

    public void params1()
    {
      // PARAMS is accepted either as its own token kind or as an identifier whose ID kind is
      // PARAMS.
      if (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.PARAMS || (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.ID && m_arrTokensStack[m_iStackPos - 1].ID.Kind == LexemEnum.PARAMS))
      {
        CASTElement tElement = m_arrElements[m_iElementsNum - 1];
        if (tElement is CASTParameterDecl)
        {
          CASTParameterDecl tParam = (CASTParameterDecl)tElement;
          tParam.IsParams = true;
          tParam.Pos = m_arrTokensStack[m_iStackPos - 1].Pos;
        }
      }
    }

    public void vartype0()
    {
      // Wraps the type on top in a new parameter positioned at the identifier token, then pops the
      // type and pushes the parameter. The cast requires the top element to be a CASTType.
      if (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.ID)
      {
        CASTParameterDecl tParam = new CASTParameterDecl(m_arrTokensStack[m_iStackPos].Pos);
        tParam.Type = (CASTType)m_arrElements[m_iElementsNum - 1];
        tParam.Type.InitParent = tParam;
        tParam.Type.IsRefCompatible = true;

        m_iElementsNum--;

        AddObject(tParam);
      }
    }

    public void vartype1()
    {
      if (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.ID)
      {
        CASTParameterDecl tParam = new CASTParameterDecl(m_arrTokensStack[m_iStackPos - 1].Pos);
        tParam.Type = (CASTType)m_arrElements[m_iElementsNum - 1];
        tParam.Type.InitParent = tParam;
        // REF sets ByRef. OUT sets both IsOut and ByRef. Any other modifier leaves both false.
        if (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.REF)
        {
          tParam.ByRef = true;
        }
        else if (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.OUT)
        {
          tParam.IsOut = true;
          tParam.ByRef = true;
        }

        m_iElementsNum--;

        AddObject(tParam);
      }
    }

    public void vartype2()
    {
      if (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.ID)
      {
        CASTParameterDecl tParam = new CASTParameterDecl(m_arrTokensStack[m_iStackPos - 1].Pos);
        tParam.Type = (CASTType)m_arrElements[m_iElementsNum - 1];
        tParam.Type.InitParent = tParam;

        // Only MUL makes the type a reference. Other modifier tokens are ignored.
        switch (m_arrTokensStack[m_iStackPos - 1].Kind)
        {
          case LexemEnum.MUL:
            tParam.Type.IsReference = true;
            break;
        }
        m_iElementsNum--;

        AddObject(tParam);
      }
    }

    public void vartype3()
    {
      if (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.ID)
      {
        // The parameter is positioned two tokens back and is made both a reference type and const.
        CASTParameterDecl tParam = new CASTParameterDecl(m_arrTokensStack[m_iStackPos - 2].Pos);
        tParam.Type = (CASTType)m_arrElements[m_iElementsNum - 1];
        tParam.Type.InitParent = tParam;
        tParam.Type.IsReference = true;
        tParam.IsConst = true;

        m_iElementsNum--;

        AddObject(tParam);
      }
    }
  }
}
