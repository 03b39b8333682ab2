namespace DorbeVo.DataDictionary
{
	using Clarion.Windows.Forms;
	using ICSharpCode.Core;
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Collections.Generic;
	using System.Data;
	using DorbeVo.DataDictionary.Design;
	using System.Windows.Forms;
	
	/// <summary>
	/// Holds the instance for a DorbeVo DataDictionary Field
	/// </summary>
	public partial class DDField : DDLabeledItem, IField, IDataField
	{
		#region Events - Dimension

		public event EventHandler Dimension1Changed;

		/// <summary>
		/// gets the dimension based on the 1-based index
		/// </summary>
		/// <param name="n"></param>
		/// <returns></returns>
		public ushort GetDimension(int n)
		{
			// Any index outside 1 to 4 returns 0, the same as an unused dimension.
			switch (n)
			{
				case 1:
					return this.Dimension1;
				case 2:
					return this.Dimension2;
				case 3:
					return this.Dimension3;
				case 4:
					return Dimension4;
				default:
					return 0;
			}
		}

		public void SetDimension(int n, ushort value)
		{
			// Any index outside 1 to 4 is ignored.
			switch (n)
			{
				case 1:
					this.Dimension1 = value;
					break;
				case 2:
					this.Dimension2 = value;
					break;
				case 3:
					this.Dimension3 = value;
					break;
				case 4:
					this.Dimension4 = value;
					break;
			}
		}

		/// <summary>
		/// Gets or sets the first dimension if this is an ARRAY
		/// </summary>
		public ushort Dimension1
		{
			get { return _Dimension1; }
			set
			{
				if (_Dimension1 != value)
				{
					// Raising a dimension above 1 is refused while any key of the file uses this
					// field. The check is skipped until the file's field list is inited, so
					// loading can set dimensions in any order.
					if (value > 1 && File != null && File.Fields.IsInited)
						foreach (DDKey key in File.Keys)
							if (key.FieldIsUsed(this))
								throw new InvalidKeyDimException(this);

					// The size before the change is passed to OnSizeChanged so it can compare the
					// old and new size.
					ulong size = FieldSize;
					// The snapshot is taken before any mutation, so Touch records one undo step
					// holding the prior state.
					DDField preChange = (DDField)GetTouchCopy();;

					// Touching is suspended so the cascaded Dimension2 reset records no undo step
					// of its own. The whole change is recorded once, by the Touch after
					// EnableTouching.
					this.SuspendTouching();
					_Dimension1 = value;
					// Zero ends the array. Clearing Dimension1 clears Dimension2, whose setter
					// clears Dimension3, which clears Dimension4, so through these setters a
					// nonzero dimension never follows a zero one.
					if (_Dimension1 == 0)
						Dimension2 = 0;					
					this.OnSizeChanged(size);
					if (Dimension1Changed != null)
						Dimension1Changed(this, null);
					this.EnableTouching();
					this.Touch(preChange);
				}
			}
		}


		public event EventHandler Dimension2Changed;

		/// <summary>
		/// Gets or sets the second dimension, if this is an ARRAY
		/// </summary>
		public ushort Dimension2
		{
			get { return _Dimension2; }
			set
			{
				if (_Dimension2 != value)
				{
					ulong size = FieldSize;
					DDField preChange = (DDField)GetTouchCopy();;

					this.SuspendTouching();
					_Dimension2 = value;
					if (_Dimension2 == 0)
						Dimension3 = 0;					
					this.OnSizeChanged(size);
					if (Dimension2Changed != null)
						Dimension2Changed(this, null);
					this.EnableTouching();
					this.Touch(preChange);
				}
			}
		}


		public event EventHandler Dimension3Changed;

		/// <summary>
		/// Gets or sets the third dimension, if this is an ARRAY
		/// </summary>
		public ushort Dimension3
		{
			get { return _Dimension3; }
			set
			{
				if (_Dimension3 != value)
				{
					ulong size = FieldSize;
					DDField preChange = (DDField)GetTouchCopy();;

					this.SuspendTouching();
					_Dimension3 = value;
					if (_Dimension3 == 0)
						Dimension4 = 0;					
					this.OnSizeChanged(size);
					if (Dimension3Changed != null)
						Dimension3Changed(this, null);
					this.EnableTouching();
					this.Touch(preChange);
				}
			}
		}

		/// <summary>
		/// Gets or sets the fourth dimension, if this is an ARRAY
		/// </summary>
		public ushort Dimension4
		{
			get { return _Dimension4; }
			set
			{
				if (_Dimension4 != value)
				{
					ulong size = FieldSize;
					DDField preChange = (DDField)GetTouchCopy();

					// Dimension4 has nothing to cascade, so touching is not suspended here and no
					// event is raised.
					_Dimension4 = value;
					this.Touch(preChange);
					this.OnSizeChanged(size);
				}
			}
		}

		#endregion

		#region Row Picture

		/// <summary>
		/// Gets a value indicating if the RowPicture property has meaning for this instance.
		/// </summary>
		public bool CanHaveRowPicture
		{
			// Only memo fields use a row picture.
			get { return this.DataType == Design.FieldType.MEMO; }
		}
		
		/// <summary>
		/// Test to see if two strings are different where null values and empty strings are considered the same.
		/// </summary>
		/// <param name="s1"></param>
		/// <param name="s2"></param>
		/// <returns></returns>
		internal static bool IsDifferentString(string s1, string s2)
		{
			// Null and empty count as equal: (null, "") gives false, ("a", null) gives true and
			// ("a", "a") gives false. Setters use this so moving between null and empty records no
			// change.
			return (!String.IsNullOrEmpty(s1) || !String.IsNullOrEmpty(s2)) && s1 != s2;
		}

		public string ActualRowPicture
		{
			get { return LikedField.RowPicture; }
		}

		/// <summary>
		/// Gets or sets the RowPicture string
		/// </summary>
		public string RowPicture
		{
			get { return _RowPicture; }
			set
			{
				if (DDField.IsDifferentString(_RowPicture, value))
				{
					// The picture is checked before the snapshot, so a rejected value throws with
					// nothing changed or recorded.
					try
					{
						PictureEditor.FieldSize(value);
					}
					catch (ArgumentException ex)
					{
						// An ArgumentException from the size check is reported as a picture
						// without a fixed length. The Data entry lets callers tell this case apart
						// from any other rejected picture.
						throw new InvalidOperationException(ResourceService.GetString("DorbeVo.DataDictionary.Exception.Field.InitialValue.NotFixedLengthRowPicture"))
							{ Data = { { "NotFixedLengthRowPicture", null } } };
					}
					catch
					{
						// Any other failure of the size check is reported as an invalid picture.
						throw new InvalidOperationException(ResourceService.GetString("DorbeVo.DataDictionary.Exception.Field.InitialValue.InvalidRowPicture"));
					}
					
					DataDictionaryItem preChange = GetTouchCopy();

					_RowPicture = value;
					this.Touch(preChange);
				}
			}
		}
		#endregion

		#region Screen Picture

		public event EventHandler ScreenPictureChanged;
		
		private void OnScreenPictureChanged()
		{
			if (ScreenPictureChanged != null)
				ScreenPictureChanged(this, null);
		}

		public string ScreenPicture
		{
			get
			{
				// An empty stored picture means the default built from the type, Characters and
				// Places is used. A stored empty is never returned, and setting null or empty
				// reverts to the default.
				if (String.IsNullOrEmpty(screenPictureValue))
					return DefaultPicture(this.fieldType, Characters, Places);

				return screenPictureValue;
			}
			set
			{
				if (DDField.IsDifferentString(screenPictureValue, value))
				{
					DataDictionaryItem preChange = GetTouchCopy();
				
					this.screenPictureValue = value;
					OnScreenPictureChanged();
					this.Touch(preChange);
				}
			}
		}

		/// <summary>
		/// Set the picture for this field only if PictureLocked is false
		/// </summary>
		private void SetScreenPictureIfNotLocked(string value)
		{
			// Locked pictures ignore this call; assigning ScreenPicture directly still changes
			// them.
			if (!pictureIsLocked)
				ScreenPicture = value;
		}

		public bool PictureLocked
		{
			get { return pictureIsLocked; }
			set
			{
				if (pictureIsLocked != value)
				{
					DataDictionaryItem preChange = GetTouchCopy();

					pictureIsLocked = value;
					this.Touch(preChange);
				}
			}
		}
		#endregion

		#region Prompt Properties

		/// <summary>
		/// Convert a label value to it's corresponding Prompt value
		/// </summary>
		private string GetPromptHeading(string label)
		{
			char c;
			stype lastct = stype.space;
			StringBuilder builder = new StringBuilder(label.Length);

			for (int i = 0; i < label.Length; i++)
			{
				c = label[i];

				stype ct = lastct;
				if (Char.IsUpper(c))
				{
					if (lastct == stype.upper || lastct == stype.uppers)
					{
						ct = stype.uppers;
						lastct = stype.uppers;
					}
					else
					{
						lastct = stype.upper;
					}
				}
				else if (Char.IsLower(c))
				{
					lastct = stype.lower;
				}
				else if (Char.IsDigit(c))
				{
					lastct = stype.digit;
				}
				else if (c == '_')
				{
					lastct = stype.space;
					c = ' ';
				}
				else
				{
					lastct = stype.punct;
				}

				// A space goes before a character whose class differs from the previous one. There
				// are two exceptions: a lowercase letter right after a single capital, and a
				// change where either class is the zero value of stype. Capitals after the first
				// in a run are classed as uppers, so the run stays together. Underscores become
				// spaces.
				if (lastct != ct && (ct != 0) && (lastct != 0)
				    && (ct != stype.upper || lastct != stype.lower))
				{
					builder.Append(' ');
				}

				builder.Append(c);
			}

			return builder.ToString();
		}

		public event EventHandler PromptTextChanged;

		/// <summary>
		/// Gets or sets the PromptText of this field
		/// </summary>
		public string PromptText
		{
			get
			{
				// The prompt is derived from Label on first read and cached, so later label
				// changes do not alter it until it is set back to null. This caching writes the
				// field without a Touch.
				if (prompt == null)
					prompt = GetPromptHeading(Label) + ":";

				return prompt;
			}
			set
			{
				if (IsDifferentString(prompt, value))
				{
					DataDictionaryItem preChange = GetTouchCopy();
					
					prompt = value;
					this.Touch(preChange);

					if (PromptTextChanged != null)
						PromptTextChanged(this, null);
				}
			}
		}

		public event EventHandler ColumnHeadingChanged;

		/// <summary>
		/// Gets or sets the ColumnHeading of this field
		/// </summary>
		public string ColumnHeading
		{
			get
			{
				// Same caching as PromptText, without the trailing colon.
				if (heading == null)
					heading = GetPromptHeading(this.Label);

				return heading;
			}
			set
			{
				if (IsDifferentString(heading, value))
				{
					DataDictionaryItem preChange = GetTouchCopy();
					
					heading = value;
					this.Touch(preChange);

					if (ColumnHeadingChanged != null)
						ColumnHeadingChanged(this, null);
				}
			}
		}

		#endregion

		#region - Screen Presentation -

		/// <summary>
		/// Gets or sets the freeze property indicating if this field has been frozen (and shouldn't be updated from other fields)
		/// </summary>
		public bool Freeze
		{
			get { return freezeProperties; }
			set
			{
				if (freezeProperties != value)
				{
					DataDictionaryItem preChange = GetTouchCopy();

					freezeProperties = value;

					if (FreezeChanged != null)
						FreezeChanged(this, null);

					// A frozen field stops listening to the field it derives from, and unfreezing
					// subscribes again. The change check above keeps the handler from being
					// attached twice.
					if ( fieldThisFieldIsDerivedFrom != null )
					{
						if ( value )
							fieldThisFieldIsDerivedFrom.FieldUpdated -= new EventHandler( this.DerivedFromField_ItemChanged );
						else
							fieldThisFieldIsDerivedFrom.FieldUpdated += new EventHandler( this.DerivedFromField_ItemChanged );
					}

					this.Touch(preChange);
				}
			}
		}

		/// <summary>
		/// Gets or sets the DataEntryCase property, which affects the way text in this field appears while entering
		/// </summary>
		public FieldCaseType CaseAttribute
		{
			get { return dataEntryCase; }
			set
			{
				if (dataEntryCase != value)
				{
					DataDictionaryItem preChange = GetTouchCopy();

					dataEntryCase = value;

					this.Touch(preChange);

					if (CaseAttributeChanged != null)
						CaseAttributeChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the TypeMode, which defines rules of entry (like numbers only)
		/// </summary>
		public FieldTypingModeType TypingMode
		{
			get { return typingMode; }
			set
			{
				if (typingMode != value)
				{
					DataDictionaryItem preChange = GetTouchCopy();

					typingMode = value;

					this.Touch(preChange);

					if (TypingModeChanged != null)
						TypingModeChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating how the text should be justified (if at all) on this field
		/// </summary>
		public FieldJustificationType Justification
		{
			get { return textJustification; }
			set
			{
				if (textJustification != value)
				{
					DataDictionaryItem preChange = GetTouchCopy();

					textJustification = value;
					
					// Clearing Offset when there is no justification is folded into this same undo
					// step.
					this.SuspendTouching();
					if (value == FieldJustificationType.None)
						Offset = 0;
					this.EnableTouching();
					
					this.Touch(preChange);

					if (JustificationChanged != null)
						JustificationChanged(this, EventArgs.Empty);
				}
			}
		}

		public event EventHandler OffsetChanged;

		/// <summary>
		/// Gets or sets the justification offset of this field
		/// </summary>
		public short Offset
		{
			get { return justificationOffset; }
			set
			{
				if (justificationOffset != value)
				{
					DataDictionaryItem preChange = GetTouchCopy();
					
					justificationOffset = value;
					this.Touch(preChange);
					
					if (OffsetChanged != null)
						OffsetChanged(this, EventArgs.Empty);
				}
			}
		}

		public bool FlagImmediate
		{
			get { return immediateFlag; }
			set
			{
				if (immediateFlag != value)
				{
					DataDictionaryItem preChange = GetTouchCopy();

					immediateFlag = value;

					this.Touch(preChange);

					if (FlagImmediateChanged != null)
						FlagImmediateChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to show put BULLETs in place of the underlying characters
		/// </summary>
		public bool FlagPassword
		{
			get { return password; }
			set
			{
				if (password != value)
				{
					DataDictionaryItem preChange = GetTouchCopy();
					
					password = value;
					this.Touch(preChange);

					if (FlagPasswordChanged != null)
						FlagPasswordChanged(this, EventArgs.Empty);
				}
			}
		}

		public event EventHandler FlagReadOnlyChanged;

		/// <summary>
		/// Gets or sets a value indicating if this field can be edited
		/// </summary>
		public bool FlagReadOnly
		{
			get { return readOnlyFlag; }
			set
			{
				if (readOnlyFlag != value)
				{
					DataDictionaryItem preChange = GetTouchCopy();

					readOnlyFlag = value;

					if (this.FlagReadOnlyChanged != null)
						FlagReadOnlyChanged(this, new PropertyChangedEventArgs<bool>(((DDField)preChange).FlagReadOnly, this.FlagReadOnly));
					this.Touch(preChange);
				}
			}
		}


		/// <summary>
		/// Gets or sets the field this field is declared OVER
		/// </summary>
		public DDField OverField
		{
			get { return fieldThatThisFieldIsOver; }
			set
			{
				if (fieldThatThisFieldIsOver != value)
				{
					// Handlers move from the old OVER field to the new one, so only the current
					// target can clear this field when it is removed.
					if (fieldThatThisFieldIsOver != null)
					{
						fieldThatThisFieldIsOver.ItemRemoved -= new EventHandler<DataDictionaryEventArgs>(this.OverField_ItemRemoved);
						fieldThatThisFieldIsOver.ItemRemovedSideEffectsEvent -= new EventHandler<ItemDeleteSideEffectsEventArgs>(this.OverField_ItemRemovedSideEffects);
					}
					
					DataDictionaryItem preChange = GetTouchCopy();
					fieldThatThisFieldIsOver = value;
					this.Touch(preChange);
					
					if (value != null)
					{
						fieldThatThisFieldIsOver.ItemRemoved += new EventHandler<DataDictionaryEventArgs>(this.OverField_ItemRemoved);
						fieldThatThisFieldIsOver.ItemRemovedSideEffectsEvent += new EventHandler<ItemDeleteSideEffectsEventArgs>(this.OverField_ItemRemovedSideEffects);
					}
				}
			}
		}


		/// <summary>
		/// Gets a list of fields that could potentially be used as 'OVER' fields
		/// </summary>
		public DataDictionaryItemList<DDField> PossibleOverFields
		{
			get { return Container.FieldsThatTheFieldCanBeOver(this); }
		}

		/// <summary>
		/// Event handler called when <see cref="P:Field.OverField"/> is deleted
		/// </summary>
		private void OverField_ItemRemoved(object sender, DataDictionaryEventArgs e)
		{
			// Once the OVER field is gone, this field drops the reference and refreshes.
			this.OverField = null;
			this.Update();
		}

		/// <summary>
		/// Event handler called when <see cref="P:Field.OverField"/> will be deleted
		/// </summary>
		private void OverField_ItemRemovedSideEffects(object sender, ItemDeleteSideEffectsEventArgs e)
		{
			// No warning is added when the removed item is a parent of this field. Otherwise the
			// deletion lists this field as affected.
			if (!IsParent(e.Item))
			{
				e.Add(this, ResourceService.GetString(
				          "DorbeVo.DataDictionary.Field.Delete.Over"));
			}
		}
		
		#endregion

		#region - Initial Value Properties -

		public FieldInitialValueType InitialValueType
		{
			get { return typeOfInitialValue; }
			set
			{
				if (value != typeOfInitialValue)
				{
					DataDictionaryItem preChange = GetTouchCopy();
						
					typeOfInitialValue = value;

					SuspendTouching();
					// Any initial value type other than InitialValue forces the field read-only within the
					// same undo step. Returning to InitialValue leaves FlagReadOnly as it is.
					if (value != FieldInitialValueType.InitialValue)
						FlagReadOnly = true;
					EnableTouching();
						
					this.Touch(preChange);
				}
			}
		}		

		public string InitialValue
		{
			get { return initialValueValue; }
			set
			{
				if (IsDifferentString(initialValueValue, value))
				{
					// Identity columns take Seed and Increment instead of an initial value. A
					// value stored before the type was switched is kept.
					if (InitialValueType == FieldInitialValueType.IdentityColumn || InitialValueType == FieldInitialValueType.ServerSideIdentityColumn)
						throw new InvalidOperationException(ResourceService.GetString("DorbeVo.DataDictionary.Exception.Field.InitialValue.InvalidInitialValueType"));
						
					DataDictionaryItem preChange = GetTouchCopy();

					initialValueValue = value;

					this.Touch(preChange);
				}
			}
		}

		public int Seed
		{
			get { return initialSeed; }
			set
			{
				if (value != initialSeed)
				{
					// Seed and Increment require an identity type, so InitialValueType has to be
					// set first.
					if (InitialValueType != FieldInitialValueType.IdentityColumn && InitialValueType != FieldInitialValueType.ServerSideIdentityColumn)
						throw new InvalidOperationException(ResourceService.GetString("DorbeVo.DataDictionary.Exception.Field.Seed.InvalidInitialValueType"));
						
					DataDictionaryItem preChange = GetTouchCopy();

						initialSeed = value;

					this.Touch(preChange);
				}
			}
		}

		public int Increment
		{
			get { return initialIncrement; }
			set
			{
				if (value != initialIncrement)
				{
					if (InitialValueType != FieldInitialValueType.IdentityColumn && InitialValueType != FieldInitialValueType.ServerSideIdentityColumn)
						throw new InvalidOperationException(ResourceService.GetString("DorbeVo.DataDictionary.Exception.Field.Increment.InvalidInitialValueType"));
						
					DataDictionaryItem preChange = GetTouchCopy();

					initialIncrement = value;

					this.Touch(preChange);
				}
			}
		}

     public bool DoNotAutoPopulate
     {
         get { return _DoNotAutoPopulate; }
         set
         {
             if (_DoNotAutoPopulate != value)
             {
                 DataDictionaryItem preChange = GetTouchCopy();

                 _DoNotAutoPopulate = value;

                 this.Touch(preChange);
             }
         }
     }

	 public PopulationOrderType PopulationOrder
     {
         get { return _PopulationOrder; }
         set
         {
             if (_PopulationOrder != value)
             {
                 DataDictionaryItem preChange = GetTouchCopy();
                 
				 _PopulationOrder = value;
                 
                 this.Touch(preChange);
             }
         }
     }

		#endregion

		#region - Appearance in window -
		
		public string FormTab
		{
			get { return theFormThisFieldShouldAppearOn; }
			set
			{
				if (DDField.IsDifferentString(theFormThisFieldShouldAppearOn, value))
				{
					DataDictionaryItem preChange = GetTouchCopy();

					// FormTabList is kept in step: the old tab name is removed and the new one
					// added.
					FormTabList.Remove(theFormThisFieldShouldAppearOn);
					theFormThisFieldShouldAppearOn = value;
					FormTabList.Add(theFormThisFieldShouldAppearOn);

					this.Touch(preChange);
				}
			}
		}

		public bool AddVerticalSpace
		{
			get { return _AddVerticalSpace; }
			set
			{
				if (_AddVerticalSpace != value)
				{
					DataDictionaryItem preChange = GetTouchCopy();
					
					_AddVerticalSpace = value;					
					this.Touch(preChange);
				}
			}
		}
		#endregion

		#region - Help Tooltip etc -

		public event EventHandler HelpIDChanged;

		/// <summary>
		/// Gets or sets the Id used by the HelpSystem.
		/// </summary>
		public string HelpID
		{
			get { return _HelpID; }
			set
			{
				if (DDField.IsDifferentString(_HelpID, value))
				{
					DataDictionaryItem preChange = GetTouchCopy();

					_HelpID = value;

					this.Touch(preChange);

					if (HelpIDChanged != null)
						HelpIDChanged(this, null);
				}
			}
		}

		public event EventHandler MessageChanged;

		/// <summary>
		/// Gets or sets the Message property of this field
		/// </summary>
		public string Message
		{
			get { return helpMessage; }
			set
			{
				if (DDField.IsDifferentString(helpMessage, value))
				{
					DataDictionaryItem preChange = GetTouchCopy();

					helpMessage = value;

					this.Touch(preChange);

					if (MessageChanged != null)
						MessageChanged(this, null);
				}
			}
		}

		public event EventHandler ToolTipChanged;

		/// <summary>
		/// Gets or sets the ToolTip which appears when the mouse is held over this field
		/// </summary>
		public string ToolTip
		{
			get { return helpToolTip; }
			set
			{
				if (DDField.IsDifferentString(helpToolTip, value))
				{
					DataDictionaryItem preChange = GetTouchCopy();

					helpToolTip = value;

					this.Touch(preChange);

					if (ToolTipChanged != null)
						ToolTipChanged(this, null);
				}
			}
		}
		
		#endregion

		#region - Validation and Lookup -

		private string FormatValidation(bool withName, string format, params object[] parameters)
	    {
		    // With the name, Name becomes {0} and the caller's parameters shift to {1} onward.
		    // Without it, the ".NoLabel" resource is used with parameters from {0}. For InRange
		    // with the name, {0} is Name, {1} is ValidationHasLow and {2} is ValidationHasHigh.
		    if (withName)
		    {
				List<object> items = new List<object>(parameters);
				items.Insert(0, this.Name);
	
		       	return String.Format(ResourceService.GetString(format), items.ToArray());
		    }
		    

		    return String.Format(ResourceService.GetString(format + ".NoLabel"), parameters);
	    }

	    /// <summary>
	    /// Translate the validation attributes to a string
	    /// </summary>
	    /// <param name="withName"></param>
	    /// <param name="emptyStringForNoValidation"></param>
	    /// <returns></returns>
	    public string ValidationToString(bool withName, bool emptyStringForNoValidation)
	    {
	        switch (validityType)
	        {
				case FieldValidationType.Boolean:
                {
                    // Blank true or false values fall back to the resource text in the description
                    // only; the stored values stay blank.
                    string validTrue = String.IsNullOrEmpty(ValidationTrueValue) ? 
						ResourceService.GetString("DorbeVo.DataDictionary.Field.Validation.Boolean.True") : ValidationTrueValue;
						
                    string validFalse = String.IsNullOrEmpty(ValidationFalseValue) ? 
						ResourceService.GetString("DorbeVo.DataDictionary.Field.Validation.Boolean.False") : ValidationFalseValue;
					return FormatValidation(withName, "DorbeVo.DataDictionary.Field.Validation.Boolean", validTrue, validFalse);
            	}
            	
	           case FieldValidationType.InFile:
	                return FormatValidation(withName, "DorbeVo.DataDictionary.Field.Validation.InFile", ValidationLookupTable == null ? String.Empty : ValidationLookupTable.Label);
	            
	            case FieldValidationType.InList:
				    // The ".WithValues" text is used only when separate stored values exist.
				    if (String.IsNullOrEmpty(this.ValidationValues))
				    {
						return FormatValidation(withName, "DorbeVo.DataDictionary.Field.Validation.InList", ValidationChoices);
	                }
	                
					return FormatValidation(withName, "DorbeVo.DataDictionary.Field.Validation.InList.WithValues", ValidationChoices, ValidationValues);

	            case FieldValidationType.InRange:
	                return FormatValidation(withName, "DorbeVo.DataDictionary.Field.Validation.InRange", ValidationHasLow, ValidationHasHigh);

	            case FieldValidationType.NonZero:
	                return FormatValidation(withName, "DorbeVo.DataDictionary.Field.Validation.NonZero");

	            case FieldValidationType.None:
				default:
	                // With emptyStringForNoValidation set, None and any unlisted type give an
	                // empty string instead of the "no validation" text.
	                return emptyStringForNoValidation ? String.Empty : FormatValidation(withName, "DorbeVo.DataDictionary.Field.Validation.None");
	        }
	    }

		/// <summary>
		/// Gets or sets the type of validation employed by this field
		/// </summary>
		public FieldValidationType ValidityChecks
		{
			get { return validityType; }
			set
			{
				if (validityType != value)
				{
					DataDictionaryItem preChange = GetTouchCopy();

					// Settings of the old type are cleared in the same undo step. The switch reads
					// the old type because the new one is stored only afterwards.
					SuspendTouching();

					switch (validityType)
					{
						case FieldValidationType.Boolean:
							ValidationFalseValue = String.Empty;
							ValidationTrueValue = String.Empty;
							break;
						case FieldValidationType.InFile:
							ValidationLookupTable = null;
							break;
						// InList and None share Choices and Values. Moving between those two keeps
						// the lists, and any other move clears them.
						case FieldValidationType.InList:
							if (value != FieldValidationType.None)
							{
								ValidationChoices = String.Empty;
								ValidationValues = String.Empty;
							}
							break;
						case FieldValidationType.InRange:
							ValidationHasLow = false;
							ValidationHasHigh = false;
							break;
						case FieldValidationType.None:
							if (value != FieldValidationType.InList)
							{
								ValidationChoices = String.Empty;
								ValidationValues = String.Empty;
							}
							break;
					}

					validityType = value;

					EnableTouching();

					this.Touch(preChange);

					if (ValidityChecksChanged != null)
						ValidityChecksChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the text corresponding to a set of Possible values
		/// </summary>
		public string ValidationChoices
		{
			get { return choices; }
			set
			{
				if (DDField.IsDifferentString(ValidationChoices, value))
				{
					DataDictionaryItem preChange = GetTouchCopy();

					choices = value;

					this.Touch(preChange);

					if (ValidationChoicesChanged != null)
						ValidationChoicesChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the Possible Values, correponding to the text displayed by the <see cref="P:Field.ValidationChoices"/> property
		/// </summary>
		public string ValidationValues
		{
			get { return values; }
			set
			{
				if (DDField.IsDifferentString(values, value))
				{
					DataDictionaryItem preChange = GetTouchCopy();

					values = value;
					this.Touch(preChange);

					if (ValidationValuesChanged != null)
						ValidationValuesChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the lower bound is valid for this field
		/// </summary>
		public bool ValidationHasLow
		{
			get { return validationCanBeLow; }
			set
			{
				if (validationCanBeLow != value)
				{
					DataDictionaryItem preChange = GetTouchCopy();

					SuspendTouching();
					// This branch runs only when the bound is being turned off, since the new
					// value differs from the old one. The lowest value is then reset to 0.
					if (validationCanBeLow)
						ValidationLowestValue = 0;

					validationCanBeLow = value;
					EnableTouching();
					this.Touch(preChange);
				}
			}
		}
		#endregion
	}
}
