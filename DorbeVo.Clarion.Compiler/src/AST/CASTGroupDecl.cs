/*
 * Models a GROUP declaration in the compiler's syntax tree: a class-like declaration whose base
 * type is GROUP and whose members are laid out as one record. During name resolution it redirects
 * a queue base to that queue's inner group and derives serializable and storeable flags from its
 * members. It reports FILE and QUEUE members, and for storeable local-assembly groups it assigns
 * each member a byte offset. Group-specific state lives as bits in the inherited m_iFlags. Several
 * walks recurse through nested groups and the base-group chain, collecting into a caller-supplied
 * Hashtable used as a set. Two lookup tables are built lazily, together, by
 * CASTQueueSupport.GenQueRecordInfo.
 */
using System;
using System.Collections;
using Clarion;
using ClarionCompiler;
using ClarionCompiler.ASTCodeGenerator;
using ClarionCompilerFile;

namespace ClarionCompiler.AST
{
    public class CASTGroupDecl : CASTClassDecl
    {
        // Fields
        private Hashtable m_htPathToID;
        private Hashtable m_htNameToID;

        // Methods
        public CASTGroupDecl()
        {
            // Every group starts with GROUP as its base type; name resolution may later resolve
            // Parent to another group or to a queue's inner group.
            this.Parent = new CASTType(EClarType.GROUP);
            this.TypeOnly = false;
        }

        public Hashtable GetPathToIDTable()
        {
            // Both tables are built in one GenQueRecordInfo call, so whichever getter runs first
            // fills both and later calls reuse them.
            if (this.m_htPathToID == null)
            {
                this.m_htPathToID = new Hashtable();
                this.m_htNameToID = new Hashtable();
                CASTQueueSupport.GenQueRecordInfo(this, this.m_htPathToID, this.m_htNameToID);
            }
            return this.m_htPathToID;
        }

        /// <summary>
        /// Recomputes Serializable and IsStoreable from the base group and every member, and
        /// reports FILE or QUEUE members when bReportErrors is set. It returns false only when
        /// bReportErrors is false, bBindable is true and a member is a built-in value or string
        /// array with more than one dimension; with reporting on, that case is a warning and the
        /// result stays true.
        /// </summary>
        public bool TestBindable(bool bBindable, bool bReportErrors)
        {
            // The next two assignments seed the flags from the base group when it is one, or with
            // true otherwise, so members can only narrow what was inherited.
            bool bNotBindable = false;
            // serializable
            this.Serializable = (this.Parent.ClassDecl is CASTGroupDecl) ? this.Parent.ClassDecl.IsSerializable() : true;
            // storeable
            this.IsStoreable = (this.Parent.ClassDecl is CASTGroupDecl) ? ((CASTGroupDecl) this.Parent.ClassDecl).IsStoreable : true;
            if (this.DeclarationsExists)
            {
                foreach (CASTDeclaration decl in this.Declarations.Items)
                {
                    // Defaults keep a member neutral: declarations that are neither groups nor
                    // non-key variables leave both flags unchanged and trigger no FILE or QUEUE
                    // error.
                    bool s = true;
                    bool st = true;
                    EClarType unknown = EClarType.NA;
                    // A nested group passes up its own already-computed flags; the queue test runs
                    // after the file test, so QUEUE wins if both match.
                    if (decl is CASTGroupDecl)
                    {
                        s = ((CASTGroupDecl) decl).IsSerializable();
                        st = ((CASTGroupDecl) decl).IsStoreable;
                        unknown = EClarType.GROUP;
                        if (decl is CASTFileDecl)
                        {
                            unknown = EClarType.FILE;
                        }
                        if (decl is CASTQueueDecl)
                        {
                            unknown = EClarType.QUEUE;
                        }
                    }
                    else if ((decl is CASTVariableDecl) && !(decl is CASTKeyDecl))
                    {
                        CASTVariableDecl dDecl = (CASTVariableDecl) decl;
                        if (dDecl.Type != null)
                        {
                            CASTType dType = dDecl.Type;
                            // Reduces to: not a reference, and either a fixed (non-dynamic) string
                            // declared with at least one argument, a CLADECIMAL or PDECIMAL, or a
                            // resolved class whose IsSerializable is true. For example, a
                            // non-dynamic string with one size argument gives true, while a plain
                            // numeric type that is none of these gives false.
                            s = !dType.IsReference && !dType.IsArrayReference && (!((!dType.IsClaString() || dDecl.DynamicString || !dDecl.HasParams || (dDecl.Arguments.Count <= 0)) && ((dType.InternalType != EClarType.CLADECIMAL) && (dType.InternalType != EClarType.PDECIMAL))) || ((dType.ResolvedDecl != null) && (dType.ResolvedDecl.IsClassDecl && dType.ClassDecl.IsSerializable())));
                            // Storeable additionally excludes LONG and ULONG, so such a member
                            // clears IsStoreable even where s would hold.
                            st = s && ((dType.InternalType != EClarType.ULONG) && (dType.InternalType != EClarType.LONG));
                            // References get no kind, so a reference to a FILE or QUEUE does not
                            // raise the member errors below.
                            if (!dType.IsReference && !dType.IsArrayReference)
                            {
                                unknown = dType.InternalType;
                            }
                            // Only a multi-dimensional array (Dimensions above 1) of a built-in
                            // value or string type makes a bindable group unbindable.
                            if (((bBindable && dType.IsBuiltIn) && dType.IsValueTypeOrClastring()) && (dType.Dimensions > 1))
                            {
                                if (bReportErrors)
                                {
                                    CWarning.Report(ErrorCode.ID_NOT_BINDABLE, decl.Pos, new string[] { decl.GivenName });
                                }
                                else
                                {
                                    bNotBindable = true;
                                }
                            }
                        }
                    }
                    // The flags are only ever ANDed, so one failing member clears the group's bNotBindable
                    // for good in this pass.
                    this.Serializable = this.Serializable && s;
                    this.IsStoreable = this.IsStoreable && st;
                    // FILE and QUEUE members are errors only on the reporting pass; the silent
                    // pass still folds their flags in.
                    if (bReportErrors)
                    {
                        if (unknown == EClarType.FILE)
                        {
                            CError.Report(ErrorCode.GROUP_FILE_NOTALLOWED, decl.Pos, new string[0]);
                        }
                        if (unknown == EClarType.QUEUE)
                        {
                            CError.Report(ErrorCode.GROUP_QUEUE_NOTALLOWED, decl.Pos, new string[0]);
                        }
                    }
                }
            }
            return !bNotBindable;
        }

        /// <summary>
        /// Adds the upper-cased full names of this group, its members, nested groups, group-typed
        /// members and the base-group chain to htFields; values are empty strings, so the table
        /// acts as a set and repeated names simply overwrite. Returns true only if every member
        /// suits a record.
        /// </summary>
        public bool TestRecordOrRecPart(Hashtable htFields)
        {
            bool f = true;
            htFields[this.MemberFullNameUp] = string.Empty;
            if (this.DeclarationsExists)
            {
                foreach (CASTDeclaration decl in this.Declarations.Items)
                {
                    htFields[decl.MemberFullNameUp] = string.Empty;
                    if (decl is CASTGroupDecl)
                    {
                        // The && short-circuits: once f is false this nested call is skipped, so
                        // that nested group's own names are not added.
                        f = f && ((CASTGroupDecl) decl).TestRecordOrRecPart(htFields);
                    }
                    // Only variables go on to the type check below; nested groups were handled
                    // above.
                    if (!(decl is CASTVariableDecl))
                        continue;
                    
                    {
                        CASTVariableDecl v = (CASTVariableDecl) decl;
                        if (v.Type.ClassDecl is CASTGroupDecl)
                        {
                            // Errors from checking a group-typed member are suppressed, then
                            // re-enabled, and replaced by one NOT_CORRECT_RECORD_STRUCTURE error
                            // at this member naming its type.
                            CError.SkipErrors(true);
                            // r is computed on its own, so this call and its name collection
                            // happen even when f is already false.
                            bool r = ((CASTGroupDecl) v.Type.ClassDecl).TestRecordOrRecPart(htFields);
                            f = f && r;
                            CError.SkipErrors(false);
                            if (!r)
                            {
                                CError.Report(ErrorCode.NOT_CORRECT_RECORD_STRUCTURE, decl.Pos, new string[] { v.Type.GetReportName() });
                            }
                        }
                        else
                        {
                            bool ok = true;
                            // Called for the ok flag it clears on an unsuitable type; the returned
                            // type is not used here.
                            v.GetTypeForFILE(ref ok);
                            f = f && ok;
                        }
                    }
                }
            }
            // Walks the base-group chain so inherited fields are checked and named too; this call
            // is also skipped once f is false.
            if ((this.Parent != null) && ((this.Parent.ResolvedElement != null) && (this.Parent.ResolvedElement is CASTGroupDecl)))
            {
                f = f && ((CASTGroupDecl) this.Parent.ResolvedElement).TestRecordOrRecPart(htFields);
            }
            return f;
        }

        /// <summary>
        /// The base resolution runs first, so Parent is resolved before the checks below read it.
        /// </summary>
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            base.ResolveNames(oParent, oOwnerClass, oParams);
            // A group (not itself a queue) derived from a queue has its base swapped for the
            // queue's inner group, so MakeOffsets and the other base-chain walks see a group.
            if (!(this is CASTQueueDecl) && ((this.Parent != null) && ((this.Parent.ResolvedElement != null) && (this.Parent.ResolvedElement is CASTQueueDecl))))
            {
                this.Parent.ResolvedElement = ((CASTQueueDecl) this.Parent.ResolvedElement).GetInnerGroup();
            }
            // Runs with reporting on, so the result is ignored; this call sets the IsStoreable
            // value that the next test reads, and so must stay before it.
            this.TestBindable(this.IsBindable, true);
            // Offsets are computed only for storeable groups in the local assembly, and never for
            // files.
            if (this.IsLocalAssembly && (this.IsStoreable && !(this is CASTFileDecl)))
            {
                this.MakeOffsets();
            }
            return this;
        }

        /// <summary>
        /// Lays members out one after another and stores the total as this group's element size.
        /// Example: base group of size 8, then members of sizes 4 and 20, gives offsets 8 and 12
        /// and an element size of 32.
        /// </summary>
        private void MakeOffsets()
        {
            int s = 0;
            // Members of a derived group start after the inherited part, whose size comes from the
            // resolved base when it is a field and not built in.
            if (((this.Parent != null) && ((this.Parent.ResolvedElement != null) && ((this.Parent.ResolvedElement is IASTFileField) && !this.Parent.IsBuiltIn))))
            {
                s = ((IASTFileField) this.Parent.ResolvedElement).GetElemSize();
            }
            if (this.DeclarationsExists)
            {
                foreach (object o in this.Declarations.Items)
                {
                    if (o is CASTVariableDecl)
                    {
                        ((CASTVariableDecl) o).SetGroupOffset(s);
                        // Each variable's size comes through IASTFileField, so variables reaching
                        // here must implement it.
                        s += ((IASTFileField) o).GetSize();
                    }
                    else if (o is CASTGroupDecl)
                    {
                        ((CASTGroupDecl) o).SetGroupOffset(s);
                        s += ((IASTFileField) o).GetSize();
                    }
                }
            }
            // The stored size includes the inherited part counted in s at the start.
            this.SetElemSize(s);
        }

        /// <summary>
        /// Collects into htKeys (as a set keyed by declaration object) this group if serializable,
        /// the base-group chain, nested groups recursively and variables whose type
        /// HoldsAny(false).
        /// </summary>
        public void AddKeysToHashtable(Hashtable htKeys)
        {
            if (this.IsSerializable())
            {
                htKeys[this] = string.Empty;
            }
            // Parent is read without a null check here; the constructor always sets it.
            if ((this.Parent.ResolvedElement != null) && (this.Parent.ResolvedElement is CASTGroupDecl))
            {
                ((CASTGroupDecl) this.Parent.ResolvedElement).AddKeysToHashtable(htKeys);
            }
            if (this.DeclarationsExists)
            {
                foreach (CASTDeclaration decl in this.Declarations.Items)
                {
                    if (decl is CASTGroupDecl)
                    {
                        ((CASTGroupDecl) decl).AddKeysToHashtable(htKeys);
                        // Nested groups are fully handled by recursion and skip the variable test.
                        continue;
                    }
                    if ((decl is CASTVariableDecl) && ((CASTVariableDecl) decl).Type.HoldsAny(false))
                    {
                        htKeys[decl] = string.Empty;
                    }
                }
            }
        }

        public override void ProcessAttributes()
        {
            // Inside a FILE, BINDABLE is left unprocessed here.
            bool inMod = this.ParentObject is CASTFileDecl;
            if (this.AttributesExists)
            {
                foreach (CASTAttribute attr in this.Attributes)
                {
                    switch (attr.AttrType)
                    {
                        // Outside a FILE, BINDABLE marks this group and all nested groups
                        // bindable.
                        case (EASTAttributeType.BINDABLE):
                            if (!inMod)
                            {
                                attr.Processed = true;
                                this.SetBindable();
                            }
                            break;

                        // PRE is only marked processed; this method takes no action for it.
                        case (EASTAttributeType.PRE):
                            attr.Processed = true;
                            break;

                        // PARTIAL is rejected on a group, then marked processed after the error.
                        case (EASTAttributeType.PARTIAL):
                            CError.Report(ErrorCode.ATTR_NOT_ALLOWED, attr.Pos, new string[] { attr.Name });
                            attr.Processed = true;
                            break;

                        default:
                            break;
                    }
                }
            }
            // The base handling runs after, over the same attributes with the Processed marks set
            // above.
            base.ProcessAttributes();
        }

        /// <summary>
        /// Recurses only into nested group declarations, not into variables whose type is a group,
        /// then sets this group's own flag.
        /// </summary>
        public void SetBindable()
        {
            if (this.DeclarationsExists)
            {
                foreach (CASTDeclaration decl in this.Declarations.Values)
                {
                    if (decl is CASTGroupDecl)
                    {
                        ((CASTGroupDecl) decl).SetBindable();
                    }
                }
            }
            this.IsBindable = true;
        }

        // Properties
        public bool Serializable
        {
            // Stored in the NeedRealization bit of m_iFlags, so that flag and this property share
            // one bit on a group.
            get => ((this.m_iFlags & CASTElement.EState.NeedRealization) != 0);
            set
            {
                if (value)
                {
                    this.m_iFlags |= CASTElement.EState.NeedRealization;
                }
                else
                {
                    // Clears the bit by ANDing with a mask of the other named flags; any bit not
                    // named in the mask is cleared as well.
                    this.m_iFlags &= (CASTElement.EState.AtAt | CASTElement.EState.AutoDispose | CASTElement.EState.Abstract | CASTElement.EState.AddedTORProcDef | CASTElement.EState.ApplyToInst | CASTElement.EState.AsClass | CASTElement.EState.AttrAllowMultiple | CASTElement.EState.AttrAssembly | CASTElement.EState.AttrFormat | CASTElement.EState.AttrInherited | CASTElement.EState.AttrNew | CASTElement.EState.AttrReturn | CASTElement.EState.AttrUse | CASTElement.EState.BeingAutoResolved | CASTElement.EState.Binary | CASTElement.EState.Bindable | CASTElement.EState.BuiltIn | CASTElement.EState.BuiltInDecl | CASTElement.EState.ByRef | CASTElement.EState.Captured | CASTElement.EState.Cloned | CASTElement.EState.DefaultAttribute | CASTElement.EState.Delegate | CASTElement.EState.Derived | CASTElement.EState.DllImport | CASTElement.EState.DllImportModule | CASTElement.EState.Duplicate | CASTElement.EState.GetOnly | CASTElement.EState.Getter | CASTElement.EState.GlobalClass | CASTElement.EState.GlobalPrivate | CASTElement.EState.GroupComparator | CASTElement.EState.HasOptionalParams | CASTElement.EState.HasParams | CASTElement.EState.Implicit | CASTElement.EState.Inferred | CASTElement.EState.InFinally | CASTElement.EState.InlineCompatible | CASTElement.EState.Interface | CASTElement.EState.IsArrayParams | CASTElement.EState.IsAttribute | CASTElement.EState.IsConstructor | CASTElement.EState.IsCreate | CASTElement.EState.IsDestructor | CASTElement.EState.IsEncrypt | CASTElement.EState.IsEnumerator | CASTElement.EState.IsGeneric | CASTElement.EState.IsOem | CASTElement.EState.IsProcClass | CASTElement.EState.IsRefCompatible | CASTElement.EState.LocalAssembly | CASTElement.EState.NeedEncoding | CASTElement.EState.Obsolete | CASTElement.EState.ObsoleteError | CASTElement.EState.OutArg | CASTElement.EState.ProcSubst | CASTElement.EState.QueueSortKeys | CASTElement.EState.Resolved | CASTElement.EState.ResolvedExternal | CASTElement.EState.ResolvedOverloaded | CASTElement.EState.Sealed | CASTElement.EState.SetOnly | CASTElement.EState.Setter);
                }
            }
        }

        public bool IsStoreable
        {
            // Shares the DllImport bit of m_iFlags; setting or testing either one affects the
            // other on a group.
            get => ((this.m_iFlags & CASTElement.EState.DllImport) != 0);
            set
            {
                if (value)
                {
                    this.m_iFlags |= CASTElement.EState.DllImport;
                }
                else
                {
                    this.m_iFlags &= (CASTElement.EState.AtAt | CASTElement.EState.AutoDispose | CASTElement.EState.Abstract | CASTElement.EState.AddedTORProcDef | CASTElement.EState.ApplyToInst | CASTElement.EState.AsClass | CASTElement.EState.AttrAllowMultiple | CASTElement.EState.AttrAssembly | CASTElement.EState.AttrFormat | CASTElement.EState.AttrInherited | CASTElement.EState.AttrNew | CASTElement.EState.AttrReturn | CASTElement.EState.AttrUse | CASTElement.EState.BeingAutoResolved | CASTElement.EState.Binary | CASTElement.EState.Bindable | CASTElement.EState.BuiltIn | CASTElement.EState.BuiltInDecl | CASTElement.EState.ByRef | CASTElement.EState.Captured | CASTElement.EState.Cloned | CASTElement.EState.DefaultAttribute | CASTElement.EState.Delegate | CASTElement.EState.Derived | CASTElement.EState.DllImportModule | CASTElement.EState.Duplicate | CASTElement.EState.GetOnly | CASTElement.EState.Getter | CASTElement.EState.GlobalClass | CASTElement.EState.GlobalPrivate | CASTElement.EState.GroupComparator | CASTElement.EState.HasOptionalParams | CASTElement.EState.HasParams | CASTElement.EState.Implicit | CASTElement.EState.Inferred | CASTElement.EState.InFinally | CASTElement.EState.InlineCompatible | CASTElement.EState.Interface | CASTElement.EState.IsArrayParams | CASTElement.EState.IsAttribute | CASTElement.EState.IsConstructor | CASTElement.EState.IsCreate | CASTElement.EState.IsDestructor | CASTElement.EState.IsEncrypt | CASTElement.EState.IsEnumerator | CASTElement.EState.IsGeneric | CASTElement.EState.IsOem | CASTElement.EState.IsProcClass | CASTElement.EState.IsRefCompatible | CASTElement.EState.LocalAssembly | CASTElement.EState.NeedRealization | CASTElement.EState.NeedEncoding | CASTElement.EState.Obsolete | CASTElement.EState.ObsoleteError | CASTElement.EState.OutArg | CASTElement.EState.ProcSubst | CASTElement.EState.QueueSortKeys | CASTElement.EState.Resolved | CASTElement.EState.ResolvedExternal | CASTElement.EState.ResolvedOverloaded | CASTElement.EState.Sealed | CASTElement.EState.SetOnly | CASTElement.EState.Setter);
                }
            }
        }

        public bool IsBindable
        {
            // Backed by the Bindable bit; set through SetBindable and read by ResolveNames when
            // calling TestBindable.
            get => ((this.m_iFlags & CASTElement.EState.Bindable) != 0);
            set
            {
                if (value)
                {
                    this.m_iFlags |= CASTElement.EState.Bindable;
                }
                else
                {
                    this.m_iFlags &= (CASTElement.EState.AtAt | CASTElement.EState.AutoDispose | CASTElement.EState.Abstract | CASTElement.EState.AddedTORProcDef | CASTElement.EState.ApplyToInst | CASTElement.EState.AsClass | CASTElement.EState.AttrAllowMultiple | CASTElement.EState.AttrAssembly | CASTElement.EState.AttrFormat | CASTElement.EState.AttrInherited | CASTElement.EState.AttrNew | CASTElement.EState.AttrReturn | CASTElement.EState.AttrUse | CASTElement.EState.BeingAutoResolved | CASTElement.EState.Binary | CASTElement.EState.BuiltIn | CASTElement.EState.BuiltInDecl | CASTElement.EState.ByRef | CASTElement.EState.Captured | CASTElement.EState.Cloned | CASTElement.EState.DefaultAttribute | CASTElement.EState.Delegate | CASTElement.EState.Derived | CASTElement.EState.DllImport | CASTElement.EState.DllImportModule | CASTElement.EState.Duplicate | CASTElement.EState.GetOnly | CASTElement.EState.Getter | CASTElement.EState.GlobalClass | CASTElement.EState.GlobalPrivate | CASTElement.EState.GroupComparator | CASTElement.EState.HasOptionalParams | CASTElement.EState.HasParams | CASTElement.EState.Implicit | CASTElement.EState.Inferred | CASTElement.EState.InFinally | CASTElement.EState.InlineCompatible | CASTElement.EState.Interface | CASTElement.EState.IsArrayParams | CASTElement.EState.IsAttribute | CASTElement.EState.IsConstructor | CASTElement.EState.IsCreate | CASTElement.EState.IsDestructor | CASTElement.EState.IsEncrypt | CASTElement.EState.IsEnumerator | CASTElement.EState.IsGeneric | CASTElement.EState.IsOem | CASTElement.EState.IsProcClass | CASTElement.EState.IsRefCompatible | CASTElement.EState.LocalAssembly | CASTElement.EState.NeedRealization | CASTElement.EState.NeedEncoding | CASTElement.EState.Obsolete | CASTElement.EState.ObsoleteError | CASTElement.EState.OutArg | CASTElement.EState.ProcSubst | CASTElement.EState.QueueSortKeys | CASTElement.EState.Resolved | CASTElement.EState.ResolvedExternal | CASTElement.EState.ResolvedOverloaded | CASTElement.EState.Sealed | CASTElement.EState.SetOnly | CASTElement.EState.Setter);
                }
            }
        }

        public bool IsRecord
        {
            // Shares the QueueSortKeys bit of m_iFlags.
            get => ((this.m_iFlags & CASTElement.EState.QueueSortKeys) != 0);
            set
            {
                if (value)
                {
                    this.m_iFlags |= CASTElement.EState.QueueSortKeys;
                }
                else
                {
                    this.m_iFlags &= (CASTElement.EState.AtAt | CASTElement.EState.AutoDispose | CASTElement.EState.Abstract | CASTElement.EState.AddedTORProcDef | CASTElement.EState.ApplyToInst | CASTElement.EState.AsClass | CASTElement.EState.AttrAllowMultiple | CASTElement.EState.AttrAssembly | CASTElement.EState.AttrFormat | CASTElement.EState.AttrInherited | CASTElement.EState.AttrNew | CASTElement.EState.AttrReturn | CASTElement.EState.AttrUse | CASTElement.EState.BeingAutoResolved | CASTElement.EState.Binary | CASTElement.EState.Bindable | CASTElement.EState.BuiltIn | CASTElement.EState.BuiltInDecl | CASTElement.EState.ByRef | CASTElement.EState.Captured | CASTElement.EState.Cloned | CASTElement.EState.DefaultAttribute | CASTElement.EState.Delegate | CASTElement.EState.Derived | CASTElement.EState.DllImport | CASTElement.EState.DllImportModule | CASTElement.EState.Duplicate | CASTElement.EState.GetOnly | CASTElement.EState.Getter | CASTElement.EState.GlobalClass | CASTElement.EState.GlobalPrivate | CASTElement.EState.GroupComparator | CASTElement.EState.HasOptionalParams | CASTElement.EState.HasParams | CASTElement.EState.Implicit | CASTElement.EState.Inferred | CASTElement.EState.InFinally | CASTElement.EState.InlineCompatible | CASTElement.EState.Interface | CASTElement.EState.IsArrayParams | CASTElement.EState.IsAttribute | CASTElement.EState.IsConstructor | CASTElement.EState.IsCreate | CASTElement.EState.IsDestructor | CASTElement.EState.IsEncrypt | CASTElement.EState.IsEnumerator | CASTElement.EState.IsGeneric | CASTElement.EState.IsOem | CASTElement.EState.IsProcClass | CASTElement.EState.IsRefCompatible | CASTElement.EState.LocalAssembly | CASTElement.EState.NeedRealization | CASTElement.EState.NeedEncoding | CASTElement.EState.Obsolete | CASTElement.EState.ObsoleteError | CASTElement.EState.OutArg | CASTElement.EState.ProcSubst | CASTElement.EState.Resolved | CASTElement.EState.ResolvedExternal | CASTElement.EState.ResolvedOverloaded | CASTElement.EState.Sealed | CASTElement.EState.SetOnly | CASTElement.EState.Setter);
                }
            }
        }

        public override EDeclKind Kind => EDeclKind.Group;
        /// <summary>
        /// Same lazy build as GetPathToIDTable; both fields are assigned together, so they are
        /// either both null or both filled.
        /// </summary>
        public Hashtable GetNameToIDTable()
        {
            if (this.m_htNameToID == null)
            {
                this.m_htPathToID = new Hashtable();
                this.m_htNameToID = new Hashtable();
                CASTQueueSupport.GenQueRecordInfo(this, m_htPathToID, m_htNameToID);
            }
            return m_htNameToID;
        }

        /// <summary>
        /// Returns the flag that TestBindable computes during name resolution; before that it
        /// returns whatever the bit currently holds.
        /// </summary>
        public override bool IsSerializable() => this.Serializable;
    }
}
