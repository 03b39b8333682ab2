using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;


namespace Clarion.Windows.Forms.Design {
	/// <summary>
	/// ListEditor class: Custom ComponentEditor for the List control. Opens the ListComponent editor when the user presses ctrl+E.
	/// </summary>
	
	public class ListEditor : ComponentEditor{
		public ListEditor() {
		}

		public override bool EditComponent(ITypeDescriptorContext context, object component) {
			List list = component as List;

			if (list != null) {
				// The dialog needs the site's UI service; returning false reports that no edit
				// took place.
				IUIService um = list.Site.GetService(typeof(IUIService)) as IUIService;
				if(um != null ) {
					using (Form dlg = new ListComponentEditor(list)) {
						um.ShowDialog(dlg);
					}
					return true;
				}
			}
			return false;
		}
	}

}
