/*
 * Extends the band scripts with script text for seven report-level events: band height changes,
 * data source row changes, filling empty space, print progress and three parameter request stages.
 * Each property wraps one string field and carries an EventScript attribute naming the event and
 * its declaring type. That type is XtraReportBase for two of the events and XtraReport for the
 * other five. The designer attributes open the script editor, keep each property browsable and
 * notify the parent property when a script is edited.
 */
using System.Drawing.Design;
using System.ComponentModel;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Design;
using DevExpress.XtraReports.Native;

namespace DevExpress.XtraReports.UI {
	[DXDisplayName(typeof(ResFinder), "PropertyNamesRes", "DevExpress.XtraReports.UI.XtraReportScripts")]
	public class XtraReportScripts : BandScripts {
		/// <summary>
		/// These three fields are protected, so derived script classes can read or replace the
		/// stored text directly instead of going through the properties.
		/// </summary>
		protected string bandHeightChanged = string.Empty;
		protected string dataSourceRowChanged = string.Empty;
		protected string fillEmptySpace = string.Empty;
		/// <summary>
		/// The remaining four fields are private and can be reached only through their properties.
		/// </summary>
		string printProgress = string.Empty;
		string parametersRequestBeforeShow = string.Empty;
		string parametersRequestValueChanged = string.Empty;
		string parametersRequestSubmit = string.Empty;
		/// <summary>
		/// The constructor is internal, so instances are created only inside this assembly. The
		/// control is handed to BandScripts unchanged.
		/// </summary>
		internal XtraReportScripts(XRControl control)
			: base(control) {
		}
		/// <summary>
		/// The attribute names XtraReportBase, not XtraReport, as the type that declares
		/// BandHeightChanged.
		/// </summary>
		[DefaultValue(""), EditorBrowsable(EditorBrowsableState.Always), Browsable(true),
		Editor(typeof(ScriptEditor), typeof(UITypeEditor)), NotifyParentProperty(true),
		Description("Gets or sets the code of the script used to handle the XtraReportBase.BandHeightChanged event."),
		EventScript(typeof(XtraReportBase), "BandHeightChanged"),
		DXDisplayName(typeof(ResFinder), "PropertyNamesRes", "DevExpress.XtraReports.UI.XtraReportScripts.OnBandHeightChanged")]
		public string OnBandHeightChanged {
			get { return bandHeightChanged; }
			set { bandHeightChanged = value; }
		}
		/// <summary>
		/// Bound to FillEmptySpace on XtraReport. The text is stored in a protected field shared
		/// with subclasses.
		/// </summary>
		[DefaultValue(""), EditorBrowsable(EditorBrowsableState.Always), Browsable(true),
		Editor(typeof(ScriptEditor), typeof(UITypeEditor)), NotifyParentProperty(true),
		Description("Gets or sets the code of the script used to handle the XtraReport.FillEmptySpace event."),
		EventScript(typeof(XtraReport), "FillEmptySpace"),
		DXDisplayName(typeof(ResFinder), "PropertyNamesRes", "DevExpress.XtraReports.UI.XtraReportScripts.OnFillEmptySpace")]
		public string OnFillEmptySpace {
			get { return fillEmptySpace; }
			set { fillEmptySpace = value; }
		}
		/// <summary>
		/// Bound to PrintProgress on XtraReport. Like every property here, it defaults to an empty
		/// string matching DefaultValue("").
		/// </summary>
		[DefaultValue(""), EditorBrowsable(EditorBrowsableState.Always), Browsable(true),
		Editor(typeof(ScriptEditor), typeof(UITypeEditor)), NotifyParentProperty(true),
		Description("Gets or sets the code of the script used to handle the XtraReport.PrintProgress event."),
		EventScript(typeof(XtraReport), "PrintProgress"),
		DXDisplayName(typeof(ResFinder), "PropertyNamesRes", "DevExpress.XtraReports.UI.XtraReportScripts.OnPrintProgress")]
		public string OnPrintProgress {
			get { return printProgress; }
			set { printProgress = value; }
		}
		/// <summary>
		/// Like OnBandHeightChanged, this names XtraReportBase as the event's owner. Its protected
		/// field is declared beside bandHeightChanged, not in property order.
		/// </summary>
		[DefaultValue(""), EditorBrowsable(EditorBrowsableState.Always), Browsable(true),
		Editor(typeof(ScriptEditor), typeof(UITypeEditor)), NotifyParentProperty(true),
		Description("Gets or sets the code of the script used to handle the XtraReportBase.DataSourceRowChanged event."),
		EventScript(typeof(XtraReportBase), "DataSourceRowChanged"),
		DXDisplayName(typeof(ResFinder), "PropertyNamesRes", "DevExpress.XtraReports.UI.XtraReportScripts.OnDataSourceRowChanged")]
		public string OnDataSourceRowChanged {
			get { return dataSourceRowChanged; }
			set { dataSourceRowChanged = value; }
		}
		/// <summary>
		/// The three parameter request scripts are kept in separate fields. Setting one of them
		/// leaves the other two untouched.
		/// </summary>
		[DefaultValue(""), EditorBrowsable(EditorBrowsableState.Always), Browsable(true),
		Editor(typeof(ScriptEditor), typeof(UITypeEditor)), NotifyParentProperty(true),
		Description("Gets or sets the code of the script used to handle the XtraReport.ParametersRequestBeforeShow event."),
		EventScript(typeof(XtraReport), "ParametersRequestBeforeShow"),
		DXDisplayName(typeof(ResFinder), "PropertyNamesRes", "DevExpress.XtraReports.UI.XtraReportScripts.OnParametersRequestBeforeShow")]
		public string OnParametersRequestBeforeShow {
			get { return parametersRequestBeforeShow; }
			set { parametersRequestBeforeShow = value; }
		}
		/// <summary>
		/// Bound to ParametersRequestValueChanged on XtraReport. The text is stored exactly as
		/// given, with no validation.
		/// </summary>
		[DefaultValue(""), EditorBrowsable(EditorBrowsableState.Always), Browsable(true),
		Editor(typeof(ScriptEditor), typeof(UITypeEditor)), NotifyParentProperty(true),
		Description("Gets or sets the code of the script used to handle the XtraReport.ParametersRequestValueChanged event."),
		EventScript(typeof(XtraReport), "ParametersRequestValueChanged"),
		DXDisplayName(typeof(ResFinder), "PropertyNamesRes", "DevExpress.XtraReports.UI.XtraReportScripts.OnParametersRequestValueChanged")]
		public string OnParametersRequestValueChanged {
			get { return parametersRequestValueChanged; }
			set { parametersRequestValueChanged = value; }
		}
		/// <summary>
		/// Bound to ParametersRequestSubmit on XtraReport, the last of the three parameter request
		/// scripts.
		/// </summary>
		[DefaultValue(""), EditorBrowsable(EditorBrowsableState.Always), Browsable(true),
		Editor(typeof(ScriptEditor), typeof(UITypeEditor)), NotifyParentProperty(true),
		Description("Gets or sets the code of the script used to handle the XtraReport.ParametersRequestSubmit event."),
		EventScript(typeof(XtraReport), "ParametersRequestSubmit"),
		DXDisplayName(typeof(ResFinder), "PropertyNamesRes", "DevExpress.XtraReports.UI.XtraReportScripts.OnParametersRequestSubmit")]
		public string OnParametersRequestSubmit {
			get { return parametersRequestSubmit; }
			set { parametersRequestSubmit = value; }
		}
	}
}
