using System;
using System.Linq;
using System.Text;
using System.CodeDom;
using ClarionCompiler.AST;

namespace ClarionCompiler.ASTCodeGenerator
{
    internal class ReferenceAssignStmtConverter : AssignStmtConverter
    {
        #region Constructor
        /// <summary>
        /// Private, so the static Convert is the only way to build and run this converter.
        /// </summary>
        private ReferenceAssignStmtConverter(CASTAssignStmt oStmt, CodeStatementCollection collParentStmts)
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
            ReferenceAssignStmtConverter oConverter = new ReferenceAssignStmtConverter(oStmt, collParentStmts);
            CodeStatement oRes = oConverter.Convert();

            CASTStmtConverter.AddLinePragma(oStmt, oRes);
            return oRes;
        }

        protected override CodeStatement Convert()
        {
            if (IsClarProp(m_oLeftExpr))			// CFile::ZZZ_FILEnn = ...
                return AssignToClarProps();

            // Procedure to procedure rebinds a delegate; a NULL right side is not matched here,
            // unlike the value path, and goes on to the later steps.
            if (m_oLeftType.ResolvedElement is CASTProcedureDecl && m_oRightType.ResolvedElement is CASTProcedureDecl)
            {
                CodeExpression oLeftExpr = CASTExprConverter.Convert(m_oLeftExpr);
                CodeExpression oRightExpr = CASTExprConverter.ConvertDelegate(m_oRightExpr);

                return new CodeAssignStatement(oLeftExpr, oRightExpr);
            }

            bool isLeftArr = m_oLeftType.Dimensions > 0;
            bool isRightArr = m_oRightType.Dimensions > 0;
            bool isLeftAny = TypeConverter.IsAny(m_oLeftType);
            bool isRightAny = TypeConverter.IsAny(m_oRightType);
            bool isLeftWrappedRef = TypeConverter.IsWrappedReferenceType(m_eLeftType);
            bool isRightWrappedRef = TypeConverter.IsWrappedReferenceType(m_eRightType);
            bool isLeftClaStr = TypeConverter.IsClaStr(m_eLeftType);
            bool isRightClaStr = TypeConverter.IsClaStr(m_eRightType);
            bool isRightQueue = m_eRightType == EClarType.QUEUE;
            bool isLeftGroup = m_eLeftType == EClarType.GROUP;
            bool isRightGroup = m_eRightType == EClarType.GROUP;
            bool isRightObject = m_eRightType == EClarType.OBJECT;
            // These "any, object or UDT" flags feed only the exemptions that decide the final
            // cast.
            bool isLeftAnyObjOrUDT = isLeftAny || isLeftWrappedRef || isLeftClaStr || isLeftGroup || m_eLeftType == EClarType.MEMO;
            bool isRightAnyObjOrUDT = isRightAny || isRightWrappedRef || isRightClaStr || isRightGroup || m_eRightType == EClarType.MEMO;

            CodeExpression oExprLeft = CASTExprConverter.Convert(m_oLeftExpr);
            CodeExpression oExprRight;
                    
            // A non-array ANY or wrapped-reference source gets a type-object conversion; a string
            // slice yields a reference from GetReferenceToSlice; everything else is converted
            // plainly.
            if ((isRightAny || isRightWrappedRef) && isRightArr == false)
                oExprRight = TypeConverter.TypeConversionRefExpr(m_oRightExpr);		// make typeobject cast for conversion between any, interfaces and primitives
            else if (m_oRightExpr is CASTWithIndicesExpr &&
                     m_oRightRes.GetType() != typeof(CASTIndexerDecl) &&
                     ((CASTWithIndicesExpr)m_oRightExpr).Expr.GetExprType().Dimensions < ((CASTWithIndicesExpr)m_oRightExpr).Indices.Count)
                oExprRight = TypeConverter.GetSlicingMethod((CASTWithIndicesExpr)m_oRightExpr, "GetReferenceToSlice");
            else
                oExprRight = CASTExprConverter.Convert(m_oRightExpr);
            // The adjustments below apply only to non-array targets; array targets go straight to
            // the final cast test.
            if (isLeftArr == false)
            {
                // Differing Clarion string kinds go through ClaString.CastingToClaString with the
                // target kind, and the method returns before the final cast.
                if (isLeftClaStr && m_eLeftType != m_eRightType)
                {
                    CodeMethodInvokeExpression oInvokeExpr = new CodeMethodInvokeExpression();
                    oInvokeExpr.Method = new CodeMethodReferenceExpression(new ClaCodeTypeReferenceExpression("Clarion.ClaString"), "CastingToClaString");
                    oInvokeExpr.Parameters.Add(TypeConverter.GetClaStrKindField(m_eLeftType));
                    oInvokeExpr.Parameters.Add(oExprRight);

                    return new CodeAssignStatement(oExprLeft, oInvokeExpr);
                }

                if (isLeftAny)
                {
                    // For an ANY target, arrays are wrapped in ClaReferenceWrapper, OBJECT goes
                    // through CastObjectToIClaReference, and a queue gives its __CLA_RECORD; other
                    // non-UDT sources are cast to IClaReference.
                    if (isRightArr)
						oExprRight = new CodeObjectCreateExpression(new ClaCodeTypeReference("Clarion.RefWraps.ClaReferenceWrapper"), oExprRight);
                    else if (isRightObject)
						oExprRight = TypeConverter.GetRTLSupportMethod("CastObjectToIClaReference", oExprRight);
                    else
                    {
                        if (isRightQueue)
                            oExprRight = new CodePropertyReferenceExpression(oExprRight, "__CLA_RECORD");

                        if (isRightAnyObjOrUDT == false && isRightQueue == false)
                            oExprRight = new CodeCastExpression(new ClaCodeTypeReference("Clarion.RefWraps.IClaReference"), oExprRight);
                    }

                    // An ANY property receives a new ClaAny, while an ANY variable has its
                    // Reference property rebound.
                    if (m_oLeftRes is CASTPropertyDecl)
                        oExprRight = new CodeObjectCreateExpression(new ClaCodeTypeReference("Clarion.ClaAny"), oExprRight);
                    else
                        oExprLeft = new CodePropertyReferenceExpression(oExprLeft, "Reference");
                }
				else if (isLeftWrappedRef && isRightWrappedRef == false)
				{
					string strClassName;

					// A wrapped-reference target with a plain source casts the source to the
					// RefWraps class named by GetRefTypeName.
					strClassName = "Clarion.RefWraps." + TypeConverter.GetRefTypeName(m_eLeftType);

					oExprRight = new CodeCastExpression(new ClaCodeTypeReference(strClassName), oExprRight);
				}
				else if (isLeftGroup && isRightQueue)
					oExprRight = new CodePropertyReferenceExpression(oExprRight, "__CLA_RECORD");
				else if (isLeftGroup && isRightGroup)									// if first is group and the second is queue, it is converted above
				{
                    // The cast is skipped when the left is Clarion.CGroup itself, as the comment
                    // notes.
                    if (m_oLeftType.ResolvedDecl.FullName.Equals("Clarion.CGroup", StringComparison.CurrentCultureIgnoreCase) == false) // avoid error with CGroup=CGroup
						oExprRight = new CodeCastExpression(TypeConverter.GenerateClaCodeType(m_oLeftType), oExprRight);
				}
            }

			// hack for queue and pointer
			bool isEqual = m_oLeftType.IsEqualTo(m_oRightType, true);

			// if dimensions are not same or if assigned new object
			if (!isEqual ||
				(isLeftArr && m_oRightExpr is CASTObjectCreateExpr))
				if (m_eRightType != EClarType.NULL && !TypeConverter.IsObject(m_oLeftType))
					if (!isLeftAnyObjOrUDT || (!isRightAnyObjOrUDT && !isRightQueue))
						if (!isLeftAny || (!isRightObject && !isRightArr))
							oExprRight = new CodeCastExpression(TypeConverter.GenerateClaCodeType(m_oLeftType), oExprRight);

			// The cast above is added when IsEqualTo reports different types or an array receives
			// a new object, and only if the right is not NULL and the left is not an object; it is
			// also skipped when both sides are ANY, wrapper, string, group or memo (or the right
			// is a queue), or when an ANY target takes an OBJECT or an array.
			return new CodeAssignStatement(oExprLeft, oExprRight);
        }
        #endregion
    }
}
