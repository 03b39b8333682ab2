/*
 * Models an expression node in the compiler's syntax tree: the shared base that concrete
 * expression kinds extend. GetExprType works out and caches the node's type from whatever element
 * its name resolved to. RequireReadAccess, RequireWriteAccess, RequireIntegralType and
 * CanBeTreatedAsReference use that type to report usage errors through CError and return whether
 * the use is valid. Boolean properties share the inherited m_iFlags bit set, and constant folding
 * runs through Evaluate, which returns the NotAValue sentinel unless a subclass overrides it.
 * ResolveNames marks a node as resolved, so a later call on the same node returns at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using Clarion;

namespace ClarionCompiler.AST
{
    public abstract class CASTExpression : CASTElement, ISubstitutable, ICloneable
    {
        /// <summary>
        /// Sentinel that Evaluate returns when no compile-time value exists; callers test for it by
        /// reference (oVal != NotAValue), so it must stay this one instance and is never thrown.
        /// </summary>
        public static object NotAValue = new Exception("<not a value>>");

        /// <summary>
        /// Set by the static constructor to the first loaded type matching "Clarion.RTLProcs",
        /// ignoring case; it stays null when no loaded assembly has that type.
        /// </summary>
        protected static Type m_oRTLProcs;
        /// <summary>
        /// Same lookup as m_oRTLProcs, but over reflection-only assemblies, so the two fields can
        /// hold different Type objects or be null independently.
        /// </summary>
        protected static Type m_oRTLProcsReflect;

        /// <summary>
        /// Cached result of GetExprType; null means not yet computed, and GetExprType fills it from
        /// m_oResolvedName only while it is null.
        /// </summary>
        protected CASTType m_oExprType = null; // is null at the beginning
        protected CASTElement m_oSubstitutedNR = null;
    
        /// <summary>
        /// Runs once per AppDomain before first use, so only assemblies already loaded at that
        /// moment are searched; the first match in each loop wins.
        /// </summary>
        static CASTExpression()
        {
            foreach (Assembly oAssembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // ClarionDevTool does not find it by GetType(qualifiedName) 
                Type oType = oAssembly.GetType("Clarion.RTLProcs", false, true);

                if (oType != null)
                {
                    m_oRTLProcs = oType;
                    break;
                }
            }

            foreach (Assembly oAssembly in AppDomain.CurrentDomain.ReflectionOnlyGetAssemblies())
            {
                // ClarionDevTool does not find it by GetType(qualifiedName) 
                Type oType = oAssembly.GetType("Clarion.RTLProcs", false, true);

                if (oType != null)
                {
                    m_oRTLProcsReflect = oType;
                    break;
                }
            }
        }

        /// <summary>
        /// Used as the name in the ERR_MustBeValueOfType report raised by GetExprType.
        /// </summary>
        public abstract string ExprName
        {
            get;
        }

        public abstract EExprKind Kind
        {
            get;
        }

        public abstract string ToString(List<ASTQueryClause> oParams);


        #region ISubstitutable Members
        /// <summary>
        /// Turns the node into a literal: the string is wrapped in a CASTPrimitiveExpr at this
        /// node's position and stored as the resolved name, and the HasReportData flag is set.
        /// </summary>
        public void Substitute(string val)
        {
            HasReportData = true;

            CASTPrimitiveExpr oValue = new CASTPrimitiveExpr(val, Pos);
            m_oResolvedName = oValue;
        }

        #endregion

        /// <summary>
        /// True only when a subclass overrides GenericArgs; the base getter always returns null.
        /// </summary>
        public bool GenericArgsExists
        {
            get { return GenericArgs != null; }
        }

        /// <summary>
        /// The base getter returns null and the setter discards its value, so a subclass that
        /// stores arguments has to override both.
        /// </summary>
        public virtual CASTGenericArgCollection GenericArgs
        {
            // if overloading setter (and getter) then this should be set to an initial empty value in the constructor
            get { return null; }
            set { }
        }

        public virtual CASTGenericContext GenericContext
        {
            // if overloading setter (and getter) then this should be set to an initial empty value in the constructor
            get { return null; }
            set { }
        }

		/// <summary>
		/// Each flag property below keeps its value in one bit of the inherited m_iFlags; setting
		/// to true ORs the bit in, false masks it out, and other bits are left untouched.
		/// </summary>
		public virtual bool IsArrayParams
		{
			get { return (m_iFlags & EState.IsArrayParams) != 0; }
			set
			{
				if (value)
					m_iFlags |= EState.IsArrayParams;
				else
					m_iFlags &= ~EState.IsArrayParams;
			}
		}
        
        /// <summary>
        /// Stored in the EState.Abstract bit, so it reads and writes the same bit as anything else
        /// in m_iFlags that uses EState.Abstract.
        /// </summary>
        public virtual bool IsAnonymous
		{
			get { return (m_iFlags & EState.Abstract) != 0; }
			set
			{
				if (value)
					m_iFlags |= EState.Abstract;
				else
					m_iFlags &= ~EState.Abstract;
			}
		}
        
        /// <summary>
        /// Stored in the EState.DllImportModule bit of m_iFlags.
        /// </summary>
        public virtual bool IsExtension
		{
            get { return (m_iFlags & EState.DllImportModule) != 0; }
			set
			{
				if (value)
					m_iFlags |= EState.DllImportModule;
				else
					m_iFlags &= ~EState.DllImportModule;
			}
		}

        public virtual bool IsInferred
		{
			get { return (m_iFlags & EState.Inferred) != 0; }
			set
			{
				if (value)
					m_iFlags |= EState.Inferred;
				else
					m_iFlags &= ~EState.Inferred;
			}
		}

        public virtual bool IsOutArg
		{
			get { return (m_iFlags & EState.OutArg) != 0; }
			set
			{
				if (value)
					m_iFlags |= EState.OutArg;
				else
					m_iFlags &= ~EState.OutArg;
			}
		}

        public virtual bool IsNeedEncoding
		{
			get { return (m_iFlags & EState.NeedEncoding) != 0; }
			set
			{
				if (value)
					m_iFlags |= EState.NeedEncoding;
				else
					m_iFlags &= ~EState.NeedEncoding;
			}
		}

		/// <summary>
		/// Any result other than the NotAValue instance counts, including null, so an unresolved
		/// expression whose Evaluate returns null still reports true.
		/// </summary>
		public bool IsEvaluatable()
		{
			object oVal = Evaluate(); // unresolved expression can return null

			return (oVal!=NotAValue);
		}

		/// <summary>
		/// A boxed Int32 is unboxed directly; any other result, such as a boxed short or long, goes
		/// through RTLSupport.CastObjectToInt.
		/// </summary>
		public int GetEvalInt32()
		{
            object oVal = Evaluate();

			if (oVal is Int32)
				return (int)oVal;

			return RTLSupport.CastObjectToInt(oVal); // throws an exception if not a value type
		}

        public override CASTElement SubstitutedNR
        {
            get { return m_oSubstitutedNR; }
            set { m_oSubstitutedNR = value; }
        }

        /// <summary>
        /// Same as Evaluate(), which starts from a fresh, empty Hashtable.
        /// </summary>
        public object GetEval()
        {
            return Evaluate();
        }

        /// <summary>
        /// Stored in the EState.GlobalPrivate bit of m_iFlags.
        /// </summary>
        public bool RefToDelegate
        {
            get { return (m_iFlags & EState.GlobalPrivate) != 0; }
            set
            {
                if (value)
                    m_iFlags |= EState.GlobalPrivate;
                else
                    m_iFlags &= ~EState.GlobalPrivate;
            }
        }

        /// <summary>
        /// Stored in the EState.IsOem bit; Substitute sets it.
        /// </summary>
        public bool HasReportData
        {
            get { return (m_iFlags & EState.IsOem) != 0; }
            set
            {
                if (value)
                    m_iFlags |= EState.IsOem;
                else
                    m_iFlags &= ~EState.IsOem;
            }
        }

        /// <summary>
        /// Stores an UNKNOWN type rather than null, so GetExprType then returns that type and no
        /// longer derives one from the resolved name.
        /// </summary>
        public void SetExprTypeNull()
        {
            m_oExprType = new CASTType(EClarType.UNKNOWN);
        }
		public void SetExprType(CASTType tp)
		{
			m_oExprType = tp;
		}
		/// <summary>
		/// Lazily derives the type from m_oResolvedName by trying the element kinds in order; the
		/// first match wins and its result is cached, but a null outcome is retried on each call.
		/// Every derived type gets this node's Pos.
		/// </summary>
		public virtual CASTType GetExprType()
		{
			if (m_oExprType == null && m_oResolvedName != null) 
			{
				if (m_oResolvedName is CASTVariableDecl)
				{
					CASTVariableDecl oVariableDecl = (CASTVariableDecl)m_oResolvedName;

                    // A VAR declaration reports ERR_MustBeValueOfType and still uses the declared
                    // type, so callers receive a type even after the error.
                    if (oVariableDecl.Type.InternalType == EClarType.VAR)
                    {
                        // the resulting type of an expression, for example generic constructor
                        CError.Report(ErrorCode.ERR_MustBeValueOfType, Pos, ExprName);
                        m_oExprType = oVariableDecl.Type;
                    }
                    else
					    m_oExprType = oVariableDecl.Type.GetConstructed(GenericContext);
				}
                else
				if (m_oResolvedName is CASTParameterDecl)
				{
                    CASTParameterDecl oParamDecl = (CASTParameterDecl)m_oResolvedName;
                    m_oExprType = oParamDecl.Type;
                    // For an inferred parameter type, the inferred type is cloned, given the
                    // parameter's own Dimensions and ExtDims, and then AddDims is called with the
                    // clone's original ones, so both sets of dimensions are passed on.
                    if (m_oExprType.InternalType == EClarType.INFER_TYPE)
                    {
                        CASTType oNewType = (CASTType)((CASTInferType) m_oExprType.ResolvedElement).Type.Clone();
                        int iDims = oNewType.Dimensions;
                        int[] aExtDims = oNewType.ExtDims;

                        oNewType.Dimensions = m_oExprType.Dimensions;
                        oNewType.ExtDims = m_oExprType.ExtDims;
                        oNewType.AddDims(iDims, aExtDims);

                        m_oExprType = oNewType;
                    }
				}
                else
                if (m_oResolvedName.IsClassDecl)
                {
                    // A class name yields a read-write CLASS type carrying the class's own
                    // Dimensions.
                    m_oExprType = new CASTType(EClarType.CLASS, (CASTClassDecl)m_oResolvedName, ERWAccess.READWRITE, false, ((CASTClassDecl)m_oResolvedName).Dimensions);
                    if (GenericArgsExists)
                    {
                        m_oExprType.GenericArgs = GenericArgs;
                        
                        // skip this if CASTType is not the final type of the expression
                        if (!(this is CASTMemberReferenceExpr))
                            m_oExprType.CheckConstraints();
                    }
                }
                else
                if (m_oResolvedName is CASTGenericParam)
				{
                    CASTGenericParam oGParam = (CASTGenericParam)m_oResolvedName;
                    m_oExprType = CASTDeclaration.MakeVirtualType(oGParam);
				}
				else
				if (m_oResolvedName is CASTEnumDecl)
				{
					m_oExprType = new CASTType(EClarType.ENUM, (CASTDeclaration)m_oResolvedName, ERWAccess.READONLY, false, 0);
				}
                else
                if (m_oResolvedName is CASTEnumItem)
                {
                    // An enum item is typed by its parent enum declaration, the same way a direct
                    // enum reference is typed at the branch above.
                    m_oExprType = new CASTType(EClarType.ENUM, (CASTDeclaration)m_oResolvedName.ParentObject, ERWAccess.READONLY, false, 0);
                }
                else
				if (m_oResolvedName is CASTProcOrDelegate)
				{
                    CASTProcOrDelegate oProc = (CASTProcOrDelegate)m_oResolvedName;
                    if (oProc.Proc != null && oProc.Proc.ReturnType != null)
                    {
                        m_oExprType = (CASTType)oProc.Proc.ReturnType.Clone();
                    }
                    else
                    {
                        m_oExprType = new CASTType(EClarType.PROCEDURE, null, ERWAccess.NONE, false, 0);
                    }

				    // The procedure-or-delegate candidates are copied onto the type, in both the
				    // return-type case and the PROCEDURE fallback.
				    m_oExprType.DelegateCandidates = oProc.Delegates;
				}
				else
				if (m_oResolvedName is CASTProcedureDecl)
				{
                    CASTProcedureDecl oProc = (CASTProcedureDecl)m_oResolvedName;
                    CASTType oReturnType = oProc.ReturnType;
                    if (oReturnType != null)
                    {
                        // As in the branch above, the return type is cloned so setting Pos below
                        // does not change the declaration's return type object.
                        m_oExprType = (CASTType)oProc.ReturnType.Clone();
                    }
                    else
                    {
                        m_oExprType = new CASTType(EClarType.PROCEDURE, null, ERWAccess.NONE, false, 0);
                    }
				}
				else
					m_oExprType = null;

                if (m_oExprType != null)
                {
                    // Runs only when a branch produced a type, so a null result has no position to
                    // set.
                    m_oExprType.Pos = Pos;
                }
			}

			return m_oExprType;
		}

        /// <summary>
        /// True only when the resolved element is a class declaration that is type-only or an
        /// interface.
        /// </summary>
        public virtual bool IsTypeOnly()
		{
			if (ResolvedElement == null || !(ResolvedElement is CASTClassDecl))
				return false;

			return ((CASTClassDecl)ResolvedElement).IsTypeOnlyOrInterface();
		}

        /// <summary>
        /// Checks every rule in turn and reports each failure, so one call can report several
        /// errors; the result is false if any check failed. Pass bCanBeType as true where a type
        /// name is acceptable.
        /// </summary>
        public bool RequireReadAccess(bool bCanBeType)
        {
            bool bResult = true;
            CASTType oExprType = GetExprType();

            // A procedure-or-delegate group is exempt, so a PROCEDURE type with access NONE does
            // not count as unreadable here.
            if (oExprType != null && (oExprType.Access == ERWAccess.NONE || oExprType.Access == ERWAccess.WRITEONLY || oExprType.InternalType == EClarType.VOID) && !(ResolvedElement is CASTProcOrDelegate))
            {
                if (ResolvedElement is CASTIndexerDecl)
                    CError.Report(ErrorCode.ERR_IndexerCannotBeRead, Pos, CASTType.GetReportName(((CASTClassDecl)ResolvedElement.ParentObject).FullName));
                else if (ResolvedElement is CASTPropertyDecl)
                    CError.Report(ErrorCode.ERR_PropertyCannotBeRead, Pos, ((CASTPropertyDecl)ResolvedElement).FullName);
                else
                    CError.Report(ErrorCode.ERR_MemberCannotBeRead, Pos);

                bResult = false;
            }

            // The false argument asks IsAccessiblePropBy for the read side, from OwnerClass.
            if (ResolvedElement is CASTPropertyDecl && !((CASTPropertyDecl)ResolvedElement).IsAccessiblePropBy(OwnerClass, false))
            {
                bResult &= false;

                if (ResolvedElement is CASTIndexerDecl)
                    CError.Report(ErrorCode.ERR_IndexerCannotBeRead, Pos, CASTType.GetReportName(((CASTClassDecl)ResolvedElement.ParentObject).FullName));
                else if (ResolvedElement is CASTPropertyDecl)
                    CError.Report(ErrorCode.ERR_PropertyCannotBeRead, Pos, ((CASTPropertyDecl)ResolvedElement).FullName);
            }

            // When a value is required, enums, generic parameters, delegate procedure types, and
            // type-only or interface classes are rejected because they name types.
            if (!bCanBeType && ResolvedElement != null && (ResolvedElement is CASTEnumDecl || ResolvedElement is CASTGenericParam || (ResolvedElement is CASTProcedureDecl && ((CASTProcedureDecl)ResolvedElement).Delegate) ||
                (ResolvedElement is CASTProcOrDelegate && ((CASTProcOrDelegate)ResolvedElement).Proc != null && ((CASTProcOrDelegate)ResolvedElement).Proc.Delegate) || IsTypeOnly()))
            {
                CError.Report(ErrorCode.ERR_ExprRequiredNotType, Pos);
                bResult = false;
            }

            if (ResolvedElement != null && ResolvedElement is CASTNamespace)
            {
                CError.Report(ErrorCode.ERR_NYI, Pos);
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Errors on SELF or PARENT references to classes skip the access checks, since those
        /// checks run only while bResult is still true; the namespace check at the end always runs.
        /// </summary>
        public bool RequireWriteAccess()
        {
            bool bResult = true;

            // SELF is allowed as a write target only when it resolves to a struct.
            if (this is CASTSelfReferenceExpr && ResolvedElement != null && ResolvedElement.IsClassDecl && !(ResolvedElement is CASTStructDecl))
            {
                CError.Report(ErrorCode.ERR_SelfMustBeNotRef, Pos);
                bResult = false;
            }
            if (this is CASTParentReferenceExpr && ResolvedElement != null && ResolvedElement.IsClassDecl)
            {
                CError.Report(ErrorCode.ERR_ParentMustBeNotRef, Pos);
                bResult = false;
            }
    
            CASTType oExprType = GetExprType();

            if (bResult && oExprType != null)
            {
                // Each later check in this block still runs after this one fails, but the
                // type-name check at the bottom needs bResult still true.
                if (oExprType.Access == ERWAccess.READONLY || oExprType.Access == ERWAccess.NONE)
                {
                    bResult = false;

                    if (ResolvedElement is CASTIndexerDecl)
                        CError.Report(ErrorCode.ERR_IndexerCannotBeWritten, Pos, ((CASTClassDecl)ResolvedElement.ParentObject).FullName);
                    else if (ResolvedElement is CASTPropertyDecl)
                        CError.Report(ErrorCode.ERR_PropertyCannotBeWritten, Pos, ((CASTPropertyDecl)ResolvedElement).FullName);
                    else
                        CError.Report(ErrorCode.ERR_MemberCannotBeWritten, Pos);
                }

                if (ResolvedElement is CASTPropertyDecl && !((CASTPropertyDecl)ResolvedElement).IsAccessiblePropBy(OwnerClass, true))
                {
                    bResult &= false;

                    if (ResolvedElement is CASTIndexerDecl)
                        CError.Report(ErrorCode.ERR_IndexerCannotBeWritten, Pos, ((CASTClassDecl)ResolvedElement.ParentObject).FullName);
                    else if (ResolvedElement is CASTPropertyDecl)
                        CError.Report(ErrorCode.ERR_PropertyCannotBeWritten, Pos, ((CASTPropertyDecl)ResolvedElement).FullName);
                }

                // SELF and PARENT are excluded here because they were already handled at the top
                // of the method.
                if (bResult && 
                    (ResolvedElement is CASTEnumDecl || ResolvedElement is CASTProcedureDecl && ((CASTProcedureDecl)ResolvedElement).Delegate ||
                    (ResolvedElement != null && ResolvedElement.IsClassDecl && ((CASTClassDecl)ResolvedElement).IsTypeOnlyOrInterface() &&
                    !(this is CASTSelfReferenceExpr) && !(this is CASTParentReferenceExpr))))
                {
                    bResult = false;
                    CError.Report(ErrorCode.ERR_ExprMustBeVariable, Pos);
                }
            }

            if (ResolvedElement != null && ResolvedElement is CASTNamespace)
            {
                CError.Report(ErrorCode.ERR_NYI, Pos);
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Returns false without reporting its own error when the type is missing or ResolvedOrNull
        /// is false. RequireReadAccess may report errors, and strType fills the ERR_TypeNotIntegral
        /// message.
        /// </summary>
        public bool RequireIntegralType(string strType)
        {
            CASTType oType = GetExprType();

            if (oType == null || !oType.ResolvedOrNull() || !RequireReadAccess(false))
                return false;

            if (!oType.HoldsIntegral())
            {
                CError.Report(ErrorCode.ERR_TypeNotIntegral, Pos, oType.GetTypeName(), strType);
                return false;
            }

            return true;
        }
        
        public virtual void CheckNonLocalVar()
        {
        }

		/// <summary>
		/// Returns at once when a resolved name exists, so Substitute's literal and earlier results
		/// are kept.
		/// </summary>
		public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
		{
			if (m_oResolvedName != null)
				return this;

			base.ResolveNames(oParent, oOwnerClass, oParams);

            if (GenericArgsExists)
            {
                // resolve all generic args in oOwnerClass - context
                foreach (CASTType oArg in GenericArgs)
                    oArg.ResolveNames(this, oOwnerClass, oParams);
            }
            
            // Marks the node as resolved to itself, which makes later ResolveNames calls return at
            // once.
            m_oResolvedName = this;

			return this;
		}

        /// <summary>
        /// Only applies to non-array value-type classes that cannot already take a reference; every
        /// other type counts as referenceable. Without bTestOnly, a successful object creation is
        /// marked as referenced and a failed one reported; with it nothing is marked or reported.
        /// </summary>
        public bool CanBeTreatedAsReference(bool bTestOnly)
        {
            bool bResult = true;
            CASTType oType = GetExprType();

            // Only a non-array, value-type class that is not already reference-assignable is
            // checked; delegate, NULL and procedure-declaration types and everything else keep the
            // default true.
            if (oType != null && oType.ResolvedElement != null && !(oType.ResolvedElement is CASTProcedureDecl) &&
                oType.Dimensions <= 0 && oType.ResolvedElement != null && oType.ResolvedElement.IsClassDecl && oType.ClassDecl.IsValueType &&
                !oType.IsRefAssignable && oType.InternalType != EClarType.DELEGATE && oType.InternalType != EClarType.NULL)
            {
                if (this is CASTObjectCreateExpr)
                {
                    CASTObjectCreateExpr oInstExpr = (CASTObjectCreateExpr)this;

                    // The created type is checked against itself to see whether it can take a
                    // reference.
                    bResult = oInstExpr.Type.CanReceiveRef(oInstExpr.Type);

                    if (!bTestOnly)
                    {
                        if (bResult)
                            oInstExpr.Referenced = true;
                        else
                            CError.Report(ErrorCode.ERR_ExprNotReferenceable, Pos);
                    }
                }
                else if (ResolvedElement is IASTNamedObjectDecl)
                {
                    // MarkReferencedObject receives bTestOnly, so it handles the marking and
                    // reporting for named objects.
                    bResult = CASTType.MarkReferencedObject(ResolvedElement, Pos, bTestOnly);
                }
                else if (ResolvedElement is CASTWithIndicesExpr && ((CASTWithIndicesExpr)ResolvedElement).Expr.GetExprType().Dimensions > 0 &&
                    oType.Access == ERWAccess.READWRITE)
                {
                    // if resolved to array (and writable) then this can be treated as my reference
                    // if array of references only, than any access is allowed
                    bResult = true;
                }
                else
                {
                    // Any other expression of such a type is not referenceable; it is reported
                    // only outside test mode.
                    bResult = false;

                    if (!bTestOnly)
                        CError.Report(ErrorCode.ERR_ExprNotReferenceable, Pos);
                }
            }

            return bResult;
        }

        public virtual string GetFEQName()
		{
			return null;
		}

        public virtual string GetErrorLogName()
        {
            return null;
        }

        /// <summary>
        /// Returns 0 unless a subclass overrides it.
        /// </summary>
        public virtual int GetOffset()
		{
			return 0;
		}

        public virtual int GetGroupOffset()
        {
            return 0;
        }

		/// <summary>
		/// The base returns NotAValue; subclasses that can fold to a constant override this and get
		/// the htPath table from the caller.
		/// </summary>
		public virtual object Evaluate(Hashtable htPath)
		{
            return NotAValue;
		}

		public object Evaluate()
		{
			return Evaluate(new Hashtable());
		}

        /// <summary>
        /// MemberwiseClone makes a shallow copy: m_iFlags bits are copied, while the cached type,
        /// the resolved name and other reference fields are shared with the original.
        /// </summary>
        public virtual object Clone()
        {
            CASTExpression oExpr = (CASTExpression)MemberwiseClone();

            return oExpr;
        }
    }
}
