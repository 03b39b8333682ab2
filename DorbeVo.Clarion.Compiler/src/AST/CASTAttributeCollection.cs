/*
 * Holds the attributes attached to an AST element, with CASTAttribute as its element type.
 * CheckMultiple walks them in order and reports every repeat of an attribute class that does not
 * allow multiple uses.
 */
using System;
using System.Collections;

namespace ClarionCompiler.AST
{
	using Clarion;
	//=========================================================================
	// Class CASTAttributeCollection
	//=========================================================================

	public class CASTAttributeCollection : CASTElementCollection
	{
		/////////////////////////////////////////////////////////////////////////
		//
		// Return Elem. Type
		//
		/////////////////////////////////////////////////////////////////////////

		public override Type ElemType()
		{
			return typeof(CASTAttribute);
		}

		/////////////////////////////////////////////////////////////////////////
		//
		// CheckMultiple
		//
		/////////////////////////////////////////////////////////////////////////

		public void CheckMultiple()
		{
			// Entries are keyed by the attribute class's FullNameUp. Attributes whose type did not
			// resolve to a class declaration are skipped and never counted.
			Hashtable oAttribTable = new Hashtable();
			foreach (CASTAttribute oAttr in this)
			{
				if (oAttr.DotNetAttrib != null && oAttr.DotNetAttrib.Type.ResolvedElement is CASTClassDecl)
				{
					CASTClassDecl oAttrDecl = oAttr.DotNetAttrib.Type.ClassDecl;
					string strAttrName = oAttrDecl.FullNameUp;
					if (oAttribTable.Contains(strAttrName) && !oAttrDecl.AllowMultiple)
					{
						// The first use of a class is recorded silently. Each later use is
						// reported at its own position when AllowMultiple is false, so three uses
						// give two errors.
						CError.Report(ErrorCode.ERR_AttributeDuplicate, oAttr.Pos, oAttrDecl.FullName);
					}
					oAttribTable[strAttrName] = oAttr;
				}
			}
		}
	}
} // ClarionCompiler.AST
