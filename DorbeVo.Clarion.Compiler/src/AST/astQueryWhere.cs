/*
 * Handles a where clause. Name resolution checks that the condition is boolean, and ToString emits
 * a chained .Where call with a lambda over the current range, followed by a Select for later
 * select clauses. When generated range names are active and the select just returns the range
 * variable, it records that name in a new from.X table before choosing the Select's parameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clarion;

namespace ClarionCompiler.AST
{
    class ASTQueryWhere : ASTQueryClause
    {
        /// <summary>
        /// Condition; when null, resolution skips it and no type check is made.
        /// </summary>
        public CASTExpression Expr = null;

        public override EExprKind Kind
        {
            get { return EExprKind.WHERE; }
        }

        public override void Cleanup()
        {

        }

        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            base.ResolveNames(oParent, oOwnerClass, oParams);
            if (Expr != null)
            {
                Expr.ResolveNames(this, oOwnerClass, oParams);
                CASTType type = Expr.GetExprType();
                // A missing type counts as non-boolean and is reported the same way.
                if (type == null || type.InternalType != EClarType.BOOL)
                {
                   CError.Report(ErrorCode.INVALID_DEFINITION_NAME, Pos);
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

            // Where uses the count as it stands, before any table that the select step below may
            // add.
            if (from != null)
            {
                if (from.X.Count == from.Xn)
                {
                    exprstr = exprstr + ".Where([" + from.Type.Id.ToString() + "] -> " + Expr.ToString(oParams) + ")";
                }
                else
                {
                    exprstr = exprstr + ".Where([__Cla_x" + from.X.Count.ToString() + "] -> " + Expr.ToString(oParams) + ")";
                }
            }
            else if (body != null)
            {
                if (body.Query.From.X.Count == body.Query.From.Xn)
                {
                    exprstr = exprstr + ".Where([" + body.IntoID.ToString() + "] -> " + Expr.ToString(oParams) + ")";
                }
                else
                {
                    exprstr = exprstr + ".Where([__Cla_x" + body.Query.From.X.Count.ToString() + "] -> " + Expr.ToString(oParams) + ")";
                }
            }

            if (oParams.Count > 1)
            {
                for (int i = 1, n = oParams.Count; i < n; i++)
                {
                    // Group clauses are skipped even though they pass the select check.
                    if (oParams[i] is ASTQuerySelect && !(oParams[i] is ASTQueryGroup))
                    {
                        ASTQuerySelect select = (ASTQuerySelect)oParams[i];
                        if (from != null)
                        {
                            if (from.X.Count == from.Xn)
                            {
                                // A select that only returns the range variable, compared ignoring
                                // case, adds no Select call.
                                if (!from.Type.Id.ToString().Equals(select.Expr.ToString(oParams), StringComparison.CurrentCultureIgnoreCase))
                                {
                                    exprstr = exprstr + ".Select([" + from.Type.Id.ToString() + "] -> " + select.Expr.ToString(oParams) + ")";
                                }
                            }
                            else
                            {
                                // This check formats the select expression without the clause
                                // list. When it matches, a table holding the range name flagged
                                // false is appended, so the Select lambda uses the new count: with
                                // X.Count 1 and Xn 0, the Where uses __Cla_x1 and the Select uses
                                // __Cla_x2.
                                if (from.Type.Id.ToString().Equals(select.Expr.ToString(), StringComparison.CurrentCultureIgnoreCase))
                                {
                                    Dictionary<string, bool> vlist = new Dictionary<string, bool>(StringComparer.CurrentCultureIgnoreCase);
                                    from.X.Add(vlist);
                                    if (!vlist.ContainsKey(from.Type.Id.ToString()))
                                    { 
                                         vlist.Add(from.Type.Id.ToString(), false);
                                    }
                                }
                                exprstr = exprstr + ".Select([__Cla_x" + from.X.Count.ToString() + "] -> " + select.Expr.ToString(oParams) + ")";
                            }
                        }
                        else if (body != null)
                        {
                            // For a continuation, the Select is always emitted with the INTO name,
                            // even when it only returns the range.
                            exprstr = exprstr + ".Select([" + body.IntoID.ToString() + "] -> " + select.Expr.ToString(oParams) + ")";
                        }
                    }
                }
            }
            return exprstr;
        }

    }
}
