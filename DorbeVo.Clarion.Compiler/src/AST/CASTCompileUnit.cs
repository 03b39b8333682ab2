/*
 * Holds the state of one compilation: the parsed modules, the namespace tree, the tables that map
 * full names to declarations and types, and static caches that every compile unit shares.
 * Assemblies are first loaded for reflection only through the LoadReflectedAssm family, which
 * fills ReflectedAssms. LinkChilds then walks every type of those assemblies, either by reflection
 * or, on compact-framework targets, through Mono.Cecil. It builds namespace nodes, Name2Type
 * entries and CNamespaceInfo placeholders in FullNameDecls, and preloads global and extension
 * classes. ResolveNames afterwards registers source declarations by full name, finds the built-in
 * class among the linked types and resolves the modules, so linking has to come first. Lookup,
 * LookupExternal, LookupDown and GetDeclFromFullName answer name queries from the rest of the tree
 * and turn placeholders into declarations on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.IO;
using Clarion;
using Mono.Cecil;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Clarion.RTL;

namespace ClarionCompiler.AST
{
    /// <summary>
    /// Static tables such as m_htAsm2Types, m_htTypesCache, m_htReflectedAssms and m_htChunks live
    /// across instances. Chunks are guarded by a lock on m_htChunks, and the type caches by a lock
    /// on the CASTCompileUnit type inside LinkAssembly.
    /// </summary>
    public class CASTCompileUnit : CASTElement
    {
        // Fields
        public string MscorlibRef;
        /// <summary>
        /// Keyed by assembly full name. The value is the loaded Assembly, or null for a referenced
        /// assembly that MarkChildAssemblies has only noted. ResolveHandler returns whatever value
        /// is stored.
        /// </summary>
        private Hashtable m_htUsedAssemblies;
        private string m_strTargetAssemblyName;
        /// <summary>
        /// Keyed by the NameUp form of an assembly's full name and holding the Type[] that
        /// LinkAssembly obtained, so a later link of the same assembly skips GetTypes and the
        /// loader-exception recovery.
        /// </summary>
        private static Hashtable m_htAsm2Types = new Hashtable();
        /// <summary>
        /// Maps an assembly's NameUp full name to an ArrayList of global classes preloaded during
        /// linking. It is cleared at the start of each link and consumed by LoadGlobals at its end.
        /// </summary>
        private static Hashtable m_htAsm2GlobalClasses = new Hashtable();
        /// <summary>
        /// Reflection-only assemblies keyed by the NameUp form of their full name. Its values are
        /// the set of assemblies that LinkChildsRef and LinkChildsCecil link.
        /// </summary>
        private static Hashtable m_htReflectedAssms = new Hashtable();
        /// <summary>
        /// Kept static so that a new link can detach the handler attached by an earlier one,
        /// whichever compile unit attached it, before attaching its own.
        /// </summary>
        private static ResolveEventHandler m_oROResolveHandler;
        private bool m_bDebug;
        private bool m_bC7File;
        private bool m_bnetdrv;
        private bool m_bAutoInst;
        private bool m_bIndex1;
        private bool m_bNoCode;
        private bool m_bNoData;
        /// <summary>
        /// In command-line mode LinkAssembly does not store type arrays in the static m_htAsm2Types
        /// cache.
        /// </summary>
        private bool m_bCommandLineMode;
        private bool m_bASP;
        /// <summary>
        /// When set, assemblies are read with Mono.Cecil, Name2Type holds TypeDefinition values,
        /// namespaces map classes to AssemblyDefinition objects and attribute queries go to the
        /// Cecil readers.
        /// </summary>
        private bool m_bCompactFramework;
        private ETargetFramework m_framework;

        /// <summary>
        /// Gates only ChunkExists. AddChunk and RemoveChunk work whatever its value.
        /// </summary>
        private bool m_bEnableCheck = false;
        private string[] m_arrIncDirs = null;

        private CASTModuleCollection m_collModules;
        /// <summary>
        /// Null until ResolveNames finds the RTLProcs class. LookupBuiltIn dereferences it, so
        /// built-in lookups need ResolveNames to have run.
        /// </summary>
        private CASTClassDecl m_BuiltIn;
        /// <summary>
        /// Root of the namespace tree. It holds namespace nodes keyed by the NameUp form of one
        /// name segment, each with its own InnerNamespaces.
        /// </summary>
        private CASTNamespaceCollection m_collNamespaces;
        private Hashtable m_htPos2Decls;
        /// <summary>
        /// Keyed by NameUp full name. A value is a finished CASTElement (often a CASTNamespace) or
        /// a CNamespaceInfo placeholder for an imported type not yet loaded. Readers that need a
        /// declaration go through GetDeclFromFullName.
        /// </summary>
        private Hashtable m_htFullNameDecls;
        /// <summary>
        /// Filled by ResolveNames: namespace FullNameUp mapped to the CASTExtensionCollection of
        /// extension procedures declared in that namespace.
        /// </summary>
        private Hashtable m_htExtensions;
        private Hashtable m_htAnonymClasses;
        /// <summary>
        /// Set by the first LookupExternal call. Cleanup does not reset it, so the one-time loading
        /// of root namespace classes happens once per instance.
        /// </summary>
        private bool m_bGlobalLoaded;
        /// <summary>
        /// True only while ROResolveHandler runs. It keeps assemblies loaded while dependencies are
        /// resolved out of the ReflectedAssms cache.
        /// </summary>
        private bool m_bNoRegRef;
        private bool m_bDirectLoad = false;
        /// <summary>
        /// Lazily built set of every namespace imported by any module. See the UsingsOpt property.
        /// </summary>
        private Hashtable m_htUsingsOpt;
        private Type m_RedType;
        private object m_RedFile;
        private Type m_DrvType;
        private ArrayList m_arrTaskKeywords;
        /// <summary>
        /// Keys are NameUp forms of "namespace.class" and, for types with a PRE attribute, of
        /// "namespace.prefix". Values are Type objects, or TypeDefinition objects on CF.
        /// </summary>
        private Hashtable m_htName2Type;
        /// <summary>
        /// NameUp full attribute type name mapped to a live runtime Type, used to construct
        /// attribute instances from reflection-only metadata.
        /// </summary>
        private Hashtable m_htAttributeName2Type;
        /// <summary>
        /// Static two-level table: NameUp declaration name mapped to a Hashtable whose keys are
        /// CASTPosition values and whose values are the CASTNamespace recorded for that position.
        /// </summary>
        private static Hashtable m_htChunks = new Hashtable();

        /// <summary>
        /// Static map from a reflected Type to its CASTTypeCacheInfo. It is read and written under
        /// the lock on the CASTCompileUnit type in LinkAssembly.
        /// </summary>
        private static Hashtable m_htTypesCache = new Hashtable();

        /// <summary>
        /// The name parts that LinkAssembly extracts from one reflected type: PRE prefix, simple
        /// name and namespace. Caching them saves reading attributes again when the same Type is
        /// linked later.
        /// </summary>
        private class CASTTypeCacheInfo
        {
            public string m_strPre = null;
            public string m_strClassName = null;
            public string m_strNamespace = null;

            public CASTTypeCacheInfo()
            {
            }
        }

        /// <summary>
        /// Placeholder stored in FullNameDecls for an imported type not yet loaded: the namespace
        /// it belongs in and the assembly that defines it. The assembly fields are object because
        /// they hold an Assembly in the reflection path and an AssemblyDefinition on CF.
        /// </summary>
        public class CNamespaceInfo
        {
            public CASTNamespace m_oNamespace;
            public object m_oAssembly;
            /// <summary>
            /// Set when a second public type with the same full name is linked from another
            /// assembly. GetDeclFromFullName reports it and then switches to it.
            /// </summary>
            public object m_oDblAssembly;

            public CNamespaceInfo()
            {
            }

            public CNamespaceInfo(CASTNamespace oNamespace, object oAsm)
            {
                m_oNamespace = oNamespace;
                m_oAssembly = oAsm;
            }
        }

        public delegate CASTModule FuncGetExtResolvedModule(string strModule);

        /// <summary>
        /// Re-entry guards for LookupBuiltIn, LookupExternal and ResolveExternal. Each is set on
        /// entry and cleared before its method returns normally, and a nested call gives up at
        /// once.
        /// </summary>
        protected bool m_bLookingInBuiltIn;
        protected bool m_bLookingInExternal;
        protected bool m_bResolvingExternal;

        /// <summary>
        /// Location of the assembly whose types LinkAssembly is enumerating, and empty otherwise.
        /// ROResolveHandler probes its folder for dependencies.
        /// </summary>
        public string m_assCodeBase = "";
        /// <summary>
        /// Execution-loaded assemblies referenced by the runtime library. GetAttributeType fills it
        /// once and then searches it for attribute types.
        /// </summary>
        private List<Assembly> m_asmlist = new List<Assembly>();

        /// <summary>
        /// Only instance tables are created here. m_htAnonymClasses and m_htUsingsOpt are created
        /// lazily, and m_BuiltIn stays null until ResolveNames.
        /// </summary>
        public CASTCompileUnit()
        {
            m_htUsedAssemblies = new Hashtable();
            m_collModules = new CASTModuleCollection();
            m_collNamespaces = new CASTNamespaceCollection();
            m_htPos2Decls = new Hashtable();
            m_htFullNameDecls = new Hashtable();
            m_htExtensions = new Hashtable();
            m_htName2Type = new Hashtable();
            m_htAttributeName2Type = new Hashtable();
            m_arrTaskKeywords = new ArrayList();
            m_bLookingInBuiltIn = false;
            m_bLookingInExternal = false;
        }

        // Properties
        public bool EnableCheck
        {
            get
            {
                return m_bEnableCheck;
            }
            set
            {
                m_bEnableCheck = value;
            }
        }

        public string[] IncludeDirs
        {
            get
            {
                return m_arrIncDirs;
            }
            set
            {
                m_arrIncDirs = value;
            }
        }

        /// <summary>
        /// Chunks are checked only when EnableCheck is set. Namespaces and declarations with no
        /// name or position never count as chunks.
        /// </summary>
        public bool ChunkExists(CASTDeclaration oDecl)
        {
            // Chunks are keyed first by the upper-case original name and then by CASTPosition, so
            // a hit needs both the name and an equal position key.
            string strName = oDecl.OriginalNameUp;
            Hashtable htResult;

            if (EnableCheck && strName != null && oDecl.Pos != null && !(oDecl is CASTNamespace))
            {
                // m_htChunks is static and shared by every compile unit, so every access goes
                // through this lock.
                lock (m_htChunks)
                {
                    htResult = (Hashtable)m_htChunks[strName];
                }
                // A name never recorded gives false. Otherwise only the position decides, whatever
                // namespace was stored with it.
                if (htResult != null)
                    return htResult.ContainsKey(oDecl.Pos);
            }
            return false;
        }

        /// <summary>
        /// Records the declaration's current namespace under its NameUp original name and position.
        /// Unlike ChunkExists, it ignores EnableCheck and does not exclude namespaces. Declarations
        /// lacking a name, position or current namespace are skipped without notice.
        /// </summary>
        public void AddChunk(CASTDeclaration oDecl)
        {
            string strName = oDecl.OriginalNameUp;
            CASTPosition oPos;
            CASTNamespace oNS;
            Hashtable htResult;

            if (strName != null && oDecl.Pos != null && oDecl.CurrentNamespace != null)
            {
                oPos = oDecl.Pos;
                oNS = oDecl.CurrentNamespace;

                lock (m_htChunks)
                {
                    htResult = (Hashtable)m_htChunks[strName];
                    if (htResult == null)
                    {
                        htResult = new Hashtable();
                        m_htChunks[strName] = htResult;
                    }

                    // The first namespace recorded for a position wins; later additions with the
                    // same key are ignored.
                    if (!htResult.ContainsKey(oPos))
                        htResult[oPos] = oNS;
                }
            }
        }

        /// <summary>
        /// Created on first access. Cleanup does not touch it, so its entries outlive a cleanup.
        /// </summary>
        public Hashtable AnonymClasses
        {
            get
            {
                if (m_htAnonymClasses == null)
                    m_htAnonymClasses = new Hashtable();

                return m_htAnonymClasses;
            }
        }

        /// <summary>
        /// Same recording as the declaration overload, with the name, position and namespace given
        /// directly. The caller must pass the name already in upper-case form to match lookups.
        /// </summary>
        public void AddChunk(string sNameUp, CASTPosition oPos, CASTNamespace oName)
        {
            Hashtable htResult;

            if (sNameUp != null && oPos != null && oName != null)
            {
                lock (m_htChunks)
                {
                    htResult = (Hashtable)m_htChunks[sNameUp];
                    if (htResult == null)
                    {
                        htResult = new Hashtable();
                        m_htChunks[sNameUp] = htResult;
                    }

                    if (!htResult.ContainsKey(oPos))
                        htResult[oPos] = oName;
                }
            }
        }

        /// <summary>
        /// The table is static, so this empties the chunks of every compile unit, not only this
        /// one.
        /// </summary>
        public void ClearChunks()
        {
            lock (m_htChunks)
            {
                m_htChunks.Clear();
            }
        }

        /// <summary>
        /// Drops every chunk position whose file, or whose namespace's module name, equals sFile,
        /// compared without case. Names left with no positions are removed as well. Removals are
        /// deferred so the collections are not changed while they are being enumerated.
        /// </summary>
        public void RemoveChunk(string sFile)
        {
            // Positions to drop are collected per name and removed after that name's inner
            // enumeration ends, because a Hashtable cannot be changed while its keys are
            // enumerated.
            List<CASTPosition> positionList = new List<CASTPosition>();
            List<string> chunkList = new List<string>();
            string sChunk;
            Hashtable chunks;
            CASTNamespace ns;

            lock (m_htChunks)
            {
                foreach (string key in m_htChunks.Keys)
                {
                    sChunk = key;
                    chunks = m_htChunks[sChunk] as Hashtable;
                    foreach (CASTPosition pos in chunks.Keys)
                    {
                        // The position's own file is tested first; only when that differs is the
                        // stored namespace's module name compared. For example, with sFile
                        // "Main.clw" a position whose file is "MAIN.CLW" is dropped, and so is one
                        // from another file whose namespace belongs to module "main.clw".
                        if (pos.File.Equals(sFile, StringComparison.CurrentCultureIgnoreCase))
                        {
                            positionList.Add(pos);
                        }
                        else
                        {
                            ns = (CASTNamespace)chunks[pos];
                            if (ns.CurrentModule != null && ns.CurrentModule.Name != null && ns.CurrentModule.Name.Equals(sFile, StringComparison.CurrentCultureIgnoreCase))
                            {
                                positionList.Add(pos);
                            }
                        }
                    }
                    // Removal runs after the inner loop and before the list is reused for the next
                    // name.
                    foreach (CASTPosition pos in positionList)
                    {
                        chunks.Remove(pos);
                    }
                    positionList.Clear();
                    // A name left with no positions is queued, and the outer table is changed only
                    // after its own enumeration has ended.
                    if (chunks.Count == 0)
                    {
                        chunkList.Add(sChunk);
                    }
                }
                foreach (string sc in chunkList)
                {
                    m_htChunks.Remove(sc);
                }
            }
        }

        /// <summary>
        /// Falls back from an exact name to the parts around the first '.', then to the parts
        /// around the first ':', left part before right. For example "A.B" tries "A.B", then "A",
        /// then "B".
        /// </summary>
        public Hashtable GetChunks(string strNameUp)
        {
            Hashtable htResult = null;
            int ipos;
            string arg;
	        int ipos1;
            string arg1;
            
            lock (m_htChunks)
            {
                // A null name skips every lookup and returns null.
                if(strNameUp != null)
                {
                    htResult = (Hashtable)m_htChunks[strNameUp];

	                if(htResult == null)
	                {
		                // The test ipos > 0 keeps a leading dot from making an empty left part, so
		                // a name like ".X" skips the dot fallback.
		                ipos = strNameUp.IndexOf('.');
		                if( ipos > 0 )
		                {
			                arg = strNameUp.Substring(0, ipos);			                
			                htResult = (Hashtable)m_htChunks[arg];
			                if( htResult == null )
			                {
				                arg = strNameUp.Substring(ipos + 1);
				                htResult = (Hashtable)m_htChunks[arg];
			                }
		                }
		                // The colon fallback also runs when the dot fallback found nothing. For
		                // example, "A.B:C" tries "A.B:C", then "A", "B:C", then "A.B" and finally
		                // "C".
		                if(htResult == null)
		                {
			                ipos1 = strNameUp.IndexOf(':');
			                if( ipos1 > 0 )
			                {
			                   arg1 = strNameUp.Substring(0, ipos1);				                
				              htResult = (Hashtable)m_htChunks[arg1];
				              
				              if(htResult == null )
				              {
					             arg1 = strNameUp.Substring(ipos1 + 1);
					             htResult = (Hashtable)m_htChunks[arg1];
				              }
			                }
		                }
                    }
                }
            }
            return htResult;
        }

        public Type RedType
        {
            get
            {
                return m_RedType;
            }
            set
            {
                m_RedType = value;
            }
        }

        public object RedFile
        {
            get
            {
                return m_RedFile;
            }
            set
            {
                m_RedFile = value;
            }
        }

        public Type DrvType
        {
            get
            {
                return m_DrvType;
            }
            set
            {
                m_DrvType = value;
            }
        }

        public bool DebugMode
        {
            get
            {
                return m_bDebug;
            }
            set
            {
                m_bDebug = value;
            }
        }

        public bool C7File
        {
            get
            {
                return m_bC7File;
            }
            set
            {
                m_bC7File = value;
            }
        }

        public bool NetDrv
        {
            get
            {
                return m_bnetdrv;
            }
            set
            {
                m_bnetdrv = value;
            }
        }

        public ETargetFramework Framework
        {
            get
            {
                return m_framework;
            }
            set
            {
                m_framework = value;
            }
        }

        public bool AutoInst
        {
            get
            {
                return m_bAutoInst;
            }
            set
            {
                m_bAutoInst = value;
            }
        }

        public bool Index1
        {
            get
            {
                return m_bIndex1;
            }
            set
            {
                m_bIndex1 = value;
            }
        }

        public bool NoCode
        {
            get
            {
                return m_bNoCode;
            }
            set
            {
                m_bNoCode = value;
            }
        }

        public bool NoData
        {
            get
            {
                return m_bNoData;
            }
            set
            {
                m_bNoData = value;
            }
        }

        public bool CommandLineMode
        {
            get
            {
                return m_bCommandLineMode;
            }
            set
            {
                m_bCommandLineMode = value;
            }
        }

        public bool ASP
        {
            get
            {
                return m_bASP;
            }
            set
            {
                m_bASP = value;
            }
        }

        /// <summary>
        /// Besides choosing the runtime assemblies in InitAssms, this flag switches LinkChilds,
        /// LoadGlobal, LookupExternal, GetDeclFromFullName and the attribute readers between
        /// reflection and Cecil.
        /// </summary>
        public bool CF
        {
            get
            {
                return m_bCompactFramework;
            }
            set
            {
                m_bCompactFramework = value;
            }
        }

        /// <summary>
        /// Filled by LoadSystemAssembly, LoadAssembly and MarkChildAssemblies. ResolveHandler
        /// answers AssemblyResolve events from it.
        /// </summary>
        public Hashtable UsedAssemblies
        {
            get
            {
                return m_htUsedAssemblies;
            }
        }
        /// <summary>
        /// Exposes a static table, so its contents are shared with every other compile unit.
        /// </summary>
        public Hashtable Asm2Types
        {
            get
            {
                return m_htAsm2Types;
            }
        }
        public Hashtable Asm2GlobalClasses
        {
            get
            {
                return m_htAsm2GlobalClasses;
            }
        }

        /// <summary>
        /// Static as well: every compile unit sees the same set of reflection-only assemblies, and
        /// Cleanup does not clear it.
        /// </summary>
        public Hashtable ReflectedAssms
        {
            get
            {
                return m_htReflectedAssms;
            }
        }

    	public CASTModuleCollection Modules
        {
            get
            {
                return m_collModules;
            }
        }

        /// <summary>
        /// Built once from the usings of each module. It is not rebuilt when modules change;
        /// Cleanup clears the contents but keeps the instance.
        /// </summary>
        public Hashtable UsingsOpt
        {
            get
            {
                if (m_htUsingsOpt == null)
                {
                    m_htUsingsOpt = new Hashtable();
                    foreach (CASTModule oModule in Modules)
                    {
                        if (oModule.UsingsExists)
                        {
                            // Only the keys matter. The empty-string values make the table a set
                            // of the NameUp namespace names that some module imports.
                            foreach (string strUsing in oModule.Usings.Keys)
                                m_htUsingsOpt[strUsing] = string.Empty;
                        }
                    }
                }
                return m_htUsingsOpt;
            }
        }

        public CASTNamespaceCollection Namespaces
        {
            get
            {
                return m_collNamespaces;
            }
        }

        public string TargetAssemblyName
        {
            get
            {
                return m_strTargetAssemblyName;
            }
            set
            {
                m_strTargetAssemblyName = value;
            }
        }

        /// <summary>
        /// Values may be CNamespaceInfo placeholders rather than declarations. GetDeclFromFullName
        /// is the accessor that turns them into declarations.
        /// </summary>
        public Hashtable FullNameDecls
        {
            get
            {
                return m_htFullNameDecls;
            }
        }

        /// <summary>
        /// Filled by ResolveNames: namespace FullNameUp mapped to a CASTExtensionCollection.
        /// </summary>
        public Hashtable Extensions
        {
            get
            {
                return m_htExtensions;
            }
        }

        /// <summary>
        /// True when the lexer knows the lexem or the type is an interface, unless the TRYPARSE
        /// rule applies. For example, on CF "tryparse" with a type in namespace "System" gives
        /// false, whatever the lexer says.
        /// </summary>
        public bool IsLexemAllowed(string strLexem, Type oType)
        {
            // On compact-framework targets, TRYPARSE is refused for types in the System namespace.
            // oType is dereferenced there before its null check.
            return
                (!CF || !strLexem.Equals("TRYPARSE", StringComparison.CurrentCultureIgnoreCase) || !oType.Namespace.Equals("System", StringComparison.CurrentCultureIgnoreCase)) &&
                (CLexAnalyzer.LexemExists(strLexem) || oType != null && oType.IsInterface);
        }

        /// <summary>
        /// The same rule as the Type overload, applied to a Cecil TypeDefinition.
        /// </summary>
        public bool IsLexemAllowed(string strLexem, TypeDefinition oType)
        {
            return
                (!CF || !strLexem.Equals("TRYPARSE", StringComparison.CurrentCultureIgnoreCase) || !oType.Namespace.Equals("System", StringComparison.CurrentCultureIgnoreCase)) &&
                (CLexAnalyzer.LexemExists(strLexem) || oType != null && oType.IsInterface);
        }

        /// <summary>
        /// Assigned by ResolveNames after linking. LookupBuiltIn searches its direct members.
        /// </summary>
        public CASTClassDecl BuiltInClass
        {
            get
            {
                return m_BuiltIn;
            }
            set
            {
                m_BuiltIn = value;
            }
        }

        public Hashtable Pos2Decls
        {
            get
            {
                return m_htPos2Decls;
            }
        }
        /// <summary>
        /// Values are Type objects in the reflection path and TypeDefinition objects on CF. Callers
        /// cast according to CF.
        /// </summary>
        public Hashtable Name2Type
        {
            get
            {
                return m_htName2Type;
            }
        }
        /// <summary>
        /// Pre-filled by LinkChildsRef and extended by GetAttributeType. Keys are upper-cased full
        /// names.
        /// </summary>
        public Hashtable AttributeName2Type
        {
            get
            {
                return m_htAttributeName2Type;
            }
        }

        public ArrayList TaskKeywords
        {
            get
            {
                return m_arrTaskKeywords;
            }
        }

        /// <summary>
        /// Desktop builds load the runtime library from the assemblies the compiler itself
        /// references. Compact-framework and netdrv builds load the runtime library by file name,
        /// using the CF variants when targeting CF.
        /// </summary>
        public void InitAssms()
        {
            if (!CF && !NetDrv)
            {
                LoadReflectedAssm("mscorlib.dll");
                LoadReflectedAssm("System.dll");
                LoadReflectedAssm("System.Windows.Forms.dll");
                LoadReflectedAssm("System.Drawing.dll");
                LoadReflectedAssm("System.Data.dll");
                LoadReflectedAssm("System.Xml.dll");

                // These types are defined in the runtime library assemblies the compiler itself
                // runs with. Their Location is normally a rooted path, which LoadReflectedAssm
                // loads directly without probing.
                Assembly oAssm1 = typeof(ClaString).Assembly;
                Assembly oAssm2 = typeof(ClaAny).Assembly;
                Assembly oAssm3 = typeof(CGroup).Assembly;
                
                LoadReflectedAssm(oAssm2.Location);
                LoadReflectedAssm(oAssm1.Location);
                LoadReflectedAssm(oAssm3.Location);
            }
            else
            {
                // In these modes every assembly is found by probing its file name. On CF the
                // folder from GetCFPath is tried first.
                LoadReflectedAssm("mscorlib.dll");
                LoadReflectedAssm("System.dll");
                LoadReflectedAssm("System.Windows.Forms.dll");
                LoadReflectedAssm("System.Drawing.dll");
                LoadReflectedAssm("System.Data.dll");
                LoadReflectedAssm("System.Xml.dll");
                if (CF)
                {
                    LoadReflectedAssm("DorbeVo.Clarion.ProceduresCF.dll");
                    LoadReflectedAssm("DorbeVo.Clarion.ClassesCF.dll");
                    LoadReflectedAssm("DorbeVo.Clarion.FilesCF.dll");
                }
                else
                {
                    LoadReflectedAssm("DorbeVo.Clarion.Procedures.dll");
                    LoadReflectedAssm("DorbeVo.Clarion.Classes.dll");
                    LoadReflectedAssm("DorbeVo.Clarion.Files.dll");
                }
            }
        }

        /// <summary>
        /// Loads a framework assembly for execution from the folder of the running core library. It
        /// records the assembly in UsedAssemblies and notes its references. On failure it reports
        /// ASSEMBLY_OPEN_FAILURE and returns null.
        /// </summary>
        public Assembly LoadSystemAssembly(string strAssemblyName)
        {
            Assembly oResult = null;
            Type oType = typeof(Object);
            // Builds the path by swapping the file name in the core library's code base, so the
            // assembly is taken from the same framework folder.
            string strLocation = Regex.Replace(oType.Assembly.CodeBase, "mscorlib.dll", strAssemblyName);
            strLocation = Regex.Replace(strLocation, "file:///", string.Empty);

            try
            {
                AssemblyName oAssName = AssemblyName.GetAssemblyName(strLocation);
                oResult = AppDomain.CurrentDomain.Load(oAssName);
                UsedAssemblies[oResult.FullName] = oResult;
                MarkChildAssemblies(oResult);
            }
            catch (Exception ex)
            {
                CError.Report(ErrorCode.ASSEMBLY_OPEN_FAILURE, strAssemblyName, ex.Message);
            }
            return oResult;
        }

        private static string ByteArrayToString(byte[] arrInput)
        {
            int i;
            StringBuilder sOutput = new StringBuilder(arrInput.Length);
            for (i = 0; i < arrInput.Length; i++)
            {
                sOutput.Append(arrInput[i].ToString("X2"));
            }
            return sOutput.ToString();
        }

        /// <summary>
        /// Only delegates to LoadReflectedAssm, so the result is a reflection-only assembly from
        /// the same probing order.
        /// </summary>
        public Assembly LoadAssemblyFullName(string strAssemblyName)
        {
            return LoadReflectedAssm(strAssemblyName);
        }

        public Assembly LoadAssembly(string strAssemblyName)
        {
            // Direct loading is done only inside LoadReflectedAssm's fallback, which sets
            // m_bDirectLoad. Every other caller is routed to reflection-only loading.
            if (!m_bDirectLoad)
            {
                return LoadReflectedAssm(strAssemblyName);
            }

            bool bErr = false;
            Assembly oResult = null;
            try
            {
                // A name with no dot at all gets ".dll", so "System" becomes "System.dll", while
                // "System.Data" is left unchanged.
                if (strAssemblyName.IndexOf(".") < 0)
                    strAssemblyName += ".dll";
                AssemblyName oAssName = null;
                try
                {
                    // GetAssemblyName reads a file, so this first try works only when the name is
                    // a reachable path, relative names being taken from the current directory.
                    oAssName = AssemblyName.GetAssemblyName(strAssemblyName);
                    oResult = AppDomain.CurrentDomain.Load(oAssName);
                }
                catch (System.Exception)
                {
                    // 7. Попробуем по Name (без FullInfo).
                    oResult = Assembly.LoadWithPartialName(strAssemblyName);
                    // 8. И В последнюю очередь попробуем без .dll
                    if (oResult == null && strAssemblyName.ToLowerInvariant().EndsWith(".dll"))
                        oResult = Assembly.LoadWithPartialName(strAssemblyName.Substring(0, strAssemblyName.Length - 4));
                }

                // A loaded assembly is recorded by full name so ResolveHandler can return it, and
                // its references are noted for later resolution.
                if (oResult != null)
                {
                    UsedAssemblies[oResult.FullName] = oResult;
                    MarkChildAssemblies(oResult);
                }
            }
            catch (Exception ex)
            {
                CError.Report(ErrorCode.ASSEMBLY_OPEN_FAILURE, strAssemblyName, ex.Message);
                bErr = true;
            }

            // ASSEMBLY_NOT_FOUND is raised only when nothing was loaded and no exception was
            // reported, for example when both partial-name tries return null.
            if (oResult == null && !bErr)
                CError.Report(ErrorCode.ASSEMBLY_NOT_FOUND, strAssemblyName);
            return oResult;
        }

        /// <summary>
        /// Reads the AssemblyFoldersEx folder for the chosen CF version: HKLM first, then HKCU,
        /// then both again under Wow6432Node. The result always ends in a backslash, or is empty
        /// when nothing is found.
        /// </summary>
        public string GetCFPath()
        {
            string sVersion = "2.0";
            if (Framework == ETargetFramework.TF_30)
                sVersion = "3.0";
            else if (Framework == ETargetFramework.TF_35)
                sVersion = "3.5";
            string sKeyPath = @"Software\Microsoft\.NETCompactFramework\v" + sVersion + @".0.0\WindowsCE\AssemblyFoldersEx";

            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@sKeyPath);
            if (rk == null)
            {
                rk = Registry.CurrentUser.OpenSubKey(@sKeyPath);
            }
            if (rk == null)
            {
                // Index 9 is just after "Software\", where the Wow6432Node segment belongs.
                sKeyPath = sKeyPath.Insert(9, @"Wow6432Node\");
                rk = Registry.LocalMachine.OpenSubKey(@sKeyPath);
            }
            if (rk == null)
            {
                rk = Registry.CurrentUser.OpenSubKey(@sKeyPath);
            }
            string sCFassmPath = string.Empty;
            if (rk != null)
            {
                // GetValue(null) reads the key's default value. A key without one yields null,
                // which the next step turns into an empty string.
                sCFassmPath = (string)rk.GetValue(null);
            }
            if (sCFassmPath != null)
            {
                if (!sCFassmPath.EndsWith(@"\"))
                {
                    sCFassmPath += @"\";
                }
            }
            else
            {
                sCFassmPath = string.Empty;
            }
            return sCFassmPath;
        }

        /// <summary>
        /// Loads an assembly for reflection only. A rooted path is loaded as given. Otherwise it
        /// tries in order: on CF the GetCFPath folder, then the current directory, the application
        /// base directory, outside CF the location found by an execution load, and finally the bare
        /// name. Each try goes through LoadReflectedAssmFullName, so a name already cached returns
        /// the cached Assembly.
        /// </summary>
        public Assembly LoadReflectedAssm(string strAssemblyName)
        {
            Assembly oResult = null;
            if (Path.IsPathRooted(strAssemblyName))
            {
                oResult = LoadReflectedAssmFullName(strAssemblyName);
                return oResult;
            }

            // The registry is read on every call, but the folder is used only when CF is set.
            string sCFassmPath = GetCFPath();

            // Errors are suppressed while the probing paths are tried. Only the final fallback
            // below reports failures.
            CError.SkipErrors(true);
            if (CF)
            {
                // The folder ends in a backslash or is empty, so plain concatenation gives a full
                // path or the bare name.
                oResult = LoadReflectedAssmFullName(sCFassmPath + strAssemblyName);
            }

            // 1) ищем впереди параметра запуска
            if (oResult == null)
                oResult = LoadReflectedAssmFullName(Path.Combine(Environment.CurrentDirectory, strAssemblyName));

            // 2) ищем рядом с нами
            if (oResult == null)
                oResult = LoadReflectedAssmFullName(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, strAssemblyName));

            if (oResult == null && !CF)
            {
                try
                {
                    // The execution load is used only to find the file location; the assembly is
                    // then loaded again as reflection-only from that location. The flag is reset
                    // even when the load throws.
                    m_bDirectLoad = true;
                    // With m_bDirectLoad set, LoadAssembly takes its execution-load path instead
                    // of sending the call back here. If nothing loads, reading Location throws and
                    // the catch leaves oResult null.
                    Assembly asm = LoadAssembly(strAssemblyName);
                    oResult = LoadReflectedAssmFullName(asm.Location);
                }
                catch (System.Exception)
                {
                    // Не получается, ну и ладно
                }
                finally
                {
                    m_bDirectLoad = false;
                }
            }

            CError.SkipErrors(false);
            // The last try runs with errors enabled, so this is the failure the caller sees
            // reported.
            if (oResult == null)
                oResult = LoadReflectedAssmFullName(strAssemblyName);
            return oResult;
        }

        /// <summary>
        /// Loads one assembly for reflection only, from strPath when given and otherwise by its
        /// upper-cased display name, and caches it in ReflectedAssms. A path load of mscorlib also
        /// records that path in MscorlibRef.
        /// </summary>
        public Assembly LoadReflectedAssmFullName(AssemblyName oAssemblyName, string strPath)
        {
            Assembly oResult = null;
            bool bErr = false;

            // Reflected assemblies are cached by upper-cased full name in a static table that is
            // shared across compile units.
            string strNameUp = CLexAnalyzer.GetID(oAssemblyName.FullName).NameUp;
            // The cache is checked before any file is touched, so a second path with the same
            // assembly identity returns the Assembly loaded first.
            if (ReflectedAssms.Contains(strNameUp))
                return (Assembly)ReflectedAssms[strNameUp];

            try
            {
                if (strPath != null)
                {
                    // Both branches load the same way. The mscorlib branch differs only in
                    // recording the path.
                    if (oAssemblyName.Name.Equals("mscorlib", StringComparison.InvariantCultureIgnoreCase))
                    {
                        oResult = Assembly.ReflectionOnlyLoadFrom(strPath);
                        MscorlibRef = strPath;
                    }
                    else
                    {
                        oResult = Assembly.ReflectionOnlyLoadFrom(strPath);
                    }
                }
                else
                {
                    oResult = Assembly.ReflectionOnlyLoad(strNameUp);
                }
            }
            catch (Exception ex)
            {
                CError.Report(ErrorCode.ASSEMBLY_OPEN_FAILURE, oAssemblyName.Name, ex.Message);
                bErr = true;
            }

            // While ROResolveHandler runs, m_bNoRegRef keeps dependency loads out of the cache.
            // Because of the else, a load that succeeds at that time also takes the not-found
            // branch.
            if (oResult != null && !m_bNoRegRef)
                ReflectedAssms[strNameUp] = oResult;
            else if (!bErr)
                CError.Report(ErrorCode.ASSEMBLY_NOT_FOUND, oAssemblyName.Name);

            return oResult;
        }

        /// <summary>
        /// Turns a file name into an AssemblyName and passes it, with the file name as path, to the
        /// overload above. The last attempt's failure is reported as ASSEMBLY_OPEN_FAILURE and
        /// gives null.
        /// </summary>
        public Assembly LoadReflectedAssmFullName(string strAssemblyName)
        {
            Assembly oResult = null;
            AssemblyName oAssName;

            try
            {
                bool bOK = false;

                // A name without a dot gets ".dll" added. If that fails, the name is tried without
                // ".dll", then once more with it.
                if (strAssemblyName.IndexOf(".") < 0)
                    strAssemblyName += ".dll";

                try
                {
                    oAssName = AssemblyName.GetAssemblyName(strAssemblyName);
                    oResult = LoadReflectedAssmFullName(oAssName, strAssemblyName);
                    bOK = true;
                }
                catch (System.Exception)
                {
                }

                // For "Foo.dll" the retries are "Foo" and then "Foo.dll" again. The final try sits
                // outside any inner catch, so its exception is the one that reaches the outer
                // handler and is reported.
                if (!bOK)
                {
                    // 4. AssemblyName.GetAssemblyName(strAssemblyName).
                    try
                    {
                        if (strAssemblyName.ToLowerInvariant().EndsWith(".dll"))
                        {
                            strAssemblyName = strAssemblyName.Substring(0, strAssemblyName.Length - 4);
                            oAssName = AssemblyName.GetAssemblyName(strAssemblyName);
                            oResult = LoadReflectedAssmFullName(oAssName, strAssemblyName);
                            bOK = true;
                        }
                    }
                    catch (System.Exception)
                    {
                        // не получилось убрать .dll
                    }
                    if (!bOK && !strAssemblyName.ToLowerInvariant().EndsWith(".dll"))
                    {
                        strAssemblyName += ".dll";
                        oAssName = AssemblyName.GetAssemblyName(strAssemblyName);
                        oResult = LoadReflectedAssmFullName(oAssName, strAssemblyName);
                        bOK = true;
                    }
                }
            }
            catch (Exception ex)
            {
                CError.Report(ErrorCode.ASSEMBLY_OPEN_FAILURE, strAssemblyName, ex.Message);
            }
            return oResult;
        }

        /// <summary>
        /// Adds the full name of each referenced assembly to UsedAssemblies with a null value
        /// unless already present, so an entry that holds a loaded assembly is never overwritten.
        /// </summary>
        public void MarkChildAssemblies(Assembly oAssm)
        {
            AssemblyName[] oChilds = oAssm.GetReferencedAssemblies();
            foreach (AssemblyName oAsm in oChilds)
            {
                if (!UsedAssemblies.Contains(oAsm.FullName))
                    UsedAssemblies[oAsm.FullName] = null;
            }
        }

        /// <summary>
        /// The static caches (types, assembly types, global classes, chunks) are cleared too, which
        /// affects every other compile unit.
        /// </summary>
        public override void Cleanup()
        {
            // Modules clean themselves first. The module collection and the namespace tree are
            // kept, only emptied tables remain.
            if (m_collModules != null)
            {
                foreach (CASTElement oModule in m_collModules)
                    oModule.Cleanup();
            }
            if (m_htPos2Decls != null)
            {
                m_htPos2Decls.Clear();
            }
            if (m_htTypesCache != null)
            {
                m_htTypesCache.Clear();
            }
            if (m_htFullNameDecls != null)
            {
                m_htFullNameDecls.Clear();
            }
            if (m_htName2Type != null)
            {
                m_htName2Type.Clear();
            }
            if (m_htAttributeName2Type != null)
            {
                m_htAttributeName2Type.Clear();
            }
            if (m_htAsm2Types != null)
            {
                m_htAsm2Types.Clear();
            }
            if (m_htAsm2GlobalClasses != null)
            {
                m_htAsm2GlobalClasses.Clear();
            }
            if (m_htUsingsOpt != null)
            {
                m_htUsingsOpt.Clear();
            }
            if (m_htUsingsOpt != null)
            {
                m_htUsingsOpt.Clear();
            }
            // UsedAssemblies is emptied, but ReflectedAssms is not, so reflection-only assemblies
            // stay cached for the next compile. m_bGlobalLoaded also keeps its value.
            if (m_htUsedAssemblies != null)
            {
                m_htUsedAssemblies.Clear();
            }

            ClearChunks();
        }

        #region Linking-related stuff
        /// <summary>
        /// Answers AssemblyResolve only from UsedAssemblies by exact full name. Names never
        /// recorded, or recorded with null by MarkChildAssemblies, give null.
        /// </summary>
        public Assembly ResolveHandler(object sender, ResolveEventArgs args)
        {
            Assembly oResult = (Assembly)UsedAssemblies[args.Name];
            return oResult;
        }

        /// <summary>
        /// Resolves reflection-only dependencies while types are enumerated. Errors stay silenced
        /// and m_bNoRegRef stays set for the whole call, so probing neither reports errors nor
        /// fills the ReflectedAssms cache.
        /// </summary>
        public Assembly ROResolveHandler(object sender, ResolveEventArgs args)
        {
            CError.SkipErrors(true);
            m_bNoRegRef = true;
            Assembly oResult = null;
            try
            {
                // Cached assemblies are looked up by upper-cased display name. A miss then tries
                // the full name, the simple name, and the folder of the assembly that is currently
                // being linked.
                oResult = (Assembly)m_htReflectedAssms[args.Name.ToUpper()];
                if (oResult == null)
                {
                    oResult = LoadReflectedAssm(args.Name);
                    if (oResult == null)
                    {
                        try
                        {
                            // AssemblyName parses the display name. For example, "Foo,
                            // Culture=neutral" yields the simple name "Foo", which
                            // LoadReflectedAssm then probes as "Foo.dll".
                            oResult = LoadReflectedAssm(new AssemblyName(args.Name).Name);
                        }
                        catch (System.Exception)
                        {
                        }
                        // m_assCodeBase is set by LinkAssembly only around GetTypes, so this is
                        // the folder of the assembly whose types are being read.
                        string dir = Path.GetDirectoryName(m_assCodeBase);
                        try
                        {
                            if (oResult == null)
                                oResult = LoadReflectedAssm(dir + "\\" + new AssemblyName(args.Name).Name);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
            }
            catch
            {
            }
            m_bNoRegRef = false;
            CError.SkipErrors(false);
            return oResult;
        }

        /// <summary>
        /// Both branches fill the same tables: namespaces, Name2Type, FullNameDecls and global
        /// classes. They differ only in the metadata reader.
        /// </summary>
        public void LinkChilds()
        {
            if (CF)
            {
                LinkChildsCecil();
            }
            else
            {
                LinkChildsRef();
            }
        }

        /// <summary>
        /// Registers every top-level namespaced type of one assembly. It adds Name2Type entries,
        /// namespace nodes, AssemblyForClass maps, CNamespaceInfo placeholders and using
        /// declarations for PRE prefixes, and it preloads global classes. Names of extension
        /// classes are appended to arrExtensions for loading after all assemblies are linked.
        /// </summary>
        private void LinkAssembly(Assembly oAssembly, ArrayList arrExtensions)
        {
            Type[] arrTypes = null;
            // Read once per assembly. Only assemblies carrying ClaAssemblyAttribute can contribute
            // global classes below.
            bool bCLAss = GetCustomAttribute(typeof(ClaAssemblyAttribute), oAssembly) != null;
            string strNameUp = CLexAnalyzer.GetID(oAssembly.FullName).NameUp;

            // The type-array and type-name caches are static and shared by all compile units, so
            // both are used under one lock on the class type.
            lock (typeof(CASTCompileUnit))
            {
                if (m_htAsm2Types.Contains(strNameUp))
                {
                    arrTypes = (Type[])m_htAsm2Types[strNameUp];
                }
                else
                {
                    // вот так можно выловить исключения загрузки типов
                    try
                    {
                        // Setting the location before GetTypes lets ROResolveHandler look for
                        // dependencies beside this assembly while types load.
                        m_assCodeBase = oAssembly.Location;
                        arrTypes = oAssembly.GetTypes();
                        m_assCodeBase = "";

                    }
                    catch (ReflectionTypeLoadException loaderEx)
                    {
                        m_assCodeBase = "";
                        string sMsg = "";
                        // get more details on the loader exceptions
                        if (loaderEx.LoaderExceptions != null &&
                            loaderEx.LoaderExceptions.Length > 0 &&
                            loaderEx.LoaderExceptions[0] != null)
                        {
                            sMsg = loaderEx.LoaderExceptions[0].Message;
                        }
                        // grab the types from loaderEx.Types
                        arrTypes = loaderEx.Types;

                        int ipos;

                        // Walks to the first null slot in loaderEx.Types; the loop below writes
                        // the types recovered from each loader exception into the null slots from
                        // that index on. If no slot is null, the index runs past the end of the
                        // array and throws.
                        for (ipos = 0; loaderEx.Types[ipos] != null; ipos++)
                        {
                        }

                        // The flag keeps the IMPORT_FAILED warning to one per assembly, carrying
                        // the first loader message.
                        bool bPopaneSYukononSITC = true;
                        for (int ii = 0; ii < loaderEx.LoaderExceptions.Length; ii++)
                        {
                            try
                            {
                                // Each loader exception is cast to TypeLoadException. A failed
                                // cast or a failed lookup is caught, and only the first failure
                                // per assembly raises the IMPORT_FAILED warning.
                                while (arrTypes[ipos] != null)
                                    ipos++;
                                // Type.GetType looks the name up among loaded runtime types.
                                // Whatever it returns fills the slot and advances ipos, and a null
                                // result is skipped by the loop over arrTypes below.
                                arrTypes[ipos++] = System.Type.GetType(((TypeLoadException)loaderEx.LoaderExceptions[ii]).TypeName);
                            }
                            catch (System.Exception)
                            {
                                if (bPopaneSYukononSITC)
                                {
                                    bPopaneSYukononSITC = false;
                                    CWarning.Report(ErrorCode.IMPORT_FAILED, oAssembly.FullName, sMsg);
                                }
                            }
                        }
                    }

                    // The static type-array cache is filled only outside command-line mode. In
                    // command-line mode every LinkAssembly call enumerates the assembly again.
                    if (!CommandLineMode)
                        m_htAsm2Types[strNameUp] = arrTypes;
                }
            }

            // Null entries left by failed loads are skipped.
            for (int ii = 0; ii < arrTypes.Length; ii++)
            {
                Type oRefType = arrTypes[ii];
                if (oRefType != null)
                {
                    bool bProcess = true;
                    string sNS = null;
                    string sClassName = null;
                    string sPre = null;
                    string[] arrNSs = null;

                    lock (typeof(CASTCompileUnit))
                    {
                        if (m_htTypesCache.Contains(oRefType))
                        {
                            CASTTypeCacheInfo oTypeCacheInfo = (CASTTypeCacheInfo)m_htTypesCache[oRefType];
                            // A cache entry with a null class name marks a type that was rejected
                            // earlier, such as a nested type or one without a namespace. Such a
                            // type is skipped at once, without reading its attributes again.
                            bProcess = oTypeCacheInfo.m_strClassName != null; //если не наш - храним null
                            if (bProcess)
                            {
                                // свои имена, нужно перекопировать...
                                sPre = oTypeCacheInfo.m_strPre;
                                sClassName = oTypeCacheInfo.m_strClassName;
                                sNS = oTypeCacheInfo.m_strNamespace;
                                // Reads m_strNamespace directly, so a cached entry that has a
                                // class name must also have a non-null namespace. The else branch
                                // below keeps this true, because it caches names only when
                                // bProcess holds, which needs a non-null namespace.
                                arrNSs = oTypeCacheInfo.m_strNamespace.Split('.');
                            }
                        }
                        else
                        {
                            string oName = null;
                            try
                            {
                                oName = oRefType.Namespace;
                            }
                            catch (System.Exception)
                            {
                                // для плюсовых классов типа win32namespace
                                // но их мы пропукаем вниз, потому как для них Namespace = null
                            }
                            // A '+' in the reflection full name marks a nested type. Nested types
                            // are kept out of the namespace tree here and are reached through
                            // their declaring type.
                            bProcess = oName != null && oRefType.FullName.IndexOf('+') < 0;
                            if (bProcess)
                            {
                                // The PRE value read here becomes a second name for the type in
                                // Name2Type and FullNameDecls.
                                object oAttr = GetCustomAttribute(typeof(PreAttribute), oRefType);
                                if (oAttr != null)
                                {
                                    sPre = ((PreAttribute)oAttr).PRE;
                                }
                                sClassName = oRefType.Name;
                                sNS = oName;
                                
                                arrNSs = sNS.Split('.');
                            }

                            CASTTypeCacheInfo oTypeCacheInfo = new CASTTypeCacheInfo();
                            if (bProcess)
                            {
                                oTypeCacheInfo.m_strPre = sPre;
                                oTypeCacheInfo.m_strClassName = sClassName;
                                oTypeCacheInfo.m_strNamespace = sNS;
                            }
                            m_htTypesCache[oRefType] = oTypeCacheInfo;
                        }
                    }

                    if (bProcess)
                    {
                        CASTNamespace oCurrentNamespace = null;
                        CASTNamespaceCollection htNamespaces = Namespaces;
                        string strPre = null;
                        string strPreNSUp = null;
                        // For example, namespace "A.B" and class "C" give "A.B.C". Its NameUp form
                        // keys both Name2Type and FullNameDecls.
                        string strClassNSUp = sNS + "." + sClassName;
                        // "__CLN__" in a type name is mapped back to ':', so a type whose name
                        // embeds that token is registered under the colon form.
                        strClassNSUp = strClassNSUp.Replace("__CLN__", ":");
                        string strClassToResPre = CLexAnalyzer.GetID(strClassNSUp).NameUp;
                        string strToResNSUp = CLexAnalyzer.GetID(sNS).NameUp;

                        // если несколько одинаковых типов - более публичный
                        if (m_htName2Type.Contains(strClassToResPre))
                        {
                            // A later type with the same key replaces the stored one only when it
                            // is public and the stored one is not. Between two public types the
                            // one linked first stays.
                            if ((oRefType.Attributes & System.Reflection.TypeAttributes.Public) == System.Reflection.TypeAttributes.Public)
                            {
                                Type oType1 = (Type)m_htName2Type[strClassToResPre];
                                if ((oType1.Attributes & System.Reflection.TypeAttributes.Public) != System.Reflection.TypeAttributes.Public)
                                    m_htName2Type[strClassToResPre] = oRefType;
                            }
                        }
                        else
                            m_htName2Type[strClassToResPre] = oRefType;

                        if (sPre != null)
                        {
                            // A PRE attribute registers a second key, namespace plus prefix, that
                            // points at the same Type, so lookups by prefix resolve as lookups by
                            // class name do.
                            strPre = sNS + "." + sPre;
                            strPreNSUp = CLexAnalyzer.GetID(strPre).NameUp;
                            m_htName2Type[strPreNSUp] = oRefType;
                        }

                        // A known namespace is reused straight from FullNameDecls. Only a
                        // namespace seen for the first time is walked segment by segment, creating
                        // each missing level under its parent.
                        if (FullNameDecls.Contains(strToResNSUp))
                        {
                            object oCachedInfo = FullNameDecls[strToResNSUp];
                            if (oCachedInfo is CASTNamespace)
                                oCurrentNamespace = (CASTNamespace)oCachedInfo;
                            else
                                oCurrentNamespace = ((CNamespaceInfo)oCachedInfo).m_oNamespace;
                        }
                        else
                        {
                            // Register top level Namespaces, if they don't exist
                            for (int iii = 0; iii < arrNSs.Length; iii++)
                            {
                                string strN = CLexAnalyzer.GetID(arrNSs[iii]).NameUp;
                                if (htNamespaces.Contains(strN))
                                {
                                    oCurrentNamespace = (CASTNamespace)htNamespaces[strN];
                                    htNamespaces = oCurrentNamespace.InnerNamespaces;
                                }
                                else
                                {
                                    CASTNamespace oNS = new CASTNamespace(true);
                                    // The position carries the type index ii and the namespace
                                    // name as its file. This gives generated namespaces a position
                                    // that differs from any source position.
                                    oNS.Pos = new CASTPosition(0, 0, ii, 1, strToResNSUp, CASTPragma.Default);
                                    oNS.OriginalName = arrNSs[iii];
                                    // The first segment's parent is the compile unit itself. Each
                                    // deeper segment hangs under the one before it.
                                    oNS.ResolvedParent = oCurrentNamespace != null ? oCurrentNamespace : this;

                                    htNamespaces.Add(oNS);
                                    // Registering the new level by full name lets later types of
                                    // the same namespace find it through the FullNameDecls
                                    // shortcut above.
                                    TryAddFullNameDecl(oNS);

                                    oCurrentNamespace = oNS;
                                    htNamespaces = oCurrentNamespace.InnerNamespaces;
                                }
                            }
                        }

                        // UsingsOpt is the union of every module's usings. It is checked first so
                        // the per-module loop runs only when some module imports this namespace.
                        if (UsingsOpt.ContainsKey(strToResNSUp))
                        {
                            foreach (CASTModule oModule in Modules)
                            {
                                if (oModule.UsingsExists)
                                {
                                    if (oModule.Usings.ContainsKey(strToResNSUp))
                                    {
                                        if (sPre != null)
                                        {
                                            // Only types with a PRE prefix are registered with the
                                            // importing module. A type without one adds nothing to
                                            // the module here.
                                            oModule.RegisterUsingDecl(sPre, oCurrentNamespace);
                                        }
                                    }
                                }
                            }
                        }

                        // Register the assembly for TYPE's current, in which type is situated
                        if (!oCurrentNamespace.AssemblyForClassExists)
                            oCurrentNamespace.AssemblyForClass = new Hashtable();
                        // Keyed by the class's own name, so each namespace records which Assembly
                        // defines each of its imported classes.
                        oCurrentNamespace.AssemblyForClass[CLexAnalyzer.GetID(sClassName).NameUp] = oAssembly;

                        // и заводим мапинг имен FullName>CachedInfo, чтоб потом через GetFromFullName доставать
                        if (m_htFullNameDecls.Contains(strClassToResPre))
                        {
                            // On a clash only a public type changes the entry. If it is the type
                            // Name2Type kept, it gets a fresh placeholder. Otherwise the stored
                            // placeholder records this assembly as the duplicate that
                            // GetDeclFromFullName reports. A non-public duplicate is ignored.
                            if ((oRefType.Attributes & System.Reflection.TypeAttributes.Public) == System.Reflection.TypeAttributes.Public)
                            {
                                if (((Type)m_htName2Type[strClassToResPre]) == oRefType)
                                    m_htFullNameDecls[strClassToResPre] = new CNamespaceInfo(oCurrentNamespace, oAssembly);
                                else
                                {
                                    CNamespaceInfo oNInfo = m_htFullNameDecls[strClassToResPre] as CNamespaceInfo;
                                    if (oNInfo != null)
                                        oNInfo.m_oDblAssembly = oAssembly;
                                }
                            }
                        }
                        else
                            m_htFullNameDecls[strClassToResPre] = new CNamespaceInfo(oCurrentNamespace, oAssembly);

                        if (strPre != null)
                        {
                            oCurrentNamespace.AssemblyForClass[CLexAnalyzer.GetID(strPre).NameUp] = oAssembly;
                            // The prefix key shares the same CNamespaceInfo object as the class
                            // key, so changes made through one key are seen through the other.
                            m_htFullNameDecls[strPreNSUp] = m_htFullNameDecls[strClassToResPre];
                        }

                        bool bGlobalClass = false;
                        // Global classes are recognised only as top-level classes in assemblies
                        // that carry ClaAssemblyAttribute. The attribute on a type in any other
                        // assembly is ignored.
                        if (oRefType.IsClass && !oRefType.IsNested)
                        {
                            if (bCLAss)
                                bGlobalClass = GetCustomAttribute(typeof(GlobalClassAttribute), oRefType) != null;
                        }
                        bool bExtensionProcessing = false;
                        // IsExtension tests for ExtensionAttribute by name, which the C# compiler
                        // puts on classes that declare extension methods.
                        if (oRefType.IsClass)
                            bExtensionProcessing = IsExtension(oRefType);

                        if (bGlobalClass)
                        {
                            // загрузим его сразу в дерево и пометим, что его еще полностью нужно догрузить
                            // делаем это потомучто бывают цепочки ссылок из этого GlobalClass, который
                            // находиться в другой сборке, или проиницированный в другом файле

                            // дозагружаем типы, которые могут быть непубличными, но нам все равно нужно их догрузить:
                            // 1) Глобальные классы
                            CASTClassDecl oGClass = (CASTClassDecl)CASTDeclaration.Preload(oRefType, this);

                            if (!m_htAsm2GlobalClasses.Contains(strNameUp))
                                m_htAsm2GlobalClasses[strNameUp] = new ArrayList();
                            ((ArrayList)m_htAsm2GlobalClasses[strNameUp]).Add(oGClass);

                            // The class hangs under the innermost namespace. ImportType keeps the
                            // Type that LoadGlobal later loads from and clears.
                            oGClass.ResolvedParent = oCurrentNamespace;
                            oGClass.OriginalName = oRefType.Name;
                            oGClass.ImportType = oRefType;
                        }
                        else if (bExtensionProcessing)
                        {
                            // Extension classes are only recorded here by full name. They are
                            // fully loaded after all assemblies are linked, so their member types
                            // can resolve.
                            arrExtensions.Add(oRefType.FullName);
                        }
                    }
                } // oRefType != null
            } // for each type
        }

        /// <summary>
        /// Links referenced assemblies through reflection. Module usings and aliases are rebuilt
        /// first, because LinkAssembly consults UsingsOpt and each module's Usings while it
        /// registers types.
        /// </summary>
        public void LinkChildsRef()
        {
            CASTType.Initialize();
            // The static global-class list is cleared each pass, so LoadGlobals loads only the
            // classes found in this pass.
            m_htAsm2GlobalClasses.Clear();

            ArrayList arrExtensions = new ArrayList();

            // Register mapping "filename <-> CAST.Namespace" before any cross-link
            foreach (CASTModule oModule in Modules)
            {
                // Per-module tables from an earlier link are emptied so they are rebuilt from the
                // current sources below.
                if (oModule.DeclsExists)
                    oModule.Decls.Clear();
                oModule.ResolvedParent = this;

                if (oModule.UsingDeclsExists)
                    oModule.UsingDecls.Clear();
                if (oModule.UsingsExists)
                    oModule.Usings.Clear();
                if (oModule.AliasesExists)
                    oModule.Aliases.Clear();
                if (oModule.NamespacesExists)
                {
                    // Each source namespace gets a global class name from its file name. A
                    // namespace from "Main.clw", for example, gets "Global" followed by the
                    // GetEscAsmName form of "Main".
                    foreach (CASTNamespace oNamespace in oModule.Namespaces.Values)
                        oNamespace.GlobalClassName = "Global" + CThreadSupport.GetEscAsmName(System.IO.Path.GetFileNameWithoutExtension(oNamespace.Pos.File));
                }
            }

            // Collect mapping from every module
            foreach (CASTModule oModule in Modules)
            {
                if (oModule.NamespacesExists)
                {
                    foreach (CASTNamespace oNamespace in oModule.Namespaces.Values)
                    {
                        if (oNamespace.UsingsExists)
                        {
                            // A using with no alias adds its namespace to the module's Usings. A
                            // using with an alias goes to Aliases, and a second alias with the
                            // same name in a module is reported as DUPLICATE_ALIAS.
                            foreach (CASTUsingDecl oUsing in oNamespace.Usings)
                            {
                                if (oUsing.Alias == null)
                                {
                                    if (!oModule.UsingsExists)
                                        oModule.Usings = new Hashtable();

                                    // Keys are NameUp namespace names, the same form LinkAssembly
                                    // compares with its strToResNSUp.
                                    oModule.Usings[CLexAnalyzer.GetID(oUsing.Namespace).NameUp] = string.Empty;
                                }
                                else
                                {
                                    if (!oModule.AliasesExists)
                                        oModule.Aliases = new Hashtable();

                                    string strAliasUp = CLexAnalyzer.GetID(oUsing.Alias).NameUp;
                                    if (!oModule.Aliases.Contains(strAliasUp))
                                        oModule.Aliases[strAliasUp] = oUsing;
                                    else
                                        CError.Report(ErrorCode.DUPLICATE_ALIAS, oUsing.Pos,
                                            oUsing.Alias);
                                }
                            }
                        }

                        if (!oModule.UsingsExists)
                            oModule.Usings = new Hashtable();

                        // Every namespace a module declares counts as imported by that module.
                        oModule.Usings[oNamespace.FullNameUp] = string.Empty;
                    }
                }
            }

            // Pre-fills AttributeName2Type with every type whose name ends in "Attribute" from the
            // assemblies the runtime library references. GetCustomAttributeRef needs these live
            // types to build attribute instances. Any load failure is swallowed.
            Type oAnyOne = typeof(ClaAny);
            // The runtime library's references are loaded for execution here, unlike the linked
            // assemblies, which stay reflection-only.
            AssemblyName[] oReferencedAssm = oAnyOne.Assembly.GetReferencedAssemblies();
            try
            {
                foreach (AssemblyName oAN in oReferencedAssm)
                {
                    Assembly oAssm1 = AppDomain.CurrentDomain.Load(oAN);
                    Type[] arrTypes = oAssm1.GetTypes();
                    foreach (Type oType in arrTypes)
                    {
                        // Full names are upper-cased with ToUpper. "System.ObsoleteAttribute", for
                        // example, is stored as "SYSTEM.OBSOLETEATTRIBUTE". The try encloses the
                        // whole loop, so one failing assembly stops filling for the rest.
                        if (oType != null && oType.FullName.EndsWith("Attribute", StringComparison.CurrentCultureIgnoreCase))
                        {
                            m_htAttributeName2Type[oType.FullName.ToUpper()] = oType;
                        }
                    }
                }
            }
            catch
            { }

            ICollection oNames = m_htReflectedAssms.Values;

            // The resolve handlers stay hooked during linking so dependent assemblies can be
            // found. Only AssemblyResolve is unhooked at the end; the reflection-only handler
            // stays attached until the next link replaces it.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(ResolveHandler);
            // Detaching the stored handler before attaching a new one keeps one reflection-only
            // handler on the domain across links and compile units.
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -= m_oROResolveHandler;
            m_oROResolveHandler = new ResolveEventHandler(ROResolveHandler);
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += m_oROResolveHandler;

            // Собираем маппинг для Object, чтоб CLEANUP работал...
            LinkAssembly(typeof(System.ValueType).Assembly, arrExtensions);

            // Assemblies are linked in the Hashtable's enumeration order, which decides which of
            // two public types with one full name wins Name2Type.
            foreach (Assembly oAssembly in oNames)
            {
                LinkAssembly(oAssembly, arrExtensions);
            }

            // Загружаем все нужные Extensions.
            foreach (string str in arrExtensions)
            {
                // GetDeclFromFullName turns each recorded placeholder into a declaration and
                // FullLoad loads its members. Names that do not resolve to a class are skipped.
                CASTClassDecl oClassDecl = GetDeclFromFullName(str) as CASTClassDecl;
                if (oClassDecl != null)
                    oClassDecl.FullLoad();
            }

            LoadGlobals();

            // Delegates over the same method and target compare equal, so this new instance
            // detaches the handler attached above.
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(ResolveHandler);
        }

        /// <summary>
        /// The Cecil counterpart of LinkChildsRef for compact-framework targets. The steps match,
        /// but types come from AssemblyDefinition modules and results are not cached.
        /// </summary>
        public void LinkChildsCecil()
        {
            CASTType.Initialize();
            m_htAsm2GlobalClasses.Clear();

            ArrayList arrExtensions = new ArrayList();

            // Register mapping "filename <-> CAST.Namespace" before any cross-link
            foreach (CASTModule oModule in Modules)
            {
                if (oModule.DeclsExists)
                    oModule.Decls.Clear();
                oModule.ResolvedParent = this;

                if (oModule.UsingDeclsExists)
                    oModule.UsingDecls.Clear();
                if (oModule.UsingsExists)
                    oModule.Usings.Clear();
                if (oModule.AliasesExists)
                    oModule.Aliases.Clear();
                if (oModule.NamespacesExists)
                {
                    foreach (CASTNamespace oNamespace in oModule.Namespaces.Values)
                        oNamespace.GlobalClassName = "Global" + CThreadSupport.GetEscAsmName(System.IO.Path.GetFileNameWithoutExtension(oNamespace.Pos.File));
                }
            }

            // Collect mapping from every module
            foreach (CASTModule oModule in Modules)
            {
                if (oModule.NamespacesExists)
                {
                    foreach (CASTNamespace oNamespace in oModule.Namespaces.Values)
                    {
                        if (oNamespace.UsingsExists)
                        {
                            foreach (CASTUsingDecl oUsing in oNamespace.Usings)
                            {
                                if (oUsing.Alias == null)
                                {
                                    if (!oModule.UsingsExists)
                                        oModule.Usings = new Hashtable();

                                    oModule.Usings[CLexAnalyzer.GetID(oUsing.Namespace).NameUp] = string.Empty;
                                }
                                else
                                {
                                    if (!oModule.AliasesExists)
                                        oModule.Aliases = new Hashtable();
                                    string strAliasUp = CLexAnalyzer.GetID(oUsing.Alias).NameUp;
                                    if (!oModule.Aliases.Contains(strAliasUp))
                                        oModule.Aliases[strAliasUp] = oUsing;
                                    else
                                        CError.Report(ErrorCode.DUPLICATE_ALIAS, oUsing.Pos,
                                            oUsing.Alias);
                                }
                            }
                        }

                        if (!oModule.UsingsExists)
                            oModule.Usings = new Hashtable();

                        oModule.Usings[oNamespace.FullNameUp] = string.Empty;
                    }
                }
            }

            ICollection oNames = m_htReflectedAssms.Values;

            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(ResolveHandler);
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve -= m_oROResolveHandler;
            m_oROResolveHandler = new ResolveEventHandler(ROResolveHandler);
            AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += m_oROResolveHandler;

            List<AssemblyDefinition> asslist = new List<AssemblyDefinition>();

            MyResolver resolver = new MyResolver();

            // Every reflected assembly is read again with Cecil from its file location and
            // registered with one shared resolver, so cross-assembly references resolve among the
            // loaded set.
            foreach (Assembly oAssm in oNames)
            {
                // Every reflected assembly is read again from its file, so linking on CF depends
                // on each cached Assembly having a Location.
                AssemblyDefinition ad = AssemblyDefinition.ReadAssembly(oAssm.Location, new ReaderParameters { AssemblyResolver = resolver });
                resolver.RegAsm(ad);
                asslist.Add(ad);
            }

            // ms_inx counts modules across all assemblies and serves as the position index of
            // generated namespaces. In the reflection path the type index plays this role.
            int ms_inx = -1;
            foreach (AssemblyDefinition oAssembly in asslist)
            {
                // The attribute reader takes the Cecil branch here because LinkChilds calls this
                // method only when CF is set.
                bool bCLAss = GetCustomAttribute(typeof(ClaAssemblyAttribute), oAssembly) != null;
                string strNameUp = CLexAnalyzer.GetID(oAssembly.Name.FullName).NameUp;

                foreach (ModuleDefinition oMD in oAssembly.Modules)
                {
                    ms_inx++;

                    // Module.Types lists only top-level types. The '/' check below also screens
                    // out nested names.
                    Mono.Collections.Generic.Collection<Mono.Cecil.TypeDefinition> arrTypes = oMD.Types;

                    foreach (TypeDefinition oRefType in arrTypes)
                    {
                        // Names containing '<' are skipped. Besides compiler-generated types, this
                        // also drops any other type whose name holds '<'.
                        if (oRefType.Name.IndexOf('<') >= 0) continue;

                        if (oRefType != null)
                        {
                            bool bProcess = true;
                            string sNS = null;
                            string sClassName = null;
                            string sPre = null;
                            string[] arrNSs = null;

                            bProcess = true;

                            string oName = null;
                            try
                            {
                                oName = oRefType.Namespace;
                            }
                            catch (System.Exception)
                            {
                                // для плюсовых классов типа win32namespace
                                // но их мы пропукаем вниз, потому как для них Namespace = null
                            }
                            // Cecil writes nested types with '/' in the full name, the equivalent
                            // of reflection's '+'.
                            bProcess = oName != null && oRefType.FullName.IndexOf('/') < 0;
                            if (bProcess)
                            {
                                object oAttr = GetCustomAttribute(typeof(PreAttribute), oRefType);
                                if (oAttr != null)
                                {
                                    sPre = ((PreAttribute)oAttr).PRE;
                                }
                                sClassName = oRefType.Name;
                                sNS = oName;

                                arrNSs = sNS.Split('.');
                            }

                            if (bProcess)
                            {
                                CASTNamespace oCurrentNamespace = null;
                                CASTNamespaceCollection htNamespaces = Namespaces;

                                string strPre = null;
                                string strPreNSUp = null;
                                string strClassNSUp = sNS + "." + sClassName;
                                strClassNSUp = strClassNSUp.Replace("__CLN__", ":");
                                string strClassToResPre = CLexAnalyzer.GetID(strClassNSUp).NameUp;
                                string strToResNSUp = CLexAnalyzer.GetID(sNS).NameUp;

                                // The same public-wins rule as in the reflection path, using
                                // Cecil's attribute flags.
                                if (m_htName2Type.Contains(strClassToResPre))
                                {
                                    if ((oRefType.Attributes & Mono.Cecil.TypeAttributes.Public) == Mono.Cecil.TypeAttributes.Public)
                                    {
                                        TypeDefinition oType1 = (TypeDefinition)m_htName2Type[strClassToResPre];
                                        if ((oType1.Attributes & Mono.Cecil.TypeAttributes.Public) != Mono.Cecil.TypeAttributes.Public)
                                            m_htName2Type[strClassToResPre] = oRefType;
                                    }
                                }
                                else
                                    m_htName2Type[strClassToResPre] = oRefType;

                                if (sPre != null)
                                {
                                    strPre = sNS + "." + sPre;
                                    strPreNSUp = CLexAnalyzer.GetID(strPre).NameUp;
                                    m_htName2Type[strPreNSUp] = oRefType;
                                }

                                if (FullNameDecls.Contains(strToResNSUp))
                                {
                                    object oCachedInfo = FullNameDecls[strToResNSUp];
                                    if (oCachedInfo is CASTNamespace)
                                        oCurrentNamespace = (CASTNamespace)oCachedInfo;
                                    else
                                        oCurrentNamespace = ((CNamespaceInfo)oCachedInfo).m_oNamespace;
                                }
                                else
                                {
                                    // Register top level Namespaces, if they don't exist
                                    for (int iii = 0; iii < arrNSs.Length; iii++)
                                    {
                                        string strN = CLexAnalyzer.GetID(arrNSs[iii]).NameUp;
                                        if (htNamespaces.Contains(strN))
                                        {
                                            oCurrentNamespace = (CASTNamespace)htNamespaces[strN];
                                            htNamespaces = oCurrentNamespace.InnerNamespaces;
                                        }
                                        else
                                        {
                                            CASTNamespace oNS = new CASTNamespace(true);
                                            oNS.Pos = new CASTPosition(0, 0, ms_inx, 1, strToResNSUp, CASTPragma.Default);
                                            oNS.OriginalName = arrNSs[iii];
                                            oNS.ResolvedParent = oCurrentNamespace != null ? oCurrentNamespace : this;

                                            htNamespaces.Add(oNS);
                                            TryAddFullNameDecl(oNS);

                                            oCurrentNamespace = oNS;
                                            htNamespaces = oCurrentNamespace.InnerNamespaces;
                                        }
                                    }
                                }

                                if (UsingsOpt.ContainsKey(strToResNSUp))
                                {
                                    foreach (CASTModule oModule in Modules)
                                    {
                                        if (oModule.UsingsExists)
                                        {
                                            if (oModule.Usings.ContainsKey(strToResNSUp))
                                            {
                                                if (sPre != null)
                                                {
                                                    oModule.RegisterUsingDecl(sPre, oCurrentNamespace);
                                                }
                                            }
                                        }
                                    }
                                }

                                // Register the assembly for TYPE's current, in which type is situated
                                if (!oCurrentNamespace.AssemblyForClassExists)
                                    oCurrentNamespace.AssemblyForClass = new Hashtable();
                                // In this path the namespace maps classes to AssemblyDefinition
                                // objects rather than Assembly objects.
                                oCurrentNamespace.AssemblyForClass[CLexAnalyzer.GetID(sClassName).NameUp] = oAssembly;

                                // и заводим мапинг имен FullName>CachedInfo, чтоб потом через GetFromFullName доставать
                                if (m_htFullNameDecls.Contains(strClassToResPre))
                                {
                                    if ((oRefType.Attributes & Mono.Cecil.TypeAttributes.Public) == Mono.Cecil.TypeAttributes.Public)
                                    {
                                        // Cecil TypeDefinition objects are compared by reference,
                                        // so only the exact definition stored in Name2Type counts
                                        // as the kept type.
                                        if (((TypeDefinition)m_htName2Type[strClassToResPre]) == oRefType)
                                            m_htFullNameDecls[strClassToResPre] = new CNamespaceInfo(oCurrentNamespace, oAssembly);
                                        else
                                        {
                                            CNamespaceInfo oNInfo = m_htFullNameDecls[strClassToResPre] as CNamespaceInfo;
                                            if (oNInfo != null)
                                                oNInfo.m_oDblAssembly = oAssembly;
                                        }
                                    }
                                }
                                else
                                    m_htFullNameDecls[strClassToResPre] = new CNamespaceInfo(oCurrentNamespace, oAssembly);

                                if (strPre != null)
                                {
                                    oCurrentNamespace.AssemblyForClass[CLexAnalyzer.GetID(strPre).NameUp] = oAssembly;
                                    m_htFullNameDecls[strPreNSUp] = m_htFullNameDecls[strClassToResPre];
                                }

                                bool bGlobalClass = false;
                                // A null DeclaringType is Cecil's test for a top-level type,
                                // matching !IsNested in the reflection path.
                                if (oRefType.IsClass && oRefType.DeclaringType == null)
                                {
                                    if (bCLAss)
                                        bGlobalClass = GetCustomAttribute(typeof(GlobalClassAttribute), oRefType) != null;
                                }
                                bool bExtensionProcessing = false;
                                if (oRefType.IsClass)
                                    bExtensionProcessing = IsExtension(oRefType);

                                if (bGlobalClass)
                                {
                                    // загрузим его сразу в дерево и пометим, что его еще полностью нужно догрузить
                                    // делаем это потомучто бывают цепочки ссылок из этого GlobalClass, который
                                    // находиться в другой сборке, или проиницированный в другом файле

                                    // дозагружаем типы, которые могут быть непубличными, но нам все равно нужно их догрузить:
                                    // 1) Глобальные классы
                                    CASTClassDecl oGClass = (CASTClassDecl)CASTDeclaration.Preload(oRefType, this);

                                    if (!m_htAsm2GlobalClasses.Contains(strNameUp))
                                        m_htAsm2GlobalClasses[strNameUp] = new ArrayList();
                                    ((ArrayList)m_htAsm2GlobalClasses[strNameUp]).Add(oGClass);

                                    oGClass.ResolvedParent = oCurrentNamespace;
                                    oGClass.OriginalName = oRefType.Name;
                                    oGClass.ImportType = oRefType;
                                }
                                else if (bExtensionProcessing)
                                {
                                    arrExtensions.Add(oRefType.FullName);
                                }
                            }
                        } // oRefType != null
                    } // for each type
                }
            }

            // Загружаем все нужные Extensions.
            foreach (string str in arrExtensions)
            {
                CASTClassDecl oClassDecl = GetDeclFromFullName(str) as CASTClassDecl;
                if (oClassDecl != null)
                    oClassDecl.FullLoad();
            }

            LoadGlobals();

            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(ResolveHandler);
        }

        /// <summary>
        /// Runs after every assembly is linked. Each global class is attached to the namespace it
        /// was preloaded under.
        /// </summary>
        private void LoadGlobals()
        {
            // Global classes load in the enumeration order of the static table. Within one
            // assembly they load in the order they were linked.
            foreach (ArrayList arrGC in m_htAsm2GlobalClasses.Values)
            {
                foreach (CASTClassDecl oGClass in arrGC)
                {
                    CASTNamespace oNSLast = (CASTNamespace)oGClass.ParentObject;
                    LoadGlobal(oGClass, oNSLast);
                }
            }
        }

        /// <summary>
        /// Finishes a global class preloaded during linking. It loads the class from the stored
        /// Type, or TypeDefinition on CF, into the given namespace, fully loads it, and then lifts
        /// each member into that namespace tagged with the type's simple name.
        /// </summary>
        private void LoadGlobal(CASTClassDecl oClass, CASTNamespace oNamespaceLast)
        {
            string sName;
            if (!CF)
            {
                Type oRefType = (Type)oClass.ImportType;
                // ImportType is cleared before loading so the class is not imported twice if
                // LoadGlobal runs for it again.
                oClass.ImportType = null; // очистим, чтоб не считал несколько раз
                oClass.LoadFrom(oRefType, oNamespaceLast);
                sName = oRefType.Name;
            }
            else
            {
                TypeDefinition oRefTypeDef = (TypeDefinition)oClass.ImportType;
                oClass.ImportType = null; // очистим, чтоб не считал несколько раз
                oClass.LoadFrom(oRefTypeDef, oNamespaceLast);
                sName = oRefTypeDef.Name;
            }

            // FullLoad runs after LoadFrom has set up the class, so the member list below is
            // complete.
            oClass.FullLoad();

            if (oClass.DeclarationsExists)
            {
                foreach (CASTDeclaration oDecl in oClass.Declarations.Items)
                {
                    oDecl.GlobalClassName = sName;
                    // A procedure member is cloned into a new MAP module entry of the namespace,
                    // so it resolves like a prototype written in source. Any other member is added
                    // to the namespace data directly. Both are then registered by full name.
                    if (oDecl is CASTProcedureDecl)
                    {
                        CASTModuleDecl oModDecl = new CASTModuleDecl(null);
                        // The clone goes into the MAP entry, so the member keeps its place in the
                        // class while the copy's parent is the new module declaration.
                        CASTProcedureDecl oProcProto = (CASTProcedureDecl)((CASTProcedureDecl)oDecl).Clone();
                        oProcProto.GlobalClassName = sName;
                        oProcProto.ResolvedParent = oModDecl;
                        if (!oModDecl.ProcPrototypesExists)
                            oModDecl.ProcPrototypes = new CASTDeclarationCollection();
                        oModDecl.ProcPrototypes.Add(oProcProto);
                        oModDecl.ResolvedParent = oNamespaceLast;
                        if (!oNamespaceLast.MapExists)
                            oNamespaceLast.Map = new CASTMapDecl();
                        oNamespaceLast.Map.Add(oModDecl);
                    }
                    else
                    {
                        oDecl.ResolvedParent = oNamespaceLast;
                        if (!oNamespaceLast.DataExists)
                            oNamespaceLast.Data = new CASTDeclarationCollection();
                        oNamespaceLast.Data.Add(oDecl);
                    }
                    TryAddFullNameDecl(oDecl);
                }
            }
        }

        /// <summary>
        /// Resolves a declaration that points to an external module, first in the project file it
        /// names (LookupDown) and then among global classes of linked assemblies (LookupExternal).
        /// It returns the match, the input itself when skipped or inside a program module, or null
        /// after reporting an open failure.
        /// </summary>
        public CASTElement ResolveExternal(CASTElement oToResolve, EASTElementKind eKind, CASTModule oModuleToSkip, object oParams)
        {
            CASTElement oResult = oToResolve;
            // The guard stops re-entry while an external is being resolved. A nested call returns
            // its input unchanged and does not set ResolvedExternal.
            if (!m_bResolvingExternal)
            {
                m_bResolvingExternal = true;

                string sModule = oToResolve.GetDeclModule();
                // Declarations whose module is a binary (.DLL, .EXE, .OBJ, .LIB) are not searched
                // in sources. An extension of just "." is treated as a source module only for
                // procedures.
                string sExt = sModule == null ? null : CLexAnalyzer.GetID(System.IO.Path.GetExtension(sModule)).NameUp;
                // For example, module "LIB.DLL" gives ".DLL" and is not searched, while "UTIL.CLW"
                // is searched. A null module gives a null extension and is searched as well.
                bool bProcess = (sExt != ".DLL") && (sExt != ".EXE") && (sExt != ".OBJ") && (sExt != ".LIB");
                if (sExt == ".")
                    bProcess = oToResolve is CASTProcedureDecl;

                if (bProcess)
                {
                    // Procedures flagged DllImportDotNet are not looked up and come back
                    // unchanged.
                    if (oToResolve is CASTProcedureDecl && ((CASTProcedureDecl)oToResolve).DllImportDotNet)
                        bProcess = false;
                    if (bProcess)
                    {
                        // LookupDown needs a module name. A declaration without one goes straight
                        // to the global classes of the linked assemblies.
                        if (sModule != null)
                            oResult = LookupDown(((CASTDeclaration)oToResolve).Name, ((CASTDeclaration)oToResolve).NameUp, oToResolve, sModule, eKind, oModuleToSkip, oParams);
                        if (oResult == null)
                            oResult = LookupExternal(((CASTDeclaration)oToResolve).Name, ((CASTDeclaration)oToResolve).NameUp, oToResolve);
                        // In a program module an unresolved external resolves to itself instead of
                        // raising an error.
                        if (oResult == null && oToResolve.CurrentModule.IsProgram)
                            oResult = oToResolve;

                        if (oResult == null)
                        {
                            // sModule is dereferenced here. This point is reached with a null
                            // module only when both lookups failed and the module is not a
                            // program.
                            if (sModule.Length == 0)
                                CError.Report(ErrorCode.EXTERNAL_DECLARATION_OPEN_FAILURE0, oToResolve.Pos, ((CASTDeclaration)oToResolve).Name);
                            else
                                CError.Report(ErrorCode.EXTERNAL_DECLARATION_OPEN_FAILURE, oToResolve.Pos, ((CASTDeclaration)oToResolve).Name, sModule);
                        }
                    }
                }
                // ResolvedExternal is set whether or not a match was found.
                oToResolve.ResolvedExternal = true;
                m_bResolvingExternal = false;
            }
            return oResult;
        }

        /// <summary>
        /// Runs the name-resolution phase. MAP prototypes naming an external file are copied into
        /// the namespace that implements them, source namespaces and their data are registered by
        /// full name, and the built-in class is found and marked. PRE attributes and extension
        /// procedures are processed, then the modules resolve declarations and implementations. It
        /// always returns the compile unit.
        /// </summary>
        public CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            // Register ->Compile Unit<- as a parent for all modules
            foreach (CASTModule oModuleX in Modules)
            {
                oModuleX.ResolvedParent = this;
            }

            foreach (CASTModule oModuleX in Modules)
            {
                if (oModuleX.NamespacesExists)
                {
                    foreach (CASTNamespace oNamespace in oModuleX.Namespaces.Values)
                    {
                        if (oNamespace.MapExists)
                        {
                            foreach (string strLabel in oNamespace.Map.Keys)
                            {
                                CASTModuleDecl oModule = (CASTModuleDecl)oNamespace.Map[strLabel];

                                string sExt = oModule.ExternalSourceFile;
                                // prrx holds when the MAP entry names no external file, or names
                                // the current module either exactly or as a path suffix, compared
                                // without case.
                                bool prrx = sExt == null || (sExt.Equals(oModuleX.Name, StringComparison.CurrentCultureIgnoreCase) || oModuleX.Name.EndsWith("\\" + sExt, StringComparison.CurrentCultureIgnoreCase) || oModuleX.Name.EndsWith("/" + sExt, StringComparison.CurrentCultureIgnoreCase));

                                if (oModule.ProcPrototypesExists)
                                {
                                    foreach (CASTProcedureDecl oPrototype in oModule.ProcPrototypes.Items)
                                    {
                                        // A delegate prototype whose MAP entry names no file, or
                                        // this module, is only registered by full name. Any other
                                        // prototype with a named file is searched for in that
                                        // file.
                                        if (prrx && oPrototype.Delegate)
                                        {
                                            CompileUnit.TryAddFullNameDecl(oPrototype);
                                        }
                                        else
                                        {
                                            if (sExt != null)
                                            {
                                                bool bProcessed = false;
                                                // The file is looked up by the MAP label, not by
                                                // sExt, and must be a different module from the one
                                                // holding the MAP.
                                                CASTModule oExtFile = Modules.GetFile(strLabel);
                                                if (oExtFile != null && oExtFile != oModuleX)
                                                {
                                                    // Доверяем только внешниим объектам файлы содержащим это определение врайтим в мап
                                                    if (sExt.Length == 0 || oExtFile.ModuleNames.ContainsKey(strLabel))
                                                    {
                                                        if (oExtFile.NamespacesExists)
                                                        {
                                                            foreach (CASTNamespace oNamespaceExt in oExtFile.Namespaces.Values)
                                                            {
                                                                CASTProcedureDefinition oDefExt = null;
                                                                // Implementations with the prototype's name are
                                                                // matched against its parameters. Only a namespace
                                                                // that has a matching implementation is considered
                                                                // further.
                                                                CASTProcedureList oArrDefectsExt = oNamespaceExt.GetOverloadedDefs(oPrototype.Name, oPrototype.NameUp);
                                                                if (oArrDefectsExt != null && oArrDefectsExt.Count > 0)
                                                                {
                                                                    oDefExt = (CASTProcedureDefinition)oArrDefectsExt.ResolveOverloaded(oPrototype.Parameters, oPrototype, null);
                                                                }

                                                                if (oDefExt != null)
                                                                {
                                                                    // в объекте нашлась подходящая реализация, однако декларация у нас может и неподходить по
                                                                    // параметрам; проверяем, есть ли в объекте подходящая декларация
                                                                    bool bDeclaredInApp = false;
                                                                    CASTProcedureList oArrPD = oNamespaceExt.GetOverloadedDecls(oPrototype.Name, oPrototype.NameUp);
                                                                    if (oArrPD != null && oArrPD.ResolveOverloaded(oPrototype.Parameters, oPrototype, null) != null)
                                                                    {
                                                                        // If the external file already has a matching
                                                                        // declaration, that one is used and no copy is
                                                                        // added.
                                                                        bDeclaredInApp = true; //  настоящую декларацию - будем юзать
                                                                    }

                                                                    if (!bDeclaredInApp)
                                                                    {
                                                                        // When a second namespace also implements the
                                                                        // prototype without declaring it, the procedure is
                                                                        // reported as declared in several externals.
                                                                        if (bProcessed)
                                                                            CError.Report(ErrorCode.PROCEDURE_DECLARED_IN_MULTIPLE_EXTERNALS, oPrototype.Pos, oPrototype.FullName);
                                                                        else
                                                                        {
                                                                            // The copy goes into a new MAP record under the
                                                                            // implementing namespace, so that namespace gets a
                                                                            // declaration for its own implementation. The record
                                                                            // keeps the original external file name.
                                                                            CASTModuleDecl oMapRecord = new CASTModuleDecl(null);

                                                                            // заводим декл-копию для проименования
                                                                            CASTProcedureDecl oPrototypeCopy = (CASTProcedureDecl)oPrototype.Clone();
                                                                            oPrototypeCopy.InitParent = oMapRecord;

                                                                            oMapRecord.ExternalSourceFile = oModule.ExternalSourceFile;
                                                                            oMapRecord.ResolvedParent = oNamespaceExt;
                                                                            if (!oMapRecord.ProcPrototypesExists)
                                                                                oMapRecord.ProcPrototypes = new CASTDeclarationCollection();
                                                                            oMapRecord.ProcPrototypes.Add(oPrototypeCopy);

                                                                            if (!oNamespaceExt.MapExists)
                                                                                oNamespaceExt.Map = new CASTMapDecl();
                                                                            oNamespaceExt.Map.Add(oMapRecord);
                                                                            bProcessed = true;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }


            foreach (CASTModule oModuleX in Modules)
            {
                if (oModuleX.NamespacesExists)
                {
                    foreach (CASTNamespace oNamespace in oModuleX.Namespaces.Values)
                    {
                        {
                            // Source namespaces are merged into the tree built by linking.
                            // TryAddFullNameDecl combines a namespace whose full name an imported
                            // namespace already holds.
                            TryAddFullNameDecl(oNamespace);
                            if (oNamespace.DataExists)
                            {
                                foreach (CASTDeclaration oDeclaration in oNamespace.Data.Items)
                                {
                                    if (oDeclaration.IsClassDecl)
                                    {
                                        if (oDeclaration.AttributesExists)
                                        {
                                            foreach (CASTAttribute attr in oDeclaration.Attributes)
                                            {
                                                if (attr.AttrType == EASTAttributeType.MODULE || attr.AttrType == EASTAttributeType.EXTERNAL)
                                                {
                                                    if (attr.ArgumentsExists && attr.Arguments.Count > 0)
                                                    {
                                                        ((CASTClassDecl)oDeclaration).Module = attr.GetStringFromAttribute(false, 1, 1, 0);
                                                    }
                                                    else
                                                    {
                                                        ((CASTClassDecl)oDeclaration).Module = string.Empty;
                                                    }
                                                    // The MODULE or EXTERNAL argument is copied to the
                                                    // declaration. Processed is reset so the attribute
                                                    // is still handled by later passes.
                                                    attr.Processed = false;
                                                }
                                            }
                                        }
                                    }
                                    // Variables react only to EXTERNAL, not to MODULE.
                                    if (oDeclaration is CASTVariableDecl)
                                    {
                                        if (oDeclaration.AttributesExists)
                                        {
                                            foreach (CASTAttribute attr in oDeclaration.Attributes)
                                            {
                                                if (attr.AttrType == EASTAttributeType.EXTERNAL)
                                                {
                                                    if (attr.ArgumentsExists && attr.Arguments.Count > 0)
                                                    {
                                                        ((CASTVariableDecl)oDeclaration).Module = attr.GetStringFromAttribute(false, 1, 1, 0);
                                                    }
                                                    else
                                                    {
                                                        ((CASTVariableDecl)oDeclaration).Module = string.Empty;
                                                    }
                                                    attr.Processed = false;
                                                }
                                            }
                                        }
                                    }

                                    // Every data declaration is offered for registration, whether
                                    // or not it carried these attributes.
                                    TryAddFullNameDecl(oDeclaration);
                                }
                            }
                        }
                    }
                }
            }

            // Находим BuiltInClass у пространства имен CLARION.
            CASTNamespace oCLARIONNamespace = (CASTNamespace)Namespaces["CLARION"];
            // Assumes the CLARION namespace and its RTLProcs class were linked from the runtime
            // assemblies. If they were not, the cast or SetBuiltIn throws.
            string sRTLProcs = "Clarion.RTLProcs";
            // Searched as a TYPE in the namespace registered as CLARION, which linking creates
            // from the runtime library's types.
            m_BuiltIn = (CASTClassDecl)oCLARIONNamespace.Lookup(sRTLProcs, CLexAnalyzer.GetID(sRTLProcs).NameUp, null, EASTElementKind.TYPE, null, null, null);
            m_BuiltIn.SetBuiltIn();

            foreach (CASTModule oModuleX in Modules)
            {
                if (oModuleX.NamespacesExists)
                {
                    foreach (CASTNamespace oNamespace in oModuleX.Namespaces.Values)
                    {
                        // PRE attributes are processed at each data level: namespace data,
                        // procedure data, routine data inside procedures, and routines of the
                        // namespace itself.
                        if (oNamespace.DataExists)
                            oNamespace.Data.ProcessPREAttributes();
                        if (oNamespace.ProceduresExists)
                        {
                            foreach (CASTProcedureDefinition oSubProc in oNamespace.Procedures.Values)
                            {
                                if (oSubProc.DataExists)
                                    oSubProc.Data.ProcessPREAttributes();
                                if (oSubProc.RoutinesExists)
                                {
                                    foreach (CASTRoutineDefinition oSubRout in oSubProc.Routines.Values)
                                    {
                                        if (oSubRout.DataExists)
                                            oSubRout.Data.ProcessPREAttributes();
                                    }
                                }
                            }
                        }
                        if (oNamespace.RoutinesExists)
                        {
                            foreach (CASTRoutineDefinition oSubRout in oNamespace.Routines.Values)
                            {
                                if (oSubRout.DataExists)
                                    oSubRout.Data.ProcessPREAttributes();
                            }
                        }
                        // разбираем атрибуты 'extension' из C# Extensions
                        if (oNamespace.DataExists)
                        {
                            foreach (CASTDeclaration oDecl in oNamespace.Data.Items)
                            {
                                if (oDecl.IsClassDecl)
                                {
                                    if (oDecl.IsExtension)
                                    {
                                        CASTClassDecl oClass = (CASTClassDecl)oDecl;
                                        foreach (CASTDeclaration oDeclMember in oClass.Declarations.Items)
                                        {
                                            if (oDeclMember is CASTProcedureDecl)
                                            {
                                                if (oDeclMember.IsExtension)
                                                {
                                                    // For example, every extension procedure of every
                                                    // extension class in namespace "A.B" ends up in the
                                                    // one collection stored under A.B's FullNameUp.
                                                    Hashtable hHTEX = CompileUnit.Extensions;
                                                    string key = oNamespace.FullNameUp;
                                                    CASTExtensionCollection hTable;
                                                    if (hHTEX.Contains(key))
                                                    {
                                                        hTable = (CASTExtensionCollection)hHTEX[key];
                                                    }
                                                    else
                                                    {
                                                        hTable = new CASTExtensionCollection();
                                                        // Extension procedures are grouped by the full name
                                                        // of the namespace that holds their class.
                                                        hHTEX[key] = hTable;
                                                    }
                                                    hTable.Add((CASTProcedureDecl)oDeclMember);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // oParams set to false means module or library: only the first module is resolved,
            // with declarations only. True means an object module: the first module is resolved in
            // both passes. Any other value resolves all modules in both passes.
            bool bModLib = oParams is bool && !(bool)oParams;
            bool bObjMod = oParams is bool && (bool)oParams;

            // Resolve Decl-s and Implementations (for modules)
            if (bModLib)
                ((CASTModule)Modules[0]).ResolveNames(this, oOwnerClass, true);
            else
                Modules.ResolveNames(this, oOwnerClass, true);

            // Resolve Implementations only (for programs)
            // сначала разрезолвим дэклы, потом символы, за это отвечает второй параметр ResolveModule
            if (!bModLib)
            {
                if (bObjMod)
                    ((CASTModule)Modules[0]).ResolveNames(this, oOwnerClass, false);
                else
                    Modules.ResolveNames(this, oOwnerClass, false);
            }

            return this;
        }

        /// <summary>
        /// Searches the built-in class for a member. eKind is not used, because the search always
        /// asks for MEMBERREF.
        /// </summary>
        protected CASTElement LookupBuiltIn(string strName, string strNameUp, CASTElement oToResolve, EASTElementKind eKind, object oParams)
        {
            // The guard stops recursion. A match counts only when it is a direct member of the
            // built-in class, not one inherited or found further out.
            if (m_bLookingInBuiltIn)
                return null;
            m_bLookingInBuiltIn = true;
            CASTElement oResult = m_BuiltIn.Lookup(strName, strNameUp, oToResolve, EASTElementKind.MEMBERREF, oParams, null, null);
            if (oResult != null && oResult.ParentObject != m_BuiltIn)
                oResult = null;
            m_bLookingInBuiltIn = false;
            return oResult;
        }

        /// <summary>
        /// Searches linked assemblies for an external declaration: classes by name among the root
        /// namespaces' data, other names as members of global classes. It returns null when nothing
        /// matches or when called again during a search.
        /// </summary>
        protected CASTElement LookupExternal(string strName, string strNameUp, CASTElement oToResolve)
        {
            CASTElement oResult = null;
            // The parameters of a procedure are passed on, so an overloaded member of a global
            // class can be chosen.
            object oParams = oToResolve is CASTProcedureDecl ? ((CASTProcedureDecl)oToResolve).Parameters : null;

            if (m_bLookingInExternal)
                return null;
            m_bLookingInExternal = true;
            // The first external lookup loads, once, every class flagged NotTypeOnly or
            // GlobalClass from each root namespace's class map into that namespace's data. Only
            // root namespaces are scanned.
            if (!m_bGlobalLoaded)
            {
                m_bGlobalLoaded = true;
                foreach (string key in Namespaces.Keys)
                {
                    CASTNamespace oNS = (CASTNamespace)Namespaces[key];
                    lock (oNS.AssemblyForClass)
                    {
                        foreach (string sClassName in oNS.AssemblyForClass.Keys)
                        {
                            // Classes already in the namespace's data, such as one loaded earlier
                            // through GetDeclFromFullName, are skipped.
                            if (!oNS.DataExists || !oNS.Data.Contains(CLexAnalyzer.GetID(sClassName).NameUp))
                            {
                                // The root namespace key and the class name form the key of that
                                // class's Name2Type entry. Classes without such an entry are not
                                // candidates.
                                string sNSUp = CLexAnalyzer.GetID(key + "." + sClassName).NameUp;
                                if (!CF)
                                {
                                    Type oClass = null;
                                    if (Name2Type.ContainsKey(sNSUp))
                                    {
                                        oClass = (Type)Name2Type[sNSUp];
                                    }
                                    if (oClass != null)
                                    {
                                        bool bNotTypeOnly = GetCustomAttribute(typeof(NotTypeOnlyAttribute), oClass) != null;
                                        bool bGlobalClass = GetCustomAttribute(typeof(GlobalClassAttribute), oClass) != null;
                                        if (bNotTypeOnly || bGlobalClass)
                                        {
                                            CASTDeclaration oDecl = CASTDeclaration.Preload(oClass, this);
                                            oDecl.ResolvedParent = oNS;
                                            oDecl.OriginalName = oClass.Name;
                                            // The loaded declaration replaces any placeholder in
                                            // FullNameDecls, so GetDeclFromFullName does not load
                                            // the same class again.
                                            FullNameDecls[sNSUp] = oDecl;
                                            if (!oNS.DataExists)
                                                oNS.Data = new CASTDeclarationCollection();
                                            oNS.Data.Add(oDecl);
                                            oDecl.LoadFrom(oClass, oNS);
                                        }
                                    }
                                }
                                else
                                {
                                    TypeDefinition oClass = null;
                                    if (Name2Type.ContainsKey(sNSUp))
                                    {
                                        oClass = (TypeDefinition)Name2Type[sNSUp];
                                    }
                                    if (oClass != null)
                                    {
                                        bool bNotTypeOnly = GetCustomAttribute(typeof(NotTypeOnlyAttribute), oClass) != null;
                                        bool bGlobalClass = GetCustomAttribute(typeof(GlobalClassAttribute), oClass) != null;
                                        if (bNotTypeOnly || bGlobalClass)
                                        {
                                            CASTDeclaration oDecl = CASTDeclaration.Preload(oClass, this);
                                            oDecl.ResolvedParent = oNS;
                                            oDecl.OriginalName = oClass.Name;
                                            FullNameDecls[sNSUp] = oDecl;
                                            if (!oNS.DataExists)
                                                oNS.Data = new CASTDeclarationCollection();
                                            oNS.Data.Add(oDecl);
                                            oDecl.LoadFrom(oClass, oNS);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (oToResolve != null && oToResolve.IsClassDecl)
            {
                foreach (CASTNamespace oNS in Namespaces.Values)
                {
                    if (oNS.DataExists)
                    {
                        foreach (CASTDeclaration oDecl2 in oNS.Data.Items)
                        {
                            // For classes the comparison is by plain name, without case. Only
                            // classes with no module and no access modifier qualify, and a second
                            // distinct match is reported as MULTIPLY_DECLARED_EXTERNAL.
                            if (oDecl2.IsClassDecl && oDecl2.Name.Equals(strName, StringComparison.CurrentCultureIgnoreCase))
                            {
                                if (oDecl2 != null && oDecl2.GetDeclModule() == null && (oDecl2.AccessModifier == EAccessModifier.NONE))
                                {
                                    if (oResult == null || oResult == oDecl2)
                                        oResult = oDecl2;
                                    else
                                        CError.Report(ErrorCode.MULTIPLY_DECLARED_EXTERNAL, oToResolve.Pos, strName);
                                }
                            }
                        }
                    }
                }
            }
            if (oToResolve != null && !oToResolve.IsClassDecl)
            {
                foreach (CASTNamespace oNS in Namespaces.Values)
                {
                    if (oNS.DataExists)
                    {
                        foreach (CASTDeclaration oDecl in oNS.Data.Items)
                        {
                            if (!(oDecl is CASTModuleDecl))
                            {
                                if (oDecl.IsClassDecl && ((CASTClassDecl)oDecl).IsGlobalClass)
                                {
                                    CASTElement oElement = ((CASTClassDecl)oDecl).Lookup
								      (strName, strNameUp, oToResolve, EASTElementKind.MEMBERREF, oParams, null, null);
                                    // A member reference found in a global class is replaced by
                                    // the element it resolves to before the checks below.
                                    if (oElement is CASTMemberReferenceExpr)
                                        oElement = oElement.ResolvedElement;

                                    if (oElement != null && oElement.GetDeclModule() == null && oElement is CASTDeclaration && (((CASTDeclaration)oElement).AccessModifier == EAccessModifier.NONE))
                                    {
                                        // Non-class names are searched only in global classes. A
                                        // procedure qualifies only when it is marked GlobalProc.
                                        if (!(oElement is CASTProcedureDecl) || ((CASTProcedureDecl)oElement).GlobalProc)
                                        {
                                            if (oResult == null || oResult == oElement)
                                                oResult = oElement;
                                            else
                                                CError.Report(ErrorCode.MULTIPLY_DECLARED_EXTERNAL, oToResolve.Pos, strName);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            m_bLookingInExternal = false;
            return oResult;
        }

        /// <summary>
        /// Looks a name up in one project file: the file that Modules.GetFile returns for the
        /// NameUp module name. The file must list that module name, unless the name is empty, and
        /// must not be oModuleToSkip.
        /// </summary>
        public CASTElement LookupDown(string strName, string strNameUp, CASTElement oToResolve, string strModule, EASTElementKind eKind, CASTModule oModuleToSkip, object oParams)
        {
            // Lookup again in the project
            strModule = strModule == null ? string.Empty : strModule;
            string strModDownUp = CLexAnalyzer.GetID(strModule).NameUp;

            CASTElement oResult = null;
            bool bFileFound = false;
            // An empty module name matches any file that GetFile returns. Otherwise the file must
            // also list the module name.
            bool bUniversalLookUp = strModule.Length == 0;
            CASTModule oModule = null;
            // The same NameUp name serves both to find the file and to check its ModuleNames.
            oModule = Modules.GetFile(strModDownUp);
            if (oModule != null)
            {
                // Проверяем ModuleName
                if (bUniversalLookUp || oModule.ModuleNames.ContainsKey(strModDownUp))
                {
                    bFileFound = true;
                    if (oModuleToSkip != oModule)
                    {
                        CASTElement oElement = oModule.LookupDown(strName, strNameUp, oToResolve, strModule, eKind, oParams);

                        if (oElement != null)
                        {
                            if (oResult == null || oResult == oElement)
                                oResult = oElement;
                            else
                            {
                                CError.Report(ErrorCode.NAME_RESOLVENESS_FAILURE,
                                              oToResolve.Pos, oToResolve is CASTDeclaration ? ((CASTDeclaration)oToResolve).Name : strName);
                            }
                        }
                    }
                }
            }
            // When no matching file is found, further errors at this position are suppressed, so
            // one missing module does not bring a cascade of errors.
            if (!bFileFound)
                CError.SkipErrorAt(oToResolve.Pos);
            return oResult;
        }

        #endregion

        #region Add-Full-Name

        /// <summary>
        /// The usual entry point, with bProcessNS false so that dotted namespace names have their
        /// levels created.
        /// </summary>
        public void TryAddFullNameDecl(CASTDeclaration oDecl)
        {
            TryAddFullNameDecl(oDecl, false);
        }

        /// <summary>
        /// Adds a declaration to FullNameDecls. With bProcessNS true, used when recursing on
        /// namespaces already placed in the tree, namespaces skip the dotted split and are stored
        /// or merged directly.
        /// </summary>
        public void TryAddFullNameDecl(CASTDeclaration oDecl, bool bProcessNS)
        {
            string strNameUp = oDecl.NameUp;
            string strFullName = oDecl.FullNameUp;

            if (oDecl is CASTNamespace && !bProcessNS)
            {
                // A dotted namespace name is split. Missing intermediate levels are created and
                // registered. An existing last level is merged into the new declaration with
                // CombineNS.
                if (oDecl.Name.IndexOf('.') > 0)
                {
                    // "A.B.C", for example, walks A, B and C. A missing A or B becomes a new
                    // namespace with an empty position. A missing C is filled by oDecl itself, and
                    // an existing C is merged with CombineNS.
                    string[] arrNamespaces = oDecl.Name.Split('.');
                    CASTNamespaceCollection htNamespaces = Namespaces;
                    CASTNamespace oCurrentNamespace = null;
                    for (int iii = 0; iii < arrNamespaces.Length; iii++)
                    {
                        string s = arrNamespaces[iii];
                        string strN = CLexAnalyzer.GetID(s).NameUp;
                        if (!htNamespaces.Contains(strN))
                        {
                            if (iii < arrNamespaces.Length - 1)
                            {
                                CASTNamespace oNS = new CASTNamespace(false);
                                oNS.Pos = new CASTPosition();
                                oNS.OriginalName = s;
                                oNS.ResolvedParent = oCurrentNamespace != null ? oCurrentNamespace : this;

                                htNamespaces.Add(oNS);
                                TryAddFullNameDecl(oNS, true);
                            }
                            else
                            {
                                // The declaration takes the last slot itself, keyed by its last
                                // segment.
                                htNamespaces[strN] = oDecl;
                                TryAddFullNameDecl(oDecl, true);
                            }
                        }
                        else
                        {
                            if (iii == (arrNamespaces.Length - 1))
                                ((CASTNamespace)oDecl).CombineNS((CASTNamespace)CompileUnit.FullNameDecls[strFullName]);
                        }
                        oCurrentNamespace = (CASTNamespace)(htNamespaces[strN]);
                        htNamespaces = oCurrentNamespace.InnerNamespaces;
                    }
                }
                else
                {
                    // A single-segment name is stored when new and merged when a namespace already
                    // holds it. Any other holder leaves the entry unchanged.
                    if (!CompileUnit.FullNameDecls.Contains(strFullName))
                        CompileUnit.FullNameDecls[strFullName] = oDecl;
                    else if (CompileUnit.FullNameDecls[strFullName] is CASTNamespace)
                    {
                        ((CASTNamespace)oDecl).CombineNS((CASTNamespace)CompileUnit.FullNameDecls[strFullName]);
                    }
                }
            }
            else if (oDecl.GetDeclModule() == null)
            {
                bool bSkip = true;
                // A clash with an already registered full name goes to HandleAlreadyDefined, which
                // decides whether the new declaration replaces the entry.
                if (CompileUnit.FullNameDecls.Contains(strFullName) && !bProcessNS)
                {
                    CASTDeclaration oCachedRealDecl = (CASTDeclaration)CompileUnit.GetDeclFromFullName(strFullName);
                    CASTElement oRealDecl = oCachedRealDecl.ResolvedElement;
                    bSkip = oDecl.HandleAlreadyDefined(null, oCachedRealDecl);
                }
                if (bSkip)
                {
                    // Partial-class slaves are never registered, so the full name keeps pointing
                    // at the master part.
                    if (!(oDecl.IsClassDecl && ((CASTClassDecl)oDecl).IsPartialSlave()))
                    {
                        if (CompileUnit.FullNameDecls.Contains(strFullName) && CompileUnit.FullNameDecls[strFullName] is CASTNamespace && oDecl is CASTNamespace)
                        {
                            ((CASTNamespace)oDecl).CombineNS((CASTNamespace)CompileUnit.FullNameDecls[strFullName]);
                        }
                        else
                        {
                            CompileUnit.FullNameDecls[strFullName] = oDecl;
                        }
                    }
                }
                // A procedure is also added to the Decls of each module that imports its
                // namespace. For a non-class declaration, one more trailing segment is dropped
                // first. A name that already exists as a using declaration is cleared to null
                // instead.
                if (oDecl is CASTProcedureDecl && strFullName.IndexOf('.') > 0)
                {
                    // For example, a non-class procedure "A.B.PROC" gives "A.B" and then "A",
                    // while "A.PROC" stays at "A". Modules importing that namespace receive the
                    // procedure.
                    string oNSName = strFullName.Substring(0, strFullName.LastIndexOf('.'));
                    if ((!oDecl.IsClassDecl) && oNSName.LastIndexOf('.') > 0)
                        oNSName = oNSName.Substring(0, oNSName.LastIndexOf('.'));

                    foreach (CASTModule oModule in Modules)
                    {
                        if (oModule.UsingsExists && oModule.Usings.ContainsKey(oNSName))
                        {
                            if (!oModule.DeclsExists)
                                oModule.Decls = new CASTDeclarationCollection();
                            if (!oModule.UsingDecls.Contains(strNameUp))
                                oModule.Decls.Add(oDecl);
                            else
                                oModule.Decls[strNameUp] = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the declaration registered under a full name and builds it from the imported
        /// type the first time: preload, parent namespace, add to the namespace data, then
        /// LoadFrom. Unknown names give null.
        /// </summary>
        public CASTElement GetDeclFromFullName(string strName)
        {
            string sName = CLexAnalyzer.GetID(strName).NameUp;

            // An entry is either a finished element or a CNamespaceInfo placeholder that is turned
            // into a declaration on first access.
            if (m_htFullNameDecls[sName] is CASTElement)
                return (CASTElement)m_htFullNameDecls[sName];

            CNamespaceInfo oInfo = (CNamespaceInfo)m_htFullNameDecls[sName];
            if (oInfo == null)
                return null;
            // A placeholder with a duplicate assembly reports TYPE_DUPLICATION and returns null.
            // It then switches to the duplicate assembly, so the next access loads that type.
            if (oInfo.m_oDblAssembly != null)
            {
                if (!CF)
                    CError.Report(ErrorCode.TYPE_DUPLICATION, strName, ((Assembly)oInfo.m_oAssembly).FullName,
                        ((Assembly)oInfo.m_oDblAssembly).FullName);
                else
                    CError.Report(ErrorCode.TYPE_DUPLICATION, strName, ((AssemblyDefinition)oInfo.m_oAssembly).Name.FullName,
                        ((AssemblyDefinition)oInfo.m_oDblAssembly).Name.FullName);
                oInfo.m_oAssembly = oInfo.m_oDblAssembly;
                oInfo.m_oDblAssembly = null;
                return null;
            }
            // Linking adds Name2Type and FullNameDecls under the same key, either the class full
            // name or the PRE name, so this finds the type behind the placeholder.
            object oType = Name2Type[sName];
            CASTDeclaration oDecl;
            if (CF)
                oDecl = CASTDeclaration.Preload((TypeDefinition)oType, this);
            else
                oDecl = CASTDeclaration.Preload((Type)oType, this);
            oDecl.ResolvedParent = oInfo.m_oNamespace;
            if (CF)
                oDecl.OriginalName = ((TypeDefinition)oType).Name;
            else
                oDecl.OriginalName = ((Type)oType).Name;
            // The placeholder is replaced before LoadFrom, so recursive lookups of this name
            // during the load find the declaration instead of loading it again.
            m_htFullNameDecls[sName] = oDecl;
            if (!oInfo.m_oNamespace.DataExists)
                oInfo.m_oNamespace.Data = new CASTDeclarationCollection();

            oInfo.m_oNamespace.Data.Add(oDecl);
            if (CF)
                oDecl.LoadFrom((TypeDefinition)oType, oInfo.m_oNamespace);
            else
                oDecl.LoadFrom((Type)oType, oInfo.m_oNamespace);
            return oDecl;
        }

        /// <summary>
        /// Name lookup at compile-unit level. For TYPE, REFERENCE and LOCAL_ID it tries full names
        /// first, including one split into owner and member, before falling back to built-in
        /// members and basic types.
        /// </summary>
        public override CASTElement Lookup(string strName, string strNameUp, CASTElement oToResolve, EASTElementKind eKind, object oParams, CASTGenericContext context, CASTGenericArgCollection args)
        {
            CASTElement oResult = null;
            bool bLookInFull =
                        eKind == EASTElementKind.TYPE ||
                        eKind == EASTElementKind.REFERENCE ||
                        eKind == EASTElementKind.LOCAL_ID;

            if (bLookInFull)
            {
                if (m_htFullNameDecls.Contains(strNameUp))
                {
                    oResult = GetDeclFromFullName(strName);
                }
                else
                {
                    // A qualified name unknown as a whole is split at the last '.' or '+'. The
                    // right-hand part is then looked up as a member of the left-hand declaration.
                    int ipos = strName.LastIndexOfAny(new char[] { '.', '+' });
                    if (ipos > 0)
                    {
                        string sNS = strName.Substring(0, ipos);
                        string sNSUp = CLexAnalyzer.GetID(sNS).NameUp;
                        if (ipos > 0 && m_htFullNameDecls.Contains(sNSUp))
                        {
                            CASTElement oElem = GetDeclFromFullName(sNS);
                            string sName2 = strName.Substring(ipos + 1);
                            string sName2Up = CLexAnalyzer.GetID(sName2).NameUp;
                            if (oElem != null)
                                oResult = oElem.Lookup(sName2, sName2Up, oToResolve, EASTElementKind.MEMBERREF, oParams, null, null);
                        }
                    }
                }
            }

            if (oResult == null)
            {
                // Built-in members are searched for every kind except TYPE. Basic types are tried
                // last, and only for the TYPE, REFERENCE and LOCAL_ID kinds.
                if (eKind != EASTElementKind.TYPE)
                    oResult = LookupBuiltIn(strName, strNameUp, oToResolve, eKind, oParams);

                if (oResult == null)
                {
                    if (bLookInFull)
                        oResult = CASTType.GetResolvedBasicType(strName);
                }
            }

            return oResult;
        }
        #endregion

        #region Type-Checking

        /// <summary>
        /// Type-checks the namespaces of each module in module order.
        /// </summary>
        public void CheckTypes()
        {
            foreach (CASTModule oModule in Modules)
            {
                foreach (CASTNamespace oNamespace in oModule.Namespaces.Values)
                {
                    oNamespace.CheckTypes();
                }
            }
        }
        #endregion

        /// <summary>
        /// Attribute instances are built from metadata as live objects of the matching runtime
        /// attribute type. Returns the first match, or null when none exists.
        /// </summary>
        public object GetCustomAttribute(Type oAttrType, object oBase)
        {
            // The Cecil reader expects Cecil definitions and the reflection reader expects
            // reflection objects, so CF must match the kind of object passed.
            if (CF)
            {
                return GetCustomAttributeCecil(oAttrType, oBase);
            }
            else
            {
                return GetCustomAttributeRef(oAttrType, oBase);
            }
        }

        /// <summary>
        /// Reads attribute data from a reflection-only object and rebuilds the first attribute of
        /// the requested type as a live instance, with its named property values applied.
        /// </summary>
        public object GetCustomAttributeRef(Type oAttrType, object oBase)
        {
            IList<CustomAttributeData> arrAttributes = null;
            object oResult;

            try
            {
                if (oBase is Assembly)
                    arrAttributes = CustomAttributeData.GetCustomAttributes((Assembly)oBase);
                else if (oBase is MemberInfo)
                    arrAttributes = CustomAttributeData.GetCustomAttributes((MemberInfo)oBase);
                else if (oBase is ParameterInfo)
                    arrAttributes = CustomAttributeData.GetCustomAttributes((ParameterInfo)oBase);
                else if (oBase is Type)
                    arrAttributes = CustomAttributeData.GetCustomAttributes((Type)oBase);
                if (arrAttributes != null && arrAttributes.Count > 0)
                {
                    oResult = null;
                    for (int ii = 0; (oResult == null) && (ii < arrAttributes.Count); ii++)
                    {
                        CustomAttributeData oAttribute = arrAttributes[ii];
                        // Full names are compared without case, so the reflection-only and the
                        // live attribute types, which are different Type objects, still match.
                        if (oAttribute.Constructor.DeclaringType.FullName.Equals(oAttrType.FullName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // The reflection-only attribute type cannot be constructed, so the
                            // live type comes from AttributeName2Type. Argument types are looked
                            // up in the attribute's assembly first and in Name2Type second.
                            Type oCurType = (Type)AttributeName2Type[CLexAnalyzer.GetID(oAttribute.Constructor.DeclaringType.FullName).NameUp];
                            Type[] arrTypes = new Type[oAttribute.ConstructorArguments.Count];
                            object[] arrArgObjs = new object[oAttribute.ConstructorArguments.Count];

                            int jj = 0;
                            foreach(CustomAttributeTypedArgument oValue in oAttribute.ConstructorArguments) 
                            {
                                Type ty1 = oCurType.Assembly.GetType(oValue.ArgumentType.FullName);
                                if( ty1 != null )
                                    arrTypes[jj] = ty1;
                                else
                                    arrTypes[jj] = (Type)Name2Type[CLexAnalyzer.GetID(oValue.ArgumentType.FullName).NameUp];
                                arrArgObjs[jj] = oValue.Value;
                                jj++;
                            }
                            // A constructor whose parameter types match exactly is tried first.
                            // Otherwise Activator.CreateInstance picks a constructor from the
                            // argument values.
                            ConstructorInfo ci = oCurType.GetConstructor(arrTypes);
                            
                            if(ci != null)
                                oResult = ci.Invoke(arrArgObjs);
                            else
                                oResult = Activator.CreateInstance(oCurType, arrArgObjs);

                            foreach( System.Reflection.CustomAttributeNamedArgument oValue in oAttribute.NamedArguments)
                            {
                                PropertyInfo pi = oCurType.GetProperty(oValue.MemberInfo.Name);
                                // Named arguments are applied as properties looked up by name on
                                // the live attribute type.
                                pi.SetValue(oResult, oValue.TypedValue.Value, null);
                            }
                        }
                    }
                    // Null when no attribute matched.
                    return oResult;
                }
            }
            catch
            {
                // After a failure, attribute types defined in the core library are inspected by
                // loading it for execution and reading the attributes directly.
                if (oBase is Type && ((Type)oBase).FullName.EndsWith("Attribute")
                    && ((Type)oBase).Assembly.ManifestModule.ScopeName == "mscorlib.dll")
                {
                    string sAsmPath = typeof(object).Assembly.CodeBase;
                    Assembly asm = Assembly.LoadFrom(sAsmPath);
                    Type ty = asm.GetType(((Type)oBase).FullName);
                    object[] arr2 = ty.GetCustomAttributes(true);
                    oResult = null;

                    if (arr2 != null && arr2.Length > 0)
                    {
                        for (int jj = 0; (oResult == null) && (jj < arr2.Length); jj++)
                        {
                            // In this fallback the full names are compared exactly, with case.
                            if (arr2[jj] is Attribute && ((Attribute)arr2[jj]).GetType().FullName == oAttrType.FullName)
                            {
                                oResult = arr2[jj];
                            }
                        }
                    }
                    return oResult;
                }
            }
            // Reached when oBase has no attributes, is of another kind, or the fallback does not
            // apply.
            return null;
        }

        /// <summary>
        /// Picks the CustomAttributes collection for the kind of Cecil definition and rebuilds the
        /// first matching attribute as a live object of the type that GetAttributeType finds.
        /// Exceptions are not caught here.
        /// </summary>
        public object GetCustomAttributeCecil(Type oAttrType, object oBase)
        {
            Mono.Collections.Generic.Collection<Mono.Cecil.CustomAttribute> oAttrs = null;

            if (oBase is AssemblyDefinition)
                oAttrs = ((AssemblyDefinition)oBase).CustomAttributes;
            else if (oBase is FieldDefinition)
                oAttrs = ((FieldDefinition)oBase).CustomAttributes;
            else if (oBase is EventDefinition)
                oAttrs = ((EventDefinition)oBase).CustomAttributes;
            else if (oBase is PropertyDefinition)
                oAttrs = ((PropertyDefinition)oBase).CustomAttributes;
            else if (oBase is MethodDefinition)
                oAttrs = ((MethodDefinition)oBase).CustomAttributes;
            else if (oBase is ParameterDefinition)
                oAttrs = ((ParameterDefinition)oBase).CustomAttributes;
            else if (oBase is TypeDefinition)
                oAttrs = ((TypeDefinition)oBase).CustomAttributes;

            if (oAttrs != null)
            {
                if (oAttrs.Count > 0)
                {
                    object oResult = null;
                    for (int ii = 0; (oResult == null) && (ii < oAttrs.Count); ii++)
                    {
                        CustomAttribute oAttribute = oAttrs[ii];
                        if (oAttribute.Constructor.DeclaringType.FullName.Equals(oAttrType.FullName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // When no live type can be found, the method returns null at once,
                            // even if a later attribute would match.
                            Type oCurType = GetAttributeType(oAttribute.Constructor.DeclaringType.FullName);
                            if(oCurType == null)
                            {
                                return null;
                            }
                            Type[] arrTypes = new Type[oAttribute.Constructor.Parameters.Count];
                            object[] arrArgObjs = new object[oAttribute.Constructor.Parameters.Count];

                            int jj = 0;


                            foreach (Mono.Cecil.CustomAttributeArgument argument in oAttribute.ConstructorArguments)
                            {
                                // Constructor parameter types, not argument values, drive the
                                // lookup. A type not found in the attribute's own assembly goes to
                                // Type.GetType, so "System.String", for example, becomes
                                // typeof(string).
                                string sArgType = oAttribute.Constructor.Parameters[jj].ParameterType.FullName;
                                Type ty1 = oCurType.Assembly.GetType(sArgType);
                                if (ty1 != null)
                                    arrTypes[jj] = ty1;
                                else
                                    arrTypes[jj] = System.Type.GetType(sArgType, false);
                                arrArgObjs[jj] = argument.Value;
                                jj++;
                            }

                            ConstructorInfo ci = oCurType.GetConstructor(arrTypes);
                            if (ci != null)
                                oResult = ci.Invoke(arrArgObjs);
                            else
                                oResult = Activator.CreateInstance(oCurType, arrArgObjs);
                            foreach (Mono.Cecil.CustomAttributeNamedArgument argument in oAttribute.Properties)
                            {
                                PropertyInfo pi = oCurType.GetProperty(argument.Name);
                                // Named properties are set by name on the live instance after
                                // construction.
                                pi.SetValue(oResult, argument.Argument.Value, null);
                            }
                        }
                    }
                    return oResult;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks in the cache first, then in the assemblies referenced by the runtime library,
        /// which are loaded once into m_asmlist. A type found there is cached under its upper-case
        /// full name.
        /// </summary>
        private Type GetAttributeType(string strFullName)
        {
            Type ty = (Type)m_htAttributeName2Type[strFullName];
            if (ty != null) return ty;
            Type oAnyOne = typeof(ClaAny);
            AssemblyName[] oReferencedAssm = oAnyOne.Assembly.GetReferencedAssemblies();
            try
            {
                // The list is filled only while empty, so the referenced assemblies are loaded
                // once per compile unit.
                if (m_asmlist.Count == 0)
                {
                    foreach (AssemblyName oAN in oReferencedAssm)
                    {
                        Assembly oAssm1 = AppDomain.CurrentDomain.Load(oAN);
                        m_asmlist.Add(oAssm1);
                    }
                }
                foreach (Assembly oAssm in m_asmlist)
                {
                    Type oType = oAssm.GetType(strFullName);
                    if (oType != null)
                    {
                        m_htAttributeName2Type[oType.FullName.ToUpper()] = oType;
                        return oType;
                    }
                }
            }
            catch
            { }
            return null;

        }

        /// <summary>
        /// Matched by name, so the test works on both reflection-only types and Cecil definitions,
        /// with CF choosing the reader.
        /// </summary>
        public bool IsExtension(object oBase)
        {
            return HasCustomAttribute("System.Runtime.CompilerServices.ExtensionAttribute", oBase);
        }

        /// <summary>
        /// Unlike GetCustomAttribute, no instance is built, so no live attribute type is needed.
        /// </summary>
        public bool HasCustomAttribute(string sFullName, object oBase)
        {
            if (CF)
            {
                return HasCustomAttributeCecil(sFullName, oBase);
            }
            else
            {
                return HasCustomAttributeRef(sFullName, oBase);
            }
        }

        /// <summary>
        /// Only the constructor's declaring type name is compared, without case, so no attribute
        /// instance is created. Any exception counts as "not present".
        /// </summary>
        public bool HasCustomAttributeRef(string sFullName, object oBase)
        {
            IList<CustomAttributeData> arrAttributes = null;

            try
            {
                if (oBase is Assembly)
                    arrAttributes = CustomAttributeData.GetCustomAttributes((Assembly)oBase);
                else if (oBase is MemberInfo)
                    arrAttributes = CustomAttributeData.GetCustomAttributes((MemberInfo)oBase);
                else if (oBase is ParameterInfo)
                    arrAttributes = CustomAttributeData.GetCustomAttributes((ParameterInfo)oBase);
                else if (oBase is Type)
                    arrAttributes = CustomAttributeData.GetCustomAttributes((Type)oBase);
                if (arrAttributes != null && arrAttributes.Count > 0)
                {
                    object oResult = null;
                    // Returns on the first constructor whose declaring type has the given name.
                    for (int ii = 0; (oResult == null) && (ii < arrAttributes.Count); ii++)
                    {
                        CustomAttributeData oAttribute = arrAttributes[ii];
                        if (oAttribute.Constructor.DeclaringType.FullName.Equals(sFullName, StringComparison.CurrentCultureIgnoreCase))
                            return true;
                    }
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Applies the same name test to Cecil's CustomAttributes for each supported kind of
        /// definition. Other objects, and any exception, give false.
        /// </summary>
        public bool HasCustomAttributeCecil(string sFullName, object oBase)
        {
            Mono.Collections.Generic.Collection<Mono.Cecil.CustomAttribute> oAttrs = null;

            try
            {
                if (oBase is AssemblyDefinition)
                    oAttrs = ((AssemblyDefinition)oBase).CustomAttributes;
                else if (oBase is FieldDefinition)
                    oAttrs = ((FieldDefinition)oBase).CustomAttributes;
                else if (oBase is EventDefinition)
                    oAttrs = ((EventDefinition)oBase).CustomAttributes;
                else if (oBase is PropertyDefinition)
                    oAttrs = ((PropertyDefinition)oBase).CustomAttributes;
                else if (oBase is MethodDefinition)
                    oAttrs = ((MethodDefinition)oBase).CustomAttributes;
                else if (oBase is ParameterDefinition)
                    oAttrs = ((ParameterDefinition)oBase).CustomAttributes;
                else if (oBase is TypeDefinition)
                    oAttrs = ((TypeDefinition)oBase).CustomAttributes;

                if (oAttrs != null)
                {
                    if (oAttrs.Count > 0)
                    {
                        for (int ii = 0; (ii < oAttrs.Count); ii++)
                        {
                            CustomAttribute oAttribute = oAttrs[ii];
                            if (oAttribute.Constructor.DeclaringType.FullName.Equals(sFullName, StringComparison.CurrentCultureIgnoreCase))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            return false;
        }
    }
}
