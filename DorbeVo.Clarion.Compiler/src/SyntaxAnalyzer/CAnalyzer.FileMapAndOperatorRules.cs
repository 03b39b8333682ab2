/*
 * Semantic actions for the Clarion syntax analyzer, run as grammar rules reduce, that build AST
 * nodes for view JOIN blocks, FILE, KEY and RECORD declarations, MAP and MODULE blocks, logical,
 * comparison and arithmetic operators, and query expressions. They share three stacks.
 * m_arrTokensStack holds tokens, with m_iStackPos as the current token and lower indices as
 * earlier ones. m_arrElements, counted by m_iElementsNum, holds built nodes. m_arrStatements,
 * counted by m_iStatementsNum, holds the element indices of open block declarations. Opening
 * actions push a declaration and register it as a statement; most closing actions adopt the
 * elements above it and then cut the element count back to just past it, while operator actions
 * pop their operands and push the combined node.
 */
using ClarionCompiler.AST;
using System.Collections.Generic;

namespace ClarionCompiler.SyntaxAnalyzer
{
    public partial class CAnalyzer : CASTElement
    {
        public void join0()
        {
            // Opens a view JOIN declaration, which join1 and joinend later find on the element
            // stack.
            CASTViewJoinDecl decl = new CASTViewJoinDecl();

            // The token below the current one is checked for null, a missing ID and label kind
            // before use, because a JOIN may be written without a label; only a labelled JOIN gets
            // a name and a region that starts at the label.
            if (m_arrTokensStack[m_iStackPos - 1] != null && m_arrTokensStack[m_iStackPos - 1].ID != null && m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.LABEL)
            {
                decl.Reg = m_arrTokensStack[m_iStackPos - 1].Reg(m_arrTokensStack[m_iStackPos]);
                decl.OriginalName = m_arrTokensStack[m_iStackPos - 1].ID.Name;
            }
            else
            {
                decl.Pos = m_arrTokensStack[m_iStackPos].Pos;
            }

            // AddObject pushes the declaration and AddStatement registers it, so joinend can reach
            // it through m_arrStatements[m_iStatementsNum - 1].
            AddStatement(AddObject(decl));
        }

        public void join1()
        {
            // Scans down from the top for the nearest JOIN declaration; every element above it is
            // taken to be a parameter expression of that JOIN, and the cast on each one relies on
            // that.
            for (int i = m_iElementsNum - 1; i > -1; i--)
            {
                if (m_arrElements[i] is CASTViewJoinDecl)
                {
                    CASTViewJoinDecl decl = (CASTViewJoinDecl)m_arrElements[i];

                    for (int j = i + 1; j < m_iElementsNum; j++)
                    {
                        // Each element is parented to m_oName before it is added and re-parented
                        // to the JOIN after it is added; this order matches the other adopting
                        // loops in the file.
                        m_arrElements[j].InitParent = m_oName;

                        if (!decl.ParamsExists)
                        {
                            decl.Params = new CASTExpressionCollection();
                        }

                        decl.Params.Add((CASTExpression)m_arrElements[j]);
                        m_arrElements[j].InitParent = decl;
                    }

                    // Truncates the stack so that the JOIN is the top element again. For example,
                    // with the JOIN at index 3 and parameters at 4 and 5, the count drops from 6
                    // to 4.
                    m_iElementsNum = i + 1;
                    AddComments(decl);

                    break;
                }
            }

            // Clears the lexer's InProfile flag, which keyid0 sets and key0 also clears.
            m_oPre.Lex.InProfile = false;
        }

        public void joinend()
        {
            // Runs only when more than one statement is open, so the first entry in
            // m_arrStatements is never popped here; nothing happens unless the innermost open
            // statement is a JOIN.
            if (m_iStatementsNum > 1)
            {
                CASTElement stmt = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];

                if (stmt is CASTViewJoinDecl)
                {
                    bool bError = false;
                    bool bJoin = false;

                    CASTViewJoinDecl decl = (CASTViewJoinDecl)stmt;

                    // Walks the elements above the JOIN. Nested JOINs go into Joins, and PROJECT
                    // declarations are merged into the JOIN's Project. The counter i is stepped
                    // alongside j but is not read.
                    for (int i = 0, j = m_arrStatements[m_iStatementsNum - 1] + 1; j < m_iElementsNum; j++, i++)
                    {
                        if (m_arrElements[j] is CASTViewJoinDecl)
                        {
                            bJoin = true;

                            m_arrElements[j].InitParent = m_oName;

                            if (!decl.JoinsExists)
                            {
                                decl.Joins = new System.Collections.ArrayList();
                            }

                            decl.Joins.Add((CASTViewJoinDecl)m_arrElements[j]);
                            m_arrElements[j].InitParent = decl;
                        }
                        else if (m_arrElements[j] is CASTViewProjDecl)
                        {
                            CASTViewProjDecl proj = (CASTViewProjDecl)m_arrElements[j];

                            // A PROJECT that comes after any nested JOIN is reported as a syntax
                            // error, and only the first such PROJECT is reported; the PROJECT is
                            // still merged afterwards.
                            if (bJoin && !bError)
                            {
                                bError = true;
                                Clarion.CError.Report(Clarion.ErrorCode.SYNTAX_ERROR, proj.Pos);
                            }

                            // This reads decl.Project.Fields, so Project must already be a
                            // non-null object on a new CASTViewJoinDecl. The first PROJECT
                            // replaces an empty Project whole, and each later one has its fields
                            // appended one by one to the existing Project.
                            if (decl.Project.Fields.Count == 0)
                            {
                                proj.InitParent = decl;
                                decl.Project = proj;
                            }
                            else
                            {
                                for (int k = 0; k < proj.Fields.Count; k++)
                                {
                                    ((CASTExpression)proj.Fields[k]).InitParent = m_oName;

                                    if (!decl.Project.FieldsExists)
                                    {
                                        decl.Project.Fields = new CASTExpressionCollection();
                                    }

                                    decl.Project.Fields.Add((CASTExpression)proj.Fields[k]);
                                    ((CASTExpression)proj.Fields[k]).InitParent = decl.Project;
                                }
                            }
                        }
                    }

                    // The block ends at the closing token, so the body region is stretched to that
                    // token's end position, line and column.
                    decl.BodyReg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
                    decl.BodyReg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
                    decl.BodyReg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;
                    // Pops the JOIN statement and keeps only the elements up to and including the
                    // JOIN. For example, a JOIN at element 7 leaves m_iElementsNum at 8, which
                    // discards the adopted children from the stack because they are now held by
                    // the JOIN.
                    m_iStatementsNum--;
                    m_iElementsNum = m_arrStatements[m_iStatementsNum];
                    m_iElementsNum++;
                    AddComments(decl);
                }
            }
        }

        public void file0()
        {
            // Opens a FILE declaration; the label is the token below the current one and must have
            // an ID, because it is read without any checks.
            CASTFileDecl decl = new CASTFileDecl();

            decl.BodyReg = m_arrTokensStack[m_iStackPos - 1].BodyReg(m_arrTokensStack[m_iStackPos]);
            decl.OriginalName = m_arrTokensStack[m_iStackPos - 1].ID.Name;

            // Names that contain the sequence __CLN__ are rejected with INVALID_NAME, but the
            // declaration is still added so that parsing can go on.
            if (decl.OriginalName.Contains("__CLN__"))
            {
                Clarion.CError.Report(Clarion.ErrorCode.INVALID_NAME, decl.Pos, decl.OriginalName);
            }

            AddStatement(AddObject(decl));
            m_oPre.Lex.InProfile = false;
        }

        public void file1()
        {
            // Closes a FILE by cutting the element stack back to just past the FILE declaration.
            // Unlike joinend, this leaves m_iStatementsNum unchanged.
            if (m_iStatementsNum > 1)
            {
                CASTElement stmt = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];

                if (stmt is CASTFileDecl)
                {
                    CASTFileDecl decl = (CASTFileDecl)stmt;
                    m_iElementsNum = m_arrStatements[m_iStatementsNum - 1];
                    m_iElementsNum++;
                    AddComments(decl);
                }
            }
        }

        /// <summary>
        /// Picks the node class from the keyword after the label: KEY and INDEX both make a
        /// CASTKeyDecl, and BLOB and MEMO both make a CASTBlobDecl. The true argument marks INDEX
        /// and MEMO; any other keyword makes a plain CASTVariableDecl.
        /// </summary>
        public void keyid0()
        {
            CASTVariableDecl decl;
            switch (m_arrTokensStack[m_iStackPos].ID.Keyword)
            {
                case KeywordEnum.KEY: decl = new CASTKeyDecl(); break;
                case KeywordEnum.INDEX: decl = new CASTKeyDecl(true); break;
                case KeywordEnum.BLOB: decl = new CASTBlobDecl(); break;
                case KeywordEnum.MEMO: decl = new CASTBlobDecl(true); break;
                default: decl = new CASTVariableDecl(); break;
            }

            decl.OriginalName = m_arrTokensStack[m_iStackPos - 1].ID.Name;
            decl.Reg = m_arrTokensStack[m_iStackPos - 1].Reg(m_arrTokensStack[m_iStackPos]);

            if (decl.OriginalName.Contains("__CLN__"))
            {
                Clarion.CError.Report(Clarion.ErrorCode.INVALID_NAME, decl.Pos, decl.OriginalName);
            }

            // The declaration is registered as a statement and InProfile is set, so key0 and key1
            // can later close it.
            AddStatement(AddObject(decl));
            m_oPre.Lex.InProfile = true;
        }

        public void key0()
        {
            // Finds the nearest variable declaration on the element stack; the KEY, INDEX, BLOB
            // and MEMO nodes made by keyid0 match too, because they are assigned to a
            // CASTVariableDecl variable.
            for (int i = m_iElementsNum - 1; i > -1; i--)
            {
                if (m_arrElements[i] is CASTVariableDecl)
                {
                    bool bError = false;
                    CASTVariableDecl decl = (CASTVariableDecl)m_arrElements[i];

                    // For an EQUATE form, the token two below the current one becomes a primitive
                    // expression, and the EQUATE token becomes the declared type. That expression
                    // is added before the loop below, so it is always the first argument.
                    if (m_arrTokensStack[m_iStackPos - 1].ID.Keyword == KeywordEnum.EQUATE)
                    {
                        CASTPrimitiveExpr primExpr = new CASTPrimitiveExpr(m_arrTokensStack[m_iStackPos - 2].ID.Name);
                        primExpr.Pos = m_arrTokensStack[m_iStackPos - 2].Pos;

                        CASTType type = new CASTType(m_arrTokensStack[m_iStackPos - 1], m_arrTokensStack[m_iStackPos - 1].Pos);
                        decl.Type = type;

                        if (!decl.ArgumentsExists)
                        {
                            decl.Arguments = new CASTExpressionCollection();
                        }

                        decl.Arguments.Add(primExpr);
                    }
                    else
                    {
                        // Otherwise the token below the current one must be one of the four
                        // keywords that keyid0 handles, and any other token is reported as a
                        // missing semicolon at its position.
                        switch (m_arrTokensStack[m_iStackPos - 1].ID.Keyword)
                        {
                            case KeywordEnum.BLOB:
                            case KeywordEnum.INDEX:
                            case KeywordEnum.KEY:
                            case KeywordEnum.MEMO: break;
                            default:
                                Clarion.CASTPosition Pos = m_arrTokensStack[m_iStackPos - 1].Pos;
                                Clarion.CError.Report(Clarion.ErrorCode.SEMI_COLON_EXPECTED, Pos);
                                bError = true;
                                break;
                        }
                    }

                    // Every element above the declaration becomes one of its arguments and is cast
                    // to CASTExpression.
                    for (int j = i + 1; j < m_iElementsNum; j++)
                    {
                        m_arrElements[j].InitParent = m_oName;

                        if (!decl.ArgumentsExists)
                        {
                            decl.Arguments = new CASTExpressionCollection();
                        }

                        decl.Arguments.Add((CASTExpression)m_arrElements[j]);
                        m_arrElements[j].InitParent = decl;
                    }

                    m_iElementsNum = i + 1;

                    AddComments(decl);

                    // An EQUATE declaration is passed to CheckEquate by its element index and then
                    // popped off the element stack.
                    if (m_arrTokensStack[m_iStackPos - 1].ID.Keyword == KeywordEnum.EQUATE)
                    {
                        CheckEquate(m_iElementsNum - 1);
                        m_iElementsNum--;
                    }
                    else if (bError)
                    {
                        // After an error, the open statement's recorded element index is lowered
                        // by one so that key1 drops the faulty declaration. For example, a
                        // declaration at index 5 is recorded as 4, and key1 then sets
                        // m_iElementsNum to 5, which excludes it.
                        m_arrStatements[m_iStatementsNum - 1] = m_arrStatements[m_iStatementsNum - 1] - 1;
                    }

                    break;
                }
            }

            m_oPre.Lex.InProfile = false;
        }

        public void key1()
        {
            // Pops the innermost open statement and keeps its own element as the top of the stack;
            // with only one statement open it does nothing.
            if (m_iStatementsNum > 1)
            {
                m_iStatementsNum--;
                m_iElementsNum = m_arrStatements[m_iStatementsNum];
                m_iElementsNum++;
            }
        }

        public void record1()
        {
            CASTGroupDecl decl = new CASTGroupDecl();

            // A RECORD with a label takes its name from the label and its region from the label
            // onward; an unlabelled one is named CIDInfo.m_strRECORD, and its region covers only
            // the current token.
            if (m_arrTokensStack[m_iStackPos - 1] != null && m_arrTokensStack[m_iStackPos - 1].ID != null && m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.LABEL)
            {
                decl.BodyReg = m_arrTokensStack[m_iStackPos - 1].BodyReg(m_arrTokensStack[m_iStackPos]);
                decl.OriginalName = m_arrTokensStack[m_iStackPos - 1].ID.Name;
            }
            else
            {
                decl.BodyReg = m_arrTokensStack[m_iStackPos].BodyReg(m_arrTokensStack[m_iStackPos]);
                decl.OriginalName = CIDInfo.m_strRECORD;
            }

            AddStatement(AddObject(decl));
            m_oPre.Lex.InProfile = false;
        }

        public void map0()
        {
            if (m_iStatementsNum > 1)
            {
                // The MAP body is taken to start where the MAP token ends, so the body start
                // position, line and column are copied from that token's end.
                CASTMapDecl decl = new CASTMapDecl(m_arrTokensStack[m_iStackPos].BodyReg(m_arrTokensStack[m_iStackPos]));
                decl.BodyReg.PositionBody = m_arrTokensStack[m_iStackPos].PositionEnd;
                decl.BodyReg.LineBody = m_arrTokensStack[m_iStackPos].LineEnd;
                decl.BodyReg.ColumnBody = m_arrTokensStack[m_iStackPos].ColumnEnd;

                // The MAP is attached as a child of the enclosing namespace or procedure
                // definition when that is the open statement; in any other context it is still
                // pushed and registered, but it has no parent attached here.
                if (m_arrElements[m_arrStatements[m_iStatementsNum - 1]] is CASTNamespace)
                {
                    CASTNamespace nameDecl = (CASTNamespace)m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
                    decl.InitParent = nameDecl;
                    nameDecl.AddChild(decl);
                }
                else if (m_arrElements[m_arrStatements[m_iStatementsNum - 1]] is CASTProcedureDefinition)
                {
                    CASTProcedureDefinition procDecl = (CASTProcedureDefinition)m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
                    decl.InitParent = procDecl;
                    procDecl.AddChild(decl);
                }

                AddStatement(AddObject(decl));
            }
        }

        public void map1()
        {
            // Closes a MODULE block found as the innermost open statement, which makes each
            // procedure declaration above it a child of that MODULE. Elements of any other kind
            // above it are not adopted and are discarded by the truncation at the end.
            if (m_iStatementsNum > 1)
            {
                CASTElement stmt = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];

                if (stmt is CASTModuleDecl)
                {
                    CASTModuleDecl decl = (CASTModuleDecl)stmt;

                    for (int i = m_arrStatements[m_iStatementsNum - 1] + 1; i < m_iElementsNum; i++)
                    {
                        if (m_arrElements[i] is CASTProcedureDecl)
                        {
                            CASTProcedureDecl procDecl = (CASTProcedureDecl)m_arrElements[i];
                            procDecl.InitParent = m_oName;
                            decl.AddChild(procDecl);
                            procDecl.InitParent = decl;
                        }
                    }

                    // ModuleRegions on m_oMod is created lazily, on the first MODULE closed in the
                    // module.
                    if (!m_oMod.ModuleRegionsExists)
                    {
                        m_oMod.ModuleRegions = new List<Clarion.CASTPosition>();
                    }

                    // The recorded module region runs from the end of the module header to the
                    // token that closes it. Its start position uses decl.Reg.PositionEnd, and its
                    // end position is that of the closing token.
                    m_oMod.ModuleRegions.Add(new Clarion.CASTRegion(decl.Reg.Index, decl.Reg.PositionEnd, decl.Reg.LineEnd, decl.Reg.ColumnEnd,
                                                                        m_arrTokensStack[m_iStackPos].PositionEnd, m_arrTokensStack[m_iStackPos].LineEnd, m_arrTokensStack[m_iStackPos].ColumnEnd, decl.Pos.File, decl.Pos.PragmaLine));

                    // The MODULE's body region is stretched to the closing token, and then the
                    // statement is popped and the element stack is cut back to just past the
                    // MODULE.
                    decl.BodyReg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
                    decl.BodyReg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
                    decl.BodyReg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;
                    m_iStatementsNum--;
                    m_iElementsNum = m_arrStatements[m_iStatementsNum];
                    m_iElementsNum++;
                    AddComments(decl);
                }
            }
        }

        public void module1()
        {
            // The MODULE's region runs from the token three below the current one up to the
            // current token; the file name is expected in the token just below the current one.
            CASTModuleDecl decl = new CASTModuleDecl(m_arrTokensStack[m_iStackPos - 3].BodyReg(m_arrTokensStack[m_iStackPos]));

            // Only a non-empty string literal sets ExternalSourceFile; otherwise the MODULE is
            // added without one.
            if (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.STR && m_arrTokensStack[m_iStackPos - 1].StrData.Length > 0)
            {
                string File = m_arrTokensStack[m_iStackPos - 1].StrData;

                // The name WINDOWS API, matched case-insensitively under the current culture, is
                // mapped to user32.dll.
                if (File != null && File.Equals("WINDOWS API", System.StringComparison.CurrentCultureIgnoreCase))
                {
                    File = "user32.dll";
                }

                if (File.Length == 0)
                {
                    Clarion.CError.Report(Clarion.ErrorCode.NAME_EXPECTED, decl.Pos);
                }

                // A name with no dot gets a default extension, which depends on m_oCU.C7File. For
                // example, Utils becomes Utils.clw when C7File is true and Utils.cln when it is
                // false, while Utils.inc is kept as it is.
                if (File != null && File.IndexOf('.') < 0)
                {
                    File += m_oCU.C7File ? ".clw" : ".cln";
                }

                decl.ExternalSourceFile = File;
            }

            AddStatement(AddObject(decl));
        }

        public void module2()
        {
            // Like map1, this adopts the procedure declarations above an open MODULE and cuts the
            // element stack back to it, but it does not record a region, extend the body or pop
            // the statement.
            if (m_iStatementsNum > 1)
            {
                CASTElement stmt = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];

                if (stmt is CASTModuleDecl)
                {
                    CASTModuleDecl decl = (CASTModuleDecl)stmt;

                    for (int i = m_arrStatements[m_iStatementsNum - 1] + 1; i < m_iElementsNum; i++)
                    {
                        if (m_arrElements[i] is CASTProcedureDecl)
                        {
                            CASTProcedureDecl procDecl = (CASTProcedureDecl)m_arrElements[i];
                            procDecl.InitParent = m_oName;
                            decl.AddChild(procDecl);
                            procDecl.InitParent = decl;
                        }
                    }

                    m_iElementsNum = m_arrStatements[m_iStatementsNum - 1];
                    m_iElementsNum++;
                    AddComments(decl);
                }
            }
        }

        public void expror()
        {
            // The two top elements are the operands: the deeper one is the left operand and the
            // top one is the right. For example, a OR b turns the stack [..., a, b] into [...,
            // Or(a, b)].
            CASTElement expr1 = m_arrElements[m_iElementsNum - 1];
            CASTElement expr2 = m_arrElements[m_iElementsNum - 2];

            // If either operand is not an expression, the stack is left unchanged and no node is
            // built.
            if (expr1 is CASTExpression && expr2 is CASTExpression)
            {
                CASTExpression exprFirst = (CASTExpression)expr2;
                CASTExpression exprLast = (CASTExpression)expr1;
                CASTBinaryOperatorExpr binExpr = new CASTBinaryOperatorExpr(exprFirst, EASTBinaryOperatorType.LogicalOr, exprLast);
                // The node's position is a new CASTPosition built from the left operand's
                // position, so the whole expression is reported where it starts.
                binExpr.Pos = new Clarion.CASTPosition(exprFirst.Pos);

                m_iElementsNum -= 2;
                AddObject(binExpr);
            }
        }

        public void exprxor()
        {
            // Same pattern as expror, but it builds an exclusive-or node from the top two
            // expressions.
            CASTElement expr1 = m_arrElements[m_iElementsNum - 1];
            CASTElement expr2 = m_arrElements[m_iElementsNum - 2];

            if (expr1 is CASTExpression && expr2 is CASTExpression)
            {
                CASTExpression exprFirst = (CASTExpression)expr2;
                CASTExpression exprLast = (CASTExpression)expr1;
                CASTBinaryOperatorExpr binExpr = new CASTBinaryOperatorExpr(exprFirst, EASTBinaryOperatorType.ExclusiveOr, exprLast);
                binExpr.Pos = new Clarion.CASTPosition(exprFirst.Pos);

                m_iElementsNum -= 2;
                AddObject(binExpr);
            }
        }

        public void por()
        {
            // Records the operator in m_binOperatorType; in this file only exprcond reads that
            // field.
            m_binOperatorType = EASTBinaryOperatorType.LogicalOr;
        }

        public void pxor()
        {
            // Sets the shared operator field to exclusive-or; exprxor itself does not read the
            // field.
            m_binOperatorType = EASTBinaryOperatorType.ExclusiveOr;
        }

        public void exprand()
        {
            // Same pattern as expror, but it builds a logical-and node.
            CASTElement expr1 = m_arrElements[m_iElementsNum - 1];
            CASTElement expr2 = m_arrElements[m_iElementsNum - 2];

            if (expr1 is CASTExpression && expr2 is CASTExpression)
            {
                CASTExpression exprFirst = (CASTExpression)expr2;
                CASTExpression exprLast = (CASTExpression)expr1;
                CASTBinaryOperatorExpr binExpr = new CASTBinaryOperatorExpr(exprFirst, EASTBinaryOperatorType.LogicalAnd, exprLast);
                binExpr.Pos = new Clarion.CASTPosition(exprFirst.Pos);

                m_iElementsNum -= 2;
                AddObject(binExpr);
            }
        }

		public void pand()
		{
			// Sets the shared operator field to logical-and for later reads by exprcond.
			m_binOperatorType = EASTBinaryOperatorType.LogicalAnd;
		}

		public void exprnot()
		{
			// Wraps the top expression in a Not node at the position of the token below the
			// current one; the operand is popped and the new node is pushed in its place.
			CASTElement expr = m_arrElements[m_iElementsNum - 1];

			if (expr is CASTExpression)
			{
				CASTUnaryOperatorExpr unExpr = new CASTUnaryOperatorExpr((CASTExpression)expr, EASTUnaryOperatorType.Not);
				unExpr.Pos = m_arrTokensStack[m_iStackPos - 1].Pos;

				m_iElementsNum--;
				AddObject(unExpr);
			}
		}

        public void exprcond()
        {
            CASTElement expr1 = m_arrElements[m_iElementsNum - 1];
            CASTElement expr2 = m_arrElements[m_iElementsNum - 2];

            if (expr1 is CASTExpression && expr2 is CASTExpression)
            {
                CASTExpression exprFirst = (CASTExpression)expr2;
                CASTExpression exprLast = (CASTExpression)expr1;

                // The comparison is chosen from the kind of the token below the current one, which
                // cond may already have merged into NE, LE or GE. For CAT, and for any kind not
                // listed, the value already in m_binOperatorType is used.
                switch (m_arrTokensStack[m_iStackPos - 1].Kind)
                {
                    case LexemEnum.EQ: m_binOperatorType = EASTBinaryOperatorType.Equality; break;
                    case LexemEnum.LT: m_binOperatorType = EASTBinaryOperatorType.LessThan; break;
                    case LexemEnum.GT: m_binOperatorType = EASTBinaryOperatorType.GreaterThan; break;
                    case LexemEnum.AEQ: m_binOperatorType = EASTBinaryOperatorType.ReferenceEquality; break;
                    case LexemEnum.NE: m_binOperatorType = EASTBinaryOperatorType.InEquality; break;
                    case LexemEnum.LE: m_binOperatorType = EASTBinaryOperatorType.LessThanOrEqual; break;
                    case LexemEnum.GE: m_binOperatorType = EASTBinaryOperatorType.GreaterThanOrEqual; break;
                    case LexemEnum.CAT: break;
                }

                CASTBinaryOperatorExpr binExpr = new CASTBinaryOperatorExpr(exprFirst, m_binOperatorType, exprLast);
                binExpr.Pos = new Clarion.CASTPosition(exprFirst.Pos);

                m_iElementsNum -= 2;
                AddObject(binExpr);
            }
        }

        public void cond()
        {
            // Merges two-token comparison operators by rewriting the earlier token's kind from the
            // current one. Both <> and >< become NE, <= and =< become LE, and >= and => become GE;
            // NOT followed by =, > or < becomes NE, LE or GE. Any other pair is left unchanged.
            switch (m_arrTokensStack[m_iStackPos - 1].Kind)
            {
                case LexemEnum.LT:
                    switch (m_arrTokensStack[m_iStackPos].Kind)
                    {
                        case LexemEnum.GT: m_arrTokensStack[m_iStackPos - 1].Kind = LexemEnum.NE; break;
                        case LexemEnum.EQ: m_arrTokensStack[m_iStackPos - 1].Kind = LexemEnum.LE; break;
                    }
                    break;
                case LexemEnum.GT:
                    switch (m_arrTokensStack[m_iStackPos].Kind)
                    {
                        case LexemEnum.LT: m_arrTokensStack[m_iStackPos - 1].Kind = LexemEnum.NE; break;
                        case LexemEnum.EQ: m_arrTokensStack[m_iStackPos - 1].Kind = LexemEnum.GE; break;
                    }
                    break;
                case LexemEnum.EQ:
                    switch (m_arrTokensStack[m_iStackPos].Kind)
                    {
                        case LexemEnum.LT: m_arrTokensStack[m_iStackPos - 1].Kind = LexemEnum.LE; break;
                        case LexemEnum.GT: m_arrTokensStack[m_iStackPos - 1].Kind = LexemEnum.GE; break;
                    }
                    break;
                case LexemEnum.NOT:
                    switch (m_arrTokensStack[m_iStackPos].Kind)
                    {
                        case LexemEnum.EQ: m_arrTokensStack[m_iStackPos - 1].Kind = LexemEnum.NE; break;
                        case LexemEnum.GT: m_arrTokensStack[m_iStackPos - 1].Kind = LexemEnum.LE; break;
                        case LexemEnum.LT: m_arrTokensStack[m_iStackPos - 1].Kind = LexemEnum.GE; break;
                    }
                    break;
            }
        }

        public void exprcat()
        {
            // Same pattern as expror, but it builds a string concatenation node.
            CASTElement expr1 = m_arrElements[m_iElementsNum - 1];
            CASTElement expr2 = m_arrElements[m_iElementsNum - 2];

            if (expr1 is CASTExpression && expr2 is CASTExpression)
            {
                CASTExpression exprFirst = (CASTExpression)expr2;
                CASTExpression exprLast = (CASTExpression)expr1;
                CASTBinaryOperatorExpr binExpr = new CASTBinaryOperatorExpr(exprFirst, EASTBinaryOperatorType.Concat, exprLast);
                binExpr.Pos = new Clarion.CASTPosition(exprFirst.Pos);

                m_iElementsNum -= 2;
                AddObject(binExpr);
            }
        }

        public void exprari()
        {
            CASTElement expr1 = m_arrElements[m_iElementsNum - 1];
            CASTElement expr2 = m_arrElements[m_iElementsNum - 2];

            if (expr1 is CASTExpression && expr2 is CASTExpression)
            {
                EASTBinaryOperatorType type = EASTBinaryOperatorType.None;

                // The arithmetic operator comes from the token below the current one; a kind not
                // listed leaves the operator as None.
                switch (m_arrTokensStack[m_iStackPos - 1].Kind)
                {
                    case LexemEnum.PLUS: type = EASTBinaryOperatorType.Add; break;
                    case LexemEnum.MINUS: type = EASTBinaryOperatorType.Subtract; break;
                    case LexemEnum.MUL: type = EASTBinaryOperatorType.Multiply; break;
                    case LexemEnum.DIV: type = EASTBinaryOperatorType.Divide; break;
                    case LexemEnum.MOD: type = EASTBinaryOperatorType.Modulus; break;
                    case LexemEnum.POW: type = EASTBinaryOperatorType.Power; break;
                }

                CASTExpression exprFirst = (CASTExpression)expr2;
                CASTExpression exprLast = (CASTExpression)expr1;
                CASTBinaryOperatorExpr binExpr = new CASTBinaryOperatorExpr(exprFirst, type, exprLast);
                binExpr.Pos = new Clarion.CASTPosition(exprFirst.Pos);

                m_iElementsNum -= 2;
                AddObject(binExpr);
            }
        }

		public void exprsign()
		{
			// Builds a unary sign node from the token below the current one: + gives Plus, - gives
			// Minus and any other kind gives None. The operand is replaced on the stack.
			CASTElement expr = m_arrElements[m_iElementsNum - 1];

			if (expr is CASTExpression)
			{
				EASTUnaryOperatorType type = EASTUnaryOperatorType.None;

				switch (m_arrTokensStack[m_iStackPos - 1].Kind)
				{
					case LexemEnum.PLUS: type = EASTUnaryOperatorType.Plus; break;
					case LexemEnum.MINUS: type = EASTUnaryOperatorType.Minus; break;
				}

				CASTUnaryOperatorExpr unExpr = new CASTUnaryOperatorExpr((CASTExpression)expr, type);
				unExpr.Pos = m_arrTokensStack[m_iStackPos - 1].Pos;

				m_iElementsNum--;
				AddObject(unExpr);
			}
		}

        public void query()
        {
            // InQuery is cleared first, so the test below sees it as false unless code run in
            // between sets it again.
            m_oPre.Lex.InQuery = false;

            // A query is built only when the top two elements are a from part and then a body;
            // both are popped, one statement is dropped, and the ASTQuery is pushed.
            if (m_arrElements[m_iElementsNum - 2] is ASTQueryFrom && m_arrElements[m_iElementsNum - 1] is ASTQueryBody)
            {
                ASTQuery query = new ASTQuery();

                query.Pos = m_arrElements[m_iElementsNum - 2].Pos;
                query.From = (ASTQueryFrom)m_arrElements[m_iElementsNum - 2];
                query.Body = (ASTQueryBody)m_arrElements[m_iElementsNum - 1];
                m_iElementsNum -= 2;
                m_iStatementsNum--;
                AddObject(query);

                if (!m_oPre.Lex.InQuery && m_oToken.Kind != LexemEnum.BEGIN)
                {
                    // When the current token is not BEGIN, the query's own text is regenerated,
                    // followed by ;END and the current token's text. The current token is then
                    // turned into BEGIN, so the parser sees a block whose contents come from that
                    // text.
                    string Query = " " + query.ToString(null) + ";END" + m_oToken.ToString();
                    m_oToken.Kind = LexemEnum.BEGIN;
                    // Process checked the old token's reductions on arrCheckStack; the states it
                    // wrote there below this one no longer hold for BEGIN.
                    for (int j = 0; j <= m_iStackPos; j++)
                        arrCheckStack[j] = arrStatesStack[j];
                    // Compile mode is switched to QUERY before the generated text is included at
                    // the query's position and line, and InQuery is set again for the included
                    // text; queryend later restores NORMAL mode.
                    m_oMod.CompileMode = ECompileMode.QUERY;
                    m_oPre.Include(query.Pos, m_sFile, Query, null, false, false, query.Pos.Line);
                    m_oPre.Lex.InQuery = true;
                }

                // Any comments gathered while the query was read are dropped, so they are not
                // attached to a later declaration.
                if (m_arrComments != null)
                {
                    m_arrComments.Clear();
                }
            }
        }

        public void queryexpr()
        {
            // Sets m_bQuery, which from0 clears.
            m_bQuery = true;
        }

        public void queryend()
        {
            // NORMAL mode is restored only when the lexer is no longer inside a query.
            if (!m_oPre.Lex.InQuery)
            {
                m_oMod.CompileMode = ECompileMode.NORMAL;
            }

            // When the top elements are a query and then an expression, the expression becomes the
            // query's Result and is popped, which leaves the query on top.
            if (m_arrElements[m_iElementsNum - 2] is ASTQuery && m_arrElements[m_iElementsNum - 1] is CASTExpression)
            {
                ASTQuery query = (ASTQuery)m_arrElements[m_iElementsNum - 2];
                CASTExpression expr = (CASTExpression)m_arrElements[m_iElementsNum - 1];
                query.Result = expr;
                m_iElementsNum--;
            }
        }

        public void from0()
        {
            // Starting a from part resets both query flags and puts the lexer in query mode; query
            // clears that mode once the from part and body have been reduced.
            m_bQuery = false;
            m_bErrQuery = false;
            m_oPre.Lex.InQuery = true;
        }

        public void typeopt0()
        {
            // A type on top of the stack is wrapped in an ASTQueryType at the current token's
            // position and replaces the type; any other top element leaves the stack unchanged.
            if (m_arrElements[m_iElementsNum - 1] is CASTType)
            {
                ASTQueryType type = new ASTQueryType();
                type.Pos = m_arrTokensStack[m_iStackPos].Pos;
                type.Id = (CASTType)m_arrElements[m_iElementsNum - 1];
                m_iElementsNum--;
                AddObject(type);
            }
        }
    }
}
