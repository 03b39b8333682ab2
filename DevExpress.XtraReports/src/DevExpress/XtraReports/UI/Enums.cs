/*
 * Declares the option enumerations that report code reads for bands, page layout, grouping,
 * summaries, printing of Windows controls and designer windows. Some are flag sets whose members
 * combine with bitwise OR; the rest are plain single choices. They hold no state and need no call
 * order, so their values and their order are the whole contract.
 */
using System;
using System.ComponentModel;
using DevExpress.Utils.Design;
namespace DevExpress.XtraReports.UI
{
    /// <summary>
    /// Each kind is its own power of two, so kinds combine with bitwise OR: PageHeader | PageFooter
    /// is 2 | 256 = 258, and None (0) is the empty set. Each kind also carries a BandType attribute
    /// naming its band class.
    /// </summary>
    [Flags]
    public enum BandKind
    {
        None = 0,
        [BandType(typeof(TopMarginBand))]
        TopMargin = 1,
        [BandType(typeof(PageHeaderBand))]
        PageHeader = 2,
        [BandType(typeof(ReportHeaderBand))]
        ReportHeader = 4,
        [BandType(typeof(GroupHeaderBand))]
        GroupHeader = 8,
        [BandType(typeof(DetailBand))]
        Detail = 16,
        [BandType(typeof(DetailReportBand))]
        DetailReport = 32,
        [BandType(typeof(GroupFooterBand))]
        GroupFooter = 64,
        [BandType(typeof(ReportFooterBand))]
        ReportFooter = 128,
        [BandType(typeof(PageFooterBand))]
        PageFooter = 256,
        [BandType(typeof(BottomMarginBand))]
        BottomMargin = 512
    }
    internal enum BandReorderDirection
    {
        Up,
        Down
    }
    /// <summary>
    /// These two attributes tie the enum to EnumTypeConverter through System.ComponentModel and to
    /// a resource lookup keyed "PropertyNamesRes"; most enums below carry the same pair.
    /// </summary>
    [ResourceFinder(typeof(ResFinder), "PropertyNamesRes")]
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ChartImageType
    {
        Metafile,
        Bitmap
    }
    [TypeConverter(typeof(EnumTypeConverter))]
    [ResourceFinder(typeof(ResFinder), "PropertyNamesRes")]
    public enum ColumnDirection
    {
        DownThenAcross,
        AcrossThenDown
    }
    /// <summary>
    /// No member is zero, so a value of 0 selects no window, and all three windows together are 1 |
    /// 2 | 4 = 7.
    /// </summary>
    [Flags]
    public enum DesignWindowType
    {
        ReportExplorer = 1,
        FieldList = 2,
        PropertyGrid = 4
    }
    /// <summary>
    /// Members take implicit values from their order, with None as 0 and Boolean as 7, so inserting
    /// or reordering members changes the numbers behind existing names.
    /// </summary>
    [ResourceFinder(typeof(ResFinder), "PropertyNamesRes")]
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum FieldType
    {
        None,
        String,
        DateTime,
        Int32,
        Float,
        Double,
        Decimal,
        Boolean
    }
    [ResourceFinder(typeof(ResFinder), "PropertyNamesRes")]
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum GroupFooterUnion
    {
        None,
        WithLastDetail
    }
    [ResourceFinder(typeof(ResFinder), "PropertyNamesRes")]
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum GroupUnion
    {
        None,
        WholePage,
        WithFirstDetail
    }
    [ResourceFinder(typeof(ResFinder), "PropertyNamesRes")]
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum MultiColumnMode
    {
        None,
        UseColumnCount,
        UseColumnWidth
    }
    [TypeConverter(typeof(EnumTypeConverter))]
    [ResourceFinder(typeof(ResFinder), "PropertyNamesRes")]
    public enum PageBreak
    {
        None,
        BeforeBand,
        AfterBand
    }
    [TypeConverter(typeof(EnumTypeConverter))]
    [ResourceFinder(typeof(ResFinder), "PropertyNamesRes")]
    public enum ReportUnit
    {
        HundredthsOfAnInch,
        TenthsOfAMillimeter
    }
    /// <summary>
    /// The byte base type keeps each value in one byte, with Before as 0 and After as 1.
    /// </summary>
    internal enum Side : byte
    {
        Before,
        After
    }
    [ResourceFinder(typeof(ResFinder), "PropertyNamesRes")]
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum SummaryRunning
    {
        None,
        Group,
        Report,
        Page
    }
    [TypeConverter(typeof(EnumTypeConverter))]
    [ResourceFinder(typeof(ResFinder), "PropertyNamesRes")]
    public enum ValueSuppressType
    {
        Leave,
        Suppress,
        SuppressAndShrink
    }
    [ResourceFinder(typeof(ResFinder), "PropertyNamesRes")]
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum WinControlDrawMethod
    {
        UseWMPaint,
        UseWMPrint,
        UseWMPaintRecursive,
        UseWMPrintRecursive
    }
    [TypeConverter(typeof(EnumTypeConverter))]
    [ResourceFinder(typeof(ResFinder), "PropertyNamesRes")]
    public enum WinControlImageType
    {
        Metafile,
        Bitmap
    }
    [ResourceFinder(typeof(ResFinder), "PropertyNamesRes")]
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum WinControlPrintMode
    {
        Default,
        AsImage,
        AsBricks
    }
    /// <summary>
    /// Sides combine with bitwise OR: Top | Left is 1 | 4 = 5, and all four sides give 15.
    /// </summary>
    [Serializable]
    [Flags]
    public enum XRBorderSide
    {
        None = 0,
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8
    }
    /// <summary>
    /// Numbering starts at 1, so the zero default of a field of this type matches neither member.
    /// </summary>
    [ResourceFinder(typeof(ResFinder), "PropertyNamesRes")]
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum XRColumnSortOrder
    {
        Ascending = 1,
        Descending = 2
    }
    [ResourceFinder(typeof(ResFinder), "PropertyNamesRes")]
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum XRDockStyle
    {
        None,
        Top,
        Bottom,
        Fill
    }
    public enum XRRichTextStreamType
    {
        RtfText,
        PlainText
    }
}
