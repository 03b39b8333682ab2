/*
 * Produces the sorting part of the chained call text for an order-by clause, optionally followed
 * by the projection of a select clause. Each ordering resolves its own expression with this clause
 * as parent. ToString emits OrderBy or OrderByDescending for the first ordering and ThenBy or
 * ThenByDescending for each later one, taking the lambda text from the ordering itself. It then
 * appends a Select for select clauses found after the first entry of the clause list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clarion;

namespace ClarionCompiler.AST
{
    class ASTQueryOrderBy : ASTQueryClause
    {
        /// <summary>
        /// Sort keys in source order; the first becomes the primary sort and the rest act as
        /// tie-breakers.
        /// </summary>
        public List<ASTQueryOrdering> Orderings = new List<ASTQueryOrdering>();

        public override EExprKind Kind
        {
            get { return EExprKind.ORDERBY; }
        }

        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            base.ResolveNames(oParent, oOwnerClass, oParams);
            if (Orderings != null)
            {
                foreach (ASTQueryOrdering s in Orderings)
                {
                    s.ResolveNames(this, oOwnerClass, oParams);
                }
            }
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

            // With no orderings the loop emits nothing and only a possible Select remains. Keys
            // Name descending then Age give .OrderByDescending(...) followed by .ThenBy(...).
            int cnt = Orderings.Count;
            for (int i = 0, n = cnt; i < n; i++ )
            {
                if (i == 0)
                {
                    if (Orderings[i].Descending)
                        exprstr = exprstr + ".OrderByDescending(" + Orderings[i].ToString(oParams) + ")";
                    else
                        exprstr = exprstr + ".OrderBy(" + Orderings[i].ToString(oParams) + ")";
                }
                else
                {
                    if (Orderings[i].Descending)
                        exprstr = exprstr + ".ThenByDescending(" + Orderings[i].ToString(oParams) + ")";
                    else
                        exprstr = exprstr + ".ThenBy(" + Orderings[i].ToString(oParams) + ")";
                }
            }

            if (oParams.Count > 1)
            {
                for (int i = 1, n = oParams.Count; i < n; i++)
                {
                    // Group clauses are skipped here even though they pass the select check.
                    if (oParams[i] is ASTQuerySelect && !(oParams[i] is ASTQueryGroup))
                    {
                        ASTQuerySelect select = (ASTQuerySelect)oParams[i];
                        if (from != null)
                        {
                            // In generated-name mode the Select is always emitted, with parameter
                            // __Cla_x plus the count.
                            if (from.X.Count == from.Xn)
                            {
                                // A select that only returns the range variable itself, compared
                                // ignoring case, adds no Select call, so select c after an
                                // order-by on range c yields only the ordering calls.
                                if (!from.Type.Id.ToString().Equals(select.Expr.ToString(oParams), StringComparison.CurrentCultureIgnoreCase))
                                {
                                    exprstr = exprstr + ".Select([" + from.Type.Id.ToString() + "] -> " + select.Expr.ToString(oParams) + ")";
                                }
                            }
                            else exprstr = exprstr + ".Select([__Cla_x" + from.X.Count.ToString() + "] -> " + select.Expr.ToString(oParams) + ")";
                        }
                        else if (body != null)
                        {
                            // For a continuation, the identity check compares with the inner
                            // query's from name, while the emitted lambda parameter is the INTO
                            // name.
                            if (body.Query.From.X.Count == body.Query.From.Xn)
                            {
                                if (!body.Query.From.Type.Id.ToString().Equals(select.Expr.ToString(oParams), StringComparison.CurrentCultureIgnoreCase))
                                {
                                    exprstr = exprstr + ".Select([" + body.IntoID.ToString() + "] -> " + select.Expr.ToString(oParams) + ")";
                                }
                            }
                            else exprstr = exprstr + ".Select([__Cla_x" + body.Query.From.X.Count.ToString() + "] -> " + select.Expr.ToString(oParams) + ")";
                        }
                    }
                }
            }
            return exprstr;
        }

        public override void Cleanup()
        {

        }
    }
}
