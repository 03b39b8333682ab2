/*
 * Grammar actions that read symbols at fixed offsets below m_iStackPos on m_arrTokensStack and
 * build AST nodes for parameter types, array dimensions, routines, argument lists, using
 * declarations, dotted names and namespace directives. Built nodes go on m_arrElements, whose live
 * length is m_iElementsNum. Enclosing constructs are found through m_arrStatements, which holds
 * element indices of open statements such as the current namespace or routine. Several actions
 * take over the element on top of the list and decrement the count before adding their own node,
 * so results depend on the order in which actions run. Namespace actions share m_htNamespaces,
 * keyed by the upper-cased ID of a source file, and m_bAddName. The argument-list actions record
 * parenthesis positions in fields that namespacedir2 later copies into m_oName's region.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Clarion;
using ClarionCompiler;
using ClarionCompiler.AST;

namespace ClarionCompiler.SyntaxAnalyzer
{
    public partial class CAnalyzer : CASTElement
    {
        /// <summary>
        /// Builds a parameter declaration for an array-typed parameter. The name must be an ID
        /// three below the top, the Dimensions value comes from IntData two below, and an optional
        /// REF or OUT marker sits four below. If the name slot is not an ID, nothing happens and
        /// the type element stays on the list. The type on top of the element list is moved into
        /// the declaration and marked as a ref-compatible array reference. OUT sets ByRef as well,
        /// so an OUT parameter ends with both flags set.
        /// </summary>
        public void vartype4()
        {
            if (m_arrTokensStack[m_iStackPos - 3].Kind != LexemEnum.ID)
                return;

            CASTParameterDecl pd = new CASTParameterDecl(m_arrTokensStack[m_iStackPos - 3].Pos);
            pd.Type = (CASTType)m_arrElements[m_iElementsNum - 1];
            pd.Type.InitParent = pd;
            pd.Type.Dimensions = m_arrTokensStack[m_iStackPos - 2].IntData;
            pd.Type.IsArrayReference = true;
            pd.Type.IsRefCompatible = true;

            if (m_arrTokensStack[m_iStackPos - 4].Kind == LexemEnum.REF)
                pd.ByRef = true;
            else if (m_arrTokensStack[m_iStackPos - 4].Kind == LexemEnum.OUT)
            {
                pd.IsOut = true;
                pd.ByRef = true;
            }
            // Drops the consumed type from the live element count before the declaration is added,
            // so the type is not counted both on its own and inside pd.
            m_iElementsNum--;
            AddObject(pd);
        }

        /// <summary>
        /// Same shape as vartype4, one slot deeper. The position comes from the token four below
        /// the top, and the REF or OUT marker is read five below. A CAT token four below also marks
        /// the type as a reference. IsRefCompatible is not set here.
        /// </summary>
        public void vartype5()
        {
            if (m_arrTokensStack[m_iStackPos - 3].Kind != LexemEnum.ID)
                return;

            CASTParameterDecl pd = new CASTParameterDecl(m_arrTokensStack[m_iStackPos - 4].Pos);
            pd.Type = (CASTType)m_arrElements[m_iElementsNum - 1];
            pd.Type.InitParent = pd;
            pd.Type.Dimensions = m_arrTokensStack[m_iStackPos - 2].IntData;
            pd.Type.IsArrayReference = true;
            if (m_arrTokensStack[m_iStackPos - 5].Kind == LexemEnum.REF)
                pd.ByRef = true;
            else if (m_arrTokensStack[m_iStackPos - 5].Kind == LexemEnum.OUT)
            {
                pd.IsOut = true;
                pd.ByRef = true;
            }

            switch(m_arrTokensStack[m_iStackPos - 4].Kind)
            {
                case LexemEnum.CAT:
                    pd.Type.IsReference = true;
                    break;
            }

            m_iElementsNum--;
            AddObject(pd);
        }

        /// <summary>
        /// Variant with no REF or OUT check. The name is still expected three below the top, the
        /// position comes from four below, and the type is marked as a ref-compatible array
        /// reference.
        /// </summary>
        public void vartype7()
        {
            if (m_arrTokensStack[m_iStackPos - 3].Kind != LexemEnum.ID)
                return;

            CASTParameterDecl pd = new CASTParameterDecl(m_arrTokensStack[m_iStackPos - 4].Pos);
            pd.Type = (CASTType)m_arrElements[m_iElementsNum - 1];
            pd.Type.InitParent = pd;
            pd.Type.Dimensions = m_arrTokensStack[m_iStackPos - 2].IntData;
            pd.Type.IsArrayReference = true;
            pd.Type.IsRefCompatible = true;
            m_iElementsNum--;
            AddObject(pd);
        }

        /// <summary>
        /// Variant whose position comes from the token five below the top. The type becomes an
        /// array reference that is neither ref-compatible nor a reference, and no REF or OUT marker
        /// is read.
        /// </summary>
        public void vartype8()
        {
            if (m_arrTokensStack[m_iStackPos - 3].Kind != LexemEnum.ID)
                return;

            CASTParameterDecl pd = new CASTParameterDecl(m_arrTokensStack[m_iStackPos - 5].Pos);
            pd.Type = (CASTType)m_arrElements[m_iElementsNum - 1];
            pd.Type.InitParent = pd;
            pd.Type.Dimensions = m_arrTokensStack[m_iStackPos - 2].IntData;
            pd.Type.IsArrayReference = true;
            m_iElementsNum--;
            AddObject(pd);
        }

        /// <summary>
        /// Like vartype8, but the type is also flagged IsReference.
        /// </summary>
        public void vartype9()
        {
            if (m_arrTokensStack[m_iStackPos - 3].Kind != LexemEnum.ID)
                return;

            CASTParameterDecl pd = new CASTParameterDecl(m_arrTokensStack[m_iStackPos - 5].Pos);
            pd.Type = (CASTType)m_arrElements[m_iElementsNum - 1];
            pd.Type.InitParent = pd;
            pd.Type.Dimensions = m_arrTokensStack[m_iStackPos - 2].IntData;
            pd.Type.IsArrayReference = true;
            pd.Type.IsReference = true;
            m_iElementsNum--;
            AddObject(pd);
        }

        /// <summary>
        /// Appends one extra dimension to ExtDims of the parameter declaration on top of the
        /// element list, taking the size from IntData two below the top. A null ExtDims starts as a
        /// one-slot array; otherwise it grows by one, so ExtDims [3] with a dimension of 5 becomes
        /// [3, 5]. If the top element is not a parameter declaration, nothing happens.
        /// </summary>
        public void dim0()
        {
            if (m_arrElements[m_iElementsNum - 1] is CASTParameterDecl)
            {
                CASTParameterDecl p = (CASTParameterDecl)m_arrElements[m_iElementsNum - 1];
                if (p.Type.ExtDims == null)
                    p.Type.ExtDims = new int[1];
                else
                {
                    // Array.Resize allocates a new array and copies into it, so the resized
                    // reference has to be stored back into ExtDims.
                    int[] dims = p.Type.ExtDims;
                    Array.Resize(ref dims, dims.Length + 1);
                    p.Type.ExtDims = dims;
                }
                p.Type.ExtDims[p.Type.ExtDims.Length - 1] = m_arrTokensStack[m_iStackPos - 2].IntData;
            }
        }

        /// <summary>
        /// Same as dim0, but for a variable declaration on top of the element list.
        /// </summary>
        public void dim1()
        {
            if (m_arrElements[m_iElementsNum - 1] is CASTVariableDecl)
            {
                CASTVariableDecl v = (CASTVariableDecl)m_arrElements[m_iElementsNum - 1];
                if (v.Type.ExtDims == null)
                    v.Type.ExtDims = new int[1];
                else
                {
                    int[] dims = v.Type.ExtDims;
                    Array.Resize(ref dims, dims.Length + 1);
                    v.Type.ExtDims = dims;
                }
                v.Type.ExtDims[v.Type.ExtDims.Length - 1] = m_arrTokensStack[m_iStackPos - 2].IntData;
            }
        }

        /// <summary>
        /// Opens a routine: the top token marks where code begins, and the token below it supplies
        /// the name. m_bInCode is turned on and m_bInData off, and the same flag is passed to the
        /// lexer, so parser and lexer agree about code mode. The body region first spans from the
        /// name token to the top token; routine2 later moves its end.
        /// </summary>
        public void routine1()
        {
            m_oCodePos = m_arrTokensStack[m_iStackPos].Pos;
            m_bInCode = true;
            m_bInData = false;
            m_oPre.Lex.InCode(m_bInCode);
            CASTRoutineDefinition routineDef = new CASTRoutineDefinition(m_arrTokensStack[m_iStackPos - 1].ID.Name);
            routineDef.BodyReg = m_arrTokensStack[m_iStackPos - 1].BodyReg(m_arrTokensStack[m_iStackPos]);
            // A name containing this marker is reported as an error, but the routine is still
            // created and added.
            if (routineDef.OriginalName.Contains("__CLN__"))
                CError.Report(ErrorCode.GlobalIDPrefix, routineDef.Pos, routineDef.OriginalName);
            // Pushing the routine as a statement is what lets routine2 find it as the top
            // statement.
            AddStatement(AddObject(routineDef));

        }

        /// <summary>
        /// Closes the routine pushed by routine1. It needs more than one open statement, so a
        /// routine held in the only statement slot is left alone. Each declaration element after
        /// the routine's index becomes a child of the routine; other elements there are not
        /// attached. The count is then cut back to the routine's index plus one, which releases
        /// everything collected in the body and keeps the routine. Example: a routine at index 4
        /// with 9 live elements checks elements 5 to 8 and leaves a count of 5.
        /// </summary>
        public void routine2()
        {
            if (m_iStatementsNum > 1)
            {
                if (m_arrElements[m_arrStatements[m_iStatementsNum - 1]] is CASTRoutineDefinition)
                {
                    CASTRoutineDefinition routine = (CASTRoutineDefinition)m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
                    for (int i = m_arrStatements[m_iStatementsNum - 1] + 1; i < m_iElementsNum; i++)
                    {
                        if (m_arrElements[i] is CASTDeclaration)
                        {
                            // The parent points at m_oName while AddChild runs and is then set to
                            // the routine, so the final parent is the routine.
                            m_arrElements[i].InitParent = m_oName;
                            routine.AddChild(m_arrElements[i]);
                            m_arrElements[i].InitParent = routine;
                        }
                    }
                    // Moves the body region's end to the end of the closing token, widening the
                    // span that routine1 set.
                    routine.BodyReg.PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
                    routine.BodyReg.LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
                    routine.BodyReg.ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;
                    m_iElementsNum = m_arrStatements[m_iStatementsNum - 1];
                    m_iElementsNum++;
                    AddComments(routine);
                }
            }

        }

        public void atrargs()
        {
        }

        /// <summary>
        /// Records the closing token of an argument list that has no arguments. Unless that token
        /// is generated (GenID), its index, end line, end column and end position become the RPAR
        /// values. The LPAR values are copied from them, giving a zero-width span at the closing
        /// token. A generated token leaves the earlier values untouched, and m_bArgs is cleared
        /// either way.
        /// </summary>
        public void arglist0()
        {
            if (!m_arrTokensStack[m_iStackPos].GenID)
            {
                m_iIndexRPAR = m_arrTokensStack[m_iStackPos].Index;
                m_iLineRPAR = m_arrTokensStack[m_iStackPos].LineEnd; 
                m_iColumnRPAR = m_arrTokensStack[m_iStackPos].ColumnEnd;
                m_iPositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
                m_iLineLPAR = m_iLineRPAR;
                m_iColumnLPAR = m_iColumnRPAR;
                m_iIndexLPAR = m_iIndexRPAR;
            }
            m_bArgs = false;
        }

        /// <summary>
        /// Records a bracketed argument list. The token two below the top gives the start index,
        /// line and column; the top token gives the end index, line, column and position.
        /// namespacedir2 later reads the end values, and m_bArgs marks that arguments were present.
        /// </summary>
        public void arglist1()
        {
            m_iIndexLPAR = m_arrTokensStack[m_iStackPos - 2].Index;
            m_iLineLPAR = m_arrTokensStack[m_iStackPos - 2].Line;
            m_iColumnLPAR = m_arrTokensStack[m_iStackPos - 2].Column;
            m_iIndexRPAR = m_arrTokensStack[m_iStackPos].Index;
            m_iLineRPAR = m_arrTokensStack[m_iStackPos].LineEnd; 
            m_iColumnRPAR = m_arrTokensStack[m_iStackPos].ColumnEnd;
            m_iPositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
            m_bArgs = true;
        }

        /// <summary>
        /// Checks m_oToken rather than the token stack. When it is a comma, an empty expression is
        /// added at its position, so an argument slot left empty before a comma still takes a place
        /// among the arguments.
        /// </summary>
        public void param0()
        {
            if (m_oToken.Kind == LexemEnum.COMMA)
                AddObject(new CASTEmptyExpr(m_oToken.Pos));
        }

        /// <summary>
        /// Wraps the top token's Data as a primitive expression and copies the token's position
        /// onto it.
        /// </summary>
        public void param1()
        {
            CASTPrimitiveExpr primitive = new CASTPrimitiveExpr(m_arrTokensStack[m_iStackPos].Data);
            primitive.Pos = m_arrTokensStack[m_iStackPos].Pos;
            AddObject(primitive);            
        }

        /// <summary>
        /// Marks the expression on top of the element list as passed by reference. It is also
        /// marked as out when the token just below the top is OUT, so IsOut always comes with
        /// ByRef. A non-expression on top is left alone.
        /// </summary>
        public void param2()
        {
            if (m_arrElements[m_iElementsNum - 1] is CASTExpression)
            {
                CASTExpression ex = (CASTExpression)m_arrElements[m_iElementsNum - 1];
                if (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.OUT)
                    ex.IsOut = true;
                ex.ByRef = true;
            }
        }

        /// <summary>
        /// Handles a using whose target is string data in the token just below the top. The
        /// empty-string check runs before the namespace test, so it is reported whatever statement
        /// is open, and then nothing is built. Otherwise, when the innermost open statement is a
        /// namespace, a using declaration is created with a region from three below the top to the
        /// top.
        /// </summary>
        public void using_()
        {
            if (m_iStatementsNum > 0)
            {
                CASTElement el = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
                if (m_arrTokensStack[m_iStackPos - 1].StrData.Length == 0)
                {
                    CASTPosition pos = m_arrTokensStack[m_iStackPos - 1].Pos;
                    CError.Report(ErrorCode.ParserEmptyUsing, pos);
                    return;
                }
                if (el is CASTNamespace)
                {
                    CASTUsingDecl us = new CASTUsingDecl(m_arrTokensStack[m_iStackPos - 1].StrData);
                    CASTNamespace ds = (CASTNamespace)el;
                    us.Reg = m_arrTokensStack[m_iStackPos - 3].Reg(m_arrTokensStack[m_iStackPos]);
                    // The declaration is attached to the namespace only in NORMAL compile mode;
                    // its comments are gathered in every mode.
                    if (m_oMod.CompileMode == ECompileMode.NORMAL)
                    {
                        us.InitParent = ds;
                        ds.AddChild(us);
                    }
                    AddComments(us);
                }
            }
        }

        /// <summary>
        /// Two-symbol form: the top token is the imported name and the token below starts the
        /// region. Nothing is built unless the top token is an ID and the innermost statement is a
        /// namespace.
        /// </summary>
        public void using0()
        {
            if (m_iStatementsNum > 0 && m_arrTokensStack[m_iStackPos].Kind == LexemEnum.ID)
            {
                string name = m_arrTokensStack[m_iStackPos].ID.Name;
                CASTElement el = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
                if (el is CASTNamespace)
                {
                    CASTUsingDecl us = new CASTUsingDecl(name);
                    CASTNamespace ds = (CASTNamespace)el;
                    us.Reg = m_arrTokensStack[m_iStackPos - 1].Reg(m_arrTokensStack[m_iStackPos]);
                    if (m_oMod.CompileMode == ECompileMode.NORMAL)
                    {
                        us.InitParent = ds;
                        ds.AddChild(us);
                    }
                    AddComments(us);
                }
            }

        }

        /// <summary>
        /// Form with the imported ID one below the top; the region runs from three below to the
        /// top.
        /// </summary>
        public void using1()
        {
            if (m_iStatementsNum > 0 && m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.ID)
            {
                string name = m_arrTokensStack[m_iStackPos - 1].ID.Name;
                CASTElement el = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
                if (el is CASTNamespace)
                {
                    CASTUsingDecl us = new CASTUsingDecl(name);
                    CASTNamespace ds = (CASTNamespace)el;
                    us.Reg = m_arrTokensStack[m_iStackPos - 3].Reg(m_arrTokensStack[m_iStackPos]);
                    if (m_oMod.CompileMode == ECompileMode.NORMAL)
                    {
                        us.InitParent = ds;
                        ds.AddChild(us);
                    }
                    AddComments(us);
                }
            }
        }

        /// <summary>
        /// Aliased form: the alias ID is two below the top and the target ID is on top, and both
        /// must be IDs. A type element on top of the element list becomes the declaration's Type
        /// and is removed from the count. This happens before the namespace test, so the type is
        /// taken even when no namespace is open, and the declaration is then not attached anywhere.
        /// </summary>
        public void using2()
        {
            if (m_iStatementsNum > 0 && m_arrTokensStack[m_iStackPos].Kind == LexemEnum.ID
                && m_arrTokensStack[m_iStackPos - 2].Kind == LexemEnum.ID)
            {
                string alias = m_arrTokensStack[m_iStackPos - 2].ID.Name;
                string name = m_arrTokensStack[m_iStackPos].ID.Name;
                CASTUsingDecl us = new CASTUsingDecl(alias, name);
                us.Reg = m_arrTokensStack[m_iStackPos - 3].Reg(m_arrTokensStack[m_iStackPos]);
                if (m_arrElements[m_iElementsNum - 1] is CASTType)
                {
                    us.Type = (CASTType)m_arrElements[m_iElementsNum - 1];
                    us.Type.InitParent = us;
                    m_iElementsNum--;
                }
                CASTElement el = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
                if (el is CASTNamespace)
                {
                    CASTNamespace ds = (CASTNamespace)el;
                    if (m_oMod.CompileMode == ECompileMode.NORMAL)
                    {
                        us.InitParent = ds;
                        ds.AddChild(us);
                    }
                    AddComments(us);
                }
            }

        }

        /// <summary>
        /// Aliased form over more symbols: the alias is three below the top, the target one below,
        /// and the region runs from five below to the top. Type handling matches using2.
        /// </summary>
        public void using3()
        {
            if (m_iStatementsNum > 0 && m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.ID
                && m_arrTokensStack[m_iStackPos - 3].Kind == LexemEnum.ID)
            {
                string alias = m_arrTokensStack[m_iStackPos - 3].ID.Name;
                string name = m_arrTokensStack[m_iStackPos - 1].ID.Name;
                CASTUsingDecl us = new CASTUsingDecl(alias, name);
                us.Reg = m_arrTokensStack[m_iStackPos - 5].Reg(m_arrTokensStack[m_iStackPos]);
                if (m_arrElements[m_iElementsNum - 1] is CASTType)
                {
                    us.Type = (CASTType)m_arrElements[m_iElementsNum - 1];
                    us.Type.InitParent = us;
                    m_iElementsNum--;
                }
                CASTElement el = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
                if (el is CASTNamespace)
                {
                    CASTNamespace ds = (CASTNamespace)el;
                    if (m_oMod.CompileMode == ECompileMode.NORMAL)
                    {
                        us.InitParent = ds;
                        ds.AddChild(us);
                    }
                    AddComments(us);
                }
            }
        }

        public void usingdecl()
        {
        }

        /// <summary>
        /// Folds a dotted name into its left token. When the token two below the top is an ID, its
        /// name becomes left + "." + right, and its end position, line and column are copied from
        /// the right token. Example: System and Text give System.Text, spanning both tokens. Later
        /// actions that read that stack slot then see the whole qualified name.
        /// </summary>
        public void nsid2()
        {
            if (m_arrTokensStack[m_iStackPos - 2].Kind == LexemEnum.ID)
            {
                CIDInfo id = m_arrTokensStack[m_iStackPos - 2].ID;
                id.Name = id.Name + "." + m_arrTokensStack[m_iStackPos].ID.Name;
                m_arrTokensStack[m_iStackPos - 2].PositionEnd = m_arrTokensStack[m_iStackPos].PositionEnd;
                m_arrTokensStack[m_iStackPos - 2].LineEnd = m_arrTokensStack[m_iStackPos].LineEnd;
                m_arrTokensStack[m_iStackPos - 2].ColumnEnd = m_arrTokensStack[m_iStackPos].ColumnEnd;
            }
        }

        /// <summary>
        /// Handles a namespace directive whose name is string data one below the top; the token
        /// three below supplies the file and the region start. An empty name is reported and the
        /// lexer's InProfile flag is cleared before returning. Otherwise the name is validated. If
        /// the directive's file has no registered namespace yet, the innermost namespace statement
        /// is either joined by a new one or renamed. InProfile is cleared at the end of both paths.
        /// </summary>
        public void namespacedir_()
        {
            string id = m_arrTokensStack[m_iStackPos - 1].StrData;
            if (id.Length == 0)
            {
                CASTPosition pos = m_arrTokensStack[m_iStackPos - 1].Pos;
                CError.Report(ErrorCode.ParserEmptyNamespace, pos);
                m_oPre.Lex.InProfile = false;
                return;
            }
            // The first character must be an underscore or an ASCII letter. Later ones may be an
            // underscore, a Char.IsDigit digit, an ASCII letter, or a dot not directly after
            // another dot. Only the first failure is reported before the loop stops, and
            // processing continues. Example: A..B fails at index 2, and 1A fails at index 0.
            for (int i = 0; i < id.Length; i++)
            {
                char[] chars = id.ToCharArray();
                if (i == 0 && (chars[i] == '_' || (Char.IsLetter(chars[i]) && ((chars[i] >= 'A' && chars[i] <= 'Z') || (chars[i] >= 'a' && chars[i] <= 'z')))))
                    continue;
                else if (i > 0 && (chars[i] == '_' || Char.IsDigit(chars[i]) || (Char.IsLetter(chars[i]) && ((chars[i] >= 'A' && chars[i] <= 'Z') || (chars[i] >= 'a' && chars[i] <= 'z')))))
                    continue;
                else if (i > 0 && (chars[i] == '.' && chars[i - 1] != '.'))
                    continue;
                else
                {
                    CASTPosition pos = m_arrTokensStack[m_iStackPos - 1].Pos;
                    CError.Report(ErrorCode.ParserWrongNamespaceName, pos, id);
                    break;
                }
            }
            // m_htNamespaces is keyed by the upper-cased ID of a file name. Once a file has
            // registered a namespace, later directives from that file change nothing here.
            if (!m_htNamespaces.Contains(CLexAnalyzer.GetID(m_arrTokensStack[m_iStackPos - 3].File).NameUp))
                if (m_iStatementsNum > 0)
                {
                    CASTElement elem = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
                    if (elem is CASTNamespace)
                    {
                        CASTNamespace ns = (CASTNamespace)elem;
                        // A namespace statement from another file (compared case-insensitively)
                        // means this file gets its own namespace. It is created with a region
                        // covering only the directive's first token and pushed as the new
                        // innermost statement.
                        if (!ns.Pos.File.Equals(m_arrTokensStack[m_iStackPos - 3].File, StringComparison.CurrentCultureIgnoreCase))
                        {
                            ns = new CASTNamespace(CLexAnalyzer.GetID(id).Name);
                            ns.BodyReg = m_arrTokensStack[m_iStackPos - 3].BodyReg(m_arrTokensStack[m_iStackPos - 3]);
                            ns.InitParent = m_oMod;
                            AddStatement(AddObject(ns));
                        }
                        else
                        {
                            // In the same file, the existing namespace is renamed and its region
                            // widened only while m_bAddName is false; the comments go to the
                            // element at index 1.
                            if (!m_bAddName)
                            {
                                ns.BodyReg = m_arrTokensStack[m_iStackPos - 3].BodyReg(m_arrTokensStack[m_iStackPos]);
                                ns.OriginalName = CLexAnalyzer.GetID(id).Name;
                                AddComments(m_arrElements[1]);
                            }
                        }
                    }
                }
            m_oPre.Lex.InProfile = false;
        }

        /// <summary>
        /// Variant where the name is an ID on top of the stack and the file comes from the token
        /// just below. There is no empty-name check, and a new namespace's region runs from that
        /// lower token to the name. InProfile is cleared whether or not the top token is an ID.
        /// </summary>
        public void namespacedir0()
        {
            if (m_arrTokensStack[m_iStackPos].Kind == LexemEnum.ID)
            {
                string id = m_arrTokensStack[m_iStackPos].ID.Name;
                for (int i = 0; i < id.Length; i++)
                {
                    char[] chars = id.ToCharArray();
                    if (i == 0 && (chars[i] == '_' || (Char.IsLetter(chars[i]) && ((chars[i] >= 'A' && chars[i] <= 'Z') || (chars[i] >= 'a' && chars[i] <= 'z')))))
                        continue;
                    else if (i > 0 && (chars[i] == '_' || Char.IsDigit(chars[i]) || (Char.IsLetter(chars[i]) && ((chars[i] >= 'A' && chars[i] <= 'Z') || (chars[i] >= 'a' && chars[i] <= 'z')))))
                        continue;
                    else if (i > 0 && (chars[i] == '.' && chars[i - 1] != '.'))
                        continue;
                    else
                    {
                        CASTPosition pos = m_arrTokensStack[m_iStackPos].Pos;
                        CError.Report(ErrorCode.ParserWrongNamespaceName, pos, id);
                        break;
                    }
                }
                if (!m_htNamespaces.Contains(CLexAnalyzer.GetID(m_arrTokensStack[m_iStackPos - 1].File).NameUp))
                    if (m_iStatementsNum > 0)
                    {
                        CASTElement elem = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
                        if (elem is CASTNamespace)
                        {
                            CASTNamespace ns = (CASTNamespace)elem;
                            if (!ns.Pos.File.Equals(m_arrTokensStack[m_iStackPos - 1].File, StringComparison.CurrentCultureIgnoreCase))
                            {
                                ns = new CASTNamespace(CLexAnalyzer.GetID(id).Name);
                                ns.BodyReg = m_arrTokensStack[m_iStackPos - 1].BodyReg(m_arrTokensStack[m_iStackPos]);
                                ns.InitParent = m_oMod;
                                AddStatement(AddObject(ns));
                            }
                            else
                            {
                                if (!m_bAddName)
                                {
                                    ns.BodyReg = m_arrTokensStack[m_iStackPos - 1].BodyReg(m_arrTokensStack[m_iStackPos]);
                                    ns.OriginalName = CLexAnalyzer.GetID(id).Name;
                                    AddComments(m_arrElements[1]);
                                }
                            }
                        }
                    }
            }
            m_oPre.Lex.InProfile = false;
        }

        /// <summary>
        /// Variant where the name is an ID one below the top and the file token is three below. The
        /// empty-name report, validation and namespace handling match namespacedir_.
        /// </summary>
        public void namespacedir1()
        {
            if (m_arrTokensStack[m_iStackPos - 1].Kind == LexemEnum.ID)
            {
                string id = m_arrTokensStack[m_iStackPos - 1].ID.Name;
                if (id.Length == 0)
                {
                    CASTPosition pos = m_arrTokensStack[m_iStackPos - 1].Pos;
                    CError.Report(ErrorCode.ParserEmptyNamespace, pos);
                    m_oPre.Lex.InProfile = false;
                    return;
                }
                for (int i = 0; i < id.Length; i++)
                {
                    char[] chars = id.ToCharArray();
                    if (i == 0 && (chars[i] == '_' || (Char.IsLetter(chars[i]) && ((chars[i] >= 'A' && chars[i] <= 'Z') || (chars[i] >= 'a' && chars[i] <= 'z')))))
                        continue;
                    else if (i > 0 && (chars[i] == '_' || Char.IsDigit(chars[i]) || (Char.IsLetter(chars[i]) && ((chars[i] >= 'A' && chars[i] <= 'Z') || (chars[i] >= 'a' && chars[i] <= 'z')))))
                        continue;
                    else if (i > 0 && (chars[i] == '.' && chars[i - 1] != '.'))
                        continue;
                    else
                    {
                        CASTPosition pos = m_arrTokensStack[m_iStackPos - 1].Pos;
                        CError.Report(ErrorCode.ParserWrongNamespaceName, pos, id);
                        break;
                    }
                }

                if (!m_htNamespaces.Contains(CLexAnalyzer.GetID(m_arrTokensStack[m_iStackPos - 3].File).NameUp))
                    if (m_iStatementsNum > 0)
                    {
                        CASTElement elem = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
                        if (elem is CASTNamespace)
                        {
                            CASTNamespace ns = (CASTNamespace)elem;
                            if (!ns.Pos.File.Equals(m_arrTokensStack[m_iStackPos - 3].File, StringComparison.CurrentCultureIgnoreCase))
                            {
                                ns = new CASTNamespace(CLexAnalyzer.GetID(id).Name);
                                ns.BodyReg = m_arrTokensStack[m_iStackPos - 3].BodyReg(m_arrTokensStack[m_iStackPos - 3]);
                                ns.InitParent = m_oMod;
                                AddStatement(AddObject(ns));
                            }
                            else
                            {
                                if (!m_bAddName)
                                {
                                    ns.BodyReg = m_arrTokensStack[m_iStackPos - 3].BodyReg(m_arrTokensStack[m_iStackPos]);
                                    ns.OriginalName = CLexAnalyzer.GetID(id).Name;
                                    AddComments(m_arrElements[1]);
                                }
                            }
                        }
                    }
                m_oPre.Lex.InProfile = false;
            }
        }

        /// <summary>
        /// Attaches an attribute from CreateAttribute(-1) to the innermost namespace statement.
        /// Scanning the element list downward, it stops at the first element whose token index is
        /// at or before that of the token one below the top. Every element above that one becomes
        /// an argument of the attribute. Example: with elements at token indices 10, 15 and 17 and
        /// a boundary index of 12, the last two become arguments. The list is then cut back to just
        /// past the boundary element; if no element qualifies, nothing is attached or removed.
        /// </summary>
        public void namespacedir2()
        {
            if (m_iStatementsNum > 0)
            {
                CASTElement el = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
                if (el is CASTNamespace)
                {
                    CASTNamespace ds = (CASTNamespace)el;
                    CASTAttribute atr = CreateAttribute(-1);
                    for (int i = m_iElementsNum - 1; i > -1; i--)
                    {
                        if (m_arrElements[i].Pos.Index <= m_arrTokensStack[m_iStackPos - 1].Index)
                        {
                            for (int j = i + 1; j < m_iElementsNum; j++)
                            {
                                m_arrElements[j].InitParent = m_oName;
                                if (!atr.ArgumentsExists)
                                    atr.Arguments = new CASTExpressionCollection();
                                atr.Arguments.Add((CASTExpression)m_arrElements[j]);
                                m_arrElements[j].InitParent = atr;
                            }
                            // In other compile modes the arguments are still removed from the
                            // element list, but the attribute is not stored; the collection is
                            // created only when first needed.
                            if (m_oMod.CompileMode == ECompileMode.NORMAL)
                            {
                                atr.InitParent = ds;
                                if (!ds.AttributesExists)
                                    ds.Attributes = new CASTAttributeCollection();
                                ds.Attributes.Add(atr);
                            }
                            m_iElementsNum = i + 1;
                            break;
                        }
                    }
                    // The name region's end comes from the closing-parenthesis fields recorded by
                    // arglist0 or arglist1, so one of those must run before this action.
                    if (m_oName.Reg != null)
                    {
                        m_oName.Reg.PositionEnd = m_iPositionEnd;
                        m_oName.Reg.LineEnd = m_iLineRPAR;
                        m_oName.Reg.ColumnEnd = m_iColumnRPAR;
                    }
                    AddComments(ds);
                }
            }

        }

        /// <summary>
        /// Finishes the innermost namespace statement. If its file already has a registered
        /// namespace, or m_bAddName is set and this is the namespace at element index 1, a warning
        /// is issued and nothing is registered. The warning is GeneratedNameCollision for a
        /// generated name and ParserRepeatedNamespaceID otherwise.
        /// </summary>
        public void namespacedecl()
        {
            if (m_iStatementsNum > 0)
            {
                CASTElement el = m_arrElements[m_arrStatements[m_iStatementsNum - 1]];
                if (el is CASTNamespace)
                {
                    CASTNamespace ds = (CASTNamespace)el;
                    if (m_htNamespaces.Contains(CLexAnalyzer.GetID(ds.Pos.File).NameUp) || (m_bAddName && ds == (CASTNamespace)m_arrElements[1]))
                    {
                        CASTPosition pos = m_arrTokensStack[m_iStackPos].Pos;
                        if (ds.GeneratedName)
                            CWarning.Report(ErrorCode.GeneratedNameCollision, pos);
                        else
                            CWarning.Report(ErrorCode.ParserRepeatedNamespaceID, pos);
                        return;
                    }
                    else
                    {
                        // Reaching this branch means either ds is not element 1 or m_bAddName is
                        // still false, so this block runs for every declaration not rejected
                        // above. It sets m_bAddName and adds m_oName to the module.
                        if (ds != (CASTNamespace)m_arrElements[1] || (!m_bAddName && ds == (CASTNamespace)m_arrElements[1]))
                        {
                            m_bAddName = true;
                            m_oName.Added = true;
                            m_oName.InitParent = m_oMod;
                            m_oMod.AddChild(m_oName);
                        }
                        
                    }
                    // The namespace is registered under the top token's file, which is the key the
                    // namespace directive actions check.
                    m_htNamespaces.Add(CLexAnalyzer.GetID(m_arrTokensStack[m_iStackPos].File).NameUp, ds);
                    // m_bIncludeNamespace is a one-shot request: it is cleared here and turned
                    // into m_bSkipError.
                    if (m_bIncludeNamespace)
                    {
                        m_bSkipError = true;
                        m_bIncludeNamespace = false;
                    }
                    AddComments(ds);
                }
            }
        }
    }
}
