/*
 * Stores the script text for a label's four summary events, on top of the scripts the base control
 * class already holds. Each property is a plain string field paired with an EventScript attribute
 * that names the XRLabel event it belongs to. Designer attributes on each property open the script
 * editor and keep it visible in the property grid. Only code in this assembly can create an
 * instance, through the internal constructor.
 */
using System.Drawing.Design;
using System.ComponentModel;
using DevExpress.XtraReports.Design;
using DevExpress.XtraReports.Native;

namespace DevExpress.XtraReports.UI {
	[DXDisplayName(typeof(ResFinder), "PropertyNamesRes", "DevExpress.XtraReports.UI.XRLabelScripts")]
	public class XRLabelScripts : XRControlScripts {
		/// <summary>
		/// All four fields start as empty strings to match DefaultValue(""). An untouched script
		/// therefore counts as the default value in the property grid and in designer
		/// serialization.
		/// </summary>
		string summaryCalculated = string.Empty;
		string summaryGetResult = string.Empty;
		string summaryReset = string.Empty;
		string summaryRowChanged = string.Empty;
		internal XRLabelScripts(XRControl control)
			: base(control) {
		}
		/// <summary>
		/// NotifyParentProperty(true) makes an edit here mark the owning scripts property as
		/// changed, so the parent entry refreshes in the property grid.
		/// </summary>
		[DefaultValue(""), EditorBrowsable(EditorBrowsableState.Always), Browsable(true),
		Editor(typeof(ScriptEditor), typeof(UITypeEditor)), NotifyParentProperty(true),
		DescriptionAttribute("Gets or sets the code of the script used to handle the XRLabel.SummaryCalculated event."),
		EventScript(typeof(XRLabel), "SummaryCalculated"),
		DXDisplayName(typeof(ResFinder), "PropertyNamesRes", "DevExpress.XtraReports.UI.XRLabelScripts.OnSummaryCalculated")]
		public string OnSummaryCalculated {
			// The accessors store and return the text exactly as given; nothing here checks or
			// compiles it.
			get { return summaryCalculated; }
			set { summaryCalculated = value; }
		}
		/// <summary>
		/// Bound to SummaryGetResult on XRLabel.
		/// </summary>
		[DefaultValue(""), EditorBrowsable(EditorBrowsableState.Always), Browsable(true),
		Editor(typeof(ScriptEditor), typeof(UITypeEditor)), NotifyParentProperty(true),
		DescriptionAttribute("Gets or sets the code of the script used to handle the XRLabel.SummaryGetResult event."),
		EventScript(typeof(XRLabel), "SummaryGetResult"),
		DXDisplayName(typeof(ResFinder), "PropertyNamesRes", "DevExpress.XtraReports.UI.XRLabelScripts.OnSummaryGetResult")]
		public string OnSummaryGetResult {
			get { return summaryGetResult; }
			set { summaryGetResult = value; }
		}
		/// <summary>
		/// Bound to SummaryReset on XRLabel.
		/// </summary>
		[DefaultValue(""), EditorBrowsable(EditorBrowsableState.Always), Browsable(true),
		Editor(typeof(ScriptEditor), typeof(UITypeEditor)), NotifyParentProperty(true),
		DescriptionAttribute("Gets or sets the code of the script used to handle the XRLabel.SummaryReset event."),
		EventScript(typeof(XRLabel), "SummaryReset"),
		DXDisplayName(typeof(ResFinder), "PropertyNamesRes", "DevExpress.XtraReports.UI.XRLabelScripts.OnSummaryReset")]
		public string OnSummaryReset {
			get { return summaryReset; }
			set { summaryReset = value; }
		}
		/// <summary>
		/// Bound to SummaryRowChanged on XRLabel. Each property touches only its own field, so
		/// setting one script never changes another.
		/// </summary>
		[DefaultValue(""), EditorBrowsable(EditorBrowsableState.Always), Browsable(true),
		Editor(typeof(ScriptEditor), typeof(UITypeEditor)), NotifyParentProperty(true),
		DescriptionAttribute("Gets or sets the code of the script used to handle the XRLabel.SummaryRowChanged event."),
		EventScript(typeof(XRLabel), "SummaryRowChanged"),
		DXDisplayName(typeof(ResFinder), "PropertyNamesRes", "DevExpress.XtraReports.UI.XRLabelScripts.OnSummaryRowChanged")]
		public string OnSummaryRowChanged {
			get { return summaryRowChanged; }
			set { summaryRowChanged = value; }
		}
	}
}
