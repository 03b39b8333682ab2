/*
 * Parser actions that build syntax tree nodes for OF and OROF ranges, EXECUTE, LOOP headers,
 * TRY/CATCH/FINALLY, reports, bands, report controls and control attributes. Each action reads the
 * top of m_arrTokensStack and of m_arrElements, a stack of parsed elements counted by
 * m_iElementsNum. It also reads m_arrStatements, a stack whose entries are read as indices into
 * m_arrElements and mark the nodes of open statements. Openers pass a new node to AddObject and
 * the result to AddStatement, middle actions pop elements into fields of the open node, and
 * closers move every element above a node into it and cut m_iElementsNum back so that node is on
 * top again. Order matters: try1 and finally1 leave the TRY node on top, which catch0 and finally0
 * require.
 */
using System;
using Clarion;
using ClarionCompiler.AST;

namespace ClarionCompiler.SyntaxAnalyzer
{
	public partial class CAnalyzer : CASTElement
	{
        /// <summary>
        /// Turns the two newest expressions into a range clause (lower TO upper) owned by the OF or
        /// OROF token three places below the token stack top, then pushes and opens the clause with
        /// AddObject and AddStatement.
        /// </summary>
        public void choice2()
        {
            // Returns unless the statement stack holds more than its entry 0.
            if (this.m_iStatementsNum <= 1)
                return;
            // toExpr is the newest element, the expression after TO, so it becomes the upper bound.
            // testExpr, the one before it, becomes the lower bound (TestExpr).
            CASTElement toExpr = this.m_arrElements[this.m_iElementsNum - 1];
            CASTElement testExpr = this.m_arrElements[this.m_iElementsNum - 2];
            // Nothing changes unless the token just below the top is TO and both elements are
            // expressions.
            if (!(toExpr is CASTExpression) || !(testExpr is CASTExpression) || this.m_arrTokensStack[this.m_iStackPos - 1].Kind != LexemEnum.TO)
                return;
            CASTElement castElement;
            if (this.m_arrTokensStack[this.m_iStackPos - 3].Kind == LexemEnum.OF)
            {
                CASTOfClause ofClause = new CASTOfClause();
                ofClause.Pos = this.m_arrTokensStack[this.m_iStackPos - 3].Pos;
                toExpr.InitParent = ofClause;
                ofClause.ToExpr = (CASTExpression)toExpr;
                testExpr.InitParent = ofClause;
                ofClause.TestExpr = (CASTExpression)testExpr;
                castElement = ofClause;
            }
            else
            {
                // Any token other than OF or OROF in that slot leaves both expressions on the
                // stack.
                if (this.m_arrTokensStack[this.m_iStackPos - 3].Kind != LexemEnum.OROF)
                    return;
                CASTOrOfClause orOfClause = new CASTOrOfClause();
                orOfClause.Pos = this.m_arrTokensStack[this.m_iStackPos - 3].Pos;
                toExpr.InitParent = orOfClause;
                orOfClause.ToExpr = (CASTExpression)toExpr;
                testExpr.InitParent = orOfClause;
                orOfClause.TestExpr = (CASTExpression)testExpr;
                castElement = orOfClause;
            }
            // The clause's region runs from the OF or OROF token to the current end position and
            // line and column.
            castElement.Reg = this.m_arrTokensStack[this.m_iStackPos - 3].Reg(this.m_iPositionEnd, this.m_iLineEnd, this.m_iColumnEnd);
            // Two decrements drop both bounds before the clause takes their place on the element
            // stack.
            --this.m_iElementsNum;
            --this.m_iElementsNum;
            this.AddStatement(this.AddObject(castElement));
        }

        /// <summary>
        /// Closes the open EXECUTE statement by stretching its region to end at the current token,
        /// popping its statement entry and dropping every element above it, so the statement is
        /// again the top element; for example, with the statement at index 4 and eight elements,
        /// m_iElementsNum becomes 5.
        /// </summary>
        public void stmtexec()
        {
            if (this.m_iStatementsNum <= 1 || !(this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]] is CASTExecuteStmt))
                return;
            CASTExecuteStmt castExecuteStmt = (CASTExecuteStmt)this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
            castExecuteStmt.Reg.PositionEnd = this.m_arrTokensStack[this.m_iStackPos].PositionEnd;
            castExecuteStmt.Reg.LineEnd = this.m_arrTokensStack[this.m_iStackPos].LineEnd;
            castExecuteStmt.Reg.ColumnEnd = this.m_arrTokensStack[this.m_iStackPos].ColumnEnd;
            // The popped statement index plus one keeps the statement node itself on the element
            // stack.
            this.m_iElementsNum = this.m_arrStatements[--this.m_iStatementsNum];
            ++this.m_iElementsNum;
        }

        /// <summary>
        /// Like stmtexec, but the top element, which must be a statement, is first hung on the
        /// EXECUTE node as DefaultStatement, and the node is then closed the same way.
        /// </summary>
        public void stmtexec2()
        {
            if (this.m_iStatementsNum <= 1)
                return;
            // openStmt is the innermost open statement and topElement is the top of the element
            // stack. Both must have the expected kinds, or nothing changes.
            CASTElement openStmt = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
            CASTElement topElement = this.m_arrElements[this.m_iElementsNum - 1];
            if (!(openStmt is CASTExecuteStmt) || !(topElement is CASTStatement))
                return;
            CASTExecuteStmt castExecuteStmt = (CASTExecuteStmt)openStmt;
            // The parent is set before the assignment, and the cut below then drops the default
            // statement from the element stack.
            topElement.InitParent = castExecuteStmt;
            castExecuteStmt.DefaultStatement = (CASTStatement)topElement;
            castExecuteStmt.Reg.PositionEnd = this.m_arrTokensStack[this.m_iStackPos].PositionEnd;
            castExecuteStmt.Reg.LineEnd = this.m_arrTokensStack[this.m_iStackPos].LineEnd;
            castExecuteStmt.Reg.ColumnEnd = this.m_arrTokensStack[this.m_iStackPos].ColumnEnd;
            this.m_iElementsNum = this.m_arrStatements[--this.m_iStatementsNum];
            ++this.m_iElementsNum;
        }

        /// <summary>
        /// Opens an EXECUTE statement when the token two below the top is EXECUTE: the top element
        /// becomes the index expression and is popped, and the new node, spanning from the EXECUTE
        /// token to the next token, is pushed and opened as a statement.
        /// </summary>
        public void execute1()
        {
            if (this.m_arrTokensStack[this.m_iStackPos - 2].Kind != LexemEnum.EXECUTE)
                return;
            CASTExecuteStmt element = new CASTExecuteStmt();
            CASTExpression indexExpr = (CASTExpression)this.m_arrElements[this.m_iElementsNum - 1];
            element.Reg = this.m_arrTokensStack[this.m_iStackPos - 2].Reg(this.m_arrTokensStack[this.m_iStackPos - 1]);
            element.StatementIndex = indexExpr;
            indexExpr.InitParent = element;
            --this.m_iElementsNum;
            this.AddStatement(this.AddObject(element));
        }

        /// <summary>
        /// Adds the top element as a child of the innermost open EXECUTE statement and pops it, so
        /// children follow the order in which this action runs; any other open statement leaves the
        /// stack unchanged.
        /// </summary>
        public void execute2()
        {
            CASTElement element = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
            if (!(element is CASTExecuteStmt))
                return;
            CASTExecuteStmt castExecuteStmt = (CASTExecuteStmt)element;
            // The child is parented to m_oName while AddChild runs and to the EXECUTE node
            // afterwards; the loops below that move runs of elements into collections use the same
            // three steps.
            this.m_arrElements[this.m_iElementsNum - 1].InitParent = this.m_oName;
            castExecuteStmt.AddChild(this.m_arrElements[this.m_iElementsNum - 1]);
            this.m_arrElements[this.m_iElementsNum - 1].InitParent = castExecuteStmt;
            --this.m_iElementsNum;
        }

        /// <summary>
        /// Sets the top expression as the Times value of the innermost open LOOP, ends the loop's
        /// region at the current token and pops the expression; a non-expression top or a different
        /// open statement changes nothing.
        /// </summary>
        public void loophd2()
        {
            CASTElement openStmt = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
            CASTElement topElement = this.m_arrElements[this.m_iElementsNum - 1];
            if (!(topElement is CASTExpression) || !(openStmt is CASTLoopStmt))
                return;
            CASTLoopStmt castLoopStmt = (CASTLoopStmt)openStmt;
            CASTExpression timesExpr = (CASTExpression)topElement;
            timesExpr.InitParent = castLoopStmt;
            castLoopStmt.Times = timesExpr;
            castLoopStmt.Reg.PositionEnd = this.m_arrTokensStack[this.m_iStackPos].PositionEnd;
            castLoopStmt.Reg.LineEnd = this.m_arrTokensStack[this.m_iStackPos].LineEnd;
            castLoopStmt.Reg.ColumnEnd = this.m_arrTokensStack[this.m_iStackPos].ColumnEnd;
            --this.m_iElementsNum;
        }

        /// <summary>
        /// Reads the three top elements as counter, start value and limit, builds the assignment
        /// counter = start as the loop's InitStatement, stores the limit, ends the loop's region at
        /// the limit and pops all three; for example, with i, 1 and 10 on top, the loop gets
        /// InitStatement i = 1 and Limit 10.
        /// </summary>
        public void loophd3()
        {
            CASTElement openStmt = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
            CASTElement topElement = this.m_arrElements[this.m_iElementsNum - 1];
            CASTElement startElement = this.m_arrElements[this.m_iElementsNum - 2];
            CASTElement counterElement = this.m_arrElements[this.m_iElementsNum - 3];
            if (!(topElement is CASTExpression) || !(startElement is CASTExpression) || !(counterElement is CASTExpression) || !(openStmt is CASTLoopStmt))
                return;
            CASTLoopStmt castLoopStmt = (CASTLoopStmt)openStmt;
            CASTExpression startExpr = (CASTExpression)startElement;
            CASTExpression counterExpr = (CASTExpression)counterElement;
            CASTAssignStmt initStmt = new CASTAssignStmt(counterExpr, EASTAssignType.Assign, startExpr);
            // The assignment's region starts at the counter expression and ends at the current end
            // position, line and column.
            initStmt.Reg = new CASTRegion(counterExpr.Pos, this.m_iPositionEnd, this.m_iLineEnd, this.m_iColumnEnd);
            initStmt.InitParent = castLoopStmt;
            castLoopStmt.InitStatement = initStmt;
            castLoopStmt.Limit = (CASTExpression)topElement;
            castLoopStmt.Reg.PositionEnd = topElement.Reg.PositionEnd;
            castLoopStmt.Reg.LineEnd = topElement.Reg.LineEnd;
            castLoopStmt.Reg.ColumnEnd = topElement.Reg.ColumnEnd;
            topElement.InitParent = castLoopStmt;
            // All three are popped only after every kind check above has passed.
            this.m_iElementsNum -= 3;
        }

        /// <summary>
        /// Stores NOT of the top expression as the loop's PreWhileExpr, so the pre-test is the
        /// negation of the written condition; the NOT node is placed at the token below the top,
        /// and the loop's region ends where that node's region ends.
        /// </summary>
        public void loophd4()
        {
            CASTElement element = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
            if (!(element is CASTLoopStmt))
                return;
            CASTLoopStmt castLoopStmt = (CASTLoopStmt)element;
            CASTUnaryOperatorExpr notExpr = new CASTUnaryOperatorExpr((CASTExpression)this.m_arrElements[this.m_iElementsNum - 1], EASTUnaryOperatorType.Not);
            notExpr.Pos = this.m_arrTokensStack[this.m_iStackPos - 1].Pos;
            notExpr.InitParent = castLoopStmt;
            castLoopStmt.PreWhileExpr = notExpr;
            castLoopStmt.Reg.PositionEnd = notExpr.Reg.PositionEnd;
            castLoopStmt.Reg.LineEnd = notExpr.Reg.LineEnd;
            castLoopStmt.Reg.ColumnEnd = notExpr.Reg.ColumnEnd;
            --this.m_iElementsNum;
        }

        /// <summary>
        /// Stores the top expression unchanged as PreWhileExpr, the counterpart of loophd4 without
        /// the negation, and ends the loop's region at the expression.
        /// </summary>
        public void loophd5()
        {
            CASTElement openStmt = this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
            CASTElement topElement = this.m_arrElements[this.m_iElementsNum - 1];
            if (!(openStmt is CASTLoopStmt) || !(topElement is CASTExpression))
                return;
            CASTLoopStmt castLoopStmt = (CASTLoopStmt)openStmt;
            topElement.InitParent = castLoopStmt;
            castLoopStmt.PreWhileExpr = (CASTExpression)topElement;
            castLoopStmt.Reg.PositionEnd = topElement.Reg.PositionEnd;
            castLoopStmt.Reg.LineEnd = topElement.Reg.LineEnd;
            castLoopStmt.Reg.ColumnEnd = topElement.Reg.ColumnEnd;
            --this.m_iElementsNum;
        }

        /// <summary>
        /// Sets the top expression as the Step of the innermost open LOOP, ends the loop's region
        /// at the step and pops it.
        /// </summary>
        public void by1()
        {
            if (!(this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]] is CASTLoopStmt))
                return;
            CASTLoopStmt element = (CASTLoopStmt)this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
            CASTExpression stepExpr = (CASTExpression)this.m_arrElements[this.m_iElementsNum - 1];
            stepExpr.InitParent = element;
            element.Step = stepExpr;
            element.Reg.PositionEnd = stepExpr.Reg.PositionEnd;
            element.Reg.LineEnd = stepExpr.Reg.LineEnd;
            element.Reg.ColumnEnd = stepExpr.Reg.ColumnEnd;
            --this.m_iElementsNum;
        }

        /// <summary>
        /// Opens a TRY statement whose region covers only the current token; try1, catch0 to
        /// catch3, finally0 and finally1 fill its parts.
        /// </summary>
        public void try0()
        {
            CASTTryCatchFinallyStmt element = new CASTTryCatchFinallyStmt();
            element.Reg = this.m_arrTokensStack[this.m_iStackPos].Reg(this.m_arrTokensStack[this.m_iStackPos]);
            this.AddStatement(this.AddObject(element));
        }

        /// <summary>
        /// Moves every element above the open TRY node into its TryStatements, then cuts the
        /// element stack back so the TRY node is on top; unlike stmtexec it keeps the statement
        /// entry, so catch0 and finally0 can find the node as the top element.
        /// </summary>
        public void try1()
        {
            if (this.m_iStatementsNum <= 1 || !(this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]] is CASTTryCatchFinallyStmt))
                return;
            CASTTryCatchFinallyStmt castTryCatchFinallyStmt = (CASTTryCatchFinallyStmt)this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
            // The collection is created on the first element only, so a TRY with nothing above it
            // gets no TryStatements.
            for (int iStatementsNum = this.m_arrStatements[this.m_iStatementsNum - 1] + 1; iStatementsNum < this.m_iElementsNum; ++iStatementsNum)
            {
                this.m_arrElements[iStatementsNum].InitParent = this.m_oName;
                if (!castTryCatchFinallyStmt.TryStatementsExists)
                    castTryCatchFinallyStmt.TryStatements = new CASTStatementCollection();
                castTryCatchFinallyStmt.TryStatements.AddChild(this.m_arrElements[iStatementsNum]);
                this.m_arrElements[iStatementsNum].InitParent = castTryCatchFinallyStmt;
            }
            this.m_iElementsNum = this.m_arrStatements[this.m_iStatementsNum - 1];
            ++this.m_iElementsNum;
        }

        /// <summary>
        /// Starts a CATCH clause when the TRY node is the top element; any other top element makes
        /// this a no-op.
        /// </summary>
        public void catch0()
        {
            if (!(this.m_arrElements[this.m_iElementsNum - 1] is CASTTryCatchFinallyStmt))
                return;
            CASTTryCatchFinallyStmt castTryCatchFinallyStmt = (CASTTryCatchFinallyStmt)this.m_arrElements[this.m_iElementsNum - 1];
            // The default exception parameter uses the type named by CASTType.m_strCException and
            // sits at the current token, until catch1 replaces it with an explicit declaration.
            CASTType type = new CASTType(CASTType.m_strCException, this.m_arrTokensStack[this.m_iStackPos].Pos);
            CASTParameterDecl exceptionParam = new CASTParameterDecl(type);
            CASTCatchClause castCatchClause = new CASTCatchClause(this.m_arrTokensStack[this.m_iStackPos].Reg(this.m_arrTokensStack[this.m_iStackPos]));
            type.InitParent = exceptionParam;
            castCatchClause.InitParent = castTryCatchFinallyStmt;
            castCatchClause.Exception = exceptionParam;
            exceptionParam.Pos = this.m_arrTokensStack[this.m_iStackPos].Pos;
            exceptionParam.InitParent = castCatchClause;
            if (!castTryCatchFinallyStmt.CatchClausesExists)
                castTryCatchFinallyStmt.CatchClauses = new CASTCatchClauseCollection();
            // The clause is linked to the TRY node here, so later popping it from the element
            // stack does not lose it.
            castTryCatchFinallyStmt.CatchClauses.Add(castCatchClause);
            // Pushed with AddObject only, not opened as a statement, so catch2 and catch3 find it
            // by searching the element stack.
            this.AddObject(castCatchClause);
        }

        /// <summary>
        /// Replaces the default exception parameter of the catch clause below with the declaration
        /// on top; the declaration is popped before the clause check, so it leaves the stack even
        /// when no catch clause lies beneath it.
        /// </summary>
        public void catch1()
        {
            if (!(this.m_arrElements[this.m_iElementsNum - 1] is CASTParameterDecl))
                return;
            CASTParameterDecl castParameterDecl = (CASTParameterDecl)this.m_arrElements[this.m_iElementsNum - 1];
            --this.m_iElementsNum;
            if (!(this.m_arrElements[this.m_iElementsNum - 1] is CASTCatchClause))
                return;
            CASTCatchClause castCatchClause = (CASTCatchClause)this.m_arrElements[this.m_iElementsNum - 1];
            castParameterDecl.InitParent = castCatchClause;
            castCatchClause.Exception = castParameterDecl;
        }

        /// <summary>
        /// Closes a catch body: it finds the nearest catch clause from the top, moves every element
        /// above it into its Statements and pops the clause too, leaving the element below, which
        /// after catch0 is the TRY node; for example, a clause at index 6 with nine elements takes
        /// elements 7 and 8 and the count becomes 6.
        /// </summary>
        public void catch2()
        {
            for (int iElementsNum1 = this.m_iElementsNum - 1; iElementsNum1 > -1; --iElementsNum1)
            {
                if (this.m_arrElements[iElementsNum1] is CASTCatchClause)
                {
                    CASTCatchClause castCatchClause = (CASTCatchClause)this.m_arrElements[iElementsNum1];
                    for (int iElementsNum2 = iElementsNum1 + 1; iElementsNum2 < this.m_iElementsNum; ++iElementsNum2)
                    {
                        this.m_arrElements[iElementsNum2].InitParent = this.m_oName;
                        if (!castCatchClause.StatementsExists)
                            castCatchClause.Statements = new CASTStatementCollection();
                        castCatchClause.Statements.AddChild(this.m_arrElements[iElementsNum2]);
                        this.m_arrElements[iElementsNum2].InitParent = castCatchClause;
                    }
                    // Setting i + 1 and then decrementing gives i, so the clause itself leaves the
                    // stack; if no clause is found, nothing changes.
                    this.m_iElementsNum = iElementsNum1 + 1;
                    --this.m_iElementsNum;
                    break;
                }
            }
        }

        /// <summary>
        /// Runs the same steps as catch2: body elements go into the nearest catch clause, and the
        /// clause is popped.
        /// </summary>
        public void catch3()
        {
            for (int iElementsNum1 = this.m_iElementsNum - 1; iElementsNum1 > -1; --iElementsNum1)
            {
                if (this.m_arrElements[iElementsNum1] is CASTCatchClause)
                {
                    CASTCatchClause castCatchClause = (CASTCatchClause)this.m_arrElements[iElementsNum1];
                    for (int iElementsNum2 = iElementsNum1 + 1; iElementsNum2 < this.m_iElementsNum; ++iElementsNum2)
                    {
                        this.m_arrElements[iElementsNum2].InitParent = this.m_oName;
                        if (!castCatchClause.StatementsExists)
                            castCatchClause.Statements = new CASTStatementCollection();
                        castCatchClause.Statements.AddChild(this.m_arrElements[iElementsNum2]);
                        this.m_arrElements[iElementsNum2].InitParent = castCatchClause;
                    }
                    this.m_iElementsNum = iElementsNum1 + 1;
                    --this.m_iElementsNum;
                    break;
                }
            }
        }

        /// <summary>
        /// Gives the TRY node on top an empty FinallyStatements collection when it has none, so a
        /// FINALLY part exists even with no statements; any other top element is ignored.
        /// </summary>
        public void finally0()
        {
            if (!(this.m_arrElements[this.m_iElementsNum - 1] is CASTTryCatchFinallyStmt))
                return;
            CASTTryCatchFinallyStmt castTryCatchFinallyStmt = (CASTTryCatchFinallyStmt)this.m_arrElements[this.m_iElementsNum - 1];
            if (castTryCatchFinallyStmt.FinallyStatementsExists)
                return;
            castTryCatchFinallyStmt.FinallyStatements = new CASTStatementCollection();
        }

        /// <summary>
        /// Like try1, but the elements go into FinallyStatements and each is marked IsInFinally;
        /// the TRY node is left on top, and its statement entry is kept.
        /// </summary>
        public void finally1()
        {
            if (this.m_iStatementsNum <= 1 || !(this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]] is CASTTryCatchFinallyStmt))
                return;
            CASTTryCatchFinallyStmt castTryCatchFinallyStmt = (CASTTryCatchFinallyStmt)this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
            for (int iStatementsNum = this.m_arrStatements[this.m_iStatementsNum - 1] + 1; iStatementsNum < this.m_iElementsNum; ++iStatementsNum)
            {
                this.m_arrElements[iStatementsNum].InitParent = this.m_oName;
                if (!castTryCatchFinallyStmt.FinallyStatementsExists)
                    castTryCatchFinallyStmt.FinallyStatements = new CASTStatementCollection();
                castTryCatchFinallyStmt.FinallyStatements.AddChild(this.m_arrElements[iStatementsNum]);
                this.m_arrElements[iStatementsNum].InitParent = castTryCatchFinallyStmt;
                this.m_arrElements[iStatementsNum].IsInFinally = true;
            }
            this.m_iElementsNum = this.m_arrStatements[this.m_iStatementsNum - 1];
            ++this.m_iElementsNum;
        }
        /// <summary>
        /// Builds a report container declaration from the label token two below the top and the
        /// type token just below it, gathers the argument expressions that follow the type token
        /// and opens the declaration as a statement.
        /// </summary>
        public void rpthead()
        {
            CASTType type = new CASTType(this.m_arrTokensStack[this.m_iStackPos - 1], this.m_arrTokensStack[this.m_iStackPos - 1].Pos);
            CASTReportContainerDecl element = new CASTReportContainerDecl(type);
            element.BodyReg = this.m_arrTokensStack[this.m_iStackPos - 2].BodyReg(this.m_arrTokensStack[this.m_iStackPos - 1]);
            element.OriginalName = this.m_arrTokensStack[this.m_iStackPos - 2].ID.Name;
            // Names containing __CLN__ are reported with CLEF_RESERVED_WORD, but the declaration
            // is still built.
            if (element.OriginalName.Contains("__CLN__"))
                CError.Report(ErrorCode.CLEF_RESERVED_WORD, element.Pos, new string[1] { element.OriginalName });
            int iBase;
            // Searches down for the first element positioned at or before the type token; every
            // element above it came later and becomes an argument, so with elements at positions
            // 35, 42 and 44 and the type token at 40, two arguments are taken. If all elements lie
            // after the token, none are taken and the count is unchanged.
            for (iBase = this.m_iElementsNum - 1; iBase > -1; --iBase)
            {
                if (this.m_arrElements[iBase].Pos.Index <= this.m_arrTokensStack[this.m_iStackPos - 1].Index)
                {
                    int iArg = iBase + 1;
                    while (iArg < this.m_iElementsNum)
                    {
                        this.m_arrElements[iArg].InitParent = this.m_oName;
                        if (!element.ArgumentsExists)
                            element.Arguments = new CASTExpressionCollection();
                        element.Arguments.Add((CASTExpression)this.m_arrElements[iArg]);
                        this.m_arrElements[iArg].InitParent = element;
                        ++iArg;
                    }
                    this.m_iElementsNum = iBase + 1;
                    break;
                }
            }
            this.AddStatement(this.AddObject(element));
        }

        /// <summary>
        /// Closes the innermost open control container: every element above it becomes a child, the
        /// body region ends at the current token, the statement entry is popped, the stack is cut
        /// so the container is on top, and AddComments runs for it.
        /// </summary>
        public void groupend()
        {
            if (this.m_iStatementsNum <= 1 || !(this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]] is CASTControlContainerDecl))
                return;
            CASTControlContainerDecl element = (CASTControlContainerDecl)this.m_arrElements[this.m_arrStatements[this.m_iStatementsNum - 1]];
            int iChild = this.m_arrStatements[this.m_iStatementsNum - 1] + 1;
            while (iChild < this.m_iElementsNum)
            {
                this.m_arrElements[iChild].InitParent = this.m_oName;
                element.AddChild(this.m_arrElements[iChild]);
                this.m_arrElements[iChild].InitParent = element;
                ++iChild;
            }
            element.BodyReg.PositionEnd = this.m_arrTokensStack[this.m_iStackPos].PositionEnd;
            element.BodyReg.LineEnd = this.m_arrTokensStack[this.m_iStackPos].LineEnd;
            element.BodyReg.ColumnEnd = this.m_arrTokensStack[this.m_iStackPos].ColumnEnd;
            this.m_iElementsNum = this.m_arrStatements[--this.m_iStatementsNum];
            ++this.m_iElementsNum;
            this.AddComments(element);
        }

        /// <summary>
        /// Opens a report container for a band whose type is the current token; a current
        /// identifier of kind BREAK right after one of kind YIELD is skipped, so that pair opens
        /// nothing.
        /// </summary>
        public void bandid0()
        {
            if (this.m_arrTokensStack[this.m_iStackPos].ID != null && this.m_arrTokensStack[this.m_iStackPos].ID.Kind == LexemEnum.BREAK && (this.m_arrTokensStack[this.m_iStackPos - 1] != null && this.m_arrTokensStack[this.m_iStackPos - 1].ID != null) && this.m_arrTokensStack[this.m_iStackPos - 1].ID.Kind == LexemEnum.YIELD)
                return;
            CASTType type = new CASTType(this.m_arrTokensStack[this.m_iStackPos], this.m_arrTokensStack[this.m_iStackPos].Pos);
            CASTReportContainerDecl element = new CASTReportContainerDecl(type);
            // A LABEL token just before names the band and starts its body region there; otherwise
            // the region covers only the current token, and OriginalName stays unset.
            if (this.m_arrTokensStack[this.m_iStackPos - 1] != null && this.m_arrTokensStack[this.m_iStackPos - 1].ID != null && this.m_arrTokensStack[this.m_iStackPos - 1].Kind == LexemEnum.LABEL)
            {
                element.BodyReg = this.m_arrTokensStack[this.m_iStackPos - 1].BodyReg(this.m_arrTokensStack[this.m_iStackPos]);
                element.OriginalName = this.m_arrTokensStack[this.m_iStackPos - 1].ID.Name;
            }
            else
                element.BodyReg = this.m_arrTokensStack[this.m_iStackPos].BodyReg(this.m_arrTokensStack[this.m_iStackPos]);
            this.AddStatement(this.AddObject(element));
        }

        /// <summary>
        /// Finds the nearest report container below the top, turns every element above it into its
        /// Arguments, cuts the stack so the container is on top and calls AddComments; the
        /// statement entry is kept, and if no container is found nothing changes.
        /// </summary>
        public void bandhead()
        {
            for (int iElementsNum1 = this.m_iElementsNum - 1; iElementsNum1 > -1; --iElementsNum1)
            {
                if (this.m_arrElements[iElementsNum1] is CASTReportContainerDecl)
                {
                    CASTReportContainerDecl element = (CASTReportContainerDecl)this.m_arrElements[iElementsNum1];
                    int iElementsNum2 = iElementsNum1 + 1;
                    while (iElementsNum2 < this.m_iElementsNum)
                    {
                        this.m_arrElements[iElementsNum2].InitParent = this.m_oName;
                        if (!element.ArgumentsExists)
                            element.Arguments = new CASTExpressionCollection();
                        element.Arguments.Add((CASTExpression)this.m_arrElements[iElementsNum2]);
                        this.m_arrElements[iElementsNum2].InitParent = element;
                        ++iElementsNum2;
                    }
                    this.m_iElementsNum = iElementsNum1 + 1;
                    this.AddComments(element);
                    break;
                }
            }
        }

        /// <summary>
        /// Pushes a report control declaration typed by the current token and named by a preceding
        /// LABEL token when there is one; it is pushed with AddObject only, so rptitem1 finds it by
        /// searching the element stack.
        /// </summary>
        public void rptitem0()
        {
            CASTType type = new CASTType(this.m_arrTokensStack[this.m_iStackPos], this.m_arrTokensStack[this.m_iStackPos].Pos);
            CASTReportControlDecl element = new CASTReportControlDecl(type);
            if (this.m_arrTokensStack[this.m_iStackPos - 1] != null && this.m_arrTokensStack[this.m_iStackPos - 1].ID != null && this.m_arrTokensStack[this.m_iStackPos - 1].Kind == LexemEnum.LABEL)
            {
                element.Reg = this.m_arrTokensStack[this.m_iStackPos - 1].Reg(this.m_arrTokensStack[this.m_iStackPos]);
                element.OriginalName = this.m_arrTokensStack[this.m_iStackPos - 1].ID.Name;
            }
            else
                element.Reg = this.m_arrTokensStack[this.m_iStackPos].Reg(this.m_arrTokensStack[this.m_iStackPos]);
            this.AddObject(element);
        }

        /// <summary>
        /// Takes every element above the nearest report control as its Arguments, cuts the stack to
        /// leave the control on top and calls AddComments; if no control is found nothing changes.
        /// </summary>
        public void rptitem1()
        {
            for (int iElementsNum1 = this.m_iElementsNum - 1; iElementsNum1 > -1; --iElementsNum1)
            {
                if (this.m_arrElements[iElementsNum1] is CASTReportControlDecl)
                {
                    CASTReportControlDecl element = (CASTReportControlDecl)this.m_arrElements[iElementsNum1];
                    int iElementsNum2 = iElementsNum1 + 1;
                    while (iElementsNum2 < this.m_iElementsNum)
                    {
                        this.m_arrElements[iElementsNum2].InitParent = this.m_oName;
                        if (!element.ArgumentsExists)
                            element.Arguments = new CASTExpressionCollection();
                        element.Arguments.Add((CASTExpression)this.m_arrElements[iElementsNum2]);
                        this.m_arrElements[iElementsNum2].InitParent = element;
                        ++iElementsNum2;
                    }
                    this.m_iElementsNum = iElementsNum1 + 1;
                    // The end position comes from m_iPositionEnd, while the line and column come
                    // from the RPAR fields.
                    element.Reg.PositionEnd = this.m_iPositionEnd;
                    element.Reg.LineEnd = this.m_iLineRPAR;
                    element.Reg.ColumnEnd = this.m_iColumnRPAR;
                    this.AddComments(element);
                    break;
                }
            }
        }

        /// <summary>
        /// Builds an attribute named by the token below the top and attaches it to the control
        /// container that comes before that token in the source.
        /// </summary>
        public void dataattr1()
        {
            CASTControlAttribute attr = new CASTControlAttribute();
            attr.Pos = this.m_arrTokensStack[this.m_iStackPos - 1].Pos;
            attr.Reg.PositionEnd = this.m_iPositionEnd;
            attr.Reg.LineEnd = this.m_iLineRPAR;
            attr.Reg.ColumnEnd = this.m_iColumnRPAR;
            attr.Name = this.m_arrTokensStack[this.m_iStackPos - 1].ID.Name;
            attr.AttrType = this.GetAttributeType(this.m_arrTokensStack[this.m_iStackPos - 1].ID);
            attr.IsOLE = false;
            // The search stops at the first element at or before the attribute token; if that
            // element is not a container, the attribute is dropped and the stack is left as it
            // was.
            for (int iElementsNum1 = this.m_iElementsNum - 1; iElementsNum1 > -1; --iElementsNum1)
            {
                if (this.m_arrElements[iElementsNum1].Pos.Index <= this.m_arrTokensStack[this.m_iStackPos - 1].Index)
                {
                    if (this.m_arrElements[iElementsNum1] is CASTControlContainerDecl)
                    {
                        CASTControlContainerDecl element = (CASTControlContainerDecl)this.m_arrElements[iElementsNum1];
                        int iElementsNum2 = iElementsNum1 + 1;
                        while (iElementsNum2 < this.m_iElementsNum)
                        {
                            this.m_arrElements[iElementsNum2].InitParent = this.m_oName;
                            if (!attr.ArgumentsExists)
                                attr.Arguments = new CASTExpressionCollection();
                            attr.Arguments.Add((CASTExpression)this.m_arrElements[iElementsNum2]);
                            this.m_arrElements[iElementsNum2].InitParent = attr;
                            ++iElementsNum2;
                        }
                        // FORMAT and USE set flags on the container; for USE with arguments, a
                        // first argument, or a third when there are more than two, that is a
                        // simple reference starting with '?' is passed to m_oCU.AddChunk with its
                        // identifier's NameUp, its position and m_oName.
                        if (attr.AttrType == EASTAttributeType.FORMAT)
                            element.AttrFormat = true;
                        else if (attr.AttrType == EASTAttributeType.USE && attr.ArgumentsExists)
                        {
                            element.AttrUse = true;
                            if (attr.Arguments[0] is CASTSimpleReferenceExpr && ((CASTSimpleReferenceExpr)attr.Arguments[0]).Name[0] == '?')
                                this.m_oCU.AddChunk(CLexAnalyzer.GetID(((CASTSimpleReferenceExpr)attr.Arguments[0]).Name).NameUp, ((CASTSimpleReferenceExpr)attr.Arguments[0]).Pos, this.m_oName);
                            if (attr.Arguments.Count > 2 && attr.Arguments[2] is CASTSimpleReferenceExpr && ((CASTSimpleReferenceExpr)attr.Arguments[2]).Name[0] == '?')
                                this.m_oCU.AddChunk(CLexAnalyzer.GetID(((CASTSimpleReferenceExpr)attr.Arguments[2]).Name).NameUp, ((CASTSimpleReferenceExpr)attr.Arguments[2]).Pos, this.m_oName);
                        }
                        attr.InitParent = this.m_oName;
                        if (!element.AttributesExists)
                            element.Attributes = new CASTAttributeCollection();
                        element.Attributes.Add(attr);
                        attr.InitParent = element;
                        // Only the body position moves to the closing parenthesis; the end of
                        // BodyReg is set later by groupend.
                        element.BodyReg.PositionBody = this.m_iPositionEnd;
                        element.BodyReg.LineBody = this.m_iLineRPAR;
                        element.BodyReg.ColumnBody = this.m_iColumnRPAR;
                        // For example, a container at index 5 with arguments at 6 and 7 leaves a
                        // count of 6, with the container on top.
                        this.m_iElementsNum = iElementsNum1 + 1;
                        this.AddComments(element);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Runs the same steps as dataattr1 for a CASTControlDecl, except that the control's own
        /// region end, not a body position, moves to the closing parenthesis.
        /// </summary>
        public void dataattr2()
        {
            CASTControlAttribute attr = new CASTControlAttribute();
            attr.Pos = this.m_arrTokensStack[this.m_iStackPos - 1].Pos;
            attr.Reg.PositionEnd = this.m_iPositionEnd;
            attr.Reg.LineEnd = this.m_iLineRPAR;
            attr.Reg.ColumnEnd = this.m_iColumnRPAR;
            attr.Name = this.m_arrTokensStack[this.m_iStackPos - 1].ID.Name;
            attr.AttrType = this.GetAttributeType(this.m_arrTokensStack[this.m_iStackPos - 1].ID);
            attr.IsOLE = false;
            for (int iElementsNum1 = this.m_iElementsNum - 1; iElementsNum1 > -1; --iElementsNum1)
            {
                if (this.m_arrElements[iElementsNum1].Pos.Index <= this.m_arrTokensStack[this.m_iStackPos - 1].Index)
                {
                    // Only a CASTControlDecl qualifies; any other element found first drops the
                    // attribute and leaves the stack as it was.
                    if (this.m_arrElements[iElementsNum1] is CASTControlDecl)
                    {
                        CASTControlDecl control = (CASTControlDecl)this.m_arrElements[iElementsNum1];
                        int iElementsNum2 = iElementsNum1 + 1;
                        while (iElementsNum2 < this.m_iElementsNum)
                        {
                            this.m_arrElements[iElementsNum2].InitParent = this.m_oName;
                            if (!attr.ArgumentsExists)
                                attr.Arguments = new CASTExpressionCollection();
                            attr.Arguments.Add((CASTExpression)this.m_arrElements[iElementsNum2]);
                            this.m_arrElements[iElementsNum2].InitParent = attr;
                            ++iElementsNum2;
                        }
                        if (attr.AttrType == EASTAttributeType.FORMAT)
                            control.AttrFormat = true;
                        else if (attr.AttrType == EASTAttributeType.USE && attr.ArgumentsExists)
                        {
                            control.AttrUse = true;
                            if (attr.Arguments[0] is CASTSimpleReferenceExpr && ((CASTSimpleReferenceExpr)attr.Arguments[0]).Name[0] == '?')
                                this.m_oCU.AddChunk(CLexAnalyzer.GetID(((CASTSimpleReferenceExpr)attr.Arguments[0]).Name).NameUp, ((CASTSimpleReferenceExpr)attr.Arguments[0]).Pos, this.m_oName);
                            if (attr.Arguments.Count > 2 && attr.Arguments[2] is CASTSimpleReferenceExpr && ((CASTSimpleReferenceExpr)attr.Arguments[2]).Name[0] == '?')
                                this.m_oCU.AddChunk(CLexAnalyzer.GetID(((CASTSimpleReferenceExpr)attr.Arguments[2]).Name).NameUp, ((CASTSimpleReferenceExpr)attr.Arguments[2]).Pos, this.m_oName);
                        }
                        attr.InitParent = this.m_oName;
                        if (!control.AttributesExists)
                            control.Attributes = new CASTAttributeCollection();
                        control.Attributes.Add(attr);
                        attr.InitParent = control;
                        this.m_iElementsNum = iElementsNum1 + 1;
                        // The end position again comes from m_iPositionEnd and the line and column
                        // from the RPAR fields.
                        control.Reg.PositionEnd = this.m_iPositionEnd;
                        control.Reg.LineEnd = this.m_iLineRPAR;
                        control.Reg.ColumnEnd = this.m_iColumnRPAR;
                        this.AddComments(control);
                    }
                    break;
                }
            }
        }
    }
}
