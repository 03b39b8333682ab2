/*
 * Builds AST nodes from the top of two stacks: tokens in m_arrTokensStack, read at fixed offsets
 * below m_iStackPos, and elements in m_arrElements, whose live count is m_iElementsNum. Each
 * method finds its operands by comparing element positions (Pos.Index) with token indices or
 * marker indices such as m_iIndexLPAR. It removes them by lowering m_iElementsNum, attaches them
 * as children through InitParent, and pushes the combined node with AddObject. The nodes built are
 * names with indices and arguments, slices, labels, assignment forms, EQUATE definitions, calls,
 * BREAK, CYCLE, DO, EXIT and GOTO statements, and the false branches of IF statements. Operands
 * are found by position rather than by count, so the scans stop in the right place only while the
 * element stack holds nodes in source order.
 */
#line 1 "CAnalyzer.cs"
namespace ClarionCompiler.SyntaxAnalyzer
{
#line 1247 "CAnalyzer.cs"
    using Clarion;
    using ClarionCompiler.AST;
    
    
    public partial class CAnalyzer : CASTElement
    {
        /// <summary>
        /// Builds a variable declaration from three tokens. The name token is six below the top of
        /// the token stack, the region runs from that token to the token three below, and the
        /// dimension count comes from the IntData of the token two below. It pushes the declaration
        /// and then a simple reference expression pointing at it, so the element stack ends with
        /// the declaration followed by a reference of the same name.
        /// </summary>
        public void nameof4()
        {
            CASTVariableDecl oVariable = new CASTVariableDecl();

            oVariable.Reg = m_arrTokensStack[(this.m_iStackPos - 6)].Reg(this.m_arrTokensStack[(this.m_iStackPos - 3)]);
            oVariable.OriginalName = m_arrTokensStack[(this.m_iStackPos - 6)].ID.Name;

            // Scans the element stack from the top for the first element starting at or before the
            // declaration. An exact position match means that element is the type; otherwise the
            // type is the element just above it. For example, with the declaration at index 40 and
            // elements at 35 and 42, the scan stops at 35 and takes the element at 42.
            for (int i = (m_iElementsNum - 1); (i > -1); i = (i - 1))
            {
                if ((m_arrElements[i].Pos.Index <= oVariable.Pos.Index))
                {
                    if ((m_arrElements[i].Pos.Index == oVariable.Pos.Index))
                    {
                        oVariable.Type = ((CASTType)(m_arrElements[i]));
                    }
                    else
                    {
                        oVariable.Type = ((CASTType)(m_arrElements[(i + 1)]));
                    }

                    oVariable.Type.InitParent = oVariable;
                    oVariable.Type.IsReference = true;
                    oVariable.Type.IsArrayReference = true;
                    oVariable.Type.Dimensions = m_arrTokensStack[m_iStackPos - 2].IntData;
                    // Elements above index i are discarded from the stack.
                    m_iElementsNum = (i + 1);

                    break;
                }
            }

            // The end of the declaration's region is overwritten with the current end position,
            // line and column.
            oVariable.Reg.PositionEnd = m_iPositionEnd;
            oVariable.Reg.LineEnd = m_iLineEnd;
            oVariable.Reg.ColumnEnd = m_iColumnEnd;

            this.AddObject(oVariable);

            _code2();

            // The reference reuses the name and position of the declaration's name token and is
            // linked to the declaration through OfVar.
            CASTSimpleReferenceExpr oRefExpr = new CASTSimpleReferenceExpr(m_arrTokensStack[m_iStackPos - 6].ID.Name, m_arrTokensStack[m_iStackPos - 6].Pos);

            oRefExpr.OfVar = oVariable;

            this.AddObject(oRefExpr);
        }

        /// <summary>
        /// Wraps an expression in an index list. The base is the topmost element starting at or
        /// before the token two below the top, and the new node is positioned at the token three
        /// below. Every element above the base becomes an index, in stack order. Nothing happens
        /// when the token three below is null.
        /// </summary>
        public void name2()
        {
            if ((m_arrTokensStack[(this.m_iStackPos - 3)] != null))
            {
                for (int i = (m_iElementsNum - 1); (i > -1); i = (i - 1))
                {
                    if ((m_arrElements[i].Pos.Index <= m_arrTokensStack[(this.m_iStackPos - 2)].Index))
                    {
                        // The element found must be an expression, or the cast throws.
                        CASTWithIndicesExpr oIndicesExpr = new CASTWithIndicesExpr(((CASTExpression)(m_arrElements[i])), m_arrTokensStack[(this.m_iStackPos - 3)].Pos);

                        // Each index is parented first to m_oName and then to the index node, so
                        // it ends up owned by the index node.
                        for (int i2 = (i + 1); (i2 < this.m_iElementsNum); i2 = (i2 + 1))
                        {
                            m_arrElements[i2].InitParent = m_oName;

                            if ((oIndicesExpr.IndicesExists == false))
                                oIndicesExpr.Indices = new CASTExpressionCollection();

                            oIndicesExpr.Indices.Add(((CASTExpression)(m_arrElements[i2])));
                            m_arrElements[i2].InitParent = oIndicesExpr;
                        }

                        // Truncating to i removes the base and all its indices, so one index node
                        // replaces them: stack [A, B, C] with base B becomes [A, B[C]].
                        m_iElementsNum = i;

                        this.AddObject(oIndicesExpr);

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a name with arguments followed by indices, where the index node wraps the
        /// argument node. oFirstExpr is the topmost expression starting at or before the token five
        /// below the top. Elements after the token three below become indices, and the elements
        /// between the base and those become arguments.
        /// </summary>
        public void name3()
        {
            int i = m_iElementsNum;
            CASTExpression oFirstExpr = null;

            // Walks down from the top and skips non-expressions. If no expression qualifies,
            // nothing is built and the stack is left as it was.
            while ((i > 0))
            {
                if (((m_arrElements[(i - 1)] is CASTExpression) &&
                    (m_arrElements[(i - 1)].Pos.Index <= m_arrTokensStack[(this.m_iStackPos - 5)].Index)))
                {
                    oFirstExpr = ((CASTExpression)(m_arrElements[(i - 1)]));

                    break;
                }

                i = (i - 1);
            }

            if ((oFirstExpr != null))
            {
                CASTWithArgumentsExpr oExprWithArgs = new CASTWithArgumentsExpr(oFirstExpr);

                // The argument node takes the position of the token six below; the index node
                // copies its position from the argument node's region.
                oExprWithArgs.Pos = m_arrTokensStack[(this.m_iStackPos - 6)].Pos;

                CASTWithIndicesExpr oIndicesExpr = new CASTWithIndicesExpr(oExprWithArgs, new CASTPosition(oExprWithArgs.Reg));

                // First pass: elements past the token three below are the indices, taken in stack
                // order. The count is then cut to i + 1, so the argument pass below sees only what
                // lies beneath them.
                for (i = (this.m_iElementsNum - 1); (i > -1); i = (i - 1))
                {
                    if ((m_arrElements[i].Pos.Index <= m_arrTokensStack[(this.m_iStackPos - 3)].Index))
                    {
                        for (int i2 = (i + 1); (i2 < this.m_iElementsNum); i2 = (i2 + 1))
                        {
                            m_arrElements[i2].InitParent = m_oName;

                            if ((oIndicesExpr.IndicesExists == false))
                                oIndicesExpr.Indices = new CASTExpressionCollection();

                            oIndicesExpr.Indices.Add(((CASTExpression)(m_arrElements[i2])));
                            m_arrElements[i2].InitParent = oIndicesExpr;
                        }

                        break;
                    }
                }

                m_iElementsNum = (i + 1);

                // Second pass: the elements between oFirstExpr and the cut become arguments, and
                // the count drops to i, which removes oFirstExpr as well. For example, [S, f, a,
                // b, x] with only x past the token three below gives indices (x) and arguments (a,
                // b), then pushes f(a, b)[x] onto [S].
                for (i = (this.m_iElementsNum - 1); (i > -1); i = (i - 1))
                {
                    if ((oFirstExpr.Pos.Index >= m_arrElements[i].Pos.Index))
                    {
                        for (int i2 = (i + 1); (i2 < this.m_iElementsNum); i2 = (i2 + 1))
                        {
                            m_arrElements[i2].InitParent = m_oName;

                            if ((oExprWithArgs.ArgumentsExists == false))
                                oExprWithArgs.Arguments = new CASTExpressionCollection();

                            oExprWithArgs.Arguments.Add(((CASTExpression)(m_arrElements[i2])));
                            m_arrElements[i2].InitParent = oExprWithArgs;
                        }

                        m_iElementsNum = i;

                        break;
                    }
                }

                this.AddObject(oIndicesExpr);
            }
        }

        /// <summary>
        /// Mirror of name3 with the nesting reversed: the argument node wraps the index node, so
        /// the result reads base[indices](args). Both nodes take the position of the token six
        /// below the top.
        /// </summary>
        public void name4()
        {
            int i = m_iElementsNum;
            CASTExpression oFirstExpr = null;

            while ((i > 0))
            {
                if (((m_arrElements[(i - 1)] is CASTExpression) &&
                    (m_arrElements[(i - 1)].Pos.Index <= m_arrTokensStack[(this.m_iStackPos - 5)].Index)))
                {
                    oFirstExpr = ((CASTExpression)(m_arrElements[(i - 1)]));

                    break;
                }

                i = (i - 1);
            }

            if ((oFirstExpr != null))
            {
                CASTWithIndicesExpr oIndicesExpr = new CASTWithIndicesExpr(oFirstExpr, m_arrTokensStack[(this.m_iStackPos - 6)].Pos);

                CASTWithArgumentsExpr oExprWithArgs = new CASTWithArgumentsExpr(oIndicesExpr);

                oExprWithArgs.Pos = m_arrTokensStack[(this.m_iStackPos - 6)].Pos;

                // Here the elements past the token three below become arguments, and the elements
                // between oFirstExpr and them become indices. For example, [S, f, i, j, a] with a
                // past that token yields f[i, j](a) on top of [S].
                for (i = (this.m_iElementsNum - 1); (i > -1); i = (i - 1))
                {
                    if ((m_arrElements[i].Pos.Index <= m_arrTokensStack[(this.m_iStackPos - 3)].Index))
                    {
                        for (int i2 = (i + 1); (i2 < this.m_iElementsNum); i2 = (i2 + 1))
                        {
                            m_arrElements[i2].InitParent = m_oName;

                            if ((oExprWithArgs.ArgumentsExists == false))
                                oExprWithArgs.Arguments = new CASTExpressionCollection();

                            oExprWithArgs.Arguments.Add(((CASTExpression)(m_arrElements[i2])));
                            m_arrElements[i2].InitParent = oExprWithArgs;
                        }

                        break;
                    }
                }

                m_iElementsNum = (i + 1);

                // Cutting to i at the end of this pass removes oFirstExpr along with the indices
                // now owned by the index node.
                for (i = (this.m_iElementsNum - 1); (i > -1); i = (i - 1))
                {
                    if ((oFirstExpr.Pos.Index >= m_arrElements[i].Pos.Index))
                    {
                        for (int i2 = (i + 1); (i2 < this.m_iElementsNum); i2 = (i2 + 1))
                        {
                            m_arrElements[i2].InitParent = m_oName;

                            if ((oIndicesExpr.IndicesExists == false))
                                oIndicesExpr.Indices = new CASTExpressionCollection();

                            oIndicesExpr.Indices.Add(((CASTExpression)(m_arrElements[i2])));
                            m_arrElements[i2].InitParent = oIndicesExpr;
                        }

                        m_iElementsNum = i;

                        break;
                    }
                }

                this.AddObject(oExprWithArgs);
            }
        }

        /// <summary>
        /// Works like name2, except that the index node is positioned at the token five below the
        /// top and no token is checked for null.
        /// </summary>
        public void name5()
        {
            for (int i = (m_iElementsNum - 1); (i > -1); i = (i - 1))
            {
                if ((m_arrElements[i].Pos.Index <= m_arrTokensStack[(this.m_iStackPos - 2)].Index))
                {
                    CASTWithIndicesExpr oIndicesExpr = new CASTWithIndicesExpr(((CASTExpression)(m_arrElements[i])), m_arrTokensStack[(this.m_iStackPos - 5)].Pos);

                    for (int i2 = (i + 1); (i2 < this.m_iElementsNum); i2 = (i2 + 1))
                    {
                        m_arrElements[i2].InitParent = m_oName;

                        if ((oIndicesExpr.IndicesExists == false))
                            oIndicesExpr.Indices = new CASTExpressionCollection();

                        oIndicesExpr.Indices.Add(((CASTExpression)(m_arrElements[i2])));
                        m_arrElements[i2].InitParent = oIndicesExpr;
                    }

                    m_iElementsNum = i;

                    // The base and its indices were removed by the cut above, so only the new
                    // index node stands in their place.
                    this.AddObject(oIndicesExpr);

                    break;
                }
            }
        }

        /// <summary>
        /// Resets the comma counter that exprs2 increments.
        /// </summary>
        public void exprs1()
        {
            m_iCommas = 0;
        }

        /// <summary>
        /// Counts one more comma. When the token just below the top is a colon, it folds the two
        /// topmost expressions into a slice.
        /// </summary>
        public void exprs2()
        {
            m_iCommas = (m_iCommas + 1);

            if ((m_arrTokensStack[(this.m_iStackPos - 1)].Kind == LexemEnum.COLON))
            {
                // Assumes at least two elements are on the stack; with fewer, the index is
                // negative and the array access throws.
                CASTElement oLastElement = m_arrElements[(m_iElementsNum - 1)];
                CASTElement oTempElement = m_arrElements[(this.m_iElementsNum - 2)];

                if (((oLastElement is CASTExpression) &&
                    (oTempElement is CASTExpression)))
                {
                    // For a:b the stack ends with [..., a, b]. a becomes From, b becomes To, the
                    // slice takes a's position, and the two are replaced by the one slice. If
                    // either is not an expression, the stack is left as it was.
                    CASTSliceExpr oNewExpr = new CASTSliceExpr();

                    oNewExpr.Pos = new CASTPosition(oTempElement.Pos);
                    oNewExpr.To = ((CASTExpression)(oLastElement));
                    oNewExpr.From = ((CASTExpression)(oTempElement));

                    oLastElement.InitParent = oNewExpr;
                    oTempElement.InitParent = oNewExpr;

                    m_iElementsNum = (this.m_iElementsNum - 2);

                    this.AddObject(oNewExpr);
                }
            }
        }

        /// <summary>
        /// Attaches a label to the statement on top of the element stack when the token two below
        /// the top is a LABEL with an ID. The labeled node replaces the statement, and its region
        /// covers only the label token; otherwise the stack is untouched.
        /// </summary>
        public void lablstmt()
        {
            CASTElement oLastElement = m_arrElements[(m_iElementsNum - 1)];

            if (((oLastElement is CASTStatement) &&
                ((m_arrTokensStack[(this.m_iStackPos - 2)] != null) &&
                ((m_arrTokensStack[(this.m_iStackPos - 2)].ID != null) &&
                (m_arrTokensStack[(this.m_iStackPos - 2)].Kind == LexemEnum.LABEL)))))
            {
                CASTLabeledStmt oNewStmt = new CASTLabeledStmt(m_arrTokensStack[(this.m_iStackPos - 2)].ID.Name);

                CASTStatement oStmt = ((CASTStatement)(oLastElement));

                oStmt.InitParent = oNewStmt;
                oNewStmt.Statement = oStmt;
                oNewStmt.Reg = m_arrTokensStack[(this.m_iStackPos - 2)].Reg(m_arrTokensStack[(this.m_iStackPos - 2)]);
                m_iElementsNum = (this.m_iElementsNum - 1);

                this.AddObject(oNewStmt);
            }
        }

        /// <summary>
        /// Pushes a labeled statement with no inner statement for the label token just below the
        /// top, with a region covering that token alone.
        /// </summary>
        public void stmtlabel()
        {
            if ((m_arrTokensStack[(this.m_iStackPos - 1)] != null))
            {
                CASTLabeledStmt oNewStmt = new CASTLabeledStmt(m_arrTokensStack[(this.m_iStackPos - 1)].ID.Name);

                oNewStmt.Reg = m_arrTokensStack[(this.m_iStackPos - 1)].Reg(m_arrTokensStack[(this.m_iStackPos - 1)]);

                // Labels whose text contains "__CLN__" are reported with ERR_CSD_IS_UNREACHABLE at
                // the label's position, but the node is still pushed.
                if (oNewStmt.Label.Contains("__CLN__"))
                {
                    CError.Report(ErrorCode.ERR_CSD_IS_UNREACHABLE, oNewStmt.Pos, oNewStmt.Label);
                }

                this.AddObject(oNewStmt);
            }
        }

        /// <summary>
        /// Turns the two topmost expressions into an assignment. The lower one is the target, the
        /// upper one is the value, and the token just below the top decides the kind. If either
        /// element is not an expression, nothing changes.
        /// </summary>
        public void stmtasgn()
        {
            CASTElement oFirstElement = m_arrElements[(this.m_iElementsNum - 1)];
            CASTElement oSecondElement = m_arrElements[(m_iElementsNum - 2)];

            if (((oFirstElement is CASTExpression) &&
                (oSecondElement is CASTExpression)))
            {
                CASTExpression oFirstExpr = ((CASTExpression)(oFirstElement));
                CASTExpression oSecondExpr = ((CASTExpression)(oSecondElement));
                EASTAssignType eAssignType = EASTAssignType.Assign;
                EASTBinaryOperatorType eBinaryOp = EASTBinaryOperatorType.None;

                // Both operands are popped before the kind is worked out; the new statement
                // holding them is pushed in their place.
                m_iElementsNum = (this.m_iElementsNum - 2);

                // AEQ, DAS and COLON set the kind directly; any other token leaves Assign, which
                // is resolved below.
                switch (m_arrTokensStack[m_iStackPos - 1].Kind)
                {
                    case LexemEnum.AEQ:
                        eAssignType = EASTAssignType.Reference;
                        break;
                    case LexemEnum.DAS:
                        eAssignType = EASTAssignType.Deep;
                        break;
                    case LexemEnum.COLON:
                        eAssignType = EASTAssignType.Compatibility;
                        break;
                }

                // A plain EQ turns into Compatibility. Other tokens keep Assign and record an
                // arithmetic operator, so a PLUS token gives Assign with OpType Add. A token not
                // listed keeps Assign with OpType None.
                if ((eAssignType == EASTAssignType.Assign))
                {
                    if ((m_arrTokensStack[m_iStackPos - 1].Kind != LexemEnum.EQ))
                    {
                        switch (m_arrTokensStack[(this.m_iStackPos - 1)].Kind)
                        {
                            case LexemEnum.PLUS:
                                eBinaryOp = EASTBinaryOperatorType.Add;
                                break;
                            case LexemEnum.MINUS:
                                eBinaryOp = EASTBinaryOperatorType.Subtract;
                                break;
                            case LexemEnum.MUL:
                                eBinaryOp = EASTBinaryOperatorType.Multiply;
                                break;
                            case LexemEnum.DIV:
                                eBinaryOp = EASTBinaryOperatorType.Divide;
                                break;
                            case LexemEnum.POW:
                                eBinaryOp = EASTBinaryOperatorType.Power;
                                break;
                            case LexemEnum.MOD:
                                eBinaryOp = EASTBinaryOperatorType.Modulus;
                                break;
                        }
                    }
                    else
                        eAssignType = EASTAssignType.Compatibility;
                }

                CASTAssignStmt oNewStmt = new CASTAssignStmt(oSecondExpr, eAssignType, oFirstExpr);

                // The region starts at the target's position and ends at the current end position,
                // line and column.
                oNewStmt.Reg = new CASTRegion(oSecondExpr.Pos, m_iPositionEnd, m_iLineEnd, m_iColumnEnd);
                oNewStmt.OpType = eBinaryOp;

                this.AddObject(oNewStmt);
            }
        }

        /// <summary>
        /// Uses the same operand handling as stmtasgn to build an assignment of kind Prefix,
        /// without reading any operator token.
        /// </summary>
        public void stmtpref()
        {
            CASTElement oFirstElement = m_arrElements[(this.m_iElementsNum - 1)];
            CASTElement oSecondElement = m_arrElements[(m_iElementsNum - 2)];

            if (((oFirstElement is CASTExpression) &&
                (oSecondElement is CASTExpression)))
            {
                CASTExpression oFirstExpr = ((CASTExpression)(oFirstElement));
                CASTExpression oSecondExpr = ((CASTExpression)(oSecondElement));

                CASTAssignStmt oNewStmt = new CASTAssignStmt(oSecondExpr, EASTAssignType.Prefix, oFirstExpr);

                oNewStmt.Reg = new CASTRegion(oSecondExpr.Pos, m_iPositionEnd, m_iLineEnd, m_iColumnEnd);
                m_iElementsNum = (this.m_iElementsNum - 2);

                this.AddObject(oNewStmt);
            }
        }

        /// <summary>
        /// Same as stmtpref, but the kind is RefPrefix.
        /// </summary>
        public void stmtrefpref()
        {
            CASTElement oFirstElement = m_arrElements[(this.m_iElementsNum - 1)];
            CASTElement oSecondElement = m_arrElements[(m_iElementsNum - 2)];

            if (((oFirstElement is CASTExpression) &&
                (oSecondElement is CASTExpression)))
            {
                CASTExpression oFirstExpr = ((CASTExpression)(oFirstElement));
                CASTExpression oSecondExpr = ((CASTExpression)(oSecondElement));

                CASTAssignStmt oNewStmt = new CASTAssignStmt(oSecondExpr, EASTAssignType.RefPrefix, oFirstExpr);

                oNewStmt.Reg = new CASTRegion(oSecondExpr.Pos, m_iPositionEnd, m_iLineEnd, m_iColumnEnd);
                m_iElementsNum = (this.m_iElementsNum - 2);

                this.AddObject(oNewStmt);
            }
        }

        /// <summary>
        /// Handles a LABEL EQUATE(...) definition. The label is the token two below the top, and
        /// the value is the last expression pushed after m_iIndexLPAR. The method evaluates that
        /// expression, records the equate's kind and value in a CEquateInfo, and registers it
        /// through AddEquate.
        /// </summary>
        private void CheckEq()
        {
            CASTExpression oExpr = null;
            string strLine = string.Empty;

            // The source text of the label's file is looked up in m_htFiles by upper-case file
            // name, and strLine is the slice from the label's start to the current end position.
            // With no file table or no entry, strLine stays empty.
            if (m_htFiles != null)
            {
                string tmpStr = ((string)(m_htFiles[CLexAnalyzer.GetID(m_arrTokensStack[m_iStackPos - 2].File).NameUp]));

                if (tmpStr != null)
                {
                    strLine = tmpStr.Substring(m_arrTokensStack[m_iStackPos - 2].Position, (this.m_iPositionEnd - m_arrTokensStack[(this.m_iStackPos - 2)].Position));
                }
            }

            CEquateInfo oEquateInfo = new CEquateInfo(m_arrTokensStack[(this.m_iStackPos - 2)], strLine);

            // Finds the topmost element at or before the opening parenthesis. Among the elements
            // above it, the last expression wins, and the stack is cut to keep that element while
            // dropping everything inside the parentheses.
            for (int i = (m_iElementsNum - 1); (i > -1); i = (i - 1))
            {
                if ((m_arrElements[i].Pos.Index <= m_iIndexLPAR))
                {
                    for (int i2 = (i + 1); (i2 < m_iElementsNum); i2 = (i2 + 1))
                    {
                        if ((m_arrElements[i2] is CASTExpression))
                        {
                            oExpr = ((CASTExpression)(m_arrElements[i2]));
                        }
                    }

                    m_iElementsNum = (i + 1);

                    break;
                }
            }

            // The expression is parented to the bottom element of the stack before evaluation.
            // With no expression, ERR_INVALID_VALUE_ is reported at the token just below the top
            // and no equate is added.
            if ((oExpr != null))
            {
                oExpr.InitParent = m_arrElements[0];
                oEquateInfo.Data = oExpr.Evaluate();
            }
            else
            {
                CASTPosition ePos = m_arrTokensStack[(this.m_iStackPos - 1)].Pos;
                CError.Report(ErrorCode.ERR_INVALID_VALUE_, ePos);
                return;
            }

            // NotAValue means evaluation produced no constant. A bare name is still accepted as an
            // equate of kind ID that refers to that name, but an error is reported if the name
            // resolves to a kind strictly between MIN_STMTS and MAX_ID, and the equate is added
            // anyway. Any other non-constant is rejected and not added.
            if ((oEquateInfo.Data == CASTExpression.NotAValue))
            {
                if ((oExpr is CASTSimpleReferenceExpr))
                {
                    CASTSimpleReferenceExpr oRefExpr = ((CASTSimpleReferenceExpr)(oExpr));

                    oEquateInfo.Kind = LexemEnum.ID;
                    oEquateInfo.Name = oRefExpr.Name;

                    CIDInfo oEquateVal = CLexAnalyzer.GetID(oEquateInfo.NameUp);

                    if (((oEquateVal != null) &&
                        ((oEquateVal.Kind > LexemEnum.MIN_STMTS) &&
                        (oEquateVal.Kind < LexemEnum.MAX_ID))))
                    {
                        CError.Report(ErrorCode.ERR_INVALID_VALUE_, oExpr.Pos);
                    }
                }
                else
                {
                    CError.Report(ErrorCode.ERR_INVALID_VALUE_, oExpr.Pos);
                    return;
                }
            }
            else if ((oEquateInfo.Data is string))
            {
                // A string result becomes STR with its text held in a StringBuilder. float or
                // double become REAL, ClaDecimal becomes DECIMAL, and any other value is treated
                // as INT.
                oEquateInfo.Kind = LexemEnum.STR;
                oEquateInfo.Data = new System.Text.StringBuilder(((string)(oEquateInfo.Data)));
            }
            else if (((oEquateInfo.Data is float) || (oEquateInfo.Data is double)))
            {
                oEquateInfo.Kind = LexemEnum.REAL;
            }
            else if ((oEquateInfo.Data is Clarion.ClaDecimal))
            {
                oEquateInfo.Kind = LexemEnum.DECIMAL;
            }
            else
            {
                oEquateInfo.Kind = LexemEnum.INT;
            }

            string equateName = m_arrTokensStack[m_iStackPos - 2].ID.Name;
            string equateNameUp = m_arrTokensStack[m_iStackPos - 2].ID.NameUp;

            // A name already in m_htEquates is removed first and redefined with duplicates
            // allowed. A name in m_htProgEquates is also allowed as a duplicate but left in that
            // table.
            bool bDupOk = false;

            if (m_htEquates.ContainsKey(equateNameUp))
            {
                bDupOk = true;
                m_htEquates.Remove(equateNameUp);
            }
            else if (m_htProgEquates.ContainsKey(equateNameUp))
            {
                bDupOk = true;
            }

            AddEquate(equateName,
                      oEquateInfo,
                      bDupOk,
                      m_arrTokensStack[m_iStackPos - 2].Pos);
        }

        /// <summary>
        /// Dispatches LABEL EQUATE(...) to CheckEq. Otherwise it builds a call statement from the
        /// callee found at or before m_iIndexLPAR and the expressions above it.
        /// </summary>
        public void stmtcall()
        {
            if ((m_arrTokensStack[m_iStackPos - 2] != null) &&
                (m_arrTokensStack[m_iStackPos - 2].ID != null) &&
                (m_arrTokensStack[m_iStackPos - 2].Kind == LexemEnum.LABEL) &&
                (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.ID) &&
                (m_arrTokensStack[m_iStackPos - 1].ID.Keyword == KeywordEnum.EQUATE))
            {
                CheckEq();
            }
            else
            {
                // The loop stops at i = 2, so the bottom element (index 0) is never taken as the
                // callee. If the element found is not an expression, the call is built with a null
                // callee.
                for (int i = m_iElementsNum; (i > 1); i = (i - 1))
                {
                    if ((m_arrElements[i - 1].Pos.Index <= m_iIndexLPAR))
                    {
                        CASTExpression oFirstExpr = null;

                        if ((m_arrElements[i - 1] is CASTExpression))
                        {
                            oFirstExpr = ((CASTExpression)(m_arrElements[i - 1]));
                        }

                        CASTWithArgumentsExpr oExprWithArgs = new CASTWithArgumentsExpr(oFirstExpr);

                        // The region starts at the token just below the top and ends at the
                        // current end position, with the line and column of the closing
                        // parenthesis.
                        oExprWithArgs.Reg = m_arrTokensStack[(this.m_iStackPos - 1)].Reg(m_arrTokensStack[(this.m_iStackPos - 1)]);
                        oExprWithArgs.Reg.PositionEnd = m_iPositionEnd;
                        oExprWithArgs.Reg.LineEnd = m_iLineRPAR;
                        oExprWithArgs.Reg.ColumnEnd = m_iColumnRPAR;

                        // Non-expression elements above the callee are not made arguments, but the
                        // cut below drops them too.
                        for (int i2 = i; (i2 < m_iElementsNum); i2 = (i2 + 1))
                        {
                            if ((m_arrElements[i2] is CASTExpression))
                            {
                                m_arrElements[i2].InitParent = m_oName;

                                if ((oExprWithArgs.ArgumentsExists == false))
                                    oExprWithArgs.Arguments = new CASTExpressionCollection();

                                oExprWithArgs.Arguments.Add(((CASTExpression)(m_arrElements[i2])));
                                m_arrElements[i2].InitParent = oExprWithArgs;
                            }
                        }

                        // Cutting to i - 1 removes the callee and all its arguments, and the
                        // statement wrapping the call is pushed in their place. For example, [S,
                        // p, x, y] becomes [S] plus the statement p(x, y).
                        m_iElementsNum = (i - 1);

                        CASTExpressionStmt oNewStmt = new CASTExpressionStmt(oExprWithArgs, new CASTRegion(oExprWithArgs.Pos, m_iPositionEnd, m_iLineEnd, m_iColumnEnd));

                        this.AddObject(oNewStmt);

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Statement form of name4: a callee with indices and then arguments, wrapped in an
        /// expression statement. The callee is the topmost expression at or before the token five
        /// below the top, and both nodes take the position of the token six below.
        /// </summary>
        public void stmtcall1()
        {
            int i = m_iElementsNum;
            CASTExpression oFirstExpr = null;

            while ((i > 0))
            {
                if (((m_arrElements[(i - 1)] is CASTExpression) &&
                    (m_arrElements[(i - 1)].Pos.Index <= m_arrTokensStack[(this.m_iStackPos - 5)].Index)))
                {
                    oFirstExpr = ((CASTExpression)(m_arrElements[(i - 1)]));

                    break;
                }

                i = (i - 1);
            }

            if ((oFirstExpr != null))
            {
                CASTWithIndicesExpr oIndicesExpr = new CASTWithIndicesExpr(oFirstExpr, m_arrTokensStack[(this.m_iStackPos - 6)].Pos);

                CASTWithArgumentsExpr oExprWithArgs = new CASTWithArgumentsExpr(oIndicesExpr);

                oExprWithArgs.Pos = m_arrTokensStack[(this.m_iStackPos - 6)].Pos;

                // Elements past the token three below become the arguments. The count is then cut
                // to i + 1, leaving the callee and its indices.
                for (i = (this.m_iElementsNum - 1); (i > -1); i = (i - 1))
                {
                    if ((m_arrElements[i].Pos.Index <= m_arrTokensStack[(this.m_iStackPos - 3)].Index))
                    {
                        for (int i2 = (i + 1); (i2 < this.m_iElementsNum); i2 = (i2 + 1))
                        {
                            m_arrElements[i2].InitParent = m_oName;

                            if ((oExprWithArgs.ArgumentsExists == false))
                                oExprWithArgs.Arguments = new CASTExpressionCollection();

                            oExprWithArgs.Arguments.Add(((CASTExpression)(m_arrElements[i2])));
                            m_arrElements[i2].InitParent = oExprWithArgs;
                        }

                        break;
                    }
                }

                m_iElementsNum = (i + 1);

                // Walks down until the element below i starts at or before the token five below,
                // so i lands on the first index.
                for (i = (this.m_iElementsNum - 1); (i > -1); i = (i - 1))
                {
                    if ((m_arrElements[(i - 1)].Pos.Index <= m_arrTokensStack[(this.m_iStackPos - 5)].Index))
                    {
                        // From the top down, trailing CASTEmptyExpr entries are skipped. At the
                        // first other element, elements from i up to it become indices in order,
                        // and the count drops by one for each one moved.
                        for (int i2 = this.m_iElementsNum; (i < i2); i2 = (i2 - 1))
                        {
                            if ((m_arrElements[i2 - 1] is CASTEmptyExpr))
                            {
                                continue;
                            }

                            while ((i < i2))
                            {
                                m_arrElements[i].InitParent = m_oName;

                                if ((oIndicesExpr.IndicesExists == false))
                                    oIndicesExpr.Indices = new CASTExpressionCollection();

                                oIndicesExpr.Indices.Add(((CASTExpression)(m_arrElements[i])));
                                m_arrElements[i].InitParent = oIndicesExpr;

                                i = (i + 1);

                                m_iElementsNum = (this.m_iElementsNum - 1);
                            }

                            break;
                        }

                        break;
                    }
                }

                // The final decrement removes the callee. For example, [S, f, i, j, a] gives
                // arguments (a) and indices (i, j) and leaves [S] before the statement f[i, j](a)
                // is pushed.
                m_iElementsNum = (this.m_iElementsNum - 1);

                CASTExpressionStmt oNewStmt = new CASTExpressionStmt(oExprWithArgs, new CASTRegion(oExprWithArgs.Pos, m_iPositionEnd, m_iLineEnd, m_iColumnEnd));

                this.AddObject(oNewStmt);
            }
        }

        /// <summary>
        /// Builds a call statement whose callee is the topmost element at or before the token two
        /// below the top, positioned at the token five below. The expressions above the callee
        /// become its arguments.
        /// </summary>
        public void stmtcall2()
        {
            // The loop stops at i = 3, so the two bottom elements are never the callee. If the
            // element found is not an expression, nothing is built and the stack is unchanged.
            for (int i = m_iElementsNum; (i > 2); i = (i - 1))
            {
                if ((m_arrElements[i - 1].Pos.Index <= m_arrTokensStack[(this.m_iStackPos - 2)].Index))
                {
                    if (!(m_arrElements[i - 1] is CASTExpression))
                        break;

                    CASTWithArgumentsExpr oExprWithArgs = new CASTWithArgumentsExpr(((CASTExpression)(m_arrElements[i - 1])));
                    oExprWithArgs.Pos = m_arrTokensStack[(this.m_iStackPos - 5)].Pos;

                    for (int i2 = i; (i2 < m_iElementsNum); i2 = (i2 + 1))
                    {
                        if ((m_arrElements[i2] is CASTExpression))
                        {
                            m_arrElements[i2].InitParent = m_oName;

                            if ((oExprWithArgs.ArgumentsExists == false))
                                oExprWithArgs.Arguments = new CASTExpressionCollection();

                            oExprWithArgs.Arguments.Add(((CASTExpression)(m_arrElements[i2])));
                            m_arrElements[i2].InitParent = oExprWithArgs;
                        }
                    }

                    // Cutting to i - 1 removes the callee and its arguments; non-expression
                    // elements above the callee are dropped as well.
                    m_iElementsNum = (i - 1);

                    CASTExpressionStmt oNewStmt = new CASTExpressionStmt(oExprWithArgs, new CASTRegion(oExprWithArgs.Pos, m_iPositionEnd, m_iLineEnd, m_iColumnEnd));

                    this.AddObject(oNewStmt);

                    break;
                }
            }
        }

        /// <summary>
        /// Pushes a BREAK statement whose region covers the top token.
        /// </summary>
        public void stmtbreak()
        {
            CASTBreakStmt oNewStmt = new CASTBreakStmt();

            oNewStmt.Reg = m_arrTokensStack[m_iStackPos].Reg(m_arrTokensStack[m_iStackPos]);

            this.AddObject(oNewStmt);
        }

        /// <summary>
        /// Pushes a BREAK with a target label only when the top token is an ID. The label is that
        /// ID's name, and the region covers that token alone.
        /// </summary>
        public void stmtbreak1()
        {
            if ((m_arrTokensStack[m_iStackPos].Kind == LexemEnum.ID))
            {
                CASTBreakStmt oNewStmt = new CASTBreakStmt();

                oNewStmt.Reg = m_arrTokensStack[m_iStackPos].Reg(m_arrTokensStack[m_iStackPos]);
                oNewStmt.Label = m_arrTokensStack[m_iStackPos].ID.Name;

                this.AddObject(oNewStmt);
            }
        }

        /// <summary>
        /// Pushes a CYCLE statement whose region covers the top token.
        /// </summary>
        public void stmtcycle()
        {
            CASTCycleStmt oNewStmt = new CASTCycleStmt();

            oNewStmt.Reg = m_arrTokensStack[m_iStackPos].Reg(m_arrTokensStack[m_iStackPos]);

            this.AddObject(oNewStmt);
        }

        /// <summary>
        /// Pushes a CYCLE with a target label only when the top token is an ID, using that ID's
        /// name and that token's region.
        /// </summary>
        public void stmtcycle1()
        {
            if ((m_arrTokensStack[m_iStackPos].Kind == LexemEnum.ID))
            {
                CASTCycleStmt oNewStmt = new CASTCycleStmt();

                oNewStmt.Reg = m_arrTokensStack[m_iStackPos].Reg(m_arrTokensStack[m_iStackPos]);
                oNewStmt.Label = m_arrTokensStack[m_iStackPos].ID.Name;

                this.AddObject(oNewStmt);
            }
        }

        /// <summary>
        /// When the top token is an ID, pushes a DO statement naming it, with a region running from
        /// the token below it to the top.
        /// </summary>
        public void stmtdo()
        {
            if ((m_arrTokensStack[m_iStackPos].Kind == LexemEnum.ID))
            {
                CASTDoStmt oNewStmt = new CASTDoStmt(m_arrTokensStack[m_iStackPos].ID.Name);

                oNewStmt.Reg = m_arrTokensStack[m_iStackPos - 1].Reg(m_arrTokensStack[m_iStackPos]);

                this.AddObject(oNewStmt);
            }
        }

        /// <summary>
        /// Pushes an EXIT statement whose region covers the top token.
        /// </summary>
        public void stmtexit()
        {
            CASTExitStmt oNewStmt = new CASTExitStmt();

            oNewStmt.Reg = m_arrTokensStack[m_iStackPos].Reg(m_arrTokensStack[m_iStackPos]);

            this.AddObject(oNewStmt);
        }

        /// <summary>
        /// When the top token is an ID, pushes a GOTO whose target is that ID's name. Its region
        /// covers only that token, not the keyword before it.
        /// </summary>
        public void stmtgoto()
        {
            if ((m_arrTokensStack[m_iStackPos].Kind == LexemEnum.ID))
            {
                CASTGotoStmt oNewStmt = new CASTGotoStmt(m_arrTokensStack[m_iStackPos].ID.Name);

                oNewStmt.Reg = m_arrTokensStack[m_iStackPos].Reg(m_arrTokensStack[m_iStackPos]);

                this.AddObject(oNewStmt);
            }
        }

        /// <summary>
        /// Matches the IF by exact line and column: the token two below the top must start where
        /// the IF node starts, so nested IFs at other positions are skipped.
        /// </summary>
        public void stmtif1()
        {
            // Assign false statements

            for (int i = (m_iElementsNum - 1); (i > -1); i = (i - 1))
            {
                if ((m_arrElements[i] is CASTIfStmt))
                {
                    CASTIfStmt oIfStmt = ((CASTIfStmt)(m_arrElements[i]));

                    if ((m_arrTokensStack[(this.m_iStackPos - 2)].Column == oIfStmt.Pos.Column) &&
                        (m_arrTokensStack[(this.m_iStackPos - 2)].Line == oIfStmt.Pos.Line))
                    {
                        // Statements above the IF become its false branch in stack order. Other
                        // elements are ignored but still dropped by the cut below.
                        for (int i2 = (i + 1); (i2 < m_iElementsNum); i2 = (i2 + 1))
                        {
                            if ((m_arrElements[i2] is CASTStatement))
                            {
                                m_arrElements[i2].InitParent = m_oName;

                                if ((oIfStmt.FalseStatementsExists == false))
                                    oIfStmt.FalseStatements = new CASTStatementCollection();

                                oIfStmt.FalseStatements.Add(((CASTStatement)(m_arrElements[i2])));
                                m_arrElements[i2].InitParent = oIfStmt;
                            }
                        }

                        // The IF's region is extended to the end of the top token, and the count
                        // is cut so the IF becomes the topmost element.
                        oIfStmt.Reg.PositionEnd = m_arrTokensStack[(this.m_iStackPos)].PositionEnd;
                        oIfStmt.Reg.LineEnd = m_arrTokensStack[(this.m_iStackPos)].LineEnd;
                        oIfStmt.Reg.ColumnEnd = m_arrTokensStack[(this.m_iStackPos)].ColumnEnd;

                        m_iElementsNum = (i + 1);

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Matches the IF the same way as stmtif1, but the false statements go to an IF directly
        /// above the matched one rather than to the matched IF itself.
        /// </summary>
        public void stmtif2()
        {
            // Assign false statements of the nested IF

            for (int i = (m_iElementsNum - 1); (i > -1); i = (i - 1))
            {
                if ((m_arrElements[i] is CASTIfStmt))
                {
                    CASTIfStmt oIfStmt = ((CASTIfStmt)(m_arrElements[i]));

                    if ((m_arrTokensStack[(this.m_iStackPos - 2)].Column == oIfStmt.Pos.Column) &&
                        (m_arrTokensStack[(this.m_iStackPos - 2)].Line == oIfStmt.Pos.Line))
                    {
                        // This runs only when the element right above the matched IF is itself an
                        // IF. Statements from the next slot up become that inner IF's false
                        // branch.
                        if ((m_arrElements[(i + 1)] is CASTIfStmt))
                        {
                            CASTIfStmt oOtherIfStmt = ((CASTIfStmt)(m_arrElements[(i + 1)]));

                            for (int i2 = (i + 2); (i2 < m_iElementsNum); i2 = (i2 + 1))
                            {
                                if ((m_arrElements[i2] is CASTStatement))
                                {
                                    m_arrElements[i2].InitParent = m_oName;

                                    if ((oOtherIfStmt.FalseStatementsExists == false))
                                        oOtherIfStmt.FalseStatements = new CASTStatementCollection();

                                    oOtherIfStmt.FalseStatements.Add(((CASTStatement)(m_arrElements[i2])));
                                    m_arrElements[i2].InitParent = oOtherIfStmt;
                                }
                            }
                        }

                        oIfStmt.Reg.PositionEnd = m_arrTokensStack[(this.m_iStackPos)].PositionEnd;
                        oIfStmt.Reg.LineEnd = m_arrTokensStack[(this.m_iStackPos)].LineEnd;
                        oIfStmt.Reg.ColumnEnd = m_arrTokensStack[(this.m_iStackPos)].ColumnEnd;

                        // The cut leaves the matched IF on top, removing the inner IF and its
                        // false statements from the stack.
                        m_iElementsNum = (i + 1);

                        break;
                    }
                }
            }
        }
    }
}
