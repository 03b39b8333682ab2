
/*
 * Pairs a comment's source position with its comment data, which can be set through the
 * constructor or the read-write properties.
 */
namespace ClarionCompiler.AST
{
    public class CASTComment
    {
        protected Clarion.CASTPosition m_oPos;
        protected CCommentInfo m_oData;

        public Clarion.CASTPosition Pos
        {
            get { return m_oPos; }
            set { m_oPos = value; }
        }

        public CCommentInfo Data
        {
            get { return m_oData; }
            set { m_oData = value; }
        }

        /// <summary>
        /// Leaves both fields at their default values until Pos and Data are assigned.
        /// </summary>
        public CASTComment() { }
        public CASTComment(Clarion.CASTPosition oPos, CCommentInfo oData)
        {
            this.m_oPos = oPos;
            this.m_oData = oData;
        }
    };
};
