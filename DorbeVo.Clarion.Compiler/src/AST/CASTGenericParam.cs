/*
 * Models a generic parameter of a class or procedure and checks how it is used. A parameter is
 * built from parsed source, a reflected System.Type or a Cecil GenericParameter. Its
 * class/struct/new() attributes become EConstraints flags, and its type constraints go into a
 * CASTConstraintCollection. ForceResolve runs once: it validates names and constraints, drops
 * cyclic ones and fixes ParentType, which Lookup then uses for member search, with overloads from
 * interface constraints as fallback. CheckConstraints tests a type argument under a
 * CASTGenericContext, the param-to-type map defined below.
 */
namespace ClarionCompiler.AST
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Collections;
    using Clarion;
    using Mono.Cecil;

    /// <summary>
	/// Node to represent Generic Params - Generic Parameter
	/// examples: T in class MyClass(Of T)
	/// </summary>
	public class CASTGenericParam : CASTDeclaration
	{
        /// <summary>
        /// For a parameter from source, only position and name come from the parsed type;
        /// GenericAttributes stays None and no constraints are added here.
        /// </summary>
        public CASTGenericParam(CASTType oType)
        {
            Pos = oType.Pos;
            OriginalName = oType.Name;
            AccessModifier = EAccessModifier.PUBLIC;
        }

        public CASTGenericParam(System.Type param)
		{
			OriginalName = param.Name;
            // Attributes are set before the constraint loop because AddConstraint reads them to
            // skip the System.ValueType constraint of struct-constrained parameters.
            GenericAttributes = GenAttr(param.GenericParameterAttributes);
            Type[] arrConstr = param.GetGenericParameterConstraints();
            foreach (Type constr in arrConstr)
            {
                AddConstraint(constr);
            }
            AccessModifier = EAccessModifier.PUBLIC;
        }

        public CASTGenericParam(Mono.Cecil.GenericParameter param)
        {
            OriginalName = param.Name;
            // Same order as the reflection constructor: attributes first, so AddConstraintCecil
            // can drop the System.ValueType constraint.
            GenericAttributes = GenAttrCecil(param.Attributes);
            foreach (Mono.Cecil.GenericParameterConstraint constr in param.Constraints)
            {
                AddConstraintCecil(constr.ConstraintType);
            }
            AccessModifier = EAccessModifier.PUBLIC;
        }

		public override EDeclKind Kind
		{
			get { return EDeclKind.GenericParam; }
        }

        private bool m_bConstrInherited;
        public bool ConstrInherited
        {
            get { return m_bConstrInherited; }
            set { m_bConstrInherited = value; }
        }

        /// <summary>
        /// Wraps a reflected constraint as a CASTType whose parent is this parameter, creating the
        /// collection on first use. For a struct-constrained parameter, the System.ValueType
        /// constraint that .NET metadata lists with the struct attribute is skipped, so the
        /// ISVALTYPE flag alone stands for it.
        /// </summary>
        private void AddConstraint(Type constr)
        {
            if ((GenericAttributes & EConstraints.ISVALTYPE) == EConstraints.ISVALTYPE)
            {
                if (constr.FullName == "System.ValueType")
                {
                    return;
                }
            }

            CASTType tp = new CASTType(constr);
            tp.InitParent = this;
            if (!ConstraintsExists)
            {
                Constraints = new CASTConstraintCollection();
            }
            Constraints.Add(tp);
        }

        /// <summary>
        /// Maps reflection attribute flags onto EConstraints. A struct constraint sets DEFAULTCTOR
        /// as well as ISVALTYPE, so a struct-constrained parameter passed as an argument satisfies
        /// a new() check in CheckConstraints. Example:
        /// ReferenceTypeConstraint|DefaultConstructorConstraint gives CLASSTYPE|DEFAULTCTOR.
        /// </summary>
        private EConstraints GenAttr(System.Reflection.GenericParameterAttributes attrs)
        {
            EConstraints ret = EConstraints.None;

            if ((attrs & System.Reflection.GenericParameterAttributes.DefaultConstructorConstraint) 
                == System.Reflection.GenericParameterAttributes.DefaultConstructorConstraint)
            {
                ret |= EConstraints.DEFAULTCTOR;
            }
            if ((attrs & System.Reflection.GenericParameterAttributes.ReferenceTypeConstraint) 
                == System.Reflection.GenericParameterAttributes.ReferenceTypeConstraint)
            {
                ret |= EConstraints.CLASSTYPE;
            }
            if ((attrs & System.Reflection.GenericParameterAttributes.NotNullableValueTypeConstraint) 
                == System.Reflection.GenericParameterAttributes.NotNullableValueTypeConstraint)
            {
                ret |= EConstraints.DEFAULTCTOR;
                ret |= EConstraints.ISVALTYPE;
            }

            return ret;
        }

        /// <summary>
        /// Cecil counterpart of AddConstraint, with the same System.ValueType skip and lazy
        /// collection creation.
        /// </summary>
        private void AddConstraintCecil(Mono.Cecil.TypeReference constr)
        {
            if ((GenericAttributes & EConstraints.ISVALTYPE) == EConstraints.ISVALTYPE)
            {
                if (constr.FullName == "System.ValueType")
                {
                    return;
                }
            }

            CASTType tp = new CASTType(constr);
            tp.InitParent = this;
            if (!ConstraintsExists)
            {
                Constraints = new CASTConstraintCollection();
            }
            Constraints.Add(tp);
        }

        /// <summary>
        /// Cecil counterpart of GenAttr with the same mapping, including DEFAULTCTOR for struct.
        /// </summary>
        private EConstraints GenAttrCecil(Mono.Cecil.GenericParameterAttributes attrs)
        {
            EConstraints ret = EConstraints.None;

            if ((attrs & Mono.Cecil.GenericParameterAttributes.DefaultConstructorConstraint)
                == Mono.Cecil.GenericParameterAttributes.DefaultConstructorConstraint)
            {
                ret |= EConstraints.DEFAULTCTOR;
            }
            if ((attrs & Mono.Cecil.GenericParameterAttributes.ReferenceTypeConstraint)
                == Mono.Cecil.GenericParameterAttributes.ReferenceTypeConstraint)
            {
                ret |= EConstraints.CLASSTYPE;
            }
            if ((attrs & Mono.Cecil.GenericParameterAttributes.NotNullableValueTypeConstraint)
                == Mono.Cecil.GenericParameterAttributes.NotNullableValueTypeConstraint)
            {
                ret |= EConstraints.DEFAULTCTOR;
                ret |= EConstraints.ISVALTYPE;
            }

            return ret;
        }

		private EConstraints m_GenParamAttr;
		public EConstraints GenericAttributes
		{
			get { return m_GenParamAttr; }
			set { m_GenParamAttr = value; }
        }

        /// <summary>
        /// A parameter name may stand wherever a type is expected.
        /// </summary>
        public override bool CanBeUsedAsType()
        {
            return true;
        }

        /// <summary>
        /// False until Constraints is assigned; methods branch on this rather than on an empty
        /// collection.
        /// </summary>
        public bool ConstraintsExists
        {
            get { return (m_constrs != null); }
        }

        CASTConstraintCollection m_constrs;
        public CASTConstraintCollection Constraints
        {
            get { return m_constrs; }
            set { m_constrs = value; }
        }

        /// <summary>
        /// The context is keyed by parameter objects, so this finds the type bound to this
        /// parameter; an unbound parameter is not checked.
        /// </summary>
        public bool CheckConstraints(CASTGenericContext context)
        {
            CASTType tp = (CASTType)context[this];            
            if (tp != null)
            {
                CheckConstraints(tp, context);
            }

            return true;
        }

        /// <summary>
        /// Set by ForceResolve to the first non-interface class constraint, or else to
        /// System.ValueType or System.Object.
        /// </summary>
        CASTType m_ParentType;
        public CASTType ParentType
        {
            get { return m_ParentType; }
            set { m_ParentType = value; }
        }

        /// <summary>
        /// True when param is this parameter, or is reached by following constraints that are
        /// themselves generic parameters. Example: with T constrained by U and U by V,
        /// T.DependOn(V) goes T to U to V and returns true. Each visited parameter that has
        /// constraints is resolved first, which can already remove cyclic constraints from it.
        /// </summary>
        public bool DependOn(CASTGenericParam param)
        {
            if (this == param)
            {
                return true;
            }

            if (ConstraintsExists)
            {
                ForceResolve();
                foreach (CASTType tp in m_constrs)
                {
                    if (tp.InternalType == EClarType.GENERIC_PARAM)
                    {
                        CASTGenericParam curr = (CASTGenericParam)tp.ResolvedElement;
                        if (curr.DependOn(param))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Reports two kinds of name clash. One is a type with the same name in the scope around
        /// the owning declaration, checked only when that declaration is in the local assembly. The
        /// other is a generic parameter with the same name on any enclosing declaration further
        /// out.
        /// </summary>
        void CheckDbl()
        {
            CASTElement oScope, next;
            // ParentObject owns this parameter; starting from its parent skips the owner's own
            // parameter list, which holds this parameter.
            oScope = ParentObject.ParentObject;
            if (oScope != null && ParentObject is CASTDeclaration
                    && ((CASTDeclaration)ParentObject).IsLocalAssembly)
            {
                next = oScope.Lookup(Name, NameUp, this, EASTElementKind.TYPE, null, null, null);
                if (next != null)
                {
                    CError.Report(ErrorCode.GP_HAS_SAME_NAME_AS_MODULE_MEMBER, Pos, Name);
                }
            }
            while (oScope != null)
            {
                // The walk goes up to the outermost scope, checking every enclosing declaration
                // that has generic parameters.
                if (oScope is IASTWithGenericParams)
                {
                    IASTWithGenericParams withParams = (IASTWithGenericParams)oScope;
                    if (withParams.GenericParamsExists)
                    {
                        if (withParams.GenericParams.Contains(NameUp))
                        {
                            CError.Report(ErrorCode.GP_HAS_SAME_NAME_AS_OUTER_GP, Pos, Name);
                        }
                    }
                }
                oScope = oScope.ParentObject;
            }
        }

        public void ForceResolve()
        {
            // Resolved is set before any work, so the mutual calls between ForceResolve and
            // DependOn on cyclic constraints return early instead of recursing forever.
            if (Resolved)
            {
                return;
            }
            Resolved = true;
            CheckDbl();
            // class and struct together are reported, but resolution goes on.
            if ((GenericAttributes & EConstraints.CLASSTYPE) == EConstraints.CLASSTYPE && 
                (GenericAttributes & EConstraints.ISVALTYPE) == EConstraints.ISVALTYPE)
            {
                CError.Report(ErrorCode.GENPARAM_HAS_SAMATTR1, this.Pos, this.Name);
            }
            if (ConstraintsExists)
            {
                ArrayList arrRemove = new ArrayList();
                foreach (CASTType tp in m_constrs)
                {
                    tp.ForceResolve();
                    // A non-interface class constraint acts as the base. It may not be combined
                    // with class or struct, and may not be sealed or a value type. Only the first
                    // one becomes ParentType; any later one is reported.
                    if (tp.ClassDecl != null && !tp.ClassDecl.IsInterface)
                    {
                        if ((GenericAttributes & EConstraints.CLASSTYPE) == EConstraints.CLASSTYPE ||
                            (GenericAttributes & EConstraints.ISVALTYPE) == EConstraints.ISVALTYPE)
                        {
                            CError.Report(ErrorCode.GP_CONSTR_IS_CLASS_AND_TYPE,
                                tp.Pos, tp.GetReportName());
                        }
                        if (tp.ClassDecl.IsValueType || tp.ClassDecl.IsSealed)
                        {
                            CError.Report(ErrorCode.GP_CONSTR_IS_SEALED, tp.Pos, tp.GetReportName());
                        }
                        if (ParentType == null)
                        {
                            ParentType = tp;
                        }
                        else
                        {
                            CError.Report(ErrorCode.GP_CANNOT_DER_FROM_MORE_THAN_ONE_CLASS,
                                tp.Pos, tp.GetReportName(), Name);
                        }
                        if (ParentObject is CASTDeclaration)
                        {
                            // The constraint type must be at least as accessible as the owning
                            // declaration.
                            tp.TestLessAccessibleThan((CASTDeclaration)ParentObject, Pos, false);
                        }
                    }
                    else if (tp.InternalType == EClarType.GENERIC_PARAM)
                    {
                        // A constraint that is another parameter is reported if that parameter is
                        // struct-constrained, and dropped if it leads back here. Example: T
                        // constrained by U and U by T. Resolving T calls U.DependOn(T), which
                        // resolves U first; U finds that T depends on U, reports it and drops T.
                        // U.DependOn(T) then returns false, so only one constraint is removed.
                        CASTGenericParam constr = (CASTGenericParam)tp.ResolvedElement;
                        if ((constr.GenericAttributes & EConstraints.ISVALTYPE) == EConstraints.ISVALTYPE)
                        {
                            CError.Report(ErrorCode.GP_CONSTR_IS_SEALED, tp.Pos);
                        }
                        if (constr.DependOn(this))
                        {
                            arrRemove.Add(tp);
                            CError.Report(ErrorCode.GP_CONSTR_IS_DEPEND, tp.Pos, Name, constr.Name);
                        }
                    }
                }
                // Cyclic constraints are removed after the loop, not during it, so m_constrs is
                // not changed while being enumerated.
                foreach (CASTType tp in arrRemove)
                {
                    m_constrs.Remove(tp);
                }
            }
            // With no class constraint, the base is System.ValueType for struct-constrained
            // parameters and System.Object otherwise, so after resolution Lookup has a ParentType
            // to search.
            if (ParentType == null)
            {
            	CASTType objType;
                if ((GenericAttributes & EConstraints.ISVALTYPE) == EConstraints.ISVALTYPE)
                {
                    objType = new CASTType(typeof(System.ValueType));
                }
                else
                {
                    objType = new CASTType(typeof(Object));
                }
                objType.InitParent = this;
                objType.ForceResolve();
                ParentType = objType;
            }
        }

        // returns false if error
        public bool CheckConstraints(CASTType tp, CASTGenericContext context)
        {
            // Checks tp as the argument bound to this parameter: first each attribute, then each
            // type constraint built under context. Every failure is reported and makes the result
            // false, but checking goes on so all errors appear. A tp that resolves to no
            // declaration passes at once.
            ForceResolve();
            tp.ForceResolve();
            if (tp.ResolvedDecl == null)
            {
                return true;
            }
            bool bRetVal = true;
            // tp is GP too
            bool bIsGP = (tp.InternalType == EClarType.GENERIC_PARAM);
            CASTGenericParam tpConstr = null;
            if (bIsGP)
            {
                // When the argument is itself a generic parameter, its own attributes stand in
                // below for the properties of a concrete type.
                tpConstr = (CASTGenericParam)tp.ResolvedDecl;
            }
            // Names the owning class or procedure in the reports; it stays empty for any other
            // owner.
            string error = "";
            if (ParentObject is CASTClassDecl)
            {
                error = CASTType.GetReportName(((CASTClassDecl)ParentObject).FullName);
            }
            else if (ParentObject is CASTProcedureDecl)
            {
                error = ((CASTProcedureDecl)ParentObject).GetReportName(null);
            }
            if (m_GenParamAttr != EConstraints.None)
            {
                // class: a concrete argument fails if it is a value type; a parameter argument
                // fails unless it also has CLASSTYPE.
                if ((m_GenParamAttr & EConstraints.CLASSTYPE) == EConstraints.CLASSTYPE)
                {
                    if (((!bIsGP) && tp.IsValueType())
                        ||
                        (bIsGP && ((tpConstr.GenericAttributes & EConstraints.CLASSTYPE) != EConstraints.CLASSTYPE)))
                    {
                            CError.Report(ErrorCode.ARG_DOES_NOT_HAVE_CLASS_ATTR, tp.Pos, 
                                tp.GetReportName(), Name, error);
                            bRetVal = false;
                    }
                }
                // struct: a concrete argument must be a value type and must not be nullable, so an
                // argument for which IsNullable is true fails even though it is a value type. A
                // parameter argument needs ISVALTYPE.
                if ((m_GenParamAttr & EConstraints.ISVALTYPE) == EConstraints.ISVALTYPE)
                {
                    if (((!bIsGP) && (!tp.IsValueType() || tp.IsNullable())) ||
                        (bIsGP && ((tpConstr.GenericAttributes & EConstraints.ISVALTYPE) != EConstraints.ISVALTYPE)))
                    {
                        CError.Report(ErrorCode.ARG_DOES_NOT_HAVE_TYPE_ATTR, tp.Pos,
                            tp.GetReportName(), Name, error);
                        bRetVal = false;
                    }
                }
                // new(): a concrete class without a default constructor fails. A parameter
                // argument fails unless it has DEFAULTCTOR, which GenAttr and GenAttrCecil also
                // set for struct.
                if ((m_GenParamAttr & EConstraints.DEFAULTCTOR) == EConstraints.DEFAULTCTOR)
                {
                    if (tp.ClassDecl != null && !tp.ClassDecl.HasDefaultCtor())
                    {
                        CError.Report(ErrorCode.ARG_DOES_NOT_HAVE_DFLT_CTOR, tp.Pos,
                            tp.GetReportName(), Name, error);
                        bRetVal = false;
                    }
                    else if (bIsGP && ((tpConstr.GenericAttributes & EConstraints.DEFAULTCTOR) != EConstraints.DEFAULTCTOR))
                    {
                        CError.Report(ErrorCode.ARG_DOES_NOT_HAVE_DFLT_CTOR, tp.Pos,
                            tp.GetReportName(), Name, error);
                        bRetVal = false;
                    }
                }
            }

            if (ConstraintsExists)
            {
                foreach (CASTType tpConstrTp in m_constrs)
                {
                    tpConstrTp.ForceResolve();
                    // The constraint is built under context, so one that names other parameters is
                    // compared against their bound types.
                    CASTType actConstr = tpConstrTp.GetConstructed(context);
                    // When both sides have class declarations, the argument's class must inherit
                    // from the constraint's class, each judged in its own generic context. When
                    // only the constraint has one, a parameter argument is tested with
                    // CASTType.IsInheritedFrom; a concrete argument without a class declaration is
                    // not tested.
                    if (actConstr.ClassDecl != null &&
                        tp.ClassDecl != null)
                    {
                        if (!tp.ClassDecl.IsInheritedFrom(tp.MakeGenericContext(),
                                                actConstr.ClassDecl, actConstr.MakeGenericContext()))
                        {
                            CError.Report(ErrorCode.ARG_DOES_NOT_INHER_TYPE, tp.Pos, 
                                tp.GetReportName(), actConstr.GetReportName(), Name, error);
                            bRetVal = false;
                        }
                    }
                    else if (actConstr.ClassDecl != null)
                    {
                        if (bIsGP)
                        {
                            if (!tp.IsInheritedFrom(actConstr))
                            {
                                CError.Report(ErrorCode.ARG_DOES_NOT_INHER_TYPE, tp.Pos, 
                                    tp.GetReportName(), actConstr.GetReportName(), Name, error);
                                bRetVal = false;
                            }
                        }
                    }
                }
            }

            return bRetVal;
        }

		public override CASTElement Lookup(string strName, string strNameUp, CASTElement oToResolve, 
			EASTElementKind eKind, object oParams, CASTGenericContext context, CASTGenericArgCollection args)
        {
            // A member of a value of this parameter's type is looked up in ParentType's class,
            // under ParentType's generic context. The result is null when that base has no class
            // declaration.
            ForceResolve();
            if (ParentType == null)
            {
                return null;
            }

            if (ParentType.ClassDecl == null)
            {
                return null;
            }

            CASTElement retVal = ParentType.ClassDecl.Lookup(strName, strNameUp, oToResolve, eKind, 
                oParams, ParentType.MakeGenericContext(), args);
            
            // Look for overloads
            if (retVal == null && eKind == EASTElementKind.MEMBERREF)
            {
                // Only member references fall back to interface constraints. The overloads are
                // resolved if any is not Implicit, is resolved or is a delegate, or if the element
                // being resolved is a procedure declaration; otherwise the result stays null.
                CASTProcedureList colOverloaded = GetOverloaded(strName, args);

                if (colOverloaded != null)
                {
                    bool bHasRealImpl = false;
                    foreach (CASTProcedureDecl proc in colOverloaded)
                    {
                        bHasRealImpl |= (!proc.Implicit) || proc.ResolvedElement != null || proc.Delegate;
                    }
                    if (bHasRealImpl || oToResolve is CASTProcedureDecl)
                    {
                        retVal = colOverloaded.ResolveOverloaded(oParams, oToResolve, null);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Gathers the overloads named strName from each interface constraint, each in its own
        /// generic context, and merges them. Returns null when no interface constraint yields a
        /// list. Class constraints are not searched here, because Lookup already searched
        /// ParentType's class.
        /// </summary>
        public CASTProcedureList GetOverloaded(string strName, CASTGenericArgCollection parms)
        {
            bool bExternalOverloading = false;
            CASTProcedureList retVal = null;
            CASTProcedureList tmpList = null;
            
            // Hashtable that contains prototypes of already added procedures
            // ex: "MyProc(String, Integer, _Byte&_)"
            // It is used to avoid an adding an overload more then once
            Hashtable htUsed = new Hashtable();

            if (ConstraintsExists)
            {
                foreach (CASTType tp in m_constrs)
                {
                    if (tp.ClassDecl != null && tp.ClassDecl.IsInterface)
                    {
                        CASTGenericContext constrcontext = tp.MakeGenericContext();
                        tmpList = tp.ClassDecl.GetOverloaded(strName, constrcontext, parms, ref bExternalOverloading);
                        if (tmpList != null)
                        {
                            // The first non-null list is copied whole and its signatures are
                            // recorded. Later lists add only signatures not yet seen, so an
                            // overload declared by two interfaces appears once.
                            if (retVal == null)
                            {
                                retVal = new CASTProcedureList();
                                retVal.AddRange(tmpList);
                                foreach (CASTProcedureDecl proc in retVal)
                                {
                                    htUsed[proc.GetFullSignature()] = true;
                                }
                            }
                            else
                            {
                                foreach (CASTProcedureDecl proc in tmpList)
                                {
                                    string strProtoype = proc.GetFullSignature();
                                    if (!htUsed.Contains(strProtoype))
                                    {
                                        retVal.Add(proc);
                                        htUsed[strProtoype] = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }            

            return retVal;
        }

		public override void Cleanup() {}

		public override bool IsSignatureEqualTo(CASTDeclaration oDecl) { return false; }
	}
	
	/// <summary>
	/// A Collection of CASTGenericParam objects
	/// </summary>
	public class CASTGenericParamCollection : CASTDeclarationCollection
	{
		public override System.Type ElemType()
		{
			return typeof(CASTGenericParam);
        }

        public void ForceResolve()
        {
            // Resolves each parameter in order; resolving one can first resolve others it reaches
            // through its constraints.
            foreach (CASTGenericParam gp in Items)
            {
                gp.ForceResolve();
            }
        }
	}

    /// <summary>
    /// A Collection of CASTType objects
    /// </summary>
    public class CASTGenericArgCollection : CASTElementCollection
    {
        #region Virtual Implementations
        public override System.Type ElemType()
        {
            return typeof(CASTType);
        }
        #endregion
        /// <summary>
        /// Fills a new collection by passing each element to Add, in order.
        /// </summary>
        public override System.Object Clone()
        {
            CASTGenericArgCollection ret = new CASTGenericArgCollection();
            foreach (CASTType tp in this)
            {
                ret.Add(tp);
            }
            return ret;
        }
    }

    /// <summary>
    /// Maps each CASTGenericParam to the CASTType bound to it; constraint checks and constructed
    /// types read bindings from it.
    /// </summary>
    public class CASTGenericContext : Hashtable, System.ICloneable
    {
        public override System.Object Clone()
        {
            // Copies every key and value into a new context, so adding or rebinding entries in the
            // clone leaves this one unchanged.
            CASTGenericContext ret = new CASTGenericContext();
            foreach (DictionaryEntry kvp in this)
            {
                ret[kvp.Key] = kvp.Value;
            }
            return ret;
        }

        /// <summary>
        /// for comparison of generic params in <T>
        /// may be names of parameters in specialziation might not be identical.
        /// we have to compare contexts but not only keys (generic params) in hashtable
        /// </summary>

        public bool EqualTo(CASTGenericContext context)
        {
            if (context == null)
            {
                return false;
            }
            // With equal counts, finding every key of this context in the other means both hold
            // the same keys; the bound types are then compared with IsEqualTo(…, false). Example:
            // {T→Integer} against {T→Integer, U→String} fails on count.
            if (this.Count != context.Count)
            {
                return false;
            }
            foreach (CASTGenericParam param in Keys)
            {
                CASTType tp = (CASTType)this[param];
                CASTType tpContext = (CASTType)context[param];
                if (tpContext == null)
                {
                    return false;
                }
                if (!tp.IsEqualTo(tpContext, false))
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Keyed by DotNetName. A single entry is stored as a bare CASTType and becomes a
    /// CASTGenericInterfaceList when a second type shares the key, so readers must handle both
    /// forms.
    /// </summary>
    public class CASTGenericInterfaceCollection : Hashtable
    {
        /// <summary>
        /// Every added type in insertion order, including types that share a key.
        /// </summary>
        private List<CASTType> m_arrItems = new List<CASTType>();
        public void Add(CASTType tp)
        {
            string strKey = tp.DotNetName();
            object obj = this[strKey];
            if (obj == null)
            {
                this[strKey] = tp;
            }
            else if (obj is CASTType)
            {
                CASTGenericInterfaceList list = new CASTGenericInterfaceList();
                list.Add((CASTType)obj);
                list.Add(tp);
                this[strKey] = list;
            }
            else
            {
                ((CASTGenericInterfaceList)obj).Add(tp);
            }
            m_arrItems.Add(tp);
        }

        public CASTType Find(CASTType tp, CASTGenericContext context)
        {
            // Builds the stored type or types under context and returns the built type that
            // IsEqualTo(…, true) matches with tp, or null. The built type is returned, not the
            // stored one.
            object obj = this[tp.DotNetName()];
            if (obj == null)
            {
                return null;
            }
            if (obj is CASTType)
            {
                obj = ((CASTType)obj).GetConstructed(context);
                if (tp.IsEqualTo((CASTType)obj, true))
                {
                    return (CASTType)obj;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return ((CASTGenericInterfaceList)obj).Find(tp, context);
            }
        }

        public List<CASTType> Items
        {
            get { return m_arrItems; }
        }
    }

    public class CASTGenericInterfaceList : List<CASTType>
    {
        /// <summary>
        /// Returns the first stored type that, once built under context, equals tp; null if none
        /// does.
        /// </summary>
        public CASTType Find(CASTType tp, CASTGenericContext context)
        {
            foreach (CASTType tpCurr in this)
            {
                CASTType tpTmp = tpCurr.GetConstructed(context);
                if (tp.IsEqualTo(tpTmp, true))
                {
                    return tpTmp;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Node to represent Generic Params - Generic Type Placeholder
    /// examples: "type" in myVar = typeof(MyClass(Of Integer)).GetGenericArguments()[0]
    /// </summary>
    public class CASTInferType : CASTDeclaration
    {
        /// <summary>
        /// The type this placeholder stands for, assigned from outside; nothing is computed here.
        /// </summary>
        private CASTType m_Type;
        public CASTType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public override EDeclKind Kind
        {
            get { return EDeclKind.InferType; }
        }

        public override void Cleanup() { }

        public override bool IsSignatureEqualTo(CASTDeclaration oDecl) { return false; }
    }
}
