/*
 * A collection of variable declarations; all it adds is ElemType, which reports CASTVariableDecl
 * as the element type.
 */
using System;

namespace ClarionCompiler.AST
{
	//=========================================================================
	// Class CASTVariableCollection
	//=========================================================================

	public class CASTVariableCollection : CASTDeclarationCollection
	{
		public override Type ElemType()
		{
			return typeof(CASTVariableDecl);
		}
	}
} // ClarionCompiler.AST
