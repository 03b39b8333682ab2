/*
 * Reduce actions for block statements: each method is run when a grammar rule is reduced, and it
 * folds the nodes on the element stack (m_arrElements, counted by m_iElementsNum) into AST nodes
 * for case, loop, foreach, try, lock, begin/checked/unchecked, if/elsif, return, yield and throw.
 * Open blocks are tracked in m_arrStatements, which holds element-stack indexes of block headers,
 * with m_iStatementsNum as its count. A header action such as case0 or choice1 pushes a node and
 * marks it as open. A closing action then moves every element above that mark into the node, sets
 * the node's end position from the token stack (m_arrTokensStack at m_iStackPos), pops the mark
 * and cuts the element stack back. Whether the closed node keeps its old slot or is pushed again
 * through AddObject differs by method, so the element count each one leaves behind is part of its
 * contract.
 */
using Clarion;
using ClarionCompiler.AST;

namespace ClarionCompiler.SyntaxAnalyzer
{
    public partial class CAnalyzer
    {
        /// <summary>
        /// Closes a case block: elements above the open case header become its default statements,
        /// and the case node keeps its own stack slot instead of being pushed again.
        /// </summary>
        public void stmtcase()
        {
            // At least two open marks are required, so these closing actions never pop the bottom
            // mark.
            if (m_iStatementsNum > 1)
            {
                CASTElement oCaseElement = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
                if (oCaseElement is CASTCaseStmt)
                {
                    CASTCaseStmt oCase = (CASTCaseStmt)oCaseElement;
                    // Example: case header at index 5 and an element count of 9 puts elements 6, 7
                    // and 8 into DefaultStatements, then the count becomes 6 so the case stays at
                    // index 5.
                    for (int i = m_arrStatements[m_iStatementsNum - 1] + 1; i < m_iElementsNum; i++)
                    {
                        // Each child is given m_oName as parent before AddChild and the case node
                        // after it, so the case node is the parent it ends up with.
                        m_arrElements[i].InitParent = m_oName;
                        if (!oCase.DefaultStatementsExists)
                        {
                            oCase.DefaultStatements = new CASTStatementCollection();
                        }
                        oCase.DefaultStatements.AddChild(m_arrElements[i]);
                        m_arrElements[i].InitParent = oCase;
                    }

                    // The end of the case region is taken from the token on top of the token
                    // stack, which is the token that closes the block.
                    oCase.Reg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
                    oCase.Reg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
                    oCase.Reg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;

                    m_iStatementsNum--;
                    // Cutting back to the header index and then adding one keeps the case node on
                    // the stack as the newest element, without calling AddObject.
                    m_iElementsNum = m_arrStatements[m_iStatementsNum];
                    m_iElementsNum++;
                }
            }
        }

        /// <summary>
        /// Closes a plain loop: every element above the loop header becomes a loop child, the stack
        /// is cut back to the header slot, and the loop is then pushed again through AddObject.
        /// </summary>
        public void stmtloop()
        {
            if (m_iStatementsNum > 1)
            {
                if (m_arrElements[m_arrStatements[m_iStatementsNum - 1]] is CASTLoopStmt)
                {
                    CASTLoopStmt oLoop = (CASTLoopStmt)m_arrElements[m_arrStatements[m_iStatementsNum - 1]];

                    // Children are added in stack order, so the loop body keeps the source order
                    // of its statements.
                    for (int i = m_arrStatements[m_iStatementsNum - 1] + 1; i < m_iElementsNum; i++)
                    {
                        m_arrElements[i].InitParent = m_oName;
                        oLoop.AddChild(m_arrElements[i]);
                        m_arrElements[i].InitParent = oLoop;
                    }

                    oLoop.Reg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
                    oLoop.Reg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
                    oLoop.Reg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;

                    m_iStatementsNum--;
                    // After the cut the count equals the header index, so the header slot is free
                    // and AddObject can put the finished loop back in it.
                    m_iElementsNum = m_arrStatements[m_iStatementsNum];

                    AddObject(oLoop);
                }
            }
        }

        /// <summary>
        /// Closes a loop ending in an UNTIL condition. The top element is the condition, and the
        /// elements between the header and it form the body.
        /// </summary>
        public void stmtloopuntil()
        {
            if (m_iStatementsNum > 1)
            {
                CASTElement oLoopElement = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
                if (oLoopElement is CASTLoopStmt)
                {
                    CASTLoopStmt oLoop = (CASTLoopStmt)oLoopElement;

                    // The bound is count minus one, so the condition on top of the stack is left
                    // out of the body.
                    for (int i = m_arrStatements[m_iStatementsNum - 1] + 1; i < m_iElementsNum - 1; i++)
                    {
                        m_arrElements[i].InitParent = m_oName;
                        oLoop.AddChild(m_arrElements[i]);
                        m_arrElements[i].InitParent = oLoop;
                    }

                    // The until condition is wrapped in a Not operator and stored as
                    // PostWhileExpr, so "until x" is kept as "while not x".
                    CASTUnaryOperatorExpr oExpr = new CASTUnaryOperatorExpr((CASTExpression)m_arrElements[m_iElementsNum - 1], EASTUnaryOperatorType.Not);
                    // The new Not node has no token of its own, so its position is built from the
                    // loop's region.
                    oExpr.Pos = new CASTPosition(oLoop.Reg);
                    oExpr.InitParent = oLoop;
                    oLoop.PostWhileExpr = oExpr;

                    // The loop region ends where the condition ends, not at a closing token.
                    oLoop.Reg.PositionEnd = m_arrElements[m_iElementsNum - 1].Reg.PositionEnd;
                    oLoop.Reg.LineEnd = m_arrElements[m_iElementsNum - 1].Reg.LineEnd;
                    oLoop.Reg.ColumnEnd = m_arrElements[m_iElementsNum - 1].Reg.ColumnEnd;

                    m_iStatementsNum--;
                    m_iElementsNum = m_arrStatements[m_iStatementsNum];

                    AddObject(oLoop);
                }
            }
        }

        /// <summary>
        /// Closes a loop ending in a WHILE condition. This matches stmtloopuntil except that the
        /// condition is stored unchanged as PostWhileExpr.
        /// </summary>
        public void stmtloopwhile()
        {
            if (m_iStatementsNum > 1)
            {
                CASTElement oLoopElement = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
                if (oLoopElement is CASTLoopStmt)
                {
                    CASTLoopStmt oLoop = (CASTLoopStmt)oLoopElement;

                    for (int i = m_arrStatements[m_iStatementsNum - 1] + 1; i < m_iElementsNum - 1; i++)
                    {
                        m_arrElements[i].InitParent = m_oName;
                        oLoop.AddChild(m_arrElements[i]);
                        m_arrElements[i].InitParent = oLoop;
                    }

                    // An unchecked cast: the element on top must be an expression here.
                    oLoop.PostWhileExpr = (CASTExpression)m_arrElements[m_iElementsNum - 1];
                    oLoop.PostWhileExpr.InitParent = oLoop;

                    oLoop.Reg.PositionEnd = oLoop.PostWhileExpr.Reg.PositionEnd;
                    oLoop.Reg.LineEnd = oLoop.PostWhileExpr.Reg.LineEnd;
                    oLoop.Reg.ColumnEnd = oLoop.PostWhileExpr.Reg.ColumnEnd;

                    m_iStatementsNum--;
                    m_iElementsNum = m_arrStatements[m_iStatementsNum];

                    AddObject(oLoop);
                }
            }
        }

        /// <summary>
        /// Builds a return with no value, whose region is just the single token on top of the token
        /// stack.
        /// </summary>
        public void stmtreturn0()
        {
            CASTReturnStmt oReturn = new CASTReturnStmt(null);
            oReturn.Reg = m_arrTokensStack[m_iStackPos].Reg(m_arrTokensStack[m_iStackPos]);
            AddObject(oReturn);
        }

        /// <summary>
        /// Builds a return with a value. The operation runs only when the top element is an
        /// expression, and otherwise the stacks are left as they are.
        /// </summary>
        public void stmtreturn1()
        {
            CASTElement oExpr = m_arrElements[m_iElementsNum - 1];
            if (oExpr is CASTExpression)
            {
                CASTReturnStmt oReturn = new CASTReturnStmt((CASTExpression)oExpr);
                // The region runs from the token below the top, the return keyword, to the top
                // token.
                oReturn.Reg = m_arrTokensStack[m_iStackPos - 1].Reg(m_arrTokensStack[m_iStackPos]);
                
                // ConvertToValue copies m_bRetVal as it stands now, and yield0 clears that flag,
                // so where this runs relative to yield0 affects the node.
                oReturn.ConvertToValue = m_bRetVal;

                // The expression is popped because the return node now owns it.
                m_iElementsNum--;
                AddObject(oReturn);
            }
        }

        /// <summary>
        /// Sets the state for an enumerator body: m_bRetVal is cleared and m_bEnumerator is set, so
        /// return and yield nodes built afterwards get ConvertToValue false.
        /// </summary>
        public void yield0()
        {
            m_bRetVal = false;
            m_bEnumerator = true;
        }

        /// <summary>
        /// Builds a yield that may carry an expression, and reports
        /// elemLanguageConstructInvalidContext at the top element's position for this form.
        /// </summary>
        public void stmtyield0()
        {
            CASTYieldStmt oYield = null;

            CASTElement oExpr = m_arrElements[m_iElementsNum - 1];
            // Only an expression on top is used as the yield value and popped. Any other top
            // element is left on the stack, and the yield gets no value.
            if (oExpr is CASTExpression)
            {
                oYield = new CASTYieldStmt((CASTExpression)oExpr);
                oYield.ConvertToValue = m_bRetVal;
                m_iElementsNum--;
            }
            else
            {
                oYield = new CASTYieldStmt(null);
            }
            oYield.Reg = m_arrTokensStack[m_iStackPos - 1].Reg(m_arrTokensStack[m_iStackPos]);
            // The error is reported in both branches, whether or not an expression was taken.
            CError.Report(ErrorCode.elemLanguageConstructInvalidContext, oExpr.Pos);
            AddObject(oYield);
        }

        /// <summary>
        /// Builds a yield with no value, spanning the top two tokens, and changes nothing on the
        /// element stack.
        /// </summary>
        public void stmtyield1()
        {
            CASTYieldStmt oYield = new CASTYieldStmt(null);
            oYield.Reg = m_arrTokensStack[m_iStackPos - 1].Reg(m_arrTokensStack[m_iStackPos]);
            oYield.ConvertToValue = m_bRetVal;

            AddObject(oYield);
        }

        /// <summary>
        /// Builds a yield carrying the top expression. It does nothing unless the top element is an
        /// expression.
        /// </summary>
        public void stmtyield2()
        {
            CASTElement oExpr = m_arrElements[m_iElementsNum - 1];
            if (oExpr is CASTExpression)
            {
                CASTYieldStmt oYield = new CASTYieldStmt((CASTExpression)oExpr);
                oYield.Reg = m_arrTokensStack[m_iStackPos - 1].Reg(m_arrTokensStack[m_iStackPos]);

                oYield.ConvertToValue = m_bRetVal;

                m_iElementsNum--;
                AddObject(oYield);
            }
        }

        /// <summary>
        /// Builds a throw with no operand. It acts only when the top token is THROW.
        /// </summary>
        public void stmtthrow0()
        {
            if (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.THROW)
            {
                CASTThrowStatement oThrowStmt = new CASTThrowStatement();
                // The region starts at the THROW token and ends at the stored end position fields
                // (m_iPositionEnd, m_iLineEnd, m_iColumnEnd).
                oThrowStmt.Reg = m_arrTokensStack[m_iStackPos].Reg(m_iPositionEnd, m_iLineEnd, m_iColumnEnd);

                AddObject(oThrowStmt);
            }
        }

        /// <summary>
        /// Builds a throw with an operand. THROW must be one token below the top, and the top
        /// element is cast to an expression without a check.
        /// </summary>
        public void stmtthrow1()
        {
            if (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.THROW)
            {
                CASTThrowStatement oThrowStmt = new CASTThrowStatement((CASTExpression)m_arrElements[m_iElementsNum - 1]);
                oThrowStmt.Reg = m_arrTokensStack[m_iStackPos - 1].Reg(m_iPositionEnd, m_iLineEnd, m_iColumnEnd);

                m_iElementsNum--;
                AddObject(oThrowStmt);
            }
        }

        /// <summary>
        /// Closes a BEGIN, CHECKED or UNCHECKED block. It scans down from the top of the element
        /// stack for the first node of those kinds whose start token is the token three places
        /// below the top of the token stack.
        /// </summary>
        public void stmtbegin()
        {
            for (int i = m_iElementsNum - 1; i > -1; i--)
            {
                if (m_arrElements[i] is CASTBeginEndStmt)
                {
                    CASTBeginEndStmt oBEStmt = (CASTBeginEndStmt)m_arrElements[i];
                    // Matching by token index means a block node of the same kind that belongs to
                    // a different header is skipped, and the scan goes on deeper.
                    if (oBEStmt.Pos.Index == m_arrTokensStack[m_iStackPos - 3].Index)
                    {
                        // Every element above the matched node becomes its child, in stack order.
                        for (int j = i + 1; j < m_iElementsNum; j++)
                        {
                            m_arrElements[j].InitParent = m_oName;
                            oBEStmt.AddChild(m_arrElements[j]);

                            m_arrElements[j].InitParent = oBEStmt;
                        }

                        oBEStmt.Reg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
                        oBEStmt.Reg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
                        oBEStmt.Reg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;

                        // Keeping count at i+1 leaves the block node in its slot as the newest
                        // element. If nothing matches, the stacks are left as they are.
                        m_iElementsNum = i + 1;
                        break;
                    }
                }
                else if (m_arrElements[i] is CASTCheckedStmt)
                {
                    CASTCheckedStmt oCheckedStmt = (CASTCheckedStmt)m_arrElements[i];
                    // Same token-index match as the BEGIN branch.
                    if (oCheckedStmt.Pos.Index == m_arrTokensStack[m_iStackPos - 3].Index)
                    {
                        for (int j = i + 1; j < m_iElementsNum; j++)
                        {
                            m_arrElements[j].InitParent = m_oName;
                            oCheckedStmt.AddChild(m_arrElements[j]);

                            m_arrElements[j].InitParent = oCheckedStmt;
                        }

                        oCheckedStmt.Reg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
                        oCheckedStmt.Reg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
                        oCheckedStmt.Reg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;

                        m_iElementsNum = i + 1;
                        break;
                    }
                }
                else if (m_arrElements[i] is CASTUncheckedStmt)
                {
                    CASTUncheckedStmt oUncheckedStmt = (CASTUncheckedStmt)m_arrElements[i];
                    // Same token-index match as the BEGIN branch.
                    if (oUncheckedStmt.Pos.Index == m_arrTokensStack[m_iStackPos - 3].Index)
                    {
                        for (int j = i + 1; j < m_iElementsNum; j++)
                        {
                            m_arrElements[j].InitParent = m_oName;
                            oUncheckedStmt.AddChild(m_arrElements[j]);

                            m_arrElements[j].InitParent = oUncheckedStmt;
                        }

                        oUncheckedStmt.Reg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
                        oUncheckedStmt.Reg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
                        oUncheckedStmt.Reg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;

                        m_iElementsNum = i + 1;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Closes a foreach block. It works like stmtloop: the body is gathered above the header
        /// mark, the mark is popped, and the node is pushed again through AddObject.
        /// </summary>
        public void stmtforeach()
        {
            if (m_iStatementsNum > 1)
            {
                // The header's variable and container were already attached by foreachhd, so only
                // body elements remain above the mark here.
                CASTElement oForEachElm = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
                if (oForEachElm is CASTForEachStmt)
                {
                    CASTForEachStmt oForEach = (CASTForEachStmt)oForEachElm;

                    for (int i = m_arrStatements[m_iStatementsNum - 1] + 1; i < m_iElementsNum; i++)
                    {
                        m_arrElements[i].InitParent = m_oName;
                        oForEach.AddChild(m_arrElements[i]);
                        m_arrElements[i].InitParent = oForEach;
                    }

                    oForEach.Reg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
                    oForEach.Reg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
                    oForEach.Reg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;

                    m_iStatementsNum--;
                    m_iElementsNum = m_arrStatements[m_iStatementsNum];

                    AddObject(oForEach);
                }
            }
        }

        /// <summary>
        /// Closes a LOCK block. It finds the nearest lock node whose position matches the line and
        /// column of the token three places below the top of the token stack.
        /// </summary>
        public void stmtlock()
        {
            for (int i = m_iElementsNum - 1; i > -1; i--)
            {
                if (m_arrElements[i] is CASTLockStmt)
                {
                    CASTLockStmt oLockStmt = (CASTLockStmt)m_arrElements[i];
                    // Unlike stmtbegin, this match compares line and column rather than token
                    // index.
                    if (m_arrTokensStack[m_iStackPos - 3].Column == oLockStmt.Pos.Column &&
                        m_arrTokensStack[m_iStackPos - 3].Line == oLockStmt.Pos.Line)
                    {
                        for (int j = i + 1; j < m_iElementsNum; j++)
                        {
                            m_arrElements[j].InitParent = m_oName;
                            oLockStmt.AddChild(m_arrElements[j]);

                            m_arrElements[j].InitParent = oLockStmt;
                        }

                        oLockStmt.Reg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
                        oLockStmt.Reg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
                        oLockStmt.Reg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;

                        // The lock node keeps its slot and its body becomes its children. With no
                        // match, nothing changes.
                        m_iElementsNum = i + 1;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Closes a try block. It sets the end position, moves at most one element, the top one,
        /// into FinallyStatements, then pops the mark while keeping the try node on the stack.
        /// </summary>
        public void stmttry()
        {
            if (m_iStatementsNum > 1)
            {
                if (m_arrElements[m_arrStatements[m_iStatementsNum - 1]] is CASTTryCatchFinallyStmt)
                {
                    CASTTryCatchFinallyStmt oTryCatchFinallyStmt = (CASTTryCatchFinallyStmt)m_arrElements[m_arrStatements[m_iStatementsNum - 1]];

                    oTryCatchFinallyStmt.Reg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
                    oTryCatchFinallyStmt.Reg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
                    oTryCatchFinallyStmt.Reg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;

                    // If the try node itself is on top, there is nothing to move into finally.
                    if (m_arrElements[m_iElementsNum - 1] != oTryCatchFinallyStmt)
                    {
                        m_arrElements[m_iElementsNum - 1].InitParent = m_oName;

                        if (!oTryCatchFinallyStmt.FinallyStatementsExists)
                        {
                            oTryCatchFinallyStmt.FinallyStatements = new CASTStatementCollection();
                        }
                        oTryCatchFinallyStmt.FinallyStatements.AddChild(m_arrElements[m_iElementsNum - 1]);
                        m_arrElements[m_iElementsNum - 1].InitParent = oTryCatchFinallyStmt;
                    }

                    m_iStatementsNum--;
                    m_iElementsNum = m_arrStatements[m_iStatementsNum];
                    // As in stmtcase, the count becomes header index plus one, so the try node
                    // stays as the newest element.
                    m_iElementsNum++;
                }
            }
        }

        /// <summary>
        /// Builds a default-of expression when the token three places below the top is DEFAULTOF. A
        /// type on top of the element stack is attached and popped if there is one.
        /// </summary>
        public void defaultof()
        {
            if (m_arrTokensStack[m_iStackPos - 3].Kind == LexemEnum.DEFAULTOF)
            {
                CASTDefaultExpr oDefOfExpr = new CASTDefaultExpr();
                oDefOfExpr.Reg = m_arrTokensStack[m_iStackPos - 3].Reg(m_iPositionEnd, m_iLineEnd, m_iColumnEnd);

                // Without a CASTType on top, the node is pushed with no Type, and the top element
                // is left in place.
                if (m_arrElements[m_iElementsNum - 1] is CASTType)
                {
                    oDefOfExpr.Type = (CASTType)m_arrElements[m_iElementsNum - 1];
                    m_iElementsNum--;
                }

                AddObject(oDefOfExpr);
            }
        }

        /// <summary>
        /// Attaches a foreach header. The top element is the container expression and the one below
        /// it is the loop variable, and both must be expressions for the node under the open mark
        /// to take them.
        /// </summary>
        public void foreachhd()
        {
            if (m_iStatementsNum > 1)
            {
                CASTElement oForEachElm = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
                // Example: with count 10, the container is element 9 and the variable is element
                // 8.
                CASTElement oCollection = m_arrElements[m_iElementsNum - 1];
                CASTElement oVariable = m_arrElements[m_iElementsNum - 2];

                if ((oForEachElm is CASTForEachStmt) && (oCollection is CASTExpression) && (oVariable is CASTExpression))
                {
                    CASTForEachStmt oForEach = (CASTForEachStmt)oForEachElm;
                    CASTExpression oContainer = (CASTExpression)oCollection;
                    CASTExpression oVarExpr = (CASTExpression)oVariable;

                    oForEach.VarExpr = oVarExpr;
                    oForEach.ContainerExpr = oContainer;

                    oForEach.Reg.PositionEnd = oContainer.Reg.PositionEnd;
                    oForEach.Reg.LineEnd = oContainer.Reg.LineEnd;
                    oForEach.Reg.ColumnEnd = oContainer.Reg.ColumnEnd;

                    oVarExpr.InitParent = oForEach;
                    oContainer.InitParent = oForEach;

                    // Both header expressions are popped. The foreach node stays at its mark,
                    // ready for body statements.
                    m_iElementsNum -= 2;
                }
            }
        }

        /// <summary>
        /// Attaches a lock expression. The top expression is popped first, and then the new top is
        /// checked for a lock node.
        /// </summary>
        public void lockhd0()
        {
            if (m_arrElements[m_iElementsNum - 1] is CASTExpression)
            {
                CASTExpression oExpr = (CASTExpression)m_arrElements[m_iElementsNum - 1];
                // The pop happens before the lock check, so the expression leaves the stack even
                // when no lock node lies below it.
                m_iElementsNum--;
                if (m_arrElements[m_iElementsNum - 1] is CASTLockStmt)
                {
                    CASTLockStmt oLock = (CASTLockStmt)m_arrElements[m_iElementsNum - 1];

                    oExpr.InitParent = oLock;
                    oLock.Expr = oExpr;

                    oLock.Reg.PositionEnd = oExpr.Reg.PositionEnd;
                    oLock.Reg.LineEnd = oExpr.Reg.LineEnd;
                    oLock.Reg.ColumnEnd = oExpr.Reg.ColumnEnd;
                }
            }
        }

        /// <summary>
        /// Starts an IF by pushing an empty if node spanning the top token. Its condition and
        /// branches are filled in by later actions.
        /// </summary>
        public void if0()
        {
            CASTIfStmt oIf = new CASTIfStmt();
            oIf.Reg = m_arrTokensStack[m_iStackPos].Reg(m_arrTokensStack[m_iStackPos]);

            AddObject(oIf);
        }

        /// <summary>
        /// Sets the condition of the nearest if node on the stack from the top element.
        /// </summary>
        public void if1()
        {
            for (int i = m_iElementsNum - 1; i > -1; i--)
            {
                if (m_arrElements[i] is CASTIfStmt)
                {
                    CASTIfStmt oIf = (CASTIfStmt)m_arrElements[i];

                    // The top element is cast to an expression without a check.
                    oIf.Condition = (CASTExpression)m_arrElements[m_iElementsNum - 1];
                    oIf.Condition.InitParent = oIf;
                    // Everything above the if node is dropped, since the condition is now owned by
                    // the if node.
                    m_iElementsNum = i + 1;

                    break;
                }
            }
        }

        /// <summary>
        /// Closes an IF. It finds the nearest if node whose line and column match the token two
        /// places below the top, and puts the statement elements above it into TrueStatements.
        /// </summary>
        public void ifstmt0()
        {
            for (int i = m_iElementsNum - 1; i > -1; i--)
            {
                if (m_arrElements[i] is CASTIfStmt)
                {
                    CASTIfStmt oIf = (CASTIfStmt)m_arrElements[i];
                    // The line and column match picks the if that owns this closing token even
                    // when nested if nodes sit higher on the stack.
                    if (m_arrTokensStack[m_iStackPos - 2].Column == oIf.Pos.Column &&
                        m_arrTokensStack[m_iStackPos - 2].Line == oIf.Pos.Line)
                    {
                        for (int j = i + 1; j < m_iElementsNum; j++)
                        {
                            // Only CASTStatement elements become true-branch statements. Other
                            // elements above the if node are dropped by the cut that follows.
                            if (m_arrElements[j] is CASTStatement)
                            {
                                m_arrElements[j].InitParent = m_oName;

                                if (!oIf.TrueStatementsExists)
                                {
                                    oIf.TrueStatements = new CASTStatementCollection();
                                }
                                oIf.TrueStatements.Add((CASTStatement)m_arrElements[j]);
                                m_arrElements[j].InitParent = oIf;
                            }
                        }

                        // The if node keeps its slot. If no if matches, the stacks are left
                        // unchanged.
                        m_iElementsNum = i + 1;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the first ELSIF after an IF: a new if node is made from the top token and placed
        /// in the false branch of the if whose position matches the token one below the top.
        /// </summary>
        public void elsif1()
        {
            for (int i = m_iElementsNum - 1; i > -1; i--)
            {
                if (m_arrElements[i] is CASTIfStmt)
                {
                    CASTIfStmt oIfElement = (CASTIfStmt)m_arrElements[i];

                    // The match by line and column of the token before ELSIF selects the if being
                    // continued.
                    if (m_arrTokensStack[m_iStackPos - 1].Column == oIfElement.Pos.Column &&
                        m_arrTokensStack[m_iStackPos - 1].Line == oIfElement.Pos.Line)
                    {
                        CASTIfStmt oIf = new CASTIfStmt();
                        oIf.Reg = m_arrTokensStack[m_iStackPos].Reg(m_arrTokensStack[m_iStackPos]);
                        oIf.InitParent = m_oName;

                        if (!oIfElement.FalseStatementsExists)
                        {
                            oIfElement.FalseStatements = new CASTStatementCollection();
                        }
                        // Each ELSIF is chained as a nested if inside the previous if's
                        // FalseStatements.
                        oIfElement.FalseStatements.Add(oIf);
                        oIf.InitParent = oIfElement;

                        // The new if is also pushed, so its condition and statements build up
                        // above it on the stack.
                        AddObject(oIf);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles a later ELSIF: after the outer if is matched, the if directly above it, the
        /// previous ELSIF, gets the new if in its false branch.
        /// </summary>
        public void elsif2()
        {
            for (int i = m_iElementsNum - 1; i > -1; i--)
            {
                if (m_arrElements[i] is CASTIfStmt)
                {
                    CASTIfStmt oIf = (CASTIfStmt)m_arrElements[i];
                    if (m_arrTokensStack[m_iStackPos - 1].Column == oIf.Pos.Column &&
                        m_arrTokensStack[m_iStackPos - 1].Line == oIf.Pos.Line)
                    {
                        // This relies on the previous ELSIF node sitting right at i+1, as elsif1
                        // or an earlier elsif2 left it.
                        oIf = (CASTIfStmt)m_arrElements[i + 1];

                        CASTIfStmt oNewIf = new CASTIfStmt();
                        oNewIf.Reg = m_arrTokensStack[m_iStackPos].Reg(m_arrTokensStack[m_iStackPos]);
                        oNewIf.InitParent = m_oName;

                        if (!oIf.FalseStatementsExists)
                        {
                            oIf.FalseStatements = new CASTStatementCollection();
                        }
                        oIf.FalseStatements.Add(oNewIf);
                        oNewIf.InitParent = oIf;

                        // Cutting to i+1 removes the previous ELSIF and its contents from the
                        // stack, since it is already reachable through FalseStatements. The new if
                        // is then pushed above the outer if.
                        m_iElementsNum = i + 1;
                        AddObject(oNewIf);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same closing logic as ifstmt0, for another form of the if rule. The matching token is
        /// two places below the top.
        /// </summary>
        public void ifstmt1()
        {
            for (int i = m_iElementsNum - 1; i > -1; i--)
            {
                if (m_arrElements[i] is CASTIfStmt)
                {
                    CASTIfStmt oIf = (CASTIfStmt)m_arrElements[i];
                    if (m_arrTokensStack[m_iStackPos - 2].Column == oIf.Pos.Column && 
                        m_arrTokensStack[m_iStackPos - 2].Line == oIf.Pos.Line)
                    {
                        for (int j = i + 1; j < m_iElementsNum; j++)
                        {
                            if (m_arrElements[j] is CASTStatement)
                            {
                                m_arrElements[j].InitParent = m_oName;

                                if (!oIf.TrueStatementsExists)
                                {
                                    oIf.TrueStatements = new CASTStatementCollection();
                                }
                                oIf.TrueStatements.Add((CASTStatement)m_arrElements[j]);
                                m_arrElements[j].InitParent = oIf;
                            }
                        }

                        m_iElementsNum = i + 1;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same closing logic as ifstmt0 and ifstmt1, for a third form of the if rule.
        /// </summary>
        public void ifstmt2()
        {
            for (int i = m_iElementsNum - 1; i > -1; i--)
            {
                if (m_arrElements[i] is CASTIfStmt)
                {
                    CASTIfStmt oIf = (CASTIfStmt)m_arrElements[i];
                    if (m_arrTokensStack[m_iStackPos - 2].Column == oIf.Pos.Column &&
                        m_arrTokensStack[m_iStackPos - 2].Line == oIf.Pos.Line)
                    {
                        for (int j = i + 1; j < m_iElementsNum; j++)
                        {
                            if (m_arrElements[j] is CASTStatement)
                            {
                                m_arrElements[j].InitParent = m_oName;

                                if (!oIf.TrueStatementsExists)
                                {
                                    oIf.TrueStatements = new CASTStatementCollection();
                                }
                                oIf.TrueStatements.Add((CASTStatement)m_arrElements[j]);
                                m_arrElements[j].InitParent = oIf;
                            }
                        }

                        m_iElementsNum = i + 1;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Starts a CASE: the case node is pushed, and its stack position is marked as an open
        /// block with AddStatement, using what AddObject returns.
        /// </summary>
        public void case0()
        {
            CASTCaseStmt oCase = new CASTCaseStmt();
            oCase.Reg = m_arrTokensStack[m_iStackPos].Reg(m_arrTokensStack[m_iStackPos]);

            AddStatement(AddObject(oCase));
        }

        /// <summary>
        /// Sets the selector expression of the nearest case node from the elements above it, then
        /// cuts the stack back to the case node.
        /// </summary>
        public void case1()
        {
            for (int i = m_iElementsNum - 1; i > -1; i--)
            {
                if (m_arrElements[i] is CASTCaseStmt)
                {
                    CASTCaseStmt oCase = (CASTCaseStmt)m_arrElements[i];

                    // Each element above the case node is reparented and assigned to Expr in turn,
                    // so Expr ends as the topmost one.
                    for (int j = i + 1; j < m_iElementsNum; j++)
                    {
                        m_arrElements[j].InitParent = oCase;
                        oCase.Expr = (CASTExpression)m_arrElements[j];
                    }

                    m_iElementsNum = i + 1;
                    break;
                }
            }
        }

        /// <summary>
        /// Closes an OF or OROF clause. The top mark must hold the clause and the mark below it the
        /// case node.
        /// </summary>
        public void case2()
        {
            if (m_iStatementsNum > 1)
            {
                // The clause's mark is one level below the top of m_arrStatements, and the case's
                // mark is two levels below.
                CASTElement oCondition = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
                CASTElement oCase = m_arrElements[m_arrStatements[m_iStatementsNum - 2]];

                if (oCase is CASTCaseStmt)
                {
                    CASTCaseStmt oCaseStmt = (CASTCaseStmt)oCase;

                    // An OF clause takes the elements above it as children and is appended to the
                    // case's Conditions.
                    if (oCondition is CASTOfClause)
                    {
                        CASTOfClause oOf = (CASTOfClause)oCondition;

                        for (int i = m_arrStatements[m_iStatementsNum - 1] + 1; i < m_iElementsNum; i++)
                        {
                            m_arrElements[i].InitParent = m_oName;
                            oOf.AddChild(m_arrElements[i]);

                            m_arrElements[i].InitParent = oOf;
                        }

                        oOf.InitParent = m_oName;

                        if (!oCaseStmt.ConditionsExists)
                        {
                            oCaseStmt.Conditions = new CASTOfClauseCollection();
                        }
                        oCaseStmt.Conditions.Add(oOf);

                        oOf.InitParent = oCase;
                    }
                    else
                    {
                        // An OROF clause is attached to the most recent OF clause in Conditions.
                        // With no conditions, nothing is attached.
                        if (oCaseStmt.Conditions.Count > 0)
                        {
                            CASTOfClause oOf = (CASTOfClause)oCaseStmt.Conditions[oCaseStmt.Conditions.Count - 1];
                            if (oCondition is CASTOrOfClause)
                            {
                                CASTOrOfClause oOrOf = (CASTOrOfClause)oCondition;

                                for (int i = m_arrStatements[m_iStatementsNum - 1] + 1; i < m_iElementsNum; i++)
                                {
                                    m_arrElements[i].InitParent = m_oName;
                                    oOrOf.AddChild(m_arrElements[i]);

                                    m_arrElements[i].InitParent = oOrOf;
                                }

                                oOrOf.InitParent = m_oName;

                                if (!oOf.OrOfsExists)
                                {
                                    oOf.OrOfs = new CASTOrOfClauseCollection();
                                }
                                oOf.OrOfs.Add(oOrOf);

                                oOrOf.InitParent = oOf;
                            }
                        }
                    }

                    m_iStatementsNum--;
                    // Cutting to the clause's index drops the clause and its body from the stack,
                    // since the case node now owns them. Example: clause mark at 5 and count 8
                    // leaves count 5.
                    m_iElementsNum = m_arrStatements[m_iStatementsNum];
                }
            }
        }

        /// <summary>
        /// Opens an OF or OROF clause from the selector expression on top, when the top mark is a
        /// case node.
        /// </summary>
        public void choice1()
        {
            if (m_iStatementsNum > 1)
            {
                CASTElement oExpr = m_arrElements[m_iElementsNum - 1];
                CASTElement oCase = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];

                if ((oExpr is CASTExpression) && (oCase is CASTCaseStmt))
                {
                    CASTCaseStmt oCaseStmt = (CASTCaseStmt)oCase;
                    CASTElement oNewExpr;
                    // The clause is OF when the token before the expression is OF, or when the
                    // case has no conditions yet. In that second case a first clause is always an
                    // OF, even after an OROF token.
                    if ((m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.OF) || (oCaseStmt.Conditions.Count == 0))
                    {
                        CASTOfClause oOf = new CASTOfClause();
                        oOf.Pos = m_arrTokensStack[m_iStackPos - 1].Pos;
                        oExpr.InitParent = oOf;
                        oOf.TestExpr = (CASTExpression)oExpr;

                        oNewExpr = oOf;
                    }
                    else if (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.OROF)
                    {
                        CASTOrOfClause oOrOf = new CASTOrOfClause();
                        oOrOf.Pos = m_arrTokensStack[m_iStackPos - 1].Pos;
                        oExpr.InitParent = oOrOf;
                        oOrOf.TestExpr = (CASTExpression)oExpr;

                        oNewExpr = oOrOf;
                    }
                    else
                    {
                        // Any other token leaves both stacks unchanged.
                        return;
                    }

                    oNewExpr.Reg = m_arrTokensStack[m_iStackPos - 1].Reg(m_iPositionEnd, m_iLineEnd, m_iColumnEnd);
                    // The test expression is popped, and the clause is pushed and marked as an
                    // open block, so case2 can later gather its statements and close it.
                    m_iElementsNum--;

                    AddStatement(AddObject(oNewExpr));
                }
            }
        }
    }
}
