/*
 * Represents a literal constant in the expression tree, holding it as a boxed CLR value.
 * GetExprType maps the value's exact runtime type to a Clarion type once and caches it. Evaluate
 * hands the value straight back, which is what lets constant folding such as
 * CASTUnaryOperatorExpr.Evaluate work through literals. Translate0ToNULL lets callers replace an
 * integer zero with a NULL reference. GetFEQName and GetErrorLogName give the name forms used by
 * callers such as AttrCollection.
 */
#region

using System.Collections;
using Clarion;
using Clarion.Controls;
using Mono.Cecil;

#endregion

namespace ClarionCompiler.AST
{
    public class CASTPrimitiveExpr : CASTExpression
    {
        #region Private Fields

        /// <summary>
        /// The literal itself. GetExprType treats a null value as the nullable NULL type.
        /// </summary>
        private object m_oValue;

        /// <summary>
        /// Neither constructor sets this field, so it stays null until OrigValue is assigned.
        /// </summary>
        private object m_oOrigValue;

        #endregion

        public CASTPrimitiveExpr(object value)
        {
            m_oValue = value;
            // A literal needs no name resolution, so it resolves to itself.
            ResolvedElement = this;
        }

        /// <summary>
        /// Same as the one-argument constructor, plus a source position that GetExprType copies
        /// into the cached type.
        /// </summary>
        public CASTPrimitiveExpr(object value, CASTPosition oPos)
        {
            m_oValue = value;
            ResolvedElement = this;
            Pos = oPos;
        }

        #region Properties

        public override EExprKind Kind
        {
            get { return EExprKind.Primitive; }
        }

        public override string ExprName
        {
            get { return m_oValue.ToString(); }
        }

        public object Value
        {
            get { return m_oValue; }

            // Changing Value after GetExprType has run does not update the cached type, because
            // m_oExprType is only built while it is null.
            set { m_oValue = value; }
        }

        /// <summary>
        /// Falls back to the current Value when no original value has been set.
        /// </summary>
        public object OrigValue
        {
            get { return (m_oOrigValue == null) ? m_oValue : m_oOrigValue; }

            set { m_oOrigValue = value; }
        }

        #endregion

        #region Public Methods

        public override string ToString()
        {
            return m_oValue.ToString();
        }

        public override void Cleanup()
        {
        }

        public override string ToString(System.Collections.Generic.List<ASTQueryClause> oParams)
        {
            // Only strings are quoted.
            if (m_oValue is string)
            {
                return ('\'' + m_oValue.ToString() + '\'');
            }
            else
            {
                return m_oValue.ToString();
            }
        }

        public override CASTType GetExprType()
        {
            // Types are matched exactly, so any CLR type not listed here, such as float or short,
            // is typed NA. Only a null value gives a nullable NULL type.
            if (m_oExprType == null)
            {
                EClarType eType = EClarType.NA;
                if (m_oValue == null)
                {
                    eType = EClarType.NULL;
                }
                else if (m_oValue.GetType() == typeof(string))
                {
                    eType = EClarType.STRING;
                }
                else if (m_oValue.GetType() == typeof(int))
                {
                    eType = EClarType.SIGNED;
                }
                else if (m_oValue.GetType() == typeof(long))
                {
                    eType = EClarType.LONG;
                }
                else if (m_oValue.GetType() == typeof(bool))
                {
                    eType = EClarType.BOOL;
                }
                else if (m_oValue.GetType() == typeof(double))
                {
                    eType = EClarType.REAL;
                }
                else if (m_oValue.GetType() == typeof(uint))
                {
                    eType = EClarType.UNSIGNED;
                }
                else if (m_oValue.GetType() == typeof(CObjectPicture))
                {
                    eType = EClarType.PICTURE;
                }
                else if (m_oValue.GetType() == typeof(decimal))
                {
                    eType = EClarType.DECIMAL;
                }
                else if (m_oValue.GetType() == typeof(ClaDecimal))
                {
                    eType = EClarType.CLADECIMAL;
                }
                else if (m_oValue.GetType() == typeof(ulong))
                {
                    eType = EClarType.ULONG;
                }
                // Pos is copied at build time, so a type built before Pos is set keeps no
                // position.
                m_oExprType = new CASTType(eType, null, ERWAccess.READONLY, eType == EClarType.NULL, 0)
                              {
                                  InitParent = this,
                                  Pos = Pos
                              };
            }
            return m_oExprType;
        }

        public bool IsInt32OrUInt32()
        {
            // These are exact boxed type tests. A long, short or ulong holding 0 fails them, so
            // Translate0ToNULL leaves it unchanged.
            return Value is int || Value is uint;
        }

        public int ToInt32()
        {
            // Within this class it is called only after IsInt32OrUInt32 has passed.
            return RTLSupport.CastObjectToInt(Value);
        }

        /// <summary>
        /// Only an int or uint zero becomes a NULL reference, parented like this node. A long 0 or
        /// any other value is returned unchanged.
        /// </summary>
        public CASTExpression Translate0ToNULL()
        {
            if (IsInt32OrUInt32() && (ToInt32() == 0))
            {
                // The NULL reference is built by name and given the NULL type directly. Its parent
                // is set to this literal's parent, so it sits where the literal sat.
                CASTSimpleReferenceExpr oExp = new CASTSimpleReferenceExpr(CLexAnalyzer.GetID("NULL").Name, Pos);
                oExp.SetExprTypeNull();
                oExp.ResolvedParent = ParentObject;

                return oExp;
            }
            return this;
        }

        public override object Evaluate(Hashtable htPath)
        {
            // htPath is not used, since a literal gives the same value on every path.
            return Value;
        }

        /// <summary>
        /// Only int and uint literals have an FEQ name, which is their decimal text.
        /// </summary>
        public override string GetFEQName()
        {
            if (!IsInt32OrUInt32())
                return null;
            // Example: an int 12 gives "12" and a uint 7 gives "7".
            return ToInt32().ToString();
        }

        public override string GetErrorLogName()
        {
            // Unlike ToString(oParams), strings are not quoted here. AttrCollection adds the
            // surrounding quotes itself.
            return Value.ToString();
        }

        #endregion
    }
}
