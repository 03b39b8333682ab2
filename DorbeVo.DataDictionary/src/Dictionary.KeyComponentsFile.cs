using System;
using ICSharpCode.Core;
using Clarion;
using Dictionary=DorbeVo.DataDictionary.DataDictionaryFile;

namespace DorbeVo.DataDictionary
{
	/// <summary>
	/// Key components are ordered children of a key: the parent field is IdKey, and the record's
	/// own id is IdKeyComponent.
	/// </summary>
	public class KeyComponentsFile : OrderedDataDictionaryTable
	{
		#region --> Data declarations

    	[ClaOffset(1)] private KeyComponents file;
    	
		#endregion

		#region --> Constructor

		public KeyComponentsFile(DataDictionaryFile owner) :
			base (owner)
		{
			this.file = new KeyComponents();
		}

		#endregion

		#region --> Properties

		/// <inheritdoc /> 
		protected override Clarion.CKey OrderKey
		{
			get { return this.file.ByOrder; }
		}

		/// <inheritdoc />
		protected override long OrderField
		{
			get { return this.file.__CLA_CVar_Record.Order; }
			set { this.file.__CLA_CVar_Record.Order = (int)value; }
		}			

		/// <inheritdoc /> 
		protected override object ParentField
		{
			get { return this.file.__CLA_CVar_Record.IdKey; }
			// The parent value is expected to be a ClaString, and any other type fails the cast.
			set { this.file.__CLA_CVar_Record.IdKey.AssignString(((ClaString)value)); }
		}

		/// <inheritdoc /> 
		protected override Clarion.CGroup FilesRecord
		{
			get { return this.file.__CLA_CVar_Record; }
		}

		/// <inheritdoc /> 
		internal override Clarion.CFile DataFile
		{
			get { return this.file; }
		}

		/// <inheritdoc />
		protected override Clarion.CKey IdKey
		{
			get { return file.ById; }
		}

		/// <inheritdoc />
		protected override AuditGroup Audit
		{
			get { return file.__CLA_CVar_Record.Audit; }
		}

		/// <inheritdoc />
		internal override string FileName
		{
			get
			{
				return "KeyComponents";
			}
			set
			{
				// The file name is the dictionary path followed by "\!KeyComponents", which
				// selects this table inside the dictionary file. The getter always returns the
				// bare table name.
				this.file[Clarion.PROP.NAME] = value + @"\!KeyComponents";
				base.FileName = value;
			}
		}

		#endregion

		#region --> Protected Methods

		/// <inheritdoc />
		[NonProc]
		protected override object GetParentField(Clarion.CGroup rec)
		{
			// Passing a record of another type makes r null, so the next line throws
			// NullReferenceException rather than ArgumentException.
			KeyComponents.Record r = rec as KeyComponents.Record;
			return r.IdKey;
		}

		/// <inheritdoc />
		[NonProc]
		protected override Clarion.CGroup NewRecord()
		{
			return new KeyComponents.Record();
		}

		/// <inheritdoc />
		[NonProc]
		protected override Clarion.CGroup CloneFilesRecord()
		{
			KeyComponents.Record r = new KeyComponents.Record();
			// The clone is taken from the file buffer, so it holds whatever record was last read
			// or set there.
			Assign(r, this.file.__CLA_CVar_Record);
			return r;
		}	

		/// <inheritdoc />
		[NonProc]
		protected override void SetId(Clarion.CGroup record, object id)
		{
			KeyComponents.Record r = record as KeyComponents.Record;
			if (r == (KeyComponents.Record)null)
				throw new System.ArgumentException("Record must be or type KeyComponents.Record");
			r.IdKeyComponent.AssignString((ClaString)id);
		}

		/// <inheritdoc />
		[NonProc]
		protected override object GetId(Clarion.CGroup record)
		{
			KeyComponents.Record r = record as KeyComponents.Record;
			if (r == (KeyComponents.Record)null)
				throw new System.ArgumentException("Record must be or type KeyComponents.Record");
			return r.IdKeyComponent;
		}
		
		#endregion

		#region --> Public Methods

		/// <summary>
		/// Assign the contents of one key components record to another key components record
		/// </summary>
		[NonProc]
		internal void Assign(KeyComponents.Record outputRec, [ConstParam] KeyComponents.Record inputRec)
		{
			// The ids are copied as raw bytes, not as strings, so their stored form is kept
			// exactly.
			outputRec.IdKeyComponent.AssignBytes(inputRec.IdKeyComponent.GetBytes());
			outputRec.IdField.AssignBytes(inputRec.IdField.GetBytes());
			outputRec.IdKey.AssignBytes(inputRec.IdKey.GetBytes());
			outputRec.Order = inputRec.Order;
			outputRec.Ascending = inputRec.Ascending;
			// The audit stamps are copied through the base class.
			base.Assign(outputRec.Audit, inputRec.Audit);
		}

		/// <summary>
		/// Assign the contents of one key components record to another key components record
		/// </summary>
		[NonProc]
		protected override void Assign(Clarion.CGroup outRec, 
			[ConstParam] Clarion.CGroup inRec)
		{
			// Casts directly, so a record of another type throws InvalidCastException.
			Assign((KeyComponents.Record)outRec, (KeyComponents.Record)inRec);
		}

        /// <summary>
        /// Fetch all the records of children of the specified parent.
        /// </summary>
        /// <param name="records">An array containing the fetched records.</param>
        /// <param name="parentId">The Id of the parent of the requested records</param>
		[NonProc]
		public void Fetch(ref KeyComponents.Record[] records, [ClaType(EClaType.Cstring)] ClaString parentId)
		{
			System.Collections.ArrayList tmp = new System.Collections.ArrayList();
			// The records come back in the order of ByOrder. When the parent has no children, the
			// array is empty.
			FetchByOrder(tmp, parentId);
			records = tmp.ToArray(typeof(KeyComponents.Record)) as KeyComponents.Record[];
		}

		#endregion
	}
}
