/*
 * Converts a parsed report library into DevExpress reports and, when asked, also fills a data
 * dictionary with the tables, keys and relations the parser reports. The parser drives everything
 * through IParseListener callbacks, which must arrive in nesting order. OnReportParsing starts a
 * report, bands and controls attach to it, and OnReportParsed resolves the pending Use bindings
 * against runtime parameters, formula fields, totals or table columns. Join callbacks build a tree
 * with a stack that OnViewParsed turns into the report's data adapter. File, field, group and key
 * callbacks build DDFile objects, and keys are completed in OnFileParsed. OnParseFinished saves
 * the library, and Dispose saves a new dictionary and releases the designer hosts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.ComponentModel.Design;
using RWClasses;
using ReportConvert.TxrParser;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Shape;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.UserDesigner.Native;
using Clarion.Data;
using Clarion.Windows.Forms;
using Dde = Clarion.Dct;
using DorbeVo.DataDictionary;
using DorbeVo.DataDictionary.Design;
using DorbeVo.DataDictionary.Editor;
using SchemaType = System.Data.SchemaType;
using FieldType = ReportConvert.TxrParser.FieldType;
using Alignment = ReportConvert.TxrParser.Alignment;
using DdFieldType = DorbeVo.DataDictionary.Design.FieldType;

namespace ReportConvert
{
	/// <summary>
	/// Holds the state of one parse: the current report, band, parent control, table and field
	/// group, plus pending bindings and descriptors that are resolved when a report or file ends.
	/// Each callback relies on fields set by the callback that encloses it, so calls must follow
	/// the parsed structure.
	/// </summary>
	public class ParseListener : IParseListener, IDisposable, IDataDictionaryUser
	{
		/// <summary>
		/// With createNewDict a dictionary file is created at dictFilename and then opened through
		/// the dictionary service. Otherwise .dctx and .txd names are imported as text through
		/// OpenDctx, and any other extension is opened directly.
		/// </summary>
		public ParseListener(string oldLibFilename, string dictFilename, bool createNewDict, string newLibFilename)
		{
			m_oldLibFileName = oldLibFilename;
			m_dictFileName = dictFilename;
			m_newLibFileName = newLibFilename;
			m_createNewDict = createNewDict;

			if (m_createNewDict) {
				string error = null;
				// The using block disposes the handle returned by Create at once, so only the file
				// remains when OpenDictionary reads it.
				using (Dde.Win32Dictionary.Create(m_dictFileName,
						"Initial version", ref error)) {}
				m_dictFile = DataDictionaryService.OpenDictionary(this, m_dictFileName, false);
			} else {
				string ext = Path.GetExtension(m_dictFileName);
				bool isText = false;
				// Extensions compare case-insensitively, so "Sales.DCTX" gives ".DCTX" and is
				// still imported as text.
				if (ext.Equals(".dctx", StringComparison.InvariantCultureIgnoreCase)
						|| ext.Equals(".txd", StringComparison.InvariantCultureIgnoreCase)) {
					isText = true;
				}
				if (isText) {
					m_dictFile = OpenDctx(m_dictFileName);
				} else {
					m_dictFile = DataDictionaryService.OpenDictionary(this, m_dictFileName, true);
				}
			}

			m_reports = null;
			m_designerHosts = null;
			m_library = new ReportLibrary();
			m_calcFields = null;
			m_reportParams = null;
			m_totalFields = null;
			m_keys = null;
			m_report = null;
			m_parentControl = null;
			m_detailBand = null;
			m_groupBandStack = null;
			m_joins = null;
			m_joinStack = null;
			m_bindings = null;
			// Only the two stacks are built here. Every other collection is created by the first
			// callback that needs it, so null means nothing of that kind has been parsed yet.
			m_parentStack = new Stack<XRControl>();
			m_currentTable = null;
			m_fieldStack = new Stack<DDContainerField>();
		}

		/// <summary>
		/// Imports a text dictionary by creating an empty dictionary in a temporary file, importing
		/// the text into it, and then opening that temporary file again. If creating or importing
		/// fails, it shows a message box and returns null, so m_dictFile can end up null.
		/// </summary>
		private DDDataDictionary OpenDctx(string file)
		{
			string error = string.Empty;
			string dictionaryFile = System.IO.Path.GetTempFileName();
			if (Dde.Win32Dictionary.Create(dictionaryFile, DCTEditorOptionsService.Instance.InitialVersion, ref error) == null) {
				MessageBox.Show(error, CRWErr.GetStr(RWErrorMsg.RWInvalidDictionaryFileErr), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return null;
			}
			DDDataDictionary dict = DataDictionaryService.OpenDictionary(this, dictionaryFile, false);
			if (dict.ImportFromText(file, ref error) == false) {
				MessageBox.Show(error, CRWErr.GetStr(RWErrorMsg.RWInvalidDictionaryFileErr), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return null;
			}
			// The event is raised between the two opens of the temporary file, with null event
			// args, whereas Dispose passes EventArgs.Empty.
			if (DataDictionaryUserClosed != null) {
				DataDictionaryUserClosed(this, null);
			}
			dict = DataDictionaryService.OpenDictionary(this, dictionaryFile, true);
			return dict;
		}

		/// <summary>
		/// Raised by OpenDctx after a successful import and again by Dispose.
		/// </summary>
		public event EventHandler DataDictionaryUserClosed;

		/// <summary>
		/// This may be null until OnParseFinished derives a name from the old library file.
		/// </summary>
		public string LibraryFilename
		{
			get { return m_newLibFileName; }
		}

		#region IParseListener Members
		public void OnLibraryHeaderParsed(int? version, string endUser, string devPassword, int? option, string description)
		{
		}

		/// <summary>
		/// Starts a new report; every band and control callback after this adds to m_report until
		/// the next call. A repeated label throws ArgumentException, and the check is
		/// case-sensitive because m_reports uses the default comparer.
		/// </summary>
		public void OnReportParsing(string label, AT at, FontInfo fontInfo, Margins margins, int? lineSpacing, int? color, bool landscape, string description, MeasureUnits units, Paper paper)
		{
			if (m_reports == null) {
				m_reports = new Dictionary<string, XtraReport>();
			}
			if (m_designerHosts == null) {
				m_designerHosts = new Dictionary<string, IDesignerHost>();
			}
			if (m_reports.ContainsKey(label)) {
				throw new ArgumentException("Report name duplicates");

			}

			m_report = new XtraReport();
			// Margins, page sizes and positions in this class are divided by 10 with integer
			// division, so 1234 becomes 123. A side with no value keeps the default of the new
			// report.
			m_report.Margins = new System.Drawing.Printing.Margins(
				margins.left.HasValue ? margins.left.Value / 10 : m_report.Margins.Left,
				margins.right.HasValue ? margins.right.Value / 10 : m_report.Margins.Right,
				margins.top.HasValue ? margins.top.Value / 10 : m_report.Margins.Top,
				margins.bottom.HasValue ? margins.bottom.Value / 10 : m_report.Margins.Bottom);

			m_report.Font = fontInfo.ToFont();
			
			m_report.PaperKind = paper.GetPaperKind();
			m_report.PageWidth = paper.width.HasValue ? paper.width.Value / 10 : m_report.PageWidth;
			m_report.PageHeight = paper.height.HasValue ? paper.height.Value / 10 : m_report.PageHeight;
			m_report.Landscape = landscape;
			if (fontInfo.Color.HasValue) {
				m_report.ForeColor = ColorTranslator.FromWin32((int)fontInfo.Color);
			}
			if (color.HasValue) {
				m_report.BackColor = ColorTranslator.FromWin32((int)color);
			}
			m_parentControl = null;
			m_detailBand = null;
			// Bindings start empty for each report and are keyed case-insensitively by Use name;
			// OnReportParsed consumes them.
			m_bindings = new Dictionary<string, IList<XRControl>>(StringComparer.OrdinalIgnoreCase);
			m_reports.Add(label, m_report);
			// Each report gets its own designer host. It is stored under the original label, but
			// the container name has colons replaced, so "Sales:Q1" is added as "Sales_Q1".
			IDesignerHost designerHost = new XRDesignerHost();
			//Set required services
			designerHost.AddService(typeof(IMenuCommandService), new MenuCommandService(designerHost));
			m_designerHosts.Add(label, designerHost);
			label = label.Replace(':', '_');
			designerHost.Container.Add(m_report, label);

		}

		/// <summary>
		/// Finishes the current report. It adds the group headers, then resolves each pending Use
		/// name in this order: runtime parameters, formula fields, totals, and finally plain table
		/// columns. A name matched by an earlier kind is removed from m_bindings, so a later kind
		/// never binds it again.
		/// </summary>
		public void OnReportParsed()
		{
			// Group headers were pushed on a stack, so they are added in reverse parse order: with
			// groups A then B, B is added first.
			if (m_groupBandStack != null) {
				while (m_groupBandStack.Count > 0) {
					GroupBand gb = m_groupBandStack.Pop();
					m_report.Bands.Add(gb);
				}
			}
			if (m_bindings != null) {
				// Each runtime field becomes a string parameter, with its prompt as description
				// and its default as value, whether or not a control uses it. The picture kept in
				// Tag becomes the binding format, and Tag is then cleared.
				if (m_reportParams != null)	{
					foreach (KeyValuePair<string, ParamDescriptor> item in m_reportParams)	{
						DevExpress.XtraReports.Parameters.Parameter param = new DevExpress.XtraReports.Parameters.Parameter();
						param.Name = item.Key;
						param.ParameterType = ParameterType.String;
						param.Description = item.Value.PromptMessage;
						param.Value = item.Value.DefValue;
						m_report.Parameters.Add(param);
						IList<XRControl> controls;
						if (m_bindings.TryGetValue(item.Key, out controls)) {
							foreach (XRControl control in controls) {
								XRBinding binding = new XRBinding(param, "Text", control.Tag as string);
								control.DataBindings.Add(binding);
								control.Tag = null;
							}
							m_bindings.Remove(item.Key);
						}
					}
					// The descriptors are cleared so they do not carry into the next report's
					// OnReportParsed.
					m_reportParams.Clear();
				}

				if (m_calcFields != null) {
					foreach (KeyValuePair<string, CalcFieldDescriptor> item in m_calcFields)	{
						CalculatedField field = new CalculatedField();
						// The calculated field copies the report's data source and member as they
						// stand when this runs.
						field.DataSource = m_report.DataSource;
						field.DataMember = m_report.DataMember;
						// a conditional formula (IF, THEN, ELSE) gives the THEN value where IF holds, else the ELSE value
						field.Expression = item.Value.ValueExpression ?? "CHOOSE(" + item.Value.IfExpression + ", " + item.Value.ThenExpression + ", " + (item.Value.ElseExpression ?? "''") + ")";
						field.Name = item.Key;
						m_report.CalculatedFields.Add(field);
						IList<XRControl> controls;
						if (m_bindings.TryGetValue(item.Key, out controls)) {
							foreach (XRControl control in controls) {
								// The binding has no data source; it names the calculated field
								// directly.
								XRBinding binding = new XRBinding("Text", null, item.Key, control.Tag as string);
								control.DataBindings.Add(binding);
								control.Tag = null;
							}
							m_bindings.Remove(item.Key);
						}
					}
					m_calcFields.Clear();
				}

				// Totals bind to the field named in Use, not to the total's own label. Only
				// XRLabel controls also get a summary.
				if (m_totalFields != null) {
					foreach (KeyValuePair<string, TotalDescriptor> item in m_totalFields)	{
						SummaryFunc func;
						switch (item.Value.AggregateFunction) {
							case AggregateFunction.Average:
								func = SummaryFunc.Avg;
								break;
							case AggregateFunction.Count:
								func = SummaryFunc.Count;
								break;
							case AggregateFunction.Max:
								func = SummaryFunc.Max;
								break;
							case AggregateFunction.Min:
								func = SummaryFunc.Min;
								break;
							case AggregateFunction.Sum:
								func = SummaryFunc.Sum;
								break;
							// Any aggregate the switch does not list falls back to Sum.
							default:
								func = SummaryFunc.Sum;
								break;
						}
						IList<XRControl> controls;
						if (m_bindings.TryGetValue(item.Key, out controls)) {
							foreach (XRControl control in controls) {
								// A total labelled TOT with Use "Amount" binds to "Table.Amount",
								// the column path that matches the "Table" mapping set in
								// OnViewParsed.
								XRBinding binding = new XRBinding("Text", null, "Table." + item.Value.Use, control.Tag as string);
								control.DataBindings.Add(binding);

								//only XRLabels may have summaries
								XRLabel label = control as XRLabel;
								if (label != null) {
									// The summary reuses the picture from Tag as its format. When
									// both Page and Reset are set, Page wins.
									label.Summary.Func = func;
									label.Summary.FormatString = control.Tag as string;
									// PAGE resets it on each page, RESET at its break; without either it runs over the report
									label.Summary.Running = item.Value.Page ? SummaryRunning.Page : item.Value.Reset != null ? SummaryRunning.Group : SummaryRunning.Report;
								}

								control.Tag = null;
							}
							m_bindings.Remove(item.Key);
						}
					}
					m_totalFields.Clear();
				}

				// Whatever is left is treated as a plain column. Picture boxes bind Image and
				// other controls bind Text to Table.<Use> on the report's data source. The format
				// is the picture, or empty when Tag is not a string.
				foreach (var pair in m_bindings) {
					foreach (XRControl control in pair.Value) {
						string m_PublicText = "Text";
						if (control is XRPictureBox) {
							m_PublicText = "Image";
						}
						// IMPORTANT don't use overloaded Parse expression version.
						// Handle picture: descriptor inside DataBindings
						control.DataBindings.Add(m_PublicText, m_report.DataSource, "Table." + pair.Key,
							control.Tag is string ? control.Tag as string : "");
						control.Tag = null;
					}
				}
			}
		}

		/// <summary>
		/// Creates the band for the section and makes it the parent of the controls that follow.
		/// All Detail sections of one report share a single DetailBand, so their controls merge
		/// into it. Group headers are pushed onto a stack for OnReportParsed instead of being added
		/// here, and groupVar becomes their only group field. Form sections become a top margin
		/// band.
		/// </summary>
		public void OnBandParsing(string label, ReportBand bandType, string groupVar, AT at, FontInfo fontInfo,
			bool alone, int? lineSpacing, int? backColor, string ifExpr)
		{
			Band newBand = null;
			switch (bandType) {
				case ReportBand.Form:
					newBand = new TopMarginBand();
					m_report.Bands.Add(newBand);
					break;
				case ReportBand.Detail:
					if (m_detailBand == null) {
						m_detailBand = new DetailBand();
						m_report.Bands.Add(m_detailBand);
					}
					newBand = m_detailBand;
					break;
				case ReportBand.GroupFooter:
					GroupFooterBand gf = new GroupFooterBand();
					m_report.Bands.Add(gf);
					newBand = gf;
					break;
				case ReportBand.GroupHeader:
					GroupHeaderBand gh = new GroupHeaderBand();
					gh.GroupFields.Add(new GroupField(groupVar));
					if (m_groupBandStack == null) {
						m_groupBandStack = new Stack<GroupBand>();
					}
					m_groupBandStack.Push(gh);
					newBand = gh;
					break;
				case ReportBand.ReportFooter:
					newBand = new ReportFooterBand();
					m_report.Bands.Add(newBand);
					break;
				case ReportBand.ReportHeader:
					newBand = new ReportHeaderBand();
					m_report.Bands.Add(newBand);
					break;
				case ReportBand.PageHeader:
					newBand = new PageHeaderBand();
					m_report.Bands.Add(newBand);
					break;
				case ReportBand.PageFooter:
					newBand = new PageFooterBand();
					m_report.Bands.Add(newBand);
					break;
			}
			// Only the height is taken from the position; a missing height keeps the band default.
			if (at.height.HasValue) {
				newBand.Height = at.height.Value / 10;
			}
			newBand.Font = fontInfo.ToFont();
			if (fontInfo.Color.HasValue) {
				newBand.ForeColor = ColorTranslator.FromWin32((int)fontInfo.Color);
			}
			m_parentControl = newBand;
		}

		/// <summary>
		/// The band stays the parent until the next OnBandParsing replaces it.
		/// </summary>
		public void OnBandParsed()
		{
		}

		/// <summary>
		/// Builds one control for its type and places it under m_parentControl. If it has a Use
		/// name, it is recorded in m_bindings, with its picture in Tag, for OnReportParsed to bind.
		/// A Group control becomes the parent of the controls that follow until
		/// OnControlGroupParsed restores the previous one.
		/// </summary>
		public void OnControlParsed(ReportControl controlType, string picture, string id, string text, string use,
			AT at, FontInfo fontInfo, int? lineSpacing, int? color, int? backgroundColor,
			AggregateFunction agrFunc, bool transparent, Alignment? alignment, int? indent,
			bool boxed, int? rtf, bool skip, bool resize, bool pageNo, int? lineWidth, bool round)
		{
			XRControl groupControl = null;
			XRControl control = null;
			switch (controlType) {
				case ReportControl.String:
					// Page-number strings become page info controls, and their text is not kept.
					if (pageNo) {
						control = new XRPageInfo();
					} else {
						control = new XRLabel() { Text = text };
					}
					break;
				case ReportControl.Text:
					control = new XRLabel() { Text = text };
					break;
				case ReportControl.Box:
                    var shape = new XRShape();
                    // Rounded boxes get a fillet of 30; plain boxes get 0.
                    shape.Shape = new ShapeRectangle
                    {
                        Fillet = round ? 30 : 0
                    };
					control = shape;
					break;
				case ReportControl.CheckBox:
					control = new XRCheckBox() { Text = text };
					break;
				case ReportControl.Ellipse:
					control = new XRShape() { Shape = new ShapeEllipse() };
					break;
				case ReportControl.Group:
					control = new XRGroupBox() { Text = text };
					groupControl = control;
					break;
				case ReportControl.Image:
					// Any failure while setting up the picture box is rethrown as
					// InvalidOperationException naming the text. A null or empty text leaves the
					// picture without a URL.
					try {
						XRPictureBox pictureBox = new XRPictureBox();
						if (text != null && text.Length > 0) {
							pictureBox.ImageUrl = text;
						}
						pictureBox.Sizing = ImageSizeMode.ZoomImage;
						control = pictureBox;
					}
					catch {
						throw new InvalidOperationException("Invalid image file name or the file does not exist " + text);
					}
					break;
				case ReportControl.Line:
					XRShape line = new XRShape();
                    // Line and VLine differ only in Angle, 270 here and 0 below. LineWidth is
                    // copied unscaled, unlike positions.
                    line.Angle = 270;
					line.Shape = new ShapeLine();
					if (lineWidth.HasValue) {
						line.LineWidth = lineWidth.Value;
					}
					control = line;
					break;
				case ReportControl.VLine:
					XRShape vline = new XRShape();
                    vline.Angle = 0;
					vline.Shape = new ShapeLine();
					if (lineWidth.HasValue) {
						vline.LineWidth = lineWidth.Value;
					}
					control = vline;
					break;
				// List, Option and Radio controls all become plain labels with no text.
				case ReportControl.List:
					control = new XRLabel();
					break;
				case ReportControl.Option:
					control = new XRLabel();
					break;
				case ReportControl.Radio:
					control = new XRLabel();
					break;
			}
			// Each given coordinate is scaled by integer division, so a left of 1250 becomes 125.
			// Missing ones keep the control default or are measured below.
			if (at.left.HasValue) {
				control.Left = at.left.Value / 10;
			}
			if (at.top.HasValue) {
				control.Top = at.top.Value / 10;
			}
			if (at.width.HasValue) {
				control.Width = at.width.Value / 10;
			}
			if (at.height.HasValue) {
				control.Height = at.height.Value / 10;
			}
			// Decimal alignment maps to MiddleRight, the same as Right. Without an alignment,
			// numeric or scientific pictures align right and everything else aligns left.
			if (alignment.HasValue) {
				switch (alignment.Value) {
					case Alignment.Left:
						control.TextAlignment = TextAlignment.MiddleLeft;
						break;
					case Alignment.Center:
						control.TextAlignment = TextAlignment.MiddleCenter;
						break;
					case Alignment.Right:
						control.TextAlignment = TextAlignment.MiddleRight;
						break;
					case Alignment.Decimal:
						control.TextAlignment = TextAlignment.MiddleRight;
						break;
				}
			} else {
				if (Clarion.ClaString.IsNumericPicture(picture) || Clarion.ClaString.IsScientificPicture(picture)) {
					control.TextAlignment = TextAlignment.MiddleRight;
				} else {
					control.TextAlignment = TextAlignment.MiddleLeft;
				}
			}
			// Transparent overrides both colors. Otherwise color is used before backgroundColor.
			if (transparent) {
				control.BackColor = Color.Transparent;
			} else if (color.HasValue) {
				control.BackColor = ColorTranslator.FromWin32((int)color);
			} else if (backgroundColor.HasValue) {
				control.BackColor = ColorTranslator.FromWin32((int)backgroundColor);
			}
			control.Font = fontInfo.ToFont();
			// For text-like controls missing a width or height, the missing dimension is measured
			// from the text, or from the sample text of the picture when there is no text. It is
			// measured in the printing system's page unit and rounded up, so 52.3 becomes 53.
			// Dimensions already given stay as set.
			switch(controlType) {
				case ReportControl.String:
				case ReportControl.Text:
				case ReportControl.Option:
				case ReportControl.Radio:
				case ReportControl.CheckBox:
					if (at.width.HasValue == false || at.height.HasValue == false) {
						string txt = null;
						if (string.IsNullOrEmpty(text) == false) {
							txt = text;
						} else if (string.IsNullOrEmpty(picture) == false) {
							txt = PictureEditor.GetPictureText(picture);
						}
						if (string.IsNullOrEmpty(txt) == false) {
							SizeF size = ((IPrintingSystemContext)m_report.PrintingSystem).Measurer.MeasureString(txt, control.Font, m_report.PrintingSystem.Graph.PageUnit);
							if (at.width.HasValue == false) {
								control.Width = Convert.ToInt32(Math.Ceiling(size.Width));
							}
							if (at.height.HasValue == false) {
								control.Height = Convert.ToInt32(Math.Ceiling(size.Height));
							}
						}
					}
					break;
			}
			if (fontInfo.Color.HasValue) {
				control.ForeColor = ColorTranslator.FromWin32((int)fontInfo.Color);
			}

			// A group box is added to the enclosing parent before it becomes the parent, so it is
			// nested there and its children go inside it.
			m_parentControl.Controls.Add(control);
			if (groupControl != null) {
				m_parentStack.Push(m_parentControl);
				m_parentControl = groupControl;
			}

			// Several controls can share one Use name; all of them are kept in the list and all
			// get bound. Tag is overwritten with the picture, which may be null.
			if (!string.IsNullOrEmpty(use)) {
				IList<XRControl> controls;
				if (!m_bindings.TryGetValue(use, out controls)) {
					controls = new List<XRControl>();
					m_bindings.Add(use, controls);
				}
				control.Tag = picture;
				controls.Add(control);
			}
		}

		/// <summary>
		/// Gives the report named by label a DataSet, named after the label, whose schema comes
		/// from a DynFileAdapter over the primary file and the joins collected since the last view.
		/// An unknown label returns early and leaves m_joins for the next view.
		/// </summary>
		public void OnViewParsed(string label, string primaryFilename, string filter, string range, string order, string key, bool opt)
		{
			if (m_reports == null) return;
			XtraReport report;
			if (m_reports.TryGetValue(label, out report) == false) return;
			
			RWViewDescriptor descr = new RWViewDescriptor();
            descr.File = primaryFilename;

			//Make a view of joins
			if (m_joins != null && m_joins.Count > 0) {
				// Each top-level join gets the view descriptor as its parent, and FillFiles
				// resolves keys and field labels through its whole subtree.
				foreach (RWJoin join in m_joins) {
					join.Parent = descr;
					FillFiles(join);
				}
			}
			descr.Joins = m_joins;
			// Reset so the next view starts without joins.
			m_joins = null;

			// Files are located in the dictionary's folder, or in the old library's folder when
			// there is no dictionary name.
			string directory = Path.GetDirectoryName(string.IsNullOrEmpty(m_dictFileName) ? m_oldLibFileName : m_dictFileName);

			descr.FillFiles(m_dictFile, m_dictFileName, directory);
			descr.Filter = filter;
			descr.Order = order;
			// The adapter's own filter and order stay empty because the descriptor carries them.
			// Its single "Table" mapping matches DataMember "Table" and the "Table." prefix used
			// by the column bindings.
			DynFileAdapter tableAdapter = new DynFileAdapter
            {
			    ConcurrencyCheck = false,
			    Filter = string.Empty,
			    NoMemo = false,
			    Order = string.Empty,
			    DeleteCommand = null,
			    InsertCommand = null,
			    SelectCommand = null,
			    UpdateCommand = null,
			    ViewDescriptor = descr,
			    TableMappings =
			    {
			        new System.Data.Common.DataTableMapping("Table", "Table", new System.Data.Common.DataColumnMapping[0]),
			    }
			
			};
			try {
				DataSet dataSet = new DataSet(label);
				tableAdapter.FillSchema(dataSet, SchemaType.Mapped);

				report.DataAdapter = tableAdapter;
				report.DataSource = dataSet;
				report.DataMember = "Table";
				IDesignerHost designerHost;
				// The host is always present here, because OnReportParsing adds a host whenever it
				// adds a report under the same label.
				m_designerHosts.TryGetValue(label, out designerHost);
				designerHost.Container.Add(dataSet);
            } catch (Exception) {
                throw;
			}
		}

		/// <summary>
		/// Pushes a new join. If a join is already open, that join becomes the parent and receives
		/// the new one as a child, so nested join sections form a tree.
		/// </summary>
		public void OnJoinParsing(string fileName, string joinExpression, string keyName, string[] linkFields, JoinKind? joinKind, bool child)
		{
			RWJoin join = new RWJoin();
			join.File = fileName;
			join.JoinExpression = joinExpression;
			join.Key = keyName;
			join.Fields = linkFields;
			join.Joins = new List<RWJoin>();
			if (m_joinStack != null && m_joinStack.Count > 0) {
				join.Parent = m_joinStack.Peek();
				if (join.Parent != null && join.Parent is RWJoin) {
				    RWJoin currentParent = (RWJoin)join.Parent;
				    currentParent.Joins.Add(join);
				}
			}
			if (m_joinStack == null) {
				m_joinStack = new Stack<RWJoin>();
			}
			m_joinStack.Push(join);
		}

		/// <summary>
		/// Only joins popped from an empty stack are top-level joins kept in m_joins. With A
		/// containing B, B pops while A is still open and stays only as A's child; A then pops and
		/// is added.
		/// </summary>
		public void OnJoinParsed()
		{
			RWJoin join = m_joinStack.Pop();
			if (m_joinStack.Count == 0) {
				if (m_joins == null) {
					m_joins = new List<RWJoin>();
				}
				m_joins.Add(join);
			}
		}

		/// <summary>
		/// Runs only when building a new dictionary. It starts a DDFile for fileLabel unless a
		/// table with that label already exists, in which case no table is created. Threaded is set
		/// true whatever the thread flag is, and driver options are emptied.
		/// </summary>
		public void OnFileParsing(string fileLabel, string pre, bool create, bool hide, bool reclaim, bool encrypt, bool oem, 
			bool bindable, bool thread, string owner, string driver, string driverString,
			string driverDll, string driverText, string name, string description) 
		{
			if (m_createNewDict == false) return;
			if (m_dictFile.Tables.Find(fileLabel) != null) {
				return;
			}

			m_dictFile.IsDirty = true;
			m_currentTable = new DDFile(m_dictFile);
			
			m_currentTable.Label = fileLabel;
			m_currentTable.Prefix = pre;
			m_currentTable.Create = create;
			m_currentTable.DriverOptions = "";
			m_currentTable.FullPathName = name;
			m_currentTable.OwnerName = owner;
			m_currentTable.FileDriver = FileDriver.Instance(driver, false);
			m_currentTable.Threaded = true;
			m_currentTable.Reclaim = reclaim;
			m_currentTable.OEM = oem;
			m_currentTable.Encrypt = encrypt;
			m_currentTable.Description = description;

			// The insert position is the table count plus one, so with three tables the new one
			// goes at 4. The table is then added to the list.
			m_currentTable.Insert(m_dictFile.Tables.Count + 1);
			m_dictFile.Tables.Add(m_currentTable);
		}

		/// <summary>
		/// A memo is appended to the current table directly, not to any open group. Its type is
		/// MEMO or BLOB, matched case-insensitively; any other text keeps the MEMO type from the
		/// constructor.
		/// </summary>
		public void OnMemoParsed(string label, int? size, string prompt, string header, bool binary, string type)
		{
			if (m_createNewDict) {
				DDField field = new DDField(m_currentTable, DdFieldType.MEMO);
				field.Label = label;
				field.Binary = binary;
				field.ColumnHeading = header;
				if (size != null) {
					field.Characters = (uint)size.Value;
				}
				field.PromptText = prompt;
				if (string.Equals(type, "MEMO", StringComparison.OrdinalIgnoreCase)) {
					field.DataType = DdFieldType.MEMO;
				} else if (string.Equals(type, "BLOB", StringComparison.OrdinalIgnoreCase)) {
					field.DataType = DdFieldType.BLOB;
				}
				field.Insert(m_currentTable.Fields.Count + 1);
				m_currentTable.AddField(field);
			}
		}

		/// <summary>
		/// An index with an empty field list is recorded as a DynamicIndex. Like OnKeyParsed, this
		/// only records the key; OnFileParsed turns it into a DDKey once the whole file has been
		/// parsed.
		/// </summary>
		public void OnIndexParsed(string label, string name, bool dup, bool hide, bool nocase, bool opt, bool primary, List<string> fields)
		{
			if (m_createNewDict) {
				if (m_keys == null) {
					m_keys = new List<KeyDescriptor>();
				}
				if (fields.Count == 0) {
					m_keys.Add(new KeyDescriptor(label, name, dup, hide, nocase, opt, primary, KeyType.DynamicIndex, fields));
				} else {
					m_keys.Add(new KeyDescriptor(label, name, dup, hide, nocase, opt, primary, KeyType.Index, fields));
				}
			}
		}

		public void OnKeyParsed(string label, string name, bool dup, bool hide, bool nocase, bool opt, bool primary, List<string> fields)
		{
			if (m_createNewDict) {
				if (m_keys == null) {
					m_keys = new List<KeyDescriptor>();
				}
				m_keys.Add(new KeyDescriptor(label, name, dup, hide, nocase, opt, primary, KeyType.Key, fields));
			}
		}

		public void OnRecordParsing()
		{
		}

		public void OnGroupParsing(string label, string prompt, string header, string over)
		{
			if (m_createNewDict == false) return;
			// With table prefix "CUS", an over value of "CUS:Name" becomes "Name"; values without
			// that prefix are left as they are.
			string overPrefix = m_currentTable.Prefix + ":";
			if (over != null && over.StartsWith(overPrefix)) {
				over = over.Substring(overPrefix.Length);
			}
			DDContainerField parentContainer = null;
			if (m_fieldStack.Count > 0) {
				parentContainer = m_fieldStack.Peek();
			}
			DDContainerField field;
			IFieldContainer container;
			// A top-level group wraps a new GROUP field of the table. A nested group wraps the
			// innermost open group. In both cases the field is appended to that container and
			// pushed, so the fields that follow go inside it.
			if (parentContainer == null) {
				DDField containerField = new DDField(m_currentTable, DdFieldType.GROUP);
				containerField.Label = label;
				field = new DDContainerField(containerField);
				container = m_currentTable;
			} else {
				field = new DDContainerField(parentContainer);
				container = parentContainer;
			}
			field.Label = label;
			field.PromptText = prompt;
			field.ColumnHeading = header;
			field.Insert(container.Fields.Count + 1);
			container.AddField(field);
			m_fieldStack.Push(field);
		}

		/// <summary>
		/// Maps the parser's field type to the dictionary type and appends the field to the
		/// innermost open group, or to the table when no group is open.
		/// </summary>
		public void OnFieldParsed(string label, FieldType fieldType, int? size, int? places, string name,
			string picture, string reportPicture, bool binary, bool hide, string pre, string link, string over, string prompt,
			string header, int? dim, string description)
		{
			if (m_createNewDict == false) return;
			string overPrefix = m_currentTable.Prefix + ":";
			if (over != null && over.StartsWith(overPrefix)) {
				over = over.Substring(overPrefix.Length);
			}
			// Field types that are not mapped stay Undefined.
			DdFieldType type = DdFieldType.Undefined;
			switch (fieldType) {
				case FieldType.Bfloat4:
					type = DdFieldType.BFLOAT4;
					break;
				case FieldType.Bfloat8:
					type = DdFieldType.BFLOAT8;
					break;
				case FieldType.Blob:
					type = DdFieldType.BLOB;
					break;
				case FieldType.Byte:
					type = DdFieldType.BYTE;
					break;
				case FieldType.Cstring:
					type = DdFieldType.CSTRING;
					break;
				case FieldType.Date:
					type = DdFieldType.DATE;
					break;
				case FieldType.Decimal:
					type = DdFieldType.DECIMAL;
					break;
				case FieldType.Group:
					type = DdFieldType.GROUP;
					break;
				case FieldType.Long:
					type = DdFieldType.LONG;
					break;
				case FieldType.Memo:
					type = DdFieldType.MEMO;
					break;
				case FieldType.Pdecimal:
					type = DdFieldType.PDECIMAL;
					break;
				case FieldType.Pstring:
					type = DdFieldType.PSTRING;
					break;
				case FieldType.Real:
					type = DdFieldType.REAL;
					break;
				case FieldType.Short:
					type = DdFieldType.SHORT;
					break;
				case FieldType.Sreal:
					type = DdFieldType.SREAL;
					break;
				case FieldType.String:
					type = DdFieldType.STRING;
					break;
				case FieldType.Time:
					type = DdFieldType.TIME;
					break;
				case FieldType.Ulong:
					type = DdFieldType.ULONG;
					break;
				case FieldType.Ushort:
					type = DdFieldType.USHORT;
					break;
			}
			DDContainerField parentContainer = null;
			if (m_fieldStack.Count > 0) {
				parentContainer = m_fieldStack.Peek();
			}
			DDField field;
			IFieldContainer container;
			if (parentContainer == null) {
				// The field is created with the same container that it is then added to, so its
				// owner and its position match.
				field = new DDField(m_currentTable, type);
				container = m_currentTable;
			} else {
				field = new DDField(parentContainer, type);
				container = parentContainer;
			}

			field.Label = label;
			if (size != null) {
				field.Characters = (uint)size.Value;
			}
			if (places != null) {
				field.Places = (ushort)places.Value;
			}
			field.ColumnHeading = header;
			// The report picture replaces ScreenPicture only when it is non-empty; the plain
			// picture always becomes RowPicture.
			if (!string.IsNullOrEmpty(reportPicture))
			{
				field.ScreenPicture = reportPicture;
			}
		   field.RowPicture = picture;
			field.Binary = binary;
			field.Description = description;
			field.Insert(container.Fields.Count + 1);
			container.AddField(field);
		}

		/// <summary>
		/// This pops only when building a dictionary, to mirror OnGroupParsing, which pushes
		/// nothing otherwise.
		/// </summary>
		public void OnGroupParsed()
		{
			if (m_createNewDict) {
				m_fieldStack.Pop();
			}
		}

		public void OnRecordParsed()
		{
		}

		/// <summary>
		/// Turns every recorded key of the current table into a DDKey. Case-sensitive unless
		/// nocase, excluded when opt, unique unless dup; primary keys are also auto-numbered. On a
		/// missing field or a failed Insert, the recorded keys and the current table are dropped
		/// and the error is thrown. After success both are reset for the next file.
		/// </summary>
		public void OnFileParsed()
		{
			if (m_createNewDict == false) return;
			if (m_keys != null) {
				foreach (KeyDescriptor keyDescr in m_keys) {
					DDKey key = new DDKey(m_currentTable);
					key.Label = keyDescr.Label;
					key.AttributeCase = !keyDescr.NoCase;
					key.AttributeExclude = keyDescr.Opt;
					key.AttributePrimary = keyDescr.Primary;
					if (keyDescr.Primary) {
						key.AttributeAutoNum = true;
					}
					key.AttributeUnique = !keyDescr.Dup;
					key.KeyType = keyDescr.Type;
					m_currentTable.Keys.Add(key);
					foreach (string component in keyDescr.Fields) {
						DDKeyComponent keyComponent = new DDKeyComponent(key);
						string fieldName;
						// A "+" or "-" prefix sets the direction and is stripped with surrounding
						// spaces, so "-Date" gives field "Date", descending; a name without a
						// prefix sorts ascending.
						if (component.StartsWith("+", StringComparison.OrdinalIgnoreCase)) {
							fieldName = component.Substring(1).Trim();
							keyComponent.Sort = SortDirectionType.Ascending;
						} else if (component.StartsWith("-", StringComparison.OrdinalIgnoreCase)) {
							fieldName = component.Substring(1).Trim();
							keyComponent.Sort = SortDirectionType.Descending;
						} else {
							fieldName = component;
							keyComponent.Sort = SortDirectionType.Ascending;
						}
						// The field is looked up across the whole dictionary, not only the current
						// table.
						keyComponent.Field = m_dictFile.Find(fieldName) as DorbeVo.DataDictionary.DDField;
						if (keyComponent.Field == null) {
							m_keys.Clear();
							m_currentTable = null;
							throw new Exception("Field name: " + fieldName + " not found.");
						}
						key.KeyComponents.Add(keyComponent);
					}
					try {
						key.Insert(m_currentTable.Keys.Count+1);
					} catch (Exception ex) {
						m_keys.Clear();
						m_currentTable = null;
						throw ex;
					}
				}
				m_keys.Clear();
			}
			m_currentTable = null;
		}

		/// <summary>
		/// Adds a relation to the new dictionary. ManyToOne is first turned into OneToMany by
		/// swapping every pair of sides, so a ManyToOne from Orders to Customer becomes Customer as
		/// parent and Orders as child.
		/// </summary>
		public void OnRelationParsed(string label, RelationKind relType, string fileLabel, string fileKey, IList<RelationFieldMap> fileFieldMap,
			string relFileLabel, string relFileKey, IList<RelationFieldMap> relFileFieldMap)
		{
			if (m_createNewDict == false) return;

			DDRelation relation = new DDRelation(m_dictFile);
			m_dictFile.AddRelation(relation);
			relation.ParentMappings.RemoveAll();
			relation.ChildMappings.RemoveAll();

			if (relType == RelationKind.ManyToOne) {
				relType = RelationKind.OneToMany;
				string tmp = fileLabel;
				fileLabel = relFileLabel;
				relFileLabel = tmp;
				tmp = fileKey;
				fileKey = relFileKey;
				relFileKey = tmp;
				IList<RelationFieldMap> tmpList = fileFieldMap;
				fileFieldMap = relFileFieldMap;
				relFileFieldMap = tmpList;
			}
				
			if (relType == RelationKind.OneToMany) {
				DDFile parentFile = m_dictFile.FindTable(fileLabel);
				DDKey parentKey = null;
				if (!string.IsNullOrEmpty(fileKey) && parentFile != null) {
					parentKey = parentFile.DeepFind(fileKey, DictionaryItemType.Key) as DDKey;
				}

				DDFile childFile = m_dictFile.FindTable(relFileLabel);
				DDKey childKey = null;
				if (!string.IsNullOrEmpty(relFileKey) && childFile != null) {
					childKey = childFile.DeepFind(relFileKey, DictionaryItemType.Key) as DDKey;
				}

				// Sides and mappings are set only if at least one key resolved; otherwise the
				// relation is inserted without them.
				if (parentKey != null || childKey != null) {
					relation.ParentFile = parentFile;
					relation.ParentKey = parentKey;
					relation.ChildFile = childFile;
					relation.ChildKey = childKey;
					relation.ParentMappings.RemoveAll();
					relation.ChildMappings.RemoveAll();

					if (childKey != null) {
						// For each map, the child field named RelFileField is matched against the
						// child key's components. The first component using it is paired with the
						// parent field named FileField, and maps whose field is not in the key
						// produce nothing.
						foreach (RelationFieldMap fieldMap in fileFieldMap) {
							DDField relFileField = childFile.DeepFind(fieldMap.RelFileField, DictionaryItemType.Field) as DDField;
							foreach (DDKeyComponent component in childKey.KeyComponents) {
								if (component.Field == relFileField) {
									DDField fileField = null;
									if (fieldMap.FileField != null && parentFile != null) {
										fileField = parentFile.DeepFind(fieldMap.FileField, DictionaryItemType.Field) as DDField;
									}
									DDRelationMapping map = new DDRelationMapping(relation, 
										System.Guid.NewGuid(), parentFile, childFile, component, fileField, false);
									relation.ChildMappings.Add(map);
									break;
								}
							}
						}
					}
					if (parentKey != null) {
						// This mirrors the child loop for the parent key, with the files passed in
						// the opposite order and the last flag true.
						foreach (RelationFieldMap fieldMap in relFileFieldMap) {
							DDField fileField = parentFile.DeepFind(fieldMap.RelFileField, DictionaryItemType.Field) as DDField;
							foreach (DDKeyComponent component in parentKey.KeyComponents) {
								if (component.Field == fileField) {
									DDField relFileField = null;
									if (fieldMap.FileField != null && childFile != null) {
										relFileField = childFile.DeepFind(fieldMap.FileField, DictionaryItemType.Field) as DDField;
									}
									DDRelationMapping map = new DDRelationMapping(relation, 
										System.Guid.NewGuid(), childFile, parentFile, component, relFileField, true);
									relation.ParentMappings.Add(map);
									break;
								}
							}
						}
					}
				}
			}
			// Any exception from Insert is caught and dropped, so parsing continues; the relation
			// stays in the list it was added to by AddRelation.
			try {
				relation.Insert(m_dictFile.CountOfRelations);
			}
			catch {
			}
		}
		
		/// <summary>
		/// Saves every parsed report into the library file. Without a given name, the old library
		/// name is used with the converter's default extension. Each report is named by its label
		/// with colons replaced, so "Sales:Q1" becomes "Sales_Q1".
		/// </summary>
		public void OnParseFinished()
		{
			if (m_reports != null) {
			    if (string.IsNullOrEmpty(m_newLibFileName)) {
			       m_newLibFileName = Path.ChangeExtension(m_oldLibFileName, Converter.DefaultLibraryExt);
			    }

				m_library.Save(m_newLibFileName);

				foreach (KeyValuePair<string, XtraReport> item in m_reports) {
					string repName = item.Key.Replace(':', '_');
					item.Value.Name = repName;
					m_library.AddReport(item.Value);
				}
				m_library.Save(m_newLibFileName);
			}
		}

		/// <summary>
		/// A repeated label throws from Dictionary.Add; the totals dictionary compares keys
		/// case-sensitively, unlike formula and runtime fields.
		/// </summary>
		public void OnTotalFieldParsed(string label, string picture, string use, AggregateFunction agrFunc, bool pageNo, string description, bool page, string tally, string reset)
		{
			if (m_totalFields == null) {
				m_totalFields = new Dictionary<string, TotalDescriptor>();
			}
			m_totalFields.Add(label, new TotalDescriptor(label, picture, use, agrFunc, pageNo, description, page, tally, reset));
		}

		public void OnFormulaFieldParsed(string label, string picture, string valueExpr, string ifExpr, string thenExpr, string elseExpr, string description)
		{
			// Formula labels compare case-insensitively, matching the comparer of m_bindings used
			// when they are resolved.
			if (m_calcFields == null) {
				m_calcFields = new Dictionary<string, CalcFieldDescriptor>(StringComparer.OrdinalIgnoreCase);
			}
			m_calcFields.Add(label, new CalcFieldDescriptor(label, picture, valueExpr, ifExpr, thenExpr, elseExpr, description));
		}

		public void OnRuntimeFieldParsed(string label, string picture, string promptMessage, string validationFormula, string errorMessage, string defValue, bool required, string description)
		{
			//parameters
			if (m_reportParams == null) {
				// Runtime field labels become report parameters in OnReportParsed; a repeated
				// label, in any case, throws.
				m_reportParams = new Dictionary<string, ParamDescriptor>(StringComparer.OrdinalIgnoreCase);
			}
			m_reportParams.Add(label, new ParamDescriptor(label, picture, promptMessage, validationFormula, errorMessage, defValue, required, description));
		}

		/// <summary>
		/// Restores the parent saved when the Group control was parsed, so the controls after the
		/// group attach outside it.
		/// </summary>
		public void OnControlGroupParsed()
		{
			m_parentControl = m_parentStack.Pop();
		}

		public void OnSourceParsed(string name)
		{
		}

		public void OnPathParsed(string filename, string path)
		{
		}

		/// <summary>
		/// Adds an external variable or function to the library. The dll text is split at its first
		/// "|", so "lib.dll|Func" gives path "lib.dll" and entry point "Func". Without a bar the
		/// whole text is the entry point and the path stays empty.
		/// </summary>
		public void OnExternalParsed(string label, int argNum, string dll, string description)
		{
			string fileName = "";
			string entryPoint = "";
			if ((dll != null) && (dll.Length > 0))
			{
				int pos = dll.IndexOf('|');
				if (pos == -1)
				{
					entryPoint = dll;
				} else {
					fileName = dll.Substring(0, pos);
					entryPoint = dll.Substring(pos + 1);
				}
			}
			// Both "%X%" and "%x%" in the path become "x"; other casings are left as they are.
			fileName = fileName.Replace("%X%", "x");
			fileName = fileName.Replace("%x%", "x");
			// A negative count marks a variable whose length is the count negated, so -4 gives
			// length 4. Zero or more makes a function with that many parameters.
			if (argNum < 0) {
				ClaExternalVariable variable = new ClaExternalVariable();
				variable.Length = -argNum;
				variable.EntryPoint = entryPoint;
				variable.Path = fileName;
				variable.Name = label;
				variable.Description = description;
				m_library.Externals.Add(variable);
			} else {
				ClaExternalFunction function = new ClaExternalFunction();
				function.ParametersCount = argNum;
				function.EntryPoint = entryPoint;
				function.Path = fileName;
				function.Name = label;
				function.Description = description;
				m_library.Externals.Add(function);
			}
		}


		#endregion

		#region IDisposable Members
		/// <summary>
		/// Saves a newly built dictionary before raising DataDictionaryUserClosed, then drops the
		/// reports and disposes every designer host that implements IDisposable.
		/// </summary>
		public void Dispose()
		{
			if (m_createNewDict) {
				m_dictFile.Save();
			}
			if (DataDictionaryUserClosed != null) {
				DataDictionaryUserClosed(this, EventArgs.Empty);
			}
			if (m_reports != null) {
				m_reports.Clear();
				m_reports = null;
			}
			if (m_designerHosts != null) {
				foreach (IDesignerHost dh in m_designerHosts.Values) {
					var disposableDesignerHost = dh as IDisposable;
					if (disposableDesignerHost != null)
						disposableDesignerHost.Dispose();
				}
				m_designerHosts.Clear();
				m_designerHosts = null;
			}
		}
		#endregion

		#region private classes delcarations
		/// <summary>
		/// Holds a key or index read from the file until OnFileParsed builds the DDKey. Fields
		/// wraps the list passed in, so later changes to that list show through it.
		/// </summary>
		private class KeyDescriptor 
		{
			private string m_label;
			private string m_name;
			private bool m_dup;
			private bool m_hide;
			private bool m_noCase;
			private bool m_opt;
			private bool m_primary;
			private KeyType m_type;
			private ReadOnlyCollection<string> m_fields;

			public KeyDescriptor(string label, string name, bool dup, bool hide, bool nocase, bool opt, bool primary,
				KeyType type, IList<string> fields) {
				m_label = label;
				m_name = name;
				m_dup = dup;
				m_hide = hide;
				m_noCase = nocase;
				m_opt = opt;
				m_primary = primary;
				m_type = type;
				m_fields = new ReadOnlyCollection<string>(fields);
			}

			public string Label
			{
				get { return m_label; }
			}

			public string Name
			{
				get { return m_name; }
			}

			public bool Dup
			{
				get { return m_dup; }
			}

			public bool Hide
			{
				get { return m_hide; }
			}

			public bool NoCase
			{
				get { return m_noCase; }
			}

			public bool Opt
			{
				get { return m_opt; }
			}

			public bool Primary
			{
				get { return m_primary; }
			}

			public KeyType Type 
			{
				get { return m_type; }
			}

			public ReadOnlyCollection<string> Fields
			{
				get { return m_fields; }
			}
		}

		/// <summary>
		/// Holds a formula field until OnReportParsed turns it into a calculated field; only the
		/// expression parts are read there.
		/// </summary>
		private class CalcFieldDescriptor
		{
			private string m_label;
			private string m_picture;
			private string m_valueExpr;
			private string m_ifExpr;
			private string m_thenExpr;
			private string m_elseExpr;
			private string m_description;
			public CalcFieldDescriptor(string label, string picture, string valueExpr, string ifExpr, string thenExpr,
				string elseExpr, string description)
			{
				m_label = label;
				m_picture = picture;
				m_valueExpr = valueExpr;
				m_ifExpr = ifExpr;
				m_thenExpr = thenExpr;
				m_elseExpr = elseExpr;
				m_description = description;
			}

			public string Label
			{
				get { return m_label; }
			}

			public string Picture
			{
				get { return m_picture; }
			}

			public string ValueExpression
			{
				get { return m_valueExpr; }
			}

			public string IfExpression
			{
				get { return m_ifExpr; }
			}

			public string ThenExpression
			{
				get { return m_thenExpr; }
			}

			public string ElseExpression
			{
				get { return m_elseExpr; }
			}

			public string Description
			{
				get { return m_description; }
			}
		}

		/// <summary>
		/// Holds a runtime field until OnReportParsed turns it into a parameter; only PromptMessage
		/// and DefValue are read there.
		/// </summary>
		private class ParamDescriptor
		{
			private string m_label;
			private string m_picture;
			private string m_promptMessage;
			private string m_validationFormula;
			private string m_errorMessage;
			private string m_defValue;
			private bool m_required;
			private string m_description;
			public ParamDescriptor(string label, string picture, string promptMessage, string validationFormula,
				string errorMessage, string defValue, bool required, string description) {
				m_label = label;
				m_picture = picture;
				m_promptMessage = promptMessage;
				m_validationFormula = validationFormula;
				m_errorMessage = errorMessage;
				m_defValue = defValue;
				m_required = required;
				m_description = description;
			}

			public string Label
			{
				get { return m_label; }
			}

			public string Picture
			{
				get { return m_picture; }
			}

			public string PromptMessage
			{
				get { return m_promptMessage; }
			}

			public string ValidationFormula
			{
				get { return m_validationFormula; }
			}

			public string ErrorMessage
			{
				get { return m_errorMessage; }
			}

			public string DefValue
			{
				get { return m_defValue; }
			}

			public bool Required
			{
				get { return m_required; }
			}

			public string Description
			{
				get { return m_description; }
			}
		}

		/// <summary>
		/// Holds a total field until OnReportParsed binds it. Unlike the other descriptors its
		/// properties are settable, and AggregateFunction, Use, Page and Reset are the ones read.
		/// </summary>
		private class TotalDescriptor
		{
			private string m_label;
			private string m_picture;
			private string m_use;
			private AggregateFunction m_agrFunc;
			private bool m_pageNo;
			private string m_description;
			private bool m_page;
			private string m_tally;
			private string m_reset;

			public TotalDescriptor(string label, string picture, string use, AggregateFunction agrFunc, bool pageNo, string description, bool page, string tally, string reset) {
				m_label = label;
				m_picture = picture;
				m_use = use;
				m_agrFunc = agrFunc;
				m_pageNo = pageNo;
				m_description = description;
				m_page = page;
				m_tally = tally;
				m_reset = reset;
			}

			public string Label
			{
				get { return m_label; }
				set { m_label = value; }
			}

			public string Picture
			{
				get { return m_picture; }
				set { m_picture = value; }
			}

			public string Use
			{
				get { return m_use; }
				set { m_use = value; }
			}

			public AggregateFunction AggregateFunction
			{
				get { return m_agrFunc; }
				set { m_agrFunc = value; }
			}

			public bool PageNo
			{
				get { return m_pageNo; }
				set { m_pageNo = value; }
			}

			public string Description
			{
				get { return m_description; }
				set { m_description = value; }
			}

			public bool Page
			{
				get { return m_page; }
				set { m_page = value; }
			}

			public string Tally
			{
				get { return m_tally; }
				set { m_tally = value; }
			}

			public string Reset
			{
				get { return m_reset; }
				set { m_reset = value; }
			}
		}
		#endregion

		#region private methods
		/// <summary>
		/// For a join with no join expression, it looks up the Key name in the dictionary. If
		/// found, it replaces Key with the key's label, File with its table's Name, and each
		/// resolvable field name in place with its label. It then recurses into every child join
		/// whether or not the key was found.
		/// </summary>
		private void FillFiles(RWJoin join)
		{
			if (string.IsNullOrEmpty(join.JoinExpression)) {
				DDKey key = m_dictFile.Find(join.Key) as DDKey;
				if (key != null) {
					join.Key = key.Label;
					join.File = key.ParentTable.Name;
					for (int i = 0; i < join.Fields.Length; i++) {
						DDField field = m_dictFile.Find(join.Fields[i]) as DDField;
						if (field != null) {
							join.Fields[i] = field.Label;
						}
					}
				}
			}
			foreach (RWJoin childJoin in join.Joins) {
				FillFiles(childJoin);
			}
		}

		#endregion

		#region private fields
		private string m_oldLibFileName;
		private string m_dictFileName;
		private IDictionary<string, XtraReport> m_reports;
		private IDictionary<string, IDesignerHost> m_designerHosts;
		private IDictionary<string, CalcFieldDescriptor> m_calcFields;
		private IDictionary<string, ParamDescriptor> m_reportParams;
		private IDictionary<string, TotalDescriptor> m_totalFields;
		/// <summary>
		/// Pending controls per Use name for the current report; OnReportParsed removes each name
		/// once a parameter, formula or total has bound it.
		/// </summary>
		private IDictionary<string, IList<XRControl>> m_bindings;
		/// <summary>
		/// Keys and indexes of the current file, waiting for OnFileParsed.
		/// </summary>
		private IList<KeyDescriptor> m_keys;
		
		private XtraReport m_report = null;
		/// <summary>
		/// The band or group box that new controls are added to.
		/// </summary>
		private XRControl m_parentControl;
		/// <summary>
		/// Parents saved when a Group control becomes the parent; OnControlGroupParsed pops one.
		/// </summary>
		private Stack<XRControl> m_parentStack;
		private DetailBand m_detailBand;
		/// <summary>
		/// Group headers held back so OnReportParsed can add them in reverse order.
		/// </summary>
		private Stack<GroupBand> m_groupBandStack;
		private DevExpress.XtraReports.UI.ReportLibrary m_library;
		private string m_newLibFileName;

		private bool m_createNewDict;
		/// <summary>
		/// Joins still open while nested join sections are parsed.
		/// </summary>
		private Stack<RWJoin> m_joinStack;
		/// <summary>
		/// Top-level joins waiting for the next OnViewParsed.
		/// </summary>
		private List<RWJoin> m_joins;
		/// <summary>
		/// The table that field, memo, group and key callbacks write into; it is set to null by
		/// OnFileParsed.
		/// </summary>
		private DDFile m_currentTable;
		/// <summary>
		/// Open GROUP fields, innermost on top; new fields go into the top one.
		/// </summary>
		private Stack<DDContainerField> m_fieldStack;
		private DDDataDictionary m_dictFile;
		#endregion
	}
}
