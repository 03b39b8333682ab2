/*
 * Turns parsed declarations into CodeDOM output for one declaration level: type declarations
 * become namespace types or nested classes, procedures become methods, properties, delegates or
 * events, variables become locals or fields, and keys and blobs become runtime-typed fields. An
 * instance is bound to a level, a namespace, a target class and optionally a method body, and
 * ApplyDeclaration dispatches each declaration by kind. Initialization statements are routed by
 * level to the method body, the class's "CLAINIT" method, the static constructor, a thread start
 * handler or a once-per-thread guard block. The target class's UserData entries (static
 * constructor, init method, field-name list, base-method list) must be in place beforehand, or
 * several paths report internal errors. Disposable locals are collected for the caller through
 * GetToDisposeLocal.
 */
using System;
using System.Reflection;
using System.CodeDom;
using System.Collections;
using Clarion;
using ClarionCompiler.AST;
using ClarionCompilerFile;

namespace ClarionCompiler.ASTCodeGenerator
{
	using System;
	using System.Text;

	/// <summary>
	/// Converts AST declarations into CodeDOM members, types and statements.
	/// </summary>
	internal class CASTDeclarationConverter
	{		
		#region Constants
		/// <summary>
		/// Runtime type names used both as the field type and as the created type in the init
		/// statement for KEY, BLOB and MEMO declarations.
		/// </summary>
		public const string m_strKeyClassName  = "Clarion.CKey";
		public const string m_strBlobClassName = "Clarion.CBlob";
		public const string m_strMemoClassName = "Clarion.CMemo";

		/// <summary>
		/// ClaProc is attached to every method generated at global level; NonProc is attached to
		/// non-constructor methods whose declaration lacks ProcAttr, so one method can carry both.
		/// </summary>
		private const string m_strClaProcAttr   = "Clarion.ClaProc";
		private const string m_strNonProcAttr   = "Clarion.NonProc";
		/// <summary>
		/// Name of the private method created once per class to build all REPORT and WINDOW
		/// structures declared at that level.
		/// </summary>
		private const string m_strClaInitReports = "__CLA_InitReports";

		/// <summary>
		/// Attribute marking class types that also get a generated instance variable in
		/// ConvertType.
		/// </summary>
		private const string m_strNoTypeOnlyAttr   = "Clarion.NotTypeOnly";

		/// <summary>
		/// Name and attributes for the renamed user Dispose body when the base Dispose has to be
		/// called after it.
		/// </summary>
		private const string m_ClaDispose = "__CLA___Dispose";
		private const MemberAttributes m_ClaDispAttr = MemberAttributes.Private|MemberAttributes.Final; 
		#endregion

		#region Privates
		/// <summary>
		/// Set by CheckMakeLocalThreadInit once the first-call guard exists, so every later
		/// threaded variable shares the same guard.
		/// </summary>
		private bool m_bHasLocalThread;
		/// <summary>
		/// True branch of the first-call guard; threaded variable initialization is appended here.
		/// </summary>
		private CodeStatementCollection m_cdLocalThreadInitStmts;

		#endregion

		#region Variables

		private EDeclType                           m_dcType;
		private CodeNamespace                      m_cdNS;
		private CodeTypeDeclaration                 m_cdClass;
		private CodeStatementCollection             m_cdMethodBody;
		/// <summary>
		/// Set when a procedure is compiled as a nested class; public so the creator of this
		/// converter can read it after conversion.
		/// </summary>
		public bool                                 m_bHasMethodAsClass; 
		/// <summary>
		/// Type reference used to emit static PostForDispose and PostForDisposeMain calls.
		/// </summary>
		private ClaCodeTypeReferenceExpression      m_ThreadSupp = new ClaCodeTypeReferenceExpression(typeof(Clarion.RTL.CThreadSupport));

		/// <summary>
		/// Converters of disposable variables whose disposal is left to the caller.
		/// </summary>
		private ArrayList m_ToDisposeLocal = new ArrayList();
		/// <summary>
		/// These two statement objects are shared: the same instance is added to every generated
		/// Dispose that needs it.
		/// </summary>
		private CodeExpressionStatement m_CallBaseDispose = new CodeExpressionStatement(
			new CodeMethodInvokeExpression(new CodeBaseReferenceExpression(), "Dispose"));
		
		private CodeExpressionStatement m_CallClaDispose = new CodeExpressionStatement(
			new CodeMethodInvokeExpression(null, m_ClaDispose));

		/// <summary>
		/// Appended to guard field names so guards created by different converters on one thread
		/// get distinct names, e.g. __NotFirstCall0 then __NotFirstCall1; as a thread-static each
		/// thread counts from its own zero.
		/// </summary>
		[ThreadStatic]
			private static int m_nFirstCou = 0;	
		#endregion
		  
		#region Constructor
		/// <summary>
		/// cdMethodBody may be null for class-level conversion; the code checks it before choosing
		/// where statements go.
		/// </summary>
		public CASTDeclarationConverter(EDeclType dcType, CodeNamespace cdNS, CodeTypeDeclaration cdClass, CodeStatementCollection cdMethodBody)
		{
			m_dcType        = dcType;
			m_cdNS          = cdNS;
			m_cdClass       = cdClass;
			m_cdMethodBody  = cdMethodBody;
		}
		#endregion

		#region Public Members

		/// <summary>
		/// Exposes the live list, not a copy; entries are added both here and by the caller's
		/// reads.
		/// </summary>
		public ArrayList GetToDisposeLocal() { return m_ToDisposeLocal; } 
		/// <summary>
		/// Dispatches one declaration by its kind. Duplicates are ignored, and a procedure
		/// declaration with no resolved definition that is partial and not abstract produces
		/// nothing.
		/// </summary>
		public void ApplyDeclaration(CASTDeclaration decl)
		{	
			if (decl.Duplicate)
				return;
			if (decl is CASTProcedureDecl && decl.ResolvedElement == null &&
				decl.IsPartial() && !decl.IsAbstract)
			{
				return;
			}
			// REPORT and WINDOW structures alike become fields of the runtime's control types.
			if (decl is CASTControlContainerDecl)
			{
				// At global and class level all containers share one private init method, created
				// on the first container; its call goes into the static constructor for globals
				// (hence static) or into CLAINIT for classes.
				if (m_dcType == EDeclType.DT_GLOBAL || m_dcType == EDeclType.DT_CLASS)
				{
					// The UserData entry doubles as the created marker, so later containers append
					// to the existing method instead of making another.
					if (m_cdClass.UserData[CASTCompileUnitConverter.CLAINITREPORTS] == null)
					{
						CodeMemberMethod meth = new CodeMemberMethod();
						meth.Name = m_strClaInitReports;
						meth.Attributes = MemberAttributes.Private;
						if (m_dcType == EDeclType.DT_GLOBAL)
							meth.Attributes |= MemberAttributes.Static;

						m_cdClass.Members.Add(meth);
						m_cdClass.UserData[CASTCompileUnitConverter.CLAINITREPORTS]= meth;
						CodeMethodInvokeExpression methInvoke = new CodeMethodInvokeExpression(null, m_strClaInitReports);
						if ( m_dcType == EDeclType.DT_GLOBAL )
							((CodeMemberMethod)m_cdClass.UserData[CASTCompileUnitConverter.TYPECONSTRUCTOR]).Statements.Add(methInvoke);
						else
							((CodeMemberMethod)m_cdClass.UserData["CLAINIT"]).Statements.Add(methInvoke);
					}
					CASTConvertControls.ConvertReport((CASTControlContainerDecl)decl, m_cdClass, ((CodeMemberMethod)m_cdClass.UserData[CASTCompileUnitConverter.CLAINITREPORTS]).Statements);
				}
				else if (m_dcType == EDeclType.DT_LOCAL)
				{
					// Local containers are built directly into the method body.
					CASTConvertControls.ConvertReport((CASTControlContainerDecl)decl, m_cdMethodBody);
				}
				return;
			}
			else if ((decl != null && decl.IsClassDecl )|| decl is  CASTEnumDecl)
			{
				// Classes with a Module and partial slave classes are skipped here, so no type is
				// emitted for them.
				if (decl.IsClassDecl && ((CASTClassDecl)decl).Module != null)
					return;
				if (decl.IsClassDecl && ((CASTClassDecl)decl).IsPartialSlave())
					return;
				// ConvertType may recursively apply an instance variable declaration, so for class
				// level that field is added to the class before the nested type itself.
				CodeTypeDeclaration def = ConvertType(decl);
				ConvertComments(decl.Comments, def.Comments);
				if (m_dcType == EDeclType.DT_GLOBAL ||
					m_dcType == EDeclType.DT_CLASS ||
					m_dcType == EDeclType.DT_LOCAL)
				{
					// Global types go into the namespace; class and local types are nested in the
					// current class.
					if (m_dcType == EDeclType.DT_GLOBAL)
					{
						m_cdNS.Types.Add(def);
						return;
					}
					m_cdClass.Members.Add(def);
				}
				else
				{
					CError.Report("CLASS/FILE/GROUP not supported on the level", decl.Pos);
					return;
				}
			}
			else if (decl is CASTProcedureDecl)
			{
				if (decl.ParentObject is CASTModuleDecl)
				{
					// Procedures of a module with an external source file are emitted only when
					// they are DLL imports, or when that file is the module being generated (the
					// MEMBER module's copy of the program's MAP entry).
					if (((CASTModuleDecl)decl.ParentObject).ExternalSourceFile != null &&
						((CASTProcedureDecl)decl).GetDeclModule() != null)
					{
						CASTProcedureDecl procDecl = (CASTProcedureDecl)decl;

						if (procDecl.DllImportDotNet == false && procDecl.DllImportLegacy == false)
							return; 
					}
				}
				// A delegate procedure becomes a delegate type in the namespace at global level,
				// and otherwise the member from ConvertFix added to the class.
				if (((CASTProcedureDecl)decl).Delegate)
				{
					CASTDelegateConverter converter = new CASTDelegateConverter(m_dcType, (CASTProcedureDecl)decl);

					if (m_dcType == EDeclType.DT_GLOBAL)
					{
						CodeTypeDelegate methDelegate = converter.Convert();
						ConvertComments(decl.Comments, methDelegate.Comments);
						m_cdNS.Types.Add(methDelegate);
						return;
					}
					else
					{
						CodeTypeMember fldDeleg = converter.ConvertFix();
						ConvertComments(decl.Comments, fldDeleg.Comments);
						m_cdClass.Members.Add(fldDeleg);
					}
				}
				else
				{
					CodeTypeMember meth;

					// Properties take their own converter and get neither the ClaProc nor the
					// NonProc attribute.
					if (decl is CASTPropertyDecl)
						meth = ConvertProperty(decl);
					else {
						meth = ConvertMethod(decl);
						if (m_dcType == EDeclType.DT_GLOBAL) {
							CodeAttributeDeclaration claproc = new CodeAttributeDeclaration(new ClaCodeTypeReference(m_strClaProcAttr));
							meth.CustomAttributes.Add(claproc);
						}
						if (!(meth is CodeConstructor) && !(meth is CodeTypeConstructor) && !((CASTProcedureDecl) decl).ProcAttr) {
							CodeAttributeDeclaration claproc = new CodeAttributeDeclaration(new ClaCodeTypeReference(m_strNonProcAttr));
							meth.CustomAttributes.Add(claproc);
						}
					}

					// XML comments of the declaration win; the definition's XML comments are used
					// only when the declaration had none, since ConvertComments returns false in
					// that case.
					bool resComment = ConvertComments(decl.Comments, meth.Comments);
					if (!resComment) {
						CASTElement procDef = decl.ResolvedElement;
						if ((procDef != null) && (procDef is CASTProcedureDefinition)) {
							ConvertComments(procDef.Comments, meth.Comments);
						}
					}

					// Methods are placed at global, class or interface level; at any other level
					// GenEnd is reported and the method is dropped.
					if (m_dcType == EDeclType.DT_GLOBAL ||
						m_dcType == EDeclType.DT_CLASS  ||
						m_dcType == EDeclType.DT_INTERFACE)
					{
						CASTProcedureDecl procDecl = (decl as CASTProcedureDecl);
						// A static constructor is not added as a member but stored under
						// TYPECONSTRUCTORADD for later merging into the class's type constructor.
						if (procDecl.IsCTOR() && procDecl.IsStatic)
						{
							CodeConstructor ctor = (meth as CodeConstructor);
							if (ctor != null)
							{
								m_cdClass.UserData[CASTCompileUnitConverter.TYPECONSTRUCTORADD] = ctor;
							}
						}
						else
						{
							m_cdClass.Members.Add(meth);
						}
					}
					else
						CError.Report(ErrorCode.GenEnd);
				}
			}
			else if (decl is CASTBlobDecl)
			{
				ConvertBlob(decl);
			}
			else if (decl is CASTKeyDecl)
			{
				ConvertKey(decl);
			}
			else if (decl is CASTEventDecl) 
			{
				// Events are added to the class at any level without the level checks used for
				// methods.
				CASTEventConverter converter = new CASTEventConverter(m_dcType, (CASTEventDecl)decl);
				CodeTypeMember meth = converter.Convert();
				ConvertComments(decl.Comments, meth.Comments);
				m_cdClass.Members.Add(meth);
				return;
			}
			else if (decl is CASTVariableDecl)
			{
				CASTVariableDecl srcVariable = (CASTVariableDecl)decl;
				// Variables with a Module produce no output here.
				if (srcVariable.Module != null)
					return;

				CASTVariableConverter converter = new CASTVariableConverter(m_dcType, srcVariable);
				// Only non-static locals become statements; static locals and variables at every
				// other level take the field path below.
				if (m_dcType == EDeclType.DT_LOCAL && !converter.IsStaticVariable())
				{
					CodeVariableDeclarationStatement locvar = converter.ConvertToVariable();

					CodeStatementCollection initStmts = converter.GetInitStatements();

					// A captured variable with no init statements and no initializer is not
					// declared in the body; the assignment at the end uses the same test, so it
					// never refers to an undeclared local.
					if (!srcVariable.IsCaptured || initStmts.Count != 0 || locvar.InitExpression != null) // if not captured or init stmts
						m_cdMethodBody.Add(locvar);
					foreach (CodeStatement initStmt in initStmts)
						m_cdMethodBody.Add(initStmt);

					// The caller disposes these locals, since they live only in the generated
					// method.
					if (converter.IsDisposable())
						GetToDisposeLocal().Add(converter);
					
					// For procedures not compiled as a class, a captured local is mirrored by a
					// public field of the same name and type in the procedure's lambda class.
					if (srcVariable.IsCaptured && 
						srcVariable.ParentObject is CASTProcedureDefinition)
					{
						CASTProcedureDefinition procDef = (CASTProcedureDefinition)srcVariable.ParentObject;
						
						if (procDef.ResolvedElement is CASTProcedureDecl &&
							!CASTMethodAsClassConverter.IsCompiledAsClass((CASTProcedureDecl)procDef.ResolvedElement))
						{
							CodeTypeDeclaration lambdaClass = procDef.GetLambdaClass();
							CodeMemberField field = new CodeMemberField(locvar.Type, locvar.Name);
							field.Attributes = MemberAttributes.Public;
							lambdaClass.Members.Add(field);
							CodeAssignStatement asgn = new CodeAssignStatement(
								new CodeFieldReferenceExpression(new CodeVariableReferenceExpression(CASTLambdaDelegateConverter.m_LambdaClassVar), locvar.Name),
								new CodeVariableReferenceExpression(locvar.Name));
							// The initialized value is copied into the lambda class field;
							// uninitialized captured variables get no copy.
							if (initStmts.Count != 0 || locvar.InitExpression != null)
								m_cdMethodBody.Add(asgn);
						}
					}
				}
				else
				{
					CodeMemberField field = converter.ConvertToField();

					// Records the class that owns the static field on the source variable.
					if (m_dcType != EDeclType.DT_LOCAL && converter.IsStatic())
						srcVariable.m_strStaticVarClassName = m_cdClass.Name;

					if (converter.IsGenerateAccessors())
						CASTReferenceWrapperSupport.GenAccessors(srcVariable, m_cdClass, null, false, null, true);

					// Threaded fields at local level, or at class level while a method body
					// exists, are initialized inside the once-per-thread guard, and disposables
					// are posted for per-thread disposal.
					if ((m_dcType == EDeclType.DT_LOCAL || (m_dcType == EDeclType.DT_CLASS && m_cdMethodBody != null)) && converter.IsThread())
					{
						CheckMakeLocalThreadInit();

						CodeStatementCollection initStmts = converter.GetInitStatements();
						foreach(CodeStatement stmt in initStmts)
							m_cdLocalThreadInitStmts.Add(stmt);
						if (converter.IsDisposable())
							m_cdLocalThreadInitStmts.Add(GenPostDispose(converter, true));
					}
					else if (m_dcType == EDeclType.DT_GLOBAL || converter.IsStaticField())
					{
						CodeStatementCollection initStmts = converter.GetInitStatements();
						CodeTypeConstructor staticCtor = (CodeTypeConstructor)m_cdClass.UserData[CASTCompileUnitConverter.TYPECONSTRUCTOR];
						CodeMemberMethod startThreadMeth = null; 
						// A threaded global gets its init statements a second time in the thread
						// start handler, so each new thread sets up its own copy.
						if (m_dcType == EDeclType.DT_GLOBAL && converter.IsThread())
						{
							startThreadMeth = CASTCompileUnitConverter.GetOnStartThread(m_cdClass);
							if (startThreadMeth == null) // if not main class
								CError.Report("Internal: No OnStartThread handler found");
						}
						if (staticCtor != null)
						{
							foreach(CodeStatement stmt in initStmts)
							{
								staticCtor.Statements.Add(stmt);
								if (startThreadMeth != null)
									startThreadMeth.Statements.Add(stmt);
							}
							// The main copy is posted with PostForDisposeMain from the static
							// constructor; the thread copy is posted with PostForDispose from the
							// start handler.
							if (converter.IsDisposable())
							{
								staticCtor.Statements.Add(GenPostDispose(converter, false));
								if (startThreadMeth != null)
									startThreadMeth.Statements.Add(GenPostDispose(converter, true));

							}
						}
						else 
							CError.Report("Internal: No type Constructor found");
					}
					else
					{
						// Remaining fields (instance fields at class level) are initialized in
						// CLAINIT.
						CodeStatementCollection initStmts = converter.GetInitStatements();
						CodeMemberMethod claInit = (CodeMemberMethod)m_cdClass.UserData["CLAINIT"];
						if (claInit != null)
						{
							foreach(CodeStatement stmt in initStmts)
								claInit.Statements.Add(stmt);
							if (converter.IsDisposable())
							{
								// Disposables without a method body, or static ones, are posted
								// for main disposal; otherwise the caller disposes them.
								if (m_cdMethodBody == null || converter.IsStatic())
									claInit.Statements.Add(GenPostDispose(converter, false));
								else
									GetToDisposeLocal().Add(converter);
							}
						}
						else 
							CError.Report("Internal: No __ClaInit method found");
					}
					// Class-level field names are appended in declaration order, so a field's
					// index is its position in that list.
					if (m_dcType == EDeclType.DT_CLASS)
					{
						// Save field's name to initilize FldNames array 
						CodeExpressionCollection fldNamesInit = 
							(CodeExpressionCollection)m_cdClass.UserData[CASTCompileUnitConverter.FLDNAMESINITILIZER];
						if (fldNamesInit != null)
						{
							fldNamesInit.Add(new CodePrimitiveExpression(field.Name));

							// Save external name to initilize
							if (srcVariable.ExtName != null)
							{
								CodeTypeConstructor staticCtor = (CodeTypeConstructor)m_cdClass.UserData[CASTCompileUnitConverter.TYPECONSTRUCTOR];

								if (staticCtor != null)
								{
								
									string strFldExtNamesMemberName = "__CLA____FldExtNames";

									// Declear reference variable
									CodeFieldReferenceExpression leftField1 = new CodeFieldReferenceExpression(null, strFldExtNamesMemberName);
									// Index of the field just added: for the third field Count is
									// 3, giving Add(2, extName) on __CLA____FldExtNames in the
									// static constructor.
									CodePrimitiveExpression primRight1 = new CodePrimitiveExpression(fldNamesInit.Count - 1);
									CodePrimitiveExpression primRight2 = new CodePrimitiveExpression(srcVariable.ExtName);

									CodeMethodInvokeExpression methodExpr = new CodeMethodInvokeExpression(leftField1, "Add",
										primRight1, primRight2);
									staticCtor.Statements.Add(new CodeExpressionStatement(methodExpr));
								}
								else 
									CError.Report("Internal: No TYPECONSTRUCTOR", srcVariable.Pos);
							}
						}
					}
					ConvertComments(decl.Comments, field.Comments);
					// With the compact option, a threaded field is replaced by a per-thread
					// wrapper plus a same-named property instead of being added directly.
					if ( CASTCodeGenerator.GetInstance().GetCompOpt().compact && converter.IsThread())
					{
						MakeCompactThreadSupport(field);
					}
					else
						m_cdClass.Members.Add(field);
				}
			}
		}

		/// <summary>
		/// Renames the field to Name_Thread with type global::Clarion.ThreadMem&lt;T&gt;,
		/// initialized to a new instance, and adds a property with the original name, type T and
		/// the field's attributes whose get and set go through Value. For example an int field
		/// Count becomes Count_Thread of ThreadMem&lt;int&gt; plus an int property Count, so code
		/// referring to Count binds to the property.
		/// </summary>
		private void MakeCompactThreadSupport(CodeMemberField fld)
		{
			string strFldName = fld.Name;
			CodeTypeReference fldType = fld.Type;
			fld.Name = strFldName + "_Thread";
			CodeTypeReference threadType = new CodeTypeReference("Clarion.ThreadMem", new CodeTypeReference[] { fldType });
			threadType.Options |= CodeTypeReferenceOptions.GlobalReference;
			fld.Type = threadType;
			fld.InitExpression = new CodeObjectCreateExpression(threadType);

			m_cdClass.Members.Add(fld);

			CodeMemberProperty prop = new CodeMemberProperty();
			prop.Name = strFldName;
			prop.Attributes = fld.Attributes;
			prop.Type = fldType;
	
			CodePropertyReferenceExpression rightField = new CodePropertyReferenceExpression(
				new CodeFieldReferenceExpression(/* this */ null, fld.Name), "Value"); 
			
			prop.GetStatements.Add(new CodeMethodReturnStatement(rightField));
			prop.SetStatements.Add(new CodeAssignStatement(rightField, new CodePropertySetValueReferenceExpression()));
	
			this.m_cdClass.Members.Add(prop);
		}

		/// <summary>
		/// Used by AddFileInit to place file setup statements.
		/// </summary>
		private void AddInitStmt(CodeStatement stmt)
		{
			// Statements go to the method body for locals, to the init method for class members
			// (the locals of a procedure made a class too) and to the static constructor for
			// globals; at any other level, or when no static constructor exists, they are dropped.
			if (m_dcType == EDeclType.DT_LOCAL && m_cdMethodBody != null)
			{
				m_cdMethodBody.Add(stmt);
				return;
			}
			if (m_dcType == EDeclType.DT_CLASS && m_cdClass.UserData["CLAINIT"] != null)
			{
				((CodeMemberMethod)m_cdClass.UserData["CLAINIT"]).Statements.Add(stmt);
				return;
			}
			if (m_dcType == EDeclType.DT_GLOBAL)
			{
				CodeTypeConstructor staticCtor = (CodeTypeConstructor)m_cdClass.UserData[CASTCompileUnitConverter.TYPECONSTRUCTOR];
				if (staticCtor != null)
				{
					staticCtor.Statements.Add(stmt);
				}
			}
		}

		/// <summary>
		/// Assigns owner, name and driver string to static fields of the file's generated type,
		/// referenced by type name, and only for parts the declaration supplies.
		/// </summary>
		private void AddFileInit(CASTFileDecl file)
		{
			CodeTypeReferenceExpression fileReference = new CodeTypeReferenceExpression(file.CodeGenName);
			
			if (file.Owner != null)
			{
                CodeExpression convertExpr = TypeConverter.ConvertExpr(new CASTType(EClarType.CLASTRING), file.Owner);
                // When the source is a primitive expression, the converted value is replaced by a
                // null literal; the same rule applies to the name and the driver string.
                if (file.Owner is CASTPrimitiveExpr)
                    convertExpr = new CodePrimitiveExpression(null);
                AddInitStmt(new CodeAssignStatement(
                    new CodeFieldReferenceExpression(fileReference, "__CLA_Owner"),
                    convertExpr));
			}
			if (file.FileName != null)
			{
                CodeExpression convertExpr = TypeConverter.ConvertExpr(new CASTType(EClarType.CLASTRING), file.FileName);
                if (file.FileName is CASTPrimitiveExpr)
                    convertExpr = new CodePrimitiveExpression(null);
                AddInitStmt(new CodeAssignStatement(
                    new CodeFieldReferenceExpression(fileReference, "__CLA_Name"),
                    convertExpr));
			}
			if (file.DriverString != null)
			{
                CodeExpression convertExpr = TypeConverter.ConvertExpr(new CASTType(EClarType.CLASTRING), file.DriverString);
                if (file.DriverString is CASTPrimitiveExpr)
                    convertExpr = new CodePrimitiveExpression(null);
				AddInitStmt(new CodeAssignStatement(
					new CodeFieldReferenceExpression(fileReference, "__CLA_DriverString"),
                    convertExpr));
			}
		}

		/// <summary>
		/// Builds CThreadSupport.PostForDispose(field) for threaded copies or
		/// PostForDisposeMain(field) otherwise, with the field referenced by its unqualified name.
		/// </summary>
		CodeStatement GenPostDispose(CASTVariableConverter vc, bool bThreaded)
		{
			string strMeth = "";
			if (bThreaded)
				strMeth = "PostForDispose";
			else
				strMeth = "PostForDisposeMain";

			CodeMethodInvokeExpression methInvoke = new CodeMethodInvokeExpression(m_ThreadSupp,
				strMeth, new CodeFieldReferenceExpression(/* @this */ null, vc.GetVarName())); 
			return new CodeExpressionStatement(methInvoke);
		}

		/// <summary>
		/// Creates, once per converter, a static per-thread bool and appends "if (flag == false) {
		/// flag = true; ... }" to the method body, so statements later added to the true branch run
		/// once on each thread's first call. Requires a method body.
		/// </summary>
		private void CheckMakeLocalThreadInit()
		{
			if (m_bHasLocalThread)
				return;

			// The counter is incremented after use, so the first guard on a thread is
			// __NotFirstCall0.
			string strBoolName = "__NotFirstCall" + (m_nFirstCou++).ToString();

			// Compact mode stores the flag in a ThreadMem<bool> field named with _TMem and exposes
			// it through a static bool property with the flag's name, so the guard expression
			// below works in both modes.
			if (CASTCodeGenerator.GetInstance().GetCompOpt().compact )
			{
				CodeMemberField fldThread = new CodeMemberField(typeof(Clarion.ThreadMem<bool>), strBoolName + "_TMem");
				fldThread.Type.Options |= CodeTypeReferenceOptions.GlobalReference;
				fldThread.Attributes = MemberAttributes.Static;
				fldThread.InitExpression = new CodeObjectCreateExpression(fldThread.Type);
				m_cdClass.Members.Add(fldThread);

				CodeMemberProperty prop = new CodeMemberProperty();
				prop.Name = strBoolName;
				prop.Type = new CodeTypeReference(typeof(bool));
				prop.Attributes = MemberAttributes.Static;

				CodeFieldReferenceExpression leftField = new CodeFieldReferenceExpression(
					null, strBoolName + "_TMem");
				prop.SetStatements.Add(new CodeAssignStatement(new CodeFieldReferenceExpression(leftField, "Value"), new CodePropertySetValueReferenceExpression())); 
				prop.GetStatements.Add(new CodeMethodReturnStatement(new CodeFieldReferenceExpression(leftField, "Value")));
				m_cdClass.Members.Add(prop);
			}
			else
			{
				// Without compact mode the flag is a static bool marked ThreadStatic, so each
				// thread starts with false.
				CodeMemberField fldBool = new CodeMemberField(typeof(bool), strBoolName);
				fldBool.Attributes = MemberAttributes.Static;
				fldBool.CustomAttributes.Add(new CodeAttributeDeclaration(new ClaCodeTypeReference("System.ThreadStaticAttribute")));
				m_cdClass.Members.Add(fldBool);
			}

			CodeFieldReferenceExpression leftField1 = new CodeFieldReferenceExpression(
				null, strBoolName);
			// The flag is set first in the true branch, before any init statement added later, so
			// the block runs once per thread.
			CodeConditionStatement ifTrue = new CodeConditionStatement(
				new CodeBinaryOperatorExpression(leftField1,
				CodeBinaryOperatorType.IdentityEquality,
				new CodePrimitiveExpression(false)));
			m_cdMethodBody.Add(ifTrue);
			m_cdLocalThreadInitStmts = ifTrue.TrueStatements;
			CodeStatement stmt = new CodeAssignStatement(leftField1, new CodePrimitiveExpression(true));
			m_cdLocalThreadInitStmts.Add(stmt);
			m_bHasLocalThread = true;
		}

		#endregion
	
		#region Private Members
			/// <summary>
			/// Converts class, interface and enum declarations into type declarations; anything
			/// else reports an internal error and returns null.
			/// </summary>
			private CodeTypeDeclaration ConvertType(CASTDeclaration decl)
			{
				if (decl != null && decl.IsClassDecl) // we could have null for internal usage
				{
					if (!((CASTClassDecl)decl).IsInterface)
					{
						CASTClassConverter converter = new CASTClassConverter(m_dcType, (CASTClassDecl)decl);
						CodeTypeDeclaration classDecl = converter.Convert();

						if (decl is CASTFileDecl)
							AddFileInit (((CASTFileDecl)decl));

						// Non-TypeOnly classes that are not queue records are marked NotTypeOnly
						// and get a synthesized instance variable of the class type, carrying over
						// dimensions, access, file offset, threading, static state, owner and the
						// .NET-style attributes flagged ApplyToInst.
						if (!((CASTClassDecl)decl).TypeOnly && !converter.IsQueRecord())
						{
							CASTClassDecl classDecl1 = (CASTClassDecl)decl;
							CodeAttributeDeclaration ntypeOlnlyAttr = 
								new CodeAttributeDeclaration(new ClaCodeTypeReference(m_strNoTypeOnlyAttr));
							classDecl.CustomAttributes.Add(ntypeOlnlyAttr);

							CASTType classVarType = new CASTType(EClarType.CLASS);
							classVarType.Dimensions = classDecl1.Dimensions;
							classVarType.DimensionsValues = classDecl1.DimensionsValues;
							CASTVariableDecl classVarDecl = new CASTVariableDecl(classVarType);
							classVarDecl.AccessModifier = classDecl1.AccessModifier;

							classVarDecl.OriginalName = classDecl1.GetClassVarName();
							classVarDecl.Pos = classDecl1.Pos;
							classVarDecl.ResolvedParent = classDecl1.ParentObject;
							classVarDecl.SetFileOffset(((IASTFileField)classDecl1).GetOffset());
							classVarDecl.Threaded = classDecl1.Threaded;
							classVarDecl.IsStatic = classDecl1.IsStatic;
							classVarDecl.OwnerClass = classDecl1.OwnerClass;

							classVarType.Name = decl.CodeGenName;
							classVarType.ResolvedElement = decl;

							// Copy attributes to pass it to variable converter
							foreach (CASTAttribute attr in classDecl1.Attributes)
							{
								if (attr.DotNetStyle && attr.ApplyToInst)
								{
									if (!classVarDecl.AttributesExists)
										classVarDecl.Attributes = new CASTAttributeCollection();
									classVarDecl.Attributes.Add(attr);
								}
							}
							// Fed back through ApplyDeclaration so the instance takes the normal
							// variable path, including thread and dispose handling.
							ApplyDeclaration(classVarDecl);
						}
						return classDecl;
					}
					CASTInterfaceConverter cconverter = new CASTInterfaceConverter(m_dcType, (CASTClassDecl)decl);
					return cconverter.Convert();  
				}
					CASTEnumConverter converter1;
				if (decl is CASTEnumDecl)
				{
					converter1 = new CASTEnumConverter(m_dcType, (CASTEnumDecl)decl);
					return converter1.Convert();  
				}

				CError.Report("Internal error");
				return null;
			}

			/// <summary>
			/// Copies only XML doc comments; returns true when at least one was copied, and false
			/// for a null list or one with no XML entries.
			/// </summary>
			static public bool ConvertComments(ArrayList srccom, CodeCommentStatementCollection coms)
			{
				if (srccom == null)
					return false;

				bool resComment = false;
				foreach (CASTComment scomment in srccom)
				{
					if (scomment.Data.IsXML)
					{
						CodeCommentStatement comment = new CodeCommentStatement(scomment.Data.Text, true);
						coms.Add(comment);
						resComment = true;
					}
				}
				return resComment;
			}

			private CodeTypeMember ConvertProperty(CASTDeclaration decl)
			{
				CodeTypeMember fld;
				CASTPropertyDecl srcVariable = (CASTPropertyDecl)decl;

				CASTPropertyConverter converter = new CASTPropertyConverter(m_dcType, m_cdClass, srcVariable);
				fld = converter.Convert();

				return fld;
			}

			/// <summary>
			/// Emits a public final field of the key type named after the declaration and, when
			/// CLAINIT exists, "Name = new Clarion.CKey(num, this)" in it; with GetNum() returning
			/// 3 that is new Clarion.CKey(3, this).
			/// </summary>
			private void ConvertKey(CASTDeclaration decl)
			{
				CASTKeyDecl keydecl = (CASTKeyDecl)decl;
				string varname      = keydecl.Orig_Name;
				CodeMemberField fld = 
					new CodeMemberField(new ClaCodeTypeReference(m_strKeyClassName), varname);
				fld.Attributes = MemberAttributes.Final | MemberAttributes.Public;

				CodeFieldReferenceExpression field = new CodeFieldReferenceExpression(null, varname);
				CodeObjectCreateExpression create = 
					new CodeObjectCreateExpression(
					new ClaCodeTypeReference(m_strKeyClassName), 
					new CodePrimitiveExpression(keydecl.GetNum()), 
					new CodeThisReferenceExpression());
				CodeStatement asig = new CodeAssignStatement(field, create);

				// The level check comes after the expressions are built but before anything is
				// added, so at other levels nothing is emitted.
				if (m_dcType != EDeclType.DT_CLASS)
				{
					CError.Report("Key can be declared in a class only", keydecl.Pos);
					return;
				}
				ConvertComments(decl.Comments, fld.Comments);
				m_cdClass.Members.Add(fld);

				CodeMemberMethod meth = (CodeMemberMethod)m_cdClass.UserData["CLAINIT"];
				if (meth != null)
				{
					meth.Statements.Add(asig);
				}
			}

			/// <summary>
			/// Same as ConvertKey, choosing Clarion.CMemo for memo declarations and Clarion.CBlob
			/// for the rest.
			/// </summary>
			private void ConvertBlob(CASTDeclaration decl)
			{
				CASTBlobDecl blobdecl = (CASTBlobDecl)decl;
				string varname        = blobdecl.Orig_Name;

				string strBlobClassName;
				if (blobdecl.Memo)
					strBlobClassName = m_strMemoClassName;
				else
					strBlobClassName = m_strBlobClassName;

				CodeMemberField fld = new CodeMemberField(
					new ClaCodeTypeReference(strBlobClassName), 
					varname);
				fld.Attributes = MemberAttributes.Final | MemberAttributes.Public;

				CodeFieldReferenceExpression field = new CodeFieldReferenceExpression(null, varname);
				CodeObjectCreateExpression create = 
					new CodeObjectCreateExpression(
					new ClaCodeTypeReference(strBlobClassName), 
					new CodePrimitiveExpression(blobdecl.GetNum()), 
					new CodeThisReferenceExpression());
				CodeStatement asig = new CodeAssignStatement(field, create);

				if (m_dcType != EDeclType.DT_CLASS)
				{
					CError.Report("Blob can be declared in a class only", blobdecl.Pos);
					return;
				}
				ConvertComments(decl.Comments, fld.Comments);
				m_cdClass.Members.Add(fld);
				            
				CodeMemberMethod meth = (CodeMemberMethod)m_cdClass.UserData["CLAINIT"];
				if (meth != null)
				{
					meth.Statements.Add(asig);
				}
			}

			/// <summary>
			/// True only for a parameterless Dispose (case-insensitive) not flagged ReplaceTOR,
			/// declared directly in a class whose base is disposable.
			/// </summary>
			bool IsCallBaseDispose(CASTProcedureDecl decl)
			{
				if (!decl.OriginalName.Equals("Dispose", StringComparison.CurrentCultureIgnoreCase)) // not Procedure Dispose
					return false; 
				if (decl.Parameters.Count > 0)                      // not Procedure Dispose()
					return false;
				if (decl.ReplaceTOR == true)
					return false;

				CASTElement parent = decl.ParentObject;
				if (!parent.IsClassDecl)							// parent not class
					return false;
				return CASTClassConverter.IsBaseDisposable((CASTClassDecl)parent);
			}
			/// <summary>
			/// DLL imports go to their own converter and skip the Dispose chaining, base-method
			/// recording and struct constructor handling below.
			/// </summary>
			private CodeTypeMember ConvertMethod(CASTDeclaration decl)
			{
				CASTProcedureDecl srcVariable = (CASTProcedureDecl)decl;

				// The returned member from this branch is not a CodeMemberMethod, so nothing below
				// applies to it.
				if (srcVariable.DllImportLegacy || srcVariable.DllImportDotNet)
				{
					CASTMethodExtConverter converter1 = new CASTMethodExtConverter(m_dcType, srcVariable);

					return converter1.Convert();
				}
				else
				{
					CodeMemberMethod meth;
					bool bCallBaseDispose = false;
					if (m_dcType == EDeclType.DT_CLASS)
						bCallBaseDispose = IsCallBaseDispose(srcVariable);

					if (CASTMethodAsClassConverter.IsCompiledAsClass(srcVariable))
					{
						CASTMethodAsClassConverter converter1 = 
							new CASTMethodAsClassConverter(m_dcType, m_cdClass, srcVariable); 

						meth = converter1.Convert();
						CodeTypeDeclaration methClass = converter1.GetClassDeclaration();
						m_cdClass.Members.Add(methClass);
						m_bHasMethodAsClass = true;

						// The base Dispose call is inserted before the last statement: with 3
						// statements it goes to index 2.
						if (bCallBaseDispose)
						{
							int iPos = meth.Statements.Count - 1;
							meth.Statements.Insert(iPos, m_CallBaseDispose);
						}
					}
					else
					{
						CASTMethodConverter converter = new CASTMethodConverter(m_dcType, m_cdClass, srcVariable);
						meth = converter.Convert();

						if (bCallBaseDispose)
						{
							// An empty Dispose body just gets the base call.
							if (meth.Statements.Count == 0)
							{
								meth.Statements.Add(m_CallBaseDispose);
							}
							else
							{
								// A non-empty body is renamed to the private __CLA___Dispose with
								// no return type and added here; the returned wrapper keeps the
								// original name, attributes and return type and calls it and then
								// base.Dispose, so user code runs first.
								meth.Name = m_ClaDispose;
                                MemberAttributes attrs = meth.Attributes;
                                meth.Attributes = m_ClaDispAttr;
                                CodeTypeReference retType = meth.ReturnType;
								meth.ReturnType = null;
								CodeMemberMethod disp = new CodeMemberMethod();
								disp.Name       = "Dispose";
								disp.Attributes = attrs;
								disp.ReturnType = retType;
								disp.Statements.Add(m_CallClaDispose);
								disp.Statements.Add(m_CallBaseDispose);
								m_cdClass.Members.Add(meth);
								meth = disp;
							}
						}
					}

					// For the split Dispose it is the wrapper that is recorded in the base-method
					// list.
					if (srcVariable.Derived)
					{
						ArrayList baseList = (ArrayList)m_cdClass.UserData[CASTCompileUnitConverter.BASEMETHODS];
						if (baseList != null)
							baseList.Add(meth);
					}

					if (m_dcType == EDeclType.DT_CLASS)
					{
						// A struct's .Construct constructor with no chained arguments gets an
						// empty snippet, so the C# output chains to this(), which
						// default-initializes the struct's fields before the body runs.
						if ( srcVariable.Name.Equals(".Construct", StringComparison.CurrentCultureIgnoreCase) && // create constructor
							 decl.ParentObject is CASTStructDecl )              // in structure
						{
							if (meth is CodeConstructor)
							{
								CodeConstructor ctor = (CodeConstructor)meth;
								if (ctor.ChainedConstructorArgs.Count == 0)
									ctor.ChainedConstructorArgs.Add(new CodeSnippetExpression(String.Empty));
							}
						}
					}

					return meth;
				}
			}
		#endregion
	}
}
