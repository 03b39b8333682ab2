/*
 * Represents converting an expression to a given type; it prints as "((expr) as T)", or as "tryas"
 * when Strict is set. ResolveNames resolves the source expression, possibly replacing it with a
 * substituted node, and resolves the target type in place. GetExprType then checks once whether
 * the conversion is legal, reports any error, and caches the target type marked read-only as the
 * result. Strict lives in the BuiltIn bit of the shared m_iFlags, so it decides both the printed
 * keyword and whether value-type targets are rejected. Clone deep-copies the source expression and
 * re-parents it to the clone.
 */
using System;
using System.Collections.Generic;
using Clarion;

namespace ClarionCompiler.AST
{
    public class CASTConvertExpr : CASTExpression
    {
        /// <summary>
        /// Expression being converted; its parent link points back to this node once set through
        /// From.
        /// </summary>
        private CASTExpression m_oFrom;
        /// <summary>
        /// Target type; it is also the object that GetExprType returns and modifies.
        /// </summary>
        private CASTType m_oType;

        /// <summary>
        /// Goes through the From setter so the source gets this node as its parent; Type must be
        /// assigned before name resolution, which dereferences it.
        /// </summary>
        public CASTConvertExpr(CASTExpression oFrom)
        {
            From = oFrom;
        }

        public override EExprKind Kind
        {
            get { return EExprKind.Convert; }
        }

        /// <summary>
        /// A conversion captures nothing itself, so the non-local variable check is passed to the
        /// source.
        /// </summary>
        public override void CheckNonLocalVar()
        {
            m_oFrom.CheckNonLocalVar();
        }

        /// <summary>
        /// The conversion takes its name from the source expression.
        /// </summary>
        public override string ExprName
        {
            get { return m_oFrom.ExprName; }
        }

        public CASTExpression From
        {
            set
            {
                m_oFrom = value;
                // A null source is stored without linking a parent.
                if (m_oFrom != null)
                    m_oFrom.InitParent = this;
            }
            get { return m_oFrom; }
        }

        public CASTType Type
        {
            set{ m_oType = value; }
            get { return m_oType; }
        }

        /// <summary>
        /// Kept in the BuiltIn bit of m_iFlags.
        /// </summary>
        public bool Strict
        {
            get {return( (m_iFlags & EState.BuiltIn) != 0 );}
            set { 
            // The else branch ANDs with the listed flags, which clears BuiltIn and keeps only
            // those listed bits.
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
        /// Example: source "x" with target LONG, not strict, gives "((x) as LONG)"; with no source
        /// it gives "() as LONG)".
        /// </summary>
        public override string ToString(List<ASTQueryClause> oParams)
        {
            string strResult = "(";

            if (m_oFrom != null)
                strResult += "(" + m_oFrom.ToString(oParams);
            
            if (Strict)
                strResult+= ") tryas ";
            else
                strResult += ") as ";
            
            if (m_oType != null)
                strResult += m_oType.ToString();

            strResult += ")";
            return strResult;
        }

        
        public override CASTElement ResolveNames(CASTElement oParent,
                                                 CASTClassDecl oOwnerClass, object oParams)
        {
            // A node that already has a resolved name is returned unchanged, so resolving twice
            // does no work.
            if (m_oResolvedName != null)
                return this;

            base.ResolveNames(oParent, oOwnerClass, oParams);

            // Resolution may hand back a substituted node, so the field is reassigned; it and
            // m_oType must not be null here.
            m_oFrom = (CASTExpression)m_oFrom.ResolveNamesAndSubst(this, oOwnerClass, oParams);

            m_oType.ResolveNames(this, oOwnerClass, oParams, this.m_oType.Pos);

            return this;
        }

        /// <summary>
        /// Runs its checks only on the first call; later calls return the cached type with no new
        /// errors reported.
        /// </summary>
        public override CASTType GetExprType()
        {
            if (m_oExprType == null)
            {
                m_oType.TestIfRefAllowed(Pos);

                // The result is the same object as m_oType, so the position and access set here
                // also change the target type itself.
                m_oExprType = m_oType;
                m_oExprType.Pos = Pos;

                CASTType oType = m_oType;
                CASTType oFromType = m_oFrom.GetExprType();

                if (oFromType != null)
                {
                    // The source type is made read-write for the checks below, and its old access
                    // is put back afterwards.
                    ERWAccess eOldFromAccess = oFromType.Access;
                    oFromType.Access = ERWAccess.READWRITE;

                    // A value-type target that cannot take a reference is rejected unless the
                    // conversion is Strict.
                    if (oType.IsValueType() && !oType.IsRefAssignable && !Strict)
                    {
                        CError.Report(ErrorCode.ERR_ConvertTypeIsNotRef, m_oType.Pos);
                    }
                    else if (oFromType != null)
                    {
                        // if the "To" type can receive the type of the "From" expression, the cast is legal
                        bool bCanReceive = (oType.CanReceive(oFromType, false) || oFromType.CanReceive(oType, false)) &&
                            (!oFromType.IsValueType() || !oType.IsValueType() || !oType.IsReference) &&
                            !(oType.InternalType == EClarType.ANY && oFromType.InternalType != EClarType.OBJECT &&
                              oFromType.InternalType != EClarType.ANY);

                        // A direct cast declared on the source type still allows a conversion that
                        // failed the receive test.
                        if (!bCanReceive && !oFromType.HasDirectCast(oType))
                        {
                            CError.Report(ErrorCode.ERR_ConvertTypeMismatch, m_oType.Pos, m_oFrom.GetExprType().GetTypeName(), m_oType.GetTypeName());
                        }
                    }

                    oFromType.Access = eOldFromAccess;
                }

                // The source is only read, so the result is marked read-only.
                m_oFrom.RequireReadAccess(false);
                m_oExprType.Access = ERWAccess.READONLY;
            }

            return m_oExprType;
        }

        public override object Clone()
        {
            // The source expression is cloned and re-parented so the copy shares no source node
            // with this one.
            CASTConvertExpr oClone = (CASTConvertExpr)base.Clone();

            if (this.m_oFrom != null)
            {
                oClone.m_oFrom = (CASTExpression)this.m_oFrom.Clone();
                oClone.m_oFrom.InitParent = oClone;
            }

            return oClone;
        }
    }
}
