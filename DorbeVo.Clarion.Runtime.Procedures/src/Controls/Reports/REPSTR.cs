/*
 * A STRING that only exposes the text and picture constructors.
 */
using System.Drawing.Drawing2D;

namespace Clarion.Controls.Reports
{
	public class REPSTR : STRING
	{
		public REPSTR(string text) : base(text) { }
		public REPSTR(CObjectPicture pict) : base(pict) { }
	}
}
