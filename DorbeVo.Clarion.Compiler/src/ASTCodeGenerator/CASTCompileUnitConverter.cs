using System;
using System.CodeDom;
using System.Reflection;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using ClarionCompiler.AST;


namespace ClarionCompiler.ASTCodeGenerator
{
    public class CASTCompileUnitConverter
    {
        /// <summary>
        /// Name of the public static method that CheckGetGlobal adds to every global class; it is
        /// public so other converters can refer to it.
        /// </summary>
        public const string m_cInitThreadSupport = "__InitThreadSupport";
        /// <summary>
        /// Type whose AddOnStartHandler and AddOnFinishHandler calls are emitted into each global
        /// class's type constructor.
        /// </summary>
        private const string m_ThreadSupport = "Clarion.RTL.CThreadSupport";
        // Keys of CodeTypeDeclaration.UserData shared by the converters.
        public const string TYPECONSTRUCTOR = "TYPECONSTRUCTOR";
        public const string TYPECONSTRUCTORADD = "TYPECONSTRUCTORADD";
        public const string CLAINITREPORTS = "CLAINITREPORTS";
        public const string FLDNAMESINITILIZER = "FLDNAMESINITILIZER";
        public const string BASEMETHODS = "BASEMETHODS";

        /// <summary>
        /// Set after the first converted namespace of a PROGRAM module; nothing here resets it, so
        /// it stays true for the rest of the converter's life.
        /// </summary>
        public bool m_bProgram = false;  //current module is a PROGRAM module

        /// <summary>
        /// Created once per converter and returned by Convert, so every converted namespace
        /// accumulates in this one unit.
        /// </summary>
        private CodeCompileUnit m_unit = new CodeCompileUnit();
        /// <summary>
        /// Maps "namespace.globalClass" to its CodeTypeDeclaration so that every module in the same
        /// namespace reuses one global class.
        /// </summary>
        private Hashtable m_nsGlobalData = new Hashtable();
        /// <summary>
        /// Written by ProcessRoutineDATA and read by ProcessRoutineCODE for the same routine, so it
        /// holds only the latest routine's list.
        /// </summary>
        private ArrayList m_ToDisposeRout;
        /// <summary>
        /// Non-null only while Convert runs; GetReferencedAsm depends on it.
        /// </summary>
        private CASTCompileUnit m_ast;
        /// <summary>
        /// Name of the static method that holds the PROGRAM CODE section; GenEntryPoint emits a
        /// call to a method of this name.
        /// </summary>
        public string m_MainName = "__CLA_Main";
        CodePrimitiveExpression m_VfyMsg = new CodePrimitiveExpression("\r\n\r\nVerify that all the required files are properly installed.");
        CodePrimitiveExpression m_NewLine = new CodePrimitiveExpression("\r\n\r\n");

        /// <summary>
        /// Rebuilt by GenEntryPoint each time a PROGRAM namespace is converted, so only the last
        /// one built remains.
        /// </summary>
        public CodeEntryPointMethod m_Main;

        /// <summary>
        /// Converts modules in their list order, then makes every cached global type constructor
        /// unchecked, clears m_ast and returns the accumulated unit.
        /// </summary>
        public CodeCompileUnit Convert(CASTCompileUnit ast)
        {
            m_ast = ast;
            foreach (CASTModule mod in ast.Modules)
            {
                ConvertModule(mod);
            }

            // Runs after all modules because several modules may have added statements to the same
            // shared type constructor.
            MakeConstrChecked(false);
            m_ast = null;
            return m_unit;
        }

        /// <summary>
        /// Returns the keys of the reflected assembly table; valid only during Convert, while m_ast
        /// is set.
        /// </summary>
        ICollection GetReferencedAsm() { return m_ast.ReflectedAssms.Keys; }

        /// <summary>
        /// Looks up each global class's type constructor under the "TYPECONSTRUCTOR" user data key
        /// that CheckGetGlobal stores, and hands it to MakeChecked with the given flag.
        /// </summary>
        private void MakeConstrChecked(bool bChecked)
        {
            CodeMemberMethod cons;
            foreach (CodeTypeDeclaration global in GetGlobals().Values)
            {
                cons = (CodeMemberMethod)global.UserData["TYPECONSTRUCTOR"];
                CASTMethodConverterBase.MakeChecked(cons, bChecked);
            }
        }

        /// <summary>
        /// Returns the live cache rather than a copy, so callers see and change the same table.
        /// </summary>
        public Hashtable GetGlobals() { return m_nsGlobalData; }

        //-----------------------------------------------------------------------------
        private void ConvertModule(CASTModule mod)
        {
            // Module-level attributes become assembly-level attributes of the unit.
            CASTDeclarationConverterBase.GenCustomAttributes(mod.Attributes, m_unit.AssemblyCustomAttributes);
            bool first = true;
            // Iterates from last to first; with three namespaces the indexes read are 2, 1 and 0,
            // so the last listed namespace is converted first.
            for (int nIndex = mod.Namespaces.Items.Count; nIndex > 0; nIndex--)
            {
                CASTNamespace ns = (CASTNamespace)mod.Namespaces.Items[nIndex - 1];
                //if there are more than one namespace, the first occurrence 
                //should work as program namespace
                if (first)
                {
                    ConvertNamespace(ns, mod.IsProgram, mod);
                    // Both branches convert the namespace the same way; the first one only differs
                    // in that it also sets m_bProgram.
                    if (mod.IsProgram)
                        m_bProgram = true;
                    first = false;
                }
                else
                    ConvertNamespace(ns, mod.IsProgram, mod);
            }
        }
        /// <summary>
        /// gblClass is the qualified global class name; for example "App" and "Global" give a call
        /// to App.Global.__CLA_Main().
        /// </summary>
        private void GenEntryPoint(string gblClass)
        {
            m_Main = new CodeEntryPointMethod();
            // STAThread is added only when the compact option is off.
            if (!CASTCodeGenerator.GetInstance().GetCompOpt().compact)
            {
                m_Main.CustomAttributes.Add(new CodeAttributeDeclaration(new ClaCodeTypeReference("System.STAThreadAttribute")));
            }
            //add try-catch to start: call start define in program module
            CodeTryCatchFinallyStatement tryStatement = new CodeTryCatchFinallyStatement();

            CodeMethodInvokeExpression startMain = new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression(gblClass), m_MainName);
            // With catchAll on, the call is wrapped in try with the FileNotFoundException clause
            // first, since C# rejects a derived-type catch placed after a catch of
            // System.Exception.
            if (CASTCodeGenerator.GetInstance().GetCompOpt().catchAll)
            {
                tryStatement.TryStatements.Add(startMain);
                tryStatement.CatchClauses.Add(GenCatchFileNotFound());
                tryStatement.CatchClauses.Add(GenCatchException());
                m_Main.Statements.Add(tryStatement);
            }
            else
                m_Main.Statements.Add(startMain);
        }

        /// <summary>
        /// The emitted expression refers to the catch variable "exInit", so it is valid only inside
        /// the clauses built by GenCatchFileNotFound and GenCatchException. The shown text is "Exception Type: " +
        /// exInit's type name + blank line + msg. That is always the caught exception's type, even
        /// when msg comes from the inner exception.
        /// </summary>
        private CodeExpression GenMsgBox(CodeExpression msg)
        {
            // Builds the expression ("Exception Type: " + exInit.GetType().ToString() +
            // "\r\n\r\n") + msg.
            msg = new CodeBinaryOperatorExpression(
                        new CodeBinaryOperatorExpression(
                                new CodeBinaryOperatorExpression(
                                        new CodePrimitiveExpression("Exception Type: "),
                                        CodeBinaryOperatorType.Add,
                            new CodeMethodInvokeExpression(
                                new CodeMethodInvokeExpression(
                                        new CodeVariableReferenceExpression("exInit"),
                                        "GetType"),
                                    "ToString")),
                                CodeBinaryOperatorType.Add,
                                        m_NewLine),
                CodeBinaryOperatorType.Add,
                msg);

            // Emits MessageBox.Show(text, "Application Error", OK, Exclamation, Button1); the
            // Windows Forms types are referenced through typeof.
            CodeMethodInvokeExpression inovke =
                            new CodeMethodInvokeExpression(
                                new ClaCodeTypeReferenceExpression(typeof(MessageBox)), "Show",
                                    msg,
                                    new CodePrimitiveExpression("Application Error"),
                                    new CodeFieldReferenceExpression(
                                        new ClaCodeTypeReferenceExpression(typeof(MessageBoxButtons)),
                                            "OK"),
                                    new CodeFieldReferenceExpression(
                                        new ClaCodeTypeReferenceExpression(typeof(MessageBoxIcon)),
                                            "Exclamation"),
                                    new CodeFieldReferenceExpression(
                                        new ClaCodeTypeReferenceExpression(typeof(MessageBoxDefaultButton)),
                                            "Button1")
                    );
            return inovke;
        }
        //catch(System.IO.FileNotFoundException exInit)
        private CodeCatchClause GenCatchFileNotFound()
        {
            // The generated clause shows exInit.Message followed by the install-verification hint.
            CodeCatchClause catchIoFileNotExist = new CodeCatchClause("exInit", new ClaCodeTypeReference(typeof(System.IO.FileNotFoundException)));

            CodeExpression msg = new CodeBinaryOperatorExpression(
                new CodePropertyReferenceExpression(
                        new CodeVariableReferenceExpression("exInit"),
                        "Message"),
                CodeBinaryOperatorType.Add,
                        m_VfyMsg);
            catchIoFileNotExist.Statements.Add(GenMsgBox(msg));
            return catchIoFileNotExist;
        }
        //catch(System.Exception exInit)
        private CodeCatchClause GenCatchException()
        {
            // The generated clause checks exInit.InnerException first. If the inner exception is a
            // FileNotFoundException, the box shows its message plus the install hint. For any
            // other inner exception it shows only the inner message. With no inner exception it
            // shows the fixed sentence followed by exInit.Message and a blank line.
            CodeCatchClause catchSysExec = new CodeCatchClause("exInit", new ClaCodeTypeReference(typeof(System.Exception)));
            CodePropertyReferenceExpression innerExInit =
                    new CodePropertyReferenceExpression(
                            new CodeVariableReferenceExpression("exInit"),
                            "InnerException");
            CodeConditionStatement outer =
                        new CodeConditionStatement(
                                new CodeBinaryOperatorExpression(
                                        innerExInit,
                                        CodeBinaryOperatorType.IdentityInequality,
                                        new CodePrimitiveExpression(null)
                                    ));
            // GenIs emits IsAssignableFrom, so subclasses of FileNotFoundException also take the
            // hint branch; it sits inside the null check, so GetType is never called on null.
            CodeConditionStatement inner = new CodeConditionStatement(GenIs(innerExInit, typeof(System.IO.FileNotFoundException)));
            outer.TrueStatements.Add(inner);

            // AddExp nests to the right: the fixed sentence + (Message + "\r\n\r\n"). For Message
            // "X", the text after the type line is "The application encountered an error and
            // cannot continue.X\r\n\r\n".
            CodeExpression msg = AddExp(new CodePrimitiveExpression("The application encountered an error and cannot continue."), AddExp(new CodePropertyReferenceExpression(
                       new CodeVariableReferenceExpression("exInit"),
                       "Message"), m_NewLine));
            outer.FalseStatements.Add(GenMsgBox(msg));

            CodeExpression msg1 = AddExp(
                   new CodePropertyReferenceExpression(
                           innerExInit,
                           "Message"),
                   m_VfyMsg);
            inner.TrueStatements.Add(GenMsgBox(msg1));

            CodeExpression msg2 = new CodePropertyReferenceExpression(
                           innerExInit,
                           "Message");
            inner.FalseStatements.Add(GenMsgBox(msg2));

            catchSysExec.Statements.Add(outer);
            return catchSysExec;
        }

        /// <summary>
        /// Emits exp1 + exp2 as one binary Add expression; nesting calls decides how the terms are
        /// grouped.
        /// </summary>
        private CodeExpression AddExp(CodeExpression exp1, CodeExpression exp2)
        {
            CodeBinaryOperatorExpression com =
                 new CodeBinaryOperatorExpression(
                        exp1,
                        CodeBinaryOperatorType.Add,
                        exp2
                    );
            return com;
        }
        /// <summary>
        /// Emits typeof(tp).IsAssignableFrom(exp.GetType()), because CodeDOM has no type-test
        /// operator; exp must be non-null at run time.
        /// </summary>
        private CodeExpression GenIs(CodeExpression exp, Type tp)
        {
            CodeMethodInvokeExpression check =
                    new CodeMethodInvokeExpression(
                            new CodeTypeOfExpression(tp),
                            "IsAssignableFrom",
                            new CodeMethodInvokeExpression(
                                    exp,
                                    "GetType"
                                    )
                        );
            return check;
        }

        /// <summary>
        /// Order matters: prototypes and data are applied to the global class before the PROGRAM
        /// CODE and routines that may use them are converted.
        /// </summary>
        private void ConvertNamespace(CASTNamespace ns, bool bProgram, CASTModule mod)
        {
            if (ns.GeneratedName)
                ns.ClearFullNames();
            CodeNamespace spaceDecl = new CodeNamespace(ns.Orig_Name);
            //just first module in each namespace generates global class, static data procedures and methods
            CodeTypeDeclaration globalClass = CheckGetGlobal(spaceDecl, ns);

            // A single global-scope converter is shared by all declarations of this namespace,
            // adding members to spaceDecl and globalClass.
            CASTDeclarationConverter decl_conv = new CASTDeclarationConverter(EDeclType.DT_GLOBAL, spaceDecl, globalClass, null);
            if (ns.MapExists)
            {
                foreach (CASTModuleDecl mapDecl in ns.Map.Values)
                {
                    if (mapDecl.ProcPrototypesExists)
                        foreach (CASTDeclaration procDecl in mapDecl.ProcPrototypes.Items)
                        {
                            // && binds tighter than ||, so a prototype is applied when it resolves
                            // into this compile unit, or when it is a delegate or either kind of
                            // DLL import; every item must be a CASTProcedureDecl, or the cast
                            // throws.
                            if (((CASTProcedureDecl)procDecl).ResolvedElement != null &&
                                ns.CompileUnit == ((CASTProcedureDecl)procDecl).ResolvedElement.CompileUnit ||
                                ((CASTProcedureDecl)procDecl).Delegate || ((CASTProcedureDecl)procDecl).DllImportDotNet ||
                                ((CASTProcedureDecl)procDecl).DllImportLegacy)
                                decl_conv.ApplyDeclaration(procDecl);
                        }
                }
            }

            if (ns.ProceduresExists)
            {
                foreach (CASTProcedureDefinition procDef in ns.Procedures.Values)
                {
                    // Procedure-local map prototypes pass the same filter; only their declarations
                    // are applied here, not procedure bodies.
                    if (procDef.MapExists)
                        foreach (CASTModuleDecl mapDecl in procDef.Map.Values)
                        {
                            if (mapDecl.ProcPrototypesExists)
                                foreach (CASTDeclaration procDecl in mapDecl.ProcPrototypes.Items)

                                {
                                    if (((CASTProcedureDecl)procDecl).ResolvedElement != null &&
                                        ns.CompileUnit == ((CASTProcedureDecl)procDecl).ResolvedElement.CompileUnit
                                        || ((CASTProcedureDecl)procDecl).Delegate ||
                                        ((CASTProcedureDecl)procDecl).DllImportDotNet ||
                                        ((CASTProcedureDecl)procDecl).DllImportLegacy)
                                        decl_conv.ApplyDeclaration(procDecl);

                                }
                        }
                }
            }

            if (ns.DataExists)
            {
                foreach (CASTDeclaration decl in ns.Data.Items)
                {
                    decl_conv.ApplyDeclaration(decl);
                }
            }

            CodeStatementCollection codeStmts = null;

            if (bProgram)
            {
                // Only a PROGRAM namespace marks its global class with the Clarion.Program
                // attribute and gains __CLA_Main, which is internal and static.
                globalClass.CustomAttributes.Add(new CodeAttributeDeclaration(new ClaCodeTypeReference("Clarion.Program")));
                CodeMemberMethod metMain = new CodeMemberMethod();
                metMain.Name = m_MainName;
                metMain.Attributes = MemberAttributes.Assembly | MemberAttributes.Static;
                GenEntryPoint(ns.Orig_Name + "." + globalClass.Name);
                if (CASTCodeGenerator.GetInstance().GetCompOpt().compact)
                {
                    // In compact mode, OnStartCF receives each reflected assembly name as a string
                    // argument. The table is then cleared, so a later PROGRAM namespace would pass
                    // none.
                    CodeMethodInvokeExpression omethodOnStart = new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression(typeof(Clarion.RTL.CThreadSupport)), "OnStartCF");
                    foreach (string str in GetReferencedAsm())
                        omethodOnStart.Parameters.Add(new CodePrimitiveExpression(str));
                    m_ast.ReflectedAssms.Clear();
                    metMain.Statements.Add(new CodeExpressionStatement(omethodOnStart));
                }
                else
                    metMain.Statements.Add(new CodeExpressionStatement(new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression(typeof(Clarion.RTL.CThreadSupport)), "OnStart")));

                // The CODE statements go into this try block, so OnExit in the finally runs even
                // when they throw.
                CodeTryCatchFinallyStatement exec = new CodeTryCatchFinallyStatement();
                metMain.Statements.Add(exec);
                codeStmts = exec.TryStatements;

                exec.FinallyStatements.Add(new CodeExpressionStatement(
                        new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression(typeof(Clarion.RTL.CThreadSupport)), "OnExit")));
                globalClass.Members.Add(metMain);
            }
            if (ns.CodeExists)
            {
                if (ns.Code.Count > 0)
                {
                    // codeStmts is null outside a PROGRAM module, which is why that case only
                    // reports an error.
                    if (bProgram)
                    {
                        for (int nIndex = 0, nCnt = ns.Code.Count; nIndex < nCnt; nIndex++)
                        {
                            CASTStatement st = (CASTStatement)ns.Code[nIndex];
                            // The target collection is passed along so the statement converter can
                            // place extra statements there before the converted one is appended.
                            CodeStatement stmt = ConvertStatement(st, codeStmts);
                            codeStmts.Add(stmt);
                        }

                        // Runs after all CODE statements have been added, with the same target
                        // collection and class.
                        CASTMethodConverterBase.ProcessLambdaClass(ns.LambdaClass, codeStmts, globalClass, false, null);
                    }
                    else
                    {
                        Clarion.CError.Report("Not PROGRAM module can't contain CODE section", ns.Pos);
                    }
                    // The CODE list is emptied in both branches once it has been handled.
                    ns.Code.Clear();
                }
                // Applies to the whole try block, even when CodeExists is true but the list is
                // empty.
                if (bProgram)
                {
                    CASTMethodConverterBase.MakeChecked(codeStmts, false);
                }
            }

            // Goes true if there is at least one routine, and the static __CLA__ReturnFlag field
            // is then added once for this namespace.
            bool bAddReturnField = false;
            if (ns.RoutinesExists)
            {
                foreach (CASTRoutineDefinition rout in ns.Routines.Items)
                {
                    ProcessROUTINE(rout, globalClass);
                    bAddReturnField = true;
                }
                ns.Routines.Clear();
            }
            if (bAddReturnField)
            {
                CodeMemberField returnField = new CodeMemberField(new ClaCodeTypeReference("System.Boolean"), "__CLA__ReturnFlag");
                returnField.Attributes = MemberAttributes.Private | MemberAttributes.Static;
                globalClass.Members.Add(returnField);

            }
            m_unit.Namespaces.Add(spaceDecl);
        }

        /// <summary>
        /// Flow analysis runs first, then DATA, then CODE; that order is needed because
        /// ProcessRoutineDATA sets m_ToDisposeRout, which ProcessRoutineCODE uses.
        /// </summary>
        private void ProcessROUTINE(CASTRoutineDefinition rout, CodeTypeDeclaration cls)
        {
            CodeMemberMethod metRoutine = new CodeMemberMethod();
            metRoutine.Attributes = MemberAttributes.Static | MemberAttributes.Private;
            metRoutine.Name = rout.Orig_Name;
            bool bChanged = false;
            CFlowAnalysis flowAnalysis =
                    new CFlowAnalysis(rout.Data, null, rout.Code, false);
            flowAnalysis.Process(ref bChanged);
            ProcessRoutineDATA(metRoutine, rout, cls);
            ProcessRoutineCODE(metRoutine.Statements, rout);
            CASTDeclarationConverter.ConvertComments(rout.Comments, metRoutine.Comments);
            cls.Members.Add(metRoutine);
        }
        //must declare all variables here separately, otherwise compiler get them as fields with 
        //unique names because of several declarations with the same name in different routines
        private void ProcessRoutineDATA(CodeMemberMethod metRoutine, CASTRoutineDefinition rout, CodeTypeDeclaration cls)
        {
            // A local-scope converter with no namespace writes the routine's variables as locals
            // into the method body, not as class fields.
            CASTDeclarationConverter conRoutine =
                            new CASTDeclarationConverter(EDeclType.DT_LOCAL, null, cls, metRoutine.Statements);
            if (rout.DataExists)
            {
                foreach (CASTDeclaration decl in rout.Data.Items)
                {
                    // The check compares exact types, so only declarations whose runtime type is
                    // exactly one of these two are rejected.
                    if (decl.GetType() == typeof(CASTClassDecl) || decl.GetType() == typeof(CASTStructDecl))
                        Clarion.CError.Report("Class declaration in routines not supported", decl.Pos);
                    else
                        conRoutine.ApplyDeclaration(decl);
                }
            }
            // Replaces the previous routine's list; it must be read before the next routine is
            // processed.
            m_ToDisposeRout = conRoutine.GetToDisposeLocal();
        }
        //separate conversion of declarations and statements because we need to declare 
        //routine variables only once in order to avoid duplicates with the same name
        private void ProcessRoutineCODE(CodeStatementCollection metRoutineBody, CASTRoutineDefinition rout)
        {
            // Later statements go into the collection that AddTryFinallyForDispose returns, not
            // the method's original list, so the body sits inside whatever that call wraps around
            // it.
            metRoutineBody = CASTMethodConverterBase.AddTryFinallyForDispose(metRoutineBody, m_ToDisposeRout, null, false);
            if (rout.CodeExists)
            {
                foreach (CASTStatement stmt in rout.Code)
                {
                    CodeStatement codeStmt = CASTStmtConverter.Convert(stmt, metRoutineBody);
                    metRoutineBody.Add(codeStmt);
                }
            }
        }

        /// <summary>
        /// Thin wrapper over CASTStmtConverter.Convert; the caller still adds the returned
        /// statement to stmts.
        /// </summary>
        private CodeStatement ConvertStatement(CASTStatement stmt, CodeStatementCollection stmts)
        {
            return CASTStmtConverter.Convert(stmt, stmts);
        }

        /// <summary>
        /// Returns the cached class when one exists. Otherwise it builds the class with its type
        /// constructor, its thread start and finish handlers and an empty init method, adds it to
        /// cdNs and caches it.
        /// </summary>
        private CodeTypeDeclaration CheckGetGlobal(CodeNamespace cdNs, CASTNamespace ns)
        {
            string spaceName = cdNs.Name;
            string gblClassName = ns.GlobalClassName;
            // A char concatenates as text, so "App" + '.' + "Global" gives the key "App.Global".
            string fullClassName = spaceName + '.' + gblClassName;
            bool exists = m_nsGlobalData.Contains(fullClassName);
            if (exists)
                return (CodeTypeDeclaration)m_nsGlobalData[fullClassName];

            CodeTypeDeclaration gblClass = new CodeTypeDeclaration(gblClassName);
            gblClass.TypeAttributes = TypeAttributes.Public;
            CodeTypeConstructor constr = new CodeTypeConstructor();
            string sOnStartThread = "__OnStartThread";
            string sOnFinishThread = "__OnFinishThread";

            CodeMemberMethod metOnStartThread = new CodeMemberMethod();
            CodeMemberMethod metOnFinishThread = new CodeMemberMethod();
            metOnStartThread.Name = sOnStartThread;
            metOnFinishThread.Name = sOnFinishThread;
            metOnStartThread.Attributes = MemberAttributes.Static;
            metOnFinishThread.Attributes = MemberAttributes.Static;

            CodeParameterDeclarationExpression arg1 = new CodeParameterDeclarationExpression(new ClaCodeTypeReference("System.Object"), "sender");
            CodeParameterDeclarationExpression arg2 = new CodeParameterDeclarationExpression(new ClaCodeTypeReference("System.EventArgs"), "args");
            metOnStartThread.Parameters.Add(arg1);
            // The same two parameter declaration objects are shared by both handler methods,
            // giving each the (object sender, EventArgs args) signature.
            metOnFinishThread.Parameters.Add(arg1);
            metOnStartThread.Parameters.Add(arg2);
            metOnFinishThread.Parameters.Add(arg2);

            // The unqualified class name resolves within the generated namespace, where the class
            // is declared.
            CodeExpression gblClsName = new CodeTypeReferenceExpression(gblClassName);
            CodeDelegateCreateExpression delStart = new CodeDelegateCreateExpression(new ClaCodeTypeReference("System.EventHandler"), gblClsName, sOnStartThread);
            CodeDelegateCreateExpression delFinish = new CodeDelegateCreateExpression(new ClaCodeTypeReference("System.EventHandler"), gblClsName, sOnFinishThread);
            CodeMethodInvokeExpression startThread = new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression(m_ThreadSupport), "AddOnStartHandler", delStart);
            CodeMethodInvokeExpression endThread = new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression(m_ThreadSupport), "AddOnFinishHandler", delFinish);
            // The type constructor registers both handlers, so they are hooked up the first time
            // the global class is used.
            constr.Statements.Add(new CodeExpressionStatement(startThread));
            constr.Statements.Add(new CodeExpressionStatement(endThread));
            gblClass.Members.Add(constr);
            // These user data keys let MakeConstrChecked, GetOnStartThread and GetOnFinishThread
            // find the members later without searching Members.
            gblClass.UserData.Add("TYPECONSTRUCTOR", constr);
            gblClass.Members.Add(metOnStartThread);
            gblClass.UserData.Add("ONSTARTTHREAD", metOnStartThread);
            gblClass.Members.Add(metOnFinishThread);
            gblClass.UserData.Add("ONFINISHTHREAD", metOnFinishThread);

            // Created with an empty body; other converters can add to it through the public
            // m_cInitThreadSupport name.
            CodeMemberMethod initSupport = new CodeMemberMethod();
            initSupport.Name = m_cInitThreadSupport;
            initSupport.Attributes = MemberAttributes.Static | MemberAttributes.Public;
            gblClass.Members.Add(initSupport);

            cdNs.Types.Add(gblClass);
            CodeAttributeDeclaration attr = new CodeAttributeDeclaration(new ClaCodeTypeReference("Clarion.GlobalClass"));
            gblClass.CustomAttributes.Add(attr);

            // Cached only after the class is fully built, so a later namespace with the same key
            // reuses it as is.
            m_nsGlobalData[fullClassName] = gblClass;
            return gblClass;
        }

        /// <summary>
        /// UserData returns null for a missing key, so this yields null for a class not built by
        /// CheckGetGlobal.
        /// </summary>
        public static CodeMemberMethod GetOnFinishThread(CodeTypeDeclaration gblClass)
        {
            return (CodeMemberMethod)gblClass.UserData["ONFINISHTHREAD"];
        }
        /// <summary>
        /// Same lookup as GetOnFinishThread, using the "ONSTARTTHREAD" key.
        /// </summary>
        public static CodeMemberMethod GetOnStartThread(CodeTypeDeclaration gblClass)
        {
            return (CodeMemberMethod)gblClass.UserData["ONSTARTTHREAD"];
        }
    }
}
