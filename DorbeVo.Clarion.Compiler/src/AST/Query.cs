/*
 * Query-expression nodes (from, a range's declared type, into continuation, select, group, let)
 * are name-resolved and then rendered as method-chain text built from SelectMany, Select, GroupBy
 * and Cast calls, with lambdas written as "[params] -> body". During resolution, each clause of a
 * select body is resolved against the variable context left by the clause before it, and from and
 * let add their own variable to that context. Rendering passes one List<ASTQueryClause> between
 * clauses. Element 0 is the predecessor that supplies the lambda parameter: a from, or a body with
 * an into name. Later elements are queued clauses, usually the select, that the current clause
 * folds into its own output. Each pair built by a from or let records a dictionary in the
 * ArrayList X of a from, and once X.Count differs from Xn the lambdas name their parameter
 * "__Cla_x" plus that count instead of the range variable.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Clarion;

namespace ClarionCompiler.AST
{
    /// <summary>
    /// A from clause: a range variable (Type) over a source expression (InExpr); it adds the
    /// variable to name resolution and emits SelectMany when it follows another range.
    /// </summary>
    public class ASTQueryFrom : ASTQueryClause
    {
        /// <summary>
        /// The range variable name is in Type.Id; an optional declared type in Type.Opt both sets
        /// the variable's type and adds a Cast call to the output.
        /// </summary>
        public ASTQueryType Type = null;
        /// <summary>
        /// Source sequence expression, rendered as the collection selector of SelectMany, or as the
        /// start of the chain when this from has no predecessor.
        /// </summary>
        public CASTExpression InExpr = null;
        /// <summary>
        /// X.Count as recorded when a continuation starts; while X.Count still equals Xn no pair
        /// has been recorded since, so the plain range name is used as the lambda parameter.
        /// </summary>
        public int Xn = 0;
        /// <summary>
        /// Holds one Dictionary&lt;String, Boolean&gt; per recorded pair; an empty X is replaced by
        /// the predecessor's list when this from pairs, so the froms of a chain end up sharing one
        /// list, whose count names the generated "__Cla_x" parameter.
        /// </summary>
        public ArrayList X = new ArrayList();

        public override EExprKind Kind
        {
            get { return EExprKind.FROM; }
        }

        /// <summary>
        /// Resolves the range type and then the source, both with this node as parent; Type and
        /// InExpr are dereferenced without a null check, so both must be set.
        /// </summary>
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            base.ResolveNames(oParent, oOwnerClass, oParams);
            Type.ResolveNames(this, oOwnerClass, oParams);

            InExpr.ResolveNames(this, oOwnerClass, oParams);

            return null;
        }

        /// <summary>
        /// Builds a fresh collection so the inherited context is not modified: every variable from
        /// base.GetContext() is copied, then the range variable is appended, making it visible to
        /// the clauses after it.
        /// </summary>
        public override CASTVariableCollection GetContext()
        {
            CASTVariableCollection oVarCol = new CASTVariableCollection();

            CASTVariableCollection oParentCol = base.GetContext();
            if (oParentCol != null)
            {
                foreach (CASTVariableDecl oVar in oParentCol.Items)
                    oVarCol.Add(oVar);
            }

            String szName = Type.Id.Name;
            // A declared type wins; otherwise the variable's type is whatever GetElementType
            // reports for the source expression.
            CASTType oVarType = (Type.Opt != null) ? Type.Opt.Type : GetElementType(InExpr);
            // An unknown type is reported against the range name, but the variable is still added,
            // with a null type, so later lookups of the name still find it.
            if (oVarType == null)
                CError.Report(Clarion.ErrorCode.ERR_UnresolvableName, Pos, szName);

            oVarCol.Add(MakeVar(oVarType, szName));

        	return oVarCol;
        }

        /// <summary>
        /// With no predecessor this emits the source and an optional Cast. With a predecessor in
        /// oParams[0] it emits one SelectMany per queued clause. When it paired the two ranges, it
        /// records the pair in X and makes itself the only entry of oParams.
        /// </summary>
        public override string ToString(List<ASTQueryClause> oParams)
        {
            bool oRetVal = false;
            String szString = String.Empty;

            // No predecessor: this from starts the chain, so the output is the source text,
            // followed by ".Cast<T>()" when a type is declared.
            if (oParams == null || oParams.Count == 0)
            {
                szString = InExpr.ToString(oParams);
                if (Type != null)
                    szString += Type.ToString(oParams);
            }
            else if (oParams.Count == 1 && oParams[0] is ASTQueryFrom && ((ASTQueryFrom)oParams[0]) == this)
            {
                // The list holds only this from, as it does after a pairing reset, so it is
                // rendered as a chain start too.
                szString = InExpr.ToString(oParams);
                if (Type != null)
                    szString += Type.ToString(oParams);
            }
            else
            {
                // oParams[0] is the predecessor: a from supplies its range name or a generated
                // __Cla_x name, and a body after into supplies its IntoID.
                ASTQueryFrom oFrom = null;
                ASTQueryBody oBody = null;
                if (oParams[0] is ASTQueryFrom)
                {
                    oFrom = (ASTQueryFrom)oParams[0];
                }
                else if (oParams[0] is ASTQueryBody)
                    oBody = (ASTQueryBody)oParams[0];

                if (oParams.Count > 1)
                {
                    // Each queued clause after the predecessor produces its own SelectMany call,
                    // appended to the text, and every one of them uses the same source.
                    for (int i = 1, n = oParams.Count; i < n; i++)
                    {
                        if (oParams[i] is ASTQuerySelect)
                        {
                            ASTQuerySelect oSel = (ASTQuerySelect)oParams[i];

                            // A queued group needs both ranges, so the result selector builds an
                            // anonymous pair and the grouping is applied to that pair afterwards.
                            if (oSel is ASTQueryGroup)
                            {
                                if (oFrom != null)
                                {
                                    // Unchanged X means the predecessor is still the plain range
                                    // variable. Trace: from a then from b before a group, with a.X
                                    // empty and a.Xn 0, gives ".SelectMany([a] -> B, [a, b] -> new
                                    // {a, b})".
                                    if (oFrom.X.Count == oFrom.Xn)
                                    {
                                        szString = szString
                                            + ".SelectMany([" + oFrom.Type.Id.ToString() + "] -> " + InExpr.ToString(oParams)
                                            + ", [" + oFrom.Type.Id.ToString() + ", " + Type.Id.ToString() + "] -> new {" + oFrom.Type.Id.ToString() + ", "
                                            + Type.Id.ToString() + "})";
                                    }
                                    else
                                    {
                                        // X has grown since Xn, so the predecessor element is the
                                        // last recorded pair, named by the count; with two
                                        // recorded pairs this gives "[__Cla_x2] -> src" and "new
                                        // {__Cla_x2, b}".
                                        szString = szString
                                            + ".SelectMany([__Cla_x" + oFrom.X.Count.ToString() + "] -> " + InExpr.ToString(oParams)
                                            + ", [__Cla_x" + oFrom.X.Count.ToString() + ", " + Type.Id.ToString() + "] -> new {__Cla_x"
                                            + oFrom.X.Count.ToString() + ", " + Type.Id.ToString() + "})";
                                    }
                                }
                                else if (oBody != null)
                                {
                                    // After an "into" continuation, the lambda parameter is the
                                    // continuation name, and the new range variable is paired
                                    // with it, so the group can see both.
                                    szString = szString
                                        + ".SelectMany([" + oBody.IntoID.ToString() + "] -> " + InExpr.ToString(oParams)
                                        + ", [" + oBody.IntoID.ToString() + ", " + Type.Id.ToString() + "] -> new {" + oBody.IntoID.ToString()
                                        + ", " + Type.Id.ToString() + "})";
                                }
                                // A pair was produced, so it is recorded below and this from
                                // becomes the predecessor for the rest of the rendering.
                                oRetVal = true;
                            }
                            else
                            {
                                // A plain select folds its projection into the result selector,
                                // e.g. ".SelectMany([a] -> B, [a, b] -> a.N + b.N)". oRetVal stays
                                // false, so no pair is recorded and oParams is left as it is.
                                if (oFrom != null)
                                {
                                    if (oFrom.X.Count == oFrom.Xn)
                                    {
                                        szString = szString
                                            + ".SelectMany([" + oFrom.Type.Id.ToString() + "] -> " + InExpr.ToString(oParams)
                                            + ", [" + oFrom.Type.Id.ToString() + ", " + Type.Id.ToString() + "] -> " + oSel.Expr.ToString(oParams) + ")";
                                    }
                                    else
                                    {
                                        szString = szString
                                            + ".SelectMany([__Cla_x" + oFrom.X.Count.ToString() + "] -> " + InExpr.ToString(oParams)
                                            + ", [__Cla_x" + oFrom.X.Count.ToString() + ", " + Type.Id.ToString() + "] -> " + oSel.Expr.ToString(oParams) + ")";
                                    }
                                }
                                else if (oBody != null)
                                {
                                    // After into, the continuation name is the first lambda
                                    // parameter and the select's expression is the result.
                                    szString = szString
                                        + ".SelectMany([" + oBody.IntoID.ToString() + "] -> " + InExpr.ToString(oParams)
                                        + ", [" + oBody.IntoID.ToString() + ", " + Type.Id.ToString() + "] -> " + oSel.Expr.ToString(oParams) + ")";
                                }
                            }
                        }
                        else
                        {
                            // Any queued clause other than a select gets the default pairing of
                            // both range variables; after an "into" continuation the earlier one
                            // is the continuation name.
                            string szPrev = (oFrom != null) ? oFrom.Type.Id.ToString() : oBody.IntoID.ToString();
                            szString = szString
                                + ".SelectMany([" + szPrev + "] -> " + InExpr.ToString(oParams)
                                + ", [" + szPrev + ", " + Type.Id.ToString() + "] -> new {" + szPrev
                                + ", " + Type.Id.ToString() + "})";
                            // The default pairing is recorded in X the same way as a group's
                            // pairing.
                            oRetVal = true;
                        }
                    }
                }
                else
                {
                    // With no queued clauses after the predecessor, the two ranges are simply
                    // paired; after an "into" continuation the earlier one is the continuation
                    // name.
                    if (oFrom == null || oFrom.X.Count == oFrom.Xn)
                    {
                        string szPrev = (oFrom != null) ? oFrom.Type.Id.ToString() : oBody.IntoID.ToString();
                        szString = szString
                            + ".SelectMany([" + szPrev + "] -> " + InExpr.ToString(oParams)
                            + ", [" + szPrev + ", " + Type.Id.ToString() + "] -> new {" + szPrev
                            + ", " + Type.Id.ToString() + "})";
                    }
                    else
                    {
                        // X grew since Xn, so the earlier element is the generated pair name; e.g.
                        // after a let recorded one pair, the output has "[__Cla_x1] -> src" and
                        // "new {__Cla_x1, b}".
                        szString = szString
                            + ".SelectMany([__Cla_x" + oFrom.X.Count.ToString() + "] -> " + InExpr.ToString(oParams)
                            + ", [__Cla_x" + oFrom.X.Count.ToString() + ", " + Type.Id.ToString() + "] -> new {__Cla_x"
                            + oFrom.X.Count.ToString() + ", " + Type.Id.ToString() + "})";
                    }
                    oRetVal = true;
                }

                if (oRetVal)
                {
                    // The first time this from pairs, it adopts the predecessor's list, so the
                    // count keeps rising across the chain. After into, the list and the name
                    // recorded with true come from the owning query's first from, so oBody.Query
                    // must be set; ASTQueryBody.ToString sets it on its continuation.
                    if (X.Count == 0)
                    {
                        if (oFrom == null && oBody != null)
                            oFrom = oBody.Query.From;
                        X = oFrom.X;
                    }
                    // Keys are compared ignoring case under the current culture, so names
                    // differing only in case count as one entry. The predecessor name is stored
                    // with true and the new range with false, and the ContainsKey checks keep a
                    // repeated name from being added twice.
                    Dictionary<String, Boolean> oQCVar = new Dictionary<string, bool>(StringComparer.CurrentCultureIgnoreCase);
                    X.Add(oQCVar);

                    if (!oQCVar.ContainsKey(oFrom.Type.Id.ToString()))
                        oQCVar.Add(oFrom.Type.Id.ToString(), true);
                    if (!oQCVar.ContainsKey(Type.Id.ToString()))
                        oQCVar.Add(Type.Id.ToString(), false);

                    // After into, the continuation name is recorded as part of the pair as well.
                    if (oBody != null)
                    {
                        if (!oQCVar.ContainsKey(oBody.IntoID.ToString()))
                            oQCVar.Add(oBody.IntoID.ToString(), false);
                    }
                    // Resetting the shared list makes this from element 0 for clauses rendered
                    // later with the same list, and drops the queued clauses it has just consumed.
                    oParams.Clear();
                    oParams.Add(this);
                }
            }

            return szString;
        }

        public override void Cleanup()
        {
        }
    }

    /// <summary>
    /// Range declaration of a from: Id holds the name, and Opt holds an optional declared parameter
    /// whose type fixes the variable's type.
    /// </summary>
    public class ASTQueryType : ASTQueryClause
    {
        public CASTParameterDecl Opt = null;
        public CASTType Id = null;

        public override EExprKind Kind
        {
            get { return EExprKind.TYPE; }
        }

        /// <summary>
        /// Only the declared parameter is resolved; the name in Id is a new binding and is not
        /// looked up here.
        /// </summary>
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            base.ResolveNames(oParent, oOwnerClass, oParams);
            if (Opt != null)
                Opt.ResolveNames(this, oOwnerClass, oParams);

            return null;
        }

        /// <summary>
        /// An untyped range adds nothing to the chain; a declared type T yields ".Cast&lt;T&gt;()"
        /// after the source.
        /// </summary>
        public override string ToString(List<ASTQueryClause> oParams)
        {
            if (Opt == null)
                return "";

            return ".Cast<" + Opt.ToString() + ">()";
        }

        public override void Cleanup()
        {
        }
    }

    /// <summary>
    /// Query body: the final select or group, an optional into name, and the continuation Next that
    /// runs on the into result; Query is the owning query, whose first from holds X.
    /// </summary>
    public class ASTQueryBody : ASTQueryClause
    {
        public ASTQuerySelect Select = null;
        public CASTType IntoID = null;
        public ASTQueryBody Next = null;
        public ASTQuery Query = null;

        public override EExprKind Kind
        {
            get { return EExprKind.BODY; }
        }

        /// <summary>
        /// Follows the Next chain to the last body, because with into the result of the query is
        /// what the last continuation selects.
        /// </summary>
        public CASTType GetElemType()
        {
            if (Next != null)
                return Next.GetElemType();
            return Select.GetElemType();
        }

        /// <summary>
        /// Resolves the select first. When there is an into name, it builds a variable of the
        /// select's element type named IntoID and passes a collection holding only that variable as
        /// the parameters of Next's resolution.
        /// </summary>
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            base.ResolveNames(oParent, oOwnerClass, oParams);

            Select.ResolveNames(this, oOwnerClass, oParams);

            if (IntoID != null)
            {
                // The into variable takes the element type of this body's select, so after a group
                // it is the IGROUPING`2 type built by ASTQueryGroup.GetElemType.
                CASTVariableDecl oVar = new CASTVariableDecl(Select.GetElemType());
                oVar.OriginalName = IntoID.Name;
                oVar.InitParent = this;
                CASTVariableCollection oVarList = new CASTVariableCollection();
                oVarList.Add(oVar);
                // Without a continuation, the into variable is built but not handed on.
                if (Next != null)
                {
                    Next.ResolveNames(this, oOwnerClass, oVarList);
                }
            }

            return null;
        }

        /// <summary>
        /// Renders the select with the caller's list, then the continuation with a new list whose
        /// only entry is this body, so the continuation's clauses use IntoID as their lambda
        /// parameter.
        /// </summary>
        public override string ToString(List<ASTQueryClause> oParams)
        {
            String szString = String.Empty;
            if (Select != null)
                szString = Select.ToString(oParams);
            if (Next != null)
            {
                List<ASTQueryClause> oQueryClauses = new List<ASTQueryClause> ();
                oQueryClauses.Add(this);
                // The continuation shares the owning query, and Xn is set to the current count so
                // that pairs recorded before the into do not make the continuation use __Cla_x
                // names; Query and its From must be non-null here.
                Next.Query = Query;
                Next.Query.From.Xn = Next.Query.From.X.Count;
                szString += Next.ToString(oQueryClauses);
            }

            return szString;
        }

        public override void Cleanup()
        {
        }
    }

    /// <summary>
    /// Select clause, and the base of group: Expr is the projection, and BodyClauses holds the
    /// clauses resolved and rendered before it.
    /// </summary>
    public class ASTQuerySelect : ASTQueryClause
    {
        public CASTExpression Expr = null;
        public List<ASTQueryClause> BodyClauses = new List<ASTQueryClause>();
        /// <summary>
        /// Context seen on entry to ResolveNames, before any body clause added variables.
        /// </summary>
        private CASTVariableCollection m_InitContext;

        public override EExprKind Kind
        {
            get { return EExprKind.SELECT; }
        }

        /// <summary>
        /// Returns the entry context rather than the one advanced through the body clauses; it
        /// stays null until ResolveNames has run.
        /// </summary>
        public override CASTVariableCollection GetContext()
        {
            return m_InitContext;
        }

        /// <summary>
        /// Gives null when there is no Expr or its type is unknown; a void expression is reported
        /// and also gives null, so an into variable built from it has no type.
        /// </summary>
        public virtual CASTType GetElemType()
        {
            if (Expr == null)
                return null;
            CASTType oType = Expr.GetExprType();
            if (oType != null && oType.InternalType == EClarType.VOID)
            {
                CError.Report(ErrorCode.ERR_ExprCannotBeOfVoidType, Expr.Pos);
                return null;
            }
            return oType;
        }

        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            base.ResolveNames(oParent, oOwnerClass, oParams);
            
            // we need to mark this for each searching in variable scope
            m_InitContext = m_Context;
            
            // Each clause is resolved with the context built so far, and its GetContext result
            // becomes the context for the next; so in "from a ... let t = ..." the let sees a, and
            // Expr sees both a and t.
            foreach (ASTQueryClause oClause in BodyClauses)
            {
                oClause.ResolveNames(this, oOwnerClass, m_Context);
                m_Context = oClause.GetContext();

            }

            if (Expr != null)
            {
                // Expr is resolved after all the clauses, so it sees every variable they added; it
                // gets null as its params argument, unlike the clauses, which receive m_Context.
                Expr.ResolveNames(this, oOwnerClass, null);
                if (Expr.ResolvedElement != null)
                {
                    CASTElement oElem = Expr.ResolvedElement;
                    // A projection that names a type rather than a value is reported as an invalid
                    // query body. That covers an enum, a generic parameter, a delegate procedure,
                    // a proc-or-delegate wrapping a delegate, or a type-only or interface class.
                    if (oElem is CASTEnumDecl || oElem is CASTGenericParam
                        || (oElem is CASTProcedureDecl && ((CASTProcedureDecl)oElem).Delegate)
                        || (oElem is CASTProcOrDelegate && ((CASTProcOrDelegate)oElem).Proc != null && ((CASTProcOrDelegate)oElem).Proc.Delegate)
                        || (oElem.IsClassDecl && ((CASTClassDecl)oElem).IsTypeOnlyOrInterface()))

                        CError.Report(ErrorCode.ERR_InvalidQueryBody, Expr.Pos);
                }
            }
            return null;
        }

        /// <summary>
        /// Renders the body clauses in order on the shared list; this select is queued just before
        /// the last clause, which folds the projection into its own output.
        /// </summary>
        public override string ToString(List<ASTQueryClause> oParams)
        {
            String szString = String.Empty;

            if (BodyClauses.Count > 0)
            {
                for (int i = 0, n = BodyClauses.Count; i < n; i++)
                {
                    ASTQueryClause clause = BodyClauses[i];
                    // Only the last clause sees the select queued, so earlier clauses pair ranges
                    // without projecting.
                    if (i + 1 == n)
                        oParams.Add(this);
                    szString += clause.ToString(oParams);
                }
            }
            else
            {
                // No body clauses: project directly from the predecessor's range variable.
                if (oParams[0] is ASTQueryFrom)
                {
                    ASTQueryFrom oFrom = (ASTQueryFrom)oParams[0];
                    // An identity projection (Expr text equal to the range name, ignoring case) is
                    // dropped when the source is a call on a member whose name ends in "Where". So
                    // "from c in L.Where(p) select c" emits nothing here, while "from c in L
                    // select c" emits ".Select([c] -> c)".
                    if (oFrom.Type.Id.ToString().Equals(Expr.ToString(oParams), StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (oFrom.InExpr is CASTWithArgumentsExpr)
                        {
                            CASTWithArgumentsExpr oCASTWithArgumentsExpr = (CASTWithArgumentsExpr)oFrom.InExpr;
                            if (oCASTWithArgumentsExpr.Expr is CASTMemberReferenceExpr)
                            {
                                if (!oCASTWithArgumentsExpr.Expr.ExprName.EndsWith("Where", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    szString = szString + ".Select([" + oFrom.Type.Id.ToString() + "] -> " + Expr.ToString(oParams) + ")";
                                }
                            }
                            else
                                szString = szString + ".Select([" + oFrom.Type.Id.ToString() + "] -> " + Expr.ToString(oParams) + ")";
                        }
                        else
                            szString = szString + ".Select([" + oFrom.Type.Id.ToString() + "] -> " + Expr.ToString(oParams) + ")";
                    }
                    else
                        szString = szString + ".Select([" + oFrom.Type.Id.ToString() + "] -> " + Expr.ToString(oParams) + ")";
                }
                else if (oParams[0] is ASTQueryBody)
                {
                    // After into, the continuation name is the lambda parameter.
                    ASTQueryBody oBody = (ASTQueryBody)oParams[0];
                    szString = szString + ".Select([" + oBody.IntoID.ToString() + "] -> " + Expr.ToString(oParams) + ")";
                }
            }

            return szString;
        }

        public override void Cleanup()
        {
        }
    }

    /// <summary>
    /// Group clause: the inherited Expr is the grouped element and ByExpr is the key; it renders as
    /// GroupBy and types its result as a grouping.
    /// </summary>
    class ASTQueryGroup : ASTQuerySelect
    {
        public CASTExpression ByExpr = null;

        public override EExprKind Kind
        {
            get { return EExprKind.GROUP; }
        }

        /// <summary>
        /// Builds IGROUPING`2 with the key type first and the element type second; key type K and
        /// element type E give IGROUPING`2&lt;K, E&gt;, and an unknown key gives &lt;object, E&gt;.
        /// </summary>
        public override CASTType GetElemType()
        {
            CASTType typ = base.GetElemType();
            if (typ == null)
            {
                // The fallback object type is set up like a resolved one (position, parent,
                // access, forced resolution), so the grouping's generic arguments are not null.
                typ = new CASTType(typeof(object));
                typ.Pos = Pos;
                typ.InitParent = this;
                typ.Access = ERWAccess.READWRITE;
                typ.ForceResolve();
            }

            CASTType typ1 = null;
            if (ByExpr != null)
                typ1 = ByExpr.GetExprType();
            if (typ1 == null)
            {
                typ1 = new CASTType(typeof(object));
                typ1.Pos = Pos;
                typ1.InitParent = this;
                typ1.Access = ERWAccess.READWRITE;
                typ1.ForceResolve();
            }

            // needs to be IGROUPING<(typ1) KeyType, (typ) ElemType>
            CASTType oType = new CASTType("SYSTEM.LINQ.IGROUPING`2", Pos);
            oType.InitParent = this;
            oType.Access = ERWAccess.READWRITE;
            oType.GenericArgs = new CASTGenericArgCollection();
            oType.GenericArgs.Add(typ1);
            oType.GenericArgs.Add(typ);
            return oType;
        }

        /// <summary>
        /// The select part (body clauses and element) is resolved first, then the key, with no
        /// extra parameters.
        /// </summary>
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            base.ResolveNames(oParent, oOwnerClass, oParams);

            if (ByExpr != null)
                ByExpr.ResolveNames(this, oOwnerClass, null);
            return null;
        }

        /// <summary>
        /// Renders the body clauses, then one GroupBy over whatever element 0 of the shared list is
        /// afterwards; the element selector is left out when Expr just names the range variable.
        /// </summary>
        public override string ToString(List<ASTQueryClause> oParams)
        {
            String szString = String.Empty;

            if (BodyClauses.Count > 0)
            {
                for (int i = 0, n = BodyClauses.Count; i < n; i++)
                {
                    ASTQueryClause clause = BodyClauses[i];
                    // A from followed directly by another from is not rendered on its own. It is
                    // queued in the list, so the next from receives it as a queued clause and
                    // emits a pairing for it.
                    if (clause is ASTQueryFrom && i + 1 < n &&BodyClauses[i + 1] is ASTQueryFrom)
                    {
                        oParams.Add(clause);
                        continue;
                    }
                    // The group is queued just before the last clause, so that clause pairs the
                    // ranges for it, as in ASTQueryFrom's group branch.
                    if (i + 1 == n)
                        oParams.Add(this);
                    szString += clause.ToString(oParams);
                }
                // A from rendered in the loop may have replaced element 0 with itself, so this
                // reads the predecessor as it stands after the body clauses.
                if (oParams[0] is ASTQueryFrom)
                {
                    ASTQueryFrom oFrom = (ASTQueryFrom)oParams[0];
                    // Trace: from a, body clause from b, then group b by b.K. b pairs with a,
                    // records one entry and becomes element 0 with X.Count 1 and Xn 0. That takes
                    // the __Cla_x branch, and since Expr "b" matches b's name, it emits
                    // ".GroupBy([__Cla_x1] -> b.K)".
                    if (oFrom.X.Count == oFrom.Xn)
                    {
                        if (oFrom.Type.Id.ToString().Equals(Expr.ToString(oParams), StringComparison.CurrentCultureIgnoreCase))
                            szString = szString + ".GroupBy([" + oFrom.Type.Id.ToString() 
                                + "] -> " + ByExpr.ToString(oParams) + ")";
                        else
                            szString = szString + ".GroupBy([" + oFrom.Type.Id.ToString() 
                                + "] -> " + ByExpr.ToString(oParams) + ", [" + oFrom.Type.Id.ToString() 
                                + "] -> " + Expr.ToString(oParams) + ")";
                    }
                    else if (oFrom.Type.Id.ToString().Equals(Expr.ToString(oParams), StringComparison.CurrentCultureIgnoreCase))
                    {
                        szString = szString + ".GroupBy([__Cla_x" + oFrom.X.Count.ToString()
                                + "] -> " + ByExpr.ToString(oParams) + ")";
                    }
                    else
                    {
                        szString = szString + ".GroupBy([__Cla_x" + oFrom.X.Count.ToString() + "] -> " 
                            + ByExpr.ToString(oParams) + ", [__Cla_x" + oFrom.X.Count.ToString() + "] -> " 
                            + Expr.ToString(oParams) + ")";
                    }
                }
                else if (oParams[0] is ASTQueryBody)
                {
                    // After into, the continuation name is the lambda parameter, and the same
                    // identity check decides whether an element selector is added.
                    ASTQueryBody oBody = (ASTQueryBody)oParams[0];
                    if (oBody.IntoID.ToString().Equals(Expr.ToString(oParams), StringComparison.CurrentCultureIgnoreCase))
                        szString = szString + ".GroupBy([" + oBody.IntoID.ToString() 
                            + "] -> " + ByExpr.ToString(oParams) + ")";
                    else
                        szString = szString + ".GroupBy([" + oBody.IntoID.ToString() + "] -> " 
                            + ByExpr.ToString(oParams) + ", [" + oBody.IntoID.ToString() 
                            + "] -> " + Expr.ToString(oParams) + ")";
                }
            }
            else if (oParams[0] is ASTQueryFrom)
            {
                // No body clauses: group directly over the range name; "from p in L group p by
                // p.K" emits ".GroupBy([p] -> p.K)", and "group p.N by p.K" adds ", [p] -> p.N".
                ASTQueryFrom oFrom = (ASTQueryFrom)oParams[0];
                if (oFrom.Type.Id.ToString().Equals(Expr.ToString(oParams), StringComparison.CurrentCultureIgnoreCase))
                    szString = szString + ".GroupBy([" + oFrom.Type.Id.ToString() 
                        + "] -> " + ByExpr.ToString(oParams) + ")";
                else
                    szString = szString + ".GroupBy([" + oFrom.Type.Id.ToString() + "] -> " 
                        + ByExpr.ToString(oParams) + ", [" + oFrom.Type.Id.ToString() 
                        + "] -> " + Expr.ToString(oParams) + ")";
                
            }
            else if (oParams[0] is ASTQueryBody)
            {
                ASTQueryBody oBody = (ASTQueryBody)oParams[0];
                if (oBody.IntoID.ToString().Equals(Expr.ToString(oParams), StringComparison.CurrentCultureIgnoreCase))
                    szString = szString + ".GroupBy([" + oBody.IntoID.ToString() + "] -> " + ByExpr.ToString(oParams) + ")";
                else
                    szString = szString + ".GroupBy([" + oBody.IntoID.ToString() + "] -> " 
                        + ByExpr.ToString(oParams) + ", [" + oBody.IntoID.ToString() + "] -> " 
                        + Expr.ToString(oParams) + ")";
            }

            return szString;
        }

        public override void Cleanup()
        {
        }
    }

    /// <summary>
    /// Let clause: binds Id to Expr for later clauses and renders as a Select that carries the
    /// current element together with the new value.
    /// </summary>
    public class ASTQueryLet : ASTQueryClause
    {
        public CASTType Id = null;
        public CASTExpression Expr = null;

        public override EExprKind Kind
        {
            get { return EExprKind.LET; }
        }

        /// <summary>
        /// Only the value expression is resolved; Id is a new name and needs no lookup.
        /// </summary>
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            base.ResolveNames(oParent, oOwnerClass, oParams);

            Expr.ResolveNames(this, oOwnerClass, null);
            return null;
        }

        /// <summary>
        /// Same pattern as ASTQueryFrom.GetContext: the inherited variables are copied into a fresh
        /// collection and the let variable is appended, typed by its expression. An unknown type is
        /// reported, but the variable is still added.
        /// </summary>
        public override CASTVariableCollection GetContext()
        {
            CASTVariableCollection oVarCol = new CASTVariableCollection();

            CASTVariableCollection oParentCol = base.GetContext();
            if (oParentCol != null)
            {
                foreach (CASTVariableDecl oVar in oParentCol.Items)
                    oVarCol.Add(oVar);
            }

            String szName = Id.Name;
            CASTType oVarType = Expr.GetExprType();
            if (oVarType == null)
                CError.Report(ErrorCode.ERR_UnresolvableName, Pos, szName);

            oVarCol.Add(MakeVar(oVarType, szName));

            return oVarCol;
        }

        /// <summary>
        /// Renders the let from the predecessor in element 0; unlike a from, it never rewrites the
        /// shared list, so the predecessor stays the same for later clauses.
        /// </summary>
        public override string ToString(List<ASTQueryClause> oParams)
        {
            String szString = String.Empty;
            ASTQueryFrom oFrom = null;
            ASTQueryBody oBody = null;
            if (oParams[0] is ASTQueryFrom)
            {
                oFrom = (ASTQueryFrom)oParams[0];
            }
            else if (oParams[0] is ASTQueryBody)
                oBody = (ASTQueryBody)oParams[0];

            if (oParams.Count > 1)
            {
                for (int i = 1, n = oParams.Count; i < n; i++)
                {
                    if (oParams[i] is ASTQuerySelect)
                    {
                        ASTQuerySelect oSel = (ASTQuerySelect)oParams[i];
                        if (oFrom != null)
                        {
                            // The let is folded into a pair object with the range variable while X
                            // is unchanged, otherwise with the generated __Cla_x range.
                            if (oFrom.X.Count == oFrom.Xn)
                            {
                                szString = szString
                                    + ".Select([" + oFrom.Type.Id.ToString() + "] -> new {" + oFrom.Type.Id.ToString()
                                    + ", " + Id.ToString() + " = " + Expr.ToString(oParams) + "})";
                            }
                            else
                            {
                                szString = szString
                                    + ".Select([__Cla_x" + oFrom.X.Count.ToString() + "] -> new {__Cla_x"
                                    + oFrom.X.Count.ToString() + ", " + Id.ToString() + " = " + Expr.ToString(oParams) + "})";
                            }

                            // The pair is recorded as a new range before the queued select's
                            // projection is applied to it, even when the select just returns the
                            // range variable.
                            Dictionary<String, Boolean> oQCVar = new Dictionary<string, bool>(StringComparer.CurrentCultureIgnoreCase);
                            // Trace with a.X empty and a.Xn 0, for "let t = E select t":
                            // ".Select([a] -> new {a, t = E})" is emitted, this entry makes
                            // X.Count 1, and the projection follows as ".Select([__Cla_x1] -> t)".
                            oFrom.X.Add(oQCVar);
                            if (!oQCVar.ContainsKey(oFrom.Type.Id.ToString()))
                                oQCVar.Add(oFrom.Type.Id.ToString(), false);
                            if (!oQCVar.ContainsKey(Id.ToString()))
                                oQCVar.Add(Id.ToString(), false);

                            szString = szString
                                + ".Select([__Cla_x" + oFrom.X.Count.ToString() + "] -> " + oSel.Expr.ToString(oParams) + ")";
                        }
                        else if (oBody != null)
                        {
                            // After into, the pair carries the continuation name and is recorded
                            // in the X of the owning query's first from, so oBody.Query must be
                            // set; the projection then uses the new count.
                            szString = szString
                                + ".Select([" + oBody.IntoID.ToString() + "] -> new {" + oBody.IntoID.ToString()
                                + ", " + Id.ToString() + " = " + Expr.ToString(oParams) + "})";
                            Dictionary<String, Boolean> oQCVar = new Dictionary<string, bool>(StringComparer.CurrentCultureIgnoreCase);
                            oBody.Query.From.X.Add(oQCVar);
                            if (!oQCVar.ContainsKey(oBody.IntoID.ToString()))
                                oQCVar.Add(oBody.IntoID.ToString(), false);
                            if (!oQCVar.ContainsKey(Id.ToString()))
                                oQCVar.Add(Id.ToString(), false);

                            szString = szString
                                + ".Select([__Cla_x" + oBody.Query.From.X.Count.ToString() + "] -> " + oSel.Expr.ToString(oParams) + ")";
                        }
                    }
                    else if (oFrom != null)
                    {
                        // A queued clause other than a select only gets the pair; nothing is
                        // recorded, so later names are not shifted.
                        szString = szString
                            + ".Select([" + oFrom.Type.Id.ToString() + "] -> new {" + oFrom.Type.Id.ToString()
                            + ", " + Id.ToString() + " = " + Expr.ToString(oParams) + "})";
                    }
                    else if (oBody != null)
                    {
                        szString = szString
                            + ".Select([" + oBody.IntoID.ToString() + "] -> new {" + oBody.IntoID.ToString()
                            + ", " + Id.ToString() + " = " + Expr.ToString(oParams) + "})";
                    }
                }
            }
            else if (oFrom != null)
            {
                // No queued clauses: the pair is emitted and recorded, so later clauses see
                // X.Count differ from Xn and name the pair __Cla_x plus the new count.
                if (oFrom.X.Count == oFrom.Xn)
                {
                    szString = szString
                        + ".Select([" + oFrom.Type.Id.ToString() + "] -> new {" + oFrom.Type.Id.ToString()
                        + ", " + Id.ToString() + " = " + Expr.ToString(oParams) + "})";
                }
                else
                {
                    szString = szString
                        + ".Select([__Cla_x" + oFrom.X.Count.ToString() + "] -> new {__Cla_x"
                        + oFrom.X.Count.ToString() + ", " + Id.ToString() + " = " + Expr.ToString(oParams) + "})";
                }
                Dictionary<String, Boolean> oQCVar = new Dictionary<string, bool>(StringComparer.CurrentCultureIgnoreCase);
                oFrom.X.Add(oQCVar);
                if (!oQCVar.ContainsKey(oFrom.Type.Id.ToString()))
                    oQCVar.Add(oFrom.Type.Id.ToString(), false);
                if (!oQCVar.ContainsKey(Id.ToString()))
                    oQCVar.Add(Id.ToString(), false);
            }
            else if (oBody != null)
            {
                szString = szString
                    + ".Select([" + oBody.IntoID.ToString() + "] -> new {" + oBody.IntoID.ToString()
                    + ", " + Id.ToString() + " = " + Expr.ToString(oParams) + "})";
                // Same as the from case, after into; the entry goes into the X of the owning
                // query's first from.
                Dictionary<String, Boolean> oQCVar = new Dictionary<string, bool>(StringComparer.CurrentCultureIgnoreCase);
                oBody.Query.From.X.Add(oQCVar);
                if (!oQCVar.ContainsKey(oBody.IntoID.ToString()))
                    oQCVar.Add(oBody.IntoID.ToString(), false);
                if (!oQCVar.ContainsKey(Id.ToString()))
                    oQCVar.Add(Id.ToString(), false);
            }

            return szString;
        }

        public override void Cleanup()
        {
        }
    }

}
