/*
 * Represents one user of a data dictionary: its label, password and read-only flag, loaded from a
 * Users table record and written back through the dictionary's physical file. Passwords are stored
 * as a salted PBKDF2 hash when set. Values stored in another form are compared as plain text.
 * Turning a user read-only first checks that another user can still write. Before removal, the
 * whole dictionary is visited, and the user cannot be deleted while any item names it as creator
 * or modifier.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using Clarion;

using ICSharpCode.Core;

namespace DorbeVo.DataDictionary
{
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
		
		public override int CompareTo(DataDictionaryItem other)
		{
			DDUser otherUser = (DDUser)other;
			return Order.CompareTo(otherUser.Order);
		}

		public int Order
		{
			// Order is the user's 1-based position in the parent dictionary's Users list, so the
			// first user gives 1; CompareTo sorts users by this position.
			get { return ((DDDataDictionary)Parent).Users.IndexOf(this) + 1; }
		}

		// The password is stored as HashMark + salt + "$" + PBKDF2 hash, both in Base64. An empty
		// password (no login asked) and one stored before hashing are kept and compared as they are.
		private const string HashMark = "PBKDF2$";
		/// <summary>
		/// 76 is 7 characters of HashMark, 24 Base64 characters for the 16-byte salt, one "$", and
		/// 44 Base64 characters for the 32-byte hash.
		/// </summary>
		private const int HashedLength = 76;

		internal static string HashPassword(string pwd)
		{
			// Null or empty passwords are returned unchanged, so an empty password stays empty and
			// is later matched by plain string comparison.
			if (string.IsNullOrEmpty(pwd))
				return pwd;
			byte[] salt = new byte[16];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
				random.GetBytes(salt);
			return HashMark + System.Convert.ToBase64String(salt) + "$" + System.Convert.ToBase64String(HashOf(pwd, salt));
		}

		internal static bool IsHashedPassword(string stored)
		{
			return stored != null && stored.Length == HashedLength && stored.StartsWith(HashMark, StringComparison.Ordinal);
		}

		internal static bool HashedPasswordMatches(string stored, string pwd)
		{
			// The salt is read from fixed offset 7 and the hash starts at offset 32, just after
			// the "$". This only holds for strings that passed IsHashedPassword's length and
			// prefix check.
			byte[] salt = System.Convert.FromBase64String(stored.Substring(HashMark.Length, 24));
			byte[] hash = System.Convert.FromBase64String(stored.Substring(HashMark.Length + 25));
			byte[] given = HashOf(pwd ?? "", salt);
			// The XOR results are ORed over every byte without stopping early, so differ stays
			// zero only when all 32 bytes match.
			int differ = 0;
			for (int i = 0; i < hash.Length; i++)
				differ |= hash[i] ^ given[i];
			return differ == 0;
		}

		private static byte[] HashOf(string pwd, byte[] salt)
		{
			using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(pwd, salt, 10000, HashAlgorithmName.SHA256))
				return kdf.GetBytes(32);
		}

		private string _Password;
		public bool VerifyPassword(string pwd)
		{
			// A stored value that is not in hashed form, such as an empty password or an older
			// plain one, is compared directly with the given text.
			return IsHashedPassword(_Password) ? HashedPasswordMatches(_Password, pwd) : _Password == pwd;
		}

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
				// Assigning a password that already verifies changes nothing, so no new salt is
				// drawn and no touch is recorded.
				if (!VerifyPassword(value))
				{
					// The copy is taken before the field changes and is handed to Touch
					// afterwards.
					DataDictionaryItem temp = GetTouchCopy();
					_Password = HashPassword(value);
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
					if (value == true)
					{
						//Check that we have another user who can change the dictionary
						bool foundWriter = false;
						// The search skips this user by Id. Making the last writer read-only
						// throws and leaves the flag unchanged.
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

			// Uniqueness is checked on the untrimmed value, but the label is stored with trailing
			// white space removed.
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

			// The creator is checked first, so an item both created and modified by this user is
			// listed once, as created.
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
			// canRemove is reset before each visit because UserModifiedThis can only clear it.
			canRemove = true;
			DataDictionary.Visit(new DataDictionaryItem.Visitor(UserModifiedThis), deleteArgs);
			deleteArgs.CanDelete = canRemove;
		}

		#region FromTable and ToTable Functions
		private void FromRecord(Users.Record record)
		{
			SuspendTouching();
			bool needsToSave = false;
			try
			{
                // When the record's name is null, the label becomes "Administrator". The record is
                // then saved back after touching resumes, unless the dictionary is read-only.
                Label = record.Name;
			}
            catch (NoNullAllowedException)
			{
				Label = "Administrator";
                needsToSave = true;
            }
			// The stored password is read as is, apart from trailing spaces, and is not rehashed.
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
			InsertCommentsAndOptions();
			OnDisk = true;
		}

		protected override void DoUpdate()
		{
			// Users that have not been written yet have no row to update, so they are skipped.
			if (OnDisk)
			{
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
