/*
 * Turns a Clarion report declaration and its nested containers and controls into CodeDOM
 * statements, plus member fields when a class is given. Process first emits the report's
 * declaration, construction and ControlID/USE assignments. It then walks the tree depth first and
 * does the same for every child. The calls that attach each child to its parent, and all property
 * assignments, are gathered in two side collections and appended only after the walk. The
 * generated code therefore creates every object before linking them, and sets properties last.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.CodeDom;
using System.Diagnostics.CodeAnalysis;

using ClarionCompiler.AST;
using Clarion;

namespace ClarionCompiler.ASTCodeGenerator
{
    /// <summary>
    /// Entry points only; each call builds a fresh CASTReportConverter, so no state carries over
    /// from one report to the next.
    /// </summary>
    internal class CASTConvertControls
    {
        /// <summary>
        /// Fields go into declClass, and the creating and initialising statements go into
        /// collParentStatements.
        /// </summary>
        internal static void ConvertReport(CASTControlContainerDecl oReport, CodeTypeDeclaration declClass, CodeStatementCollection collParentStatements)
        {
            CASTReportConverter oReportConverter = new CASTReportConverter(oReport, declClass, collParentStatements);
            oReportConverter.Process();
        }

        /*
         * Parameter declClass is null for example inside of methods. In such cases generate local variables.
         */
        internal static void ConvertReport(CASTControlContainerDecl oReport, CodeStatementCollection collParentStatements)
        {
            CASTReportConverter oReportConverter = new CASTReportConverter(oReport, null, collParentStatements);
            oReportConverter.Process();
        }

        /// <summary>
        /// Holds the state for one report: where fields and statements go, and the two collections
        /// that are flushed at the end of Process.
        /// </summary>
        private class CASTReportConverter
        {
            /// <summary>
            /// Used as the method name on a container variable, producing
            /// container.ClaControls.Add(child).
            /// </summary>
            private const string m_strAddMethodName = "ClaControls.Add";
            /// <summary>
            /// Compared with the created type's BaseType in GetCreateObjectExpr to choose special
            /// argument handling for these two classes.
            /// </summary>
            private const string m_strReportClassName = "Clarion.Controls.Reports.REPORT";
            private const string m_strPreviewClassName = "Clarion.Controls.Reports.CPreview";
            private const string m_strControlIdPropName = "ControlID";
            /// <summary>
            /// Property set from the USE variable; also the attribute name that InitProperties
            /// skips.
            /// </summary>
            private const string m_strUSEPropName = "USE";

            CASTControlContainerDecl m_oReport;
            CodeTypeDeclaration m_declClass;
            CodeStatementCollection m_collParentStatements;
            /// <summary>
            /// Add calls for children, kept apart so they run after every control has been created.
            /// </summary>
            CodeStatementCollection m_collSubControls;
            /// <summary>
            /// Property assignments for the report and every control, appended last so they run
            /// after all Add calls.
            /// </summary>
            CodeStatementCollection m_collInitProperties;
            /// <summary>
            /// Generated fields are public and non-virtual; the constructor adds Static when
            /// needed.
            /// </summary>
            MemberAttributes m_eFieldAttrs = MemberAttributes.Public | MemberAttributes.Final;

            /// <summary>
            /// Converter initialization.
            /// </summary>
            /// <param name="oReport">Clarion report definition.</param>
            /// <param name="declClass">C# class declaration where to generate report container member variable, 
            /// if null generate local variable.</param>
            /// <param name="collParentStatements">C# code where to add statements creating this report.</param>
            public CASTReportConverter(CASTControlContainerDecl oReport, CodeTypeDeclaration declClass, CodeStatementCollection collParentStatements)
            {
                // When declClass is given, its UserData must hold a CodeMemberMethod under
                // CASTCompileUnitConverter.CLAINITREPORTS, or the cast in the static check fails.
                m_oReport = oReport;
                m_declClass = declClass;
                m_collParentStatements = collParentStatements;
                m_collInitProperties = new CodeStatementCollection();
                m_collSubControls = new CodeStatementCollection();
                // The member fields are static when the init method that assigns them is (global reports).
                if (declClass != null && (((CodeMemberMethod)declClass.UserData[CASTCompileUnitConverter.CLAINITREPORTS]).Attributes & MemberAttributes.ScopeMask) == MemberAttributes.Static)
                    m_eFieldAttrs |= MemberAttributes.Static;
            }

            /// <summary>
            /// Generate C# code for Clarion report.
            /// </summary>
            public void Process()
            {
                // Order matters: the report variable must exist before its ControlID/USE are set,
                // and children are attached to it later. Because the report's InitProperties runs
                // after AddSubControls, the report's property assignments follow those of its
                // children.
                CreateControl(m_oReport);
                // Without a class, the local declared in CreateControl already has its
                // initialiser, so no separate assignment is emitted.
                if (m_declClass != null)
                {
                    InitControl(m_oReport);
                }
                InitUSE(m_oReport);

                AddSubControls(m_oReport);
                // Flushing here puts all Add calls after every declaration, construction and USE
                // assignment made during the walk.
                m_collParentStatements.AddRange(m_collSubControls);

                InitProperties(m_oReport);
                m_collParentStatements.AddRange(m_collInitProperties);
            }

            /// <summary>
            /// Generate C# code for Clarion report container component.
            /// </summary>
            /// <param name="oReportContainer">Clarion report container component definition.</param>
            private void CreateControl(CASTControlContainerDecl oReportContainer)
            {
                // With a class, only a field is declared here and InitControl assigns it.
                // Otherwise a local is declared and constructed in one statement.
                if (m_declClass != null)
                {
                    //REPORT | BAND | DETAIL | PAGE | FORM | HEADER | FOOTER variable as member in generated C# class
                    CodeMemberField declControl = new CodeMemberField();
                    declControl.Name = oReportContainer.Orig_Name;
                    // A container's type is taken from its Parent declaration, whereas a control's
                    // type comes from its Type.
                    declControl.Type = new ClaCodeTypeReference(oReportContainer.Parent.ResolvedDecl.FullName);
                    declControl.Attributes = m_eFieldAttrs;
                    //Add variable declaration to the class where this report is used
                    m_declClass.Members.Add(declControl);
                }
                else
                {
                    //Use local variable
                    CodeVariableDeclarationStatement declControl = new CodeVariableDeclarationStatement();
                    declControl.Name = oReportContainer.Orig_Name;
                    declControl.Type = new ClaCodeTypeReference(oReportContainer.Parent.ResolvedDecl.FullName);
                    // A local cannot be assigned before it is declared, so construction goes into
                    // the declaration itself.
                    declControl.InitExpression = GetInitExpr(oReportContainer);
                    //Add variable declaration to the class where this report is used
                    m_collParentStatements.Add(declControl);
                }
            }

            /// <summary>
            /// Generate C# code for Clarion report control component.
            /// </summary>
            /// <param name="oReportControl">Clarion report control component definition.</param>
            private void CreateControl(CASTControlDecl oReportControl)
            {
                if (m_declClass != null)
                {
                    //Control variable as member in generated C# class
                    CodeMemberField declControl = new CodeMemberField();
                    declControl.Name = oReportControl.Orig_Name;
                    // Same pattern as the container overload, but the type comes from the
                    // control's declared Type.
                    declControl.Type = new ClaCodeTypeReference(oReportControl.Type.ResolvedDecl.FullName);
                    declControl.Attributes = m_eFieldAttrs;
                    m_declClass.Members.Add(declControl);
                }
                else
                {
                    //Use local variable
                    CodeVariableDeclarationStatement declControl = new CodeVariableDeclarationStatement();
                    declControl.Name = oReportControl.Orig_Name;
                    declControl.Type = new ClaCodeTypeReference(oReportControl.Type.ResolvedDecl.FullName);
                    declControl.InitExpression = GetInitExpr(oReportControl);
                    m_collParentStatements.Add(declControl);
                }
            }

            /// <summary>
            /// Initialize system USE variable for report control.
            /// </summary>
            /// <param name="oControl">Clarion report control.</param>
            private void InitUSE(IASTControl oControl)
            {
                // USE parameter equal ControlID
                CodeAssignStatement assignControlID = new CodeAssignStatement();
                // ControlID is always assigned from UseID; USE is assigned only when a use
                // variable exists.
                assignControlID.Left = new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(((CASTDeclaration)(oControl)).Orig_Name), m_strControlIdPropName);
                assignControlID.Right = new CodePrimitiveExpression(oControl.UseID);
                m_collParentStatements.Add(assignControlID);

                // USE parmater is value
                if (oControl.UseVar != null)
                {
                    CodeAssignStatement assignUSE = new CodeAssignStatement();
                    assignUSE.Left = new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(((CASTDeclaration)(oControl)).Orig_Name), m_strUSEPropName);
                    // The branches are tried in order, and only value-type expressions get a
                    // reference wrapper: a referenced simple variable, an element of an
                    // array-typed expression, or a member that resolves to a variable. Anything
                    // else, including every non-value type, is converted as a plain expression.
                    if (oControl.UseVar.GetExprType().IsValueType() && oControl.UseVar is CASTSimpleReferenceExpr && ((CASTSimpleReferenceExpr)(oControl.UseVar)).ResolvedElement is IASTNamedObjectDecl && ((IASTNamedObjectDecl)(((CASTSimpleReferenceExpr)(oControl.UseVar)).ResolvedElement)).Referenced)
                    {
                        //USE is reference attribute, pass it by reference
                        assignUSE.Right = CASTExprConverter.GetRefToBaseType(oControl.UseVar);
                    }
                    else if (oControl.UseVar.GetExprType().IsValueType() && oControl.UseVar is CASTWithIndicesExpr && ((CASTWithIndicesExpr)(oControl.UseVar)).Expr.GetExprType().Dimensions > 0)
                    {
                        //USE is reference to array element, get reference to array element
                        assignUSE.Right = CASTExprConverter.GetRefToArrayElem((CASTWithIndicesExpr)(oControl.UseVar));
                    }
                    else if (oControl.UseVar.GetExprType().IsValueType() && oControl.UseVar is CASTMemberReferenceExpr && ((CASTMemberReferenceExpr)(oControl.UseVar)).ResolvedElement is CASTVariableDecl)
                    {
                        //USE is reference to field, get reference to field
                        assignUSE.Right = CASTExprConverter.GetRefToField((CASTMemberReferenceExpr)(oControl.UseVar));
                    }
                    else
                    {
                        assignUSE.Right = CASTExprConverter.Convert(oControl.UseVar);
                    }
                    m_collParentStatements.Add(assignUSE);
                }
            }

            /// <summary>
            /// Initialize report, report container or report control..
            /// </summary>
            /// <param name="oControl">Clarion report, report container or report control.</param>
            private void InitControl(CASTDeclaration oControl)
            {
                // Called only when fields exist; assigns the constructor expression to the field
                // of the same name. Any declaration that is not a CASTControlDecl is cast to
                // CASTControlContainerDecl.
                CodeAssignStatement assignVariable = new CodeAssignStatement();
                assignVariable.Left = new CodeVariableReferenceExpression(oControl.Orig_Name);
                if (oControl is CASTControlDecl)
                {
                    assignVariable.Right = GetInitExpr((CASTControlDecl)(oControl));
                } 
                else
                {
                    assignVariable.Right = GetInitExpr((CASTControlContainerDecl)(oControl));
                }
                m_collParentStatements.Add(assignVariable);
            }

            /// <summary>
            /// Both GetInitExpr overloads build a constructor call for the declaration's type,
            /// using the constructor procedure it resolved to and its written arguments.
            /// </summary>
            private CodeExpression GetInitExpr(CASTControlContainerDecl oReportContainer)
            {
                ClaCodeTypeReference createType = new ClaCodeTypeReference(oReportContainer.Parent.ResolvedDecl.FullName);
                CASTProcedureDecl oProcDecl = (CASTProcedureDecl)(oReportContainer.ResolvedElement);
                CodeExpression oCheckNullExpr = null;
                return GetCreateObjectExpr(createType, oProcDecl, oReportContainer.Arguments, m_collParentStatements, ref oCheckNullExpr);
            }

            private CodeExpression GetInitExpr(CASTControlDecl oReportControl)
            {
                ClaCodeTypeReference createType = new ClaCodeTypeReference(oReportControl.Type.ResolvedDecl.FullName);
                CASTProcedureDecl oProcDecl = (CASTProcedureDecl)(oReportControl.ResolvedElement);
                CodeExpression oCheckNullExpr = null;
                return GetCreateObjectExpr(createType, oProcDecl, oReportControl.Arguments, m_collParentStatements, ref oCheckNullExpr);
            }


            /// <summary>
            /// Add report component to its container and initialize properties.
            /// </summary>
            /// <param name="oReportContainer">Clarion report, report container or report control.</param>
            private void AddSubControls(CASTControlContainerDecl oReportContainer)
            {
                // Children are handled in declaration order. A container child is recursed into
                // before the next sibling, so its descendants' statements come before that
                // sibling's.
                if (oReportContainer.DeclarationsExists)
                {
                    foreach (CASTDeclaration oControl in oReportContainer.Declarations.Items)
                    {
                        if (oControl is CASTControlContainerDecl)
                        {
                            CreateControl((CASTControlContainerDecl)oControl);
                            if (m_declClass != null)
                            {
                                InitControl((CASTControlContainerDecl)oControl);
                            }
                            AddSubControls((CASTControlContainerDecl)oControl);
                        } 
                        else
                        {
                            CreateControl((CASTControlDecl)oControl);
                            if (m_declClass != null)
                            {
                                InitControl((CASTControlDecl)oControl);
                            }
                        }
                        // Every declaration inside a container is cast to IASTControl here.
                        InitUSE((IASTControl)oControl);
                        InitProperties(oControl);

                        //Add control to its parent
                        CodeMethodInvokeExpression invokeAdd = new CodeMethodInvokeExpression();
                        // The Add call goes to m_collSubControls, not the parent statements, so it
                        // runs only after all controls exist.
                        invokeAdd.Method = new CodeMethodReferenceExpression(new CodeVariableReferenceExpression(oReportContainer.Orig_Name), m_strAddMethodName);
                        invokeAdd.Parameters.Add(new CodeVariableReferenceExpression(oControl.Orig_Name));
                        m_collSubControls.Add(new CodeExpressionStatement(invokeAdd));
                    }
                }
            }

            private void InitProperties(CASTDeclaration oCtrl)
            {
                if (oCtrl.AttributesExists)
                {
                    foreach (CASTControlAttribute oAttribute in oCtrl.Attributes)
                    {
                        // USE is handled by InitUSE, while PRE and attributes for which
                        // IsAppGenAttr is true produce no property. The comparisons ignore case.
                        if (oAttribute.Name.Equals(m_strUSEPropName, StringComparison.CurrentCultureIgnoreCase) ||
                            oAttribute.Name.Equals("PRE", StringComparison.CurrentCultureIgnoreCase) ||
                            oAttribute.IsAppGenAttr())
                        {
                            continue;
                        }

                        CodeAssignStatement oAssign = new CodeAssignStatement();
                        // The property name comes from the control property the attribute resolved
                        // to, not from the attribute's own spelling.
                        oAssign.Left = new CodePropertyReferenceExpression(new CodeVariableReferenceExpression(oCtrl.Orig_Name), oAttribute.ControlProp.Orig_Name);

                        // Three cases: an attribute bound to a constructor creates an object of
                        // the property's type, an attribute with no arguments is a switch, and
                        // otherwise the first argument supplies the value.
                        if (oAttribute.PropParamCTOR != null)
                        {
                            ClaCodeTypeReference createType = new ClaCodeTypeReference(oAttribute.ControlProp.ReturnType.ResolvedDecl.FullName);
                            CodeExpression oCheckNullExpr = null;
                            oAssign.Right = GetCreateObjectExpr(createType, oAttribute.PropParamCTOR, oAttribute.Arguments, m_collParentStatements, ref oCheckNullExpr);
                        }
                        else if (!oAttribute.ArgumentsExists || oAttribute.Arguments.Count == 0)
                        {
                            // For example, an attribute written without arguments sets its
                            // property to true.
                            oAssign.Right = new CodePrimitiveExpression(true);
                        }
                        else
                        {
                            // Only the first argument is used; it is converted from its own type
                            // to the property's return type.
                            oAssign.Right = TypeConverter.ConvertExpr(
                                oAttribute.ControlProp.ReturnType,
                                ((CASTExpression)(oAttribute.Arguments[0])).GetExprType(),
                                CASTExprConverter.Convert(((CASTExpression)(oAttribute.Arguments[0]))));
                        }
                        m_collInitProperties.Add(oAssign);
                    }
                }
            }

            private CodeObjectCreateExpression GetCreateObjectExpr(CodeTypeReference oCreateType, CASTProcedureDecl oProcDecl, CASTExpressionCollection collArguments, CodeStatementCollection collParentStatements, ref CodeExpression oCheckNullExpr)
            {
                // Walks the declared parameters in order, with iCurrArgumentNr as the index of the
                // written argument matching the current parameter. Each parameter may emit zero,
                // one or two CodeDOM arguments.
                CodeObjectCreateExpression createExpr = new CodeObjectCreateExpression();
                createExpr.CreateType = oCreateType;
                int iCurrArgumentNr = 0;
                if (oProcDecl.ParametersExists)
                {
                    foreach (CASTParameterDecl oParamDecl in oProcDecl.Parameters.Items)
                    {
                        if (oParamDecl.IsParams)
                        {
                            // A params parameter takes every remaining written argument, each
                            // converted to that parameter's type.
                            while (collArguments.Count > iCurrArgumentNr)
                            {
                                CodeExpression expr = TypeConverter.ConvertArgument(oParamDecl, (CASTExpression)collArguments[iCurrArgumentNr]);
                                createExpr.Parameters.Add(expr);
                                iCurrArgumentNr++;
                            }
                        }
                        else
                        {
                            // An optional argument counts as omitted when the written list is
                            // shorter, or when that slot holds a CASTEmptyExpr.
                            if (oParamDecl.IsOptional
                                && (collArguments.Count <= iCurrArgumentNr || ((CASTExpression)collArguments[iCurrArgumentNr]).GetType() == typeof(CASTEmptyExpr)))
                            {
                                // For the report class, an omitted optional argument is replaced
                                // by the report's own name as a string literal.
                                if (oCreateType.BaseType == m_strReportClassName)
                                {
                                    createExpr.Parameters.Add(new CodePrimitiveExpression(m_oReport.Orig_Name));
                                }
                                else 
                                {
                                    if (oParamDecl.DefaultValue != null)
                                    {
                                        createExpr.Parameters.Add(TypeConverter.ConvertArgument(oParamDecl, oParamDecl.DefaultValue));
                                    }
                                    else
                                    {
                                        // An optional parameter without a default is passed as a
                                        // pair: a leading bool, true here because the argument was
                                        // omitted, then a placeholder. The placeholder is a new
                                        // instance for value types and null otherwise, so an
                                        // omitted reference-type argument becomes true, null.
                                        createExpr.Parameters.Add(new CodePrimitiveExpression(true));
                                        if (oParamDecl.Type.IsValueType())
                                        {
                                            createExpr.Parameters.Add(new CodeObjectCreateExpression(oParamDecl.Type.ClassDecl.FullName));
                                        }
                                        else
                                        {
                                            createExpr.Parameters.Add(new CodePrimitiveExpression(null));
                                        }
                                    }
                                }
                                // The continue skips the shared increment at the end of the loop,
                                // so the index still moves by exactly one.
                                iCurrArgumentNr++;
                                continue;
                            }

                            // For the preview class, this test checks the first declared
                            // parameter, not the current one, for a Clarion string type. When it
                            // matches, every supplied argument is cast to a member reference, and
                            // its TargetObject chain is followed until it is no longer a member
                            // reference. That innermost target is passed first, then the whole
                            // argument converted to the parameter type.
                            if (oCreateType.BaseType == m_strPreviewClassName && ((CASTParameterDecl)(oProcDecl.Parameters.GetFirst())).Type.InternalType == EClarType.CLASTRING)
                            {
                                CASTExpression oExpr = (CASTExpression)collArguments[iCurrArgumentNr];
                                CASTExpression oUSEExpr = ((CASTMemberReferenceExpr)(oExpr)).TargetObject;
                                while (oUSEExpr is CASTMemberReferenceExpr)
                                {
                                    oUSEExpr = ((CASTMemberReferenceExpr)oUSEExpr).TargetObject;
                                }
                                CodeExpression exprINS = TypeConverter.ConvertArgument(oParamDecl, oExpr);
                                CodeExpression exprUSE = CASTExprConverter.Convert(oUSEExpr);
                                createExpr.Parameters.Add(exprUSE);
                                createExpr.Parameters.Add(exprINS);
                            }
                            else
                            {
                                // A supplied argument to an optional parameter without a default
                                // gets the leading false of the pair used when such an argument is
                                // omitted.
                                if (oParamDecl.IsOptional && oParamDecl.DefaultValue == null)
                                {
                                    createExpr.Parameters.Add(new CodePrimitiveExpression(false));
                                }

                                // The direction stays In, which emits the plain expression, unless
                                // the parameter is out or is passed by reference.
                                CodeDirectionExpression argument = new CodeDirectionExpression();
                                argument.Expression = TypeConverter.ConvertArgument(oParamDecl, (CASTExpression)collArguments[iCurrArgumentNr]);
                                if (oParamDecl.IsOut)
                                {
                                    argument.Direction = FieldDirection.Out;
                                }
                                else if (CASTDeclarationConverterBase.IsParamReference(oParamDecl))
                                {
                                    argument.Direction = FieldDirection.Ref;
                                }
                                createExpr.Parameters.Add(argument);
                            }                
                        }
                        iCurrArgumentNr++;
                    }
                }
                // Only the create expression is returned; any missing argument has already been
                // filled in as described above.
                return createExpr;
            }
        }
    }
}
