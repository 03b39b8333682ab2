/*
 * Turns a parsed class-like declaration (class, struct, group, queue or file) into a CodeDom type
 * declaration that the rest of the code generator emits as C#. Convert names the type, creates an
 * init method and a type constructor, adds base types, and applies the nested declarations through
 * a CASTDeclarationConverter. It then adds the support each kind needs: constructors, clone and
 * copy-from methods, offset-based serialization into a CGroupBuffer, queue-record comparison,
 * typed enumerators and custom attributes. The init method, type constructor and base-method list
 * are stored under UserData keys on the type declaration, so they can be reached through it while
 * members are added. Array members are handled by recursive helpers that emit one nested for loop
 * per dimension, with index variables named from a prefix plus the level (idx0, idx1 or iGroup0),
 * which the innermost statement then uses.
 */
using System;
using System.CodeDom;
using System.Reflection;
using System.Collections;
using ClarionCompiler.AST;
using ClarionCompilerFile;

namespace ClarionCompiler.ASTCodeGenerator
{

	/////////////////////////////////////////////////////////////////////////
	// CASTClassConverter:
	//      Converter that can convert class declarations to CodeDom
	//
	internal class CASTClassConverter : CASTDeclarationConverterBase
	{


		/// <summary>
		/// Names of the members the generated code declares or calls. Several are given the
		/// Override attribute below, so they must match members of the runtime base types; renaming
		/// one changes what the emitted code overrides or invokes.
		/// </summary>
		public const string				m_ClarionClass			= "Clarion.IClaClass";
		public const string				m_FileBaseName			= "Clarion.CFile";
		public const string				m_ImplicitParentName	= "__Parent";
		public const string				m_InitMethodName		= "__CLA___ClaInit";
		public const string				m_FileSererName			= "__CLA_Store";
		public const string				m_FileDeSererName		= "__CLA_Retrieve";
		public const string				m_FileGetRecordName		= "__CLA_GetRecord";
		/// <summary>
		/// The four-underscore store/retrieve names are the worker methods that take a buffer and
		/// an offset and return the offset after the last field. The three-underscore names are the
		/// buffer-only overrides built by GenMainGroupSerDeser, which call the workers starting at
		/// offset 0.
		/// </summary>
		public const string				m_SererName				= "__CLA____Store";
		public const string				m_GroupSererName		= "__CLA___Store";
		public const string				m_DeSererName			= "__CLA____Retrieve";
		public const string				m_GroupDeSererName		= "__CLA___Retrieve";
		public const string				m_GroupCloneName		= "__CLA____Clone";
		public const string				m_GroupCopyFromName		= "__CLA_CopyFrom";
		public const string				m_GroupCompareName		= "__CLA____Compare";
		public const string				m_CompareDelegateName	= "QueCompareFunc";
		public const string				m_PropRecordName		= "__CLA_RECORD";
		public const string				m_OffsetParamName		= "__CLA___offset";
		public const string				m_NullsIdxName			= "nullsIdx";
		public const string				m_BufName				= "__buf";
		public const string				m_BufTypeName			= "Clarion.CGroupBuffer";
		public const string				m_SizeVarName			= "__CLA___SizeVar";
		/// <summary>
		/// Loop index variables are built as prefix plus level: idx0, idx1 for fields and
		/// clone/copy loops, and iGroup0, iGroup1 for loops over arrays of sub-groups.
		/// </summary>
		public const string				m_IdxPrefix				= "idx";
		public const string				m_GroupIdxPrefix		= "iGroup";
		public const string				m_SetPrefix				= "Set";
		public const string				m_GetPrefix				= "Get";
		public const string				m_Offset				= "__CLA___Offset";
		public const string				m_GetSizeName			= "__CLA___GetSize";
		public const string				m_strFileFieldGetSqlPrefix ="GetSql_";
		public const string				m_strFileFieldIsNullPrefix = "IsNull_";

		/// <summary>
		/// The Override set is used for the buffer-only entry methods. The Final set is used for
		/// the offset-taking worker methods of a group.
		/// </summary>
		public const MemberAttributes	m_SerDeserAttr			= MemberAttributes.Public	| MemberAttributes.Override; // 24580
		public const MemberAttributes	m_SerDeserGroupAttr		= MemberAttributes.Public	| MemberAttributes.Final; // 24578


		/// <summary>
		/// Field that holds a queue's record; the __CLA_RECORD property, the queue init statements
		/// and GenCloneCopy all refer to it by this name.
		/// </summary>
		const string					m_strRecordField		= "m_rec";
		const string					m_fldNamesName			= "__CLA____FldNames";
		public const string				m_fldExtNamesName		= "__CLA____FldExtNames";
		public const string				m_fldExtNamesIDName		= "__CLA____FldExtNamesID";
		public const string				m_File					= "__CLA____File";
		public const string				m_GetFile				= "__CLA____GetFile";
		const string					m_AuxKey				= "__CLA___AuxKey";
		const string					m_AuxKeyParam			= "auxKey";
		public const string				m_ClaName				= "__CLA_Name";
		public const string				m_ClaOwner				= "__CLA_Owner";
		public const string				m_ClaDriverString		= "__CLA_DriverString";

		const string					m_CopyFromParam			= "grpFrom";
		const string					m_CopyFromVar			= "grFrom";
		const string					m_CloneGroupVar			= "grp";

		const string					m_CompareIdxParam		= "idx";
		const string					m_CompareGrpParam		= "grp";
		const string					m_CompareGrpVar			= "oGrp";
		const string					m_CompareResVar			= "nRes";

		/// <summary>
		/// Shared reference to the local size variable declared in the generated __CLA___GetSize
		/// method; every size-summing statement adds to this variable.
		/// </summary>
		CodeVariableReferenceExpression	m_SzVar					= new CodeVariableReferenceExpression(CASTClassConverter.m_SizeVarName);
		private CASTClassDecl			m_decl;
		/// <summary>
		/// Labels in the generated compare method are this prefix plus the path id, e.g. lbl3, and
		/// GenCase emits goto statements to the same names.
		/// </summary>
		private string					m_LblPrefix				= "lbl";


		public CASTClassConverter(EDeclType eDclTp, CASTClassDecl decl) : base(eDclTp)
		{
			// The declaration being converted. Every helper reads it instead of taking it as a
			// parameter.
			m_decl = decl;
		}

		public override CASTDeclaration GetDeclaration()
		{
			return m_decl;
		}

		/// <summary>
		/// Builds a non-virtual wrapper named __Base_ plus the method name that forwards its
		/// arguments to the base class method. For example, int Calc(int a) produces
		/// __Base_Calc(int a) { return base.Calc(a); }. The parameter objects of the original
		/// method are added to the wrapper as they are, and each is also passed on as an argument
		/// of the same name.
		/// </summary>
		System.CodeDom.CodeMemberMethod CreateBaseMethod(CodeMemberMethod met)
		{
			CodeMemberMethod baseMet	= new CodeMemberMethod();
			baseMet.Name				= "__Base_" + met.Name;
			baseMet.Attributes			= met.Attributes | MemberAttributes.Final;
			CodeMethodInvokeExpression expr	= new CodeMethodInvokeExpression(new CodeBaseReferenceExpression(), met.Name, new CodeExpression[]{});
			CodeArgumentReferenceExpression var;
            foreach (CodeParameterDeclarationExpression param in met.Parameters)
            {
                baseMet.Parameters.Add(param);
                var = new CodeArgumentReferenceExpression(param.Name);
                expr.Parameters.Add(var);
            }
            baseMet.ReturnType		= met.ReturnType;
            // A missing return type or System.Void produces a plain call statement; any other type
            // returns the base call's result.
            if (met.ReturnType == null || met.ReturnType.BaseType == "System.Void")
				baseMet.Statements.Add(new CodeExpressionStatement(expr));
			else
				baseMet.Statements.Add(new CodeMethodReturnStatement(expr));
			return baseMet;
		}


		/// <summary>
		/// Structs always count as .NET classes. A .NET class does not implement IClaClass, has no
		/// field-name tables and gets no clone or copy-from methods.
		/// </summary>
		bool IsNetClass()
		{
			if (m_decl is CASTStructDecl)
				return true;
			return m_decl.IsNetClass;
		}

		string MakePrefix(string name) 
		{
			if (CASTDeclaration.IsBadWord(name))
                return "@" + name;
			return name;
		}

		/////////////////////////////////////////////////////////////////////
		// Convert ClassDecl to CodeDom
		//
		public CodeTypeDeclaration Convert()
		{

			CodeTypeDeclaration decl;
			// Local declarations get a generated unique type name, which is written back to
			// CodeGenName so that later references to this type use the same name.
			if (m_eParentDeclType == EDeclType.DT_LOCAL)
			{
				string typeName = m_decl.GenUniqueName();
				m_decl.CodeGenName = typeName;
				decl = new CodeTypeDeclaration(typeName);
			}
			else
			{
				decl = new CodeTypeDeclaration(MakePrefix(CASTElement.GetStripName(m_decl.CodeGenName)));										
				// a local type of a procedure made a class (it has ROUTINEs) is nested in that class
				if (m_decl.ParentObject is CASTProcedureDefinition || m_decl.ParentObject is CASTRoutineDefinition)
					m_decl.CodeGenName = decl.Name;
			}
			// Structs become C# structs and every other kind becomes a class; a struct is still
			// given the init method and type constructor objects, but they are not added as
			// members.
			if (m_decl is CASTStructDecl)
				decl.IsStruct	= true;
			else
				decl.IsClass	= true;

			// The base-method list starts empty and is stored under BASEMETHODS. It is read back
			// after the nested declarations are applied, to emit __Base_ wrappers.
			ArrayList baseMets = new ArrayList();

			// The init method and type constructor are shared through UserData so that statements
			// can be added to them while members are generated. Only non-structs add them to the
			// type, under the name __CLA___ClaInit.
			CodeMemberMethod init	= new CodeMemberMethod();
			decl.UserData.Add("CLAINIT", init);
			CodeTypeConstructor tpInit		= new CodeTypeConstructor();
			decl.UserData.Add("TYPECONSTRUCTOR", tpInit);
			decl.UserData.Add("BASEMETHODS", baseMets);

			if (!(m_decl is CASTStructDecl))
			{
				init.Name				= CASTClassConverter.m_InitMethodName;		
				decl.Members.Add(init);
				decl.Members.Add(tpInit);
			}

			// A file's init method starts by declaring the local __CLA___Offset as the uint
			// returned by this.GetRec().
			if (m_decl is CASTFileDecl)
			{
				CodeVariableDeclarationStatement sizeVar = new CodeVariableDeclarationStatement(typeof(uint), m_Offset);
				sizeVar.InitExpression = new CodeMethodInvokeExpression(new CodeThisReferenceExpression(), "GetRec"); 
				init.Statements.Add(sizeVar);
			}

			// The exact type test limits this to plain groups (queues and files do not match). A
			// storeable group's init method declares __CLA___Offset from its m_offset field.
			if (	m_decl.GetType() == typeof(CASTGroupDecl)
				&&  ((CASTGroupDecl)m_decl).IsStoreable
				)
			{
				CodeVariableDeclarationStatement sizeVar = new CodeVariableDeclarationStatement(typeof(uint), m_Offset);
				sizeVar.InitExpression = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "m_offset"); 
				init.Statements.Add(sizeVar);
			}
			ProcessAttributes();
            // A declared parent becomes the first base type. Interfaces are added by full name,
            // and generic interfaces are converted as types.
            if (m_decl.Parent != null)
            {
                CodeTypeReference parent = CASTTypeConverter.ConvertType(m_decl.Parent);
                decl.BaseTypes.Add(parent);
            }

            foreach (CASTClassDecl iface in m_decl.GetInterfaces().Values)
            {
                string ifaceName         = iface.FullName;
                ClaCodeTypeReference col = new ClaCodeTypeReference(ifaceName);
                decl.BaseTypes.Add(col);
            }

            foreach (CASTType inter in m_decl.GetGenericInterfaces().Items)
            {
                CodeTypeReference col = CASTTypeConverter.ConvertType(inter);
                decl.BaseTypes.Add(col);
            }

            // Clarion-style classes implement IClaClass and get the static field-name tables. A
            // .NET class gets IDisposable (referenced with global::) only when it declares a
            // DISPOSE member; the lookup key is upper case.
            if (!this.IsNetClass())
            {
                decl.BaseTypes.Add(new ClaCodeTypeReference(m_ClarionClass));
                AddFldNames(decl);
            }
            else if (m_decl.DeclarationsExists && m_decl.Declarations.Contains("DISPOSE"))
            {
                CodeTypeReference disp = new CodeTypeReference(typeof(System.IDisposable));
                disp.Options = CodeTypeReferenceOptions.GlobalReference;
                decl.BaseTypes.Add(disp);
            }

            AddTypeParams(m_decl.GenericParams, decl.TypeParameters);

			// Nested declarations are applied to decl through this converter. Its
			// m_bHasMethodAsClass flag is checked afterwards.
			CASTDeclarationConverter declConv = new CASTDeclarationConverter(EDeclType.DT_CLASS, null, decl, null);
			if (m_decl.DeclarationsExists)
			{
				foreach (CASTDeclaration nestedDecl in m_decl.Declarations.Items)
				{
					// A non-delegate procedure is applied when it is abstract, or when it is
					// defined or a .NET DllImport and was not an added constructor. Defined
					// interface implementations hanging off it are applied as well. Fields,
					// groups, delegates and other declarations are applied directly.
					if (nestedDecl is CASTProcedureDecl && !((CASTProcedureDecl)nestedDecl).Delegate)
					{
						CASTProcedureDecl procDecl = (CASTProcedureDecl)nestedDecl;
						if (((procDecl.IsDefined() || procDecl.DllImportDotNet) && ! procDecl.AddedCtor) || procDecl.IsAbstract)
						{
							declConv.ApplyDeclaration(nestedDecl);
						}
						Hashtable interfaceProcs = procDecl.GetInterfaceProcs();
						if (interfaceProcs != null)
						{
							foreach (CASTProcedureDecl iProc in interfaceProcs.Values)
							{
								if (iProc.IsDefined())
								{
									declConv.ApplyDeclaration(iProc);
								}
							}
						}
					}
					else
						declConv.ApplyDeclaration(nestedDecl);
				}
			}
			// An implicit parent becomes a field named __Parent. A struct also gets a constructor
			// that stores the parent.
			if (m_decl.HasImplicitParent)
			{
				CodeMemberField parent		= new CodeMemberField(m_decl.ImplicitParentType, m_ImplicitParentName);
				decl.Members.Add(parent);
				if (m_decl is CASTStructDecl)
				{
					CodeConstructor parCtor			= new CodeConstructor();
					parCtor.Parameters.Add(new CodeParameterDeclarationExpression(m_decl.ImplicitParentType, "parent"));
					parCtor.Statements.Add(new CodeAssignStatement(new CodeFieldReferenceExpression(null, m_ImplicitParentName), new CodeArgumentReferenceExpression("parent")));
					parCtor.Attributes = MemberAttributes.Public;
					// The single empty snippet argument makes the generator emit a chained call
					// this(), which zero-initializes every struct field before __Parent is
					// assigned.
					parCtor.ChainedConstructorArgs.Add(new CodeSnippetExpression(string.Empty));
					decl.Members.Add(parCtor);
				}
			}

			// The __Base_ forwarding wrappers are added only when the nested conversion set
			// m_bHasMethodAsClass.
			if (declConv.m_bHasMethodAsClass)
			{
				foreach (CodeMemberMethod baseMet in baseMets)
				{
					decl.Members.Add(this.CreateBaseMethod(baseMet));
				}
			}
			// Abstract takes precedence: a type marked both abstract and sealed is emitted
			// abstract only.
			m_decl.TypeDeclaration	= decl;
			decl.TypeAttributes		= m_ClassAttrs;
			if (m_decl.IsAbstract)
				decl.TypeAttributes |= TypeAttributes.Abstract;
			if (m_decl.IsSealed && !m_decl.IsAbstract)
				decl.TypeAttributes |= TypeAttributes.Sealed;


			if (!this.IsNetClass())
				MakeCloneCopy(decl);

			// make constructor for $ file
			if (m_decl is CASTGroupDecl || m_decl is CASTFileDecl)
			{
				CodeConstructor createInitializer	= new CodeConstructor();
				CodeExpressionStatement initcall	= new CodeExpressionStatement(new CodeMethodInvokeExpression(new CodeThisReferenceExpression(),  CASTClassConverter.m_InitMethodName));
				createInitializer.Statements.Add(initcall);
				createInitializer.Attributes		= MemberAttributes.Public;

				// For a file, the base constructor arguments and the file's store, retrieve and
				// record members come from MakeSupportForFile.
				if (m_decl is CASTFileDecl)
					this.MakeSupportForFile(decl, createInitializer, init);
				else
				{
					// Only non-queue groups get serialization (when serializable) and the two
					// extra constructors. In compact mode they also implement
					// ICustomTypeDescriptor.
					if (!(m_decl is CASTQueueDecl))
					{
						if (m_decl is CASTGroupDecl)
						{
							if (((CASTGroupDecl)m_decl).IsSerializable())
								this.MakeSerializationForGroup(decl);
							if (CASTCodeGenerator.GetInstance().GetCompOpt().compact)
								decl.BaseTypes.Add(new ClaCodeTypeReference(typeof(System.ComponentModel.ICustomTypeDescriptor)));
						}

						// make constructor with prefix
						CodeConstructor createInitializerWithPre	= new CodeConstructor();
						// Constructor (string pre) forwards the prefix to the base constructor,
						// then runs init.
						createInitializerWithPre.Parameters.Add(new CodeParameterDeclarationExpression(new ClaCodeTypeReference(typeof(string)), "pre"));
						CodeExpression pre	= new CodeArgumentReferenceExpression("pre");
						createInitializerWithPre.BaseConstructorArgs.Add(pre);
						createInitializerWithPre.Statements.Add(initcall);
						createInitializerWithPre.Attributes		= MemberAttributes.Public;
						decl.Members.Add(createInitializerWithPre);


						// make constructor with prefix, offset and size
						CodeConstructor createInitializerWithPreOffs	= new CodeConstructor();
						createInitializerWithPreOffs.Parameters.Add(new CodeParameterDeclarationExpression(new ClaCodeTypeReference(typeof(string)), "pre"));
						CodeParameterDeclarationExpression par			= new CodeParameterDeclarationExpression(new ClaCodeTypeReference(typeof(uint)), "offset");
						par.Direction									= FieldDirection.Ref;
						createInitializerWithPreOffs.Parameters.Add(par);
						createInitializerWithPreOffs.Parameters.Add(new CodeParameterDeclarationExpression(new ClaCodeTypeReference(typeof(int)), "sz"));
						CodeExpression pre1	= new CodeArgumentReferenceExpression("pre");
						createInitializerWithPreOffs.BaseConstructorArgs.Add(pre1);
						CodeExpression offsPar	= new CodeDirectionExpression(System.CodeDom.FieldDirection.Ref, new CodeArgumentReferenceExpression("offset"));
						createInitializerWithPreOffs.BaseConstructorArgs.Add(offsPar);
						createInitializerWithPreOffs.BaseConstructorArgs.Add(new CodeArgumentReferenceExpression("sz"));
						createInitializerWithPreOffs.Statements.Add(initcall);
						createInitializerWithPreOffs.Attributes		= MemberAttributes.Public;
						decl.Members.Add(createInitializerWithPreOffs);
					}
					// Queues, and any group or file when the compact option is on, override
					// __CLA___GetTypeProperties to return CDataBindingSupport.GenPropertyList(tp).
					if (m_decl is CASTQueueDecl || CASTCodeGenerator.GetInstance().GetCompOpt().compact)
					{
						CodeMemberMethod getProp			= new CodeMemberMethod();
						getProp.Name						= "__CLA___GetTypeProperties";
						getProp.Attributes					= MemberAttributes.Public| MemberAttributes.Override;
						getProp.ReturnType					= new ClaCodeTypeReference(typeof(System.ComponentModel.PropertyDescriptorCollection));
						getProp.Parameters.Add(new CodeParameterDeclarationExpression(typeof(Type), "tp"));
						CodeExpression call					= new CodeMethodInvokeExpression(new ClaCodeTypeReferenceExpression(typeof(Clarion.RTL.CDataBindingSupport)), "GenPropertyList", new CodeExpression[1]{new CodeArgumentReferenceExpression("tp")});
						getProp.Statements.Add(new CodeMethodReturnStatement(call));
						decl.Members.Add(getProp);
					}
				}
					decl.Members.Add(createInitializer);


				// A queue exposes its record through __CLA_RECORD, which casts the m_rec field to
				// the inner group's type. The queue's init method creates that record, passing the
				// queue's PreName.
				if (m_decl is CASTQueueDecl)
				{
					// __CLA___RECORD:
					CodeMemberProperty prop		= new CodeMemberProperty();
					prop.Name					= CASTClassConverter.m_PropRecordName;
					prop.Attributes				= MemberAttributes.Public| MemberAttributes.Final;
					CodeTypeReference tp		= new CodeTypeReference(((CASTQueueDecl)m_decl).GetInnerGroup().Orig_Name);
					prop.Type					= tp;

					CodeFieldReferenceExpression recMem	= new CodeFieldReferenceExpression(null, CASTClassConverter.m_strRecordField);
					prop.GetStatements.Add(new CodeMethodReturnStatement(new CodeCastExpression(tp, recMem)));
					decl.Members.Add(prop);

					CodeObjectCreateExpression createRec	= new CodeObjectCreateExpression(tp);
					createRec.Parameters.Add(new CodePrimitiveExpression(m_decl.PreName));	
					CodeAssignStatement assgnRec			= new CodeAssignStatement(recMem, createRec);
					init.Statements.Add(assgnRec);

					// The record of a procedure-local queue is named through the queue's local class.
					CodeTypeReference enumerType	= new CodeTypeReference(m_decl.ParentObject is CASTProcedureDefinition || m_decl.ParentObject is CASTRoutineDefinition
						? m_decl.CodeGenName + "." + tp.BaseType : FixCol(((CASTQueueDecl)m_decl).GetInnerGroup().FullName));
					MakeEnumerable(decl, enumerType);
				}

				// A group whose parent object is a file or a queue also gets the record-specific
				// members for that owner.
				if (this.IsFileRecord())
					this.MakeFileRecordSupport(decl);
				if (this.IsQueRecord())
					this.MakeQueRecordSupport(decl);
			}

			CASTMethodConverterBase.MakeChecked(init, false);
			CASTMethodConverterBase.MakeChecked(tpInit, false);

			// Attributes are added after all members: prefix, external name, custom attributes,
			// dimensions and class kind.
			if (m_decl.PreName != null)
				this.GenPreAttribute(m_decl.PreName, decl);
	
			this.MakeNameAttribute(m_decl.ExtName, decl);

			CASTDeclarationConverterBase.GenCustomAttributes(m_decl.Attributes, decl.CustomAttributes, true);
			this.MakeDimAttribute(decl);
			MakeClassTypeAttribute(decl);
			// Serializable groups and queues record their offset and element size as attributes;
			// files do not.
			if (m_decl is CASTGroupDecl && m_decl.IsSerializable())
			{
				if (!(m_decl is CASTFileDecl))
					this.MakeOffSizeAttributes(decl);
			}
			// A CodeConstructor stored under TYPECONSTRUCTORADD has its statements copied into the
			// type constructor. The as cast turns a missing or differently typed entry into null,
			// which skips the copy.
			CodeConstructor staticCons	= decl.UserData["TYPECONSTRUCTORADD"] as CodeConstructor;
			if (staticCons != null)
			{
				foreach (CodeStatement stmt in staticCons.Statements)
					tpInit.Statements.Add(stmt);
			}
			return decl;
		}

		/// <summary>
		/// Queue and file are tested before group because both are also groups. Any other kind gets
		/// no ClassType attribute.
		/// </summary>
		private void MakeClassTypeAttribute(CodeTypeDeclaration tp)
		{
			string typeName = "";
			if (m_decl is CASTQueueDecl)
				typeName = "CT_QUEUE";
			else if (m_decl is CASTFileDecl)
				typeName = "CT_FILE";
			else if (m_decl is CASTGroupDecl)
				typeName = "CT_GROUP";
			else
				return;
			CodeAttributeDeclaration attr = CASTDeclarationConverterBase.GenAttributeWithFlags("Clarion.ClassTypeAttribute", typeof(Clarion.EClassType), new string[] { typeName }); 
			tp.CustomAttributes.Add(attr);
		}

		/// <summary>
		/// Adds Clarion.Pre with the prefix string as its only argument.
		/// </summary>
		private void GenPreAttribute(string pre, CodeTypeDeclaration typeDecl)
		{
			CodeAttributeDeclaration decl	= new CodeAttributeDeclaration(new ClaCodeTypeReference("Clarion.Pre"));
			CodePrimitiveExpression prim	= new CodePrimitiveExpression(pre);
			decl.Arguments.Add(new CodeAttributeArgument(prim));
			typeDecl.CustomAttributes.Add(decl);
		}

		/// <summary>
		/// Reads the group's offset and element size through its IASTFileField view and stores them
		/// in ClaGroupOffset and ClaGroupSize attributes.
		/// </summary>
		private void MakeOffSizeAttributes(CodeTypeDeclaration typeDecl)
		{
			IASTFileField decl				= m_decl;
			CodeAttributeDeclaration decl1	= new CodeAttributeDeclaration(new CodeTypeReference(typeof(Clarion.ClaGroupOffsetAttribute)));
			CodePrimitiveExpression prim1	= new CodePrimitiveExpression(decl.GetGroupOffset());
			decl1.Arguments.Add(new CodeAttributeArgument(prim1));
			typeDecl.CustomAttributes.Add(decl1);
			CodeAttributeDeclaration decl2	= new CodeAttributeDeclaration(new CodeTypeReference(typeof(Clarion.ClaGroupSizeAttribute)));
			CodePrimitiveExpression prim2	= new CodePrimitiveExpression(decl.GetElemSize());
			decl2.Arguments.Add(new CodeAttributeArgument(prim2));
			typeDecl.CustomAttributes.Add(decl2);
		}

		/// <summary>
		/// For DIM(3,4), this produces ArrDims(3,4). If any dimension expression is null or does
		/// not evaluate to a value, the method returns before adding the attribute, so no partial
		/// ArrDims is emitted.
		/// </summary>
		private void MakeDimAttribute(CodeTypeDeclaration tp)
		{
			if (m_decl.Dimensions == 0)
				return;
			CodeAttributeDeclaration decl	= new CodeAttributeDeclaration(new ClaCodeTypeReference("Clarion.ArrDims"));
			foreach(CASTExpression expr in m_decl.DimensionsValues)
			{
				if (expr == null)
					return;
				object val	= expr.Evaluate();
				if (val == CASTExpression.NotAValue)
					return;
				int iVal	= Clarion.RTLSupport.CastObjectToInt(val);
				CodePrimitiveExpression prim = new CodePrimitiveExpression(iVal);
				decl.Arguments.Add(new CodeAttributeArgument(prim));
			}
			tp.CustomAttributes.Add(decl);
        }

		/// <summary>
		/// True only for a group declared directly inside a queue, i.e. a queue's record.
		/// </summary>
		public bool IsQueRecord()
		{
			if (! (m_decl is CASTGroupDecl))
				return false;
			return (m_decl.ParentObject is CASTQueueDecl);
		}

		/// <summary>
		/// True only for a group declared directly inside a file, i.e. a file's record.
		/// </summary>
		public bool IsFileRecord()
		{
			if (! (m_decl is CASTGroupDecl))
				return false;
			return (m_decl.ParentObject is CASTFileDecl);
        }

		/// <summary>
		/// Declares a static string[] initialized by an empty array-create expression. Its
		/// Initializers collection is stored under FLDNAMESINITILIZER, so field names can be
		/// appended to it later, and the names become the array elements in emitted order. It also
		/// declares a static Hashtable for external field names.
		/// </summary>
		private void AddFldNames(CodeTypeDeclaration decl)
		{
			CodeTypeReference typeName				= new CodeTypeReference(new ClaCodeTypeReference(typeof(string)), 1);
			CodeMemberField fldNamesDecl			= new CodeMemberField(typeName, m_fldNamesName);
			fldNamesDecl.Attributes					= MemberAttributes.Public | MemberAttributes.Static ;
			CodeArrayCreateExpression	createArr	= new CodeArrayCreateExpression(typeName, new CodeExpression[]{}); // length is unknown
			decl.UserData["FLDNAMESINITILIZER"] = createArr.Initializers;
			fldNamesDecl.InitExpression				= createArr;
			decl.Members.Add(fldNamesDecl);
			CodeMemberField fldExtNamesDecl			= new CodeMemberField(new ClaCodeTypeReference(typeof(Hashtable)), m_fldExtNamesName);
			CodeExpression createFldExtNames		= new CodeObjectCreateExpression(new ClaCodeTypeReference(typeof(Hashtable)));
			fldExtNamesDecl.InitExpression			= createFldExtNames;
			fldExtNamesDecl.Attributes				= MemberAttributes.Public | MemberAttributes.Static ;
			decl.Members.Add(fldExtNamesDecl);
		}

		/// <summary>
		/// Declares a public CFile field and an override of __CLA____GetFile that returns it.
		/// MakeSupportForFile fills the field from the file's init method with the file itself.
		/// </summary>
		private void MakeFileRecordSupport(CodeTypeDeclaration typeDecl)
		{
			// should stay public, because we need the File initialized whenever the record is accessed
			CodeMemberField fldDecl			= new CodeMemberField(typeof(Clarion.CFile), m_File);
			fldDecl.Attributes				= MemberAttributes.Public;
			CodeMemberMethod meth			= new CodeMemberMethod();
			meth.Name						= CASTClassConverter.m_GetFile;
			meth.Attributes					= MemberAttributes.Public | MemberAttributes.Override;
			meth.ReturnType					= new ClaCodeTypeReference(m_FileBaseName);
			CodeMethodReturnStatement ret	= new CodeMethodReturnStatement(new CodeFieldReferenceExpression(null, m_File));
			meth.Statements.Add(ret);
			typeDecl.Members.Add(fldDecl);
			typeDecl.Members.Add(meth);
		}

		/// <summary>
		/// Makes a queue record implement IQRecord with a compare method, an int aux-key field with
		/// public getter and setter, and __CLA___Clone and __CLA___CopyFrom. Clone and copy-from
		/// forward to the group's __CLA____Clone and __CLA_CopyFrom; copy-from casts its argument
		/// to CGroup first.
		/// </summary>
		private void MakeQueRecordSupport(CodeTypeDeclaration typeDecl)
		{
			this.MakeCompareForQueRecord(typeDecl);

			ClaCodeTypeReference queInfType	= new ClaCodeTypeReference("Clarion.IQRecord");
			typeDecl.BaseTypes.Add(queInfType);
			CodeMemberField auxKeyDecl		= new CodeMemberField(typeof(int), m_AuxKey);
			typeDecl.Members.Add(auxKeyDecl);
			CodeFieldReferenceExpression auxKeyRef = new CodeFieldReferenceExpression(null, m_AuxKey);
			CodeMemberMethod setAuxKey		= new CodeMemberMethod();
			setAuxKey.Name					= "__CLA___SetAuxKey";
			setAuxKey.Parameters.Add(new CodeParameterDeclarationExpression(typeof(int), m_AuxKeyParam));
			setAuxKey.Statements.Add(new CodeAssignStatement(auxKeyRef, new CodeArgumentReferenceExpression(m_AuxKeyParam)));
			CodeMemberMethod getAuxKey		= new CodeMemberMethod();
			getAuxKey.Name					= "__CLA___GetAuxKey";
			getAuxKey.ReturnType			= new ClaCodeTypeReference(typeof(int));
			getAuxKey.Statements.Add(new CodeMethodReturnStatement(auxKeyRef));
			setAuxKey.Attributes			= MemberAttributes.Public|MemberAttributes.Final;
			getAuxKey.Attributes			= MemberAttributes.Public|MemberAttributes.Final;
			typeDecl.Members.Add(setAuxKey);
			typeDecl.Members.Add(getAuxKey);

			CodeMemberMethod implClone		= new CodeMemberMethod();
			implClone.Name					= "__CLA___Clone";
			implClone.Attributes			= MemberAttributes.Public|MemberAttributes.Final;
			implClone.ImplementationTypes.Add(queInfType);
			implClone.ReturnType			= queInfType;
			CodeMethodInvokeExpression mCall= new CodeMethodInvokeExpression(null, CASTClassConverter.m_GroupCloneName);
			implClone.Statements.Add(new CodeMethodReturnStatement(new CodeCastExpression(queInfType, mCall)));
			typeDecl.Members.Add(implClone);

			CodeMemberMethod implCopy		= new CodeMemberMethod();
			implCopy.Name					= "__CLA___CopyFrom";
			implCopy.Attributes				= MemberAttributes.Public|MemberAttributes.Final;
			implCopy.ImplementationTypes.Add(queInfType);
			CodeParameterDeclarationExpression par	= new CodeParameterDeclarationExpression(queInfType, CASTClassConverter.m_CloneGroupVar);
			CodeArgumentReferenceExpression cloneGrp= new CodeArgumentReferenceExpression(CASTClassConverter.m_CloneGroupVar);
			implCopy.Parameters.Add(par);
			ClaCodeTypeReference gType			= new ClaCodeTypeReference("Clarion.CGroup");
			CodeCastExpression toIClaClass		= new CodeCastExpression(gType, cloneGrp);
			CodeMethodInvokeExpression parCpy	= new CodeMethodInvokeExpression(null, CASTClassConverter.m_GroupCopyFromName, toIClaClass);
			implCopy.Statements.Add(new CodeExpressionStatement(parCpy));
			typeDecl.Members.Add(implCopy);
		}

		/// <summary>
		/// Passes the file-info bytes to the base constructor as a byte array literal, followed by
		/// three static ClaString fields for the name, owner and driver string.
		/// </summary>
		private void MakeSupportForFile(CodeTypeDeclaration typeDecl, CodeConstructor ctor, CodeMemberMethod init)
		{
			CASTFileDecl fileDecl			= (CASTFileDecl)m_decl;
			CFileInfo fileInfo				= fileDecl.FileInfo;
			byte[] srcData					= fileInfo.m_arrFileInfo;
			CodeArrayCreateExpression bytes = new CodeArrayCreateExpression(typeof(System.Byte));
			foreach (byte val in srcData)
				bytes.Initializers.Add(new CodePrimitiveExpression(val));

			CodeMemberField claNameFldDecl		= new CodeMemberField(typeof(Clarion.ClaString), m_ClaName);
			claNameFldDecl.Attributes			= MemberAttributes.Public| MemberAttributes.Static;
			CodeMemberField claOwnerFldDecl		= new CodeMemberField(typeof(Clarion.ClaString), m_ClaOwner);
			claOwnerFldDecl.Attributes			= MemberAttributes.Public| MemberAttributes.Static;
			CodeMemberField claDriverFldDecl	= new CodeMemberField(typeof(Clarion.ClaString), m_ClaDriverString);
			claDriverFldDecl.Attributes			= MemberAttributes.Public| MemberAttributes.Static;
			typeDecl.Members.Add(claNameFldDecl);
			typeDecl.Members.Add(claOwnerFldDecl);
			typeDecl.Members.Add(claDriverFldDecl);
			ctor.BaseConstructorArgs.Add(bytes);
			ctor.BaseConstructorArgs.Add(new CodeFieldReferenceExpression(null, m_ClaName));
			ctor.BaseConstructorArgs.Add(new CodeFieldReferenceExpression(null, m_ClaOwner));
			ctor.BaseConstructorArgs.Add(new CodeFieldReferenceExpression(null, m_ClaDriverString));

			// The store and retrieve overrides serialize the record starting at offset 0 and share
			// one buffer parameter object. __CLA_GetRecord returns the record field.
			CodeMemberMethod fileOp				= new CodeMemberMethod();
			fileOp.Attributes					= MemberAttributes.Public | MemberAttributes.Override;
			fileOp.Name							= m_FileSererName;
			CodeMemberMethod fileRd				= new CodeMemberMethod();
			fileRd.Attributes					= MemberAttributes.Public | MemberAttributes.Override;
			fileRd.Name							= m_FileDeSererName;
			CodeMemberMethod getRecord			= new CodeMemberMethod();
			getRecord.Attributes				= MemberAttributes.Public | MemberAttributes.Override;
			getRecord.Name						= m_FileGetRecordName;
			getRecord.ReturnType				= new ClaCodeTypeReference("Clarion.CGroup");
			CodeParameterDeclarationExpression buf	= new CodeParameterDeclarationExpression(new ClaCodeTypeReference(m_BufTypeName), CASTClassConverter.m_BufName);
			fileOp.Parameters.Add(buf);
			fileRd.Parameters.Add(buf);

			CASTGroupDecl grp					= (CASTGroupDecl)((IASTFile)m_decl).GetRecord();
			CodeFieldReferenceExpression recField	= new CodeFieldReferenceExpression(null, grp.GetClassVarName());
			getRecord.Statements.Add(new CodeMethodReturnStatement(recField));

			CodeExpression buffer				= new CodeArgumentReferenceExpression(CASTClassConverter.m_BufName);

			CodeExpression initialOffset		= new CodePrimitiveExpression(0);

			CodeMethodInvokeExpression serCall			= new CodeMethodInvokeExpression(recField, CASTClassConverter.m_SererName, buffer, initialOffset);
			CodeMethodInvokeExpression deserCall		= new CodeMethodInvokeExpression(recField, CASTClassConverter.m_DeSererName, buffer, initialOffset);

			fileOp.Statements.Add(new CodeExpressionStatement(serCall));
			fileRd.Statements.Add(new CodeExpressionStatement(deserCall));

			typeDecl.Members.Add(fileOp);
			typeDecl.Members.Add(fileRd);
			typeDecl.Members.Add(getRecord);

			// The file's init method first points the record's file field at this file, then
			// clears the record with RTLProcs.CLEAR. After that, the file is made enumerable over
			// its record type.
			string recName						= ((CASTFileDecl)m_decl).GetRecord().GetClassVarName();
			CodeAssignStatement assign			= new CodeAssignStatement(new CodeFieldReferenceExpression(new CodeFieldReferenceExpression(null, recName), CASTClassConverter.m_File), new CodeThisReferenceExpression());
			init.Statements.Add(assign);

			ClaCodeTypeReferenceExpression typeClas	= new ClaCodeTypeReferenceExpression(typeof(Clarion.RTLProcs));
			string methodName					= "CLEAR";
			CodeExpression[] pars				= new CodeExpression[1]{new CodeFieldReferenceExpression(null, recName)};
			CodeMethodInvokeExpression clear	= new CodeMethodInvokeExpression(typeClas, methodName, pars);
			init.Statements.Add(new CodeExpressionStatement(clear));
			MakeEnumerable(typeDecl, new CodeTypeReference(FixCol(grp.FullName)));
        }

        /// <summary>
        /// Replaces every colon in a type name, e.g. A:B becomes A__CLN__B, so the name can be used
        /// in a C# type reference.
        /// </summary>
        private string FixCol(string name)
        {
            return name.Replace(":", "__CLN__");
        }

        /// <summary>
        /// Adds the type's own generic parameters as arguments of the record type, so queue
        /// Q&lt;T&gt; with record R yields IEnumerable&lt;R&lt;T&gt;&gt;. The passed reference
        /// object itself is modified. GetEnumerator is marked new and wraps base.GetEnumerator() in
        /// RTLSupport.GetTypedEnumerator&lt;R&gt;.
        /// </summary>
        private void MakeEnumerable(CodeTypeDeclaration typeDecl, CodeTypeReference tpRec)
        {
            foreach (CodeTypeParameter tpPar in typeDecl.TypeParameters)
                tpRec.TypeArguments.Add(new CodeTypeReference(tpPar.Name));
            string tpIEnumerableName         = "System.Collections.Generic.IEnumerable";
            CodeTypeReference metRecEnumerab = new CodeTypeReference(tpIEnumerableName, tpRec);
            metRecEnumerab.Options           = CodeTypeReferenceOptions.GlobalReference;
            string tpIEnumeratorName         = "System.Collections.Generic.IEnumerator";
            CodeTypeReference methRecEnumer  = new CodeTypeReference(tpIEnumeratorName, tpRec);
            methRecEnumer.Options            = CodeTypeReferenceOptions.GlobalReference;
            typeDecl.BaseTypes.Add(metRecEnumerab);
            CodeMemberMethod getEnum         = new CodeMemberMethod();
            getEnum.Name                     = "GetEnumerator";
            getEnum.Attributes               = MemberAttributes.Public| MemberAttributes.New;
            getEnum.ReturnType               = methRecEnumer;
            CodeMethodInvokeExpression base1 = new CodeMethodInvokeExpression(new CodeBaseReferenceExpression(), "GetEnumerator");
            CodeTypeReferenceExpression rtl = new CodeTypeReferenceExpression("Clarion.RTLSupport");
            string generMethodName = "GetTypedEnumerator";
            CodeMethodInvokeExpression typeEnum = new CodeMethodInvokeExpression(rtl, generMethodName, new CodeExpression[] { base1 });
            typeEnum.Method.TypeArguments.Add(tpRec);
            getEnum.Statements.Add(new CodeMethodReturnStatement(typeEnum));
            typeDecl.Members.Add(getEnum);
        }

        /// <summary>
        /// A parent that is System.Object counts as no parent.
        /// </summary>
        public static bool HasParent(CASTClassDecl decl)
        {
            if (decl.Parent == null)
                return false;
            string parTypeName	= decl.Parent.DotNetName();
            if (parTypeName == "System.Object")
                return false;
            return true;
        }

        private bool HasParent()
        {
            return HasParent(m_decl);
        }

        /// <summary>
        /// Decides whether the parent is outside the Clarion class model. A non-imported parent
        /// follows its IsNetClass flag. Imported CGroup and CQueue count as Clarion. Any other
        /// imported parent counts as Clarion only when its interface table contains the upper-case
        /// key CLARION.ICLACLASS, and a null table counts as non-Clarion.
        /// </summary>
        public static bool IsNotClaParent(CASTClassDecl decl)
        {
            if (!HasParent(decl))
                return false;
            CASTClassDecl parDecl	= decl.Parent.ClassDecl;
            if (parDecl == null)
                return false;
            if (!parDecl.Imported)
                return parDecl.IsNetClass;
            string name	= parDecl.FullName;
            if (name == "Clarion.CGroup")
                return false;
            if (name == "Clarion.CQueue")
                return false;
            Hashtable ifaces = parDecl.GetInterfaces();
            if (ifaces == null)
                return true;
            return ! ifaces.Contains("CLARION.ICLACLASS");
        }

        /// <summary>
        /// A non-imported parent that is not a group returns true. For imported or group parents,
        /// the result is whether the interface table has the key SYSTEM.IDISPOSABLE, and false when
        /// there is no table.
        /// </summary>
        public static bool IsBaseDisposable(CASTClassDecl decl)
        {
            if (!HasParent(decl))
                return false;
            CASTClassDecl parDecl	= decl.Parent.ClassDecl;
            if (parDecl == null)
                return false;
            if (!(parDecl.Imported || parDecl is CASTGroupDecl))
                return true;
            Hashtable ifaces = parDecl.GetInterfaces();
            if (ifaces == null)
                return false;
            return ifaces.Contains("SYSTEM.IDISPOSABLE");
        }

        private bool IsNotClaParent()
        {
            return IsNotClaParent(m_decl);
        }

		/// <summary>
		/// Generates copy-from for every Clarion-style type and __CLA____Clone for plain groups.
		/// Plain groups name copy-from ___CLA_CopyFrom with three underscores, while other kinds
		/// use __CLA_CopyFrom. Groups and queues override it; classes and files make it final.
		/// </summary>
		private void MakeCloneCopy(CodeTypeDeclaration typeDecl)
		{
			bool bIsFile	= m_decl is CASTFileDecl;
			bool bIsQueue	= m_decl is CASTQueueDecl;
			bool bIsGroup	= m_decl is CASTGroupDecl && !bIsFile && !bIsQueue;
			bool hasPar		= bIsGroup || HasParent();
			bool notClaPar	= IsNotClaParent();

			// initialize overrides
			CodeMemberMethod copyFromOverride	= new CodeMemberMethod();
			CodeMemberMethod cloneOverride		= new CodeMemberMethod();

			if (bIsGroup || bIsQueue)
				copyFromOverride.Attributes	=  MemberAttributes.Public| MemberAttributes.Override;
			else
				copyFromOverride.Attributes	=  MemberAttributes.Public| MemberAttributes.Final;
			string copyFromName					= bIsGroup ? "___CLA_CopyFrom" : CASTClassConverter.m_GroupCopyFromName;
			copyFromOverride.Name				= copyFromName;

			cloneOverride.Attributes			= MemberAttributes.Public| MemberAttributes.Override;
			cloneOverride.Name					= CASTClassConverter.m_GroupCloneName;
			cloneOverride.ReturnType			= new ClaCodeTypeReference("Clarion.CGroup");


			// The type's own reference with global:: removed is used for the clone variable and
			// for the casts of the base clone result and the copy-from argument.
			CodeTypeReference oType				= CASTTypeConverter.ConvertType(m_decl.MakeType(m_decl.MakeVirtualContext()));
			oType.Options						&= ~CodeTypeReferenceOptions.GlobalReference;

			CodeVariableDeclarationStatement cloneVarDecl	= new CodeVariableDeclarationStatement(oType, CASTClassConverter.m_CloneGroupVar);
			CodeMethodInvokeExpression mInv		= new CodeMethodInvokeExpression(new CodeBaseReferenceExpression(), CASTClassConverter.m_GroupCloneName);
			CodeCastExpression cExpr			= new CodeCastExpression(oType, mInv);
			cloneVarDecl.InitExpression			= cExpr;
			cloneOverride.Statements.Add(cloneVarDecl);
			CodeMethodReturnStatement cloneRet	= new CodeMethodReturnStatement(new CodeVariableReferenceExpression(CASTClassConverter.m_CloneGroupVar));

			copyFromOverride.Parameters.Add(new CodeParameterDeclarationExpression(new ClaCodeTypeReference("System.Object"), CASTClassConverter.m_CopyFromParam));

            // Files and types whose parent is not a Clarion class get a copy-from that only throws
            // NotSupportedException, and no clone.
            if (bIsFile || notClaPar)
            {
                CodeThrowExceptionStatement throws = new CodeThrowExceptionStatement(
                    new CodeObjectCreateExpression(new ClaCodeTypeReference("System.NotSupportedException")));
                copyFromOverride.Statements.Add(throws);
                typeDecl.Members.Add(copyFromOverride);
                return;
            }

			CodeVariableDeclarationStatement copyVar	= new CodeVariableDeclarationStatement(oType, CASTClassConverter.m_CopyFromVar);
			CodeArgumentReferenceExpression parFrom		= new CodeArgumentReferenceExpression(CASTClassConverter.m_CopyFromParam);
			CodeCastExpression pCast					= new CodeCastExpression(oType ,parFrom);
			copyVar.InitExpression						= pCast;
			copyFromOverride.Statements.Add(copyVar);

			// Plain groups always call the base copy-from first; other types do so only when they
			// have a real parent. Base fields are therefore copied before this type's fields.
			if (hasPar)
			{
				CodeExpression baseObj	= new CodeBaseReferenceExpression();
				CodeMethodInvokeExpression isGroup	= new CodeMethodInvokeExpression(baseObj, copyFromName, parFrom);
				copyFromOverride.Statements.Add(new CodeExpressionStatement(isGroup));
			}

			// Clone starts as the base clone cast to this type. Per-field statements are then
			// appended to both methods, and clone ends by returning the copy.
			this.GenCloneCopy(cloneOverride.Statements, copyFromOverride.Statements);
			cloneOverride.Statements.Add(cloneRet);

			if (bIsGroup)
				typeDecl.Members.Add(cloneOverride);
			typeDecl.Members.Add(copyFromOverride);
		}


		/// <summary>
		/// Generates int __CLA___Compare(IQRecord grp, int idx), which casts grp to the record type
		/// as oGrp and then jumps to the comparison for field id idx.
		/// </summary>
		private void MakeCompareForQueRecord(CodeTypeDeclaration typeDecl)
		{
			CodeMemberMethod compare		= new CodeMemberMethod();
			ClaCodeTypeReference interfType	= new ClaCodeTypeReference("Clarion.IQRecord");
			compare.Name					= "__CLA___Compare";
			compare.Attributes				= MemberAttributes.Public| MemberAttributes.Final;
			compare.ImplementationTypes.Add(interfType);
			compare.ReturnType				= new ClaCodeTypeReference(typeof(System.Int32));
			CodeParameterDeclarationExpression pGrp		= new CodeParameterDeclarationExpression(interfType, CASTClassConverter.m_CompareGrpParam);
			CodeArgumentReferenceExpression parGrp		= new CodeArgumentReferenceExpression(CASTClassConverter.m_CompareGrpParam);
			CodeParameterDeclarationExpression pIdx		= new CodeParameterDeclarationExpression(typeof(System.Int32), CASTClassConverter.m_CompareIdxParam);
			compare.Parameters.Add(pGrp);
			compare.Parameters.Add(pIdx);
			CodeTypeReference queType					= new CodeTypeReference(((CASTGroupDecl)m_decl).Orig_Name);
			CodeVariableDeclarationStatement castGrpDecl= new CodeVariableDeclarationStatement(queType, CASTClassConverter.m_CompareGrpVar);
			castGrpDecl.InitExpression					= new CodeCastExpression(queType, parGrp);
			compare.Statements.Add(castGrpDecl);

			GenCompare(compare.Statements);

			typeDecl.Members.Add(compare);

			// Also declares a static Hashtable of path-to-id entries. The type constructor fills
			// it with one Add(path, id) call per entry of GetNameToIDTable.
			CodeMemberField pathTableFldDecl		= new CodeMemberField(new ClaCodeTypeReference(typeof(Hashtable)), m_fldExtNamesIDName);
			CodeExpression createFldExtNames		= new CodeObjectCreateExpression(typeof(Hashtable));
			pathTableFldDecl.InitExpression			= createFldExtNames;
			pathTableFldDecl.Attributes				= MemberAttributes.Public | MemberAttributes.Static ;
			typeDecl.Members.Add(pathTableFldDecl);
			CodeExpression pathTableIDRef			= new CodeFieldReferenceExpression(null, m_fldExtNamesIDName);
			Hashtable pathTable						= ((CASTGroupDecl)m_decl).GetNameToIDTable();
			CodeTypeConstructor tpCtor				= (CodeTypeConstructor)typeDecl.UserData["TYPECONSTRUCTOR"];
			foreach (string path in pathTable.Keys)
			{
				int id								= (int)pathTable[path];
				CodePrimitiveExpression exprPath	= new CodePrimitiveExpression(path);
				CodePrimitiveExpression exprID		= new CodePrimitiveExpression(id);
				CodeMethodInvokeExpression addMet	= new CodeMethodInvokeExpression(pathTableIDRef, "Add", new CodeExpression[]{exprPath, exprID});
				tpCtor.Statements.Add(new CodeExpressionStatement(addMet));
			}
		}

		/// <summary>
		/// Builds a switch snippet that sends each known id to its label, e.g. ids 1 and 3 give
		/// case 1: goto lbl1; case 3: goto lbl3;. Any other idx throws ArgumentOutOfRangeException.
		/// </summary>
		private void GenCase(ArrayList arrIdxs, CodeSnippetStatement stmtCase)
		{
			string snippetCase = "    switch(idx){\n";
			foreach(int pathIdx in arrIdxs)
			{
				snippetCase	+= "          case " + pathIdx.ToString() + ":\n";
				snippetCase	+= "                 goto " + m_LblPrefix + pathIdx.ToString() + ";\n";
			}
			snippetCase	+= "          default:\n";
			snippetCase	+= "          throw new System.ArgumentOutOfRangeException();\n";
			snippetCase	+= "}\n";
			stmtCase.Value= snippetCase;
		}

		private void GenCompare(CodeStatementCollection compare)
		{
			CASTGroupDecl grp			= (CASTGroupDecl)m_decl;
			Hashtable pathDecls			= grp.GetPathToIDTable();
			ArrayList arrIdxs			= new ArrayList();
			// The switch snippet is added before any labeled block so it runs first; its text is
			// filled in only after the loop has collected every id.
			CodeSnippetStatement stmtCase	= new CodeSnippetStatement();
			compare.Add(stmtCase);
			foreach (CASTQueueSupport.CASTPath path in pathDecls.Keys)
			{
				int pathIdx		= (int)pathDecls[path];
				GenCompareSimple(path, pathIdx, compare);
				arrIdxs.Add(pathIdx);
			}
			this.GenCase(arrIdxs, stmtCase); // indidual indices
		}

		/// <summary>
		/// Each block is a label lbl&lt;id&gt; followed by a return, so no block falls into the
		/// next. The field is compared on this record against the same field on oGrp.
		/// </summary>
		private void GenCompareSimple(CASTQueueSupport.CASTPath path, int idx, CodeStatementCollection compare)
		{
			EClarType clarType			= path.GetClarType();
			compare.Add(new CodeLabeledStatement(m_LblPrefix + idx.ToString(),  new CodeSnippetStatement(string.Empty)));
			CodeFieldReferenceExpression refThis	= path.GenFldRef(null);
			CodeFieldReferenceExpression refOther	= path.GenFldRef(new CodeVariableReferenceExpression(m_CompareGrpVar));
			switch (clarType)
			{
				// Strings compare through ToString().CompareTo, which is String.CompareTo with its
				// culture-sensitive ordering.
				case EClarType.CLASTRING:
				{
					CodeMethodInvokeExpression meth1		= new CodeMethodInvokeExpression(refThis, "ToString");
					CodeMethodInvokeExpression meth2		= new CodeMethodInvokeExpression(refOther, "ToString");
					CodeMethodInvokeExpression meth		= new CodeMethodInvokeExpression(meth1, "CompareTo", meth2);
					compare.Add(new CodeMethodReturnStatement(meth));
					break;
				}
				case EClarType.DATE:
				case EClarType.TIME:
				{
					CodeCastExpression thisDate		= new CodeCastExpression(typeof(System.DateTime), refThis);
					CodeCastExpression otherDate	= new CodeCastExpression(typeof(System.DateTime), refOther);
					CodeMethodInvokeExpression mInv	= new CodeMethodInvokeExpression(thisDate, "CompareTo", otherDate);
					compare.Add(new CodeMethodReturnStatement(mInv));
					break;
				}
				// Groups are converted to ClaString through RTLGroupSupport and compared as text.
				case EClarType.GROUP:
				{
					ClaCodeTypeReferenceExpression clr	= new ClaCodeTypeReferenceExpression("Clarion.RTLGroupSupport");
					string gMethName				= "CastClarion_CGroupToClarion_ClaString";
					CodeMethodInvokeExpression invToStr1	= new CodeMethodInvokeExpression(new CodeMethodInvokeExpression(clr, gMethName, refThis), "ToString");
					CodeMethodInvokeExpression invToStr2	= new CodeMethodInvokeExpression(new CodeMethodInvokeExpression(clr, gMethName, refOther), "ToString");
					CodeMethodInvokeExpression meth			= new CodeMethodInvokeExpression(invToStr1, "CompareTo", invToStr2);
					compare.Add(new CodeMethodReturnStatement(meth));
					break;
				}
				// Other types are boxed and compared through IComparable.CompareTo.
				default:
				{
					CodeCastExpression thisIComp	= new CodeCastExpression(typeof(System.IComparable), new CodeCastExpression(typeof(object), refThis));
					CodeMethodInvokeExpression mInv	= new CodeMethodInvokeExpression(thisIComp, "CompareTo", refOther);
					compare.Add(new CodeMethodReturnStatement(mInv));
					break;
				}
			}
		}

		/// <summary>
		/// Static and threaded members are skipped, and so are nested groups that are TypeOnly.
		/// Inside a queue, a nested group is handled as the m_rec record, and only when the queue's
		/// parent is exactly Clarion.CQueue. Declarations that are neither variables nor groups are
		/// ignored.
		/// </summary>
		private void GenCloneCopy(CodeStatementCollection clone, CodeStatementCollection copyfrom)
		{
			if (m_decl.DeclarationsExists)
			{
				foreach (CASTDeclaration fldDecl in m_decl.Declarations.Items)
				{ 
					string fldName = null;
					if (fldDecl.IsStatic || fldDecl.Threaded)
						continue;
					if (fldDecl is CASTVariableDecl)
					{
						CASTVariableDecl varDecl		= (CASTVariableDecl)fldDecl;
						fldName							= varDecl.Orig_Name;
						CodeTypeReference gType		= new ClaCodeTypeReference(varDecl.Type.DotNetName());
						GenCloneCopyGn(fldName, varDecl.Type.InternalType, gType, varDecl.Type.IsReference, varDecl.Type.IsArrayReference, varDecl.Type.Dimensions, 0, clone, copyfrom);
					}
					else if (fldDecl is CASTGroupDecl)
					{
						CASTGroupDecl grpDecl			= (CASTGroupDecl)fldDecl;
						if (grpDecl.TypeOnly)
							continue;
						if (m_decl is CASTQueueDecl)
						{
							if (m_decl.Parent.DotNetName() != "Clarion.CQueue")
								continue;
							fldName							= CASTClassConverter.m_strRecordField;
						}
						else
							fldName							= grpDecl.GetClassVarName();
						CodeTypeReference gType		= new CodeTypeReference(grpDecl.Orig_Name);
						GenCloneCopyGn(fldName, EClarType.GROUP, gType, false, false, (grpDecl).Dimensions, 0, clone, copyfrom);
					}
				}
			}
		}

		/// <summary>
		/// Emits clone and copy-from statements for one member, recursing once per array dimension.
		/// For dims 2 the clone gets grp.f = (T[,])f.Clone(), then a loop over idx0 and an inner
		/// loop over idx1, and in the loop body each element is cloned into grp.f[idx0,idx1].
		/// Copy-from gets the same loops, filling f from grFrom.f.
		/// </summary>
		private void GenCloneCopyGn(string fldName, EClarType tp, CodeTypeReference cdTp, bool bIsReference, bool bIsArrRef, int dims, int lvl, CodeStatementCollection clone, CodeStatementCollection copyfrom)
		{
			CodeVariableReferenceExpression grRef= new CodeVariableReferenceExpression(m_CloneGroupVar);
			CodeVariableReferenceExpression fromRef	= new CodeVariableReferenceExpression(m_CopyFromVar);
			CodeFieldReferenceExpression toRef	= new CodeFieldReferenceExpression(null, fldName);
			CodeFieldReferenceExpression grpRef	= new CodeFieldReferenceExpression(grRef, fldName);
			CodeFieldReferenceExpression fromReference	= new CodeFieldReferenceExpression(fromRef, fldName);


			// An array reference only gets a copy-from assignment of the reference, and no clone
			// statement.
			if (bIsArrRef)
			{
				GenCopyFromSimple(toRef, fromReference, tp, true, copyfrom);
				return;
			}
			if (lvl == 0)
			{
				if (dims == 0)
				{	
					this.GenCloneSimple(grpRef, toRef, tp, cdTp, bIsReference, clone);
					this.GenCopyFromSimple(toRef, fromReference, tp, bIsReference, copyfrom);
                    return;
				}
				else
				{
					// The array is first copied with Array.Clone so the clone owns its own array;
					// the loop emitted below then replaces the elements that need a deep copy.
					CodeMethodInvokeExpression clClone		= new CodeMethodInvokeExpression(toRef, "Clone");
                    CodeTypeReference arrRef			    = new CodeTypeReference(cdTp, dims);
					clone.Add(new CodeAssignStatement(grpRef, new CodeCastExpression(arrRef, clClone)));
				}
			}
			else if (dims == lvl)
			{
				CodeArrayIndexerExpression arrExpT	= new CodeArrayIndexerExpression(toRef);
				CodeArrayIndexerExpression arrExpG  = new CodeArrayIndexerExpression(grpRef);
				CodeArrayIndexerExpression arrExpF  = new CodeArrayIndexerExpression(fromReference);
				for (int i = 0; i < dims; i++)
				{
					string idx					= CASTClassConverter.m_IdxPrefix + i.ToString();
					CodeVariableReferenceExpression idxRef	= new CodeVariableReferenceExpression(idx);
					arrExpT.Indices.Add(idxRef);
					arrExpG.Indices.Add(idxRef);
					arrExpF.Indices.Add(idxRef);
				}
				this.GenCloneSimple(arrExpG, arrExpT, tp, cdTp, bIsReference, clone);
				this.GenCopyFromSimple(arrExpT, arrExpF, tp, bIsReference, copyfrom);
                return;
			}
			// Each level loops idx<lvl> from 0 up to and including the member's
			// GetUpperBound(lvl). The same loop header objects are emitted into both the clone and
			// the copy-from bodies.
			string idx1								= CASTClassConverter.m_IdxPrefix + lvl.ToString();
			CodeExpression idxRef1					= new CodeVariableReferenceExpression(idx1);
			CodeFieldReferenceExpression bounds		= toRef;
			string methodName						= "GetUpperBound";
			CodeExpression dimRef					= new CodeMethodInvokeExpression(bounds, methodName, new CodePrimitiveExpression(lvl));
			CodeVariableDeclarationStatement decl1	= new CodeVariableDeclarationStatement(typeof(int), idx1, new CodePrimitiveExpression(0));
			CodeAssignStatement inc1				= new CodeAssignStatement(idxRef1, new CodeBinaryOperatorExpression(idxRef1, CodeBinaryOperatorType.Add, new CodePrimitiveExpression(1)));
			CodeExpression check1					= new CodeBinaryOperatorExpression(idxRef1, CodeBinaryOperatorType.LessThanOrEqual, dimRef);
			CodeIterationStatement loop				= new CodeIterationStatement(decl1, check1, inc1);
			CodeIterationStatement loopFrom			= new CodeIterationStatement(decl1, check1, inc1);
			clone.Add(loop);
			copyfrom.Add(loopFrom);
			GenCloneCopyGn(fldName, tp, cdTp, bIsReference, bIsArrRef, dims, lvl + 1, loop.Statements, loopFrom.Statements);
		}


		/// <summary>
		/// Non-reference groups are cloned through __CLA____Clone, string kinds through Clone cast
		/// to ClaString, and ANY through Clone cast to ClaAny. Every other type, and every
		/// reference, gets no statement and keeps what the base clone gave it.
		/// </summary>
		void GenCloneSimple(CodeExpression toRef, CodeExpression fromRef, EClarType tp, CodeTypeReference cdTp, bool bIsReference, CodeStatementCollection clone)
		{
			if (tp == EClarType.GROUP && !bIsReference)
			{
				CodeMethodInvokeExpression clCast	= new CodeMethodInvokeExpression(fromRef, m_GroupCloneName);
				clone.Add(new CodeAssignStatement(toRef, new CodeCastExpression(cdTp, clCast)));
				return;
			}
			if ( (   tp == EClarType.CLASTRING
				  || tp == EClarType.CSTRING
				  || tp == EClarType.ASTRING
				  || tp == EClarType.PSTRING
				 )
				&& !bIsReference
			   )
			{
				CodeMethodInvokeExpression clClone		= new CodeMethodInvokeExpression(fromRef, "Clone");
				CodeCastExpression cClone				= new CodeCastExpression(typeof(Clarion.ClaString), clClone);
				clone.Add(new CodeAssignStatement(toRef, cClone));
				return;
			}
			if (tp == EClarType.ANY && !bIsReference)
			{
				CodeMethodInvokeExpression clClone		= new CodeMethodInvokeExpression(fromRef, "Clone");
				CodeCastExpression cClone				= new CodeCastExpression(typeof(Clarion.ClaAny), clClone);
				clone.Add(new CodeAssignStatement(toRef, cClone));
				return;
			}
		}

		/// <summary>
		/// Non-reference groups copy through IClaClass.__CLA_CopyFrom, and string kinds through
		/// AssignString. Everything else, including references, is a plain assignment, so a
		/// reference ends up shared with the source.
		/// </summary>
		void GenCopyFromSimple(CodeExpression toRef, CodeExpression fromRef, EClarType tp, bool bIsReference, CodeStatementCollection copyfrom)
		{
			if (tp == EClarType.GROUP && !bIsReference)
			{
				CodeCastExpression toCLaClass		= new CodeCastExpression(typeof(Clarion.IClaClass), toRef);
				CodeMethodInvokeExpression clCast	= new CodeMethodInvokeExpression(toCLaClass, m_GroupCopyFromName, fromRef);
				copyfrom.Add(new CodeExpressionStatement(clCast));
			}
			else if ( (   tp == EClarType.CLASTRING
						  || tp == EClarType.ASTRING
						  || tp == EClarType.CSTRING
						  || tp == EClarType.PSTRING
						 )
					&& !bIsReference
				   )
			{
				CodeMethodInvokeExpression clAssign	= new CodeMethodInvokeExpression(toRef, "AssignString", fromRef);
				copyfrom.Add(new CodeExpressionStatement(clAssign));
			}
			else		
				copyfrom.Add(new CodeAssignStatement(toRef, fromRef));
		}

		/// <summary>
		/// Generates int __CLA____Store(buffer, offset) and int __CLA____Retrieve(buffer, offset),
		/// which advance the offset across every field and return it, plus __CLA___GetSize, which
		/// sums the same widths. Retrieve calls OnPropertyChanged before returning. Both methods
		/// emit the parent first and then the members in declaration order, so a group reads
		/// exactly what it wrote.
		/// </summary>
		private void MakeSerializationForGroup(CodeTypeDeclaration typeDecl)
		{
			CodeMemberMethod ser		= new CodeMemberMethod();
			CodeMemberMethod deser		= new CodeMemberMethod();
			CodeMemberMethod getsize	= new CodeMemberMethod();
            
			ser.Attributes				= CASTClassConverter.m_SerDeserGroupAttr;
			ser.Name					= CASTClassConverter.m_SererName;
			deser.Attributes			= CASTClassConverter.m_SerDeserGroupAttr;
			deser.Name					= CASTClassConverter.m_DeSererName;
			getsize.Attributes			= MemberAttributes.Public| MemberAttributes.Override;
			getsize.Name				= CASTClassConverter.m_GetSizeName;
            
			CodeParameterDeclarationExpression buffer	= new CodeParameterDeclarationExpression(new ClaCodeTypeReference(CASTClassConverter.m_BufTypeName), CASTClassConverter.m_BufName);
			CodeParameterDeclarationExpression offset	= new CodeParameterDeclarationExpression(typeof(int), CASTClassConverter.m_OffsetParamName);
			CodeParameterDeclarationExpression nullsidx	= new CodeParameterDeclarationExpression(typeof(int), CASTClassConverter.m_NullsIdxName);
			nullsidx.Direction															= FieldDirection.Ref;
			ser.Parameters.Add(buffer);
			deser.Parameters.Add(buffer);
			ser.Parameters.Add(offset);
			deser.Parameters.Add(offset);

			ClaCodeTypeReference retIntType		= new ClaCodeTypeReference(typeof(int).FullName);
			ser.ReturnType						= retIntType;
			deser.ReturnType					= retIntType;
			getsize.ReturnType					= retIntType;
			CodeMethodReturnStatement ret		= new CodeMethodReturnStatement(new CodeArgumentReferenceExpression(CASTClassConverter.m_OffsetParamName));
			CodeStatement decl					= new CodeVariableDeclarationStatement(retIntType, CASTClassConverter.m_SizeVarName, new CodePrimitiveExpression(0));
			getsize.Statements.Add(decl);
			CodeMethodReturnStatement sizeRet	= new CodeMethodReturnStatement(this.m_SzVar);

			this.GenSerialization(ser.Statements, deser.Statements, getsize.Statements);

			ser.Statements.Add(ret);
			deser.Statements.Add(new CodeExpressionStatement(new CodeMethodInvokeExpression(null, "OnPropertyChanged")));
			deser.Statements.Add(ret);
			getsize.Statements.Add(sizeRet);

			typeDecl.Members.Add(ser);
			typeDecl.Members.Add(deser);
			typeDecl.Members.Add(getsize);
			// The buffer-only overrides are added after the worker methods they call.
			GenMainGroupSerDeser(typeDecl);
		}

		/// <summary>
		/// The buffer-only overrides start the worker at offset 0 and discard the offset it
		/// returns.
		/// </summary>
		private void GenMainGroupSerDeser(CodeTypeDeclaration typeDecl)
		{
			CodeMemberMethod ser	= new CodeMemberMethod();
			CodeMemberMethod deser	= new CodeMemberMethod();

			ser.Attributes			= CASTClassConverter.m_SerDeserAttr;  
			ser.Name				= CASTClassConverter.m_GroupSererName;
			deser.Attributes		= CASTClassConverter.m_SerDeserAttr; 
			deser.Name				= CASTClassConverter.m_GroupDeSererName;
            
			CodeParameterDeclarationExpression buffer	= new CodeParameterDeclarationExpression(new ClaCodeTypeReference(CASTClassConverter.m_BufTypeName), CASTClassConverter.m_BufName);
			ser.Parameters.Add(buffer);
			deser.Parameters.Add(buffer);

			CodeExpression serBuffer	= new CodeArgumentReferenceExpression(CASTClassConverter.m_BufName);
			CodeExpression initialOffset= new CodePrimitiveExpression(0);
			// call serialize
			CodeMethodInvokeExpression serMethod	= new CodeMethodInvokeExpression(null, CASTClassConverter.m_SererName, serBuffer, initialOffset);
			CodeMethodInvokeExpression deserMethod	= new CodeMethodInvokeExpression(null, CASTClassConverter.m_DeSererName, serBuffer, initialOffset);
			ser.Statements.Add(serMethod);
			deser.Statements.Add(deserMethod);

			typeDecl.Members.Add(ser);
			typeDecl.Members.Add(deser);
		}


		private void GenSerialization(CodeStatementCollection serstmts, CodeStatementCollection deserstmts, CodeStatementCollection getsizestmts)
		{
			CASTGroupDecl grp			= (CASTGroupDecl)m_decl;
			GenSerDeserGroup(grp, serstmts, deserstmts, getsizestmts);
		}

		/// <summary>
		/// Runs only when the parent class is a group. The base worker is called first with offset
		/// = base.Store(buf, offset), and the base size is added to the total, so parent fields
		/// occupy the bytes before this group's own fields.
		/// </summary>
		private void GenSerDeserParent(CodeStatementCollection ser, CodeStatementCollection deser, CodeStatementCollection getsize)
		{
			CASTClassDecl parent		= m_decl.Parent.ClassDecl;
			if (!(parent is CASTGroupDecl))
				return;
			CodeExpression offset = new CodeArgumentReferenceExpression(CASTClassConverter.m_OffsetParamName);
			CodeBaseReferenceExpression baseRef = new CodeBaseReferenceExpression();
			CodeExpression buffer				= new CodeArgumentReferenceExpression(CASTClassConverter.m_BufName);
			CodeMethodInvokeExpression baseSer	= new CodeMethodInvokeExpression(baseRef, CASTClassConverter.m_SererName, buffer, offset);
			CodeMethodInvokeExpression baseDeser= new CodeMethodInvokeExpression(baseRef, CASTClassConverter.m_DeSererName, buffer, offset);
			CodeAssignStatement offRetSer		= new CodeAssignStatement(offset, baseSer);
			CodeAssignStatement offRetDeser		= new CodeAssignStatement(offset, baseDeser);
			ser.Add(offRetSer);
			deser.Add(offRetDeser);
			CodeMethodInvokeExpression sizeRet	= new CodeMethodInvokeExpression(new CodeBaseReferenceExpression(), CASTClassConverter.m_GetSizeName);
			CodeExpression plus					= new CodeBinaryOperatorExpression(m_SzVar, CodeBinaryOperatorType.Add, sizeRet);
			CodeAssignStatement sizeUpd			= new CodeAssignStatement(m_SzVar, plus);
			getsize.Add(sizeUpd);
		}

		/// <summary>
		/// Variables whose type is a group are serialized as whole sub-groups, other variables
		/// field by field, and nested group declarations as sub-groups. Any other member is
		/// reported through CError.Report.
		/// </summary>
		private void GenSerDeserGroup(CASTGroupDecl grp, CodeStatementCollection ser, CodeStatementCollection deser, CodeStatementCollection getsize)
		{
			// process parent first
			GenSerDeserParent(ser, deser, getsize);

			if (grp.DeclarationsExists)
			{	
				foreach (CASTDeclaration fldDecl in grp.Declarations.Items)
				{
					if (fldDecl is CASTVariableDecl)
					{
						CASTVariableDecl varDecl		= (CASTVariableDecl)fldDecl;
						CASTClassDecl varType		= varDecl.Type.ClassDecl;
						if (varType != null && varType is CASTGroupDecl)
							GenSerDeserSubGroupVar(varDecl, (CASTGroupDecl)varType, ser, deser, getsize);
						else
							GenSerDeserField(varDecl, ser, deser, getsize, 0);
					}
					else if (fldDecl is CASTGroupDecl)
					{
						CASTGroupDecl subGrp		= (CASTGroupDecl)fldDecl;
						GenSerDeserSubGroup(subGrp, ser, deser, getsize);
					}
					else
						Clarion.CError.Report("Illegal member (field or group of file)");
				}
			}
		}

		/// <summary>
		/// A group-typed variable uses its own name and its own dimension count.
		/// </summary>
		private void GenSerDeserSubGroupVar(CASTVariableDecl varDecl, CASTGroupDecl grp, CodeStatementCollection ser, CodeStatementCollection deser, CodeStatementCollection getsize)
		{
            int dim									= varDecl.Dimensions;
			CodeFieldReferenceExpression cdGrp	    = new CodeFieldReferenceExpression(null, varDecl.Orig_Name);
            GenSerDeserSubGroupGn(cdGrp, grp, ser, deser, getsize, dim, 0);
		}

        /// <summary>
        /// A TypeOnly group has no storage and is skipped; otherwise the group's class variable
        /// name is used.
        /// </summary>
        private void GenSerDeserSubGroup(CASTGroupDecl grp, CodeStatementCollection ser, CodeStatementCollection deser, CodeStatementCollection getsize)
		{
            if (grp.TypeOnly)
                return;
            int dim									= grp.Dimensions;
			CodeFieldReferenceExpression cdGrp	    = new CodeFieldReferenceExpression(null, grp.GetClassVarName());
            GenSerDeserSubGroupGn(cdGrp, grp, ser, deser, getsize, dim, 0);
        }


		/// <summary>
		/// At the innermost level, each sub-group instance advances the shared offset with offset =
		/// g.__CLA____Store(__buf, offset) and adds g.__CLA___GetSize() to the size. For dim 1,
		/// that call sits inside for (iGroup0 = 0; iGroup0 &lt;= g.GetUpperBound(0); ...).
		/// </summary>
		private void GenSerDeserSubGroupGn(CodeFieldReferenceExpression cdGrp, CASTGroupDecl grp, CodeStatementCollection ser, CodeStatementCollection deser, CodeStatementCollection getsize, int dim, int lvl)
		{
			if (dim == lvl)
			{
				CodeFieldReferenceExpression curGrp	= cdGrp;
				CodeExpression curGrpRef;
				if (dim == 0)
					curGrpRef						= curGrp;
				else
				{
					CodeArrayIndexerExpression arrExp		= new CodeArrayIndexerExpression(curGrp);
					for (int i = 0; i < dim; i++)
					{
						string idx						= CASTClassConverter.m_GroupIdxPrefix + i.ToString();
						arrExp.Indices.Add(new CodeVariableReferenceExpression(idx));
					}
					curGrpRef						= arrExp;
				}
				CodeExpression buffer				= new CodeArgumentReferenceExpression(CASTClassConverter.m_BufName);
				CodeExpression offset				= new CodeArgumentReferenceExpression(CASTClassConverter.m_OffsetParamName);
				string ser1							= CASTClassConverter.m_SererName;
				CodeMethodInvokeExpression forSer	= new CodeMethodInvokeExpression(curGrpRef, ser1, buffer, offset);
				string srDeser						= CASTClassConverter.m_DeSererName;
				CodeMethodInvokeExpression forDeser	= new CodeMethodInvokeExpression(curGrpRef, srDeser, buffer, offset);
				CodeAssignStatement assignSer		= new CodeAssignStatement(offset, forSer);
				CodeAssignStatement assignDeser		= new CodeAssignStatement(offset, forDeser);
				ser.Add(assignSer);
				deser.Add(assignDeser);
				CodeExpression sizeRet				= new CodeMethodInvokeExpression(curGrpRef, CASTClassConverter.m_GetSizeName);
				CodeExpression plus					= new CodeBinaryOperatorExpression(m_SzVar, CodeBinaryOperatorType.Add, sizeRet);
				CodeAssignStatement sizeUpd			= new CodeAssignStatement(m_SzVar, plus);
				getsize.Add(sizeUpd);
			}
			else
			{
				string idxName						= CASTClassConverter.m_GroupIdxPrefix + lvl.ToString();
				CodeExpression idxRef				= new CodeVariableReferenceExpression(idxName);
				CodeFieldReferenceExpression bounds	= cdGrp;
				string methodName					= "GetUpperBound";
				CodeExpression dimRef				= new CodeMethodInvokeExpression(bounds, methodName, new CodePrimitiveExpression(lvl));
				CodeVariableDeclarationStatement decl			= new CodeVariableDeclarationStatement(typeof(int), idxName, new CodePrimitiveExpression(0));
				CodeAssignStatement incIdx			= new CodeAssignStatement(idxRef, new CodeBinaryOperatorExpression(idxRef, CodeBinaryOperatorType.Add, new CodePrimitiveExpression(1)));
				CodeExpression check				= new CodeBinaryOperatorExpression(idxRef, CodeBinaryOperatorType.LessThanOrEqual, dimRef);
				// Separate loop statements are emitted into store, retrieve and size, but they
				// share the same header objects, so all three walk the elements in the same order.
				CodeIterationStatement loop			= new CodeIterationStatement(decl, check, incIdx);
				CodeIterationStatement loopDeSer	= new CodeIterationStatement(decl, check, incIdx);
				CodeIterationStatement loopSz		= new CodeIterationStatement(decl, check, incIdx);
				ser.Add(loop);
				deser.Add(loopDeSer);
				getsize.Add(loopSz);
				GenSerDeserSubGroupGn(cdGrp, grp, loop.Statements, loopDeSer.Statements, loopSz.Statements, dim, lvl + 1);
			}
		}

		/// <summary>
		/// Recurses once per dimension, nesting loops over idx0, idx1 up to the field's upper
		/// bounds, and calls GenSerDeserElem at the innermost level with indices for every
		/// dimension.
		/// </summary>
		private void GenSerDeserField(CASTVariableDecl fld, CodeStatementCollection ser, CodeStatementCollection deser, CodeStatementCollection getsize, int lvl)
		{
			int dim									= fld.Dimensions;
			CodeFieldReferenceExpression cdGrp	    = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), fld.Orig_Name);
            if (lvl == dim)
			{
				this.GenSerDeserElem(fld, ser, deser, getsize, dim);
				return;
			}
			string idxName						= CASTClassConverter.m_IdxPrefix + lvl.ToString();
			CodeExpression idxRef				= new CodeVariableReferenceExpression(idxName);
			CodeFieldReferenceExpression bounds	= cdGrp;
			string methodName					= "GetUpperBound";
			CodeExpression dimRef				= new CodeMethodInvokeExpression(bounds, methodName, new CodePrimitiveExpression(lvl));
			CodeVariableDeclarationStatement decl			= new CodeVariableDeclarationStatement(typeof(int), CASTClassConverter.m_IdxPrefix + lvl.ToString(), new CodePrimitiveExpression(0));
			CodeAssignStatement incIdx			= new CodeAssignStatement(idxRef, new CodeBinaryOperatorExpression(idxRef, CodeBinaryOperatorType.Add, new CodePrimitiveExpression(1)));
			CodeExpression check				= new CodeBinaryOperatorExpression(idxRef, CodeBinaryOperatorType.LessThanOrEqual, dimRef);
			CodeIterationStatement loop			= new CodeIterationStatement(decl, check, incIdx);
			CodeIterationStatement loopDeSer	= new CodeIterationStatement(decl, check, incIdx);
			CodeIterationStatement loopSz		= new CodeIterationStatement(decl, check, incIdx);
			ser.Add(loop);
			deser.Add(loopDeSer);
			getsize.Add(loopSz);
			GenSerDeserField(fld, loop.Statements, loopDeSer.Statements, loopSz.Statements, lvl + 1);
		}

	 /// <summary>
	 /// Gives the type part of the buffer method name, e.g. CSTRING becomes SetClarion_CString and
	 /// GetClarion_CString. Types not listed use CASTTypeConverter.GenUnderscoreName.
	 /// </summary>
	 private	string SGTerPreName(CASTType tp) 
	 {
		 switch (tp.InternalType)
		 {
			 case EClarType.ASTRING:	return "Clarion_AString";
			 case EClarType.BFLOAT4:	return "Clarion_BFloat4";
			 case EClarType.BFLOAT8:	return "Clarion_BFloat8"; 
			 case EClarType.CSTRING:	return "Clarion_CString";
			 case EClarType.PDECIMAL:	return "Clarion_PDecimal";
			 case EClarType.PSTRING:	return "Clarion_PString";
			 default:
				 return CASTTypeConverter.GenUnderscoreName(tp);
		 }
	 }

		private void GenSerDeserElem(CASTVariableDecl fld, CodeStatementCollection ser, CodeStatementCollection deser, CodeStatementCollection getsize, int dim)
		{
			string name = fld.Orig_Name;
			CodeExpression cdThis;
			// Static fields are reached through the type name and instance fields through this.
			if (fld.IsStatic)
				cdThis			= new CodeTypeReferenceExpression(m_decl.Orig_Name);
			else
				cdThis			= new CodeThisReferenceExpression();
			CodeFieldReferenceExpression fThisRef	= new CodeFieldReferenceExpression(cdThis, fld.Orig_Name);
			CodeExpression exp;
			if (dim > 0)
			{
				CodeArrayIndexerExpression arrExp	= new CodeArrayIndexerExpression();
				arrExp.TargetObject					= fThisRef;
				for (int i = 0; i < dim; i++)
				{
					string idx						= CASTClassConverter.m_IdxPrefix + i.ToString();
					arrExp.Indices.Add(new CodeVariableReferenceExpression(idx));
				}
				exp									= arrExp;
			}
			else
				exp									= new CodeFieldReferenceExpression(cdThis, name);

			// The byte width is computed at run time for strings (GetBufferSize) and decimals
			// (ClaSize), fixed at 4 for BFLOAT4, and otherwise looked up once at compile time
			// through CGroupBuffer.GetTypeSize. For example, a BFLOAT4 stored at offset 0 moves
			// the next field to offset 4.
			CodeExpression prim;
			switch (fld.Type.InternalType)
			{
				case EClarType.CSTRING:
				case EClarType.PSTRING:
				case EClarType.ASTRING:
				case EClarType.CLASTRING:
					prim			= new CodeMethodInvokeExpression(exp, "GetBufferSize");
					break;
				case EClarType.CLADECIMAL:
				case EClarType.PDECIMAL:
					prim			= new CodeMethodInvokeExpression(exp, "ClaSize");
					break;
				case EClarType.BFLOAT4:
					prim			= new CodePrimitiveExpression(4);
					break;
				default:
				{
					string className= fld.Type.DotNetName();
					int size		= Clarion.CGroupBuffer.GetTypeSize(className);
					prim			= new CodePrimitiveExpression(size);
					break;
				}
			}
			CodeExpression buffer					= new CodeArgumentReferenceExpression(CASTClassConverter.m_BufName);
			CodeExpression offset					= new CodeArgumentReferenceExpression(CASTClassConverter.m_OffsetParamName);
			CodeExpression vRef						= new CodeDirectionExpression(FieldDirection.Ref, exp);
			// Value-type fields are passed to Get by ref so the read lands in the field itself;
			// other fields are passed as the object.
			CodeExpression objRef					= fld.Type.IsValueType() ? vRef : exp;
			string name1							= SGTerPreName(fld.Type);
			string mapSetString						= m_SetPrefix + name1;
			string mapGetString						= m_GetPrefix + name1;
            CodeMethodInvokeExpression forSer		= new CodeMethodInvokeExpression(buffer, mapSetString, exp, offset);
            CodeMethodInvokeExpression forDeser		= new CodeMethodInvokeExpression(buffer, mapGetString, objRef, offset);
            ser.Add(new CodeExpressionStatement(forSer));
			deser.Add(new CodeExpressionStatement(forDeser));

			// Store and retrieve both advance the offset by the same width after the call, and
			// GetSize adds the same width, so all three stay in step field by field.
			CodeAssignStatement incOffset			= new CodeAssignStatement(offset, new CodeBinaryOperatorExpression(offset, CodeBinaryOperatorType.Add, prim));
			CodeAssignStatement incSize				= new CodeAssignStatement(m_SzVar, new CodeBinaryOperatorExpression(m_SzVar, CodeBinaryOperatorType.Add, prim));
			ser.Add(incOffset);
			deser.Add(incOffset);
			getsize.Add(incSize);
		}
	}

}
