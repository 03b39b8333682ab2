/*
 * Holds the queue, the string field, or both that it is constructed with.
 */
namespace Clarion.Controls.Reports
{
	public class CPreview
	{
		public CQueue m_que;
		public ClaString m_fld;

		public CPreview(CQueue que) { m_que = que;  }
		public CPreview(ClaString fld) { m_fld = fld; }
		public CPreview (CQueue que, ClaString fld) { m_que = que; m_fld = fld; } 
	}
}
