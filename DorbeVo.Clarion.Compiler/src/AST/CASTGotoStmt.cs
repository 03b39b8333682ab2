/*
 * Represents a goto statement that names a label and binds to it during name resolution. The
 * search goes through the parent's Lookup with the LABEL kind, so each enclosing element, such as
 * a try statement, decides which labels are visible. A missing label is reported, and the
 * statement has no type checks.
 */
using Clarion;

namespace ClarionCompiler.AST
{
    public class CASTGotoStmt : CASTStatement
    {
        private string m_strLabel = null;					// Statement label

        public CASTGotoStmt(string strLabel)
        {
            m_strLabel = strLabel;
        }

        public override EStmtKind Kind
        {
            get { return EStmtKind.Goto; }
        }

        public string Label
        {
            get { return m_strLabel; }
            set { m_strLabel = value; }
        }

        public string LabelUp
        {
            // Gives the NameUp form of the label from CLexAnalyzer.GetID, or null when no label is
            // set.
            get
            {
                if (m_strLabel != null)
                {
                    return CLexAnalyzer.GetID(m_strLabel).NameUp;
                }
                return null;
            }
        }

        public override void Cleanup()
        {
        }


        // Resolve basic names
        public override CASTElement ResolveNames(CASTElement oParent, CASTClassDecl oOwnerClass, object oParams)
        {
            base.ResolveNames(oParent, oOwnerClass, oParams);
            // Resolve to matching label in the current CFunction
            m_oResolvedName = ParentObject.Lookup(this.Label, this.LabelUp, this, EASTElementKind.LABEL, null, null, null);
            // Report an error if not found
            if (m_oResolvedName == null)
            {
                CError.Report(ErrorCode.ET_GOTO_LABEL_DOESNT_EXIST, Pos, Label);
            }
            return this;
        }

        // Check expression types
        public override bool CheckTypes()
        {
            return true;
        }
    }
}
