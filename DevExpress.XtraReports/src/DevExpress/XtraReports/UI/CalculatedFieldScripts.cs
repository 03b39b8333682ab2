/*
 * Holds the script text a designer attaches to a calculated field's GetValue event. The language
 * and component name are read from the field that the base class keeps as component.
 */
using System.ComponentModel;
using System.Drawing.Design;
using DevExpress.XtraReports.Design;
using DevExpress.XtraReports.Native;

namespace DevExpress.XtraReports.UI {
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class CalculatedFieldScripts : XRScriptsBase {
		string getValue = string.Empty;
		XtraReports.UI.CalculatedField CalculatedField
		{
			// Casts the component passed to the base constructor. A null component gives null, and
			// a component of any other type throws InvalidCastException.
			get { return (XtraReports.UI.CalculatedField)component; }
		}
		internal override ScriptLanguage ScriptLanguage {
			get {
				// With no field attached the language falls back to C#; otherwise it comes from
				// the field's report.
				if(this.CalculatedField == null) return ScriptLanguage.CSharp;
				return this.CalculatedField.Report.GetScriptLanguage();
			}
		}
		internal override string ComponentName { get { return this.CalculatedField.Name; } }
		public CalculatedFieldScripts(CalculatedField calculatedField)
			: base(calculatedField) {
		}
		[DefaultValue(""), EditorAttribute(typeof(ScriptEditor), typeof(UITypeEditor)), NotifyParentProperty(true)]
		[Description("Gets or sets the code of the script used to handle the CalculatedField.GetValue event.")]
		[EventScript(typeof(CalculatedField), "GetValue")]
		[DXDisplayName(typeof(ResFinder), "PropertyNamesRes", "DevExpress.XtraReports.UI.CalculatedFieldScripts.OnGetValue")]
		public string OnGetValue {
			get { return getValue; }
			set { getValue = value; }
		}
	}
}
