/*
 * Holds the syntax tree for one procedure or method definition: its parameters, local data, MAP,
 * code statements and routines, plus an optional owning class and interface, generic parameters,
 * substitution tables and lookup caches. AddChild sorts parsed child elements into those
 * collections. ResolveNames runs as two passes chosen by the boolean in oParams: the true pass
 * binds the definition to its prototype (global procedure, class method, interface method or
 * property accessor), records generic substitutions and resolves parameters, map and data; the
 * false pass resolves code and routines. Lookup searches the procedure's scopes in a fixed order
 * before falling back to the owning class and then the base scope. Boolean traits are stored as
 * bits of the inherited m_iFlags.
 */
namespace ClarionCompiler.AST{
	using System;
	using System.CodeDom;
	using System.Collections;
	using System.IO;
	using Clarion;

	/// <summary>
	/// Defines a procedure.
	/// </summary>
	/// <remarks>
	/// This class represents all the details defining a procedure.
	/// Parameters of the procedure are held in the CASTProcedureDefinition.Parameters collection, local data in the CASTProcedureDefinition.Data collection, statements in the CASTProcedureDefinition.Code collection and routines in the CASTProcedureDefinition.Routines collection.
	/// </remarks>
	public class CASTProcedureDefinition : CASTDeclaration, IASTWithParamters{
		/// <summary>
		/// Owning class type of a method definition, or null for a plain procedure; set it through
		/// Class so the type gets this definition as its InitParent.
		/// </summary>
		protected CASTType m_oClass;
		/// <summary>
		/// Interface type for a method that implements an interface member; ResolveNames resolves
		/// it inside the class, and CheckTypes clears and re-resolves it.
		/// </summary>
		protected CASTType m_oInterface;
		/// <summary>
		/// The collections below stay null until something is stored; each ...Exists property tests
		/// its field directly.
		/// </summary>
		protected CASTMapDecl m_collMap;
		protected CASTParameterCollection m_collParameters;
		protected CASTDeclarationCollection m_collData;
		protected CASTStatementCollection m_collCode;
		protected CASTRoutineCollection m_collRoutines;
		protected CASTPosition m_oCodePos;
		/// <summary>
		/// Generic parameters written on the definition itself; null means the definition is not
		/// generic, which is what GenericParamsExists reports.
		/// </summary>
		private CASTGenericParamCollection m_GenericParams;
		/// <summary>
		/// Name-to-element table for the owning class's generic arguments, filled in the true
		/// ResolveNames pass; Lookup reads it last when resolving a type name.
		/// </summary>
		private CASTGenericParamCollection m_ClassParamSubst;
		/// <summary>
		/// Name-to-element table for the prototype's generic parameters; Lookup reads it instead of
		/// GenericParams once ProcSubst is set.
		/// </summary>
		private CASTGenericParamCollection m_ProcParamSubst;
		/// <summary>
		/// Per-name lists of overload candidates built by Lookup, keyed by upper-case name.
		/// </summary>
		protected Hashtable m_htOverloadedCache;
		/// <summary>
		/// Field equates keyed by upper-case name; a bool value marks a name that Lookup reports
		/// with E227 instead of returning.
		/// </summary>
		protected Hashtable m_htFEQTable;
		/// <summary>
		/// Generated lambda class, built on demand by GetLambdaClass and then reused.
		/// </summary>
		private CodeTypeDeclaration m_LambdaClass;

		/// <summary>
		/// Assigning IsLocalDerivedMethod false clears the Derived bit, so a new definition starts
		/// as not local-derived.
		/// </summary>
		public CASTProcedureDefinition(string name){
			OriginalName = name;
			IsLocalDerivedMethod = false;
		}

		public CASTProcedureDefinition(string name, CASTType oClass){
			OriginalName = name;
			IsLocalDerivedMethod = false;
			// Goes through the Class setter so the class type records this definition as its
			// InitParent.
			Class = oClass;
		}

		public CASTProcedureDefinition(string name, CASTType oClass, CASTType oInterface){
			OriginalName = name;
			IsLocalDerivedMethod = false;
			Class = oClass;
			Interface = oInterface;
		}

		public override EDeclKind Kind{
			get{ return EDeclKind.ProcDef; }
		}

		/// <summary>
		/// The setter ties a non-null type back to this definition through InitParent; assigning
		/// null just clears the field.
		/// </summary>
		public CASTType Class{
			get{ return m_oClass; }
			set{
				m_oClass = value;
				if(m_oClass!=null){
					m_oClass.InitParent = this;
				}
			}
		}

		public CASTType Interface{
			get{ return m_oInterface; }
			set{
				m_oInterface = value;
				if(m_oInterface!=null){
					m_oInterface.InitParent = this;
				}
			}
		}

		public bool GenericParamsExists{
			get{ return GenericParams!=null; }
		}

		public CASTGenericParamCollection GenericParams{
			get{ return m_GenericParams; }
			set{ m_GenericParams = value; }
		}

		/// <summary>
		/// Unlike Map or Parameters, this getter creates and keeps an empty collection, so indexer
		/// writes and Add calls made in ResolveNames persist.
		/// </summary>
		public CASTGenericParamCollection ClassParamSubst{
			get{
				if(m_ClassParamSubst==null)
					m_ClassParamSubst = new CASTGenericParamCollection();
				return m_ClassParamSubst;
			}
			set{ m_ClassParamSubst = value; }
		}

		public CASTGenericParamCollection ProcParamSubst{
			get{
				if(m_ProcParamSubst==null)
					m_ProcParamSubst = new CASTGenericParamCollection();
				return m_ProcParamSubst;
			}
			set{ m_ProcParamSubst = value; }
		}

		/// <summary>
		/// Builds a generic context that binds args to this definition's GenericParams through the
		/// inherited GenGenericContext.
		/// </summary>
		public CASTGenericContext MakeContext(CASTGenericContext context, CASTGenericArgCollection args){
			CASTGenericContext c = GenGenericContext(context, args, GenericParams);
			return c;
		}

		/// <summary>
		/// Virtual generic arguments
		/// </summary>
		/// <remarks>
		///	This method returns virtual generic arguments for the generic parameters.
		/// If this declaration has no generic parameters then this method
		///	returns null
		///	</remarks>
		public CASTGenericArgCollection MakeVirtualArgs(){
			// A non-generic definition yields null, which callers such as Lookup receive as no
			// generic arguments.
			if(!GenericParamsExists)
				return null;
			// Constructors and destructors cannot be templates, so E556 is reported and no
			// arguments are produced.
			if(IsConstructor || IsDestructor){
				CError.Report(ErrorCode.E556_NoConstructorOrDestructorTemplates, Pos);
				return null;
			}

			CASTGenericArgCollection args = new CASTGenericArgCollection();
			// One virtual type per generic parameter in declaration order, so args[i] pairs with
			// GenericParams.Items[i].
			foreach(CASTGenericParam oParam in GenericParams.Items){
				args.Add(MakeVirtualType(oParam));
			}
			return args;
		}

		/// <summary>
		/// When no map is stored this returns a new empty map that is not kept, so any addition to
		/// it is lost; code that adds must assign first, as AddChild does.
		/// </summary>
		public CASTMapDecl Map{
			get{
				if(m_collMap==null)
					return new CASTMapDecl();
				return m_collMap;
			}
			set{ m_collMap = value; }
		}

		public bool MapExists{
			get{ return m_collMap!=null; }
		}

		/// <summary>
		/// Same rule as Map: with no stored collection each read yields a fresh, unkept empty
		/// collection.
		/// </summary>
		public CASTParameterCollection Parameters{
			get{
				if(m_collParameters==null)
					return new CASTParameterCollection();
				return m_collParameters;
			}
			set{ m_collParameters = value; }
		}

		public bool ParametersExists{
			get{ return m_collParameters!=null; }
		}

		/// <summary>
		/// Declared local data
		/// </summary>
		public CASTDeclarationCollection Data{
			get{
				if(m_collData==null)
					return new CASTDeclarationCollection();
				return m_collData;
			}
			set{ m_collData = value; }
		}

		/// <summary>
		/// Have local data been declared
		/// </summary>
		public bool DataExists{
			get{ return m_collData!=null; }
		}

		/// <summary>
		/// External procedure position
		/// </summary>
		public virtual CASTPosition CodePos{
			get{ return m_oCodePos; }
			set{ m_oCodePos = value; }
		}

		/// <summary>
		/// Code for this procedure
		/// </summary>
		public CASTStatementCollection Code{
			get{
				if(m_collCode==null)
					return new CASTStatementCollection();
				return m_collCode;
			}
			set{ m_collCode = value; }
		}

		/// <summary>
		/// Is there code for this procedure
		/// </summary>
		public bool CodeExists{
			get{ return m_collCode!=null; }
		}

		/// <summary>
		/// Sorts one parsed child into the matching collection, testing the kinds in order with the
		/// first match winning; an element of none of the four kinds is dropped without error.
		/// </summary>
		public void AddChild(CASTElement oElem){
			if(oElem is CASTRoutineDefinition){
				if(!RoutinesExists)
					Routines = new CASTRoutineCollection();
				Routines.Add(oElem);
				return;
			}
			if(oElem is CASTMapDecl){
				// A first MAP becomes the map; a later MAP only copies its BodyReg onto the
				// existing one, so its own entries are not merged.
				if(!MapExists)
					Map = (CASTMapDecl)oElem;
				else
					Map.BodyReg = oElem.BodyReg;
				return;
			}
			if(oElem is CASTModuleDecl){
				// A MODULE declaration goes into the map, creating an empty one first when needed.
				if(!MapExists)
					Map = new CASTMapDecl();
				Map.Add(oElem);
				return;
			}
			if(oElem is CASTDeclaration){
				// Assign a new collection before adding, because the Data getter's temporary
				// collection would discard the item.
				if(!DataExists)
					Data = new CASTDeclarationCollection();
				Data.Add(oElem);
				return;
			}
		}

		public CASTRoutineCollection Routines{
			get{
				if(m_collRoutines==null)
					return new CASTRoutineCollection();
				return m_collRoutines;
			}
			set{ m_collRoutines = value; }
		}

		public bool RoutinesExists{
			get{ return m_collRoutines!=null; }
		}

		public bool IsAsClass{
			get{
				if((m_iFlags&EState.AsClass)!=0)
					return true;
				return false;
			}
			set{
				if(value){
					m_iFlags |= EState.AsClass;
				}else{
					m_iFlags &= ~EState.AsClass;
				}
			}
		}

		/// <summary>
		/// Table of field equates
		/// </summary>
		public Hashtable FEQTable{
			// Created on first read and kept, so entries added through this property persist.
			get{
				if(m_htFEQTable==null)
					m_htFEQTable = new Hashtable();
				return m_htFEQTable;
			}
			set{ m_htFEQTable = value; }
		}

		/// <summary>
		///  does CASTProcedureDefinition.FEQTable exist
		/// </summary>
		public bool FEQTableExists{
			get{ return m_htFEQTable!=null; }
		}

		/// <summary>
		/// Cache of overloaded procedures by name
		/// </summary>
		public Hashtable OverloadedCache{
			// Returns an unkept empty table when absent; Lookup assigns a real Hashtable before it
			// fills the cache.
			get{
				if(m_htOverloadedCache==null)
					return new Hashtable();
				return m_htOverloadedCache;
			}
			set{ m_htOverloadedCache = value; }
		}

		/// <summary>
		///  does CASTProcedureDefinition.OverloadedCache exist
		/// </summary>
		public bool OverloadedCacheExists{
			get{ return m_htOverloadedCache!=null; }
		}

		/// <summary>
		/// Automatically added TOR param
		/// </summary>
		public bool AddedTOR{
			get{
				if((m_iFlags&EState.AddedTORProcDef)!=0)
					return true;
				return false;
			}
			set{
				if(value){
					m_iFlags |= EState.AddedTORProcDef;
				}else{
					m_iFlags &= ~EState.AddedTORProcDef;
				}
			}
		}

		/// <summary>
		/// Declared local as derived type decl
		/// </summary>
		/// <remarks>
		/// Local methods have access to fields of the parent object
		/// </remarks>
		public bool IsLocalDerivedMethod{
			get{
				if((m_iFlags&EState.Derived)!=0)
					return true;
				return false;
			}
			set{
				if(value){
					m_iFlags |= EState.Derived;
				}else{
					m_iFlags &= ~EState.Derived;
				}
			}
		}

		/// <summary>
		/// True if this prototype implemented inline as a method
		/// </summary>
		public bool Inline{
			// Kept in the EState.ByRef bit of m_iFlags.
			get{
				if((m_iFlags&EState.ByRef)!=0)
					return true;
				return false;
			}
			set{
				if(value){
					m_iFlags |= EState.ByRef;
				}else{
					m_iFlags &= ~EState.ByRef;
				}
			}
		}

		public bool InlineCompatible{
			get{
				if((m_iFlags&EState.InlineCompatible)!=0)
					return true;
				return false;
			}
			set{
				if(value){
					m_iFlags |= EState.InlineCompatible;
				}else{
					m_iFlags &= ~EState.InlineCompatible;
				}
			}
		}

		/// <summary>
		/// True if this prototype is a property getter
		/// </summary>
		public bool Getter{
			get{
				if((m_iFlags&EState.Getter)!=0)
					return true;
				return false;
			}
			set{
				if(value){
					m_iFlags |= EState.Getter;
				}else{
					m_iFlags &= ~EState.Getter;
				}
			}
		}

		/// <summary>
		/// True if this prototype is a property setter
		/// </summary>
		public bool Setter{
			get{
				if((m_iFlags&EState.Setter)!=0)
					return true;
				return false;
			}
			set{
				if(value){
					m_iFlags |= EState.Setter;
				}else{
					m_iFlags &= ~EState.Setter;
				}
			}
		}

		public bool IsConstructor{
			get{
				return (m_iFlags&(EState.IsConstructor))!=0;
			}
			set{
				if(value){
					m_iFlags |= EState.IsConstructor;
				}else{
					m_iFlags &= ~EState.IsConstructor;
				}
			}
		}

		public bool IsDestructor{
			get{
				return (m_iFlags&(EState.IsDestructor))!=0;
			}
			set{
				if(value){
					m_iFlags |= EState.IsDestructor;
				}else{
					m_iFlags &= ~EState.IsDestructor;
				}
			}
		}

		public bool ProcSubst{
			get{
				if((m_iFlags&EState.ProcSubst)!=0)
					return true;
				return false;
			}
			set{
				if(value){
					m_iFlags |= EState.ProcSubst;
				}else{
					m_iFlags &= ~EState.ProcSubst;
				}
			}
		}

		/// <summary>
		/// The override releases nothing.
		/// </summary>
		public override void Cleanup(){

		}

		/// <summary>
		/// Drops the cached overload list for the name, keyed by its upper-case ID, so the next
		/// Lookup rebuilds it; with no cache created, the removal is made on a temporary table and
		/// changes nothing.
		/// </summary>
		public void ClearOverloadedCache(string strName){
			OverloadedCache.Remove(CLexAnalyzer.GetID(strName).NameUp);
		}
		
		/// <summary>
		/// Always false, so this definition is never treated as signature-equal to another
		/// declaration.
		/// </summary>
		public override bool IsSignatureEqualTo(CASTDeclaration oDecl){
			return false;
		}

		public override CodeTypeDeclaration GetLambdaClass()
		{
			// Generates the lambda class on the first call only and returns the same object
			// afterwards.
			if (LambdaClass == null) LambdaClass = GenLambdaClass();
			return LambdaClass;
		}
		
		public CodeTypeDeclaration LambdaClass
		{
			get { return m_LambdaClass;  }
			set { m_LambdaClass = value; }
		}
		
		/// <summary>
		/// oParams is unboxed as a bool that selects the pass, so any other value type throws
		/// InvalidCastException.
		/// </summary>
		public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams){
			if((bool)oParams){
				// Getter and setter prefixes are tested case-insensitively on Name before
				// base.ResolveNames runs.
				bool isGet = Name.StartsWith(CIDInfo.m_strGET,StringComparison.CurrentCultureIgnoreCase);
				bool isSet = Name.StartsWith(CIDInfo.m_strSET,StringComparison.CurrentCultureIgnoreCase);

				base.ResolveNames(oParent, oOwnerClass, oParams);

				// A generic procedure with no owning class and not inline is rejected with E478;
				// the false pass also skips such definitions.
				if (GenericParamsExists && (m_oClass==null) && (!Inline))
				{
					CError.Report(ErrorCode.E478_NoGenericTemplateForProcedure, Pos);
					return this;
				}

				// An inline definition takes its generic parameters from the prototype it already
				// resolved to.
				if(Inline && m_oResolvedName is CASTProcedureDecl)
					GenericParams = ((CASTProcedureDecl)m_oResolvedName).GenericParams;

				CASTType oClassType;
				// Without a prototype, the class name is resolved from this scope; with one, the
				// class is taken as the prototype's parent object and marked resolved directly.
				if(m_oClass!=null && !m_oClass.Resolved){
					m_oClass.IsProcClass = true;
					if(m_oResolvedName==null){
						m_oClass.ResolveNames(this, oOwnerClass, this);
					}else{
						m_oClass.InternalType = EClarType.CLASS;
						m_oClass.ResolvedElement = ((CASTProcedureDecl)m_oResolvedName).ParentObject;
						m_oClass.Resolved = true;
					}
					// A class declared inside another procedure's data marks this method as
					// local derived, which gives it access to the parent object's fields (and lets
					// the methods after it find that procedure's local classes).
					if((m_oClass.ResolvedDecl!=null) && (m_oClass.ResolvedDecl.ParentObject is CASTProcedureDefinition))
						IsLocalDerivedMethod = true;
					// An interface cannot be the owning class of an implemented method (E423), and
					// a class declaration without a position gives E424.
					if(m_oClass.ResolvedDecl is CASTClassDecl && ((CASTClassDecl)m_oClass.ResolvedDecl).IsInterface){
						CError.Report(ErrorCode.E423_InterfaceCantbeImplemented, m_oClass.Pos);
					}
					if(m_oClass.ResolvedDecl is CASTClassDecl && ((CASTClassDecl)m_oClass.ResolvedDecl).Pos==null){
						CError.Report(ErrorCode.E424_NoNameSymbolsInterface1Found, Pos, FullName);
					}
				}

				// The class's own virtual type supplies its generic arguments; inline definitions
				// key them by name, others pair the i-th argument with the i-th argument written
				// on m_oClass and skip any that were not written.
				if(m_oClass!=null && m_oClass.ClassDecl!=null){
					oClassType = m_oClass.ClassDecl.MakeType(m_oClass.ClassDecl.MakeVirtualContext());
					if(oClassType.GenericArgsExists){
						int i=0;
						foreach(CASTType arg in oClassType.GenericArgs){
							if(Inline){
								ClassParamSubst[arg.Name] = arg.ResolvedElement;
							}else if (m_oClass.GenericArgsExists && m_oClass.GenericArgs.Count > i){
								ClassParamSubst.Add(arg.ResolvedElement,((CASTType)m_oClass.GenericArgs[i]).Name);
							}
							i++;
						}
					}
				}

				// Prototype binding runs only when nothing is bound yet, or the definition is
				// inline or inline-compatible.
				if(m_oResolvedName==null || Inline || InlineCompatible){
					// Skipped when a class was named but did not resolve to a class declaration.
					if(m_oClass==null || m_oClass.ClassDecl!=null){
						if(ParametersExists)
							Parameters.ResolveNames(this, (m_oClass==null)?oOwnerClass:m_oClass.ClassDecl, oParams);

						// parent object must be namespace or compile unit
						if(m_oClass==null){
							// A plain procedure is matched in its parent scope by name and
							// parameters; if nothing matches, E425 is reported.
							if(m_oResolvedName == null)
								m_oResolvedName = ParentObject.Lookup(Name, NameUp, this, EASTElementKind.PROCEDURE, Parameters, null, null);

							if(m_oResolvedName == null)
								CError.Report(ErrorCode.E425_NoNameSymboldsIn1Found, Pos, Name);
						}else{
							CASTElement oClassInterfaceLook = null;
							string strFullName = null;
							// With an interface, the search is made in the class's realization of
							// that interface; if none is found, E426 is reported and no method
							// search follows.
							if(m_oInterface!=null){
								m_oInterface.ResolvedElement = m_oClass.ClassDecl.Lookup(m_oInterface.Name, m_oInterface.NameUp, m_oInterface, EASTElementKind.INTERFACE, null, null, m_oInterface.GenericArgs);
								if(!(m_oInterface.ResolvedElement is CASTInterfaceRealization)){
									CError.Report(ErrorCode.E426_InterfaceSymbolIn1Found, Pos, m_oClass.GetReportName(), m_oInterface.GetReportName());
								}else{
									CASTInterfaceRealization oInter = (CASTInterfaceRealization)m_oInterface.ResolvedElement;
									oClassInterfaceLook = oInter;
									strFullName = "interface '"+oInter.Interface.GetReportName()+"'";
								}
							}else{
								oClassInterfaceLook = m_oClass.ClassDecl;
								strFullName = "class '"+m_oClass.GetReportName()+"'";
							}
							// Property accessors are looked up by the name with the getter or
							// setter prefix removed; a setter also gets a parameter collection,
							// created if needed, flagged SetterParameters.
							string strPropertyAccessor = Name;
							bool isIndexer = false;
							if(isGet){
								strPropertyAccessor = Name.Substring(CIDInfo.m_strGET.Length);
							}
							if(isSet){
								if(!ParametersExists)
									Parameters = new CASTParameterCollection();
								Parameters.SetterParameters = true;
								strPropertyAccessor = Name.Substring(CIDInfo.m_strSET.Length);
							}
							if(isGet || isSet){
								// The literal's Substring(1) is "INDEXER", so an accessor named
								// INDEXER after the prefix is searched as ".INDEXER" and marked as
								// an indexer.
								if(strPropertyAccessor.Equals(".INDEXER".Substring(1),StringComparison.CurrentCultureIgnoreCase)){
									strPropertyAccessor = ".INDEXER";
									isIndexer = true;
								}
							}
							if(oClassInterfaceLook!=null){
								CASTElement oInterfaceReal = null;
								// For interface methods any earlier binding is set aside so a
								// fresh lookup happens, then restored after the checks below.
								if(Interface!=null){
									//Clarion Errata: resolution for interface for procedure 
									// definition appears to follow same code path as regular procedures
									oInterfaceReal = m_oResolvedName;
									m_oResolvedName = null;
								}
						
								if(m_oResolvedName==null){
									m_oResolvedName = oClassInterfaceLook.Lookup(strPropertyAccessor, CLexAnalyzer.GetID(strPropertyAccessor).NameUp, this, EASTElementKind.METHODDEF, Parameters, null, MakeVirtualArgs());
								}
								// The first matching condition picks the error: for example, a
								// getter with one parameter gets E212, never the more general
								// E214.
								if(m_oResolvedName == null){
									if(isIndexer) {
										CError.Report(ErrorCode.E211_NoDefaultPropertySymbolIn1Found, Pos, strFullName);
									}else if(isGet && Parameters.Count != 0){
										CError.Report(ErrorCode.E212_GetterMustHaveNoParams, Pos);
									}else if(isSet && Parameters.Count != 1){
										CError.Report(ErrorCode.E213_SetterMustHaveOneParam, Pos);
									}else if(isSet || isGet){
										CError.Report(ErrorCode.E214_NoPropertySymbol1IsDefinedIn2, Pos, strPropertyAccessor, strFullName);
									}else if(Name.Equals(".Construct",StringComparison.CurrentCultureIgnoreCase)){
										CError.Report(ErrorCode.E215_ClassIsNotDerivedFromSystemCoreClass, Pos, strFullName);
									}else if(Name.Equals("Dispose",StringComparison.CurrentCultureIgnoreCase)){
										CError.Report(ErrorCode.E216_ClassIsNotDerivedFromASystemCoreClass, Pos, strFullName);
									}else{
										CError.Report(ErrorCode.E217_NoProcedureSymbol1IsDefinedIn2, Pos, CASTType.GetReportName(Name), strFullName);
									}
								}else if(!m_oResolvedName.IsPartial() && m_oResolvedName.CurrentModule!=null && m_oResolvedName.CurrentModule!=CurrentModule){
									CError.Report(ErrorCode.E425_NoNameSymboldsIn1Found, Pos, Name);
								}
								if(oInterfaceReal!=null)
									m_oResolvedName = oInterfaceReal;
							}
						}

						// A property is bound through its accessor slots; a prototype already
						// implemented at another position is a duplicate; otherwise the prototype
						// is bound to this definition.
						if(m_oResolvedName!=null){
							if(m_oResolvedName is CASTPropertyDecl){
								CASTPropertyDecl oProp = (CASTPropertyDecl)m_oResolvedName;
								// An accessor with no explicit access attribute keeps NA; any
								// explicit PUBLIC, PRIVATE, PROTECTED or INTERNAL makes it take
								// the computed AccessModifier.
								ProcessAccessModifiers();
								// An accessor with no access attribute takes the property's
								// (NA), so only a given one is checked against it.
								EAccessModifier eAccessorMod = EAccessModifier.NA;
								if(AttributesExists)
									foreach(CASTAttribute oAttr in Attributes)
										if(oAttr.AttrType == EASTAttributeType.PUBLIC || oAttr.AttrType == EASTAttributeType.PRIVATE
											|| oAttr.AttrType == EASTAttributeType.PROTECTED || oAttr.AttrType == EASTAttributeType.INTERNAL)
											eAccessorMod = AccessModifier;
								// A second non-inline getter reports E218 at the later position,
								// unless the property is already marked Duplicate; an inline
								// getter replaces the stored one.
								if(isGet){
									CASTProcedureDefinition oGetter = oProp.GetResolvedGetter();
									if(oGetter!=null && !Inline){
										if(!oProp.Duplicate)
											CError.Report(ErrorCode.E218_MultipleDefinitionsOfGetterForProperty1, SelectLatestPosition(oGetter), oProp.GetReportName(null));
									}else{
										oProp.SetResolvedGetter(this);
									}
									oProp.GetterAccessModifier = eAccessorMod;
								}else if(isSet){
									CASTProcedureDefinition oSetter = oProp.GetResolvedSetter();
									if(oSetter!=null && !Inline){
										if(!oProp.Duplicate)
											CError.Report(ErrorCode.E219_MultipleDefinitionsOfSetterForProperty1, SelectLatestPosition(oSetter), oProp.GetReportName(null));
									}else{
										oProp.SetResolvedSetter(this);
									}
									oProp.SetterAccessModifier = eAccessorMod;
								}else if(!Inline){
									string strType;
									if(oProp.GetOnly)
										strType = "Getter";
									else if(oProp.SetOnly)
										strType = "Setter";
									else
										strType = "Getter and Setter";
									CError.Report(ErrorCode.E220_Property1IsAlreadyImplementedForGetter2WasNotSpecified, Pos, oProp.FullName, strType);
								}
								oProp.CheckAccessMod();
							}else if(m_oResolvedName.ResolvedElement is CASTProcedureDefinition
								&& Pos!=null
								&& !Pos.Equals(m_oResolvedName.ResolvedElement.Pos)
								&& !Inline){
								// Dispose with no parameters and .Construct get their own
								// duplicate codes, chosen by whether the earlier definition has a
								// source position.
								CASTProcedureDefinition oCurrent = (CASTProcedureDefinition)m_oResolvedName.ResolvedElement;
								if(oCurrent.OriginalName.Equals("Dispose",StringComparison.CurrentCultureIgnoreCase) && oCurrent.Parameters.Count==0){
									if(oCurrent.Pos==null)
										CError.Report(ErrorCode.E221_Procedure1IsAlreadyImplementedInThisClass2, SelectLatestPosition(oCurrent),oCurrent.Class.GetReportName());
									else
										CError.Report(ErrorCode.E222_Procedure1IsAlreadyImplementedInThisClass2, SelectLatestPosition(oCurrent),oCurrent.Class.GetReportName());
								}else if(oCurrent.OriginalName.Equals(".Construct",StringComparison.CurrentCultureIgnoreCase)){
									if(oCurrent.Pos==null)
										CError.Report(ErrorCode.E223_Procedure1IsAlreadyImplementedInThisClass2, SelectLatestPosition(oCurrent),oCurrent.Class.GetReportName());
									else
										CError.Report(ErrorCode.E224_Procedure1IsAlreadyImplementedInThisClass2, SelectLatestPosition(oCurrent),oCurrent.Class.GetReportName());
								}else{
									CError.Report(ErrorCode.E225_Procedure1IsAlreadyImplementedInThisClass, SelectLatestPosition(oCurrent),FullName);
								}
							}else{
								m_oResolvedName.ResolvedElement = this;
							}
						}

						// Records the prototype's generic parameters: inline definitions take them
						// whole, others pair prototype parameter i with the i-th parameter name
						// declared here.
						if(m_oResolvedName is CASTProcedureDecl){
							if(Inline)
								ProcParamSubst = ((CASTProcedureDecl)m_oResolvedName).GenericParams;
							else if(GenericParamsExists){
								int i=0;
								foreach(CASTGenericParam oParm in GenericParams.Items){
									ProcParamSubst.Add(((CASTProcedureDecl)m_oResolvedName).GenericParams.Items[i],oParm.Name);
									i++;
								}
							}
							// From now on Lookup resolves generic names through ProcParamSubst
							// instead of GenericParams.
							ProcSubst = true;

							//Clarion Errata: evaluation of constructor AST procedures results
							//  in extra validation against wrong constructor template overloads
							//  only first overload is validated.
							if(GenericParamsExists && ParametersExists){
								// Parameters are rebuilt in a context made from the prototype's
								// virtual arguments before being merged into the prototype.
								CASTGenericArgCollection args1 = ((CASTProcedureDecl)m_oResolvedName).MakeVirtualArgs();
								CASTGenericContext c1 = MakeContext(null,args1);
								Parameters = Parameters.GetConstructed(c1);
							}
							((CASTProcedureDecl)m_oResolvedName).MergeParameterInfo(Parameters);
						}
						
						// Map and local data resolve after parameters and prototype binding,
						// inside the owning class's scope when there is one.
						if(MapExists)
							Map.ResolveNames(this, (m_oClass==null)?oOwnerClass:m_oClass.ClassDecl, oParams);
						if(DataExists)
							Data.ResolveNames(this, (m_oClass==null)?oOwnerClass:m_oClass.ClassDecl, oParams);
					}
				}

				// An enumerator definition gets E511 for each parameter that is out or by
				// reference.
				if(ParametersExists && IsEnumerator){
					foreach(CASTParameterDecl arg in Parameters.Items){
						if(arg.IsOut || arg.ByRef){
							CError.Report(ErrorCode.E511_EnumeratorInlineProcedureCannotHaveParametersBy,Pos);
						}
					}
				}
			}else{
				// The false pass: code and routines resolve only once the class, if any, has
				// resolved to a class declaration.
				if (GenericParamsExists && (m_oClass == null) && !Inline) 
					return this;

				if(m_oClass==null || m_oClass.ClassDecl!=null){
					if(CodeExists)
						Code.ResolveNames(this, (m_oClass==null)?oOwnerClass:m_oClass.ClassDecl, oParams);
					if(RoutinesExists)
						Routines.ResolveNames(this, (m_oClass==null)?oOwnerClass:m_oClass.ClassDecl, oParams);
				}
			}

			return this;
		}

		/// <summary>
		/// LOCAL_ID and REFERENCE search procedures, variables and types; PROCEDURE, VAR, TYPE and
		/// ROUTINE each search one scope. Earlier scopes win because each later step runs only
		/// while oFound is null.
		/// </summary>
		public override CASTElement Lookup(string strName, string strNameUp, CASTElement oToResolve, EASTElementKind eKind, object oParams, CASTGenericContext context, CASTGenericArgCollection args){
			CASTElement oFound=null;
			bool bProc = (eKind==EASTElementKind.LOCAL_ID || eKind==EASTElementKind.REFERENCE || eKind==EASTElementKind.PROCEDURE);
			bool bVar = (eKind==EASTElementKind.LOCAL_ID || eKind==EASTElementKind.REFERENCE || eKind==EASTElementKind.VAR);
			bool bType = (eKind==EASTElementKind.LOCAL_ID || eKind==EASTElementKind.REFERENCE || eKind==EASTElementKind.TYPE);
			bool bRoutine = (eKind==EASTElementKind.ROUTINE);


			if(bProc){
				// MAP procedures: on the first lookup of a name the cache combines the map's
				// candidates with the enclosing namespace's overloads, then ResolveOverloaded
				// picks one using oParams.
				CASTProcedureList oFounds=null;
				if(MapExists)
					oFounds = Map.GetProcList(strNameUp);
				if(oFounds!=null && oFound==null){
					if(!OverloadedCacheExists || !OverloadedCache.Contains(strNameUp)){
						// last change: we are dealing with only namespace and procedureDefinition...
						CASTElement oParent = ParentObject;
						// Walks up to the nearest namespace, whose overloads are added after the
						// map's own candidates.
						while(!(oParent is CASTNamespace) && oParent!=null){
							oParent = oParent.ParentObject;
						}
						if(!OverloadedCacheExists)
							OverloadedCache = new Hashtable();
						OverloadedCache[strNameUp] = new CASTProcedureList();
						((CASTProcedureList)OverloadedCache[strNameUp]).AddRange(oFounds);

						CASTProcedureList found = ((CASTNamespace)oParent).GetOverloadedDecls(strName, strNameUp);
						if(found!=null)
							((CASTProcedureList)OverloadedCache[strNameUp]).AddRange(found);
					}
					// lookup params might have been deleted or altered in ResolveOverloaded() method
					if(OverloadedCache!=null)
						oFound = ((CASTProcedureList)OverloadedCache[strNameUp]).ResolveOverloaded(oParams, this, null);
				}
			}
			if(bRoutine){
				if(RoutinesExists && Routines.Contains(strNameUp) && oFound==null)
					oFound = (CASTElement)Routines[strNameUp];
			}
			// A qualified type name such as "Foo.Bar" is split at the first '.' or '+' (iPos 3),
			// "Foo" is looked up in local data and "Bar" is resolved as a member of it; a leading
			// separator (iPos 0) leaves the name whole.
			if(bType){
				string strIdStub = strName;
				int iPos = strName.IndexOfAny(new char[]{'.','+'});
				if(iPos > 0){
					strIdStub = strName.Substring(0, iPos);
				}
				string strUpStub = CLexAnalyzer.GetID(strIdStub).NameUp;
				if(DataExists && Data.Contains(strUpStub)){
					CASTElement oData = (CASTElement)Data[strUpStub];
					// The local entry is rejected only when both positions exist, are distinct
					// objects, and share file and line but differ in column.
					if((oData.Pos == null) || (oToResolve.Pos == null) || (oData.Pos == oToResolve.Pos) || !(oData.Pos.File==oToResolve.Pos.File) || (oData.Pos.Line!=oToResolve.Pos.Line) || oData.Pos.Column==oToResolve.Pos.Column){
						if((oData is CASTDeclaration && ((CASTDeclaration)oData).CanBeUsedAsType())
							|| (oData is CASTMemberReferenceExpr && oData.ResolvedElement is CASTDeclaration && ((CASTDeclaration)oData.ResolvedElement).CanBeUsedAsType())){
							if(oFound==null){
								oFound = oData;
								// if type reference is imbedded in a qualified name, resolve the
								// qualifier
								if(iPos > 0){
									string strIdQual = strName.Substring(iPos+1);
									string strUpQual = CLexAnalyzer.GetID(strIdQual).NameUp;
									oFound = oFound.Lookup(strIdQual, strUpQual, oToResolve, EASTElementKind.MEMBERREF, oParams, null, null);
								}
							}
						}
					}
				}
				// Generic names come next: prototype substitutions once ProcSubst is set, else
				// this definition's own parameters, and then the class substitutions.
				if(oFound==null){
					if(ProcSubst){
						oFound = (CASTElement)ProcParamSubst[strNameUp];
					}else if (GenericParamsExists){
						oFound = (CASTElement)GenericParams[strNameUp];
					}
				}
				if(oFound==null){
					oFound = (CASTElement)ClassParamSubst[strNameUp];
				}
			}
				
			if(bVar){
				// Field equates come before parameters, and parameters before local data.
				if(FEQTableExists && FEQTable.Contains(strNameUp) && oFound==null){
					if(FEQTable[strNameUp] is bool){
						CError.Report(ErrorCode.E227_FEQ1CanOnlyBeAssignedToWhenUsedAs,oToResolve.Pos, strName);
					}else
						oFound = (CASTElement)FEQTable[strNameUp];
				}
				if(ParametersExists && Parameters.Contains(strNameUp) && oFound==null)
					oFound = (CASTElement)Parameters[strNameUp];
			
				// implicit local variables of form '$#var' have weird scoping rules -
				// are treated as being declared procedure-level
				EClarType eImplicitType = EClarType.NA;

				// ImplicitVarName returns the undecorated name and sets eImplicitType for an
				// implicit variable; for an ordinary name eImplicitType stays NA.
				string strUndecoratedName = CASTVariableDecl.ImplicitVarName(strName,ref eImplicitType);
				// strNameUp == decorated name for implicit local variables only
				// Have to use the up-cased version of the decorated name when
				// doing the lookup into the hash table.
				string strUndecoratedNameUp = CASTVariableDecl.ImplicitVarName(strNameUp,ref eImplicitType);

				if(DataExists && Data.Contains(strUndecoratedNameUp)){
					CASTElement oData = (CASTElement)Data[strUndecoratedNameUp];
					// parameter declarations don't have positions, thus the test for null
					if(oFound==null){
						// Class declarations that are type-only or interfaces are not accepted as
						// variables; if an earlier scope already matched at another position, the
						// data entry handles the clash.
						if(((oData.Pos == null) || (oToResolve.Pos == null) || (oData.Pos == oToResolve.Pos) || !(oData.Pos.File==oToResolve.Pos.File) || (oData.Pos.Line!=oToResolve.Pos.Line) || oData.Pos.Column==oToResolve.Pos.Column) && (!oData.IsClassDecl || (!((CASTClassDecl)oData).IsTypeOnlyOrInterface())))
							oFound = oData;
					}else if(oFound.Pos.CompareTo(oData.Pos)!=0){
						oData.HandleAlreadyDefined(strName, oFound);
					}
				}else if (eImplicitType != EClarType.NA && oParams is CASTSimpleReferenceExpr ){

					CASTType type = new CASTType(eImplicitType);
					CASTVariableDecl newVarDecl = new CASTVariableDecl(type);
					newVarDecl.ResolvedParent = this;
					newVarDecl.Pos = oToResolve.Pos;
					newVarDecl.OriginalName = strName;
						
					// this is the one referred to in various places - the unadorned name
					newVarDecl.OriginalName = strUndecoratedName;
					newVarDecl.AccessModifier = EAccessModifier.PRIVATE;
					// Arguments that take a ref to & or * are accessable through an extra level of indirection
					// Cant just use Arg.ByRef since we dont know how the expr will be acccessed
					// Set read write for all of them, access will be limited elsewhere if
					// expr is constant
					newVarDecl.Type.Access = ERWAccess.READWRITE;
					newVarDecl.Type.ResolvedParent = newVarDecl;
				    if (newVarDecl.Type.IsClaString()) {
						// String-typed implicit variables receive a length argument of 32.
						CASTPrimitiveExpr lenArg = new CASTPrimitiveExpr(32,newVarDecl.Pos);
						lenArg.ResolvedParent = newVarDecl;
						if(!newVarDecl.ArgumentsExists)
							newVarDecl.Arguments = new CASTExpressionCollection();
						newVarDecl.Arguments.Add(lenArg);

					}
					if(!DataExists)
						Data = new CASTDeclarationCollection();
					Data.Add(newVarDecl);
					
					oFound = newVarDecl;
				}
			}

			// Labels are searched only in the procedure's code statements.
			if(oFound==null && eKind==EASTElementKind.LABEL){
				oFound = Code.Lookup(strName);
			}
			// Fallback order is owning class members, then the base scope; parameter declarations
			// skip the class step.
			if(oFound==null && eKind != EASTElementKind.LOCAL_ID && eKind != EASTElementKind.LABEL){
				//Class: Method|Local variables lookup path
				//Note: System is not an enclosing block of method scope... therefor CASTMemberReferenceExpr
				// is the only way to access class members that are masked by local or type names
				if (oFound==null && m_oClass!=null){
					CASTElement oClassDecl = m_oClass.ResolvedElement;
					if(oClassDecl!=null && oClassDecl.IsClassDecl && !(oToResolve is CASTParameterDecl) ){
						oFound = ((CASTClassDecl)oClassDecl).Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, null);
					}
				}

				//Local name not found. Note: CASTProcedureDefinition.MemberData restricts us from ever calling this method with
				//EASTElementKind.MEMBERDATA. 
				if(oFound==null && eKind != EASTElementKind.CYCLE && eKind != EASTElementKind.LABEL)
					oFound = base.Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, null);
			}

			// Make sure if we haven't found something but have a parent we start resolve all the names there
			// before trying to verify and assume the parent reference is resolved.
			if(eKind==EASTElementKind.SELF || eKind==EASTElementKind.PARENT){
				// SELF or PARENT while the owning class is still unresolved returns this
				// definition.
				if (m_oClass!=null && m_oClass.ResolvedElement==null)
					return this;
			}

			// executed for class fields as well
			if(oFound!=null && !oFound.ResolvedExternal){
				// Every match that is not yet externally resolved, class fields included, passes
				// through CompileUnit.ResolveExternal.
				oFound = CompileUnit.ResolveExternal(oFound, eKind, CurrentModule, oParams);
			}
				
			return oFound;
		}

		/// <summary>
		/// Runs every check without stopping at the first failure and returns false if any check
		/// failed.
		/// </summary>
		public bool CheckTypes(){
			bool bResult=true;
			if(CodeExists && !Code.CheckTypes())
				bResult = false;
			if(RoutinesExists){
				foreach(CASTRoutineDefinition oRou in Routines.Values){
					if(!oRou.CheckTypes())
						bResult = false;
				}
			}
			if(m_oInterface!=null){
				//control comes here for second time if first time
				//error came, some reason..
				//There are some issues with the resolution of procedure
				//declaration when it is being done multiple times, so do
				//not allow any thing to interfere with re-resolution.
				m_oInterface.ResolvedElement = null;
				// The interface is cleared and forced to resolve again on each call.
				m_oInterface.ForceResolve();
			}
			// A prototype marked as a delegate (E191) or abstract (E545) cannot have a body, and
			// either case fails the check.
			if(ResolvedElement!=null && ResolvedElement is CASTProcedureDecl && ((CASTProcedureDecl)ResolvedElement).Delegate){
				CASTProcedureDecl oDecl = (CASTProcedureDecl)ResolvedElement;
				CError.Report(ErrorCode.E191_CannotCreateInstanceOfTypeClassBecause,oDecl.Pos,oDecl.FullName);
				bResult = false;
			}
			if(ResolvedElement != null && ResolvedElement is CASTProcedureDecl && ((CASTProcedureDecl)ResolvedElement).IsAbstract) {
				CASTProcedureDecl method = (CASTProcedureDecl)ResolvedElement;
				CError.Report( ErrorCode.E545_AbstractMethodDeclaredCannotBeCalled, method.Pos, method.FullName);
				bResult = false;
			}
			return bResult;
		}

		/// <summary>
		/// Keys are compared in order: name, presence and value of class, presence and value of
		/// interface, Threaded, IsStatic, routines. A null argument gives -1, and an argument of
		/// another type throws InvalidCastException.
		/// </summary>
		public override int CompareTo(object obj){
			CASTProcedureDefinition oOther = (CASTProcedureDefinition)obj;

			if(oOther == null) return -1;

			// Names differing beyond letter case return -1 whichever definition comes first.
			if(!OriginalName.Equals(oOther.OriginalName,StringComparison.CurrentCultureIgnoreCase))
				return -1;

			if((m_oClass==null) != (oOther.Class==null))
				return (m_oClass==null).CompareTo(oOther.Class==null);
			if(m_oClass != null && oOther.Class != null){
				int iResult = m_oClass.CompareTo(oOther.Class);
				if(iResult != 0)
					return iResult;
			}
			if((m_oInterface==null) != (oOther.Interface==null))
				return (m_oInterface==null).CompareTo(oOther.Interface==null);
			if(m_oInterface != null && oOther.Interface != null){
				int iResult = m_oInterface.CompareTo(oOther.Interface);
				if(iResult != 0)
					return iResult;
			}
			if(Threaded != oOther.Threaded)
				return Threaded.CompareTo(oOther.Threaded);
			if(IsStatic!=oOther.IsStatic)
				return (IsStatic).CompareTo(oOther.IsStatic);
			int i = Routines.CompareTo(oOther.Routines);
			if(i != 0)
				return i;

			return 0;
		}

	}
}
