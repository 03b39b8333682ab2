/*
 * Checks a resolved class declaration and reports errors and warnings about its members, partial
 * merging, ordering and file-field layout. CheckTypes runs on the root of a partial group, which
 * holds the members that CombinePartial merged in. It checks procedures, properties, delegates,
 * hidden fields, interface realizations, abstract inheritance, constructor chains and the base
 * type, and recurses into nested classes. CompareTo orders class declarations field by field. The
 * IASTFileField members present the class as a GROUP field whose size is worked out from its base
 * class, its member fields and its dimensions, with the element size cached after the first
 * calculation.
 */
using System;
using System.Collections;

using ClarionCompilerFile;
using Clarion;

namespace ClarionCompiler.AST
{
    public partial class CASTClassDecl : CASTDeclaration, IASTFileField, IASTWithGenericParams
    {
        public bool CheckTypes()
        {
            // A class merged into another by CombinePartial is skipped and counts as passing,
            // because its members were combined into the root, which does the checking.
            if (PartialParent != null)
                return true;
            // Only the result of each member procedure's CheckTypes changes this flag; all other
            // problems found below are reported but leave the return value true.
            bool bMember = true;
            if (DeclarationsExists)
            {
                foreach (CASTDeclaration oDecl in Declarations.Items)
                {
                    if (oDecl is CASTProcedureDecl)
                    {
                        if (!((CASTProcedureDecl)oDecl).CheckTypes())
                        {
                            bMember = false;
                        }
                    }
                }
            }

            // Interfaces skip the implementation checks, so the interface realization and abstract
            // inheritance checks below also run only for classes that have members.
            if (!IsInterface && DeclarationsExists)
            {
                foreach (CASTDeclaration oDecl in Declarations.Items)
                {
                    if (oDecl is CASTPropertyDecl)
                    {
                        if (!((CASTPropertyDecl)oDecl).Auto)
                        {
                            CASTPropertyDecl oProp = (CASTPropertyDecl)oDecl;

                            // A non-auto, non-derived property with a resolved setter and no
                            // getter must be declared SetOnly, and one with a getter and no setter
                            // must be declared GetOnly; otherwise the matching error is reported.
                            if (!oProp.Derived)
                            {
                                if (oProp.GetResolvedSetter() != null && oProp.GetResolvedGetter() == null && !oProp.SetOnly)
                                    CError.Report(ErrorCode.ERR_SETONLY_PROPERTY, oProp.Pos, oProp.GetReportName(null));
                                if (oProp.GetResolvedGetter() != null && oProp.GetResolvedSetter() == null && !oProp.GetOnly)
                                    CError.Report(ErrorCode.ERR_GETONLY_PROPERTY, oProp.Pos, oProp.GetReportName(null));
                            }

                            // Every interface property this property realizes gets the same setter
                            // and getter check, at that interface property's position.
                            if (oProp.GetInterfaceProcs() != null)
                            {
                                foreach (CASTPropertyDecl oInt in oProp.GetInterfaceProcs().Values)
                                {
                                    if (oInt.GetResolvedSetter() != null && oInt.GetResolvedGetter() == null && !oInt.SetOnly)
                                        CError.Report(ErrorCode.ERR_SETONLY_PROPERTY, oInt.Pos, oInt.GetReportName(null));
                                    if (oInt.GetResolvedGetter() != null && oInt.GetResolvedSetter() == null && !oInt.GetOnly)
                                        CError.Report(ErrorCode.ERR_GETONLY_PROPERTY, oInt.Pos, oInt.GetReportName(null));
                                }
                            }
                        }
                    }

                    if (oDecl is CASTProcedureDecl)
                    {
                        if (!((CASTProcedureDecl)oDecl).Delegate)
                        {
                            CASTProcedureDecl oProc = (CASTProcedureDecl)oDecl;
                            string strMod = GetDeclModule();

                            // A procedure without a body is reported only when the class has no
                            // declaration module, the procedure is not a .NET DllImport and is not
                            // partial; abstract procedures are exempt.
                            if (!oProc.IsDefined() && strMod == null && !oProc.DllImportDotNet && !oProc.IsPartial())
                            {
                                if (!oProc.IsAbstract)
                                {
                                    // An explicit procedure without a body is reported directly.
                                    // An implicit or duplicate one is checked through the
                                    // interface procedures it stands for, unless it is implicitly
                                    // inherited, and each undefined one is reported.
                                    if (!oProc.Implicit && !oProc.Duplicate)
                                        CError.Report(ErrorCode.ERR_MEM_NOTIMPL, oProc.Pos, oProc.GetReportName(null));
                                    else
                                    {
                                        if (oProc.GetInterfaceProcs() != null && !oProc.ImplicitInherited)
                                        {
                                            foreach (CASTProcedureDecl oInt in oProc.GetInterfaceProcs().Values)
                                            {
                                                if (!oInt.IsDefined())
                                                {
                                                    // Uses the class position when the procedure has
                                                    // none, so the error still has a location.
                                                    CASTPosition oPos = oProc.Pos != null ? oProc.Pos : Pos;
                                                    CError.Report(ErrorCode.ERR_MEM_NOTIMPL, oPos, oInt.GetReportName(null));
                                                }
                                            }
                                        }
                                    }
                                }                         
                            }
                            else
                            {
                                // The procedure has a body or is otherwise exempt. bDefined stays
                                // true only if every interface procedure it maps to is defined.
                                bool bDefined = true;
                                if (oProc.GetInterfaceProcs() != null && !oProc.ImplicitInherited)
                                {
                                    foreach (CASTProcedureDecl oInt in oProc.GetInterfaceProcs().Values)
                                    {
                                        if (!oInt.IsDefined())
                                            bDefined = false;
                                    }
                                }
                                // When all mapped interface procedures are defined and the
                                // procedure resolved to an element, an implicit procedure is
                                // reported as not required at that element's position. For an
                                // explicit one, IntProc is cleared instead.
                                if (bDefined && oProc.ResolvedElement != null)
                                {
                                    if (oProc.Implicit)
                                        CError.Report(ErrorCode.ERR_MEM_IMPLNOTREQ, oProc.ResolvedElement.Pos, oProc.GetReportName(null, false));
                                    else
                                        oProc.IntProc = null;
                                }
                            }
                        }
                    }

                    if (oDecl is CASTProcedureDecl)
                    {
                        if (((CASTProcedureDecl)oDecl).Delegate)
                        {
                            CASTProcedureDecl oProc = (CASTProcedureDecl)oDecl;

                            // A delegate declaration must have no body; a defined one is an error.
                            if (oProc.IsDefined())
                                CError.Report(ErrorCode.ERR_DELEGATE_IMPL, oProc.Pos, oProc.FullName);
                        }
                    }

                    // A field is looked up by name in the base class. It hides a base member when
                    // the lookup finds anything that is not a private declaration. Example: the
                    // base has a public Count and the derived class declares Count without NEW,
                    // which gives WARN_HIDE_MEMBER. NEW on a field that hides nothing gives
                    // WARN_NEW_MEMBER.
                    if (oDecl is CASTVariableDecl && m_oParentType != null && m_oParentType.ClassDecl != null)
                    {
                        CASTElement oElem = m_oParentType.ClassDecl.Lookup(oDecl.Name, oDecl.NameUp, oDecl, EASTElementKind.MEMBERREF, null, null, null);
                        bool bHides = oElem != null && !(oElem is CASTDeclaration && (((CASTDeclaration)oElem).AccessModifier & EAccessModifier.PRIVATE) == EAccessModifier.PRIVATE);
                        if (bHides)
                        {
                            if (!oDecl.IsNew)
                                CWarning.Report(ErrorCode.WARN_HIDE_MEMBER, oDecl.Pos, oDecl.Name);
                        }
                        else if (oDecl.IsNew)
                            CWarning.Report(ErrorCode.WARN_NEW_MEMBER, oDecl.Pos, oDecl.Name);
                    }


                    // Nested classes are checked recursively, but their result is ignored, so it
                    // never affects bMember.
                    if (oDecl.IsClassDecl)
                    {
                        ((CASTClassDecl)oDecl).CheckTypes();
                    }
                }

                // Each realized interface member that needs a realization is checked. Properties
                // get the setter and getter pairing check. Other members are reported as not
                // implemented when nothing resolved to them, unless this class is a duplicate.
                foreach (CASTInterfaceRealization oInt in m_htIntRealizations.Values)
                {
                    foreach (CASTProcedureDecl oIntDecl in oInt.Declarations.Items)
                    {
                        if (oIntDecl.NeedRealization)
                        {
                            if (oIntDecl is CASTPropertyDecl && !((CASTPropertyDecl)oIntDecl).Auto)
                            {
                                CASTPropertyDecl oProp = (CASTPropertyDecl)oIntDecl;

                                if (oProp.GetResolvedSetter() != null && oProp.GetResolvedGetter() == null && !oProp.SetOnly)
                                    CError.Report(ErrorCode.ERR_SETONLY_PROPERTY, oProp.Pos, oProp.GetReportName(null));
                                if (oProp.GetResolvedGetter() != null && oProp.GetResolvedSetter() == null && !oProp.GetOnly)
                                    CError.Report(ErrorCode.ERR_GETONLY_PROPERTY, oProp.Pos, oProp.GetReportName(null));
                            }
                            else
                            {
                                if (oIntDecl.ResolvedElement == null && !Duplicate)
                                {
                                    CASTPosition oPos = oIntDecl.Pos != null ? oIntDecl.Pos : Pos;
                                    CError.Report(ErrorCode.ERR_MEM_NOTIMPL, oPos, oIntDecl.GetReportName(null));
                                }
                            }
                        }
                    }
                }

                // Groups are excluded from the abstract member check.
                if (!(this is CASTGroupDecl))
                {
                    if (Parent != null && Parent.ResolvedElement != null && Parent.ResolvedElement.IsClassDecl)
                    {
                        // A concrete class with an abstract base class must override every
                        // abstract procedure inherited along the base chain.
                        if (Parent.ClassDecl.IsAbstract && !IsAbstract)
                        {
                            // Used as a set keyed by procedure; the stored value is irrelevant.
                            // The loop walks from the direct base up through each ClassDecl.Parent
                            // until none is left.
                            Hashtable htAbstracts = new Hashtable();
                            for(CASTType oAbstract = Parent; oAbstract != null; oAbstract = oAbstract.ClassDecl.Parent)
                            {
                                if (oAbstract.ClassDecl.DeclarationsExists)
                                {
                                    foreach (CASTDeclaration oMem in oAbstract.ClassDecl.Declarations.Items)
                                    {
                                        if (oMem is CASTProcedureDecl)
                                        {
                                            if (((CASTProcedureDecl)oMem).IsAbstract)
                                                htAbstracts[oMem] = string.Empty;
                                        }
                                    }
                                }
                            }

                            if (DeclarationsExists)
                            {
                                // Each own procedure is constructed in a virtual generic context
                                // with virtual generic arguments, so that its parameters can be
                                // matched against the base class's generic signatures during
                                // lookup.
                                CASTGenericContext oContext = MakeVirtualContext();

                                foreach (CASTDeclaration oMem in Declarations.Items)
                                {
                                    if (oMem is CASTProcedureDecl)
                                    {
                                        CASTProcedureDecl oProc = (CASTProcedureDecl)oMem;
                                        CASTGenericArgCollection oVArgs = oProc.MakeVirtualArgs();
                                        CASTProcedureDecl oCProc = oProc.GetConstructed(oContext, oVArgs);
                                        CASTGenericContext oPContext = Parent.GetConstructed(oContext).MakeGenericContext();
                                        CASTProcedureDecl oPProc = (CASTProcedureDecl)Parent.ClassDecl.Lookup(oMem.Name, oMem.NameUp, oCProc, EASTElementKind.MEMBERREF, oCProc.Parameters, oPContext, oVArgs);
                                        if (oPProc != null && oPProc.IsAbstract)
                                        {
                                            // Only a Derived procedure counts as an override. A
                                            // found procedure is mapped back through OriginalProc
                                            // so that it can match the keys gathered from the base
                                            // declarations.
                                            if (((CASTProcedureDecl)oMem).Derived)
                                            {
                                                if (oPProc.OriginalProc != null)
                                                    oPProc = oPProc.OriginalProc;
                                                htAbstracts.Remove(oPProc);
                                            }
                                        }
                                    }
                                }
                            }

                            // Each abstract procedure that remains is looked up again from the
                            // direct base, and an error is reported only if the nearest match is
                            // still abstract. Example: A declares abstract F, abstract B overrides
                            // F, C derives from B. F stays in the set, but the lookup from B finds
                            // B.F, so nothing is reported.
                            foreach (CASTProcedureDecl oAbs in htAbstracts.Keys)
                            {
                                CASTProcedureDecl oMem = (CASTProcedureDecl)Parent.ClassDecl.Lookup(oAbs.Name, oAbs.NameUp, oAbs, EASTElementKind.MEMBERREF, oAbs.Parameters, null, null);
                                if (oMem.IsAbstract)
                                    CError.Report(ErrorCode.ERR_ABSTRACT_NOTIMPL, Pos, CASTType.GetReportName(FullName), oAbs.FullName);
                            }
                        }
                    }
                }
            }
            if (DeclarationsExists)
            {
                // Constructors are stored under m_strCTORup, either as a single procedure or as a
                // CASTProcedureList of overloads.
                if (Declarations.Contains(m_strCTORup))
                {
                    object oCTOR = Declarations[m_strCTORup];
                    Hashtable htCall = new Hashtable();

                    if (oCTOR is CASTProcedureDecl)
                        ((CASTProcedureDecl)oCTOR).CheckCtorChain(htCall, Pos);
                    else
                    {
                        CASTProcedureList arDecls = (CASTProcedureList)oCTOR;
                        foreach (CASTProcedureDecl oDecl in arDecls)
                        {
                            // The call table is cleared before each overload, so every constructor
                            // chain check starts empty.
                            htCall.Clear();
                            oDecl.CheckCtorChain(htCall, Pos);
                        }
                    }
                }
            }
            if (Parent != null && Parent.ResolvedDecl != null)
            {
                // Deriving from System.Enum, System.ValueType, System.Delegate or System.Array is
                // rejected, with names compared case-insensitively, as is a generic class whose
                // base inherits from the attribute class.
                if (Parent.ResolvedDecl.FullName.Equals("System.Enum", StringComparison.CurrentCultureIgnoreCase) ||
                    Parent.ResolvedDecl.FullName.Equals("System.ValueType", StringComparison.CurrentCultureIgnoreCase) ||
                    Parent.ResolvedDecl.FullName.Equals("System.Delegate", StringComparison.CurrentCultureIgnoreCase) ||
                    Parent.ResolvedDecl.FullName.Equals("System.Array", StringComparison.CurrentCultureIgnoreCase) ||
                    (IsGeneric && Parent.ClassDecl != null && Parent.ClassDecl.IsInheritedFrom(SystemAttributeClass)))
                {
                    CError.Report(ErrorCode.ERR_BAD_REF_PARENT, Parent.Pos, CASTType.GetReportName(FullName), Parent.ResolvedDecl.FullName);
                }
            }
            return bMember;
        }

        /// <summary>
        /// Merges another partial declaration into a single root. A class that is already part of a
        /// partial tree passes the request on to its root, so members always collect in the first
        /// class that was not yet merged.
        /// </summary>
        public void CombinePartial(CASTClassDecl oClass)
        {
            // if user is trying to make that class partial with itself, do nothing
            if (oClass.PartialParent == this || PartialParent == oClass)
                return;
            
            // if both classes already belong to a partial tree, just return
            if ((oClass.PartialParent != null &&  PartialParent != null))
                return;

            if (oClass.PartialParent != null)
            {
                oClass.PartialParent.CombinePartial(this);
                return;
            }
            if (PartialParent != null)
            {
                PartialParent.CombinePartial(oClass);
                return;
            }

            // A mismatch between interface and class is reported, but the merge still goes ahead.
            if (IsInterface != oClass.IsInterface)
                CError.Report(ErrorCode.ERR_MISMATCH_PARTIAL_CLASS, Pos, Name);
            oClass.PartialParent = this;
            // Full names are cleared because the merged class now belongs under this root.
            oClass.ClearFullNames();

            if (m_arrPartialParentTypes == null)
                m_arrPartialParentTypes = new ArrayList();

            // Each merged part's declared base type is recorded, so the root keeps the bases of
            // all parts.
            if (oClass.Parent != null)
                m_arrPartialParentTypes.Add(oClass.Parent);

            if (DeclarationsExists)
                Declarations.StoreState();
            if (oClass.DeclarationsExists)
                oClass.Declarations.StoreState();

            // A root without members gets an empty collection so that it can receive the other
            // part's members.
            if (!DeclarationsExists)
                Declarations = new CASTDeclarationCollection();
            Declarations.Combine(oClass.Declarations);

            // Attributes of the merged part are appended to the root's attributes, and the
            // collection is created on the first one.
            if (oClass.AttributesExists)
            {
                foreach (CASTAttribute oAttrib in oClass.Attributes)
                {
                    if (!AttributesExists)
                        Attributes = new CASTAttributeCollection();
                    Attributes.Add(oAttrib);
                }
            }

        }

        /// <summary>
        /// Returns -1 for anything that is not a class declaration. Otherwise the base comparison
        /// decides first, then the presence of a base type (a class with a base sorts before one
        /// without, since false sorts before true), then the base type, the members, the interface
        /// flag, TypeOnly and the dimension count.
        /// </summary>
        public override int CompareTo(object obj)
        {
            CASTClassDecl oElem = obj as CASTClassDecl;
            if (oElem == null)
                return -1;

            int iCompare = base.CompareTo(obj);
            if (iCompare != 0)
                return iCompare;

            if (Parent == null != (oElem.Parent == null))
                return (Parent == null).CompareTo(oElem.Parent == null);
            if (Parent != null)
            {
                iCompare = Parent.CompareTo(oElem.Parent);
                if (iCompare != 0)
                    return iCompare;
            }

            // compare members
            iCompare = Declarations.CompareTo(oElem.Declarations);
            if (iCompare != 0)
                return iCompare;

            // compare interface flags
            if (IsInterface != oElem.IsInterface)
                return IsInterface.CompareTo(oElem.IsInterface);

            if (TypeOnly != oElem.TypeOnly)
                return TypeOnly.CompareTo(oElem.TypeOnly);

            if (m_iDimensions != oElem.Dimensions)
                return m_iDimensions.CompareTo(oElem.Dimensions);

            return 0;
        }

        #region IASTFileField Members

        /// <summary>
        /// As a file field, a class is a GROUP with no picture, length, precision or RTL offset of
        /// its own. Its label is Name and its external name is ExtName.
        /// </summary>
        FieldType IASTFileField.GetType()
        {
            return FieldType.GROUP;
        }

        string IASTFileField.GetLabel()
        {
            return Name;
        }

        string IASTFileField.GetName()
        {
            return ExtName;
        }

        string IASTFileField.GetPict()
        {
            return null;
        }

        int IASTFileField.GetLength()
        {
            return 0;
        }

        int IASTFileField.GetPrecision()
        {
            return 0;
        }

        /// <summary>
        /// Each dimension expression must evaluate to a positive integer. Otherwise
        /// ERR_PARM_ONE_DIM is reported and 1 is used. Example: dimensions (3, n) with n not
        /// constant give [3, 1].
        /// </summary>
        int[] IASTFileField.GetDim()
        {
            if (DimensionsValues == null)
                return null;

            int[] aiDims = new int[DimensionsValues.Count];

            for (int i = 0; i < DimensionsValues.Count; i++)
            {
                CASTExpression oExpr = (CASTExpression)DimensionsValues[i];
                if (oExpr.IsEvaluatable() && oExpr.GetEvalInt32() > 0)
                {
                    aiDims[i] = oExpr.GetEvalInt32();
                }
                else
                {
                    CError.Report(ErrorCode.ERR_PARM_ONE_DIM, oExpr.Pos, new string[0]);
                    aiDims[i] = 1;
                }
            }

            return aiDims;
        }

        ICollection IASTFileField.GetFields()
        {
            ArrayList alFields = new ArrayList();

            // A non-record group with a base group lists the base group's direct field members
            // first, then its own. Only the direct base is included, not its ancestors.
            if (this is CASTGroupDecl && !((CASTGroupDecl)this).IsRecord && Parent != null)
            {
                CASTType oParent = Parent;
                CASTClassDecl oClass = oParent.ClassDecl;
                if (oClass != null && oClass is CASTGroupDecl)
                {
                    foreach (CASTDeclaration oDecl in oClass.Declarations.Items)
                    {
                        if (oDecl is IASTFileField)
                            alFields.Add(oDecl);
                    }
                }
            }

            if (DeclarationsExists)
            {
                foreach (CASTDeclaration oDecl in Declarations.Items)
                {
                    if (oDecl is IASTFileField)
                        alFields.Add(oDecl);
                }
            }

            return alFields;
        }

        int IASTFileField.GetOffset()
        {
            return m_iOffset;
        }
        int IASTFileField.GetRtlOffset()
        {
            return 0;
        }
        public void SetGroupOffset(int off)
        {
            m_iGroupOffset = off;
        }
        int IASTFileField.GetGroupOffset()
        {
            return m_iGroupOffset;
        }
        public void SetElemSize(int sz)
        {
            m_iElemSize = sz;
        }
        /// <summary>
        /// -1 marks the element size as not yet computed. The first call caches CalculateSize, and
        /// SetElemSize can preset or override the value.
        /// </summary>
        int IASTFileField.GetElemSize()
        {
            if (m_iElemSize == -1)
                m_iElemSize = CalculateSize();

            return m_iElemSize;
        }
        /// <summary>
        /// The element size is the base class's element size plus the full size of each member
        /// field. Example: base 8, a field of size 4 and a field of 10 elements of size 2 give 8 +
        /// 4 + 20 = 32.
        /// </summary>
        private int CalculateSize()
        {
            int iSize = 0;
            if (m_oParentType != null && m_oParentType.ResolvedElement != null && m_oParentType.ResolvedElement is CASTClassDecl)
            {
                IASTFileField oParent = (IASTFileField)m_oParentType.ResolvedElement;
                iSize = oParent.GetElemSize();
            }
            if (DeclarationsExists)
            {
                foreach (object oDecl in Declarations.Items)
                {
                    if (oDecl is IASTFileField)
                    {
                        iSize += ((IASTFileField)oDecl).GetSize();
                    }
                }
            }

            return iSize;
        }
        int IASTFileField.GetSize()
        {
            // GetDim is evaluated on every call, so dimension errors are reported again each time
            // the size is asked for.
            int[] aiDims = ((IASTFileField)this).GetDim();

            // An undimensioned class occupies one element.
            if (Dimensions == 0 || aiDims == null)
                return ((IASTFileField)this).GetElemSize();

            // The element count is the product of all dimensions. Example: dimensions [3, 4] with
            // element size 10 give 12 elements and size 120.
            int iElements = 1;
            foreach (int iDim in aiDims)
            {
                iElements = iElements * iDim;
            }

            int iSize = ((IASTFileField)this).GetElemSize() * iElements;

            return iSize;
        }

        #endregion

        #region casts
        /// <summary>
        /// Pairs a cast target type with whether the cast is explicit.
        /// </summary>
        private class CastOper
        {

            private CASTType m_type;
            private bool m_explicit;

            public CastOper(CASTType tp, bool bExplicit)
            {
                m_type = tp;
                m_explicit = bExplicit;
            }

            /// <summary>
            /// Forces the stored type to resolve before constructing it for the given generic
            /// context, so that the construction works on a resolved type.
            /// </summary>
            public CASTType GetType(CASTGenericContext context)
            {
                m_type.ForceResolve();
                CASTType oType = m_type.GetConstructed(context);
                return oType;
            }
            public bool IsExplicit
            {
                get
                {
                    return m_explicit;
                }
            }
        }
        #endregion

    }
}
