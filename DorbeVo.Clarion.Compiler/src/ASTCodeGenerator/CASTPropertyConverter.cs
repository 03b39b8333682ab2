/*
 * Turns a parsed property or indexer declaration into a CodeDOM property member for the class
 * being generated. Convert first sets up the accepted attributes, parameters and type, and decides
 * which accessors exist. For non-abstract declarations it then translates the resolved getter and
 * setter bodies, runs flow analysis on each, and adds locals, statements, lambda support and
 * checked arithmetic. After that it adds a backing field for auto properties and adjusts the
 * abstract, sealed and override flags. When either accessor has its own access modifier, the
 * finished property is rendered to C# text and returned as a snippet member.
 */
namespace ClarionCompiler.ASTCodeGenerator
{
    using System;
    using System.CodeDom;
    using System.CodeDom.Compiler;
    using System.IO;
    using System.Collections;
    using ClarionCompiler.AST;
    using Clarion;

	internal class CASTPropertyConverter : CASTDeclarationConverterBase
	{
	    CodeTypeDeclaration m_ClassDecl;
		CASTPropertyDecl m_decl;
		
		/// <summary>
		/// Disposable locals gathered by ProcessDATA for the accessor currently being translated;
		/// it is overwritten for each accessor and read by the ProcessCODE call that follows.
		/// </summary>
		ArrayList m_ToDispose;

		public CASTPropertyConverter( EDeclType eDclTp, CodeTypeDeclaration cdClass, CASTPropertyDecl decl ) : base( eDclTp )
		{
		    m_ClassDecl = cdClass;		    
			m_decl = decl;
		}
		public override CASTDeclaration GetDeclaration()
		{
		    return( m_decl );
		}
		
		
		/// <summary>
		/// Makes the property an explicit interface implementation by setting
		/// PrivateImplementationType; declarations that do not belong to an interface are left
		/// unchanged.
		/// </summary>
		protected void InterfaceProcessing( CodeMemberProperty prop )
		{
			CASTType belongs = m_decl.BelongsToInterface;
			if (belongs != null)
			{
				CodeTypeReference cdType = CASTTypeConverter.ConvertType(belongs);
		
				prop.PrivateImplementationType = cdType;
			}
		}
		
		/// <summary>
		/// Each keyword ends in a space so it can be put straight in front of "get {" or "set {".
		/// NA and any unlisted value return null, which Convert treats as "leave the accessor
		/// alone".
		/// </summary>
		private string ConvertAccessMod( EAccessModifier amod )
		{
		    switch( amod )
		    {
		    case EAccessModifier.PUBLIC:
		        return( "public " );

		    case EAccessModifier.PROTECTED:
		        return( "protected " );

		    case EAccessModifier.INTERNAL:
		        return( "internal " );
		        
	        case EAccessModifier.PROTINTERNAL:
	            return( "protected internal " );
	            
	        case EAccessModifier.PRIVATE:
	            return( "private " );
	        }
	        
	        return( null );
	    }
	    
	    /// <summary>
	    /// Adds a private field with a generated unique name and the property's return type to the
	    /// class, static when the property is static. The getter returns the field and the setter
	    /// assigns value to it. Both are appended after any statements the accessors already hold.
	    /// </summary>
	    private void GenAutoProp( CodeMemberProperty prop )
	    {
		    string strAutoVar = m_decl.GenUniqueName();

			CASTVariableDecl varDecl = new CASTVariableDecl( m_decl.ReturnType );
            varDecl.OriginalName = strAutoVar;
            varDecl.AccessModifier = EAccessModifier.PRIVATE;
			if (m_decl.IsStatic)
			{
				varDecl.IsStatic = true;
			}
            varDecl.InitParent = m_decl.ParentObject;
            
            CASTDeclarationConverter converter = new CASTDeclarationConverter( EDeclType.DT_CLASS, null, m_ClassDecl, null );
            
            converter.ApplyDeclaration( varDecl );
            
            // The null target makes the field reference a bare name, so the same expression works
            // for both static and instance properties.
            CodeFieldReferenceExpression cdAutoVar = new CodeFieldReferenceExpression( null, strAutoVar );
            prop.GetStatements.Add( new CodeMethodReturnStatement( cdAutoVar ) );
            
            prop.SetStatements.Add(new CodeAssignStatement(cdAutoVar, new CodePropertySetValueReferenceExpression()));
        }

		public CodeTypeMember Convert() 
		{
		    CodeMemberProperty cdProp = new CodeMemberProperty();
		    
            EASTAttributeType[] siAttrs;
		    // Indexers take the name Item, which CodeDOM's C# generator writes as this[...] when
		    // parameters are present. Unlike plain properties, indexers do not accept STATIC or
		    // AUTO.
		    if ( m_decl is CASTIndexerDecl )
		    {
                siAttrs = new EASTAttributeType[] {
                    EASTAttributeType.DERIVED, EASTAttributeType.VIRTUAL, EASTAttributeType.PRIVATE, EASTAttributeType.PUBLIC,
                    EASTAttributeType.PROTECTED, EASTAttributeType.INTERNAL
                };

                cdProp.Name = "Item";
            }
            else
            {
                siAttrs = new EASTAttributeType[] {
                    EASTAttributeType.STATIC, EASTAttributeType.DERIVED, EASTAttributeType.VIRTUAL, EASTAttributeType.PRIVATE,
                    EASTAttributeType.PUBLIC, EASTAttributeType.PROTECTED, EASTAttributeType.INTERNAL, EASTAttributeType.AUTO
                };
                
                cdProp.Name = m_decl.Orig_Name;
            }
            
		    // The supported set must be in place before ProcessAttributes runs, because that call
		    // fills m_Attrs, which is copied onto the property further down.
		    InitSupportedAttrs( siAttrs );
			
			ProcessAttributes();

			ProcessParameters( cdProp.Parameters );
			
			if ( m_decl.ReturnType != null )
			{
			    CASTType retType = m_decl.ReturnType;
                CodeTypeReference cdType = CASTTypeConverter.ConvertType(retType, retType.Dimensions, retType.IsReference);
                
                cdProp.Type = cdType;
            }
            else
            {
				// Conversion continues after this error, and the property keeps CodeDOM's default
				// type.
				CError.Report("Type of property/indexer undefined", m_decl.Pos);
			}
			
			
            // Both accessors start out enabled, and GetOnly and SetOnly each remove one; a
            // declaration marked with both ends up with neither.
            cdProp.HasGet = true;
            cdProp.HasSet = true;
			if (m_decl.GetOnly)
		    {
		        cdProp.HasSet = false;
		    }
		    if (m_decl.SetOnly)
		    {
		        cdProp.HasGet = false;
		    }
		    
		    if (!m_decl.IsAbstract)
		    {
		        CASTProcedureDefinition setter = m_decl.GetResolvedSetter();
		        CASTProcedureDefinition getter = m_decl.GetResolvedGetter();
		        if (setter != null)
		        {
		            bool bException = false;
					// The last argument is false for the setter and true for the getter. For the
					// getter, when the analysis leaves bException false, a missing-return error is
					// reported unless the getter is an enumerator.
					CFlowAnalysis analysisSetter = new CFlowAnalysis(setter.Data, setter.Parameters, setter.Code, false);
					analysisSetter.Process(ref bException);

		            // ProcessDATA has to run before ProcessCODE, because it collects the
		            // disposable locals that ProcessCODE wraps in try/finally.
		            ProcessDATA( cdProp.SetStatements, setter );
		            ProcessCODE( cdProp.SetStatements, setter );
		            CASTMethodConverterBase.ProcessLambdaClass(setter.LambdaClass, cdProp.SetStatements, m_ClassDecl, false, null);
		            cdProp.HasSet = true;
		            // This runs last so the checked wrapping covers the locals, statements and
		            // lambda setup already added.
		            CASTMethodConverterBase.MakeChecked(cdProp.SetStatements, false);
                }
                else
                {
                    // Without a setter body, a class property loses its set accessor. Interfaces
                    // keep the accessor signature, and auto properties keep it because GenAutoProp
                    // fills it later.
                    if ( !m_ClassDecl.IsInterface && !m_decl.Auto )
                    {
                        cdProp.HasSet = false;
                    }
                }
                
                if (getter != null)
		        {
		            bool bException = false;
					CFlowAnalysis analysisGetter = new CFlowAnalysis(getter.Data, getter.Parameters, getter.Code, true);
					analysisGetter.Process(ref bException);
					if (!bException && !getter.IsEnumerator)
					{
						CError.Report(ErrorCode.FUNCTION_MISSING_RETURN_VAL, getter.Pos);
					}
			
		            ProcessDATA( cdProp.GetStatements, getter );
		            ProcessCODE( cdProp.GetStatements, getter );
		            CASTMethodConverterBase.ProcessLambdaClass(getter.LambdaClass, cdProp.GetStatements, m_ClassDecl, false, null);
		            cdProp.HasGet = true;
		            CASTMethodConverterBase.MakeChecked(cdProp.GetStatements, false);
	            }
                else
                {
                    if ( !m_ClassDecl.IsInterface && !m_decl.Auto )
                    {
                        cdProp.HasGet = false;
                    }
                }
            }
            
            if ( m_decl.Auto )
            {
                GenAutoProp( cdProp );
            }
            
            // This assignment replaces whatever flags the property had, so the abstract, sealed
            // and override changes must come after it.
            cdProp.Attributes = m_Attrs;
            
            InterfaceProcessing( cdProp );

		    // Abstract clears Final and Override so CodeDOM emits plain "abstract" and not a
		    // sealed or override form.
		    if ( m_decl.IsAbstract )
		    {
		        cdProp.Attributes |= MemberAttributes.Abstract;
		        cdProp.Attributes &= ~MemberAttributes.Final;
                cdProp.Attributes &= ~MemberAttributes.Override;
            }
            
		    // Override is only temporary here: FixVirtual then swaps it for Final and passes the
		    // "sealed override " text to AddToBaseType.
		    if ( m_decl.IsSealed )
		    {
                cdProp.Attributes |= MemberAttributes.Override;
            }
            
            FixVirtual( cdProp );
            
            // Applied before any snippet text is generated, so the attributes also reach the
            // snippet form when one is built.
            GenCustomAttributes(m_decl.Attributes, cdProp.CustomAttributes);
            
            CodeTypeMember retMember = cdProp;
            
            // CodeDOM cannot express accessor-level modifiers, so the generated C# text is patched
            // instead. For example, a PRIVATE getter modifier turns "get {" into "private get {".
            // String.Replace changes every occurrence of the pattern in the rendered text.
            if ( m_decl.GetterAccessModifier != EAccessModifier.NA || m_decl.SetterAccessModifier != EAccessModifier.NA )
            {
                Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider();
			    System.IO.StringWriter tw = new System.IO.StringWriter();
			    provider.GenerateCodeFromMember(cdProp, tw, new CodeGeneratorOptions());
			    string strProp = tw.ToString();
			    
			    string strGetMod = ConvertAccessMod( m_decl.GetterAccessModifier );
			    if ( strGetMod != null )
			    {
                    strProp = strProp.Replace("get {", strGetMod + "get {");
                }
                
			    string strSetMod = ConvertAccessMod( m_decl.SetterAccessModifier );
			    if ( strSetMod != null )
			    {
                    strProp = strProp.Replace("set {", strSetMod + "set {");
                }
			    
                retMember = new CodeSnippetTypeMember(strProp);
            }
            
			return( retMember );
		}

		private void ProcessDATA( CodeStatementCollection stmts, CASTProcedureDefinition def )
		{
		    // Locals are declared with DT_LOCAL straight into the accessor's statement collection.
		    CASTDeclarationConverter cvDecl = new CASTDeclarationConverter( EDeclType.DT_LOCAL, null, m_ClassDecl, stmts );
		    
		    if ( def.DataExists )
		    {
		        foreach ( CASTDeclaration decl in def.Data.Items )
		        {
		            cvDecl.ApplyDeclaration( decl );
                }
            }

            m_ToDispose = cvDecl.GetToDisposeLocal();
	    }

		private void ProcessCODE( CodeStatementCollection cdStmts, CASTProcedureDefinition def )
		{
			// From here cdStmts is the collection returned for the dispose wrapping, so the
			// converted statements go there and not into the caller's collection.
			cdStmts = CASTMethodConverterBase.AddTryFinallyForDispose(cdStmts, m_ToDispose, null, false);

			if ( def.CodeExists )
			{
				foreach ( CASTStatement stmt in def.Code )
				{
					CodeStatement cdStmt = CASTStmtConverter.Convert(stmt, cdStmts);
					cdStmts.Add(cdStmt);
				}
			}
		}

		/// <summary>
		/// Name of the extra leading parameter that static members of a class with an implicit
		/// parent receive.
		/// </summary>
		public static string GetParentParamName()
		{
			return "__ParentParam";
		}

        
		private void ProcessParameters( CodeParameterDeclarationExpressionCollection cdParms )
		{
        	// When the member is static and its parent class has an implicit parent, a parameter
        	// of the implicit parent type is put before all declared parameters.
        	if ( m_decl.ParentObject != null )
			{
				if (IsStatic())
				{
					if (m_decl.ParentObject.IsClassDecl)
					{
						CASTClassDecl prtCls = (CASTClassDecl)m_decl.ParentObject;
						if (prtCls.HasImplicitParent)
						{
							CodeParameterDeclarationExpression cdparm = new CodeParameterDeclarationExpression(prtCls.ImplicitParentType, GetParentParamName());
				        	cdParms.Add( cdparm ); 
						}
					}
				}
			}

            foreach( CASTParameterDecl param in m_decl.Parameters.Items )
            {
                CodeParameterDeclarationExpression cdparm = ProcessParameter(param);
                cdParms.Add( cdparm );				
            }
        }

		/// <summary>
		/// A sealed property becomes Final without Override, and its modifier text goes through
		/// AddToBaseType. An abstract property that is also Derived gets "override " the same way.
		/// </summary>
		protected void FixVirtual( CodeMemberProperty prop )
		{
		    if ( m_decl.IsSealed )
		    {
                prop.Attributes &= ~MemberAttributes.Override;
                prop.Attributes |= MemberAttributes.Final;
		        AddToBaseType("sealed override ", prop.Type);
		    }
		    
		    if ( m_decl.IsAbstract && m_decl.Derived )
		    {
		        AddToBaseType("override ", prop.Type);
		    }
		}
		
		/// <summary>
		/// Builds one parameter with its dimensions, up to three custom attributes (parameter kind,
		/// const, type), and its direction; Out takes precedence over Ref.
		/// </summary>
		protected CodeParameterDeclarationExpression ProcessParameter( CASTParameterDecl param )
        {
			int iDims = param.Dimensions;
            CodeTypeReference cdType = CASTTypeConverter.ConvertType(param.Type, iDims);
            
			CodeParameterDeclarationExpression cdParm = new CodeParameterDeclarationExpression(cdType, param.Orig_Name);

            CodeAttributeDeclaration cdAttr = GenParamAttribute( param );
            if ( cdAttr != null )
            {
                cdParm.CustomAttributes.Add( cdAttr );
            }
            
            cdAttr = GenConstParamAttribute( param );
            if ( cdAttr != null )
            {
                cdParm.CustomAttributes.Add( cdAttr );
            }
            
            cdAttr = CASTTypeConverter.GenTypeAttr(param.Type);
            if ( cdAttr != null )
            {
                cdParm.CustomAttributes.Add( cdAttr );
            }
            
            if ( param.IsOut )
            {
                cdParm.Direction = FieldDirection.Out;
            }
            else if ( IsParamReference( param ) )
            {
				cdParm.Direction = FieldDirection.Ref;
            }

            return( cdParm );
        }		
	}
}
