/*
 * Represents a trigger owned by a table (DDFile), identified by a TriggerType from which its label
 * is set. The trigger's code text is fetched lazily from the TriggerCode table on first read, and
 * ToRecord writes it back whenever it has been loaded, so both insert and update persist it.
 * Insert writes the trigger record, then comments and options, then fields; delete removes the
 * fields before the trigger record. Prefix handling and label uniqueness from the base class are
 * overridden to do nothing. PrepareEmptyNew writes a new trigger to disk without changing the
 * dictionary's dirty flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DorbeVo.DataDictionary.Design;

namespace DorbeVo.DataDictionary
{
	public class DDTrigger : DDBaseFile, ITrigger
	{
		public event EventHandler TriggerTypeChanged;

		private void OnTriggerTypeChanged()
		{
			// The event is raised with null instead of EventArgs.Empty.
			if (TriggerTypeChanged != null)
				TriggerTypeChanged(this, null);
		}


		#region Constructors and Constructor Helpers
		public DDTrigger(DDFile parent, TriggerType type) : base(parent)
		{
			this.triggerType = type;
			// The label is set with touching suspended, so construction is not recorded as a
			// change.
			SuspendTouching();
			base.Label = this.triggerType.ToString();
			EnableTouching();
		}

		public DDTrigger(DDFile parent, Triggers.Record record) : base(parent, Convert.ToGuid(record.IdTrigger), record.Audit)
		{
			FromRecord(record);
		}
		#endregion
		#region IEnumerable<IVariable> Members

		IEnumerable<IVariable> ITrigger.Variables
		{
			get
			{
				// Each field from AllFields is cast to DDField and yielded as an IVariable.
				foreach (DDField variable in AllFields)
				{
					yield return variable;
				}
			}
		}

		#endregion
		#region ITrigger Members

		ITable ITrigger.Table
		{
			get { return ParentFile; }
		}

		TriggerType ITrigger.Type
		{
			get { return Type.Value; }
		}

		string ITrigger.Code
		{
			get
			{
				return this.Code;
			}
		}

		#endregion


		public override int Order
		{
			// The order is the 1-based position in the parent file's Triggers list.
			get { return ParentFile.Triggers.IndexOf(this) + 1; }
		}

		public Guid IdTrigger
		{
			get { return Id; }
		}

		public Guid IdTable
		{
			get
			{
				Debug.Assert(Parent != null);
				return Parent.Id;
			}
		}

		private TriggerType triggerType;
		public EnumHolder<TriggerType> Type
		{
			get { return EnumHolder<TriggerType>.GetEnumHolder(this.triggerType); }
			set
			{
				if (value.Value != this.triggerType)
				{

					DataDictionaryItem temp = GetTouchCopy();
					this.triggerType = value.Value;
					// Handlers run before the label is updated and before Touch, so they see the
					// new type alongside the old label.
					OnTriggerTypeChanged();
					base.Label = this.triggerType.ToString();

					this.Touch(temp);
				}
			}
		}

		private string code;
		public string Code
		{
			get
			{
				// The code is fetched only while the cached value is null, so once loaded it is
				// never read from the table again. This needs an attached DataDictionary.
				if (code == null)
					DataDictionary.PhysicalFile.TriggerCode.Fetch(ref code, Convert.ToClaString(IdTrigger));
				return code;
			}
			set
			{
				if (value != code)
				{
					DataDictionaryItem temp = GetTouchCopy();
					code = value;
					Touch(temp);
				}
			}
		}

		public bool HasCode
		{
			get	
			{
				// A detached trigger has no code. Code that has not been loaded is checked by
				// record existence, without fetching it. Loaded code counts only when it is
				// non-empty.
				if (DataDictionary == null)
					return false;

				if (code == null)
					return DataDictionary.PhysicalFile.TriggerCode.RecordExist(Convert.ToClaString(IdTrigger));

				return code.Length > 0;
			}
		}

		

		public override DictionaryItemType ItemType
		{
			get { return DictionaryItemType.Trigger; }
		}

		public override string TypeName
		{
			get { return "Trigger"; }
		}

		public override DataDictionaryItem Clone()
		{
			// Fields are initialized before the base clone runs.
			Fields.ForceInit();
			return base.Clone();
		}

		public override DataDictionaryItem Copy(DataDictionaryItem parent, bool quiet)
		{
			DDTrigger newTrigger = (DDTrigger)base.Copy(parent, quiet);
			newTrigger.SuspendTouching();
			// Reading Code fetches the source trigger's text if needed; the copy receives it with
			// touching suspended.
			newTrigger.Code = Code;
			// If the target file does not offer this trigger type, the first available type is
			// used instead.
			if (!newTrigger.ParentFile.AvailableTriggers.Contains(newTrigger.Type))
				newTrigger.Type = newTrigger.ParentFile.AvailableTriggers[0];
			newTrigger.EnableTouching();
			return newTrigger;
		}

		#region FromTable and ToTable Functions
		private void FromRecord(Triggers.Record record)
		{
			SuspendTouching();
			triggerType = (TriggerType)record.Type;
			base.Label = triggerType.ToString();
			OnDisk = true;
			EnableTouching();
		}

		private Triggers.Record ToRecord()
		{
			Triggers.Record record = new Triggers.Record();

			record.IdTrigger = Convert.ToClaString(IdTrigger);
			record.IdTable = Convert.ToClaString(IdTable);
			record.Type = (byte)Type.Value;

			this.Audit.ToAuditGroup(record.Audit);
			// Code is written only if it was loaded; otherwise the stored text is left as it is.
			if (code != null)
				DataDictionary.PhysicalFile.TriggerCode.Update(Convert.ToClaString(IdTrigger), code);

			return record;
		}
		#endregion


		#region Database Write Functions
		protected override void DoDelete()
		{
			// The loop relies on each Delete removing that field from Fields; otherwise the count
			// never drops and the loop does not end.
			while (Fields.Count > 0)
				Fields[Fields.Count - 1].Delete();

			DataDictionary.PhysicalFile.Triggers.Delete(Convert.ToClaString(IdTrigger));

			OnRemoved();
		}

		protected override void DoInsert()
		{
			// The trigger record is written first, then its comments and options, then its fields.
			Triggers.Record record = ToRecord();
            DataDictionary.PhysicalFile.Triggers.Insert(record);
			InsertCommentsAndOptions();
			Fields.ToDisk();
			OnDisk = true;
		}

		protected override void DoUpdate()
		{
			if (OnDisk)
			{

                // A change to comments or options marks the trigger itself as touched before its
                // record is rewritten.
                if (UpdateCommentsAndOptions())
                    Touch(this);

                Triggers.Record record = ToRecord();
				DataDictionary.PhysicalFile.Triggers.Update(record);
			}
		}
		#endregion

		protected override void ChildChanged(object sender, DataDictionaryItemChangedEventArgs e)
		{
			try
			{
				// An InvalidClarionFileOperationException raised while the base handles a child
				// change is swallowed.
				base.ChildChanged(sender, e);
			}
			catch (Clarion.RTL.InvalidClarionFileOperationException)
			{
				return;
			}
		}
		public override void CreateUniquePrefix()
		{
			return;
		}


		protected internal override IndexedDataDictionaryTable Table
		{
			get { return DataDictionary.PhysicalFile.Triggers; }
		}

		public void PrepareEmptyNew()
		{
			// Nothing happens for a detached or read-only dictionary, or when the trigger record
			// already exists.
			if (DataDictionary == null || DataDictionary.ReadOnly)
				return;

			if (DataDictionary == null || DataDictionary.PhysicalFile == null || DataDictionary.PhysicalFile.Triggers == null ||
				DataDictionary.PhysicalFile.Triggers.RecordExist(Convert.ToClaString(IdTrigger)))
				return;

			// The dirty flag is saved before inserting at position 0 and restored afterwards, so
			// preparing a trigger does not mark the dictionary as changed.
			bool isDirty = DataDictionary != null ? DataDictionary.IsDirty : false;

			SuspendTouching();
			Insert(0);
			EnableTouching();

			if (DataDictionary != null)
				DataDictionary.IsDirty = isDirty;
		}

		#region local variables
		public DDFile ParentFile
		{
			get { return Parent as DDFile; }
		}
		#endregion

		public override bool ChildCanHavePrefix
		{
			get { return true; }
		}


		internal override void DoRemoveSideEffects(ItemDeleteSideEffectsEventArgs deleteArgs)
		{
			base.DoRemoveSideEffects(deleteArgs);
			// Removal side effects are applied to the trigger first, then to each of its fields.
			foreach (DDField field in Fields)
				field.DoRemoveSideEffects(deleteArgs);
		}

		public override string ToString()
		{
			return Type.ToString();
		}

		public override void CheckState(bool recordValid)
		{
		}

		protected override bool LabelUnique(string label)
		{
			return true;
		}

		public override string GetUniquePrefix()
		{
			return string.Empty;
		}

		protected override void SetPrefix(string value)
		{
			return;
		}
	}
}
