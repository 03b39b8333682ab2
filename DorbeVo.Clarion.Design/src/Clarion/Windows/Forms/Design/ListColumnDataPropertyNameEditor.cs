/*
 * Drop-down editor for a list column's data property name. It finds the column's owning List and
 * builds the current binding as that list's DataMember joined to the column's field name. It then
 * lets a DesignBindingPicker choose and stores only the field part of the result.
 */
namespace Clarion.Windows.Forms.Design {
    using System;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Drawing.Design;

	
	/// <summary>
	/// UITypeEditor to allow users to selectively choose a datasource column
	/// </summary>
	internal class ListColumnDataPropertyNameEditor : UITypeEditor {
		private DesignBindingPicker m_designBindingPicker = null;

		private ListColumnDataPropertyNameEditor() {
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			if ((provider != null) && (context.Instance != null)) {
				BaseDataListColumn listCol = context.Instance as BaseDataListColumn;
				List listCtrl = listCol.OwnerListControl;
				if (listCtrl != null) {
					object ds = listCtrl.DataSource;
					string astrDataMember = listCtrl.DataMember;
					string classDS = value as string;
					// For example, DataMember "Orders" and value "Total" give "Orders.Total",
					// while a null value gives "Orders.".
					string bindingDS = astrDataMember + "." + classDS;

					// Without a DataSource there is no member path, so the binding is just the
					// field name and the picker gets an empty member.
					if (ds == null) {
						astrDataMember = string.Empty;
						bindingDS = classDS;
					}

					if ((m_designBindingPicker == null)) {
						m_designBindingPicker = new DesignBindingPicker();
					}

					DesignBinding classDB = new DesignBinding(ds, bindingDS);

					DesignBinding db = m_designBindingPicker.Pick(context, provider, false, true, false, ds, astrDataMember, classDB);

					if ((ds != null) && (db != null)) {
						// DataField is taken rather than DataMember, so the stored name carries no
						// list member prefix.
						value = db.DataField; //careful...   you want just the data field up here, no datamember prefix
					}
				}
			}
			return value;
		}
        
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			return UITypeEditorEditStyle.DropDown;
		}

		public override bool IsDropDownResizable {
			get { return true; }
		}
	}
}
