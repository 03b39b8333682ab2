/*
 * Resolves one attribute of a control declaration. A USE attribute records the control's use
 * variable and numeric ID on the parent control. It also registers a field-equate name in an FEQ
 * table keyed by the upper-case name, and a name registered twice in one table is marked ambiguous
 * with false. Any other attribute is looked up as a member of the control's type and checked
 * against that property's type, with a ".Construct" lookup on the property type when the arguments
 * do not fit directly. Error reporting is switched off around lookups whose failure is tolerated
 * and switched back on right after them.
 */
using System;
using System.Collections;
using Clarion;
namespace ClarionCompiler.AST
{
	/// <summary>
	/// Control-specific attribute whose ResolvedElement, after resolution, is the property
	/// declaration it sets, except for USE.
	/// </summary>
	public class CASTControlAttribute: CASTAttribute
	{
        //member variables
        private CASTProcedureDecl m_oPropParamCTOR;
        #region Constructors
        public CASTControlAttribute() {}
        #endregion
        #region Properties
		/// <summary>
		/// The explicit cast throws if ResolvedElement is non-null and not a CASTPropertyDecl.
		/// </summary>
		public CASTPropertyDecl ControlProp
		{
			get { return (CASTPropertyDecl)ResolvedElement; }
		}
		/// <summary>
		/// Holds the constructor found on the property's type when the arguments could not be
		/// assigned directly; it stays null for USE and when that lookup was skipped or failed.
		/// </summary>
		public CASTProcedureDecl PropParamCTOR
		{
			get { return m_oPropParamCTOR; }
		}
		#endregion
		/// <summary>
		/// Returns this in every path; its effects are on ParentObject, the scope's FEQ tables and
		/// the reported errors and warnings.
		/// </summary>
		public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
		{
			// Without this guard a second call would find its own FEQ name already in the table
			// and mark it ambiguous.
			if (Processed) return this;
            Processed = true;
            if (Name.Equals("USE", StringComparison.CurrentCultureIgnoreCase))
            {
                // FEQ detection reads the first argument's OriginalElement, so a leading '?' is
                // checked on that element's name rather than on the resolved argument.
                CASTElement oOriginArg = (ArgumentsExists && Arguments.Count>0? ((CASTElement)Arguments[0]).OriginalElement : null);
                bool fArg0FEQBased = (ArgumentsExists && Arguments.Count>0
                                      && oOriginArg is CASTSimpleReferenceExpr && ((CASTSimpleReferenceExpr) oOriginArg).Name[0] == '?');
                string cFEQName = (fArg0FEQBased? ((CASTSimpleReferenceExpr)oOriginArg).Name : null);
                bool fArg0MustBeFEQ = (ArgumentsExists && Arguments.Count > 0 && oOriginArg is CASTSimpleReferenceExpr && ((CASTSimpleReferenceExpr)oOriginArg).Name[0] == '?');
                ResolvedParent = oParent;
                OwnerClass = oOwnerClass;
                //if arg 0 based on FEQ and name FEQ is not know, skip errors
                if (fArg0MustBeFEQ)
                    CError.SkipErrors(true);
                //resolve arguments
                if (ArgumentsExists && Arguments.Count > 0)
                    Arguments[0] = ((CASTElement)Arguments[0]).ResolveNamesAndSubst(this, oOwnerClass, oParams);
                //turn on error's, if they were off
                if (fArg0MustBeFEQ)
                    CError.SkipErrors(false);
                // Stays true only if the resolved first argument is also a constant; then that
                // argument itself is used as the ID below.
                fArg0FEQBased = (fArg0FEQBased && ((CASTExpression)Arguments[0]).IsEvaluatable());
                //can FEQ be generated?
                string cNewName = null;
                // Three cases: no argument is an error, a still unresolved '?' reference names a
                // new FEQ, and anything else not constant is treated as a use variable.
                if (!ArgumentsExists || Arguments.Count == 0)
                    CError.Report(ErrorCode.INVALID_USE, Pos);
                else if (Arguments[0] is CASTSimpleReferenceExpr && ((CASTSimpleReferenceExpr)Arguments[0]).Name[0] == '?')
                    cNewName = GetStringFromAttribute(true, 1, 3, 0);//get new FEQ's name from attribute
                else if (!fArg0FEQBased)
                {
                    if (Arguments[0] is CASTExpression)
                    {
                        CASTExpression oExpr = (CASTExpression)Arguments[0];
                        // Resolved again here with null params so GetExprType has a resolved
                        // expression to work on.
                        oExpr.ResolveNames(this, OwnerClass, null);
                        CASTType oExprType=oExpr.GetExprType();
                        // In CLARION mode the use variable's type must satisfy HoldsAny(false),
                        // and a null type fails too.
                        if (CurrentModule.CompileMode == ECompileMode.CLARION)
                        {
                            if (oExprType == null || !oExprType.HoldsAny(false))
                                CError.Report(ErrorCode.EXPR_IS_NOT_CLARION0, oExpr.Pos);
                        }
                        //only constant references are allowed by Clarion
                        if (oExpr.ResolvedElement != null)
                        {
                            // Only the boolean result matters, and it is reported as a single
                            // CONSTVAR error in CLARION mode.
                            CError.SkipErrors(true);
                            bool fMeetsRequirements;
                            fMeetsRequirements = oExpr.CanBeTreatedAsReference(false);
                            CError.SkipErrors(false);
                            if (CurrentModule.CompileMode == ECompileMode.CLARION && !fMeetsRequirements)
                                CError.Report(ErrorCode.CONSTVAR_EXPR_IS_NOT_CLARION, oExpr.Pos);
                        }
                        ((IASTControl)ParentObject).UseVar = oExpr;
                        //if ID is not explicity passed, name to be given will be "?"+GetFEQName
                        if (Arguments.Count <= 2)
                        {
                            // With at most two arguments the control's name is "?" prefixed to the
                            // expression's FEQ name, taken from OriginalElement when one exists.
                            if (oExpr.OriginalElement == null)
                                cNewName= "?" + oExpr.GetFEQName();
                            else
                                //if this control has conditions, use original name to create FEQ name for control
                                cNewName = "?" + ((CASTExpression)oExpr.OriginalElement).GetFEQName();
                        }
                    }
                    else if (CurrentModule.CompileMode == ECompileMode.CLARION)
                        CError.Report(ErrorCode.CONSTVAR_START_IS_PROP, Arguments.Pos);
                }
                //is ID specified explicitly?
                if (Arguments.Count > 1 || fArg0FEQBased)
                {
                    // For USE(?X) with ?X constant, Arguments[0] is the ID; for USE(Var, 10),
                    // Arguments[1] gives UseID 10 before SetIDCounter runs.
                    CASTExpression oIDExpr = (fArg0FEQBased? (CASTExpression)Arguments[0] : (CASTExpression)Arguments[1]);
                    if (!(oIDExpr is CASTEmptyExpr)) //ignore commas without expressions
                    {
                        // A constant FEQ first argument makes a non-empty second argument
                        // redundant, so only a warning is given.
                        if (fArg0FEQBased && Arguments.Count>1 && !(Arguments[1] is CASTEmptyExpr))
                            CWarning.Report(ErrorCode.USE_CLAUSE_IGNORED, ((CASTElement)Arguments[1]).Pos, cFEQName);
                        // A non-constant ID is an error only in CLARION mode, and in other modes
                        // it is silently not applied.
                        if (!oIDExpr.IsEvaluatable())
                        {
                            if (CurrentModule.CompileMode == ECompileMode.CLARION)
                                CError.Report(ErrorCode.NONCONST_ID, oIDExpr.Pos);
                        }
                        else
                        {
                            //set UseID to ArgInt and generate FEQ for ID
                            ((IASTControl)ParentObject).UseID = oIDExpr.GetEvalInt32();
                            ((IASTControl)ParentObject).SetIDCounter();
                        }
                    }
                }//end if arg[1] exists
                //is name explicitly passed?
                if (Arguments.Count > 2)
                    cNewName = GetStringFromAttribute(true, 3, 3, 2);
                //FEQ generation
                if (cNewName != null) 
                    //Generate FEQ
                {
                    CASTElement oScopeElement;
                    oScopeElement = this;
                    // Keys use the lexer's upper-case form, so names differing only in case
                    // collide.
                    string cFEQNameUp = CLexAnalyzer.GetID(cNewName).NameUp;
                    // Climbs ParentObject links until a CASTNamespace is reached or the chain ends
                    // in null, in which case nothing is registered.
                    while (oScopeElement!=null && ! (oScopeElement is CASTNamespace))
                        //look for namespace/procedure where attribute is first used
                        oScopeElement = oScopeElement.ParentObject;
                    if (oScopeElement is CASTNamespace)
                    {
                        CASTNamespace oNamespace = (CASTNamespace)oScopeElement;
                        // The new name is made resolvable in the namespace before the table is
                        // updated.
                        oNamespace.AllowInResolvingNewName(cNewName);
                        // A first registration stores the control, a second stores false, and any
                        // later one leaves false in place.
                        if (oNamespace.FEQTableExists && oNamespace.FEQTable.Contains(cFEQNameUp))
                            oNamespace.FEQTable[cFEQNameUp] = false;//ambigous FEQ
                        else
                        {
                            // The table is created on first use.
                            if (! oNamespace.FEQTableExists)
                                oNamespace.FEQTable = new Hashtable();
                            oNamespace.FEQTable[cFEQNameUp] = ParentObject;
                        }
                    }
                    else if (oScopeElement is CASTProcedureDefinition)
                    {
                        // Same registration and ambiguity rule as the namespace branch, applied to
                        // the procedure definition's table.
                        CASTProcedureDefinition oProcDef = (CASTProcedureDefinition)oScopeElement;
                        if (oProcDef.FEQTableExists && oProcDef.FEQTable.Contains(cFEQNameUp))
                            oProcDef.FEQTable[cFEQNameUp] = false;//ambigous FEQ
                        else
                        {
                            if (! oProcDef.FEQTableExists)
                                oProcDef.FEQTable = new Hashtable();
                            oProcDef.FEQTable[cFEQNameUp] = ParentObject;
                        }
                    }
                }
            }//end if USE
            else
            {
                // Passes this as params, so nested resolution can see it is inside a control
                // attribute.
                base.ResolveNames(oParent, oOwnerClass, this);
                // The properties come from the control's Type, or from the container's Parent; any
                // other kind of oParent makes the cast throw.
                CASTType oControlsParent = (oParent is CASTControlDecl? ((CASTControlDecl)oParent).Type: ((CASTControlContainerDecl)oParent).Parent);
                ResolvedElement = oControlsParent.ClassDecl.Lookup(Name, NameUp, this, EASTElementKind.MEMBERREF, null, null, null);
                if (ControlProp != null && ControlProp.IsAttribute)
                {
                    CASTType oPropType = ControlProp.ReturnType;
                    // A BOOL property given no arguments is a plain flag and needs no further
                    // checks.
                    if (oPropType.InternalType != EClarType.BOOL || (ArgumentsExists && Arguments.Count != 0))
                    {
                        // Exactly one argument whose type the property can receive is accepted as
                        // it is.
                        if (Arguments.Count != 1 || ! oPropType.CanReceive(((CASTExpression)Arguments[0]).GetExprType(), false))
                        {
                            // A value-typed property with no arguments skips the constructor
                            // lookup and goes straight to CONTROL_PARAM_REQUIRED.
                            if ((ArgumentsExists && Arguments.Count != 0) || !CASTType.IsClaValueType(oPropType.InternalType))
                            {
                                CError.SkipErrors(true);
                                // Errors are suppressed so that an unmatched constructor only
                                // leaves m_oPropParamCTOR null and the single error below is
                                // reported.
                                m_oPropParamCTOR = (CASTProcedureDecl)oPropType.ResolvedElement.Lookup(".Construct", ".CONSTRUCT", this, EASTElementKind.MEMBERREF, Arguments, null, null);
                                CError.SkipErrors(false);
                            }
                            if (m_oPropParamCTOR == null)
                                CError.Report(ErrorCode.CONTROL_PARAM_REQUIRED, Pos);
                        }
                    }//end if BOOL or one argument
                }//end if attribite
                else if (!IsOLE)
                    CError.Report(ErrorCode.PROPERTY_EXPECTED, Pos, Name);
            }//end if USE else
			// Also returned by the Processed guard, so repeated calls give the same element.
			return this;
		}
	}
}
