/*
 * Semantic actions run by the parser as grammar rules reduce: they turn the tokens for variable,
 * class, queue, group, struct and interface declarations, base types, generic constraints,
 * prototypes and inline member bodies into AST nodes. Each action reads tokens by fixed offsets
 * below m_iStackPos in m_arrTokensStack and works on the element stack m_arrElements, whose live
 * size is m_iElementsNum. m_arrStatements records the element index where each open statement
 * starts. Order matters: class0 switches the lexer into profile mode and fills the LPAR/RPAR
 * position fields, and a basetype action later reads those fields and switches profile mode off;
 * the commas actions count dimensions before simpdecl2 or simpdecl4 read them.
 */
using System;
using Clarion;
using ClarionCompiler.AST;

namespace ClarionCompiler.SyntaxAnalyzer
{
    /// <summary>
    /// Class that stores all the actions taked while the parsing on Clarion Language help to build an AST based on CASTElement
    /// </summary>
    public partial class CAnalyzer: CASTElement
    {
        /// <summary>
        /// Builds a plain variable declaration from a label at two below the top and the token
        /// above it, attaches the type element that belongs to it, and moves any trailing
        /// expression elements into its Arguments.
        /// </summary>
        public void simpdecl1()
        {
            CASTVariableDecl oVarDecl=new CASTVariableDecl();
            // When a named label is present, the region runs from the label to the next token and
            // the name is taken from it; otherwise only the position of the token one below the
            // top is used and OriginalName stays unset.
            if(m_arrTokensStack[m_iStackPos-2]!=null && m_arrTokensStack[m_iStackPos-2].ID!=null && m_arrTokensStack[m_iStackPos-2].Kind==LexemEnum.LABEL)
            {
                oVarDecl.Reg=m_arrTokensStack[m_iStackPos-2].Reg(m_arrTokensStack[m_iStackPos-1]);
                oVarDecl.OriginalName=m_arrTokensStack[m_iStackPos-2].ID.Name;
            }
            else
                oVarDecl.Pos=m_arrTokensStack[m_iStackPos-1].Pos;
            // Scans down from the top for the first element starting at or before the declaration;
            // an exact match is the type itself, otherwise the type is the element just above it.
            // For example, with elements at positions 3, 7 and 9 and a declaration at 5, index 0
            // (position 3) stops the scan and index 1 (position 7) becomes the type.
            for(int i=m_iElementsNum-1;i>-1;i--)
            {
                if(m_arrElements[i].Pos.Index<=oVarDecl.Pos.Index)
                {
                    if(m_arrElements[i].Pos.Index==oVarDecl.Pos.Index)
                        oVarDecl.Type=(CASTType)m_arrElements[i];
                    else
                        oVarDecl.Type=(CASTType)m_arrElements[i+1];
                    // A plain declaration is neither a reference nor an array reference, but it is
                    // marked as reference compatible.
                    oVarDecl.Type.InitParent=oVarDecl;
                    oVarDecl.Type.IsReference=false;
                    oVarDecl.Type.IsArrayReference=false;
                    oVarDecl.Type.IsRefCompatible=true;
                    oVarDecl.HasParams=m_bArgs;
                    // For an equate type with a label, the label name is added as the first
                    // argument as a primitive expression positioned at the label.
                    if(oVarDecl.Type.IsEquate && oVarDecl.OriginalName!=null)
                    {
                        CASTPrimitiveExpr oEq=new CASTPrimitiveExpr(m_arrTokensStack[m_iStackPos-2].ID.Name);
                        oEq.Pos=m_arrTokensStack[m_iStackPos-2].Pos;
                        if(!oVarDecl.ArgumentsExists)
                            oVarDecl.Arguments=new CASTExpressionCollection();
                        oVarDecl.Arguments.Add(oEq);
                    }
                    // Every element above the last one starting at or before the type's position
                    // is appended to Arguments in stack order, so the arguments keep their source
                    // order.
                    for(int j=m_iElementsNum-1;j>-1;j--)
                    {
                        if(m_arrElements[j].Pos.Index<=oVarDecl.Type.Pos.Index)
                        {
                            for(int k=j+1;k<m_iElementsNum;k++)
                            {
                                // Each moved element is parented to m_oName first and then
                                // re-parented to the declaration; the same two-step pattern is
                                // used wherever this file hands elements to a new owner.
                                m_arrElements[k].InitParent=m_oName;
                                if(!oVarDecl.ArgumentsExists)
                                    oVarDecl.Arguments=new CASTExpressionCollection();
                                oVarDecl.Arguments.Add((CASTExpression)m_arrElements[k]);
                                m_arrElements[k].InitParent=oVarDecl;
                            }
                            m_iElementsNum=j+1;
                            break;
                        }
                    }
                    // This final truncation to i+1 entries takes effect over the j+1 set just
                    // above, dropping the moved arguments and, when the type sat at i+1, the type
                    // as well.
                    m_iElementsNum=i+1;
                    break;
                }
            }
            // The end of the region comes from the analyzer's current end-position fields rather
            // than from a token.
            oVarDecl.Reg.PositionEnd=m_iPositionEnd;
            oVarDecl.Reg.LineEnd=m_iLineEnd;
            oVarDecl.Reg.ColumnEnd=m_iColumnEnd;
            AddObject(oVarDecl);
            // For equates, the top element index is passed to CheckEquate and then one element is
            // removed from the element stack.
            if(oVarDecl.Type.IsEquate)
            {
                CheckEquate(m_iElementsNum-1);
                m_iElementsNum--;
            }
        }

        /// <summary>
        /// Same pattern as simpdecl1 for an array-reference declaration: the label sits four below
        /// the top, the token three below gives the position, and the dimension count comes from
        /// the token two below.
        /// </summary>
        public void simpdecl2()
        {
            CASTVariableDecl oVarDecl=new CASTVariableDecl();
            if(m_arrTokensStack[m_iStackPos-4]!=null && m_arrTokensStack[m_iStackPos-4].ID!=null && m_arrTokensStack[m_iStackPos-4].Kind==LexemEnum.LABEL)
            {
                oVarDecl.Reg=m_arrTokensStack[m_iStackPos-4].Reg(m_arrTokensStack[m_iStackPos-3]);
                oVarDecl.OriginalName=m_arrTokensStack[m_iStackPos-4].ID.Name;
            }
            else
                oVarDecl.Pos=m_arrTokensStack[m_iStackPos-3].Pos;
            for(int i=m_iElementsNum-1;i>-1;i--)
            {
                if(m_arrElements[i].Pos.Index<=oVarDecl.Pos.Index)
                {
                    if(m_arrElements[i].Pos.Index==oVarDecl.Pos.Index)
                        oVarDecl.Type=(CASTType)m_arrElements[i];
                    else
                        oVarDecl.Type=(CASTType)m_arrElements[i+1];
                    oVarDecl.Type.InitParent=oVarDecl;
                    oVarDecl.Type.IsArrayReference=true;
                    oVarDecl.Type.IsRefCompatible=true;
                    // Dimensions is the count accumulated by commas0 and commas1, so a declaration
                    // with two commas gets 3.
                    oVarDecl.Type.Dimensions=m_arrTokensStack[m_iStackPos-2].IntData;
                    m_iElementsNum=i+1;
                    break;
                }
            }
            oVarDecl.Reg.PositionEnd=m_iPositionEnd;
            oVarDecl.Reg.LineEnd=m_iLineEnd;
            oVarDecl.Reg.ColumnEnd=m_iColumnEnd;
            AddObject(oVarDecl);
        }

        /// <summary>
        /// Reference declaration: the label sits two below the top and the region always extends to
        /// the current top token, which differs from simpdecl1 where it stops one below the top.
        /// </summary>
        public void simpdecl3()
        {
            CASTVariableDecl oVarDecl=new CASTVariableDecl();
            if(m_arrTokensStack[m_iStackPos-2]!=null && m_arrTokensStack[m_iStackPos-2].ID!=null && m_arrTokensStack[m_iStackPos-2].Kind==LexemEnum.LABEL)
            {
                // Without a label, the region still spans from the token one below the top to the
                // top token, so Pos is set in both branches before the element search.
                oVarDecl.Reg=m_arrTokensStack[m_iStackPos-2].Reg(m_arrTokensStack[m_iStackPos]);
                oVarDecl.OriginalName=m_arrTokensStack[m_iStackPos-2].ID.Name;
            }
            else
                oVarDecl.Reg=m_arrTokensStack[m_iStackPos-1].Reg(m_arrTokensStack[m_iStackPos]);
            for(int i=m_iElementsNum-1;i>-1;i--)
            {
                if(m_arrElements[i].Pos.Index<=oVarDecl.Pos.Index)
                {
                    if(m_arrElements[i].Pos.Index==oVarDecl.Pos.Index)
                        oVarDecl.Type=(CASTType)m_arrElements[i];
                    else
                        oVarDecl.Type=(CASTType)m_arrElements[i+1];
                    oVarDecl.Type.InitParent=oVarDecl;
                    // Only IsReference is set here; the array and compatibility flags keep
                    // whatever value the type element already has.
                    oVarDecl.Type.IsReference=true;
                    oVarDecl.HasParams=m_bArgs;
                    m_iElementsNum=i+1;
                    break;
                }
            }
            oVarDecl.Reg.PositionEnd=m_iPositionEnd;
            oVarDecl.Reg.LineEnd=m_iLineEnd;
            oVarDecl.Reg.ColumnEnd=m_iColumnEnd;
            AddObject(oVarDecl);
        }

        /// <summary>
        /// Reference to an array: the label sits five below the top and the position token three
        /// below; both reference flags are set and the dimension count is read from the token two
        /// below.
        /// </summary>
        public void simpdecl4()
        {
            CASTVariableDecl oVarDecl=new CASTVariableDecl();
            if(m_arrTokensStack[m_iStackPos-5]!=null && m_arrTokensStack[m_iStackPos-5].ID!=null && m_arrTokensStack[m_iStackPos-5].Kind==LexemEnum.LABEL)
            {
                oVarDecl.Reg=m_arrTokensStack[m_iStackPos-5].Reg(m_arrTokensStack[m_iStackPos-3]);
                oVarDecl.OriginalName=m_arrTokensStack[m_iStackPos-5].ID.Name;
            }
            else
                oVarDecl.Pos=m_arrTokensStack[m_iStackPos-3].Pos;
            for(int i=m_iElementsNum-1;i>-1;i--)
            {
                if(m_arrElements[i].Pos.Index<=oVarDecl.Pos.Index)
                {
                    if(m_arrElements[i].Pos.Index==oVarDecl.Pos.Index)
                        oVarDecl.Type=(CASTType)m_arrElements[i];
                    else
                        oVarDecl.Type=(CASTType)m_arrElements[i+1];
                    oVarDecl.Type.InitParent=oVarDecl;
                    oVarDecl.Type.IsReference=true;
                    oVarDecl.Type.IsArrayReference=true;
                    oVarDecl.Type.Dimensions=m_arrTokensStack[m_iStackPos-2].IntData;
                    m_iElementsNum=i+1;
                    break;
                }
            }
            oVarDecl.Reg.PositionEnd=m_iPositionEnd;
            oVarDecl.Reg.LineEnd=m_iLineEnd;
            oVarDecl.Reg.ColumnEnd=m_iColumnEnd;
            AddObject(oVarDecl);
        }

        /// <summary>
        /// Starts a dimension count at 1 on the current token and resets the comma counter.
        /// </summary>
        public void commas0()
        {
            m_arrTokensStack[m_iStackPos].IntData=1;
            m_iCommas=0;
        }

        /// <summary>
        /// Adds one to the count held on the token two below the top, which carries the running
        /// count through each reduction; starting at 1, two reductions give 3.
        /// </summary>
        public void commas1()
        {
            m_arrTokensStack[m_iStackPos-2].IntData+=1;
            m_iCommas++;
        }

        /// <summary>
        /// Opens a class-like declaration for the keyword on top of the token stack, choosing the
        /// node type by keyword kind, and pushes it both as an element and as a new statement so
        /// later member actions can find it through m_arrStatements.
        /// </summary>
        public void class0()
        {
            // Both the LPAR and RPAR fields are set to the end of the keyword, so a declaration
            // with no parenthesized base type gets a zero-length body start there.
            m_iIndexRPAR=m_arrTokensStack[m_iStackPos].Index;
            m_iLineRPAR=m_arrTokensStack[m_iStackPos].LineEnd;
            m_iColumnRPAR=m_arrTokensStack[m_iStackPos].ColumnEnd;
            m_iPositionEnd=m_arrTokensStack[m_iStackPos].PositionEnd;
            m_iLineLPAR=m_iLineRPAR;
            m_iColumnLPAR=m_iColumnRPAR;
            m_iIndexLPAR=m_iIndexRPAR;
            // Profile mode stays on until a basetype or getter action turns it off.
            m_oPre.Lex.InProfile=true;
            if(!m_bInOmitCompile)
            {
                // Outside an omitted block, while code or data is being suppressed, GROUP, QUEUE
                // and STRUCT return before any node is built; any other kind clears m_bInData and
                // is still built.
                if((m_bNoCode && m_bInCode) || (m_bNoData && m_bInData))
                    switch(m_arrTokensStack[m_iStackPos].Kind)
                    {
                        case LexemEnum.GROUP:
                        case LexemEnum.QUEUE:
                        case LexemEnum.STRUCT: return;
                        default:
                            m_bInData=false;
                            break;
                    }
            }
            CASTClassDecl oClass;
            switch(m_arrTokensStack[m_iStackPos].Kind)
            {
                case LexemEnum.GROUP: oClass=new CASTGroupDecl(); break;
                case LexemEnum.QUEUE: oClass=new CASTQueueDecl(); break;
                case LexemEnum.STRUCT: oClass=new CASTStructDecl(); break;
                case LexemEnum.INTERFACE: oClass=new CASTClassDecl(true); break;
                case LexemEnum.HEADER:
                default: oClass=new CASTClassDecl(); break;
            }
            // With a label just below the keyword, the body region spans from label to keyword and
            // the name is taken from the label; otherwise the region covers the keyword alone.
            if(m_arrTokensStack[m_iStackPos-1]!=null && m_arrTokensStack[m_iStackPos-1].ID!=null && m_arrTokensStack[m_iStackPos-1].Kind==LexemEnum.LABEL)
            {
                oClass.BodyReg=m_arrTokensStack[m_iStackPos-1].BodyReg(m_arrTokensStack[m_iStackPos]);
                oClass.OriginalName=m_arrTokensStack[m_iStackPos-1].ID.Name;
                // Names containing the marker string "__CLN__" are reported as an invalid
                // identifier, but the declaration is still built.
                if(oClass.OriginalName.Contains("__CLN__"))
                    CError.Report(ErrorCode.InvalidIdentifier,oClass.Pos,oClass.OriginalName);
            }
            else
                oClass.BodyReg=m_arrTokensStack[m_iStackPos].BodyReg(m_arrTokensStack[m_iStackPos]);
            oClass.InitParent=m_oName;
            // A queue receives a child group whose name is the identifier obtained for
            // "__CLA_QGrp_" followed by the queue name; the first name assignment is replaced by
            // the second.
            if(oClass is CASTQueueDecl)
            {
                CASTQueueDecl oQ=(CASTQueueDecl)oClass;
                CASTGroupDecl oG=new CASTGroupDecl();
                oG.Pos=oQ.Pos;
                oG.OriginalName=oQ.OriginalName;
                oG.OriginalName=CLexAnalyzer.GetID("__CLA_QGrp_"+oQ.OriginalName).Name;
                oG.InitParent=m_oName;
                oQ.CombineChild(oG);
                oG.InitParent=oQ;
            }
            AddStatement(AddObject(oClass));
        }

        /// <summary>
        /// Closes a class header with no parenthesized base. If the class sits one below the top
        /// and a type is on top, the type's generic arguments become the class's generic parameters
        /// and the type is popped.
        /// </summary>
        public void basetype0()
        {
            if(m_arrElements[m_iElementsNum-2] is CASTClassDecl)
            {
                CASTClassDecl oClass=(CASTClassDecl)m_arrElements[m_iElementsNum-2];
                if(m_arrElements[m_iElementsNum-1] is CASTType)
                {
                    CASTType oType=(CASTType)m_arrElements[m_iElementsNum-1];
                    if(oType.GenericArgsExists)
                    {
                        // Each generic argument becomes a generic parameter, and the collection is
                        // created on first use; a type without generic arguments is still popped.
                        foreach(CASTType oTp in oType.GenericArgs)
                        {
                            CASTGenericParam oParam=new CASTGenericParam(oTp);
                            oParam.InitParent=m_oName;
                            if(!oClass.GenericParamsExists)
                                oClass.GenericParams=new CASTGenericParamCollection();
                            oClass.GenericParams.Add(oParam);
                            oParam.InitParent=oClass;
                        }
                        oClass.IsGeneric=true;
                    }
                    m_iElementsNum--;
                }
                // Body start and region end are both set from the RPAR fields, which class0 placed
                // at the keyword end.
                oClass.BodyReg.PositionBody=m_iPositionEnd;
                oClass.BodyReg.LineBody=m_iLineRPAR;
                oClass.BodyReg.ColumnBody=m_iColumnRPAR;
                oClass.BodyReg.PositionEnd=m_iPositionEnd;
                oClass.BodyReg.LineEnd=m_iLineRPAR;
                oClass.BodyReg.ColumnEnd=m_iColumnRPAR;
            }
            // Profile mode is switched off here whether or not a class was found.
            m_oPre.Lex.InProfile=false;
        }

        /// <summary>
        /// Closes a header with parentheses and nothing between them that this rule keeps: LPAR
        /// comes from the token one below the top and RPAR from the top token, then generic
        /// parameters are taken from the top type as in basetype0.
        /// </summary>
        public void basetype1()
        {
            m_iIndexLPAR=m_arrTokensStack[m_iStackPos-1].Index;
            m_iLineLPAR=m_arrTokensStack[m_iStackPos-1].Line;
            m_iColumnLPAR=m_arrTokensStack[m_iStackPos-1].Column;
            m_iIndexRPAR=m_arrTokensStack[m_iStackPos].Index;
            m_iLineRPAR=m_arrTokensStack[m_iStackPos].LineEnd;
            m_iColumnRPAR=m_arrTokensStack[m_iStackPos].ColumnEnd;
            m_iPositionEnd=m_arrTokensStack[m_iStackPos].PositionEnd;
            if(m_arrElements[m_iElementsNum-2] is CASTClassDecl)
            {
                CASTClassDecl oClass=(CASTClassDecl)m_arrElements[m_iElementsNum-2];
                if(m_arrElements[m_iElementsNum-1] is CASTType)
                {
                    CASTType oType=(CASTType)m_arrElements[m_iElementsNum-1];
                    if(oType.GenericArgsExists)
                    {
                        foreach(CASTType oTp in oType.GenericArgs)
                        {
                            CASTGenericParam oParam=new CASTGenericParam(oTp);
                            oParam.InitParent=m_oName;
                            if(!oClass.GenericParamsExists)
                                oClass.GenericParams=new CASTGenericParamCollection();
                            oClass.GenericParams.Add(oParam);
                            oParam.InitParent=oClass;
                        }
                        oClass.IsGeneric=true;
                    }
                    m_iElementsNum--;
                }
                // Unlike basetype0, this sets the declaration's own region end and the body start,
                // leaving the body region end unchanged.
                oClass.Reg.PositionEnd=m_iPositionEnd;
                oClass.Reg.LineEnd=m_iLineRPAR;
                oClass.Reg.ColumnEnd=m_iColumnRPAR;
                oClass.BodyReg.PositionBody=m_iPositionEnd;
                oClass.BodyReg.LineBody=m_iLineRPAR;
                oClass.BodyReg.ColumnBody=m_iColumnRPAR;
            }
            m_oPre.Lex.InProfile=false;
        }

        /// <summary>
        /// Closes a header with a base name inside parentheses. The class is expected three below
        /// the top of the element stack, with the class name type and the base type above it.
        /// </summary>
        public void basetype2()
        {
            m_iIndexLPAR=m_arrTokensStack[m_iStackPos-2].Index;
            m_iLineLPAR=m_arrTokensStack[m_iStackPos-2].Line;
            m_iColumnLPAR=m_arrTokensStack[m_iStackPos-2].Column;
            m_iIndexRPAR=m_arrTokensStack[m_iStackPos].Index;
            m_iLineRPAR=m_arrTokensStack[m_iStackPos].LineEnd;
            m_iColumnRPAR=m_arrTokensStack[m_iStackPos].ColumnEnd;
            m_iPositionEnd=m_arrTokensStack[m_iStackPos].PositionEnd;
            if(m_arrElements[m_iElementsNum-3] is CASTClassDecl)
            {
                CASTClassDecl oClass=(CASTClassDecl)m_arrElements[m_iElementsNum-3];
                // Only an identifier between the parentheses is handled; for any other token the
                // class is left unchanged apart from the LPAR/RPAR fields.
                if(m_arrTokensStack[m_iStackPos-1].Kind==LexemEnum.ID)
                {
                    if(m_arrElements[m_iElementsNum-1] is CASTType)
                    {
                        // The top type becomes the base type and is popped, so the next check sees
                        // the type just below it, which carries the class's own generic arguments.
                        oClass.Parent=(CASTType)m_arrElements[m_iElementsNum-1];
                        oClass.Parent.InitParent=oClass;
                        m_iElementsNum--;
                    }
                    if(m_arrElements[m_iElementsNum-1] is CASTType)
                    {
                        CASTType oType=(CASTType)m_arrElements[m_iElementsNum-1];
                        if(oType.GenericArgsExists)
                        {
                            foreach(CASTType oTp in oType.GenericArgs)
                            {
                                CASTGenericParam oParam=new CASTGenericParam(oTp);
                                oParam.InitParent=m_oName;
                                if(!oClass.GenericParamsExists)
                                    oClass.GenericParams=new CASTGenericParamCollection();
                                oClass.GenericParams.Add(oParam);
                                oParam.InitParent=oClass;
                            }
                            oClass.IsGeneric=true;
                        }
                        m_iElementsNum--;
                    }
                    oClass.Reg.PositionEnd=m_iPositionEnd;
                    oClass.Reg.LineEnd=m_iLineRPAR;
                    oClass.Reg.ColumnEnd=m_iColumnRPAR;
                    oClass.BodyReg.PositionBody=m_iPositionEnd;
                    oClass.BodyReg.LineBody=m_iLineRPAR;
                    oClass.BodyReg.ColumnBody=m_iColumnRPAR;
                }
            }
            m_oPre.Lex.InProfile=false;
        }

        /// <summary>
        /// Profile mode is turned on for a constraint clause and turned off again by constraint.
        /// </summary>
        public void where0()
        {
            m_oPre.Lex.InProfile=true;
        }

        public void constraint()
        {
            m_oPre.Lex.InProfile=false;
        }

        public void cnstypes0()
        {
        }

        public void cnstypes1()
        {
        }

        /// <summary>
        /// Handles a constraint that names only a generic parameter and marks it as requiring a
        /// default constructor on the enclosing class or procedure.
        /// </summary>
        public void cnstype1()
        {
            // If an object-creation expression is on top, its statement is closed and the element
            // stack is cut back to where that statement began, discarding everything pushed since.
            if(m_arrElements[m_iElementsNum-1] is CASTObjectCreateExpr)
            {
                m_iStatementsNum--;
                m_iElementsNum=m_arrStatements[m_iStatementsNum];
            }
            if(m_arrElements[m_iElementsNum-1] is CASTClassDecl)
            {
                CASTClassDecl oClass=(CASTClassDecl)m_arrElements[m_iElementsNum-1];
                if(oClass.GenericParamsExists)
                    foreach(CASTGenericParam oParam in oClass.GenericParams.Values)
                    {
                        // The parameter name from the token two below is matched with
                        // current-culture case-insensitive comparison; only the first match is
                        // flagged, and no match leaves everything unchanged without an error.
                        if(oParam.Name.Equals(m_arrTokensStack[m_iStackPos-2].ID.Name, StringComparison.CurrentCultureIgnoreCase))
                        {
                            oParam.GenericAttributes|=EConstraints.DEFAULTCTOR;
                            break;
                        }
                    }
            }
            else if(m_arrElements[m_iElementsNum-1] is CASTProcedureDecl)
            {
                CASTProcedureDecl oClass=(CASTProcedureDecl)m_arrElements[m_iElementsNum-1];
                if(oClass.GenericParamsExists)
                    foreach(CASTGenericParam oParam in oClass.GenericParams.Values)
                    {
                        if(oParam.Name.Equals(m_arrTokensStack[m_iStackPos-2].ID.Name, StringComparison.CurrentCultureIgnoreCase))
                        {
                            oParam.GenericAttributes|=EConstraints.DEFAULTCTOR;
                            break;
                        }
                    }
            }
        }

        /// <summary>
        /// Applies one constraint to a generic parameter of the declaration two below the top of
        /// the element stack, with the constraint element on top.
        /// </summary>
        public void cnstype2()
        {
            bool bFound=false;
            if(m_arrElements[m_iElementsNum-2] is CASTClassDecl)
            {
                CASTClassDecl oClass=(CASTClassDecl)m_arrElements[m_iElementsNum-2];
                if(oClass.GenericParamsExists)
                {
                    foreach(CASTGenericParam oParam in oClass.GenericParams.Values)
                    {
                        if(oParam.Name.Equals(m_arrTokensStack[m_iStackPos-2].ID.Name, StringComparison.CurrentCultureIgnoreCase))
                        {
                            bFound=true;
                            // The constraint token is read as NEW by its upper-case name, as CLASS
                            // or STRUCT by keyword, and anything else is kept as a constraint
                            // element.
                            if(m_arrTokensStack[m_iStackPos].Kind==LexemEnum.ID && m_arrTokensStack[m_iStackPos].ID.NameUp.Equals("NEW"))
                            {
                                oParam.GenericAttributes|=EConstraints.DEFAULTCTOR;
                                break;
                            }
                            else if(m_arrTokensStack[m_iStackPos].ID.Keyword==KeywordEnum.CLASS)
                            {
                                oParam.GenericAttributes|=EConstraints.CLASSTYPE;
                                break;
                            }
                            else if(m_arrTokensStack[m_iStackPos].ID.Keyword==KeywordEnum.STRUCT)
                            {
                                // In the class branch, STRUCT sets both the value-type flag and
                                // the default-constructor flag; in the procedure branch it sets
                                // only the value-type flag.
                                oParam.GenericAttributes|=EConstraints.ISVALTYPE;
                                oParam.GenericAttributes|=EConstraints.DEFAULTCTOR;
                                break;
                            }
                            else
                            {
                                // An unrecognized constraint is stored in the parameter's
                                // Constraints collection, created on first use, and parented to
                                // the declaration.
                                if(!oParam.ConstraintsExists)
                                    oParam.Constraints=new CASTConstraintCollection();
                                oParam.Constraints.Add(m_arrElements[m_iElementsNum-1]);
                                m_arrElements[m_iElementsNum-1].InitParent=oClass;
                                break;
                            }
                        }
                    }
                    // An error is reported only when the declaration has generic parameters and
                    // none matches; a declaration with no generic parameters is left unchanged
                    // without an error.
                    if(!bFound)
                        CError.Report(ErrorCode.NotFoundInThisContext,m_arrTokensStack[m_iStackPos-2].Pos,m_arrTokensStack[m_iStackPos-2].ID.Name);
                    // A type element on top is popped whether or not a parameter matched.
                    if(m_arrElements[m_iElementsNum-1] is CASTType)
                        m_iElementsNum--;
                }
            }
            else if(m_arrElements[m_iElementsNum-2] is CASTProcedureDecl)
            {
                CASTProcedureDecl oClass=(CASTProcedureDecl)m_arrElements[m_iElementsNum-2];
                if(oClass.GenericParamsExists)
                {
                    foreach(CASTGenericParam oParam in oClass.GenericParams.Values)
                    {
                        if(oParam.Name.Equals(m_arrTokensStack[m_iStackPos-2].ID.Name, StringComparison.CurrentCultureIgnoreCase))
                        {
                            bFound=true;
                            if(m_arrTokensStack[m_iStackPos].Kind==LexemEnum.ID && m_arrTokensStack[m_iStackPos].ID.NameUp.Equals("NEW"))
                            {
                                oParam.GenericAttributes|=EConstraints.DEFAULTCTOR;
                                break;
                            }
                            else if(m_arrTokensStack[m_iStackPos].ID.Keyword==KeywordEnum.CLASS)
                            {
                                oParam.GenericAttributes|=EConstraints.CLASSTYPE;
                                break;
                            }
                            else if(m_arrTokensStack[m_iStackPos].ID.Keyword==KeywordEnum.STRUCT)
                            {
                                oParam.GenericAttributes|=EConstraints.ISVALTYPE;
                                break;
                            }
                            else
                            {
                                if(!oParam.ConstraintsExists)
                                    oParam.Constraints=new CASTConstraintCollection();
                                oParam.Constraints.Add(m_arrElements[m_iElementsNum-1]);
                                m_arrElements[m_iElementsNum-1].InitParent=oClass;
                                break;
                            }
                        }
                    }
                    if(!bFound)
                        CError.Report(ErrorCode.NotFoundInThisContext,m_arrTokensStack[m_iStackPos-2].Pos,m_arrTokensStack[m_iStackPos-2].ID.Name);
                    if(m_arrElements[m_iElementsNum-1] is CASTType)
                        m_iElementsNum--;
                }
            }
        }

        /// <summary>
        /// Completes a procedure prototype: the nearest procedure declaration below the top
        /// collects every element above it as a parameter, in source order.
        /// </summary>
        public void fullproto1()
        {
            for(int i=m_iElementsNum-1;i>-1;i--)
            {
                if(m_arrElements[i] is CASTProcedureDecl)
                {
                    int k=i+1;
                    CASTProcedureDecl oProcedure=(CASTProcedureDecl)m_arrElements[i];
                    for(;k < m_iElementsNum;k++)
                    {
                        m_arrElements[k].InitParent=m_oName;
                        if(!oProcedure.ParametersExists)
                            oProcedure.Parameters=new CASTParameterCollection();
                        oProcedure.Parameters.Add((CASTParameterDecl)m_arrElements[k]);
                        m_arrElements[k].InitParent=oProcedure;
                    }
                    // A prototype has no body, so body start and body end are both set to the
                    // current end position.
                    oProcedure.BodyReg.PositionBody=m_iPositionEnd;
                    oProcedure.BodyReg.LineBody=m_iLineEnd;
                    oProcedure.BodyReg.ColumnBody=m_iColumnEnd;
                    oProcedure.BodyReg.PositionEnd=m_iPositionEnd;
                    oProcedure.BodyReg.LineEnd=m_iLineEnd;
                    oProcedure.BodyReg.ColumnEnd=m_iColumnEnd;
                    // Truncating to i+1 leaves the procedure declaration on top of the element
                    // stack before comments are attached.
                    m_iElementsNum=i+1;
                    AddComments(oProcedure);
                    break;
                }
            }
        }

        public void dnetprocdecl0()
        {
            m_oPre.Lex.InProfile=false;
        }

        public void dnetprocdecl1()
        {
        }

        /// <summary>
        /// Starts an inline member body that follows a procedure declaration inside a class,
        /// creating a procedure definition owned by that class and opening it as a new statement.
        /// </summary>
        public void inline0()
        {
            m_bInData=true;
            if(m_arrElements[m_iElementsNum-1] is CASTProcedureDecl)
            {
                CASTProcedureDecl oProcDecl=(CASTProcedureDecl)m_arrElements[m_iElementsNum-1];
                // Indexers and properties return here after m_bInData has already been set to
                // true.
                if(oProcDecl is CASTIndexerDecl || oProcDecl is CASTPropertyDecl)
                    return;
                // The element at the start of the last open statement is the enclosing declaration
                // opened by class0.
                CASTElement oObject=m_arrElements[m_arrStatements[m_iStatementsNum-1]];
                if(oObject is CASTClassDecl)
                {
                    CASTClassDecl oClass=(CASTClassDecl)oObject;
                    CASTType oType=new CASTType(oClass.Name, new CASTPosition(oClass.Pos));
                    CASTProcedureDefinition oProc=new CASTProcedureDefinition(oProcDecl.Name, oType, oProcDecl.Interface);
                    oProc.BodyReg=m_arrTokensStack[m_iStackPos].BodyReg(m_arrTokensStack[m_iStackPos]);
                    // The chunk name joins the upper-case class and member names with a dot.
                    oProc.ChunkName=oClass.NameUp+"."+oProcDecl.NameUp;
                    foreach(CASTParameterDecl oParam in oProcDecl.Parameters.Items)
                    {
                        // Each parameter is rebuilt with a cloned type and a new position object
                        // and its flags copied, so the definition does not share those objects
                        // with the prototype.
                        CASTType oTp=(CASTType)oParam.Type.Clone();
                        CASTParameterDecl oPrm=new CASTParameterDecl(oTp, oParam.OriginalName);
                        oPrm.Pos=new CASTPosition(oParam.Pos);
                        oPrm.IsConst=oParam.IsConst;
                        oPrm.IsOptional=oParam.IsOptional;
                        oPrm.IsParams=oParam.IsParams;
                        oPrm.ByRef=oParam.ByRef;
                        oPrm.IsOut=oParam.IsOut;
                        oPrm.Dimensions=oParam.Dimensions;
                        oPrm.InitParent=m_oName;
                        if(!oProc.ParametersExists)
                            oProc.Parameters=new CASTParameterCollection();
                        oProc.Parameters.Add(oPrm);
                        oPrm.InitParent=oProc;
                    }
                    AddStatement(AddObject(oProc));
                    _procdef();// Member
                }
            }
        }

        /// <summary>
        /// Starts a getter body for a property or indexer declared just before it inside a class,
        /// creating a definition owned by that class and opening it as a new statement.
        /// </summary>
        public void getter0()
        {
            if(m_arrElements[m_iElementsNum-1] is CASTProcedureDecl)
            {
                CASTProcedureDecl oProcDecl=(CASTProcedureDecl)m_arrElements[m_iElementsNum-1];
                CASTElement oObject=m_arrElements[m_arrStatements[m_iStatementsNum-1]];// last statement
                if(oObject is CASTClassDecl)
                {
                    CASTClassDecl oClass=(CASTClassDecl)oObject;
                    CASTType oType=new CASTType(oClass.Name, new CASTPosition(oClass.Pos));
                    CASTProcedureDefinition oProc;
                    string strName;
                    string strUpName;
                    // An indexer getter uses the fixed name m_strGET_INDEXER; a property getter
                    // uses the identifier formed from the m_strGET prefix and the property name.
                    if(m_arrElements[m_iElementsNum-1] is CASTIndexerDecl)
                    {
                        strName=CIDInfo.m_strGET_INDEXER;
                        strUpName=CIDInfo.m_strGET_INDEXER;
                    }
                    else
                    {
                        strName=CLexAnalyzer.GetID(CIDInfo.m_strGET+oProcDecl.Name).Name;
                        strUpName=CLexAnalyzer.GetID(CIDInfo.m_strGET+oProcDecl.Name).NameUp;
                    }
                    oProc=new CASTProcedureDefinition(strName, oType);
                    oProc.BodyReg=m_arrTokensStack[m_iStackPos].BodyReg(m_arrTokensStack[m_iStackPos]);
                    oProc.ChunkName=oClass.NameUp+"."+strUpName;
                    oProc.Getter=true;
                    // Only indexer getters receive copies of the declaration's parameters;
                    // property getters are built without parameters.
                    if(m_arrElements[m_iElementsNum-1] is CASTIndexerDecl)
                    {
                        foreach(CASTParameterDecl oParam in oProcDecl.Parameters.Items)
                        {
                            CASTType oTp=(CASTType)oParam.Type.Clone();
                            CASTParameterDecl oPrm=new CASTParameterDecl(oTp, oParam.OriginalName);
                            oPrm.Pos=new CASTPosition(oParam.Pos);
                            oPrm.IsConst=oParam.IsConst;
                            oPrm.IsOptional=oParam.IsOptional;
                            oPrm.IsParams=oParam.IsParams;
                            oPrm.ByRef=oParam.ByRef;
                            oPrm.IsOut=oParam.IsOut;
                            oPrm.Dimensions=oParam.Dimensions;
                            oPrm.InitParent=m_oName;
                            if(!oProc.ParametersExists)
                                oProc.Parameters=new CASTParameterCollection();
                            oProc.Parameters.Add(oPrm);
                            oPrm.InitParent=oProc;
                        }
                    }
                    AddStatement(AddObject(oProc));
                }
            }
            // Profile mode is switched off here even when no getter was created.
            m_oPre.Lex.InProfile=false;
        }
    }
}
