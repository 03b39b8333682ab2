/*
 * Models a class or interface declaration in the compiler's syntax tree: its parent type, member
 * declarations, generic parameters and interface lists, plus boolean properties stored as bits in
 * the inherited m_iFlags. GetBaseForInfer walks the partial parent, the generic interfaces and the
 * parent type to collect constructed base types that match a target class, and MakeVirtualContext
 * supplies the generic context those types are built with. Queue and file declarations also gain a
 * synthesized IEnumerable`1 over their record group. Several getters hand back a fresh empty
 * collection when the backing field is null, so anything added to that result is lost.
 */
using System;
using System.Collections;
using System.CodeDom;
using System.Windows.Forms;
using Mono.Cecil;
using ClarionCompilerFile;

namespace ClarionCompiler.AST
{
	using Clarion;

	public partial class CASTClassDecl : CASTDeclaration, IASTFileField, IASTWithGenericParams
	{
		#region Fields

		/// <summary>
		/// The upper-case forms are the keys used to look members up in Declarations, as
		/// HasDefaultCtor does with m_strCTORup.
		/// </summary>
		public const string m_strCTOR = ".Construct";
		public const string m_strCTORup = ".CONSTRUCT";
		public const string m_strDTOR = "Dispose";
		public const string m_strDTORup = "DISPOSE";

		public const string m_strINDEXER = ".INDEXER";
		public const string m_strSYSPROP = ".SYSPROP";

		public const string m_strNewObj = "Clarion.RTLProcs.NewObj";

		public const string m_strWrapperPrefix = "__Wrapper_";
		public const string m_strClarVarPrefix = "__CLA_CVar_";

		/// <summary>
		/// Static, so this one instance is shared by every declaration.
		/// </summary>
		private static CASTExpressionCollection m_arrEmptyArgs = new CASTExpressionCollection();

		/// <summary>
		/// Filled once by the static constructor, mapping the constructor and destructor names to
		/// themselves so the table works as a lookup set.
		/// </summary>
		public static Hashtable m_htTORs;

		private CASTType                m_oParentType;
		private CASTDeclarationCollection     m_collDeclarations;
		private CASTGenericInterfaceCollection m_GenInterfaces;
		private Hashtable               m_htInterfaces;
		private Hashtable               m_htIntRealizations;
		private Hashtable               m_htOverloadedCache;
		/// <summary>
		/// Reset to null by the Parent setter, so parent information cached here never outlives a
		/// change of parent type.
		/// </summary>
		private Hashtable               m_htParentsCache;
		private Hashtable				m_htInferLists;

		private string                  m_strModule;
		private int                     m_iOffset;
		private int                     m_iGroupOffset;
		private int                     m_iChildItems;
		private int                     m_iDimensions;
		private AttributeTargets        m_eAttrValidOn;
		private CASTExpressionCollection     m_collDimensionsValues;

		private int						m_iElemSize = -1;

		private object m_oImportType = null;
		/// <summary>
		/// These caches are static, so every declaration instance reads and writes the same tables.
		/// </summary>
		private static Hashtable m_htCachedMethods = new Hashtable();
		private static Hashtable m_htCachedConstrs = new Hashtable();
		private static Hashtable m_htCachedProps = new Hashtable();
		private static Hashtable m_htCachedEvents = new Hashtable();
		private static Hashtable m_htCachedFields = new Hashtable();
		private static Hashtable m_htCachedOpers = new Hashtable();
		CASTClassDecl               m_oPartialParent = null;
		ArrayList                   m_arrPartialParentTypes = null;
		ArrayList               m_arrFromCast;
		ArrayList               m_arrToCast;
		CodeTypeReference       m_strImplicitParentType;
		string                  m_strWrapperName;
		CodeTypeDeclaration     m_cdClass;
		CASTGenericParamCollection     m_GenericParams;
		#endregion
		#region Constructors

		static CASTClassDecl()
		{
			m_htTORs = new Hashtable();

			m_htTORs[m_strCTOR] = m_strCTOR;
			m_htTORs[m_strDTOR] = m_strDTOR;
		}

		/// <summary>
		/// TypeOnly shares the AddedTORProcDef bit, so it is cleared explicitly in both
		/// constructors.
		/// </summary>
		public CASTClassDecl()
		{
			TypeOnly = false;
		}

		public CASTClassDecl(bool bInterface)
		{
			TypeOnly = false;
			IsInterface = bInterface;
		}
		#endregion
		#region Overrides

		public override EDeclKind Kind
		{
			get
			{
				if(IsInterface)
					return EDeclKind.Interface;
				else
					return EDeclKind.Class;
			}
		}

		public override bool IsClassDecl
		{
			get { return true; }
		}
		#endregion

		public bool IsDelegate
		{
			// Stored in the Delegate bit of m_iFlags rather than in its own field.
			get				{ if((m_iFlags & EState.Delegate) != 0)	return true;	else	return false;		}
			set				{ if(value)		m_iFlags |= EState.Delegate;	else	m_iFlags &= ~EState.Delegate; 		}
		}

		/// <summary>
		/// Elements that are not declarations are ignored. The collection is created and assigned
		/// here because the Declarations getter returns a throwaway empty collection while the
		/// field is null.
		/// </summary>
		public void AddChild(CASTElement oElem)
		{
			if (oElem is CASTDeclaration)
			{
				if (!DeclarationsExists)
					Declarations = new CASTDeclarationCollection();

				Declarations.Add(oElem);
			}
		}

		public bool IsGeneric
		{
			get				{ if((m_iFlags & EState.IsGeneric) != 0)	return true;	else	return false;		}
			set				{ if(value)		m_iFlags |= EState.IsGeneric;	else	m_iFlags &= ~EState.IsGeneric; 		}
		}

		public bool GenericParamsExists
		{
			get
			{
				return GenericParams == null ? false : true;
			}
		}

		public CASTGenericParamCollection GenericParams
		{
			get
			{
				return m_GenericParams;
			}
			set
			{
				m_GenericParams = value;
			}
		}

		/// <summary>
		/// A partial slave hands the whole search to its partial parent and adds nothing itself.
		/// For an interface target, each generic interface whose declaration is cls is constructed
		/// in context and added once, deduplicated by IsEqualTo; any other interface is searched
		/// recursively. The parent type is added or searched without that duplicate check. Example:
		/// implementing IList&lt;T&gt; with T mapped to int and cls being IList`1 adds
		/// IList&lt;int&gt;.
		/// </summary>
		public void GetBaseForInfer(CASTClassDecl cls, CASTGenericContext context, ArrayList/*<CASTType>*/ res)
		{
			if(PartialParent != null)
			{
				PartialParent.GetBaseForInfer(cls, context, res);
				return;
			}
			if(cls.IsInterface && m_GenInterfaces != null)
			{
				foreach(CASTType tp in m_GenInterfaces.Items)
				{
					CASTClassDecl decl = tp.ClassDecl;
					CASTType ct = tp.GetConstructed(context);
					if(decl == cls)
					{
						bool eq = false;
						foreach(CASTType e in res)
						{
							if(e.IsEqualTo(ct, true))
							{
								eq = true;
								break;
							}
						}
						if(!eq)
							res.Add(ct);
					}
					else
						ct.GetBaseForInfer(cls, res);
				}
			}
			if(Parent != null)
			{
				if(Parent.ResolvedElement == cls)
					res.Add(Parent.GetConstructed(context));
				else
				{
					CASTType tp = Parent.GetConstructed(context);
					tp.GetBaseForInfer(cls, res);
				}
			}
			// Only queue and file declarations from the local assembly report their record type as
			// an IEnumerable`1 base.
			if((this is CASTQueueDecl || this is CASTFileDecl) && IsLocalAssembly && cls.FullNameUp == "SYSTEM.COLLECTIONS.GENERIC.IENUMERABLE`1")
				res.Add(GetEnumerableFromRec());
		}

		/// <summary>
		/// A queue uses its inner group and a file uses its record cast to a group. The record type
		/// becomes the single generic argument, and InitParent is set to this so the type resolves
		/// from this declaration before ForceResolve.
		/// </summary>
		public CASTType GetEnumerableFromRec()
		{
			CASTType rec = null;
			if(this is CASTQueueDecl)
			{
				CASTGroupDecl g = ((CASTQueueDecl)this).GetInnerGroup();
				rec = g.MakeType(MakeVirtualContext());
			}
			else
			{
				CASTGroupDecl g = ((CASTGroupDecl)((IASTFile)this).GetRecord());
				rec = g.MakeType(MakeVirtualContext());
			}

			CASTType tp = new CASTType("SYSTEM.COLLECTIONS.GENERIC.IENUMERABLE`1", Pos);
			tp.InitParent = this;
			tp.GenericArgs = new CASTGenericArgCollection();
			tp.GenericArgs.Add(rec);
			tp.ForceResolve();
			return tp;
		}

		/// <summary>
		/// Starts from the enclosing class's context so outer generic parameters stay visible, then
		/// maps each of this class's own parameters to a virtual type. The result is null when
		/// neither this class nor any enclosing class has generic parameters.
		/// </summary>
		public CASTGenericContext MakeVirtualContext()
		{
			CASTGenericContext res = null;
			if(ParentObject is CASTClassDecl)
				res = ((CASTClassDecl)ParentObject).MakeVirtualContext();
			if(!GenericParamsExists)
				return res;
			if(res == null)
				res = new CASTGenericContext();
			foreach(CASTGenericParam par in GenericParams.Items)
				res[par] = CASTDeclaration.MakeVirtualType(par);
			return res;
		}

		#region INCODEGenerator Members
		#region Code Provider 2.x
		public CodeTypeDeclaration TypeDeclaration
		{
			get { return m_cdClass; }
			set { m_cdClass = value; }
		}

		/// <summary>
		/// Generated on first call and cached, so every later call returns the same unique name.
		/// </summary>
		public string GetWrapperName()
		{
			if(m_strWrapperName == null)
				m_strWrapperName = m_strWrapperPrefix + GenUniqueName();
			return m_strWrapperName;
		}

		/// <summary>
		/// True when there are no declarations, no constructor list under the upper-case key, an
		/// empty list, or any overload without parameters. Example: constructors (int) and () give
		/// true, while (int) alone gives false.
		/// </summary>
		public bool HasDefaultCtor()
		{
			if(DeclarationsExists)
			{
				CASTProcedureList list = Declarations[m_strCTORup] as CASTProcedureList;
				if(list == null)
					return true;

				if(list.Count == 0)
					return true;

				foreach(CASTProcedureDecl decl in list)
				{
					if(decl.ParametersExists == false || decl.Parameters.Count == 0)
						return true;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Kept in the GroupComparator bit of m_iFlags.
		/// </summary>
		public bool HasImplicitParent
		{
			get
			{
				if((m_iFlags & EState.GroupComparator) != 0) return true; else	return false;
			}
			set
			{
				if(value)
					m_iFlags |= EState.GroupComparator;
				else
					m_iFlags &= ~EState.GroupComparator;
			}
		}

		public CodeTypeReference ImplicitParentType
		{
			get
			{
				return m_strImplicitParentType;
			}
			set
			{
				m_strImplicitParentType = value;
			}
		}

		#endregion
		#endregion

		public bool IsPartialSlave()
		{
			return PartialParent != null;
		}

		private CASTClassDecl SystemAttributeClass
		{
			get
			{
				return (CASTClassDecl)CompileUnit.GetDeclFromFullName(CASTType.m_strCAttribute);
			}
		}

		public CASTType		Parent
		{
			get	{ return m_oParentType; }
			// Clears the parents cache whenever the parent type changes.
			set { m_oParentType = value; m_htParentsCache = null; }
		}

		public object		ImportType
		{
			get	{ return m_oImportType; }
			set	{ m_oImportType = value; }
		}
		public CASTDeclarationCollection	Declarations
		{
			// While the field is null, each read returns a new empty collection, so additions made
			// through it are not kept.
			get	{ if(m_collDeclarations == null)  return new CASTDeclarationCollection();  else return m_collDeclarations; }
			set	{ m_collDeclarations = value; }
		}

		public bool			DeclarationsExists
		{
			get	{ if(m_collDeclarations == null)  return false;  else return true; }
		}

		public Hashtable			OverloadedCache
		{
			// Same pattern as Declarations: a fresh table on every read until a value is assigned.
			get	{ if(m_htOverloadedCache == null)  return new Hashtable();  else return m_htOverloadedCache; }
			set	{ m_htOverloadedCache = value; }
		}

		public bool			OverloadedCacheExists
		{
			get	{ if(m_htOverloadedCache == null)  return false;  else return true; }
		}

		public override bool		CanBeUsedAsType()
		{
			// Control container declarations are the one kind refused as a type here.
			if(this is CASTControlContainerDecl)
				return false;

			return true;
		}

		/// <summary>
		/// Returns null when the declared module is the current module, matched case-insensitively
		/// by the whole name or by a path ending in a slash or backslash followed by it. Example:
		/// Module "a.clw" with current module "src\a.clw" gives null, so only a foreign module name
		/// is reported.
		/// </summary>
		public override string GetDeclModule()
		{
			string      result = Module;

			if(result != null)
			{
				CASTModule  oModule = CurrentModule;
				if(oModule != null)
				{
					if(oModule.Name.Equals(result, StringComparison.CurrentCultureIgnoreCase) || oModule.Name.EndsWith("\\" + result, StringComparison.CurrentCultureIgnoreCase) || oModule.Name.EndsWith("/" + result, StringComparison.CurrentCultureIgnoreCase))
						result = null;
				}
			}

			return result;
		}

		public string Module
		{
			get	{ return m_strModule; }
			set { m_strModule = value; }
		}

		public bool IsInterface
		{
			get				{ if((m_iFlags & EState.Interface) != 0)	return true;	else	return false;		}
			set				{ if(value)		m_iFlags |= EState.Interface;	else	m_iFlags &= ~EState.Interface; 		}
		}

		/// <summary>
		/// If we've fully resolved the entire loaded declaration....
		/// </summary>
		public bool FullyLoaded
		{
			// Backed by the AtAt bit; like the other flag properties here, it reuses a flag bit
			// under another name.
			get				{ if((m_iFlags & EState.AtAt) != 0)		return true;	else	return false;		}
			set				{ if(value)		m_iFlags |= EState.AtAt;	else	m_iFlags &= ~EState.AtAt; 		}
		}

		public bool IsTypeOnlyOrInterface()
		{
			return (TypeOnly || IsInterface);
		}

		public bool IsNetClass
		{
			// Kept in the DefaultAttribute bit.
			get				{ if((m_iFlags & EState.DefaultAttribute) != 0)		return true;	else	return false;		}
			set				{ if(value)		m_iFlags |= EState.DefaultAttribute;	else	m_iFlags &= ~EState.DefaultAttribute; 		}
		}

		public bool TypeOnly
		{
			get				{ if((m_iFlags & EState.AddedTORProcDef) != 0)	return true;	else	return false;		}
			set				{ if(value)		m_iFlags |= EState.AddedTORProcDef;	else	m_iFlags &= ~EState.AddedTORProcDef; 		}
		}

		/// <summary>
		/// If we've loaded the binary form of this object's declaration and calculated
		/// all its size and field information....
		/// </summary>
		public bool OffsetLoaded
		{
			// Kept in the Binary bit.
			get				{ if((m_iFlags & EState.Binary) != 0)	return true;	else	return false;		}
			set				{ if(value)		m_iFlags |= EState.Binary;	else	m_iFlags &= ~EState.Binary; 		}
		}


		public int Dimensions
		{
			get	{ return m_iDimensions; }
			set	{ m_iDimensions = value; }
		}

		public CASTExpressionCollection DimensionsValues
		{
			get	{ return m_collDimensionsValues; }
			set { m_collDimensionsValues = value; }
		}

		/// <summary>
		/// Returns a new empty table when no interfaces were recorded, whereas GetGenericInterfaces
		/// and GetInterfaceRealizations return their fields as they are, which can be null.
		/// </summary>
		public Hashtable GetInterfaces()
		{
			if(m_htInterfaces == null)
				return new Hashtable();

			return m_htInterfaces;
		}

		public CASTGenericInterfaceCollection GetGenericInterfaces()
		{
			return m_GenInterfaces;
		}

		public Hashtable GetInterfaceRealizations()
		{
			return m_htIntRealizations;
		}

		/// <summary>
		/// Always false here; IsValueTypeOrClaString adds IsClaString to this answer.
		/// </summary>
		public virtual bool IsValueType
		{
			get { return false; }
		}

		public bool IsValueTypeOrClaString()
		{
			return IsValueType || IsClaString;
		}
	}
}
