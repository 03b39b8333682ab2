using System;
using System.Linq;
using System.Text;
using System.CodeDom;
using ClarionCompiler.AST;

namespace ClarionCompiler.ASTCodeGenerator
{
	/// <summary>
	/// Common base for statement converters; derived constructors must set both fields before
	/// Convert is called.
	/// </summary>
	internal abstract class StmtConverterBase
	{
		protected CASTStatement m_oStmt;
		protected CodeStatementCollection m_collParentStmts;

		/// <summary>
		/// Builds the CodeDOM statement from the fields the derived constructor has already filled.
		/// </summary>
		protected abstract CodeStatement Convert();
	}

	internal abstract class AssignStmtConverter : StmtConverterBase
	{
		/// <summary>
		/// The two sides of the assignment; every other field below is derived from these two by
		/// the constructor.
		/// </summary>
		protected CASTExpression m_oLeftExpr, m_oRightExpr;
		/// <summary>
		/// Elements the sides resolve to, used to tell property targets (CASTPropertyDecl) from
		/// variables and to reach a property's declaring class.
		/// </summary>
		protected CASTElement m_oLeftRes, m_oRightRes;
		protected CASTType m_oLeftType, m_oRightType;
		/// <summary>
		/// InternalType of the two types, cached so the dispatch can compare enum values directly.
		/// </summary>
		protected EClarType m_eLeftType, m_eRightType;

		/// <summary>
		/// Returns true only for a property whose parent is a class named Clarion.CKey, CBlob,
		/// CFile or CView, compared case-insensitively; any other element, including properties of
		/// other classes, gives false.
		/// </summary>
		protected static bool IsClarProp(CASTExpression oExpr)
		{
			if (oExpr.ResolvedElement is CASTPropertyDecl && oExpr.ResolvedElement.ParentObject is CASTClassDecl)
			{
				string strClassName = ((CASTClassDecl)oExpr.ResolvedElement.ParentObject).FullName;

                if (strClassName.Equals("Clarion.CKey", StringComparison.CurrentCultureIgnoreCase) 
                    || strClassName.Equals("Clarion.CBlob", StringComparison.CurrentCultureIgnoreCase) 
                    || strClassName.Equals("Clarion.CFile", StringComparison.CurrentCultureIgnoreCase)
                    || strClassName.Equals("Clarion.CView", StringComparison.CurrentCultureIgnoreCase)
                    )
					return true;
			}

			return false;
		}

		/// <summary>
		/// Precondition: IsClarProp(m_oLeftExpr) is true, so the cast to CASTClassDecl below
		/// succeeds; the branches only shape the right side, and the left is converted the same way
		/// in every case.
		/// </summary>
		protected CodeStatement AssignToClarProps()
		{
			CodeAssignStatement oAssignStmt = new CodeAssignStatement();
			oAssignStmt.Left = CASTExprConverter.Convert(m_oLeftExpr);

			string strClassName = ((CASTClassDecl)m_oLeftRes.ParentObject).FullName;
            bool bIsCKeyOrCBlob = strClassName.Equals("Clarion.CKey", StringComparison.CurrentCultureIgnoreCase)
                              || strClassName.Equals("Clarion.CBlob", StringComparison.CurrentCultureIgnoreCase);

            bool bIsCFile = strClassName.Equals("Clarion.CFile", StringComparison.CurrentCultureIgnoreCase);
            bool bIsCView = strClassName.Equals("Clarion.CView", StringComparison.CurrentCultureIgnoreCase);

            CodeExpression oRightExpr = CASTExprConverter.Convert(m_oRightExpr);

            // Right side passes unchanged for a System.String value, for a blob, memo or KEY going
            // into a CFile or CView property, and, because && binds tighter than ||, for a GROUP
            // into CFile or a FILE into CView.
            if (m_eRightType == EClarType.STRING ||
                 ((bIsCFile || bIsCView) && (TypeConverter.IsBlobOrMemo(m_eRightType) || m_eRightType == EClarType.KEY)) ||
                (bIsCFile && m_eRightType == EClarType.GROUP || bIsCView && m_eRightType == EClarType.FILE))			// CKey::TEXT = "abcd"
			{
				oAssignStmt.Right = oRightExpr;
			}
			else if (TypeConverter.IsClaStr(m_eRightType) ||
                    (bIsCKeyOrCBlob && TypeConverter.IsBlobOrMemo(m_eRightType)))
			{
				// Clarion string values, and blob or memo values assigned to CKey or CBlob
				// properties, are cast to System.String.
				oAssignStmt.Right = new CodeCastExpression(new ClaCodeTypeReference("System.String"), oRightExpr);
			}
			else if ((bIsCFile || bIsCView) && TypeConverter.IsObjectOrAny(m_oRightType))	// CFile/CView::ZZZ_FILEnn = MyObj as CObject
			{
                // Reached for CFile or CView targets whose right side is an object or ANY.
                if (bIsCFile || bIsCView)
                {
                    // An ANY is unwrapped through its Value property so the runtime cast helper
                    // receives the held value.
                    if (TypeConverter.IsAny(m_oRightType))
                        oRightExpr = new CodePropertyReferenceExpression(oRightExpr, "Value");

                    // The helper name follows the target class, for example a CView target uses
                    // CastObjectToCViewPropertyObject.
                    string strClassType = bIsCFile ? "CastObjectToCFilePropertyObject" : "CastObjectToCViewPropertyObject";

                    oAssignStmt.Right = TypeConverter.GetRTLSupportMethod(strClassType, oRightExpr);
                }
			}
			else
			{
                // Every remaining case converts the right side to OBJECT through TypeConverter.
                CASTType objectType = new CASTType(EClarType.OBJECT);
                oAssignStmt.Right = TypeConverter.ConvertExpr(objectType, m_oRightType, oRightExpr);
			}

			return oAssignStmt;
		}
	}

	/// <summary>
	/// Converts assignments that copy a value, choosing the emitted form from the kinds of both
	/// sides.
	/// </summary>
	internal class ValueAssignStmtConverter : AssignStmtConverter
	{
		#region Constructor

		/// <summary>
		/// GetExprType runs once per side here, and every branch of Convert reuses the cached
		/// results.
		/// </summary>
		public ValueAssignStmtConverter(CASTAssignStmt oStmt, CodeStatementCollection collParentStmts)
		{
			m_oStmt = oStmt;
			m_collParentStmts = collParentStmts;

			m_oLeftExpr = ((CASTAssignStmt)m_oStmt).LeftExpr;
			m_oRightExpr = ((CASTAssignStmt)m_oStmt).RightExpr;
			m_oLeftRes = m_oLeftExpr.ResolvedElement;
			m_oRightRes = m_oRightExpr.ResolvedElement;

			m_oLeftType = m_oLeftExpr.GetExprType();
			m_oRightType = m_oRightExpr.GetExprType();

			m_eLeftType = m_oLeftType.InternalType;
			m_eRightType = m_oRightType.InternalType;
		}
		#endregion

		#region Convert
		public static CodeStatement Convert(CASTAssignStmt oStmt, CodeStatementCollection collParentStmts)
		{
			ValueAssignStmtConverter oConverter = new ValueAssignStmtConverter(oStmt, collParentStmts);
			CodeStatement oRes = oConverter.Convert();

			// include line pragma
			CASTStmtConverter.AddLinePragma(oStmt, oRes);

			return oRes;
		}

		/// <summary>
		/// Order matters: earlier, narrower tests must win, such as runtime-class properties before
		/// general properties, and ANY properties before plain ANY variables.
		/// </summary>
		protected override CodeStatement Convert()
		{
			// Checked first so a property of the four runtime classes never reaches the general
			// property or type branches.
			if (IsClarProp(m_oLeftExpr))			// CFile::ZZZ_FILEnn = ...
				return AssignToClarProps();

			// A property target is replaced with a new wrapper object, while the later AssignToAny
			// and AssignToWrappedRef paths update an existing variable in place.
			bool isProp = m_oLeftRes is CASTPropertyDecl;

			if (isProp)
			{
				if (TypeConverter.IsAny(m_oLeftType) || TypeConverter.IsWrappedReferenceExpr(m_oLeftExpr))
					return AssignToAnyOrWrappedRefProp();
			}

			// assignment of arrays (special syntax)
			if (m_eLeftType == EClarType.BYTE && m_oLeftType.Dimensions > 0)
			{
				// A BYTE array receiving a Clarion string, blob or memo is filled by a runtime
				// copy; any other right side falls through to the array and later cases.
				if (TypeConverter.IsClaStr(m_oRightType.InternalType) || TypeConverter.IsBlobOrMemo(m_oRightType.InternalType))
					return AssignClaStrToArrOfBytes();
			}

			// Two array sides are copied element by element with Array.Copy rather than assigned
			// by reference.
			if (m_oLeftType.Dimensions > 0 && m_oRightType.Dimensions > 0)		// if both are arrays
				return AssignArrToArr();

			// if left is slicing
			if (m_oLeftExpr.GetType() == typeof(CASTWithIndicesExpr) && m_oLeftRes.GetType() != typeof(CASTIndexerDecl))
			{
				// Indexer calls are excluded by the test above; an expression with more indices
				// than its base has dimensions, such as a plain string (0 dimensions) written as
				// s[3:5], is a string slice or character position.
				CASTWithIndicesExpr oExpr = (CASTWithIndicesExpr)m_oLeftExpr;

				if (oExpr.Expr.GetExprType().Dimensions < oExpr.Indices.Count)
					return AssignToClaStrSliceOrItem();
			}

			// ANY variables keep their object and receive the new value through Value.
			if (TypeConverter.IsAny(m_oLeftType))
				return AssignToAny();

			if (TypeConverter.IsWrappedReferenceExpr(m_oLeftExpr))
				return AssignToWrappedRef();

			// A System.String target is a plain assignment after the right side is converted to a
			// string.
			if (m_eLeftType == EClarType.STRING)
				return AssignToSysStr();

			// Clarion strings, blobs and memos are updated through AssignString, or rebuilt if
			// they are properties.
			if (TypeConverter.IsClaStr(m_eLeftType) || TypeConverter.IsBlobOrMemo(m_eLeftType))
				return AssignToClaStr();

			// Procedure-typed targets take a delegate built from a procedure or a NULL right side.
			if (m_oLeftType.ResolvedElement is CASTProcedureDecl && (m_oRightType.ResolvedElement is CASTProcedureDecl || m_oRightType.InternalType == EClarType.NULL))
			{
				CodeAssignStatement oAssignStmt = new CodeAssignStatement();
				oAssignStmt.Left = CASTExprConverter.Convert(m_oLeftExpr);
				oAssignStmt.Right = CASTExprConverter.ConvertDelegate(m_oRightExpr);

				return oAssignStmt;
			}

			// Decimal variables are updated in place through Assign; decimal properties skip this
			// and reach the later branches.
			if (TypeConverter.IsClaDec(m_eLeftType) && !isProp)
				return AssignToClaDec();

			bool isLeftObject = TypeConverter.IsObjectOrAny(m_oLeftType);
			bool isRightObject = TypeConverter.IsObjectOrAny(m_oRightType);

			bool isLeftIClaRef = m_oLeftType.IsClarionClass();
			bool isRightIClaRef = m_oRightType.IsClarionClass();

			bool isLeftGroup = m_eLeftType == EClarType.GROUP;
			bool isRightGroup = m_eRightType == EClarType.GROUP;

			bool isRightQueue = m_eRightType == EClarType.QUEUE;
			bool isLeftQueue = m_eLeftType == EClarType.QUEUE;

			// Internal types are allowed as sources only for group or queue targets in the test
			// below.
			bool isRightInternal = TypeConverter.IsInternalType(m_eRightType);

			// Pairs that copy through RTLSupport.__CLA_CopyFrom: object or ANY with object, ANY,
			// class reference, group or queue on either side; group or queue on the left with a
			// group, queue or internal type on the right; and two Clarion class references.
			if ((isLeftObject && (isRightObject || isRightIClaRef || isRightGroup || isRightQueue)) ||  // if left is object or any
				 (isRightObject && (isLeftObject || isLeftIClaRef || isLeftGroup || isLeftQueue)) ||					// if right is object or any
				 ((isLeftGroup || isLeftQueue) && (isRightGroup || isRightQueue || isRightInternal)) ||
				  (isLeftIClaRef && isRightIClaRef))
			{
				CodeExpression oLeftExpr = CASTExprConverter.Convert(m_oLeftExpr);
				CodeExpression oRightExpr = CASTExprConverter.Convert(m_oRightExpr);


				// A queue target is copied into the record returned by __GetRecord, not into the
				// queue object itself.
				if (isLeftQueue)
				{
					CodeMethodInvokeExpression oInvokeExpr = new CodeMethodInvokeExpression(oLeftExpr, "__GetRecord");
					oLeftExpr = oInvokeExpr;
				}

				if (isLeftObject || isLeftGroup || isLeftQueue)
				{
					if (isRightObject || isRightGroup || isRightQueue || isRightInternal)
					{
						// Reads as (left is neither queue nor group) or (right is not group), so a
						// group or queue target with a GROUP right side keeps its unconverted
						// expression.
						if (!isLeftQueue && !isLeftGroup || !isRightGroup)
						{
							// group or queue record filled from a string value
							if ((isLeftGroup || isLeftQueue) && !isRightQueue)
							{
								// InitParent is set before ForceResolve so the new CLASTRING type
								// is resolved relative to the right expression before ConvertExpr
								// uses it.
								CASTType oStrType = new CASTType(EClarType.CLASTRING);
								oStrType.InitParent = m_oRightExpr;
								oStrType.ForceResolve();

								oRightExpr = TypeConverter.ConvertExpr(oStrType, m_oRightType, oRightExpr, true);

								CodeMethodInvokeExpression oCastExpr = new CodeMethodInvokeExpression();
								// For example, a GROUP target with a string right side becomes
								// RTLGroupSupport.CastClarion_ClaStringToClarion_CGroup((CGroup)left,
								// value), and the method returns before __CLA_CopyFrom.
								oCastExpr.Method = new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression("Clarion.RTLGroupSupport"), "CastClarion_ClaStringToClarion_CGroup");
								oCastExpr.Parameters.Add(new CodeCastExpression(typeof(Clarion.CGroup), oLeftExpr));
								oCastExpr.Parameters.Add(oRightExpr);

								return new CodeExpressionStatement(oCastExpr);
							}

                            // Other sources are converted to the left's type; for example, a GROUP
                            // target with a QUEUE right side reaches this line.
                            oRightExpr = TypeConverter.ConvertExpr(m_oLeftType, m_oRightType, oRightExpr, true);
						}
					}
				}

				CodeMethodInvokeExpression oExpr = new CodeMethodInvokeExpression();
				oExpr.Method = new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression("Clarion.RTLSupport"), "__CLA_CopyFrom");
				oExpr.Parameters.Add(oLeftExpr);
				oExpr.Parameters.Add(oRightExpr);

				return new CodeExpressionStatement(oExpr);
			}

			// Fallthrough for every remaining pair: a plain assignment with the right side
			// converted to the left's type.
			CodeExpression oExprLeft = CASTExprConverter.Convert(m_oLeftExpr);
            CodeExpression oExprRight = TypeConverter.ConvertExpr(m_oLeftType, m_oRightExpr, true);

			return new CodeAssignStatement(oExprLeft, oExprRight);
		}

		#region private help methods

		#region Assignment to Claradoc properties

        /// <summary>
        /// Creates a new wrapper for an ANY or wrapped-reference property: ClaAny for ANY,
        /// otherwise the RefWraps class named by GetVarWrapperTypeName.
        /// </summary>
        private CodeStatement AssignToAnyOrWrappedRefProp()
        {
            bool isLeftAny = m_eLeftType == EClarType.ANY;
            bool isLeftWrappedRef = TypeConverter.IsWrappedReferenceExpr(m_oLeftExpr);
            bool isRightWrappedRef = TypeConverter.IsWrappedReferenceExpr(m_oRightExpr);

            CodeExpression oLeftExpr = CASTExprConverter.Convert(m_oLeftExpr);
            CodeExpression oRightExpr = CASTExprConverter.Convert(m_oRightExpr);

            // A wrapped-reference source is unwrapped through Value before the conversion to the
            // left's type.
            if (isRightWrappedRef)
                oRightExpr = new CodePropertyReferenceExpression(oRightExpr, "Value");

            oRightExpr = TypeConverter.ConvertExpr(m_oLeftType, m_oRightType, oRightExpr, true);

            if (isLeftAny)
                oRightExpr = new CodeObjectCreateExpression(new ClaCodeTypeReference("Clarion.ClaAny"), oRightExpr);
            else if (isLeftWrappedRef)
                oRightExpr = new CodeObjectCreateExpression(new ClaCodeTypeReference("Clarion.RefWraps." + TypeConverter.GetVarWrapperTypeName(m_eLeftType)), oRightExpr);

            return new CodeAssignStatement(oLeftExpr, oRightExpr);
        }

        #endregion Assignment to Claradoc properties

		#region Assign to interfaces

        /// <summary>
        /// Emits Array.Copy(right, left, left.Length); the count comes from the target, so
        /// Array.Copy throws ArgumentException when the source is shorter.
        /// </summary>
        private CodeStatement AssignArrToArr()
        {
            //System.Array.Copy(right, left, somenumber);

            CodeMethodInvokeExpression oInvokeExpr = new CodeMethodInvokeExpression();
            oInvokeExpr.Method = new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression("System.Array"), "Copy");

            CodeExpression oLeftExpr = CASTExprConverter.Convert(m_oLeftExpr);

            oInvokeExpr.Parameters.Add(CASTExprConverter.Convert(m_oRightExpr));
            oInvokeExpr.Parameters.Add(oLeftExpr);
            oInvokeExpr.Parameters.Add(new CodePropertyReferenceExpression(oLeftExpr, "Length"));

            return new CodeExpressionStatement(oInvokeExpr);
        }


        /// <summary>
        /// The ANY variable is not replaced; its Value property is set to the converted right side.
        /// </summary>
        private CodeStatement AssignToAny()		// left is Any
        {
            CodeAssignStatement oAssignStmt = new CodeAssignStatement();

            oAssignStmt.Left = new CodePropertyReferenceExpression(CASTExprConverter.Convert(m_oLeftExpr), "Value");
            oAssignStmt.Right = TypeConverter.ConvertExpr(m_oLeftType, m_oRightType, CASTExprConverter.Convert(m_oRightExpr), true);

            return oAssignStmt;
        }

        /// <summary>
        /// The existing wrapper is updated through SetValue; a wrapped-reference source is first
        /// cast to its system type.
        /// </summary>
        private CodeStatement AssignToWrappedRef()		// left is interface object reference
        {
            CodeExpression oLeftExpr = CASTExprConverter.Convert(m_oLeftExpr);
            CodeExpression oRightExpr = CASTExprConverter.Convert(m_oRightExpr);
            if (TypeConverter.IsWrappedReferenceExpr(m_oRightExpr))
                oRightExpr = new CodeCastExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(m_eRightType)), oRightExpr);

            CodeExpression oEqualsExpr = TypeConverter.ConvertExpr(m_oLeftType, m_oRightType, oRightExpr, true);

            return GetSetValue(oLeftExpr, oEqualsExpr);
        }

		#endregion Assign to interfaces

		#region Assign to ClaStr

        /// <summary>
        /// Emits a ReplaceSlice call built by GetSlicingMethod, with the new value appended as the
        /// last argument.
        /// </summary>
        private CodeStatement AssignToClaStrSliceOrItem()
        {
            //myStr[3:5]="a" --> clastrObj.ReplaceSlice(3, 5, "a");   

            CodeMethodInvokeExpression oInvokeExpr = TypeConverter.GetSlicingMethod((CASTWithIndicesExpr)m_oLeftExpr, "ReplaceSlice");

            // A byte array goes to ReplaceSlice as it is; any other value is converted to the
            // System.String its other overload takes.
            if (m_eRightType == EClarType.BYTE && m_oRightType.Dimensions > 0)
                oInvokeExpr.Parameters.Add(CASTExprConverter.Convert(m_oRightExpr));
            else
                oInvokeExpr.Parameters.Add(TypeConverter.ConvertExpr(new CASTType(EClarType.STRING), m_oRightType, CASTExprConverter.Convert(m_oRightExpr), true));

            return new CodeExpressionStatement(oInvokeExpr);
        }

        /// <summary>
        /// A wrapped-reference source is cast to its system type before the conversion to
        /// System.String.
        /// </summary>
        private CodeStatement AssignToSysStr()          // left is System.String
        {
            CodeExpression oLeftExpr = CASTExprConverter.Convert(m_oLeftExpr);
            CodeExpression oRightExpr = CASTExprConverter.Convert(m_oRightExpr);
            if (TypeConverter.IsWrappedReferenceExpr(m_oRightExpr))
                oRightExpr = new CodeCastExpression(new ClaCodeTypeReference(TypeConverter.GetSysTypeByClaType(m_eRightType)), oRightExpr);

            oRightExpr = TypeConverter.ConvertExpr(new CASTType(EClarType.STRING), m_oRightType, oRightExpr, true);

            return new CodeAssignStatement(oLeftExpr, oRightExpr);
        }

        /// <summary>
        /// A byte-array source passes as it is, and NULL is cast to System.String; non-string
        /// sources are converted to the left's type, while Clarion strings and System.String pass
        /// unchanged.
        /// </summary>
        private CodeStatement AssignToClaStr()          // left is ClaString, CString, PString, CBlob ...
        {
            CodeExpression oLeftExpr = CASTExprConverter.Convert(m_oLeftExpr);
            CodeExpression oRightExpr = CASTExprConverter.Convert(m_oRightExpr);

            //-----adjust right expression------
            if (m_eRightType == EClarType.BYTE && m_oRightType.Dimensions > 0)
            {
            }
            else if (m_eRightType == EClarType.NULL)
            {
                oRightExpr = new CodeCastExpression(new ClaCodeTypeReference("System.String"), oRightExpr);
            }
            else if (TypeConverter.IsClaStr(m_eRightType) == false && m_eRightType != EClarType.STRING)
            {
                oRightExpr = TypeConverter.ConvertExpr(m_oLeftType, m_oRightType, oRightExpr, true);
            }

            // A property gets a new ClaString of the left's string kind, while a variable keeps
            // its object and receives AssignString.
            if (m_oLeftRes is CASTPropertyDecl)
            {
                oRightExpr = new CodeObjectCreateExpression(new ClaCodeTypeReference("Clarion.ClaString"),
                                                            oRightExpr, TypeConverter.GetClaStrKindField(m_eLeftType));
                return new CodeAssignStatement(oLeftExpr, oRightExpr);
            }

            return GetAssignString(oLeftExpr, oRightExpr);
        }

		#endregion Assign to ClaStr

		#region Assign to decimal

        /// <summary>
        /// The target decimal object is updated in place through Assign, with the right side
        /// converted to the decimal type first.
        /// </summary>
        private CodeStatement AssignToClaDec()
        {
            CodeExpression oLeftExpr = CASTExprConverter.Convert(m_oLeftExpr);
            CodeExpression oRightExpr = CASTExprConverter.Convert(m_oRightExpr);

            oRightExpr = TypeConverter.ConvertExpr(m_oLeftType, m_oRightType, oRightExpr, true);

            return GetMethod("Assign", oLeftExpr, oRightExpr);
        }

		#endregion Assign to decimal

		#region Assign ClaString to byte[];

        /// <summary>
        /// Copies through RTLSupport.CopyClaStrToArrOfBytes(left, right) and emits no assignment.
        /// </summary>
        private CodeStatement AssignClaStrToArrOfBytes()
        {
            CodeExpression oLeftExpr = CASTExprConverter.Convert(m_oLeftExpr);
            CodeExpression oRightExpr = CASTExprConverter.Convert(m_oRightExpr);

            CodeMethodInvokeExpression oInvokeExpr = new CodeMethodInvokeExpression(
                new ClaCodeTypeReferenceExpression("Clarion.RTLSupport"), "CopyClaStrToArrOfBytes", oLeftExpr, oRightExpr);

            return new CodeExpressionStatement(oInvokeExpr);
        }
		#endregion Assign ClaString to byte[];

		#region Method call helpers

        /// <summary>
        /// Public so other converters can emit the same target.AssignString(value) call.
        /// </summary>
        public static CodeExpressionStatement GetAssignString(CodeExpression oTarObj, CodeExpression oValue)
        {
            return GetMethod("AssignString", oTarObj, oValue);
        }

        public static CodeExpressionStatement GetSetValue(CodeExpression oTarObj, CodeExpression oValue)
        {
            return GetMethod("SetValue", oTarObj, oValue);
        }

        /// <summary>
        /// Builds the statement target.method(value) with the value as its only argument.
        /// </summary>
        private static CodeExpressionStatement GetMethod(string strMethodName, CodeExpression oTarObj, CodeExpression oValue)
        {
            CodeMethodInvokeExpression oInvokeExpr = new CodeMethodInvokeExpression();
            oInvokeExpr.Method = new CodeMethodReferenceExpression(oTarObj, strMethodName);
            oInvokeExpr.Parameters.Add(oValue);

            return new CodeExpressionStatement(oInvokeExpr);
        }

		#endregion Method call helpers
		#endregion helper methods

		#endregion Convert
	}
}
