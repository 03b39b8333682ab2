using System;

namespace DorbeVo.DataDictionary
{
	/// <summary>
	/// Marks a class whose objects are shown in the debug property editor.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class DebugEditorAttribute : Attribute
	{
	}
}
