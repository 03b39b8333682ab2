/*
 * Grammar-rule actions for the syntax analyzer, which turn reduced tokens into AST nodes for
 * controls, windows, reports and code-section statements, plus helpers for equates, attribute
 * kinds and error text. Each action reads tokens around m_iStackPos in m_arrTokensStack and works
 * on a shared element stack (m_arrElements, m_iElementsNum) and a list of element indices for
 * statements (m_arrStatements, m_iStatementsNum). Header rules such as rcid, wcid and apphead push
 * a container and register it as a statement. Follow-up rules such as rptctrl0, wincntrl0,
 * winitem1 and dataattrs1 pop the elements parsed after a header and attach them as arguments or
 * attributes. code0, code1 and _code2 switch between data and code modes and fold local
 * declarations into the current procedure or namespace.
 */
using System;
using System.Collections.Generic;

using Clarion;

using ClarionCompiler.AST;

namespace ClarionCompiler.SyntaxAnalyzer
{
    public partial class CAnalyzer : CASTElement
    {
        #region Grammar rules

        #region Grammar rules for data section

        #region dataattrs1
        /// <summary>
        /// Builds an OLE control attribute named by the token one below the stack top and attaches
        /// it to the control container that owns it. Scanning the element stack from the top, the
        /// first element that starts at or before that name token is taken as the owner. If that
        /// element is not a CASTControlContainerDecl, the loop stops, nothing is attached and the
        /// stack is left as it was. Otherwise every element above the owner becomes an argument of
        /// the attribute and is popped.
        /// </summary>
        public void dataattrs1()
        {
            CASTControlAttribute oCAttr = new CASTControlAttribute();

            // The attribute starts at the name token, which sits one below the current stack
            // position.
            oCAttr.Pos = m_arrTokensStack[m_iStackPos - 1].Pos;

            // The end of the attribute's region comes from the recorded closing-parenthesis
            // position fields, so the region covers its whole argument list.
            oCAttr.Reg.PositionEnd = m_iPositionEnd;
            oCAttr.Reg.LineEnd = m_iLineRPAR;
            oCAttr.Reg.ColumnEnd = m_iColumnRPAR;

            oCAttr.Name = m_arrTokensStack[m_iStackPos - 1].StrData.ToString();

            // The kind is not looked up through GetAttributeType; it is fixed as UNKNOWN and the
            // attribute is flagged as OLE instead.
            oCAttr.AttrType = EASTAttributeType.UNKNOWN;
            oCAttr.IsOLE = true;

            for (int iIndex = m_iElementsNum - 1; iIndex > -1; iIndex--)
            {
                // Elements that start after the name token were parsed inside the attribute's
                // parentheses, so the first element at or before it marks the boundary between the
                // owner and the arguments.
                if (m_arrElements[iIndex].Pos.Index <= m_arrTokensStack[m_iStackPos - 1].Index)
                {

                    if (!(m_arrElements[iIndex] is CASTControlContainerDecl))
                    {
                        break;
                    }

                    CASTControlContainerDecl oCtrl = ((CASTControlContainerDecl)m_arrElements[iIndex]);

                    // Add arguments to command
                    for (int iElementIndex = iIndex + 1; iElementIndex < m_iElementsNum; iElementIndex++)
                    {
                        // The parent is first set to m_oName and only then to the attribute once
                        // the element has been added to it.
                        m_arrElements[iElementIndex].InitParent = m_oName;

                        // The argument collection is created on first use, so an attribute with
                        // nothing after its owner keeps ArgumentsExists false.
                        if (!oCAttr.ArgumentsExists)
                        {
                            oCAttr.Arguments = new CASTExpressionCollection();
                        }

                        // Every element above the owner must be a CASTExpression; any other
                        // element type makes this cast throw InvalidCastException.
                        oCAttr.Arguments.Add((CASTExpression)m_arrElements[iElementIndex]);

                        m_arrElements[iElementIndex].InitParent = oCAttr;
                    }

                    oCAttr.InitParent = m_oName;

                    if (!oCtrl.AttributesExists)
                    {
                        oCtrl.Attributes = new CASTAttributeCollection();
                    }

                    oCtrl.Attributes.Add(oCAttr);

                    oCAttr.InitParent = oCtrl;

                    // The arguments are popped by cutting the count to just above the owner.
                    // Example: with 5 elements and the owner at index 2, indices 3 and 4 go into
                    // the attribute and m_iElementsNum becomes 3.
                    m_iElementsNum = iIndex + 1;

                    // The container's body region is extended to the end of this attribute's
                    // closing parenthesis, so each added attribute moves the body end further.
                    oCtrl.BodyReg.PositionBody = m_iPositionEnd;
                    oCtrl.BodyReg.LineBody = m_iLineRPAR;
                    oCtrl.BodyReg.ColumnBody = m_iColumnRPAR;

                    AddComments(oCtrl);
                    break;
                }
            }
        }
        #endregion

        #endregion

        #region Grammar rules for declarations
        #region rcid
        /// <summary>
        /// Creates a REPORT container from the keyword token at the stack top, pushes it and
        /// records it as a statement, so that rptctrl0 can later find it as the last entry of
        /// m_arrStatements. Nothing happens if the top token or its ID is null. When the token
        /// below is a LABEL with an ID, that label names the report and the region is built from
        /// the label; otherwise the region is built from the keyword alone.
        /// </summary>
        public void rcid()
        {
            if ((m_arrTokensStack[m_iStackPos] != null) && (m_arrTokensStack[m_iStackPos].ID != null))
            {
                CASTType oType = new CASTType(m_arrTokensStack[m_iStackPos], m_arrTokensStack[m_iStackPos].Pos);
                CASTReportContainerDecl oReport = new CASTReportContainerDecl(oType);

                // Report with label (: serID REPORT
                if ((m_arrTokensStack[m_iStackPos - 1] != null) && (m_arrTokensStack[m_iStackPos - 1].ID != null)
                    && (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.LABEL))
                {
                    oReport.BodyReg = m_arrTokensStack[m_iStackPos - 1].BodyReg(m_arrTokensStack[m_iStackPos]);
                    oReport.OriginalName = m_arrTokensStack[m_iStackPos - 1].ID.Name;
                }
                else //Report without label REPORT
                {
                    oReport.BodyReg = m_arrTokensStack[m_iStackPos].BodyReg(m_arrTokensStack[m_iStackPos]);
                }

                // AddObject's result goes to AddStatement, so the statement list holds the
                // report's element index, which rptctrl0 and code1 read back through
                // m_arrStatements.
                AddStatement(AddObject(oReport));
            }
        }
        #endregion
        #region rptctrl0
        /// <summary>
        /// Moves the elements parsed after the REPORT keyword into the report's argument list. It
        /// looks only at the most recent statement and does nothing unless that statement is a
        /// report container. The boundary is the first element from the top that starts at or
        /// before the token one below the stack top. Every element above the boundary becomes an
        /// argument, and the count is cut back to just past the boundary.
        /// </summary>
        public void rptctrl0()
        {
            // This needs at least one recorded statement; with m_iStatementsNum at 0 the statement
            // index would be -1 and the access would throw.
            CASTElement oRepElem = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];

            if (oRepElem is CASTReportContainerDecl)
            {
                CASTReportContainerDecl repReport = (CASTReportContainerDecl)oRepElem;

                // Add arguments to REPORT structure
                for (int iIndex = m_iElementsNum - 1; iIndex > -1; iIndex--)
                {
                    // Unlike dataattrs1, the type of the boundary element is not checked; it
                    // simply stays on the stack.
                    if (m_arrElements[iIndex].Pos.Index <= m_arrTokensStack[m_iStackPos - 1].Index)
                    {
                        for (int iElementIndex = iIndex + 1; iElementIndex < m_iElementsNum; iElementIndex++)
                        {
                            m_arrElements[iElementIndex].InitParent = m_oName;

                            if (!repReport.ArgumentsExists)
                            {
                                repReport.Arguments = new CASTExpressionCollection();
                            }

                            repReport.Arguments.Add((CASTExpression)m_arrElements[iElementIndex]);

                            m_arrElements[iElementIndex].InitParent = repReport;
                        }
                        m_iElementsNum = iIndex + 1;
                        // The method returns after the first boundary. If no element qualifies,
                        // the stack and the report are left unchanged.
                        return;
                    }
                }
            }
        }
        #endregion
        #region apphead
        /// <summary>
        /// Builds a window-type container from a label two below the stack top and a keyword one
        /// below it, then reports naming and placement errors. Next it gathers the elements parsed
        /// after the keyword as the container's arguments, and only then pushes the container and
        /// registers it as a statement. Unlike wcid, this rule requires a label: the token two
        /// below the top must carry a non-null ID.
        /// </summary>
        public void apphead()
        {
            CASTType oType = new CASTType(m_arrTokensStack[m_iStackPos - 1], m_arrTokensStack[m_iStackPos - 1].Pos);
            CASTWindowContainerDecl wndWindow = new CASTWindowContainerDecl(oType);
            // The region is built from the label token, with the keyword token as the other end.
            wndWindow.BodyReg = m_arrTokensStack[m_iStackPos - 2].BodyReg(m_arrTokensStack[m_iStackPos - 1]);
            wndWindow.OriginalName = m_arrTokensStack[m_iStackPos - 2].ID.Name;

            // A name containing the marker __CLN__ is reported as an invalid identifier, but the
            // container is still built and added.
            if( wndWindow.OriginalName.Contains("__CLN__") )
            {
                CError.Report(ErrorCode.E_IdentifierInvalid, wndWindow.Pos, wndWindow.OriginalName);
            }

            // In CLASS compile mode a WINDOW keyword is an error unless m_bC7File is set; keywords
            // of any other kind pass this check.
            if( ( m_oMod.CompileMode == ECompileMode.CLASS ) && !m_bC7File && (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.WINDOW) )
            {
                CError.Report(ErrorCode.E_WINDOWNotAllowedInClass, wndWindow.Pos);
            }

            // Add arguments to WINDOW structure
            for(int iIndex = m_iElementsNum - 1; iIndex > -1; iIndex--)
            {
                // The boundary test is the same as in rptctrl0: elements that start after the
                // keyword token are arguments, and the loop stops at the first element that does
                // not.
                if( m_arrElements[iIndex].Pos.Index <= m_arrTokensStack[m_iStackPos - 1].Index )
                {
                    for(int iElementIndex = iIndex + 1; iElementIndex < m_iElementsNum; iElementIndex++)
                    {
                        m_arrElements[iElementIndex].InitParent = m_oName;

                        if( !wndWindow.ArgumentsExists )
                        {
                            wndWindow.Arguments = new CASTExpressionCollection();
                        }

                        wndWindow.Arguments.Add((CASTExpression)m_arrElements[iElementIndex]);

                        m_arrElements[iElementIndex].InitParent = wndWindow;
                    }

                    m_iElementsNum = iIndex + 1;
                    break;
                }
            }

            // The container is pushed only after its arguments have been popped, so it lands
            // directly above the boundary element instead of above its own arguments.
            AddStatement(AddObject(wndWindow));
        }

        #endregion
        #region winhead
        /// <summary>
        /// Shares the whole apphead action, including the label requirement, the __CLN__ name check
        /// and the CLASS-mode WINDOW check.
        /// </summary>
        public void winhead() { this.apphead(); }
        #endregion
        #region winitem0
        /// <summary>
        /// Starts a window control from the keyword at the stack top and pushes it without
        /// registering a statement; winitem1 later finds the control by its type instead of through
        /// m_arrStatements. A LABEL token with an ID one below the top gives the control its name
        /// and the start of its region. Unlike rcid and wcid, the top token is not checked for
        /// null.
        /// </summary>
        public void winitem0()
        {
            CASTType oType = new CASTType(m_arrTokensStack[m_iStackPos], m_arrTokensStack[m_iStackPos].Pos);
            CASTWindowControlDecl oWCntr = new CASTWindowControlDecl(oType);

            if ((m_arrTokensStack[m_iStackPos - 1] != null) && (m_arrTokensStack[m_iStackPos - 1].ID != null)
                && (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.LABEL))
            {
                // Controls get a plain region (Reg), while the containers in this file get a body
                // region (BodyReg).
                oWCntr.Reg = m_arrTokensStack[m_iStackPos - 1].Reg(m_arrTokensStack[m_iStackPos]);
                oWCntr.OriginalName = m_arrTokensStack[m_iStackPos - 1].ID.Name;
            }
            else
            {
                oWCntr.Reg = m_arrTokensStack[m_iStackPos].Reg(m_arrTokensStack[m_iStackPos]);
            }

            AddObject(oWCntr);
        }
        #endregion
        #region winitem1
        /// <summary>
        /// Closes the most recent window control. It scans down from the stack top for the first
        /// CASTWindowControlDecl, moves every element above it into the control's arguments and
        /// cuts the stack back to just past the control. It then extends the control's region to
        /// the last recorded closing parenthesis. The owner is found by its type, not by position,
        /// so the nearest control from the top is used whatever token positions are involved. If no
        /// control is on the stack, nothing changes.
        /// </summary>
        public void winitem1()
        {
            for (int iIndex = m_iElementsNum - 1; iIndex > -1; iIndex--)
            {
                if (m_arrElements[iIndex] is CASTWindowControlDecl)
                {
                    CASTWindowControlDecl oWCntr = (CASTWindowControlDecl)m_arrElements[iIndex];

                    for (int iElementIndex = iIndex + 1; iElementIndex < m_iElementsNum; iElementIndex++)
                    {
                        m_arrElements[iElementIndex].InitParent = m_oName;

                        if (!oWCntr.ArgumentsExists)
                        {
                            oWCntr.Arguments = new CASTExpressionCollection();
                        }

                        oWCntr.Arguments.Add((CASTExpression)m_arrElements[iElementIndex]);

                        m_arrElements[iElementIndex].InitParent = oWCntr;
                    }
                    // Example: with the control at index 4 and 7 elements, indices 5 and 6 become
                    // arguments and m_iElementsNum becomes 5.
                    m_iElementsNum = iIndex + 1;

                    oWCntr.Reg.PositionEnd = m_iPositionEnd;
                    oWCntr.Reg.LineEnd = m_iLineRPAR;
                    oWCntr.Reg.ColumnEnd = m_iColumnRPAR;

                    AddComments(oWCntr);
                    break;
                }
            }
        }
        #endregion
        #region wcid
        /// <summary>
        /// Creates a window container from the keyword at the stack top, pushes it and records it
        /// as a statement for wincntrl0. A preceding LABEL token with an ID supplies the name and
        /// the start of the body region. Nothing is created if the top token or its ID is null.
        /// </summary>
        public void wcid()
        {
            if ((m_arrTokensStack[m_iStackPos] != null) && (m_arrTokensStack[m_iStackPos].ID != null))
            {
                CASTType oType = new CASTType(m_arrTokensStack[m_iStackPos], m_arrTokensStack[m_iStackPos].Pos);
                CASTWindowContainerDecl oWind = new CASTWindowContainerDecl(oType);

                if ((m_arrTokensStack[m_iStackPos - 1] != null) && (m_arrTokensStack[m_iStackPos - 1].ID != null)
                    && (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.LABEL))
                {
                    oWind.BodyReg = m_arrTokensStack[m_iStackPos - 1].BodyReg(m_arrTokensStack[m_iStackPos]);
                    oWind.OriginalName = m_arrTokensStack[m_iStackPos - 1].ID.Name;
                }
                else
                {
                    oWind.BodyReg = m_arrTokensStack[m_iStackPos].BodyReg(m_arrTokensStack[m_iStackPos]);
                }

                AddStatement(AddObject(oWind));
            }
        }
        #endregion
        #region wincntrl0
        /// <summary>
        /// The window counterpart of rptctrl0. If the latest statement is a window container, every
        /// element after the boundary (the first element from the top that starts at or before the
        /// token one below the stack top) becomes an argument and is popped. Otherwise nothing
        /// happens.
        /// </summary>
        public void wincntrl0()
        {
            CASTElement oWindElem = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];

            if (oWindElem is CASTWindowContainerDecl)
            {
                CASTWindowContainerDecl wndWindow = (CASTWindowContainerDecl)oWindElem;

                // Add arguments to WINDOW structure
                for (int iIndex = m_iElementsNum - 1; iIndex > -1; iIndex--)
                {
                    if (m_arrElements[iIndex].Pos.Index <= m_arrTokensStack[m_iStackPos - 1].Index)
                    {
                        for (int iElementIndex = iIndex + 1; iElementIndex < m_iElementsNum; iElementIndex++)
                        {
                            m_arrElements[iElementIndex].InitParent = m_oName;

                            if (!wndWindow.ArgumentsExists)
                            {
                                wndWindow.Arguments = new CASTExpressionCollection();
                            }

                            wndWindow.Arguments.Add((CASTExpression)m_arrElements[iElementIndex]);

                            m_arrElements[iElementIndex].InitParent = wndWindow;
                        }
                        m_iElementsNum = iIndex + 1;
                        return;
                    }
                }
            }
        }
        #endregion

        #endregion
        #region Grammar rules for statements
        #region begin0
        /// <summary>
        /// Picks the block node from the keyword at the stack top: CHECKED and UNCHECKED get their
        /// own statement types, and every other kind becomes a begin/end block. The node is pushed
        /// but not registered in m_arrStatements.
        /// </summary>
        public void begin0()
        {
            CASTStatement oSt;

            switch (m_arrTokensStack[m_iStackPos].Kind)
            {
                case LexemEnum.CHECKED:     oSt = new CASTCheckedStmt();     break;
                case LexemEnum.UNCHECKED:   oSt = new CASTUncheckedStmt();   break;
                default:                    oSt = new CASTBeginEndStmt();    break;
            }

            oSt.Reg = m_arrTokensStack[m_iStackPos].Reg(m_arrTokensStack[m_iStackPos]);

            AddObject(oSt);
        }
        #endregion
        #region code0
        /// <summary>
        /// Tracks whether parsing is in a code or data section and passes the code flag to the
        /// lexer. A CODE keyword enters code mode, leaves data mode, clears m_bEnumerator and saves
        /// its position in m_oCodePos. Any other keyword leaves code mode, and only DATA turns data
        /// mode on. While data mode is already on, a PROCEDURE or FUNCTION keyword returns at once,
        /// leaving both flags and the lexer state as they were.
        /// </summary>
        public void code0()
        {
            if (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.CODE)
            {
                m_oCodePos = m_arrTokensStack[m_iStackPos].Pos;

                m_bInCode	= true;
                m_bInData	= false;

                m_bEnumerator = false;
            }
            else
            {
                if( m_bInData )
                {
                    if( (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.PROCEDURE)
                        || (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.FUNCTION) )
                    {
                        return;
                     }
                }

                m_bInCode = false;

                if (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.DATA)
                {
                    m_bInData = true;
                }
                else
                {
                    m_bInData = false;
                }
            }

            // The lexer is told on every path except the early return, so its code flag follows
            // m_bInCode.
            m_oPre.Lex.InCode(m_bInCode);
        }
        #endregion
        #region code1
        /// <summary>
        /// Folds the elements collected after the latest statement into that statement once more
        /// than one statement is recorded. For a procedure definition, every CASTDeclaration
        /// element after the procedure's own element becomes its child, and the procedure's region
        /// is extended to the end of the token at the stack top. For a namespace, the body region
        /// is set only when that token is CODE, and the namespace is then passed to AddData. For
        /// any statement type, including neither of these, the element stack is afterwards cut back
        /// to one past the statement's element.
        /// </summary>
        public void code1()
        {
            if (m_iStatementsNum > 1)
            {
                CASTElement oStmt = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];

                if (oStmt is CASTProcedureDefinition)
                {
                    CASTProcedureDefinition oProcDef = (CASTProcedureDefinition)oStmt;

                    // CODE command attached to procedure
                    for (int iIndex = (m_arrStatements[m_iStatementsNum - 1] + 1); iIndex < m_iElementsNum; iIndex++)
                    {
                        if (m_arrElements[iIndex] is CASTDeclaration)
                        {
                            m_arrElements[iIndex].InitParent = m_oName;
                            oProcDef.AddChild(m_arrElements[iIndex]);
                            m_arrElements[iIndex].InitParent = oProcDef;
                        }
                    }

                    oProcDef.Reg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
                    oProcDef.Reg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
                    oProcDef.Reg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;
                }
                else if (oStmt is CASTNamespace)
                {
                    CASTNamespace oNmspc = (CASTNamespace)oStmt;

                    if (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.CODE)
                    {
                        oNmspc.BodyReg = m_arrTokensStack[m_iStackPos].BodyReg(m_arrTokensStack[m_iStackPos]);
                    }

                    AddData(oNmspc);
                }

                // Remove these elements, as they were added to the procedure definition
                m_iElementsNum = m_arrStatements[m_iStatementsNum - 1];

                // Also remove the CODE command after the procedure definition.
                m_iElementsNum++;
            }
        }
        #endregion
        #region code2
        /// <summary>
        /// Attaches the single topmost element, if it is a CASTDeclaration, to the most recent
        /// procedure definition or namespace among the statements. It walks the statements from
        /// newest to oldest, skips every other kind and stops at the first procedure or namespace
        /// it meets. If the top element is a declaration, it becomes that statement's child and is
        /// popped; otherwise nothing changes. The loop ends before statement 0, so the first
        /// recorded statement is never examined.
        /// </summary>
        public void _code2()
        {
            // Handle potential procedure definition sprawled across the code word, starting at the bottom of the statements (most recent).
            for (int iIndex = m_iStatementsNum; iIndex > 1; iIndex--)
            {
                CASTElement oStmt = m_arrElements[m_arrStatements[iIndex - 1]];

                if (oStmt is CASTProcedureDefinition)
                {
                    CASTProcedureDefinition oProcDef = (CASTProcedureDefinition)oStmt;

                    // Found a procedure definition, add local data to it (if available)
                    if (m_arrElements[m_iElementsNum - 1] is CASTDeclaration)
                    {
                        m_arrElements[m_iElementsNum - 1].InitParent = m_oName;
                        oProcDef.AddChild(m_arrElements[m_iElementsNum - 1]);
                        m_arrElements[m_iElementsNum - 1].InitParent = oProcDef;
                        --m_iElementsNum;
                        return;
                    }
                    break;
                }
                else if (oStmt is CASTNamespace)
                {
                    CASTNamespace oNmspc = (CASTNamespace)oStmt;

                    // Found a namespace definition, add local data to it (if available)
                    if (m_arrElements[m_iElementsNum - 1] is CASTDeclaration)
                    {
                        m_arrElements[m_iElementsNum - 1].InitParent = m_oName;
                        oNmspc.AddChild(m_arrElements[m_iElementsNum - 1]);
                        --m_iElementsNum;
                        return;
                    }
                    break;
                }
            }
        }
        #endregion
        #region foreach0
        /// <summary>
        /// Pushes a FOREACH node covering the keyword token and registers it as a statement.
        /// </summary>
        public void foreach0()
        {
            CASTForEachStmt oForEach = new CASTForEachStmt();

            oForEach.Reg = m_arrTokensStack[m_iStackPos].Reg(m_arrTokensStack[m_iStackPos]);

            AddStatement(AddObject(oForEach));
        }
        #endregion
        #region lock0
        /// <summary>
        /// Pushes a LOCK node covering the keyword token; unlike foreach0 and loop0, it is not
        /// registered as a statement.
        /// </summary>
        public void lock0()
        {
            CASTLockStmt oObj = new CASTLockStmt();

            oObj.Reg = m_arrTokensStack[m_iStackPos].Reg(m_arrTokensStack[m_iStackPos]);

            AddObject(oObj);
        }
        #endregion
        #region loop0
        /// <summary>
        /// Pushes a LOOP node covering the keyword token and registers it as a statement.
        /// </summary>
        public void loop0()
        {
            CASTLoopStmt oLoop = new CASTLoopStmt();

            oLoop.Reg = m_arrTokensStack[m_iStackPos].Reg(m_arrTokensStack[m_iStackPos]);

            AddStatement(AddObject(oLoop));
        }
        #endregion
        #region new0
        /// <summary>
        /// Pushes an object-creation expression and registers it as a statement. Only its start
        /// position is set, not a full region.
        /// </summary>
        public void new0()
        {
            CASTObjectCreateExpr oObj = new CASTObjectCreateExpr();
            oObj.Pos = m_arrTokensStack[m_iStackPos].Pos;

            AddStatement(AddObject(oObj));
        }
        #endregion
        #region report0
        /// <summary>
        /// Runs only in REPORT compile mode while no report has been recorded and a cursor position
        /// exists. If the cursor is in the current token's file (compared without regard to case
        /// under the current culture) on or after the line of the token one below the stack top, it
        /// sets m_bReport and calls CError.Initialize.
        /// </summary>
        public void report0()
        {
            // If we're in a report file
            // In the report file, there is only one report and it is not a prototype so no extra tokens
            if ((m_oMod.CompileMode == ECompileMode.REPORT) && (m_posCursor != null) && (m_oReport == null) &&
                m_posCursor.File.Equals(m_oToken.File, StringComparison.CurrentCultureIgnoreCase) &&
                m_posCursor.Line >= m_arrTokensStack[m_iStackPos - 1].Line)
            {
                // And the output view is currently in the report file
                m_bReport = true;
                CError.Initialize();
            }
        }
        #endregion
        #region return0
        /// <summary>
        /// Clears m_bRetVal when this rule is reduced; nothing else is recorded for it.
        /// </summary>
        public void return0() { m_bRetVal = false; }
        #endregion
        #endregion
        #endregion

        #region Local methods

        /// <summary>
        /// Registers the equate declared by the element at the given index and returns true only
        /// when AddEquate is called. The element must be a variable declaration whose type is an
        /// equate and whose first argument is a primitive expression holding the name. The second
        /// argument is evaluated for the value, and the runtime type of the result picks the lexeme
        /// kind stored in the CEquateInfo. The declaration's source text, cut from m_htFiles, goes
        /// along with it. Any other element, or a declaration that fails a check, returns false.
        /// </summary>
        private bool CheckEquate(int iElementsNum)
        {
            if (m_arrElements[iElementsNum] is CASTVariableDecl)
            {
                CASTVariableDecl oDecl = (CASTVariableDecl)m_arrElements[iElementsNum];

                if (oDecl.Type.IsEquate)
                {
                    if (oDecl.Arguments[0] is CASTPrimitiveExpr)
                    {
                        CASTPrimitiveExpr oArg = (CASTPrimitiveExpr)oDecl.Arguments[0];

                        // Having only the name argument means no value was given: a warning is
                        // reported and nothing is added.
                        if (oDecl.Arguments.Count == 1)
                        {
                            // Equate must have a value
                            CError.Report(ErrorCode.W_EquateWithOutValue, oDecl.Type.Pos);
                            return false;
                        }

                        string strEvalValue = string.Empty;

                        // The source text is looked up by the upper-cased name of the
                        // declaration's file. If the table, the text or the region is missing, or
                        // the region is empty, strEvalValue stays empty.
                        if (m_htFiles != null)
                        {
                            string strLines = (string)m_htFiles[CLexAnalyzer.GetID(oDecl.Reg.File).NameUp];

                            if (strLines != null)
                            {
                                if (oDecl.Reg != null)
                                {
                                    if ((oDecl.Reg.PositionEnd - oDecl.Reg.Position) > 0)
                                    {
                                        // A region that runs past the end of the text is clipped.
                                        // Example: for text length 100 and a region from 90 to
                                        // 120, only 10 characters remain but 30 are asked for, so
                                        // Substring(90) returns the last 10.
                                        if ((strLines.Length - oDecl.Reg.Position) < (oDecl.Reg.PositionEnd - oDecl.Reg.Position))
                                        {
                                            strEvalValue = strLines.Substring(oDecl.Reg.Position);
                                        }
                                        else
                                        {
                                            strEvalValue = strLines.Substring(oDecl.Reg.Position, oDecl.Reg.PositionEnd - oDecl.Reg.Position);
                                        }
                                    }
                                }
                            }
                        }

                        string EquateName = (string)oArg.Value;
                        // The name is resolved through the lexer's identifier table, and its
                        // upper-cased form (NameUp) is the key used for the duplicate checks
                        // below.
                        CIDInfo oEquateNameID = CLexAnalyzer.GetID(EquateName);
                        CEquateInfo oInfo = new CEquateInfo(oDecl.Pos, strEvalValue);
                        CASTExpression oNewArg;

                        oNewArg = (CASTExpression)oDecl.Arguments[1];
                        oNewArg.InitParent = m_arrElements[0];

                        oInfo.Name = oEquateNameID.Name;
                        // The value is evaluated before the too-many-values check below, so
                        // evaluation runs even for a declaration that is then rejected.
                        oInfo.Data = oNewArg.Evaluate();

                        // More than one value after the name gives a warning and the equate is not
                        // added.
                        if (oDecl.Arguments.Count > 2)
                        {
                            CError.Report(ErrorCode.W_EquateWithMoreValues, ((CASTExpression)oDecl.Arguments[1]).Pos);
                            return false;
                        }

                        // An expression with no constant value is accepted only when it is a
                        // simple reference; the equate then stores the referenced name with kind
                        // ID.
                        if (oInfo.Data == CASTExpression.NotAValue)
                        {
                            if (oDecl.Arguments[1] is CASTSimpleReferenceExpr)
                            {
                                CASTSimpleReferenceExpr oSRExpr = (CASTSimpleReferenceExpr)oDecl.Arguments[1];
                                oInfo.Kind = LexemEnum.ID;
                                oInfo.Name = oSRExpr.Name;

                                CIDInfo oID = CLexAnalyzer.GetID(oInfo.NameUp);

                                // A warning is given if the referenced name is a known lexeme
                                // whose kind lies strictly between OR and QSTNG, but in that case
                                // the equate is still added.
                                if ((oID != null) && ((oID.Kind > LexemEnum.OR) && (oID.Kind < LexemEnum.QSTNG)))
                                {
                                    CError.Report(ErrorCode.W_EquateValueInvalid, ((CASTExpression)oDecl.Arguments[1]).Pos);
                                }
                            }
                            else
                            {
                                // Any other non-constant expression is rejected with a warning.
                                CError.Report(ErrorCode.W_EquateValueInvalid, ((CASTExpression)oDecl.Arguments[1]).Pos);
                                return false;
                            }
                        }
                        else if (oInfo.Data is string)
                        {
                            oInfo.Kind = LexemEnum.STR;
                            oInfo.Data = (string)oInfo.Data;
                        }
                        else if ((oInfo.Data is float) || (oInfo.Data is double))
                        {
                            oInfo.Kind = LexemEnum.REAL;
                        }
                        else if (oInfo.Data is ClaDecimal)
                        {
                            oInfo.Kind = LexemEnum.DECIMAL;
                        }
                        else
                        {
                            // Every value type not matched above falls back to INT.
                            oInfo.Kind = LexemEnum.INT;
                        }

                        bool bDup = false;

                        // A name already in m_htEquates is removed before AddEquate is called and
                        // flagged as a duplicate. A name in m_htProgEquates is only flagged, and
                        // that table is left as it is.
                        if (m_htEquates.ContainsKey(oEquateNameID.NameUp))
                        {
                            bDup = true;
                            m_htEquates.Remove(oEquateNameID.NameUp);
                        }
                        else if (m_htProgEquates.ContainsKey(oEquateNameID.NameUp))
                        {
                            bDup = true;
                        }

                        AddEquate(EquateName, oInfo, bDup, oArg.Pos);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Maps the lexeme kind of an attribute keyword to the matching attribute type. Any kind
        /// not listed, including identifiers that are not keywords, gives UNKNOWN.
        /// </summary>
        private EASTAttributeType GetAttributeType(CIDInfo oID)
        {
            switch (oID.Kind)
            {
                case LexemEnum.ABSTRACT:        return EASTAttributeType.ABSTRACT;
                case LexemEnum.AUTO:            return EASTAttributeType.AUTO;
                case LexemEnum.AUTODISPOSE:     return EASTAttributeType.AUTODISPOSE;
                case LexemEnum.BINARY:          return EASTAttributeType.BINARY;
                case LexemEnum.BINDABLE:        return EASTAttributeType.BINDABLE;
                case LexemEnum.C:               return EASTAttributeType.C;
                case LexemEnum.COM:             return EASTAttributeType.COM;
                case LexemEnum.CREATE:          return EASTAttributeType.CREATE;
                case LexemEnum.DELEGATE:        return EASTAttributeType.DELEGATE;
                case LexemEnum.DERIVED:         return EASTAttributeType.DERIVED;
                case LexemEnum.DIM:             return EASTAttributeType.DIM;
                case LexemEnum.DLL:             return EASTAttributeType.DLL;
                case LexemEnum.DRIVER:          return EASTAttributeType.DRIVER;
                case LexemEnum.DUP:             return EASTAttributeType.DUP;
                case LexemEnum.DYNAMIC:         return EASTAttributeType.DYNAMIC;
                case LexemEnum.ENCRYPT:         return EASTAttributeType.ENCRYPT;
                case LexemEnum.EXTERNAL:        return EASTAttributeType.EXTERNAL;
                case LexemEnum.FILTER:          return EASTAttributeType.FILTER;
                case LexemEnum.GETONLY:         return EASTAttributeType.GETONLY;
                case LexemEnum.GLOBALCLASS:     return EASTAttributeType.GLOBALCLASS;
                case LexemEnum.IMPLEMENTS:      return EASTAttributeType.IMPLEMENTS;
                case LexemEnum.INNER:           return EASTAttributeType.INNER;
                case LexemEnum.INTERNAL:        return EASTAttributeType.INTERNAL;
                case LexemEnum.LINK:            return EASTAttributeType.LINK;
                case LexemEnum.MODULE:          return EASTAttributeType.MODULE;
                case LexemEnum.NAME:            return EASTAttributeType.NAME;
                case LexemEnum.NETCLASS:        return EASTAttributeType.NETCLASS;
                case LexemEnum.NEW:             return EASTAttributeType.NEW;
                case LexemEnum.NOCASE:          return EASTAttributeType.NOCASE;
                case LexemEnum.OEM:             return EASTAttributeType.OEM;
                case LexemEnum.OPT:             return EASTAttributeType.OPT;
                case LexemEnum.ORDER:           return EASTAttributeType.ORDER;
                case LexemEnum.OVER:            return EASTAttributeType.OVER;
                case LexemEnum.OVERRIDE:        return EASTAttributeType.OVERRIDE;
                case LexemEnum.OWNER:           return EASTAttributeType.OWNER;
                case LexemEnum.PASCAL:          return EASTAttributeType.PASCAL;
                case LexemEnum.PARTIAL:         return EASTAttributeType.PARTIAL;
                case LexemEnum.PRE:             return EASTAttributeType.PRE;
                case LexemEnum.PRIMARY:         return EASTAttributeType.PRIMARY;
                case LexemEnum.PRIVATE:         return EASTAttributeType.PRIVATE;
                case LexemEnum.PROC:            return EASTAttributeType.PROC;
                case LexemEnum.PROTECTED:       return EASTAttributeType.PROTECTED;
                case LexemEnum.PUBLIC:          return EASTAttributeType.PUBLIC;
                case LexemEnum.RAW:             return EASTAttributeType.RAW;
                case LexemEnum.RECLAIM:         return EASTAttributeType.RECLAIM;
                case LexemEnum.REPLACE:         return EASTAttributeType.REPLACE;
                case LexemEnum.SEALED:          return EASTAttributeType.SEALED;
                case LexemEnum.SETONLY:         return EASTAttributeType.SETONLY;
                case LexemEnum.STATIC:          return EASTAttributeType.STATIC;
                case LexemEnum.THREAD:          return EASTAttributeType.THREAD;
                case LexemEnum.TYPE:            return EASTAttributeType.TYPE;
                case LexemEnum.VIRTUAL:         return EASTAttributeType.VIRTUAL;
                case LexemEnum.USE:             return EASTAttributeType.USE;
            }
            return EASTAttributeType.UNKNOWN;
        }

        /// <summary>
        /// Builds an attribute from the token at the given offset from m_iStackPos. The region runs
        /// from that token to the recorded closing-parenthesis position, and the type comes from
        /// GetAttributeType. The token's ID must not be null, because both the name and the type
        /// are read from it.
        /// </summary>
        protected CASTAttribute CreateAttribute(int iStackOffset)
        {
            CTokenInfo oToken = m_arrTokensStack[m_iStackPos + iStackOffset];
            CASTAttribute oAttribute = CASTAttribute.CreateInstance(false);

            oAttribute.Pos = oToken.Pos;

            oAttribute.Reg.PositionEnd = m_iPositionEnd;
            oAttribute.Reg.LineEnd = m_iLineRPAR;
            oAttribute.Reg.ColumnEnd = m_iColumnRPAR;

            oAttribute.Name = oToken.ID.Name;
            oAttribute.AttrType = GetAttributeType(oToken.ID);

            return oAttribute;
        }

        /// <summary>
        /// Appends the printable form of a lexeme kind to an error string, putting a space first
        /// when the string is not empty. Identifiers, labels, literals, pictures, line breaks and
        /// EOF appear as the enum name in angle brackets. Punctuation and operators appear as their
        /// symbol, and every other kind appears as its bare enum name. Example: COMMA appended to
        /// "expected" gives "expected ,", and ID appended to an empty string gives "&lt;ID&gt;".
        /// </summary>
        private string GetErrStr(string strErr, LexemEnum eKind)
        {
            if (strErr.Length > 0)
            {
                strErr += " ";
            }
            switch (eKind)
            {
                case LexemEnum.ID:
                case LexemEnum.LABEL:
                case LexemEnum.SLABEL:
                case LexemEnum.RLABEL:
                case LexemEnum.INT:
                case LexemEnum.REAL:
                case LexemEnum.DECIMAL:
                case LexemEnum.STR:
                case LexemEnum.PICT:
                case LexemEnum.LINEBREAK:
                case LexemEnum.EOF:
                    // Angle brackets set token classes apart from keywords, which the default case
                    // prints without them.
                    strErr += "<" + Enum.GetName(typeof(LexemEnum), eKind) + ">";
                    break;
                case LexemEnum.LPAR:                // (
                    {
                        strErr += "(";
                        break;
                    }
                case LexemEnum.RPAR:                // )
                    {
                        strErr += ")";
                        break;
                    }
                case LexemEnum.LBRA:                // [
                    {
                        strErr += "[";
                        break;
                    }
                case LexemEnum.RBRA:                // ]
                    {
                        strErr += "]";
                        break;
                    }
                case LexemEnum.COMMA:               // ,
                    {
                        strErr += ",";
                        break;
                    }
                case LexemEnum.COLON:               // :
                    {
                        strErr += ":";
                        break;
                    }
                case LexemEnum.PLUS:                // +
                    {
                        strErr += "+";
                        break;
                    }
                case LexemEnum.MINUS:               // -
                    {
                        strErr += "-";
                        break;
                    }
                case LexemEnum.MUL:                 // *
                    {
                        strErr += "*";
                        break;
                    }
                case LexemEnum.DIV:                 // /
                    {
                        strErr += "/";
                        break;
                    }
                case LexemEnum.MOD:                 // %
                    {
                        strErr += "%";
                        break;
                    }
                case LexemEnum.POW:                 // ^
                    {
                        strErr += "^";
                        break;
                    }
                case LexemEnum.LT:                  // <
                    {
                        strErr += "<";
                        break;
                    }
                case LexemEnum.GT:                  // >
                    {
                        strErr += ">";
                        break;
                    }
                // _LT_ and _GT_ print the same symbols as LT and GT, so the message text does not
                // tell the two pairs apart.
                case LexemEnum._LT_:                // <
                    {
                        strErr += "<";
                        break;
                    }
                case LexemEnum._GT_:                // >
                    {
                        strErr += ">";
                        break;
                    }
                case LexemEnum.EQ:                  // =
                    {
                        strErr += "=";
                        break;
                    }
                case LexemEnum.AEQ:                 // &=
                    {
                        strErr += "&=";
                        break;
                    }
                case LexemEnum.CAT:                 //&
                    {
                        strErr += "&";
                        break;
                    }
                case LexemEnum.DAS:                 // :=:
                    {
                        strErr += ":=:";
                        break;
                    }
                case LexemEnum.LCURL:               // {
                    {
                        strErr += "{";
                        break;
                    }
                case LexemEnum.RCURL:               // }
                    {
                        strErr += "}";
                        break;
                    }
                case LexemEnum.PSEP:                // $
                    {
                        strErr += "$";
                        break;
                    }
                case LexemEnum.DOT:                 // .
                    {
                        strErr += ".";
                        break;
                    }
                case LexemEnum.SEMICOLON:           // ;
                    {
                        strErr += ";";
                        break;
                    }
                default:
                    // For keyword kinds, the enum name is the text shown in the message.
                    strErr += Enum.GetName(typeof(LexemEnum), eKind);
                    break;
            }
            return strErr;
        }
        #endregion
    }
}
