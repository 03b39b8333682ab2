using System.Linq;
using System.Text;

namespace LINQToFileProvider.Language
{
    /// <summary>
    /// Filter clause containing two operands and an operator.
    /// </summary>
    internal class ConditionFilterClause : ClarionFilterClause
    {
        /// <summary>
        /// Left operand.
        /// </summary>
        private object leftMember;

        /// <summary>
        /// Right operand.
        /// </summary>
        private object rightMember;

        /// <summary>
        /// Operator.
        /// </summary>
        private string clause;

        /// <summary>
        /// Creates a new instance of ConditionFilterClause.
        /// </summary>
        public ConditionFilterClause(ClarionFilterClause parent)
        {
            // A condition starts with no operands. An unfilled side is written as NULL and a
            // missing operator as empty text.
            this.m_parent = parent;
        }

        /// <summary>
        /// Adds member to filter's members: leftMember, rightMember, clause
        /// </summary>
        public override void AddMember(object member)
        {
            // A second member on the same side replaces the first rather than adding to it.
            switch (this.m_side)
            {
                case ConditionSide.LeftSide:
                    this.leftMember = member;
                    break;
                case ConditionSide.RightSide:
                    this.rightMember = member;
                    break;
                case ConditionSide.Clause:
                    // A null operator member would throw here.
                    this.clause = member.ToString();
                    break;
                default:
                    break;
            }
        }

        public override ConditionSide DefaultConditionSide
        {
            get { return ConditionSide.LeftSide; }
        }

        /// <summary>
        /// Projects filter into Clarion filter string
        /// </summary>
        public override string ToString()
        {
            // The result always has the form (left op right), for example (A:Name = 'X').
            StringBuilder result = new StringBuilder("(");
            result.Append(ClarionFilterClause.WriteValue(this.leftMember));
            result.Append(" ");
            result.Append(this.clause);
            result.Append(" ");
            result.Append(ClarionFilterClause.WriteValue(this.rightMember));
            result.Append(")");

            return result.ToString();
        }
    }
}
