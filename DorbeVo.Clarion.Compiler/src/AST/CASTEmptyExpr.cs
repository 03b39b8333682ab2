/*
 * Stands for an expression that was left out, such as an omitted argument that AttrCollection
 * replaces with the parameter's default value; it prints as an empty string and has no name.
 */
using System.Collections.Generic;
using Clarion;

namespace ClarionCompiler.AST
{
    public class CASTEmptyExpr : CASTExpression
    {
        public CASTEmptyExpr(CASTPosition oPos)
        {
            Pos = oPos;
        }

        #region Public Methods

        public override void Cleanup()
        {
        }

        #endregion

        #region Properties

        public override string ExprName
        {
            get { return string.Empty; }
        }

        public override EExprKind Kind
        {
            get { return EExprKind.Empty; }
        }

        #endregion

        public override string ToString(List<ASTQueryClause> oParams)
        {
            return string.Empty;
        }

        public override CASTType GetExprType()
        {
            // The NA read-only type is built on first request and then cached, carrying this
            // expression's position.
            if (m_oExprType == null)
            {
                m_oExprType = new CASTType(EClarType.NA, null, ERWAccess.READONLY, false, 0);
                m_oExprType.Pos = Pos;
            }
            return m_oExprType;
        }
    }
}
