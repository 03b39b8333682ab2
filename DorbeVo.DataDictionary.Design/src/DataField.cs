using System;
using System.Collections.Generic;
using System.Text;

namespace DorbeVo.DataDictionary.Design
{
    /// <summary>
    /// Defines a named data item within a Dictionary
    /// </summary>
    public class DataField : IDataField, IDataFieldStored, IDisposable
    {
        private Guid _Id;
        private String _Description;
        private String _Label;
        private FieldType _DataType;
        private String _BaseType;
        private UInt32 _Dimensions;
        private UInt16 _Dimension1;
        private UInt16 _Dimension2;
        private UInt16 _Dimension3;
        private UInt16 _Dimension4;
        private UInt32 _Characters;
        private UInt16 _Places;
        private FieldCaseType _CaseAttribute;
        private UInt64 _FieldSize;
        private Boolean _FlagImmediate;
        private Boolean _FlagPassword;
        private Boolean _FlagReadOnly;
        private String _Message;
        private String _ToolTip;
        private String _PromptText;
        private String _RowPicture;
        private String _ScreenPicture;
        private Boolean _Static;
        private FieldScopeType fieldScope;
        private FieldTypingModeType _TypingMode;
        private Boolean _IsContainer;
        private DataFieldList _ContainedDataFields;

        private FieldValidationType _ValidityChecks;
        private String _ValidationTrueValue;
        private String _ValidationFalseValue;
        private String _ValidationChoices;
        private String _ValidationValues;
        private Boolean _ValidationHasHigh;
        private Double _ValidationHighestValue;
        private Boolean _ValidationHasLow;
        private Double _ValidationLowestValue;

        private String _WindowControls;
        private String _ReportControls;
        private String _InitialValue;

        /// <summary>
        /// Create a new instance 
        /// </summary>
        public DataField() : this(Guid.NewGuid())
        {

        }

        /// <summary>
        /// Create a new instance 
        /// </summary>
        /// <param name="id"></param>
        public DataField(Guid id)
        {
            // Only the id is set; every other member keeps its default, and ContainedFields stays
            // null until a container list is created.
            _Id = id;
        }

        /// <summary>
        /// Create a copy of a remote record
        /// </summary>
        /// <param name="data"></param>
        public DataField(IDataField data)
        {
            // The id is copied, not regenerated, so the copy keeps the identity of the source
            // record and DataFieldList.Add can detect it as a duplicate by Id.
            _Id = data.Id;
            Description = data.Description;
            Label = data.Label;
            DataType = data.DataType;
            BaseType = data.BaseType;
            InitialValue = data.InitialValue;
            Dimensions = data.Dimensions;
            Dimension1 = data.Dimension(0);
            Dimension2 = data.Dimension(1);
            Dimension3 = data.Dimension(2);
            Dimension4 = data.Dimension(3);
            Characters = data.Characters;
            Places = data.Places;
            CaseAttribute = data.CaseAttribute;
            FieldSize = data.FieldSize;
            FlagImmediate = data.Immediate;
            FlagPassword = data.Password;
            FlagReadOnly = data.ReadOnly;
            PromptText = data.PromptText;
            RowPicture = data.RowPicture;
            ScreenPicture = data.ScreenPicture;
            Static = data.Static;
            TypingMode = data.TypingMode;
            ValidityChecks = data.ValidityChecks;
            ValidationTrueValue = data.TrueValue;
            ValidationFalseValue = data.FalseValue;
            ValidationChoices = data.ValidationChoices;
            ValidationValues = data.ValidationValues;
            ValidationHasHigh = data.HasHighValue;
            ValidationHighestValue = data.HighestValue;
            ValidationHasLow = data.HasLowValue;
            ValidationLowestValue = data.LowestValue;
            WindowControls = data.WindowControls;
            ReportControls = data.ReportControls;

            // Children are copied only when the source is a container; otherwise ContainedFields
            // stays null. Each child passes through DataFieldList.Add, so it becomes a new
            // DataField, and a child whose Id repeats an earlier one is skipped.
            if (data.IsContainer)
            {
                IsContainer = true;
                ContainedFields = new DataFieldList();
                foreach (IDataField child in data.ContainedDataFields)
                {
                    ContainedFields.Add(child);
                }
            }
        }

        /// <summary>
        /// (CODEGEN/DATAMODEL) Signal to anyone attached that something changed
        /// </summary>
        internal event EventHandler PropertyChanged;

        /// <summary>
        /// Change a property and signal any listener
        /// </summary>
        void ChangeProperty<T>(ref T property, T value)
        {
            // Raises PropertyChanged only when the value really differs. Null to null and equal
            // values are ignored; a value type is boxed for the comparison, so setting the same
            // enum or number again stays silent.
            if (property == null && value != null || property != null && !property.Equals(value))
            {
                property = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Unique Id of this item
        /// </summary>
        public Guid Id
        {
            get
            {
                return _Id;
            }
        }

        /// <summary>
        /// Description for documentation
        /// </summary>
        public String Description
        {
            get { return this._Description; }
            set { ChangeProperty(ref this._Description, value); }
        }

        /// <summary>
        /// Name for this item
        /// </summary>
        public String Name
        {
            get { return Label; }
        }

        /// <summary>
        /// Name for this item
        /// </summary>
        public String Label
        {
            get { return this._Label; }
            set { ChangeProperty(ref this._Label, value); }
        }

        /// <summary>
        /// Type of format this item has (numeric, string, etc)
        /// </summary>
        public FieldType DataType
        {
            get { return this._DataType; }
            set { ChangeProperty(ref this._DataType, value); }
        }

        /// <summary>
        /// BASED ON data structure for BSTRING/BYTE TO TIME/SHORT to GROUP
        /// </summary>
        public String BaseType
        {
            get { return this._BaseType; }
            set { ChangeProperty(ref this._BaseType, value); }
        }

        /// <summary>
        /// Diminsions
        /// </summary>
        public UInt32 Dimensions
        {
            get { return this._Dimensions; }
            set { ChangeProperty(ref this._Dimensions, value); }
        }

        /// <summary>
        /// Diminsion 1
        /// </summary>
        public UInt16 Dimension1
        {
            get { return this._Dimension1; }
            set { ChangeProperty(ref this._Dimension1, value); }
        }

        /// <summary>
        /// Diminsion 2
        /// </summary>
        public UInt16 Dimension2
        {
            get { return this._Dimension2; }
            set { ChangeProperty(ref this._Dimension2, value); }
        }

        /// <summary>
        /// Diminsion 3
        /// </summary>
        public UInt16 Dimension3
        {
            get { return this._Dimension3; }
            set { ChangeProperty(ref this._Dimension3, value); }
        }

        /// <summary>
        /// Diminsion 4
        /// </summary>
        public UInt16 Dimension4
        {
            get { return this._Dimension4; }
            set { ChangeProperty(ref this._Dimension4, value); }
        }

        /// <summary>
        /// Picture
        /// </summary>
        public UInt32 Characters
        {
            get { return this._Characters; }
            set { ChangeProperty(ref this._Characters, value); }
        }

        /// <summary>
        /// Picture
        /// </summary>
        public UInt16 Places
        {
            get { return this._Places; }
            set { ChangeProperty(ref this._Places, value); }
        }

        /// <summary>
        /// Picture
        /// </summary>
        public FieldCaseType CaseAttribute
        {
            get { return this._CaseAttribute; }
            set { ChangeProperty(ref this._CaseAttribute, value); }
        }

        /// <summary>
        /// Calculated fields SIZE and OFFSET = size
        /// </summary>
        public UInt64 FieldSize
        {
            get { return this._FieldSize; }
            set { ChangeProperty(ref this._FieldSize, value); }
        }

        /// <summary>
        /// Update on BLUR instead waiting FOCUS change
        /// </summary>
        public Boolean FlagImmediate
        {
            get { return this._FlagImmediate; }
            set { ChangeProperty(ref this._FlagImmediate, value); }
        }

        /// <summary>
        /// Ensures text box drawn with '*' chars
        /// </summary>
        public Boolean FlagPassword
        {
            get { return this._FlagPassword; }
            set { ChangeProperty(ref this._FlagPassword, value); }
        }

        /// <summary>
        /// Protects fields from editing
        /// </summary>
        public Boolean FlagReadOnly
        {
            get { return this._FlagReadOnly; }
            set { ChangeProperty(ref this._FlagReadOnly, value); }
        }

        public String Message
        {
            get { return this._Message; }
            set { ChangeProperty(ref this._Message, value); }
        }

        /// <summary>
        /// Statusbar help
        /// </summary>
        public String ToolTip
        {
            get { return this._ToolTip; }
            set { ChangeProperty(ref this._ToolTip, value); }
        }

        /// <summary>
        /// Prompt Text
        /// </summary>
        public String PromptText
        {
            get { return this._PromptText; }
            set { ChangeProperty(ref this._PromptText, value); }
        }

        /// <summary>
        /// Picture used in list rows
        /// </summary>
        public String RowPicture
        {
            get { return this._RowPicture; }
            set { ChangeProperty(ref this._RowPicture, value); }
        }

        /// <summary>
        /// Picture used on screens
        /// </summary>
        public String ScreenPicture
        {
            get { return this._ScreenPicture; }
            set { ChangeProperty(ref this._ScreenPicture, value); }
        }

        /// <summary>
        /// STATIC attribute
        /// </summary>
        public Boolean Static
        {
            get { return this._Static; }
            set { ChangeProperty(ref this._Static, value); }
        }

        /// <summary>
        /// Scope of the field
        /// </summary>
        public FieldScopeType Scope
        {
            get { return this.fieldScope; }
            set { ChangeProperty(ref this.fieldScope, value); }
        }

        /// <summary>
        /// Typing mode
        /// </summary>
        public FieldTypingModeType TypingMode
        {
            get { return this._TypingMode; }
            set { ChangeProperty(ref this._TypingMode, value); }
        }

        /// <summary>
        /// Group or Binary structure
        /// </summary>
        public Boolean IsContainer
        {
            get { return this._IsContainer; }
            set { ChangeProperty(ref this._IsContainer, value); }
        }

        /// <summary>
        /// Number of contained fields
        /// </summary>
        public Int32 Fields
        {
            // Returns zero when the field is not a container, because
            // ContainedFields is only created by the copy constructor for containers or by the
            // lazy interface getters.
            get { return _ContainedDataFields == null ? 0 : _ContainedDataFields.StoredData.Count; }
        }

        /// <summary>
        /// Contained data fields
        /// </summary>
        public DataFieldList ContainedFields
        {
            get { return _ContainedDataFields; }
            set { ChangeProperty(ref _ContainedDataFields, value); }
        }

        /// <summary>
        /// Contained data fields
        /// </summary>
        IEnumerable<IDataField> IDataField.ContainedDataFields
        {
            get
            {
                // Reading through the interface creates an empty list on first use, so a plain
                // field gains a non-null ContainedFields after being read this way. The assignment
                // goes straight to the field and raises no change event.
                if (_ContainedDataFields == null)
                {
                    _ContainedDataFields = new DataFieldList();
                }

                // This is an iterator, so the lazy creation above runs only when enumeration
                // starts, not when the property is read.
                foreach (IDataField child in _ContainedDataFields.List)
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// Contained data fields
        /// </summary>
        IDataFieldList IDataFieldStored.ContainedDataFields
        {
            get
            {
                // Same lazy creation as the IDataField view, but this returns the live list
                // itself, so callers can change it directly.
                if (_ContainedDataFields == null)
                {
                    _ContainedDataFields = new DataFieldList();
                }
                return _ContainedDataFields;
            }
        }

        /// <summary>
        /// Validity Checks
        /// </summary>
        public FieldValidationType ValidityChecks
        {
            get { return this._ValidityChecks; }
            set { ChangeProperty(ref this._ValidityChecks, value); }
        }

        /// <summary>
        /// Validity Checks
        /// </summary>
        public String ValidationTrueValue
        {
            get { return this._ValidationTrueValue; }
            set { ChangeProperty(ref this._ValidationTrueValue, value); }
        }

        /// <summary>
        /// Validity Checks
        /// </summary>
        public String ValidationFalseValue
        {
            get { return this._ValidationFalseValue; }
            set { ChangeProperty(ref this._ValidationFalseValue, value); }
        }

        /// <summary>
        /// Validity Checks
        /// </summary>
        public String ValidationChoices
        {
            get { return this._ValidationChoices; }
            set { ChangeProperty(ref this._ValidationChoices, value); }
        }

        /// <summary>
        /// Validity Checks
        /// </summary>
        public String ValidationValues
        {
            get { return this._ValidationValues; }
            set { ChangeProperty(ref this._ValidationValues, value); }
        }

        /// <summary>
        /// Validity Checks
        /// </summary>
        public Boolean ValidationHasHigh
        {
            get { return this._ValidationHasHigh; }
            set { ChangeProperty(ref this._ValidationHasHigh, value); }
        }

        /// <summary>
        /// Validity Checks
        /// </summary>
        public Double ValidationHighestValue
        {
            get { return this._ValidationHighestValue; }
            set { ChangeProperty(ref this._ValidationHighestValue, value); }
        }

        /// <summary>
        /// Validity Checks
        /// </summary>
        public Boolean ValidationHasLow
        {
            get { return this._ValidationHasLow; }
            set { ChangeProperty(ref this._ValidationHasLow, value); }
        }

        /// <summary>
        /// Validity Checks
        /// </summary>
        public Double ValidationLowestValue
        {
            get { return this._ValidationLowestValue; }
            set { ChangeProperty(ref this._ValidationLowestValue, value); }
        }

        /// <summary>
        /// Options or Flags used for window controls
        /// </summary>
        public String WindowControls
        {
            get { return this._WindowControls; }
            set { ChangeProperty(ref this._WindowControls, value); }
        }

        /// <summary>
        /// Options or Flags for report files
        /// </summary>
        public String ReportControls
        {
            get { return this._ReportControls; }
            set { ChangeProperty(ref this._ReportControls, value); }
        }

        /// <summary>
        /// DotNet structure format
        /// </summary>
        public String FieldStruct
        {
            // Label is passed as the prefix, so the text starts with the label padded to a column
            // (22 by default); FieldStatement passes null and gets the type text alone.
            get { StringBuilder sb = Struct(DictionaryItemClipboardFormat.DotNetFileStructure, Label, 0); return sb.ToString(); }
        }

        /// <summary>
        /// DotNet statement format
        /// </summary>
        public String FieldStatement
        {
            get { StringBuilder sb = Struct(DictionaryItemClipboardFormat.DotNetFileStructureWithInitialValue, null, 0); return sb.ToString(); }
        }

        /// <summary>
        /// Get formated structure text
        /// </summary>
        /// <param name="format"></param>
        public String FormatedFieldStruct(DictionaryItemClipboardFormat format)
        {
            return FormatedStruct(Label, 0, format);
        }

        /// <summary>
        /// Get formated structure text
        /// </summary>
        /// <param name="format"></param>
        public String FormatedStruct(String label, Int32 indent, DictionaryItemClipboardFormat format)
        {
            StringBuilder sb = Struct(format, label, indent);
            return sb.ToString();
        }

        /// <summary>
        /// Get formated structure
        /// </summary>
        /// <param name="format"></param>
        protected StringBuilder Struct(DictionaryItemClipboardFormat format, String label, Int32 indent)
        {
            StringBuilder sb = null;
            // With no label the result holds only the formatted type, with no padding.
            if (String.IsNullOrEmpty(label))
            {
                sb = new StringBuilder();
            }
            else
            {
                sb = new StringBuilder(label);
                if (indent == 0)
                {
                    // Zero means use the default column of 22. A label that reaches or passes the
                    // column still gets one separating space, so the type text never runs into the
                    // label.
                    indent = 22;
                }
                if (indent < sb.Length + 1)
                {
                    indent = sb.Length + 1;
                }
                // For label "Name" (4 chars) and indent 0: indent becomes 22, 18 spaces are
                // appended, and the type text starts at column 22. For a 30-char label, indent
                // becomes 31 and one space is added.
                sb.Append(' ', indent - sb.Length);
            }
            sb.Append(FieldFormater.ToString(format, this));
            return sb;
        }

        /// <summary>
        /// Dispose container items
        /// </summary>
        public void Dispose()
        {
            // Setting ContainedFields to null goes through ChangeProperty, so disposing a
            // container raises PropertyChanged once if anyone is still attached.
            if (ContainedFields != null)
            {
                ContainedFields.Dispose();
                ContainedFields = null;
            }
        }

        #region IField Members

        /// <summary>
        /// Where is this item stored (Dictionary, Application, temporary)
        /// </summary>
        public DataStorageLocation Location
        {
            get { return DataStorageLocation.Application; }
        }

        /// <summary>
        /// Diminsion retrieve
        /// </summary>
        public UInt16 Dimension(UInt16 n)
        {
            // n is zero-based: 0 returns Dimension1 and 3 returns Dimension4. Any other value
            // throws, so callers must stay within 0..3.
            switch (n)
            {
                case 0:
                    return _Dimension1;
                case 1:
                    return _Dimension2;
                case 2:
                    return _Dimension3;
                case 3:
                    return _Dimension4;
                default:
                    throw new IndexOutOfRangeException("n must be between 0 and 3");
            }
        }

        /// <summary>
        /// Justification for numeric fields
        /// </summary>
        public FieldJustificationType Justification
        {
            get 
            {
                switch (DataType)
                {
                    case FieldType.DECIMAL:
                    case FieldType.PDECIMAL:
                        return FieldJustificationType.Decimal;
                    case FieldType.SREAL:
                    case FieldType.REAL:
                        return FieldJustificationType.Decimal;
                    case FieldType.SHORT:
                    case FieldType.USHORT:
                    case FieldType.LONG:
                    case FieldType.ULONG:
                        return FieldJustificationType.Right;
                    default:
                        return FieldJustificationType.None;
                }
            }
        }

        /// <summary>
        /// Offset
        /// </summary>
        public Int16 Offset
        {
            get
            {
                // Types not listed here, strings among them, fall to the default and get 0.
                switch (DataType)
                {
                    case FieldType.BFLOAT4:
                        return 0; //NOTE: no offset
                    case FieldType.BFLOAT8:
                        return 0; //NOTE: no offset
                    case FieldType.BYTE:
                        return 0;//NOTE: no offset
                    case FieldType.SHORT:
                        return 1;
                    case FieldType.SIGNED:
                        return 0;//NOTE: no offset
                    case FieldType.UNSIGNED:
                        return 0;//NOTE: no offset
                    case FieldType.LONG:
                        return 1;
                    case FieldType.USHORT:
                        return 1;
                    case FieldType.ULONG:
                        return 1;
                    case FieldType.DECIMAL:
                    case FieldType.PDECIMAL:
                        return 12;
                    case FieldType.REAL:
                        return 14;
                    case FieldType.SREAL:
                        return 14;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// Initial value
        /// </summary>
        public String InitialValue
        {
            get { return this._InitialValue; }
            set { ChangeProperty(ref this._InitialValue, value); }
        }

        /// <summary>
        /// Update on BLUR instead waiting FOCUS change
        /// </summary>
        public Boolean Immediate
        {
            get { return FlagImmediate; }
        }

        /// <summary>
        /// Ensures text box drawn with '*' chars
        /// </summary>
        public Boolean Password
        {
            get { return FlagPassword; }
        }

        /// <summary>
        /// Protects fields from editing
        /// </summary>
        public Boolean ReadOnly
        {
            get { return FlagReadOnly; }
        }

        /// <summary>
        /// HIGH attribute
        /// </summary>
        public Boolean HasHighValue
        {
            get { return ValidationHasHigh; }
        }

        /// <summary>
        /// LOW attribute
        /// </summary>
        public Boolean HasLowValue
        {
            get { return ValidationHasLow; }
        }

        /// <summary>
        /// HIGH attribute
        /// </summary>
        public Double HighestValue
        {
            get { return ValidationHighestValue; }
        }

        /// <summary>
        /// LOW attribute
        /// </summary>
        public Double LowestValue
        {
            get { return ValidationLowestValue; }
        }

        /// <summary>
        /// TRUE/FALSE attribute
        /// </summary>
        public String TrueValue
        {
            get { return ValidationTrueValue; }
        }

        /// <summary>
        /// TRUE/FALSE attribute
        /// </summary>
        public String FalseValue
        {
            get { return ValidationFalseValue; }
        }

        /// <summary>
        /// Copied to app dictionary if true
        /// </summary>
        public Boolean IsInApp
        {
            get { return true; }
        }

        /// <summary>
        /// Created by temporary file if true
        /// </summary>
        public Boolean IsTriggerData
        {
            get { return false; }
        }

        /// <summary>
        /// Is a numeric type
        /// </summary>
        public Boolean IsNumeric
        {
            get
            {
                // BFLOAT4, BFLOAT8, BYTE, SIGNED and UNSIGNED count as numeric here, yet
                // Justification returns None for them; only the decimal, real and integer types
                // listed there get a justification.
                switch (DataType)
                {
                    case FieldType.BFLOAT4:
                    case FieldType.BFLOAT8:
                    case FieldType.BYTE:
                    case FieldType.SHORT:
                    case FieldType.SIGNED:
                    case FieldType.UNSIGNED:
                    case FieldType.LONG:
                    case FieldType.USHORT:
                    case FieldType.ULONG:
                    case FieldType.DECIMAL:
                    case FieldType.PDECIMAL:
                    case FieldType.REAL:
                    case FieldType.SREAL:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Is a string type
        /// </summary>
        public Boolean IsString
        {
            get
            {
                switch (DataType)
                {
                    // ANY is treated as a string type here.
                    case FieldType.ANY:
                    case FieldType.ASTRING:
                    case FieldType.BSTRING:
                    case FieldType.CSTRING:
                    case FieldType.PSTRING:
                    case FieldType.STRING:
                        return true;
                    default:
                        return false;
                }
            }
        }
        #endregion
    }
}
