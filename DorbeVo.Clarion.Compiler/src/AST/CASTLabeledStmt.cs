/*
 * Represents a labeled statement: a label name attached to a wrapped statement, which by default
 * is an expression statement holding an empty expression. Name resolution and type checks pass
 * straight to the wrapped statement, with this element as its parent.
 */
namespace ClarionCompiler.AST
{
    public class CASTLabeledStmt : CASTStatement
    {
        private string m_strLabel = null;					// Statement label
        private CASTStatement m_oStatement = null;

        public CASTLabeledStmt(string label)
        {
            m_strLabel = label;
            // A placeholder statement, so ResolveNames and CheckTypes always have a statement to
            // call.
            m_oStatement = new ClarionCompiler.AST.CASTExpressionStmt(new ClarionCompiler.AST.CASTEmptyExpr(null), null);
            m_oStatement.InitParent = this;
        }

        public override EStmtKind Kind
        {
            get { return EStmtKind.Labeled; }
        }

        public string Label
        {
            get { return m_strLabel; }
            set { m_strLabel = value; }
        }

        public string LabelUp
        {
            get
            {
                if (m_strLabel != null)
                {
                    return CLexAnalyzer.GetID(m_strLabel).NameUp;
                }
                return null;
            }
        }

        /// <summary>
        /// Unlike the constructor, this setter does not set InitParent; ResolveNames still passes
        /// this element as the parent.
        /// </summary>
        public CASTStatement Statement
        {
            get { return m_oStatement; }
            set { m_oStatement = value; }
        }

        public override void Cleanup()
        {
        }


        // Resolve basic names
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            base.ResolveNames(oParent, oOwnerClass, oParams);
            m_oStatement.ResolveNames(this, oOwnerClass, oParams);
            return this;
        }

        // Check expression types
        public override bool CheckTypes()
        {
            return m_oStatement.CheckTypes();
        }
    }
}
