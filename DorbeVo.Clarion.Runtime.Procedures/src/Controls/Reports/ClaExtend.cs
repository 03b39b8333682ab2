/*
 * The constructor accepts any number of strings and keeps none of them.
 */
namespace Clarion.Controls.Reports
{
	public class ClaExtend
	{
		public ClaExtend(params string[] args){}
	}

}
