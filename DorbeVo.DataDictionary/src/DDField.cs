using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;

using ICSharpCode.Core;

using DorbeVo.DataDictionary.Design;


namespace DorbeVo.DataDictionary
{
	/// <summary>
	/// A field that is local to a particular file, queue, or view, or column of a relation. Or a variable declared within the File, Queue, or View structure. 
	/// </summary>
	public partial class DDField : DDLabeledItem, IColumn
	{
		#region Storage Location
		private DataStorageLocation storageLocation;

		/// <summary>
		/// Gets or sets where the data for this datadictionary item is stored.
		/// </summary>
		public DataStorageLocation Location
		{
			get { return storageLocation; }
			set 
			{
				// Any location other than File forces OnDisk on; switching back to File leaves
				// OnDisk as it was, so the flag never turns itself off here.
				storageLocation = value;
				if (value != DataStorageLocation.File)
					OnDisk = true;
			}
		}
		#endregion

		/// <summary>
		/// Creates a field from a container field
		/// </summary>
		public DDField(DDContainerField original)
			: base(original.Parent, original.Id, original.Audit)
		{
			// Location is set before AssignFrom so the OnDisk side effect of the setter is applied
			// first; AssignFrom can then overwrite it with the copied value.
			Location = original.Location;
			AssignFrom(original);
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		protected DDField(DDField original)
			: base(original.Parent, original.Id, original.Audit)
		{
			Location = original.Location;
			AssignFrom(original);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="type"></param>
		public DDField(DataDictionaryItem parent, FieldType type)
			: base(parent)
		{
			DataType = type;
			// Only a field whose base file is a DDFile starts out stored in the file; other
			// parents keep the default location.
			if (parent.BaseFile is DDFile)
				storageLocation = DataStorageLocation.File;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="type"></param>
		/// <param name="id"></param>
		public DDField(DataDictionaryItem parent, FieldType type, Guid id)
			: base(parent, id)
		{
			DataType = type;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="record"></param>
		public DDField(DataDictionaryItem parent, Fields.Record record)
			: base(parent, Convert.ToGuid(record.IdField), record.Audit)
		{
			FromRecord(record);
			// Set on the backing field, not through Location, so a field loaded from a record
			// never gets OnDisk forced by the setter.
			storageLocation = DataStorageLocation.File;
		}

		internal DDField(DataDictionaryItem parent, IDataField variable)
			: base(parent, variable.Id)
		{
			this.variable = variable;
			// BaseType is assigned twice, before and after Label and DataType, so the value from
			// the variable is the one that remains after those setters run.
			BaseType = variable.BaseType;
			Description = variable.Description;
			Label = variable.Label;
			DataType = variable.DataType;
			BaseType = variable.BaseType;
			Dimension1 = variable.Dimension(0);
			Dimension2 = variable.Dimension(1);
			Dimension3 = variable.Dimension(2);
			Dimension4 = variable.Dimension(3);
			Characters = variable.Characters;
			Places = variable.Places;
			CaseAttribute = variable.CaseAttribute;
			FlagImmediate = variable.Immediate;
			FlagPassword = variable.Password;
			FlagReadOnly = variable.ReadOnly;
			PromptText = variable.PromptText;
			RowPicture = variable.RowPicture;
			ScreenPicture = variable.ScreenPicture;
			Static = variable.Static;
			TypingMode = variable.TypingMode;
			ValidityChecks = variable.ValidityChecks;
			ValidationTrueValue = variable.TrueValue;
			ValidationFalseValue = variable.FalseValue;
			ValidationChoices = variable.ValidationChoices;
			ValidationValues = variable.ValidationValues;
			ValidationHasHigh = variable.HasHighValue;
			ValidationHighestValue = variable.HighestValue;
			ValidationHasLow = variable.HasLowValue;
			ValidationLowestValue = variable.LowestValue;
			WindowControls = variable.WindowControls;
			ReportControls = variable.ReportControls;
			// Every field built from a declared variable is marked as on disk, whatever its other
			// attributes.
			OnDisk = true;
		}

		/// <summary>
		/// Creates a new DDField or container
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="variable"></param>
		/// <returns></returns>
		public static DDField MakeField(DataDictionaryItem parent, IDataField variable)
		{
			// Container variables become DDContainerField so their children are kept; anything
			// else becomes a plain DDField.
			return variable.IsContainer
				? new DDContainerField(parent, variable)
				: new DDField(parent, variable);
		}


		#region Properties

		private string theFormThisFieldShouldAppearOn = "";

		/// <summary>
		/// Is this field data defined in a trigger
		/// </summary>
		public bool IsTriggerData
		{
			get { return BaseFile is DDTrigger; }
		}

		private uint _C6Ident;
		/// <summary>
		/// Unique identifier of field in new (C6) dictionary
		/// </summary>
		public uint C6Ident { get { return _C6Ident; } }

		private int recordOrder;

		/// <summary>
		/// Position of this field in filed list of Parent
		/// </summary>
		public int Order
		{
			get
			{
				// The cast throws if Parent is not an IFieldContainer; a field with any other
				// parent cannot report its order.
				IFieldContainer fc = (IFieldContainer)Parent;
				int index = fc.Fields.IndexOf(this);
				// Order is one-based: a field at index 0 of its parent's list has Order 1. A field
				// not in the list falls back to the order stored for its record.
				if (index != -1)
					return index + 1;
				return recordOrder;
			}
		}

		internal bool reorder = true;
		/// <summary>
		/// Used to compare two field for position.
		/// </summary>
		/// <param name="other">Field to compare this one to</param>
		/// <returns></returns>
		public override int CompareTo(DataDictionaryItem other)
		{
			DDField otherField = (DDField)other;
			// Sorting goes by position in the parent, not by label.
			return Order.CompareTo(otherField.Order);
		}

		/// <summary>
		/// Tests to see if this field can be moved to newPosition
		/// </summary>
		/// <param name="newPos">Position to be moved to</param>
		/// <returns></returns>
		public bool CanBeMoved(int newPos)
		{
			// A field laid over another may only move to a position after that field, for example
			// over a field of Order 3 it can move to 4 but not to 3.
			return OverField == null || OverField.Order < newPos;
		}

		/// <summary>
		/// Determines whether this field can be placed somewhere outside its current container
		/// </summary>
		/// <returns></returns>
		public bool CanBeMovedToAnotherContainer()
		{
			// Memo and Blob fields, and fields laid over another field, can leave their container;
			// every other field is tied to it.
			return DataType == FieldType.MEMO || DataType == FieldType.BLOB || OverField != null;
		}

		/// <summary>
		/// Gets the prefix of this field's Parent container
		/// </summary>
		public override string ParentPrefix
		{
			get
			{
				// A parent that is not an IFieldContainer makes Container null, which is
				// dereferenced here.
				if (Parent != null && Container.HasPrefix)
					return Container.FieldPrefix;
				else
					return base.ParentPrefix;
			}
		}

		/// <summary>
		/// Implicitly cast parent to IFieldContainer
		/// </summary>
		private IFieldContainer Container
		{
			get
			{
				return Parent as IFieldContainer;
			}
		}

		/// <summary>
		/// Tests the uniqueness of this label
		/// </summary>
		/// <param name="label">The label to test</param>
		/// <returns>True if this field does not have this exact label in the same scope.</returns>
		protected override bool LabelUnique(string label)
		{
			bool unique = true;
			// The file checks the label itself when it does not allow children to have a prefix,
			// or when the field sits directly in the file.
			if (BaseFile != null && (!BaseFile.ChildCanHavePrefix || Container == BaseFile))
				unique =  BaseFile.LabelUnique(this, label);
			else if (Container != null)
			{
				// container is a group, queue, or view
				IFieldContainer prefixParent = null;
				// if any group from this Parents parent down to but not including BaseFile in this hierarchy has a label, then it labels this one
				for (IFieldContainer next = Container; next != BaseFile; next = ((DDContainerField)next).Container)
				{
					if (next.HasPrefix)
						prefixParent = next;
				}

				// With no prefixed group above it, the field shares the file's label scope.
				if (prefixParent == null)
					unique = BaseFile.LabelUnique(this, label);
				else
					unique = prefixParent.LabelUnique(this, label);
			}

			return unique;

		}

		/// <summary>
		/// The name of the item stored on disk ... generated from label
		/// </summary>
		public override string Label
		{
			get
			{
				return base.Label;
			}
			set
			{
				// Trailing blanks are removed before the check, so a label of only blanks counts
				// as blank and is rejected.
				value = value.TrimEnd();
				if (string.IsNullOrEmpty(value))
					throw new System.Data.NoNullAllowedException(ResourceService.GetString("DorbeVo.DataDictionary.Exception.BlankLabel"));

				if (Label != value)
				{
					// The old heading text is taken from the label before it changes, so that it
					// can be compared with the current heading and prompt.
					string oldValue = GetPromptHeading(base.Label);
					base.Label = value;
					// Changes to heading and prompt are made with touching suspended, so the label
					// change is recorded as one change and not three.
					SuspendTouching();
					string newValue = GetPromptHeading(value);
					// Heading and prompt follow the label only while they still hold the text made
					// from the old label; text the user edited is left alone.
					if (ColumnHeading == oldValue)
						ColumnHeading = newValue;
					// The prompt is the generated heading followed by a colon, for example a
					// heading of "Name" gives the prompt "Name:".
					if (PromptText == oldValue + ':')
						PromptText = newValue + ':';
					EnableTouching();
				}
			}
		}

		private string nameAttribute;
		/// <summary>
		/// Gets or sets the external name attribute
		/// </summary>
		public string ExternalName
		{
			get { return nameAttribute; }
			set
			{
				// The touch copy is taken before the value changes, so Touch can compare the old
				// state with the new one.
				if (IsDifferentString(nameAttribute, value))
				{
					DataDictionaryItem oldItem = GetTouchCopy();
					nameAttribute = value;
					Touch(oldItem);
				}
			}
		}

		private string fieldDescription;
		/// <summary>
		/// Gets or sets the descriptive comment about the field
		/// </summary>
		public string Description
		{
			get { return fieldDescription; }
			set
			{
				if (IsDifferentString(fieldDescription, value))
				{
					string origDescription = fieldDescription;
					DataDictionaryItem oldItem = GetTouchCopy();
					fieldDescription = value;
					SuspendTouching();
					// Message and ToolTip follow the description only while they are empty or
					// still equal to the old description, and only when the option for each is on.
					if (string.IsNullOrEmpty(Message) || Message == origDescription)
					{
						if (DataDictionaryOptionsService.Instance.CopyDescriptionToMessage)
							Message = value;
					}
					if (string.IsNullOrEmpty(ToolTip) || ToolTip == origDescription)
					{
						if (DataDictionaryOptionsService.Instance.CopyDescriptionToToolTip)
							ToolTip = value;
					}
					EnableTouching();
					Touch(oldItem);
				}
			}
		}

		private void LoadDerivedFroms()
		{
			if (DataDictionary == null)
				return;
			Fields.Record[] records = null;
			// Loads the records of fields derived from this one; their parent may be a table or,
			// if no table matches, a trigger.
			DataDictionary.PhysicalFile.Fields.FetchDerivedFrom(ref records, Convert.ToClaString(Id));
			using (new Tracer(this, "Loading Derived From fields for ", false))
			{
				foreach (Fields.Record rec in records)
				{
					Guid id = Convert.ToGuid(rec.IdParent);
					IEnumerable<DDField> fields = null;
					DDBaseFile bf = (DDBaseFile)DataDictionary.DeepFind(id, DictionaryItemType.Table, null);
					if (bf == null)
					{
						DDTrigger t = (DDTrigger)DataDictionary.DeepFind(id, DictionaryItemType.Trigger, null);
						if (t != null)
							fields = t.AllFields;
					}
					else
						fields = bf.AllFields;
					if (fields != null)
					{
						foreach (DDField fld in fields)
						{
							try
							{
								// Assigning DerivedFromField to itself loads the link and runs the
								// checks in the getter; a loop in the derivation makes it throw.
								if (fld.DerivedFromFieldId == Id)
									fld.DerivedFromField = fld.DerivedFromField;
							}
							catch (InvalidOperationException)
							{
								// A loop is broken by clearing the link, logging it as an upgrade
								// change, and saving only when the dictionary is writable.
								DataDictionary.UpgradeCausedChange(fld,
									ResourceService.GetString("DorbeVo.DataDictionary.Conversion.Derived.Removed"),
									ResourceService.GetString("DorbeVo.DataDictionary.Exception.DerivedFromSelf"));
								fld.DerivedFromField = null;
								if (!fld.DataDictionary.ReadOnly)
									fld.Update();
							}
						}
					}
				}
			}
		}

		private bool FieldTypeDifferent(DDField other)
		{
			if (DataType != other.DataType)
				return true;
			// Memo and Blob set this to false, so their dimensions are not compared; every other
			// type must also have equal dimensions.
			bool different = true;
			switch (DataType)
			{
				case FieldType.REAL:
				case FieldType.DECIMAL:
					// Real and Decimal must match in both places and characters to count as the
					// same type.
					if (Places != other.Places)
						return true;
					if (Characters != other.Characters)
						return true;
					break;
				case FieldType.CSTRING:
				case FieldType.PSTRING:
				case FieldType.STRING:
				case FieldType.MEMO:
					if (Characters != other.Characters)
						return true;
					if (DataType == FieldType.MEMO)
					{
						different = false;
						if (Binary != other.Binary)
							return true;
					}
					break;
				case FieldType.BLOB:
					different = false;
					if (Binary != other.Binary)
						return true;
					break;
				case FieldType.PICTURE:
					if (RowPicture != other.RowPicture)
						return true;
					break;
			}
			if (different)
			{
				if (Dimension1 != other.Dimension1
					|| Dimension2 != other.Dimension2
					|| Dimension3 != other.Dimension3
					|| Dimension4 != other.Dimension4)
					return true;
			}
			return false;
		}

		private void ClearDerivedFrom(string message)
		{
			DerivedFromField = null;
			// The stored id is cleared as well; otherwise the DerivedFromField getter would find
			// the link again and restore it.
			derivedFromFieldId = Guid.Empty;
			SchemaDataDictionary.UpgradeCausedChange(this,
				ResourceService.GetString("DorbeVo.DataDictionary.Conversion.Derived.Removed"), message);
		}
		private void ClearAndSaveDerivedFrom(string message)
		{
			ClearDerivedFrom(message);
			Update();
		}
		private Guid DerivedFromFieldId
		{
			get
			{
				// Once the derived-from field is loaded its Id is used; before that the stored id
				// is returned.
				if (fieldThisFieldIsDerivedFrom == null)
					return derivedFromFieldId;
				return fieldThisFieldIsDerivedFrom.Id;
			}
		}

		private bool IsNotRecursiveDerivedFromField(DDField field, List<DDField> visitedParents)
		{
			bool ok = true;
			if (visitedParents == null)
				visitedParents = new List<DDField>();
			if (visitedParents.Count == 0)
				visitedParents.Add(this);
			if (HasDerivedFields)
			{
				foreach (DDField derFld in DerivedFields)
				{
					// Reaching the new base, or a field already on the path, means the derived links
					// would form a loop.
					if (derFld == field || visitedParents.Contains(derFld))
						return false;
					visitedParents.Add(derFld);
					ok = ok && derFld.IsNotRecursiveDerivedFromField(field, visitedParents);
				}
			}
			return ok;
		}

		/// <summary>
		/// Get the name of the original field this field is based upon
		/// </summary>
		public string DerivedFromFieldName
		{
			get
			{
				if (fieldThisFieldIsDerivedFrom == null)
					return string.Empty;
				return fieldThisFieldIsDerivedFrom.Name;
			}
		}
		private void UpdateDerivedOver(DDField derivedFrom)
		{
			// A base field laid over another only keeps that link when both are in the same base
			// file. Otherwise a field in this file derived from the base's over field is looked
			// for, and if none exists the link is cleared and logged.
			if (derivedFrom.OverField != null && derivedFrom.BaseFile.Id != BaseFile.Id)
			{
				bool found = false;
				using (DataDictionaryItemList<DDField> list = PossibleOverFields)
				{
					foreach (DDField f in list)
					{
						if (f.DerivedFromField != null && f.DerivedFromField.Id == derivedFrom.OverField.Id)
						{
							found = true;
							OverField = f;
							break;
						}
					}
				}
				if (!found)
				{
					OverField = null;
					DataDictionary.UpgradeCausedChange(this,
						ResourceService.GetString("DorbeVo.DataDictionary.Change.OverRemoved"),
						ResourceService.GetString("DorbeVo.DataDictionary.Change.DerivedFromOverCleared"));
				}
			}
			else
				OverField = derivedFrom.OverField;
		}

		private void SetDerivedFromField(DDField value, bool populate)
		{
			// Setting the same instance again does nothing, so there is no extra touch and no
			// double event subscription.
			if (!object.ReferenceEquals(fieldThisFieldIsDerivedFrom, value))
			{
				if (value != null && value.Id == Id)
					throw new InvalidOperationException(ResourceService.GetString("DorbeVo.DataDictionary.Exception.DerivedFromSelf"));
				if (!IsNotRecursiveDerivedFromField(value, null))
					throw new InvalidOperationException(string.Format(
						ResourceService.GetString("DorbeVo.DataDictionary.Exception.DerivedFromRecursion"),
						Name, value.Name));
				DataDictionaryItem old = GetTouchCopy();
				if (fieldThisFieldIsDerivedFrom != null)
				{
					// Handlers are removed from the old base before the new one is attached, so a
					// field never listens to two bases at once.
					fieldThisFieldIsDerivedFrom.InternalDerivedFields.Remove(this);
					fieldThisFieldIsDerivedFrom.ItemRemoved -= new EventHandler<DataDictionaryEventArgs>(DerivedFromField_ItemRemoved);
					fieldThisFieldIsDerivedFrom.ItemRemovedSideEffectsEvent -= new EventHandler<ItemDeleteSideEffectsEventArgs>(DerivedFromField_ItemRemovedSideEffects);
					// FieldUpdated is attached and removed only when the field is not frozen, so
					// the two sides must stay in step with Freeze.
					if (!Freeze)
						fieldThisFieldIsDerivedFrom.FieldUpdated -= new EventHandler(DerivedFromField_ItemChanged);
				}
				fieldThisFieldIsDerivedFrom = value;
				if (fieldThisFieldIsDerivedFrom != null)
				{
					if (populate)
					{
						AssignDerivedFrom(value, false);
						// The base field's label is copied only when this field has none; a clash
						// with another label is ignored and the label stays empty.
						if (string.IsNullOrEmpty(Label))
						{
							try
							{
								Label = fieldThisFieldIsDerivedFrom.Label;
							}
							catch (NotUniqueException) { }
						}
					}
					if (!fieldThisFieldIsDerivedFrom.InternalDerivedFields.Contains(this))
						fieldThisFieldIsDerivedFrom.InternalDerivedFields.Add(this);
					fieldThisFieldIsDerivedFrom.ItemRemoved += new EventHandler<DataDictionaryEventArgs>(DerivedFromField_ItemRemoved);
					fieldThisFieldIsDerivedFrom.ItemRemovedSideEffectsEvent += new EventHandler<ItemDeleteSideEffectsEventArgs>(DerivedFromField_ItemRemovedSideEffects);
					if (!Freeze)
						fieldThisFieldIsDerivedFrom.FieldUpdated += new EventHandler(DerivedFromField_ItemChanged);
					// Inside an application, a field linked to a base is frozen; clearing the link
					// always unfreezes it.
					if (IsInApp)
						Freeze = true;
				}
				else
					Freeze = false;
				if (DerivedFromFieldChanged != null)
					DerivedFromFieldChanged(this, null);
				Touch(old);
			}
		}

		private DDField fieldThisFieldIsDerivedFrom;
		private Guid derivedFromFieldId = Guid.Empty;

		public EventHandler DerivedFromFieldChanged;

		/// <summary>
		/// The actual (or at least Parent) field this field is based upon.
		/// DON'T assume this is not null because a first pass field may be.
		/// </summary>
		public DDField DerivedFromField
		{
			get
			{
				// Lazy load: the stored id is resolved to a field the first time it is read, if a
				// schema dictionary is present.
				if (fieldThisFieldIsDerivedFrom == null && derivedFromFieldId != Guid.Empty && SchemaDataDictionary != null)
				{
					Fields.Record record = null;
					DDField derFld = null;
					try
					{
						record = (Fields.Record)SchemaDataDictionary.PhysicalFile.Fields.GetById(Convert.ToClaString(derivedFromFieldId));
						derFld = ((DDBaseFile)SchemaDataDictionary.DeepFind(Convert.ToGuid(record.IdParent), DictionaryItemType.Table, null)).DeepFindAllFields(derivedFromFieldId);
					}
					catch { }
					if (derFld == null)
					{
						ClearAndSaveDerivedFrom("Derived field could not be found!!!!");
					}
					else
					if (derFld != null && FieldTypeDifferent(derFld))
					{
						ClearAndSaveDerivedFrom(string.Format(
							ResourceService.GetString("DorbeVo.DataDictionary.Exception.DerivedFromWrongType"), derFld.Name));
					}
					else
					{
						SuspendTouching();
						try
						{
							SetDerivedFromField(derFld, false);
						}
						catch (InvalidOperationException e)
						{
							ClearAndSaveDerivedFrom(e.Message);
						}
						// The id is cleared after the attempt even when it failed, so the lookup
						// is never tried again.
						derivedFromFieldId = Guid.Empty;
						EnableTouching();
					}
				}
				return fieldThisFieldIsDerivedFrom;
			}
			set
			{
				SetDerivedFromField(value, true);
			}
		}
		private void DerivedFromField_ItemRemoved(object sender, DataDictionaryEventArgs e)
		{
			DerivedFromField = null;
			Update();
		}
		private void DerivedFromField_ItemChanged(object sender, EventArgs e)
		{
			// When the base field changes its attributes are copied here again; a failed save is
			// ignored.
			AssignDerivedFrom(sender as DDField, false);
			try
			{
				Update();
			}
			catch (InvalidOperationException) { }
		}

		private void DerivedFromField_ItemRemovedSideEffects(object sender, ItemDeleteSideEffectsEventArgs e)
		{
			e.Add(this, ResourceService.GetString("DorbeVo.DataDictionary.Field.Delete.Derived"));
		}

		/// <summary>
		/// The Id of the field this field is derived from
		/// </summary>
		public Guid DerivedFromIdField
		{
			get
			{
				if (fieldThisFieldIsDerivedFrom != null)
					return fieldThisFieldIsDerivedFrom.Id;
				return derivedFromFieldId;
			}
			set
			{
				// Clearing the link first lets the getter load the new id later, instead of
				// returning the old field.
				DerivedFromField = null;
				derivedFromFieldId = value;
			}
		}

		private int derivedCount;
		private bool derivedGot;
		private int DerivedFieldsCount
		{
			get
			{
				if (derivedFieldsList != null)
					return derivedFieldsList.Count;
				// The count comes from the dictionary once and is cached; after the list is built
				// its Count is used.
				if (!derivedGot)
				{
					if (DataDictionary ==  null)
						derivedCount = 0;
					else
						derivedCount = DataDictionary.PhysicalFile.Fields.DerivedFields(Convert.ToClaString(Id));
					derivedGot = true;
				}
				return derivedCount;
			}
		}

		private List<DDField> derivedFieldsList;
		private List<DDField> InternalDerivedFields
		{
			get
			{
				if (derivedFieldsList == null)
				{
					derivedFieldsList = new List<DDField>();
					LoadDerivedFroms();
					// If another field with the same label in the base file reports a different
					// count, its list is taken instead of the one just loaded.
					DDField tryData = (DDField)BaseFile.DeepFind(Label, DictionaryItemType.Field);
					if (tryData != null && tryData.DerivedFieldsCount != derivedFieldsList.Count)
					{
						derivedFieldsList.Clear();
						derivedFieldsList.AddRange(tryData.derivedFieldsList);
					}
				}
				return derivedFieldsList;
			}
		}

		/// <summary>
		/// Descendants of this field
		/// </summary>
		public ReadOnlyCollection<DDField> DerivedFields
		{
			get { return InternalDerivedFields.AsReadOnly(); }
		}

		/// <summary>
		/// Indicates if others are based upon this field
		/// </summary>
		public bool HasDerivedFields { get { return DerivedFieldsCount > 0; } }

		private FieldType fieldType;

		/// <summary>
		/// Raised when the data type of the field changes.
		/// </summary>
		public event EventHandler<PropertyChangedEventArgs<FieldType>> DataTypeHasChanged;

		private string fileNameOfBaseType;
		private string _DataTypePrefix;

		/// <summary>
		/// Returns true if the type is not a type that can never appear in a file, queue or view
		/// </summary>
		/// <param name="ft"></param>
		/// <returns></returns>
		public static bool ValidType(FieldType ft)
		{
			// These placeholder types cannot appear in a file, queue or view; every other type
			// can.
			switch (ft)
			{
				case FieldType.Undefined:
				case FieldType.None:
				case FieldType.AnyType:
					return false;

			}
			return true;
		}
		private bool isType;

		private bool isThreaded;
		private FieldScopeType fieldScope;
		private bool uninitialised;
		private static bool ValidPoolType(FieldType ft)
		{
			// Structure and reference types cannot be pool types; plain data types can.
			switch (ft)
			{
				case FieldType.FILE:
				case FieldType.QUEUE:
				case FieldType.VIEW:
				case FieldType.GROUP:
				case FieldType.CLASS:
				case FieldType.KEY:
				case FieldType.Index:
				case FieldType.WINDOW:
				case FieldType.REPORT:
				case FieldType.Application:
				case FieldType.Interface:
				case FieldType.Reference:
				case FieldType.ANY:
					return false;
			}
			return true;
		}

		private bool isStatic;

		private bool isInADll;
		private bool isExernal;
		private bool referenceField;

		private bool isBinary;

		private uint _Characters;

		private ushort decimalPlaces;

		private ushort _Dimension1;
		private ushort _Dimension2;
		private ushort _Dimension3;
		private ushort _Dimension4;
		private string _RowPicture;

		private string screenPictureValue;

		private bool pictureIsLocked;

		private string prompt;

		private string heading;

		private bool freezeProperties;
		/// <summary>
		/// This event is triggered to indicated that the freeze value has changed.
		/// </summary>
		public EventHandler FreezeChanged;

		private FieldCaseType dataEntryCase;
		/// <summary>
		/// This event is triggered to indicate that the case attribute has changed.
		/// </summary>
		public EventHandler CaseAttributeChanged;

		private FieldTypingModeType typingMode;
		/// <summary>
		/// This event is triggered to indicate that the typing mode has changed.
		/// </summary>
		public EventHandler TypingModeChanged;

		FieldJustificationType textJustification;
		/// <summary>
		/// This event is triggered when the Justification property changes
		/// </summary>
		public EventHandler JustificationChanged;
		short justificationOffset;

		private bool immediateFlag;
		/// <summary>
		/// This event is triggered to indicate that the FlagImmediate has been chagned
		/// </summary>
		public EventHandler FlagImmediateChanged;
		private bool password;
		/// <summary>
		/// This event is trigger to indicate to indicate that the Password Attribute has changed
		/// </summary>
		public EventHandler FlagPasswordChanged;

		private bool readOnlyFlag;

		private DDField fieldThatThisFieldIsOver;

		private FieldInitialValueType typeOfInitialValue;

		private string initialValueValue;

		private int initialSeed;

		private int initialIncrement;

		private bool _DoNotAutoPopulate;

		private PopulationOrderType _PopulationOrder;

		private bool _AddVerticalSpace;

		private string _HelpID;
		private string helpMessage;
		private string helpToolTip;

		private FieldValidationType validityType;
		/// <summary>
		/// This event is triggered to indicate that the Validation Type has changed.
		/// </summary>
		public EventHandler ValidityChecksChanged;
		private string choices;
		/// <summary>
		/// This event is triggered to indicate that the validate string has been changed.
		/// </summary>
		public EventHandler ValidationChoicesChanged;
		private string values;
		/// <summary>
		/// This event is triggered when the ValidationValues are changed
		/// </summary>
		public EventHandler ValidationValuesChanged;

		private bool validationCanBeLow;
		private double lowestValue;
		/// <summary>
		/// This event is triggered to indicate that the ValidationHasLow or ValidationLowValue properties have changed. 
		/// </summary>
		public EventHandler ValidationLowestValueChanged;
		private bool validationCanBeHigh;
		private double highValue;
		/// <summary>
		/// This event is triggered to indicate that the ValidationHasHigh or ValidationHighValue values has changed. 
		/// </summary>
		public EventHandler ValidationHighestValueChanged;
		private string trueValue;
		/// <summary>
		/// This event is triggered to indicate that either the ValidationTrueValue or ValidationFalseValue has changed.
		/// </summary>
		public EventHandler ValidationTrueValueChanged;
		private string falseValue;
		/// <summary>
		/// This event is triggered to indicate that either the ValidationTrueValue of ValidationFalseValue has changed.
		/// </summary>
		public EventHandler ValidationFalseValueChanged;

		private DDFile lookupTable;
		private Guid lookupTableId = Guid.Empty;

		private DDRelation lookupRelationship;
		private string windowControls;
		/// <summary>
		/// This event is triggered to indicate that the Window Controls property has changed.
		/// </summary>
		public EventHandler WindowControlsChanged;
		private string reportControls;
		/// <summary>
		/// This event is triggered to indicate that the ReportControls property has changed.
		/// </summary>
		public EventHandler ReportControlsChanged;
		/// <summary>
		/// This event is triggered after the field has been updated.
		/// </summary>
		public EventHandler FieldUpdated;
		/// <summary>
		/// This event is triggered before the field has been updated.
		/// </summary>
		public System.ComponentModel.CancelEventHandler FieldUpdating;

		private DataDictionaryItem prefixParent;

		private GuidKeyedCollection<DDFile> listOfRelationsUsingThisField;

		private IDataField variable;

		#endregion
	}
}
