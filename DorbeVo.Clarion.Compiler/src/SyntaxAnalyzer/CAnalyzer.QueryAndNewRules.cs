/*
 * Supplies reduce actions for the syntax analyzer that turn the top of the element stack into
 * query, lambda, type-test, conversion, typeof and object-creation nodes. Each action reads
 * elements from m_arrElements, whose live count is m_iElementsNum, and reads token positions from
 * m_arrTokensStack at offsets below m_iStackPos that match the rule it serves. Most actions first
 * check the runtime types of the top elements and return unchanged on a mismatch. They then lower
 * m_iElementsNum past what they consumed and hand the new node to AddObject. m_arrStatements holds
 * element indexes marking where an open query or object creation begins, and the query, expnew and
 * newtype actions read or move these marks. Where the number of elements is not fixed, an action
 * scans down for the last element whose source index lies at or before a given token or node, and
 * treats every element above it as part of the construct.
 */
using ClarionCompiler.AST;
using System;
using System.Collections;

namespace ClarionCompiler.SyntaxAnalyzer
{
  public partial class CAnalyzer : CASTElement
  {
    /// <summary>
    /// Reduces a declaration and the type above it into an ASTQueryType. The top element becomes Id
    /// and the one under it Opt, both are popped, and the position comes from the token one below
    /// the stack top.
    /// </summary>
    public void typeopt1()
    {
      if (!(this.m_arrElements[this.m_iElementsNum - 1] is CASTType) || !(this.m_arrElements[this.m_iElementsNum - 2] is CASTParameterDecl))
        return;
      ASTQueryType node = new ASTQueryType();
      node.Pos = this.m_arrTokensStack[this.m_iStackPos - 1].Pos;
      node.Id = (CASTType) this.m_arrElements[this.m_iElementsNum - 1];
      node.Opt = (CASTParameterDecl) this.m_arrElements[this.m_iElementsNum - 2];
      this.m_iElementsNum -= 2;
      this.AddObject(node);
    }

    /// <summary>
    /// Leaves the from node in place and calls AddStatement with its index, which opens the mark
    /// that selectorgroup and querybody0 use to find where this query's clauses start.
    /// </summary>
    public void queryfrom()
    {
      if (!(this.m_arrElements[this.m_iElementsNum - 1] is ASTQueryFrom))
        return;
      this.AddStatement(this.m_iElementsNum - 1);
    }

    /// <summary>
    /// Wraps the finished select in the first ASTQueryBody of the query. The final increment moves
    /// the innermost statement mark from the from node up to this body, so a later selectorgroup
    /// for an into continuation collects clauses above the body rather than above the from.
    /// </summary>
    public void querybody0()
    {
      if (!(this.m_arrElements[this.m_iElementsNum - 1] is ASTQuerySelect))
        return;
      ASTQueryBody node = new ASTQueryBody();
      node.Pos = this.m_arrElements[this.m_iElementsNum - 1].Pos;
      node.Select = (ASTQuerySelect) this.m_arrElements[this.m_iElementsNum - 1];
      --this.m_iElementsNum;
      this.AddObject(node);
      ++this.m_arrStatements[this.m_iStatementsNum - 1];
    }

    /// <summary>
    /// Handles a continuation when the stack holds a body, an into identifier and the
    /// continuation's select. The identifier is stored as IntoID on the last body of the chain, and
    /// a new body for the select is linked after it. Only the identifier and the select are popped,
    /// so the first body stays on top and stands for the whole chain.
    /// </summary>
    public void querybody1()
    {
      if (!(this.m_arrElements[this.m_iElementsNum - 3] is ASTQueryBody) || !(this.m_arrElements[this.m_iElementsNum - 2] is CASTType) || !(this.m_arrElements[this.m_iElementsNum - 1] is ASTQuerySelect))
        return;
      ASTQueryBody prev = (ASTQueryBody) this.m_arrElements[this.m_iElementsNum - 3];
      ASTQueryBody next = new ASTQueryBody();
      next.Pos = this.m_arrElements[this.m_iElementsNum - 3].Pos;
      next.Select = (ASTQuerySelect) this.m_arrElements[this.m_iElementsNum - 1];
      // Walks to the tail so repeated continuations extend one linked list; a second continuation
      // passes two bodies and links a third.
      while (prev.Next != null)
        prev = prev.Next;
      prev.IntoID = (CASTType) this.m_arrElements[this.m_iElementsNum - 2];
      prev.Next = next;
      this.m_iElementsNum -= 2;
    }

    /// <summary>
    /// Gathers the clauses that precede a select into that select's BodyClauses, reading from just
    /// above the innermost statement mark. Elements of other kinds in that range are dropped
    /// without being added.
    /// </summary>
    public void selectorgroup()
    {
      if (!(this.m_arrElements[this.m_iElementsNum - 1] is ASTQuerySelect))
        return;
      ASTQuerySelect node = (ASTQuerySelect) this.m_arrElements[this.m_iElementsNum - 1];
      --this.m_iElementsNum;
      // Example: with the mark at 4 (moved onto a body by querybody0) and the continuation
      // identifier at 5, iFirstClause goes from 5 to 6, and clauses are read from 6 up. For a
      // query's first select, the mark sits on the from node and reading starts right above it.
      int iFirstClause = this.m_arrStatements[this.m_iStatementsNum - 1] + 1;
      if (this.m_arrElements[iFirstClause] is CASTType)
        ++iFirstClause;
      for (int index = iFirstClause; index < this.m_iElementsNum; ++index)
      {
        if (this.m_arrElements[index] is ASTQueryClause)
          node.BodyClauses.Add((ASTQueryClause) this.m_arrElements[index]);
      }
      // Cutting the count to iFirstClause keeps a skipped identifier below the select handed to
      // AddObject, which is the body, identifier, select layout that querybody1 checks for.
      this.m_iElementsNum = iFirstClause;
      this.AddObject(node);
    }

    /// <summary>
    /// Builds a from clause from the range type lying under the source expression and pops both;
    /// the position is read from the token three below the stack top.
    /// </summary>
    public void from()
    {
      if (!(this.m_arrElements[this.m_iElementsNum - 1] is CASTExpression) || !(this.m_arrElements[this.m_iElementsNum - 2] is ASTQueryType))
        return;
      ASTQueryFrom node = new ASTQueryFrom();
      node.Pos = this.m_arrTokensStack[this.m_iStackPos - 3].Pos;
      node.InExpr = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 1];
      node.Type = (ASTQueryType) this.m_arrElements[this.m_iElementsNum - 2];
      this.m_iElementsNum -= 2;
      this.AddObject(node);
    }

    /// <summary>
    /// Builds a let clause that binds the identifier under the top to the expression on top; both
    /// are popped.
    /// </summary>
    public void let()
    {
      if (!(this.m_arrElements[this.m_iElementsNum - 1] is CASTExpression) || !(this.m_arrElements[this.m_iElementsNum - 2] is CASTType))
        return;
      ASTQueryLet node = new ASTQueryLet();
      node.Pos = this.m_arrTokensStack[this.m_iStackPos - 3].Pos;
      node.Expr = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 1];
      node.Id = (CASTType) this.m_arrElements[this.m_iElementsNum - 2];
      this.m_iElementsNum -= 2;
      this.AddObject(node);
    }

    /// <summary>
    /// Wraps the top expression as the where condition, positioned at the token one below the top.
    /// </summary>
    public void where()
    {
      if (!(this.m_arrElements[this.m_iElementsNum - 1] is CASTExpression))
        return;
      ASTQueryWhere node = new ASTQueryWhere();
      node.Pos = this.m_arrTokensStack[this.m_iStackPos - 1].Pos;
      node.Expr = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 1];
      --this.m_iElementsNum;
      this.AddObject(node);
    }

    /// <summary>
    /// Requires the range type plus three expressions, read from the top down as the equals, on and
    /// in expressions, and pops all four. The position comes from the token seven below the top.
    /// </summary>
    public void joinin()
    {
      if (!(this.m_arrElements[this.m_iElementsNum - 1] is CASTExpression) || !(this.m_arrElements[this.m_iElementsNum - 2] is CASTExpression) || (!(this.m_arrElements[this.m_iElementsNum - 3] is CASTExpression) || !(this.m_arrElements[this.m_iElementsNum - 4] is ASTQueryType)))
        return;
      ASTQueryJoin node = new ASTQueryJoin();
      node.Pos = this.m_arrTokensStack[this.m_iStackPos - 7].Pos;
      node.EqualsExpr = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 1];
      node.OnExpr = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 2];
      node.InExpr = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 3];
      node.Type = (ASTQueryType) this.m_arrElements[this.m_iElementsNum - 4];
      this.m_iElementsNum -= 4;
      this.AddObject(node);
    }

    /// <summary>
    /// Uses the same layout as joinin with the into identifier pushed last, so five elements are
    /// popped and the position is read nine tokens below the top.
    /// </summary>
    public void joininto()
    {
      if (!(this.m_arrElements[this.m_iElementsNum - 1] is CASTType) || !(this.m_arrElements[this.m_iElementsNum - 2] is CASTExpression) || (!(this.m_arrElements[this.m_iElementsNum - 3] is CASTExpression) || !(this.m_arrElements[this.m_iElementsNum - 4] is CASTExpression)) || !(this.m_arrElements[this.m_iElementsNum - 5] is ASTQueryType))
        return;
      ASTQueryJoinInto node = new ASTQueryJoinInto();
      node.Pos = this.m_arrTokensStack[this.m_iStackPos - 9].Pos;
      node.IntoID = (CASTType) this.m_arrElements[this.m_iElementsNum - 1];
      node.EqualsExpr = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 2];
      node.OnExpr = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 3];
      node.InExpr = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 4];
      node.Type = (ASTQueryType) this.m_arrElements[this.m_iElementsNum - 5];
      this.m_iElementsNum -= 5;
      this.AddObject(node);
    }

    /// <summary>
    /// Collects every element above the last one starting at or before the orderby token into
    /// Orderings, in stack order. Example: slots 0, 1 and 2 with source indexes 3, 10 and 14 and
    /// the token at 8 give index1 = 0. The elements at 10 and 14 become orderings and the count
    /// drops to 1. If no element qualifies, the loop ends without adding a node or changing the
    /// stack.
    /// </summary>
    public void orderby()
    {
      ASTQueryOrderBy node = new ASTQueryOrderBy();
      node.Pos = this.m_arrTokensStack[this.m_iStackPos - 1].Pos;
      for (int index1 = this.m_iElementsNum - 1; index1 > -1; --index1)
      {
        if (this.m_arrElements[index1].Pos.Index <= this.m_arrTokensStack[this.m_iStackPos - 1].Index)
        {
          for (int index2 = index1 + 1; index2 < this.m_iElementsNum; ++index2)
            node.Orderings.Add((ASTQueryOrdering) this.m_arrElements[index2]);
          this.m_iElementsNum = index1 + 1;
          this.AddObject(node);
          break;
        }
      }
    }

    /// <summary>
    /// Wraps the key expression in an ordering that sets neither Ascending nor Descending;
    /// ordering1 and ordering2 differ from it only by setting one of those flags.
    /// </summary>
    public void ordering0()
    {
      if (!(this.m_arrElements[this.m_iElementsNum - 1] is CASTExpression))
        return;
      ASTQueryOrdering node = new ASTQueryOrdering();
      node.Pos = this.m_arrElements[this.m_iElementsNum - 1].Pos;
      node.Expr = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 1];
      --this.m_iElementsNum;
      this.AddObject(node);
    }

    /// <summary>
    /// Same as ordering0, but marks the key Ascending.
    /// </summary>
    public void ordering1()
    {
      if (!(this.m_arrElements[this.m_iElementsNum - 1] is CASTExpression))
        return;
      ASTQueryOrdering node = new ASTQueryOrdering();
      node.Pos = this.m_arrElements[this.m_iElementsNum - 1].Pos;
      node.Expr = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 1];
      node.Ascending = true;
      --this.m_iElementsNum;
      this.AddObject(node);
    }

    /// <summary>
    /// Same as ordering0, but marks the key Descending.
    /// </summary>
    public void ordering2()
    {
      if (!(this.m_arrElements[this.m_iElementsNum - 1] is CASTExpression))
        return;
      ASTQueryOrdering node = new ASTQueryOrdering();
      node.Pos = this.m_arrElements[this.m_iElementsNum - 1].Pos;
      node.Expr = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 1];
      node.Descending = true;
      --this.m_iElementsNum;
      this.AddObject(node);
    }

    /// <summary>
    /// Wraps the top expression as the select projection, positioned at the token one below the
    /// top.
    /// </summary>
    public void selectclause()
    {
      if (!(this.m_arrElements[this.m_iElementsNum - 1] is CASTExpression))
        return;
      ASTQuerySelect node = new ASTQuerySelect();
      node.Pos = this.m_arrTokensStack[this.m_iStackPos - 1].Pos;
      node.Expr = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 1];
      --this.m_iElementsNum;
      this.AddObject(node);
    }

    /// <summary>
    /// The grouped expression lies under the key, so ByExpr takes the top element and Expr the one
    /// below; both are popped.
    /// </summary>
    public void groupclause()
    {
      if (!(this.m_arrElements[this.m_iElementsNum - 1] is CASTExpression) || !(this.m_arrElements[this.m_iElementsNum - 2] is CASTExpression))
        return;
      ASTQueryGroup node = new ASTQueryGroup();
      node.Pos = this.m_arrTokensStack[this.m_iStackPos - 3].Pos;
      node.ByExpr = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 1];
      node.Expr = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 2];
      this.m_iElementsNum -= 2;
      this.AddObject(node);
    }

    /// <summary>
    /// Touches no element; it only flags the token at m_iStackPos itself, not one below it as the
    /// other actions read, as a lambda.
    /// </summary>
    public void lambda0()
    {
      this.m_arrTokensStack[this.m_iStackPos].Lambda = true;
    }

    /// <summary>
    /// Pops the body expression, then takes the parameter declarations above the last element that
    /// starts at or before the lambda's position as its parameters. Elements of other kinds in that
    /// range are dropped when the count is cut to index1 + 1. If no element qualifies, the node is
    /// still added with no parameter collection, and the stack below the body is left as is.
    /// </summary>
    public void exprlambda()
    {
      if (!(this.m_arrElements[this.m_iElementsNum - 1] is CASTExpression))
        return;
      --this.m_iElementsNum;
      // The lambda's position, read four tokens below the top, also serves as the boundary for
      // finding its parameters.
      CASTLambdaExpr node = new CASTLambdaExpr(this.m_arrTokensStack[this.m_iStackPos - 4].Pos);
      node.BodyExpr = (CASTExpression) this.m_arrElements[this.m_iElementsNum];
      for (int index1 = this.m_iElementsNum - 1; index1 > -1; --index1)
      {
        if (this.m_arrElements[index1].Pos.Index <= node.Pos.Index)
        {
          for (int index2 = index1 + 1; index2 < this.m_iElementsNum; ++index2)
          {
            if (this.m_arrElements[index2] is CASTParameterDecl)
            {
              CASTParameterDecl element = (CASTParameterDecl) this.m_arrElements[index2];
              // A declaration without a name holds only a type, so that type's name becomes the
              // parameter name and the parameter is left with no type.
              if (element.OriginalName == null)
              {
                element.OriginalName = element.Type.OriginalName;
                element.Type = null;
              }
              // The parameter ends up parented to the lambda node; the collection is created only
              // when the first parameter is added.
              element.InitParent = this.m_oName;
              if (!node.ParametersExists)
                node.Parameters = new CASTParameterCollection();
              node.Parameters.Add(element);
              element.InitParent = node;
            }
          }
          this.m_iElementsNum = index1 + 1;
          break;
        }
      }
      this.AddObject(node);
    }

    /// <summary>
    /// Builds a conversion when the token one below the top is as or tryas, or a type test when it
    /// is is; any other token leaves the stack unchanged. expas2, expas3 and expas4 do the same
    /// with the keyword two, four and five tokens down, and differ only in the flags set on the
    /// target type.
    /// </summary>
    public void expas1()
    {
      if (!(this.m_arrElements[this.m_iElementsNum - 2] is CASTExpression))
        return;
      if (this.m_arrTokensStack[this.m_iStackPos - 1].Kind == LexemEnum.AS || this.m_arrTokensStack[this.m_iStackPos - 1].Kind == LexemEnum.TRYAS)
      {
        CASTExpression elementsNum = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 2];
        CASTConvertExpr node = new CASTConvertExpr(elementsNum);
        node.Pos = new Clarion.CASTPosition(elementsNum.Pos);
        // Strict is false for as and true for tryas.
        node.Strict = this.m_arrTokensStack[this.m_iStackPos - 1].Kind != LexemEnum.AS;
        // The node copies the operand's position, so the scan normally stops at the operand, whose
        // index is equal, and the element right above it is the target type. Example: operand at
        // slot 6, type at 7, count 8: index becomes 6, the count is cut to 7 and then to 6, so the
        // new node reuses the operand's slot.
        for (int index = this.m_iElementsNum - 1; index > -1; --index)
        {
          if (this.m_arrElements[index].Pos.Index <= node.Pos.Index)
          {
            node.Type = (CASTType) this.m_arrElements[index + 1];
            node.Type.InitParent = node;
            node.Type.IsRefCompatible = true;
            this.m_iElementsNum = index + 1;
            break;
          }
        }
        --this.m_iElementsNum;
        this.AddObject(node);
      }
      else
      {
        // In this branch the target type receives no flags, unlike the conversion branch, which
        // marks it reference-compatible.
        if (this.m_arrTokensStack[this.m_iStackPos - 1].Kind != LexemEnum.IS)
          return;
        CASTExpression elementsNum = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 2];
        CASTIsExpr node = new CASTIsExpr(elementsNum);
        node.Pos = new Clarion.CASTPosition(elementsNum.Pos);
        for (int index = this.m_iElementsNum - 1; index > -1; --index)
        {
          if (this.m_arrElements[index].Pos.Index <= node.Pos.Index)
          {
            node.Type = (CASTType) this.m_arrElements[index + 1];
            node.Type.InitParent = node;
            this.m_iElementsNum = index + 1;
            break;
          }
        }
        --this.m_iElementsNum;
        this.AddObject(node);
      }
    }

    /// <summary>
    /// The keyword is two tokens below the top; both the conversion and the type-test branch mark
    /// the target type as a reference.
    /// </summary>
    public void expas2()
    {
      if (!(this.m_arrElements[this.m_iElementsNum - 2] is CASTExpression))
        return;
      if (this.m_arrTokensStack[this.m_iStackPos - 2].Kind == LexemEnum.AS || this.m_arrTokensStack[this.m_iStackPos - 2].Kind == LexemEnum.TRYAS)
      {
        CASTExpression elementsNum = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 2];
        CASTConvertExpr node = new CASTConvertExpr(elementsNum);
        node.Pos = new Clarion.CASTPosition(elementsNum.Pos);
        node.Strict = this.m_arrTokensStack[this.m_iStackPos - 2].Kind != LexemEnum.AS;
        for (int index = this.m_iElementsNum - 1; index > -1; --index)
        {
          if (this.m_arrElements[index].Pos.Index <= node.Pos.Index)
          {
            node.Type = (CASTType) this.m_arrElements[index + 1];
            node.Type.InitParent = node;
            node.Type.IsReference = true;
            this.m_iElementsNum = index + 1;
            break;
          }
        }
        --this.m_iElementsNum;
        this.AddObject(node);
      }
      else
      {
        if (this.m_arrTokensStack[this.m_iStackPos - 2].Kind != LexemEnum.IS)
          return;
        CASTExpression elementsNum = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 2];
        CASTIsExpr node = new CASTIsExpr(elementsNum);
        node.Pos = new Clarion.CASTPosition(elementsNum.Pos);
        for (int index = this.m_iElementsNum - 1; index > -1; --index)
        {
          if (this.m_arrElements[index].Pos.Index <= node.Pos.Index)
          {
            node.Type = (CASTType) this.m_arrElements[index + 1];
            node.Type.InitParent = node;
            node.Type.IsReference = true;
            this.m_iElementsNum = index + 1;
            break;
          }
        }
        --this.m_iElementsNum;
        this.AddObject(node);
      }
    }

    /// <summary>
    /// The keyword is four tokens below the top; in both branches the type becomes an array
    /// reference whose Dimensions come from the IntData of the token two below the top.
    /// </summary>
    public void expas3()
    {
      if (!(this.m_arrElements[this.m_iElementsNum - 2] is CASTExpression))
        return;
      if (this.m_arrTokensStack[this.m_iStackPos - 4].Kind == LexemEnum.AS || this.m_arrTokensStack[this.m_iStackPos - 4].Kind == LexemEnum.TRYAS)
      {
        CASTExpression elementsNum = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 2];
        CASTConvertExpr node = new CASTConvertExpr(elementsNum);
        node.Pos = new Clarion.CASTPosition(elementsNum.Pos);
        node.Strict = this.m_arrTokensStack[this.m_iStackPos - 4].Kind != LexemEnum.AS;
        for (int index = this.m_iElementsNum - 1; index > -1; --index)
        {
          if (this.m_arrElements[index].Pos.Index <= node.Pos.Index)
          {
            node.Type = (CASTType) this.m_arrElements[index + 1];
            node.Type.InitParent = node;
            node.Type.IsArrayReference = true;
            node.Type.Dimensions = this.m_arrTokensStack[this.m_iStackPos - 2].IntData;
            this.m_iElementsNum = index + 1;
            break;
          }
        }
        --this.m_iElementsNum;
        this.AddObject(node);
      }
      else
      {
        if (this.m_arrTokensStack[this.m_iStackPos - 4].Kind != LexemEnum.IS)
          return;
        CASTExpression elementsNum = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 2];
        CASTIsExpr node = new CASTIsExpr(elementsNum);
        node.Pos = new Clarion.CASTPosition(elementsNum.Pos);
        for (int index = this.m_iElementsNum - 1; index > -1; --index)
        {
          if (this.m_arrElements[index].Pos.Index <= node.Pos.Index)
          {
            node.Type = (CASTType) this.m_arrElements[index + 1];
            node.Type.InitParent = node;
            node.Type.IsArrayReference = true;
            node.Type.Dimensions = this.m_arrTokensStack[this.m_iStackPos - 2].IntData;
            this.m_iElementsNum = index + 1;
            break;
          }
        }
        --this.m_iElementsNum;
        this.AddObject(node);
      }
    }

    /// <summary>
    /// The keyword is five tokens below the top; the type is marked as both a reference and an
    /// array reference, with Dimensions read as in expas3.
    /// </summary>
    public void expas4()
    {
      if (!(this.m_arrElements[this.m_iElementsNum - 2] is CASTExpression))
        return;
      if (this.m_arrTokensStack[this.m_iStackPos - 5].Kind == LexemEnum.AS || this.m_arrTokensStack[this.m_iStackPos - 5].Kind == LexemEnum.TRYAS)
      {
        CASTExpression elementsNum = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 2];
        CASTConvertExpr node = new CASTConvertExpr(elementsNum);
        node.Pos = new Clarion.CASTPosition(elementsNum.Pos);
        node.Strict = this.m_arrTokensStack[this.m_iStackPos - 5].Kind != LexemEnum.AS;
        for (int index = this.m_iElementsNum - 1; index > -1; --index)
        {
          if (this.m_arrElements[index].Pos.Index <= node.Pos.Index)
          {
            node.Type = (CASTType) this.m_arrElements[index + 1];
            node.Type.InitParent = node;
            node.Type.IsReference = true;
            node.Type.IsArrayReference = true;
            node.Type.Dimensions = this.m_arrTokensStack[this.m_iStackPos - 2].IntData;
            this.m_iElementsNum = index + 1;
            break;
          }
        }
        --this.m_iElementsNum;
        this.AddObject(node);
      }
      else
      {
        if (this.m_arrTokensStack[this.m_iStackPos - 5].Kind != LexemEnum.IS)
          return;
        CASTExpression elementsNum = (CASTExpression) this.m_arrElements[this.m_iElementsNum - 2];
        CASTIsExpr node = new CASTIsExpr(elementsNum);
        node.Pos = new Clarion.CASTPosition(elementsNum.Pos);
        for (int index = this.m_iElementsNum - 1; index > -1; --index)
        {
          if (this.m_arrElements[index].Pos.Index <= node.Pos.Index)
          {
            node.Type = (CASTType) this.m_arrElements[index + 1];
            node.Type.InitParent = node;
            node.Type.IsReference = true;
            node.Type.IsArrayReference = true;
            node.Type.Dimensions = this.m_arrTokensStack[this.m_iStackPos - 2].IntData;
            this.m_iElementsNum = index + 1;
            break;
          }
        }
        --this.m_iElementsNum;
        this.AddObject(node);
      }
    }

    /// <summary>
    /// Appends one more extent to the ExtDims of the target type of the conversion on top, taking
    /// the value from the integer token two below the top. If the top element is not a conversion,
    /// nothing happens.
    /// </summary>
    public void expas5()
    {
      CASTElement element = this.m_arrElements[this.m_iElementsNum - 1];
      if (!(element is CASTConvertExpr))
        return;
      CASTConvertExpr castConvertExpr = (CASTConvertExpr) this.m_arrElements[this.m_iElementsNum - 1];
      // Example: null becomes a one-slot array, while [2] grows to [2, 0] through Array.Resize,
      // which copies into a new array that has to be assigned back. The last slot then takes the
      // token's value, for example [2, 3].
      if (castConvertExpr.Type.ExtDims == null)
      {
        castConvertExpr.Type.ExtDims = new int[1];
      }
      else
      {
        int[] extDims = castConvertExpr.Type.ExtDims;
        Array.Resize<int>(ref extDims, extDims.Length + 1);
        castConvertExpr.Type.ExtDims = extDims;
      }
      castConvertExpr.Type.ExtDims[castConvertExpr.Type.ExtDims.Length - 1] = this.m_arrTokensStack[this.m_iStackPos - 2].IntData;
    }

    /// <summary>
    /// Turns the parameter declaration on top into a typeof expression over its type, positioned at
    /// the token one below the top. The node is added before the ByRef check, so a by-reference
    /// declaration reports UnexpectedToken at the top token while the node stays in place.
    /// </summary>
    public void exptypeof1()
    {
      CASTElement element = this.m_arrElements[this.m_iElementsNum - 1];
      if (!(element is CASTParameterDecl))
        return;
      CASTParameterDecl castParameterDecl = (CASTParameterDecl) this.m_arrElements[this.m_iElementsNum - 1];
      CASTTypeOfExpr node = new CASTTypeOfExpr(castParameterDecl.Type);
      node.Pos = this.m_arrTokensStack[this.m_iStackPos - 1].Pos;
      --this.m_iElementsNum;
      this.AddObject(node);
      if (!castParameterDecl.ByRef)
        return;
      Clarion.CASTPosition pos = this.m_arrTokensStack[this.m_iStackPos].Pos;
      Clarion.CError.Report(Clarion.ErrorCode.UnexpectedToken, pos, new string[0]);
    }

    /// <summary>
    /// Same as exptypeof1 for a longer rule: the node takes its position three tokens down, and a
    /// ByRef error points at the token one below the top.
    /// </summary>
    public void exptypeof2()
    {
      CASTElement element = this.m_arrElements[this.m_iElementsNum - 1];
      if (!(element is CASTParameterDecl))
        return;
      CASTParameterDecl castParameterDecl = (CASTParameterDecl) this.m_arrElements[this.m_iElementsNum - 1];
      CASTTypeOfExpr node = new CASTTypeOfExpr(castParameterDecl.Type);
      node.Pos = this.m_arrTokensStack[this.m_iStackPos - 3].Pos;
      --this.m_iElementsNum;
      this.AddObject(node);
      if (!castParameterDecl.ByRef)
        return;
      Clarion.CASTPosition pos = this.m_arrTokensStack[this.m_iStackPos - 1].Pos;
      Clarion.CError.Report(Clarion.ErrorCode.UnexpectedToken, pos, new string[0]);
    }

    /// <summary>
    /// Closes an object creation. When an inner statement mark exists and its element is a
    /// CASTObjectCreateExpr, the mark is popped and the stack is cut so that node is on top.
    /// Example: marks [0, 5] with 9 elements become marks [0] with 6 elements, element 5 on top.
    /// Requiring more than one mark keeps the outermost mark in place.
    /// </summary>
    public void expnew1()
    {
      if (this.m_iStatementsNum <= 1 || !(this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]] is CASTObjectCreateExpr))
        return;
      --this.m_iStatementsNum;
      this.m_iElementsNum = this.m_arrStatements[this.m_iStatementsNum];
      ++this.m_iElementsNum;
    }

    public void expnew2()
    {
      if (this.m_iStatementsNum <= 1)
        return;
      CASTElement element = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
      if (!(element is CASTObjectCreateExpr))
        return;
      CASTObjectCreateExpr objectCreateExpr = (CASTObjectCreateExpr) element;
      // Before closing as expnew1 does, records the end position, line and column of the current
      // token in the node's Reg, so its span reaches through that token.
      objectCreateExpr.Reg.PositionEnd = this.m_arrTokensStack[this.m_iStackPos].PositionEnd;
      objectCreateExpr.Reg.LineEnd = this.m_arrTokensStack[this.m_iStackPos].LineEnd;
      objectCreateExpr.Reg.ColumnEnd = this.m_arrTokensStack[this.m_iStackPos].ColumnEnd;
      --this.m_iStatementsNum;
      this.m_iElementsNum = this.m_arrStatements[this.m_iStatementsNum];
      ++this.m_iElementsNum;
    }

    public void newtype0()
    {
    }

    /// <summary>
    /// Fills in the innermost object creation without passing a new node to AddObject. The element
    /// just above the creation node becomes its type, marked reference-compatible. Every element
    /// above the last one starting at or before the token one below the top becomes a constructor
    /// argument.
    /// </summary>
    public void newtype1()
    {
      if (this.m_iStatementsNum <= 1)
        return;
      CASTElement element = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
      if (!(element is CASTObjectCreateExpr))
        return;
      CASTObjectCreateExpr parent = (CASTObjectCreateExpr) element;
      for (int index1 = this.m_iElementsNum - 1; index1 > -1; --index1)
      {
        if (this.m_arrElements[index1].Pos.Index <= parent.Pos.Index)
        {
          parent.Type = (CASTType) this.m_arrElements[index1 + 1];
          parent.Type.InitParent = parent;
          parent.Type.IsRefCompatible = true;
          for (int index2 = this.m_iElementsNum - 1; index2 > -1; --index2)
          {
            if (this.m_arrElements[index2].Pos.Index <= this.m_arrTokensStack[this.m_iStackPos - 1].Index)
            {
              for (int index3 = index2 + 1; index3 < this.m_iElementsNum; ++index3)
              {
                // Each argument ends with the creation node as its parent; the collection is
                // created only when the first argument is added.
                this.m_arrElements[index3].InitParent = this.m_oName;
                if (!parent.ParametersExists)
                  parent.Parameters = new CASTExpressionCollection();
                // Arguments are cast to CASTExpression, so a non-expression element in this range
                // throws InvalidCastException.
                parent.Parameters.Add((CASTExpression) this.m_arrElements[index3]);
                this.m_arrElements[index3].InitParent = parent;
              }
              this.m_iElementsNum = index2 + 1;
              break;
            }
          }
          // Sets the count to just above the creation node, which removes the type too. Example:
          // creation at 5, type at 6, arguments at 7 and 8: index1 = 5, and the count ends at 6
          // with the creation node on top for expnew1 or expnew2.
          this.m_iElementsNum = index1 + 1;
          break;
        }
      }
    }

    /// <summary>
    /// Same as newtype1, except the type is marked as a reference instead of reference-compatible.
    /// </summary>
    public void newtype2()
    {
      if (this.m_iStatementsNum <= 1)
        return;
      CASTElement element = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
      if (!(element is CASTObjectCreateExpr))
        return;
      CASTObjectCreateExpr parent = (CASTObjectCreateExpr) element;
      for (int index1 = this.m_iElementsNum - 1; index1 > -1; --index1)
      {
        if (this.m_arrElements[index1].Pos.Index <= parent.Pos.Index)
        {
          parent.Type = (CASTType) this.m_arrElements[index1 + 1];
          parent.Type.InitParent = parent;
          parent.Type.IsReference = true;
          for (int index2 = this.m_iElementsNum - 1; index2 > -1; --index2)
          {
            if (this.m_arrElements[index2].Pos.Index <= this.m_arrTokensStack[this.m_iStackPos - 1].Index)
            {
              for (int index3 = index2 + 1; index3 < this.m_iElementsNum; ++index3)
              {
                this.m_arrElements[index3].InitParent = this.m_oName;
                if (!parent.ParametersExists)
                  parent.Parameters = new CASTExpressionCollection();
                parent.Parameters.Add((CASTExpression) this.m_arrElements[index3]);
                this.m_arrElements[index3].InitParent = parent;
              }
              this.m_iElementsNum = index2 + 1;
              break;
            }
          }
          this.m_iElementsNum = index1 + 1;
          break;
        }
      }
    }

    /// <summary>
    /// Same as newtype1, except the argument boundary is the token two below the top instead of
    /// one.
    /// </summary>
    public void newtype3()
    {
      if (this.m_iStatementsNum <= 1)
        return;
      CASTElement element = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
      if (!(element is CASTObjectCreateExpr))
        return;
      CASTObjectCreateExpr parent = (CASTObjectCreateExpr) element;
      for (int index1 = this.m_iElementsNum - 1; index1 > -1; --index1)
      {
        if (this.m_arrElements[index1].Pos.Index <= parent.Pos.Index)
        {
          parent.Type = (CASTType) this.m_arrElements[index1 + 1];
          parent.Type.InitParent = parent;
          parent.Type.IsRefCompatible = true;
          for (int index2 = this.m_iElementsNum - 1; index2 > -1; --index2)
          {
            if (this.m_arrElements[index2].Pos.Index <= this.m_arrTokensStack[this.m_iStackPos - 2].Index)
            {
              for (int index3 = index2 + 1; index3 < this.m_iElementsNum; ++index3)
              {
                this.m_arrElements[index3].InitParent = this.m_oName;
                if (!parent.ParametersExists)
                  parent.Parameters = new CASTExpressionCollection();
                parent.Parameters.Add((CASTExpression) this.m_arrElements[index3]);
                this.m_arrElements[index3].InitParent = parent;
              }
              this.m_iElementsNum = index2 + 1;
              break;
            }
          }
          this.m_iElementsNum = index1 + 1;
          break;
        }
      }
    }
  }
}
