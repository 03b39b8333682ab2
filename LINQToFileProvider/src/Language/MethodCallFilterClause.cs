using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LINQToFileProvider.Language
{
    /// <summary>
    /// Filter clause presented in Clarion method syntax.
    /// </summary>
    internal class MethodCallFilterClause : ClarionFilterClause
    {
        /// <summary>
        /// Method name.
        /// </summary>
        private string methodName;

        /// <summary>
        /// Method parameters.
        /// </summary>
        private List<object> methodParams;

        /// <summary>
        /// Creates a new instance of MethodCallFilterClause.
        /// </summary>
        public MethodCallFilterClause(ClarionFilterClause parent)
        {
            // Parameters keep their order of arrival, which is the argument order written out.
            this.methodParams = new List<object>();
            this.m_parent = parent;
        }

        /// <summary>
        /// Adds member to filter's members: methodName, methodParams
        /// </summary>
        public override void AddMember(object member)
        {
            // A member passed while Side is neither MethodName nor MethodParam is dropped.
            switch (this.m_side)
            {
                case ConditionSide.MethodName:
                    // A null method name member would throw here.
                    this.methodName = member.ToString();
                    break;
                case ConditionSide.MethodParam:
                    this.methodParams.Add(member);
                    break;
                default:
                    break;
            }
        }

        public override ConditionSide DefaultConditionSide
        {
            get { return ConditionSide.MethodName; }
        }

        /// <summary>
        /// Projects filter into Clarion filter string
        /// </summary>
        public override string ToString()
        {

            // The result has the form (NAME(p1,p2)), for example (SUB(A:Code,3,3)).
            StringBuilder result = new StringBuilder("(");
            result.Append(this.methodName);
            result.Append("(");
            for (int i = 0; i < this.methodParams.Count; i++)
            {
                if (i > 0)
                {
                    result.Append(",");
                }
                result.Append(ClarionFilterClause.WriteValue(this.methodParams[i]));
            }
            result.Append("))");

            return result.ToString();
        }
    }
}
