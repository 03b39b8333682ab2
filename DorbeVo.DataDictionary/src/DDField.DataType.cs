/*
 * Works out which data types a dictionary field may take and keeps its dependent settings in step
 * when the type, size or base type changes. Type choices come from the file driver's supported
 * types, filtered by key use, the BLOB/MEMO quota and the maximum record length. Outside a file,
 * they come from the full enum, filtered by ValidType and the kind of container. Each setter takes
 * a touch copy before changing a value and passes it to Touch afterwards. Setters that also reset
 * other properties wrap those writes in SuspendTouching/EnableTouching. Size follows ItemSize
 * times Dimensions, and declaration text is built with Clarion literal escaping and padding.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

using ClarionCompilerFile;
using Clarion;
using ICSharpCode.Core;
using Clarion.Windows.Forms;

#endregion

namespace DorbeVo.DataDictionary
{
	public partial class DDField : DDLabeledItem, DorbeVo.DataDictionary.Design.IColumn
	{
		/// <summary>
		/// Backing delegates for the custom add/remove events declared below; each stays null until
		/// a handler subscribes, so every raiser checks for null first.
		/// </summary>
		private EventHandler referenceChanged;
		private EventHandler<PropertyChangedEventArgs<ulong>> sizeHasChanged;
		private EventHandler charactersChanged;
		private EventHandler<PropertyVisibilityEventArgs> characterVisibilityChanged;
		private EventHandler decimalPlacesChanged;

		/// <summary>
		/// For a field in a file that is not trigger data, the driver's supported types are
		/// filtered one by one. Otherwise every enum value passing ValidType is offered, minus MEMO
		/// for globals and field lists and minus non-pool types in a DDPool. A new list is built on
		/// each read.
		/// </summary>
		public System.Collections.Generic.List<Design.FieldType> ValidTypes
		{
			get
			{
				List<Design.FieldType> types = new List<Design.FieldType>();
				if (IsTriggerData == false &&
					File != null)
				{
					FileDriver driver = File.FileDriver;
					System.Collections.Generic.List<Design.FieldType> supported = new List<Design.FieldType>(Array.ConvertAll(driver.Base.GetSupportedDataTypes(), t => (Design.FieldType)t));
					
					foreach (Design.FieldType type in supported)
					{
						bool isSupported = true;
						
						// The BLOB/MEMO quota is checked only when the field is not already a BLOB
						// or MEMO.
						if (IsBLOBorMEMO == false)
						{
							if (type == Design.FieldType.BLOB ||
								type == Design.FieldType.MEMO )
							{
								// BLOB and MEMO are offered only when Parent is a DDBaseFile and
								// BaseFile.Blobs + BaseFile.Memos is below the driver's MaxMemos.
								// For example, with MaxMemos 2 and one BLOB plus one MEMO already
								// present, both are dropped.
								if (Parent is DDBaseFile == false)
								{
									isSupported = false;
								}
								else if (BaseFile.Blobs + BaseFile.Memos < File.FileDriver.Base.MaxMemos)
								{
									isSupported = true;
								}
								else
								{
									isSupported = false;
								}
							}
						}
						
						// Only the first key that uses this field is consulted, and its
						// TypeAllowedInKey result replaces whatever the BLOB/MEMO check decided.
						foreach (DDKey key in File.Keys)
						{
							if (key.FieldIsUsed(this))
							{
								isSupported = key.TypeAllowedInKey(type);
								break;
							}
						}
						if (isSupported)
						{
							// fieldLen is the smallest record length the candidate type would
							// need: 2 for CSTRING/PSTRING, 1 for other character types, and the
							// fixed buffer size for fixed-size types.
							uint fieldLen;
							switch (type)
							{
								case Design.FieldType.CSTRING:
								case Design.FieldType.PSTRING:
									fieldLen = 2;
									break;
								default:
									if (DataTypeCanHaveCharacters(type))
										fieldLen = 1;
									else
										fieldLen = Clarion.CGroupBuffer.FixedSize((ClarionCompilerFile.FieldType)type);
									break;
							}
							// The field's current size is subtracted because the candidate
							// replaces it; a current BLOB or MEMO counts as 0.
							ulong fieldSize = (IsBLOBorMEMO == false) ? FieldSize : 0;
							switch (type)
							{
								case Design.FieldType.MEMO:
								case Design.FieldType.BLOB:
									break;
								default :
									// For example, with File.Size 100, this field at 10 bytes and
									// a candidate of fixed size 4, the check is 4 + 100 - 10 = 94
									// against MaxRecordLength. BLOB and MEMO skip this check.
									if (fieldLen + File.Size - fieldSize > File.FileDriver.Base.MaxRecordLength)
									{
										continue;
									}
									break;
							}

							types.Add(type);
						}
					}
					// add Like Type to Valid Types list
					if (types.Count > 0 && types.Contains(Design.FieldType.LIKE) == false)
						types.Add(Design.FieldType.LIKE);
				}
				else
				{
					foreach (Design.FieldType type in Enum.GetValues(typeof(Design.FieldType)))
					{
						if (ValidType(type))
						{
							if ((BaseFile is DDGlobal || BaseFile is Schema.FieldList) && type == Design.FieldType.MEMO)
								continue;
							if (BaseFile is DDPool && ValidPoolType(type) == false)
								continue;
							types.Add(type);
						}
					}
				}
				return types;
			}
		}
		
		/// <summary>
		/// Adding MEMO to the returned list does not alter other results, because ValidTypes builds
		/// a fresh list on every read.
		/// </summary>
		private System.Collections.Generic.List<Design.FieldType> ValidLikeTypes
		{
			get
			{
				List<Design.FieldType> types = this.ValidTypes;
				types.Add(Design.FieldType.MEMO);
				return types;
			}
		}
		
		/// <summary>
		/// Follows a LIKE chain by looking up each BaseType with DeepFind until it reaches a field
		/// that is not LIKE. For example, A LIKE(B) and B LIKE(C) with C a LONG returns C. The
		/// chain is not followed when BaseType equals this field's own Label. A null lookup makes
		/// the property return this field.
		/// </summary>
		private DDField LikedField
		{
			get
			{
				DDField f = this;
				if (BaseType != Label)
				{
					for (; f != null && f.DataType == Design.FieldType.LIKE && this.SchemaDataDictionary != null;
					f = (DDField)SchemaDataDictionary.DeepFind(f.BaseType, DictionaryItemType.Field));
				}
				
				if (f == null)
					return this;
				return f;
			}
		}
		
		/// <summary>
		/// The type after resolving LIKE; the same resolution backs ActualCharacters and
		/// ActualPlaces.
		/// </summary>
		public Design.FieldType ActualDataType { get { return LikedField.DataType; } }
		/// <summary>
		/// True only for a GROUP, CLASS or QUEUE declared in place, not held by reference.
		/// </summary>
		public bool IsContainer
		{
			get	{ return (Reference == false && (DataType == Design.FieldType.GROUP || DataType == Design.FieldType.CLASS || DataType == Design.FieldType.QUEUE)); }
		}
		
		public Design.FieldType DataType
		{
            get { return fieldType; }
			set
			{
				if (fieldType != value)
				{
					// The key check runs only once the file's field list reports IsInited. It
					// throws InvalidTypeException before any state is changed.
					if (File != null && File.Fields.IsInited)
					{
						foreach (DDKey key in File.Keys)
						{
							if (key.FieldIsUsed(this) && key.TypeAllowedInKey(value) == false)
							{
								throw new InvalidTypeException(this);
							}
						}
					}
					// The old character capability, type, field size and touch copy are captured
					// before assignment, so the visibility and size comparisons below can use
					// them.
					bool canHaveCharacters = CanHaveCharacters;
					Design.FieldType oldDataType = DataType;
					ulong oldFieldSize = FieldSize;
					DDField touch = (DDField)GetTouchCopy();
					Design.FieldType oldType = fieldType;
                    fieldType = value;
                    // DataTypeHasChanged is raised before the dependent properties are reset, so
                    // handlers see the new type with the old characters, places and base type.
                    if (DataTypeHasChanged != null)
                    {
                        DataTypeHasChanged(this, new PropertyChangedEventArgs<Design.FieldType>(oldType, fieldType));
                    }
					SuspendTouching();
                    // BaseType is kept only for types that name another declaration (GROUP, LIKE,
                    // QUEUE, IMAGE, CLASS). Clearing it goes through the BaseType setter.
                    if (fieldType != Design.FieldType.GROUP &&
                        fieldType != Design.FieldType.LIKE  &&
                        fieldType != Design.FieldType.QUEUE &&
                        fieldType != Design.FieldType.IMAGE &&
                    	fieldType != Design.FieldType.CLASS)
                    {
                        BaseType = String.Empty;
                    }
                    if (fieldType != Design.FieldType.QUEUE &&
                    	fieldType != Design.FieldType.CLASS)
                    {
                        DataTypePrefix = String.Empty;
                    }                	
                    // This only switches Reference on; it never switches it off for types that no
                    // longer require it.
                    if (MustBeReference)
  						Reference = true;
                    
					// Justification and Offset are reset to the per-type defaults on every type
					// change, including changes between similar types.
					FieldOptions opts = DataDictionaryOptionsService.Instance.GetTypeOptions(value);
					Justification = opts.DefaultJustification;
					Offset = opts.DefaultOffset;

					// For a dissimilar type, Characters and Places take DefaultSize values, which
					// raises their own events. Character visibility events fire only when
					// CanHaveCharacters flips; for example, LONG to STRING gives Selectable and
					// STRING to LONG gives Invisible.
					if (SimilarType(value, oldDataType) == false)
					{
						uint characters = 0;
						ushort places = 0;
						DefaultSize(value, ref characters, ref places);
						this.Characters = characters;
						this.Places = places;
                        if (CanHaveCharacters)
                        {
							if (canHaveCharacters == false)
                        		OnCharacterVisibilityChanged(AccessibleStates.Selectable);
                        }
                        else if (canHaveCharacters)
                        	OnCharacterVisibilityChanged(AccessibleStates.Invisible);
					}
					else
					{
						if (oldFieldSize != FieldSize)
	                    	OnCharacterVisibilityChanged(AccessibleStates.Invisible);
					}
					// setting DataType must set to a [secondary] default picture only
					SetScreenPictureIfNotLocked(DefaultPicture(this.fieldType, Characters, Places));
					EnableTouching();
					// The touch copy taken before any change closes the edit, so the type change
					// and all the resets above reach Touch together.
					Touch(touch);
				}
			}
		}
		/// <summary>
		/// True for a non-empty name containing '.', or containing ':' unless it ends with
		/// ":record" in any case. For example, "Cus:Name" and "A.B" give true, while "Cus:Record",
		/// "Customer" and null give false.
		/// </summary>
		static bool IsAFieldName(string value)
		{
			return 
				String.IsNullOrEmpty(value) ? 
					false : 
					(
						value.Contains(".") ||
						(
							value.Contains(":") && 
							value.EndsWith(":record", StringComparison.InvariantCultureIgnoreCase) == false
						)
					);
		}
		public string BaseType
		{
			get { return fileNameOfBaseType; }
			set
			{
				if (IsDifferentString(fileNameOfBaseType, value))
				{
                    bool isFieldName;
                    // isFieldName becomes false only if DeepFind or the cast throws; any exception
                    // type is treated the same.
                    try
                    {
                        DDField likedField = (DDField)SchemaDataDictionary.DeepFind(value, DictionaryItemType.Field);
                    	isFieldName = true;
                    }
                    catch (Exception)
                    {
                    	isFieldName = false;
                    }
					DataDictionaryItem touch = GetTouchCopy();
					string oldValue = fileNameOfBaseType;
					// The new value is stored before validation so that ActualDataType, through
					// LikedField, resolves against it.
					fileNameOfBaseType = value;
					if (isFieldName)
					{	// only fields are allowed to be LIKEed
						if (ValidLikeTypes.Contains(ActualDataType) == false)
						{
							// The finally block restores the previous BaseType before the
							// exception leaves. Touch is then never reached, so a rejected value
							// leaves the field as it was.
							try
							{
								throw new InvalidItemException(this,
							           string.Format(ResourceService.GetString("DorbeVo.DataDictionary.Fields.Exception.LikeTypeInvalid"), this.ActualDataType, File.FileDriver.Name), "BaseType");
							}
							finally
							{
								fileNameOfBaseType = oldValue;
							}
						}
					}
					Touch(touch);
				}
			}
		}
		// strings for ClaStringToString convert
		private static string ClaStringToString(string inStr, bool convertBinary, bool clip)
		{
			StringBuilder sb = new StringBuilder();
			char lastChar = (char)0;
			for (int i=0; i<inStr.Length; i++)
			{
				char curChar = inStr[i];
				if (curChar == '{')
				{
					if (i < inStr.Length - 1 && inStr[i+1] == '{')
					{
						sb.Append(curChar);
						i++;
					}
					else if (convertBinary && i < inStr.Length - 2 && char.IsNumber(inStr[i+1]))
					{
						int j = i + 2;
						for (; j < inStr.Length && char.IsNumber(inStr[j]); j++)
						{ }
						if (j < inStr.Length && inStr[j] == '}')
						{
							int length = int.Parse(inStr.Substring(i+1, j-i-1));
							// The preceding character was already appended once, hence length - 1
							// more copies.
							sb.Append(lastChar, length-1);
							i = j;
						}
						else
						{
							sb.Append(curChar);
						}
					}
					else
					{
						sb.Append(curChar);
					}
				}
				else if (curChar == '<')
				{
					if (i < inStr.Length - 1 && inStr[i+1] == '<')
					{
						sb.Append(curChar);
						i++;
					}
					else if (convertBinary && i < inStr.Length - 2 && char.IsNumber(inStr[i+1]))
					{
						int j = i + 2;
						for (; j < inStr.Length && char.IsNumber(inStr[j]); j++)
						{ }
						if (j < inStr.Length && inStr[j] == '>')
						{
							byte value = byte.Parse(inStr.Substring(i+1, j-i-1));
							sb.Append(ASCIIEncoding.ASCII.GetChars(new byte[]{value})[0]);
							i = j;
						}
						else
						{
							sb.Append(curChar);
						}
					}
					else
					{
						sb.Append(curChar);
					}
				}
				else
				{
					sb.Append(curChar);
					if (curChar == '\'' && i < inStr.Length - 1 && inStr[i+1] == curChar)
					{
						i++;
					}
				}
				// After an escaped pair, lastChar holds the first character of the pair, since i
				// was advanced past the second.
				lastChar = curChar;
			}
			// Clipping trims trailing spaces and then a trailing " {n}" padding marker. For
			// example, with convertBinary off, "Name {10}" becomes "Name". With it on, the marker
			// was already expanded into spaces that TrimEnd removes.
			if (clip)
			{
				string output = sb.ToString().TrimEnd(' ');
				// remove length information from the end
				if (output.Length > 0 && output[output.Length - 1] == '}')
				{
					int i = output.Length - 2;
					for (; i > 1 && char.IsNumber(output[i]); i--)
					{ }
					if (i > 0 && 
						output[i] == '{' &&
						output[i-1] == ' ')
					{
						output = output.Substring(0, i-1);
					}
				}
				return output;
			}
			return sb.ToString();
		}
		// strings for StringToClaString convert
		static string StringToClaString(string inStr, uint length)
		{
			StringBuilder sb = new StringBuilder();
			char lastChar = (char)0;
			foreach (char c in inStr.ToCharArray())
			{
				if (lastChar != 0 && char.IsNumber(c))
				{	// need a separator!
					sb.Append(lastChar);
				}
				sb.Append(c);
				lastChar = (char)0;
				if (c == '{' ||
					c == '<')
				{
					lastChar = c;					
				}
				else if (c == '\'')
				{
					sb.Append(c);
				}
			}
			// Padding is based on the unescaped input length. A shortfall of fewer than 5 gets
			// spaces, otherwise " {n}". For example, with length 10, "abc" becomes "abc {7}" and
			// "abcdefg" gets three spaces.
			if (inStr.Length < length)
			{
				if (inStr.Length > length - 5)
				{
					sb.Append(' ', (int)((ulong)length-(ulong)inStr.Length));
				}
				else
				{
					sb.Append(" {");
					sb.Append(length - inStr.Length);
					sb.Append("}");
				}
			}
			return sb.ToString();
		}
        /// <summary>
        /// Builds declaration text: an optional '&amp;', a "CLA" prefix for
        /// STRING/DATE/TIME/DECIMAL in ClarionCodeOtherFormat, the type name (IMAGE uses baseType
        /// instead), then type-specific arguments. Examples are STRING(20), STRING('Hi {18}') for
        /// initial "Hi" with 20 characters, DECIMAL(7,2), LIKE(Cus:Name), &amp;QUEUE(MyQ) and
        /// LONG(5).
        /// </summary>
        static string DataTypeToString(Design.FieldType type, uint characters, ushort places, string picture, string initialValue, string baseType, bool isReference, Design.DictionaryItemClipboardFormat format)
        {
        	StringBuilder dataType = new StringBuilder();
        	if (isReference)
        		dataType.Append('&');
			switch (format)
			{
	            case Design.DictionaryItemClipboardFormat.ClarionCodeOtherFormat:
	                switch (type)
	                {
	                    case Design.FieldType.STRING:
	                    case Design.FieldType.DATE:
	                    case Design.FieldType.TIME:
	                    case Design.FieldType.DECIMAL:
	                        dataType.Append("CLA"); // clarion buffer
	                        break;
	                }
	                break;
	        }
            if (type != Design.FieldType.IMAGE)
                dataType.Append(type.ToString());
            switch (type)
            {
                case Design.FieldType.LIKE:
                    dataType.Append("(").Append(baseType).Append(")");
                    break;
                case Design.FieldType.IMAGE:
                    dataType.Append(baseType);
                    break;
                case Design.FieldType.CLASS:
                case Design.FieldType.QUEUE:
                    if (!String.IsNullOrEmpty(baseType))
	                {
	                    dataType.Append("(");
	                    dataType.Append(baseType);
	                    dataType.Append(")");
	                }
                    break;
                case Design.FieldType.STRING:
                case Design.FieldType.CSTRING:
                case Design.FieldType.PSTRING:
                    dataType.Append("(");
                    if (!String.IsNullOrEmpty(initialValue))
                    {
                        dataType.Append("'").Append(DDField.StringToClaString(initialValue, characters)).Append("'");
                    }
                    else
                    {
                        dataType.Append(characters);
                    }
                    dataType.Append(")");
                    break;
                case Design.FieldType.MEMO:
                	dataType.Append("(").Append(characters).Append(")");
                    break;
                case Design.FieldType.DECIMAL:
                case Design.FieldType.PDECIMAL:
                    dataType.Append("(").Append(characters).Append(',').Append(places).Append(")");
                    break;
                // QWORD takes its picture as the argument rather than a size or initial value.
                case Design.FieldType.QWORD:
                	dataType.Append("(").Append(picture).Append(")");
                	break;
                default :
        			if (!String.IsNullOrEmpty(initialValue))
                    	dataType.Append("(").Append(initialValue).Append(")");
                	break;
            }
            
            return dataType.ToString();
	
        	
        }
	    protected string DataTypeToString(Design.DictionaryItemClipboardFormat format)
	    {
	        string initialValue = null;
	        // Only ClarionCode and Simple include the initial value. They are then mapped to
	        // ClarionCodeOtherFormat and Name when passed to the static builder.
	        if (format == Design.DictionaryItemClipboardFormat.ClarionCode ||
	            format == Design.DictionaryItemClipboardFormat.Simple)
	        {
	            initialValue = this.InitialValue;
	            if (format == Design.DictionaryItemClipboardFormat.ClarionCode)
	            {
	                format = Design.DictionaryItemClipboardFormat.ClarionCodeOtherFormat;
	            }
	            else
	            {
	                format = Design.DictionaryItemClipboardFormat.Name;
	            }
	        }

			// Binary and DIM follow the type text. Each dimension is written only while every
			// earlier one is above zero, so Dimension1 3 and Dimension2 4 give ",DIM(3,4)".
			StringBuilder dataType = new StringBuilder(DDField.DataTypeToString(this.fieldType, Characters, Places, this.RowPicture, initialValue,  this.BaseType, Reference, format));
	        if (Binary)
	        {
	            dataType.Append(",Binary");
	        }
	        if (Dimension1 > 0)
	        {
	            dataType.Append(",DIM(");
	            dataType.Append(Dimension1);
	            if (Dimension2 > 0)
	            {
	                dataType.Append(",");
	                dataType.Append(Dimension2);
	                if (Dimension3 > 0)
	                {
	                    dataType.Append(",");
	                    dataType.Append(Dimension3);
	                    if (Dimension4 > 0)
	                    {
	                        dataType.Append(",");
	                        dataType.Append(Dimension4);
	                    }
	                }
	            }
	            dataType.Append(")");
	        }
	        return dataType.ToString();
	    }

        public string ToString(bool withLabel, bool withPrefix, bool withDerived, bool withDataType, bool withDims, bool withScreenPicture, bool withDescription)
        {
            StringBuilder fieldString = new StringBuilder();
            if (withLabel)
            {
                if (withPrefix)
                {
                    fieldString.Append(ParentPrefix);
                }
                fieldString.Append(Label);
            }
            if (withDerived && DerivedFromField != null)
            {
                fieldString.Append("(").Append(DerivedFromField.Name).Append(")");
            }
            if (withDataType)
            {
                fieldString.Append(" - ");
                fieldString.Append(DataTypeToString(Design.DictionaryItemClipboardFormat.Name));
            }
            if (withScreenPicture && !String.IsNullOrEmpty(ScreenPicture))
            {
                fieldString.Append(" - ");
                fieldString.Append(ScreenPicture);
            }
            if (withDescription && !String.IsNullOrEmpty(Description))
            {
                fieldString.Append(" - ");
                fieldString.Append(Description);
            }
            return fieldString.ToString();
        }

		/// <summary>
		/// This setter and the ones that follow share one pattern: only a real change takes a touch
		/// copy, assigns the value and calls Touch, so setting an equal value records nothing.
		/// </summary>
		public virtual string DataTypePrefix
		{
			get { return _DataTypePrefix; }
			set
			{
				if (IsDifferentString(_DataTypePrefix, value))
				{
					DataDictionaryItem touch = GetTouchCopy();
					_DataTypePrefix = value;
					Touch(touch);
				}
			}
		}
		public bool CreateAsType
		{
			get { return isType; }
			set
			{
				if (isType != value)
				{
					DataDictionaryItem touch = GetTouchCopy();
					isType = value;
					Touch(touch);
				}
			}
		}

		public bool Threaded
		{
			get
			{
				return isThreaded;
			}
			set
			{
				if (isThreaded != value)
				{
					DataDictionaryItem touch = GetTouchCopy();
					isThreaded = value;
					Touch(touch);
				}
			}

		}
		
		public Design.FieldScopeType Scope
		{
			get
			{
				return fieldScope;
			}
			set
			{
				if (fieldScope != value)
				{
					DataDictionaryItem touch = GetTouchCopy();
					fieldScope = value;
					Touch(touch);
				}
			}
		}

		public bool Auto
		{
			get
			{
				return uninitialised;
			}
			set
			{
				if (uninitialised != value)
				{
					DataDictionaryItem touch = GetTouchCopy();
					uninitialised = value;
					Touch(touch);
				}
			}
		}

		public bool Static
		{
			get
			{
				return isStatic;
			}
			set
			{
				if (isStatic != value)
				{
					DataDictionaryItem touch = GetTouchCopy();
					isStatic = value;
					Touch(touch);
				}
			}
        }

		public bool Dll
		{
			get
			{
				return isInADll;
			}
			set
			{
				if (isInADll != value)
				{
					DataDictionaryItem touch = GetTouchCopy();
					isInADll = value;
					Touch(touch);
				}
			}
		}

		public bool External
		{
			get
			{
				return isExernal;
			}
			set
			{
				if (isExernal != value)
				{
					DataDictionaryItem touch = GetTouchCopy();
					isExernal = value;
					Touch(touch);
				}
			}
		}

        /// <summary>
        /// BFLOAT4, BFLOAT8, FILE, MULTI_GROUP and MULTI_QUEUE fields are always declared as
        /// references, whatever their parent.
        /// </summary>
        public static bool FieldTypeMustBeReference(Design.FieldType type)
        {
            switch (type)
            {
                case Design.FieldType.BFLOAT4 :
                case Design.FieldType.BFLOAT8 :
                case Design.FieldType.FILE :
                case Design.FieldType.MULTI_GROUP :
                case Design.FieldType.MULTI_QUEUE :
                    return true;
            }
            return false;
        }
        public bool MustBeReference 
        { 
       		get 
	        {
	       		// These types are always references. Inside a field, BLOB, MEMO and CLASS must be
	       		// references (a GROUP there is a nested group). Elsewhere, BLOB and MEMO must be
	       		// references except directly in a DDFile.
	       		if (FieldTypeMustBeReference(DataType))
	       			return true;
	       		if (this.Parent is DDField)
	       			return (IsBLOBorMEMO || DataType == Design.FieldType.CLASS);
	            return (this.Parent is DDFile == false && IsBLOBorMEMO);
	        }
        }
        
        public event EventHandler ReferenceChanged
        {
            add { referenceChanged += value; }
            remove { referenceChanged -= value; }
        }
		/// <summary>
		/// ReferenceChanged is raised after Touch, with null event arguments.
		/// </summary>
		public bool Reference
		{
			get
			{
				return referenceField;
			}
			set
			{
				if (referenceField != value)
				{
					DataDictionaryItem touch = GetTouchCopy();
					referenceField = value;
					Touch(touch);
					if (referenceChanged != null)
						referenceChanged(this, null);
				}
			}
		}

		public bool Binary
		{
			get
			{
				return isBinary;
			}
			set
			{
				if (isBinary != value)
				{
					DataDictionaryItem touch = GetTouchCopy();
					isBinary = value;
					Touch(touch);
				}
			}
		}

        /// <summary>
        /// Only these six types store a character count; ItemSize and ValidTypes use this to choose
        /// between Characters and a fixed buffer size.
        /// </summary>
        public static bool DataTypeCanHaveCharacters(Design.FieldType ft)
        {
            switch (ft)
            {
                case Design.FieldType.CSTRING:
                case Design.FieldType.DECIMAL:
                case Design.FieldType.MEMO    :
                case Design.FieldType.PDECIMAL:
                case Design.FieldType.PSTRING :
                case Design.FieldType.STRING  :
                    return true;
            }
            return false;
        }

        public bool CanHaveCharacters { get { return DataTypeCanHaveCharacters(this.DataType); } }

        public event EventHandler<PropertyChangedEventArgs<ulong>> SizeHasChanged
        {
            add { sizeHasChanged += value; }
            remove { sizeHasChanged -= value; }
        }
		protected void OnSizeChanged(ulong oldLen, ulong newLen)
		{
			if (sizeHasChanged != null)
				sizeHasChanged(this, new PropertyChangedEventArgs<ulong>(oldLen, newLen));
		}
		/// <summary>
		/// Reads the current FieldSize, so it must be called after the backing value has changed.
		/// </summary>
		private void OnSizeChanged(ulong oldLen)
		{
			OnSizeChanged(oldLen, this.FieldSize);
		}
        public event EventHandler CharactersChanged
        {
            add { charactersChanged += value; }
            remove { charactersChanged -= value; }
        }
        private void OnCharactersChanged()
        {
            if (charactersChanged != null)
                charactersChanged(this, null);
        }
        public event EventHandler<PropertyVisibilityEventArgs> CharacterVisibilityChanged
        {
            add { characterVisibilityChanged += value; }
            remove { characterVisibilityChanged -= value; }
        }
        /// <summary>
        /// ProcessPropertyVisibility for "Character" runs before subscribers are notified.
        /// </summary>
        private void OnCharacterVisibilityChanged(AccessibleStates newState)
        {
            ProcessPropertyVisibility("Character", newState);
            if (characterVisibilityChanged != null)
                characterVisibilityChanged(this, new PropertyVisibilityEventArgs(newState));
        }

        /// <summary>
        /// Byte size of one element. A non-empty row picture decides it when allowed.
        /// DECIMAL/PDECIMAL use Characters / 2 + 1 with integer division, so DECIMAL(7,2) takes 7 /
        /// 2 + 1 = 4 bytes. Other character types use Characters, and fixed types use their buffer
        /// size.
        /// </summary>
        public virtual ulong ItemSize
        {
            get
            {
                // size of record field
                if (CanHaveCharacters)
                {
                    if (CanHaveRowPicture && !String.IsNullOrEmpty(RowPicture))
                    {
                        return Clarion.Windows.Forms.PictureEditor.FieldSize(RowPicture);
                    }
                    else if (DataType == Design.FieldType.DECIMAL || DataType == Design.FieldType.PDECIMAL)
                    {
                        return System.Convert.ToUInt64(decimal.Truncate(System.Convert.ToDecimal(Characters / 2))) + 1;
                    }
                    else
                    {
                        return Characters;
                    }
                }
                else
                {
                    return Clarion.CGroupBuffer.FixedSize((ClarionCompilerFile.FieldType)DataType);
                }
            }
        }
        /// <summary>
        /// For example, STRING(20) with DIM(3,4) gives 20 × 12 = 240.
        /// </summary>
        public ulong FieldSize { get { return ItemSize * this.Dimensions; } }

        public uint ActualCharacters { get { return LikedField.Characters; } }
		
		public uint Characters
		{
			get
			{
				return _Characters;
			}
			set
			{
				if (_Characters != value)
				{
                    // The old size is read before assignment so SizeHasChanged carries both the
                    // old and the new value.
                    ulong oldFieldSize = this.FieldSize;
					DDField touch = (DDField)(this.GetTouchCopy());
					_Characters = value;
					this.OnSizeChanged(oldFieldSize);
                    this.OnCharactersChanged();
					SuspendTouching();
					// Places is clamped to the new character count; for example, Characters 5 with
					// Places 7 sets Places to 5. That nested setter's touch is absorbed while
					// touching is suspended.
					if (this.Places > value)
					{
						this.Places = (ushort)value;
					}
					// this is a secondery property
					SetScreenPictureIfNotLocked(DefaultPicture(this.fieldType, Characters, Places));
					EnableTouching();
					Touch(touch);
				}
			}
		}

		public event EventHandler DecimalPlacesChanged
		{
			add { decimalPlacesChanged += value; }
			remove { decimalPlacesChanged -= value; }
		}
		
		private void OnDecimalPlacesHaveChanged()
		{
			if (decimalPlacesChanged != null)
				decimalPlacesChanged(this, null);
		}
		public ushort ActualPlaces { get { return LikedField.Places; } }
		
		public ushort Places
		{
			get
			{
				return decimalPlaces;
			}
			set
			{
				if (decimalPlaces != value)
				{
					DataDictionaryItem touch = GetTouchCopy();
					decimalPlaces = value;
					SuspendTouching();
					SetScreenPictureIfNotLocked(DefaultPicture(this.fieldType, Characters, Places));
					EnableTouching();
					Touch(touch);
					// DecimalPlacesChanged fires only after Touch has recorded the change.
					OnDecimalPlacesHaveChanged();
				}
			}
		}

        /// <summary>
        /// Dimensions are not allowed when the driver's MaxDims is 0 or any key uses this field.
        /// With no File they are always allowed.
        /// </summary>
        public bool CanHaveDimensions
        {
        	get 
        	{
				if (File != null)
				{
					if (File.FileDriver != null && File.FileDriver.Base.MaxDims == 0)
			            return false;
					if (File.Keys != null)
						foreach (DDKey key in File.Keys)
						{
							if (key.FieldIsUsed(this))
								return false;
						}
				}
	            return true;
        	}
        }

        /// <summary>
        /// Multiplies the dimensions up to the first zero. An unset first dimension counts as 1,
        /// and 3,0,5 gives 3 because the zero ends the chain.
        /// </summary>
        public uint Dimensions
        {
            get
            {
                uint retval = _Dimension1;
                if (retval == 0)
                    retval = 1;
                else if (_Dimension2 > 0)
                {
                    retval *= _Dimension2;
                    if (_Dimension3 > 0)
                    {
                        retval *= _Dimension3;
                        if (_Dimension4 > 0)
                        {
                            retval *= _Dimension4;
                        }
                    }
                }
                return retval;
            }
        }
	}
}
