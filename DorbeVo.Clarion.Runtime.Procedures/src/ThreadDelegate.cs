/*
 * Delegates for thread procedures. One takes any number of object arguments; the other takes two
 * ClaString values tagged as CString, then a CGroup.
 */
using Clarion;
using Clarion.Windows.Forms;
namespace Clarion
{
#region delegates
	// Delegates for use with Threading functions
	public delegate void ThreadProcParams(params object[] parms);
	public delegate void ThreadProc3StrStrGr([ParamType(EParamType.CString)] ClaString param1, [ParamType(EParamType.CString)] ClaString param2, CGroup param3);
#endregion
}
