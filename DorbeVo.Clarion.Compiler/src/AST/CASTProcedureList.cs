/*
 * Picks the one declaration that a call, a reference or another declaration refers to among
 * procedures sharing a name, and records whether none was found. ResolveOverloaded works in two
 * modes. Given argument expressions (or none), it filters candidates through AcceptsArguments,
 * with special handling for built-in queue SORT/ADD/GET/PUT, then removes candidates pairwise by a
 * ranked series of preferences until one remains. Given parameter declarations, it looks for a
 * signature match and reports duplicates or joins partial declarations. InferResolveOverloaded
 * first builds constructed versions of generic candidates from the arguments, then resolves that
 * reduced list, trimming the shared CError list back on success; NotFound carries the outcome of
 * the latest call to the caller.
 */
using System;
using System.Collections;

using Clarion;

namespace ClarionCompiler.AST
{
    // A list of procedures with the same name
    public class CASTProcedureList : ArrayList
    {
        /// <summary>
        /// Outcome flag of the most recent resolution call on this list. ResolveOverloaded clears
        /// it on entry and sets it when no candidate accepts the arguments or a BIND procedure is
        /// rejected; InferResolveOverloaded sets it itself or copies it from the reduced list it
        /// resolves.
        /// </summary>
        private bool m_bNotFound;
        public bool NotFound
        {
            get { return m_bNotFound; }
        }
        /// <summary>
        /// True when every element is constructed; an empty list counts as constructed since the
        /// loop finds nothing to reject. Elements are cast to CASTProcedureDecl, so the list is
        /// expected to hold only those.
        /// </summary>
        public bool IsConstructed
        {
            get
            {
                foreach (CASTProcedureDecl procedure in this)
                    if (!procedure.IsConstructed)
                        return false;
                return true;
            }
        }

        /// <summary>
        /// Returns this same list when nothing needs constructing. Otherwise returns a new list
        /// holding each declaration's GetConstructed result for the given context and arguments, in
        /// the same order; declarations that were already constructed also go through
        /// GetConstructed in that case.
        /// </summary>
        public CASTProcedureList GetConstructed(CASTGenericContext context, CASTGenericArgCollection args)
        {
            if (IsConstructed)
                return this;
            CASTProcedureList lst = new CASTProcedureList();
            foreach (CASTProcedureDecl procedure in this)
                lst.Add(procedure.GetConstructed(context, args));
            return lst;
        }

        /// <summary>
        /// Copies the list, not its declarations: the new list refers to the same CASTProcedureDecl
        /// objects, so changes to a declaration show through both lists. NotFound starts false in
        /// the copy.
        /// </summary>
        public override object Clone()
        {
            CASTProcedureList proclist = new CASTProcedureList();
            foreach (CASTProcedureDecl procedure in this)
                proclist.Add(procedure);
            return proclist;
        }
        
        /// <summary>
        /// Resolves a call against candidates that may be generic. Each generic declaration that is
        /// not yet constructed has its type arguments inferred from oParams, and only inferred
        /// versions that pass their constraints join the candidate list; other declarations join as
        /// they are. The reduced list is then resolved with no generic arguments. Returns the
        /// chosen element, or null when nothing survived inference or resolution failed.
        /// </summary>
        public CASTElement InferResolveOverloaded(object oParams, CASTElement oToResolve)
        {
            CASTProcedureList lst = new CASTProcedureList();
            // Error count before inference. Failed inferences may report errors, and these are cut
            // off again only when resolution ends with a result.
            int nErrCount = CError.GetErrorListCount();
            // throw out procedures that can not accept parameters
            foreach (CASTProcedureDecl pdecl in this)
            {
                // Non-generic or already constructed declarations skip inference. A null from
                // Infer or a failed constraint check drops the declaration without an error of its
                // own.
                if (pdecl.GenericParamsExists && !pdecl.IsConstructed)
                {
                    CASTGenericArgCollection args = pdecl.Infer(oParams);
                    if (args != null)
                    {
                        // Constraints are checked on a context built from the inferred arguments
                        // before the constructed copy is made.
                        bool chk = pdecl.CheckConstraints(pdecl.MakeContext(null, args));
                        if (chk)
                        {
                            CASTProcedureDecl proc = pdecl.GetConstructed(null, args);
                            lst.Add(proc);
                        }
                    }
                }
                else
                {
                    lst.Add(pdecl);
                }
            }

            // Every candidate was generic and none could be inferred. The error names the first
            // declaration of this list, so the list must not be empty. NotFound is set so the
            // caller can tell this failure apart.
            if (lst.Count == 0)
            {
                CError.Report(ErrorCode.E483, oToResolve.Pos, ((CASTProcedureDecl)this[0]).GetReportName(null, false));
                m_bNotFound = true;
                return null;
            }
            else
            {
                // The reduced list's own NotFound becomes the result. On success, errors added
                // since the start are discarded: with 3 errors before and 5 after, the list is cut
                // back to 3.
                CASTElement element = lst.ResolveOverloaded(oParams, oToResolve, null);
                if (element != null) CError.CutErrorListToSize(nErrCount);
                m_bNotFound = lst.NotFound;
                return element;
            }
        }

        // Resolves overloaded functions
        // Input:
        //       oParams - Parameters, can be one of the following:
        //             1.       null - no parameters
        //             2.  CASTParameterCollection - parameters as explicit parameter declarations
        //             3. CASTExpressionCollection - parameters as explicit passed expressions
        //             4.               bool false - don't care about the parameters, just check whether there is
        //                                           a single procedure and return it.
        //       oToResolve - element that wants to get resolved
        // Return value:
        //       Returns the overloaded procedure
        public CASTElement ResolveOverloaded(
                object oParams,
                CASTElement oToResolve,
                CASTGenericArgCollection args)
        {
            // Resolution without return-type matching; a return type is only compared in the
            // parameter-declaration mode.
            return ResolveOverloaded(oParams, oToResolve, args, false, null);
        }

        /// <summary>
        /// Main resolution. With oParams null, false or a CASTExpressionCollection, candidates are
        /// matched against argument expressions and narrowed to one. With a
        /// CASTParameterCollection, a declaration with the same signature is looked for, and with
        /// bWithReturn also the same return type ret. Reads this[0] at once, so the list must hold
        /// at least one element. Returns the chosen declaration, a CASTProcOrDelegate wrapper when
        /// the name is used as a procedure value, or null.
        /// </summary>
        public CASTElement ResolveOverloaded(
                object oParams,
                CASTElement oToResolve,
                CASTGenericArgCollection args,
                bool bWithReturn,
                CASTType ret)
        {
            bool bFoundOverloaded = false;      // resolved as overloaded procedure -> don't report error at the end
            bool bSkipErrors      = false;
            // The default result is the first element. Both modes replace it, except parameter
            // mode when oToResolve is a delegate procedure declaration, where this first element
            // is returned unmatched.
            IASTWithParamters wRes = (IASTWithParamters)this[0];
            // Reset here so a NotFound left from a previous call on the same list does not leak
            // into this result.
            m_bNotFound = false;
            if (bSkipErrors) CError.SkipErrors(true);

            // Handle special case of never passing parameters
            if (oParams is bool) oParams = null;

            // Expression mode. A null e means a call with no arguments, and every argument loop
            // below treats it as zero arguments.
            if (oParams == null || oParams is CASTExpressionCollection)        // compare the expressions
            {
                // Cleared so that a declaration is returned only when narrowing leaves exactly one
                // candidate.
                wRes = null;
                // Stays true only if every examined candidate sets the ref flag of
                // AcceptsArguments; it picks the wording of error E74 below. If no candidate is
                // examined at all, it stays true.
                bool bAcceptsArguments     = true;
                CASTExpressionCollection e = (CASTExpressionCollection)oParams;

                // Check whether some parameters are null - possibly error occured
                bool bReturn = false;
                // A null argument, or one whose type is missing or unresolved (other than a
                // procedure name offered as a delegate), means an earlier error. Resolution is
                // then skipped, and errors at this position are suppressed to avoid a cascade.
                if (e != null)
                {
                    for (int i = 0; i < e.Count; i++)
                        if (e[i] == null || !(e[i] is CASTEmptyExpr) && (((CASTExpression)e[i]).GetExprType() == null || !((CASTExpression)e[i]).GetExprType().ResolvedOrNull() && ((CASTExpression)e[i]).GetExprType().DelegateCandidates == null))
                            bReturn = true;
                }

                if (bReturn) CError.SkipErrorAt(oToResolve.Pos);

                // Candidates that accept the arguments, later narrowed to one.
                CASTProcedureList slist = new CASTProcedureList();
                // Check hardcoded sorters       
                bool bSuccess = false;
                // With an earlier error in the arguments no candidate is examined, so slist stays
                // empty. E74 is then not reported, since the final report also checks bReturn.
                if (!bReturn)
                {
                    // Only declarations that are explicit, already resolved to an element or
                    // delegates, and that do not belong to an interface take part. The rest are
                    // neither candidates nor counted in bAcceptsArguments.
                    foreach (CASTProcedureDecl decl in this)
                    {
                        // ignore "Impemented" procedures and not "ResolvedElement" ones
                        if ((!decl.Implicit || decl.ResolvedElement != null || decl.Delegate) && decl.Interface == null)
                        {
                            // Built-in SORT, ADD, GET and PUT get queue-specific handling when
                            // called with at least two arguments and the first argument resolves
                            // to a queue, either directly or through the declared type of a
                            // variable or parameter.
                            if (decl.IsBuiltIn && (
                                decl.Name.Equals("SORT", StringComparison.CurrentCultureIgnoreCase) ||
                                decl.Name.Equals("ADD",  StringComparison.CurrentCultureIgnoreCase) ||
                                decl.Name.Equals("GET",  StringComparison.CurrentCultureIgnoreCase) ||
                                decl.Name.Equals("PUT",  StringComparison.CurrentCultureIgnoreCase)) && 
                                e != null && e.Count > 1 && ((CASTExpression)e[0]).ResolvedElement != null && 
                                (((CASTExpression)e[0]).ResolvedElement is CASTQueueDecl ||
                                ((CASTExpression)e[0]).ResolvedElement is CASTVariableDecl && ((CASTVariableDecl)((CASTExpression)e[0]).ResolvedElement).Type != null &&
                                ((CASTVariableDecl)((CASTExpression)e[0]).ResolvedElement).Type.ResolvedElement != null && 
                                ((CASTVariableDecl)((CASTExpression)e[0]).ResolvedElement).Type.ResolvedElement is CASTQueueDecl ||
                                ((CASTExpression)e[0]).ResolvedElement is CASTParameterDecl && ((CASTParameterDecl)((CASTExpression)e[0]).ResolvedElement).Type != null &&
                                ((CASTParameterDecl)((CASTExpression)e[0]).ResolvedElement).Type.ResolvedElement != null && 
                                ((CASTParameterDecl)((CASTExpression)e[0]).ResolvedElement).Type.ResolvedElement is CASTQueueDecl))
                            {
                                // Only the two-parameter overload of these built-ins is matched
                                // this way. Others fall through to ordinary matching, unless an
                                // earlier declaration already succeeded.
                                if (decl.Parameters.Count == 2)
                                {
                                    // Gets the queue declaration the first argument refers to,
                                    // following the same three cases as the condition above.
                                    CASTQueueDecl queue = null;
                                    if (((CASTExpression)e[0]).ResolvedElement is CASTQueueDecl) queue = (CASTQueueDecl)((CASTExpression)e[0]).ResolvedElement;
                                    else if (((CASTExpression)e[0]).ResolvedElement is CASTVariableDecl) queue = (CASTQueueDecl)((CASTVariableDecl)((CASTExpression)e[0]).ResolvedElement).Type.ResolvedElement;
                                    else queue = (CASTQueueDecl)((CASTParameterDecl)((CASTExpression)e[0]).ResolvedElement).Type.ResolvedElement;

                                    // in case push this forcing after queue type resolve
                                    if (e[1] is CASTUnaryOperatorExpr) ((CASTUnaryOperatorExpr)e[1]).CanBeGroup = true;
                                    // The second argument's type is taken, then the queue is
                                    // forced to resolve and the built-in's own names are resolved,
                                    // so that its parameter types are known for the checks below.
                                    CASTType typ = ((CASTExpression)e[1]).GetExprType();
                                    if (queue != null) queue.ForceResolve();
                                    decl.ResolveNames(decl.ParentObject, (CASTClassDecl)decl.ParentObject, null);
                                    
                                    // Check delegate
                                    if (decl.Parameters.Count == 2 && ((CASTParameterDecl)decl.Parameters.GetLast()).Type.InternalType == EClarType.DELEGATE && 
                                        typ != null && typ.DelegateCandidates != null && typ.DelegateCandidates.Count != 0)
                                    {
                                        // Comparator form: the last parameter is a delegate and
                                        // the second argument's type lists candidate procedures.
                                        // Every candidate marked as a group comparator is bound to
                                        // the argument. The first such match makes this built-in
                                        // the only candidate and sets QueueSortFunc; with no
                                        // match, E10 is reported.
                                        CASTProcedureList lst = ((CASTExpression)e[1]).GetExprType().DelegateCandidates;
                                        foreach (CASTProcedureDecl proc in lst)
                                            if (proc.IsGroupComparator)
                                            {
                                                typ.ResolveDelegate(proc, (CASTExpression)e[1]);
                                                // bSuccess also persists across the outer loop. Once
                                                // any built-in has matched, later comparator matches
                                                // still bind the delegate but do not replace the
                                                // candidate.
                                                if (!bSuccess)
                                                {
                                                    slist.Clear();
                                                    slist.Add(decl);
                                                    decl.QueueSortFunc = true;
                                                }
                                                bSuccess = true;
                                            }
                                        if (!bSuccess) CError.Report(ErrorCode.E10);
                                    }

                                    // Check keys
                                    if (decl.Parameters.Count == 2 && ((CASTParameterDecl)decl.Parameters.GetLast()).Type.Dimensions == 1 && queue.IsValidKey((CASTExpression)e[1]))
                                    {
                                        // Key form: the last parameter is a one-dimensional array
                                        // and the second argument is a valid key of the queue.
                                        // Each further argument, from the third on, that resolves
                                        // to an element must also be a key; each failing one
                                        // reports E72 with the queue name.
                                        bool bIsValid = true;
                                        for (int i = 2; i < e.Count; i++)
                                            if (((CASTExpression)e[i]).ResolvedElement != null && !queue.IsValidKey((CASTExpression)e[i]))
                                            {
                                                bIsValid = false;
                                                CError.Report(ErrorCode.E72,((CASTExpression)e[i]).Pos,queue.FullName);
                                            }
                                        // With all keys valid, this built-in becomes the only
                                        // candidate, replacing any comparator result. It is
                                        // flagged QueueSortKeys, which later changes how arguments
                                        // are paired with parameters.
                                        if (bIsValid)
                                        {
                                            slist.Clear();
                                            slist.Add(decl);
                                            decl.QueueSortKeys = true;
                                            bSuccess = true;
                                        }
                                    }
                                }
                            }

                            // Filled by AcceptsArguments through ref. It stays false for a
                            // built-in matched above and for plain properties, which are accepted
                            // without calling AcceptsArguments.
                            bool bAccepts = false;
                            // Once any queue form has matched, this and every later declaration
                            // skip ordinary matching.
                            if (!bSuccess)
                            {
                                // A declaration whose exact runtime type is CASTPropertyDecl is
                                // accepted whatever the arguments; subclasses of it still go
                                // through AcceptsArguments.
                                if (decl.GetType() == typeof(CASTPropertyDecl) || decl.AcceptsArguments(e, ref bAccepts))
                                {
                                    // In a PREVIEW control attribute, a two-parameter declaration
                                    // is left out of the candidates. It still counts as accepting,
                                    // so it does not turn bAcceptsArguments false.
                                    if (oToResolve is CASTControlAttribute && ((CASTControlAttribute)oToResolve).Name.Equals("PREVIEW", StringComparison.CurrentCultureIgnoreCase) && decl.Parameters.Count == 2)
                                    {
                                        bAccepts = true;
                                    }
                                    else
                                    {
                                        slist.Add(decl);
                                        // The return type of each accepted candidate is resolved
                                        // at the call position. E73 is raised only for a
                                        // declaration without a source position whose return type
                                        // still does not resolve.
                                        if (decl.ReturnType != null)
                                        {
                                            decl.ReturnType.ResolveNames(decl, decl.OwnerClass, null, oToResolve.Pos);
                                            if (decl.Pos == null && decl.ReturnType.ResolvedElement == null)
                                                CError.Report(ErrorCode.E73, oToResolve.Pos, decl.ReturnType.GetReportName());
                                        }
                                    }
                                }
                            }
                            // One non-accepting candidate is enough to switch the E74 reason to an
                            // invalid parameter type.
                            bAcceptsArguments = bAcceptsArguments && bAccepts;
                        }
                    }
                }
            
                // Check parameters
                if (slist.Count > 0)
                {
                    // Narrowing: topProc is the current favourite, each other candidate is
                    // compared with it, and the loser is removed. When a challenger wins, it
                    // becomes topProc and the scan restarts at index 0. Example: in [A, B, C],
                    // where A beats B and C beats A, B is removed first. Then A is removed and the
                    // single remaining [C] ends the loop. A tie keeps both candidates, and E75
                    // follows below.
                    CASTProcedureDecl topProc = (CASTProcedureDecl)slist[0];
                    bool bReload = true;
                    while (slist.Count > 1 && bReload)      // scan till shortest list is determined  
                    {
                        bReload = false;
                        int i=0;
                        while (i < slist.Count && !bReload)     // scan list
                        {
                            CASTProcedureDecl idDecl = (CASTProcedureDecl)slist[i];
                            // topProc is not compared with itself; the index just moves past it.
                            if (idDecl != topProc)
                            {
                                // check whether one parameter is more specific
                                // For procedures with generic parameters check types
                                bool generic1 = topProc.GenericParamsExists;
                                // Generic parameter counts feed the last tie-breaker below; a
                                // non-generic declaration counts as 0.
                                int count1 = 0;
                                if (generic1) count1 = topProc.GenericParams.Count;
                                bool generic2 = idDecl.GenericParamsExists;
                                int count2 = 0;
                                if (generic2) count2 = idDecl.GenericParams.Count;

                                // First prefer visible overloaded procedures
                                bool bFirstAccessible = topProc.IsAccessibleBy(oToResolve.OwnerClass);
                                bool bLastAccessible  = idDecl.IsAccessibleBy(oToResolve.OwnerClass);
                                bool bFirstWins = bFirstAccessible && !bLastAccessible;
                                bool bLastWins  = bLastAccessible  && !bFirstAccessible;

                                // A candidate not marked Duplicate also beats one that is. If
                                // accessibility already chose the other side, both flags end up
                                // set and the pair is tied.
                                bFirstWins = bFirstWins || (!topProc.Duplicate && idDecl.Duplicate);
                                bLastWins  = bLastWins  || (!idDecl.Duplicate && topProc.Duplicate);

                                bool bLastProperty = idDecl is CASTPropertyDecl;
                                bool bFirstProperty = topProc is CASTPropertyDecl;
                                // Only when nothing above decides does a property beat a plain
                                // procedure.
                                if (!bFirstWins && !bLastWins)
                                {
                                    bLastWins = bLastWins || bLastProperty && !bFirstProperty;
                                    bFirstWins = bFirstWins || (bFirstProperty && !bLastProperty);
                                }

                                // Equality of parameters
                                if (!bFirstWins && !bLastWins && e != null)
                                {
                                    // track parameter order
                                    int ifp = 1, ilp = 1;
                                    // A side whose numeric parameter is narrower than both the
                                    // argument and the other side's parameter (EClarType orders
                                    // BYTE..PDECIMAL narrowest first, a text after them) takes that
                                    // argument with a loss, as .NET finds no implicit conversion;
                                    // it loses, whatever exact matches it has on other arguments.
                                    bool bFirstNarrows = false, bLastNarrows = false;
                                    // fparam and lparam walk the two parameter lists in step with
                                    // the arguments; ifp and ilp are the indexes of the next
                                    // parameter to take.
                                    CASTParameterDecl fparam = (CASTParameterDecl)topProc.Parameters.GetFirst();
                                    CASTParameterDecl lparam = (CASTParameterDecl)idDecl.Parameters.GetFirst();
                                    // For each argument the preferences are tried in order:
                                    // delegate parameter, exact type, PICTURE forcing, string
                                    // agreement and receivability, OBJECT, enum agreement,
                                    // by-value over ByRef, and non-out over out. A win flag set by
                                    // an earlier argument is never cleared. If different arguments
                                    // favour different sides, both flags end up true and the pair
                                    // stays tied, unless the narrowing rule below decides.
                                    for (int z = 0;z < e.Count;z++)
                                    {                                        
                                        CASTExpression expr = (CASTExpression)e[z];
                                        // Lambda arguments take no part in the comparison, but the
                                        // parameter cursors still advance past them.
                                        if(!(expr is CASTLambdaExpr)) // skip lambda expression -- because of the type is not clear
                                        {
                                            CASTType type = expr.GetExprType();
                                            EClarType eArg = type.InternalType, eFirst = fparam.Type.InternalType, eLast = lparam.Type.InternalType;
                                            bFirstNarrows |= eFirst >= EClarType.BYTE && eFirst < eLast && eLast <= EClarType.PDECIMAL && eFirst < eArg && eArg <= EClarType.PSTRING;
                                            bLastNarrows |= eLast >= EClarType.BYTE && eLast < eFirst && eFirst <= EClarType.PDECIMAL && eLast < eArg && eArg <= EClarType.PSTRING;
                                            // Full name of the argument's resolved type, compared
                                            // case-insensitively with each parameter's type name
                                            // for an exact match. An unresolved type gives an
                                            // empty name, and an empty argument counts as exact
                                            // for both sides regardless.
                                            string sCGType = expr is CASTEmptyExpr ? "<doesn't matter>" : type.ResolvedDecl == null ? string.Empty : type.ResolvedDecl.FullName;
                                            bool DelegateFirst  = fparam.Type.InternalType == EClarType.DELEGATE;
                                            bool DelegateLast   = lparam.Type.InternalType == EClarType.DELEGATE;

                                            // With enums always the same enums wins
                                            bool bEnum1 = fparam.Type.InternalType == EClarType.ENUM == (type.InternalType == EClarType.ENUM);
                                            // bEnum1 and bEnum2 are true when the parameter is an
                                            // enum exactly when the argument is one. So an enum
                                            // argument prefers an enum parameter, and a non-enum
                                            // argument a non-enum one.
                                            bool bEnum2 = lparam.Type.InternalType == EClarType.ENUM == (type.InternalType == EClarType.ENUM);

                                            // Decimal and real
                                            bool bBothDecimal = type.HoldsDecimal(false) && !type.HoldsReal(false);
                                            // bLastDecimal holds for fparam and bFirstDecimal for
                                            // lparam. With a decimal, non-real argument, a side
                                            // counts as exact when its own parameter holds a
                                            // decimal and the other side's does not.
                                            bool bLastDecimal = fparam.Type.HoldsDecimal(false) && !fparam.Type.HoldsReal(false);
                                            bool bFirstDecimal = lparam.Type.HoldsDecimal(false) && !lparam.Type.HoldsReal(false);

                                            // Exact match for each side: an empty argument, the
                                            // same resolved type name, or the decimal rule above.
                                            // Example: for an argument typed X against parameters
                                            // typed X and Y, only bFirstConst is true, so the
                                            // first candidate wins below.
                                            bool bFirstConst = (expr is CASTEmptyExpr)
                                                || sCGType.Equals(fparam.Type.ResolvedDecl.FullName, StringComparison.CurrentCultureIgnoreCase)
                                                || bBothDecimal && bLastDecimal && !bFirstDecimal;
                                            bool bLastConst = (expr is CASTEmptyExpr)
                                                || sCGType.Equals(lparam.Type.ResolvedDecl.FullName, StringComparison.CurrentCultureIgnoreCase)
                                                || bBothDecimal && bFirstDecimal && !bLastDecimal;                               

                                            // Groups and queues count as string-like arguments
                                            // here. bFirstString then means that the parameter
                                            // agrees with the argument on being a string.
                                            bool bString = (expr is CASTEmptyExpr) || type.HoldsString(false) || type.InternalType == EClarType.GROUP || type.InternalType == EClarType.QUEUE;
                                            bool bFirstString = bString == fparam.Type.HoldsString(false);
                                            bool bLastString = bString == lparam.Type.HoldsString(false);

                                            bool bForcePictureFirst = false;
                                            bool bForcePictureLast = false;

                                            // Force COBJECTPICTURE if possible
                                            if (type.InternalType == EClarType.PICTURE)
                                            {
                                                // A PICTURE argument prefers a parameter whose class
                                                // is CLARION.COBJECTPICTURE; this is consulted only
                                                // when the exact-match rules leave the pair
                                                // undecided.
                                                if (fparam.Type.ClassDecl != null && fparam.Type.ClassDecl.FullNameUp == "CLARION.COBJECTPICTURE")
                                                    bForcePictureFirst = true;
                                                if (lparam.Type.ClassDecl != null && lparam.Type.ClassDecl.FullNameUp == "CLARION.COBJECTPICTURE")
                                                    bForcePictureLast = true;
                                            }

                                            bool bObjectFirst = fparam.Type.InternalType == EClarType.OBJECT;
                                            bool bObjectLast = lparam.Type.InternalType == EClarType.OBJECT;

                                            bool bByRefFirst = fparam.ByRef;
                                            bool bByRefLast = lparam.ByRef;
                                            bool bOutFirst = fparam.IsOut;
                                            bool bOutLast = lparam.IsOut;

                                            // When both parameters agree with a string-like
                                            // argument, a CHAR parameter loses its agreement, so a
                                            // non-CHAR string parameter is preferred.
                                            if (bString)
                                            {
                                                if (bFirstString) 
                                                {
                                                    if (bLastString)
                                                    {
                                                        bFirstString = !(fparam.Type.InternalType == EClarType.CHAR);
                                                        bLastString = !(lparam.Type.InternalType == EClarType.CHAR);
                                                    }
                                                }
                                            }

                                            // Mutual receivability. A parameter that cannot take
                                            // the other's type is the narrower one and wins: if
                                            // fparam cannot receive lparam's type but lparam can
                                            // receive fparam's, the first candidate wins.
                                            bool bFirstCanTake = fparam.Type.CanReceive(lparam.Type, false);
                                            bool bLastCanTake = lparam.Type.CanReceive(fparam.Type, false);                                            

                                            // A delegate parameter beats a non-delegate one;
                                            // otherwise the side with the only exact match wins.
                                            // Both results are ORed into the flags, so results
                                            // from earlier arguments stay.
                                            bFirstWins = bFirstWins || (DelegateFirst != DelegateLast ? DelegateFirst && !DelegateLast :
                                                bFirstConst && !bLastConst);
                                            bLastWins  = bLastWins  || (DelegateFirst != DelegateLast ? DelegateLast                :
                                                bFirstConst            ? false   : bLastConst);
                                            if (!bFirstWins && !bLastWins && bForcePictureLast != bForcePictureFirst)
                                            {
                                                if (bForcePictureFirst) bFirstWins = true;
                                                else bLastWins = true;
                                            }
                                            // String agreement comes first, then receivability. A
                                            // side that agrees on string-ness while the other does
                                            // not wins, and so does the side that cannot receive
                                            // the other's parameter type.
                                            if (!bFirstWins && !bLastWins)
                                            {
                                                bFirstWins = bFirstString && !bLastString || !bFirstCanTake && bLastCanTake;
                                                bLastWins  = !bFirstString && bLastString ||  bFirstCanTake && !bLastCanTake;
                                            }
                                            // Next, an OBJECT parameter beats any other kind, and
                                            // after that an enum-agreeing parameter beats one that
                                            // does not agree.
                                            if (!bFirstWins && !bLastWins)
                                            {
                                                bFirstWins = bObjectFirst && !bObjectLast;
                                                bLastWins = bObjectFirst  ? false : bObjectLast;
                                            }
                                            if (!bFirstWins && !bLastWins)
                                            {
                                                bFirstWins = bEnum1 && !bEnum2;
                                                bLastWins = bEnum1 ? false : bEnum2;
                                            }
                                            // By-value beats ByRef: the first side wins only when
                                            // the other parameter is ByRef and its own is not. The
                                            // same rule follows for out parameters.
                                            if (!bFirstWins && !bLastWins)
                                            {
                                                bFirstWins = bByRefFirst ? false : bByRefLast;
                                                bLastWins = bByRefFirst && !bByRefLast;
                                            }
                                            if (!bFirstWins && !bLastWins)
                                            {
                                                bFirstWins = bOutFirst ? false : bOutLast ;
                                                bLastWins = bOutFirst  && !bOutLast;
                                            }
                                        }
                                        // Advance a cursor unless that side is on its last
                                        // parameter and it is a params array, which then takes
                                        // every remaining argument. Example: parameters (a, b
                                        // params) against four arguments map as a, b, b, b. Past
                                        // the end without params, the cursor becomes null.
                                        if (ifp != topProc.Parameters.Count || !fparam.IsParams)
                                        {
                                            if (ifp < topProc.Parameters.Count)
                                                fparam = (CASTParameterDecl)topProc.Parameters.Items[ifp++];
                                            else
                                                fparam = null;
                                        }
                                        if (ilp != idDecl.Parameters.Count || !lparam.IsParams)
                                        {
                                            if (ilp < idDecl.Parameters.Count)
                                                lparam = (CASTParameterDecl)idDecl.Parameters.Items[ilp++];
                                            else
                                                lparam = null;
                                        }
                                    }
                                    // Narrowing overrides everything the argument loop decided:
                                    // when exactly one side narrows, the other side wins outright.
                                    if (bFirstNarrows != bLastNarrows)
                                    {
                                        bFirstWins = bLastNarrows;
                                        bLastWins = bFirstNarrows;
                                    }
                                }

                                // With no decision yet, a candidate whose last parameter is not a
                                // params array beats one whose last parameter is.
                                if (!bFirstWins && !bLastWins && topProc.ParametersExists && topProc.Parameters.Count > 0 &&
                                    idDecl.ParametersExists && idDecl.Parameters.Count > 0)
                                {
                                    if (!((CASTParameterDecl)topProc.Parameters.GetLast()).IsParams && ((CASTParameterDecl)idDecl.Parameters.GetLast()).IsParams)
                                    {
                                        bFirstWins = true;
                                    }
                                    else if (!((CASTParameterDecl)idDecl.Parameters.GetLast()).IsParams && ((CASTParameterDecl)topProc.Parameters.GetLast()).IsParams)
                                    {
                                        bLastWins = true;
                                    }
                                }
                                // Then the candidate with fewer parameters wins, e.g. 2 against 3.
                                if (!bFirstWins && !bLastWins)
                                {
                                    if (topProc.Parameters.Count > idDecl.Parameters.Count)
                                    {
                                        bLastWins = true;
                                    }
                                    else if (topProc.Parameters.Count < idDecl.Parameters.Count)
                                    {
                                        bFirstWins = true;
                                    }
                                }
                                // Last resort: a generic candidate beats a non-generic one.
                                // Between two generic candidates, the one with more generic
                                // parameters wins; equal counts leave a tie.
                                if (!bFirstWins && !bLastWins)
                                {
                                    if (!generic1 && generic2)
                                    {
                                        bLastWins = true;
                                    }
                                    else if (generic1 && !generic2)
                                    {
                                        bFirstWins = true;
                                    }
                                    else if (count1 > count2)
                                    {
                                        bFirstWins = true;
                                    }
                                    else if (count1 < count2)
                                    {
                                        bLastWins = true;
                                    }
                                }

                                // The challenger lost. Removing it shifts the next candidate into
                                // index i, so i is not advanced.
                                if (bFirstWins && !bLastWins)
                                {
                                    slist.RemoveAt(i);
                                }
                                else if (!bFirstWins && bLastWins)
                                {
                                    // The challenger won: topProc leaves the list and the
                                    // challenger becomes the favourite. The scan restarts so that
                                    // candidates kept as ties with the old favourite are compared
                                    // again.
                                    slist.Remove(topProc);
                                    bReload=true;
                                    topProc = idDecl;
                                }
                                else
                                {
                                    // Both flags or neither set means a tie; both candidates stay
                                    // and the scan moves on.
                                    i++;
                                }
                            }
                            else
                            {
                                i++;
                            }
                        }
                    }
                }

                // Autoindex may not be used when passing generics
                bool bReturn1;
                // A procedure name used without arguments in one of these positions is taken as a
                // procedure value rather than a call: object creation, an argument of a
                // with-arguments expression (not its callee), the right side of an assignment, an
                // equality or reference comparison, or a return. bFoundOverloaded then wraps the
                // result in a CASTProcOrDelegate and suppresses E74.
                if (!(this[0] is CASTPropertyDecl) && (oParams == null || oParams is bool 
                || oParams is CASTExpressionCollection && ((CASTExpressionCollection)oParams).Count == 0))
                {
                    object oParent = oToResolve.ParentObject;
                    bReturn1 = oParent is CASTObjectCreateExpr
                                 || oParent is CASTWithArgumentsExpr && oToResolve != ((CASTWithArgumentsExpr)oParent).Expr
                                 || oParent is CASTAssignStmt && oToResolve == ((CASTAssignStmt)oParent).RightExpr
                                 || oParent is CASTBinaryOperatorExpr &&
                                (((CASTBinaryOperatorExpr)oParent).Operator == EASTBinaryOperatorType.ReferenceEquality ||
                                 ((CASTBinaryOperatorExpr)oParent).Operator == EASTBinaryOperatorType.InEquality ||
                                 ((CASTBinaryOperatorExpr)oParent).Operator == EASTBinaryOperatorType.Equality ||
                                 ((CASTBinaryOperatorExpr)oParent).Operator == EASTBinaryOperatorType.REF_NOT_EQUAL)
                                 || oParent is CASTReturnStmt;
                 }
                 else
                 {
                     bReturn1 = false;
                 }
                bFoundOverloaded = bReturn1;

                // For object creation of a class, that class is passed to GetReportName, so error
                // messages are reported in its context.
                CASTClassDecl contextClass = oToResolve is CASTObjectCreateExpr && ((CASTObjectCreateExpr)oToResolve).Type != null && ((CASTObjectCreateExpr)oToResolve).Type.ResolvedDecl is CASTClassDecl ? 
                    ((CASTObjectCreateExpr)oToResolve).Type.ClassDecl : null;

                // No candidate survived and the name is not used as a value. E74 names the first
                // declaration, with the reason chosen by bAcceptsArguments, and NotFound is set.
                if (!bFoundOverloaded && slist.Count == 0 && !bReturn)
                {
                    CError.Report(ErrorCode.E74, oToResolve.Pos, ((CASTProcedureDecl)this[0]).GetReportName(contextClass, false), bAcceptsArguments ? "(Wrong number of parameters)" : "(Invalid type of a parameter)");
                    m_bNotFound = true;
                }
                // More than one survivor means an unresolved tie. E75 is reported, and wRes stays
                // null, so nothing is returned unless bFoundOverloaded holds.
                if(slist.Count > 1)
                {
                    CError.Report(ErrorCode.E75, oToResolve.Pos, ((CASTProcedureDecl)this[0]).GetReportName(contextClass, false));
                }

                // check reference to object counter
                if(slist.Count == 1)
                {
                    // For the single survivor, each argument is checked against the parameter it
                    // is passed to: reference tracking, by-reference rules and read access.
                    wRes = (CASTProcedureDecl)slist[0];
                    int iprm = 1;
                    CASTParameterDecl prmDecl = (CASTParameterDecl)wRes.Parameters.GetFirst();
                    if (prmDecl != null)
                    {
                        for (int i = 0; i < (e == null ? 0 : e.Count); i++)
                        {
                            CASTExpression exp = (CASTExpression)e[i];
                            // Only scalar arguments (Dimensions 0) with a known type get the
                            // reference checks.
                            if (exp.GetExprType() != null && exp.GetExprType().Dimensions == 0)
                            {
                                // A non-string reference parameter other than CLASS marks the
                                // argument's object as referenced when its internal type matches
                                // the argument's, or when it is ANY or QUEST.
                                if (prmDecl.Type.IsNonStringReference() && prmDecl.Type.InternalType != EClarType.CLASS &&
                                    (prmDecl.Type.InternalType == exp.GetExprType().InternalType ||
                                    prmDecl.Type.InternalType == EClarType.ANY || prmDecl.Type.InternalType == EClarType.QUEST))
                                {
                                    CASTType.MarkReferencedObject(exp.ResolvedElement, exp.Pos, false);
                                }
                                // A ByRef parameter that is neither a generic parameter nor a
                                // reference class (value-type classes included) rejects with E76
                                // an argument whose type is a reference, or a named object marked
                                // Referenced that is not a class member. An unreferenced local of
                                // a procedure or routine is flagged UsedAsByRef instead.
                                if (prmDecl.ByRef && prmDecl.Type.InternalType != EClarType.GENERIC_PARAM && 
                                    (!(prmDecl.Type.ResolvedDecl is CASTClassDecl) || prmDecl.Type.ClassDecl.IsValueType))
                                {
                                    bool bMarkAsRef = false;
                                    if (exp.GetExprType().IsReference) 
                                    {
                                        bMarkAsRef = true;
                                    }
                                    else if(exp.ResolvedElement is IASTNamedObjectDecl)
                                    {
                                        IASTNamedObjectDecl decl = (IASTNamedObjectDecl)exp.ResolvedElement;
                                        if(decl.Referenced)
                                        {
                                            if(!(((CASTDeclaration)decl).ParentObject is CASTClassDecl)) 
                                                bMarkAsRef = true;
                                        }
                                        else if (((CASTDeclaration)decl).ParentObject is CASTProcedureDefinition ||
                                            ((CASTDeclaration)decl).ParentObject is CASTRoutineDefinition)
                                        {
                                            decl.UsedAsByRef = true;
                                        }
                                    }
                                    if(bMarkAsRef)
                                    {
                                        CError.Report(ErrorCode.E76, exp.Pos);
                                    }
                                }
                            }
                            // Every argument requires read access, whether or not it passed the
                            // checks above.
                            exp.RequireReadAccess(false);
                            // With QueueSortKeys the cursor does not advance after the first
                            // argument, so the first two arguments are both checked against the
                            // first parameter. Later arguments move on as usual, with the same
                            // params-array rule as in narrowing.
                            if (i > 0 || !((CASTProcedureDecl)wRes).QueueSortKeys)
                            {
                                if (iprm != wRes.Parameters.Count || !prmDecl.IsParams)
                                {
                                    if (iprm < wRes.Parameters.Count)
                                        prmDecl = (CASTParameterDecl)wRes.Parameters.Items[iprm++];
                                    else
                                        prmDecl = null;
                                }
                            }
                        }
                    }
                }

                // Second pass over the arguments binds procedure names passed to procedure-type
                // parameters. In this mode wRes is set only from a single survivor.
                if (wRes != null)
                {
                    int iprm = 1;

                    // resolve procedural types
                    CASTParameterDecl prmDecl = (CASTParameterDecl)wRes.Parameters.GetFirst();
                    if (prmDecl != null)
                    {
                        for (int i = 0; i < (e == null ? 0 : e.Count); i++)
                        {
                            CASTExpression exp = (CASTExpression)e[i];
                            // Delegate parameter with an argument that is not a named object: when
                            // the argument's type lists candidate procedures, one is chosen to
                            // match the parameter's type.
                            if (prmDecl.Type.InternalType == EClarType.DELEGATE && !(exp.ResolvedElement is IASTNamedObjectDecl))
                            {
                                if (exp.GetExprType().DelegateCandidates != null)
                                {
                                    CASTProcedureList candidates = exp.GetExprType().DelegateCandidates;
                                    exp.ResolvedElement = exp.GetExprType().ResolveDelegate(prmDecl.Type, exp.ResolvedElement, exp);
                                    if (exp.ResolvedElement == null)
                                    {
                                        // No candidate fits. E273 is reported when the list is
                                        // empty or holds only delegates; if any non-delegate
                                        // candidate exists, no error is reported here.
                                        bool bError = false;
                                        if (candidates.Count == 0)
                                        {
                                            bError = true;
                                        }
                                        else
                                        {
                                            bError = true;
                                            foreach (CASTProcedureDecl decl in candidates)
                                                if (!decl.Delegate)
                                                {
                                                    bError = false;
                                                    break;
                                                }
                                        }
                                        if (bError)
                                        {
                                            CError.Report(ErrorCode.E273, exp.Pos);
                                        }
                                    }
                                }
                                else
                                {
                                    // No candidate list: a CASTProcOrDelegate wrapper is replaced
                                    // by its type's resolved element.
                                    CASTType typ = exp.GetExprType();
                                    if (exp.ResolvedElement is CASTProcOrDelegate)
                                        exp.ResolvedElement = typ.ResolvedElement;
                                }
                            }
                            else if (prmDecl.Type.AsDelegate)
                            {
                                // partial resolve
                                CASTType typ = exp.GetExprType();
                                // AsDelegate parameter, partial resolve: exactly one candidate
                                // procedure is bound. None gives E273, and several give E75 naming
                                // the first one.
                                if (typ != null)
                                {
                                    if (typ.DelegateCandidates.Count == 1)
                                    {
                                        CASTProcedureDecl decl = (CASTProcedureDecl)typ.DelegateCandidates[0];
                                        // check type of returning value for Delegate procedure
                                        if (wRes is CASTProcedureDecl && ((CASTProcedureDecl)wRes).FullName == "Clarion.RTLProcs.BIND")
                                        {
                                            // For the BIND built-in, the bound procedure must be
                                            // static, global or declared in a module; otherwise
                                            // E552.
                                            if (!decl.IsStatic && !decl.GlobalProc && !(decl.ParentObject is CASTModuleDecl))
                                            {
                                                CError.Report(ErrorCode.E552, oToResolve.Pos, 
                                                    decl.GetReportName(contextClass, false));
                                            }
                                            else
                                            {
                                                // Its return type must be BOOL, SIGNED, UNSIGNED,
                                                // REAL or CLASTRING, and every parameter must be
                                                // CLASTRING. Otherwise E74 is reported with the
                                                // invalid-type reason and NotFound is set, even
                                                // though the call itself resolved.
                                                switch (decl.ReturnType.InternalType)
                                                {
                                                    case EClarType.BOOL:
                                                    case EClarType.SIGNED:
                                                    case EClarType.UNSIGNED:
                                                    case EClarType.REAL:
                                                    case EClarType.CLASTRING:
                                                        foreach (CASTParameterDecl prm in decl.Parameters.Values)
                                                            if (prm.Type.InternalType != EClarType.CLASTRING)
                                                            {
                                                                CError.Report(ErrorCode.E74, oToResolve.Pos, ((CASTProcedureDecl)this[0]).GetReportName(contextClass, false), "(Invalid type of a parameter)");
                                                                m_bNotFound = true;
                                                                // Leaves the parameter loop at the first bad
                                                                // parameter, so E74 is reported once.
                                                                break;
                                                            }
                                                        break;
                                                    default:
                                                        CError.Report(ErrorCode.E74, oToResolve.Pos, ((CASTProcedureDecl)this[0]).GetReportName(contextClass, false), "(Invalid type of a parameter)");
                                                        m_bNotFound = true;
                                                        break;
                                                }
                                            }
                                        }
                                        // The single candidate is bound whether or not the BIND
                                        // checks passed.
                                        typ.ResolveDelegate(decl, exp);
                                        exp.ResolvedElement = decl;
                                    }
                                    else if (typ.DelegateCandidates.Count == 0)
                                    {
                                        CError.Report(ErrorCode.E273, exp.Pos);
                                    }
                                    else
                                    {
                                        CError.Report(ErrorCode.E75, oToResolve.Pos, ((CASTProcedureDecl)typ.DelegateCandidates[0]).GetReportName(contextClass, false));
                                    }
                                }
                            }
                            // Any wrapper still left on an argument is unwrapped to its procedure.
                            if (exp.ResolvedElement is CASTProcOrDelegate)
                                exp.ResolvedElement = ((CASTProcOrDelegate)exp.ResolvedElement).Proc;

                            // There is no parameters for QUEUGE.SORT and GROUP.KEY declaration
                            if (i > 0 || !((CASTProcedureDecl)wRes).QueueSortKeys)
                            {
                                // Advances the parameter cursor with the same QueueSortKeys and
                                // params-array rules as the previous pass.
                                if (iprm != wRes.Parameters.Items.Count || !prmDecl.IsParams)
                                {
                                    if (iprm < wRes.Parameters.Count)
                                        prmDecl = (CASTParameterDecl)wRes.Parameters.Items[iprm++];
                                    else
                                        prmDecl = null;
                                }
                            }
                        }
                    }
                }
            }
            else if (oParams is CASTParameterCollection)    // compare parameter declarations
            {
                // Parameter mode: oParams is a parameter list from a declaration or definition,
                // and a candidate must match it. bSkip records that two partial declarations were
                // joined, so the missing-implementation error is not raised.
                bool bSkip = false;
                CASTParameterCollection pColl = (CASTParameterCollection)oParams;
                // Skipped entirely for a delegate procedure declaration, which keeps the first
                // element as the result.
                if (!(oToResolve is CASTProcedureDecl) || !((CASTProcedureDecl)oToResolve).Delegate)
                {
                    wRes = null;
                    // Every matching candidate is visited. When a second match appears, partial or
                    // duplicate handling decides which one wRes keeps.
                    foreach (IASTWithParamters decl in this)
                    {
                        // Delegates and interface-bound procedure declarations never match; other
                        // kinds of IASTWithParamters are allowed.
                        bool allow = !(decl is CASTProcedureDecl) || !((CASTProcedureDecl)decl).Delegate
                            && ((CASTProcedureDecl)decl).Interface == null;

                        CASTGenericContext ctx1 = null;
                        CASTGenericContext ctx2 = null;

                        // With generic arguments, both sides' parameter types are constructed
                        // under their own contexts before comparison.
                        if (oToResolve is IASTWithParamters && args != null)
                        {
                            ctx1 = decl.MakeContext(null, args);
                            ctx2 = ((IASTWithParamters)oToResolve).MakeContext(null, args);
                        }

                        // When either side is not a CASTProcedureDecl, both must agree on being
                        // accessors: a property, or a name starting with GET_ or SET_.
                        if (oToResolve is CASTDeclaration)
                        {
                            if (!(oToResolve is CASTProcedureDecl) || !(decl is CASTProcedureDecl))
                            {
                                allow = allow && ((oToResolve is CASTPropertyDecl || ((CASTDeclaration)oToResolve).Name.StartsWith("GET_", StringComparison.CurrentCultureIgnoreCase) || ((CASTDeclaration)oToResolve).Name.StartsWith("SET_", StringComparison.CurrentCultureIgnoreCase))
                                    == (decl is CASTPropertyDecl || ((CASTDeclaration)decl).Name.StartsWith("GET_", StringComparison.CurrentCultureIgnoreCase) || ((CASTDeclaration)decl).Name.StartsWith("SET_", StringComparison.CurrentCultureIgnoreCase)));
                            }
                        }

                        // Check parameters
                        allow = allow && decl.Parameters.Count == pColl.Count - 
                            (pColl.SetterParameters ? 1 : 0); // AUTO-INDEX
                        // The count check above subtracts one from the call-side count when it
                        // carries setter parameters. Each parameter then needs equal types (or
                        // both Clarion strings, or, against a CASTType, a STRING passed as a
                        // Clarion string), the same ByRef, the same out flag when matching a
                        // definition, and the same optional flag, except that a definition's
                        // parameter may lack it. Parameters of unknown type are skipped.
                        for (int i = 0; allow && i < decl.Parameters.Count; i++)
                        {
                            CASTParameterDecl prmCall = (CASTParameterDecl)pColl.Items[i];
                            CASTParameterDecl prmDecl = (CASTParameterDecl)decl.Parameters.Items[i];

                            // Check parameters
                            if (prmCall.Type != null && prmDecl.Type != null)
                            {
                                CASTType type1 = prmCall.Type.GetConstructed(ctx2);
                                CASTType type2 = prmDecl.Type.GetConstructed(ctx1);
                                // Matched against a procedure type (oToResolve is then the
                                // CASTType of ResolveDelegate), a STRING takes a Clarion string.
                                allow = (type1.IsEqualTo(type2, false) ||
                                       type1.IsClaString() && type2.IsClaString() ||
                                       oToResolve is CASTType && CASTProcedureDecl.PassesClaStringAsString(prmCall, prmDecl)) && prmCall.ByRef == prmDecl.ByRef &&
                                       (prmCall.IsOut == prmDecl.IsOut || !(oToResolve is CASTProcedureDefinition)) &&
                                       (prmCall.IsOptional == prmDecl.IsOptional ||
                                       !prmDecl.IsOptional && decl is CASTProcedureDefinition || !prmCall.IsOptional && oToResolve is CASTProcedureDefinition);
                            }
                        }
                        // With bWithReturn, procedure declarations also need the same return type:
                        // both absent, or, after construction, equal or both Clarion strings.
                        if (bWithReturn)
                        {
                            if (allow && decl is CASTProcedureDecl)
                            {
                                CASTType retDecl = ((CASTProcedureDecl)decl).ReturnType;
                                allow = retDecl == null == (ret == null);
                                if (allow && retDecl != null)
                                {
                                    CASTType type1 = ret.GetConstructed(ctx2);
                                    CASTType type2 = retDecl.GetConstructed(ctx1);
                                    allow = type1.IsEqualTo(type2, false) ||
                                        type1.IsClaString() && type2.IsClaString();
                                }
                            }
                        }
                        if (allow)
                        {
                            // A second match: either two partial parts or a duplicate.
                            if (wRes != null)
                            {
                                // Two partial declarations with different parents are joined. E531
                                // is reported if neither is inline, and E533 if both already have
                                // a resolved element. The unresolved part from the local assembly
                                // is marked Duplicate; otherwise the earlier match is marked and
                                // replaced by this one.
                                if (((CASTElement)wRes).IsPartial() && ((CASTElement)decl).IsPartial() && ((CASTElement)wRes).ParentObject != ((CASTElement)decl).ParentObject)
                                {
                                    CASTProcedureDecl p1 = (CASTProcedureDecl)wRes;
                                    CASTProcedureDecl p2 = (CASTProcedureDecl)decl;

                                    // Product partial procedure implementation
                                    bSkip = true;

                                    if (!p1.Inline && !p2.Inline)
                                    {
                                        CError.Report(ErrorCode.E531, p2.Pos, p2.GetReportName(null));
                                    }
                                    if (p1.ResolvedElement != null && p2.ResolvedElement != null)
                                    {
                                        CError.Report(ErrorCode.E533, p2.Pos, p2.GetReportName(null));
                                    }

                                    if (((CASTDeclaration)decl).IsLocalAssembly && ((CASTElement)decl).ResolvedElement == null)
                                    {
                                        ((CASTDeclaration)decl).Duplicate = true;
                                    }
                                    else
                                    {
                                        ((CASTDeclaration)wRes).Duplicate = true;
                                        wRes = decl;
                                    }
                                }
                                else
                                {
                                    // Duplication error
                                    CASTPosition pos = ((CASTDeclaration)decl).SelectLatestPosition((CASTDeclaration)wRes);
                                    // A duplicate definition is reported at the later of the two
                                    // positions: E77 for a parameterless Dispose, E78 for
                                    // .Construct, E79 otherwise. wRes keeps the first match.
                                    if (oToResolve is CASTProcedureDefinition && pos != null)
                                    {
                                        if (((CASTProcedureDefinition)oToResolve).OriginalName.Equals("Dispose", StringComparison.CurrentCultureIgnoreCase) && ((CASTProcedureDefinition)oToResolve).Parameters.Count == 0)
                                        {
                                            CError.Report(ErrorCode.E77, pos, ((CASTProcedureDefinition)oToResolve).Class.GetReportName());
                                        }
                                        else if (((CASTProcedureDefinition)oToResolve).OriginalName.Equals(".Construct", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            CError.Report(ErrorCode.E78, pos, ((CASTProcedureDefinition)oToResolve).Class.GetReportName());
                                        }
                                        else
                                        {
                                            CError.Report(ErrorCode.E79, pos, ((CASTProcedureDefinition)oToResolve).FullName);
                                        }
                                    }
                                    else if (oToResolve is CASTProcedureDecl && pos != null)
                                    {
                                        // Duplicate declaration: E80 for IsDTOR, E81 for
                                        // .Construct, E82 for .INDEXER, E184 when one of the pair
                                        // is a property and the other is not, E84 otherwise. The
                                        // earlier match is marked Duplicate and the newer one
                                        // becomes the result.
                                        if (((CASTProcedureDecl)oToResolve).IsDTOR())
                                        {
                                            CError.Report(ErrorCode.E80, pos);
                                        }
                                        else if (((CASTProcedureDecl)oToResolve).OriginalName.Equals(".Construct", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            CError.Report(ErrorCode.E81, pos);
                                        }
                                        else if (((CASTProcedureDecl)oToResolve).OriginalName.Equals(".INDEXER", StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            CError.Report(ErrorCode.E82, pos);
                                        }
                                        else if (wRes is CASTPropertyDecl && !(decl is CASTPropertyDecl) || (decl is CASTPropertyDecl && !(wRes is CASTPropertyDecl)))
                                        {
                                            CError.Report(ErrorCode.E184, pos, ((CASTProcedureDecl)oToResolve).OriginalName);
                                        }
                                        else
                                        {
                                            CError.Report(ErrorCode.E84, pos, ((CASTProcedureDecl)oToResolve).OriginalName);
                                        }
                                        if (wRes is CASTProcedureDecl)
                                        {
                                            ((CASTProcedureDecl)wRes).Duplicate = true;
                                        }
                                        wRes = decl;
                                    }
                                    else if (oToResolve is CASTProcedureDefinition && decl is CASTProcedureDecl)
                                    {
                                        // Reached when no later position was selected. A
                                        // definition for an interface switches to the declaration
                                        // whose full name contains a dot, the interface name and a
                                        // dot; the IndexOf > 0 test requires that text to start
                                        // after the first character.
                                        CASTProcedureDecl pdecl = (CASTProcedureDecl)decl;
                                        CASTProcedureDefinition pm = (CASTProcedureDefinition)oToResolve;
                                        if (pm.Interface != null && pdecl.FullName.IndexOf("." + pm.Interface.Name + ".", StringComparison.CurrentCultureIgnoreCase) > 0)
                                        {
                                            wRes = decl;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // First match.
                                wRes = decl;
                            }
                        }
                    }
                }

                // Missing implementation
                if (wRes != null && ((CASTElement)wRes).IsPartial() && ((CASTProcedureDecl)wRes).Inline && !bSkip)
                {
                    // An inline partial declaration that was not joined with another part here
                    // reports E532 at its own position.
                    CError.Report(ErrorCode.E532, ((CASTElement)wRes).Pos, ((CASTProcedureDecl)wRes).GetReportName(null));
                }
            }

            if (bSkipErrors) CError.SkipErrors(false);
            // Marks the chosen declaration as resolved through overloading unless it was resolved
            // externally; this applies in both modes.
            if (wRes != null && !((CASTElement)wRes).ResolvedExternal)
            {
                ((CASTElement)wRes).ResolvedOverloaded = true;
            }
            // thanks to delegate keyword we can resolve this
            if (wRes != null || bFoundOverloaded)
            {
                // A procedure used as a value is returned wrapped together with this whole list
                // and the position, even when wRes is null. A .Construct result is returned
                // unwrapped.
                if (bFoundOverloaded && (wRes == null || wRes.Name != ".Construct"))
                    return new CASTProcOrDelegate((CASTProcedureDecl)wRes, this, oToResolve.Pos);
                else
                    return (CASTElement)wRes;
            }
            // Nothing matched and the name is not used as a value.
            return null;
        }
    }
}
