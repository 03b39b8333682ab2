/*
 * Represents a dictionary comment: a block of text whose author and time come from the item's
 * audit data rather than from fields of its own. The item is built from a Comments table record,
 * turned back into one by ToRecord, and written through the DoInsert, DoUpdate and DoDelete
 * overrides against the physical Comments table. Editing Details follows the GetTouchCopy/Touch
 * pattern. Comments order by creation time.
 */
using System;
using Clarion;
using DorbeVo.DataDictionary.Design;
using System.Diagnostics;

namespace DorbeVo.DataDictionary
{

    public class DDComment : DataDictionaryItem, IDataDictionaryComment
	{
		public DDComment(DataDictionaryItem parent) : base(parent)
		{
			comment = null;
		}

		public DDComment(DataDictionaryItem parent, Guid id, Audit audit, string details) : base(parent, id, audit)
		{
			comment = details;
		}
		public DDComment(DataDictionaryItem parent, Comments.Record record) : base(parent, Convert.ToGuid(record.IdComment), record.Audit)
		{
			// Touching is suspended while the record is copied in, so loading is not recorded as
			// an edit of the item.
			SuspendTouching();
			
			FromRecord(record);
			
			EnableTouching();
		}

		private string comment;
		public string Details
		{
			get { return comment; }
			set
			{
				if (comment != value)
				{
					// The copy is taken before the field changes, so Touch receives the state as
					// it was before the edit.
					DataDictionaryItem temp = GetTouchCopy();
					comment = value;
					Touch(temp);
				}
			}
		}
		public string User
		{
			get { return Audit.Creator.Name; }
		}

		public DateTime Date
		{
			get { return Audit.Created; }

		}

		public override int CompareTo(DataDictionaryItem other)
		{
			// Only creation times are compared, so two comments created at the same instant
			// compare as equal whatever their text.
			return (Audit).Created.CompareTo(other.Audit.Created);
		}

		public override DictionaryItemType ItemType
		{
			get { return DictionaryItemType.Comment; }
		}

		protected override void AssignFrom(DataDictionaryItem itemCopied)
		{
			DDComment commentCopied = (DDComment)itemCopied;
			comment = commentCopied.comment;
		}

		#region FromTable and ToTable Functions
		private void FromRecord(Comments.Record record)
		{
			// TrimEnd(null) strips trailing white space from the stored text.
			comment = ((string)record.Comment).TrimEnd(null);
			OnDisk = true;
		}

		private Comments.Record ToRecord()
		{
			Comments.Record record = new Comments.Record();
			
			record.Comment = Convert.ToClaString(comment);

			record.IdComment = Convert.ToClaString(Id);
			record.IdParent = Convert.ToClaString(Parent.Id);
			Audit.ToAuditGroup(record.Audit);

			return record;
		}
		#endregion

		#region Database Write Functions
		protected override void DoDelete()
		{
			DataDictionary.PhysicalFile.Comments.Delete(Convert.ToClaString(Id), true);

			OnRemoved();
		}

		protected override void DoInsert()
		{
			// The record is inserted at insertPosition in the table, which must not be negative.
			Debug.Assert(insertPosition >= 0);
			Comments.Record record = ToRecord();
            DataDictionary.PhysicalFile.Comments.Insert(record, insertPosition);
			OnDisk = true;
        }

		protected override void DoUpdate()
		{

			// Only an item already written to disk is updated; a new item reaches the table
			// through DoInsert instead.
			if (OnDisk)
			{
				Comments.Record record = ToRecord();
				DataDictionary.PhysicalFile.Comments.Update(record);
			}
		}
		#endregion

		protected internal override IndexedDataDictionaryTable Table
		{
            get { return DataDictionary.PhysicalFile.Comments; }
		}

		public override string TypeName
		{
			get { return "Comment"; }
		}

		#region IDataDictionaryComment Members

		DateTime IDataDictionaryComment.Date
		{
			get { return Date; }
		}

		string IDataDictionaryComment.Details
		{
			get { return Details; }
		}

		string IDataDictionaryComment.User
		{
			get { return User; }
		}
		#endregion

		bool IEquatable<IDataDictionaryComment>.Equals(IDataDictionaryComment other)
		{
			IDataDictionaryComment cmt = this;
			// Equality uses date, text and user, not Id, so two separate comments with the same
			// three values are equal.
			return other != null && cmt.Date == other.Date && cmt.Details == other.Details && cmt.User == other.User;
		}
	}
}
