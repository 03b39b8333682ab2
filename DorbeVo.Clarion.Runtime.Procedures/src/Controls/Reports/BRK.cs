/*
 * Same as BREAK, but the constructor declares its variable parameter as ET_ANY instead of AnyRef.
 */
namespace Clarion.Controls.Reports
{
	public class BRK : BREAK
	{
		public BRK([ParamType(EParamType.ET_ANY)]ClaAny var) : base(var) { }
	}
}
