/*
 * Represents a typeof expression over a type, printed as "typeof(T)". ResolveNames resolves the
 * type operand and marks it read-only. Evaluate yields that type node as the constant value.
 * GetExprType builds a separate reference type whose class comes from CASTType.m_oCType, and
 * caches it.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Clarion;

namespace ClarionCompiler.AST
{
    public class CASTTypeOfExpr : CASTExpression
    {
        private CASTType m_oType;

        public CASTTypeOfExpr(CASTType oType)
        {
            Type = oType;
        }

        /// <summary>
        /// The path table is ignored, and the CASTType node itself is returned as the value.
        /// </summary>
        public override object Evaluate(Hashtable htPath)
        {
            return m_oType;
        }

        public override EExprKind Kind
        {
            get { return EExprKind.TypeOf; }
        }

        public override string ExprName
        {
            get { return m_oType.Name; }
        }

        public CASTType Type
        {
            set
            {
                // A non-null type is re-parented to this node.
                m_oType = value;
                if (m_oType != null)
                    m_oType.InitParent = this;
            }
            get { return m_oType; }
        }

        public override void Cleanup()
        {
        }

        public override string ToString(List<ASTQueryClause> oParams)
        {
            if (m_oType != null)
                return "typeof(" + m_oType.ToString() + ")";
            else
                return "typeof()";
        }

        public override CASTElement ResolveNames(CASTElement oParent,
                                                 CASTClassDecl oOwnerClass, object oParams)
        {
            if (m_oResolvedName != null)
                return this;

            base.ResolveNames(oParent, oOwnerClass, oParams);

            // The operand is only named, not written, so it is made read-only after resolution.
            m_oType.ResolveNames(this, oOwnerClass, oParams, this.m_oType.Pos);
            m_oType.Access = ERWAccess.READONLY;

            return this;
        }

        public override CASTType GetExprType()
        {
            // A new type object is built, so the operand type stays separate from the result type.
            if (m_oExprType == null)
            {
                m_oExprType = new CASTType(CASTType.m_strCType, Pos);
                m_oExprType.Access = ERWAccess.READONLY;
                m_oExprType.IsReference = true;

                // The resolved element and the CLASS kind are copied from CASTType.m_oCType, so
                // that declaration must be resolved before this runs.
                m_oExprType.ResolvedElement = CASTType.m_oCType.ResolvedDecl;
                m_oExprType.InternalType = EClarType.CLASS;
            }

            return m_oExprType;
        }
    }
}
