/*
 * Drop-down editor for a string property that names a member of the owning component's DataSource.
 * It follows the same path as DataMemberFieldEditor: DataSource is read through TypeDescriptor,
 * the current value is wrapped in a DesignBinding, and the DesignBindingPicker's choice replaces
 * it. The only difference in the call is the fifth Pick argument, which is true here and false
 * there.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;


namespace Clarion.Windows.Forms.Design {
	/// <summary>
	///  Custom Editor for the Datasource property. Replaces the built-in Datasource editor.
	/// </summary>
	internal class DataMemberListEditor : UITypeEditor {
        
		private DesignBindingPicker m_designBindingPicker = null;
        
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			if (provider != null && context.Instance != null) {
				PropertyDescriptor dataSourceProperty = TypeDescriptor.GetProperties(context.Instance)["DataSource"];
				if (dataSourceProperty != null) {
					
					object dataSource = dataSourceProperty.GetValue(context.Instance);
					
					if (m_designBindingPicker == null) {
						m_designBindingPicker = new DesignBindingPicker();
					}
					DesignBinding classDB = new DesignBinding(dataSource, value as string);
					DesignBinding db = m_designBindingPicker.Pick(context, provider, false, true, true, dataSource, string.Empty, classDB);
					
					// A null DataSource or a null pick returns the original value.
					if (dataSource != null && db != null)
						value = db.DataMember;
				}
			}
			return value;
		}
	
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			return UITypeEditorEditStyle.DropDown;
		}


		public override bool IsDropDownResizable {
			get {
				return true;
			}
		}
		
	}
     
}
