using System;

namespace ClarionCompiler.AST
{
	/// <summary>
	/// Collection of type constraints.
	/// </summary>
	public class CASTConstraintCollection : CASTElementCollection
	{
		/// <summary>
		/// Each constraint is a type.
		/// </summary>
		public override Type ElemType ()
		{
			return typeof (CASTType);
		}

	}
}
