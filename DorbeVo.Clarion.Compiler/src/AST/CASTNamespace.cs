/*
 * Models one namespace node of the compiler's syntax tree and resolves names inside it. AddChild
 * sorts parsed elements into lazily created collections for usings, map, data, code, procedures
 * and routines. ResolveNames works in two passes chosen by its oParams argument: declarations
 * first, then procedure bodies, code and routines. Lookup finds a name by consulting caches shared
 * by a band of namespaces joined through CombineNS, searching each candidate namespace with
 * LookupInChunk and then falling back to the base lookup and external resolution. GenAnonymClass
 * writes Clarion source for an anonymous class, compiles it in a temporary module and moves the
 * result into this namespace.
 */
using System;
using System.Collections;
using System.CodeDom;
using System.Text;
using System.Threading;
using Clarion;
using ClarionCompiler.SyntaxAnalyzer;
using M = Mono.Cecil;

namespace ClarionCompiler.AST
{
	/// <summary>
	/// Collection fields stay null until first needed. Each getter returns a new, unstored empty
	/// collection when its field is null, so code that adds must first test the matching Exists
	/// flag and assign a real collection; otherwise the addition is lost.
	/// </summary>
	public class CASTNamespace : CASTDeclaration
	{
        #region Constructors and Initializers

        /// <summary>
        /// Chains to the non-external constructor, so the namespace starts with its default using.
        /// </summary>
        public CASTNamespace() : this(false)
		{
		}

		/// <summary>
		/// OriginalName is set only after the non-external initialisation has run.
		/// </summary>
		public CASTNamespace(string sName) : this(false)
		{
			OriginalName = sName;
		}

        /// <summary>
        /// An external namespace gets no usings collection at all. A non-external one starts with
        /// one using of CASTType.m_strInternal whose ResolvedParent is this namespace. The
        /// inner-namespace collection is always created. NA is the default access modifier and acts
        /// as the "not yet computed" marker that DefaultAccessModifier replaces on first read.
        /// </summary>
        public CASTNamespace(bool bExternal)
        {
            External = bExternal;
            if(!bExternal)
            {
                m_collUsings = new CASTUsingCollection();
                CASTUsingDecl c = new CASTUsingDecl(CASTType.m_strInternal);
                c.ResolvedParent = this;
                m_collUsings.Add(c);
            }
            m_collInnerNamespaces = new CASTNamespaceCollection();
            m_eDefaultAccessModifier = EAccessModifier.NA;
        }
        #endregion

        public override EDeclKind Kind
		{
			get
			{
				return EDeclKind.Namespace;
			}
		}

		/// <summary>
		/// bAdded is passed by reference so that a caller feeding several elements registers this
		/// namespace with the module only once, on the first call. Itemize declarations are dropped
		/// before that registration happens.
		/// </summary>
		public void AddChild(CASTElement oElem, CASTModule oMod, ref bool bAdded)
		{
			if (oElem is CASTItemizeDecl)
				return;
			if (!bAdded)
			{
				bAdded = true;
				// Assigning Added gives the namespace a generated name if it has none, before the
				// module receives it.
				Added = true;
				InitParent = oMod;

                // A namespace with no source line (Pos.Line of 0) borrows a body region copied
                // from the module's.
                if (Pos.Line == 0)
                    BodyReg = new Clarion.CASTBodyRegion(oMod.BodyReg);

                oMod.AddChild(this);
			}

            AddChild(oElem);
		}

        /// <summary>
        /// Routes an element by kind. Specific kinds are tested before the general CASTDeclaration
        /// and CASTStatement fallbacks, so moving a check changes where elements land. An element
        /// matching none of the kinds is ignored.
        /// </summary>
        public void AddChild(CASTElement oElem)
        {
            if (oElem is CASTItemizeDecl)
                return;
            if (oElem is CASTUsingDecl)
            {
                // The collection must be assigned before Add, because the getter's empty fallback
                // is never stored.
                if (!UsingsExists) Usings = new CASTUsingCollection();
                Usings.Add(oElem);
                return;
            }
            else if (oElem is CASTMapDecl)
            {
                // A second map does not replace or merge into the first. Only its body region is
                // copied onto the existing map, and its entries are discarded.
                if (!MapExists)
                    Map = (CASTMapDecl)oElem;
                else
                    Map.BodyReg = oElem.BodyReg;
                return;
            }
            else if (oElem is CASTModuleDecl)
            {
                // A module declaration that arrives without a map creates one, so module
                // declarations always end up inside Map.
                if (!MapExists) Map = new CASTMapDecl();
                Map.Add(oElem);
                return;
            }
            if (oElem is CASTRoutineDefinition)
            {
                if (!RoutinesExists) Routines = new CASTRoutineCollection();
                Routines.Add(oElem);
                return;
            }
            if (oElem is CASTDeclaration)
            {
                if (!DataExists) Data = new CASTDeclarationCollection();
                Data.Add(oElem);
                return;
            }
            if (oElem is CASTStatement)
            {
                if (!CodeExists) Code = new CASTStatementCollection();
                // Statements go through AddChild rather than Add, so the statement collection
                // applies its own handling.
                Code.AddChild(oElem);
                return;
            }
        }
		/// <summary>
		/// Write-only. Setting true on a namespace with a null Name gives it CIDInfo.m_strNS as
		/// OriginalName and raises GeneratedName. Setting false does nothing.
		/// </summary>
		public bool Added
		{
			set
			{
				if (value == true)
				{
					if (Name == null)
					{
						GeneratedName = true;
						OriginalName = CIDInfo.m_strNS;
					}
				}
			}
		}


        /// <summary>
        /// Returns a throwaway empty collection when none exists; check UsingsExists before relying
        /// on writes through it.
        /// </summary>
        public CASTUsingCollection Usings
        {
            get
            {
                if (m_collUsings == null)
                    return new CASTUsingCollection();
                else
                    return m_collUsings;
            }
            set
            {
                m_collUsings = value;
            }
        }

        public bool UsingsExists
        {
            get
            {
                if (m_collUsings == null)
                    return false;
                else
                    return true;
            }
        }


        /// <summary>
        /// Same lazy pattern as Usings. The map holds the module declarations, whose prototypes
        /// feed overload and delegate lookups.
        /// </summary>
        public CASTMapDecl Map
        {
            get
            {
                if (m_collMap == null)
                    return new CASTMapDecl();
                else
                    return m_collMap;
            }
            set
            {
                m_collMap = value;
            }
        }

        public bool MapExists
        {
            get
            {
                if (m_collMap == null)
                    return false;
                else
                    return true;
            }
        }


        /// <summary>
        /// Data is keyed by upper-cased name. Lookup also appends to it at runtime: loaded CLR
        /// types and implicit variables are added here.
        /// </summary>
        public CASTDeclarationCollection Data
        {
            get
            {
                if (m_collData == null)
                    return new CASTDeclarationCollection();
                else
                    return m_collData;
            }
            set
            {
                m_collData = value;
            }
        }

        public bool DataExists
        {
            get
            {
                if (m_collData == null)
                    return false;
                else
                    return true;
            }
        }


        public CASTStatementCollection Code
        {
            get
            {
                if (m_collCode == null)
                    return new CASTStatementCollection();
                else
                    return m_collCode;
            }
            set
            {
                m_collCode = value;
            }
        }

        public bool CodeExists
        {
            get
            {
                if (m_collCode == null)
                    return false;
                else
                    return true;
            }
        }


		public CASTRoutineCollection Routines
		{
			get
			{
				if (m_collRoutines == null)
					return new CASTRoutineCollection();
				else
					return m_collRoutines;
			}
			set
			{
				m_collRoutines = value;
			}
		}

		public bool RoutinesExists
		{
			get
			{
				if (m_collRoutines == null)
					return false;
				else
					return true;
			}
		}


		/// <summary>
		/// Procedures are kept in declaration order. LookupInChunk relies on that order, through
		/// Items.IndexOf, to walk back to earlier procedures.
		/// </summary>
		public CASTProcedureCollection Procedures
		{
			get
			{
				if (m_collProcedures == null)
					return new CASTProcedureCollection();
				else
					return m_collProcedures;
			}
			set
			{
				m_collProcedures = value;
			}
		}

		public bool ProceduresExists
		{
			get
			{
				if (m_collProcedures == null)
					return false;
				else
					return true;
			}
		}

		#region Flags

		/// <summary>
		/// Kept as the EState.ByRef bit of the shared m_iFlags field. LocalLookup and External use
		/// other bits of the same field, so each flag needs a distinct bit.
		/// </summary>
		public bool GeneratedName
		{
			get
            {
                if ((m_iFlags & EState.ByRef) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if (value == true)
                    m_iFlags = m_iFlags | EState.ByRef;
                else
                    m_iFlags = m_iFlags & ~EState.ByRef;
            }
		}

		public EAccessModifier DefaultAccessModifier
		{
			get
			{
				// Marks the value INTERNAL before calling ProcessAttributes, so a PUBLIC or
				// INTERNAL attribute can overwrite it through the setter and later reads skip
				// processing. This first read also runs the other attribute handling (GLOBALCLASS,
				// .NET-style resolution, error reports).
				if (m_eDefaultAccessModifier == EAccessModifier.NA)
				{
					m_eDefaultAccessModifier = EAccessModifier.INTERNAL;
                    ProcessAttributes();
				}

				return m_eDefaultAccessModifier;
			}
			set
			{
				m_eDefaultAccessModifier = value;
			}
		}
		#endregion

		/// <summary>
		/// Caches generated classes in CompileUnit.AnonymClasses under a key made from each name's
		/// NameUp form followed by ';'. The key ignores the namespace, so a class generated here
		/// can be returned to any namespace that asks for the same names. The key depends on order:
		/// [a,b] and [b,a] give different classes. An empty list caches null under the empty key.
		/// </summary>
		public CASTClassDecl GetAnonymClass(ArrayList names)
		{
			string name = "";
			foreach (string n in names)
			{
				name += CLexAnalyzer.GetID(n).NameUp + ";";
			}

			if (CompileUnit.AnonymClasses.Contains(name))
			{
				return (CASTClassDecl)CompileUnit.AnonymClasses[name];
			}

			CASTClassDecl cd = GenAnonymClass(names);
			CompileUnit.AnonymClasses[name] = cd;

			return cd;
		}

		/// <summary>
		/// Built once on first request and reused afterwards; assigning LambdaClass replaces the
		/// cached value.
		/// </summary>
		public override System.CodeDom.CodeTypeDeclaration GetLambdaClass()
		{
			if (LambdaClass == null) {
				LambdaClass = GenLambdaClass();
			}

			return LambdaClass;
		}

		public CodeTypeDeclaration LambdaClass {
			get { return m_LambdaClass; }
			set { m_LambdaClass = value; }
		}

		/// <summary>
		/// Lines are joined with CRLF because the text is handed straight to the analyzer as
		/// source.
		/// </summary>
		private void AppendLine(ref string s, string line)
		{
			s += line + "\r\n";
		}

		/// <summary>
		/// For names ["X","Y"] the loop yields the class name __CLA_Anonymous__CLA_X__CLA_Y, the
		/// type parameters "__CLA_TX, __CLA_TY", the constructor parameters "__CLA_TX pX, __CLA_TY
		/// pY", and a hash expression that adds the EqualityComparer hash of self.__CLA_mX to that
		/// of self.__CLA_mY.
		/// </summary>
		public CASTClassDecl GenAnonymClass(ArrayList names)
		{
			// With no names there is nothing to generate, and callers receive null.
			if (names.Count == 0)
				return null;

			bool bFirst = true;

			// generate code
			string src = String.Empty;
			string nameString = String.Empty;
			string ctorString = String.Empty;
			string hashString = String.Empty;

			string cname = "__CLA_Anonymous";
			foreach (string n in names)
			{
				cname += "__CLA_" + n;

				if(nameString != String.Empty)
					nameString += ", ";
				nameString += "__CLA_T" + n;

				if(ctorString != String.Empty)
					ctorString += ", ";
				ctorString += "__CLA_T" + n + " p" + n;

				if (hashString != String.Empty)
					hashString += " + ";
				hashString += "System.Collections.Generic.EqualityComparer<__CLA_T" + n + ">.Default.GetHashCode(self.__CLA_m" + n + ")";
			}

			// The generated program declares a generic class with one type parameter per name,
			// inside a NAMESPACE named after this one. It has a constructor storing each argument,
			// and a private field plus a get-only public property for each name. It overrides
			// Equals, GetHashCode and ToString, and ends with an empty CODE section.
			AppendLine(ref src, "  PROGRAM");
			AppendLine(ref src, "  NAMESPACE " + OriginalName);
			AppendLine(ref src, "");
			AppendLine(ref src, cname + " CLASS<" + nameString + ">, INTERNAL, NETCLASS");

			AppendLine(ref src, "");
			AppendLine(ref src, "Construct PROCEDURE(" + ctorString + "), PUBLIC");
			AppendLine(ref src, "  INLINE");
			AppendLine(ref src, "    CODE");
			foreach (string n in names)
			{
				AppendLine(ref src,"      self.__CLA_m" + n + " = p" + n);
			}
			AppendLine(ref src,"  END");

			AppendLine(ref src, "");
			foreach (string n in names)
			{
				AppendLine(ref src,"__CLA_m" + n + " __CLA_T" + n + ", PRIVATE");
				AppendLine(ref src, "");
				AppendLine(ref src,n + " PROPERTY, __CLA_T" + n + ", GETONLY, PUBLIC");
				AppendLine(ref src,"  INLINE");
				AppendLine(ref src,"    GETTER");
				AppendLine(ref src,"      CODE");
				AppendLine(ref src,"        return self.__CLA_m" + n);
				AppendLine(ref src,"  END");
				AppendLine(ref src, "");
			}

			// Equals returns false when the other object is not the same constructed class.
			// Otherwise it compares field by field with the default EqualityComparer of each type
			// parameter and returns true only if all of them match.
			AppendLine(ref src,"Equals PROCEDURE(object o), BOOL, DERIVED");
			AppendLine(ref src,"  INLINE");
			AppendLine(ref src,"inst " + cname + "<" + nameString + ">");
			AppendLine(ref src,"    CODE");
			AppendLine(ref src,"      inst = o AS " + cname + "<" + nameString + ">");
			AppendLine(ref src,"      IF inst &= null");
			AppendLine(ref src,"        RETURN FALSE");
			AppendLine(ref src,"      END");
			foreach (string n in names)
			{
				AppendLine(ref src,"      IF NOT System.Collections.Generic.EqualityComparer<__CLA_T" + n + ">.Default.Equals(self.__CLA_m" + n + ", inst.__CLA_m" + n + ")");
				AppendLine(ref src,"        RETURN FALSE" );
				AppendLine(ref src,"      END" );
			}

			AppendLine(ref src,"      RETURN TRUE");
			AppendLine(ref src,"  END");

			AppendLine(ref src, "");
			AppendLine(ref src,"GetHashCode PROCEDURE, SIGNED, DERIVED");
			AppendLine(ref src,"  INLINE");
			AppendLine(ref src,"    CODE");
			AppendLine(ref src,"      RETURN " + hashString);
			AppendLine(ref src,"  END");

			AppendLine(ref src, "");
			AppendLine(ref src,"ToString PROCEDURE, STRING, DERIVED");
			AppendLine(ref src,"  INLINE");
			AppendLine(ref src,"    CODE");
			AppendLine(ref src,"      sb OF System.Text.StringBuilder = NEW System.Text.StringBuilder()");
			// bFirst puts a separator before every pair except the first, so ToString renders as X
			// = 1, Y = 2 between the brace literals.
			foreach (string n in names)
			{
				if (!bFirst)
				{
					AppendLine(ref src,"      sb.Append(', ')");
				}
				else
				{
					bFirst = false;
				}
				AppendLine(ref src, "      sb.Append('" + n + " = ')");
				AppendLine(ref src,"      sb.Append(self.__CLA_m" + n + ")");
			}
			AppendLine(ref src,"      RETURN '{{ ' & sb.ToString() & ' }'");
			AppendLine(ref src,"  END");

			//End class
			AppendLine(ref src,"");
			AppendLine(ref src," END");
			AppendLine(ref src,"");
			AppendLine(ref src,"  CODE");


			// Compile code
			CAnalyzer oAna = new CAnalyzer(CompileUnit, CompileUnit.IncludeDirs, null);
			// The source is processed with this namespace's file as its position and the first
			// module's equates. The following lines assume Process appended the parsed module as
			// the last entry of CompileUnit.Modules.
			oAna.Process(Pos.File, src, ((CASTModule)CompileUnit.Modules[0]).Equates, 1, null, false);

			// remove temporary module
			CASTModule oMod = (CASTModule)CompileUnit.Modules[CompileUnit.Modules.Count - 1];
			// The temporary module is removed so that it does not stay among the unit's modules;
			// only its class and procedures are kept, moved into this namespace.
			CompileUnit.Modules.RemoveAt(CompileUnit.Modules.Count - 1);

			// preprocess
			CASTNamespace ns = (CASTNamespace)oMod.Namespaces.GetFirst();
			// The generated class is taken as the first data declaration of the first namespace in
			// the temporary module.
			CASTClassDecl cd = (CASTClassDecl)ns.Data.GetFirst();
			if (!DataExists)
				Data = new CASTDeclarationCollection();
			// Re-parents the class so that its later resolution happens under this namespace
			// rather than the discarded one.
			cd.InitParent = this;
			Data.Add(cd);

			// preprocess procedures
			if (!ProceduresExists)
				Procedures = new CASTProcedureCollection();
			// Procedures produced for the class are moved here as well, each re-parented to this
			// namespace.
			foreach (CASTProcedureDefinition pd in ns.Procedures.Values)
			{
				pd.InitParent = this;
				Procedures.Add(pd);
			}

			// resolve
			foreach (CASTProcedureDefinition pd in ns.Procedures.Values)
			{
				// Each procedure is resolved in both passes, declarations (true) and then bodies
				// (false), with this class as owner. The class itself is resolved afterwards with
				// null parameters.
				pd.ResolveNames(this, cd, true);
				pd.ResolveNames(this, cd, false);
			}
			cd.ResolveNames(this, null, null);

			return cd;
		}

		/// <summary>
		/// Cleans child elements and empties the lookup caches, including the band-wide tables
		/// shared with combined namespaces. Only the usings collection itself is cleared; the other
		/// collections keep their cleaned entries.
		/// </summary>
		public override void Cleanup()
		{
			if (m_collUsings != null)
			{
				foreach (CASTElement oElem in m_collUsings)
					oElem.Cleanup();
				m_collUsings.Clear();
			}
			if (m_collMap != null)
			{
				foreach (CASTElement oElem in m_collMap.Values)
					oElem.Cleanup();
			}
			if (m_collData != null)
			{
				foreach (Object oObj in m_collData.Values)
				{
					if (oObj is CASTElement)
						((CASTElement)oObj).Cleanup();
				}
			}
			if (m_collCode != null)
			{
				foreach (CASTElement oElem in m_collCode)
					oElem.Cleanup();
			}
			if (m_collProcedures != null)
			{
				foreach (CASTElement oElem in m_collProcedures.Values)
					oElem.Cleanup();
			}
			if (m_collRoutines != null)
			{
				foreach (CASTElement oElem in m_collRoutines.Values)
					oElem.Cleanup();
			}
			if (m_htNotInHere != null)
				m_htNotInHere.Clear();
			if (m_htCommonNotInHere != null)
				m_htCommonNotInHere.Clear();
			if (m_htCommonCanBeHere != null)
				m_htCommonCanBeHere.Clear();
			if (m_htDelegateDecls != null)
				m_htDelegateDecls.Clear();

			if (m_htAssemblyForClass != null)
				m_htAssemblyForClass.Clear();
			if (m_htCombined != null)
				m_htCombined.Clear();
			if (m_htFEQTable != null)
				m_htFEQTable.Clear();
		}

		/// <summary>
		/// Nested namespaces by upper-cased name. LookupInChunk returns one when a type-like lookup
		/// matches its name.
		/// </summary>
		public CASTNamespaceCollection InnerNamespaces
		{
			get
			{
				if (m_collInnerNamespaces == null)
					return new CASTNamespaceCollection();
				else
					return m_collInnerNamespaces;
			}
			set
			{
				m_collInnerNamespaces = value;
			}
		}

		public bool InnerNamespacesExists
		{
			get
			{
				if (m_collInnerNamespaces == null)
					return false;
				else
					return true;
			}
		}

		/// <summary>
		/// Maps upper-cased class names to assemblies. LookupInChunk consults it, and loads the
		/// type into Data, only when no other source matched.
		/// </summary>
		public Hashtable AssemblyForClass
		{
			get
			{
				if (m_htAssemblyForClass == null)
					return new Hashtable();
				else
					return m_htAssemblyForClass;
			}
			set
			{
				m_htAssemblyForClass = value;
			}
		}

		public bool AssemblyForClassExists
		{
			get
			{
				if (m_htAssemblyForClass == null)
					return false;
				else
					return true;
			}
		}

		

		/// <summary>
		/// Held in the EState.AddedTORProcDef bit. When set, Lookup searches only this namespace
		/// and skips both the combined band and the dotted or base fallbacks.
		/// </summary>
		public bool LocalLookup
		{
			get
			{
				if ((m_iFlags & EState.AddedTORProcDef) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if (value == true)
					m_iFlags = m_iFlags | EState.AddedTORProcDef;
				else
					m_iFlags = m_iFlags & ~EState.AddedTORProcDef;
			}
		}

		/// <summary>
		/// Held in the EState.AsClass bit and set by the constructor from its argument.
		/// </summary>
		public bool External
		{
			get
			{
				if ((m_iFlags & EState.AsClass) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if (value == true)
					m_iFlags = m_iFlags | EState.AsClass;
				else
					m_iFlags = m_iFlags & ~EState.AsClass;
			}
		}

		/// <summary>
		/// Each entry is either a bool, which makes a VAR-like lookup report UNK_ID, or the element
		/// to return.
		/// </summary>
		public Hashtable FEQTable
		{
			get
			{
				if (m_htFEQTable == null)
					return new Hashtable();
				else
					return m_htFEQTable;
			}
			set
			{
				m_htFEQTable = value;
			}
		}

		public bool FEQTableExists
		{
			get
			{
				if (m_htFEQTable == null)
					return false;
				else
					return true;
			}
		}

		#region Attributes

		/// <summary>
		/// Joins this namespace into oNS's band, so that all members share the combined set and the
		/// common miss and can-be-here caches; a miss or hit cached by one member applies to all.
		/// If oNS has no band yet, fresh tables are created, given to both, and both are
		/// registered. Otherwise this namespace adopts oNS's tables. Any band this namespace
		/// already had is replaced, not merged.
		/// </summary>
		public void CombineNS(CASTNamespace oNS)
		{
			if (Pos == null && Pos.CompareTo(oNS) == 0)
				return;

			if (oNS.m_htCombined == null)
			{
				m_htCombined = new Hashtable();
				m_htCommonNotInHere = new Hashtable();
                m_htCommonCanBeHere = new Hashtable();
                foreach (EASTElementKind k in Enum.GetValues(typeof(EASTElementKind)))
                    m_htCommonCanBeHere[k] = new Hashtable();

				oNS.m_htCombined = m_htCombined;
				oNS.m_htCommonNotInHere = m_htCommonNotInHere;
				oNS.m_htCommonCanBeHere = m_htCommonCanBeHere;
				m_htCombined[oNS] = string.Empty;
				m_htCombined[this] = string.Empty;
			}
			else
			{
				m_htCombined = oNS.m_htCombined;
				m_htCommonNotInHere = oNS.m_htCommonNotInHere;
				m_htCommonCanBeHere = oNS.m_htCommonCanBeHere;
				m_htCombined[this] = string.Empty;
			}
		}
		#endregion

		#region Process Attributes

        /// <summary>
        /// Every attribute is either handled and marked Processed, or reported as INVALID_ARG.
        /// .NET-style attributes are resolved against this namespace. GLOBALCLASS stores a class
        /// name that ResolveNames later turns into a global class. PUBLIC and INTERNAL set the
        /// default access modifier.
        /// </summary>
        public override void ProcessAttributes()
		{
			if (AttributesExists)
			{
				foreach (CASTAttribute oAttr in Attributes)
				{
					if (oAttr.DotNetStyle)
					{
						oAttr.ResolveNames(this, null, null);
						oAttr.Processed = true;
					}
					else if (oAttr.AttrType == EASTAttributeType.GLOBALCLASS)
					{
						GlobalClassName = oAttr.GetStringFromAttribute(false, 1, 1, 0);
						oAttr.Processed = true;
					}
					else if (oAttr.AttrType == EASTAttributeType.PUBLIC)
					{
						DefaultAccessModifier = EAccessModifier.PUBLIC;
						oAttr.Processed = true;
					}
					else if (oAttr.AttrType == EASTAttributeType.INTERNAL)
					{
						DefaultAccessModifier = EAccessModifier.INTERNAL;
						oAttr.Processed = true;
					}

					else
						CError.Report(ErrorCode.INVALID_ARG, oAttr.Pos, oAttr.Name);
				}
			}
		}

		#endregion

		#region Resolve Names

        /// <summary>
        /// Namespaces never match another declaration by signature, so they are never treated as
        /// overloads or duplicates by that comparison.
        /// </summary>
        public override bool IsSignatureEqualTo(CASTDeclaration oDecl)
        {
            return false;
        }

        /// <summary>
        /// A null or true oParams runs the declaration pass; false runs the body pass. Any other
        /// non-null value must be a bool or the cast throws. The first pass must finish before the
        /// second, because procedure bodies and code depend on the resolved data and prototypes.
        /// </summary>
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            if (oParams == null || (bool)oParams == true)
            {
                base.ResolveNames(oParent, oOwnerClass, oParams);

                // A GLOBALCLASS attribute creates a class declaration flagged IsGlobalClass that
                // is registered only in the unit's full-name table, not in Data.
                if (GlobalClassName != null)
                {
                    CASTClassDecl cd = new CASTClassDecl();
                    cd.Pos = Pos;
                    cd.ResolvedParent = this;
                    cd.IsGlobalClass = true;
                    cd.OriginalName = GlobalClassName;
                    CompileUnit.TryAddFullNameDecl(cd);
                }

                if (UsingsExists) Usings.ResolveNames(this, oOwnerClass, oParams);
                if (MapExists) Map.ResolveNames(this, oOwnerClass, oParams);

                if (DataExists) Data.ResolveNames(this, oOwnerClass, oParams);

                if (ProceduresExists) Procedures.ResolveNames(this, oOwnerClass, true);

                // The map is checked only after the procedures' declaration pass has run.
                if (MapExists) Map.CheckResolved();
            }
            else
            {
                if (ProceduresExists) Procedures.ResolveNames(this, oOwnerClass, false);

                if (CodeExists) Code.ResolveNames(this, oOwnerClass, oParams);
                if (RoutinesExists) Routines.ResolveNames(this, oOwnerClass, false);
            }

            return this;
        }


        #endregion

        #region Lookup

        /// <summary>
        /// Only strNameUp is used for the search. The result is null when there is no map.
        /// </summary>
        public CASTProcedureList GetOverloadedDecls(string strName, string strNameUp)
		{
			if (MapExists)
				return Map.GetProcList(strNameUp);
			else
				return null;
		}

		public CASTProcedureList GetOverloadedDefs(string strName, string strNameUp)
		{
			if (ProceduresExists)
				return Procedures.GetProcList(strNameUp);
			else
				return null;
		}

		/// <summary>
		/// Built once and cached until Cleanup. It scans every prototype of every module
		/// declaration, marks any with a TYPE or DELEGATE attribute as Delegate, and indexes the
		/// delegates by NameUp, so a later duplicate name overwrites an earlier one. Prototypes
		/// added after the first call are not seen.
		/// </summary>
		Hashtable GetDelegateDecls()
		{
			if (m_htDelegateDecls == null)
			{
				m_htDelegateDecls = new CASTProcedureCollection();

				if (MapExists)
					foreach (CASTModuleDecl oModDecl in Map.Values)
					{
						if (oModDecl.ProcPrototypesExists)
							foreach (CASTProcedureList oProcDeclList in oModDecl.ProcPrototypes.Values)
								foreach (CASTProcedureDecl oProcDecl in oProcDeclList)
								{
                                    if (oProcDecl.AttributesExists)
									{
										foreach (CASTAttribute oAttr in oProcDecl.Attributes)
											if (oAttr.AttrType == EASTAttributeType.TYPE ||
											    oAttr.AttrType == EASTAttributeType.DELEGATE)
												oProcDecl.Delegate = true;
									}
									if (oProcDecl.Delegate)
									{
										m_htDelegateDecls[oProcDecl.NameUp] = oProcDecl;
									}
								}
					}
			}

			return m_htDelegateDecls;
		}

		/// <summary>
		/// Searches only this namespace's own contents. bCantBeFound starts true and is cleared
		/// whenever the name is present in some store, even if the candidate there is rejected.
		/// Names that stay unfound are recorded, with their kinds, in this namespace's private miss
		/// cache.
		/// </summary>
		public CASTElement LookupInChunk(string strName, string strNameUp, CASTElement oToResolve, EASTElementKind eKind, object oParams, ref bool bCantBeFound)
		{
			bCantBeFound = true;

			if (m_htNotInHere == null)
				m_htNotInHere = new Hashtable();

			// A cached miss applies only if its recorded kind bits include every bit of eKind. It
			// is ignored when oParams is a procedure definition, because the local-type search
			// below depends on that caller.
			if (strNameUp != null &&
				m_htNotInHere.Contains(strNameUp) && ((EASTElementKind)m_htNotInHere[strNameUp] & eKind) == eKind && !(oParams is CASTProcedureDefinition))
				return null;

			CASTElement oRetVal = null;

			// Broad kinds (LOCAL_ID, REFERENCE, MEMBERREF) search procedures, variables and types
			// together. The narrow kinds search just one store: PROCEDURE, PROCDEF, VAR, TYPE or
			// ROUTINE.
			bool bProc = eKind == EASTElementKind.LOCAL_ID ||
						eKind == EASTElementKind.REFERENCE ||
						eKind == EASTElementKind.MEMBERREF ||
						eKind == EASTElementKind.PROCEDURE;
			bool bProcDef = eKind == EASTElementKind.PROCDEF;
			bool bVar = eKind == EASTElementKind.LOCAL_ID ||
						eKind == EASTElementKind.REFERENCE ||
						eKind == EASTElementKind.MEMBERREF ||
						eKind == EASTElementKind.VAR;
			bool bType = eKind == EASTElementKind.LOCAL_ID ||
						eKind == EASTElementKind.REFERENCE ||
						eKind == EASTElementKind.MEMBERREF ||
						eKind == EASTElementKind.TYPE;
			bool bRoutine = eKind == EASTElementKind.ROUTINE;


			if (bRoutine)
			{
				// oRetVal is still null at this point, so a matching routine is simply taken.
				if (RoutinesExists && Routines.Contains(strNameUp))
				{
					bCantBeFound = false;
					if (oRetVal == null || oRetVal == Routines[strNameUp])
					{
						oRetVal = (CASTElement)Routines[strNameUp];
					}
					else if (oRetVal != Routines[strNameUp])
					{
						((CASTElement)Routines[strNameUp]).HandleAlreadyDefined(strName, oRetVal);
					}
				}
			}

			if (bType)
			{
				if (DataExists && Data.Contains(strNameUp))
				{
					bCantBeFound = false;

					CASTElement oDecl = Data[strNameUp] as CASTElement;

					if (oDecl != null)
					{
						// A data entry counts as a type when it can be used as one directly, or
						// through a member reference whose resolved declaration can.
						if ( 
							  (oDecl is CASTDeclaration && ((CASTDeclaration)oDecl).CanBeUsedAsType()) || 
							  (oDecl is CASTMemberReferenceExpr && oDecl.ResolvedElement is CASTDeclaration && ((CASTDeclaration)oDecl.ResolvedElement).CanBeUsedAsType()))
						{
							if ((oToResolve == null) || oDecl.Pos == oToResolve.Pos || oDecl.Pos == null || oToResolve.Pos == null || oDecl.Pos.File != oToResolve.Pos.File || oDecl.Pos.Line != oToResolve.Pos.Line || oDecl.Pos.Column == oToResolve.Pos.Column)
							{
								if (oRetVal == null || oRetVal == oDecl)
								{
									oRetVal = oDecl;
								}
								else if (oRetVal != oDecl)
								{
									oDecl.HandleAlreadyDefined(strName, oRetVal);
								}
							}
						}
					}
				}
				// A delegate prototype of the same name overrides a type already found in Data and
				// reports AMBIG_ID at the reference.
				Hashtable htDelegateDecls = GetDelegateDecls();
				if (htDelegateDecls.Contains(strNameUp))
				{
					bCantBeFound = false;

					CASTProcedureDecl oDecl = (CASTProcedureDecl)htDelegateDecls[strNameUp];
					if (oRetVal != null)
					{
						CError.Report(ErrorCode.AMBIG_ID, oToResolve.Pos, strName);
					}
					oRetVal = oDecl;
				}


				//Look for totally local types
				if (oParams is CASTProcedureDefinition)
				{
					int iIdx = 0;
					CASTProcedureCollection procedures = null;
					CASTProcedureDefinition procDef = null;
					CASTProcedureDefinition prevProc = (CASTProcedureDefinition)oParams;

					if (prevProc.CurrentNamespace != null)
					{
						procedures = prevProc.CurrentNamespace.Procedures;
					}
					if (procedures != null)
					{
						iIdx = procedures.Items.IndexOf(prevProc);
					}
					// A procedure at index 0, or one not in the list (-1), has no predecessor, so
					// no local search happens.
					if (iIdx > 0)
					{
						procDef = (CASTProcedureDefinition)procedures.Items[iIdx - 1];
						iIdx--;
					}

					bool bDone = false;
					while (procDef != null && !bDone && oRetVal == null)
					{
						if (procDef != null && procDef.DataExists && procDef.Data.Contains(strNameUp))
						{
							if (procDef.Data[strNameUp] is CASTDeclaration)
							{
								CASTDeclaration oDecl = (CASTDeclaration)procDef.Data[strNameUp];
								if (oDecl.IsClassDecl)
								{
									if ((oDecl.Pos == null || oToResolve.Pos == null || (oDecl.Pos == oToResolve.Pos || oDecl.Pos.File != oToResolve.Pos.File || oDecl.Pos.Line != oToResolve.Pos.Line || oDecl.Pos.Column == oToResolve.Pos.Column)))
									{
										if (oRetVal == null || oRetVal == oDecl)
										{
											oRetVal = oDecl;
										}
										else if (oRetVal != oDecl)
										{
											oDecl.HandleAlreadyDefined(strName, oRetVal);
										}
									}
								}
							}
						}
						bDone = !procDef.IsLocalDerivedMethod;
						if (iIdx > 0)
						{
							procDef = (CASTProcedureDefinition)procedures.Items[iIdx - 1];
							iIdx--;
						}
						else
						{
							procDef = null;
						}
					}
				}

				if (InnerNamespacesExists)
				{
					if (InnerNamespaces.Contains(strNameUp))
					{
						bCantBeFound = false;
						CASTNamespace ns = (CASTNamespace)InnerNamespaces[strNameUp];
						if (oRetVal == null || oRetVal == ns)
						{
							oRetVal = ns;
						}
						else if (oRetVal != ns)
						{
							ns.HandleAlreadyDefined(strName, oRetVal);
						}
					}
				}

				//Attempt to create the CIL type
				if (oRetVal == null && AssemblyForClassExists && AssemblyForClass.Contains(strNameUp))
				{
					bCantBeFound = false;
					string sResolved = CLexAnalyzer.GetID(FullName + "." + strName).NameUp;

                    CASTDeclaration oReturned;
                    object oObj;
                    if (IsCF == false)
                    {
                        Type oType = (Type)CompileUnit.Name2Type[sResolved];

                        oReturned = CASTDeclaration.Preload(oType, CompileUnit);

                        oReturned.OriginalName = oType.Name;
                        oObj = oType;
                    }
                    else
                    {
                        M.TypeDefinition oType = (M.TypeDefinition)CompileUnit.Name2Type[sResolved];

                        oReturned = CASTDeclaration.Preload(oType, CompileUnit);

                        oReturned.OriginalName = oType.Name;
                        oObj = oType;
                    }

					oReturned.ResolvedParent = this;
					if (!DataExists)
						Data = new CASTDeclarationCollection();
					// Adding the loaded declaration to Data lets later lookups find it in the Data
					// branch above instead of loading it again.
					Data.Add(oReturned);

					foreach (CASTModule oTmpMod in CompileUnit.Modules)
					{
						// Modules that have a using of this name resolving to a namespace also get
						// the declaration in their own Decls under the same name.
						if (oTmpMod.UsingDeclsExists && oTmpMod.UsingDecls.Contains(strNameUp))
						{
							Object oUsingDecl = oTmpMod.UsingDecls[strNameUp];
							if (oUsingDecl is CASTNamespace)
							{
								if (!oTmpMod.DeclsExists)
									oTmpMod.Decls = new CASTDeclarationCollection();
								oTmpMod.Decls[strNameUp] = oReturned;
							}
						}
					}

					CompileUnit.FullNameDecls[sResolved] = oReturned;
					if (oRetVal == null || oRetVal == oReturned)
					{
						oRetVal = oReturned;
					}
					else if (oRetVal != oReturned)
					{
						oReturned.HandleAlreadyDefined(strName, oRetVal);
					}

                    // LoadFrom runs only after the declaration is registered in Data, the modules
                    // and FullNameDecls.
                    if (IsCF == false)
                        oReturned.LoadFrom((Type)oObj, this);
                    else
                        oReturned.LoadFrom((M.TypeDefinition)oObj, this);
                }

			}
			if (bProc)
			{
				// The overload list combines this namespace's map prototypes with the map
				// prototypes of every procedure definition.
				CASTProcedureList ltProc = GetOverloadedDecls(strName, strNameUp);

				if (ProceduresExists)
				{
					foreach (CASTProcedureDefinition v in Procedures.Values)
					{
						if (v.MapExists)
						{
							CASTProcedureList ltDef = v.Map.GetProcList(strNameUp);
							if (ltDef != null)
							{
								if (ltProc == null)
								{
									ltProc = ltDef;
								}
								else
								{
									ltProc.AddRange(ltDef);
								}
							}
						}
					}
				}

				if (ltProc != null)
				{
					bCantBeFound = false;

					// For LOCAL_ID lookups that are not resolving a procedure declaration, errors
					// are switched off during overload resolution and back on afterwards, so a
					// failed match under this broad kind reports nothing.
					bool bSuppressErrors = eKind == EASTElementKind.LOCAL_ID && !(oToResolve is CASTProcedureDecl);
					if (bSuppressErrors)
						CError.SkipErrors(true);
					CASTElement oDecl = ltProc.ResolveOverloaded(oParams, oToResolve, null);
					if (bSuppressErrors)
						CError.SkipErrors(false);

					// An overload result replaces an earlier result that is null or a procedure
					// declaration, such as a delegate found in the type search.
					if (oRetVal == null || oRetVal is CASTProcedureDecl)
					{
						oRetVal = oDecl;
					}
					else if (oDecl != null && oRetVal != oDecl)
					{
						oDecl.HandleAlreadyDefined(strName, oRetVal);
					}
				}
			}

			if (bProcDef)
			{
				CASTProcedureList ltProc = GetOverloadedDefs(strName, strNameUp);

				if (ltProc != null)
				{
					bCantBeFound = false;
					bool bSuppressErrors = eKind == EASTElementKind.LOCAL_ID && !(oToResolve is CASTProcedureDefinition);
					if (bSuppressErrors)
						CError.SkipErrors(true);

					CASTElement oDecl = ltProc.ResolveOverloaded(oParams, oToResolve, null);

					if (bSuppressErrors)
						CError.SkipErrors(false);

					if (oRetVal == null || oRetVal == oDecl)
					{
						oRetVal = oDecl;
					}
					else if (oDecl != null && oRetVal != oDecl)
					{
						oDecl.HandleAlreadyDefined(strName, oRetVal);
					}
				}
			}

			if (bVar)
			{
				// Looking for FEQ table
				if (FEQTableExists && FEQTable.Contains(strNameUp))
				{
					bCantBeFound = false;
					if (oRetVal == null)
					{

						// This field is not known
						if (FEQTable[strNameUp] is bool)
						{
							CError.Report(ErrorCode.UNK_ID, oToResolve.Pos, strName);
						}
						else
						{
							oRetVal = (CASTElement)FEQTable[strNameUp];
						}
					}
				}

				// Looking for Implicits
				EClarType eType = EClarType.NA;
				// ImplicitVarName may rewrite the name and sets eType through its ref argument. A
				// rewritten name counts as found even if no variable exists yet.
				string strImplicitVarName = CASTVariableDecl.ImplicitVarName(strName, ref eType);
				string strImplicitVarNameUp = CASTVariableDecl.ImplicitVarName(strNameUp, ref eType);



				if (!strImplicitVarName.Equals(strName, StringComparison.CurrentCultureIgnoreCase))
					bCantBeFound = false;

				if (DataExists && Data.Contains(strImplicitVarNameUp))
				{
					bCantBeFound = false;
					CASTElement oDecl = Data[strImplicitVarNameUp] as CASTElement;
					if (oDecl != null)
					{
						if (oRetVal == null || oRetVal == oDecl)
						{
							oRetVal = oDecl;
						}
						else if (oRetVal != oDecl)
						{
							oDecl.HandleAlreadyDefined(strName, oRetVal);
						}
					}
				}
				else if (eType != EClarType.NA && oParams is CASTSimpleReferenceExpr && oToResolve.CurrentNamespace == this)
				{
					bCantBeFound = false;
					// Create it
					CASTType type = new CASTType(eType);
					type.Access = ERWAccess.READWRITE;
					type.ResolvedParent = this;


					CASTVariableDecl vd = new CASTVariableDecl(type);
					vd.ResolvedParent = this;
					vd.OriginalName = strImplicitVarName;
					vd.Pos = ((CASTSimpleReferenceExpr)oParams).Pos;
					vd.AccessModifier = EAccessModifier.INTERNAL;
					vd.Implicit = true;

					// A string-typed implicit variable gets one primitive-expression argument of
					// 32 at the reference's position.
					if(vd.Type.IsClaString())
					{
						CASTPrimitiveExpr oExpr = new CASTPrimitiveExpr(32, vd.Pos);
						oExpr.ResolvedParent = vd;
						if (!vd.ArgumentsExists)
							vd.Arguments = new CASTExpressionCollection();
						vd.Arguments.Add(oExpr);
					}

					if (!DataExists)
						Data = new CASTDeclarationCollection();
					Data.Add(vd);

					oRetVal = vd;
				}
			}

			if (oRetVal == null)
			{
				if (eKind == EASTElementKind.LABEL)
				{
					// Labels are searched in the code only when nothing else matched. Without
					// code, the getter's empty collection just finds nothing.
					oRetVal = Code.Lookup(strName);

					if (oRetVal != null)
						bCantBeFound = false;
				}
			}

			bool bExternal = true;
			if (oRetVal == null)
			{
				if (bType)
				{
					// A dotted type name is split at its last '.' or '+'. For "Outer.Inner",
					// Data["OUTER"] must be a declaration, and "Inner" is then looked up inside it
					// as a MEMBERREF. The same index is applied to strNameUp, so both forms must
					// have equal length.
					int iDot = strName.LastIndexOfAny(m_arrDelimiters);
					if (iDot > 0)
					{
						string strModule = strNameUp.Substring(0, iDot);
						if (iDot > 0 && DataExists && Data.Contains(strModule) && Data[strModule] is CASTDeclaration)
						{
							bCantBeFound = false;
							CASTDeclaration module = (CASTDeclaration)Data[strModule];
							string strNewName = strName.Substring(iDot + 1);
							string strNewNameUp = strNameUp.Substring(iDot + 1);

							oRetVal = module.Lookup(strNewName, strNewNameUp, oToResolve, EASTElementKind.MEMBERREF, oParams, null, null);
							// A member found through the containing declaration skips the
							// ResolveExternal step below.
							bExternal = false;
						}
					}
				}
			}

			if (bCantBeFound)
			{
				if (strNameUp != null)
				{
					if (m_htNotInHere.Contains(strNameUp))
					{
						// Kinds accumulate as a bitmask per name, so a miss for VAR followed by
						// one for TYPE records both.
						m_htNotInHere[strNameUp] = (EASTElementKind)m_htNotInHere[strNameUp] | eKind;
					}
					else
					{
						m_htNotInHere[strNameUp] = eKind;
					}
				}
			}

			if (bExternal && oRetVal != null)
			{
				// In C7 files, a result already marked ResolvedExternal is not resolved again;
				// elsewhere every external result goes through ResolveExternal.
				if (!CompileUnit.C7File || !oRetVal.ResolvedExternal)
				{
					oRetVal = CompileUnit.ResolveExternal(oRetVal, eKind, CurrentModule, oParams);
				}
			}



			return oRetVal;
		}

        /// <summary>
        /// Clears the cached misses and can-be-here entries for a newly declared name so lookups
        /// see it. When NoCode is set, the name is cleared from every kind's can-be-here table. Otherwise
        /// only the REFERENCE, VAR and LOCAL_ID tables are cleared.
        /// </summary>
        public void AllowInResolvingNewName(string strName)
        {
            string strNameUp = CLexAnalyzer.GetID(strName).NameUp;

            if (m_htNotInHere != null)
                m_htNotInHere.Remove(strNameUp);
            // The common tables are shared by the whole band, so these removals apply to every
            // combined namespace. Each namespace's private miss cache is cleared only for this
            // one.
            if (m_htCommonNotInHere != null)
                m_htCommonNotInHere.Remove(strNameUp);
            if (m_htCommonCanBeHere != null)
            {
                if (CompileUnit.NoCode)
                {
                    foreach (Hashtable htKind in m_htCommonCanBeHere.Values)
                        htKind.Remove(strNameUp);
                }
                else
                {
                    ((Hashtable)m_htCommonCanBeHere[EASTElementKind.REFERENCE]).Remove(strNameUp);
                    ((Hashtable)m_htCommonCanBeHere[EASTElementKind.VAR]).Remove(strNameUp);
                    ((Hashtable)m_htCommonCanBeHere[EASTElementKind.LOCAL_ID]).Remove(strNameUp);
                }
            }
        }

        /// <summary>
        /// CYCLE lookups always fail here. The common tables are created on first use if CombineNS
        /// has not supplied them, with one can-be-here table for every EASTElementKind value.
        /// </summary>
        public override CASTElement Lookup(string strName, string strNameUp, CASTElement oToResolve, EASTElementKind eKind, object oParams, CASTGenericContext context, CASTGenericArgCollection args)
		{
            if (eKind == EASTElementKind.CYCLE)
                return null;

			if (m_htCommonCanBeHere == null)
			{
				m_htCommonNotInHere = new Hashtable();
				m_htCommonCanBeHere = new Hashtable();
				foreach (EASTElementKind k in Enum.GetValues(typeof(EASTElementKind)))
					m_htCommonCanBeHere[k] = new Hashtable();
			}

			// A cached band-wide miss ends the lookup unless oParams is a procedure definition,
			// using the same kind-bit rule as LookupInChunk.
			if (strNameUp != null &&
				m_htCommonNotInHere.Contains(strNameUp) && ((EASTElementKind)m_htCommonNotInHere[strNameUp] & eKind) == eKind && !(oParams is CASTProcedureDefinition))
			{
                return null;
			}

			Hashtable htCanBeHere = (Hashtable)m_htCommonCanBeHere[eKind];

            CASTElement idx = null;

            // process module namespaces
            if (strNameUp != null && eKind == EASTElementKind.TYPE)
            {
                // For a TYPE, the unit's full-name table is tried first, then the name prefixed
                // with this namespace's full name when the name has no dot after its first
                // character. In namespace A.B, "C" tries "C" and then "A.B.C".
                idx = CompileUnit.GetDeclFromFullName(strNameUp);
                if(idx == null)
                {
                    if (strNameUp.IndexOf('.') < 1)
                    {
                        idx = CompileUnit.GetDeclFromFullName(FullNameUp + '.' + strNameUp);
                    }
                }
            }
            if (idx == null)
            {
         
				CASTElement oRetVal = null;
				bool bCantBeFound = true;
				// The band search applies only when this namespace is combined, LocalLookup is
				// off, and the caller is not a procedure definition.
				if (m_htCombined != null && !LocalLookup && !(oParams is CASTProcedureDefinition))
				{
					// htCanBeHere maps a name to the namespaces, keyed by Pos, known to contain
					// it. When no entry is cached, CompileUnit.GetChunks supplies candidates, and
					// the hits among them are cached for next time.
					bool bCanBeFoundChunk = htCanBeHere.Contains(strNameUp);
					Hashtable htDefinedHere;
					if (bCanBeFoundChunk)
					{
						htDefinedHere = (Hashtable)htCanBeHere[strNameUp];
					}
					else
					{
						htDefinedHere = CompileUnit.GetChunks(strNameUp);
					}

					// htCombined is an array of NS that are in the current combined band
					// htDefinedHere is an array of NS that contain "strNameUp"
					// We should get the intersection of the 2 arrays
					// We need to be careful because Clarion separates keys and values but hash tables go together
					if (htDefinedHere != null)
					{
                        bool locked = false;
                        try
                        {
                            // The candidate table is locked while it is iterated, so other threads
                            // that lock the same table cannot change it mid-loop.
                            Monitor.Enter(htDefinedHere, ref locked);
                            foreach (CASTNamespace oNS in htDefinedHere.Values)
                            {
                                bool bChunkCantBeFound = false;
                                //try to lookup our references in each namespace containing our reference
                                CASTElement oTempRetVal = oNS.LookupInChunk(strName, strNameUp, oToResolve, eKind, oParams,
                                    ref bChunkCantBeFound);
                                bCantBeFound &= bChunkCantBeFound;

                                //if this namespace found the reference hash the result
                                if (!bChunkCantBeFound && !bCanBeFoundChunk)
                                {
                                    //get our namespaces which we have been able to lookup our reference in
                                    Hashtable htCanBeHereIDHashtable;
                                    bool bHashMade = htCanBeHere.Contains(strNameUp);
                                    if (bHashMade)
                                    {
                                        htCanBeHereIDHashtable = (Hashtable) htCanBeHere[strNameUp];
                                    }
                                    else
                                    {
                                        htCanBeHereIDHashtable = new Hashtable();
                                    }

                                    //hash that the current namespace can resolve our references
                                    htCanBeHereIDHashtable[oNS.Pos] = oNS;

                                    if (!bHashMade)
                                    {
                                        htCanBeHere[strNameUp] = htCanBeHereIDHashtable;
                                    }
                                }

                                // a reference was found
                                if (oTempRetVal != null)
                                {
                                    string strOwnerNamespaceUp = "";
                                    // get the owner namespaceStartingPoint
                                    if (oTempRetVal.CurrentNamespace != null)
                                    {
                                        int iLastIndexOfDot = oTempRetVal.CurrentNamespace.FullNameUp.LastIndexOf('.');
                                        if (iLastIndexOfDot != -1)
                                        {
                                            strOwnerNamespaceUp =
                                                oTempRetVal.CurrentNamespace.FullNameUp.Substring(0, iLastIndexOfDot);
                                        }
                                    }

                                    // When two hits are distinct (different positions, or in C7
                                    // files the same position with either one cloned), the earlier
                                    // hit is kept. The later one wins only if both share a
                                    // namespace full name and HandleAlreadyDefined returns true.
                                    if (oRetVal != null && oTempRetVal.Pos != null)
                                    {
                                        if (oRetVal.Pos == null || oRetVal.Pos.CompareTo(oTempRetVal.Pos) != 0 ||
                                            (CompileUnit.C7File && oRetVal.Pos.CompareTo(oTempRetVal.Pos) == 0 &&
                                             (oRetVal.Cloned || oTempRetVal.Cloned)))
                                        {
                                            if (oRetVal.CurrentNamespace.FullNameUp != oTempRetVal.CurrentNamespace.FullNameUp ||
                                                !oTempRetVal.HandleAlreadyDefined(strName, oRetVal))
                                            {
                                                // if the reference is already found and error cannot be handled continue
                                                // search on next namespace
                                                continue;
                                            }
                                            oRetVal = oTempRetVal;
                                            continue;
                                        }
                                    }

                                    // A hit is accepted if it has no namespace or lies directly in
                                    // this namespace. A namespace hit is accepted if its parent is
                                    // this namespace: searching from A accepts namespace A.B,
                                    // whose owner part is A. Hits from other band members are
                                    // otherwise skipped.
                                    if (oTempRetVal.CurrentNamespace == null ||
                                        (
                                            !(oTempRetVal is CASTNamespace) &&
                                            oTempRetVal.CurrentNamespace.FullNameUp == FullNameUp
                                        ) ||
                                        (
                                            (oTempRetVal is CASTNamespace) &&
                                            strOwnerNamespaceUp == FullNameUp
                                        )
                                    )
                                    {
                                        oRetVal = oTempRetVal;
                                    }
                                }
                            }
                        }
                        finally
                        {
							if(locked)
                            	Monitor.Exit(htDefinedHere);
                        }
					}
					else
					{
						//attempt to fetch the type reference from our current namespace before looking outside ourselves
						oRetVal = LookupInChunk(strName, strNameUp, oToResolve, eKind, oParams, ref bCantBeFound);

						//attempt to fetch the type reference from our combined listing of namespaces
						if (oRetVal == null && m_htCombined != null)
						{
                            bool locked = false;
                            try
                            {
                                Monitor.Enter(m_htCombined, ref locked);
                                //foreach namespace our namespace band contains lookup the correct reference
                                foreach (CASTNamespace oNS in m_htCombined.Keys)
                                {
                                    bool bChunkCantBeFound = false;
                                    CASTElement oTempRetVal = oNS.LookupInChunk(strName, strNameUp, oToResolve, eKind, oParams,
                                        ref bChunkCantBeFound);
                                    bCantBeFound &= bChunkCantBeFound;

                                    //our reference was found add it to the htCanBeHere
                                    if (!bChunkCantBeFound && !bCanBeFoundChunk)
                                    {
                                        //get our namespaces which we have been able to lookup our reference in
                                        Hashtable htCanBeHere1;
                                        bool bHashMade = htCanBeHere.Contains(strNameUp);
                                        if (bHashMade)
                                        {
                                            htCanBeHere1 = (Hashtable) htCanBeHere[strNameUp];
                                        }
                                        else
                                        {
                                            htCanBeHere1 = new Hashtable();
                                        }

                                        //hash that the current namespace can resolve our references
                                        htCanBeHere1[oNS.Pos] = oNS;

                                        if (!bHashMade)
                                        {
                                            htCanBeHere[strNameUp] = htCanBeHere1;
                                        }
                                    }

                                    //if we found the correct reference set it to our return value
                                    if (oTempRetVal != null)
                                    {
                                        if (oRetVal != null && oTempRetVal.Pos != null)
                                        {
                                            if (oRetVal.Pos == null || oRetVal.Pos.CompareTo(oTempRetVal.Pos) != 0 ||
                                                (CompileUnit.C7File && oRetVal.Pos.CompareTo(oTempRetVal.Pos) == 0 &&
                                                 (oRetVal.Cloned || oTempRetVal.Cloned)))
                                            {
                                                if (oRetVal.CurrentNamespace.FullNameUp !=
                                                    oTempRetVal.CurrentNamespace.FullNameUp ||
                                                    !oTempRetVal.HandleAlreadyDefined(strName, oRetVal))
                                                {
                                                    continue;
                                                }
                                                else
                                                {
                                                    oRetVal = oTempRetVal;
                                                    continue;
                                                }
                                            }
                                        }

                                        oRetVal = oTempRetVal;
                                    }
                                }
                            }
                            finally
                            {
								if(locked)
                                	Monitor.Exit(m_htCombined);
                            }
						}
					}
				}
				else
				{
					//search for our reference in our current namespace
					oRetVal = LookupInChunk(strName, strNameUp, oToResolve, eKind, oParams, ref bCantBeFound);
				}

				// check for a declaration to an external file
				if (oRetVal == null && !LocalLookup && eKind != EASTElementKind.LOCAL_ID &&
				    eKind != EASTElementKind.MEMBERREF && eKind != EASTElementKind.CYCLE && eKind != EASTElementKind.LABEL)
				{
					int iDot = strName.IndexOfAny(new char[]{'.', '+'});
					if (iDot > 0)
					{
						string strModuleName = strName.Substring(0, iDot);
						string strMemberName = strName.Substring(iDot + 1);

						string strModuleNameUp = CLexAnalyzer.GetID(strModuleName).NameUp;
						string strMemberNameUp = strMemberName.ToUpper();

						oRetVal = base.Lookup(strModuleName, strModuleNameUp, oToResolve, eKind, oParams, null, null);

						if (oRetVal != null && !oRetVal.ResolvedExternal)
						{
							oRetVal = CompileUnit.ResolveExternal(oRetVal, eKind, CurrentModule, oParams);
						}

						if (oRetVal != null)
						{
							oRetVal = oRetVal.Lookup(strMemberName, strMemberNameUp, oToResolve,
							                         eKind, oParams, null, null);
						}
					}

					if (oRetVal == null)
					{
						oRetVal = base.Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, null);

						if (oRetVal != null && !oRetVal.ResolvedExternal)
						{
							oRetVal = CompileUnit.ResolveExternal(oRetVal, eKind, CurrentModule, oParams);
						}
					}
				}

				// if we have set our return value we should add it to the namespaces that can resolve it
				// if we were unsuccessful in our searching we should update all the namespaces that cant be found
				if (bCantBeFound && strNameUp != null)
				{
					if (oRetVal != null)
					{
						htCanBeHere[strNameUp] = new Hashtable();
					}
					else if (oToResolve != null && oToResolve.ParentObject != null && !(oToResolve.ParentObject is CASTWithArgumentsExpr))
					{
						if (m_htCommonNotInHere.Contains(strNameUp))
						{
							m_htCommonNotInHere[strNameUp] = (EASTElementKind)m_htCommonNotInHere[strNameUp] | eKind;
						}
						else
						{
							m_htCommonNotInHere[strNameUp] = eKind;
						}
					}
				}

				// return the result of all our searching
				return oRetVal;
			}
			else
			{
				// A full-name hit also caches an empty candidate table, so later combined searches
				// for this name skip every namespace.
				htCanBeHere[strNameUp] = new Hashtable();
				return idx;
			}
		}
		#endregion

		#region Types

		public bool CheckTypes()
		{
			return CheckTypes(false);
		}

		/// <summary>
		/// Each check runs even after an earlier failure, and the result is false if any of them
		/// failed. With bOnlyClasses set, only class and procedure declarations in Data are
		/// checked. Every Data item is cast to CASTDeclaration.
		/// </summary>
		public bool CheckTypes(bool bOnlyClasses)
		{
			bool bRetVal = true;

			if (DataExists)
			{
				foreach (CASTDeclaration oDecl in Data.Items)
				{
					if (oDecl.IsClassDecl && !((CASTClassDecl)oDecl).CheckTypes())
						bRetVal = false;
					if (oDecl is CASTProcedureDecl && !((CASTProcedureDecl)oDecl).CheckTypes())
						bRetVal = false;
				}
			}

			if (!bOnlyClasses)
			{
				if (CodeExists && !Code.CheckTypes())
					bRetVal = false;

				if (RoutinesExists)
				{
					foreach (CASTRoutineDefinition oRtn in Routines.Values)
					{
						if (!oRtn.CheckTypes())
							bRetVal = false;
					}
				}

				if (ProceduresExists)
				{
					foreach (CASTProcedureDefinition oProc in Procedures.Values)
					{
						if (!oProc.CheckTypes())
							bRetVal = false;
					}
				}
			}

			return bRetVal;
		}

		#endregion

		private CASTUsingCollection m_collUsings;
		private CASTMapDecl m_collMap;
		private CASTDeclarationCollection m_collData;
		private CASTStatementCollection m_collCode;
		private CASTProcedureCollection m_collProcedures;
		private CASTRoutineCollection m_collRoutines;
		private CASTNamespaceCollection m_collInnerNamespaces;
		private Hashtable m_htAssemblyForClass;
        /// <summary>
        /// Keys are the namespaces of this band, each with an empty-string value. The table is
        /// shared by reference with every member.
        /// </summary>
        private Hashtable m_htCombined;
		private Hashtable m_htFEQTable;


		private EAccessModifier m_eDefaultAccessModifier;
		/// <summary>
		/// This namespace's own misses: upper-cased name mapped to the bitmask of kinds not found.
		/// </summary>
		private Hashtable m_htNotInHere;
		/// <summary>
		/// Band-wide misses with the same name-to-kind-bits layout, shared by all combined
		/// namespaces.
		/// </summary>
		private Hashtable m_htCommonNotInHere;
		/// <summary>
		/// Kind mapped to a table of name to candidate namespaces keyed by Pos. An empty inner
		/// table means the name resolves without searching any namespace.
		/// </summary>
		private Hashtable m_htCommonCanBeHere;
		private Hashtable m_htDelegateDecls;

		/// <summary>
		/// Separators for dotted names in LookupInChunk.
		/// </summary>
		private static char[] m_arrDelimiters = new char[] {'.', '+'};

		CodeTypeDeclaration m_LambdaClass;
	}
}
