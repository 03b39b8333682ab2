/*
 * Turns a query join clause into the text of a chained .Join call. ResolveNames first resolves the
 * range declaration and its source. It then builds a fresh variable context from the enclosing one
 * plus the new range variable, keeping the previous context in m_InitContext, and resolves both
 * key expressions against the new context. ToString receives the clause list with the outer from
 * or body first and names the outer lambda parameter either after that range or as a generated
 * __Cla_x name. When no select follows, it projects into an anonymous pair and appends a name
 * table to from.X, which shifts the names that later clauses generate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clarion;

namespace ClarionCompiler.AST
{
    class ASTQueryJoin : ASTQueryClause
    {
        /// <summary>
        /// Range declaration: Id is the join variable name, and Opt, when present, supplies its
        /// declared type and is also printed right after the source text.
        /// </summary>
        public ASTQueryType Type;
        public CASTExpression InExpr;
        /// <summary>
        /// Key taken from the outer range; in the output it is the body of the lambda over the
        /// outer parameter.
        /// </summary>
        public CASTExpression OnExpr;
        /// <summary>
        /// Key taken from the joined range; in the output it is the body of the lambda over
        /// Type.Id.
        /// </summary>
        public CASTExpression EqualsExpr;
        /// <summary>
        /// Context that was in place before ResolveNames swapped in the join context; the INTO
        /// variant rebuilds its own context from this.
        /// </summary>
        protected CASTVariableCollection m_InitContext;

        public override EExprKind Kind
        {
            get { return EExprKind.JOIN; }
        }

        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            base.ResolveNames(oParent, oOwnerClass, oParams);
            Type.ResolveNames(this, oOwnerClass, oParams);
            InExpr.ResolveNames(this, oOwnerClass, oParams);
            // Outer variables are copied into a new collection, so adding the range variable does
            // not change the enclosing context.
            CASTVariableCollection context = new CASTVariableCollection();

            CASTVariableCollection outerCtx = GetContext();
            if (outerCtx != null)
            {
                foreach (CASTVariableDecl vd in outerCtx.Items)
                {
                    context.Add(vd);
                }
            }

            string varName = Type.Id.Name;
            // An explicit type wins; otherwise the element type of the source is used. When
            // neither yields a type, an error is reported but the variable is still added, with a
            // null type.
            CASTType type = Type.Opt != null ? Type.Opt.Type : GetElementType(InExpr);
            if (type == null)
            {
                CASTPosition pos = Pos;
                CError.Report(ErrorCode.SELFDEF_FUNC_CONFLICT, pos, varName);
            }
            context.Add(MakeVar(type, varName));
            // The key expressions are resolved only after the swap, so both the outer names and
            // the join variable are visible to them.
            m_InitContext = m_Context; m_Context = context;

            OnExpr.ResolveNames(this, oOwnerClass, null);
            EqualsExpr.ResolveNames(this, oOwnerClass, null);

            return null;
        }

        public override string ToString(List<ASTQueryClause> oParams)
        {
            string exprstr = string.Empty;
            ASTQueryFrom from = null;
            string fromId = null;
            // The first clause fixes the outer range name; a from uses its own range variable.
            if (oParams[0] is ASTQueryFrom)
            {
                from = (ASTQueryFrom)oParams[0];
                fromId = from.Type.Id.ToString();
            }
            else if (oParams[0] is ASTQueryBody)
            {
                // After an INTO continuation the outer range is the continuation name; generated
                // ranges are still counted in the X of the query's from.
                ASTQueryBody body = (ASTQueryBody)oParams[0];
                from = body.Query.From;
                fromId = body.IntoID.ToString();
            }

            if (oParams.Count > 1)
            {
                for (int i = 1, n = oParams.Count; i < n; i++)
                {
                    if (oParams[i] is ASTQuerySelect)
                    {
                        ASTQuerySelect select = (ASTQuerySelect)oParams[i];
                        // When X.Count equals Xn, the outer parameter keeps its source name;
                        // otherwise it becomes __Cla_x plus the count, so a count of 2 gives
                        // __Cla_x2.
                        if (from.X.Count == from.Xn)
                        {
                            if (Type.Opt != null)
                            {
                                // A following select supplies the result selector directly, so
                                // this path produces no anonymous pair and no name table.
                                exprstr = exprstr + ".Join(" + InExpr.ToString(oParams) + Type.ToString(oParams) + ", [" + fromId
                                + "] -> " + OnExpr.ToString(oParams) + ", [" + Type.Id.ToString() + "] -> " + EqualsExpr.ToString(oParams) + ", ["
                                + fromId + ", " + Type.Id.ToString() + "] -> " + select.Expr.ToString(oParams) + ")";
                            }
                            else
                            {
                                exprstr = exprstr + ".Join(" + InExpr.ToString(oParams) + ", [" + fromId
                                + "] -> " + OnExpr.ToString(oParams) + ", [" + Type.Id.ToString() + "] -> " + EqualsExpr.ToString(oParams) + ", ["
                                + fromId + ", " + Type.Id.ToString() + "] -> " + select.Expr.ToString(oParams) + ")";
                            }
                        }
                        else
                        {
                            if (Type.Opt != null)
                            {
                                exprstr = exprstr + ".Join(" + InExpr.ToString(oParams) + Type.ToString(oParams) + ", [__Cla_x" + from.X.Count.ToString()
                                 + "] -> " + OnExpr.ToString(oParams) + ", [" + Type.Id.ToString() + "] -> " + EqualsExpr.ToString(oParams) + ", ["
                                 + "__Cla_x" + from.X.Count.ToString() + ", " + Type.Id.ToString() + "] -> " + select.Expr.ToString(oParams) + ")";
                            }
                            else
                            {
                                exprstr = exprstr + ".Join(" + InExpr.ToString(oParams) + ", [__Cla_x" + from.X.Count.ToString()
                                + "] -> " + OnExpr.ToString(oParams) + ", [" + Type.Id.ToString() + "] -> " + EqualsExpr.ToString(oParams) + ", ["
                                + "__Cla_x" + from.X.Count.ToString() + ", " + Type.Id.ToString() + "] -> " + select.Expr.ToString(oParams) + ")";
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a select, the result is an anonymous object holding both range values,
                // named after the outer parameter and the join variable.
                if (from.X.Count == from.Xn)
                {
                    exprstr = exprstr + ".Join(" + InExpr.ToString(oParams) + ", [" + fromId
                    + "] -> " + OnExpr.ToString(oParams) + ", [" + Type.Id.ToString() + "] -> " + EqualsExpr.ToString(oParams) + ", ["
                     + fromId + ", " + Type.Id.ToString() + "] -> new {" + fromId + ", " + Type.Id.ToString() + "})";
                }
                else
                   exprstr = exprstr + ".Join(" + InExpr.ToString(oParams) + ", [__Cla_x" + from.X.Count.ToString()
                    + "] -> " + OnExpr.ToString(oParams) + ", [" + Type.Id.ToString() + "] -> " + EqualsExpr.ToString(oParams) + ", ["
                    + "__Cla_x" + from.X.Count.ToString() + ", " + Type.Id.ToString() 
                    + "] -> new {__Cla_x" + from.X.Count.ToString() + ", " + Type.Id.ToString() + "})";

                // The table is appended after the text is built, so this join used the old count
                // and the next clause sees one more entry. With X.Count and Xn both 0 and an outer
                // range c, this join writes c, then X.Count becomes 1 and later clauses write
                // __Cla_x1. Names match ignoring case; the outer name is flagged true and the join
                // variable false, and the second add is skipped only when the two names are equal
                // ignoring case.
                Dictionary<string, bool> vlist = new Dictionary<string, bool>( StringComparer.CurrentCultureIgnoreCase );
                from.X.Add(vlist);
                if (!vlist.ContainsKey(fromId))
                {
                    vlist.Add(fromId, true);
                }
                if (!vlist.ContainsKey(Type.Id.ToString()))
                {
                    vlist.Add(Type.Id.ToString(), false);
                }
            }
            return exprstr;
        }

        public override void Cleanup()
        {

        }
    }
}
