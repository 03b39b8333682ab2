/*
 * Adjusts the properties a calculated field shows at design time: Expression is wrapped in
 * ExpressionPropertyDescriptor, and when the host is the end-user designer, DisplayName is hidden
 * from the property grid and from designer serialization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.Design.Designers {
	public class CalculatedFieldDesigner : ComponentDesigner {
		#region Protected methods
		protected override void PreFilterProperties(IDictionary properties) {
			base.PreFilterProperties(properties);
			// This runs after the base filter, so the wrapper replaces the descriptor the base
			// supplied.
			properties["Expression"] = new ExpressionPropertyDescriptor((PropertyDescriptor)properties["Expression"]);
			IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
			if(ReportDesigner.IsEndUserDesigner(host)) {
				Attribute[] attrs = new Attribute[] { BrowsableAttribute.No, DesignerSerializationVisibilityAttribute.Hidden };
				properties["DisplayName"] = TypeDescriptor.CreateProperty(typeof(CalculatedField), (PropertyDescriptor)properties["DisplayName"], attrs);
			}
		}
		#endregion
	}
}
