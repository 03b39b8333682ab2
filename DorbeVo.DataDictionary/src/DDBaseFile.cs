using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Clarion;
using DorbeVo.DataDictionary.Design;
using ICSharpCode.Core;
using ICSharpCode.SharpDevelop.Gui;

namespace DorbeVo.DataDictionary
{
	public abstract class DDBaseFile : DDLabeledItem, IFieldContainer
	{
		private int blobsInFile = 0;
		private int memosInFile = 0;

		private string filePrefix;
		/// <summary>
		/// Called when the prefix has been changed.
		/// </summary>
		public EventHandler PrefixChanged;

		protected uint _C6Ident;
		private string itemDescription;
		private bool dontAutoPopulate;

		protected bool clearEvents;

		public abstract int Order
		{
			get;
		}

		private static string _StatisticsInformationDDBaseFile;

		#region Construction / destruction

		public DDBaseFile(DataDictionaryItem parent)
			: base(parent)
		{
            InitFieldsCallBack = InitFields;
		}

		protected DDBaseFile(DataDictionaryItem parent, Guid id, AuditGroup auditGroup)
			: base(parent, id, auditGroup)
		{
            InitFieldsCallBack = InitFields;
		}
        public DDBaseFile(DataDictionaryItem parent, Tables.Record record)
            : base(parent, Convert.ToGuid(record.IdTable), record.Audit)
        {
            SuspendTouching();
            FromRecord(record, true);
            InitFieldsCallBack = InitFields;
            EnableTouching();
        }

		/// <summary>
		/// Gets the number of blobs in the file.  This includes blobs in any embedded containers.
		/// </summary>
		public int Blobs
		{
			get
			{
				// We can't just use InitFieldsCallback to initialise FC
				// because of circular finds as previously discussed with the upgrade
                FC.Fields.ForceInit();
				return blobsInFile;
			}
		}

		/// <summary>
		/// Gets the number of memos in the file.  This includes memos in any embedded containers.
		/// </summary>
		public int Memos
		{
			get
			{
				// We can't just use InitFieldsCallback to initialise FC
				// because of circular finds as previously discussed with the upgrade
                FC.Fields.ForceInit();
				return memosInFile;
			}
		}

		/// <summary>
		/// Keeps the memo and blob counts right when a field's data type changes: the old type is
		/// taken off before the new one is added, so switching Memo to Blob leaves memos one lower
		/// and blobs one higher.
		/// </summary>
		private void TypeChanged(object sender, PropertyChangedEventArgs<FieldType> args)
		{
			if (args.Old == FieldType.MEMO)
				memosInFile--;
			else if (args.Old == FieldType.BLOB)
				blobsInFile--;

			if (args.Current == FieldType.BLOB)
				blobsInFile++;
			else if (args.Current == FieldType.MEMO)
				memosInFile++;
		}

		private bool IsOfType(DataDictionaryItem item, FieldType t)
		{
			return ((DDField)item).DataType == t;
		}

		#endregion

		#region Prefix
		/// <summary>
		/// Set the prefix without checking it is unqiue, valid, etc.
		/// </summary>
		/// <remarks>
		/// The prefix field may need to be changed when the prefix is changed.  This
		/// is done here so that it is changed without firing any events to avoid
		/// undo/change recording.
		/// </remarks>
		/// <param name="value"></param>
		protected void SetPrefixNoCheck(string value)
		{
			// Assigns the backing field directly so no touch copy is taken and nothing is recorded
			// for undo.
			filePrefix = value;
			//Same with the fields prefix
			if (fields != null)
				fields.Prefix = value;

			if (PrefixChanged != null)
				PrefixChanged(this, null);
		}

		/// <summary>
		/// Set the prefix.  Throws an exception if already taken or invalid.
		/// </summary>
		/// <remarks>
		/// The prefix field may need to be changed when the prefix is changed.  This
		/// is done here so that it is changed without firing any events to avoid
		/// undo/change recording.
		/// </remarks>
		/// <param name="value"></param>
		protected virtual void SetPrefix(string value)
		{
			// Assigning the same prefix again does nothing: no checks, no undo entry, no event.
			if (filePrefix != value)
			{
				if (string.IsNullOrEmpty(value))
					throw new System.Data.NoNullAllowedException("Prefix");

				if (!DataDictionary.PrefixUnique(this, value))
					throw new NotUniqueException(this, "prefix");

				CheckValidClarionLabel(value, false);

				// The touch copy must be taken before the value changes so the recorded change
				// holds the old prefix for undo.
				DataDictionaryItem c = GetTouchCopy();
				filePrefix = value;
				Touch(c);

				if (PrefixChanged != null)
					PrefixChanged(this, null);
			}
		}
		/// <summary>
		/// Overrideable prefix for a file object.  This will check to see if the prefix
		/// is unquie.
		/// </summary>
		public virtual string Prefix
		{
			get
			{
				return filePrefix;
			}
			set
			{
				//Cascade the change to the underlying fields
				if (fields != null)
					fields.Prefix = value;

				SetPrefix(value);
			}
		}

		public virtual bool HasPrefix
		{
			get { return FC.HasPrefix; }
		}

		/// <summary>
		/// <see cref="DDLabelledItem.ParentPrefix"/>
		/// </summary>
		public override string ParentPrefix
		{
			get
			{
				// An empty or null prefix yields no qualifier; otherwise it becomes "PRE:" for
				// qualifying child labels.
				if (string.IsNullOrEmpty(Prefix))
					return string.Empty;
				else
					return Prefix + ":";
			}
		}

		#endregion

		/// <summary>
		/// Returns the DDLaballedItem object as a string.
		/// This will return the Label property.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return Label;
		}

		[LocalizedProperty("${res:DorbeVo.DataDictionary.File.Label}",
			Description = "${res:DorbeVo.DataDictionary.File.Label.Description}")]
		public override string Label
		{
			get
			{
				return base.Label;
			}
			set
			{
				base.Label = value;
			}
		}

		protected override bool LabelUnique(string label)
		{
            return ((IFieldContainer)DataDictionary).LabelUnique(this, label);
		}

		[LocalizedProperty("${res:DorbeVo.DataDictionary.File.Name}",
			Description = "${res:DorbeVo.DataDictionary.File.Name.Description}")]
		public override String Name
		{
			get
			{
				return Label;
			}
		}

		public override DictionaryItemType ItemType
		{
			get
			{
				return DictionaryItemType.Table;
			}
		}

		public uint C6Ident
		{
			get
			{
				return _C6Ident;
			}
		}

		#region ICompareable

		public override int CompareTo(DataDictionaryItem other)
		{
			// Tables sort by Order alone; the cast throws if other is not a DDBaseFile.
			int c = this.Order.CompareTo(((DDBaseFile)other).Order);
			return c;
		}

		#endregion

		public string Description
		{
			get
			{
				return itemDescription;
			}
			set
			{
				if (itemDescription != value)
				{
					DataDictionaryItem c = GetTouchCopy();
					itemDescription = value;
					Touch(c);
				}
			}
		}

		public bool DoNotAutoPopulate
		{
			get
			{
				return dontAutoPopulate;
			}
			set
			{
				if (dontAutoPopulate != value)
				{
					DataDictionaryItem c = GetTouchCopy();
					dontAutoPopulate = value;
					Touch(c);
				}
			}
		}


		#region localised strings

		public override string StatisticsInformation
		{
			get
			{
				if (_StatisticsInformationDDBaseFile == null)
				{
					_StatisticsInformationDDBaseFile = ICSharpCode.Core.ResourceService.GetString("DorbeVo.DataDictionary.AuditViewer.Statistics.DDBaseFile");
				}

                return string.Format(_StatisticsInformationDDBaseFile,
                    FC.AllFieldsCount);
			}
		}

		#endregion

        // Init fields on file or alias
        public virtual BaseDataDictionaryItemList<DDField>.InitListCallBackHandler InitFieldsCallBack
        {
            set { InitialiseFieldList = value; }
        }

        protected BaseDataDictionaryItemList<DDField>.InitListCallBackHandler InitialiseFieldList;

        private FieldContainer fields;
        internal virtual FieldContainer FC // virtual to allow override for DDAlias
        {
            get
            {
                if (fields == null)
                {
                    // Created on first use; with no parent the last argument is true.
                    fields = new FieldContainer(Parent as IFieldContainer, this, filePrefix, (Parent == null));
                    fields.InitCallBack = InitialiseFieldList;
                }
                return fields;
            }
            set { fields = value; } // for alias to assign parent fields 
        }

		#region Field container

		public virtual string FieldPrefix
		{
			get
			{
                return FC.FieldPrefix;
			}
		}

		public virtual bool ChildCanHavePrefix
		{
			get
			{
                return FC.ChildCanHavePrefix;
			}
		}

		/// <summary>
		/// Takes at most the first three characters of the label, with ':' replaced by '_', then
		/// appends 1, 2, 3 ... until the prefix is unique, e.g. "Customer" gives "Cus" or, if
		/// taken, "Cus1".
		/// </summary>
		public virtual void CreateUniquePrefix()
		{
			string initialPrefix = Label;
			// Label must not be null here, or reading Length throws.
			if (initialPrefix.Length > 3)
				initialPrefix = initialPrefix.Substring(0, 3);

			initialPrefix = initialPrefix.Replace(":", "_");
			if (!DataDictionary.PrefixUnique(this, initialPrefix))
			{
				int i = 1;
				String newPrefix = initialPrefix + "1";
				while (!DataDictionary.PrefixUnique(this, newPrefix)) 
				{
					i++;
					newPrefix = initialPrefix + i.ToString();
				}
				initialPrefix = newPrefix;
			}
			Prefix = initialPrefix;
		}

		public virtual bool LabelUnique(DDLabeledItem currentItem, string label)
		{
            return FC.LabelUnique(currentItem, label);
		}

		public DataDictionaryItemList<DDField> FieldsThatTheFieldCanBeOver(DDField field)
		{
            return FC.FieldsThatTheFieldCanBeOver(field);
		}

		public UniqueDataDictionaryItemList<DDField> Fields
		{
			get
			{
                return FC.Fields;
			}
		}

		public IEnumerable<DDField> AllFields
		{
			get
			{
                return FC.AllFields;
			}
		}

		public int AllFieldsCount
		{
			get
			{
                return FC.AllFieldsCount;
			}
		}

		public DDField DeepFindAllFields(IFieldContainer parent, string label)
		{
            return FC.DeepFindAllFields(parent, label);
		}
        public DDField DeepFindAllFields(Guid id)
        {
            return FC.DeepFindAllFields(id);
        }

		/// <summary>
		/// Adds the given field to the container.
		/// </summary>
		/// <param name="fld"></param>
		public void AddField(DDField fld)
		{
			FC.Fields.Add(fld.Label, fld);
		}

		/// <summary>
		/// Gets the size of this file in bytes.
		/// </summary>
		public ulong Size
		{
			get
			{
                return FC.Size;
			}
		}

		#endregion

		#region Field events handlers

		/// <summary>
		/// Runs for additions at any depth: container fields get the same handlers so fields added
		/// inside a group are also counted.
		/// </summary>
		private void FieldAdded(object sender, DataDictionaryEventArgs args)
		{
			// watch for additions and remvovals of fields
			if (args.Item is DDContainerField)
			{
				DDContainerField field = (DDContainerField)args.Item;
				field.Fields.ItemAdded += FieldAdded;
				field.Fields.ItemRemoved += FieldRemoved;
			}

			// watch for chages of field data type for memos and blobs
			((DDField)args.Item).DataTypeHasChanged += TypeChanged;
			if (IsOfType(args.Item, FieldType.BLOB))
			{
				blobsInFile += 1;
			}
			else if (IsOfType(args.Item, FieldType.MEMO))
			{
				memosInFile += 1;
			}
		}

		/// <summary>
		/// Must mirror FieldAdded exactly, unhooking the same handlers and undoing the same count,
		/// or the memo and blob totals drift.
		/// </summary>
		private void FieldRemoved(object sender, DataDictionaryIndexedEventArgs args)
		{
			// watch for additions and remvovals of fields
			if (args.Item is DDContainerField)
			{
				DDContainerField field = (DDContainerField)args.Item;
				field.Fields.ItemAdded -= FieldAdded;
				field.Fields.ItemRemoved -= FieldRemoved;
			}
			
			// watch for chages of field data type for memos and blobs
			((DDField)args.Item).DataTypeHasChanged -= TypeChanged;
			if (IsOfType(args.Item, FieldType.MEMO))
			{
				memosInFile -= 1;
			}
			else if (IsOfType(args.Item, FieldType.BLOB))
			{
				blobsInFile -= 1;
			}
		}

		#endregion

		/// <summary>
		/// Hooks a field and, recursively, every sub-field of a container, counting each memo and
		/// blob once; each field in the tree must be passed here only once or its counts double.
		/// </summary>
		private void SetEventHandlers(DDField field)
		{
			// watch for updates to any fields
			field.ItemChanged += ChildChanged;

			// also need to handle memos and blobs
			if (field is DDContainerField)
			{
				// for group sub-fields need to handle their events
				DDContainerField child = ((DDContainerField)field);
				foreach (DDField sub in child.Fields)
				{
					SetEventHandlers(sub);
				}

				// also need to watch fpr new additions and removals within them
				child.Fields.ItemAdded += FieldAdded;
				child.Fields.ItemRemoved += FieldRemoved;
			}

			// handle memos and blobs
			if (field.DataType == FieldType.MEMO)
			{
				memosInFile += 1;
			}
			else if (field.DataType == FieldType.BLOB)
			{
				blobsInFile += 1;
			}
		}

		/// <summary>
		/// Called lazily through the field list's init callback; the counts only become valid after
		/// this has run, which is why Blobs and Memos force the load first.
		/// </summary>
		private void InitFields()
		{
			using (var tracer = new Tracer("Loading fields for " + ToString(), false))
			{
				FieldContainer.InitFields(this, Fields);

				// watch for fields to be added or removed
				FC.Fields.ItemRemoved += FieldRemoved;
				FC.Fields.ItemAdded += FieldAdded;

				foreach (DDField field in Fields)
				{
					SetEventHandlers(field);
				}
			}
		}

		protected override void SetFields(Type t, DataDictionaryItem itemCopied)
		{
			Prefix = ((DDBaseFile)itemCopied).Prefix; //Monitor prefix for movement
			base.SetFields(t, itemCopied);
		}

		protected override void AssignFrom(DataDictionaryItem itemCopied)
		{
			DDBaseFile file = (DDBaseFile)itemCopied;
			_C6Ident = file._C6Ident;
			Description = file.Description;
			DoNotAutoPopulate = file.DoNotAutoPopulate;

			fields = file.fields;
		}

		public override DataDictionaryItem Clone()
		{
			DDBaseFile item = (DDBaseFile)base.Clone();
			// The clone shares this file's field container instead of copying it, so field changes
			// made through either object are visible to both until Copy replaces it.
			item.fields = this.fields; //Pass by reference
			// Handlers attached to the original must not fire for the clone.
			item.PrefixChanged = null; //Dont copy the event
			return item;
		}
		protected virtual void SetupForCopy()
		{
		}

		public override DataDictionaryItem Copy(DataDictionaryItem parent, bool quiet)
		{
			//We need to init the fields so that all are cloned
			Fields.ForceInit();

			DDBaseFile copy = (DDBaseFile)base.Copy(parent, quiet);
			//Clear the prefix changed as we dont want our old alias objects linking to 
			//the new file objects.
			if (clearEvents)
				copy.PrefixChanged = null;
			
			// Touching is suspended while the copy is assembled so that setting its fields and
			// prefix records no undo changes; it is re-enabled only once the copy is complete.
			copy.SuspendTouching();
			copy.SetupForCopy();
			// The copy gets its own field container built from this file's fields, so edits to the
			// copy's fields never reach the original's container that Clone shared by reference.
			copy.fields = new FieldContainer(null, copy, "");
			copy.fields.Init(this.FC, quiet);
			// filePrefix is seeded directly first so GetUniquePrefix starts from this file's
			// prefix; the Prefix setter then runs the uniqueness and label checks on the result,
			// e.g. "CUS" taken becomes "CUS1".
			copy.filePrefix = Prefix;
			copy.Prefix = copy.GetUniquePrefix();
			copy.EnableTouching();
			return copy;
		}

		/// <summary>
		/// Gets a unique prefix without changing the object.
		/// </summary>
		/// <returns></returns>
		public virtual string GetUniquePrefix()
		{
			string temp = Prefix;

			if (string.IsNullOrEmpty(temp))
			{
				if (this is DDAlias)
					temp = ((DDAlias)this).AliasedFile.Prefix;
				else if (Name.Length > 2)
					temp = Name.Substring(0, 3);
				else
					temp = Name;
			}
			string newPrefix = temp;
			int count = 1;
			// Suffixes start at 1, so "ABC" becomes "ABC1", then "ABC2", and so on.
			while (DataDictionary != null && !DataDictionary.PrefixUnique(this, newPrefix))
			{
				newPrefix = temp + count++;
			}
			return newPrefix;
		}

		public override DataDictionaryItem DeepFind(Guid id, DictionaryItemType t)
		{
			// Checks this item, then the base lookup, then the fields, returning the first match
			// found.
			if (id == Id)
				return this;

			DataDictionaryItem item;
			// Look in the base object and then all our file only relations
			item = base.DeepFind(id, t);
			if (item != null)
				return item;

            return FC.Fields.DeepFind(id, t);
		}

		public override DDLabeledItem DeepFind(string label, DictionaryItemType t)
		{
			if (t == DictionaryItemType.Field)
			{
                DDField field = FC.DeepFindAllFields(this, label);
                if (field != null)
                    return field;
			}
			return base.DeepFind(label, t);
		}

		internal override void Visit(Visitor visitor, object info)
		{
			base.Visit(visitor, info);

			foreach (DDField field in Fields)
				field.Visit(visitor, info);
		}

		#region Option side effects on remove

		internal override void DoRemoveSideEffects(ItemDeleteSideEffectsEventArgs deleteArgs)
		{
			base.DoRemoveSideEffects(deleteArgs);

			// An alias's fields belong to the file it aliases, so only a real table passes removal
			// side effects on to its fields.
			if (!(this is DDAlias))
			{
				foreach (DDField child in Fields)
					child.DoRemoveSideEffects(deleteArgs);
			}
		}

		#endregion

		/// <summary>
		/// Returns true when the stored name was not a valid label and had to be changed during an
		/// upgrade; that change is saved at once when doSave is set and the dictionary is writable.
		/// </summary>
		protected virtual bool FromRecord(Tables.Record record, bool doSave)
		{
			// we need to know if the name or prefix is reserved
			// if they are then we will update the data dictionary
			bool reservedName = false;

			SuspendTouching();

			// During an upgrade the checked setters are used so invalid labels throw and can be
			// renamed; otherwise the values were already checked and are set without checks.
			if (DataDictionary.DoingUpgrade)
			{
				Prefix = record.Prefix.ToString().TrimEnd();
				try
				{
					Label = (string)record.Name;
                }
                catch (InvalidClarionLabelException e)
                {
                    // The type name is put in front of the stored name to turn it into a valid
                    // label.
                    Label = TypeName + "_" + record.Name.ToString();
                    DataDictionary.UpgradeCausedChange(this, string.Format(ResourceService.GetString("DorbeVo.DataDictionary.Change.LabelChanged"), Label), e.Message);
                    reservedName = true; // This updates the data dictionary with the shortern name as well as without.
                }
			}
			else
			{
				// Trailing spaces are trimmed from the stored prefix, description and the upgrade
				// prefix.
				filePrefix = record.Prefix.ToString().TrimEnd();
				// SetLabelNoCheck as we have earlier (in sync()) checked the label is unique
				SetLabelNoCheck(record.Name.ToString());
			}
			Description = record.Description.ToString().TrimEnd();
			DoNotAutoPopulate = Convert.ToBool(record.DoNotAutoPopulate);
			_C6Ident = record.C6Ident;

			// Touching is re-enabled before Update so that saving the renamed label is not
			// suppressed.
			EnableTouching();

			// OnDisk is set before the Update below, since until then DoUpdate writes nothing.
			OnDisk = true;

			if (reservedName)
			{
                if (doSave && !DataDictionary.ReadOnly)
                    Update();
			}

			return reservedName;
		}

		protected virtual Tables.Record ToRecord()
		{
			Tables.Record record = new Tables.Record();
            record.Name = Convert.ToClaString(Label);
			record.Prefix = Convert.ToClaString(Prefix);
			record.Description = Convert.ToClaString(Description);
			record.C6Ident = C6Ident;
			record.IdTable = Convert.ToClaString(Id);
			Audit.ToAuditGroup(record.Audit);

			// Fields this base class does not hold are written as empty or zero.
			record.IdDriver = Convert.ToClaString(string.Empty);
			record.DriverOptions = Convert.ToClaString(string.Empty);
			record.OwnerName = Convert.ToClaString(string.Empty);
			record.FullPathName = Convert.ToClaString(string.Empty);
			record.TableAttributes.Create = 0;
			record.TableAttributes.Reclaim = 0;
			record.TableAttributes.Encrypt = 0;
			record.TableAttributes.OEM = 0;
			record.TableAttributes.Threaded = 0;
			record.TableAttributes.IsBindable = 0;
			record.GenerateLast = 0;
			record.DoNotAutoPopulate = Convert.ToByte(DoNotAutoPopulate);
			return record;
		}

		protected override void DoDelete()
		{
			// make sure we remove all the fields - remove them in reverse order
			// this will save moving each field up in the list as the previous one is removed
			List<DDField> fieldList = new List<DDField>();
			// All fields at every depth are gathered first, then deleted last to first, so no
			// deletion renumbers the entries still waiting.
			foreach (DDField field in AllFields)
				fieldList.Add(field);
			while (fieldList.Count > 0)
			{
				fieldList[fieldList.Count - 1].DeleteNoReorder();
				fieldList.RemoveAt(fieldList.Count - 1);
			}

			// then delete the file
			DataDictionary.PhysicalFile.Tables.Delete(Convert.ToClaString(Id));

			OnRemoved();
		}

		protected override void DoInsert()
		{
			Tables.Record record = ToRecord();
			// Comments, options and the field records are written only after the table record
			// exists.
			DataDictionary.PhysicalFile.Tables.Insert(record, insertPosition);
			InsertCommentsAndOptions();

			//also write out fields in this table - the table will normally contain
			//an empty field record at the end of the fields list
			Fields.ToDisk();

			OnDisk = true;
		}

		protected override void DoUpdate()
		{
			if (OnDisk)
            {
			    // If comments or options changed the item is touched before its record is written.
			    if (UpdateCommentsAndOptions())
                    Touch(this);
		
				Tables.Record record = ToRecord();
				DataDictionary.PhysicalFile.Tables.Update(record);
			}
		}

        protected internal override IndexedDataDictionaryTable Table
        {
            get { return DataDictionary.PhysicalFile.Tables; }
        }

		internal virtual void InsertField(DDField fld)
		{
			Fields.Record record = fld.ToRecord();
			DataDictionary.PhysicalFile.Fields.Insert(record, fld.insertPosition);

            fld.InsertCommentsAndOptions();

			OnDisk = true;
		}

		/// <summary>
		/// Update the child in the database.
		/// </summary>
		/// <param name="fld"></param>
		internal virtual void UpdateField(DDField fld)
		{
			if (fld.UpdateCommentsAndOptions())
                fld.Touch(fld);

			// watch for just the parent being open (having no data dictionary)
			if (DataDictionary != null)
			{
				Fields.Record record = fld.ToRecord();
				DataDictionary.PhysicalFile.Fields.Update(record);
			}
		}

		/// <summary>
		/// Delete the field from the database.
		/// </summary>
		internal virtual void DeleteField(DDField fld)
		{
			DataDictionary.PhysicalFile.Fields.Delete(Convert.ToClaString(fld.Id), !fld.reorder);
		}

        public virtual void MoveTo(DataDictionaryItem item, DataDictionaryItem parent, int pos)
        {
            if (item is DDOption)
            {
                ((CommentedItem)parent).MoveOption((DDOption)item, pos);
            }
            else if (item.Parent == parent)
            {
                ((IFieldContainer)parent).Fields.MoveTo(pos, ((DDField)item));
            }
            else
            {
                KeyValuePair<Clarion.ClaString, Clarion.ClaString> oNewOwnerKey;
                // A field moved straight into a table gets a null-guid second key; a field moved
                // into a container field gets the table id and the container id.
                if (parent is DDBaseFile)
                    oNewOwnerKey = new KeyValuePair<Clarion.ClaString, Clarion.ClaString>(Convert.ToClaString(parent.Id), Convert.nullGuid);
                else
                    oNewOwnerKey = new KeyValuePair<Clarion.ClaString, Clarion.ClaString>(Convert.ToClaString(parent.BaseFile.Id), Convert.ToClaString(parent.Id));
                if (DataDictionary != null && DataDictionary.PhysicalFile != null)
                    DataDictionary.PhysicalFile.Fields.MoveTo(Convert.ToClaString(item.Id), oNewOwnerKey, pos + 1);

                // The field is taken out of its old parent's list before being inserted at the new
                // position in the new parent.
                IFieldContainer field = (IFieldContainer)item.Parent;
                field.Fields.Remove((DDField)item);

                field = (IFieldContainer)parent;
                field.Fields.Insert(pos, ((DDField)item));
            }
        }

        internal virtual void SaveMoveTo(DataDictionaryItem item, int oldIndex, int newIndex)
        {
            if (item is DDOption)
            {
                // Stored positions are one-based, so the zero-based newIndex is shifted by one.
                DataDictionary.PhysicalFile.Options.MoveTo(Convert.ToClaString(item.Id), newIndex + 1);
            }
            else // is a field
            {
                // watch for just the parent being open (having no data dictionary)
                if (DataDictionary != null && DataDictionary.PhysicalFile != null)
                    DataDictionary.PhysicalFile.Fields.MoveTo(Convert.ToClaString(item.Id), newIndex + 1);
            }
        }

        protected override void DoDispose()
        {
            // Only a field container that was actually created is disposed; it may also be one
            // shared with a clone.
            if (fields != null)
                fields.Dispose();
            base.DoDispose();
        }

	}


}
