/*
 * Read-only view of a field's definition: type, size and dimensions, picture strings, input
 * behaviour, validation rules and control text. The attributes tie it to IFieldTypeConverter and
 * IFieldTypeEditor for design-time conversion and editing. It also produces code text through
 * FieldStruct, FieldStatement and the formatted variants.
 */
using System.Drawing.Design;
using System.ComponentModel;


namespace DorbeVo.DataDictionary.Design
{
    [TypeConverter(typeof(IFieldTypeConverter))]
    [Editor(typeof(IFieldTypeEditor), typeof(UITypeEditor))]
    public interface IField : INamedEntity
    {
        string Label { get; }
        
        FieldType DataType { get; }
        string BaseType { get; }
        string InitialValue { get; }
        
        uint Dimensions { get; }
        /// <summary>
        /// Takes the dimension number n and returns that dimension's size, while Dimensions above
        /// is a single uint.
        /// </summary>
        ushort Dimension(ushort n);
        
        uint Characters { get; }
        ushort Places { get; }
        
        string RowPicture { get; }

        ulong FieldSize { get; }

        bool IsContainer { get; }
        string PromptText { get; }
        string ScreenPicture { get; }
        FieldJustificationType Justification { get; }
        short Offset { get; }
        FieldCaseType CaseAttribute { get; }
        FieldTypingModeType TypingMode { get; }
        bool Immediate { get; }
        bool Password { get; }
        bool ReadOnly { get; }
        
        string ValidationChoices { get; }
        string ValidationValues { get; }
        bool HasHighValue { get; }
        bool HasLowValue { get; }
        double HighestValue { get; }
        double LowestValue { get; }
        string TrueValue { get; }
        string FalseValue { get; }

        FieldValidationType ValidityChecks { get; }

        bool IsNumeric { get; }
        bool IsString { get; }

        string WindowControls { get; }
        string ReportControls { get; }
        
        string FieldStruct { get; }
        string FieldStatement { get; }
        /// <summary>
        /// Both formatting methods take a DictionaryItemClipboardFormat; FormatedStruct also takes
        /// a label and an indent level.
        /// </summary>
        string FormatedFieldStruct(DictionaryItemClipboardFormat format);
        string FormatedStruct(string label, int indent, DictionaryItemClipboardFormat format);
    }
}
