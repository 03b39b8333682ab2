/*
 * Groups a list of expressions into one expression node that reports the Empty kind and no name.
 * It renders as its members joined with no separator. Clone gives the copy its own list.
 */
#region

using System.Collections.Generic;

#endregion

namespace ClarionCompiler.AST
{
    public class CASTExpressionArray : CASTExpression
    {
        protected CASTExpressionCollection m_coll;

        public CASTExpressionArray()
        {
            m_coll = new CASTExpressionCollection();
        }

        public override EExprKind Kind
        {
            get { return EExprKind.Empty; }
        }

        public override string ExprName
        {
            get { return string.Empty; }
        }

        public CASTExpressionCollection Array
        {
            get
            {
                // A null list reads as a new empty collection so callers can enumerate it, but
                // anything added to that temporary collection is not kept; ArrayExists tells the
                // two cases apart.
                if (m_coll == null)
                {
                    return new CASTExpressionCollection();
                }
                else
                {
                    return m_coll;
                }
            }

            set { m_coll = value; }
        }

        public bool ArrayExists
        {
            get { return (m_coll != null); }
        }

        #region Public Methods

        public override void Cleanup()
        {
            if (m_coll != null)
            {
                // Only the elements are removed; the collection object stays, so ArrayExists
                // remains true.
                m_coll.Clear();
            }
        }

        public override string ToString(List<ASTQueryClause> oParams)
        {
            string sStr = string.Empty;
            if (ArrayExists)
            {
                foreach (CASTExpression oExpr in Array)
                {
                    sStr += oExpr.ToString(oParams);
                }
            }
            return sStr;
        }

        public override object Clone()
        {
            CASTExpressionArray oClone = (CASTExpressionArray)base.Clone();
            if (m_coll != null)
            {
                oClone.m_coll = (CASTExpressionCollection)m_coll.Clone();
                // The copied list is attached to the clone, not to this node.
                oClone.m_coll.SetParent(oClone);
            }
            return oClone;
        }

        #endregion
    }
}
