/*
 * Binds the Keys data file to the OrderedDataDictionaryTable machinery, supplying the keys, record
 * buffer fields and record copying that the base class works through. Each key record belongs to a
 * table through IdTable, is identified by IdKey and is positioned by its Order field within the
 * ByOrder key. Fetch returns a table's keys as a typed array, and DeleteChildren removes a key's
 * components through the KeyComponents table before the base class's own child handling.
 */
using System;
using ICSharpCode.Core;
using Clarion;
using Dictionary=DorbeVo.DataDictionary.DataDictionaryFile;

namespace DorbeVo.DataDictionary
{
	public class KeysFile : OrderedDataDictionaryTable
	{
		#region --> Data declarations

    	/// <summary>
    	/// Single Keys file instance whose record buffer is shared by every property and method
    	/// here, so each read or write goes through the buffer's current contents.
    	/// </summary>
    	[ClaOffset(1)] private Keys file;
    	
		#endregion

		#region --> Constructor

		public KeysFile(DataDictionaryFile owner) :
			base (owner)
		{
			this.file = new Keys();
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
			// The record's Order field is an int, so a value set through this long property is
			// narrowed by the cast.
			get { return this.file.__CLA_CVar_Record.Order; }
			set { this.file.__CLA_CVar_Record.Order = (int)value; }
		}			

		/// <inheritdoc /> 
		protected override object ParentField
		{
			get { return this.file.__CLA_CVar_Record.IdTable; }
			set { this.file.__CLA_CVar_Record.IdTable.AssignString(((ClaString)value)); }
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
				return "Keys";
			}
			set
			{
				// The file name is the dictionary path followed by "\!Keys". The getter always
				// returns the bare table name.
				this.file[Clarion.PROP.NAME] = value + @"\!Keys";
				base.FileName = value;
			}
		}

		#endregion

		#region --> Protected Methods

		/// <inheritdoc />
		[NonProc]
		protected override object GetParentField(Clarion.CGroup rec)
		{
			Keys.Record r = rec as Keys.Record;
			return r.IdTable;
		}

		/// <inheritdoc />
		[NonProc]
		protected override Clarion.CGroup NewRecord()
		{
			return new Keys.Record();
		}

		/// <inheritdoc />
		[NonProc]
		protected override Clarion.CGroup CloneFilesRecord()
		{
			// Copies the shared buffer into a new record so the returned record keeps its values
			// after later reads overwrite the buffer.
			Keys.Record r = new Keys.Record();
			Assign(r, this.file.__CLA_CVar_Record);
			return r;
		}	

		/// <inheritdoc />
		[NonProc]
		protected override void SetId(Clarion.CGroup record, object id)
		{
			// Only a Keys.Record is accepted; any other CGroup makes the as-cast yield null and an
			// ArgumentException is thrown. The id itself is written into IdKey.
			Keys.Record r = record as Keys.Record;
			if (r == (Keys.Record)null)
				throw new System.ArgumentException("Record must be or type Keys.Record");
			r.IdKey.AssignString((ClaString)id);
		}

		/// <inheritdoc />
		[NonProc]
		protected override object GetId(Clarion.CGroup record)
		{
			Keys.Record r = record as Keys.Record;
			if (r == (Keys.Record)null)
				throw new System.ArgumentException("Record must be or type Keys.Record");
			return r.IdKey;
		}
		
		#endregion

		#region --> Public Methods

		/// <summary>
		/// Assign the contents of one key record to another key record
		/// </summary>
		[NonProc]
		internal void Assign(Keys.Record outputRec, [ConstParam] Keys.Record inputRec)
		{
			// Id fields are copied byte for byte, text fields through AssignString and the
			// remaining values directly, with the audit group copied by the base class's Assign.
			outputRec.IdKey.AssignBytes(inputRec.IdKey.GetBytes());
			outputRec.IdTable.AssignBytes(inputRec.IdTable.GetBytes());
			outputRec.C6Ident = inputRec.C6Ident;			
			outputRec.Order = inputRec.Order;
			outputRec.Name.AssignString(inputRec.Name);
			outputRec.ExternalName.AssignString(inputRec.ExternalName);
			outputRec.Description.AssignString(inputRec.Description);
			outputRec.KeyType = inputRec.KeyType;
			outputRec.AttributeUnique = inputRec.AttributeUnique;
			outputRec.AttributePrimary = inputRec.AttributePrimary;
			outputRec.AttributeCase = inputRec.AttributeCase;
			outputRec.AttributeAutoNum = inputRec.AttributeAutoNum;
			outputRec.AttributeExclude = inputRec.AttributeExclude;
			outputRec.DoNotAutoPopulate = inputRec.DoNotAutoPopulate;
			outputRec.PopulationOrder = inputRec.PopulationOrder;
			base.Assign(outputRec.Audit, inputRec.Audit);
		}

		/// <summary>
		/// Assign the contents of one key record to another key record
		/// </summary>
		[NonProc]
		protected override void Assign(Clarion.CGroup outRec, 
			[ConstParam] Clarion.CGroup inRec)
		{
			Assign((Keys.Record)outRec, (Keys.Record)inRec);
		}

        /// <summary>
        /// Fetch all the records of children of the specified parent.
        /// </summary>
        /// <param name="records">An array containing the fetched records.</param>
        /// <param name="parentId">The Id of the parent of the requested records</param>
		[NonProc]
		public void Fetch(ref Keys.Record[] records, [ClaType(EClaType.Cstring)] ClaString parentId)
		{
			// FetchByOrder fills the list with the children of parentId; a parent with no keys
			// yields an empty array rather than null.
			System.Collections.ArrayList tmp = new System.Collections.ArrayList();
			FetchByOrder(tmp, parentId);
			records = tmp.ToArray(typeof(Keys.Record)) as Keys.Record[];
		}

		/// <inheritdoc />
		[NonProc]
		protected override void DeleteChildren(object id)
		{
			// The key components belonging to this key are deleted before the base class's child
			// deletion runs for the same id.
			Dictionary.KeyComponents.DeleteAll(id);
			base.DeleteChildren (id);
		}

		#endregion
	}
}
