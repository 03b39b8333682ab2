/*
 * Builds the key-selector lambda text for one sort key of an order-by clause; the direction is
 * held in flags that the enclosing order-by reads to pick the call name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clarion;

namespace ClarionCompiler.AST
{
    class ASTQueryOrdering : ASTQueryClause
    {
        public CASTExpression Expr;
        /// <summary>
        /// Only Descending is read here and by the order-by clause; when it is false, the ascending
        /// call is chosen.
        /// </summary>
        public bool Ascending = false;
        public bool Descending = false;

        public override EExprKind Kind
        {
            get { return EExprKind.ORDERING; }
        }

        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            base.ResolveNames(oParent, oOwnerClass, oParams);
            Expr.ResolveNames(this, oOwnerClass, oParams);
            return null;
        }

        public override string ToString(List<ASTQueryClause> oParams)
        {
            string exprstr = string.Empty;
            ASTQueryFrom from = null;
            ASTQueryBody body = null;
            if (oParams[0] is ASTQueryFrom)
            {
                from = (ASTQueryFrom)oParams[0];
            }
            else if (oParams[0] is ASTQueryBody)
            {
                body = (ASTQueryBody)oParams[0];
            }

            // The parameter name follows the same rule as the other clauses: the range or INTO
            // name when X.Count equals Xn, otherwise __Cla_x plus the count. For range c and key
            // c.Name this gives [c] -> c.Name. If the first clause is neither a from nor a body,
            // the result is empty.
            if (from != null)
            {
                if (from.X.Count == from.Xn)
                    exprstr = "[" + from.Type.Id.ToString() + "] -> " + Expr.ToString(oParams);
                else exprstr = "[__Cla_x" + from.X.Count.ToString() + "] -> " + Expr.ToString(oParams);
            }
            else if (body != null)
            {
                if (body.Query.From.X.Count == body.Query.From.Xn)
                    exprstr = "[" + body.IntoID.ToString() + "] -> " + Expr.ToString(oParams);
                else exprstr = "[__Cla_x" + body.Query.From.X.Count.ToString() + "] -> " + Expr.ToString(oParams);
            }
            return exprstr;
        }

        public override void Cleanup()
        {
            
        }
    }
}
