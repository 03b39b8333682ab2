using System;
using System.Collections.Generic;
using System.CodeDom;
using System.CodeDom.Compiler;
using ClarionCompiler.AST;
using Microsoft.CSharp;
using Clarion;
using ASTClasses = ClarionCompiler.AST;
using System.IO;

namespace ClarionCompiler.ASTCodeGenerator
{
    /// <summary>
    /// This class is responsible to create the CodeDom Representation of
    /// the abstract syntax tree statements.
    /// </summary>
    class CASTStmtConverter
    {
        /// <summary>
        /// The addition to the CASTLabeledStmt._Label_ that is used as a goto label,
        /// if the statement of the CASTLabeledStmt is a BreakLoop-Statemnent.
        /// </summary>
        private const String m_strBreakLabelPrefix = "__CLA_BreakLabel_";
        /// <summary>
        /// The addition to the labeled statements label that is used as a goto label,
        /// if the statement of the labeled statement is a CycleLoop-Statement.
        /// </summary>
        private const String m_strCycleLabelPrefix = "__CLA_CycleLabel_";
        /// <summary>
        /// The addition with which the temporary execute-inidex variable is named.
        /// </summary>
        private const String m_strExecuteTempVarPrefix = "__CLA_ExecuteTempVar_";
        /// <summary>
        /// The addition with which the temporary case-variable is named.
        /// </summary>
        private const String m_strCaseTempVarPrefix = "__CLA_CaseTempVar_";
        /// <summary>
        /// The addition with which the temporary lock-variable is named
        /// to store the exclusively locked variable.
        /// </summary>
        private const String m_strLockTempVarPrefix = "__CLA_LockTempVar_";
        /// <summary>
        /// The addition with which the temporary foreach-variable is named.
        /// </summary>
        private const String m_strForeachTempVarPrefix = "__CLA_ForeachTempVar_";

        /// <summary>
        /// The loop temp names follow the same scheme as the other prefixes: prefix plus source
        /// line. For example, a loop on line 42 declares "__CLA_LoopLimitTempVar_42", so two loops
        /// of the same kind that start on the same line declare the same name.
        /// </summary>
        private const String m_strLoopTimesTempVarPrefix = "__CLA_LoopTimesTempVar_";
        private const String m_strLoopLimitTempVarPrefix = "__CLA_LoopLimitTempVar_";
        private const String m_strLoopStepTempVarPrefix = "__CLA_LoopStepTempVar_";
        private const String m_strLoopSignedTempVarPrefix = "__CLA_LoopSignedTempVar_";

        static bool m_bInnerNoLines = false; // used to handle cases where do not generate inner lines of blocks

        /// <summary>
        /// Takes a CASTStatement and creats the corresponding CodeStatement.
        /// </summary>
        /// <param name="oStmt">The CASTStatement to convert.</param>
        /// <param name="collParentStatements">The statement collection
        /// in which the previous or the enclosing statements are stored.</param>
        /// <returns>The complete CodeDom representation of the CASTStatement.
        /// Null, if the kind of the CASTStatement is not supported.</returns>
        internal static CodeStatement Convert(CASTStatement oStmt, CodeStatementCollection collParentStatements)
        {
            // keep the current in the member variable
            CASTExprConverter.m_collParentStatements = collParentStatements;

            // Each case casts to the node class that matches Kind, so a node whose Kind disagrees
            // with its runtime class throws InvalidCastException here. Kinds without a case return
            // null, and callers that add the result straight into a CodeStatementCollection then
            // add a null entry.
            switch (oStmt.Kind)
            {
                case EStmtKind.Assign: return ConvertAssignStmt((CASTAssignStmt)oStmt, 
                    collParentStatements);
                case EStmtKind.Labeled: return ConvertLabeledStmt((CASTLabeledStmt)oStmt,
                    collParentStatements);
                case EStmtKind.Goto: return ConvertGotoStmt((CASTGotoStmt)oStmt,
                    collParentStatements);
                case EStmtKind.TryCatchFinally: return ConvertTryCatchFinallyStmt(
                    (CASTTryCatchFinallyStmt)oStmt, collParentStatements);
                case EStmtKind.Throw: return ConvertThrowStatement((CASTThrowStatement)oStmt,
                    collParentStatements);
                case EStmtKind.Loop: return ConvertLoopStmt((CASTLoopStmt)oStmt,
                    collParentStatements);
                case EStmtKind.Cycle: return ConvertCycleStmt((CASTCycleStmt)oStmt,
                    collParentStatements);
                case EStmtKind.Break: return ConvertBreakStmt((CASTBreakStmt)oStmt,
                    collParentStatements);
                case EStmtKind.If: return ConvertIfStmt((CASTIfStmt)oStmt,
                    collParentStatements);
                case EStmtKind.Case: return ConvertCaseStmt((CASTCaseStmt)oStmt,
                    collParentStatements);
                case EStmtKind.Execute: return ConvertExecuteStmt((CASTExecuteStmt)oStmt,
                    collParentStatements);
                case EStmtKind.Expression: return ConvertExpressionStmt((CASTExpressionStmt)oStmt,
                    collParentStatements);
                case EStmtKind.BeginEnd: return ConvertBeginEndStmt((CASTBeginEndStmt)oStmt,
                    collParentStatements);
                case EStmtKind.Return: return ConvertReturnStmt((CASTReturnStmt)oStmt,
                    collParentStatements);
                case EStmtKind.Do: return ConvertDoStmt((CASTDoStmt)oStmt,
                    collParentStatements);
                case EStmtKind.Exit: return ConvertExitStmt((CASTExitStmt)oStmt,
                    collParentStatements);
                case EStmtKind.Lock: return ConvertLockStmt((CASTLockStmt)oStmt,
                    collParentStatements);
                case EStmtKind.ForEach: return ConvertForEachStmt((CASTForEachStmt)oStmt,
                    collParentStatements);
                // Checked and Unchecked share one converter because CASTCheckedStmt.Checked
                // decides which keyword is written.
                case EStmtKind.Checked:
                case EStmtKind.Unchecked: return ConvertCheckedStmt((CASTCheckedStmt)oStmt,
                    collParentStatements);
                case EStmtKind.Yield: return ConvertYieldStmt((CASTYieldStmt)oStmt,
                    collParentStatements);
                default: return null;
            }
        }

        /// <summary>
        /// Converts a CASTAssignStmt statement to a CodeDom representation (CodeAssignStatement).
        /// </summary>
        /// <param name="oStmt">The CASTAssignStmt to convert.</param>
        /// <param name="collParentStatements">The statement collection
        /// in which the previous or the enclosing statements are stored.</param>
        /// <returns>The CodeDom representation of the CASTAssignStmt (CodeAssignStatement).</returns>
        internal static CodeStatement ConvertAssignStmt(CASTAssignStmt oStmt,
            CodeStatementCollection collParentStatements)
        {
            // Plain and reference assignments go to their own converters. Compatibility and
            // delegate assignments are built here.
            switch (oStmt.Operator)
            {
                case EASTAssignType.Assign: return ValueAssignStmtConverter.Convert(
                    oStmt, collParentStatements);
                case EASTAssignType.Reference: return ReferenceAssignStmtConverter.Convert(
                    oStmt, collParentStatements);
                case EASTAssignType.Compatibility:
                    // A compatibility assignment is a direct C# assignment of the converted right
                    // side, with no value or type conversion.
                    CodeAssignStatement oAssignStmt = new CodeAssignStatement(
                        CASTExprConverter.Convert(oStmt.LeftExpr),
                        CASTExprConverter.Convert(oStmt.RightExpr));
                    AddLinePragma(oStmt, oAssignStmt);
                    return oAssignStmt;
                case EASTAssignType.AddDelegate:
                case EASTAssignType.RemoveDelegate:
                    CodeStatement oDelegateStmt;
                    // The right side goes through ConvertDelegate rather than Convert, so it is
                    // produced as a delegate expression.
                    CodeExpression oLeftExpr = CASTExprConverter.Convert(oStmt.LeftExpr);
                    CodeExpression oRightExpr = CASTExprConverter.ConvertDelegate(oStmt.RightExpr);
                    // If the left side converts to an event reference, the statement becomes an
                    // event attach or remove, giving C# += / -= on an event. Any other target
                    // becomes an explicit "x = x + d" or "x = x - d", which combines or removes
                    // the delegate on the field or variable.
                    if (oLeftExpr is CodeEventReferenceExpression)
                    {
                        CodeEventReferenceExpression oEventExpr = (CodeEventReferenceExpression)oLeftExpr;
                        if (oStmt.Operator == EASTAssignType.AddDelegate)
                        {
                            oDelegateStmt = new CodeAttachEventStatement(oEventExpr, oRightExpr);
                        }
                        else
                        {
                            oDelegateStmt = new CodeRemoveEventStatement(oEventExpr, oRightExpr);
                        }
                    }
                    else
                    {
                        CodeExpression oAssignRightExpr;
                        if (oStmt.Operator == EASTAssignType.AddDelegate)
                        {
                            oAssignRightExpr = new CodeBinaryOperatorExpression(oLeftExpr, CodeBinaryOperatorType.Add, oRightExpr);
                        }
                        else
                        {
                            oAssignRightExpr = new CodeBinaryOperatorExpression(oLeftExpr, CodeBinaryOperatorType.Subtract, oRightExpr);
                        }
                        // oLeftExpr appears on both sides of this assignment, so the generated
                        // code evaluates the left expression twice.
                        oDelegateStmt = new CodeAssignStatement(oLeftExpr, oAssignRightExpr);
                    }
                    AddLinePragma(oStmt, oDelegateStmt);
                    return oDelegateStmt;
                default: return null;
            }
        }

        /// <summary>
        /// Converts a CASTLabeledStmt statement to a CodeDom representation (CodeLabeledStatement).
        /// </summary>
        /// <param name="oStmt">The CASTLabeledStmt to convert.</param>
        /// <param name="collParentStatements">The statement collection
        /// in which the previous or the enclosing statements are stored.</param>
        /// <returns>The CodeDom representation of the CASTLabeledStmt (CodeLabeledStatement).</returns>
        internal static CodeStatement ConvertLabeledStmt(CASTLabeledStmt oStmt,
            CodeStatementCollection collParentStatements)
        {
            // add dummy label
            CodeLabeledStatement oDummy = new CodeLabeledStatement(oStmt.Label,
                new CodeSnippetStatement(string.Empty));
            AddLinePragma(oStmt, oDummy);
            collParentStatements.Add(oDummy);

            // The inner statement's result is returned, not the label. The label has already been
            // added to the parent collection so that it comes before it.
            return Convert(oStmt.Statement, collParentStatements);
        }

        /// <summary>
        /// The locked expression is stored in an object-typed temp before the lock. The lock block
        /// is written as raw "{" and "}" snippets so the body statements can be added to the same
        /// parent collection.
        /// </summary>
        internal static CodeStatement ConvertLockStmt(CASTLockStmt oStmt,
            CodeStatementCollection collParentStatements)
        {
            // The temp is named after the source line. For example, a lock on line 17 declares
            // "__CLA_LockTempVar_17".
            String strTempVar = m_strLockTempVarPrefix + oStmt.Pos.Line.ToString();

            // create a variable to store the locked object
            CodeExpression oObject = TypeConverter.ConvertExpr(new CASTType(EClarType.OBJECT),
                oStmt.Expr.GetExprType(), CASTExprConverter.Convert(oStmt.Expr));
            CodeVariableDeclarationStatement oObjectStmt = new CodeVariableDeclarationStatement(new ClaCodeTypeReference("System.Object"),
                strTempVar, oObject);
            AddLinePragma(oStmt, oObjectStmt);
            collParentStatements.Add(oObjectStmt);

            // begin lock
            collParentStatements.Add(new CodeSnippetStatement("lock(" + strTempVar + "){"));
            if (oStmt.StatementsExists)
            {
                foreach (CASTStatement oCStmt in oStmt.Statements)
                {
                    // The body is converted into the same parent collection, because the raw
                    // braces are what form the lock scope.
                    collParentStatements.Add(Convert(oCStmt, collParentStatements));
                }
            }

            // end lock
            return new CodeSnippetStatement("}");
        }

        /// <summary>
        /// This uses the same open-snippet pattern as ConvertLockStmt. The body goes into the
        /// parent collection and the returned "}" closes the block.
        /// </summary>
        internal static CodeStatement ConvertCheckedStmt(CASTCheckedStmt oStmt, CodeStatementCollection collParentStatements)
        {
            String strType = oStmt.Checked ? "checked" : "unchecked";
            CodeStatement oCheckedStmt = new CodeSnippetStatement(strType + "{");
            AddLinePragma(oStmt, oCheckedStmt);
            // begin block
            collParentStatements.Add(oCheckedStmt);
            if (oStmt.StatementsExists)
            {
                foreach (CASTStatement oCStmt in oStmt.Statements)
                {
                    collParentStatements.Add(Convert(oCStmt, collParentStatements));
                }
            }
            // end block
            return new CodeSnippetStatement("}");
        }

        /// <summary>
        /// The foreach is lowered to an explicit IEnumerator loop, so Cycle and Break can be turned
        /// into gotos to labels placed inside and after the loop.
        /// </summary>
        internal static CodeStatement ConvertForEachStmt(CASTForEachStmt oStmt,
            CodeStatementCollection collParentStatements)
        {
            // The enumerator temp is named after the source line, like the other temps.
            String strTempVar = m_strForeachTempVarPrefix + oStmt.Pos.Line.ToString();

            // create the enumerator
            CodeMethodInvokeExpression oGetEnumerator =
                new CodeMethodInvokeExpression(
                    new CodeCastExpression("System.Collections.IEnumerable",
                    CASTExprConverter.Convert(oStmt.ContainerExpr)),
                    "GetEnumerator");
            CodeVariableDeclarationStatement oEnumerator = new CodeVariableDeclarationStatement(
                new ClaCodeTypeReference("System.Collections.IEnumerator"),
                strTempVar, oGetEnumerator);
            AddLinePragma(oStmt, oEnumerator);
            collParentStatements.Add(oEnumerator);

            // create foreach
            CodeIterationStatement oForEachStatement = new CodeIterationStatement();
            // Empty init and increment give a generated header of the form "for (; e.MoveNext();
            // )".
            oForEachStatement.IncrementStatement = new CodeSnippetStatement(string.Empty);
            oForEachStatement.InitStatement = new CodeSnippetStatement(string.Empty);
            oForEachStatement.TestExpression = new CodeMethodInvokeExpression(
                new CodeVariableReferenceExpression(strTempVar), "MoveNext");

            CASTType oElementType = oStmt.ContainerExpr.GetExprType();

            CodeExpression oRightExpr = new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(strTempVar),
                "Current");

            // The expression converter is redirected into the loop body, so any helper statements
            // it creates while converting the element assignment or the body end up inside the
            // loop. It is restored after the cycle label.
            CASTExprConverter.m_collParentStatements = oForEachStatement.Statements;
            // Assigning Current to the loop variable must be the first statement in the body, so
            // that user statements see the new element.
            oForEachStatement.Statements.Add(ConvertForeachAssignObjectStmt(oStmt.VarExpr,
                oRightExpr, oForEachStatement.Statements));

            // convert the statements of the foreach-loop
            if (oStmt.StatementsExists)
            {
                foreach (CASTStatement oCStmt in oStmt.Statements)
                {
                    oForEachStatement.Statements.Add(Convert(oCStmt, oForEachStatement.Statements));
                }
            }

            // add a dummy label for the Cycle-statement to jump to
            if (oStmt.ContainsCycles)
            {
                CodeLabeledStatement oCycleLabelStatement = new CodeLabeledStatement();
                // If the loop itself has a source label, that label names the targets, because a
                // labelled Cycle or Break resolves to the label's name. Otherwise the loop's
                // source line is used, which is the same key ConvertCycleStmt and ConvertBreakStmt
                // compute.
                if (oStmt.ParentObject.GetType() == typeof(CASTLabeledStmt))
                {
                    oCycleLabelStatement = new CodeLabeledStatement(
                        m_strCycleLabelPrefix + ((CASTLabeledStmt)oStmt.ParentObject).Label,
                        new CodeSnippetStatement(";"));
                }
                else
                {
                    oCycleLabelStatement = new CodeLabeledStatement(
                        m_strCycleLabelPrefix + oStmt.Pos.Line.ToString(),
                        new CodeSnippetStatement(";"));
                }
                oForEachStatement.Statements.Add(oCycleLabelStatement);
            }

            // restore the statement collection
            CASTExprConverter.m_collParentStatements = collParentStatements;

            // enclose the foreach-loop if it contains a break-statement
            if (oStmt.ContainsBreaks)
            {
                collParentStatements.Add(oForEachStatement);

                if (oStmt.ParentObject.GetType() == typeof(CASTLabeledStmt))
                {
                    return new CodeLabeledStatement(m_strBreakLabelPrefix +
                        ((CASTLabeledStmt)oStmt.ParentObject).Label, new CodeSnippetStatement(";"));
                }
                else
                {
                    CodeLabeledStatement oLabelStmt = new CodeLabeledStatement(
                        m_strBreakLabelPrefix + oStmt.Pos.Line.ToString(), new CodeSnippetStatement(";"));
                    return oLabelStmt;
                }
            }
            else
            {
                return oForEachStatement;
            }
        }

        /// <summary>
        /// Builds the assignment of the enumerator's object-typed Current to the loop variable. The
        /// conversion is chosen by the variable's declared type.
        /// </summary>
        private static CodeStatement ConvertForeachAssignObjectStmt(CASTExpression oLeftExpr,
            CodeExpression oRightExpr, CodeStatementCollection collParentStatements)
        {
            CodeAssignStatement oAssignStmt = new CodeAssignStatement();

            oAssignStmt.Left = CASTExprConverter.Convert(oLeftExpr);

            // convert the value to a CLA-Type
            CASTType oElementType = oLeftExpr.GetExprType();
            // Array variables take a plain cast to the generated array type.
            if (oElementType.Dimensions > 0)
            {
                oAssignStmt.Right = new CodeCastExpression(TypeConverter.GenerateClaCodeType(oElementType, true), oRightExpr);
            }
            else
            {
                if (TypeConverter.IsAny(oElementType))
                {
                    // ANY variables wrap the value in a new ClaAny instead of casting it.
                    oAssignStmt.Right = new CodeObjectCreateExpression(new ClaCodeTypeReference("Clarion.ClaAny"), oRightExpr);
                }
                else if (oElementType.IsReference)
                {
                    oAssignStmt.Right = new CodeCastExpression(
                        TypeConverter.GenerateClaCodeType(oElementType),
                        oRightExpr);
                }
                else
                {
                    // A wrapped-reference target is set through
                    // ValueAssignStmtConverter.GetSetValue, after a cast to the matching system
                    // type. In this case the built CodeAssignStatement is discarded.
                    if (TypeConverter.IsWrappedReferenceExpr(oLeftExpr))
                    {
                        oRightExpr = new CodeCastExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oElementType.InternalType)),
                            oRightExpr);
                        return ValueAssignStmtConverter.GetSetValue(oAssignStmt.Left, oRightExpr);
                    }
                    else if (TypeConverter.IsClaStr(oElementType.InternalType) && !oElementType.IsReference)
                    {
                        // Value strings are rebuilt as a new ClaString of the variable's string
                        // kind, so the value does not alias the collection element.
                        CodeExpression oStrKind =
                          new CodeFieldReferenceExpression(
                              new ClaCodeTypeReferenceExpression("Clarion.ClaString.EStringKind"),
                              TypeConverter.GetClaStrKind(oElementType.InternalType).ToString());

                        CodeObjectCreateExpression oNewClaStr = new CodeObjectCreateExpression();
                        oNewClaStr.CreateType = new ClaCodeTypeReference("Clarion.ClaString");
                        oNewClaStr.Parameters.Add(TypeConverter.ConvertExpr(new CASTType(EClarType.ANY),
                            new CASTType(EClarType.OBJECT), oRightExpr));
                        oNewClaStr.Parameters.Add(oStrKind);

                        oAssignStmt.Right = oNewClaStr;
                    }
                    else if(TypeConverter.IsInternalType(oElementType.InternalType))
                    {
                        // Internal types go through ConvertExpr from OBJECT, instead of a direct
                        // cast.
                        oAssignStmt.Right = TypeConverter.ConvertExpr(oElementType,
                            new CASTType(EClarType.OBJECT), oRightExpr);
                    }
                    else
                    {
                        oAssignStmt.Right = new CodeCastExpression(
                            TypeConverter.GenerateClaCodeType(oElementType),
                            oRightExpr);
                    }
                }
            }

            return oAssignStmt;
        }

        /// <summary>
        /// Converts a CASTGotoStmt statement to a CodeDom representation (CodeGotoStatement).
        /// </summary>
        /// <param name="oStmt">The CASTGotoStmt to convert.</param>
        /// <param name="collParentStatements">The statement collection
        /// in which the previous or the enclosing statements are stored.</param>
        /// <returns>The CodeDom representation of the CASTGotoStmt (CodeGotoStatement).</returns>
        internal static CodeGotoStatement ConvertGotoStmt(CASTGotoStmt oStmt,
            CodeStatementCollection collParentStatements)
        {
            // create goto
            CodeGotoStatement oGoto = new CodeGotoStatement(oStmt.Label);
            AddLinePragma(oStmt, oGoto);

            return oGoto;
        }

        /// <summary>
        /// Converts a CASTTryCatchFinallyStmt statement to a CodeDom representation
        /// (CodeTryCatchFinallyStatement).
        /// </summary>
        /// <param name="oStmt">The CASTTryCatchFinallyStmt to convert.</param>
        /// <param name="collParentStatements">The statement collection
        /// in which the previous or the enclosing statements are stored.</param>
        /// <returns>The CodeDom representation of the CASTTryCatchFinallyStmt
        /// (CodeTryCatchFinallyStatement).</returns>
        internal static CodeTryCatchFinallyStatement ConvertTryCatchFinallyStmt(CASTTryCatchFinallyStmt oStmt,
            CodeStatementCollection collParentStatements)
        {
            // create try-catch-finally
            CodeTryCatchFinallyStatement oTryCatchFinally =
                new CodeTryCatchFinallyStatement();

            // convert the try-statements
            if (oStmt.TryStatementsExists)
            {
                // Each branch redirects the expression converter's target collection, so helper
                // statements emitted during conversion land in that branch. It is restored to the
                // parent afterwards.
                CASTExprConverter.m_collParentStatements = oTryCatchFinally.TryStatements;
                foreach (CASTStatement oTryStmt in oStmt.TryStatements)
                {
                    oTryCatchFinally.TryStatements.Add(Convert(oTryStmt,
                        oTryCatchFinally.TryStatements));
                }
                CASTExprConverter.m_collParentStatements = collParentStatements;
            }

            // convert the finally-statements
            if (oStmt.FinallyStatementsExists && oStmt.FinallyStatements.Count > 0 ||
                oStmt.CatchClausesExists && oStmt.CatchClauses.Count > 0)
            {
                // When only catch clauses exist, the finally collection stays empty, so no finally
                // block is emitted.
                if (oStmt.FinallyStatementsExists)
                {
                    CASTExprConverter.m_collParentStatements = oTryCatchFinally.FinallyStatements;
                    foreach (CASTStatement oFinallyStmt in oStmt.FinallyStatements)
                    {
                        oTryCatchFinally.FinallyStatements.Add(Convert(oFinallyStmt,
                            oTryCatchFinally.FinallyStatements));
                    }
                    CASTExprConverter.m_collParentStatements = collParentStatements;
                }
            }
            else
            {
                oTryCatchFinally.FinallyStatements.Add(new CodeSnippetStatement(string.Empty));
            }

            // convert the catch-clauses
            if (oStmt.CatchClausesExists)
            {
                foreach (CASTCatchClause oCatchClause in oStmt.CatchClauses)
                {
                    CodeCatchClause oCodeCatchClause = new CodeCatchClause();

                    // convert the type of the catched exception
                    oCodeCatchClause.CatchExceptionType =
                        CASTTypeConverter.ConvertType(oCatchClause.Exception.Type);

                    // create the object 
                    if (oCatchClause.Exception.Name != null && oCatchClause.Exception.Name.Length > 0)
                    {
                        oCodeCatchClause.LocalName = oCatchClause.Exception.Orig_Name;
                    }

                    // convert the statements of the catch-clause
                    if (oCatchClause.StatementsExists)
                    {
                        CASTExprConverter.m_collParentStatements = oCodeCatchClause.Statements;
                        foreach (CASTStatement oCatchStmt in oCatchClause.Statements)
                        {
                            oCodeCatchClause.Statements.Add(Convert(oCatchStmt,
                                oCodeCatchClause.Statements));
                        }
                        CASTExprConverter.m_collParentStatements = collParentStatements;
                    }

                    // add the catch clause
                    oTryCatchFinally.CatchClauses.Add(oCodeCatchClause);
                }
            }

            AddLinePragma(oStmt, oTryCatchFinally);
            return oTryCatchFinally;
        }

        /// <summary>
        /// Converts a CASTThrowStatement statement to a CodeDom representation
        /// (CodeThrowExceptionStatement).
        /// </summary>
        /// <param name="oStmt">The CASTThrowStatement to convert.</param>
        /// <param name="collParentStatements">The statement collection
        /// in which the previous or the enclosing statements are stored.</param>
        /// <returns>The CodeDom representation of the CASTThrowStatement
        /// (CodeThrowExceptionStatement).</returns>
        internal static CodeThrowExceptionStatement ConvertThrowStatement(CASTThrowStatement oStmt,
            CodeStatementCollection collParentStatements)
        {
            // create the throw-statement
            CodeThrowExceptionStatement oThrow = new CodeThrowExceptionStatement();

            // convert the exception to throw
            if (oStmt.ToThrow != null)
            {
                // Without ToThrow, the throw has no expression, which C# reads as a rethrow and
                // allows only inside a catch.
                oThrow.ToThrow = CASTExprConverter.Convert(oStmt.ToThrow);
            }

            AddLinePragma(oStmt, oThrow);
            return oThrow;
        }

        /// <summary>
        /// Converts a CASTLoopStmt statement to a CodeDom representation (CodeIterationStatement).
        /// </summary>
        /// <param name="oStmt">The CASTLoopStmt to convert.</param>
        /// <param name="collParentStatements">The statement collection
        /// in which the previous or the enclosing statements are stored.</param>
        /// <returns>The CodeDom representation of the CASTLoopStmt (CodeIterationStatement).</returns>
        internal static CodeStatement ConvertLoopStmt(CASTLoopStmt oStmt,
            CodeStatementCollection collParentStatements)
        {
            // create iteration-statement
            CodeIterationStatement oLoop = new CodeIterationStatement();

            // convert the statements of the loop
            if (oStmt.StatementsExists)
            {
                // The body is converted before the loop header, so statements the header needs are
                // added to the parent after the body is built. They still come before the loop,
                // because the loop itself is added later.
                CASTExprConverter.m_collParentStatements = oLoop.Statements;
                foreach (CASTStatement oCStmt in oStmt.Statements)
                {
                    oLoop.Statements.Add(Convert(oCStmt, oLoop.Statements));
                }
                CASTExprConverter.m_collParentStatements = collParentStatements;
            }

            // add a dummy label for the Cycle-statement to jump to
            if (oStmt.ContainsCycles)
            {
                // The cycle label is the last body statement. A goto to it runs the increment and
                // test like a C# continue.
                CodeLabeledStatement oCycleLabelStatement = new CodeLabeledStatement();
                if (oStmt.ParentObject.GetType() == typeof(CASTLabeledStmt))
                {
                    oCycleLabelStatement = new CodeLabeledStatement(
                        m_strCycleLabelPrefix + ((CASTLabeledStmt)oStmt.ParentObject).Label,
                        new CodeSnippetStatement(";"));
                }
                else
                {
                    oCycleLabelStatement = new CodeLabeledStatement(
                        m_strCycleLabelPrefix + oStmt.Pos.Line.ToString(),
                        new CodeSnippetStatement(";"));
                }
                oLoop.Statements.Add(oCycleLabelStatement);
            }

            // init the loop
            m_bInnerNoLines = true;
            // LOOP n TIMES uses a hidden Int32 counter from 0 while it is below n. The count
            // expression is evaluated again on every test. Example: n = 3 runs iterations 0, 1 and
            // 2.
            if(oStmt.Times != null)
            {
                // loop times
                String  strTempVar = m_strLoopTimesTempVarPrefix + oStmt.Pos.Line.ToString();
                oLoop.InitStatement = new CodeVariableDeclarationStatement(new ClaCodeTypeReference("System.Int32"),
                    strTempVar, new CodePrimitiveExpression(0));
                // A wrapped count or counter (a local a REPORT uses) is compared as its value.
                CodeExpression oTimes = CASTExprConverter.Convert(oStmt.Times);
                if (TypeConverter.IsWrappedReferenceExpr(oStmt.Times))
                    oTimes = new CodeCastExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oStmt.Times.GetExprType().InternalType)), oTimes);
                oLoop.TestExpression = TypeConverter.ConvertComparison(new CASTType(EClarType.SIGNED),
                    new CodeVariableReferenceExpression(strTempVar), EASTBinaryOperatorType.LessThan,
                    oStmt.Times.GetExprType(), oTimes);
                oLoop.IncrementStatement = new CodeAssignStatement(new CodeVariableReferenceExpression(strTempVar),
                    new CodeBinaryOperatorExpression(new CodeVariableReferenceExpression(strTempVar), 
                    CodeBinaryOperatorType.Add, new CodePrimitiveExpression(1)));
            }
            else if (oStmt.InitStatement != null)
            {
                // Loop Variable = From TO Limit BY Step|Loop Variable = From TO Limit|Loop Variable = From BY Step|Loop Variable = From
                bool bSignedStep = oStmt.Step.Pos != null ? false : true;

                // init of the loop
                CodeStatement oInitStmt = Convert(oStmt.InitStatement, collParentStatements);
                m_bInnerNoLines = false;
                AddLinePragma(oStmt.InitStatement, oInitStmt);
                m_bInnerNoLines = true;
                collParentStatements.Add(oInitStmt);
                oLoop.InitStatement = new CodeExpressionStatement(
                    new CodeSnippetExpression(string.Empty));

                CASTType oCountType = oStmt.InitStatement.LeftExpr.GetExprType();
                String strLimitVar = m_strLoopLimitTempVarPrefix + oStmt.Pos.Line.ToString();
                String strStepVar = m_strLoopStepTempVarPrefix + oStmt.Pos.Line.ToString();

                // save the limit and the step value in temp var
                CodeVariableDeclarationStatement oLimit = new CodeVariableDeclarationStatement();
                oLimit.Type = TypeConverter.GenerateClaCodeType(oStmt.Limit.GetExprType());
                oLimit.Name = strLimitVar;
                oLimit.InitExpression = CASTExprConverter.Convert(oStmt.Limit);

                CodeVariableDeclarationStatement oStep = new CodeVariableDeclarationStatement();
                oStep.Type = TypeConverter.GenerateClaCodeType(oStmt.Step.GetExprType());
                oStep.Name = strStepVar;
                oStep.InitExpression = CASTExprConverter.Convert(oStmt.Step);

                // The step temp is declared only when BY is given, so loops without BY never
                // reference it.
                collParentStatements.Add(oLimit);
                CodeExpression oCountExpr = CASTExprConverter.Convert(oStmt.LimitCompareExpr.LeftExpr);
                if (TypeConverter.IsWrappedReferenceExpr(oStmt.LimitCompareExpr.LeftExpr))
                    oCountExpr = new CodeCastExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oCountType.InternalType)), oCountExpr);
                if (bSignedStep)
                {
                    oLoop.TestExpression = TypeConverter.ConvertComparison(oCountType,
                        oCountExpr, EASTBinaryOperatorType.LessThanOrEqual,
                        oStmt.Limit.GetExprType(), new CodeVariableReferenceExpression(strLimitVar));
                }
                else
                {
                    // With an explicit step, the direction is decided at run time. Step >= 0
                    // counts up while var <= limit, and step < 0 counts down while var >= limit.
                    // Example: FROM 10 TO 1 BY -3 runs 10, 7, 4, 1.
                    collParentStatements.Add(oStep);

                    CodeExpression oPositiveStep = TypeConverter.ConvertComparison(oStmt.Step.GetExprType(), new CodeVariableReferenceExpression(strStepVar),
                                    EASTBinaryOperatorType.GreaterThanOrEqual, new CASTType(EClarType.SIGNED), new CodePrimitiveExpression(0));
                    CodeExpression oNegativeStep = TypeConverter.ConvertComparison(oStmt.Step.GetExprType(), new CodeVariableReferenceExpression(strStepVar),
                                    EASTBinaryOperatorType.LessThan, new CASTType(EClarType.SIGNED), new CodePrimitiveExpression(0));
                    // The parts are turned into snippets of their C# text, so CodeDom prints them
                    // as written. The combined condition relies on that text for grouping.
                    oPositiveStep = new CodeSnippetExpression(CASTExprConverter.GetCSRepresentation(oPositiveStep));
                    oNegativeStep = new CodeSnippetExpression(CASTExprConverter.GetCSRepresentation(oNegativeStep));

                    // compare the loop variable with the limit in both directions
                    CodeExpression oPositiveLimit = TypeConverter.ConvertComparison(oCountType, oCountExpr,
                        EASTBinaryOperatorType.LessThanOrEqual, oStmt.Limit.GetExprType(), new CodeVariableReferenceExpression(strLimitVar));
                    CodeExpression oNegativeLimit = TypeConverter.ConvertComparison(oCountType, oCountExpr,
                        EASTBinaryOperatorType.GreaterThanOrEqual, oStmt.Limit.GetExprType(), new CodeVariableReferenceExpression(strLimitVar));
                    oPositiveLimit = new CodeSnippetExpression(CASTExprConverter.GetCSRepresentation(oPositiveLimit));
                    oNegativeLimit = new CodeSnippetExpression(CASTExprConverter.GetCSRepresentation(oNegativeLimit));

                    // generate (step >= 0 && var <= limit) and (step < 0 && var >= limit)
                    CodeExpression oPositive = new CodeBinaryOperatorExpression(oPositiveStep, CodeBinaryOperatorType.BooleanAnd, oPositiveLimit);
                    CodeExpression oNegative = new CodeBinaryOperatorExpression(oNegativeStep, CodeBinaryOperatorType.BooleanAnd, oNegativeLimit);
                    oPositive = new CodeSnippetExpression(CASTExprConverter.GetCSRepresentation(oPositive));
                    oNegative = new CodeSnippetExpression(CASTExprConverter.GetCSRepresentation(oNegative));

                    // check the step
                    oLoop.TestExpression = new CodeBinaryOperatorExpression(oPositive, CodeBinaryOperatorType.BooleanOr, oNegative);
                }

                // increment statement
                CASTAssignStmt oStepStmt = new CASTAssignStmt(oStmt.StepExpr.LeftExpr, EASTAssignType.Compatibility, oStmt.StepExpr);
                oStepStmt.InitParent = oStmt.ParentObject;
                oLoop.IncrementStatement = ValueAssignStmtConverter.Convert(oStepStmt, new CodeStatementCollection());
            }
            else if(oStmt.PreWhileExpr != null)
            {
                // convert pre-while
                oLoop.TestExpression = TypeConverter.ConvertExpr(new CASTType(EClarType.BOOL), oStmt.PreWhileExpr);
                oLoop.InitStatement = new CodeSnippetStatement(string.Empty);
                oLoop.IncrementStatement = new CodeSnippetStatement(string.Empty);
            }
            else if (oStmt.PostWhileExpr != null)
            {
                // convert post-while
                CodeConditionStatement oLoopBreak = new CodeConditionStatement();
                oLoopBreak.Condition = TypeConverter.ConvertExpr(new CASTType(EClarType.BOOL), oStmt.PostWhileExpr);
                oLoopBreak.Condition = new CodeBinaryOperatorExpression(oLoopBreak.Condition,
                    CodeBinaryOperatorType.IdentityEquality,
                    new CodePrimitiveExpression(false));
                // A raw "break;" is used here instead of a goto, because this check sits directly
                // in the loop body.
                oLoopBreak.TrueStatements.Add(new CodeSnippetStatement("break;"));

                // The check comes after the cycle label, so a Cycle still runs the condition
                // check.
                oLoop.Statements.Add(oLoopBreak);

                oLoop.InitStatement = new CodeSnippetStatement(string.Empty);
                oLoop.TestExpression = new CodeSnippetExpression(string.Empty);
                oLoop.IncrementStatement = new CodeSnippetStatement(string.Empty);
            }
            // else infinite loop
            else
            {
                oLoop.InitStatement = new CodeSnippetStatement(string.Empty);
                oLoop.TestExpression = new CodeSnippetExpression(string.Empty);
                oLoop.IncrementStatement = new CodeSnippetStatement(string.Empty);
            }

            m_bInnerNoLines = false;
            AddLinePragma(oStmt, oLoop);
            // if the loop contains break-statements, the loop must be
            // enclosed, so the break-statements can jump behind the loop
            if (oStmt.ContainsBreaks)
            {
                collParentStatements.Add(oLoop);

                if (oStmt.ParentObject.GetType() == typeof(CASTLabeledStmt))
                {
                    return new CodeLabeledStatement(m_strBreakLabelPrefix +
                        ((CASTLabeledStmt)oStmt.ParentObject).Label, new CodeSnippetStatement(";"));
                }
                else
                {
                    return new CodeLabeledStatement(
                        m_strBreakLabelPrefix + oStmt.Pos.Line.ToString(), new CodeSnippetStatement(";"));
                }
            }
            else
            {
                // no break-statements, so the loop can be returned
                return oLoop;
            }
        }

        /// <summary>
        /// Converts a CASTCycleStmt statement to a CodeDom representation (CodeGotoStatement).
        /// </summary>
        /// <param name="oStmt">The CASTCycleStmt to convert.</param>
        /// <param name="collParentStatements">The statement collection
        /// in which the previous or the enclosing statements are stored.</param>
        /// <returns>The CodeDom representation of the CASTCycleStmt (CodeGotoStatement).</returns>
        internal static CodeGotoStatement ConvertCycleStmt(CASTCycleStmt oStmt,
            CodeStatementCollection collParentStatements)
        {
            // get the labeled statement that is the target of the cycle
            String strLabel;
            // ResolvedElement is the target loop. The label must be computed exactly as the loop
            // converters name their cycle labels, or the goto points to a label that does not
            // exist.
            CASTElement oResolved = oStmt.ResolvedElement;

            // if the cycle statement has no label, then the nearest statemnt is the target of the cycle
            // if that statement is a loop then get it by line
            if (oStmt.Label == null || oStmt.Label.Trim().Length == 0)
            {
                if (oResolved.ParentObject.GetType() == typeof(CASTLabeledStmt))
                {
                    strLabel = m_strCycleLabelPrefix + ((CASTLabeledStmt)oResolved.ParentObject).Label;
                }
                else
                {
                    strLabel = m_strCycleLabelPrefix + ((CASTStatement)oResolved).Pos.Line.ToString();
                }
            } // if the cycle statement has label then the parent is the target loop
            else
            {
                // A labelled cycle resolves to a loop whose parent is the labelled statement, so
                // the cast is expected to succeed here.
                strLabel = m_strCycleLabelPrefix + ((CASTLabeledStmt)oResolved.ParentObject).Label;
            }

            // create goto
            CodeGotoStatement oGoto = new CodeGotoStatement(strLabel);
            AddLinePragma(oStmt, oGoto);

            return oGoto;
        }

        /// <summary>
        /// Converts a CASTBreakStmt statement to a CodeDom representation (CodeGotoStatement).
        /// </summary>
        /// <param name="oStmt">The CASTBreakStmt to convert.</param>
        /// <param name="collParentStatements">The statement collection
        /// in which the previous or the enclosing statements are stored.</param>
        /// <returns>The CodeDom representation of the CASTBreakStmt (CodeGotoStatement).</returns>
        internal static CodeGotoStatement ConvertBreakStmt(CASTBreakStmt oStmt,
            CodeStatementCollection collParentStatements)
        {
            // get the labeled statement that is the target of the break
            String strLabel;
            // This must match the break label naming in ConvertLoopStmt and ConvertForEachStmt:
            // the source label if the loop has one, otherwise the loop's line.
            CASTElement oResolved = oStmt.ResolvedElement;

            // if the break statement has no label, then the nearest statement is the target of the break
            // if that statement is a loop then get it by line
            if (oStmt.Label == null || oStmt.Label.Trim().Length == 0)
            {
                if (oResolved.ParentObject.GetType() == typeof(CASTLabeledStmt))
                {
                    strLabel = m_strBreakLabelPrefix + ((CASTLabeledStmt)oResolved.ParentObject).Label;
                }
                else
                {
                    strLabel = m_strBreakLabelPrefix + ((CASTStatement)oResolved).Pos.Line.ToString();
                }
            } // if the break statement has label then the parent is the target loop
            else
            {
                strLabel = m_strBreakLabelPrefix + ((CASTLabeledStmt)oResolved.ParentObject).Label;
            }

            // create goto
            CodeGotoStatement oGoto = new CodeGotoStatement(strLabel);
            AddLinePragma(oStmt, oGoto);

            return oGoto;
        }

        /// <summary>
        /// Converts a CASTIfStmt statement to a CodeDom representation (CodeConditionStatement).
        /// </summary>
        /// <param name="oStmt">The CASTIfStmt to convert.</param>
        /// <param name="collParentStatements">The statement collection
        /// in which the previous or the enclosing statements are stored.</param>
        /// <returns>The CodeDom representation of the CASTIfStmt (CodeConditionStatement).</returns>
        internal static CodeConditionStatement ConvertIfStmt(CASTIfStmt oStmt,
            CodeStatementCollection collParentStatements)
        {
            CodeConditionStatement oIf = new CodeConditionStatement();

            // convert the true-branch
            if (oStmt.TrueStatementsExists)
            {
                // The target collection is not restored between the branches. It is reset once
                // after both have been converted.
                CASTExprConverter.m_collParentStatements = oIf.TrueStatements;
                foreach (CASTStatement oTrueStmt in oStmt.TrueStatements)
                {
                    oIf.TrueStatements.Add(Convert(oTrueStmt, oIf.TrueStatements));
                }
            }

            // convert the false-branch
            if (oStmt.FalseStatementsExists)
            {
                CASTExprConverter.m_collParentStatements = oIf.FalseStatements;
                foreach (CASTStatement oFalseStmt in oStmt.FalseStatements)
                {
                    oIf.FalseStatements.Add(Convert(oFalseStmt, oIf.FalseStatements));
                }
            }

            // restore the statement collection
            CASTExprConverter.m_collParentStatements = collParentStatements;

            // The condition is converted after the branches. Helper statements it emits therefore
            // go to the restored parent, before the if.
            oIf.Condition = TypeConverter.ConvertExpr(new CASTType(EClarType.BOOL), oStmt.Condition);

            AddLinePragma(oStmt, oIf);

            return oIf;
        }

        /// <summary>
        /// Converts a CASTCaseStmt statement to a CodeDom representation
        /// (CodeConditionStatement with nested CodeConditionStatements).
        /// </summary>
        /// <param name="oStmt">The CASTCaseStmt to convert.</param>
        /// <param name="collParentStatements">The statement collection
        /// in which the previous or the enclosing statements are stored.</param>
        /// <returns>The CodeDom representation of the CASTCaseStmt (CodeConditionStatement
        /// with nested CodeConditionStatements).</returns>
        internal static CodeStatement ConvertCaseStmt(CASTCaseStmt oStmt,
            CodeStatementCollection collParentStatements)
        {
            // The case expression is evaluated once into a line-named temp, and each OF tests that
            // temp.
            String strTempVar = m_strCaseTempVarPrefix + oStmt.Pos.Line.ToString();

            // create temp variable
            CodeExpression oCaseTest = CASTExprConverter.Convert(oStmt.Expr);

            // The temp's type is the resolved declaration's full name. This assumes the case
            // expression's type has a resolved declaration.
            String strType = oStmt.Expr.GetExprType().ResolvedDecl.FullName;
            CodeVariableDeclarationStatement oVarDecl = new CodeVariableDeclarationStatement(new ClaCodeTypeReference(strType), strTempVar, oCaseTest);
            AddLinePragma(oStmt, oVarDecl);
            collParentStatements.Add(oVarDecl);

            // if the case-statement has no of-clauses then return empty statement
            if (!oStmt.ConditionsExists || oStmt.Conditions.Count == 0)
            {
                // A case with no OF but with default statements becomes "if (true) { defaults }",
                // so the defaults run in their own block.
                if (oStmt.DefaultStatementsExists && oStmt.DefaultStatements.Count != 0)
                {
                    // create if(true) with the default statements
                    CodeConditionStatement oDefaultConditionStmt = new CodeConditionStatement();
                    oDefaultConditionStmt.Condition = new CodePrimitiveExpression(true);
                    if (oStmt.DefaultStatementsExists)
                    {
                        CASTExprConverter.m_collParentStatements = oDefaultConditionStmt.TrueStatements;
                        foreach (CASTStatement oDefStmt in oStmt.DefaultStatements)
                        {
                            oDefaultConditionStmt.TrueStatements.Add(Convert(oDefStmt, oDefaultConditionStmt.TrueStatements));
                        }
                        CASTExprConverter.m_collParentStatements = collParentStatements;
                    }
                    return oDefaultConditionStmt;
                }
                // An empty case still leaves the temp declaration, because the expression was
                // evaluated for its side effects.
                return new CodeSnippetStatement(";");
            }
            
            // recursively create the nested condition statements
            return GetNextCaseOfStmt(oStmt, 0, 0);
        }

        /// <summary>
        /// Builds the if for OF clause iIndexOf. iIndexOrOf is not used here, and OR OF
        /// alternatives are handled by GetNextCaseOrOfStmt.
        /// </summary>
        private static CodeConditionStatement GetNextCaseOfStmt(CASTCaseStmt oCaseStmt, int iIndexOf, int iIndexOrOf)
        {
            String strTempVar = m_strCaseTempVarPrefix + oCaseStmt.Pos.Line.ToString();

            // add current of-statements
            CodeConditionStatement oNextStmt = new CodeConditionStatement();

            // generate a falseOf Statement into the FalseStatements of the next number statement
            CASTOfClause oCurrentOf = (CASTOfClause)oCaseStmt.Conditions[iIndexOf];
            // A range OF becomes "temp >= from && temp <= to", and both bounds are inclusive.
            // Example: OF 1 TO 5 matches 1 and 5.
            if (oCurrentOf.ToExpr != null) //From..To statement
            {

                CodeExpression oComparisioFrom = TypeConverter.ConvertComparison(
                    oCaseStmt.Expr.GetExprType(),
                    new CodeVariableReferenceExpression(strTempVar),
                    EASTBinaryOperatorType.GreaterThanOrEqual,
                    oCurrentOf.TestExpr.GetExprType(),
                    ConvertUnwrapped(oCurrentOf.TestExpr));

                CodeExpression oComparisioTo = TypeConverter.ConvertComparison(
                    oCaseStmt.Expr.GetExprType(),
                    new CodeVariableReferenceExpression(strTempVar),
                    EASTBinaryOperatorType.LessThanOrEqual,
                    oCurrentOf.ToExpr.GetExprType(),
                    ConvertUnwrapped(oCurrentOf.ToExpr));

                oNextStmt.Condition = new CodeBinaryOperatorExpression(
                    oComparisioFrom,
                    CodeBinaryOperatorType.BooleanAnd,
                    oComparisioTo);
            }
            else // normal of statement
            {
                CodeExpression oCondition = CASTExprConverter.Convert(oCurrentOf.TestExpr);
                // Wrapped-reference test values are cast to their system type before the equality
                // comparison.
                if (TypeConverter.IsWrappedReferenceExpr(oCurrentOf.TestExpr))
                {
                    oCondition = new CodeCastExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oCurrentOf.TestExpr.GetExprType().InternalType)),
                        oCondition);
                }
                oNextStmt.Condition = TypeConverter.ConvertComparison(
                oCaseStmt.Expr.GetExprType(),
                new CodeVariableReferenceExpression(strTempVar),
                EASTBinaryOperatorType.Equality,
                oCurrentOf.TestExpr.GetExprType(),
                oCondition);
            }

            // fill true statement
            if (oCurrentOf.StatementsExists)
            {
                CASTExprConverter.m_collParentStatements = oNextStmt.TrueStatements;
                foreach (CASTStatement oStmt in oCurrentOf.Statements)
                {
                    oNextStmt.TrueStatements.Add(Convert(oStmt, oNextStmt.TrueStatements));

                }
            }

            // add "OR OF" Statements
            if (oCurrentOf.OrOfsExists)
            {
                // The OR OF statements are added to this OF's true branch after its own
                // statements. A match on the OF therefore also runs the statements of every OR OF
                // that follows.
                foreach (CASTOrOfClause orOf in oCurrentOf.OrOfs)
                {
                    if (orOf.StatementsExists)
                    {
                        CASTExprConverter.m_collParentStatements = oNextStmt.TrueStatements;
                        foreach (CASTStatement oStmt in orOf.Statements)
                        {
                            oNextStmt.TrueStatements.Add(Convert(oStmt, oNextStmt.TrueStatements));
                        }
                    }
                }
            }
            CASTExprConverter.m_collParentStatements = oNextStmt.FalseStatements;
            if (oCurrentOf.OrOfsExists && oCurrentOf.OrOfs.Count > 0)
            {
                // With OR OF clauses, the false branch goes on to test the first OR OF. That chain
                // then carries on to the next OF and the default.
                oNextStmt.FalseStatements.Add(GetNextCaseOrOfStmt(oCaseStmt, iIndexOf, 0));
            }
            else
            {
                // include subsequent Of
                if (oCaseStmt.Conditions.Count > (iIndexOf + 1))
                {
                    // add next number statement
                    oNextStmt.FalseStatements.Add(GetNextCaseOfStmt(oCaseStmt, iIndexOf + 1, 0));
                }
                else if (oCaseStmt.DefaultStatementsExists)
                {
                    // fill default statement into the bottom false statement
                    CASTExprConverter.m_collParentStatements = oNextStmt.FalseStatements;
                    foreach (CASTStatement oStmt in oCaseStmt.DefaultStatements)
                    {
                        oNextStmt.FalseStatements.Add(Convert(oStmt, oNextStmt.FalseStatements));
                    }
                }
            }

            return oNextStmt;
        }

        /// <summary>
        /// A range's bound converted; a wrapped reference (a local that a REPORT uses) is cast to its
        /// system type, as a single OF's or OROF's test value is.
        /// </summary>
        private static CodeExpression ConvertUnwrapped(CASTExpression oExpr)
        {
            CodeExpression oConverted = CASTExprConverter.Convert(oExpr);
            if (TypeConverter.IsWrappedReferenceExpr(oExpr))
                oConverted = new CodeCastExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oExpr.GetExprType().InternalType)), oConverted);
            return oConverted;
        }

        /// <summary>
        /// Builds the if for OR OF clause iIndexOrOf of OF clause iIndexOf. It uses the same
        /// comparison rules as GetNextCaseOfStmt.
        /// </summary>
        private static CodeConditionStatement GetNextCaseOrOfStmt(CASTCaseStmt oCaseStmt, int iIndexOf, int iIndexOrOf)
        {
            String strTempVar = m_strCaseTempVarPrefix + oCaseStmt.Pos.Line.ToString();

            // create next statement
            CASTOrOfClause oCurrentOrOf = (CASTOrOfClause)((CASTOfClause)oCaseStmt.Conditions[iIndexOf]).OrOfs[iIndexOrOf];
            CASTType oCaseReturnType = oCaseStmt.Expr.GetExprType();
            CodeConditionStatement oNextStmt = new CodeConditionStatement();

            // generate a fallsOf Statement into the FalseStatements of the next number statement
            if (oCurrentOrOf.ToExpr != null) //From..To statement
            {

                CodeExpression oComparisioFrom = TypeConverter.ConvertComparison(
                    oCaseReturnType,
                    new CodeVariableReferenceExpression(strTempVar),
                    EASTBinaryOperatorType.GreaterThanOrEqual,
                    oCurrentOrOf.TestExpr.GetExprType(),
                    ConvertUnwrapped(oCurrentOrOf.TestExpr));


                CodeExpression oComparisioTo = TypeConverter.ConvertComparison(
                oCaseReturnType,
                    new CodeVariableReferenceExpression(strTempVar),
                    EASTBinaryOperatorType.LessThanOrEqual,
                    oCurrentOrOf.ToExpr.GetExprType(),
                    ConvertUnwrapped(oCurrentOrOf.ToExpr));

                oNextStmt.Condition = new CodeBinaryOperatorExpression(
                    oComparisioFrom,
                    CodeBinaryOperatorType.BooleanAnd,
                    oComparisioTo);
            }
            else // normal of statement
            {
                CodeExpression oCondition = CASTExprConverter.Convert(oCurrentOrOf.TestExpr);
                if (TypeConverter.IsWrappedReferenceExpr(oCurrentOrOf.TestExpr))
                {
                    oCondition = new CodeCastExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oCurrentOrOf.TestExpr.GetExprType().InternalType)),
                        oCondition);
                }
                oNextStmt.Condition = TypeConverter.ConvertComparison(
                    oCaseReturnType,
                    new CodeVariableReferenceExpression(strTempVar),
                    EASTBinaryOperatorType.Equality,
                    oCurrentOrOf.TestExpr.GetExprType(),
                    oCondition);
            }

            // add statements after 
            for (int i = iIndexOrOf; i < ((CASTOfClause)oCaseStmt.Conditions[iIndexOf]).OrOfs.Count; i++)
            {
                CASTExprConverter.m_collParentStatements = oNextStmt.TrueStatements;
                foreach (CASTStatement oStmt in ((CASTOrOfClause)((CASTOfClause)oCaseStmt.Conditions[iIndexOf]).OrOfs[i]).Statements)
                {
                    oNextStmt.TrueStatements.Add(Convert(oStmt, oNextStmt.TrueStatements));
                }
            }
            // The remaining OR OFs come first, then the next OF clause, and finally the defaults.
            CASTExprConverter.m_collParentStatements = oNextStmt.FalseStatements;
            if ((iIndexOrOf + 1) < ((CASTOfClause)oCaseStmt.Conditions[iIndexOf]).OrOfs.Count)
            {   //add next included Or of Statement
                oNextStmt.FalseStatements.Add(GetNextCaseOrOfStmt(oCaseStmt, iIndexOf, iIndexOrOf + 1));
            }
            else
            {   // add next of statement 
                if ((iIndexOf + 1) < oCaseStmt.Conditions.Count)
                {
                    oNextStmt.FalseStatements.Add(GetNextCaseOfStmt(oCaseStmt, iIndexOf + 1, 0));
                }
                else if (oCaseStmt.DefaultStatementsExists)
                {
                    // fill default statement into the bottom false statement
                    CASTExprConverter.m_collParentStatements = oNextStmt.FalseStatements;
                    foreach (CASTStatement oStmt in oCaseStmt.DefaultStatements)
                    {
                        oNextStmt.FalseStatements.Add(Convert(oStmt, oNextStmt.FalseStatements));
                    }
                }
            }
            return oNextStmt;
        }

        /// <summary>
        /// Converts a CASTExecuteStmt statement to a CodeDom representation (CodeConditionStatement).
        /// </summary>
        /// <param name="oStmt">The CASTExecuteStmt to convert.</param>
        /// <param name="collParentStatements">The statement collection
        /// in which the previous or the enclosing statements are stored.</param>
        /// <returns>The CodeDom representation of the CASTExecuteStmt (CodeConditionStatement).</returns>
        internal static CodeConditionStatement ConvertExecuteStmt(CASTExecuteStmt oStmt,
            CodeStatementCollection collParentStatements)
        {
            // The index is evaluated once into a line-named temp of its declared type.
            String strTempVar = m_strExecuteTempVarPrefix + oStmt.Pos.Line.ToString();

            // create a temp var with it a save the current of the execute-statement
            CodeExpression oStmtIndex = CASTExprConverter.Convert(oStmt.StatementIndex);
            CodeVariableDeclarationStatement oDecl = new CodeVariableDeclarationStatement(
                new ClaCodeTypeReference(oStmt.StatementIndex.GetExprType().ResolvedDecl.FullName),
                strTempVar, oStmtIndex);
            AddLinePragma(oStmt, oDecl);
            collParentStatements.Add(oDecl);

            // The statements become a nested if chain that tests index == 1, == 2 and so on.
            // Example: with three statements, an index of 2 runs the second, and an index of 0 or
            // 4 runs the default.
            return GetNextConditionStmt(new CodeVariableReferenceExpression(strTempVar),
                oStmt.StatementIndex.GetExprType(), 0,
                (CASTStatement[])oStmt.Statements.ToArray(typeof(CASTStatement)), oStmt.DefaultStatement);
        }

        private static CodeConditionStatement GetNextConditionStmt(CodeExpression oStatementIndex,
            CASTType oIndexType, int nIndex, CASTStatement[] aStatements,
            CASTStatement oDefaultStatement)
        {
            // add if for this index
            CodeConditionStatement oNextStmt = new CodeConditionStatement();
            // The index is 1-based, so statement nIndex is matched by the value nIndex + 1.
            oNextStmt.Condition = TypeConverter.ConvertComparison(oIndexType,
                oStatementIndex, EASTBinaryOperatorType.Equality,
                new CASTType(EClarType.SIGNED), new CodePrimitiveExpression(nIndex + 1));

            // add true statement to index
            if (nIndex < aStatements.Length)
            {
                oNextStmt.TrueStatements.Add(Convert(aStatements[nIndex], oNextStmt.TrueStatements));
            }

            // add nested if statements to the false-branch
            if ((nIndex + 1) < aStatements.Length)
            {
                oNextStmt.FalseStatements.Add(GetNextConditionStmt(oStatementIndex, oIndexType,
                    nIndex + 1, aStatements, oDefaultStatement));
            }
            else if (oDefaultStatement != null)
            {
                // The default is placed only in the false branch of the last test, so it runs when
                // no position matched.
                oNextStmt.FalseStatements.Add(Convert(oDefaultStatement, oNextStmt.FalseStatements));
            }

            return oNextStmt;
        }

        /// <summary>
        /// Converts a CASTExpressionStmt statement to a CodeDom representation (CodeStatement).
        /// </summary>
        /// <param name="oStmt">The CASTExpressionStmt to convert.</param>
        /// <param name="collParentStatements">The statement collection
        /// in which the previous or the enclosing statements are stored.</param>
        /// <returns>The CodeDom representation of the CASTExpressionStmt (CodeStatement).
        /// If the expression is empty then returns a CodeSnippetStatement with a semicolon.</returns>
        internal static CodeStatement ConvertExpressionStmt(CASTExpressionStmt oStmt,
            CodeStatementCollection collParentStatements)
        {
            // A call to a partial procedure with no resolved implementation is replaced by an
            // empty expression. The call is then written as ";" and disappears from the output.
            if (oStmt.Expr.ResolvedElement is CASTProcedureDecl &&
                oStmt.Expr.ResolvedElement.IsPartial() &&
                oStmt.Expr.ResolvedElement.ResolvedElement == null)
            {
                oStmt.Expr = new CASTEmptyExpr(oStmt.Expr.Pos);
            }

            if (oStmt.Expr is CASTEmptyExpr)
            {
                CodeSnippetStatement oSnippet = new CodeSnippetStatement(";");
                AddLinePragma(oStmt, oSnippet);
                return oSnippet;
            }

            CodeStatement oCodeStmt = new CodeExpressionStatement(CASTExprConverter.Convert(oStmt.Expr));
            AddLinePragma(oStmt, oCodeStmt);

            // if this is a call of the built in Dispose(&obj e) function, then
            // set the passed object to NULL afterwards
            if (oStmt.Expr is CASTWithArgumentsExpr)
            {
                // After a built-in Dispose of a reference argument, the argument is set to null.
                // The Dispose call is added to the parent first, so the returned null assignment
                // follows it.
                CASTProcedureDecl oProc = ((CASTWithArgumentsExpr)oStmt.Expr).Expr.ResolvedElement as CASTProcedureDecl;
                if (oProc != null && oProc.IsBuiltIn 
                    && oProc.Name.Equals("Dispose", StringComparison.CurrentCultureIgnoreCase)
                    && ((CASTExpression)((CASTWithArgumentsExpr)oStmt.Expr).Arguments[0]).GetExprType().IsReference)
                {
                    collParentStatements.Add(oCodeStmt);
                    return new CodeAssignStatement(
                        CASTExprConverter.Convert((CASTExpression)((CASTWithArgumentsExpr)oStmt.Expr).Arguments[0]),
                        new CodePrimitiveExpression(null));
                }
            }

            // return the simple expression-statement
            return oCodeStmt;
        }

        internal static CodeStatement ConvertBeginEndStmt(CASTBeginEndStmt oStmt, CodeStatementCollection collParentStatements)
        {
            // begin block
            CodeSnippetStatement oBeginBlock = new CodeSnippetStatement("{");
            AddLinePragma(oStmt, oBeginBlock);
            collParentStatements.Add(oBeginBlock);

            // convert inner statements
            if (oStmt.StatementsExists)
            {
                foreach (CASTStatement oStmtC in oStmt.Statements)
                {
                    collParentStatements.Add(Convert(oStmtC, collParentStatements));
                }
            }

            // end block
            return new CodeSnippetStatement("}");
        }

        internal static CodeStatement ConvertReturnStmt(CASTReturnStmt oStmt, 
            CodeStatementCollection collParentStatements)
        {
            // find the containing procedure or routine
            CASTElement oCur = oStmt.ParentObject;
            // The walk up the parents stops at the first procedure, routine, namespace or module.
            // The loop assumes one of these is always an ancestor.
            while (!(oCur is CASTProcedureDefinition) && !(oCur is CASTRoutineDefinition) &&
                !(oCur is CASTNamespace) && !(oCur is CASTModuleDecl))
            {
                oCur = oCur.ParentObject;
            }

            // A return at namespace or module level is emitted as a bare return.
            if (oCur is CASTNamespace || oCur is CASTModuleDecl)
            {
                // class-level property, return
                CodeStatement oStmt1 = new CodeMethodReturnStatement();
                AddLinePragma(oStmt, oStmt1);
                return oStmt1;
            }
            // A return inside a routine sets __CLA__ReturnFlag before leaving the routine method.
            // ConvertDoStmt checks that flag after the call so the enclosing procedure returns
            // too.
            if (oCur is CASTRoutineDefinition)
            {
                // generate: __CLA__ReturnFlag = true;
                CodeStatement oReturnStmt = new CodeAssignStatement(
                    new CodeFieldReferenceExpression(null, "__CLA__ReturnFlag"),
                    new CodePrimitiveExpression(true));
                AddLinePragma(oStmt, oReturnStmt);
                collParentStatements.Add(oReturnStmt);

                // add the setting of the return value variable
                if (!(oCur.ParentObject is CASTNamespace) && !(oCur is CASTModuleDecl) &&
                    (oCur.ParentObject is CASTProcedureDefinition &&
                    (((CASTProcedureDecl)((CASTProcedureDefinition)oCur.ParentObject).ResolvedElement).ReturnType != null &&
                    ((CASTProcedureDecl)((CASTProcedureDefinition)oCur.ParentObject).ResolvedElement).ReturnType.InternalType != EClarType.VOID)))
                {
                    CodeAssignStatement oRetAssignStmt = new CodeAssignStatement();
                    oRetAssignStmt.Left = new CodeFieldReferenceExpression(null,
                        "__CLA__Return_Value");
                    oRetAssignStmt.Right = ConvertReturnValue(oStmt.ReturnValue,
                        ((CASTProcedureDecl)((CASTProcedureDefinition)oCur.ParentObject).ResolvedElement).ReturnType,
                        oStmt.ConvertToValue);
                    collParentStatements.Add(oRetAssignStmt);
                }
                return new CodeMethodReturnStatement();
            }
            // A bare return is written for VOID procedures, procedures without a return type, and
            // valueless returns in property procedures.
            if (((CASTProcedureDecl)oCur.ResolvedElement).ReturnType == null ||
                ((CASTProcedureDecl)oCur.ResolvedElement).ReturnType.InternalType == EClarType.VOID ||
                (oStmt.ReturnValue == null && ((CASTProcedureDefinition)oCur).ResolvedElement is CASTPropertyDecl))
            {
                CodeMethodReturnStatement oRet = new CodeMethodReturnStatement();
                AddLinePragma(oStmt, oRet);
                return oRet;
            }
            CodeExpression oReturnValue = ConvertReturnValue(oStmt.ReturnValue,
                ((CASTProcedureDecl)oCur.ResolvedElement).ReturnType, oStmt.ConvertToValue);
            // Procedures generated as classes return through the __CLA__Return_Value field,
            // followed by a bare return, instead of returning the value directly.
            if (((CASTProcedureDefinition)oCur).IsAsClass)
            {
                // set the return value
                CodeAssignStatement oRetStmt = new CodeAssignStatement(new CodeFieldReferenceExpression(null, 
                    "__CLA__Return_Value"), oReturnValue);
                AddLinePragma(oStmt, oRetStmt);
                collParentStatements.Add(oRetStmt);

                // return
                return new CodeMethodReturnStatement();
            }
            else
            {
                // return the C#-Expression
                CodeMethodReturnStatement oRetStmt = new CodeMethodReturnStatement();
                oRetStmt.Expression = oReturnValue;
                AddLinePragma(oStmt, oRetStmt);
                return oRetStmt;
            }
        }

        internal static CodeStatement ConvertYieldStmt(CASTYieldStmt oStmt, 
            CodeStatementCollection collParentStatements)
        {
            // find the containing procedure or routine
            CASTElement oCur = oStmt.ParentObject;
            while (!(oCur is CASTProcedureDefinition) && !(oCur is CASTRoutineDefinition) &&
                !(oCur is CASTNamespace) && !(oCur is CASTModuleDecl))
            {
                oCur = oCur.ParentObject;
            }

            // A yield with no value ends the iterator.
            if (oStmt.ReturnValue == null)
            {
                // if there is no return value, simply yield break
                CodeSnippetStatement oTempStmt = new CodeSnippetStatement("yield break;");
                AddLinePragma(oStmt, oTempStmt);
                return oTempStmt;
            }
            // generate the yield return as a snippet
            CodeExpression oReturnValue = ConvertReturnValue(oStmt.ReturnValue, 
                oStmt.RetDeclType, oStmt.ConvertToValue);
            // The value is printed to C# text by the C# provider, because CodeDom has no yield
            // statement. The result is then wrapped in a snippet.
            CSharpCodeProvider p = new CSharpCodeProvider();
            StringWriter writer = new StringWriter();
            p.GenerateCodeFromExpression(oReturnValue, writer, new CodeGeneratorOptions());
            string str = writer.ToString();
            str = "yield return " + str + ";";
            CodeSnippetStatement oRetStmt = new CodeSnippetStatement(str);
            AddLinePragma(oStmt, oRetStmt);
            return oRetStmt;
        }

        private static CodeExpression ConvertReturnValue(CASTExpression oExpr,
            CASTType oRetType, bool bConvertToValue)
        {
            CodeExpression oReturnValue = TypeConverter.ConvertReturnValue(oRetType, oExpr);
            // Conversion to a value applies only to scalar return types. Strings are rebuilt as a
            // new ClaString of the return kind, and wrapped references are cast to their system
            // type.
            if (bConvertToValue && oRetType.Dimensions == 0)
            {
                CASTType oRetValueType = oExpr.GetExprType();
                if (TypeConverter.IsClaStr(oRetType.InternalType))
                {
                    oReturnValue = new CodeObjectCreateExpression(new ClaCodeTypeReference("Clarion.ClaString"),
                        oReturnValue, TypeConverter.GetClaStrKindField(oRetType.InternalType));
                }
                else if (TypeConverter.IsWrappedReferenceType(oRetType.InternalType))
                {
                    oReturnValue = new CodeCastExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(oRetType.InternalType)),
                        oReturnValue);
                }
            }

            return oReturnValue;
        }

        /// <summary>
        /// Converts a CASTDoStmt statement to a CodeDom representation (CodeConditionStatement).
        /// </summary>
        /// <param name="oStmt">The CASTDoStmt to convert.</param>
        /// <param name="collParentStatements">The statement collection
        /// in which the previous or the enclosing statements are stored.</param>
        /// <returns>The CodeDom representation of the CASTDoStmt (CodeConditionStatement).</returns>
        internal static CodeStatement ConvertDoStmt(CASTDoStmt oStmt, CodeStatementCollection collParentStatements)
        {
            // find the containing procedure or routine
            CASTElement oCur = oStmt.ParentObject;
            // The walk finds the calling context, because GetImplicitParentForRoutine uses it to
            // choose the object that owns the routine and its return flag.
            while (!(oCur is CASTNamespace) && !(oCur is CASTModuleDecl) &&
                !(oCur is CASTProcedureDefinition) && !(oCur is CASTRoutineDefinition))
            {
                oCur = oCur.ParentObject;
            }

            CASTDeclaration oRoutineDef = (CASTDeclaration)oStmt.ResolvedElement;
            CASTElement oRoutineImpl = oRoutineDef.ParentObject;

            // if the do-statement is inside a routine, then use the routine as
            // the used "this"-pointer for the self-call of the routine
            CodeExpression oImplicitThis = CASTExprConverter.GetImplicitParentForRoutine(oCur, (CASTDeclaration)oStmt.ResolvedElement);

            // C#-Code: TestRoutine();
            CodeMethodInvokeExpression oRoutineInvoke = new CodeMethodInvokeExpression();
            oRoutineInvoke.Method = new CodeMethodReferenceExpression(oImplicitThis,
                ((CASTRoutineDefinition)oStmt.ResolvedElement).Orig_Name);
            CodeExpressionStatement oRoutineCallStmt = new CodeExpressionStatement(oRoutineInvoke);
            AddLinePragma(oStmt, oRoutineCallStmt);
            collParentStatements.Add(oRoutineCallStmt);

            // C#-Code: if(__CLA__ReturnFlag) return;
            CodeConditionStatement oIf = new CodeConditionStatement();
            // After the routine call, the flag is checked on the same object. A RETURN inside the
            // routine therefore also returns from the caller.
            oIf.Condition = new CodeFieldReferenceExpression(oImplicitThis, "__CLA__ReturnFlag");
            oIf.TrueStatements.Add(new CodeMethodReturnStatement());

            return oIf;
        }

        /// <summary>
        /// Converts a CASTExitStmt statement to a CodeDom representation (CodeMethodReturnStatement).
        /// </summary>
        /// <param name="oStmt">The CASTExitStmt to convert.</param>
        /// <param name="collParentStatements">The statement collection
        /// in which the previous or the enclosing statements are stored.</param>
        /// <returns>The CodeDom representation of the CASTExitStmt (CodeMethodReturnStatement).</returns>
        internal static CodeMethodReturnStatement ConvertExitStmt(CASTExitStmt oStmt,
            CodeStatementCollection collParentStatements)
        {
            // EXIT is written as a plain return from the generated method.
            CodeMethodReturnStatement oExitStmt = new CodeMethodReturnStatement();
            AddLinePragma(oStmt, oExitStmt);

            return oExitStmt;
        }

        /// <summary>
        /// Adds the line-pragma that matches the position of the given CASTStatement 
        /// to the given CodeStatement.
        /// </summary>
        /// <param name="oCASTStmt">The CASTStatement to get the information from.</param>
        /// <param name="oCodeStmt">The CodeStatement to add the line-pragma to.</param>
        internal static void AddLinePragma(CASTStatement oCASTStmt, CodeStatement oCodeStmt)
        {
            // get the position of the CASTStatement
            CASTPosition oPos = oCASTStmt.Pos;

            // if no codelines should be generally created and it's a inner-statement of a loop
            if (CASTCodeGenerator.GetInstance().NoLines || m_bInnerNoLines)
            {
                return;
            }

            // if the position doesn't exist or is hidden, then stop here.
            if(oPos == null || oPos.IsHidden)
            {
                return;
            }

            // otherwise create and set a CodeLinePragma for the CodeStatement
            oCodeStmt.LinePragma = new CodeLinePragma(oPos.UserFile, oPos.UserLine);
        }
    }
}
