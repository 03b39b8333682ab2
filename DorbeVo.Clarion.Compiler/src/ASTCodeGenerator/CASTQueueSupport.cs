/*
 * Assigns positional IDs to the fields of a queue record and resolves key expressions against
 * them. GenQueRecordInfo walks a group depth-first, parent groups first, numbering each variable
 * and each group that is not TypeOnly in declaration order. For the ones that qualify as keys, it
 * records a CASTPath from the top level down to the field in one table and the field's external
 * name in another. FindKey rebuilds a CASTPath from a member reference such as Q.G.X, looks it up
 * in the path table of the queue's inner group and returns a signed, 1-based ID. CASTPath compares
 * by content, so a freshly built path matches the stored key.
 */
namespace ClarionCompiler.ASTCodeGenerator
{
    using System;
    using System.Collections;
    using System.CodeDom;
    using Clarion;
    using ClarionCompiler.AST;

    internal class CASTQueueSupport
    {
        /// <summary>
        /// Numbering starts at 0 with an empty path, so top-level fields get one-element paths.
        /// </summary>
        public static void GenQueRecordInfo(CASTGroupDecl grp, Hashtable htPathToID, Hashtable htNameToID)
        {
            int cou = 0;
            GenQRecInfo(grp, htPathToID, htNameToID, ref cou, new CASTQueueSupport.CASTPath());
        }

        /// <summary>
        /// Public members always qualify, internal ones only when the group is not imported, and
        /// any other modifier excludes the member.
        /// </summary>
        private static bool CheckAccess(EAccessModifier mod, bool bImported)
        {
            switch (mod)
            {
                case EAccessModifier.PUBLIC:
                    return true;
                case EAccessModifier.INTERNAL:
                    return !bImported;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Example: a group holding LONG A, then GROUP G with X and Y, then B is numbered A=0, G=1,
        /// X=2, Y=3, B=4, keyed by the paths [A], [G], [G,X], [G,Y] and [B]. cou is passed by ref,
        /// so nested calls continue the same sequence.
        /// </summary>
        public static void GenQRecInfo(CASTGroupDecl grp, Hashtable htPathToID, Hashtable htNameToID, ref int cou, CASTQueueSupport.CASTPath path)
        {
            bool bImported = grp.Imported;
            // A parent group's fields are numbered before this group's own fields, under the same
            // path prefix.
            if (grp.Parent.ClassDecl is CASTGroupDecl)
            {
                GenQRecInfo((CASTGroupDecl)grp.Parent.ClassDecl, htPathToID, htNameToID, ref cou, path);
            }
            if (!grp.DeclarationsExists)
            {
                return;
            }
            foreach (CASTDeclaration decl in grp.Declarations.Items)
            {
                CASTQueueSupport.CASTPath elemPath = new CASTQueueSupport.CASTPath(path, decl);
                bool accessible = CheckAccess(decl.AccessModifier, bImported);
                if (decl is CASTVariableDecl)
                {
                    CASTVariableDecl varDecl = (CASTVariableDecl)decl;
                    EClarType type = varDecl.Type.InternalType;
                    // A variable qualifies only if it is accessible, is not a reference, queue or
                    // class, is not an array, and is neither static nor threaded.
                    if (accessible && !varDecl.Type.IsReference && type != EClarType.QUEUE && type != EClarType.CLASS &&
                        varDecl.Dimensions == 0 && !varDecl.IsStatic && !varDecl.Threaded)
                    {
                        htPathToID[elemPath] = cou;
                        if (varDecl.ExtName != null)
                        {
                            string extName = varDecl.ExtName;
                            // A repeated external name only raises a warning; the later field
                            // overwrites the earlier ID.
                            if (htNameToID.Contains(extName))
                            {
                                CWarning.Report(ErrorCode.E416_DUPLICATE_NAME_ATTRIBUTE, varDecl.Pos, new string[] { extName });
                            }
                            htNameToID[extName] = cou;
                        }
                        cou++;
                        // A variable whose type is a group also has that group's fields numbered
                        // right after it, under the variable's path.
                        if (varDecl.Type.ResolvedDecl != null && varDecl.Type.ResolvedDecl is CASTGroupDecl)
                        {
                            GenQRecInfo((CASTGroupDecl)varDecl.Type.ClassDecl, htPathToID, htNameToID, ref cou, elemPath);
                        }
                    }
                    else
                    {
                        // A variable that does not qualify still uses up an ID, which keeps IDs
                        // positional, but its inner fields are never numbered.
                        cou++;
                    }
                }
                else if (decl is CASTGroupDecl && !((CASTGroupDecl)decl).TypeOnly)
                {
                    // Only groups that are not TypeOnly reach here; type-only groups take no ID at
                    // all.
                    CASTGroupDecl grpDecl = (CASTGroupDecl)decl;
                    if (accessible && grpDecl.Dimensions == 0 && !grpDecl.IsStatic && !grpDecl.Threaded)
                    {
                        htPathToID[elemPath] = cou;
                        if (grpDecl.ExtName != null)
                        {
                            string extName = grpDecl.ExtName;
                            if (htNameToID.Contains(extName))
                            {
                                CWarning.Report(ErrorCode.E416_DUPLICATE_NAME_ATTRIBUTE, grpDecl.Pos, new string[] { extName });
                            }
                            htNameToID[extName] = cou;
                        }
                        cou++;
                        GenQRecInfo(grpDecl, htPathToID, htNameToID, ref cou, elemPath);
                    }
                    else
                    {
                        cou++;
                    }
                }
            }
        }

        /// <summary>
        /// An ordered list of declarations from the record's top level down to one field, used as a
        /// Hashtable key.
        /// </summary>
        public class CASTPath
        {
            private CASTElement[] m_path;

            public CASTPath()
            {
                this.m_path = new CASTElement[0];
            }

            public CASTPath(CASTElement elem)
            {
                this.m_path = new CASTElement[] { elem };
            }

            public CASTPath(CASTElement[] path)
            {
                this.m_path = path;
            }

            /// <summary>
            /// Copies the parent path and appends elem, leaving the parent unchanged so that
            /// sibling paths can share it.
            /// </summary>
            public CASTPath(CASTQueueSupport.CASTPath pt, CASTElement elem)
            {
                CASTElement[] arr = pt.GetPath();
                int len = arr.Length + 1;
                this.m_path = new CASTElement[len];
                arr.CopyTo(this.m_path, 0);
                this.m_path[len - 1] = elem;
            }

            /// <summary>
            /// Returns the stored ID plus one, so 0 can mean failure, and negates it when the key
            /// is written with unary minus. For example, a field with ID 2 gives 3, or -3 when it
            /// is preceded by minus. Malformed references and unknown fields are reported and give
            /// 0.
            /// </summary>
            public static int FindKey(CASTExpression expr)
            {
                CASTQueueDecl que;
                CASTMemberReferenceExpr mrEpr = null;
                int sign = 1;

                if (expr is CASTMemberReferenceExpr)
                {
                    mrEpr = (CASTMemberReferenceExpr)expr;
                }
                else if (expr is CASTUnaryOperatorExpr)
                {
                    CASTUnaryOperatorExpr op = (CASTUnaryOperatorExpr)expr;
                    // Any unary operator other than minus keeps the sign positive.
                    if (op.Operator == EASTUnaryOperatorType.Minus) sign = -1;
                    else sign = 1;

                    if (op.Expr is CASTMemberReferenceExpr)
                    {
                        mrEpr = (CASTMemberReferenceExpr)op.Expr;
                    }
                    else
                    {
                        CError.Report("Illegal key reference", expr.Pos);
                        return 0;
                    }
                }
                else
                {
                    CError.Report("Illegal key reference", expr.Pos);
                    return 0;
                }
                

                // que is still null when the reference does not start from a queue; the error has
                // already been reported in that case.
                CASTElement[] path = CreByExpr(mrEpr, out que);
                if (que == null)
                {
                    return 0;
                }
                CASTPath pt = new CASTPath(path);
                Hashtable ht = que.GetInnerGroup().GetPathToIDTable();
                object c = ht[pt];
                if (c == null)
                {
                    CError.Report("No such key in the queue", expr.Pos);
                    return 0;
                }
                int intc = (int)c;
                intc++;
                return (intc * sign);
            }

            private static CASTElement[] CreByExpr(CASTMemberReferenceExpr expr, out CASTQueueDecl que)
            {
                ArrayList arr = new ArrayList();
                CreByExpr(expr, arr, out que);
                int count = arr.Count;
                CASTElement[] elems = new CASTElement[count];
                int i = 0;
                foreach (CASTElement e in arr)
                {
                    elems[i] = e;
                    i++;
                }
                return elems;
            }

            /// <summary>
            /// Recurses toward the root first and appends each resolved member afterwards, so the
            /// list runs from outermost to innermost. For Q.G.X, the root Q resolves to a queue and
            /// adds nothing, then G and X are appended, which gives [G, X].
            /// </summary>
            private static void CreByExpr(CASTMemberReferenceExpr expr, ArrayList arr, out CASTQueueDecl que)
            {
                que = null;
                if (expr.TargetObject == null || expr.TargetObject.ResolvedElement == null)
                {
                    CError.Report("Illegal key reference", expr.Pos);
                    return;
                }

                CASTElement elem = expr.TargetObject.ResolvedElement;

                // The root counts as a queue when it is a queue declaration, or a variable or
                // parameter whose type resolves to one.
                if (elem is CASTQueueDecl ||
                    (elem is CASTVariableDecl &&
                    ((CASTVariableDecl)elem).Type != null &&
                    ((CASTVariableDecl)elem).Type.ResolvedElement != null &&
                    ((CASTVariableDecl)elem).Type.ResolvedElement is CASTQueueDecl) ||
                    (elem is CASTParameterDecl &&
                    ((CASTParameterDecl)elem).Type != null &&
                    ((CASTParameterDecl)elem).Type.ResolvedElement != null &&
                    ((CASTParameterDecl)elem).Type.ResolvedElement is CASTQueueDecl)
                   )
                {
                    if (elem is CASTQueueDecl)
                    {
                        que = (CASTQueueDecl)expr.TargetObject.ResolvedElement;
                    }
                    else if (elem is CASTVariableDecl)
                    {
                        que = (CASTQueueDecl)((CASTVariableDecl)elem).Type.ResolvedElement;
                    }
                    else
                    {
                        que = (CASTQueueDecl)((CASTParameterDecl)elem).Type.ResolvedElement;
                    }
                }
                else if (expr.TargetObject is CASTMemberReferenceExpr)
                {
                    // A target that is not a queue but is itself a member reference adds one more
                    // level to the path.
                    CreByExpr((CASTMemberReferenceExpr)expr.TargetObject, arr, out que);
                    if (expr.ResolvedElement != null)
                    {
                        arr.Add(expr.ResolvedElement);
                    }
                    else
                    {
                        CError.Report("Illegal key reference (ResolvedElement is null)", expr.Pos);
                    }
                }
                else
                {
                    CError.Report("Illegal key reference", expr.Pos);
                }
            }

            public CASTElement[] GetPath()
            {
                return this.m_path;
            }

            /// <summary>
            /// Two paths are equal when they have the same length and the elements at each position
            /// are not unequal under !=.
            /// </summary>
            public override bool Equals(object obj)
            {
                if ((obj as CASTQueueSupport.CASTPath) == null)
                {
                    return false;
                }
                CASTElement[] pt = ((CASTQueueSupport.CASTPath) obj).GetPath();
                int count = this.m_path.Length;
                if (pt.Length != count)
                {
                    return false;
                }
                for (int i = 0; i < count; i++)
                {
                    if (pt[i] != this.m_path[i])
                    {
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// XOR-ing element hashes ignores order, so [G, X] and [X, G] hash alike, but Equals
            /// still tells them apart.
            /// </summary>
            public override int GetHashCode()
            {
                int hash = 0;
                foreach (CASTElement elem in this.m_path)
                {
                    int hashT = elem.GetHashCode();
                    hash ^= hashT;
                }
                return hash;
            }

            /// <summary>
            /// Builds nested references of the form target.First.Second, one per path element, with
            /// the last element outermost.
            /// </summary>
            public CodeFieldReferenceExpression GenFldRef(CodeExpression target)
            {
                return this.GenFldRf(target, 0);
            }

            /// <summary>
            /// A variable uses its source name and a group its class variable name; any other
            /// element yields "No name".
            /// </summary>
            private string GetName(int idx)
            {
                CASTElement elem = this.m_path[idx];
                if (elem is CASTVariableDecl)
                {
                    return ((CASTVariableDecl) elem).Orig_Name;
                }
                if (!(elem is CASTGroupDecl))
                {
                    return "No name";
                }
                return ((CASTGroupDecl) elem).GetClassVarName();
            }

            private CodeFieldReferenceExpression GenFldRf(CodeExpression target, int idx)
            {
                string name = this.GetName(idx);
                CodeFieldReferenceExpression expr = new CodeFieldReferenceExpression(target, name);
                if (idx == (this.m_path.Length - 1))
                {
                    return expr;
                }
                return this.GenFldRf(expr, idx + 1);
            }

            /// <summary>
            /// Reports the type of the path's last element: a variable's internal type, GROUP for a
            /// group, NA otherwise.
            /// </summary>
            public EClarType GetClarType()
            {
                CASTDeclaration elem = (CASTDeclaration) this.m_path[this.m_path.Length - 1];
                if (elem is CASTVariableDecl)
                {
                    return ((CASTVariableDecl) elem).Type.InternalType;
                }
                if (elem is CASTGroupDecl)
                {
                    return EClarType.GROUP;
                }
                return EClarType.NA;
            }
        }
    }
}
