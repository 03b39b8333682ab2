/*
 * Models a class declaration node for the compiler and fills it either from a reflection
 * System.Type or from a Mono.Cecil TypeDefinition. The loaded node can answer inheritance,
 * attribute-usage and conversion-operator questions. Several boolean traits live as bits in the
 * shared m_iFlags field. The LoadFrom overloads fill m_htInterfaces, m_GenInterfaces and
 * m_oParentType, and both IsInheritedFrom overloads walk those to reach every ancestor. The
 * AddOperator overloads fill the from-cast and to-cast lists. HasOperatorFrom and HasOperatorTo
 * read those lists, calling FullLoad first so members are loaded before the lists are read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using ClarionCompilerFile;
using ClarionCompiler;
using Mono.Cecil;

namespace ClarionCompiler.AST
{
	public partial class CASTClassDecl: CASTDeclaration, IASTFileField, IASTWithGenericParams
	{
		/// <summary>
		/// Copies attribute-usage settings from the parent type only when this class has none of
		/// its own (AttrValidOn is zero). AllowMultiple and Inherited are taken only if the
		/// parent's targets are non-zero. Reading the parent's properties runs the parent's own
		/// GetInherited, so the settings climb the whole chain. Once non-zero, later calls change
		/// nothing; while still zero, every read retries.
		/// </summary>
		void GetInherited()
		{
			FullLoad();
			if (m_oParentType != null && m_eAttrValidOn == 0)
			{
				m_eAttrValidOn = m_oParentType.ClassDecl.AttrValidOn;
				if (m_eAttrValidOn != 0)
				{
					AllowMultiple = m_oParentType.ClassDecl.AllowMultiple;
					Inherited = m_oParentType.ClassDecl.Inherited;
				}
			}
		}

		/// <summary>
		/// The getter resolves inheritance first, while the setter stores the raw value without
		/// consulting the parent.
		/// </summary>
		public AttributeTargets AttrValidOn
		{
			get
			{
				GetInherited();
				return m_eAttrValidOn;
			}
			set
			{
				m_eAttrValidOn = value;
			}
		}

		/// <summary>
		/// Kept as the AttrAllowMultiple bit of m_iFlags; the getter runs GetInherited first so an
		/// inherited value is seen.
		/// </summary>
		public bool AllowMultiple
		{
			get
			{
				GetInherited();
				if ((m_iFlags & CASTElement.EState.AttrAllowMultiple) != 0)
					return true;
				return false;
			}
			set
			{
				if (value == true)
					m_iFlags |= CASTElement.EState.AttrAllowMultiple;
				else
					m_iFlags &= ~CASTElement.EState.AttrAllowMultiple;
			}
		}

		/// <summary>
		/// Kept as the AttrInherited bit of m_iFlags and resolved through GetInherited like
		/// AllowMultiple.
		/// </summary>
		public bool Inherited
		{
			get
			{
				GetInherited();
				if ((m_iFlags & CASTElement.EState.AttrInherited) != 0)
					return true;
				return false;
			}
			set
			{
				if (value == true)
					m_iFlags |= CASTElement.EState.AttrInherited;
				else
					m_iFlags &= ~CASTElement.EState.AttrInherited;
			}
		}

		/// <summary>
		/// Backed by the AsClass bit of m_iFlags; LoadFrom sets it by a case-insensitive compare of
		/// FullName with the string type name.
		/// </summary>
		public bool IsClaString
		{
			get
			{
				if ((m_iFlags & CASTElement.EState.AsClass) != 0)
					return true;
				return false;
			}
			set
			{
				if (value == true)
					m_iFlags |= CASTElement.EState.AsClass;
				else
					m_iFlags &= ~CASTElement.EState.AsClass;
			}
		}

		/// <summary>
		/// Backed by the GlobalClass bit of m_iFlags; LoadFrom sets it when the imported type
		/// carries GlobalClassAttribute.
		/// </summary>
		public bool IsGlobalClass
		{
			get
			{
				if ((m_iFlags & CASTElement.EState.GlobalClass) != 0)
					return true;
				return false;
			}
			set
			{
				if (value == true)
					m_iFlags |= CASTElement.EState.GlobalClass;
				else
					m_iFlags &= ~CASTElement.EState.GlobalClass;
			}
		}

		/// <summary>
		/// Counts as serializable only when the group buffer reports a positive size for the full
		/// name; zero or a negative size gives false.
		/// </summary>
		public virtual bool IsSerializable()
		{
			return Clarion.CGroupBuffer.GetTypeSize(FullName) > 0;
		}

		public CASTClassDecl PartialParent
		{
			get { return m_oPartialParent; }
			set { m_oPartialParent = value; }
		}

        /// <summary>
        /// Builds a read/write CLASS type with this declaration's dimensions. The enclosing class's
        /// generic arguments come first, followed by this class's own. For example, Inner&lt;U&gt;
        /// nested in Outer&lt;T&gt; gets the arguments [T, U]. The argument collection is created
        /// lazily, so a type with no generic parameters anywhere gets none.
        /// </summary>
        public CASTType MakeType(CASTGenericContext context)
        {
            CASTType oRes = new CASTType(EClarType.CLASS, this, ERWAccess.READWRITE, false, Dimensions);

            if (ParentObject is CASTClassDecl)
            {
                CASTType oParent = ((CASTClassDecl)ParentObject).MakeType(context);

                if (oParent.GenericArgsExists)
                {
                    foreach (CASTType tp in oParent.GenericArgs)
                    {
                        if (!oRes.GenericArgsExists) oRes.GenericArgs = new CASTGenericArgCollection();
                        oRes.GenericArgs.Add(tp);
                    }
                }
            }

            // With no context given, a virtual context is used. If that is also null, this class's
            // own parameters are not added.
            if (context == null)
                context = MakeVirtualContext();

            if (context != null && GenericParamsExists)
            {
                foreach (CASTGenericParam param in GenericParams.Items)
                {
                    CASTType tp = (CASTType)context[param];

                    if (!oRes.GenericArgsExists) oRes.GenericArgs = new CASTGenericArgCollection();

                    oRes.GenericArgs.Add(tp);
                }
            }

            return oRes;
        }

		/// <summary>
		/// Delegates to each generic parameter, which checks its constraints against the supplied
		/// context.
		/// </summary>
		public void CheckConstraints(CASTGenericContext context)
		{
            if (GenericParamsExists)
            {
                foreach (CASTGenericParam param in GenericParams.Items)
                {
                    param.CheckConstraints(context);
                }
            }
		}

		/// <summary>
		/// Answers true for the class itself, matched case-insensitively by full name, or for any
		/// ancestor class or interface. A partial fragment defers to its partial parent so every
		/// fragment gives the same answer.
		/// </summary>
		public bool IsInheritedFrom(CASTClassDecl oClass)
		{
			if (oClass == null)
				return false;

			if (PartialParent != null)
				return PartialParent.IsInheritedFrom(oClass);

			// The ancestor set is built on the first call and reused afterwards. htCurParents is a
			// worklist keyed by upper-case full name. Each pass moves one entry into
			// m_htParentsCache. Names already cached are not queued again, so shared or repeated
			// ancestors are visited once and the loop ends.
			if (m_htParentsCache == null)
			{
				m_htParentsCache = new Hashtable();
				Hashtable htCurParents = new Hashtable();
				CASTClassDecl oCurParent = this;
				do
				{
					if (oCurParent.m_htInterfaces != null)
					{
						foreach (CASTClassDecl oInterface in oCurParent.m_htInterfaces.Values)
						{
                            String strInterf = oInterface != null ? oInterface.FullNameUp : null;
							if (oInterface != null && !m_htParentsCache.Contains(strInterf))
								htCurParents[strInterf] = oInterface;
						}
					}

					if (oCurParent.m_GenInterfaces != null)
					{
						foreach (CASTType tpInterface in oCurParent.m_GenInterfaces.Items)
						{
							CASTClassDecl oInterface = tpInterface.ClassDecl;
							String strInterf = oInterface != null ? oInterface.FullNameUp : null;

							if (oInterface != null && !m_htParentsCache.Contains(strInterf))
								htCurParents[strInterf] = oInterface;
						}
					}

					// The parent reference is resolved on demand when the walk first reaches it.
					if (oCurParent.Parent != null && oCurParent.Parent.ResolvedElement == null)
						oCurParent.Parent.ResolveNames(oCurParent, oCurParent.OwnerClass, null);
					if (oCurParent.Parent != null && oCurParent.Parent.ResolvedDecl != null)
					{
						String strParent = oCurParent.Parent.ResolvedDecl.FullNameUp;
						if (!m_htParentsCache.Contains(strParent))
							htCurParents[strParent] = oCurParent.Parent.ResolvedElement;
					}

					if (htCurParents.Count > 0)
					{
                        // Takes whichever entry hashtable enumeration yields first. The order of
                        // visits does not matter, because every queued ancestor is eventually
                        // visited.
                        IEnumerator el = htCurParents.Values.GetEnumerator();
                        el.Reset();
                        el.MoveNext();
                        oCurParent = (CASTClassDecl)el.Current;
                        if (oCurParent != null && oCurParent.FullName != null)
						{
							String strParent = oCurParent.FullNameUp;
							htCurParents.Remove(strParent);
							m_htParentsCache[strParent] = oCurParent;
						}
					} 
					else
						oCurParent = null;

				} while (oCurParent != null);
			}

			return FullName.Equals(oClass.FullName, StringComparison.CurrentCultureIgnoreCase) ||
				   m_htParentsCache.Contains(oClass.FullNameUp);
		}

        /// <summary>
        /// Generic-aware variant for a target that has generic parameters. Each ancestor is
        /// constructed under the context of the type that inherits it, so arguments flow upward.
        /// For example, if A derives from B&lt;X&gt; and B&lt;T&gt; derives from C&lt;T&gt;, the
        /// walk records C&lt;X&gt;. Unlike the non-generic overload, nothing is cached, so each
        /// call walks the whole chain again.
        /// </summary>
        public bool IsInheritedFrom(CASTGenericContext selfContext, CASTClassDecl oClass, CASTGenericContext context)
        {
            if (oClass == null)
                return false;

            if (PartialParent != null)
                return PartialParent.IsInheritedFrom(selfContext, oClass, context);

            // A non-generic target needs no argument substitution, so the cached name-based test
            // answers it.
            if (!oClass.GenericParamsExists)
                return IsInheritedFrom(oClass);

            // htCurParents holds visited constructed ancestors keyed by upper-case signature;
            // genParents is the worklist still to visit.
            Hashtable htCurParents = new Hashtable();
            Hashtable genParents = new Hashtable();
            CASTClassDecl oCurParent = this;
            CASTGenericContext virtContext = selfContext;
            do
            {
                if (oCurParent.m_htInterfaces != null)
                {
                    foreach (CASTClassDecl oInterface in oCurParent.m_htInterfaces.Values)
                    {
                        String strInterf = oInterface != null ? oInterface.FullNameUp : null;
                        if (oInterface != null && !htCurParents.Contains(strInterf))
                            genParents[strInterf] = oInterface.MakeType(virtContext);
                    }
                }

                if (oCurParent.m_GenInterfaces != null)
                {
                    foreach (CASTType tpInterface in oCurParent.m_GenInterfaces.Items)
                    {
                        CASTType constructed = tpInterface.GetConstructed(virtContext);
                        // Keys come from the upper-cased ID of the constructed signature, so two
                        // constructions with different arguments, such as C<X> and C<Y>, stay
                        // distinct.
                        String strInterf = constructed != null ? CLexAnalyzer.GetID(constructed.GetSignature()).NameUp : null;

                        if (constructed != null && !htCurParents.Contains(strInterf))
                            genParents[strInterf] = constructed;
                    }
                }

                if (oCurParent.Parent != null && oCurParent.Parent.ResolvedElement == null)
                    oCurParent.Parent.ResolveNames(oCurParent, oCurParent.OwnerClass, null);
                if (oCurParent.Parent != null && oCurParent.Parent.ResolvedDecl != null)
                {
                    CASTType tpParent = oCurParent.Parent.GetConstructed(virtContext);
                    String strParent = CLexAnalyzer.GetID(tpParent.GetSignature()).NameUp;
                    if (!htCurParents.Contains(strParent))
                        genParents[strParent] = tpParent;
                }

                if (genParents.Count > 0)
                {
                    IEnumerator el = genParents.Values.GetEnumerator();
                    el.Reset();
                    el.MoveNext();
                    CASTType tp = (CASTType)el.Current;
                    String strParent = CLexAnalyzer.GetID(tp.GetSignature()).NameUp;
                    // Switching to the chosen ancestor's own generic context makes that ancestor's
                    // bases substitute its arguments rather than this class's.
                    virtContext = tp.MakeGenericContext();
                    oCurParent = tp.ClassDecl;
                    if (oCurParent != null && strParent != null)
                    {
                        String key = strParent;
                        genParents.Remove(key);
                        htCurParents[key] = tp;
                    }
                }
                else
                    oCurParent = null;

            } while (oCurParent != null);

            {
                // Compares signatures of this type, built under selfContext, and of the target,
                // built under context. A match means same type; otherwise the target must appear
                // among the visited ancestors.
                CASTType tp0 = this.MakeType(selfContext);
                {
                    String s0 = CLexAnalyzer.GetID(tp0.GetSignature()).NameUp;
                    CASTType tpCurParent = oClass.MakeType(context);
                    {
                        String strParent = CLexAnalyzer.GetID(tpCurParent.GetSignature()).NameUp;

                        // File and queue declarations also count the enumerable type built from
                        // their record as an ancestor, so they pass as that enumerable.
                        if (this is CASTFileDecl || this is CASTQueueDecl)
                        {
                            CASTType tpEnumerable = GetEnumerableFromRec();
                            String idEnumerableStr = CLexAnalyzer.GetID(tpEnumerable.GetSignature()).NameUp;
                            htCurParents[idEnumerableStr] = tpEnumerable;
                        }
                        
                        bool sameType = s0.Equals(strParent);
                        bool inheritedType = htCurParents.Contains(strParent);
                        
                        return sameType || inheritedType;
                    }
                }
            }
        }

		/// <summary>
		/// True when the full name matches, ignoring case, any of the eight listed built-in type
		/// names.
		/// </summary>
		public bool IsClarionSpecial()
		{
			return FullName.Equals(CASTType.m_strTYPE_FILE, StringComparison.CurrentCultureIgnoreCase) ||
				   FullName.Equals(CASTType.m_strTYPE_KEY, StringComparison.CurrentCultureIgnoreCase) ||
				   FullName.Equals(CASTType.m_strTYPE_BLOB, StringComparison.CurrentCultureIgnoreCase) ||
				   FullName.Equals(CASTType.m_strTYPE_VIEW, StringComparison.CurrentCultureIgnoreCase) ||
				   FullName.Equals(CASTType.m_strTYPE_QUEUE, StringComparison.CurrentCultureIgnoreCase) ||
				   FullName.Equals(CASTType.m_strTYPE_GROUP, StringComparison.CurrentCultureIgnoreCase) ||
				   FullName.Equals(CASTType.m_strIClaControl, StringComparison.CurrentCultureIgnoreCase) ||
				   FullName.Equals(CASTType.m_strIClaControlContainer, StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>
		/// Loads members first so every member declaration present after FullLoad is flagged as
		/// built-in.
		/// </summary>
		public void SetBuiltIn()
		{
			FullLoad();
			if (DeclarationsExists)
			{
				foreach (CASTDeclaration oDecl in Declarations.Items)
				{
					oDecl.IsBuiltIn = true;
				}
			}
		}

		/// <summary>
		/// Uses the code-generation name when one is set, otherwise the original name, after the
		/// variable prefix.
		/// </summary>
		public string GetClassVarName()
		{
			return m_strClarVarPrefix + (m_strCodeGenName != null ? m_strCodeGenName : Orig_Name);
		}

		public bool IsSystemObject()
		{
			return FullName.Equals(CASTType.m_strObject, StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>
		/// Cleans each member declaration, then empties the lookup caches. The caches are cleared
		/// rather than set to null, so later lookups find them empty and not missing.
		/// </summary>
		public override void Cleanup()
		{
			foreach (CASTDeclaration oDecl in Declarations.Items)
			{
				oDecl.Cleanup();
			}
			if (m_htOverloadedCache != null)
				m_htOverloadedCache.Clear();
			if (m_htCachedMethods != null)
				m_htCachedMethods.Clear();
			if (m_htCachedMethods != null)
				m_htCachedMethods.Clear();
			if (m_htCachedConstrs != null)
				m_htCachedConstrs.Clear();
			if (m_htCachedProps != null)
				m_htCachedProps.Clear();
			if (m_htCachedEvents != null)
				m_htCachedEvents.Clear();
			if (m_htCachedFields != null)
				m_htCachedFields.Clear();
			if (m_htCachedOpers != null)
				m_htCachedOpers.Clear();
			if (m_arrEmptyArgs != null)
				m_arrEmptyArgs.Clear();
		}

		/// <summary>
		/// Sets the parent on every call, but imports only once: a second call returns as soon as
		/// m_oImportType is set. TypeOnly is first set true and then replaced by the
		/// NotTypeOnlyAttribute check below.
		/// </summary>
		public override void LoadFrom(System.Type oType, CASTElement oParent)
		{
			m_oParent = oParent;

			if (m_oImportType != null)
				return;

			m_oImportType = oType;

			OriginalName = oType.Name;
			IsInterface = oType.IsInterface;
			IsClaString = FullName.Equals(CASTType.m_strTYPE_STRING, StringComparison.CurrentCultureIgnoreCase);
			TypeOnly = true;
			Imported = true;

			IsAbstract = oType.IsAbstract;
			IsSealed = oType.IsSealed;
			IsGeneric = oType.IsGenericType;

			// Access is built from reflection's nested-visibility flags; a top-level non-public
			// type and a nested private type both go to the same argument.
			SetAccessModifier(oType.IsNestedAssembly,
			oType.IsNestedFamANDAssem,
			oType.IsNestedFamily,
			oType.IsNestedFamORAssem,
			oType.IsNotPublic || oType.IsNestedPrivate,
			oType.IsPublic || oType.IsNestedPublic);

			// Check for predefined name
			TypeOnly = CompileUnit.GetCustomAttribute(typeof(Clarion.NotTypeOnlyAttribute), oType) == null;
			// PreAttribute supplies PreName and NameAttribute supplies ExtName; when absent, those
			// names are left unchanged.
			Object attr = CompileUnit.GetCustomAttribute(typeof(Clarion.PreAttribute), oType);
			if (attr != null)
				PreName = ((Clarion.PreAttribute)attr).PRE;

			attr = CompileUnit.GetCustomAttribute(typeof(Clarion.NameAttribute), oType);
			if (attr != null)
				ExtName = ((Clarion.NameAttribute)attr).NAME;

			IsGlobalClass = CompileUnit.GetCustomAttribute(typeof(Clarion.GlobalClassAttribute), oType) != null;			

			AddGenericParams(oType);

			// A base that has no base of its own and is already in the resolved-type cache reuses
			// the cached element; otherwise it is resolved by name against this class.
			if (oType.BaseType != null)
			{
				m_oParentType = new CASTType(oType.BaseType);
				if (oType.BaseType.BaseType == null && CASTType.GetResolvedCachedType(oType.BaseType.FullName) != null)
				{
					m_oParentType.ResolvedElement = CASTType.GetResolvedCachedType(oType.BaseType.FullName);
					m_oParentType.ResolveInternalType();
				}
				else
					m_oParentType.ResolveNames(oParent, this, null);
			}

			// A generic interface is stored as a CASTType in m_GenInterfaces. A non-generic one is
			// stored in m_htInterfaces under the upper-cased ID of its full name, but only if it
			// resolved to a class declaration.
			if (oType.GetInterfaces().Length > 0)
			{
				if (m_htInterfaces == null)
					m_htInterfaces = new Hashtable();
				Type[] arrIFaces = oType.GetInterfaces();
				foreach (Type oIface in arrIFaces)
				{
					// An error on one interface is swallowed, leaving that interface out of later
					// inheritance tests while the rest still load.
					try
					{
						if (oIface.FullName != "Accessibility.IAccessible")
						{
							CASTType tpIface = new CASTType(oIface);
							if (oIface.BaseType == null && CASTType.GetResolvedCachedType(oIface.FullName) != null)
							{
								tpIface.ResolvedElement = CASTType.GetResolvedCachedType(oIface.FullName);
								tpIface.ResolveInternalType();
							}
							else
								tpIface.ResolveNames(this, this, null);

							if (oIface.IsGenericType)
							{
								if (m_GenInterfaces == null) m_GenInterfaces = new CASTGenericInterfaceCollection();
								m_GenInterfaces.Add(tpIface);
							}
							else if (tpIface.ClassDecl != null)
								m_htInterfaces[CLexAnalyzer.GetID(oIface.FullName).NameUp] = tpIface.ClassDecl;
						}
					}
					catch
					{
					}
				}
			}
		}

        /// <summary>
        /// Generic means a generic instance, a definition with its own type parameters, or any type
        /// nested, at any depth, inside one of those; the last case is found by recursing through
        /// declaring types.
        /// </summary>
        public static bool IsGenericType(TypeReference tp)
        {
            if (tp is GenericInstanceType)
            {
                return true;
            }
            if(tp.GenericParameters.Count > 0)
            {
                return true;
            }
            if (tp.DeclaringType!=null && IsGenericType(tp.DeclaringType))
            {
                return true;
            }
            return false;
        }

		/// <summary>
		/// Mirrors the reflection overload for Mono.Cecil metadata. Genericness comes from
		/// IsGenericType, and the resolved-type cache is used for any base or interface, not only
		/// root types.
		/// </summary>
		public override void LoadFrom(TypeDefinition oType, CASTElement oParent)
		{
			m_oParent = oParent;

			if (m_oImportType != null)
				return;

			m_oImportType = oType;

			OriginalName = oType.Name;
			IsInterface = oType.IsInterface;
			IsClaString = FullName.Equals(CASTType.m_strTYPE_STRING, StringComparison.CurrentCultureIgnoreCase);
			TypeOnly = true;
			Imported = true;

			IsAbstract = oType.IsAbstract;
			IsSealed = oType.IsSealed;
            IsGeneric = IsGenericType(oType);

			SetAccessModifier(oType.IsNestedAssembly,
			oType.IsNestedFamilyAndAssembly,
			oType.IsNestedFamily,
			oType.IsNestedFamilyOrAssembly,
			oType.IsNotPublic || oType.IsNestedPrivate,
			oType.IsPublic || oType.IsNestedPublic);

			// Check for predefined name
			TypeOnly = CompileUnit.GetCustomAttribute(typeof(Clarion.NotTypeOnlyAttribute), oType) == null;
			Object attr = CompileUnit.GetCustomAttribute(typeof(Clarion.PreAttribute), oType);
			if (attr != null)
				PreName = ((Clarion.PreAttribute)attr).PRE;

			attr = CompileUnit.GetCustomAttribute(typeof(Clarion.NameAttribute), oType);
			if (attr != null)
				ExtName = ((Clarion.NameAttribute)attr).NAME;

			IsGlobalClass = CompileUnit.GetCustomAttribute(typeof(Clarion.GlobalClassAttribute), oType) != null;

			AddGenericParams(oType);

			if (oType.BaseType != null)
			{
				m_oParentType = new CASTType(oType.BaseType);
				if (CASTType.GetResolvedCachedType(oType.BaseType.FullName) != null)
				{
					m_oParentType.ResolvedElement = CASTType.GetResolvedCachedType(oType.BaseType.FullName);
					m_oParentType.ResolveInternalType();
				}
				else
					m_oParentType.ResolveNames(oParent, this, null);
			}

			if (oType.Interfaces.Count > 0)
			{
				if (m_htInterfaces == null)
					m_htInterfaces = new Hashtable();

				// Cecil lists interface implementations, so each one is mapped to its
				// InterfaceType before resolving.
				foreach (TypeReference oIface in System.Linq.Enumerable.Select(oType.Interfaces, i => i.InterfaceType))
				{
					try
					{
						if (oIface.FullName != "Accessibility.IAccessible")
						{
							CASTType tpIface = new CASTType(oIface);
							if (CASTType.GetResolvedCachedType(oIface.FullName) != null)
							{
								tpIface.ResolvedElement = CASTType.GetResolvedCachedType(oIface.FullName);
								tpIface.ResolveInternalType();
							}
							else
								tpIface.ResolveNames(this, this, null);

							if (IsGenericType(oIface))
							{
                                if (m_GenInterfaces == null) 
                                    m_GenInterfaces = new CASTGenericInterfaceCollection();
								m_GenInterfaces.Add(tpIface);
							}
							else if (tpIface.ClassDecl != null)
								m_htInterfaces[CLexAnalyzer.GetID(oIface.FullName).NameUp] = tpIface.ClassDecl;
						}
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// A null list means no operators of that kind; otherwise each operator's type is built
		/// under the context and compared with tp.
		/// </summary>
		private bool HasOper(ArrayList opers, CASTType tp, CASTGenericContext context)
		{
		    if (opers == null)
				return false;

			foreach (CastOper oper in opers)
			{
				if (oper.GetType(context).IsEqualTo(tp, false))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Only methods whose names contain Explicit or Implicit are recorded; any other method is
		/// ignored. When the return type is the declaring class, the operator converts from its
		/// first parameter's type into this class. Otherwise it converts this class into the return
		/// type. For example, Implicit(int) returning this class adds an implicit from-cast of int.
		/// </summary>
		private void AddOperator(MethodInfo met)
		{
			bool isExplicit = false;

			if (met.Name.IndexOf("Explicit") != -1)
				isExplicit = true;
			else if (met.Name.IndexOf("Implicit") == -1)
				return;

			Type tRes = met.ReturnType;
			if (tRes == null)
				return;

			ParameterInfo[] arrPar = met.GetParameters();
			if (arrPar == null)
				return;
			if (arrPar.Length == 0)
				return;

			Type tArg = arrPar[0].ParameterType;
			if (tArg == null)
				return;

			bool isFrom = false;
			Type tLast = null;
			if (tRes == met.DeclaringType)
			{
				isFrom = true;
				tLast = tArg;
			}
			else
			{
				tLast = tRes;
			}

			CASTType oLastType = new CASTType(tLast);
			oLastType.InitParent = this;

			CastOper oCast = new CastOper(oLastType, isExplicit);

			if (isFrom)
			{
				if (m_arrFromCast == null) m_arrFromCast = new ArrayList();
				m_arrFromCast.Add(oCast);
			}
			else
			{
				if (m_arrToCast == null) m_arrToCast = new ArrayList();
				m_arrToCast.Add(oCast);
			}
		}

		/// <summary>
		/// Same rules as the reflection overload for Cecil methods; returns true only when an
		/// operator was added to one of the lists.
		/// </summary>
		private bool AddOperator(MethodDefinition met)
		{
			bool isExplicit = false;

			if (met.Name.IndexOf("Explicit") != -1)
				isExplicit = true;
			else if (met.Name.IndexOf("Implicit") == -1)
				return false;

			TypeReference tRes = met.ReturnType;
			if (tRes == null)
				return false;

			Mono.Collections.Generic.Collection<Mono.Cecil.ParameterDefinition> arrPar = met.Parameters;
			if (arrPar == null)
				return false;
			if (arrPar.Count == 0)
				return false;

			TypeReference tArg = arrPar[0].ParameterType;
			if (tArg == null)
				return false;

			bool isFrom = false;
			TypeReference tLast = null;
			if (tRes == met.DeclaringType)
			{
				isFrom = true;
				tLast = tArg;
			}
			else
			{
				tLast = tRes;
			}

			CASTType oLastType = new CASTType(tLast);
			oLastType.InitParent = this;

			CastOper oCast = new CastOper(oLastType, isExplicit);

			if (isFrom)
			{
				if (m_arrFromCast == null) m_arrFromCast = new ArrayList();
				m_arrFromCast.Add(oCast);
			}
			else
			{
				if (m_arrToCast == null) m_arrToCast = new ArrayList();
				m_arrToCast.Add(oCast);
			}
			
			return true;
		}

		/// <summary>
		/// FullLoad runs first so the from-cast list is filled before it is searched.
		/// </summary>
		public bool HasOperatorFrom(CASTType tp, CASTGenericContext context)
		{
			FullLoad();
			return HasOper(m_arrFromCast, tp, context);
		}

		/// <summary>
		/// FullLoad runs first so the to-cast list is filled before it is searched.
		/// </summary>
		public bool HasOperatorTo(CASTType tp, CASTGenericContext context)
		{
			FullLoad();
			return HasOper(m_arrToCast, tp, context);
		}
	}
}
