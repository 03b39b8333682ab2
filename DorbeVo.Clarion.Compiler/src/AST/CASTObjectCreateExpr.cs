/*
 * Represents a `new` expression in the AST and resolves it into a typed object creation. It covers
 * plain constructor calls, delegate construction, anonymous types built from an init list, arrays
 * sized by dim values or by nested init lists, collection initialisers and member init lists.
 * ResolveNames does the work in a fixed order: it infers a type when none was written, resolves
 * arguments, picks a constructor or delegate target, decides whether the init list is a collection
 * initialiser, and walks nested init lists to count each dimension into m_arrTrueDims. GetExprType
 * relies on that state: it checks dim values against the counts, type-checks the init list, fills
 * in missing dim values and caches the result. ResolveNames may also return a different node, a
 * rewritten runtime call, instead of this one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Clarion;

namespace ClarionCompiler.AST
{
	/// <summary>
	/// CAST object creation node. ('v = new > CASTObject < stat stat stat; 'foo(new > CASTObject < ());)
	/// </summary>
	public class CASTObjectCreateExpr : CASTExpression
	{
		/// <summary>
		/// Type written after `new`, or inferred by ResolveNames for anonymous objects and arrays;
		/// it stays null until then for those forms.
		/// </summary>
		private CASTType m_oType = null;
		/// <summary>
		/// Null means the source had no argument list; the Parameters getter turns null into a
		/// fresh empty collection, so use ParametersExists to tell absent from empty.
		/// </summary>
		private CASTExpressionCollection m_collParameters;
		private CASTExpressionCollection m_collInitList;
		private CASTExpressionCollection m_collDimVals;
		/// <summary>
		/// Add procedures found by CheckInitListTypes, one per collection-initialiser item in init
		/// list order; GetExprType creates it just before that check runs.
		/// </summary>
		private CASTElementCollection m_collInitAdd = null;
		/// <summary>
		/// Rank written in the source; 0 for a plain object, a delegate or a collection
		/// initialiser.
		/// </summary>
		private int m_iDimensions = 0;
		private int[] m_arrExtDims = null;
		/// <summary>
		/// One slot per dimension, holding the element count ResolveInitList found at that nesting
		/// level; for a collection initialiser it has a single slot with the item count. Example:
		/// {{1,2,3},{4,5,6}} with two dimensions yields [2,3].
		/// </summary>
		private int[] m_arrTrueDims = null;
		/// <summary>
		/// Set only by ResolveNames, when the type inherits IEnumerable and the first init entry is
		/// not a Name = value assignment.
		/// </summary>
		private bool m_bCollectionInit = false;
		
		/// <summary>
		/// Returns the kind of this expression.
		/// </summary>
		public override EExprKind Kind { get { return EExprKind.New; } }		
		/// <summary>
		/// Returns the name of this expression.
		/// </summary>
		public override string ExprName { get { return m_oType.Name; } }
		
		/// <summary>
		/// Checks if the array member variable is accessible.
		/// </summary>
		public override void CheckNonLocalVar()
		{
			// A collection initialiser is reported as NonLocalVariable outright, without looking
			// at its items.
			if (IsCollectionInit)
			{
				CError.Report(ErrorCode.NonLocalVariable, this.Pos);
				return;
			}
			if (InitListExists)
				CheckInitListLocVar(InitList);
			if (!ParametersExists)
				return;
			foreach (CASTExpression expr in Parameters)
				expr.CheckNonLocalVar();
		}

		/// <summary>
		/// Recursive because array init lists nest one collection per dimension; entries that are
		/// neither expressions nor collections are skipped.
		/// </summary>
		private void CheckInitListLocVar(CASTExpressionCollection coll)
		{
			foreach (object o in coll)
			{
				if (o is CASTExpression)
					((CASTExpression)o).CheckNonLocalVar();
				else if (o is CASTExpressionCollection)
					CheckInitListLocVar((CASTExpressionCollection)o);
			}
		}

		/// <summary>
		/// Returns if this is collection initialization.
		/// </summary>
		public bool IsCollectionInit { get { return m_bCollectionInit; } } 

		/// <summary>
		/// Gets the array of Add procedures for this collection initialization (if applicable).
		/// </summary>
		public CASTElementCollection InitAdds { get { return (m_collInitAdd == null) ? new CASTElementCollection() : m_collInitAdd; } }

		/// <summary>
		/// Gets or sets the type of the object being created.
		/// </summary>
		public CASTType Type
		{
			get { return m_oType; }
			set { m_oType = value; }
		}
		/// <summary>
		/// Gets or sets the list of constructor parameters to use if this is a newly created object.
		/// </summary>
		public CASTExpressionCollection Parameters
		{
			// The empty collection returned for a null field is not stored, so items added to it
			// are lost until a collection is assigned.
			get { return (m_collParameters == null) ? new CASTExpressionCollection() : m_collParameters; }
			set { m_collParameters = value; }
		}
		/// <summary>
		/// Returns whether this new object has constructor parameters.
		/// </summary>
		public bool ParametersExists { get { return (m_collParameters != null); } }

		/// <summary>
		/// Gets or sets the list of init list expressions to use if this is a newly created object.
		/// </summary>
		public CASTExpressionCollection InitList
		{
			get { return (m_collInitList == null) ? new CASTExpressionCollection() : m_collInitList; }
			set { m_collInitList = value; }
		}
		/// <summary>
		/// Returns whether this new object has an init list.
		/// </summary>
		public bool InitListExists { get { return (m_collInitList != null); } }

		/// <summary>
		/// Gets or sets the list of dim values to use if this is a newly created array.
		/// </summary>
		public CASTExpressionCollection DimVals
		{
			get { return (m_collDimVals == null) ? new CASTExpressionCollection() : m_collDimVals; }
			set { m_collDimVals = value; }
		}
		/// <summary>
		/// Returns whether this new expression has dim values.
		/// </summary>
		public bool DimValsExists { get { return (m_collDimVals != null); } }

		/// <summary>
		/// Gets or sets the array dimensions to use if this is a newly created array.
		/// </summary>
		public int Dimensions
		{
			get { return m_iDimensions; }
			set { m_iDimensions = value; }
		}

		/// <summary>
		/// Gets or sets the external dimensions of an array.
		/// </summary>
		public int[] ExtDims
		{
			get { return m_arrExtDims; }
			set { m_arrExtDims = value; }
		}
		
		/// <summary>
		/// Gets or sets if declaration is referenced.
		/// </summary>
		public bool Referenced
		{
			get
			{
				// Referenced is kept in the BuiltIn bit of m_iFlags, so reading or writing it
				// reads or writes that bit.
				if ((this.m_iFlags & CASTElement.EState.BuiltIn) != 0)
					return true;
				else
					return false;
			}
			set
			{
				if (value)
					this.m_iFlags |= CASTElement.EState.BuiltIn;
				else
					this.m_iFlags &= ~CASTElement.EState.BuiltIn;
			}
		}

		/// <summary>
		/// Cleans the expression.
		/// </summary>
		public override void Cleanup()
		{
		}

		/// <summary>
		/// Returns a String representing this object.
		/// </summary>
		public override string ToString(List<ASTQueryClause> oParams)
		{
			// Example: type Foo with arguments a, b and init list x gives "new Foo(a, b){x}"; dim
			// values and dimensions are not printed.
			string sToString = "new ";
			if (Type != null && Type.Name != null)
				sToString += Type.Name;
			if (ParametersExists) 
				sToString += "(" + Parameters.ToString(oParams) + ")";
			if (InitListExists)
				sToString += "{" + InitList.ToString(oParams) + "}";
			return sToString;
		}

		/// <summary>
		/// Resolves all the names in this node and all children nodes.
		/// </summary>
		/// <param name="oParent">The parent node.</param>
		/// <param name="oParams">An optional parameter.</param>
		/// <returns>The node the name should be transformed into.</returns>
		public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
		{
			// A non-null resolved name means this node was already resolved, so a second call
			// returns at once instead of redoing rewrites and error reports.
			if (m_oResolvedName != null)
				return this;
			base.ResolveNames(oParent, oOwnerClass, oParams);
			// No type was written, so it must be inferred from the init list, which is then
			// required.
			if (m_oType == null)
			{
				this.IsAnonymous = true;
				if (!InitListExists)
					CError.Report(ErrorCode.BadAnon, this.Pos);
				// Anonymous object: every init entry becomes a named member whose type is a
				// generic argument of the anonymous class.
				if (Dimensions == 0)
				{
					// easy case
					ArrayList nameList = new ArrayList();
					CASTGenericArgCollection genArgs = new CASTGenericArgCollection();
					for (int i = 0; i < InitList.Count; i++)
					{
						if (InitList[i] is CASTExpressionCollection)
						{
							CError.Report(ErrorCode.BadAnon, this.Pos);
							return this;
						}
						CASTExpression expr = (CASTExpression)InitList[i];
						// A bare X entry is rewritten in place into Name = X, where Name is what
						// GetStripName gives for the declaration X resolves to; the old parent is
						// kept through InitParent. An X that resolves to no declaration cannot
						// name a member and is an error.
						if (!(expr is CASTBinaryOperatorExpr))
						{	// not A = B form, only X form
							expr.ResolveNames(this, oOwnerClass, null);
							if (expr.ResolvedElement != null && expr.ResolvedElement is CASTDeclaration)
							{
								string sStripName = GetStripName(((CASTDeclaration)expr.ResolvedElement).Name);
								CASTElement oOldParent = expr.ParentObject;
								expr = new CASTBinaryOperatorExpr(new CASTSimpleReferenceExpr(sStripName, expr.Pos), EASTBinaryOperatorType.Equality, expr);
								expr.InitParent = oOldParent;
								InitList[i] = expr;
							}
							else
							{
								CError.Report(ErrorCode.BadAnon, this.Pos);
								return this;
							}
						}
						CASTBinaryOperatorExpr boe = (CASTBinaryOperatorExpr)expr;
						if (boe.Operator != EASTBinaryOperatorType.Equality)
						{
							CError.Report(ErrorCode.BadAnon, this.Pos);
							return this;
						}
						if (!(boe.LeftExpr is CASTSimpleReferenceExpr))
						{
							CError.Report(ErrorCode.BadAnon, this.Pos);
							return this;
						}
						string sName = boe.LeftExpr.ExprName;
						// Names are compared by their upper-case form, so members differing only
						// in case count as duplicates and stop resolution.
						string sNameUp = CLexAnalyzer.GetID(sName).NameUp;
						foreach (string sName2 in nameList)
						{
							string sNameUp2 = CLexAnalyzer.GetID(sName2).NameUp;
							if (sNameUp == sNameUp2)
							{
								CError.Report(ErrorCode.BadAnonDupl, boe.LeftExpr.Pos, sNameUp);
								return this;
							}
						}
						// Names found in m_htSoftWords cannot be member names of an anonymous
						// type.
						if (CASTDeclaration.m_htSoftWords.Contains(sNameUp))
						{
							CError.Report(ErrorCode.BadAnonWord, boe.LeftExpr.Pos, sName);
							return this;
						}
						nameList.Add(boe.LeftExpr.ExprName);
						// The right side may be substituted by name resolution; its type is
						// appended to genArgs, so genArgs stays in the same order as nameList.
						CASTElement oParentName = boe.RightExpr.ResolveNamesAndSubst(this, oOwnerClass, null);
						if (oParentName != null)
							boe.RightExpr = (CASTExpression)oParentName;
						CASTType oExprType = boe.RightExpr.GetExprType();
						if (oExprType == null)
						{
							CError.Report(ErrorCode.BadAnon, this.Pos);
							return this;
						}
						// A NULL-typed value gives no member type to infer, so it is rejected.
						if (oExprType.InternalType == EClarType.NULL)
						{
							CError.Report(ErrorCode.NoAnonNull, this.Pos);
							return this;
						}
						genArgs.Add(oExprType);
					}
					// The anonymous class is fetched by its member name list, and the new type is
					// bound to the collected argument types in the same order.
					CASTClassDecl classDecl = CurrentNamespace.GetAnonymClass(nameList);
					if (classDecl == null)
					{
						CError.Report(ErrorCode.BadAnon, this.Pos);
						return this;
					}
					CASTType newType = new CASTType(EClarType.OBJECT, classDecl, ERWAccess.READWRITE, true, 0);
					newType.GenericArgs = genArgs;
					m_oType = newType;
					return this;
				}
				// Anonymous array: the element type is taken from the first leaf, reached by
				// following the first entry of each nested collection; an empty level at any depth
				// is an error.
				if (InitList.Count == 0)
				{
					CError.Report(ErrorCode.BadAnon, this.Pos);
					return this;
				}
				// we look for a non-collection child to get the type from
				object oInitList = InitList[0];
				while (oInitList is CASTExpressionCollection)
				{
					if (((CASTExpressionCollection)oInitList).Count == 0)
					{
						CError.Report(ErrorCode.BadAnon, this.Pos);
						return this;
					}
					oInitList = ((CASTExpressionCollection)oInitList)[0];
				}

				if (oInitList is CASTExpression)
				{
					((CASTExpression)oInitList).ResolveNames(this, oOwnerClass, null);
					m_oType = ((CASTExpression)oInitList).GetExprType();
					if (m_oType == null)
					{
						CError.Report(ErrorCode.BadAnon, this.Pos);
						return this;
					}
					// The leaf's type is cloned before Dimensions and Access are changed, since it
					// serves as the element type; the array rank comes from m_iDimensions instead.
					m_oType = (CASTType)m_oType.Clone();
					m_oType.Dimensions = 0;
					m_oType.Access = ERWAccess.READWRITE;
				}
				else
				{
					CError.Report(ErrorCode.BadAnon, this.Pos);
					return this;
				}
			}
			// From here written and inferred types follow the same path.
			m_oType.ResolveNames(this, oOwnerClass, oParams, m_oType.Pos);
			if (ParametersExists)
				Parameters.ResolveNames(this, oOwnerClass, null);
			// Creating a delegate (not an array of them) needs exactly one argument: a lambda, a
			// method group or a value of a receivable type.
			if (m_oType.InternalType == EClarType.DELEGATE && m_iDimensions == 0)
			{
				if (!ParametersExists || Parameters.Count != 1)
					CError.Report(ErrorCode.CtorNotSpec, Pos, m_oType.GetTypeName());
				else
				{
					CASTExpression oExpr = (CASTExpression)Parameters[0];
					if (oExpr is CASTLambdaExpr)
					{
						// Lambda parameter types are inferred from the delegate signature and the
						// lambda is force-resolved before its type is read below.
						bool bRet = ((CASTLambdaExpr)oExpr).InferParameters(m_oType);
						if (!bRet)
							CError.Report(ErrorCode.BadDelegLambda, oExpr.Pos);
						((CASTLambdaExpr)oExpr).ForceResolve();
					}
					CASTType oExprType = oExpr.GetExprType();
					// Method group: ResolveDelegate picks an overload for the delegate, whose
					// return type must equal the delegate's; access and extension use are checked,
					// then the method returns early, skipping dims, init list and
					// CheckNewObjArguments.
					if (oExprType != null && oExprType.DelegateCandidates != null && oExprType.DelegateCandidates.Count > 0)
					{
						CASTProcedureList oProcs = oExprType.DelegateCandidates;
						oExpr.ResolvedElement = oExprType.ResolveDelegate(m_oType, null, oExpr);
						if (oExpr.ResolvedElement == null || m_oType.ResolvedElement == null || !(((CASTProcedureDecl)oExpr.ResolvedElement).ReturnType.IsEqualTo(((CASTProcedureDecl)m_oType.ResolvedElement).ReturnType, true)))
							CError.Report(ErrorCode.BadDelegFunc, Pos, m_oType.ResolvedDecl.FullName, ((CASTProcedureDecl)oProcs[0]).FullName);
						if (oExpr.ResolvedElement != null && oExpr.ResolvedElement is CASTDeclaration && !((CASTDeclaration)oExpr.ResolvedElement).IsAccessibleBy(OwnerClass))
						{
							CError.Report(ErrorCode.CallPrivFunc, oExpr.Pos, ((CASTProcedureDecl)oExpr.ResolvedElement).GetReportName(null));
							oExpr.ResolvedElement = null;
						}
						if (oExpr.IsExtension)
							CError.Report(ErrorCode.BadExtUse, oExpr.Pos, oExpr.ExprName);
						return this;
					}
					else if (oExprType != null && !m_oType.CanReceive(oExprType, false))
						CError.Report(ErrorCode.CtorNotSpec, Pos, m_oType.GetTypeName());
					if (oExpr.IsExtension)
						CError.Report(ErrorCode.BadExtUse, oExpr.Pos, oExpr.ExprName);
				}
			}
			// Rank is the larger of the written rank and the dim value count; new T[3,4] gives
			// Dimensions 2 and 2 values, so 2 slots.
			int iDims = Math.Max(m_iDimensions, DimVals.Count);
			if (iDims > 0)
				m_arrTrueDims = new int[iDims];
			// IEnumerable is resolved here only to test below whether the created type supports
			// collection initialisation.
			CASTType colArrType = new CASTType(typeof(System.Collections.IEnumerable));
			colArrType.InitParent = this;
			colArrType.ForceResolve();
			// Only the first init entry decides: Name = value means a member init list, while a
			// plain value or another operator form, such as a + b, marks a collection initialiser
			// if the type inherits IEnumerable.
			if (iDims == 0 && InitListExists && InitList.Count > 0)
			{
				if (InitList[0] is CASTBinaryOperatorExpr)
				{
					if (((CASTBinaryOperatorExpr)InitList[0]).Operator != EASTBinaryOperatorType.Equality)
					{
						if (m_oType.IsInheritedFrom(colArrType))
						{	// collection initialization
							m_bCollectionInit = true;
							// A single slot, later filled with the item count.
							m_arrTrueDims = new int[1];
						}
					}
				}
				else if (m_oType.IsInheritedFrom(colArrType))
				{	// collection initialization
					m_bCollectionInit = true;
					m_arrTrueDims = new int[1];
				}
			}
			m_oType.TestIfRefAllowed(this.Pos);
			// Creating a non-array object of type ANY is an error.
			if (iDims == 0 && m_oType.InternalType == EClarType.ANY)
			{
				CError.Report(ErrorCode.NoRefAny, Pos);
			}
			else if (iDims == 0 && m_oType.ResolvedElement != null && m_oType.ResolvedElement.IsClassDecl)
			{
				// The constructor is looked up as the member .Construct with the arguments in the
				// type's generic context; a found member that is not a procedure is discarded.
				ResolvedElement = m_oType.ResolvedElement.Lookup(".Construct", ".CONSTRUCT", this, EASTElementKind.MEMBERREF, Parameters, m_oType.MakeGenericContext(), null);
				if (m_oResolvedName != null && !(m_oResolvedName is CASTProcedureDecl))
					ResolvedElement = null;
				// A missing constructor is accepted only for a value type created with no
				// arguments.
				if (m_oResolvedName == null && (!m_oType.ClassDecl.IsValueType || (ParametersExists && Parameters.Count != 0)))
					CError.Report(ErrorCode.CtorNotSpec, Pos, m_oType.GetTypeName());
				else if (m_oResolvedName != null && !((CASTDeclaration)m_oResolvedName).IsAccessibleBy(OwnerClass))
					CError.Report(ErrorCode.CtorNotAccess, Pos, m_oType.GetTypeName());
				else if (((CASTClassDecl)m_oType.ResolvedElement).IsAbstract)
					CError.Report(ErrorCode.CtorIsAbstract, Pos, m_oType.GetReportName());
				// Legacy init types are first rewritten into
				// Clarion.RTLProcs.NewObj.<type>(arguments); if that call resolves, it replaces
				// this node, earlier errors at this position are skipped and any init list is an
				// error. Otherwise this node is kept.
				if (CASTType.IsLegacyInitType(m_oType.InternalType))
				{
					CASTSimpleReferenceExpr simpleRef = new CASTSimpleReferenceExpr("Clarion.RTLProcs.NewObj", this.Pos);
					CASTMemberReferenceExpr memberRef = new CASTMemberReferenceExpr(simpleRef, m_oType.InternalType.ToString(), this.Pos);
					CASTWithArgumentsExpr withArgs = new CASTWithArgumentsExpr(memberRef, this.Pos);
					withArgs.ResolvedParent = this.ParentObject;
					if (!withArgs.ArgumentsExists)
						withArgs.Arguments = new CASTExpressionCollection();
					withArgs.Arguments.AddRange(this.Parameters);
					memberRef.ResolvedParent = withArgs;
					simpleRef.ResolvedParent = memberRef;
					CASTElement oResolvedName = withArgs.ResolveNamesAndSubst(oParent, oOwnerClass, oParams);
					if (oResolvedName.ResolvedElement != null)
					{	// only accept this route if we resolve a new(clareion, legacy) as constructor
						CError.SkipErrorAt(this.Pos, true);	// skip any name resolve errors for prior statement
						if (this.InitListExists)
							CError.Report(ErrorCode.BadInitList, Pos);
						return oResolvedName;
					}
				}
			}
			else if (iDims == 0 && m_oType.ResolvedElement != null && m_oType.InternalType == EClarType.GENERIC_PARAM)
			{
				// A generic parameter can be created only with the default constructor constraint
				// and no arguments.
				CASTGenericParam param = (CASTGenericParam)m_oType.ResolvedElement;
				if ((param.GenericAttributes & EConstraints.DEFAULTCTOR) != EConstraints.DEFAULTCTOR || (Parameters != null && Parameters.Count > 0))
					CError.Report(ErrorCode.CtorNotSpec, this.Pos, m_oType.GetTypeName());
			}

			// Dims are allowed for classes, but don't do anything interesting.
			if (DimValsExists)
				DimVals.ResolveNames(this, oOwnerClass, null);

			// An array without an init list must give one dim value per dimension.
			if (m_iDimensions > 0 && !InitListExists && DimVals.Count != m_iDimensions)
				CError.Report(ErrorCode.BadNumDims, this.Pos);

			if (InitListExists && InitList.Count > 0)
			{
				if (m_iDimensions == 0)
				{
					if (m_bCollectionInit)
					{	// need to resolve
						// With one slot, ResolveInitList accepts only plain expressions at level
						// 0, so nested collections are errors; it returns the item count stored
						// here.
						m_arrTrueDims[0] = ResolveInitList(this, oOwnerClass, InitList, 0);
					}
					else
					{	// construct member projection and resolve
						ResolveObjectInitList(this, oOwnerClass);
					}
				}
				else
				{	// do dimension projection and resolve;
					// The top-level count goes in slot 0; deeper counts are filled by the
					// recursion.
					m_arrTrueDims[0] = ResolveInitList(this, oOwnerClass, InitList, 0);
				}
			}
			// Arguments are checked against the type last, once names and the constructor are
			// resolved.
			m_oType.CheckNewObjArguments(Parameters);
			return this;
		}

		/// <summary>
		/// Member init list: every entry must be Name = value, where Name is an instance property
		/// or field of the class; other entry kinds are reported.
		/// </summary>
		private void ResolveObjectInitList(CASTElement oParent, CASTClassDecl oOwnerClass)
		{
			CASTClassDecl oClassDecl = m_oType.ClassDecl;
			if (oClassDecl == null)
			{
				CError.Report(ErrorCode.BadInitList, this.Pos);
				return;
			}
			CASTGenericContext oContext = m_oType.MakeGenericContext();
			foreach (object o in InitList)
			{
				if (o is CASTBinaryOperatorExpr)
				{
					CASTBinaryOperatorExpr boe = (CASTBinaryOperatorExpr)o;
					if (boe.LeftExpr is CASTSimpleReferenceExpr)
					{
						CASTSimpleReferenceExpr sre = (CASTSimpleReferenceExpr)boe.LeftExpr;
						// Looked up in the type's generic context so members of generic classes
						// resolve against their actual arguments.
						CASTElement oElement = oClassDecl.Lookup(sre.Name, sre.NameUp, sre, EASTElementKind.MEMBERREF, null, oContext, null);
						if (oElement != null && !(oElement is CASTPropertyDecl) && !(oElement is CASTVariableDecl))
							oElement = null;
						if (oElement != null && ((CASTDeclaration)oElement).IsStatic) // don't allow static properties or variables
							oElement = null;
						if (oElement == null)
							CError.Report(ErrorCode.BadInitSym, sre.Pos, sre.Name, m_oType.GetReportName());
						else
						{
							sre.ResolvedElement = oElement;
							sre.Resolved = true;
						}
					}
					else
						CError.Report(ErrorCode.BadInitList, boe.LeftExpr.Pos);
					// The right side is resolved even when the left side was reported, so its own
					// errors still surface.
					boe.RightExpr.ResolveNames(oParent, oOwnerClass, null);
				}
				else if (o is CASTExpression)
					CError.Report(ErrorCode.BadInitList, ((CASTExpression)o).Pos);
				else if (o is CASTExpressionCollection)
					CError.Report(ErrorCode.BadInitList, ((CASTExpressionCollection)o).Pos);
				else
					CError.Report(ErrorCode.BadInitList, this.Pos);
			}
		}

		/// <summary>
		/// Resolve init list for new object creation.
		/// </summary>
		/// <param name="oParent">this.</param>
		/// <param name="oOwnerClass">the owner class for oParent.</param>
		/// <param name="collExprs">the collection of expressions to resolve.</param>
		/// <param name="iLevel">the current level for the expressions.</param>
		/// <returns>number of expressions for this particular collection.</returns>
		public int ResolveInitList(CASTElement oParent, CASTClassDecl oOwnerClass, CASTExpressionCollection collExprs, int iLevel)
		{
			// Plain expressions are allowed only at the last level and nested collections only
			// above it. The first sub-collection at a level sets the count for the level below,
			// and every sibling must match. Example with two dimensions: {{1,2},{3}} sets slot 1
			// to 2, then the count 1 of {3} is reported as BadDimsSpec.
			foreach (object o in collExprs)
			{
				if (o is CASTExpression)
				{
					CASTElement oExpr = (CASTElement)o;
					if (iLevel != m_arrTrueDims.Length - 1)
						CError.Report(ErrorCode.BadDimsSpec, oExpr.Pos);
					else
						oExpr.ResolveNames(oParent, oOwnerClass, null);
				}
				else
				{
					if (iLevel == m_arrTrueDims.Length - 1)
						CError.Report(ErrorCode.BadDimsSpec, ((CASTExpressionCollection)o).Pos);
					else
					{
						int iNum = ResolveInitList(oParent, oOwnerClass, (CASTExpressionCollection)o, iLevel + 1);
						// Zero means not yet set, so an empty first sub-collection leaves the slot
						// open for the next sibling to set.
						if (m_arrTrueDims[iLevel + 1] == 0)
							m_arrTrueDims[iLevel + 1] = iNum;
						else if (m_arrTrueDims[iLevel + 1] != iNum)
							CError.Report(ErrorCode.BadDimsSpec, ((CASTExpressionCollection)o).Pos);
					}
				}
			}
			// The count of this collection is returned for the caller to store or compare.
			return collExprs.Count;
		}

		/// <summary>
		/// Check init list for new object creation.
		/// </summary>
		/// <param name="collExprs">the collection of expressions to check.</param>
		/// <returns>true if successful.</returns>
		public bool CheckInitListTypes(CASTExpressionCollection collExprs)
		{
			// Checks recurse through nested collections and keep going after a failure, so all bad
			// items are reported; the result is false if any failed.
			bool bRet = true;
			foreach (object o in collExprs)
			{
				if (o is CASTExpression)
				{
					if (m_bCollectionInit)
					{	// collection init
						CASTExpressionCollection collVars = new CASTExpressionCollection();
						collVars.Add(o);
						// Collection initialiser: Add is looked up with the item as its only
						// argument, and each match is appended to m_collInitAdd in init list
						// order.
						CASTElement oElement = m_oType.ClassDecl.Lookup("Add", "ADD", (CASTExpression)o, EASTElementKind.MEMBERREF, collVars, m_oType.MakeGenericContext(), null);
						if (oElement == null)
							CError.Report(ErrorCode.NoMatchInitList, ((CASTExpression)o).Pos, false, true, m_oType.GetReportName());
						else
							m_collInitAdd.Add(oElement);
					}
					else
					{	// array init
						CASTType oInitItemType = ((CASTExpression)o).GetExprType();
						// Array init: the element type is derived from a clone of the array type
						// carrying the written rank and ExtDims. A reference element requires a
						// reference item unless the element type IsClaString.
						CASTType oElemType = (CASTType)m_oType.Clone();
						oElemType.Dimensions = m_iDimensions;
						oElemType.ExtDims = this.ExtDims;
						oElemType = oElemType.GetElemType();
						if ((!oElemType.CanReceive(oInitItemType, false) && oInitItemType != null) ||
							(oElemType.Dimensions == 0 && oElemType.IsReference && oInitItemType != null && !oInitItemType.IsReference && !oElemType.IsClaString()))
						{
							CError.Report(ErrorCode.InitListBadType, ((CASTExpression)o).Pos, oInitItemType.GetTypeName(), oElemType.GetTypeName());
							bRet = false;
						}
						// For delegate arrays, each method-group item is resolved to the overload
						// matching the delegate.
						if (bRet && m_oType.InternalType == EClarType.DELEGATE && oInitItemType != null && oInitItemType.DelegateCandidates != null)
						{
							CASTProcedureList oProcs = oInitItemType.DelegateCandidates;
							((CASTExpression)o).ResolvedElement = oInitItemType.ResolveDelegate(m_oType, ((CASTExpression)o).ResolvedElement, ((CASTExpression)o));
							if (((CASTExpression)o).ResolvedElement == null)
								CError.Report(ErrorCode.BadDelegFunc, ((CASTExpression)o).Pos, m_oType.ResolvedDecl.FullName, ((CASTProcedureDecl)oProcs[0]).FullName);
						}
					}
				}
				else
				{
					if (!CheckInitListTypes((CASTExpressionCollection)o))
						bRet = false;
				}
			}
			return bRet;
		}

		/// <summary>
		/// Check init list for new object creation.
		/// </summary>
		/// <returns>true if successful.</returns>
		public bool CheckObjectInitList()
		{
			// Anonymous types take member types from their values, so there is nothing to check.
			if (this.IsAnonymous)
				return true;
			bool bRet = true;
			foreach (object o in InitList)
			{
				if (o is CASTBinaryOperatorExpr)
				{
					// The right side must be readable and the left writable; because of &&, the
					// write check is skipped when the read check fails.
					bool bSucceeded = ((CASTBinaryOperatorExpr)o).RightExpr.RequireReadAccess(false) && ((CASTBinaryOperatorExpr)o).LeftExpr.RequireWriteAccess();
					if (!bSucceeded)
						bRet = false;
					CASTType oType = ((CASTBinaryOperatorExpr)o).LeftExpr.GetExprType();
					CASTType oInitItemType = ((CASTBinaryOperatorExpr)o).RightExpr.GetExprType();
					// Assignability is checked only when both types are known, avoiding duplicate
					// errors for unresolved sides.
					if (oType != null && oInitItemType != null && !oType.CanReceive(oInitItemType, false))
					{
						CError.Report(ErrorCode.InitListBadType, ((CASTExpression)o).Pos, oInitItemType.GetTypeName(), oType.GetTypeName());
						bRet = false;
					}
				}
			}
			return bRet;
		}

		/// <summary>
		/// Returns the type of this object.
		/// </summary>
		public override CASTType GetExprType()
		{
			// Computed once and cached in m_oExprType; it stays null while m_oType is null, as
			// after a failed anonymous inference.
			if (m_oExprType == null && m_oType != null)
			{
				if (DimValsExists && DimVals.Count > 0)
				{	// want to estimate things better
					foreach (CASTExpression oExpr in DimVals)
					{
						// Each dim value must be integral; a constant that is negative, or whose
						// evaluation throws, is reported as NegDimVal.
						oExpr.RequireIntegralType("an integer value");
						if (oExpr.IsEvaluatable())
						{
							try
							{
								int val = oExpr.GetEvalInt32();
								if (val < 0)
									CError.Report(ErrorCode.NegDimVal, oExpr.Pos);
							}
							catch (System.Exception)
							{
								CError.Report(ErrorCode.NegDimVal, oExpr.Pos);
							}
						}
					}
					// With an init list every dim value must be constant and equal the counted
					// size; new T[2]{1,2,3} counts 3, which is reported as BadDimsSpec.
					if (InitListExists && InitList.Count > 0)
					{
						// we can only check for a constant initializer all dimensions are evaluatable types but not equals forms
						for (int i = 0; i < DimVals.Count; i++)
						{
							CASTExpression oExpr = (CASTExpression)DimVals[i];
							if (!oExpr.IsEvaluatable())
								CError.Report(ErrorCode.NegDimVal, oExpr.Pos);
							else if (oExpr.GetEvalInt32() != m_arrTrueDims[i])
								CError.Report(ErrorCode.BadDimsSpec, oExpr.Pos);
						}
					}
				}
				if (InitListExists && InitList.Count > 0)
				{
					if (m_bCollectionInit)
						m_collInitAdd = new CASTElementCollection();
					if (m_iDimensions > 0 || m_bCollectionInit)
						CheckInitListTypes(InitList);
					else
						CheckObjectInitList();
				}
				// No dim values written: constants are added from the counted sizes, so
				// {{1,2},{3,4}} gains dim values 2 and 2; a collection initialiser gains its item
				// count.
				if (DimVals.Count == 0 && m_arrTrueDims != null && m_arrTrueDims.Length > 0)
				{
					for (int i = 0; i < m_arrTrueDims.Length; i++)
					{
						CASTPrimitiveExpr oExpr = new CASTPrimitiveExpr(m_arrTrueDims[i], this.Pos);
						if (!DimValsExists)
							this.DimVals = new CASTExpressionCollection();
						DimVals.Add(oExpr);
					}
				}
				// Rank is the counted dimension count, except for a collection initialiser, which
				// creates a plain object of rank 0.
				m_oExprType = new CASTType(EClarType.OBJECT, m_oType.ResolvedDecl, ERWAccess.READWRITE, false, (m_arrTrueDims != null && !this.IsCollectionInit) ? m_arrTrueDims.Length : 0);
				m_oExprType.InternalType = m_oType.InternalType;
				m_oExprType.IsReference = m_oType.IsReference;
				m_oExprType.GenericArgs = m_oType.GenericArgs;
				m_oExprType.ExtDims = this.ExtDims;
			}
			return m_oExprType;
		}

		/// <summary>
		/// Returns a clone of this AST object.
		/// </summary>
		public override object Clone()
		{
			// The three expression collections are deep-copied and reparented to the clone so
			// later resolution edits the clone's children only; other fields are left as
			// base.Clone leaves them.
			CASTObjectCreateExpr clone = (CASTObjectCreateExpr)base.Clone();
			if (m_collParameters != null)
			{
				clone.m_collParameters = (CASTExpressionCollection)m_collParameters.Clone();
				clone.m_collParameters.SetParent(clone);
			}
			if (m_collInitList != null)
			{
				clone.m_collInitList = (CASTExpressionCollection)m_collInitList.Clone();
				clone.m_collInitList.SetParent(clone);
			}
			if (m_collDimVals != null)
			{
				clone.m_collDimVals = (CASTExpressionCollection)m_collDimVals.Clone();
				clone.m_collDimVals.SetParent(clone);
			}
			return clone;
		}
	}
}
