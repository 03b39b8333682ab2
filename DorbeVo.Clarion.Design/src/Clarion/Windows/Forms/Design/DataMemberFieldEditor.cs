/*
 * Drop-down property editor that lets a string member of a component, such as DisplayMember or
 * ValueMember, be picked from that component's own DataSource. EditValue reads DataSource through
 * TypeDescriptor, wraps the current string in a DesignBinding, hands both to a lazily created
 * DesignBindingPicker, and returns the DataMember of the picked binding.
 */
using System; 
using System.ComponentModel; 
using System.Drawing.Design; 

namespace Clarion.Windows.Forms.Design {
	/// <summary>
	/// Enables the user to select a datamember for the specified component which is bound to a list.
	/// Used by the DisplayMember, ValueMember set properties.
	/// </summary>
	internal class DataMemberFieldEditor : UITypeEditor {
		/// <summary>
		/// Created on the first edit and reused for later edits through this editor instance.
		/// </summary>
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
					DesignBinding db = m_designBindingPicker.Pick(context, provider, false, true, false, dataSource, string.Empty, classDB);

					// If the component has no DataSource or the picker returns null, the incoming
					// value is returned unchanged.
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
