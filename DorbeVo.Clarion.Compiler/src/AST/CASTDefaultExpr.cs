/*
 * Represents a default-value expression for a type, printed as "default(T)". ResolveNames resolves
 * the type in place. GetExprType returns that same type object on its first call, after giving it
 * this node's position and making it read-only.
 */
using System;
using System.Collections.Generic;
using Clarion;

namespace ClarionCompiler.AST
{
    public class CASTDefaultExpr : CASTExpression
    {
        private CASTType m_oType;

        public CASTDefaultExpr()
            : base()
        {
        }

        /// <summary>
        /// The type is not re-parented here, unlike in the conversion and typeof nodes.
        /// </summary>
        public CASTDefaultExpr(CASTType tp)
            : this()
        {
            Type = tp;
        }
        public override EExprKind Kind
        {
            get
            {
                return EExprKind.Default;
            }
        }

        public CASTType Type
        {
            set { m_oType = value; }
            get { return m_oType; }
        }

        public override string ExprName
        {
            // Throws if no type has been set.
            get {return m_oType.Name;}
        }

        public override void Cleanup()
        {
        }

        public override CASTElement ResolveNames(CASTElement oParent,
                                                 CASTClassDecl oOwnerClass, object oParams)
        {
            if (m_oResolvedName != null)
                return this;

            base.ResolveNames(oParent, oOwnerClass, oParams);

            // Expects a non-null type; resolution skips nodes that are already resolved.
            m_oType.ResolveNames(this, oOwnerClass, oParams, this.m_oType.Pos);

            return this;
        }

        public override CASTType GetExprType()
        {
            if (m_oExprType == null)
            {
                // The result is the type object itself, so it also receives this node's position
                // and read-only access.
                m_oExprType = m_oType;
                m_oExprType.Pos = Pos;
                m_oExprType.Access = ERWAccess.READONLY;
            }

            return m_oExprType;
        }

        public override string ToString(List<ASTQueryClause> oParams)
        {
            if (m_oType != null)
                return "default(" + m_oType.ToString() + ")";
            else
                return "default()";
        }
    }
}
