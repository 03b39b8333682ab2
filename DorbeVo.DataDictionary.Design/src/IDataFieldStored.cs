/*
 * Writable stored form of a field: most attributes that IField reads are here with setters, while
 * Id cannot be set. Contained fields come through an IDataFieldList, so they are changed through
 * that list's methods rather than replaced as a whole.
 */
using System;
namespace DorbeVo.DataDictionary.Design
{
    public interface IDataFieldStored
    {
        Guid Id { get; }

        string Description { get; set; }
        string Label { get; set; }
        FieldType DataType { get; set; }
        string BaseType { get; set; }
        /// <summary>
        /// Dimensions sits beside four separate ushort sizes, Dimension1 to Dimension4, whereas
        /// IField reads one size at a time through Dimension(n).
        /// </summary>
        uint Dimensions { get; set; }
        ushort Dimension1 { get; set; }
        ushort Dimension2 { get; set; }
        ushort Dimension3 { get; set; }
        ushort Dimension4 { get; set; }
        uint Characters { get; set; }
        ushort Places { get; set; }
        FieldCaseType CaseAttribute { get; set; }
        ulong FieldSize { get; set; }
        /// <summary>
        /// These are stored as FlagImmediate, FlagPassword and FlagReadOnly; IField reads the same
        /// settings as Immediate, Password and ReadOnly.
        /// </summary>
        bool FlagImmediate { get; set; }
        bool FlagPassword { get; set; }
        bool FlagReadOnly { get; set; }
        string Message { get; set; }
        string ToolTip { get; set; }
        string PromptText { get; set; }
        string RowPicture { get; set; }
        string ScreenPicture { get; set; }
        bool Static { get; set; }
        FieldScopeType Scope { get; set; }

        FieldTypingModeType TypingMode { get; set; }
        bool IsContainer { get; set; }
        IDataFieldList ContainedDataFields { get; }
        FieldValidationType ValidityChecks { get; set; }
        string ValidationTrueValue { get; set; }
        string ValidationFalseValue { get; set; }
        string ValidationChoices { get; set; }
        string ValidationValues { get; set; }
        bool ValidationHasHigh { get; set; }
        /// <summary>
        /// Each numeric limit has its own Has flag, as HasHighValue and HasLowValue do in IField.
        /// </summary>
        double ValidationHighestValue { get; set; }
        bool ValidationHasLow { get; set; }
        double ValidationLowestValue { get; set; }
        string WindowControls { get; set; }
        string ReportControls { get; set; }
    }
}
