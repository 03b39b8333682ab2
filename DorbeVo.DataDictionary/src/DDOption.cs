/*
 * Represents a named option attached to a dictionary item, whose value is held as a bool, a
 * decimal or a string depending on its OptionType. SetValue converts incoming values for the
 * current type, and both the Value and EIPType setters route through it inside a touch snapshot
 * and raise ValueChanged. FromRecord reads an Options record and parses it by type; if parsing
 * fails, it reports the change, switches the option to String and rewrites the record. Checks on
 * parentheses in names and values run only while the option has no DataDictionary. ToString
 * renders the option as Property(value) with a type suffix.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Data;
using System.Text;
using Clarion;
using ICSharpCode.Core;


namespace DorbeVo.DataDictionary
{
	public class DDOption : DataDictionaryItem
	{
        /// <summary>
        /// Copies every field declared on DDOption from the copied item onto this one.
        /// </summary>
        protected override void AssignFrom(DataDictionaryItem itemCopied)
        {
            AssignDeclaredFields(typeof(DDOption), this, itemCopied);
        }

		public DDOption(DataDictionaryItem parent) : base(parent)
		{
			this.propertyValue = null;
			this.isAUserOption = false;
			this.optionValue = null;
			this.type = OptionType.String;
		}

		public DDOption(DataDictionaryItem parent, Guid id, Audit audit, string property, string value, OptionType eipType) : this(parent, id, audit, property, value, eipType, false)
		{ }


		public DDOption(DataDictionaryItem parent, Guid id, Audit audit, string property, string value, OptionType eipType, bool isUserOption) : base(parent, id, audit)
		{
			this.propertyValue = property;
			this.isAUserOption = isUserOption;
			this.optionValue = value;
			this.type = eipType;
			// Only Boolean options convert here, so a string such as "1" becomes true; other types
			// keep the value exactly as it was passed.
			if (eipType == OptionType.Boolean)
				SetValue(eipType, value);
		}
		
		/// <summary>
		/// The audit is built from the parent and is not read from the record.
		/// </summary>
		public DDOption(DataDictionaryItem parent, Options.Record record) : base(parent, Convert.ToGuid(record.IdOption), new Audit(parent))
		{
			SuspendTouching();

			FromRecord(record);
			
			EnableTouching();
		}

		private string propertyValue;
		public string Property
		{
			get { return propertyValue; }
			set
			{

				if (propertyValue != value)
				{
					// A whitespace-only name passes this check but is trimmed to an empty string;
					// CheckState later rejects it.
					if (string.IsNullOrEmpty(value))
						throw new NoNullAllowedException();

					// Names are checked for "(" only while the option is detached from a
					// DataDictionary.
					if (value.Contains("(") && DataDictionary == null)
						throw new InvalidItemException(this, "Option names cannot contain a (", "Property");

					DataDictionaryItem temp = GetTouchCopy();
					propertyValue = value.Trim();
					Touch(temp);
				}
			}
		}

		private bool isAUserOption;
		public bool IsUserOption
		{
			get { return isAUserOption; }
			set
			{
				if (isAUserOption != value)
				{

					DataDictionaryItem temp = GetTouchCopy();
					isAUserOption = value;
					Touch(temp);
				}
			}
		}

		/// <summary>
		/// A public delegate field is used rather than an event, so callers can also assign to it
		/// or clear it.
		/// </summary>
		public EventHandler ValueChanged;
		private object optionValue;

		/// <remarks>The value of an option (bool, number, string)
		/// can only contain an open close parentheses pair.
		/// For example "(test)" is a valid value, but "(test" is not.
		///
		///</remarks>
		/// <exception cref="DorbeVo.DataDictionary.InvalidItemException">
		///  If the value violates any of the above rules.</exception>
		private void SetValue(OptionType type, object value)
		{
			switch (type)
			{
				case OptionType.Boolean:
					// A decimal is true when it is nonzero. A string is true for "true" in any
					// case or for "1", and false otherwise. Any other value, including null or an
					// int, yields true.
					if (value is decimal)
						optionValue = (decimal)value != 0M;
					else if (value is string)
						optionValue = ((string)value).Equals("true", StringComparison.InvariantCultureIgnoreCase) || ((string)value).Equals("1");
					else if (value is bool)
						optionValue = value;
					else
						optionValue = true;
					break;

				case OptionType.String:
				case OptionType.List:
					if (value != null)
					{
						string newValue = value.ToString();

						// The scan runs only for detached options whose text contains "),". It
						// stops one character short, so pos + 1 stays in range. For example,
						// "a),b" throws at the ")" because no "(" precedes it, while "(a),b"
						// passes.
						if (DataDictionary == null && newValue.Contains("),"))
						{
							for (int pos = 0, parens = 0; pos < newValue.Length - 1; pos++)
							{
								if (newValue[pos] == '(')
									parens++;
								else if (newValue[pos] == ')')
								{
									if (parens > 0)
										parens--;
									else if (newValue[pos + 1] == ',' || newValue[pos + 1] == ':')
										throw new InvalidItemException(this, "The value of an option cannot contain " + newValue.Substring(pos, 2) + " unless there is a matching ( before it.  For Example \"(test" + newValue.Substring(pos, 2) + "\" is valid, but \"test" + newValue.Substring(pos, 2) + "\" is invalid", "Value");
								}
							}
						}
						// A null value leaves the previous string in place.
						optionValue = newValue;
					}
					break;

				case OptionType.Number:
					// A bool becomes the string "1" or "0". Anything else goes through
					// decimal.Parse, which throws FormatException on non-numeric text. A null
					// value changes nothing.
					if (value != null)
					{
						if (value is bool)
							optionValue = (bool)value ? "1" : "0";
						else
							optionValue = decimal.Parse(value.ToString());
					}
					break;

			}
		}

		public object Value
		{
			get { return optionValue; }

			set
			{
				// This is a reference comparison on object, so an equal but separately boxed value
				// still counts as a change.
				if (optionValue != value)
				{
					DataDictionaryItem temp = GetTouchCopy();
					SetValue(EIPType, value);
					Touch(temp);
					if (ValueChanged != null)
						ValueChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// A detached option allows 32767 characters; otherwise the limit comes from the Options
		/// table.
		/// </summary>
		public int MaxValueLength
		{
			get
			{
				if (DataDictionary == null)
					return 32767;

				return DataDictionary.PhysicalFile.Options.MaxValueLength;
			}
		}

		public override int CompareTo(DataDictionaryItem other)
		{
			DDOption otherDict = (DDOption)other;
			return Order.CompareTo(otherDict.Order);
		}

		public int Order
		{
			// The order is the 1-based position in the parent's Options list, so an option not in
			// the list gets 0. The parent must be a CommentedItem, or the cast throws.
			get { return ((CommentedItem)Parent).Options.IndexOf(this) + 1; }
		}

		private OptionType type;
		public OptionType EIPType
		{
			get { return type; }
			set
			{
				if (type != value)
				{
					DataDictionaryItem temp = GetTouchCopy();
					type = value;
					// Touching is suspended during the conversion, so the single Touch at the end
					// records the type change together with the converted value.
					SuspendTouching();
					try
					{
						SetValue(value, Value);
						if (ValueChanged != null)
							ValueChanged(this, EventArgs.Empty);
					}
					catch
					{
						// If the current value cannot be converted to the new type, 0 is assigned
						// through the Value setter and converted for the new type instead.
						this.Value = 0;
					}
					EnableTouching();
					Touch(temp);
				}
			}
		}
		public override DictionaryItemType ItemType
		{
			get { return DictionaryItemType.Option; }
		}
		public override string TypeName
		{
			get { return "Option"; }
		}
		/// <summary>
		/// The value is assigned through the setter, so it is converted for this option's current
		/// EIPType and ValueChanged fires.
		/// </summary>
		protected override void CopyReferences(DataDictionaryItem itemCopied)
		{
			DDOption optionCopied = (DDOption)itemCopied;
			Value = optionCopied.Value;
		}

		#region FromTable and ToTable Functions
		private void FromRecord(Options.Record record)
		{
			// The type is set first so the Value assignments below are converted for it.
			EIPType = (OptionType)record.Type;
			Property = record.Property;
			// Every option loaded from a record is marked as a user option.
			IsUserOption = true;
			try
			{
				switch (EIPType)
				{
				case OptionType.Boolean:
					// Booleans are stored as integer text, and any value above zero is true.
					// int.Parse rejects text such as "1.5", which leads to the String fallback
					// below.
					Value = int.Parse(record.OptionValue) > 0;
					break;
				case OptionType.Number:
					Value = int.Parse(record.OptionValue);
					break;
				default:
					Value = ((string)record.OptionValue).Trim();
					break;
				}
            }
			catch (FormatException)
			{
				// A parse failure is reported as an upgrade change, with the message chosen by
				// type. The option then becomes a String holding the raw trimmed text, and the
				// record is rewritten unless the dictionary is read-only.
				string exceptionMessage = EIPType == OptionType.Boolean ?
							"DorbeVo.DataDictionary.Exception.OptionWrongType.Boolean" :
							"DorbeVo.DataDictionary.Exception.OptionWrongType.Integer";

				DataDictionary.UpgradeCausedChange(Parent,
					ResourceService.GetString("DorbeVo.DataDictionary.Change.OptionTypeChanged"),
					string.Format(ResourceService.GetString(exceptionMessage), this));

				EIPType = OptionType.String;
				Value = ((string)record.OptionValue).Trim();
				if (DataDictionary == null || !DataDictionary.ReadOnly)
					Update();
			}

			OnDisk = true;
        }

		private Options.Record ToRecord()
		{
			Options.Record record = new Options.Record();

			record.IdOption = Convert.ToClaString(Id);
			record.IdParent = Convert.ToClaString(Parent.Id);
			record.Order = ((CommentedItem)Parent).Options.IndexOf(this) + 1;
			record.ParentType = (byte)Parent.ItemType;

			// Booleans are written as "1" or "0". Other values are written only when non-null, so
			// a null value leaves OptionValue as the new record has it.
			if (EIPType == OptionType.Boolean)
			{
				record.OptionValue = new ClaString((bool)Value ? "1" : "0");
			}
			else if (optionValue != null)
				record.OptionValue = Convert.ToClaString(optionValue.ToString());

			record.Type = (byte)EIPType;

			record.Property = Convert.ToClaString(Property);

			return record;
		}
		#endregion

		#region Database Write Functions
		protected override void DoDelete()
		{
			DataDictionary.PhysicalFile.Options.Delete(Convert.ToClaString(Id));

			OnRemoved();
		}

		protected override void DoInsert()
		{
            Debug.Assert(insertPosition >= 0);
			Options.Record record = ToRecord();
            DataDictionary.PhysicalFile.Options.Insert(record, insertPosition);
			OnDisk = true;
		}

		protected override void DoUpdate()
		{
			if (OnDisk)
			{
				Options.Record record = ToRecord();
				DataDictionary.PhysicalFile.Options.Update(record);
			}
		}
		#endregion

		protected internal override IndexedDataDictionaryTable Table
		{
			get { return DataDictionary.PhysicalFile.Options; }
		}


		/// <summary>
		/// Returns "Option Value" for normal options
		/// Returns "Option Value:Ini or Option Value:Integer or Option Value:Boolean" for options of other types
		/// </summary>
		/// <returns>a string representation of this option</returns>
		public override string ToString()
		{
			// For example, a Number option named Width with value 10 gives "Width(10):Integer",
			// and a true Boolean named X gives "X(1):Boolean". A List gets ":Ini", a String gets
			// no suffix, and a null value adds nothing between the parentheses.
			StringBuilder builder = new StringBuilder();
			builder.Append(Property);
			builder.Append("(");
			if (EIPType == OptionType.Boolean)
			{
				if ((bool)Value)
					builder.Append("1");
				else
					builder.Append("0");
			}
			else
				builder.Append(Value);

			builder.Append(")");

			if (EIPType != OptionType.String)
			{
				builder.Append(":");
				if (EIPType == OptionType.Boolean)
					builder.Append("Boolean");
				else if (EIPType == OptionType.List)
					builder.Append("Ini");
				else
					builder.Append("Integer");
			}
			return builder.ToString();
		}

		public override void CheckState(bool recordValid)
		{
			if (string.IsNullOrEmpty(Property))
			{
				throw new InvalidItemException(this, ResourceService.GetString("DorbeVo.DataDictionary.Option.Exception.MustHaveName"), "Property");
			}

			// Only detached options are checked here. Each "(" must be closed later, while a stray
			// ")" is ignored: "(a)(b" throws, but "a)" passes.
			if (DataDictionary == null)
			{
				string option = optionValue == null ? string.Empty : optionValue.ToString();
				if (option.Contains("("))
				{
					int extraParens = 0;
					for (int pos = 0; pos < option.Length; pos++)
					{
						if (option[pos] == '(')
							extraParens++;
						else if (option[pos] == ')' && extraParens > 0)
							extraParens--;
					}
					if (extraParens > 0)
						throw new InvalidItemException(this, "The value of an option cannot contain ( unless there is a matching ).  For Example \"(test)\" is valid, but \"(test\" is invalid", "Value");
                }
            }

			// The base checks run only after the option's own checks pass.
			base.CheckState(recordValid);
		}
	}
}
