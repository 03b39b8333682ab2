/*
 * Holds script text for three summary callbacks: row changed, get result and reset. Its properties
 * carry MethodScript attributes that point at methods of XRSummary.EventMethods rather than at
 * events. It is not tied to any component, so its language and name are fixed values.
 * XRSummaryScripts carries the same data under a different type converter.
 */
using System.ComponentModel;
using System.Drawing.Design;
using DevExpress.Utils.Design;
using DevExpress.XtraReports.Design;
using DevExpress.XtraReports.Native;

namespace DevExpress.XtraReports.UI {
	[TypeConverter(typeof(UniversalTypeConverterEx))]
	public class XRSummaryEvents : XRScriptsBase {
		string rowChanged = string.Empty;
		string getResult = string.Empty;
		string reset = string.Empty;
		/// <summary>
		/// The language is C# in every case, because no component is consulted.
		/// </summary>
		internal override ScriptLanguage ScriptLanguage { get { return ScriptLanguage.CSharp; } }
		/// <summary>
		/// There is no owning component, so the name is an empty string.
		/// </summary>
		internal override string ComponentName { get { return string.Empty; } }
		/// <summary>
		/// MethodScript names the RowChanged method on XRSummary.EventMethods as the target of this
		/// text.
		/// </summary>
		[DefaultValue(""), EditorAttribute(typeof(ScriptEditor), typeof(UITypeEditor)), NotifyParentProperty(true),
		DXDisplayName(typeof(ResFinder), "PropertyNamesRes", "DevExpress.XtraReports.UI.XRSummaryEvents.OnRowChanged"),
		MethodScript(typeof(XRSummary.EventMethods), "RowChanged")]
		public string OnRowChanged {
			get { return rowChanged; }
			set { rowChanged = value; }
		}
		[DefaultValue(""), EditorAttribute(typeof(ScriptEditor), typeof(UITypeEditor)), NotifyParentProperty(true),
		DXDisplayName(typeof(ResFinder), "PropertyNamesRes", "DevExpress.XtraReports.UI.XRSummaryEvents.OnGetResult"),
		MethodScript(typeof(XRSummary.EventMethods), "GetResult")]
		public string OnGetResult {
			get { return getResult; }
			set { getResult = value; }
		}
		[DefaultValue(""), EditorAttribute(typeof(ScriptEditor), typeof(UITypeEditor)), NotifyParentProperty(true),
		DXDisplayName(typeof(ResFinder), "PropertyNamesRes", "DevExpress.XtraReports.UI.XRSummaryEvents.OnReset"),
		MethodScript(typeof(XRSummary.EventMethods), "Reset")]
		public string OnReset {
			get { return reset; }
			set { reset = value; }
		}
	}
	/// <summary>
	/// Adds no members. It only swaps in ExpandableObjectConverter, so the property grid shows the
	/// three scripts as expandable sub-properties.
	/// </summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class XRSummaryScripts : XRSummaryEvents {
	}
}
