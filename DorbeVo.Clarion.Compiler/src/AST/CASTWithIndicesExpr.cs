/*
 * Represents indexing an expression with one or more indices, such as a[i, j]. ResolveNames
 * decides what the brackets mean. An array or indexable string stays as this node. A class goes to
 * its ".INDEXER" or ".SYSPROP" member. A SysProperty on a type that holds ANY becomes an index
 * into Clarion.RtlProcs.__CLA_SysProps. Extra indices are split into nested nodes by ResolveSplit.
 * Because ResolveNames can return a different node, callers must use its result. GetExprType,
 * which relies on the resolved elements, then derives the element type, checks index counts and
 * checks constant indices against the declared bounds.
 */
using System;
using System.Collections.Generic;
using Clarion;

namespace ClarionCompiler.AST
{
    public class CASTWithIndicesExpr : CASTExpression
    {
        /// <summary>
        /// Expression being indexed; the Expr setter makes this node its parent.
        /// </summary>
        private CASTExpression m_oExpr;
        /// <summary>
        /// Null means no index collection was ever set; an empty collection can still be set
        /// explicitly.
        /// </summary>
        private CASTExpressionCollection m_collIndices;
        /// <summary>
        /// Generic context built from the base expression's type and passed to the indexer lookup.
        /// </summary>
        private CASTGenericContext m_GenContext;

        /// <summary>
        /// Indices are not passed in; they are set afterwards through Indices.
        /// </summary>
        public CASTWithIndicesExpr(CASTExpression oExpr, CASTPosition oPos)
        {
            Expr = oExpr;
            Pos = oPos;
        }

        public override EExprKind Kind
        {
            get { return EExprKind.WithIndices; }
        }

        /// <summary>
        /// Checks the base and every index, since any of them may refer to a non-local variable.
        /// </summary>
        public override void CheckNonLocalVar()
        {
            m_oExpr.CheckNonLocalVar();

            foreach (CASTExpression oIndex in Indices)
                oIndex.CheckNonLocalVar();
        }

        public override string ExprName
        {
            get { return m_oExpr.ExprName; }
        }

        public CASTExpression Expr
        {
            set
            {
                m_oExpr = value;
                if (m_oExpr != null)
                    m_oExpr.InitParent = this;
            }
            get { return m_oExpr; }
        }

        public override CASTGenericContext GenericContext
        {
            get { return m_GenContext; }
            set { m_GenContext = value; }
        }

        /// <summary>
        /// When nothing is stored, the getter returns a new empty collection each time. Anything
        /// added to it is lost, so callers set a collection first when IndicesExists is false.
        /// </summary>
        public CASTExpressionCollection Indices
        {
            set { m_collIndices = value; }
            get {
                if (m_collIndices == null)
                    return new CASTExpressionCollection();

                return m_collIndices;
            }
        }

        public bool IndicesExists
        {
            get { return m_collIndices != null; }
        }

        /// <summary>
        /// Kept in the BuiltIn bit of m_iFlags; the else branch ANDs with the listed flags, which
        /// clears BuiltIn and keeps only those bits.
        /// </summary>
        public bool SysProperty
        {
            get
            {
                return (m_iFlags & EState.BuiltIn) != 0;
            }
            set
            {
                if (value)
                    this.m_iFlags |= EState.BuiltIn;
                else
                    m_iFlags &= (EState.AtAt | EState.AutoDispose | EState.Abstract | EState.AddedTORProcDef | EState.ApplyToInst |
                         EState.AsClass | EState.AttrAllowMultiple | EState.AttrAssembly | EState.AttrFormat |
                         EState.AttrInherited | EState.AttrNew | EState.AttrReturn | EState.AttrUse |
                         EState.BeingAutoResolved | EState.Binary | EState.Bindable | EState.BuiltInDecl |
                         EState.ByRef | EState.Captured | EState.Cloned | EState.DefaultAttribute | EState.Delegate |
                         EState.Derived | EState.DllImport | EState.DllImportModule | EState.Duplicate | EState.GetOnly |
                         EState.Getter | EState.GlobalClass | EState.GlobalPrivate | EState.GroupComparator |
                         EState.HasOptionalParams | EState.HasParams | EState.Implicit | EState.Inferred |
                         EState.InFinally | EState.InlineCompatible | EState.Interface | EState.IsArrayParams |
                         EState.IsAttribute | EState.IsConstructor | EState.IsCreate | EState.IsDestructor | EState.IsEncrypt |
                         EState.IsEnumerator | EState.IsGeneric | EState.IsOem | EState.IsProcClass | EState.IsRefCompatible |
                         EState.LocalAssembly | EState.NeedRealization | EState.NeedEncoding | EState.Obsolete |
                         EState.ObsoleteError | EState.OutArg | EState.ProcSubst | EState.QueueSortKeys |
                         EState.Resolved | EState.ResolvedExternal | EState.ResolvedOverloaded | EState.Sealed |
                         EState.SetOnly | EState.Setter);
            }
        }

        public override void Cleanup()
        {
        }

        /// <summary>
        /// Example: base "a" with indices i and j gives "a[i, j]"; with no collection it gives
        /// "a[]".
        /// </summary>
        public override string ToString(List<ASTQueryClause> oParams)
        {
            string strInd = string.Empty;

            if (IndicesExists)
            {
                foreach (CASTExpression oIndex in Indices)
                {
                    if (strInd != string.Empty)
                        strInd += ", ";

                    strInd += oIndex.ToString(oParams);
                }
            }

            return m_oExpr.ToString(oParams) + "[" + strInd + "]";
        }

        /// <summary>
        /// Splits the indices into two levels. The first iInnerDim indices go to an outer node on
        /// the same base, and the rest go to an inner node that indexes the outer one. Example:
        /// a[i, j, k] with iInnerDim 1 becomes a[i][j, k]. It returns null unless 0 &lt; iInnerDim
        /// &lt; Count, so a single index cannot be split.
        /// </summary>
        public CASTElement ResolveSplit(int iInnerDim, object oParams)
        {
            if (iInnerDim > 0 && iInnerDim < Indices.Count)
            {
                CASTWithIndicesExpr oOuterIndexExpr = new CASTWithIndicesExpr(this.Expr, this.Pos);
                CASTWithIndicesExpr oInnerIndexExpr = new CASTWithIndicesExpr(oOuterIndexExpr, this.Pos);

                // Parents are wired by hand: the outer node hangs under the inner one, and the
                // inner one takes this node's place under its parent.
                oOuterIndexExpr.ResolvedParent = oInnerIndexExpr;
                oInnerIndexExpr.ResolvedParent = this.ParentObject;

                for (int i = 0; i < Indices.Count; i++)
                {
                    if (i < iInnerDim)
                    {
                        if (!oOuterIndexExpr.IndicesExists)
                            oOuterIndexExpr.Indices = new CASTExpressionCollection();

                        // The same index nodes are added to the new collections; this node's
                        // collection is left as it was.
                        oOuterIndexExpr.Indices.Add(this.Indices[i]);
                    }
                    else
                    {
                        if (!oInnerIndexExpr.IndicesExists)
                            oInnerIndexExpr.Indices = new CASTExpressionCollection();

                        oInnerIndexExpr.Indices.Add(this.Indices[i]);
                    }
                }

                // The inner node is resolved against this node's parent and owner class, so its
                // result replaces this node.
                return oInnerIndexExpr.ResolveNames(ParentObject, OwnerClass, oParams);
            }

            return null;
        }

        public override CASTElement ResolveNames(CASTElement oParent,
                                        CASTClassDecl oOwnerClass, object oParams)
        {
            // An already resolved node is returned as is.
            if (m_oResolvedName != null)
                return this;

            base.ResolveNames(oParent, oOwnerClass, oParams);

            // The base is resolved first because its type and resolved element decide every branch
            // below.
            m_oExpr = (CASTExpression)m_oExpr.ResolveNamesAndSubst(this, oOwnerClass, oParams);

            // With no indices, such as "a[]", the resolved base is returned in place of this node.
            if (Indices.Count == 0)
                return m_oExpr;

            CASTType oBaseType = m_oExpr.GetExprType();
            if (oBaseType != null)
                GenericContext = oBaseType.MakeGenericContext();

            // A SysProperty index on a type that holds ANY, other than BLOB and MEMO, is rewritten
            // into a call shape on the runtime property table.
            if (SysProperty && oBaseType != null &&
                 oBaseType.HoldsAny(false) && oBaseType.InternalType != EClarType.BLOB && oBaseType.InternalType != EClarType.MEMO
                 )
            {
                // some special array accesses 
                CASTSimpleReferenceExpr oClarionRtlProc = new CASTSimpleReferenceExpr(CLexAnalyzer.GetID("Clarion.RtlProcs").Name, Pos);
                oClarionRtlProc.ResolvedParent = ParentObject;

                CASTMemberReferenceExpr oMemberReference = new CASTMemberReferenceExpr(oClarionRtlProc, CLexAnalyzer.GetID("__CLA_SysProps").Name, Pos);
                oMemberReference.ResolvedParent = oClarionRtlProc;

                CASTWithIndicesExpr oNewIndexExpr = new CASTWithIndicesExpr(oMemberReference, Pos);
                oNewIndexExpr.ResolvedParent = ParentObject;

                // The original base becomes the first index of the new node, so its parent is
                // moved there.
                m_oExpr.ResolvedParent = oNewIndexExpr;

                // insert the expression (it can be anything) at the beginning
                if (!oNewIndexExpr.IndicesExists)
                    oNewIndexExpr.Indices = new CASTExpressionCollection();
                oNewIndexExpr.Indices.Add(m_oExpr);

                for (int i = 0; i < Indices.Count; i++)
                {
                    if (!oNewIndexExpr.IndicesExists)
                        oNewIndexExpr.Indices = new CASTExpressionCollection();

                    oNewIndexExpr.Indices.Add(Indices[i]);
                }

                // A single property index is padded with -1, so x[p] becomes __CLA_SysProps[x, p,
                // -1], while x[p, q] becomes __CLA_SysProps[x, p, q].
                if (oNewIndexExpr.Indices.Count == 2)
                {
                    if (!oNewIndexExpr.IndicesExists)
                        oNewIndexExpr.Indices = new CASTExpressionCollection();

                    oNewIndexExpr.Indices.Add(new CASTPrimitiveExpr(-1, Pos));
                }

                // The rewritten node replaces this one, resolved with substitution.
                return oNewIndexExpr.ResolveNamesAndSubst(this, oOwnerClass, oParams);
            }

            // Indices are resolved only when a collection exists; the fresh empty one from the
            // getter would be pointless.
            if (IndicesExists)
                Indices.ResolveNames(this, oOwnerClass, oParams);

            // Finds the type being indexed from what the base resolved to; namespaces, enums and
            // enum items get an error and leave oType null, so no further checks run.
            if (m_oExpr.ResolvedElement != null)
            {
                CASTElement oID = m_oExpr.ResolvedElement;
                CASTType oType = null;

                if (oID is CASTVariableDecl)
                {
                    oType = m_oExpr.GetExprType();
                }
                else if (oID is CASTParameterDecl)
                {
                    oType = ((CASTParameterDecl)oID).Type;
                }
                else if (oID is CASTProcOrDelegate)
                {
                    oType = ((CASTProcOrDelegate)oID).Proc.ReturnType;
                }
                else if (oID is CASTProcedureDecl)
                {
                    oType = ((CASTProcedureDecl)oID).ReturnType;
                }
                else if (oID != null && oID.IsClassDecl)
                {
                    CASTClassDecl oClassDecl = (CASTClassDecl)oID;

                    // An interface reached through a member reference may be indexed; otherwise
                    // type-only classes and interfaces can only be indexed through self or parent
                    // references.
                    bool bInterfaceAndQualified = (oClassDecl.IsInterface && (m_oExpr is CASTMemberReferenceExpr));

                    if (oClassDecl.TypeOnly || oClassDecl.IsInterface)
                    {
                        if (!bInterfaceAndQualified && !(m_oExpr is CASTSelfReferenceExpr) && !(m_oExpr is CASTParentReferenceExpr))
                        {
                            CError.Report(ErrorCode.ERR_CantIndexOnInterfaceOrTypeOnlyClass, Pos);
                            return this;
                        }
                    }

                    // Indexing a class name uses a class type carrying the class's own dimensions.
                    oType = new CASTType(EClarType.CLASS, oClassDecl, ERWAccess.READWRITE, false, oClassDecl.Dimensions);
                }
                else if (oID is CASTNamespace)
                {
                    CError.Report(ErrorCode.ERR_CannotIndexNamespace, Pos);
                }
                else if (oID is CASTEnumDecl)
                {
                    CError.Report(ErrorCode.ERR_CannotIndexType, Pos);
                }
                else if (oID is CASTEnumItem)
                {
                    CError.Report(ErrorCode.ERR_CannotIndexEnumValue, Pos);
                }
                else if (oID is CASTExpression)
                {
                    oType = ((CASTExpression)oID).GetExprType();
                }
                
                if (oType != null && oType.ResolvedDecl != null)
                {
                    bool bCheckDims = true;

                    // A slice is allowed only as the last index; each earlier slice is reported
                    // and stops the dimension checks.
                    for (int i = 0; i < this.Indices.Count - 1; i++)
                        if (Indices[i] is CASTSliceExpr)
                        {
                            bCheckDims = false;
                            CError.Report(ErrorCode.ERR_SlicesDefinedOnlyForLastDim, ((CASTSliceExpr)Indices[i]).Pos);
                        }
                       

                    // A trailing slice also needs a type that holds a string or BLOB.
                    if (bCheckDims && !oType.HoldsClaStringOrBlob(true) && Indices[Indices.Count - 1] is CASTSliceExpr)
                    {
                        bCheckDims = false;
                        CError.Report(ErrorCode.ERR_SlicesDefinedOnlyForStrings, ((CASTSliceExpr)Indices[Indices.Count - 1]).Pos, oType.GetTypeName());
                    }

                    if (bCheckDims)
                    {
                        // An array, or a string or BLOB indexed without SysProperty, needs no
                        // member lookup, so this node is its own resolution.
                        if (oType.Dimensions != 0 || (oType.HoldsClaStringOrBlob(true) && !SysProperty))
                        {
                            // array or indexable STRING: already resolved
                            m_oResolvedName = this;
                        }
                        else if (oType.ResolvedElement != null && oType.ResolvedElement.IsClassDecl)
                        {
                            // .INDEXER class
                            string strIndStr = (SysProperty) ? ".SYSPROP" : ".INDEXER";
                             
                            // Looks up the ".SYSPROP" or ".INDEXER" member with the indices as
                            // arguments, so overloads are matched on them.
                            m_oResolvedName = oType.ClassDecl.Lookup(strIndStr, CLexAnalyzer.GetID(strIndStr).NameUp, this, EASTElementKind.MEMBERREF, Indices, GenericContext, null);

                            // one of the indices can be a expression, split[] into this[]this[]
                            if (m_oResolvedName == null)
                            {
                                // When no member matches, the last index is split off, for example
                                // c[i, j] becomes c[i][j], and each level is resolved on its own.
                                CASTElement oNewIndexExpr = ResolveSplit(Indices.Count - 1, oParams);

                                if (oNewIndexExpr == null)
                                {
                                    // A null split means only one index was given, so the missing
                                    // indexer or system property is reported.
                                    if (SysProperty)
                                        CError.Report(ErrorCode.ERR_SIS_not_ARRAY_STRING, Pos, false, true, oType.GetReportName());
                                    else
                                        CError.Report(ErrorCode.ERR_ClassDoesntHaveIndexer, Pos, false, false, oType.ClassDecl.FullName);
                                }
                                else if (oNewIndexExpr is CASTExpression && ((CASTExpression)oNewIndexExpr).GetExprType() != null)
                                {
                                    // The split form typed correctly, so the error at this
                                    // position is suppressed and the new node replaces this one.
                                    CError.SkipErrorAt(Pos, true);
                                    return oNewIndexExpr;
                                }
                            }

                            if (m_oResolvedName != null && ResolvedElement is CASTDeclaration && 
                                !((CASTDeclaration)ResolvedElement).IsAccessibleBy(OwnerClass))
                            {
                                // An inaccessible member is reported unless it is a property
                                // outside the local assembly.
                                if (!(ResolvedElement is CASTPropertyDecl) || ((CASTDeclaration)ResolvedElement).IsLocalAssembly)
                                    CError.Report(ErrorCode.ERR_AccessIndNotAccessible, Pos, oType.GetReportName());
                            }
                        }
                    }
                }

                // More indices than dimensions are split at the dimension count; for example, a
                // two-dimensional a[i, j, k] becomes a[i, j][k].
                if (oType != null && oType.Dimensions != 0 && oType.Dimensions < Indices.Count)
                    return ResolveSplit(oType.Dimensions, oParams);
            }

            return this;
        }

        /// <summary>
        /// Computed once, and only after the base has resolved; the result is null when resolution
        /// failed or an error was reported.
        /// </summary>
        public override CASTType GetExprType()
        {
            if (m_oExprType == null && this.m_oExpr.ResolvedElement != null)
            { 
                // A matched indexer gives its declared return type.
                if (ResolvedElement is CASTIndexerDecl)
                {
                    CASTType oExprType = ((CASTIndexerDecl)ResolvedElement).ReturnType;
                    m_oExprType = oExprType; 
                }
                else if (this.m_oExpr.ResolvedElement is CASTVariableDecl || m_oExpr.ResolvedElement is CASTParameterDecl ||
                    (m_oExpr.ResolvedElement != null && m_oExpr.ResolvedElement.IsClassDecl) ||
                    m_oExpr.ResolvedElement is CASTProcOrDelegate || m_oExpr.ResolvedElement is CASTProcedureDecl)
                {
                    // Every index is read to compute the element, so each must allow read access.
                    if (IndicesExists)
                        foreach (CASTExpression oIndex in Indices)
                            oIndex.RequireReadAccess(false);

                    CASTType oOwnerType = null;
                    string strName;

                    if (m_oExpr.ResolvedElement is CASTVariableDecl)
                    {
                        CASTVariableDecl oVarDecl = (CASTVariableDecl)this.m_oExpr.ResolvedElement;

                        oOwnerType = m_oExpr.GetExprType();
                        strName = oVarDecl.Name;
                    }
                    else if (m_oExpr.ResolvedElement is CASTParameterDecl)
                    {
                        CASTParameterDecl oParam = (CASTParameterDecl)this.m_oExpr.ResolvedElement;
                        oOwnerType = oParam.Type;
                        strName = oParam.Name;
                    }
                    else if (m_oExpr.ResolvedElement != null && this.m_oExpr.ResolvedElement.IsClassDecl)
                    {
                        CASTClassDecl oClassDecl = (CASTClassDecl)this.m_oExpr.ResolvedElement;
                        
                        oOwnerType = this.m_oExpr.GetExprType();

                        if (oOwnerType == null)
                        {
                            return null;
                        }

                        // The class type is cloned before its dimensions are set, so the type
                        // returned by the base expression is not changed.
                        oOwnerType = (CASTType)oOwnerType.Clone();

                        oOwnerType.Dimensions = oClassDecl.Dimensions;

                        if (oClassDecl.DimensionsValues != null)
                            oOwnerType.DimensionsValues = (CASTExpressionCollection)oClassDecl.DimensionsValues.Clone();

                        strName = oClassDecl.FullName;
                    }
                    else if (this.m_oExpr.ResolvedElement is CASTProcOrDelegate)
                    {
                        CASTProcedureDecl oProc = ((CASTProcOrDelegate)this.m_oExpr.ResolvedElement).Proc;
                        // The return type is cloned and made read-write so the element taken from
                        // it can be assigned.
                        oOwnerType = (CASTType)oProc.ReturnType.Clone();
                        oOwnerType.Access = ERWAccess.READWRITE;
                        strName = oProc.Name;
                    }
                    else
                    {
                        CASTProcedureDecl oProc = (CASTProcedureDecl)this.m_oExpr.ResolvedElement;
                        oOwnerType = (CASTType)oProc.ReturnType.Clone();
                        oOwnerType.Access = ERWAccess.READWRITE;
                        strName = oProc.Name;
                    }

                    // An inferred type is replaced by the type it inferred. The owner's dimensions
                    // come first, and the inferred type's own dimensions are then added through
                    // AddDims.
                    if (oOwnerType.InternalType == EClarType.INFER_TYPE &&
                        oOwnerType.ResolvedDecl != null && ((CASTInferType)oOwnerType.ResolvedDecl).Type != null)
                    {
                        CASTType oTmpType = ((CASTInferType)oOwnerType.ResolvedDecl).Type;
                        oTmpType = (CASTType)oTmpType.Clone();
                        oTmpType.Access = oOwnerType.Access;
                        
                        int iTypeDim = oTmpType.Dimensions;
                        int [] iExtTypeDims = oTmpType.ExtDims;

                        oTmpType.Dimensions = oOwnerType.Dimensions;
                        oTmpType.ExtDims = oOwnerType.ExtDims;

                        oTmpType.AddDims(iTypeDim, iExtTypeDims);
                        
                        oOwnerType = oTmpType;
                    }

                    // Indexing needs an array, or a type holding a string or BLOB.
                    if (oOwnerType.Dimensions == 0 && !(oOwnerType.HoldsClaStringOrBlob(true)))
                    {
                        CError.Report(ErrorCode.ERR_WithIndicesAgainstWrongType, Pos, strName);
                    }
                    else
                    {
                        if (oOwnerType.Dimensions != Indices.Count)
                        {
                            // The count must equal the dimensions, or, for a string or BLOB,
                            // exceed them by one. For example, a plain STRING s with s[3] has 0
                            // dimensions and 1 index, which is allowed.
                            if (!oOwnerType.HoldsClaStringOrBlob(true) || oOwnerType.Dimensions != (Indices.Count - 1))
                            {
                                CError.Report(ErrorCode.ERR_WithIndicesAndDimsInconsistent, Pos, strName);
                                return null;
                            }
                        }

                        if (oOwnerType.Dimensions == Indices.Count)
                        {
                            m_oExprType = (CASTType)oOwnerType.Clone();
                            
                            if (m_oExprType.DimensionsValues != null)
                            {
                                // Only indices and bounds that evaluate to constants are checked.
                                // With bound 10, index 10 is valid when CompileUnit.Index1 is set
                                // (range 1..10); otherwise it is reported, giving 9 as the
                                // maximum.
                                for (int i = 0; i < Indices.Count; i++)
                                {
                                    object iIndex     = ((CASTExpression)Indices[i]).Evaluate();
                                    object iDimValue  = ((CASTExpression)m_oExprType.DimensionsValues[i]).Evaluate();
                                    
                                    if (iIndex != null && iIndex != NotAValue && iDimValue != null && iDimValue != NotAValue)
                                    {
                                        int iEval       = RTLSupport.CastObjectToInt(iIndex);
                                        int iDimEval    = RTLSupport.CastObjectToInt(iDimValue);

                                        if (CompileUnit.Index1)
                                        {
                                            if (iEval > iDimEval || iEval <= 0)
                                                CError.Report(ErrorCode.ERR_ArrayIndexOutOfRange, ((CASTExpression)Indices[i]).Pos, iDimEval.ToString());
                                        }
                                        else if (iEval >= iDimEval || iEval < 0)
                                            CError.Report(ErrorCode.ERR_ArrayIndexOutOfRange, ((CASTExpression)Indices[i]).Pos, (iDimEval - 1).ToString());

                                    }
                                }
                            }

                            // When the counts match, the result is the element type of the owner.
                            m_oExprType = oOwnerType.GetElemType();
                            
                        }
                        else
                        {
                            // The one extra index on a string or BLOB selects a character and gets
                            // type ANY with the owner's access.
                            m_oExprType = new CASTType(EClarType.ANY, null, oOwnerType.Access, false, 0);
                        }
                    }
                }
                else if (this.m_oExpr.ResolvedElement is CASTExpression)
                {
                    // A base that resolved to another expression uses that expression's type. A
                    // scalar string gives ANY, any other scalar is reported, and an array gives
                    // its element type.
                    CASTType oOwnerType = ((CASTExpression)(this.m_oExpr.ResolvedElement)).GetExprType();
                    if (oOwnerType != null && oOwnerType.Dimensions == 0)
                    {
                        // the only scalar property that takes an index is STRING type .VALUE (e.g.: string1[0]);
                        if (oOwnerType.HoldsString(false))
                        {
                            m_oExprType = new CASTType(EClarType.ANY, null, oOwnerType.Access, false, 0);
                        }
                        else
                        {
                            CError.Report(ErrorCode.ERR_NullReplacementRequired, Pos);
                        }
                    }
                    else if (oOwnerType != null)
                        m_oExprType = oOwnerType.GetElemType();
                }
                else
                {
                    this.m_oExprType = null;
                }

                // The result is given this node's position so later errors point at the brackets.
                if (m_oExprType != null)
                    m_oExprType.Pos = this.Pos;
            }

            return m_oExprType;
        }

        /// <summary>
        /// Joins the base name and each index name with "_", such as "btn_1_2". It returns null if
        /// any part has no such name.
        /// </summary>
        public override string GetFEQName()
        {
            string strResult = m_oExpr.GetFEQName();
            if (strResult == null)
                return null;

            if (IndicesExists)
            {
                for (int i = 0; i < Indices.Count; i++)
                {
                    string strIndex = ((CASTExpression)Indices[i]).GetFEQName();
                    if (strIndex == null)
                        return null;

                    strResult = strResult + "_" + strIndex;
                }
            }

            return strResult;
        }

        /// <summary>
        /// Builds a name like "a[i,j]" for error logs, or "a[]" with no indices, and returns null
        /// if any part has no name.
        /// </summary>
        public override string GetErrorLogName()
        {
            string strResult = m_oExpr.GetErrorLogName();
            if (strResult == null)
                return null;

            strResult += "[";

            if (IndicesExists)
            {
                for (int i = 0; i < Indices.Count; i++)
                {
                    string strIndex = ((CASTExpression)Indices[i]).GetErrorLogName();
                    if (strIndex == null)
                        return null;

                    if (i > 0)
                        strResult += ",";

                    strResult = strResult + strIndex;
                }
            }

            strResult += "]";

            return strResult;
        }

        public override object Clone()
        {
            // The base, indices and generic context are deep-copied, and the base and indices are
            // re-parented to the clone.
            CASTWithIndicesExpr oClone = (CASTWithIndicesExpr)base.Clone();

            if (this.m_oExpr != null)
            {
                oClone.m_oExpr = (CASTExpression)this.m_oExpr.Clone();
                oClone.m_oExpr.InitParent = oClone;
            }

            if (this.m_collIndices != null)
            {
                oClone.m_collIndices = (CASTExpressionCollection)this.m_collIndices.Clone();
                oClone.m_collIndices.SetParent(oClone);
            }

            if (this.m_GenContext != null)
                oClone.m_GenContext = (CASTGenericContext)this.m_GenContext.Clone();

            return oClone;
        }
    }
}
