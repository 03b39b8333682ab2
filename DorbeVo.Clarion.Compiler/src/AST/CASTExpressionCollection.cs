/*
 * Holds the expressions of an argument or attribute list and turns them into text or into
 * CAttrDesc descriptors. Each AttrCollection overload evaluates the arguments at compile time. For
 * each argument it records the constant value, whether one was found, the original expression when
 * the compile unit allows it, and a quoted display name. One overload pairs arguments with
 * declared parameters; the other treats the list as the single argument of an attribute type.
 */
#region

using System;
using System.Collections.Generic;
using Clarion;
using Clarion.Controls;
using Mono.Cecil;

#endregion

namespace ClarionCompiler.AST
{
    public class CASTExpressionCollection : CASTElementCollection, ICloneable
    {
        #region Public Methods

        public override Type ElemType()
        {
            return typeof(CASTExpression);
        }

        public string ToString(List<ASTQueryClause> oParams)
        {
            string sStr = String.Empty;
            for (int i = 0, Upper = this.Count; i < Upper; i++)
            {
                if (i != 0)
                {
                    sStr += ", ";
                }
                // Items may be collections themselves, rendered without brackets, so a nested list
                // holding a and b followed by c prints as a, b, c.
                if (this[i] is CASTExpression)
                {
                    sStr += ((CASTExpression)this[i]).ToString(oParams);
                }
                else
                {
                    sStr += ((CASTExpressionCollection)this[i]).ToString(oParams);
                }
            }

            return sStr;
        }

        public override int Add(object oElement)
        {
            // A parent reference is reported as an error here, yet it is still added so processing
            // continues.
            if (oElement is CASTParentReferenceExpr)
            {
                CError.Report(ErrorCode.CantUseParentRef, ((CASTParentReferenceExpr)oElement).Pos);
            }
            return base.Add(oElement);
        }

        public CAttrDesc[] AttrCollection(CASTParameterCollection oParams)
        {
            int iNextParam = 1;
            // The descriptor count is the argument count when that covers every parameter.
            // Otherwise it is the parameter count, less one when the last parameter is IsParams,
            // so an empty params tail yields no descriptor. Example: parameters (a, b, params c)
            // with one argument give 2 descriptors.
            int iUpperBound = Count >= oParams.Count
                                  ? Count
                                  : (((CASTParameterDecl)oParams.GetLast()).IsParams ? oParams.Count - 1 : oParams.Count);
            var aDesc = new CAttrDesc[iUpperBound];

            var oParamDecl = (CASTParameterDecl)oParams.GetFirst();
            for (int i = 0; i < iUpperBound; i++)
            {
                aDesc[i] = new CAttrDesc();
                // For IsCF types, ImportType is a Cecil TypeDefinition; for others it is a
                // reflection Type. Both supply FullName.
                if (oParamDecl.IsCF)
                {
                    aDesc[i].AttrType = ((TypeDefinition)oParamDecl.Type.ClassDecl.ImportType).FullName;
                }
                else
                {
                    aDesc[i].AttrType = ((Type)oParamDecl.Type.ClassDecl.ImportType).FullName;
                }
                // A missing or empty argument falls back to the parameter's DefaultValue, which
                // may be null; a null expression yields no value.
                CASTExpression oGroupParmExpr = i >= Count || (this[i] is CASTEmptyExpr) ? oParamDecl.DefaultValue : (CASTExpression)this[i];
                object Value = oGroupParmExpr == null ? CASTExpression.NotAValue : oGroupParmExpr.Evaluate();
                aDesc[i].Value = (Value == CASTExpression.NotAValue) ? null : Value;
                aDesc[i].HasValue = (Value != CASTExpression.NotAValue);
                // The original expression is kept only when it has no compile unit, or its unit is
                // in command-line or ASP mode; otherwise OrigValue is null.
                aDesc[i].OrigValue = (oGroupParmExpr == null || ((oGroupParmExpr.CompileUnit != null) &&
                                                                 (!oGroupParmExpr.CompileUnit.CommandLineMode) &&
                                                                 (!oGroupParmExpr.CompileUnit.ASP))
                                          ? null
                                          : oGroupParmExpr);
                string sErrName = oGroupParmExpr == null ? null : oGroupParmExpr.GetErrorLogName();
                sErrName = sErrName != null ? "'" + sErrName + "'" : "'expression'";
                aDesc[i].DisplayForm = sErrName;

                // Once an IsParams parameter is reached it stays current, so every remaining
                // argument is described with its type.
                if (!oParamDecl.IsParams)
                {
                    if (iNextParam < oParams.Count)
                    {
                        oParamDecl = (CASTParameterDecl)oParams.Items[iNextParam++];
                    }
                    else
                    {
                        oParamDecl = null;
                    }
                }
            }
            return aDesc;
        }

        public CAttrDesc[] AttrCollection(CASTType oType)
        {
            CAttrDesc[] aDesc = new CAttrDesc[1];
            aDesc[0] = new CAttrDesc();

            if (oType.IsCF)
            {
                aDesc[0].AttrType = ((TypeDefinition)oType.ClassDecl.ImportType).FullName;
            }
            else
            {
                aDesc[0].AttrType = ((Type)oType.ClassDecl.ImportType).FullName;
            }
            // With no arguments the attribute acts as a flag: its value is true, displayed as
            // 'true'.
            object oValue = Count == 0 ? true : ((CASTExpression)this[0]).Evaluate();
            aDesc[0].Value = (oValue == CASTExpression.NotAValue) ? null : oValue;
            aDesc[0].HasValue = (oValue != CASTExpression.NotAValue);
            aDesc[0].OrigValue = (Count == 0 ? null : (CASTExpression)this[0]);
            if (Count > 0)
            {
                CASTExpression oOrigValue = (CASTExpression)this[0];
                // The same rule as the parameter overload applies: the original expression
                // survives only without a compile unit or in command-line or ASP mode.
                if ((oOrigValue.CompileUnit != null) && (!oOrigValue.CompileUnit.CommandLineMode) &&
                    (!oOrigValue.CompileUnit.ASP))
                {
                    aDesc[0].OrigValue = null;
                }
            }
            string sErrName = Count == 0 ? "true" : ((CASTExpression)this[0]).GetErrorLogName();
            sErrName = sErrName != null ? "'" + sErrName + "'" : "'expression'";
            aDesc[0].DisplayForm = sErrName;

            return aDesc;
        }

        public override object Clone()
        {
            var oCollection = new CASTExpressionCollection();
            // Nested collections are cloned recursively, so the copy shares no list with this one.
            foreach (object oElem in this)
            {
                if (oElem is CASTExpressionCollection)
                    oCollection.Add((CASTElementCollection)((CASTExpressionCollection)oElem).Clone());
                else
                    oCollection.Add(((CASTExpression)oElem).Clone());
            }
            return oCollection;
        }

        #endregion
    }
}
