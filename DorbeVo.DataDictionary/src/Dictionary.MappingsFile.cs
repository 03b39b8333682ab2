/*
 * Binds the Mappings data file to the OrderedDataDictionaryTable machinery: records are identified
 * by IdMapping, grouped under a relation by IdRelation and ordered through the ByRelations key.
 * Mappings carry no audit group, so Audit returns null and Assign copies only the mapping's own
 * fields. One Fetch returns a relation's mappings as an array, another looks up a single mapping
 * by relation, primary-file flag and key component, and Delete runs the ordered delete with
 * moveRecords cleared.
 */
using System;
using ICSharpCode.Core;
using Clarion;
using Dictionary=DorbeVo.DataDictionary.DataDictionaryFile;

namespace DorbeVo.DataDictionary
{
	public class MappingsFile : OrderedDataDictionaryTable
	{
		#region --> Data declarations

    	/// <summary>
    	/// Single Mappings file instance; its record buffer is shared by every property and method,
    	/// including the lookup Fetch, which overwrites it.
    	/// </summary>
    	[ClaOffset(1)] private Mappings file;
    	
		#endregion

		#region --> Constructor

		public MappingsFile(DataDictionaryFile owner) :
			base (owner)
		{
			this.file = new Mappings();
		}

		#endregion

		#region --> Properties

		/// <inheritdoc /> 
		protected override Clarion.CKey OrderKey
		{
			// ByRelations serves both as the ordering key for the base class and as the lookup key
			// in the single-record Fetch.
			get { return this.file.ByRelations; }
		}
		

		/// <inheritdoc /> 
		protected override object ParentField
		{
			get { return this.file.__CLA_CVar_Record.IdRelation; }
			set { this.file.__CLA_CVar_Record.IdRelation.AssignString(((ClaString)value)); }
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
			// Mapping records have no audit group, which matches Assign copying none.
			get { return null; }
		}

		/// <inheritdoc />
		internal override string FileName
		{
			get
			{
				return "Mappings";
			}
			set
			{
				// The file name is the dictionary path followed by "\!Mappings". The getter
				// always returns the bare table name.
				this.file[Clarion.PROP.NAME] = value + @"\!Mappings";
				base.FileName = value;
			}
		}

		#endregion

		#region --> Protected Methods

		/// <inheritdoc />
		[NonProc]
		protected override object GetParentField(Clarion.CGroup rec)
		{
			Mappings.Record r = rec as Mappings.Record;
			return r.IdRelation;
		}

		/// <inheritdoc />
		[NonProc]
		protected override Clarion.CGroup NewRecord()
		{
			return new Mappings.Record();
		}

		/// <inheritdoc />
		[NonProc]
		protected override Clarion.CGroup CloneFilesRecord()
		{
			// Copies the shared buffer into a fresh record so it is unaffected by later reads.
			Mappings.Record r = new Mappings.Record();
			Assign(r, this.file.__CLA_CVar_Record);
			return r;
		}	

		/// <inheritdoc />
		[NonProc]
		protected override void SetId(Clarion.CGroup record, object id)
		{
			Mappings.Record r = record as Mappings.Record;
			if (r == (Mappings.Record)null)
				throw new System.ArgumentException("Record must be or type Mappings.Record");
			// Ids are stored in IdMapping; a record of any other type is refused with an
			// ArgumentException.
			r.IdMapping.AssignString((ClaString)id);
		}

		/// <inheritdoc />
		[NonProc]
		protected override object GetId(Clarion.CGroup record)
		{
			Mappings.Record r = record as Mappings.Record;
			if (r == (Mappings.Record)null)
				throw new System.ArgumentException("Record must be or type Mappings.Record");
			return r.IdMapping;
		}		
		#endregion

		#region --> Public Methods

		/// <summary>
		/// Assign the contents of one Mapping record to another Mapping record
		/// </summary>
		[NonProc]
		internal void Assign(Mappings.Record outputRec, [ConstParam] Mappings.Record inputRec)
		{
			// Id fields are copied byte for byte, while IdKeyComponent is copied through
			// AssignString.
			outputRec.IdMapping.AssignBytes(inputRec.IdMapping.GetBytes());
			outputRec.IdRelation.AssignBytes(inputRec.IdRelation.GetBytes());
			outputRec.IsFromPrimaryFile = inputRec.IsFromPrimaryFile;
			outputRec.IdKeyComponent.AssignString(inputRec.IdKeyComponent);
			outputRec.IdField.AssignBytes(inputRec.IdField.GetBytes());
		}

		/// <summary>
		/// Assign the contents of one Mapping record to another Mapping record
		/// </summary>
		[NonProc]
		protected override void Assign(Clarion.CGroup outRec, 
			[ConstParam] Clarion.CGroup inRec)
		{
			Assign((Mappings.Record)outRec, (Mappings.Record)inRec);
		}

		/// <summary>
		/// Fetch all the records of children of the specified relation
		/// </summary>
		[NonProc]
		public void Fetch(ref Mappings.Record[] records, [ClaType(EClaType.Cstring)] ClaString parentId)
		{
			// Children of the relation parentId come back in the order FetchByOrder produces; no
			// matches yield an empty array.
			System.Collections.ArrayList tmp = new System.Collections.ArrayList();
			FetchByOrder(tmp, parentId);
			records = tmp.ToArray(typeof(Mappings.Record)) as Mappings.Record[];
		}

		/// <summary>
		/// Fetches a mappings record by its 'key' or specifications
		/// </summary>
		/// <returns>true if matching mapping found</returns>
		[NonProc]
		public bool Fetch(ref Mappings.Record rec, [ClaType(EClaType.Cstring)] ClaString idRelation,
				byte isFromPrimaryFile, [ClaType(EClaType.Cstring)] ClaString idKeyComponent)
		{
			// The three lookup values are written into the shared buffer so GET can find the
			// record whose ByRelations key matches them.
			file.__CLA_CVar_Record.IdRelation.AssignString(idRelation);
			file.__CLA_CVar_Record.IsFromPrimaryFile = isFromPrimaryFile;
			file.__CLA_CVar_Record.IdKeyComponent.AssignString(idKeyComponent);

			RTLProcs.GET(file, file.ByRelations);
			// An ERRORCODE of 0 means the GET succeeded, and the buffer is then copied into a new
			// record for the caller. On failure rec keeps whatever it held and false is returned.
			if (!(RTLProcs.ERRORCODE() != 0)) {
				Mappings.Record rt = new Mappings.Record();
				Assign(rt, file.__CLA_CVar_Record);
				rec = rt;
				return true;
			}
			return false;
		}

		/// <inheritdoc />
		[NonProc]
		public override void Delete(object id)
		{
			// The inherited moveRecords flag is cleared before DoDeleteOrderedRec runs for id
			// inside TransactionedCode.
			moveRecords = false;
			TransactionedCode(id, DoDeleteOrderedRec);
		}

		#endregion
	}
}
