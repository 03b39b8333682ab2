/*
 * Emits a grouped join, whose matches are gathered under an INTO name, as the text of a chained
 * .GroupJoin call. ResolveNames lets the plain join resolve everything first. It then rebuilds the
 * context from the one saved before that join, adds the INTO variable typed as the source
 * expression, and resolves both key expressions a second time. ToString follows the plain join's
 * shape but passes the outer parameter and the INTO name to the result selector, and it records
 * both names in a new from.X table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Clarion;
using ClarionCompiler;

namespace ClarionCompiler.AST
{
    class ASTQueryJoinInto : ASTQueryJoin
    {
        /// <summary>
        /// Name given to the grouped matches; its Name becomes the new variable, and its text is
        /// used in the generated selector.
        /// </summary>
        public CASTType IntoID;

        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            // The base call sets m_InitContext and resolves the keys with the join variable in
            // scope; the rest of this method replaces that context.
            base.ResolveNames(oParent, oOwnerClass, oParams);
            CASTVariableCollection context = new CASTVariableCollection();

            // Starting from m_InitContext rather than the current context leaves the join variable
            // out, so the resulting context holds the outer names plus IntoID.
            CASTVariableCollection outerCtx = m_InitContext;
            if (outerCtx != null)
            {
                foreach (CASTVariableDecl vd in outerCtx.Items)
                {
                    context.Add(vd);
                }
            }

            string varName = IntoID.Name;
            // The INTO variable takes the type of the whole source expression, not its element
            // type as the plain join's variable does.
            CASTType type = InExpr.GetExprType();
            if (type == null)
            {
                CASTPosition pos = Pos;
                CError.Report(ErrorCode.SELFDEF_FUNC_CONFLICT, pos, varName);
            }
            context.Add(MakeVar(type, varName));

            m_Context = context;

            // The keys are resolved again, now against the context without the join variable.
            OnExpr.ResolveNames(this, oOwnerClass, null);
            EqualsExpr.ResolveNames(this, oOwnerClass, null);

            return null;
        }

        public override string ToString(List<ASTQueryClause> oParams)
        {
            string exprstr = string.Empty;
            ASTQueryFrom from = null;
            string fromId = null;
            if (oParams[0] is ASTQueryFrom)
            {
                from = (ASTQueryFrom)oParams[0];
                fromId = from.Type.Id.ToString();
            }
            else if (oParams[0] is ASTQueryBody)
            {
                // As in the plain join, after an INTO continuation the outer range is the
                // continuation name, and generated ranges are counted in the query's from.
                ASTQueryBody body = (ASTQueryBody)oParams[0];
                from = body.Query.From;
                fromId = body.IntoID.ToString();
            }

            if (oParams.Count > 1)
            {
                // Each later clause adds one GroupJoin call: a select passes its expression as the
                // result selector, and any other clause gets an anonymous pair of the outer name
                // and IntoID. This path always uses the outer name, never a __Cla_x name, and adds
                // nothing to from.X.
                for (int i = 1, n = oParams.Count; i < n; i++)
                {
                    if (oParams[i] is ASTQuerySelect)
                    {
                        ASTQuerySelect select = (ASTQuerySelect)oParams[i];
                        if (Type.Opt != null)
                        {
                            exprstr = exprstr + ".GroupJoin(" + InExpr.ToString(oParams) + Type.ToString(oParams) + ", [" + fromId
                            + "] -> " + OnExpr.ToString(oParams) + ", [" + Type.Id.ToString() + "] -> " + EqualsExpr.ToString(oParams) + ", ["
                            + fromId + ", " + IntoID.ToString() + "] -> " + select.Expr.ToString(oParams) + ")";
                        }
                        else
                        {
                            exprstr = exprstr + ".GroupJoin(" + InExpr.ToString(oParams) + ", [" + fromId
                            + "] -> " + OnExpr.ToString(oParams) + ", [" + Type.Id.ToString() + "] -> " + EqualsExpr.ToString(oParams) + ", ["
                            + fromId + ", " + IntoID.ToString() + "] -> " + select.Expr.ToString(oParams) + ")";
                        }
                    }
                    else
                    {
                        if (Type.Opt != null)
                        {
                            exprstr = exprstr + ".GroupJoin(" + InExpr.ToString(oParams) + Type.ToString(oParams) + ", [" + fromId
                            + "] -> " + OnExpr.ToString(oParams) + ", [" + Type.Id.ToString() + "] -> " + EqualsExpr.ToString(oParams) + ", ["
                            + fromId + ", " + IntoID.ToString() + "] -> new {" + fromId + ", " + IntoID.ToString() + "})";
                        }
                        else
                        {
                            exprstr = exprstr + ".GroupJoin(" + InExpr.ToString(oParams) + ", [" + fromId
                            + "] -> " + OnExpr.ToString(oParams) + ", [" + Type.Id.ToString() + "] -> " + EqualsExpr.ToString(oParams) + ", ["
                            + fromId + ", " + IntoID.ToString() + "] -> new {" + fromId + ", " + IntoID.ToString() + "})";
                        }
                    }
                }
            }
            else
            {
                // Same naming rule as the plain join: when X.Count equals Xn the outer name is
                // kept, otherwise __Cla_x plus the count is used.
                if (from.X.Count == from.Xn)
                {
                    exprstr = exprstr + ".GroupJoin(" + InExpr.ToString(oParams) + ", [" + fromId
                    + "] -> " + OnExpr.ToString(oParams) + ", [" + Type.Id.ToString() + "] -> " + EqualsExpr.ToString(oParams) + ", ["
                     + fromId + ", " + IntoID.ToString() + "] -> new {" + fromId + ", " + IntoID.ToString() + "})";
                }
                else
                    exprstr = exprstr + ".GroupJoin(" + InExpr.ToString(oParams) + ", [__Cla_x" + from.X.Count.ToString()
                    + "] -> " + OnExpr.ToString(oParams) + ", [" + Type.Id.ToString() + "] -> " + EqualsExpr.ToString(oParams) + ", ["
                    + "__Cla_x" + from.X.Count.ToString() + ", " + IntoID.ToString()
                    + "] -> new {__Cla_x" + from.X.Count.ToString() + ", " + IntoID.ToString() + "})";
                {
                    // This block is not part of the else, so a table is added after either branch.
                    // Unlike the plain join, the outer name is flagged false and IntoID true; with
                    // X.Count and Xn both 0, the call uses the outer name and afterwards X.Count
                    // is 1.
                    Dictionary<string, bool> vlist = new Dictionary<string, bool>(StringComparer.CurrentCultureIgnoreCase);
                    from.X.Add(vlist);
                    if (!vlist.ContainsKey(fromId))
                    {
                        vlist.Add(fromId, false);
                    }
                    if (!vlist.ContainsKey(IntoID.ToString()))
                    {
                        vlist.Add(IntoID.ToString(), true);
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
