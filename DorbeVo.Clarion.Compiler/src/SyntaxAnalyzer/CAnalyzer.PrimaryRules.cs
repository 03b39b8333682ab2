/*
 * Builds primary-expression AST nodes from the tokens at the top of the token stack. These cover
 * object and array creation with types, arguments, dimensions and initializer lists,
 * property-index access, literals, calls, simple and member references, and inline typed variable
 * declarations. All the methods share the element stack m_arrElements with its count
 * m_iElementsNum, the statement-frame stack m_arrStatements/m_iStatementsNum, and m_arrTokensStack
 * addressed relative to m_iStackPos. Most of them find a construct's boundary by scanning elements
 * downward for the first whose Pos.Index is at or before some token's Index. They treat the
 * elements above that boundary as children, move them into a collection, lower the count and push
 * the new node with AddObject. Initializer lists open a frame in newlist0 and close it in newlist
 * or newlist1, and sprops/aprops store end coordinates that cpropr and apropr read later.
 */
using System;
using System.Windows.Forms;
using Clarion;
using ClarionCompiler.AST;
using COLLECTIONS = System.Collections.Generic;

#pragma warning disable CS0219, CS0168, CS0414, CS0162

namespace ClarionCompiler.SyntaxAnalyzer
{
  public partial class CAnalyzer: CASTElement
  {
#   pragma warning disable CS1258

    /// <summary>
    /// Finishes an object-creation expression that has a type and constructor arguments. It does
    /// nothing unless more than one statement frame is open and the current frame's element is a
    /// CASTObjectCreateExpr.
    /// </summary>
    public void newtype4()
    {
      if (m_iStatementsNum > 1)
      {
        CASTElement oElement = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
        if (oElement is CASTObjectCreateExpr)
        {
          CASTObjectCreateExpr oCreateExpr = (CASTObjectCreateExpr)oElement;
          // The first element at or before the creation expression's position marks the boundary,
          // and the element right after it is taken as the type.
          for (int iRcv1 = m_iElementsNum - 1; iRcv1 > -1; iRcv1--)
          if (m_arrElements[iRcv1].Pos.Index <= oCreateExpr.Pos.Index)
          {
            oCreateExpr.Type = (CASTType)m_arrElements[iRcv1 + 1];
            oCreateExpr.Type.InitParent = oCreateExpr;
            oCreateExpr.Type.IsReference = true;
            // A second boundary at the token two below the top separates the type from the
            // constructor arguments that follow it.
            for (int iRcv0 = m_iElementsNum - 1; iRcv0 > -1; iRcv0--)
            if (m_arrElements[iRcv0].Pos.Index <= m_arrTokensStack[m_iStackPos - 2].Index)
            {
              for (int iX = iRcv0 + 1; iX < m_iElementsNum; iX++)
              {
                // Each moved element is parented to m_oName first and then to the node that now
                // owns it; every collecting loop in this class uses the same pairing.
                m_arrElements[iX].InitParent = m_oName;
                if (!oCreateExpr.ParametersExists) {
                  oCreateExpr.Parameters = new CASTExpressionCollection(); }
                oCreateExpr.Parameters.Add((CASTExpression)m_arrElements[iX]);
                m_arrElements[iX].InitParent = oCreateExpr;
              }
              m_iElementsNum = iRcv0 + 1;
              break;
            }
            // This replaces the count set inside the inner loop, so the type and all parameters
            // leave the element stack and the element at iRcv1 is on top again.
            m_iElementsNum = iRcv1 + 1;
            break;
          }
        }
      }
    }

    /// <summary>
    /// Finishes an array-creation expression. The token three below the top, or else the one four
    /// below, decides how the type is taken. After NEW no type is assigned and the count is
    /// restored to its entry value at the end. After CAT the type is set and marked IsReference.
    /// Otherwise the type is set without that flag. In the last two cases the count drops to just
    /// above the boundary element.
    /// </summary>
    public void newarray0()
    {
      // Saved entry count, assigned back at the end; the CAT and default branches lower it so the
      // type and dimension values are cut off once attached.
      int iElementsNum = m_iElementsNum;

      if (m_arrTokensStack[m_iStackPos - 3] != null && m_arrTokensStack[m_iStackPos - 3].Kind == LexemEnum.NEW)
      {
        if (m_iStatementsNum > 1)
        {
          CASTElement oElement = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
          if (oElement is CASTObjectCreateExpr)
          {
            CASTObjectCreateExpr oCreateExpr = (CASTObjectCreateExpr)oElement;
          }
        }
      }
      else
        if (m_arrTokensStack[m_iStackPos - 4].Kind == LexemEnum.CAT)
        {
          if (m_iStatementsNum > 1)
          {
            CASTElement oElement = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
            if (oElement is CASTObjectCreateExpr)
            {
              CASTObjectCreateExpr oCreateExpr = (CASTObjectCreateExpr)oElement;
              for (int iRcv1 = m_iElementsNum - 1; iRcv1 > -1; iRcv1--)
              if (m_arrElements[iRcv1].Pos.Index <= oCreateExpr.Pos.Index)
              {
                // Only a CASTType after the boundary becomes the type; any other element leaves
                // Type unchanged but is still cut off by the lowered count.
                if (m_arrElements[iRcv1 + 1] is CASTType)
                {
                  oCreateExpr.Type = (CASTType)m_arrElements[iRcv1 + 1];
                  oCreateExpr.Type.InitParent = oCreateExpr;
                  oCreateExpr.Type.IsReference = true;
                }
                iElementsNum = iRcv1 + 1;
                break;
              }
            }
          }
        }
        else
          if (m_iStatementsNum > 1)
          {
            CASTElement oElement = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
            if (oElement is CASTObjectCreateExpr)
            {
              CASTObjectCreateExpr oCreateExpr = (CASTObjectCreateExpr)oElement;
              for (int iRcv = m_iElementsNum - 1; iRcv > -1; iRcv--)
              if (m_arrElements[iRcv].Pos.Index <= oCreateExpr.Pos.Index)
              {
                if (m_arrElements[iRcv + 1] is CASTType)
                {
                  oCreateExpr.Type = (CASTType)m_arrElements[iRcv + 1];
                  oCreateExpr.Type.InitParent = oCreateExpr;
                }
                iElementsNum = iRcv + 1;
                break;
              }
            }
          }

      // This part runs on every path and, unlike the branches above, does not check the frame
      // count first.
      CASTElement oRcv = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
      if (oRcv is CASTObjectCreateExpr)
      {
        CASTObjectCreateExpr oCreateExpr = (CASTObjectCreateExpr)oRcv;
        // Dimensions is one more than m_iCommas, so m_iCommas = 2 gives 3.
        oCreateExpr.Dimensions = m_iCommas + 1;
        if (m_arrElements[m_iElementsNum - 1].Pos.Index > m_arrTokensStack[m_iStackPos - 2].Index)
        {
          int k = 0;
          // Counts trailing elements past the token two below the top. Example: with that token at
          // Index 10 and last elements at Pos.Index 8, 12, 14, 16, the loop stops at 8 with k = 3.
          // The next loop then adds 12, 14, 16 in source order.
          for (; m_arrElements[m_iElementsNum - k - 1].Pos.Index > m_arrTokensStack[m_iStackPos - 2].Index; k++) {
          }
          for (; k > 0; k--)
          {
            m_arrElements[m_iElementsNum - k].InitParent = m_oName;
            if (!oCreateExpr.DimValsExists) {
              oCreateExpr.DimVals = new CASTExpressionCollection(); }
            oCreateExpr.DimVals.Add((CASTExpression)m_arrElements[m_iElementsNum - k]);
            m_arrElements[m_iElementsNum - k].InitParent = oCreateExpr;
          }
        }
        // Extends the creation expression's region to the end of the top token.
        oCreateExpr.Reg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
        oCreateExpr.Reg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
        oCreateExpr.Reg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;
        m_iElementsNum = iElementsNum;
      }
    }

    /// <summary>
    /// Adds one extra dimension value, the IntData of the token two below the top, to ExtDims of
    /// the creation expression in the current frame. The array grows by one per call: null becomes
    /// [n], and [2] becomes [2, n].
    /// </summary>
    public void newarray1()
    {
      if (m_iStatementsNum > 1)
      {
        CASTElement oElement = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
        if (oElement is CASTObjectCreateExpr)
        {
          CASTObjectCreateExpr oCreateExpr = (CASTObjectCreateExpr)oElement;
          if (oCreateExpr.ExtDims == null)
          {
            oCreateExpr.ExtDims = new int[1];
          }
          else
          {
            int[] arrDims = oCreateExpr.ExtDims;
            Array.Resize(ref arrDims, arrDims.Length + 1);
            oCreateExpr.ExtDims = arrDims;
          }
          oCreateExpr.ExtDims[oCreateExpr.ExtDims.Length - 1] = m_arrTokensStack[m_iStackPos - 2].IntData;
        }
      }
    }

    /// <summary>
    /// Closes an initializer-list frame. Elements above the list's position go into its Array and
    /// are reparented to the list's ParentObject. The frame is popped, and the count is reset to
    /// the element index recorded for that frame. If the frame below holds a creation expression,
    /// its region is extended to the top token and its InitList receives the collected collection.
    /// </summary>
    public void newlist()
    {
      if (m_iStatementsNum > 1)
      {
        CASTElement oElement = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
        if (oElement is CASTExpressionArray)
        {
          CASTExpressionArray oInitList = (CASTExpressionArray)oElement;
          if (m_arrElements[m_iElementsNum - 1].Pos.Index > oInitList.Pos.Index)
          {
            int k = 0;
            for (; m_arrElements[m_iElementsNum - k - 1].Pos.Index > oInitList.Pos.Index; k++) {
            }
            // m keeps the number of moved elements, because k counts down to zero in the loop.
            int m = k;
            for (; k > 0; k--)
            {
              m_arrElements[m_iElementsNum - k].InitParent = m_oName;
              if (!oInitList.ArrayExists) {
                oInitList.Array = new CASTExpressionCollection(); }
              oInitList.Array.Add((CASTExpression)m_arrElements[m_iElementsNum - k]);
              m_arrElements[m_iElementsNum - k].InitParent = oInitList.ParentObject;
            }
            m_iElementsNum -= m;
          }
          m_iStatementsNum--;
          m_iElementsNum = m_arrStatements[m_iStatementsNum];
          // After the pop, the enclosing frame is checked; for a list that was opened directly
          // under a creation expression, that frame holds the creation expression.
          oElement = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
          if (oElement is CASTObjectCreateExpr)
          {
            CASTObjectCreateExpr oNewExpr = (CASTObjectCreateExpr)oElement;
            oNewExpr.Reg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
            oNewExpr.Reg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
            oNewExpr.Reg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;
            oNewExpr.InitList = oInitList.Array;
          }
        }
      }
    }

    /// <summary>
    /// Opens an initializer-list frame at the top token. Under a creation expression it starts the
    /// outer list. Under an existing list it starts a nested one and adds that nested array's Array
    /// collection as an entry of the outer list. In both cases AddObject's result is passed to
    /// AddStatement, so newlist or newlist1 can later find the list's entries by position.
    /// </summary>
    public void newlist0()
    {
      // There is no frame-count check here, so a statement frame must already exist.
      CASTElement oElement = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
      if (oElement is CASTObjectCreateExpr)
      {
        CASTObjectCreateExpr oNewExpr = (CASTObjectCreateExpr)oElement;
        CASTExpressionArray oInitList = new CASTExpressionArray();
        oInitList.Pos = m_arrTokensStack[m_iStackPos].Pos;
        oInitList.InitParent = oNewExpr;
        AddStatement(AddObject(oInitList));
      }
      else
      {
        if (oElement is CASTExpressionArray)
        {
          CASTExpressionArray oInitList = (CASTExpressionArray)oElement;
          CASTExpressionArray oInitArray = new CASTExpressionArray();
          oInitArray.Pos = m_arrTokensStack[m_iStackPos].Pos;
          oInitArray.InitParent = m_oName;
          if (!oInitList.ArrayExists) {
            oInitList.Array = new CASTExpressionCollection(); }
          oInitList.Array.Add(oInitArray.Array);
          // The nested array is parented to the outer list's ParentObject, the same owner newlist
          // gives to list entries.
          oInitArray.InitParent = oInitList.ParentObject;
          AddStatement(AddObject(oInitArray));
        }
      }
    }

    /// <summary>
    /// Closes a nested initializer list with the same collecting and frame pop as newlist, but
    /// attaches nothing to a creation expression, so the entries stay in this array's own Array.
    /// </summary>
    public void newlist1()
    {
      if (m_iStatementsNum > 1)
      {
        CASTElement oElement = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
        if (oElement is CASTExpressionArray)
        {
          CASTExpressionArray oArray = (CASTExpressionArray)oElement;
          if (m_arrElements[m_iElementsNum - 1].Pos.Index > oArray.Pos.Index)
          {
            int k = 0;
            for (; m_arrElements[m_iElementsNum - k - 1].Pos.Index > oArray.Pos.Index; k++) {
            }
            int m = k;
            for (; k > 0; k--)
            {
              m_arrElements[m_iElementsNum - k].InitParent = m_oName;
              if (!oArray.ArrayExists) {
                oArray.Array = new CASTExpressionCollection(); }
              oArray.Array.Add((CASTExpression)m_arrElements[m_iElementsNum - k]);
              m_arrElements[m_iElementsNum - k].InitParent = oArray.ParentObject;
            }
            m_iElementsNum -= m;
          }
          m_iStatementsNum--;
          m_iElementsNum = m_arrStatements[m_iStatementsNum];
        }
      }
    }

    /// <summary>
    /// Builds a system-property index access when the top token is LCURL. The element at or before
    /// that token becomes Expr in place of the CASTEmptyExpr placeholder, and every element after
    /// it becomes an index. If the boundary element is not an expression, the scan stops and
    /// nothing is pushed.
    /// </summary>
    public void cpropr()
    {
      if (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.LCURL)
      {
        CASTWithIndicesExpr oArrayRef = new CASTWithIndicesExpr(new CASTEmptyExpr(m_arrTokensStack[m_iStackPos].Pos),m_arrTokensStack[m_iStackPos - 1].Pos);
        oArrayRef.SysProperty = true;
        for (int k = m_iElementsNum - 1; k > -1; k--)
        if (m_arrElements[k].Pos.Index <= m_arrTokensStack[m_iStackPos].Index)
        {
          if (!(m_arrElements[k] is CASTExpression)) {
            break; }
          oArrayRef.Expr = (CASTExpression)m_arrElements[k];
          for (int m = k + 1; m < m_iElementsNum; m++)
          {
            m_arrElements[m].InitParent = m_oName;
            if (!oArrayRef.IndicesExists) {
              oArrayRef.Indices = new CASTExpressionCollection(); }
            oArrayRef.Indices.Add((CASTExpression)m_arrElements[m]);
            m_arrElements[m].InitParent = oArrayRef;
          }
          // The count drops to k, removing the target as well as its indices, before the combined
          // node is pushed in their place.
          m_iElementsNum = k;
          AddObject(oArrayRef);
          break;
        }
        // The end coordinates come from the fields that sprops and aprops fill.
        oArrayRef.Reg.PositionEnd = m_iPositionEnd;
        oArrayRef.Reg.LineEnd = m_iLineRPAR;
        oArrayRef.Reg.ColumnEnd = m_iColumnRPAR;
      }
    }

    /// <summary>
    /// Like cpropr, but the boundary is the token two below the top. A non-expression boundary
    /// element leaves the placeholder as Expr, yet the node is still built and pushed once a
    /// boundary is found.
    /// </summary>
    public void apropr()
    {
      if (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.LCURL)
      {
        CASTWithIndicesExpr oArrayRef = new CASTWithIndicesExpr(new CASTEmptyExpr(m_arrTokensStack[m_iStackPos].Pos), m_arrTokensStack[m_iStackPos - 2].Pos);
        oArrayRef.SysProperty = true;
        for (int k = m_iElementsNum - 1; k > -1; k--)
        if (m_arrElements[k].Pos.Index <= m_arrTokensStack[m_iStackPos - 2].Index)
        {
          if (m_arrElements[k] is CASTExpression)
          {
            oArrayRef.Expr = (CASTExpression)m_arrElements[k];
          }
          for (int m = k + 1; m < m_iElementsNum; m++)
          {
            m_arrElements[m].InitParent = m_oName;
            if (!oArrayRef.IndicesExists) {
              oArrayRef.Indices = new CASTExpressionCollection(); }
            oArrayRef.Indices.Add((CASTExpression)m_arrElements[m]);
            m_arrElements[m].InitParent = oArrayRef;
          }
          // With exactly two indices, a third one, the literal -1, is appended at the second
          // index's region, so indices a, b become a, b, -1.
          if (oArrayRef.Indices.Count == 2)
          {
            int j = -1;
            CASTPrimitiveExpr oPrimitiveExpr = new CASTPrimitiveExpr(j);
            oPrimitiveExpr.Pos = new CASTPosition(((CASTElement)oArrayRef.Indices[1]).Reg);
            oPrimitiveExpr.InitParent = m_oName;
            if (!oArrayRef.IndicesExists) {
              oArrayRef.Indices = new CASTExpressionCollection(); }
            oArrayRef.Indices.Add(oPrimitiveExpr);
            oPrimitiveExpr.InitParent = oArrayRef;
          }
          m_iElementsNum = k;
          AddObject(oArrayRef);
          break;
        }
        oArrayRef.Reg.PositionEnd = m_iPositionEnd;
        oArrayRef.Reg.LineEnd = m_iLineRPAR;
        oArrayRef.Reg.ColumnEnd = m_iColumnRPAR;
      }
    }

    /// <summary>
    /// Removes a "$" suffix from the reference on top of the stack. A simple reference is cut at
    /// its last "$", so "Abc$" and "Abc$X" both become "Abc". A member reference containing "$"
    /// instead takes the top token's ID name.
    /// </summary>
    public void pseprop0()
    {
      if (m_arrElements[m_iElementsNum - 1] is CASTSimpleReferenceExpr)
      {
        CASTSimpleReferenceExpr oSimpleReference = (CASTSimpleReferenceExpr)m_arrElements[m_iElementsNum - 1];
        if (oSimpleReference.Name.LastIndexOf("$") != -1)
        {
          oSimpleReference.Name = oSimpleReference.Name.Substring(0, oSimpleReference.Name.LastIndexOf("$"));
        }
      }
      else
      {
        if (m_arrElements[m_iElementsNum - 1] is CASTMemberReferenceExpr)
        {
          CASTMemberReferenceExpr oMemberReference = (CASTMemberReferenceExpr)m_arrElements[m_iElementsNum - 1];
          if (oMemberReference.MemberName.LastIndexOf("$") != -1)
          {
            oMemberReference.MemberName = m_arrTokensStack[m_iStackPos].ID.Name;
          }
        }
      }
    }

    /// <summary>
    /// Appends "$" to a simple reference's name and stores the Name that CLexAnalyzer.GetID returns
    /// for the extended text; pseprop0 strips that suffix again.
    /// </summary>
    public void psid()
    {
      if (m_arrElements[m_iElementsNum - 1] is CASTSimpleReferenceExpr)
      {
        CASTSimpleReferenceExpr oSimpleReference = (CASTSimpleReferenceExpr)m_arrElements[m_iElementsNum - 1];
        oSimpleReference.Name = CLexAnalyzer.GetID(oSimpleReference.Name + "$").Name;
      }
    }

    /// <summary>
    /// Pushes a literal built from the top token's Data at that token's position; primreal and
    /// primdec build theirs the same way.
    /// </summary>
    public void primint()
    {
      CASTPrimitiveExpr oPrimitiveExpr = new CASTPrimitiveExpr(m_arrTokensStack[m_iStackPos].Data);
      oPrimitiveExpr.Pos = m_arrTokensStack[m_iStackPos].Pos;
      AddObject(oPrimitiveExpr);
    }

    public void primreal()
    {
      CASTPrimitiveExpr oPrimitiveExpr = new CASTPrimitiveExpr(m_arrTokensStack[m_iStackPos].Data);
      oPrimitiveExpr.Pos = m_arrTokensStack[m_iStackPos].Pos;
      AddObject(oPrimitiveExpr);
    }

    public void primdec()
    {
      CASTPrimitiveExpr oPrimitiveExpr = new CASTPrimitiveExpr(m_arrTokensStack[m_iStackPos].Data);
      oPrimitiveExpr.Pos = m_arrTokensStack[m_iStackPos].Pos;
      AddObject(oPrimitiveExpr);
    }

    /// <summary>
    /// Pushes a string literal from StrData; when the token needs encoding, the source text of the
    /// token's own region is also kept in OrigValue.
    /// </summary>
    public void primstr()
    {
      CASTPrimitiveExpr oPrimitiveExpr = new CASTPrimitiveExpr(m_arrTokensStack[m_iStackPos].StrData);
      oPrimitiveExpr.Pos = m_arrTokensStack[m_iStackPos].Pos;
      oPrimitiveExpr.IsNeedEncoding = m_arrTokensStack[m_iStackPos].NeedEncoding;
      if (oPrimitiveExpr.IsNeedEncoding)
      {
        oPrimitiveExpr.OrigValue = RegionText(m_arrTokensStack[m_iStackPos].Reg(m_arrTokensStack[m_iStackPos]));
      }
      AddObject(oPrimitiveExpr);
    }

    public void primfalse()
    {
      CASTPrimitiveExpr oPrimitiveExpr = new CASTPrimitiveExpr(false);
      oPrimitiveExpr.Pos = m_arrTokensStack[m_iStackPos].Pos;
      AddObject(oPrimitiveExpr);
    }

    public void primtrue()
    {
      CASTPrimitiveExpr oPrimitiveExpr = new CASTPrimitiveExpr(true);
      oPrimitiveExpr.Pos = m_arrTokensStack[m_iStackPos].Pos;
      AddObject(oPrimitiveExpr);
    }

    /// <summary>
    /// Handles a parenthesised expression. If the top element starts at the token just below the
    /// top, its region is widened to span from the token two below the top to the top token.
    /// m_bRetVal is set only when the element stack is not empty.
    /// </summary>
    public void primpar()
    {
      if (m_iElementsNum == 0)
      {
        return;
      }
      if (m_arrElements[m_iElementsNum - 1].Pos.Index == m_arrTokensStack[m_iStackPos - 1].Index)
      {
        m_arrElements[m_iElementsNum - 1].Reg = m_arrTokensStack[m_iStackPos - 2].Reg(m_arrTokensStack[m_iStackPos]);
      }
      m_bRetVal = true;
    }

    /// <summary>
    /// Builds an argument application. The last element at or before the token two below the top is
    /// the callee, and the expression elements above it become Arguments. Non-expression elements
    /// are skipped, and they leave the stack because the count drops to the callee's index. Because
    /// i stops at 3, elements 0 and 1 are never taken as the callee.
    /// </summary>
    public void primcall()
    {
      for (int i = m_iElementsNum; i > 2; i--)
      {
        if (m_arrElements[i - 1].Pos.Index <= m_arrTokensStack[m_iStackPos - 2].Index)
        {
          if (!(m_arrElements[i - 1] is CASTExpression)) {
            break; }
          CASTWithArgumentsExpr oOperator = new CASTWithArgumentsExpr((CASTExpression)m_arrElements[i - 1]);
          oOperator.Pos = m_arrTokensStack[m_iStackPos - 3].Pos;
          for (int j = i; j < m_iElementsNum; j++)
          if (m_arrElements[j] is CASTExpression)
          {
            m_arrElements[j].InitParent = m_oName;
            if (!oOperator.ArgumentsExists) {
              oOperator.Arguments = new CASTExpressionCollection(); }
            oOperator.Arguments.Add((CASTExpression)m_arrElements[j]);
            m_arrElements[j].InitParent = oOperator;
          }
          m_iElementsNum = i - 1;
          AddObject(oOperator);
          return;
        }
      }
    }

    /// <summary>
    /// Same as primcall except that the node's position comes from the token five below the top.
    /// </summary>
    public void primcall1()
    {
      for (int i = m_iElementsNum; i > 2; i--)
      {
        if (m_arrElements[i - 1].Pos.Index <= m_arrTokensStack[m_iStackPos - 2].Index)
        {
          if (!(m_arrElements[i - 1] is CASTExpression)) {
            break; }
          CASTWithArgumentsExpr oOperator = new CASTWithArgumentsExpr((CASTExpression)m_arrElements[i - 1]);
          oOperator.Pos = m_arrTokensStack[m_iStackPos - 5].Pos;
          for (int j = i; j < m_iElementsNum; j++)
          if (m_arrElements[j] is CASTExpression)
          {
            m_arrElements[j].InitParent = m_oName;
            if (!oOperator.ArgumentsExists) {
              oOperator.Arguments = new CASTExpressionCollection(); }
            oOperator.Arguments.Add((CASTExpression)m_arrElements[j]);
            m_arrElements[j].InitParent = oOperator;
          }
          m_iElementsNum = i - 1;
          AddObject(oOperator);
          return;
        }
      }
    }

    /// <summary>
    /// Turns an identifier into a reference. The type on top of the stack is always popped. If the
    /// top token is an ID, PARENT and SELF yield their dedicated nodes, and any other name yields a
    /// simple reference that takes over the popped type's generic arguments.
    /// </summary>
    public void sid()
    {
      CASTType oType = (CASTType)m_arrElements[m_iElementsNum - 1];
      m_iElementsNum--;
      if (m_arrTokensStack[m_iStackPos] != null && m_arrTokensStack[m_iStackPos].Kind == LexemEnum.ID)
      {
        if (m_arrTokensStack[m_iStackPos].ID.Keyword == KeywordEnum.PARENT)
        {
          AddObject(new CASTParentReferenceExpr(m_arrTokensStack[m_iStackPos].Pos));
          return;
        }
        if (m_arrTokensStack[m_iStackPos].ID.Keyword == KeywordEnum.SELF)
        {
          AddObject(new CASTSelfReferenceExpr(m_arrTokensStack[m_iStackPos].Pos));
          return;
        }
        CASTSimpleReferenceExpr oVar = new CASTSimpleReferenceExpr(m_arrTokensStack[m_iStackPos].ID.Name, m_arrTokensStack[m_iStackPos].Pos);
        if (oType.GenericArgsExists)
        {
          oVar.GenericArgs = oType.GenericArgs;
          foreach (CASTType oArg in oVar.GenericArgs)
            oArg.InitParent = oVar;
        }
        AddObject(oVar);
      }
    }

    /// <summary>
    /// Builds a member access when the top token is an ID preceded by DOT. The type on top is
    /// popped, and if the element below it is an expression, that element is replaced by a member
    /// reference carrying the type's generic arguments.
    /// </summary>
    public void bsid()
    {
      if (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.ID && m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.DOT)
      {
        CASTType oType = (CASTType)m_arrElements[m_iElementsNum - 1];
        m_iElementsNum--;
        if (m_arrElements[m_iElementsNum - 1] is CASTExpression)
        {
          CASTExpression oName = (CASTExpression)m_arrElements[m_iElementsNum - 1];
          CASTMemberReferenceExpr oMemberRef = new CASTMemberReferenceExpr(oName, m_arrTokensStack[m_iStackPos].ID.Name, m_arrTokensStack[m_iStackPos].Pos);
          if (oType.GenericArgsExists)
          {
            oMemberRef.GenericArgs = oType.GenericArgs;
            foreach (CASTType oArg in oMemberRef.GenericArgs)
              oArg.InitParent = oMemberRef;
          }
          // Stretches the token two below the top to end where the member name ends, Index
          // included. Later boundary scans that compare Pos.Index with this token's Index then
          // also take in the new member reference, which sits at the member-name token.
          m_arrTokensStack[m_iStackPos - 2].Index = m_arrTokensStack[m_iStackPos].Index;
          m_arrTokensStack[m_iStackPos - 2].PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
          m_arrTokensStack[m_iStackPos - 2].LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
          m_arrTokensStack[m_iStackPos - 2].ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;
          // Pops the left-hand expression; the type was already popped above.
          m_iElementsNum--;
          AddObject(oMemberRef);
        }
      }
    }

    /// <summary>
    /// Stores the top token's index and end coordinates for later use by cpropr and apropr; aprops
    /// stores the same four values.
    /// </summary>
    public void sprops()
    {
      m_iIndexRPAR = m_arrTokensStack[m_iStackPos].Index;
      m_iLineRPAR = m_arrTokensStack[m_iStackPos].LineEnd;
      m_iColumnRPAR = m_arrTokensStack[m_iStackPos].ColumnEnd;
      m_iPositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
    }

    public void aprops()
    {
      m_iIndexRPAR = m_arrTokensStack[m_iStackPos].Index;
      m_iLineRPAR = m_arrTokensStack[m_iStackPos].LineEnd;
      m_iColumnRPAR = m_arrTokensStack[m_iStackPos].ColumnEnd;
      m_iPositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
    }

    /// <summary>
    /// Declares an inline variable named by the token three below the top, with a region running to
    /// the token just below the top. The element at the name's position, or else the one after the
    /// boundary, becomes the type, and elements above the type become Arguments. The declaration is
    /// pushed, then _code2 runs, then a simple reference to the same name is pushed and stays on
    /// top.
    /// </summary>
    public void nameof1()
    {
      CASTVariableDecl oVar = new CASTVariableDecl();
      oVar.Reg = m_arrTokensStack[m_iStackPos - 3].Reg(m_arrTokensStack[m_iStackPos - 1]);
      oVar.OriginalName = m_arrTokensStack[m_iStackPos - 3].ID.Name;
      for (int k = m_iElementsNum - 1; k > -1; k--)
      if (m_arrElements[k].Pos.Index <= oVar.Pos.Index)
      {
        // An element at exactly the name's position is the type; otherwise the type is the element
        // right after the boundary.
        if (m_arrElements[k].Pos.Index == oVar.Pos.Index)
        {
          oVar.Type = (CASTType)m_arrElements[k];
        }
        else
        {
          oVar.Type = (CASTType)m_arrElements[k + 1];
        }
        oVar.Type.InitParent = oVar;
        oVar.Type.IsRefCompatible = true;
        oVar.HasParams = m_bArgs;
        for (int m = m_iElementsNum - 1; m > -1; m--)
        if (m_arrElements[m].Pos.Index <= oVar.Type.Pos.Index)
        {
          for (int j = m + 1; j < m_iElementsNum; j++)
          {
            m_arrElements[j].InitParent = m_oName;
            if (!oVar.ArgumentsExists) {
              oVar.Arguments = new CASTExpressionCollection(); }
            oVar.Arguments.Add((CASTExpression)m_arrElements[j]);
            m_arrElements[j].InitParent = oVar;
          }
          m_iElementsNum = m + 1;
          break;
        }
        // Replaces the count set in the inner loop, keeping the stack up to the element at k, so
        // the type and arguments leave it.
        m_iElementsNum = k + 1;
        break;
      }
      // The end coordinates come from m_iPositionEnd, m_iLineEnd and m_iColumnEnd, not from the
      // tokens.
      oVar.Reg.PositionEnd = m_iPositionEnd;
      oVar.Reg.LineEnd = m_iLineEnd;
      oVar.Reg.ColumnEnd = m_iColumnEnd;
      AddObject(oVar);
      _code2();
      AddObject(new CASTSimpleReferenceExpr(m_arrTokensStack[m_iStackPos - 3].ID.Name, m_arrTokensStack[m_iStackPos - 3].Pos));
    }

    /// <summary>
    /// When the token four below the top is OF, declares an array-reference variable named by the
    /// token five below the top. Its type is marked IsArrayReference and IsRefCompatible, and
    /// Dimensions is the IntData of the token two below the top. Any other shape is handed to
    /// nameof4.
    /// </summary>
    public void nameof2()
    {
      if (m_arrTokensStack[m_iStackPos - 4].Kind == LexemEnum.OF)
      {
        CASTVariableDecl oVar = new CASTVariableDecl();
        oVar.Reg = m_arrTokensStack[m_iStackPos - 5].Reg(m_arrTokensStack[m_iStackPos - 3]);
        oVar.OriginalName = m_arrTokensStack[m_iStackPos - 5].ID.Name;
        for (int k = m_iElementsNum - 1; k > -1; k--)
        if (m_arrElements[k].Pos.Index <= oVar.Pos.Index)
        {
          if (m_arrElements[k].Pos.Index == oVar.Pos.Index)
          {
            oVar.Type = (CASTType)m_arrElements[k];
          }
          else
          {
            oVar.Type = (CASTType)m_arrElements[k + 1];
          }
          oVar.Type.InitParent = oVar;
          oVar.Type.IsArrayReference = true;
          oVar.Type.IsRefCompatible = true;
          oVar.Type.Dimensions = m_arrTokensStack[m_iStackPos - 2].IntData;
          m_iElementsNum = k + 1;
          break;
        }
        oVar.Reg.PositionEnd = m_iPositionEnd;
        oVar.Reg.LineEnd = m_iLineEnd;
        oVar.Reg.ColumnEnd = m_iColumnEnd;
        AddObject(oVar);
        _code2();
        // OfVar links the pushed reference to its declaration, which nameof2_ needs in order to
        // add extra dimensions.
        var oofv = new CASTSimpleReferenceExpr(m_arrTokensStack[m_iStackPos - 5].ID.Name, m_arrTokensStack[m_iStackPos - 5].Pos);
        oofv.OfVar = oVar;
        AddObject(oofv);
      }
      else
        nameof4();
    }

    /// <summary>
    /// Appends the IntData of the token two below the top to ExtDims of the declaration linked by
    /// OfVar, growing the array by one exactly as newarray1 does. It does nothing when the top
    /// element has no such link.
    /// </summary>
    public void nameof2_()
    {
      if (m_arrElements[m_iElementsNum - 1] is CASTSimpleReferenceExpr)
      {
        CASTSimpleReferenceExpr oSimpleReference = (CASTSimpleReferenceExpr)m_arrElements[m_iElementsNum - 1];
        if (oSimpleReference.OfVar != null)
        {
          if (oSimpleReference.OfVar.Type.ExtDims == null)
          {
            oSimpleReference.OfVar.Type.ExtDims = new int[1];
          }
          else
          {
            int[] arrDims = oSimpleReference.OfVar.Type.ExtDims;
            Array.Resize(ref arrDims, arrDims.Length + 1);
            oSimpleReference.OfVar.Type.ExtDims = arrDims;
          }
          oSimpleReference.OfVar.Type.ExtDims[oSimpleReference.OfVar.Type.ExtDims.Length - 1] = m_arrTokensStack[m_iStackPos - 2].IntData;
        }
      }
    }

    /// <summary>
    /// Same as nameof1, except the name is the token four below the top and the type is marked
    /// IsReference instead of IsRefCompatible.
    /// </summary>
    public void nameof3()
    {
      CASTVariableDecl oVar = new CASTVariableDecl();
      oVar.Reg = m_arrTokensStack[m_iStackPos - 4].Reg(m_arrTokensStack[m_iStackPos - 1]);
      oVar.OriginalName = m_arrTokensStack[m_iStackPos - 4].ID.Name;
      for (int k = m_iElementsNum - 1; k > -1; k--)
      if (m_arrElements[k].Pos.Index <= oVar.Pos.Index)
      {
        if (m_arrElements[k].Pos.Index == oVar.Pos.Index)
        {
          oVar.Type = (CASTType)m_arrElements[k];
        }
        else
        {
          oVar.Type = (CASTType)m_arrElements[k + 1];
        }
        oVar.Type.InitParent = oVar;
        oVar.Type.IsReference = true;
        oVar.HasParams = m_bArgs;
        for (int m = m_iElementsNum - 1; m > -1; m--)
        if (m_arrElements[m].Pos.Index <= oVar.Type.Pos.Index)
        {
          for (int j = m + 1; j < m_iElementsNum; j++)
          {
            m_arrElements[j].InitParent = m_oName;
            if (!oVar.ArgumentsExists) {
              oVar.Arguments = new CASTExpressionCollection(); }
            oVar.Arguments.Add((CASTExpression)m_arrElements[j]);
            m_arrElements[j].InitParent = oVar;
          }
          m_iElementsNum = m + 1;
          break;
        }
        m_iElementsNum = k + 1;
        break;
      }
      oVar.Reg.PositionEnd = m_iPositionEnd;
      oVar.Reg.LineEnd = m_iLineEnd;
      oVar.Reg.ColumnEnd = m_iColumnEnd;
      AddObject(oVar);
      _code2();
      AddObject(new CASTSimpleReferenceExpr(m_arrTokensStack[m_iStackPos - 4].ID.Name, m_arrTokensStack[m_iStackPos - 4].Pos));
    }
  }
}
