using System;
using System.Linq;
using System.Text;
using System.CodeDom;
using ClarionCompiler;
using ClarionCompiler.ASTCodeGenerator;
using ClarionCompiler.AST;

namespace ClarionCompiler.ASTCodeGenerator
{
	/// <summary>
	/// This class is responsible for converting from AST to CodeDom.  
	/// This class is charged with converting methods.
	/// </summary>
	class CASTMethodConverter : CASTMethodConverterBase
	{
		CodeTypeDeclaration m_ClassDecl = null;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="eDclTp">What kind of declaration. (Function, etc).</param>
		/// <param name="cdClass">Class the method is declared in.</param>
		/// <param name="decl">Declaration in the AST</param>
		public CASTMethodConverter(EDeclType eDclTp, CodeTypeDeclaration cdClass, CASTProcedureDecl decl)
			: base(eDclTp,decl)
		{
			m_ClassDecl = cdClass;
		}

		/// <summary>
		/// This method does the work of converting from a CASTProcedureDecl to a CodeMemberMethod
		/// </summary>
		/// <returns></returns>
		public CodeMemberMethod Convert()
		{
			CodeMemberMethod cdMeth = null;

			InitSupportedAttrs(EASTAttributeType.DERIVED,
							   EASTAttributeType.STATIC,
							   EASTAttributeType.VIRTUAL,
							   EASTAttributeType.PRIVATE,
							   EASTAttributeType.PUBLIC,
							   EASTAttributeType.PROTECTED,
							   EASTAttributeType.INTERNAL);

			bool bDoParent = false;
			if (m_decl.Name == ".Construct")
			{
				// it's a constructor
				bDoParent = true;
				cdMeth = new CodeConstructor();

				// allow the tag name to be passed in as a constructor parm.  
				//  right now this is required because of what the constructor may be doing.  
				// for classes outside of the app, we don't know exactly what the constructor may be doing.  
				GenImplicitParentParam(cdMeth);
			}
			else
				cdMeth = new CodeMemberMethod();

			ProcessAttributes();
			if (IsDtor())
			{
				// C# can't override or call Finalize directly, so the method is named
				// __CLA_FIN and a destructor that calls it is emitted.
				cdMeth.Name = "__CLA_FIN";
				// The emitted destructor calls __CLA_FIN, so the destructor's method name and this
				// snippet must stay in step; the method itself is made private.
				m_ClassDecl.Members.Add(new CodeSnippetTypeMember($"~{m_ClassDecl.Name}(){{__CLA_FIN();}}"));
				m_Attrs = MemberAttributes.Private;
			}
			else
				cdMeth.Name = CASTElement.GetStripName(m_decl.Orig_Name);

			// Process the parameters
			ProcessParameters(cdMeth.Parameters, cdMeth.Statements);
			if (bDoParent)
			{				
				// make the "base" call.  
				MakeBase((CodeConstructor)cdMeth);

				// The base call is added before GenInit, and both come after the parameters, so
				// constructor setup can use the converted parameters.
				GenInit((CodeConstructor)cdMeth);
			}

			// stash the optional arguments
			if (m_scInitOptionalStatements != null)
			{
				// Optional-argument initialisation is placed after the base call and before any
				// DATA or CODE statements, so locals and user code see the defaulted values.
				foreach (CodeStatement stmt in m_scInitOptionalStatements)
					cdMeth.Statements.Add(stmt);

				m_decl.HasOptionalParams = m_bHasOptional;
			}
			
			bool bSetAllPaths = false;
			// the return type is optional; all paths must return a value unless it is VOID.
			if (m_decl.ReturnType != null)
			{
				var clType = m_decl.ReturnType;
				
				// Return Types can have dimensions etc.
				var cdType = CASTTypeConverter.ConvertType(clType, clType.Dimensions, clType.IsReference);

				cdMeth.ReturnType = cdType;
				
				if (clType.InternalType != EClarType.VOID)
					bSetAllPaths = true;
			}

			if (m_def != null)
			{
				bool bHasReturn = false;
				// Flow analysis runs before DATA and CODE are converted, because the section data
				// is cleared afterwards; an enumerator is exempt from the must-return error.
				CFlowAnalysis flow = new CFlowAnalysis(m_def.Data,m_def.Parameters, m_def.Code, bSetAllPaths);
				flow.Process(ref bHasReturn);
				if (!bHasReturn && !m_def.IsEnumerator)
					Clarion.CError.Report(Clarion.ErrorCode.FunctionTypeMustReturn, m_def.Pos);

				// Process the LOCAL declarations in the DATA section.
				ProcessDATA(cdMeth);

				// process the CODE section
				ProcessCODE(cdMeth.Statements);

				// there may also be a lambda class to handle closures.  
				CASTMethodConverterBase.ProcessLambdaClass(m_def.LambdaClass, 
																cdMeth.Statements, m_ClassDecl, false,
																m_decl.MakeVirtualArgs());

				// release the section data to free memory.
				if (m_def.DataExists)
					m_def.Data.Clear();
				// Clearing the sections frees memory once the statements exist, so this converter
				// cannot run a second time on the same definition.
				if (m_def.CodeExists)
					m_def.Code.Clear();
			}			

			// Attributes are assigned here, after ProcessAttributes and the destructor override,
			// so later steps adjust these flags rather than replace them.
			cdMeth.Attributes = m_Attrs;

			// process the interface implementation.
			InterfaceProcessing(cdMeth);
			
			MakeChecked(cdMeth, false);

			MakeNameAttribute(m_decl.ExtName, cdMeth);

			// custom attributes.
			GenCustomAttribs(m_decl.Attributes, cdMeth);

			// processes the generic params and associate them with the CodeMemberMethod's (TypeParameter) class.  
			bool bOverride = false;
			// Generic parameters are treated as overriding when the procedure is derived or
			// implements an interface procedure with a body.
			if (m_decl.Derived  || ((m_decl.IntProc != null) && (m_def != null) && (m_def.Interface != null)))
				bOverride = true;

			CASTDeclarationConverterBase.AddTypeParams(m_decl.GenericParams, cdMeth.TypeParameters,bOverride);

			if (m_decl.IsAbstract)
			{
				// Abstract replaces Final and Override so the member stays overridable.
				cdMeth.Attributes |= MemberAttributes.Abstract;
				cdMeth.Attributes &= ~MemberAttributes.Final;
				cdMeth.Attributes &= ~MemberAttributes.Override;
			}
			if (m_decl.IsSealed)
				cdMeth.Attributes |= MemberAttributes.Override;

			FixVirtual(cdMeth);
			return cdMeth;
		}
		
		#region INTERNALS

		/// <summary>
		/// Is this method a destructor?  Used in C#, can't call methods named FINALIZE
		///   because they're special.  (Can't override or call them directly)
		/// </summary>
		/// <returns></returns>
		bool IsDtor()
		{
			// Only a derived FINALIZE with no parameters counts as a destructor; the name is
			// compared ignoring case using the current culture.
			if (m_decl.Name.Equals("FINALIZE", StringComparison.CurrentCultureIgnoreCase) &&
				m_decl.Derived && m_decl.Parameters.Count==0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Shared routine to process the local data.  (in the DATA section)
		/// </summary>
		/// <param name="meth"></param>
		void ProcessDATA(CodeMemberMethod meth)
		{
			CASTDeclarationConverter cvDecl = new CASTDeclarationConverter(
				EDeclType.DT_LOCAL, null, m_ClassDecl, meth.Statements);
			if (m_def.DataExists)
				foreach (CASTDeclaration cdItem in m_def.Data.Items)
					cvDecl.ApplyDeclaration(cdItem);

			// See if any locals HAVE to be disposed.  
			m_ToDispose = cvDecl.GetToDisposeLocal();
		}

		/// <summary>
		/// Shared routine to process the code section.
		/// </summary>
		/// <param name="cdStmts"></param>
		void ProcessCODE(CodeStatementCollection cdStmts)
		{
			// see if we need to skip the first statement.  
			bool bSkip1st = m_bSkipFirstStmt;

			// See if we need to do  a try-finally because something will HAVE to be disposed.  
			//   if so, wrap a try-finally around the statements.   
			cdStmts = AddTryFinallyForDispose(cdStmts, m_ToDispose, null, false);

			// Process all the statements		
			if (m_def.CodeExists)
				foreach (CASTStatement clStmt in m_def.Code)
				{
					// do we skip the first statment?  (PROCEDURE test used in constructors). 
					if (bSkip1st)
					{
						// Only the very first statement is skipped; the flag is cleared once it
						// has been dropped.
						bSkip1st = false;
						continue;
					}
					// The target collection is passed in so the converter can add helper
					// statements ahead of the converted one.
					CodeStatement cdStmt = CASTStmtConverter.Convert(clStmt,cdStmts);
					cdStmts.Add(cdStmt);
				}
		}

		/// <summary>
		/// Processes the parameters in the parameter list (m_decl.Parameters)
		/// </summary>
		/// <param name="cdParms">Add converted parameters to this list.</param>
		void ProcessParameters(CodeParameterDeclarationExpressionCollection cdParms,
				CodeStatementCollection body)
		{
			// See if parentparam necessary - don't need it if we're the top of the chain.
			if (m_decl.ParentObject != null && IsStatic() && m_decl.ParentObject.IsClassDecl)
			{
				// classes need a tag name passed in because of the CLARION ability to be able to
				//  instantiate a chain of classes using only the one instance as the "top" instance.  
				var parentDecl = (CASTClassDecl)m_decl.ParentObject;
				// The implicit parent parameter is added first, ahead of the declared parameters,
				// and only for static members of a class that has an implicit parent.
				if (parentDecl.HasImplicitParent)
				{
					var stParentParam =
						new CodeParameterDeclarationExpression(
							parentDecl.ImplicitParentType, m_ParentParamName);
					cdParms.Add(stParentParam);
				}
			}

			// Process each parm of the parameter array in m_decl.Parameters
			int iDef = 0;
			foreach (CASTParameterDecl clParm in m_decl.Parameters.Items)
			{
				// process each parameter, converting from the clParm struct to something else (cdParm).  
				// Clarion uses by reference for value parameters in certain cases.
				// CASTStmtConvert will change these to a value if you need it.   (i.e., STOP('TEST') )
				CodeParameterDeclarationExpression cdMetaParm;
				var cdParm = ProcessParameter(clParm, out cdMetaParm);
				// A meta parameter, when produced, goes ahead of the parameter it belongs to, so
				// it precedes it in the signature.
				if (cdMetaParm != null)
					cdParms.Add(cdMetaParm);
				cdParms.Add(cdParm);

				// Are we capturing this var?  
				if (m_def != null)
				{
					// Definition parameters are read by position, so m_def.Parameters must list
					// the same parameters in the same order as m_decl.Parameters.
					var clParmDecl = m_def.Parameters.Items[iDef];

					if (clParmDecl.IsCaptured)
					{
						var lambdaClass = m_def.GetLambdaClass();

						// if so, the lambda delegate will have to know about the parm's for this procedure.
						var field = new CodeMemberField(cdParm.Type, cdParm.Name);
						field.Attributes = MemberAttributes.Public;
						lambdaClass.Members.Add(field);

						// Assign the value to the field in this method.  
						var assign = new CodeAssignStatement(
							new CodeFieldReferenceExpression(
								new CodeVariableReferenceExpression(CASTLambdaDelegateConverter.m_LambdaClassVar), 
								 cdParm.Name),
							new CodeArgumentReferenceExpression(cdParm.Name));
						body.Add(assign);
					}
				}
				iDef += 1;
			}
		}

		#endregion INTERNALS
	}
}
