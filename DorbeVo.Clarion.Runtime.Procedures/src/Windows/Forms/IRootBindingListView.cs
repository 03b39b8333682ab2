/*
 * Binding list view that also exposes a read-only relation property name.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Clarion.Windows.Forms
{
	public interface IRootBindingListView : IBindingListView
	{
		String RelationPropertyName
		{
			get;
		}
	}

}
