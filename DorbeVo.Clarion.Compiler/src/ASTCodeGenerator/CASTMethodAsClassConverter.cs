/*
 * Compiles a procedure into a wrapper method plus a private nested class that holds the
 * procedure's parameters, locals, return value and a back-reference to the owning object as public
 * fields. Convert builds both: the wrapper creates an instance of the nested class and copies
 * arguments into its fields. It then calls the generated __CLA_Proc_Process method, copies ref
 * arguments back and returns the stored result. Routines become further methods on the nested
 * class. This lets them share the procedure's state through fields instead of locals.
 * IsCompiledAsClass decides up front whether a procedure needs this form.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Reflection;

using Clarion;

using ClarionCompiler.AST;

namespace ClarionCompiler.ASTCodeGenerator
{
    class CASTMethodAsClassConverter : CASTMethodConverterBase
    {
        /// <summary>
        /// Declared for use outside this class; Convert does not read it.
        /// </summary>
        public const string m_BasePrefix = "__Base_";
        /// <summary>
        /// Name of the nested-class field that holds the owning object; it is added only for
        /// non-static procedures.
        /// </summary>
        public const string m_ThisName = "__This";
        /// <summary>
        /// Nested-class field through which the procedure body hands back its result; the wrapper
        /// returns it after Process runs.
        /// </summary>
        public const string m_ReturnVarName = "__CLA__Return_Value";
        public const string m_ReturnFlagName = "__CLA__ReturnFlag";
        public const string m_ProcessMethodName = "__CLA_Proc_Process";
        private CodeTypeDeclaration m_ClassDecl = new CodeTypeDeclaration();
        /// <summary>
        /// Statements that copy ref parameters from the nested-class fields back to the wrapper's
        /// arguments after Process returns; filled by ExtraProcessParameter.
        /// </summary>
        private ArrayList m_alBackAssignments = new ArrayList();
        /// <summary>
        /// Statements that copy each wrapper argument into its nested-class field before Process is
        /// called; filled by ExtraProcessParameter.
        /// </summary>
        private ArrayList m_alForwardAssignments = new ArrayList();
        /// <summary>
        /// Dispose list of the routine currently being converted; set by ProcessRoutineDATA and
        /// read by ProcessRoutineCODE, so the two must run in that order for the same routine.
        /// </summary>
        private ArrayList m_ToDisposeRout;
        private string m_ClassName;
        private CodeTypeReference m_ClassRef;
        private CodeTypeDeclaration m_ParentClass;
        /// <summary>
        /// Name of the local variable in the wrapper method that holds the nested-class instance:
        /// "var_" plus the generated class name.
        /// </summary>
        private string m_ClassVarName;
        /// <summary>
        /// The wrapper method returned by Convert; for ".Construct" it is a CodeConstructor.
        /// </summary>
        private CodeMemberMethod m_metDecl;
        /// <summary>
        /// The nested class's __CLA_Proc_Process method, which receives the converted DATA
        /// initialisation and CODE statements.
        /// </summary>
        private CodeMemberMethod m_metProcess;

        public CASTMethodAsClassConverter(EDeclType eDclTp, CodeTypeDeclaration cdClass, CASTProcedureDecl decl)
            : base(eDclTp, decl)
        {
            m_eParentDeclType = eDclTp;
            m_ParentClass = cdClass;
        }

        public override CASTDeclaration GetDeclaration()
        {
            return m_decl;
        }

        public CodeTypeDeclaration GetClassDeclaration()
        {
            return m_ClassDecl;
        }

        /// <summary>
        /// Builds the nested class and the wrapper method and returns the wrapper. The caller adds
        /// the class obtained from GetClassDeclaration. The order matters: parameters must be
        /// processed before the forward assignments are appended, and ProcessDATA must set
        /// m_ToDispose before the try/finally is built. When m_def is null (a prototype), the
        /// wrapper still creates the instance, copies arguments and calls Process, but no Process
        /// method is generated.
        /// </summary>
        public CodeMemberMethod Convert()
        {
            InitSupportedAttrs(new EASTAttributeType[] { 
                EASTAttributeType.AUTO,
                EASTAttributeType.DIM,
                EASTAttributeType.STATIC,
                EASTAttributeType.VIRTUAL,
                EASTAttributeType.PRIVATE,
                EASTAttributeType.PUBLIC,
                EASTAttributeType.PROTECTED,
                EASTAttributeType.INTERNAL});

            bool bIsCtor = false;

            // A procedure named ".Construct" becomes a real constructor and receives the implicit
            // parent parameter.
            if (m_decl.Orig_Name == ".Construct")
            {
                bIsCtor = true;
                m_metDecl = new CodeConstructor();
                GenImplicitParentParam(m_metDecl);
            }
            else
            {
                m_metDecl = new CodeMemberMethod();
            }

            m_metDecl.Name = CASTElement.GetStripName(m_decl.Orig_Name);

            //Create new class declaration.
            m_ClassName = GenUniqueName();

            // The nested class is private to the parent type, so only the parent's generated code
            // can instantiate it.
            m_ClassDecl.Name = m_ClassName;
            m_ClassDecl.TypeAttributes = TypeAttributes.NestedPrivate;
            m_ClassDecl.IsClass = true;

            m_ClassRef = new CodeTypeReference(m_ClassName);

            // For generic procedures, the class reference carries the procedure's type parameters
            // as type arguments, so the instance is created with the same generic arguments.
            if (m_decl.GenericParamsExists)
            {
                foreach (CASTGenericParam param in m_decl.GenericParams.Items)
                {
                    m_ClassRef.TypeArguments.Add(new CodeTypeReference(param.Name));
                }
            }

            //Constructor
            CodeConstructor ctor = new CodeConstructor();
            ctor.Attributes = MemberAttributes.Final | MemberAttributes.Public;
            m_ClassDecl.Members.Add(ctor);
            // The constructors are registered in UserData under "CLAINIT" and "TYPECONSTRUCTOR" so
            // later declaration conversion can find them and add initialisation code.
            m_ClassDecl.UserData.Add("CLAINIT", ctor);

            CodeTypeConstructor instCtor = new CodeTypeConstructor();
            m_ClassDecl.Members.Add(instCtor);
            m_ClassDecl.UserData.Add("TYPECONSTRUCTOR", instCtor);

            // Public bool field initialised to false, created on every nested class whether or not
            // the procedure returns a value.
            CodeMemberField flagField =  new  CodeMemberField (new ClaCodeTypeReference("System.Boolean"), m_ReturnFlagName);
            flagField.InitExpression = new CodePrimitiveExpression(false);
            flagField.Attributes = MemberAttributes.Public;

            m_ClassDecl.Members.Add(flagField);

            if (m_def != null)
                m_def.LambdaClass = m_ClassDecl;

            m_ClassVarName = "var_" + m_ClassName;
            CodeExpression varClassRef = new CodeVariableReferenceExpression(m_ClassVarName);
            
            // Create the new nested class instance and assign it to the origitan variable name
            CodeVariableDeclarationStatement declStatement = new CodeVariableDeclarationStatement(m_ClassRef, m_ClassVarName);
            // This declaration is the first statement of the wrapper, so every later forward
            // assignment and the __This assignment can refer to the instance.
            declStatement.InitExpression = new CodeObjectCreateExpression(m_ClassRef);
            m_metDecl.Statements.Add(declStatement);


            ProcessAttributes();
            
            ProcessParameters();

            if (bIsCtor)
            {
                // Runs after ProcessParameters so the base call and init code can use the
                // constructor's converted parameters.
                MakeBase((CodeConstructor)m_metDecl);
                GenInit((CodeConstructor)m_metDecl);
            }

            if (m_scInitOptionalStatements != null)
            {
                m_decl.HasOptionalParams = m_bHasOptional;
                foreach (CodeStatement stmt in m_scInitOptionalStatements)
                    m_metDecl.Statements.Add(stmt);
                // When optional parameters exist, the flags field on the nested class receives the
                // wrapper's flags variable, so the body can test which arguments were supplied.
                if (m_bHasOptional)
                {
                    CodeMemberField optFlgs = new CodeMemberField(m_ctFlagsType, m_OptionalFlagsName);
                    optFlgs.Attributes = MemberAttributes.Public;
                    m_ClassDecl.Members.Add(optFlgs);

                    CodeExpression cdFieldRef =
                        new CodeFieldReferenceExpression(new CodeVariableReferenceExpression(m_ClassVarName),
                                                        m_OptionalFlagsName);
                    CodeExpression cdVarRef =
                        new CodeVariableReferenceExpression(m_OptionalFlagsName);

                    CodeAssignStatement assgnOpts = new CodeAssignStatement(cdFieldRef, cdVarRef);
                    m_metDecl.Statements.Add(assgnOpts);
                }
            }

            foreach (CodeStatement stmt in m_alForwardAssignments)
            {
                m_metDecl.Statements.Add(stmt);
            }

            bool hasRetType = false;
            // A non-void return type gives the wrapper that type and adds a matching public field;
            // the wrapper's final return reads that field.
            if (m_decl.ReturnType != null && m_decl.ReturnType.InternalType != EClarType.VOID)
            {
                CASTType retType = m_decl.ReturnType;
                CodeTypeReference typeRef =
                    CASTTypeConverter.ConvertType(retType, retType.Dimensions, retType.IsReference);

                m_metDecl.ReturnType = typeRef;

                CodeMemberField retTypeField = new CodeMemberField(
                    typeRef,
                    m_ReturnVarName);
                retTypeField.Attributes = MemberAttributes.Public;

                m_ClassDecl.Members.Add(retTypeField);

                hasRetType = true;
            }

            if (!IsStatic())
            {
                // The back-reference is typed as the parent class closed over its own type
                // parameters; for a parent Foo<T> it becomes Foo<T>.
                CodeTypeReference parentRef = new CodeTypeReference(m_ParentClass.Name);
                foreach (CodeTypeParameter param in m_ParentClass.TypeParameters)
                {
                    parentRef.TypeArguments.Add(new CodeTypeReference(param.Name));
                }
                CodeMemberField thisField = new CodeMemberField(parentRef, m_ThisName);
                thisField.Attributes = MemberAttributes.Final | MemberAttributes.Public;

                m_ClassDecl.Members.Add(thisField);

                m_metDecl.Statements.Add(new CodeAssignStatement(new CodeFieldReferenceExpression(varClassRef, m_ThisName), new CodeThisReferenceExpression()));
            }

            if (m_def != null) //Not prototype
            {
                bool bIsLambda = false;
                // Flow analysis over the body reports through bIsLambda whether the procedure
                // qualifies. An ERR_MethodNotPure error is reported unless it qualifies or is an
                // enumerator.
                CFlowAnalysis fl = new CFlowAnalysis(new CASTDeclarationCollection(), null, m_def.Code, hasRetType);
                fl.Process(ref bIsLambda);

                if (!bIsLambda && !m_def.IsEnumerator)
                    CError.Report(ErrorCode.ERR_MethodNotPure, m_def.Pos);

                m_def.IsAsClass = true;

                m_metProcess = new CodeMemberMethod();
                ProcessDATA();
                ProcessCODE();


                //Process ROUTINES
                if (m_def.RoutinesExists)
                {
                    foreach (CASTRoutineDefinition rout in m_def.Routines.Items)
                        ProcessROUTINE(rout);
                }

                // After conversion the AST DATA, CODE and ROUTINE lists are cleared, so the
                // definition's contents are consumed and cannot be converted a second time.
                if (m_def.DataExists)
                    m_def.Data.Clear();

                if (m_def.CodeExists)
                    m_def.Code.Clear();

                if (m_def.RoutinesExists)
                    m_def.Routines.Clear();
            }
            // Wraps the wrapper's statements in dispose handling for the locals collected by
            // ProcessDATA, with the nested-class variable passed along; the returned collection
            // receives the Process call, the back assignments and the return.
            CodeStatementCollection methodBody = AddTryFinallyForDispose(m_metDecl.Statements, m_ToDispose, new CodeVariableReferenceExpression(m_ClassVarName), true);

            CodeMethodInvokeExpression scMetProcessCall = new CodeMethodInvokeExpression(
                varClassRef, m_ProcessMethodName);
            methodBody.Add(new CodeExpressionStatement(scMetProcessCall));

            // Back assignments run after Process. For example, with a ref argument b the wrapper
            // executes var_X.b = b before the call and b = var_X.b after it.
            foreach (CodeStatement stmt in m_alBackAssignments)
            {
                methodBody.Add(stmt);
            }

            CodeMethodReturnStatement scRetStmt = new CodeMethodReturnStatement();
            if (hasRetType)
            {
                scRetStmt.Expression = new CodeFieldReferenceExpression(varClassRef, m_ReturnVarName);
            }

            methodBody.Add(scRetStmt);

            m_metDecl.Attributes = m_Attrs;
            // Abstract methods keep Abstract but lose Final and Override; sealed declarations gain
            // Override.
            if (m_decl.IsAbstract)
            {
                m_metDecl.Attributes |= MemberAttributes.Abstract;
                m_metDecl.Attributes &= ~MemberAttributes.Final;
                m_metDecl.Attributes &= ~MemberAttributes.Override;
            }
            if (m_decl.IsSealed)
            {
                m_metDecl.Attributes |= MemberAttributes.Override;
            }

            InterfaceProcessing(m_metDecl);
            FixVirtual(m_metDecl);

            //Disable overflow checks.
            MakeChecked(m_metProcess, false);
            MakeChecked(ctor, false);
            MakeChecked(instCtor, false);

            MakeNameAttribute(m_decl.ExtName, m_metDecl);

            GenCustomAttribs(m_decl.Attributes, m_metDecl);

            bool bIncludeBase = false;

            // Base type parameters are included when the declaration is derived or has an IntProc.
            if (m_decl.Derived || m_decl.IntProc != null)
                bIncludeBase = true;

            AddTypeParams(m_decl.GenericParams, m_metDecl.TypeParameters, bIncludeBase);

            return m_metDecl;
        }
        /// <summary>
        /// Each parameter yields one wrapper parameter, and sometimes an extra one (cdFieldParm)
        /// added just before it. Every parameter is also mirrored by a nested-class field through
        /// ExtraProcessParameter.
        /// </summary>
        private void ProcessParameters()
        {
            foreach (CASTParameterDecl param in m_decl.Parameters.Items)
            {
                CodeParameterDeclarationExpression cdFieldParm;

                CodeParameterDeclarationExpression cdParm = ProcessParameter(param, out cdFieldParm);
                ExtraProcessParameter(param, cdParm);

                if (cdFieldParm != null)
                    m_metDecl.Parameters.Add(cdFieldParm);

                m_metDecl.Parameters.Add(cdParm);
            }
        }

        /// <summary>
        /// Converts DATA declarations as class members of the nested class, with initialisation
        /// emitted into Process's statements. It also collects the locals that need disposal into
        /// m_ToDispose.
        /// </summary>
        private void ProcessDATA()
        {
            CASTDeclarationConverter declConverter = 
                new CASTDeclarationConverter(EDeclType.DT_CLASS, null, m_ClassDecl, m_metProcess.Statements);

            if (m_def.DataExists)
            {
                foreach (CASTDeclaration decl in m_def.Data.Items)
                {
                    // The exact-type test matches only CASTClassDecl and CASTStructDecl; both are
                    // cast to CASTClassDecl and marked with the nested class as their implicit
                    // parent.
                    if (decl.GetType() == typeof(CASTClassDecl) || decl.GetType() == typeof(CASTStructDecl))
                    {
                        CASTClassDecl cDecl = (CASTClassDecl) decl;
                        cDecl.HasImplicitParent = true;
                        cDecl.ImplicitParentType = m_ClassRef;
                    }

                    declConverter.ApplyDeclaration(decl);
                    if (decl is CASTVariableDecl)
                    {
                        CASTVariableDecl vDcl = (CASTVariableDecl)decl;
                        // Referenced variables also get accessor members generated on the nested
                        // class through CASTReferenceWrapperSupport.
                        if (vDcl.Referenced)
                            CASTReferenceWrapperSupport.GenAccessors(vDcl, m_ClassDecl,
                                                                     CASTReferenceWrapperSupport.m_ThisRef,
                                                                     false, null, false);
                    }
                }
            }
            m_ToDispose = declConverter.GetToDisposeLocal();
        }

        /// <summary>
        /// Names Process, converts each CODE statement into it and adds it to the nested class.
        /// Statement conversion may also insert statements into Process's collection.
        /// </summary>
        private void ProcessCODE()
        {
            m_metProcess.Name = m_ProcessMethodName;
            m_metProcess.Attributes = MemberAttributes.Public;

            //Process CODE
            bool bSkipStmt = m_bSkipFirstStmt;
            if (m_def.CodeExists)
            {
                foreach (CASTStatement stmt in m_def.Code)
                {
                    // When m_bSkipFirstStmt is set, only the first CODE statement is dropped; all
                    // later ones are converted.
                    if (bSkipStmt)
                    {
                        bSkipStmt = false;
                        continue;
                    }

                    CodeStatement CodeStmt = CASTStmtConverter.Convert(stmt, m_metProcess.Statements);
                    m_metProcess.Statements.Add(CodeStmt);
                }
            }

            m_ClassDecl.Members.Add(m_metProcess);
        }

        /// <summary>
        /// Turns one ROUTINE into a parameterless method on the nested class named after the
        /// routine. The routine therefore reads and writes the procedure's state through the class
        /// fields. The flow analysis result flag is not used here.
        /// </summary>
        private void ProcessROUTINE(CASTRoutineDefinition rout)
        {
            bool b = false;
            CFlowAnalysis fa = new CFlowAnalysis(rout.Data, null, rout.Code, false);
            fa.Process(ref b);

            CodeMemberMethod metRoutine = new CodeMemberMethod();
            metRoutine.Name = rout.Orig_Name;

            ProcessRoutineDATA(metRoutine, rout);
            ProcessRoutineCODE(metRoutine.Statements, rout);

            //Disable overflow checks.
            MakeChecked(metRoutine, false);

            CASTDeclarationConverter.ConvertComments(rout.Comments, metRoutine.Comments);

            m_ClassDecl.Members.Add(metRoutine);

        }

        /// <summary>
        /// Routine DATA is converted as method-local declarations inside the routine's own
        /// statements.
        /// </summary>
        private void ProcessRoutineDATA(CodeMemberMethod metRoutine, CASTRoutineDefinition rout)
        {
            CASTDeclarationConverter declConverter = 
                new CASTDeclarationConverter(EDeclType.DT_LOCAL, null, m_ClassDecl, metRoutine.Statements);

            if (rout.DataExists)
            {
                foreach (CASTDeclaration decl in rout.Data.Items)
                {
                    // Class or struct declarations inside a routine are reported as errors and
                    // skipped; the remaining declarations are still converted.
                    if (decl.GetType() == typeof(CASTClassDecl) || decl.GetType() == typeof(CASTStructDecl))
                    {
                        CError.Report("Class declaration in routines not supported", decl.Pos);
                        continue;
                    }

                    declConverter.ApplyDeclaration(decl);
                }
            }

            m_ToDisposeRout = declConverter.GetToDisposeLocal();
        }

        private void ProcessRoutineCODE(CodeStatementCollection metRoutineBody, CASTRoutineDefinition rout)
        {
            // The parameter is replaced by the body collection returned by
            // AddTryFinallyForDispose, so converted statements land inside the dispose handling
            // after the declarations already added.
            metRoutineBody = AddTryFinallyForDispose(metRoutineBody, m_ToDisposeRout, null, false);
            //Process CODE
            if (rout.CodeExists)
            {
                foreach (CASTStatement stmt in rout.Code)
                {
                    CodeStatement CodeStmt = CASTStmtConverter.Convert(stmt, metRoutineBody);
                    metRoutineBody.Add(CodeStmt);
                }
            }
        }


        /// <summary>
        /// Adds a public field named and typed like the parameter. It queues a forward copy from
        /// the argument into the field, plus a back copy if the direction includes Ref. Parameters
        /// with In or Out direction therefore get no back assignment.
        /// </summary>
        private void ExtraProcessParameter(CASTParameterDecl param, CodeParameterDeclarationExpression cdParm)
        {
            CodeMemberField cdParamFld = new CodeMemberField(cdParm.Type, param.Orig_Name);
            cdParamFld.Attributes = MemberAttributes.Public;
           
            m_ClassDecl.Members.Add(cdParamFld);

            if (param.Referenced)
                CASTReferenceWrapperSupport.GenAccessors(param, m_ClassDecl,
                                                         CASTReferenceWrapperSupport.m_ThisRef,
                                                         false, null, false);

            CodeExpression cdVarRef = new CodeFieldReferenceExpression(new CodeVariableReferenceExpression(m_ClassVarName), param.Orig_Name);
            CodeExpression cdParamRef = new CodeArgumentReferenceExpression(param.Orig_Name);

            CodeAssignStatement fwAssgn = new CodeAssignStatement(cdVarRef, cdParamRef);
            m_alForwardAssignments.Add(fwAssgn);

            // Tests the Ref bit of FieldDirection.
            if ((cdParm.Direction & FieldDirection.Ref) != 0)
            {
                CodeAssignStatement bkAssgn = new CodeAssignStatement(cdParamRef, cdVarRef);
                m_alBackAssignments.Add(bkAssgn);
            }
        }

        /// <summary>
        /// True only when the declaration resolves to a procedure definition that has at least one
        /// ROUTINE, or whose DATA contains a declaration of exact type CASTClassDecl. Subclasses
        /// such as CASTStructDecl do not count, and unresolved declarations return false.
        /// </summary>
        public static bool IsCompiledAsClass(CASTProcedureDecl decl)
        {
            if (decl.ResolvedElement != null && decl.ResolvedElement is CASTProcedureDefinition)
            {
                CASTProcedureDefinition def = (CASTProcedureDefinition)decl.ResolvedElement;
                if (def.RoutinesExists && def.Routines.Count > 0)
                    return true;
                if (def.DataExists)
                {
                    foreach (CASTDeclaration decl1 in def.Data.Items)
                    {
                        if (decl1.GetType() == typeof(CASTClassDecl))
                            return true;
                    }
                }
            }
            return false;
        }
    }
}
