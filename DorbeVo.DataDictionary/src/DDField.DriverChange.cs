/*
 * Works out what happens to a dictionary field when the driver of its file changes, in two passes
 * with parallel branches. DriverChangeEffects only describes the changes, as messages added to the
 * side-effects list, and leaves the field untouched. DriverChangedTo applies the changes to the
 * field and then calls Update. Both passes use the ChangingDataType chain, which moves an
 * unsupported type to a wider type and finally to a string type the driver accepts. The rest of
 * the class exposes the field through explicit interface members, copies its settings to a linked
 * variable, handles find-replace of DerivedFromField and reads TXA quick-code lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ICSharpCode.Core;
using DorbeVo.DataDictionary.Design;
using CompilerFieldType = ClarionCompilerFile.FieldType;

namespace DorbeVo.DataDictionary
{
	public partial class DDField : DDLabeledItem, IColumn, INamedDataDictionaryEntity, IVariable
	{
		#region Add all ItemDeleteSideEffects to listOfSideEffects
        
		//changing MEMO
		internal void ChangingMemoToString(ItemDeleteSideEffectsEventArgs e, FileDriver newDriver)
		{
			// A BLOB starts from 100 characters and any other type from its Characters value.
			uint size;
			if (DataType == FieldType.BLOB)
				size = 100;
			else
				size = Characters;
			
			FieldType newType;
			// The first supported type in the order STRING, CSTRING, PSTRING is chosen. CSTRING
			// and PSTRING get one extra character, matching the +1 and -1 steps in
			// ChangingDataType, so a 200-character MEMO becomes CSTRING(201).
			if (newDriver.Base.Supports(CompilerFieldType.String))
			{
				newType = FieldType.STRING;
			}
			else if (newDriver.Base.Supports(CompilerFieldType.CString))
			{
				newType = FieldType.CSTRING;
				size ++;
			}
			else if (newDriver.Base.Supports(CompilerFieldType.PString))
			{
				newType = FieldType.PSTRING;
				size ++;
			}
			else
			{
				// No string type is available, so the field is reported as deleted, and the side
				// effects of removing it are gathered into the same list.
				e.Add(this, ResourceService.GetString("DorbeVo.DataDictionary.Memo.Deleted"));
				DoRemoveSideEffects(e);
				return;
			}
			
			// The size is clipped to the driver's STRING limit; for example, 101 with a limit of
			// 100 is reported as 100.
			if (newDriver.Base.MaxSize(CompilerFieldType.String) < size)
				size = (uint)newDriver.Base.MaxSize(CompilerFieldType.String);
			
			// Nothing on the field changes here; only the message is recorded.
			e.Add(this, String.Format(ResourceService.GetString("DorbeVo.DataDictionary.Memo.ChangedToString"), DataType.ToString(), newType.ToString(), size));
		}
		
		
		#region DoDriverChanged
		//when a DECIMAL or PDECIMAL cannot be kept, it becomes a string with a numeric picture
		private void ChangeDecimalToString(ref FieldDetails curType, FileDriver newDriver)
		{
			// The number is kept as text with a numeric picture, so 9 characters with 2 places
			// give "@N-_9.2" and 0 places give "@N-_9".
			curType.type = FieldType.PictureString;
			
			curType.picture = "@N-_" + curType.characters.ToString();
			if (curType.places > 0)
				curType.picture += '.' + curType.places.ToString();

			// The PictureString is run through the chain again, so it ends as a string type the
			// driver can store.
			ChangingDataType(ref curType, newDriver);
		}
		
		// curType is value to Process and new value is put back in curType
		private void ChangingDataType(ref FieldDetails curType, FileDriver newDriver)
		{
			// This check ends the recursion. Each case below moves to a wider or string type and
			// calls itself again, so the first supported type in the chain wins.
			if (newDriver.Base.Supports((CompilerFieldType)curType.type))
				return;
			
			switch (curType.type)
			{
				// PDECIMAL and DECIMAL are tried as each other's substitute before giving up and
				// falling back to a picture string.
				case FieldType.PDECIMAL:
					if (newDriver.Base.Supports(CompilerFieldType.Decimal))
					{
						curType.type = FieldType.DECIMAL;
						return;
					}
					
					//change value to string
					ChangeDecimalToString(ref curType, newDriver);
					return;
					
				case FieldType.DECIMAL:
					if (newDriver.Base.Supports(CompilerFieldType.PDecimal))
					{
						curType.type = FieldType.PDECIMAL;
						return;
					}
					
					//change value to string
					ChangeDecimalToString(ref curType, newDriver);
					return;
					
				// Floating types widen along BFLOAT4 to SREAL to REAL, and BFLOAT8 to REAL; REAL
				// is then turned into a string.
				case FieldType.BFLOAT4:
					// chain to larger data type if possible
					curType.type = FieldType.SREAL;
					ChangingDataType(ref curType, newDriver);
					return;
					
				case FieldType.BFLOAT8:
					// chain to larger data type if possible
					curType.type = FieldType.REAL;
					ChangingDataType(ref curType, newDriver);
					return;
					
				case FieldType.SREAL:
					// chain to larger data type if possible
					curType.type = FieldType.REAL;
					ChangingDataType(ref curType, newDriver);
					return;
					
				case FieldType.REAL:
					// The string width comes from ActualDataType, the field's own type, not from
					// the step reached in the chain. SREAL gets 40, either BFLOAT gets 41, and
					// anything else gets 310.
					curType.type = FieldType.STRING;
					
					// get this type's max precision
					switch (ActualDataType)
					{
						case FieldType.SREAL:
							curType.characters = 40;
							break;
						case FieldType.BFLOAT4:
						case FieldType.BFLOAT8:
							curType.characters = 41;
							break;
						default:
							curType.characters = 310;
							break;
					}
					ChangingDataType(ref curType, newDriver);
					return;
					
				// Integer types widen along BYTE to SHORT to LONG to ULONG to DECIMAL. DATE and
				// TIME join the chain at LONG.
				case FieldType.BYTE:
					// chain to larger data type if possible
					curType.type = FieldType.SHORT;
					ChangingDataType(ref curType, newDriver);
					return;
					
				case FieldType.SHORT:
				case FieldType.DATE:
				case FieldType.TIME:
					// chain to larger data type if possible
					curType.type = FieldType.LONG;
					ChangingDataType(ref curType, newDriver);
					return;
					
				case FieldType.LONG:
					// chain to larger data type if possible
					curType.type = FieldType.ULONG;
					ChangingDataType(ref curType, newDriver);
					return;
					
				case FieldType.USHORT:
					// chain to larger data type if possible
					curType.type = FieldType.ULONG;
					ChangingDataType(ref curType, newDriver);
					return;
					
				case FieldType.ULONG:
					// The DECIMAL gets 0 places and a digit count based on the field's own type: 3
					// for BYTE, 5 for SHORT or USHORT, and 10 for LONG or ULONG. DATE and TIME
					// become picture strings instead. For example, a SHORT on a driver without
					// SHORT, LONG or ULONG becomes DECIMAL(5,0), then PDECIMAL if DECIMAL is also
					// missing, then "@N-_5".
					curType.type = FieldType.DECIMAL;
					curType.places = 0;
					
					// get this type's max supported precision
					switch (ActualDataType)
					{
						case FieldType.BYTE:
							curType.characters = 3;
							break;
						case FieldType.DATE:
							curType.type = FieldType.PictureString;
							curType.picture = "@D12";
							break;
						case FieldType.TIME:
							curType.type = FieldType.PictureString;
							curType.picture = "@T4";
							break;
						case FieldType.SHORT:
						case FieldType.USHORT:
							curType.characters = 5;
							break;
						case FieldType.LONG:
						case FieldType.ULONG:
							curType.characters = 10;
							break;
					}
					ChangingDataType(ref curType, newDriver);
					return;
					
				case FieldType.CSTRING:
				case FieldType.MEMO:
					// The type is tested before it is overwritten, so only a CSTRING loses its
					// extra character; a MEMO keeps its length.
					if (curType.type == FieldType.CSTRING)
						curType.characters--;
					curType.type = FieldType.STRING;
					ChangingDataType(ref curType, newDriver);
					return;
					
				case FieldType.PSTRING:
					curType.type = FieldType.STRING;
					// PSTRING drops its extra character on the way to STRING, and the tail of the
					// method may add it back.
					curType.characters--;
					ChangingDataType(ref curType, newDriver);
					return;
					
				case FieldType.STRING:
				case FieldType.PictureString:
					// handled below
					break;
					
				// Any type not listed is returned unchanged even though the driver does not
				// support it.
				default:
					return;
			}
			
			// This is reached only for an unsupported STRING or PictureString. CSTRING is
			// preferred, otherwise PSTRING is used, and either way one character is added, so
			// STRING(20) becomes CSTRING(21).
			if (newDriver.Base.Supports(CompilerFieldType.CString))
			{
				curType.characters++;
				curType.type = FieldType.CSTRING;
				return;
			}
			curType.characters++;
			curType.type = FieldType.PSTRING;
		}
		
		// these three methods will be used to know what a field
		// will be converted to when a driver is changed
		// First method fills in the field's current details and
		// runs them through the conversion chain
		// Second method calls the first method, and reports the old
		// and the new data type of the field
		// Third method calls the second method with the field's actual size
		private FieldDetails ChangingDataType(FieldType type, uint size, FileDriver newDriver)
		{
			// Every member is assigned before the struct is passed by ref. Places and picture come
			// from the field's actual values, so only the type and size vary between callers.
			FieldDetails curType;
			
			curType.type = type;
			curType.characters = size;
			curType.places = ActualPlaces;
			curType.picture = ActualRowPicture;
			
			ChangingDataType(ref curType, newDriver);
			
			return curType;
		}
		
		private void ChangingDataType(ItemDeleteSideEffectsEventArgs e, FieldType type, uint size, FileDriver newDriver)
		{
			FieldDetails newType = ChangingDataType(type, size, newDriver);
			
			// The old text is built from the field's current properties and the new text from the
			// converted details. Both keep the same InitialValue, BaseType and Reference, so only
			// the type part differs.
			string oldType = DataTypeToString(fieldType, Characters, Places, RowPicture, InitialValue, BaseType, Reference, DictionaryItemClipboardFormat.Win32FileStructure);
			string theNewType = DataTypeToString(newType.type, newType.characters, newType.places, newType.picture, InitialValue, BaseType, Reference, DictionaryItemClipboardFormat.Win32FileStructure);
			
			e.Add(this, String.Format(ResourceService.GetString("DorbeVo.DataDictionary.DriverChanged.Field.DataTypeChanged"), oldType, theNewType));
		}
		
		private void ChangingDataType(ItemDeleteSideEffectsEventArgs e, FieldType type, FileDriver newDriver)
		{
			// This overload uses ActualCharacters as the starting size for the conversion.
			ChangingDataType(e, type, ActualCharacters, newDriver);
		}
		#endregion


		/// <summary>
		/// Reports, without applying, what the driver change would do to this field. BLOB and MEMO
		/// fields are looked at only when the driver allows memos at all. GROUP fields are skipped.
		/// Any other field is checked for its type, its dimensions and its total size.
		/// </summary>
		internal override void DriverChangeEffects(ItemDeleteSideEffectsEventArgs e, FileDriver newDriver)
		{
			FieldType dataType = ActualDataType;
			if (IsBLOBorMEMO)
			{
				if (newDriver.Base.MaxMemos > 0)
				{
					if (!newDriver.Base.Supports((CompilerFieldType)dataType))
					{
						if (dataType == FieldType.MEMO)
						{
							// A MEMO the driver rejects is reported as becoming a BLOB when
							// possible, otherwise as converted through the string chain.
							if (newDriver.Base.Supports(CompilerFieldType.BLOB))
								e.Add(this, ResourceService.GetString("DorbeVo.DataDictionary.DriverChanged.Memo.ChangedToBlob"));
							else
								ChangingDataType(e, dataType, newDriver);
						}
						else if (newDriver.CanHaveMemos)
							e.Add(this, String.Format(ResourceService.GetString("DorbeVo.DataDictionary.Memo.ChangedToString"), FieldType.BLOB.ToString(), FieldType.MEMO.ToString(), 255));
						else
							ChangingDataType(e, dataType, 255, newDriver);
					}
				
					// The Binary flag is checked whether or not the type changed.
					if (Binary && !newDriver.MemosCanBeBinary)
						e.Add(this, ResourceService.GetString("DorbeVo.DataDictionary.DriverChanged.Memo.BinaryRemoved"));
				}
			}
			else if (dataType != FieldType.GROUP)
			{
				if (!newDriver.Base.Supports((CompilerFieldType)dataType))
					ChangingDataType(e, dataType, newDriver);
				
				// Only a dimensioned field (Dimension1 > 0) can exceed the driver's dimension
				// limit.
				if (Dimension1 > 0 && Dimensions > newDriver.Base.MaxDims)
					e.Add(this, String.Format(ResourceService.GetString("DorbeVo.DataDictionary.DriverChanged.Field.DimsReduced"), newDriver.Base.MaxDims));
				
				// The whole field size, including all its dimensions, is compared against the
				// driver's STRING maximum.
				if (FieldSize > (ulong)newDriver.Base.MaxSize(CompilerFieldType.String))
					e.Add(this, String.Format(ResourceService.GetString("DorbeVo.DataDictionary.DriverChanged.Field.SizeReduced"), newDriver.Base.MaxSize(CompilerFieldType.String)));
			}
		}
		#endregion

		#region Once driver has been updated and watchlist built
		/// <summary>
		/// Applies the result of the conversion chain to the field. RowPicture is written only when
		/// the field type can carry one, while type, places and characters are always written.
		/// </summary>
		internal void ChangeDataType(FieldType type, uint size, FileDriver newDriver)
		{
			FieldDetails newType = ChangingDataType(type, size, newDriver);
					
			DataType = newType.type;
			Places = newType.places;
			Characters = newType.characters;
			
			if (CanHaveRowPicture)
				RowPicture = newType.picture;
		}
		
		private void ChangeDataType(FieldType type, FileDriver newDriver)
		{
			ChangeDataType(type, ActualCharacters, newDriver);
		}
		
		/// <summary>
		/// Applies the decisions that DriverChangeEffects reports. Update runs at the end whatever
		/// branch was taken, including when nothing changed.
		/// </summary>
		internal override void DriverChangedTo(FileDriver newDriver)
		{
			FieldType dataType = ActualDataType;
			if (IsBLOBorMEMO)
			{
				if (newDriver.Base.MaxMemos > 0)
				{
					if (!newDriver.Base.Supports((CompilerFieldType)dataType))
					{
						if (dataType == FieldType.MEMO)
						{
							if (newDriver.Base.Supports(CompilerFieldType.BLOB))
								DataType = FieldType.BLOB;
							else
								ChangeDataType(dataType, newDriver);
						}
						else if (newDriver.Base.Supports(CompilerFieldType.MEMO))
						{
							// A BLOB the driver rejects becomes a 255-character MEMO when MEMO is
							// supported.
							DataType = FieldType.MEMO;
							Characters = 255;
						}
						else
							ChangeDataType(dataType, 255, newDriver);
					}
				
					if (Binary && !newDriver.MemosCanBeBinary)
						Binary = false;
				}
			}
			else if (dataType != FieldType.GROUP)
			{
				if (!newDriver.Base.Supports((CompilerFieldType)dataType))
					ChangeDataType(dataType, newDriver);
				
				if (Dimension1 > 0 && Dimensions > newDriver.Base.MaxDims)
					Dimension1 = (ushort)newDriver.Base.MaxDims;
				
				if (FieldSize > (ulong)newDriver.Base.MaxSize(CompilerFieldType.String))
				{
					// If a single element is too large, the field loses its dimension and is
					// clipped to the maximum. If not, the second dimension is dropped and the
					// first is set to how many elements fit; with a maximum of 1000 and 30
					// characters, Dimension1 becomes 33, giving 990 characters.
					if (Characters > (ulong)newDriver.Base.MaxSize(CompilerFieldType.String))
					{
						Dimension1 = 0;
						Characters = (uint)newDriver.Base.MaxSize(CompilerFieldType.String);
					}
					else if (Dimensions > 0)
					{
						Dimension2 = 0;
						Dimension1 = (ushort)(newDriver.Base.MaxSize(CompilerFieldType.String) / Characters);
					}
				}
			}
			
			Update();
		}
		#endregion
		
		#region IColumn Members
		ITable IColumn.Table
		{
			get
			{
				// A field outside a file has no table, so null is returned.
				if (IsInFile)
					return File;
				
				return null;
			}
		}
		
		string INamedEntity.Name
		{
			get
			{
				return Name;
			}
		}
		
		#region IField Members

		FieldType IField.DataType
		{
			get
			{
				return DataType;
			}
		}

		uint IField.Dimensions
		{
			get
			{
				return Dimensions;
			}
		}

		ushort IField.Dimension(ushort n)
		{
			// The interface counts dimensions from 0 while GetDimension counts from 1, so
			// Dimension(0) reads the first dimension.
			return GetDimension(n + 1);
		}

		uint IField.Characters
		{
			get 
			{
				return Characters;
			}
		}

		string IColumn.HelpID
		{
			get
			{
				return HelpID;
			}
		}

		string IField.InitialValue
		{
			get
			{
				return InitialValue;
			}
		}

		FieldJustificationType IField.Justification
		{
			get
			{
				return Justification;
			}
		}

		string IColumn.Message
		{
			get
			{
				return Message;
			}
		}

		short IField.Offset
		{
			get
			{
				return Offset;
			}
		}

		IColumn IColumn.OverColumn
		{
			get
			{
				return OverField;
			}
		}

		ushort IField.Places
		{
			get
			{
				return Places;
			}
		}

		bool IColumn.IsBLOBorMEMO
		{
			get
			{
				return IsBLOBorMEMO;
			}
		}

		bool IColumn.Binary
		{
			get
			{
				return Binary;
			}
		}

		FieldCaseType IField.CaseAttribute
		{
			get
			{
				return CaseAttribute;
			}
		}
		
		bool IColumn.DoNotAutoPopulate
		{
			get
			{
				return DoNotAutoPopulate;
			}
		}

		string IColumn.ExternalName
		{
			get
			{
				return ExternalName;
			}
		}

		ulong IField.FieldSize
		{
			get
			{
				return FieldSize;
			}
		}

		bool IField.Immediate
		{
			get
			{
				return FlagImmediate;
			}
		}

		bool IField.Password
		{
			get
			{
				return FlagPassword;
			}
		}

		bool IField.ReadOnly
		{
			get
			{
				return FlagReadOnly;
			}
		}

		string IColumn.FormTab
		{
			get
			{
				return FormTab;
			}
		}

		bool IField.IsContainer
		{
			get
			{
				return IsContainer;
			}
		}
		#region IdeDataField

		/// <summary>
		/// Throws unless a derived class overrides it; ContainedColumns reaches this method.
		/// </summary>
		protected virtual int GetColumnCount()
		{
			throw new InvalidOperationException("DDFields do not have children");
		}
		
		protected virtual IEnumerable<IColumn> GetContainedColumns()
		{
			throw new InvalidOperationException("DDFields do not have children");
		}
		IEnumerable<IColumn> IColumn.ContainedColumns
		{
			get
			{
				return GetContainedColumns();
			}
		}
		#endregion
		string IField.RowPicture
		{
			get
			{
				return RowPicture;
			}
		}
		
		string IField.ScreenPicture
		{
			get
			{
				return ScreenPicture;
			}
		}
		
		string IColumn.ToolTip
		{
			get
			{
				return ToolTip;
			}
		}
		
		FieldTypingModeType IField.TypingMode
		{
			get
			{
				return TypingMode;
			}
		}
		
		string IField.ValidationChoices
		{
			get
			{
				return ValidationChoices;
			}
		}
		
		string IField.FalseValue
		{
			get
			{
				// When no false value is set, the default is an empty string for string, BLOB and
				// MEMO fields and "0" for any other field.
				if (String.IsNullOrEmpty(ValidationFalseValue))
				{
					if (IsString || IsBLOBorMEMO)
						return String.Empty;
					return "0";
				}
				return ValidationFalseValue;
			}
		}
		
		bool IField.HasHighValue
		{
			get
			{
				return ValidationHasHigh;
			}
		}
		
		bool IField.HasLowValue
		{
			get
			{
				return ValidationHasLow;
			}
		}
		
		double IField.HighestValue
		{
			get
			{
				return ValidationHighestValue;
			}
		}
		
		ITable IColumn.LookupTable
		{
			get
			{
				return ValidationLookupTable;
			}
		}
		
		double IField.LowestValue
		{
			get
			{
				return ValidationLowestValue;
			}
		}
		
		string IField.TrueValue
		{
			get
			{
				// When no true value is set, the default is "1".
				if (!String.IsNullOrEmpty(ValidationTrueValue))
					return ValidationTrueValue;
				return "1";
			}
		}
		
		string IField.ValidationValues
		{
			get
			{
				return ValidationValues;
			}
		}
		
		FieldValidationType IField.ValidityChecks
		{
			get
			{
				return ValidityChecks;
			}
		}

		bool IColumn.AddVerticalSpace
		{
			get
			{
				return AddVerticalSpace;
			}
		}
		
		string IField.BaseType
		{
			get
			{
				return BaseType;
			}
		}
		
		string IColumn.ColumnHeading
		{
			get
			{
				return ColumnHeading;
			}
		}

		bool IDataField.IsInApp
		{
			get
			{
				return IsInApp;
			}
		}

		bool IColumn.IsAutoNumber
		{
			get
			{
				return IsAutoNumber;
			}
		}

		bool IColumn.IsTimeStamp
		{
			get
			{
				return IsTimeStamp;
			}
		}

		bool IField.IsString
		{
			get
			{
				return IsString;
			}
		}
		
		bool IField.IsNumeric
		{
			get
			{
				return IsNumeric;
			}
		}

		bool IDataField.IsTriggerData
		{
			get
			{
				return IsTriggerData;
			}
		}
		DataStorageLocation IDataField.Location
		{
			get
			{
				return Location;
			}
		}

		PopulationOrderType IColumn.PopulationOrder
		{
			get
			{
				return PopulationOrder;
			}
		}

		string IField.PromptText
		{
			get
			{
				return PromptText;
			}
		}
		
		bool IColumn.Reference
		{
			get
			{
				return Reference;
			}
		}

		bool IDataField.Static
		{
			get
			{
				return Static;
			}
		}
		
		string IField.WindowControls
		{
			get
			{
				return WindowControls;
			}
		}
		
		string IField.ReportControls
		{
			get
			{
				return ReportControls;
			}
		}
		string IField.FieldStruct 
		{  
			get
			{
				// FieldStruct renders the field with its label and FieldStatement renders it
				// without one; both use ADO format at indent 0.
				StringBuilder curStruct = Struct(Label, 0, DictionaryItemClipboardFormat.ADO);
				return curStruct.ToString();
			}
		}

		string IField.FieldStatement
		{
			get
			{
				StringBuilder curStruct = Struct(null, 0, DictionaryItemClipboardFormat.ADO);
				return curStruct.ToString();
			}
		}
		
		string IField.FormatedFieldStruct(DictionaryItemClipboardFormat format)
		{
			return Struct(Label, 0, format).ToString();
		}
		
		string IField.FormatedStruct(string label, int indent, DictionaryItemClipboardFormat format)
		{
			return Struct(label, indent, format).ToString();
		}
		
		#region IDataFielddField

		/// <summary>
		/// Throws unless a derived class overrides it; ContainedDataFields reaches this method.
		/// </summary>
		protected virtual IEnumerable<IDataField> GetContainedDataFields()
		{
			throw new InvalidOperationException("DDFields do not have children");
		}
		IEnumerable<IDataField> IDataField.ContainedDataFields
		{
			get
			{
				return GetContainedDataFields();
			}
		}
		FieldScopeType IDataField.Scope
		{
			get
			{
				return fieldScope;
			}
		}
		#endregion
		#endregion
		#endregion
		
		#region IVariable Members


		public string FieldStruct
		{
			get { throw new Exception("The method or operation is not implemented."); }
		}

		public string FieldStatement
		{
			get { throw new Exception("The method or operation is not implemented."); }
		}
		#endregion

		internal virtual IDataField NetVariable
		{
			get
			{
				return variable;
			}
			set
			{
				variable = value;
			}
		}
		
		public bool IsNetVariable
		{
			get
			{
				// The field counts as a variable whenever a variable object has been attached
				// through NetVariable.
				return variable != null;
			}
		}
		
		public void UpdateNetVariable()
		{
			// Copies the field's settings to the attached variable, but only when that variable
			// implements IDataFieldStored; otherwise nothing is copied.
			IDataFieldStored v = variable as IDataFieldStored;
			if (v != null)
			{
				v.BaseType = BaseType;
				v.Description = Description;
				v.Label = Label;
				v.DataType = DataType;
				v.BaseType = BaseType;
				v.Dimension1 = Dimension1;
				v.Dimension2 = Dimension2;
				v.Dimension3 = Dimension3;
				v.Dimension4 = Dimension4;
				v.Characters = Characters;
				v.Places = Places;
				v.CaseAttribute = CaseAttribute;
				v.FlagImmediate = FlagImmediate;
				v.FlagPassword = FlagPassword;
				v.FlagReadOnly = FlagReadOnly;
				v.Message = Message;
				v.ToolTip = ToolTip;
				v.PromptText = PromptText;
				v.RowPicture = RowPicture;
				v.ScreenPicture = ScreenPicture;
				v.Static = Static;
				v.TypingMode = TypingMode;
				v.ValidityChecks = ValidityChecks;
				v.ValidationTrueValue = ValidationTrueValue;
				v.ValidationFalseValue = ValidationFalseValue;
				v.ValidationChoices = ValidationChoices;
				v.ValidationValues = ValidationValues;
				v.ValidationHasHigh = ValidationHasHigh;
				v.ValidationHighestValue = ValidationHighestValue;
				v.ValidationHasLow = ValidationHasLow;
				v.ValidationLowestValue = ValidationLowestValue;
				v.WindowControls = WindowControls;
				v.ReportControls = ReportControls;
			}
		}
		
		protected override void DoDispose()
		{
			// The relation list is disposed before the base class runs its own disposal.
			if (listOfRelationsUsingThisField != null)
				listOfRelationsUsingThisField.Dispose();
			base.DoDispose();
		}
		#region Find-Replace
		
		protected override bool DoReplace(string propertyName, string findWhat, string newValue, SearchCancelEventArgs e)
		{
			// The property name is compared case-insensitively using the current culture. In this
			// branch findWhat is not used, and newValue is looked up as an item in the dictionary.
			if (propertyName.Equals("DerivedFromField", StringComparison.CurrentCultureIgnoreCase))
			{
				// The value is accepted only when it names a field, and is then written and marks
				// the dictionary dirty. Any other item, or no match, returns false and
				// DerivedFromField is left as it was.
				DataDictionaryItem ddItem = this.DataDictionary.Find(newValue);
				if (ddItem != null && ddItem is DDField)
				{
					DerivedFromField = (DDField)ddItem;
					Update();
					DataDictionary.IsDirty = true;
					return true;
				}
				return false;
			}
			return base.DoReplace(propertyName, findWhat, newValue, e);
		}
		#endregion

		/// <summary>
		/// This list is static, so every field in the process shares it.
		/// </summary>
		public static FormTabCollection FormTabList = new FormTabCollection();

		#region Options
		/// <summary>
		/// Holds one option name with its value. The type starts as String until it is set through
		/// Type.
		/// </summary>
		private class OptionDetails
		{
			private string option;
			private string value;
			private OptionType type;

			internal OptionDetails(string option)
			{
				this.option = option;
				this.type = OptionType.String;
			}
			
			internal string Option
			{
				get { return option; }
			}

			internal string Value
			{
				get { return value; }
				set { this.value = value; }
			}

			internal OptionType Type
			{
				get { return type; }
				set { type = value; }
			}
		}
		#endregion
		
		#region struct TxaDetails
		private partial class TxaDetails
		{
			/// <summary>
			/// The dictionary this entry is read for, set once by the constructor.
			/// </summary>
			private DDDataDictionary dictionary;
			private string longDescription;
			private List<OptionDetails> options;

			/// <summary>
			/// These four are set by ProcessQuickCodes from the !NOPOPULATE, !TAB, ORDER and
			/// VERTICALSPACE codes.
			/// </summary>
			private bool doNotPopulate;
			private string tabPage;
			private PopulationOrderType order;
			private bool verticalSpace;
			
			private string screenStructure;
			private string reportStructure;
			
			private string choices;
			
			private bool hasLow;
			private double low;
			private bool hasHigh;
			private double high;
			private FieldValidationType validityType;
			
			private string initialValue;
			private string prompt;
			private string header;
			private string helpId;
			private string message;
			private string toolTip;
			
			private string picture;
			private FieldCaseType caseType;
			private FieldTypingModeType typeMode;
			private FieldJustificationType justification;
			private short offset;
			
			private bool password;
			private bool readOnly;
			private bool immediate;

			private string trueValue;
			private string falseValue;
			private string valuesString;
			
			private DDField derivedField;
			
			private TxaDetails(DDDataDictionary dict)
			{
				dictionary = dict;
				options = new List<OptionDetails>();
			}
			
			/// <summary>
			/// Parses one quick-code line such as "!TAB(Main) VERTICALSPACE". Here the ')' is at
			/// index 9, so tabPage becomes "Main", and the text left from index 11,
			/// "VERTICALSPACE", sets verticalSpace. The value pos and the running tabPosition are
			/// passed to ParsingException to place any error.
			/// </summary>
			private void ProcessQuickCodes(string line, int pos)
			{
				#region ||NOPOPULATE
				// A line holding a single character, such as "!", carries no code and is ignored.
				if (line.Length == 1)
					return;
				
				if (line == "!NOPOPULATE")
				{
					doNotPopulate = true;
					return;
				}
				#endregion

				#region TAB | ORDER | VERTICALSPACE
				//TAB attribute
				int tabPosition;
				if (line.StartsWith("!TAB("))
				{
					int closingBracket = line.IndexOf(')', 5);
					if (closingBracket == -1)
						throw new ParsingException("TAB not terminated", pos, 1);
					
					tabPage = line.Substring(5, closingBracket - 5);
					
					tabPosition = closingBracket + 2;
				}
				else
					tabPosition = 1;
				
				if (tabPosition >= line.Length)
					line = String.Empty;
				else
					line = line.Substring(tabPosition);
				
				//ORDER attribute
				if (line.StartsWith("ORDER("))
				{
					int closingBracket = line.IndexOf(')', 6);
					if (closingBracket == -1)
						throw new ParsingException("ORDER not terminated", pos, tabPosition);
					
					try
					{
						// Enum.Parse throws ArgumentException for a name it does not know, and
						// that exception is rethrown as a ParsingException that points at the
						// ORDER value.
						order = (PopulationOrderType)Enum.Parse(typeof(PopulationOrderType), line.Substring(6, closingBracket - 6));
					}
					catch (ArgumentException)
					{
						throw new ParsingException("Unknown ORDER", pos, tabPosition + 6);
					}
					
					// The column used in error reports is moved past the ORDER code and the space
					// after it.
					tabPosition += closingBracket + 2;
					if (closingBracket == line.Length - 1)
						line = String.Empty;
					else
						line = line.Substring(closingBracket + 2);
				}

				//VERTICALSPACE attribute
				if (line == "VERTICALSPACE")
				{
					verticalSpace = true;
					return;
				}

				// Any text left over after the known codes is rejected, and the error points at
				// the column where it starts.
				if (line.Length > 0)
					throw new ParsingException("Unknown Quick Code", pos, tabPosition);
				#endregion
			}
		}
		#endregion
	}
}
