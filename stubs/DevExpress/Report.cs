// Stand-in for the report model of the report library (DevExpress.XtraReports.UI): controls and
// bands as plain objects, a report laid out as XML, and a report library file holding named report
// layouts. A report prints as lines, one for each printed band, on pages as the bands' heights
// fill them, into text, CSV, HTML, RTF, MHT, an XML spreadsheet, PDF or an image; its rows come
// from its DataSource (filled first by its DataAdapter when it has one), sorted by the detail
// band's sort fields and filtered by FilterString (a report expression, read by the project's
// expression evaluator, naming the row's columns, the calculated fields, evaluated the same way,
// and the report's parameters). A bound value prints by its format (a language picture through
// the runtime's FORMAT), a summary over the rows its running takes, a page info the page number.
// Only the members the project calls are here.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Shape;
using DevExpress.XtraReports.Parameters;

namespace DevExpress.XtraReports.UI
{
    [AttributeUsage(AttributeTargets.Field)]
    public class BandTypeAttribute : Attribute
    {
        public BandTypeAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; private set; }
    }

    public class XRControl : Component, IBrickOwner
    {
        XRControlCollection controls;
        XRBindingCollection bindings;

        public XRControl()
        {
            controls = new XRControlCollection(this);
            bindings = new XRBindingCollection(this);
        }

        public string Name { get; set; }
        public virtual string Text { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public object Tag { get; set; }
        public Font Font { get; set; }
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        /// <summary>
        /// Fixed here at hundredths of an inch. In the library, a control's Dpi follows the
        /// report's unit, so a report measured in tenths of a millimeter gives another value.
        /// </summary>
        public float Dpi { get { return GraphicsDpi.HundredthsOfAnInch; } }
        public virtual TextAlignment TextAlignment { get; set; }
        public virtual bool WordWrap { get; set; }
        public virtual bool CanGrow { get; set; }
        /// <summary>
        /// False for every control in this stub, bands included, and Controls.Add does not check
        /// it. In the library, a band or a panel can hold child controls and reports true.
        /// </summary>
        public virtual bool CanHaveChildren { get { return false; } }
        protected virtual bool NeedCalcContainerHeight { get { return false; } }

        /// <summary>The printed form of the control with its children's bricks inside.</summary>
        protected virtual VisualBrick CreateBrick(VisualBrick[] childrenBricks)
        {
            VisualBrick brick = new VisualBrick(this);
            brick.Bricks.AddRange(childrenBricks);
            return brick;
        }

        public XRControl Parent { get; internal set; }
        public XRControlCollection Controls { get { return controls; } }
        public XRBindingCollection DataBindings { get { return bindings; } }

        public XtraReport Report
        {
            get
            {
                XRControl c = this;
                while (c != null && !(c is XtraReport))
                    c = c.Parent;
                return (XtraReport)c;
            }
        }
    }

    public class XRControlCollection : Collection<XRControl>
    {
        readonly XRControl owner;

        public XRControlCollection(XRControl owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, XRControl item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
        }
    }

    /// <summary>
    /// This stub has five functions. The library's SummaryFunc has more, such as Median and
    /// RecordNumber, and this stub cannot print them.
    /// </summary>
    public enum SummaryFunc
    {
        Sum,
        Avg,
        Count,
        Min,
        Max
    }

    public class XRSummary
    {
        /// <summary>The methods of a summary whose bodies a script may give.</summary>
        public class EventMethods
        {
        }

        public SummaryFunc Func { get; set; }
        public string FormatString { get; set; }
        public SummaryRunning Running { get; set; }
    }

    public class XRLabel : XRControl
    {
        readonly XRSummary summary = new XRSummary();

        public XRSummary Summary { get { return summary; } }
    }

    public class XRCheckBox : XRControl
    {
    }

    /// <summary>Prints the page number.</summary>
    public class XRPageInfo : XRControl
    {
    }

    public class XRShape : XRControl
    {
        public ShapeBase Shape { get; set; }
        public int Angle { get; set; }
        public int LineWidth { get; set; }
    }

    public class XRPictureBox : XRControl
    {
        public string ImageUrl { get; set; }
        public ImageSizeMode Sizing { get; set; }
    }

    public class CalculatedField : Component
    {
        public XtraReport Report { get; internal set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Expression { get; set; }
        public object DataSource { get; set; }
        public string DataMember { get; set; }
    }

    public class CalculatedFieldCollection : Collection<CalculatedField>
    {
        readonly XtraReport owner;

        public CalculatedFieldCollection(XtraReport owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, CalculatedField item)
        {
            item.Report = owner;
            base.InsertItem(index, item);
        }
    }

    public class XRBinding
    {
        public XRControl Control { get; internal set; }

        public XRBinding(string propertyName, object dataSource, string dataMember, string formatString)
        {
            PropertyName = propertyName;
            DataSource = dataSource;
            DataMember = dataMember;
            FormatString = formatString;
        }

        public XRBinding(Parameter parameter, string propertyName, string formatString)
        {
            Parameter = parameter;
            PropertyName = propertyName;
            FormatString = formatString;
        }

        public string PropertyName { get; set; }
        public object DataSource { get; set; }
        public string DataMember { get; set; }
        public string FormatString { get; set; }
        public Parameter Parameter { get; set; }
    }

    public class XRBindingCollection : Collection<XRBinding>
    {
        readonly XRControl owner;

        public XRBindingCollection(XRControl owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, XRBinding item)
        {
            item.Control = owner;
            base.InsertItem(index, item);
        }

        public void Add(string propertyName, object dataSource, string dataMember, string formatString)
        {
            Add(new XRBinding(propertyName, dataSource, dataMember, formatString));
        }

        public XRBinding this[string propertyName]
        {
            get
            {
                foreach (XRBinding b in this)
                    if (b.PropertyName == propertyName)
                        return b;
                return null;
            }
        }
    }

    public abstract class Band : XRControl
    {
        public abstract BandKind BandKind { get; }
    }

    public class TopMarginBand : Band { public override BandKind BandKind { get { return BandKind.TopMargin; } } }
    public class BottomMarginBand : Band { public override BandKind BandKind { get { return BandKind.BottomMargin; } } }
    public class PageHeaderBand : Band { public override BandKind BandKind { get { return BandKind.PageHeader; } } }
    public class PageFooterBand : Band { public override BandKind BandKind { get { return BandKind.PageFooter; } } }
    public class ReportHeaderBand : Band { public override BandKind BandKind { get { return BandKind.ReportHeader; } } }
    public class ReportFooterBand : Band { public override BandKind BandKind { get { return BandKind.ReportFooter; } } }
    public abstract class GroupBand : Band
    {
    }

    public class GroupFooterBand : GroupBand { public override BandKind BandKind { get { return BandKind.GroupFooter; } } }
    public class DetailReportBand : Band { public override BandKind BandKind { get { return BandKind.DetailReport; } } }

    public class DetailBand : Band
    {
        readonly GroupFieldCollection sortFields = new GroupFieldCollection();

        public override BandKind BandKind { get { return BandKind.Detail; } }
        public GroupFieldCollection SortFields { get { return sortFields; } }
    }

    public class GroupHeaderBand : GroupBand
    {
        readonly GroupFieldCollection groupFields = new GroupFieldCollection();

        public override BandKind BandKind { get { return BandKind.GroupHeader; } }
        public GroupFieldCollection GroupFields { get { return groupFields; } }
    }

    public class GroupField
    {
        public GroupField()
        {
        }

        public GroupField(string fieldName)
        {
            FieldName = fieldName;
        }

        public string FieldName { get; set; }
        public XRColumnSortOrder SortOrder { get; set; }
    }

    public class GroupFieldCollection : Collection<GroupField>
    {
    }

    public class BandCollection : Collection<Band>
    {
        readonly XRControl owner;

        public BandCollection(XRControl owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, Band item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
        }

        public Band this[BandKind kind]
        {
            get
            {
                foreach (Band b in this)
                    if (b.BandKind == kind)
                        return b;
                return null;
            }
        }
    }

    public class XtraReportBase : XRControl
    {
        readonly BandCollection bands;

        public XtraReportBase()
        {
            bands = new BandCollection(this);
        }

        public BandCollection Bands { get { return bands; } }
        public object DataSource { get; set; }
        public string DataMember { get; set; }
        public object DataAdapter { get; set; }
    }

    public class XtraReport : XtraReportBase
    {
        readonly ParameterCollection parameters = new ParameterCollection();
        readonly ExportOptions exportOptions = new ExportOptions();

        readonly CalculatedFieldCollection calculatedFields;
        readonly PrintingSystem printingSystem = new PrintingSystem();

        public XtraReport()
        {
            calculatedFields = new CalculatedFieldCollection(this);
            Margins = new Margins(100, 100, 100, 100);
            PaperKind = PaperKind.Letter;
            PageWidth = 850;
            PageHeight = 1100;
        }

        public Margins Margins { get; set; }

        // the sizes of the kinds of paper 1 to 41 (Letter to German legal fanfold), width and height in hundredths of an inch
        static readonly int[] PaperSizes = { 850, 1100, 850, 1100, 1100, 1700, 1700, 1100, 850, 1400, 550, 850, 725, 1050, 1169, 1654, 827, 1169, 827, 1169,
            583, 827, 984, 1394, 717, 1012, 850, 1300, 846, 1083, 1000, 1400, 1100, 1700, 850, 1100, 388, 888, 413, 950, 450, 1038, 475, 1100, 500, 1150,
            1700, 2200, 2200, 3400, 3400, 4400, 433, 866, 638, 902, 1276, 1803, 902, 1276, 449, 638, 449, 902, 984, 1390, 693, 984, 693, 492, 433, 906,
            388, 750, 363, 650, 1488, 1100, 850, 1200, 850, 1300 };
        PaperKind paperKind;
        bool landscape;

        /// <summary>A kind of paper gives the page its size, turned when the page is landscape.</summary>
        public PaperKind PaperKind
        {
            get { return paperKind; }
            set
            {
                paperKind = value;
                int k = (int)value - 1;
                if (k >= 0 && k < PaperSizes.Length / 2)
                {
                    PageWidth = PaperSizes[2 * k + (landscape ? 1 : 0)];
                    PageHeight = PaperSizes[2 * k + (landscape ? 0 : 1)];
                }
            }
        }

        /// <summary>A landscape page turns the paper: its width and height change places.</summary>
        public bool Landscape
        {
            get { return landscape; }
            set
            {
                if (value != landscape)
                {
                    int width = PageWidth;
                    PageWidth = PageHeight;
                    PageHeight = width;
                }
                landscape = value;
            }
        }

        public int PageWidth { get; set; }
        public int PageHeight { get; set; }
        public CalculatedFieldCollection CalculatedFields { get { return calculatedFields; } }
        public PrintingSystem PrintingSystem { get { return printingSystem; } }
        public ParameterCollection Parameters { get { return parameters; } }
        public string FilterString { get; set; }
        public ReportLibrary Library { get; set; }
        public ExportOptions ExportOptions { get { return exportOptions; } }
        public ScriptLanguage ScriptLanguage { get; set; }

        internal ScriptLanguage GetScriptLanguage()
        {
            return ScriptLanguage;
        }

        #region layout
        /// <summary>
        /// Writes this stub's own XML with only the members below. The library's layout file also
        /// keeps a control's other properties (font, colors, alignment, shape, image), so those are
        /// lost here on a round trip through FromStream.
        /// </summary>
        public void SaveLayout(Stream stream)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter w = XmlWriter.Create(stream, settings))
            {
                w.WriteStartElement("XtraReport");
                w.WriteAttributeString("Name", Name ?? "");
                w.WriteAttributeString("FilterString", FilterString ?? "");
                w.WriteAttributeString("DataMember", DataMember ?? "");
                w.WriteAttributeString("PaperKind", PaperKind.ToString());
                w.WriteAttributeString("Landscape", Landscape.ToString());
                w.WriteAttributeString("Page", string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5}", PageWidth, PageHeight, Margins.Left, Margins.Right, Margins.Top, Margins.Bottom));
                foreach (Parameter p in parameters)
                {
                    w.WriteStartElement("Parameter");
                    w.WriteAttributeString("Name", p.Name ?? "");
                    w.WriteAttributeString("Type", p.ParameterType.ToString());
                    w.WriteAttributeString("Description", p.Description ?? "");
                    w.WriteAttributeString("Visible", p.Visible.ToString());
                    w.WriteAttributeString("Value", Convert.ToString(p.Value, CultureInfo.InvariantCulture));
                    w.WriteEndElement();
                }
                foreach (CalculatedField f in calculatedFields)
                {
                    w.WriteStartElement("CalculatedField");
                    w.WriteAttributeString("Name", f.Name ?? "");
                    w.WriteAttributeString("DisplayName", f.DisplayName ?? "");
                    w.WriteAttributeString("Expression", f.Expression ?? "");
                    w.WriteAttributeString("DataMember", f.DataMember ?? "");
                    w.WriteEndElement();
                }
                foreach (Band b in Bands)
                    WriteControl(w, b);
                DataSet ds = DataSource as DataSet;
                if (ds != null)
                {
                    w.WriteStartElement("DataSource");
                    ds.WriteXml(w, XmlWriteMode.WriteSchema);
                    w.WriteEndElement();
                }
                if (DataAdapter != null)
                {
                    // the adapter's type and its properties that are written as text
                    w.WriteStartElement("DataAdapter");
                    w.WriteAttributeString("Type", DataAdapter.GetType().AssemblyQualifiedName);
                    foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(DataAdapter))
                        if (!pd.IsReadOnly && pd.Converter.CanConvertFrom(typeof(string)) && pd.Converter.CanConvertTo(typeof(string)))
                        {
                            w.WriteStartElement("Property");
                            w.WriteAttributeString("Name", pd.Name);
                            w.WriteAttributeString("Value", pd.Converter.ConvertToInvariantString(pd.GetValue(DataAdapter)) ?? "");
                            w.WriteEndElement();
                        }
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
        }

        static void WriteControl(XmlWriter w, XRControl c)
        {
            w.WriteStartElement("Control");
            w.WriteAttributeString("Type", c.GetType().Name);
            w.WriteAttributeString("Name", c.Name ?? "");
            w.WriteAttributeString("Text", c.Text ?? "");
            w.WriteAttributeString("Bounds", string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", c.Left, c.Top, c.Width, c.Height));
            GroupFieldCollection fields = c is DetailBand ? ((DetailBand)c).SortFields : c is GroupHeaderBand ? ((GroupHeaderBand)c).GroupFields : null;
            if (fields != null)
                foreach (GroupField f in fields)
                {
                    w.WriteStartElement("Field");
                    w.WriteAttributeString("Name", f.FieldName ?? "");
                    w.WriteAttributeString("Order", f.SortOrder.ToString());
                    w.WriteEndElement();
                }
            XRLabel label = c as XRLabel;
            if (label != null && label.Summary.Running != SummaryRunning.None)
            {
                w.WriteStartElement("Summary");
                w.WriteAttributeString("Func", label.Summary.Func.ToString());
                w.WriteAttributeString("Running", label.Summary.Running.ToString());
                w.WriteAttributeString("Format", label.Summary.FormatString ?? "");
                w.WriteEndElement();
            }
            foreach (XRBinding b in c.DataBindings)
            {
                w.WriteStartElement("Binding");
                w.WriteAttributeString("Property", b.PropertyName ?? "");
                if (b.Parameter != null)
                    w.WriteAttributeString("Parameter", b.Parameter.Name ?? "");
                else
                    w.WriteAttributeString("DataMember", b.DataMember ?? "");
                w.WriteAttributeString("Format", b.FormatString ?? "");
                w.WriteEndElement();
            }
            foreach (XRControl child in c.Controls)
                WriteControl(w, child);
            w.WriteEndElement();
        }

        /// <summary>Reads a report written by SaveLayout.</summary>
        public static XtraReport FromStream(Stream stream, bool loadState)
        {
            // loadState is not read here, and only XML in the shape SaveLayout writes is accepted.
            // The library's FromStream reads its own layout files.
            XmlDocument doc = new XmlDocument();
            doc.Load(stream);
            XmlElement root = doc.DocumentElement;
            XtraReport report = new XtraReport();
            report.Name = root.GetAttribute("Name");
            report.FilterString = root.GetAttribute("FilterString");
            report.DataMember = root.GetAttribute("DataMember");
            report.landscape = root.GetAttribute("Landscape") == bool.TrueString;
            report.PaperKind = (PaperKind)Enum.Parse(typeof(PaperKind), root.GetAttribute("PaperKind"));
            int[] page = Array.ConvertAll(root.GetAttribute("Page").Split(','), delegate(string n) { return int.Parse(n, CultureInfo.InvariantCulture); });
            report.PageWidth = page[0];
            report.PageHeight = page[1];
            report.Margins = new Margins(page[2], page[3], page[4], page[5]);
            foreach (XmlElement e in root.SelectNodes("Parameter"))
            {
                Parameter p = new Parameter();
                p.Name = e.GetAttribute("Name");
                p.ParameterType = (ParameterType)Enum.Parse(typeof(ParameterType), e.GetAttribute("Type"));
                p.Description = e.GetAttribute("Description");
                p.Visible = bool.Parse(e.GetAttribute("Visible"));
                // Here the value is read back as text, whatever the parameter's type. The library
                // restores a saved parameter value as a value of the parameter's type.
                p.Value = e.GetAttribute("Value");
                report.Parameters.Add(p);
            }
            XmlElement data = (XmlElement)root.SelectSingleNode("DataSource");
            if (data != null)
            {
                DataSet ds = new DataSet();
                using (XmlReader r = new XmlNodeReader(data.FirstChild))
                    ds.ReadXml(r, XmlReadMode.ReadSchema);
                report.DataSource = ds;
            }
            XmlElement adapter = (XmlElement)root.SelectSingleNode("DataAdapter");
            if (adapter != null)
            {
                report.DataAdapter = Activator.CreateInstance(Type.GetType(adapter.GetAttribute("Type"), true));
                PropertyDescriptorCollection props = TypeDescriptor.GetProperties(report.DataAdapter);
                foreach (XmlElement e in adapter.SelectNodes("Property"))
                {
                    PropertyDescriptor pd = props[e.GetAttribute("Name")];
                    pd.SetValue(report.DataAdapter, pd.Converter.ConvertFromInvariantString(e.GetAttribute("Value")));
                }
            }
            foreach (XmlElement e in root.SelectNodes("CalculatedField"))
            {
                CalculatedField f = new CalculatedField();
                f.Name = e.GetAttribute("Name");
                f.DisplayName = e.GetAttribute("DisplayName");
                f.Expression = e.GetAttribute("Expression");
                f.DataSource = report.DataSource;
                f.DataMember = e.GetAttribute("DataMember");
                report.CalculatedFields.Add(f);
            }
            foreach (XmlElement e in root.SelectNodes("Control"))
                report.Bands.Add((Band)ReadControl(e, report));
            return report;
        }

        static XRControl ReadControl(XmlElement e, XtraReport report)
        {
            Type type = typeof(XRControl).Assembly.GetType("DevExpress.XtraReports.UI." + e.GetAttribute("Type"), true);
            XRControl c = (XRControl)Activator.CreateInstance(type);
            c.Name = e.GetAttribute("Name");
            c.Text = e.GetAttribute("Text");
            string[] bounds = e.GetAttribute("Bounds").Split(',');
            c.Left = int.Parse(bounds[0], CultureInfo.InvariantCulture);
            c.Top = int.Parse(bounds[1], CultureInfo.InvariantCulture);
            c.Width = int.Parse(bounds[2], CultureInfo.InvariantCulture);
            c.Height = int.Parse(bounds[3], CultureInfo.InvariantCulture);
            foreach (XmlElement f in e.SelectNodes("Field"))
            {
                GroupField gf = new GroupField(f.GetAttribute("Name"));
                gf.SortOrder = (XRColumnSortOrder)Enum.Parse(typeof(XRColumnSortOrder), f.GetAttribute("Order"));
                if (c is DetailBand)
                    ((DetailBand)c).SortFields.Add(gf);
                else
                    ((GroupHeaderBand)c).GroupFields.Add(gf);
            }
            XmlElement summary = (XmlElement)e.SelectSingleNode("Summary");
            if (summary != null)
            {
                XRSummary sum = ((XRLabel)c).Summary;
                sum.Func = (SummaryFunc)Enum.Parse(typeof(SummaryFunc), summary.GetAttribute("Func"));
                sum.Running = (SummaryRunning)Enum.Parse(typeof(SummaryRunning), summary.GetAttribute("Running"));
                sum.FormatString = summary.GetAttribute("Format");
            }
            foreach (XmlElement b in e.SelectNodes("Binding"))
            {
                if (b.HasAttribute("Parameter"))
                    c.DataBindings.Add(new XRBinding(report.Parameters[b.GetAttribute("Parameter")], b.GetAttribute("Property"), b.GetAttribute("Format")));
                else
                    c.DataBindings.Add(b.GetAttribute("Property"), null, b.GetAttribute("DataMember"), b.GetAttribute("Format"));
            }
            foreach (XmlElement child in e.SelectNodes("Control"))
                c.Controls.Add(ReadControl(child, report));
            return c;
        }
        #endregion

        #region printing
        /// <summary>
        /// The printed document: for each printed band, the texts of its controls from left to
        /// right. Report header, page header, then for each row the group header when the group
        /// changes and the detail, then group footer, report footer and page footer. A band that
        /// does not fit on the page (its height less the margins and the page footer) goes on a new
        /// page, after the page footer, a page break (null) and the page header. A report with a
        /// data adapter reads its data set through it first. Each page starts with the top margin band.
        /// </summary>
        public List<string[]> CreateDocument()
        {
            // The library's CreateDocument returns nothing and builds laid-out pages in the
            // report's PrintingSystem. This one returns text lines and leaves PrintingSystem
            // untouched, so controls' positions, fonts and colors never reach the output.
            IDataAdapter adapter = DataAdapter as IDataAdapter;
            DataSet data = DataSource as DataSet;
            if (adapter != null && data != null)
            {
                data.Clear();
                adapter.Fill(data);
            }
            DetailBand detail = (DetailBand)Bands[BandKind.Detail];
            // Only the first group header band and the first group footer band are used. The
            // library nests any number of group header bands, each with its own footer.
            GroupHeaderBand groupHeader = (GroupHeaderBand)Bands[BandKind.GroupHeader];
            Printing p = new Printing();
            p.Rows = GetRows(detail, groupHeader, out p.Properties);
            // Bottom margin bands and detail report bands are never printed here. The library
            // prints the bottom margin band on every page and runs each detail report band over
            // its own data.
            PrintBand(p, Bands[BandKind.TopMargin]);
            PrintBand(p, Bands[BandKind.ReportHeader]);
            AddBand(p, Bands[BandKind.PageHeader]);
            p.HeaderHeight = p.Used;
            for (p.Row = 0; p.Row < p.Rows.Count; p.Row++)
            {
                if (groupHeader != null && (p.Row == 0 || GroupKey(groupHeader, p.Rows[p.Row]) != GroupKey(groupHeader, p.Rows[p.Row - 1])))
                {
                    if (p.Row > 0)
                    {
                        p.Row--;
                        AddBand(p, Bands[BandKind.GroupFooter]);
                        p.Row++;
                    }
                    p.GroupStart = p.Row;
                    for (p.GroupEnd = p.Row + 1; p.GroupEnd < p.Rows.Count && GroupKey(groupHeader, p.Rows[p.GroupEnd]) == GroupKey(groupHeader, p.Rows[p.Row]); p.GroupEnd++)
                    {
                    }
                    AddBand(p, groupHeader);
                }
                AddBand(p, detail);
            }
            p.Row = p.Rows.Count - 1;
            if (groupHeader != null && p.Rows.Count > 0)
                AddBand(p, Bands[BandKind.GroupFooter]);
            AddBand(p, Bands[BandKind.ReportFooter]);
            PrintBand(p, Bands[BandKind.PageFooter]);
            return p.Lines;
        }

        /// <summary>
        /// A document being printed: its rows and what names them, the current row (the first before
        /// any is printed), the rows whose detail is printed, the group and the page.
        /// </summary>
        class Printing
        {
            public List<string[]> Lines = new List<string[]>();
            public List<DataRowView> Rows;
            public PropertyDescriptorCollection Properties;
            public int Row, Done, GroupStart, GroupEnd, Page = 1, PageStart, Used, HeaderHeight;
        }

        static string GroupKey(GroupHeaderBand band, DataRowView row)
        {
            StringBuilder sb = new StringBuilder();
            foreach (GroupField f in band.GroupFields)
                sb.Append(Convert.ToString(row[f.FieldName], CultureInfo.InvariantCulture)).Append('\u0001');
            return sb.ToString();
        }

        List<DataRowView> GetRows(DetailBand detail, GroupHeaderBand groupHeader, out PropertyDescriptorCollection properties)
        {
            List<DataRowView> rows = new List<DataRowView>();
            properties = null;
            DataTable table = DataSource as DataTable;
            DataSet ds = DataSource as DataSet;
            if (ds != null && ds.Tables.Count > 0)
                table = string.IsNullOrEmpty(DataMember) ? ds.Tables[0] : ds.Tables[DataMember];
            if (table == null || detail == null)
                return rows;
            DataView view = new DataView(table);
            List<string> sort = new List<string>();
            if (groupHeader != null)
                foreach (GroupField f in groupHeader.GroupFields)
                    sort.Add(SortItem(f));
            foreach (GroupField f in detail.SortFields)
                sort.Add(SortItem(f));
            view.Sort = string.Join(", ", sort.ToArray());
            properties = GetItemProperties(view);
            ClaExpressionEvaluator filter = null;
            if (!string.IsNullOrEmpty(FilterString))
            {
                filter = new ClaExpressionEvaluator(properties, FilterString);
                filter.Report = this;
            }
            foreach (DataRowView row in view)
                if (filter == null || filter.Fit(row))
                    rows.Add(row);
            return rows;
        }

        /// <summary>
        /// What an expression or a binding of the report may name: the row's columns, the
        /// report's calculated fields and its parameters.
        /// </summary>
        PropertyDescriptorCollection GetItemProperties(DataView view)
        {
            List<PropertyDescriptor> list = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor pd in ((ITypedList)view).GetItemProperties(null))
                list.Add(pd);
            List<CalculatedFieldPropertyDescriptor> fields = new List<CalculatedFieldPropertyDescriptor>();
            foreach (CalculatedField f in calculatedFields)
                fields.Add(new CalculatedFieldPropertyDescriptor(f));
            list.AddRange(fields.ToArray());
            foreach (Parameter p in parameters)
                list.Add(new ParameterPropertyDescriptor(p));
            PropertyDescriptorCollection properties = new PropertyDescriptorCollection(list.ToArray());
            foreach (CalculatedFieldPropertyDescriptor f in fields)
                f.Properties = properties;
            return properties;
        }

        /// <summary>A parameter of the report as a property of every row: its value.</summary>
        class ParameterPropertyDescriptor : PropertyDescriptor
        {
            readonly Parameter parameter;

            public ParameterPropertyDescriptor(Parameter parameter)
                : base(parameter.Name, null)
            {
                this.parameter = parameter;
            }

            public override object GetValue(object component) { return parameter.Value; }
            public override void SetValue(object component, object value) { parameter.Value = value; }
            public override bool CanResetValue(object component) { return false; }
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) { return false; }
            public override bool IsReadOnly { get { return false; } }
            public override Type ComponentType { get { return typeof(DataRowView); } }
            public override Type PropertyType { get { return typeof(object); } }
        }

        /// <summary>A calculated field as a property of a row: its expression evaluated against the row.</summary>
        class CalculatedFieldPropertyDescriptor : PropertyDescriptor
        {
            readonly CalculatedField field;
            ClaExpressionEvaluator evaluator;

            public CalculatedFieldPropertyDescriptor(CalculatedField field)
                : base(field.Name, null)
            {
                this.field = field;
            }

            public PropertyDescriptorCollection Properties { get; set; }

            public override object GetValue(object component)
            {
                if (evaluator == null)
                {
                    evaluator = new ClaExpressionEvaluator(Properties, field.Expression);
                    evaluator.Report = field.Report;
                }
                return evaluator.Evaluate(component);
            }

            public override void SetValue(object component, object value) { throw new NotSupportedException(); }
            public override bool CanResetValue(object component) { return false; }
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) { return false; }
            public override bool IsReadOnly { get { return true; } }
            public override Type ComponentType { get { return typeof(DataRowView); } }
            public override Type PropertyType { get { return typeof(object); } }
        }

        static string SortItem(GroupField f)
        {
            // Any order other than Descending sorts ascending here. In the library, a field whose
            // SortOrder is None keeps the rows in their source order.
            return "[" + f.FieldName + "]" + (f.SortOrder == XRColumnSortOrder.Descending ? " DESC" : " ASC");
        }

        void AddBand(Printing p, Band band)
        {
            if (band == null)
                return;
            Band footer = Bands[BandKind.PageFooter];
            int room = PageHeight - Margins.Top - Margins.Bottom - (footer == null ? 0 : footer.Height);
            if (!(band is PageHeaderBand) && p.Used > p.HeaderHeight && p.Used + band.Height > room)
            {
                PrintBand(p, footer);
                p.Lines.Add(null);
                p.Page++;
                p.Used = 0;
                p.PageStart = p.Done;
                PrintBand(p, Bands[BandKind.TopMargin]);
                PrintBand(p, Bands[BandKind.PageHeader]);
                p.HeaderHeight = p.Used;
            }
            if (band is DetailBand)
                p.Done = p.Row + 1;
            PrintBand(p, band);
        }

        static void PrintBand(Printing p, Band band)
        {
            if (band == null)
                return;
            List<XRControl> controls = new List<XRControl>(band.Controls);
            controls.Sort(delegate(XRControl a, XRControl b) { return a.Top != b.Top ? a.Top.CompareTo(b.Top) : a.Left.CompareTo(b.Left); });
            List<string> texts = new List<string>();
            foreach (XRControl c in controls)
                texts.Add(GetText(p, band, c));
            p.Lines.Add(texts.ToArray());
            p.Used += band.Height;
        }

        /// <summary>
        /// A control's text: a page info prints the page number; a bound one its parameter, its
        /// summary or the value of the current row, formatted by the binding's format, where a
        /// language picture (@...) formats through the runtime's FORMAT.
        /// </summary>
        static string GetText(Printing p, Band band, XRControl c)
        {
            // Every page info prints the page number here. The library's XRPageInfo prints what
            // its PageInfo property asks for, such as "page of total", a date or the user name.
            if (c is XRPageInfo)
                return p.Page.ToString(CultureInfo.CurrentCulture);
            XRBinding b = c.DataBindings["Text"];
            // A shape, picture box or check box prints its Text here. The library draws the shape,
            // the image or the check mark.
            if (b == null)
                return c.Text ?? "";
            object value = null;
            string format = b.FormatString;
            if (b.Parameter != null)
                value = b.Parameter.Value;
            else if (p.Properties != null && !string.IsNullOrEmpty(b.DataMember))
            {
                PropertyDescriptor pd = p.Properties.Find(b.DataMember.Substring(b.DataMember.LastIndexOf('.') + 1), true);
                XRLabel label = c as XRLabel;
                if (pd != null && label != null && label.Summary.Running != SummaryRunning.None)
                {
                    value = Summarize(p, band, label.Summary, pd);
                    format = label.Summary.FormatString;
                }
                else if (pd != null && p.Row >= 0 && p.Row < p.Rows.Count)
                    value = pd.GetValue(p.Rows[p.Row]);
            }
            if (value == null || value == DBNull.Value)
                return "";
            if (!string.IsNullOrEmpty(format) && format[0] == '@')
                return Clarion.ClaFormat.Format(value, format);
            return string.IsNullOrEmpty(format) ? Convert.ToString(value, CultureInfo.CurrentCulture) : string.Format(CultureInfo.CurrentCulture, format, value);
        }

        /// <summary>
        /// A summary of a property over the rows its running takes: the page's printed so far, the
        /// report's so far, or the group's (all of it in a group header, so far in the group's
        /// detail and footer); a band outside the groups takes the report as its group, and the
        /// report header all the report's rows. Values that all read as numbers are summed and
        /// compared as numbers, others compared as text.
        /// </summary>
        static object Summarize(Printing p, Band band, XRSummary summary, PropertyDescriptor pd)
        {
            int first = 0, last = band is ReportHeaderBand ? p.Rows.Count : p.Done;
            if (summary.Running == SummaryRunning.Page)
                first = p.PageStart;
            else if (summary.Running == SummaryRunning.Group && band is GroupHeaderBand)
            {
                first = p.GroupStart;
                last = p.GroupEnd;
            }
            else if (summary.Running == SummaryRunning.Group && (band is GroupFooterBand || band is DetailBand))
                first = p.GroupStart;
            List<object> values = new List<object>();
            List<decimal> numbers = new List<decimal>();
            for (int i = first; i < last; i++)
            {
                object v = pd.GetValue(p.Rows[i]);
                if (v == null || v == DBNull.Value)
                    continue;
                values.Add(v);
                decimal d;
                if (decimal.TryParse(Convert.ToString(v, CultureInfo.InvariantCulture).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    numbers.Add(d);
            }
            if (summary.Func == SummaryFunc.Count)
                return values.Count;
            if (values.Count == 0)
                return null;
            bool numeric = numbers.Count == values.Count;
            decimal sum = 0;
            foreach (decimal d in numbers)
                sum += d;
            switch (summary.Func)
            {
                case SummaryFunc.Sum:
                    return sum;
                case SummaryFunc.Avg:
                    return sum / numbers.Count;
                default:
                    if (numeric)
                    {
                        numbers.Sort();
                        return summary.Func == SummaryFunc.Min ? numbers[0] : numbers[numbers.Count - 1];
                    }
                    List<string> texts = values.ConvertAll(delegate(object v) { return Convert.ToString(v, CultureInfo.CurrentCulture); });
                    texts.Sort(StringComparer.CurrentCulture);
                    return summary.Func == SummaryFunc.Min ? texts[0] : texts[texts.Count - 1];
            }
        }

        string ToText()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string[] line in CreateDocument())
                sb.AppendLine(line == null ? "\f" : string.Join(" ", line).TrimEnd());
            return sb.ToString();
        }

        /// <summary>
        /// The library's exports keep each page's layout. Every export in this stub writes only the
        /// printed lines, each band's texts in order.
        /// </summary>
        public void ExportToText(string path)
        {
            File.WriteAllText(path, ToText());
        }

        public void ExportToCsv(string path)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string[] line in CreateDocument().FindAll(delegate(string[] l) { return l != null; }))
            {
                string[] cells = new string[line.Length];
                for (int i = 0; i < line.Length; i++)
                    cells[i] = "\"" + line[i].Replace("\"", "\"\"") + "\"";
                sb.AppendLine(string.Join(",", cells));
            }
            File.WriteAllText(path, sb.ToString());
        }

        string ToHtml()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<html><head><meta charset=\"utf-8\"><title>").Append(System.Net.WebUtility.HtmlEncode(Name ?? "")).AppendLine("</title></head><body><table>");
            foreach (string[] line in CreateDocument().FindAll(delegate(string[] l) { return l != null; }))
            {
                sb.Append("<tr>");
                foreach (string cell in line)
                    sb.Append("<td>").Append(System.Net.WebUtility.HtmlEncode(cell)).Append("</td>");
                sb.AppendLine("</tr>");
            }
            sb.AppendLine("</table></body></html>");
            return sb.ToString();
        }

        public void ExportToHtml(string path)
        {
            File.WriteAllText(path, ToHtml(), Encoding.UTF8);
        }

        public void ExportToMht(string path)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("MIME-Version: 1.0");
            sb.AppendLine("Content-Type: multipart/related; boundary=\"report\"");
            sb.AppendLine();
            sb.AppendLine("--report");
            sb.AppendLine("Content-Type: text/html; charset=utf-8");
            sb.AppendLine();
            sb.Append(ToHtml());
            sb.AppendLine("--report--");
            File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
        }

        public void ExportToRtf(string path)
        {
            StringBuilder sb = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0 Courier New;}}\\f0\\fs20 ");
            foreach (string line in ToText().Split(new string[] { Environment.NewLine }, StringSplitOptions.None))
                sb.Append(line.Replace("\\", "\\\\").Replace("{", "\\{").Replace("}", "\\}")).Append("\\par ");
            sb.Append('}');
            // ASCII encoding turns any character outside ASCII into '?'. The library's RTF export
            // keeps such characters.
            File.WriteAllText(path, sb.ToString(), Encoding.ASCII);
        }

        /// <summary>
        /// Draws all pages as one image 850 pixels wide and reads only options.Format. The library
        /// also honors the options' resolution and export mode and can write an image for each
        /// page.
        /// </summary>
        public void ExportToImage(string path, ImageExportOptions options)
        {
            string[] lines = ToText().Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            using (Font font = new Font(FontFamily.GenericMonospace, 10))
            using (Bitmap bmp = new Bitmap(850, Math.Max(100, 20 * lines.Length + 40)))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    for (int i = 0; i < lines.Length; i++)
                        g.DrawString(lines[i], font, Brushes.Black, 20, 20 + 20 * i);
                }
                bmp.Save(path, options.Format);
            }
        }

        /// <summary>A worksheet in the XML spreadsheet format: a row for each printed band.</summary>
        public void ExportToXls(string path)
        {
            // Writes an XML spreadsheet with every cell as text. The library's ExportToXls writes
            // a binary Excel workbook in the older XLS format and keeps numbers as numbers.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            const string ns = "urn:schemas-microsoft-com:office:spreadsheet";
            using (XmlWriter w = XmlWriter.Create(path, settings))
            {
                w.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                w.WriteStartElement("Workbook", ns);
                w.WriteAttributeString("xmlns", "ss", null, ns);
                w.WriteStartElement("Worksheet", ns);
                w.WriteAttributeString("Name", ns, string.IsNullOrEmpty(Name) ? "Report" : Name);
                w.WriteStartElement("Table", ns);
                foreach (string[] line in CreateDocument().FindAll(delegate(string[] l) { return l != null; }))
                {
                    w.WriteStartElement("Row", ns);
                    foreach (string cell in line)
                    {
                        w.WriteStartElement("Cell", ns);
                        w.WriteStartElement("Data", ns);
                        w.WriteAttributeString("Type", ns, "String");
                        w.WriteString(cell);
                        w.WriteEndElement();
                        w.WriteEndElement();
                    }
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
            }
        }

        /// <summary>
        /// A PDF of the printed lines in Courier, a page for each page of the report (of at most the
        /// lines of 12 points its margins leave), on its paper, with the document options as its
        /// information (written uncompressed).
        /// </summary>
        public void ExportToPdf(string path)
        {
            // a page ends at a page break of the report or when its lines fill the room between the margins
            int pageRoom = (PageHeight - Margins.Top - Margins.Bottom) * 72 / 1200;
            List<List<string>> pageLines = new List<List<string>> { new List<string>() };
            foreach (string line in ToText().TrimEnd().Split(new string[] { Environment.NewLine }, StringSplitOptions.None))
            {
                if (line == "\f" || pageLines[pageLines.Count - 1].Count == pageRoom)
                    pageLines.Add(new List<string>());
                if (line != "\f")
                    pageLines[pageLines.Count - 1].Add(line);
            }
            int pages = pageLines.Count;
            List<string> objects = new List<string>();
            StringBuilder kids = new StringBuilder();
            for (int p = 0; p < pages; p++)
                kids.Append(5 + 2 * p).Append(" 0 R ");
            PdfDocumentOptions doc = exportOptions.Pdf.DocumentOptions;
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add("<< /Type /Pages /Kids [" + kids + "] /Count " + pages + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Courier >>");
            objects.Add("<< /Title " + PdfString(doc.Title) + " /Author " + PdfString(doc.Author) + " /Subject " + PdfString(doc.Subject) +
                " /Keywords " + PdfString(doc.Keywords) + " /Creator " + PdfString(doc.Application) + " >>");
            for (int p = 0; p < pages; p++)
            {
                StringBuilder content = new StringBuilder("BT /F1 10 Tf 12 TL " + Margins.Left * 72 / 100 + " " + ((PageHeight - Margins.Top) * 72 / 100 - 10) + " Td\n");
                foreach (string line in pageLines[p])
                    content.Append(PdfString(line)).Append(" Tj T*\n");
                content.Append("ET");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + PageWidth * 72 / 100 + " " + PageHeight * 72 / 100 + "] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (6 + 2 * p) + " 0 R >>");
                objects.Add("<< /Length " + Encoding.ASCII.GetByteCount(content.ToString()) + " >>\nstream\n" + content + "\nendstream");
            }
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(Encoding.ASCII.GetByteCount(pdf.ToString()));
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int xref = Encoding.ASCII.GetByteCount(pdf.ToString());
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objects.Count + 1).Append(" /Root 1 0 R /Info 4 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            File.WriteAllText(path, pdf.ToString(), Encoding.ASCII);
        }

        static string PdfString(string text)
        {
            StringBuilder sb = new StringBuilder("(");
            foreach (char ch in text ?? "")
            {
                if (ch == '(' || ch == ')' || ch == '\\')
                    sb.Append('\\');
                // Characters above 127 become '?', so non-ASCII text is lost in this PDF. The
                // library's PDF export embeds fonts and keeps such text.
                sb.Append(ch < 128 ? ch : '?');
            }
            return sb.Append(')').ToString();
        }

        /// <summary>The preview: the printed lines in a read-only window.</summary>
        public void ShowPreviewDialog()
        {
            // A plain read-only text window stands in here for the library's print preview. That
            // preview shows the laid-out pages with a toolbar for printing, zooming and exporting.
            using (Form form = new Form())
            using (TextBox box = new TextBox())
            {
                form.Text = "Preview - " + Name;
                form.ClientSize = new Size(800, 600);
                box.Multiline = true;
                box.ReadOnly = true;
                box.ScrollBars = ScrollBars.Both;
                box.Font = new Font(FontFamily.GenericMonospace, 10);
                box.Dock = DockStyle.Fill;
                box.Text = ToText();
                form.Controls.Add(box);
                form.ShowDialog();
            }
        }

        public void Print()
        {
            Print(null);
        }

        public void Print(string printerName)
        {
            using (PrintDocument doc = CreatePrintDocument())
            {
                if (!string.IsNullOrEmpty(printerName))
                    doc.PrinterSettings.PrinterName = printerName;
                doc.Print();
            }
        }

        public void PrintDialog()
        {
            using (PrintDocument doc = CreatePrintDocument())
            using (PrintDialog dlg = new PrintDialog())
            {
                dlg.Document = doc;
                if (dlg.ShowDialog() == DialogResult.OK)
                    doc.Print();
            }
        }

        PrintDocument CreatePrintDocument()
        {
            string text = ToText();
            PrintDocument doc = new PrintDocument();
            doc.DocumentName = Name;
            // A single PrintPage handler that never sets HasMorePages prints only one page, and
            // text below the margin bounds is cut off. The library prints each page of its
            // document.
            doc.PrintPage += delegate(object sender, PrintPageEventArgs e)
            {
                using (Font font = new Font(FontFamily.GenericMonospace, 10))
                    e.Graphics.DrawString(text, font, Brushes.Black, e.MarginBounds);
            };
            return doc;
        }
        #endregion
    }

    /// <summary>A named report layout kept in a report library.</summary>
    public class ReportLibraryItem
    {
        string name;

        public event EventHandler NameChanged;

        public string Name
        {
            get { return name; }
            set
            {
                if (name == value)
                    return;
                name = value;
                if (NameChanged != null)
                    NameChanged(this, EventArgs.Empty);
            }
        }

        public string Report { get; set; }
        public ReportLibrary Library { get; internal set; }
    }

    public class ReportLibraryItemCollection : Collection<ReportLibraryItem>
    {
        readonly ReportLibrary owner;

        public ReportLibraryItemCollection(ReportLibrary owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, ReportLibraryItem item)
        {
            item.Library = owner;
            base.InsertItem(index, item);
        }
    }

    /// <summary>
    /// A report library file: an XML list of named report layouts.
    /// </summary>
    public class ReportLibrary
    {
        readonly ReportLibraryItemCollection items;

        public ReportLibrary()
        {
            items = new ReportLibraryItemCollection(this);
        }

        public string FileName { get; set; }
        public ReportLibraryItemCollection LibraryItems { get { return items; } }

        readonly ClaExternalFunctionCollection externals = new ClaExternalFunctionCollection();

        /// <summary>The native functions and variables the library's reports may call.</summary>
        public ClaExternalFunctionCollection Externals { get { return externals; } }

        /// <summary>Adds the report's layout under the report's name.</summary>
        public ReportLibraryItem AddReport(XtraReport report)
        {
            MemoryStream ms = new MemoryStream();
            report.SaveLayout(ms);
            ReportLibraryItem item = new ReportLibraryItem();
            item.Name = report.Name;
            item.Report = Encoding.UTF8.GetString(ms.ToArray()).TrimStart('\uFEFF');
            items.Add(item);
            return item;
        }

        public void Save(string fileName)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter w = XmlWriter.Create(fileName, settings))
            {
                w.WriteStartElement("ReportLibrary");
                foreach (ClaExternalFunctionBase ext in externals)
                {
                    w.WriteStartElement("External");
                    w.WriteAttributeString("Name", ext.Name ?? "");
                    w.WriteAttributeString("Path", ext.Path ?? "");
                    w.WriteAttributeString("EntryPoint", ext.EntryPoint ?? "");
                    if (ext is ClaExternalVariable)
                        w.WriteAttributeString("Length", ((ClaExternalVariable)ext).Length.ToString(CultureInfo.InvariantCulture));
                    else
                        w.WriteAttributeString("Parameters", ((ClaExternalFunction)ext).ParametersCount.ToString(CultureInfo.InvariantCulture));
                    w.WriteEndElement();
                }
                foreach (ReportLibraryItem item in items)
                {
                    w.WriteStartElement("Report");
                    w.WriteAttributeString("Name", item.Name);
                    w.WriteString(item.Report);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            FileName = fileName;
        }

        public static ReportLibrary Load(string fileName, IWin32Window owner)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            ReportLibrary lib = new ReportLibrary();
            lib.FileName = fileName;
            foreach (XmlElement e in doc.DocumentElement.SelectNodes("External"))
            {
                ClaExternalFunctionBase ext;
                if (e.HasAttribute("Length"))
                    ext = new ClaExternalVariable { Length = int.Parse(e.GetAttribute("Length"), CultureInfo.InvariantCulture) };
                else
                    ext = new ClaExternalFunction { ParametersCount = int.Parse(e.GetAttribute("Parameters"), CultureInfo.InvariantCulture) };
                ext.Name = e.GetAttribute("Name");
                ext.Path = e.GetAttribute("Path");
                ext.EntryPoint = e.GetAttribute("EntryPoint");
                lib.Externals.Add(ext);
            }
            foreach (XmlElement e in doc.DocumentElement.SelectNodes("Report"))
            {
                ReportLibraryItem item = new ReportLibraryItem();
                item.Name = e.GetAttribute("Name");
                item.Report = e.InnerText;
                lib.LibraryItems.Add(item);
            }
            return lib;
        }
    }
}
