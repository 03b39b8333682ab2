using System;
using System.Data;
using Clarion;

using ICSharpCode.Core;

namespace DorbeVo.DataDictionary
{
	/// <summary>
	/// A dictionary user kept as one row of the Users table; its Id is that row's IdUser.
	/// </summary>
	public class DDUser : DDLabeledItem
	{
        protected override void AssignFrom(DataDictionaryItem itemCopied)
        {
            AssignDeclaredFields(typeof(DDUser), this, itemCopied);
        }

		public DDUser(DataDictionaryItem parent) : base(parent)
		{ }

		public DDUser(DataDictionaryItem parent, Users.Record record) : base(parent, Convert.ToGuid(record.IdUser), record.Audit)
		{
			FromRecord(record);
		}


		public Guid IdUser
		{
			get { return Id; }
		}
		
		/// <summary>
		/// Users sort by list position; other must be a DDUser or the cast throws.
		/// </summary>
		public override int CompareTo(DataDictionaryItem other)
		{
			DDUser otherUser = (DDUser)other;
			return Order.CompareTo(otherUser.Order);
		}

		public int Order
		{
			// One-based position in the parent dictionary's Users list, so it changes whenever
			// that list is reordered. A user not in the list gives 0. The parent must be a
			// DDDataDictionary or the cast throws.
			get { return ((DDDataDictionary)Parent).Users.IndexOf(this) + 1; }
		}

		private string _Password;
		public bool VerifyPassword(string pwd)
		{
			return _Password == pwd;
		}

		/// <summary>
		/// A wrong old password returns false and leaves the password as it was.
		/// </summary>
		public bool ChangePassword(string oldPwd, string newPwd)
		{
			if (VerifyPassword(oldPwd))
			{	
				Password = newPwd;
				return true;	
			}
			return false;
		}

		public string Password
		{
			get { return _Password; }
			set
			{
				if (value != _Password)
				{
					// The copy taken before the change is handed to Touch afterwards. Assigning
					// the value already held skips both and leaves the user untouched.
					DataDictionaryItem temp = GetTouchCopy();
					_Password = value;
					Touch(temp);
				}
			}
		}

		private bool userCannotChangeData;
		public bool ReadOnly
		{
			get { return userCannotChangeData; }
			set
			{
				if (userCannotChangeData != value)
				{
					// Only switching to read-only is checked. It throws, before anything changes,
					// unless some other user can still write, so the dictionary always keeps at
					// least one writer.
					if (value == true)
					{
						//Check that we have another user who can change the dictionary
						bool foundWriter = false;
						foreach (DDUser user in DataDictionary.Users)
							if (user.Id != Id && !user.ReadOnly)
							{
								foundWriter = true;
								break;
							}

						if (!foundWriter)
							throw new InvalidOperationException(ResourceService.GetString("DorbeVo.DataDictionary.Exception.User.MustHaveAWriter"));

					}
					DataDictionaryItem temp = GetTouchCopy();
					userCannotChangeData = value;
					Touch(temp);
				}
			}
		}

		protected override bool LabelUnique(string label)
		{
			return !DataDictionary.Users.Contains(label, this);
		}

		protected override void SetLabel(string value)
		{
			if (DataDictionary.Users.Contains(value, this))
				throw new NotUniqueException(this, "label");

			// Trailing whitespace is dropped from the stored label.
			SetLabelNoCheck(value.TrimEnd(null));
		}


		public override DictionaryItemType ItemType
		{
			get { return DictionaryItemType.User; }
		}

		public override string TypeName
		{
			get { return "User"; }
		}

		private void UserModifiedThis(DataDictionaryItem item, object info)
		{
			ItemDeleteSideEffectsEventArgs svArgs = (ItemDeleteSideEffectsEventArgs)info;
			Audit audit = item.Audit;

			// Creator is tested first, so an item this user both created and modified is listed
			// once, as created.
			if (audit.Creator.Id == Id)
			{
				svArgs.Add(item, ResourceService.GetString("DorbeVo.DataDictionary.User.Created"));
				canRemove = false;

			}
			else if (item.Audit.Modifier.Id == Id)
			{
				svArgs.Add(item, ResourceService.GetString("DorbeVo.DataDictionary.User.Modified"));
				canRemove = false;
			}

		}
		private bool canRemove;
		internal override void DoRemoveSideEffects(ItemDeleteSideEffectsEventArgs deleteArgs)
		{
			// Reset for each removal check; the visit clears it for any item this user created or
			// last modified.
			canRemove = true;
			DataDictionary.Visit(new DataDictionaryItem.Visitor(UserModifiedThis), deleteArgs);
			deleteArgs.CanDelete = canRemove;
		}

		#region FromTable and ToTable Functions
		private void FromRecord(Users.Record record)
		{
			// Touching is suspended so that loading a user does not count as a change to it.
			SuspendTouching();
			bool needsToSave = false;
			try
			{
                Label = record.Name;
			}
            catch (NoNullAllowedException)
			{
				// A record with no name gets this label and is written back once touching is
				// enabled again, unless the dictionary is read-only.
				Label = "Administrator";
                needsToSave = true;
            }
			// Trailing padding from the fixed-length field is dropped.
			_Password = ((string)record.Password).TrimEnd(null);
			userCannotChangeData = Convert.ToBool(record.ReadOnly);
			EnableTouching();
			if (needsToSave)
				if (DataDictionary == null || !DataDictionary.ReadOnly)
					Update();

			OnDisk = true;
        }

		private Users.Record ToRecord()
		{
			Users.Record record = new Users.Record();

			record.IdUser = Convert.ToClaString(IdUser);
			// Order is written from the current list position, not kept from the record that was
			// read.
			record.Order = Order;
			record.Name = Convert.ToClaString(Name);
			record.Password = Convert.ToClaString(_Password);
			record.ReadOnly = Convert.ToByte(ReadOnly);
			this.Audit.ToAuditGroup(record.Audit);

			return record;
		}
		#endregion

		#region Database Write Functions
		protected override void DoDelete()
		{
			DataDictionary.PhysicalFile.Users.Delete(Convert.ToClaString(IdUser));

			OnRemoved();
		}

		protected override void DoInsert()
		{
			Users.Record record = ToRecord();
            DataDictionary.PhysicalFile.Users.Insert(record);
			// The row goes in before its comments and options, and OnDisk is set only after both
			// have been written.
			InsertCommentsAndOptions();
			OnDisk = true;
		}

		protected override void DoUpdate()
		{
			if (OnDisk)
			{
                // Comments and options are saved first, so whatever their Touch changes is in
                // place before the record is built.
                if (UpdateCommentsAndOptions())
                    Touch(this);

                Users.Record record = ToRecord();
				DataDictionary.PhysicalFile.Users.Update(record);
			}
		}
		#endregion

		protected internal override IndexedDataDictionaryTable Table
		{
			get { return DataDictionary.PhysicalFile.Users; }
		}
	}
}
