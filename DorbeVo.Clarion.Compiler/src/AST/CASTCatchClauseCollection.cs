/*
 * Typed collection of catch clauses whose ElemType reports CASTCatchClause as the element type.
 */
using System;

namespace ClarionCompiler.AST
{
    public class CASTCatchClauseCollection : CASTElementCollection
    {
        public override Type ElemType()
        {
            return typeof(CASTCatchClause);
        }

        public CASTCatchClauseCollection() : base()
        {

        }
    }
}
