/*
 * Represents one compiled source module in the syntax tree and serves as a name-lookup scope for
 * it. A module holds its namespaces, module-level declarations, equates, includes and using
 * tables. ResolveNames processes attributes and namespaces and, in command-line builds, checks the
 * module's PROGRAM link. Lookup searches local Decls first, then UsingDecls (loading an imported
 * type from reflection or Mono.Cecil on first use), then aliases and usings through TryUsings,
 * then the inherited scope, and passes any hit through CompileUnit.ResolveExternal. OriginalName
 * fills ModuleNames, which CASTModuleCollection uses to find modules by file name, and several
 * collections are created lazily with a matching Exists property.
 */
using Clarion;
using System;
using System.Collections;
using System.Collections.Generic;

namespace ClarionCompiler.AST
{
	public class CASTModule : CASTElement
	{		
        #region Fields

		ECompileMode m_eCompileMode;

		string    m_strName    		= null;
		string    m_strProgram 		= null;
		
		CASTNamespaceCollection m_collNamespaces 	= null;
		/// <summary>
		/// Equates and MembEquates are both searched by GetEquate and EquateExists, Equates first,
		/// keyed by the NameUp form of the name.
		/// </summary>
		Hashtable m_htEquates    		= null;
		Hashtable m_htMembEquates		= null;
        Hashtable m_htUsedEquates       = null;
        Hashtable m_htIncludes    		= null;
        CASTAttributeCollection m_collAttributes  = null;
        /// <summary>
        /// Only stored and returned through LastIndex; nothing in this class reads it.
        /// </summary>
        int m_lLastIndex                = 0;

		//it's a bit silly to have two collections at the module level - we need these for gbl usings though
		Hashtable m_htUsings          		= null;
		/// <summary>
		/// Maps a NameUp alias to the CASTUsingDecl that TryUsings reads first.
		/// </summary>
		Hashtable m_htAliases               = null;
		/// <summary>
		/// Maps a simple name to the namespace supplying it through a using, or to false once two
		/// usings supplied it; filled by RegisterUsingDecl.
		/// </summary>
		Hashtable m_htUsingDecls    		= null;

        CASTExtensionCollection m_collExtensions    	= null;
		CASTDeclarationCollection m_collDecls   		= null;
        /// <summary>
        /// Null until OriginalName is assigned; holds the full, bare-file and extension-less NameUp
        /// forms of the module name as keys with empty values.
        /// </summary>
        Hashtable m_htModuleNames                       = null;
        
		ArrayList m_arrFoldingRegions       = null;
		ArrayList m_arrOmitRegions          = null;
		ArrayList m_arrTaskComments         = null;
		List<CASTPosition> m_arrModuleRegions = null;

        #endregion

		#region Constructors

        /// <summary>
        /// Only the equate, include and region tables are created here; namespaces, declarations,
        /// usings, aliases, attributes and module regions stay null until assigned, which the
        /// matching Exists properties report.
        /// </summary>
        public CASTModule()
		{			
			m_htEquates    = new Hashtable();
            m_htMembEquates = new Hashtable();
            m_htUsedEquates = new Hashtable();
            m_htIncludes    = new Hashtable();
            m_arrOmitRegions = new ArrayList();
		    m_arrFoldingRegions = new ArrayList();
		    m_arrTaskComments = new ArrayList();    
        }

        #endregion
		
        #region Properties

        public ECompileMode CompileMode
		{
			get { return m_eCompileMode; }
			set { m_eCompileMode = value; }
		}
		
		public string Name
		{
			get { return m_strName; }
		}

        public string NameUp
        {
            get { return CLexAnalyzer.GetID(m_strName).NameUp; }
        }

        public string OriginalName
        {
            set
            {
                m_strName = value;
                string s2 = CLexAnalyzer.GetID(m_strName).NameUp;
                // Each assignment starts a fresh key set, so names from an earlier assignment no
                // longer appear in ModuleNames.
                if (m_htModuleNames == null)
                {
                    m_htModuleNames = new Hashtable();
                }
                else
                {
                    m_htModuleNames.Clear();
                }
                m_htModuleNames[s2] = String.Empty;
                // Also registers the bare file name after the last backslash, e.g. "SRC\MAIN.CLW"
                // also adds "MAIN.CLW".
                // ('/' is the separator of the paths on Linux.)
                if (s2.Contains("\\") || s2.Contains("/"))
                    m_htModuleNames[s2.Substring(s2.LastIndexOfAny(new char[] { '\\', '/' }) + 1)] = String.Empty;
                // The extension is cut at the last dot of the whole path, so with NameUp form
                // SRC\MAIN.CLW the keys become SRC\MAIN.CLW, MAIN.CLW and SRC\MAIN.
                if (s2.Contains("."))
                    m_htModuleNames[s2.Substring(0, s2.LastIndexOf('.'))] = String.Empty;
            }
        }

		public bool IsProgram
		{
            // Kept as the DllImportModule bit of m_iFlags, which it shares with NotToBeResolved
            // and IsLookingDown.
            get { return ((m_iFlags & EState.DllImportModule) != 0); }
            set
            {
                //if true the module is regarded as the program file
                if (value)
					m_iFlags |= EState.DllImportModule;
				else
				    m_iFlags &= ~EState.DllImportModule;
            }
		}
		public string Program
        {
            get { return m_strProgram; }
            set
			{
                m_strProgram = value;
				// A name without any dot gets a default extension chosen by CompileUnit.C7File,
				// e.g. MAIN becomes MAIN.clw when it is set and MAIN.cln otherwise; null, empty or
				// dotted names are stored unchanged.
				if (m_strProgram != null && m_strProgram.Length > 0 && m_strProgram.IndexOf('.') < 0)
					m_strProgram += CompileUnit.C7File ? ".clw" : ".cln";
			}
        }
		public CASTAttributeCollection Attributes
		{
            // With no collection assigned, each read returns a new empty one that is not kept, so
            // items added to it are lost; assign the property before filling it.
            get { return m_collAttributes == null ? new CASTAttributeCollection() : m_collAttributes; }
			set { m_collAttributes = value; }
		}
		public bool AttributesExists
		{
			get { return m_collAttributes != null; }
		}
		
        public void AddChild(CASTElement oName)
		{
			// Only namespaces are stored; any other element kind is ignored.
			if (oName is CASTNamespace)
			{
				// The collection is created through the setter, because the Namespaces getter
				// alone would hand back a throwaway empty one.
				if (!NamespacesExists)
					Namespaces = new CASTNamespaceCollection();

				Namespaces.Add(oName);			
			}
		}

		public CASTNamespaceCollection Namespaces
		{
            get { return m_collNamespaces == null ? new CASTNamespaceCollection() : m_collNamespaces; }
			set { m_collNamespaces = value; }
		}
		
		public bool NamespacesExists
		{
			get { return m_collNamespaces != null; }
		}
		public Hashtable Equates
		{
            get { return m_htEquates; }
			set { m_htEquates = value; }
		}
		public Hashtable MembEquates
		{
            get { return m_htMembEquates; }
			set { m_htMembEquates = value; }
		}
		public Hashtable UsedEquates
		{
            get { return m_htUsedEquates; }
			set { m_htUsedEquates = value; }
		}
		public Hashtable Includes
		{
            get { return m_htIncludes; }
			set { m_htIncludes = value; }
		}
		public CASTDeclarationCollection Decls    
		{
            // Same lazy rule as Attributes: reading before assignment yields an unstored empty
            // collection.
            get { return m_collDecls == null ? new CASTNamespaceCollection() : m_collDecls; }
			set { m_collDecls = value; }
		}

        public CASTExtensionCollection Extensions
        {
            get {
                // Built once on first read and cached, so usings added later are not merged in;
                // the result stays null while CompileUnit is null.
                if (m_collExtensions == null && CompileUnit != null)
                {
                    //combine the extension collections from all usings this module contains
                    m_collExtensions = new CASTExtensionCollection();
                    string sUsingUp;
                    CASTExtensionCollection extensions;
                    foreach (string sUsing in Usings.Keys)
                    {
                        sUsingUp = CLexAnalyzer.GetID(sUsing).NameUp;
                        // Extension sets in the compile unit are keyed by the NameUp form of the
                        // using name; a using with no entry contributes nothing.
                        extensions = (CASTExtensionCollection)CompileUnit.Extensions[sUsingUp];
                        if (extensions != null)
                            m_collExtensions.Combine(extensions);
                    }
                }
                return m_collExtensions;
            }
        }

		public bool DeclsExists
		{
			get { return m_collDecls != null; }
		}
		public Hashtable UsingDecls    
		{
			get { return m_htUsingDecls == null ? new Hashtable() : m_htUsingDecls; }
			set { m_htUsingDecls = value; }
		}
		public bool UsingDeclsExists
		{
			get { return m_htUsingDecls != null; }
		}
		public Hashtable Usings    
		{
			get { return m_htUsings == null ? new Hashtable() : m_htUsings; }
			set { m_htUsings = value; }
		}
		public bool UsingsExists
		{
			get { return m_htUsings != null; }
		}
		public Hashtable Aliases    
		{
			get { return m_htAliases == null ? new Hashtable() : m_htAliases; }
			set { m_htAliases = value; }
		}
		public bool AliasesExists
		{
			get { return m_htAliases != null; }
		}
        public bool NotToBeResolved
        {
			// Stored as the BuiltIn bit of m_iFlags.
			get { return (m_iFlags & EState.BuiltIn) != 0; }
			set
			{
				if (value)
					m_iFlags |= EState.BuiltIn;
				else
				    m_iFlags &= ~EState.BuiltIn;
			}
        }
        public bool IsLookingDown
        {
            // Stored as the GlobalPrivate bit; LookupDown sets it while it runs, so a nested
            // LookupDown on the same module returns null instead of recursing.
            get { return ((m_iFlags & EState.GlobalPrivate) != 0); }
            set
            {
                if (value)
                    m_iFlags |= EState.GlobalPrivate;
                else
                    m_iFlags &= ~EState.GlobalPrivate;
            }
        }

        public ArrayList FoldingRegions
        {
            get { return m_arrFoldingRegions; }
        }

        public ArrayList OmitRegions
        {
            get { return m_arrOmitRegions; }
        }

        public ArrayList TaskComments
        {
            get { return m_arrTaskComments; }
        }

        public List<CASTPosition> ModuleRegions
        {
            get { return m_arrModuleRegions == null ? new List<CASTPosition>() : m_arrModuleRegions; }
            set { m_arrModuleRegions = value; }
        }

        public bool ModuleRegionsExists
        {
            get { return m_arrModuleRegions != null; }
        }

        public int LastIndex
        {
            get { return m_lLastIndex; }
            set { m_lLastIndex = value; }
        }

        public Hashtable ModuleNames
        {
            get { return m_htModuleNames; }
        }

        #endregion 
        
		#region Methods
        /// <summary>
        /// Lets each namespace clean itself up and clears the per-compilation tables; Equates,
        /// MembEquates, aliases, attributes, cached extensions, ModuleNames, folding regions and
        /// task comments are kept.
        /// </summary>
        public override void Cleanup()
		{
		    if (m_collNamespaces != null)
			{
	            foreach (CASTElement oNS in m_collNamespaces.Values)
	            {
					oNS.Cleanup();
	            }
            }
            if (m_arrOmitRegions != null)
                m_arrOmitRegions.Clear();
			if (m_htUsedEquates != null)
				 m_htUsedEquates.Clear();		
			if (m_htIncludes    != null)
				 m_htIncludes.Clear();		           
            if (m_htUsings      != null)
                m_htUsings.Clear();
            if (m_htUsingDecls  != null)
                m_htUsingDecls.Clear();
            if (m_collDecls     != null)
                m_collDecls.Clear();
            if (m_arrModuleRegions != null)
                m_arrModuleRegions.Clear();
        }

        /// <summary>
        /// Only attributes marked DotNetStyle are resolved here, with this module as parent, and
        /// flagged Processed; CheckMultiple then runs over the whole collection.
        /// </summary>
        public void ProcessAttributes()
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
				}
				Attributes.CheckMultiple();
            }
        }
		
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
		{
			base.ResolveNames(oParent, oOwnerClass, oParams);

			ProcessAttributes();

            // oParams is unboxed as bool here, so callers must pass a boxed bool; the same object
            // is then passed on to the namespaces.
            if ((bool)oParams)
            {   //we have a 7.0 application file, so force resolution of all usings upfront
                foreach (CASTNamespace ns in Namespaces.Values)
                {
                    foreach (CASTUsingDecl ud in ns.Usings)
                        ud.ForceResolve();
                }
            }

			if (NamespacesExists)
				Namespaces.ResolveNames(this, oOwnerClass, oParams);

            // In command-line builds a module that names a PROGRAM is checked against the first
            // module flagged IsProgram. The error is reported when no such module exists, or when
            // its Name neither equals Program, ends with it after a backslash or slash, nor
            // contains Program followed by a dot; e.g. Program MAIN.clw matches a program module
            // named SRC\MAIN.clw.
            if (!IsProgram && Program != null && Program.Length > 0 && CompileUnit.CommandLineMode)
            {
                bool bNotRegistered = false;
                CASTModule oCurrentProgram = null;
                foreach (CASTModule oModule in CompileUnit.Modules)
                {
                    if (oModule.IsProgram)
                    {
                        oCurrentProgram = oModule;
                        bNotRegistered = true;
                        break;
                    }
                }
                if (bNotRegistered)
                {
                    string s = oCurrentProgram.Name != null ? oCurrentProgram.Name : String.Empty;
                    bNotRegistered = oCurrentProgram.Name.Equals(Program, StringComparison.CurrentCultureIgnoreCase)
                        || s.EndsWith("\\" + Program, StringComparison.CurrentCultureIgnoreCase)
                        || s.EndsWith("/" + Program, StringComparison.CurrentCultureIgnoreCase)
                        || s.IndexOf(Program + ".", StringComparison.CurrentCultureIgnoreCase) >= 0;
                }
                if (!bNotRegistered)
                    CError.Report(ErrorCode.MODULE_ALREADY_PART_OF_PROGRAM, Pos, Program);
            }
			return this;
		}
		        
		public CASTElement LookupDown(string strName, string strNameUp, CASTElement oToResolve, string strModule, EASTElementKind eKind, object oParams)
		{
			if (IsLookingDown) return null;
			IsLookingDown = true;

			// Each namespace is searched with LocalLookup switched on for just that call. A hit
			// counts only when it has no declaring module and its declaration, direct or behind a
			// member reference, has DEFAULT, INTERNAL or NA access; the first such hit is returned
			// and each further one reports AMBIGUOUS_MODULE_SYMBOL.
			CASTElement oResult = null, oElem;
			foreach (CASTNamespace oNS in Namespaces.Values)
			{
				oNS.LocalLookup = true;
				oElem = oNS.Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, null);
				oNS.LocalLookup = false;
				if (oElem != null && oElem.GetDeclModule() == null)
				{
					if (oElem is CASTDeclaration || oElem is CASTMemberReferenceExpr && oElem.ResolvedElement is CASTDeclaration)
				    {
                        CASTDeclaration oDecl = oElem is CASTDeclaration ? (CASTDeclaration)oElem : (CASTDeclaration)oElem.ResolvedElement;
						if (oDecl.AccessModifier == EAccessModifier.DEFAULT || oDecl.AccessModifier == EAccessModifier.INTERNAL || oDecl.AccessModifier == EAccessModifier.NA)
						{
							if (oResult == null)
								oResult = oElem;
							else
							{
							    string sName = oToResolve is CASTDeclaration ? ((CASTDeclaration)oToResolve).Name : strName;
                                CError.Report(ErrorCode.AMBIGUOUS_MODULE_SYMBOL, oToResolve.Pos, sName, Name);
							}
						}
					}
				}
			}
			IsLookingDown = false;

			return oResult;
		}
		
		public override CASTElement Lookup(string strName, string strNameUp, CASTElement oToResolve, EASTElementKind eKind, object oParams, CASTGenericContext context, CASTGenericArgCollection args)
		{
			CASTElement oResult = null; //Default
			// Only reference, local-identifier and type lookups search the module's own tables;
			// other kinds go straight to the inherited lookup below.
			if (eKind == EASTElementKind.REFERENCE || eKind == EASTElementKind.LOCAL_ID || eKind == EASTElementKind.TYPE)
			{				

				//our local module decls are stored in a hashtable
				//so try a quick lookup there first
				if (DeclsExists && Decls.Contains(strNameUp))
				{
					// For a TYPE lookup the local entry must be a declaration that
					// CanBeUsedAsType; when it is not, the else-if below skips UsingDecls as well
					// and the search falls through to TryUsings.
					if (eKind != EASTElementKind.TYPE || (Decls[strNameUp] is CASTDeclaration && ((CASTDeclaration)Decls[strNameUp]).CanBeUsedAsType()))
					{
						object o = Decls[strNameUp];
						// A single procedure is wrapped in a one-item CASTProcedureList so the
						// same overload resolution against oParams applies as for a stored list.
						if (o is CASTProcedureDecl)
						{
							CASTProcedureList oList = new CASTProcedureList();
							oList.Add(o);
							oResult = oList.ResolveOverloaded(oParams, oToResolve, null);
						}
						else if (o is CASTProcedureList)
						{
							CASTProcedureList oProcList = (CASTProcedureList)o;
							oResult = oProcList.ResolveOverloaded(oParams, oToResolve, null);
						}
						else
							oResult = (CASTElement)o;
					}
				}
                else if (UsingDeclsExists && UsingDecls.Contains(strNameUp))
                {
                    object o = UsingDecls[strNameUp];
                    //if o is not a namespace, the using was ambiguous
                    if (!(o is CASTNamespace))
                    {
						CError.Report(ErrorCode.AMBIGUOUS_SYMBOL, oToResolve.Pos, CASTType.GetReportName(strName));
						return null;
					}

					CASTNamespace ns = (CASTNamespace)o;
					//name won't always match - e.g. Lang-U for Lang.U.Global
					//also cap of generic type names changes - DEF name in declaration file is DEF`1 whereas def file uses DEF<...>
					string sResult = strNameUp;
					string sFullNameUp = CLexAnalyzer.GetID(ns.FullName + "." + strName).NameUp;
                    
					// When the namespace has not loaded this name yet, a PreAttribute on the
					// runtime type may map the written name to the type's real name; the PRE text
					// must match strName ignoring case.
					if (!ns.DataExists || !ns.Data.Contains(sResult))
					{
					    System.Type ty = (System.Type)CompileUnit.Name2Type[sFullNameUp];
					    object caAlias = CompileUnit.GetCustomAttribute(typeof(PreAttribute), ty);
					    if (caAlias != null)
					    {	//change the name to the actual name
                            string sPRE = ((PreAttribute)caAlias).PRE;
					        if (sPRE != null && sPRE.Equals(strName, StringComparison.CurrentCultureIgnoreCase))
					        {
					            sResult = CLexAnalyzer.GetID(ty.Name).NameUp;
					            sFullNameUp = CLexAnalyzer.GetID(ns.FullName + "." + ty.Name).NameUp;
					        }
					    }
					}
                    // On first use of a type imported through a using, a declaration is preloaded
                    // from a System.Type, or from a Mono.Cecil TypeDefinition when IsCF is set. It
                    // is registered in Decls, FullNameDecls and the namespace's Data before
                    // LoadFrom fills it, so it is already reachable by name while loading, and
                    // later lookups skip this branch.
                    if (!ns.DataExists || !ns.Data.Contains(sResult)) //we haven't been via this route before...get the compiler to create the assembly def it and register it in the SymbolTable						
					{
                        CASTDeclaration decl;
					    object ty;
					    if (!IsCF)
					    {
					        Type net = (Type)CompileUnit.Name2Type[sFullNameUp];
					        decl = CASTDeclaration.Preload(net, CompileUnit);
					        decl.OriginalName = net.Name;
					        ty = net;
					    }
					    else
					    {
                            Mono.Cecil.TypeDefinition net = (Mono.Cecil.TypeDefinition)CompileUnit.Name2Type[sFullNameUp];
					        decl = CASTDeclaration.Preload(net, CompileUnit);
					        decl.OriginalName = net.Name;
					        ty = net;
					    }
					    decl.ResolvedParent = ns;
					    if (!DeclsExists)
					        Decls = new CASTDeclarationCollection();
					    Decls[sResult] = decl;
					    ((CASTCompileUnit)ParentObject).FullNameDecls[sFullNameUp] = decl;
						if (!ns.DataExists) ns.Data = new CASTDeclarationCollection();
						ns.Data.Add(decl);
                        if (IsCF)
                            decl.LoadFrom((Mono.Cecil.TypeDefinition)ty, ns);
                        else
                            decl.LoadFrom((Type)ty, ns);
					}

					if (ns.DataExists)
					{   //extra check here to see if we're looking for a procedure decl
                        if (ns.Data[sResult] is CASTProcedureList)
                        {
                            //if we get a proclist result, just take its first element for now, since the using we've found
                            //is not sufficient to resolve
                            oResult = (CASTElement)((CASTProcedureList)ns.Data[sResult])[0];
                        }
                        else
                        {
                            oResult = (CASTElement)ns.Data[sResult];
                        }
                    }
				}

                //it could also be an alias from a using
                //e.g. using(x of y), where the using'd item is not of type required (x of type class is required) so we registered the alias x
                //in resolve usings process
                if (oResult == null)
                {
                    oResult = TryUsings(strNameUp, oToResolve, eKind, oParams);
                    if (oResult != null && oResult is CASTProcedureDecl && eKind != EASTElementKind.TYPE)
                    {
                        CASTProcedureList oList = new CASTProcedureList();
                        oList.Add(oResult);
                        oResult = oList.ResolveOverloaded(oParams, oToResolve, null);
                    }
                }
            }

            //at this so far oResult could be a decl of the same type as our member we're resolving (e.g. self.listener)
            //so we need to test whether our parent is a member node, because that's the only time we can lookup our parent module
            if (oResult == null || oToResolve.ParentObject != null && oToResolve.ParentObject is CASTWithArgumentsExpr)
            {
                if (eKind != EASTElementKind.LOCAL_ID)
                {
                    CASTElement oElem = base.Lookup(strName, strNameUp, oToResolve, eKind, oParams, null, null);
                    if (oElem != null)
                    {
                        if (oResult == null || oResult == oElem)
                        {
                            oResult = oElem;
                        }
                        else if (oElem is CASTDeclaration && ((CASTDeclaration)oElem).IsBuiltIn && oToResolve.ParentObject is CASTWithArgumentsExpr)
                        {
                            oResult = oElem;
                        }
                    }
                }
            }
            // Every non-null result not yet marked ResolvedExternal is passed through
            // CompileUnit.ResolveExternal before it is returned.
            if (oResult != null)
			{
                if (!oResult.ResolvedExternal)
                    oResult = CompileUnit.ResolveExternal(oResult, eKind, this, oParams);
            }
			return oResult;
		}

		/// <summary>
		/// Resolves a name through the module's using aliases first, then by joining each using
		/// with the name and checking FullNameDecls.
		/// </summary>
		private CASTElement TryUsings(string name, CASTElement oToResolve, EASTElementKind eKind, object oParams)
		{
            CASTElement oResult = null;
            //maybe we can resolve the reference if its part an extension method invocation
            //e.g. use (Clarion.Macros.FRM:Detail as Detail)

            //check aliases, e.g. using (x of y)
            CASTUsingDecl oUsingDecl = (CASTUsingDecl)Aliases[name];
            if (oUsingDecl != null)
            {
                oResult = oUsingDecl.ResolvedElement;
                // An alias whose type carries generic arguments copies them onto the reference
                // being resolved when that is a CASTType or CASTSimpleReferenceExpr, even if the
                // alias itself resolved to nothing.
                if (oUsingDecl.Type.GenericArgsExists && oUsingDecl.Type.GenericArgs.Count > 0)
                {
                    if (oToResolve is CASTType)
                        ((CASTType)oToResolve).GenericArgs = oUsingDecl.Type.GenericArgs;
                    else if (oToResolve is CASTSimpleReferenceExpr)
                        ((CASTSimpleReferenceExpr)oToResolve).GenericArgs = oUsingDecl.Type.GenericArgs;
                }
                if (oResult != null)
                    return oResult;
            }

            //otherwise, look through usings to see if the full name of a using plus this name is a known declaration
            foreach (string sUsing in Usings.Keys)
            {
                CASTElement oNode = null;
                string sFullNameUp = CLexAnalyzer.GetID(sUsing + "." + name).NameUp;
                if (CompileUnit.FullNameDecls.Contains(sFullNameUp))
                {
                    oNode = CompileUnit.GetDeclFromFullName(sFullNameUp);
                }

                if (oNode != null)
                {
                    if (oResult != null && oResult != oNode)
                    {   //two different declarations found - prefer a non-imported or public class, otherwise report ambiguity
						bool bAmbiguous = true;
						// Only two class declarations can be told apart: a non-imported one wins
						// over an imported one, and when both are imported and either has the
						// PUBLIC bit, the later match is kept. Any other pair of different
						// declarations reports AMBIGUOUS_SYMBOL and ends the search with null.
						if(oResult is CASTClassDecl && oNode is CASTClassDecl)
                        {
							CASTClassDecl oResultClassDecl = (CASTClassDecl)oResult;
							CASTClassDecl oNodeClassDecl = (CASTClassDecl)oNode;

							if(oResultClassDecl.Imported && !oNodeClassDecl.Imported)
                            {
								oResult = oNode;
								bAmbiguous = false;
                            }
							else if(oNodeClassDecl.Imported && !oResultClassDecl.Imported)
                            {
								bAmbiguous = false;
								// Keeps the earlier, non-imported class and skips the assignment
								// below.
								continue;
                            }
							else if(oNodeClassDecl.Imported && oResultClassDecl.Imported)
                            {
								if((oResultClassDecl.AccessModifier & EAccessModifier.PUBLIC) == EAccessModifier.PUBLIC)
								{
									oResult = oNode;
									bAmbiguous = false;
                                }
								else if((oNodeClassDecl.AccessModifier & EAccessModifier.PUBLIC) == EAccessModifier.PUBLIC)
                                {
									bAmbiguous = false;
                                }
                            }
                        }

						if (bAmbiguous)
						{
							CError.Report(ErrorCode.AMBIGUOUS_SYMBOL, oToResolve.Pos, CASTType.GetReportName(name));
							return null;
						}
                    }
                    oResult = oNode;
                }

            }
            return oResult;
		}

        /// <summary>
        /// Resolves an extension method call: the receiver expThis becomes the first argument,
        /// followed by the call's own arguments, and candidates come from the module's Extensions
        /// under strNameUp.
        /// </summary>
        public CASTElement LookupExtension(CASTExpression expThis, string strName, string strNameUp, CASTExpression oToResolve, EASTElementKind eKind, object oParams, CASTGenericArgCollection args)
        {
            CASTExtensionCollection exts = this.Extensions;
            if (exts == null)
                return null;
            CASTExpressionCollection oParamsExt = new CASTExpressionCollection();
            oParamsExt.Add(expThis);
            if (oParams != null)
            {
                // Arguments in any form other than an expression collection cannot be matched, so
                // the lookup gives up.
                if (!(oParams is CASTExpressionCollection))
                    return null;
                foreach (CASTExpression oExp in (CASTExpressionCollection)oParams)
                    oParamsExt.Add(oExp);
            }
            CASTProcedureList pl = exts.GetProcList(strNameUp);
            CASTElement oResult = null;
            if (pl != null)
                pl = (CASTProcedureList)pl.GetConstructed(null, args).Clone();
            CASTProcedureList pl2 = exts.GetInferProcList(strNameUp);
            if (pl == null) pl = pl2;
            else if (pl2 != null)
            {
                foreach (CASTProcedureDecl pd in pl2)
                    pl.Add(pd);
            }
            if (pl != null)
                oResult = pl.InferResolveOverloaded(oParamsExt, oToResolve);
            return oResult;
        }

        /// <summary>
        /// A second registration of the same key stores false instead of a namespace, and the key
        /// stays false after any further registration; Lookup reports such entries as
        /// AMBIGUOUS_SYMBOL.
        /// </summary>
        public void RegisterUsingDecl(string strName, CASTNamespace oNS)
        {
            string sKeyUp = CLexAnalyzer.GetID(strName).NameUp;
            if (!UsingDeclsExists)
                UsingDecls = new Hashtable();
            if (UsingDecls.Contains(sKeyUp))
            {
                //mark the entry as ambiguous
                UsingDecls[sKeyUp] = false;
                return;
            }
            UsingDecls[sKeyUp] = oNS;
        }

        /// <summary>
        /// Every module compares equal to any object.
        /// </summary>
        public int CompareTo(object obj)
        {
            return 0;
        }

        /// <summary>
        /// Searches Equates, then MembEquates, under the NameUp form; the result is false whenever
        /// oPos is null, even if the equate exists.
        /// </summary>
        public bool EquateExists(string strID, CASTPosition oPos)
		{
            string sNameUp = CLexAnalyzer.GetID(strID).NameUp;
            CEquateInfo oEqu = (CEquateInfo)m_htEquates[sNameUp];
            if (oEqu == null)
                oEqu = (CEquateInfo)m_htMembEquates[sNameUp];

            return oEqu != null && oPos != null;
		}

		/// <summary>
		/// Same search order as EquateExists; returns null when neither table holds the name.
		/// </summary>
		public CEquateInfo GetEquate(string strName)
		{
            string sNameUp = CLexAnalyzer.GetID(strName).NameUp;
            CEquateInfo oEqu = (CEquateInfo)m_htEquates[sNameUp];
            if (oEqu == null)
                oEqu = (CEquateInfo)m_htMembEquates[sNameUp];

            return oEqu;
		}
        #endregion
	}
}
