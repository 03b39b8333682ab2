/*
 * Represents a member access (a target expression, a dot and a member name, optionally with
 * generic arguments) as a node of the Clarion syntax tree and gives it meaning. ResolveNames
 * resolves the target first, then chooses the scope to search: the target's type, a class, enum,
 * enum item or namespace, or the built-in ARRAY type when the target has dimensions. It looks the
 * name up there, tries extension procedures as a fallback, and then applies static/instance,
 * operator, event, constructor and protection checks, clearing the resolved member after most
 * errors it reports. For members reached through a containing or inherited node, it can also
 * insert synthetic member-reference nodes between itself and its target. GetExprType, Evaluate,
 * the offset methods and the naming methods all read the resolved element or target, so they are
 * meaningful only after resolution; CloneBasedOn copies an already resolved chain to a new
 * position.
 */
using System;

using System.Collections;
using System.Collections.Generic;

using ClarionCompilerFile;
using Clarion;


namespace ClarionCompiler.AST
{
    /// <summary>
    /// This class contains member reference expressions.
    /// </summary>
    public class CASTMemberReferenceExpr : CASTExpression
    {
        /// <summary>
        /// Expression left of the dot; the name-only constructor leaves it null, and ExprName,
        /// ToString, CheckNonLocalVar and ResolveNames read it without a null check, so it must be
        /// assigned first. Setting it through TargetObject also links the target back to this node.
        /// </summary>
        private CASTExpression m_oTarget;
        /// <summary>
        /// Member name as written; a backtick marks a generic arity suffix that ToString strips,
        /// and ResolveNames passes both this form and its upper-case ID form to Lookup.
        /// </summary>
        private string m_strMemberName;
        private string m_strSREName;
		/// <summary>
		/// Generic arguments written on the member itself; passed to Lookup and LookupExtension,
		/// and appended after the target type's arguments in GetExprType.
		/// </summary>
		private CASTGenericArgCollection m_GenericArgs;
		/// <summary>
		/// Built from the target's expression type during ResolveNames and passed to Lookup; Clone
		/// copies it.
		/// </summary>
		private CASTGenericContext m_GenContext;

        /// <summary>
        /// Constructor for this class.
        /// </summary>
        public CASTMemberReferenceExpr(string strMemberName, CASTPosition oPos)
        {
            // Leaves the target null; TargetObject must be set before the node is resolved or
            // printed.
            m_strMemberName = strMemberName;
            Pos = oPos;
        }

        public CASTMemberReferenceExpr(CASTExpression oTarget, string strMemberName, CASTPosition oPos)
        {            
            m_strMemberName = strMemberName;
            Pos = oPos;
            // Goes through the property rather than the field so the target's InitParent points at
            // this node.
            TargetObject = oTarget;
        }

        /// <summary>
        /// Returns EExprKind.MemberReference for this class.
        /// </summary>
        public override EExprKind Kind { get { return EExprKind.MemberReference; } }

        /// <summary>
        /// A static declaration reached through a self reference stops the check here. Every other
        /// case is delegated to the target, so in a chain a.b.c the check walks inward to the
        /// innermost target. ResolveNames calls this on the arguments of a constructor call.
        /// </summary>
        public override void CheckNonLocalVar()
        {
            if (m_oTarget is CASTSelfReferenceExpr &&
                ResolvedElement is CASTDeclaration && ((CASTDeclaration)ResolvedElement).IsStatic)
                return;
            else 
                m_oTarget.CheckNonLocalVar();
        }

		/// <summary>
		/// Stored as given; ToString casts each entry to CASTType, so every entry is expected to be
		/// a type.
		/// </summary>
		public override CASTGenericArgCollection GenericArgs
		{
			get { return m_GenericArgs; }
			set { m_GenericArgs = value; }
		}

		public override CASTGenericContext GenericContext
		{
			get { return m_GenContext; }
			set { m_GenContext = value; }
		}


        /// <summary>
        /// The target object (only meaningful for member reference and deref expressions).
        /// </summary>
        public CASTExpression TargetObject
        {
            get
            {
                return m_oTarget;
            }
            set
            {
                m_oTarget = value;
                // A null target is accepted, and no parent link is made for it.
                if (m_oTarget != null)
                {
                    m_oTarget.InitParent = this;
                }
            }
        }


        /// <summary>
        /// True only when both the target and the base check are type-only. A namespace-qualified
        /// class name passes, while a member of an instance target yields a value.
        /// </summary>
        public override bool IsTypeOnly()
        {
            if (TargetObject.IsTypeOnly() && base.IsTypeOnly())
                return true;

            return false;
        }

        /// <summary>
        /// Delegates to the resolved declaration; null when unresolved or when it resolved to
        /// something that is not a CASTDeclaration.
        /// </summary>
        public override string GetDeclModule()
        {
            CASTElement oElement;
            CASTDeclaration oDecl;

            oElement = ResolvedElement;
            oDecl = oElement as CASTDeclaration;
            if (oDecl != null)
                return oDecl.GetDeclModule();

            return null;
        }


        /// <summary>
        /// The name of the member being referenced.
        /// </summary>
        public string MemberName
        {
            get
            {
                return m_strMemberName;
            }
            set
            {
                m_strMemberName = value;
            }
        }

        public string SREName
        {
            get
            {
                return m_strSREName;
            }
            set
            {
                m_strSREName = value;
            }
        }


        /// <summary>
        /// Constant-folds enum item references. htPath holds the items currently being evaluated.
        /// Example: if item X's value expression refers to Y and Y's refers back to X, then X
        /// enters the path, Y enters the path, X is found again, the circular-constant error is
        /// reported, and NotAValue propagates out.
        /// </summary>
        public override object Evaluate(Hashtable htPath)
        {
            object oEnumVal;
            
            if (ResolvedElement is CASTEnumItem && ((CASTEnumItem)ResolvedElement).ValueExpr != null)
            {
                // Meeting an item that is already on the path is the cycle test; the item is
                // reported by its full name.
                if (htPath != null && htPath.ContainsKey(ResolvedElement))
                {
                    CError.Report(ErrorCode.ERR_INFINITE_CONST_VALUE, ResolvedElement.Pos, false, true, ((CASTDeclaration)ResolvedElement).FullName);
                    return NotAValue;
                }
                else
                {
                    // evaluate may be called before name resolution in some contexts, so resolve name first
                    if (((CASTEnumItem)ResolvedElement).ValueExpr.ResolvedElement == null)
                        ((CASTEnumItem)ResolvedElement).ValueExpr.ResolveNames(((CASTEnumItem)ResolvedElement).ParentObject, OwnerClass, null);
                    
                    // The path is created lazily on the first enum evaluation. The entry is
                    // removed after its value is computed, so the same item used twice in one
                    // expression (for example X + X) is not mistaken for a cycle.
                    if (htPath == null)
                        htPath = new Hashtable();
                    htPath[ResolvedElement] = "";
                    oEnumVal = ((CASTEnumItem)ResolvedElement).ValueExpr.Evaluate(htPath);
                    htPath.Remove(ResolvedElement);
                    // Every successful value is converted to long, so enum constants fold with one
                    // integer type; NotAValue is passed through unchanged.
                    if (oEnumVal != NotAValue)
                       return RTLSupport.CastObjectToLong(oEnumVal);  // CLA-622 -- make sure this is a long
                    else
                        return oEnumVal;
                }
            }
            else if (ResolvedElement is CASTEnumItem)
            {
                // An item without a value expression uses its stored Value, which is returned
                // unconverted.
                return ((CASTEnumItem)ResolvedElement).Value;
            }

            // Only enum items fold here; every other member reference is not a compile-time
            // constant.
            return CASTExpression.NotAValue;
        }

        /// <summary>
        /// Recursive, so a.b.c is built from the target's own ExprName.
        /// </summary>
        public override string ExprName
        {
            get
            {
                return m_oTarget.ExprName + "." + m_strMemberName;
            }
        }

        public override void Cleanup()
        {
        }


        /// <summary>
        /// Names without a backtick print as target.name. With one, the arity suffix is cut and
        /// GenericArgs is printed in angle brackets; for example "Map`2" with two type arguments T1
        /// and T2 prints as target.Map&lt;T1, T2&gt;. GenericArgs must be set whenever the name has
        /// a backtick.
        /// </summary>
        public override string ToString(List<ASTQueryClause> oParams)
        {
            string strMemberName;

            if (!m_strMemberName.Contains("`"))
                return m_oTarget.ToString(oParams) + "." + m_strMemberName;

            strMemberName = m_oTarget.ToString(oParams) + "." + m_strMemberName.Substring(0, m_strMemberName.IndexOf('`'));
            for (int i = 0, c = GenericArgs.Count; i < c; i++)
            {
                if (i == 0)                
                    strMemberName += "<" + ((CASTType) GenericArgs[i]).ToString();                
                else                
                    strMemberName += ", " + ((CASTType) GenericArgs[i]).ToString();
            }
            strMemberName += ">";
            return strMemberName;
        }


        /// <summary>
        /// Copies the chain of member references under this node, which must end in a
        /// CASTSimpleReferenceExpr. The copies take oExpr's position and reuse each original's
        /// resolved element instead of resolving again. Array indices from an enclosing indices
        /// expression of oExpr are then spread over the copied members. The returned node is the
        /// copy of this node.
        /// </summary>
        public CASTMemberReferenceExpr CloneBasedOn(CASTSimpleReferenceExpr oExpr)
        {
            CASTMemberReferenceExpr oRetVal;
            CASTMemberReferenceExpr oNew;
            CASTMemberReferenceExpr oCur;
            CASTExpression oExisting;
            CASTExpression oNewObj;
            CASTWithIndicesExpr oIndices;
            int nDimensions;
            CASTDeclaration oDecl;

            oRetVal = oCur = null;
            oNew = null;
            oExisting = this;
            // Walks from this node inward. Each copy becomes the target of the previous copy, so
            // oRetVal is the outermost copy and oCur ends as the innermost member copy.
            while (oExisting is CASTMemberReferenceExpr)
            {
                oNew = new CASTMemberReferenceExpr(((CASTMemberReferenceExpr)oExisting).MemberName, oExpr.Pos);
                oNew.ResolvedElement = oExisting.ResolvedElement;

                if (oCur != null)
                {
                    oCur.TargetObject = oNew;
                    oNew.ResolvedParent = oCur;
                }
                else
                {
                    // The outermost copy is parented where oExpr sits, so it can stand in oExpr's
                    // place.
                    oNew.ResolvedParent = oExpr.ParentObject;
                }

                oCur = oNew;
                if (oRetVal == null)
                    oRetVal = oCur;

                oExisting = ((CASTMemberReferenceExpr)oExisting).TargetObject;
            }
            // The cast relies on the chain ending in a simple reference; any other innermost
            // target throws here.
            oNewObj = new CASTSimpleReferenceExpr(((CASTSimpleReferenceExpr)oExisting).Name, oExpr.Pos);
            oCur.TargetObject = oNewObj;
            oNewObj.ResolvedElement = ((CASTSimpleReferenceExpr)oExisting).ResolvedElement;
            oNewObj.ResolvedParent = oCur;            

            // Indices can only be supplied when oExpr is the expression of an indices node;
            // otherwise every dimensioned member reports an error.
            oIndices = oExpr.ParentObject is CASTWithIndicesExpr ? (CASTWithIndicesExpr)oExpr.ParentObject : null;

            oExisting = oNewObj;
            // Walks outward from the innermost copy through ParentObject and stops at oRetVal, so
            // the outermost member never takes indices here; whatever remains in oIndices stays
            // with the enclosing indices node.
            while (oExisting != oRetVal)
            {
                oDecl = (CASTDeclaration)oExisting.ResolvedElement;
                if (oDecl is CASTVariableDecl)
                    nDimensions = ((CASTVariableDecl)oDecl).Dimensions;
                else if (oDecl != null && oDecl.IsClassDecl)
                    nDimensions = ((CASTClassDecl)oDecl).Dimensions;
                else
                    nDimensions = 0;

                if (nDimensions > 0)
                {
                    // Too few indices reports an error and leaves the member unwrapped.
                    if (oIndices == null || oIndices.Indices.Count < nDimensions)
                    {
                        CError.Report(ErrorCode.ERR_EXPR_EXPECTED, oIndices != null ? oIndices.Pos : oExisting.Pos);
                    }
                    else
                    {
                        // The new indices node takes the member's place as the target of its
                        // parent member reference, and the member becomes the indices node's
                        // expression.
                        CASTWithIndicesExpr oNewIndices = new CASTWithIndicesExpr(oExisting, oExisting.Pos);
                        oNewIndices.ResolvedParent = oExisting.ParentObject;
                        ((CASTMemberReferenceExpr)oExisting.ParentObject).TargetObject = oNewIndices;
                        oExisting.ResolvedParent = oNewIndices;

                        for (int i = 0; i < nDimensions; i++)
                        {
                            if (!oNewIndices.IndicesExists)
                                oNewIndices.Indices = new CASTExpressionCollection();

                            oNewIndices.Indices.Add(oIndices.Indices[i]);
                        }

                        // Consumed indices are removed from the shared list, so the next
                        // dimensioned member takes the following ones. Example: for a.b.c where b
                        // has 2 dimensions and oExpr's indices are (i, j, k), b is wrapped with
                        // (i, j) and k is left behind.
                        oIndices.Indices.RemoveRange(0, nDimensions);

                        // Only the new indices node is resolved, using oExpr's owner class.
                        oNewIndices.ResolveNames(oNewIndices.ParentObject, oExpr.OwnerClass, null);

                        // Moves onto the inserted indices node, so the step below lands on the
                        // member reference above it instead of revisiting the indices node.
                        oExisting = (CASTExpression)oExisting.ParentObject;
                    }

                }

                oExisting = (CASTExpression)oExisting.ParentObject; 
            }

            return oRetVal;
        }


        /// <summary>
        /// A member reference expression forms a node in the expression syntax tree, just as 
        /// other types of expressions.
        /// </summary>
        /// <param name="oParent">The reference, if any, or null, to the expression expression's parent in the syntax tree.</param>
        /// <param name="oOwnerClass">The class which "owns" the <paramref name="oParent"/> AST node.</param>
        /// <param name="oParams">Any parameters that have been derived for the expression expression.</param>
        /// <returns>A reference to the actual element that is the resolution of the name(s), which, in this case, is <c>this</c>.</returns>
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            CASTType oType;
            CASTElement oTargetElement;
            int Dimensions = 0;
            CASTElement oArrayType = null;
            string strTypeName = "the expression";

            int nErrorCnt;

            CASTProcOrDelegate oProcOrDelegate;
            CASTProcedureList oProcList;
            CASTProcedureDecl oProcedureDecl;
            CASTVariableDecl oVariableDecl;
            bool fRval;
            bool fTypeOnly;
            bool fStaticAccess;
            bool fNewErrors;

            CASTExpression oObj;
            CASTElement oUnderlyingElem;
            CASTType oUnderlyingType;

            CASTElement oNode;
            CASTMemberReferenceExpr oUnq;

            CASTClassDecl oCurClass;
            CASTGenericContext oTempContext;
            CASTElement oConstruct;

            CASTElement oAnc;
            CASTProcedureDefinition oDef;
            CASTProcedureDecl oTargetProcedure;

            // A resolved name means resolution already succeeded, so repeat calls return at once.
            // A failed attempt leaves it null, and a later call runs every step again.
            if (m_oResolvedName != null)
                return this;

            // The target is resolved only if it has not been resolved yet. ResolveNamesAndSubst
            // may return a replacement node, which is why the field is reassigned.
            base.ResolveNames(oParent, oOwnerClass, oParams);
            if (m_oTarget.ResolvedElement == null)
                m_oTarget = (CASTExpression)m_oTarget.ResolveNamesAndSubst(this, oOwnerClass, oParams);
            
            // If the target stays unresolved, this node ends unresolved without reporting an error
            // of its own.
            if (m_oTarget.ResolvedElement != null)
            {
                // The generic context comes from the target's type, so the lookup can map that
                // type's parameters to their arguments.
                oType = m_oTarget.GetExprType();
                if (oType != null)
                    GenericContext = oType.MakeGenericContext();

                oTargetElement = m_oTarget.ResolvedElement;
                // The chain below picks oArrayType (the scope to search), the target's dimension
                // count and strTypeName for messages. When no branch sets a scope, no lookup and
                // no error happen.
                if (oTargetElement is CASTVariableDecl)
                {
                    oArrayType = oType.ResolvedDecl;
                    if (oArrayType is CASTProcedureDecl && m_oTarget is CASTWithArgumentsExpr)
                        oArrayType = oType.ResolvedDecl;

                    Dimensions = oType.Dimensions;
                    strTypeName = oArrayType != null ? oType.GetReportName() : null;
                }
                else if (oTargetElement is CASTParameterDecl)
                {
                    oArrayType = oType.ResolvedDecl;
                    if (oArrayType is CASTProcedureDecl && m_oTarget is CASTWithArgumentsExpr)
                        oArrayType = oType.ResolvedDecl;

                    Dimensions = oType.Dimensions;
                    strTypeName = oArrayType != null ? oType.GetReportName() : null;
                }
                else if (oTargetElement is CASTProcOrDelegate)
                {
                    // For a procedure-or-delegate target, as in f().x, the member is searched on
                    // the procedure's return type.
                    oUnderlyingType = ((CASTProcOrDelegate)oTargetElement).Proc.ReturnType;
                    oArrayType = oUnderlyingType.ResolvedDecl;
                    Dimensions = oUnderlyingType.Dimensions;
                    strTypeName = oArrayType != null ? oUnderlyingType.GetReportName() : null;
                }
                else if (oTargetElement is CASTProcedureDecl)
                {
                    // For an object creation target, the created expression's type is searched
                    // instead of the procedure's declared return type.
                    oObj = m_oTarget;
                    if (oObj is CASTObjectCreateExpr)
                        // CLA-1105 -- target is the return type of the object creation expression when we have a constructor target
                        oUnderlyingType = m_oTarget.GetExprType(); 
                    else 
                        oUnderlyingType = ((CASTProcedureDecl)oTargetElement).ReturnType;

                    oArrayType = oUnderlyingType.ResolvedDecl;
                    Dimensions = oUnderlyingType.Dimensions;
                    strTypeName = oArrayType != null ? oUnderlyingType.GetReportName() : null;
                }
                else if (oTargetElement != null && oTargetElement.IsClassDecl)
                {
                    // A class target is a type name, so the class itself is searched and its own
                    // dimensions apply.
                    oArrayType = oTargetElement;
                    Dimensions = ((CASTClassDecl)oTargetElement).Dimensions;
                    strTypeName = CASTType.GetReportName(((CASTClassDecl)oTargetElement).FullName);
                }
                else if (oTargetElement is CASTEnumDecl)
                {
                    // Enums, enum items and namespaces are searched directly and never have
                    // dimensions.
                    oArrayType = oTargetElement;
                    strTypeName = ((CASTEnumDecl)oTargetElement).FullName;
                }
                else if (oTargetElement is CASTEnumItem)
                {
                    oArrayType = oTargetElement;
                    strTypeName = ((CASTEnumItem)oTargetElement).FullName;
                }
                else if (oTargetElement is CASTNamespace)
                {
                    oArrayType = oTargetElement;
                    strTypeName = ((CASTNamespace)oTargetElement).FullName;
                }
                else if (oTargetElement is CASTExpression)
                {
                    // Other expression targets use their expression type; a missing type or an
                    // unresolved declaration leaves no scope.
                    oUnderlyingType = ((CASTExpression)oTargetElement).GetExprType();
                    if (oUnderlyingType != null && oUnderlyingType.ResolvedDecl != null)
                    {
                        oArrayType = oUnderlyingType.ResolvedDecl;
                        Dimensions = oUnderlyingType.Dimensions;
                        strTypeName = oArrayType != null ? oUnderlyingType.GetReportName() : null;
                    }
                }

                if (oArrayType != null)
                {
                    // A dimensioned target searches the built-in ARRAY class, so an array variable
                    // exposes the array type's members rather than its element type's members.
                    if (Dimensions != 0)
                    {
                        oArrayType = CASTType.GetResolvedCachedType(EClarType.ARRAY);
                        strTypeName = ((CASTClassDecl)oArrayType).FullName;
                    }

                    string mbrName = CLexAnalyzer.GetID(m_strMemberName).NameUp;
                    // The error count is captured so the code can later tell whether the lookup
                    // itself reported errors.
                    nErrorCnt = CError.GetErrorCount();

                    // Call arguments are passed only when this node is the expression of a call,
                    // so overloads can be chosen.
                    m_oResolvedName = oArrayType.Lookup(m_strMemberName, mbrName, this, EASTElementKind.MEMBERREF, ParentObject is CASTWithArgumentsExpr ? oParams : null, GenericContext, GenericArgs);

                    // A namespace target exempts the member from the static and instance checks
                    // below.
                    fRval = oTargetElement is CASTNamespace;
                    // Type-only access means the target names a non-interface class, an interface
                    // written as a simple name, or an enum. It is never type-only when oParams is
                    // an attribute other than a control attribute.
                    fTypeOnly = (!(oParams is CASTAttribute) || oParams is CASTControlAttribute) &&
                        (oTargetElement != null && oTargetElement.IsClassDecl &&
                         (!((CASTClassDecl)oTargetElement).IsInterface || m_oTarget is CASTSimpleReferenceExpr) ||
                        oTargetElement is CASTEnumDecl);

                    // CLA-1264 -- using static member as param in scope requires we try static again and not just blindly accept the static name on lookup
                    fStaticAccess = oTargetElement is CASTEnumDecl || (fTypeOnly && ((CASTClassDecl)oTargetElement).IsTypeOnlyOrInterface()
                        && !(m_oTarget is CASTSelfReferenceExpr || m_oTarget is CASTParentReferenceExpr));
                    // An extension lookup runs when nothing was found, or when this node is being
                    // called and the result is not exactly a CASTProcedureDecl. A found extension
                    // replaces the earlier result. Namespace and static access never try
                    // extensions.
                    if (m_oResolvedName == null || (ParentObject is CASTWithArgumentsExpr && ((CASTWithArgumentsExpr)ParentObject).Expr == this
                        && m_oResolvedName.GetType() != typeof(CASTProcedureDecl)))
                    {
                        if (!fRval && !fStaticAccess)
                        {
                            CASTElement oExtension = CurrentModule.LookupExtension(m_oTarget, m_strMemberName, mbrName,
                                this, EASTElementKind.MEMBERREF, ParentObject is CASTWithArgumentsExpr ? oParams : null, GenericArgs);
                            if (oExtension != null)
                            {
                                IsExtension = true;
                                CError.SkipErrorAt(Pos, true);
                                m_oResolvedName = oExtension;
                            }
                        }
                    }

                    // True when the member or extension lookup reported errors of its own.
                    fNewErrors = CError.GetErrorCount() != nErrorCnt;

                    if (m_oResolvedName == null)
                    {
                        // If the call's lookup already reported errors, no member-not-found error
                        // is added. When strTypeName is System.Void (case-insensitive), an
                        // instance-required error is reported instead of member-not-found.
                        if (ParentObject is CASTWithArgumentsExpr 
                        && ((CASTWithArgumentsExpr) ParentObject).Expr == this && fNewErrors)
                        {
                            // Do not report an error if we at
                            // least match extension
                        }
                        else if (!strTypeName.Equals("System.Void", StringComparison.CurrentCultureIgnoreCase))
                            CError.Report(ErrorCode.ERR_MBR_NOT_FOUND, Pos, CASTType.GetReportName(m_strMemberName), CASTType.GetReportName(strTypeName));
                        else
                            CError.Report(ErrorCode.ERR_INSTANCE_REQUIRED, Pos);
                    }
                    else
                    {
                        // When the overload set has a direct procedure, mismatched static use is
                        // only flagged on the set here, not reported.
                        if (m_oResolvedName is CASTProcOrDelegate)
                        {
                            oProcOrDelegate = (CASTProcOrDelegate)m_oResolvedName;
                            if (oProcOrDelegate.Proc != null)
                            {
                                if (fStaticAccess && !oProcOrDelegate.Proc.IsStatic)
                                    oProcOrDelegate.NonstaticForTypeUse = true;
                            }

                            if (oProcOrDelegate.Proc != null && !fTypeOnly && oProcOrDelegate.Proc.IsStatic)
                                oProcOrDelegate.StaticForInstanceUse = true;

                            if (oProcOrDelegate.Proc != null && oProcOrDelegate.Proc.IsOperator)
                            {
                                CError.Report(ErrorCode.ERR_OPERATOR_ACCESS, Pos, oProcOrDelegate.Proc.GetReportName(null));
                                m_oResolvedName = null;
                            }

                            // The delegate list is rebuilt from the earlier candidates. Static
                            // access keeps only static procedures, and instance access keeps only
                            // instance procedures unless the target is a namespace or type.
                            // Example: type access over {static F, instance F} keeps only the
                            // static F.
                            if (oProcOrDelegate.Delegates != null)
                            {
                                oProcList = oProcOrDelegate.Delegates;
                                if (oProcList.Count > 0)
                                {
                                    oProcOrDelegate.ClearDelegates();
                                    foreach (CASTProcedureDecl oProc in oProcList)
                                    {
                                        if (!fStaticAccess || oProc.IsStatic)
                                            if (fRval || fTypeOnly || !oProc.IsStatic)
                                                oProcOrDelegate.Delegates.Add(oProc);
                                    }
                                    // With no direct procedure, only the first original candidate
                                    // is checked, and any failed check clears the resolution.
                                    if (oProcOrDelegate.Proc == null)
                                    {
                                        // if we no longer have a direct procedure target, 
                                        // report the first candidate of the delegate list
                                        // if it is an invalid target.
                                        oProcedureDecl = (CASTProcedureDecl)oProcList[0];
                                        if (oProcedureDecl.IsOperator)
                                        {
                                            CError.Report(ErrorCode.ERR_OPERATOR_ACCESS, Pos, oProcedureDecl.GetReportName(null));
                                            m_oResolvedName = null;
                                        }

                                        if (fStaticAccess && !oProcedureDecl.IsStatic)
                                        {
                                            CError.Report(ErrorCode.ERR_NON_STATIC_MEMBER_ACCESS, Pos, oProcedureDecl.GetReportName(null));
                                            m_oResolvedName = null;
                                        }

                                        if (!fRval && !fTypeOnly && oProcedureDecl.IsStatic)
                                        {
                                            CError.Report(ErrorCode.ERR_STATIC_MEMBER_ACCESS, Pos, oProcedureDecl.GetReportName(null));
                                            m_oResolvedName = null;
                                        }
                                    }
                                }
                            }

                        }
                        else if (m_oResolvedName is CASTProcedureDecl)
                        {
                            // A single procedure match: operators cannot be reached by member
                            // syntax. Attributes are processed only for procedures that are
                            // neither imported nor cloned.
                            oProcedureDecl = (CASTProcedureDecl)m_oResolvedName;
                            if (oProcedureDecl.IsOperator)
                            {
                                CError.Report(ErrorCode.ERR_OPERATOR_ACCESS, Pos, oProcedureDecl.GetReportName(null));
                                m_oResolvedName = null;
                            }

                            if (!oProcedureDecl.Imported && !oProcedureDecl.Cloned)
                                oProcedureDecl.ProcessAttributes();

                            if (fStaticAccess && !oProcedureDecl.IsStatic)
                            {
                                CError.Report(ErrorCode.ERR_NON_STATIC_MEMBER_ACCESS, Pos, oProcedureDecl.GetReportName(null));
                                m_oResolvedName = null;
                            }


                            // Extensions are exempt, since an extension resolves to a static
                            // procedure and is still called on an instance.
                            if (!fRval && !fTypeOnly && !IsExtension && oProcedureDecl.IsStatic)
                            {
                                CError.Report(ErrorCode.ERR_STATIC_MEMBER_ACCESS, Pos, oProcedureDecl.GetReportName(null));
                                m_oResolvedName = null;
                            }

                            // Calling an abstract procedure through a parent reference is
                            // reported, but the resolution is kept.
                            if (m_oTarget is CASTParentReferenceExpr && oProcedureDecl.IsAbstract)
                            {
                                CError.Report(ErrorCode.ERR_ABSTRACT_ACCESS, Pos, oProcedureDecl.GetReportName(null));
                            }

                            // Generic constraints are checked only for a procedure that survived
                            // the checks above.
                            if (m_oResolvedName != null)
                                ((CASTProcedureDecl)m_oResolvedName).CheckConstraints();
                        }
                        else if (m_oResolvedName is CASTVariableDecl &&
                            !(ParentObject is CASTVariableDecl &&
                            ((CASTVariableDecl)ParentObject).Type.InternalType == EClarType.LIKE))
                        {
                            // A variable referenced from a LIKE declaration skips these checks
                            // entirely. A LIKE type passed in oParams is also allowed to name a
                            // non-static member by type access.
                            oVariableDecl = (CASTVariableDecl)m_oResolvedName;
                            if (fStaticAccess && !oVariableDecl.IsStatic)
                            {
                                if (!(oParams is CASTType && ((CASTType)oParams).IsLike))
                                {
                                    CError.Report(ErrorCode.ERR_NON_TYPE_STAT_MBR_ACCESS, Pos, oVariableDecl.GivenName);
                                    m_oResolvedName = null;
                                }
                            }
                           if (!fTypeOnly && !fRval && oVariableDecl.IsStatic)
                           {
                               CError.Report(ErrorCode.ERR_INST_MBR_ACCESS, Pos, oVariableDecl.GivenName);
                               m_oResolvedName = null;
                           }
                        }
                        else if (m_oResolvedName != null && m_oResolvedName.IsClassDecl && !((CASTClassDecl)m_oResolvedName).TypeOnly)
                        {
                            // A nested class that is not type-only cannot be reached by type
                            // access, except from a LIKE type.
                            if (fStaticAccess)
                            {
                                if (!(oParams is CASTType && ((CASTType)oParams).IsLike))
                                {
                                    CError.Report(ErrorCode.ERR_TYP_ACCESS_IN_CLS, Pos, ((CASTClassDecl)oTargetElement).FullName);
                                    m_oResolvedName = null;
                                }
                            }
                        }
                    }

                    // Outside its owner class, an event may appear only as the left side of an
                    // assignment.
                    if (m_oResolvedName is CASTEventDecl)
                    {
                        if (!(ParentObject is CASTAssignStmt) || ((CASTAssignStmt)ParentObject).LeftExpr != this)
                        {
                            if (OwnerClass != m_oResolvedName.OwnerClass)
                            {
                                CError.Report(ErrorCode.ERR_INV_EVENT_REF, Pos, ((CASTEventDecl)m_oResolvedName).FullName, m_oResolvedName.OwnerClass.FullName);
                                m_oResolvedName = null;
                            }
                        }
                    }

                    // More info required for Name Redirection if I.mbr is a Type instead of a var.  
                    // '(this as SomeInterface).Mbr' instead of '_mi_SomeInterface.Mbr'
                    if (m_oResolvedName != null && Dimensions == 0 && // Cannot redirect array members with pointer members
                        !(m_oResolvedName is CASTEnumItem) &&   // Cannot redirect EnumItems
                        !(m_oResolvedName.IsClassDecl && ((CASTClassDecl)ResolvedElement).IsInterface)) // Cannot redirect SomeInterface.SomeInterface
                    {
                        // Redirection inserts hidden member-reference nodes for every containing
                        // node between the member's declaration and the target's type. The checks
                        // above exclude array targets, enum items and interface-to-interface
                        // references.
                        oObj = m_oTarget;
                        oUnderlyingElem = m_oTarget.ResolvedElement;
                        oUnderlyingType = null;
                        // If the target is not itself a class or namespace, its expression type
                        // supplies the element whose ancestry is compared.
                        if ((oUnderlyingElem == null || !oUnderlyingElem.IsClassDecl) && !(oUnderlyingElem is CASTNamespace))
                        {
                            oUnderlyingType = m_oTarget.GetExprType();
                            if (oUnderlyingType != null)
                                oUnderlyingElem = oUnderlyingType.ResolvedElement;
                            else
                                oUnderlyingElem = null;
                        }

                        // No redirection for extensions, interfaces, generic parameters,
                        // procedures or structs.
                        if (oUnderlyingElem != null && !IsExtension && (!oUnderlyingElem.IsClassDecl || !((CASTClassDecl)oUnderlyingElem).IsInterface)
                            && !(oUnderlyingElem is CASTGenericParam) && !(oUnderlyingElem is CASTProcedureDecl) && !(oUnderlyingElem is CASTStructDecl))
                        {
                            oNode = m_oResolvedName.ParentObject;

                            CASTMemberReferenceExpr oLast;
                            oLast = this;
                            // Climbs from the member's declaring node up its parents. It stops at
                            // a self-reference target, at the target's own type, at a class the
                            // target inherits from, or when the target is an enum or namespace.
                            while (!(oObj is CASTSelfReferenceExpr) && oNode != null
                                && !(oUnderlyingElem is CASTEnumDecl)
                                && !(oUnderlyingElem is CASTNamespace)
                                && oNode != oUnderlyingElem && !(oNode.IsClassDecl && oUnderlyingElem is CASTClassDecl && ((CASTClassDecl)oUnderlyingElem).IsInheritedFrom((CASTClassDecl)oNode)))
                            {
                                CASTGenericContext oNextNodeExprCtx;
                                CASTType oNextNodeType;
                                oNextNodeExprCtx = null;
                                oNextNodeType = null;

                                // GROUP redirection is stored through the inner class
                                if (oUnderlyingElem is CASTQueueDecl && ((CASTQueueDecl)oUnderlyingElem).GetInnerGroup().IsInheritedFrom((CASTClassDecl)oNode))
                                {
                                    oNode = ((CASTQueueDecl)oUnderlyingElem).GetInnerGroup();

                                    if (oNode is CASTClassDecl)
                                    {
                                        // The inserted node's type is the inner group class
                                        // instantiated with the target type's generic context, so
                                        // generic members keep their arguments.
                                        oCurClass = (CASTClassDecl)oNode;
                                        oNextNodeExprCtx = oObj.GenericContext;
                                        if (oUnderlyingType != null)
                                        {
                                            oTempContext = oUnderlyingType.MakeGenericContext();
                                            oNextNodeType = oCurClass.MakeType(oTempContext);
                                        }
                                    }
                                }
                                if (oUnderlyingElem is CASTFileDecl && ((CASTFileDecl)oUnderlyingElem).GetRecord().IsInheritedFrom((CASTClassDecl)oNode))
                                {
                                    // FILE redirection is stored through the Record
                                    oNode = ((CASTFileDecl)oUnderlyingElem).GetRecord();

                                }

                                // Interface realizations are climbed past without inserting a
                                // node.
                                if (!(oNode is CASTInterfaceRealization))
                                {
                                    // The new node takes the current innermost node's target and
                                    // becomes that node's target, so the chain grows inward.
                                    // Example: a member found in N2, whose parent is N1, on target
                                    // t gives this → [N2] → [N1] → t.
                                    oUnq = new CASTMemberReferenceExpr(oLast.m_oTarget, CLexAnalyzer.GetID("<n/a>").Name, m_oTarget.Pos);
                                    oUnq.ResolvedElement = oNode;
                                    oUnq.ResolvedParent = this;
                                    oUnq.GenericContext = oNextNodeExprCtx;
                                    oUnq.SetExprType(oNextNodeType);

                                    oLast.TargetObject = oUnq;
                                    oLast = oUnq;
                                }

                                // Moving to the parent keeps the loop going until a stop condition
                                // above is met.
                                oNode = oNode.ParentObject;
                            }
                        }
                    }

                    // Constructors and finalizers may only be called directly from within a constructor
                    if (m_oResolvedName != null && m_oResolvedName is CASTProcedureDecl)
                    {
                        // Constructors are recognised by the name ".Construct" (case-insensitive).
                        oTargetProcedure = (CASTProcedureDecl)m_oResolvedName;

                        if (oTargetProcedure.Name.Equals(".Construct", StringComparison.CurrentCultureIgnoreCase))
                        {
                            // A call wrapped in an argument list is judged by its call node, which
                            // must itself be a statement.
                            oConstruct = this;
                            if (oConstruct.ParentObject is CASTWithArgumentsExpr)
                                oConstruct = oConstruct.ParentObject;
                            if (oConstruct.ParentObject is CASTExpressionStmt)
                            {
                                oAnc = oConstruct.ParentObject.ParentObject;
                                if (oAnc is CASTProcedureDefinition)
                                {
                                    oDef = (CASTProcedureDefinition)oAnc;
                                    // Inside a procedure, the call must sit in a class
                                    // constructor, be its first statement (Code[0]), and target
                                    // either a self or a parent reference; anything else is
                                    // misuse.
                                    if (!oDef.Name.Equals(".Construct", StringComparison.CurrentCultureIgnoreCase) ||
                                        oDef.Class == null || oDef.Code[0] != oConstruct.ParentObject ||
                                        !(TargetObject is CASTParentReferenceExpr || TargetObject is CASTSelfReferenceExpr))
                                    {
                                        // If we aren't inside a constructor or destructor or the constructor isn't the constructor of
                                        // or inherited constructor by this class, report an error.
                                        CError.Report(ErrorCode.ERR_INIT_PROC_MISUSE, Pos);
                                    }
                                }
                                else if (oAnc is CASTRoutineDefinition)
                                {
                                    // Express an error if a constructor is called outside a class, e.g.
                                    // within a routine definition.
                                    CError.Report(ErrorCode.ERR_INIT_PROC_MISUSE, Pos);
                                }
                            }
                            // For a constructor call, every argument expression is checked with
                            // CheckNonLocalVar.
                            if (ParentObject is CASTWithArgumentsExpr)
                            {
                                if (oParams is CASTExpressionCollection)
                                {
                                    foreach (CASTExpression oParam in (CASTExpressionCollection)oParams)
                                    {
                                        oParam.CheckNonLocalVar();
                                    }
                                }
                            }
                        }
                    }

                    // An inaccessible member, or a failed protected test, is reported and cleared.
                    // Properties from other assemblies are exempt from this check.
                    if (m_oResolvedName != null && m_oResolvedName is CASTDeclaration &&
                        (!((CASTDeclaration)m_oResolvedName).IsAccessibleBy(OwnerClass) || !TestProtected()) &&
                        (!(m_oResolvedName is CASTPropertyDecl) || ((CASTDeclaration)m_oResolvedName).IsLocalAssembly)
                        )
                    {
                        CError.Report(ErrorCode.ERR_PROT_ACCESS, Pos, strTypeName, m_strMemberName);
                        m_oResolvedName = null;
                    }
                }
            }
            else
            {
                m_oResolvedName = null;
            }
            return this;
        }

        /// <summary>
        /// Only protected and protected-internal members are tested; every other modifier passes.
        /// Access is allowed through a parent reference, through unresolved, type or class-less
        /// targets, within the same class, from a nested class, or when the target's class inherits
        /// from the owner.
        /// </summary>
        private bool TestProtected()
        {
            EAccessModifier eAccess;
            CASTType oType;
            eAccess = ((CASTDeclaration)m_oResolvedName).AccessModifier;
            switch (eAccess)
            {
                case EAccessModifier.PROTECTED:
                case EAccessModifier.PROTINTERNAL:
                    if (m_oTarget is CASTParentReferenceExpr)
                        return true;
                    if (m_oTarget.ResolvedElement == null)
                        return true;
                    if (m_oTarget.ResolvedElement is CASTType)
                        return true;
                    oType = m_oTarget.GetExprType();
                    if (oType == null)
                        return true;
                    if (oType.ClassDecl == null)
                        return true;
                    if (oType.ClassDecl == OwnerClass)
                        return true;
                    // The appended dot allows a nested owner while rejecting a mere name prefix.
                    // Example: owner A.B.Inner against target class A.B gives "A.B.Inner."
                    // starting with "A.B.", which is allowed; owner A.Bx gives "A.Bx." and fails.
                    if (OwnerClass != null && oType.ClassDecl != null && 
                        (OwnerClass.FullName + ".").StartsWith(oType.ClassDecl.FullName + ".", StringComparison.CurrentCultureIgnoreCase))
                        return true;
                    if (oType.ClassDecl.IsInheritedFrom(OwnerClass))
                        return true;
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// The type is computed once and cached in m_oExprType.
        /// </summary>
        public override CASTType GetExprType()
        {
            CASTType oTargetType;
            CASTGenericArgCollection oArgs;


			if (m_oExprType == null)
			{
				// A resolved member needs its target read first, so the target is marked for read
				// access; namespace targets are skipped.
				if (m_oResolvedName != null && m_oTarget.ResolvedElement != null  && !( m_oTarget.ResolvedElement is CASTNamespace))
				{
					// The target reference needs to be read (e.g., the specific element, e.g., <x.y}.z, not just z)
					m_oTarget.RequireReadAccess(true);
				}

				m_oExprType = base.GetExprType();

				// For a nested class reached through a generic class, the target type's arguments
				// come first and the member's own follow. Example: Outer<T>.Inner<U> gets (T, U),
				// and the constraints are then checked against that list.
				if (ResolvedElement is CASTClassDecl && m_oTarget.ResolvedElement is CASTClassDecl) 
				{
					// For Constraints verification -- we need to add previous qualifier
					// context to the resolved type to verify generic param.
					oTargetType = m_oTarget.GetExprType();
					if (oTargetType.GenericArgsExists)
					{
						oArgs = new CASTGenericArgCollection();
						foreach (CASTType oArg in oTargetType.GenericArgs)
							oArgs.Add(oArg);

						if (GenericArgsExists)
						{
							foreach (CASTType oArg in GenericArgs)
								oArgs.Add(oArg);
						}

						m_oExprType.GenericArgs = oArgs;
					}
					m_oExprType.CheckConstraints();
				}

				// A member of a value-type result that is not a named declaration, class or
				// indexed element loses write access. The type is cloned first so the
				// declaration's shared type object is left unchanged.
				if (m_oTarget.GetExprType() != null && m_oTarget.GetExprType().IsValueType () && 
					m_oExprType != null && m_oTarget.ResolvedElement != null && !(m_oTarget.ResolvedElement is IASTNamedObjectDecl) 
					&& !m_oTarget.ResolvedElement.IsClassDecl && !(m_oTarget.ResolvedElement is CASTWithIndicesExpr))
				{
					if (m_oExprType.Access == ERWAccess.READWRITE || m_oExprType.Access == ERWAccess.WRITEONLY)
					{
						m_oExprType = (CASTType)m_oExprType.Clone();

						// READWRITE becomes READONLY and WRITEONLY becomes NOACCESS, so the member
						// can no longer be assigned; other access values are kept.
						if (m_oExprType.Access == ERWAccess.READWRITE)
							m_oExprType.Access = ERWAccess.READONLY;
						if (m_oExprType.Access == ERWAccess.WRITEONLY)
							m_oExprType.Access = ERWAccess.NOACCESS;
					}
				}
			}

            return m_oExprType;
        }

        /// <summary>
        /// Used only when both target and member are file fields. A member of a record owned
        /// directly by a file uses its own offset; otherwise offsets add up through the chain.
        /// Example: target at 10, member at 4 gives 14. Every other case gives 0.
        /// </summary>
        public override int GetOffset()
        {
            if (m_oTarget.ResolvedElement is IASTFileField && ResolvedElement is IASTFileField)
            {
                
                if (m_oTarget.ResolvedElement != null && m_oTarget.ResolvedElement.OwnerClass is CASTFileDecl)
                {
                    return ((IASTFileField)ResolvedElement).GetOffset();
                }
                return m_oTarget.GetOffset() + ((IASTFileField)ResolvedElement).GetOffset();
            }

            return 0;
        }

        /// <summary>
        /// Same accumulation as GetOffset, applied to group offsets.
        /// </summary>
        public override int GetGroupOffset()
        {
            if (m_oTarget.ResolvedElement is IASTFileField && ResolvedElement is IASTFileField)
            {
                if (m_oTarget.ResolvedElement != null && m_oTarget.ResolvedElement.OwnerClass is CASTFileDecl)
                {
                    return ((IASTFileField)ResolvedElement).GetGroupOffset();
                }
                return m_oTarget.GetGroupOffset() + ((IASTFileField)ResolvedElement).GetGroupOffset();
            }
            return 0;
        }

        /// <summary>
        /// Joins names with an underscore, for example owner Win and member Btn give Win_Btn. The
        /// result is null when the owner has no name.
        /// </summary>
        public override string GetFEQName()
        {
            string strOwnerName = m_oTarget.GetFEQName();

            if (strOwnerName == null)
                return null;

            return strOwnerName + "_" + m_strMemberName;
        }

        /// <summary>
        /// Same as GetFEQName but joined with a dot; null when the owner has no name.
        /// </summary>
        public override string GetErrorLogName()
        {
            string strOwnerName = m_oTarget.GetErrorLogName();

            if (strOwnerName == null)
                return null;

            return strOwnerName + "." + m_strMemberName;
        }


        /// <summary>
        /// The target, generic arguments and generic context are cloned as well, and the target and
        /// arguments are re-parented to the copy, so the clone shares none of these with the
        /// original.
        /// </summary>
        public override object Clone()
        {
            CASTMemberReferenceExpr oClone;

            oClone = (CASTMemberReferenceExpr)base.Clone();
            if (m_oTarget != null)
            {
                oClone.m_oTarget = (CASTExpression)m_oTarget.Clone();
                oClone.m_oTarget.InitParent = oClone;
            }

			if (GenericArgsExists)
			{
				oClone.m_GenericArgs =  (CASTGenericArgCollection)m_GenericArgs.Clone ();
				oClone.m_GenericArgs.SetParent (oClone);
			}

			if (m_GenContext != null)
				oClone.m_GenContext = (CASTGenericContext) m_GenContext.Clone();				

            return oClone;
        }
    }
}
