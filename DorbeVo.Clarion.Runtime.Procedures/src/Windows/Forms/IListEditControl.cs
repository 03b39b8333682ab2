/*
 * Internal contract for an inline cell editor: BeginEdit opens it over a rectangle for a column,
 * and EndEdit closes it, committing or discarding by its flag.
 */
using System;
using System.Drawing;

namespace Clarion.Windows.Forms
{
	internal interface IListEditControl
	{
		void BeginEdit(Rectangle rect, Object editingObject, BaseDataListColumn listColumn);
		Boolean EndEdit(Boolean commit);

		Boolean InEditMode
		{
			get;
		}

		Int32 Left
		{
			get;
			set;
		}
		Int32 Top
		{
			get;
			set;
		}

		String Picture
		{
			get;
			set;
		}

		event EndEditEventHandler EditEnd;
	}

}
