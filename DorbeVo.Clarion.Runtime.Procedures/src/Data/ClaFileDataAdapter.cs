using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Clarion;

namespace Clarion.Data
{
	/// <summary>
	/// ClaFileDataAdapter is a DataAdapter ADO friendly implementation
	/// This class supports both CFILE and CVIEW derived objects
	///
	/// Using ClaDataAdapter with a CVIEW, bear in mind when a Insert/Update is done 
	/// It is done only on the primary file. It could make data inconsistency between
	/// CVIEW and the underlying file(s).
	/// It just done as the View script only tells which files are used for the view. It does 
	/// not tell which ones are used for every field.
	/// 
	/// ClaFileDataAdapter doesn't implements the Fill/Update functions similar to ADO.NET one,
	/// the functions FillChildRows/FillParentRows/UpdateChildRows/UpdateParent that defines hierarchial
	/// updates and fills are missing.
	/// 
	/// Supported properties include :
	///		ForceBlobs : to specify either the Blob Ref or the Blob records are returned in the result set
	///		NoMemo : force NOMEMO on the underlying files when fetching data
	/// </summary>
	[DesignTimeVisible (false)]
	public class ClaFileDataAdapter : DataAdapter
	{
		#region Ctors

		/// <summary>
		/// Default constructor, the file/view is not initialized
		/// </summary>
		public ClaFileDataAdapter ()
		{
		}

        /// <summary>
        /// Destructor for the ClaFileDataAdapter class. 
        /// </summary>
        ~ClaFileDataAdapter()
        {
            // Only the internal view built for a CFile source is closed at finalization.
            if (m_File != null && m_View != null)
            {
                RTLProcs.CLOSE(m_View);
            }
        }

		/// <summary>
		/// Construct the ClaFileDataAdapter for the passed file object
		/// </summary>
		/// <param name="file"></param>
		public ClaFileDataAdapter (CFile file)
		{
			Init (file);
		}

		/// <summary>
		/// Construct the ClaViewDataAdapter for the passed view object
		/// </summary>
		/// <param name="vw"></param>
		public ClaFileDataAdapter (CView vw)
		{
			Init (vw);
		}
		#endregion

		#region events handlers/delegates
		/// <summary>
		/// Raises the RowUpdated event when a row has been updated with DataAdapter.Update
		/// </summary>
		/// <param name="args">Event's parameters</param>
		protected virtual void OnRowUpdated (ClaRowUpdatedEventArgs args)
		{
			if (RowUpdated != null) {
				RowUpdated (this, args);
			}
		}

		/// <summary>
		/// Raises the RowUpdating event before a row has been updated with DataAdapter.Update
		/// </summary>
		/// <param name="args">Event's parameters</param>
		protected virtual void OnRowUpdating (ClaRowUpdatingEventArgs args)
		{
			if (RowUpdating != null) {
				RowUpdating (this, args);
			}
		}

		/// <summary>
		/// Raises the ValidateRecord event after having reading a new record
		/// </summary>
		/// <param name="args">Event's parameters</param>
		protected virtual void OnValidateRecord (ClaValidateRecordEventArgument args)
		{
			if (ValidateRecord != null) {
				ValidateRecord (this, args);
			}
		}

		/// <summary>
		/// Event occurring when the current record has been updated
		/// </summary>
		public event ClaRowUpdatedEventHandler RowUpdated;

		/// <summary>
		/// Event occurring before the current record is updated
		/// </summary>
		public event ClaRowUpdatingEventHandler RowUpdating;

		/// <summary>
		/// Event occurring after a record has been read from file
		/// This event is used to filter out the beginning or the end 
		/// of the result set
		/// </summary>
		public event ClaValidateRecordEventHandler ValidateRecord;
		#endregion

		#region Properties

		private CFile m_File;
		private CView m_View;

		/// <summary>
		/// The Source object the ClaDataAdapter is initialized with,
		/// Could be a CView or a CFile
		/// Setting value to a CFile is like calling the constructor ClaDataAdapter(CFile)
		/// Setting value to a CView is like calling the constructor ClaDataAdapter(CView)
		/// Setting value to null will free up the CView or CFile internal objects 
		/// </summary>
		public Object Source
		{
			get
			{
				if (m_File != null)
					return m_File;
				else
					return m_View;
			}
			set
			{
				// null clears both references without closing anything; any other type than CFile
				// or CView is rejected.
				if (value == null)
				{
					m_File = null;
					m_View = null;
					return;
				}
				if (value is CFile)
				{
					Init ((CFile)value);
					return;
				}
				if (value is CView)
				{
					Init ((CView)value);
					return;
				}
				throw new ArgumentException ("Property Source accepts CFile/CView derived objects only");
			}
		}

		/// <summary>
		/// Define the filter associated to CView, is not applied when using the ClaDataAdapter with a CFile object
		/// </summary>
		public String Filter
		{
			get
			{
				if (m_filter == null)
					return "";
				else return m_filter;
			}
			set
			{
				m_filter = value;
			}
		}

		/// <summary>
		/// Define the order associated to CView, is not applied when using the ClaDataAdapter with a CFile object
		/// </summary>
		public String Order
		{
			get
			{
				if (m_order == null)
					return "";
				else return m_order;
			}
			set
			{
				m_order = value;
			}
		}

		protected ArrayList m_labels;
		private ArrayList m_fields;
		private ArrayList m_IsMemoBlob;
		private ArrayList m_viewFieldNo;
		private string m_filter;
		private bool m_bHasMemo;
		private bool m_forceBlobs;
		private string m_order;
		private bool m_bConcurrencyCheck;

		/// <summary>
		/// Field kind flags kept per entry in m_IsMemoBlob. The low two bits give the kind and
		/// FieldIsBinary is an extra bit, so 5 (1|4) is a binary blob and 6 (2|4) is a binary memo.
		/// </summary>
		const byte FieldIsAny = 0;
		const byte FieldIsBlob = 1;
		const byte FieldIsMemo = 2;
		const byte FieldIsBinary = 4;
		/// <summary>
		/// Masks off FieldIsBinary so a switch on the result only sees FieldIsAny, FieldIsBlob or
		/// FieldIsMemo.
		/// </summary>
		const byte FieldTypeMask = FieldIsMemo | FieldIsBlob;

		// PROPS
		const int PROP_Fields = 29458;
		const int PROP_FieldsFile = 29514;
		const int PROP_Field = 29471;
		const int PROP_Files = 29477;
		const int PROP_File = 29478;
		const int PROP_Order = 31974;
		const int PROP_Filter = 31928;
		const int PROP_Blobs = 29456;
		const int PROP_Memos = 29457;
		const int PROP_Type = 31745;
		const int PROP_Label = 29463;
		const int PROP_Blob = 31945;
		const int PROP_Memo = 29520;
		const int PROP_Size = 31929;
		const int PROP_Value = 31935;

		private bool _NoMemo = true;

		/// <summary>
		/// Define whether NOMEMO must be used when fetching data (the default)
		/// It set an internal property, that doesn't change your file definition for all
		/// tasks, as SET(file) reset NOMEMO
		/// </summary>
		public bool NoMemo
		{
			get
			{
				return _NoMemo;
			}
			set
			{
				_NoMemo = value;
			}
		}


		/// <summary>
		/// Set to true to return blob fields
		/// </summary>
		protected bool ForceBlobs
		{
			get
			{
				return m_forceBlobs;
			}
			set
			{
				m_forceBlobs = value;
			}
		}

		/// <summary>
		/// Define whether concurrency failure error must be generate or not
		/// </summary>
		public bool ConcurrencyCheck
		{
			get
			{
				return m_bConcurrencyCheck;
			}
			set
			{
				m_bConcurrencyCheck = value;
			}
		}

		/// <summary>
		/// Indexes into m_fields, not labels or columns, of fields whose label ends with WATCH.
		/// When empty, ConcurCheck compares every mapped non-blob field.
		/// </summary>
		private ArrayList m_iCheckFields = new ArrayList ();
		private bool m_bAllConcurCheck = true;
		#endregion

		#region File Init functions
		/// <summary>
		/// Splits "NAME | ... WATCH" style labels. The part before the first "|" is the label, and
		/// a trailing WATCH (any case) marks the field as watched. An empty label is returned
		/// unchanged, which the callers use as the end-of-fields signal.
		/// </summary>
		private string StripLabel (string lbl, CGroup rec, out bool watched)
		{
			string res;
			int nPos = lbl.IndexOf ("|");
			watched = false;
			if (nPos != -1)
			{
				res = lbl.Substring (0, nPos).Trim ();
				if (lbl.ToUpper ().Trim ().EndsWith ("WATCH"))
					watched = true;
			}
			else
				res = lbl;
			res = FixLbl (res, rec);
			return res;
		}

		/// <summary>
		/// Allows derived classes to adjust the label of a field
		/// </summary>
		/// <param name="lbl">The label of the field</param>
		/// <param name="rec">The record holding the field</param>
		/// <returns>The label to use</returns>
		protected virtual string FixLbl (string lbl, CGroup rec)
		{
			return lbl;
		}

		/// <summary>
		/// Builds the three parallel lists m_labels, m_fields and m_IsMemoBlob. They must stay the
		/// same length because every column index is used on all three. Plain fields are stored as
		/// ClaAny and blob/memo fields as their negative property index.
		/// </summary>
		private void Init (CFile file)
		{
			m_File = file;
			m_View = null;
			m_labels = new ArrayList ();
			m_fields = new ArrayList ();
			m_IsMemoBlob = new ArrayList ();

			CGroup rec = m_File.__CLA_GetRecord ();

			int nIdx = 0;
			// Walks record fields 1, 2, 3... until WHO returns an empty label. Groups are skipped
			// but still advance nIdx, so later fields keep their record position.
			while (true)
			{
				bool watched = false;
				string lbl = RTLProcs.WHO (rec, nIdx+1);
				lbl = StripLabel (lbl, rec, out watched);
				if (lbl.Length == 0)
					break;
				if (!RTLProcs.ISGROUP (rec, nIdx+1))
				{
					if (watched)
						m_iCheckFields.Add (m_fields.Count);
					if (RTLProcs.HOWMANY (rec, nIdx + 1) == 0)
					{
						ClaAny value = RTLProcs.WHAT (rec, nIdx + 1);
						m_labels.Add (lbl);
						m_fields.Add (value);
						m_IsMemoBlob.Add (FieldIsAny);
					}
					else
					{
						// File should not have arrays, but just in case...
						ClaAny value = RTLProcs.WHAT (rec, nIdx + 1, 1);
						m_labels.Add (lbl);
						m_fields.Add (value);
						m_IsMemoBlob.Add (FieldIsAny);
					}
				}
				nIdx++;
			}
			object res = null;
			res = GetFileProp ((PROP)PROP_Blobs);
			int iBlobs = Int32.Parse (res.ToString ());
			if (iBlobs != 0)
				m_bHasMemo = true;
			int nFnd = 0;
			nIdx = 0;
			// Blobs and memos are addressed with negative indices -1, -2, ... The loop stops once
			// the count reported by PROP_Blobs has been found, so it never ends if fewer BLOB
			// entries exist than reported. Memos share the same negative range, so the BLOB and
			// MEMO scans each filter on type.
			while (true)
			{
				if (nFnd == iBlobs)
					break;
				nIdx--;
				string lbl = (string)GetFileProp ((PROP)PROP_Type, nIdx);
				if (lbl == "BLOB")
				{
					string name = (string)GetFileProp ((PROP)PROP_Label, nIdx);
					m_labels.Add (name);
					// Stores the negative index as an int. GetValue and StoreData cast it back and
					// index m_File with it, while IsBinary and GetMemo take the positive form
					// (-nIdx).
					m_fields.Add (nIdx);
					byte bBinFlag = 0;

					if (m_File.IsBinary (-nIdx))
						bBinFlag = FieldIsBinary;
					m_IsMemoBlob.Add ((byte)(FieldIsBlob | bBinFlag));
					nFnd++;
				}
			}

			res = GetFileProp ((PROP)PROP_Memos);
			int iMemos = Int32.Parse (res.ToString ());
			if (iMemos != 0)
				m_bHasMemo = true;
			nFnd = 0;
			nIdx = 0;
			while (true)
			{
				if (nFnd == iMemos)
					break;
				nIdx--;
				string lbl = (string)GetFileProp ((PROP)PROP_Type, nIdx);
				if (lbl == "MEMO")
				{
					String name = (String)GetFileProp ((PROP)PROP_Label, nIdx);
					m_labels.Add (name);
					m_fields.Add (nIdx);
					byte bBinFlag = 0;
					if (m_File.IsBinary (-nIdx))
						bBinFlag = FieldIsBinary;
					m_IsMemoBlob.Add ((byte)(FieldIsMemo | bBinFlag));
					nFnd++;
				}
			}
			// Wraps the file in a view so Fill, Update and RegetDataRow can use the same
			// NEXT/POSITION/REGET calls for both CFile and CView sources.
			m_View = new CView (new byte[] {
				0,0,0,0, //0x00
				0,0,0,0, // 0
				24,0,0,0,//0x08
				6,0,0,0, // 6
				1,0,0,0, //0x10
				30,0,0,0,// 30
				0,0,0xFF,0xFF, //0x18
				0,0,0 }, 
				new object[] {m_File});
			// Filter and Order are cleared because they only apply to a view given by the caller.
			// Fill still writes them into this internal view, as empty strings.
			Filter = "";
			Order = "";
		}

		private object GetViewProp (PROP nProp, int idx) 
		{
			return m_View.GetProperty (nProp, idx);
		}
		private object GetViewProp (PROP nProp) 
		{
			return m_View.GetProperty (nProp, 0);
		}
		private object GetFileProp (PROP nProp, int idx) 
		{
            return m_File.GetProperty(nProp, idx);
		}
		private object GetFileProp (PROP nProp) 
		{
            return m_File.GetProperty(nProp, 0);
		}
		#endregion

		#region PROPS functions
		private int GetViewFields()
		{
			object res = GetViewProp ((PROP)PROP_Fields);
			int nFlds = Int32.Parse (res.ToString ());
			return nFlds;
		}

		private int GetFiles (CView vw)
		{
			object res = vw.GetProperty ((PROP)PROP_Files, 0);
			int nFiles = Int32.Parse (res.ToString ());
			return nFiles;
		}

		private CFile GetPrimaryFile()
		{
			return (CFile)GetViewProp ((PROP)PROP_File, 1);
		}
		private CFile GetFieldFile (int idx)
		{
			return (CFile)GetViewProp ((PROP)PROP_FieldsFile,idx);
		}

		private int GetFieldIdx (int idx)
		{
			object res = GetViewProp ((PROP)PROP_Field, idx);
			int nIdx = Int32.Parse (res.ToString ());
			return nIdx;
		}
		#endregion

		#region View Init function
		/// <summary>
		/// Collects the view's fields in view order (1-based). Fields with an empty label or that
		/// are groups are skipped, so list positions differ from view field numbers whenever
		/// something is skipped.
		/// </summary>
		private void Init (CView vw)
		{
			m_View = vw;
			m_File = null;
			m_labels = new ArrayList ();
			m_fields = new ArrayList ();
			m_IsMemoBlob = new ArrayList ();
			m_viewFieldNo = new ArrayList ();

			int nNoOfFlds = GetViewFields ();
			for (int i = 0; i < nNoOfFlds; i ++)
			{
				CFile file = GetFieldFile (i+1);
				int nIdx = GetFieldIdx (i+1);
				CGroup rec = file.__CLA_GetRecord ();
				bool watched = false;
				string lbl = RTLProcs.WHO (rec, nIdx);
				if (lbl.Length == 0)
					continue;
				lbl = StripLabel (lbl, rec, out watched);
				if (!RTLProcs.ISGROUP (rec, nIdx))
				{
					if (watched)
						m_iCheckFields.Add (m_fields.Count);
					m_viewFieldNo.Add (i + 1);
					if (RTLProcs.HOWMANY (rec, nIdx) == 0)
					{
						ClaAny value = RTLProcs.WHAT (rec, nIdx);
						m_labels.Add (lbl);
						m_fields.Add (value);
						m_IsMemoBlob.Add (FieldIsAny);
					}
					else
					{
						// File should not have arrays, but just in case...
						ClaAny value = RTLProcs.WHAT (rec, nIdx, 1);
						m_labels.Add (lbl);
						m_fields.Add (value);
						m_IsMemoBlob.Add (FieldIsAny);
					}
				}
			}
			// ForceBlobs is read at Init time only. Setting it after Source was assigned has no
			// effect until Source is set again.
			if (ForceBlobs)
				AddBlobs (vw);
		}

		/// <summary>
		/// Appends blobs and memos of every file in the view (PROP_File 1..n), wrapped in
		/// ClaBlobRef so the owning file is known at read time.
		/// </summary>
		private void AddBlobs (CView vw)
		{
			int nFiles = GetFiles (vw);
			for (int i = 0; i < nFiles; i ++)
			{
                PROP p = (PROP)(PROP_File);
                CFile f = (CFile)vw.GetProperty(p, i + 1);
                if (f != null)
					AddBlobs(f);
			}
		}

		private void AddBlobs (CFile file)
		{
			object res;
			res = file.GetProperty ((PROP)PROP_Blobs, 0);
			int iBlobs = Int32.Parse (res.ToString ());
			if (iBlobs != 0)
				m_bHasMemo = true;
			int nFnd = 0;
			int nIdx = 0;

			while (true)
			{
				if (nFnd == iBlobs)
					break;
				nIdx--;
				string lbl = (string)file.GetProperty ((PROP)PROP_Type, nIdx);
				if (lbl == "BLOB")
				{
					string name = (string)file.GetProperty ((PROP)PROP_Label, nIdx);
					m_labels.Add (name);
					m_fields.Add (new ClaBlobRef (file, nIdx));
					byte bBinFlag = 0;

					if (file.IsBinary(-nIdx))
						bBinFlag =FieldIsBinary;
					m_IsMemoBlob.Add((byte)(FieldIsBlob | bBinFlag));
					nFnd++;
				}
			}

			res = file.GetProperty ((PROP)PROP_Memos, 0);
			int iMemos = Int32.Parse (res.ToString ());
			if (iMemos != 0)
				m_bHasMemo = true;
			nFnd = 0;
			nIdx = 0;
			while (true)
			{
				if (nFnd == iMemos)
					break;
				nIdx--;
				string lbl = (string)file.GetProperty ((PROP)PROP_Type, nIdx);
				if (lbl == "MEMO")
				{
					string name = (string)file.GetProperty ((PROP)PROP_Label, nIdx);
					m_labels.Add (name);
					m_fields.Add (new ClaBlobRef (file, nIdx));
					byte bBinFlag = 0;
					if (file.IsBinary(-nIdx))
						bBinFlag = FieldIsBinary;
					m_IsMemoBlob.Add((byte)(FieldIsMemo| bBinFlag));
					nFnd++;
				}
			}
		}

		/// <summary>
		/// Blob/Memo reference class, used to code the blob ref and the FILE reference where the blob 
		/// exists as it could be different for a CFILE object (blob records are set with NOMEMO) or
		/// for a CVIEW object (where a set of BLOB records from a CFILE could be added to the rows, in that case
		/// the same PRIME blob record is used when fetching a row)
		/// </summary>
		public class ClaBlobRef
		{
			private CFile m_file;
			private int m_idx;

			/// <summary>
			/// Construct a ClaBlobRef from the passed file and blob/memo index
			/// </summary>
			/// <param name="file"></param>
			/// <param name="idx"></param>
			public ClaBlobRef (CFile file, int idx)
			{
				m_file = file;
				m_idx = idx;
			}

			/// <summary>
			/// Property to get or set the file
			/// </summary>
			public CFile File
			{
				get
				{
					return m_file;
				}
				set
				{
					m_file = value;
				}
			}

			/// <summary>
			/// Property to get or set the field idx
			/// </summary>
			public int Index
			{
				get
				{
					return m_idx;
				}
				set
				{
					m_idx = value;
				}
			}
		}
		#endregion

		#region Schema management

		/// <summary>
		/// The record source's CLR type name is used as the source table name. Throws when no
		/// Source has been set.
		/// </summary>
		private string GetSourceTableName ()
		{
			if (m_File == null && m_View == null)
				throw new InvalidOperationException ("ClaDataAdapter is not initialized");

			if (m_File != null)
				return m_File.GetType ().Name;
			else
				return m_View.GetType ().Name;
		}

		/// <summary>
		/// Uses the "Table" mapping if present, otherwise falls back to the literal name "Table"
		/// unless MissingMappingAction is Error.
		/// </summary>
		private string GetTableName ()
		{
			if (TableMappings.Contains ("Table")) {
				ITableMapping map = TableMappings ["Table"];
				return map.DataSetTable;
			}
			if (MissingMappingAction == MissingMappingAction.Error)
				throw new InvalidOperationException ("No table mapping for Table present");
			return "Table";
		}

		/// <summary>
		/// Matches source columns case-insensitively. With MissingMappingAction.Ignore an unmapped
		/// column yields null, otherwise the source name is used as is.
		/// </summary>
		private string GetFieldName (string srcName, ITableMapping map)
		{
			foreach (IColumnMapping colMap in map.ColumnMappings) {
				if (String.Compare (srcName, colMap.SourceColumn, true) == 0) {
					return colMap.DataSetColumn;
				}
			}
			if (MissingMappingAction == MissingMappingAction.Error)
				throw new InvalidOperationException ("No column mapping for " + srcName + " present");
			if (MissingMappingAction == MissingMappingAction.Ignore)
				return null;
			return srcName;
		}

		private string GetFieldName (string srcName, string tableName)
		{
			if (TableMappings.Contains (tableName)) {
				ITableMapping map = TableMappings [tableName];
				return GetFieldName (srcName, map);
			}
			if (MissingMappingAction == MissingMappingAction.Error)
				throw new InvalidOperationException ("No table mapping for " + tableName + " present");
			if (MissingMappingAction == MissingMappingAction.Ignore)
				return null;
			return srcName;
		}
		#endregion

		private ClaString GetPosition ()
		{
			ClaString pos = RTLProcs.POSITION (m_View);
			return pos;
		}

		/// <summary>
		/// WATCH is armed between RESET and REGET so that a later PUT fails with error 89 if the
		/// record changed since it was read. The error state left by RESET is cleared, so callers'
		/// CheckError after Reget sees the result of REGET.
		/// </summary>
		private void Reget (ClaString pos)
		{
			RTLProcs.RESET (m_View, pos);
			Clarion.RTL.ErrData.ClearError ();

			if (ConcurrencyCheck)
				RTLProcs.WATCH (m_View);

			RTLProcs.REGET (m_View, pos);
		}

		/// <summary>
		/// Any non-zero ERRORCODE counts as end of set, not only a real end-of-file.
		/// </summary>
		private bool IsEos ()
		{
			int err = RTLProcs.ERRORCODE ();
			if (err == 0)
				return false;
			return true;
		}

		private bool Next ()
		{
			//
			// if the structure contains a memo field, view.next will read it unless you use NOMEMO
			// this significantly slows down the query if your file has a large memo field
			// setting the NoMemo property will allow this option 
			// (not only on the view but also on the underlying file)
			//
			if (m_File != null && _NoMemo && m_bHasMemo)
				RTLProcs.NOMEMO (m_File);
			RTLProcs.NEXT (m_View);

			if (IsEos ())
				return false;
			// The view is re-read at the current position so that blob and memo contents get
			// loaded after NEXT.
			if (ForceBlobs) // re-read record, SET call NOMEMO on primary file!!
			{
				ClaString pos = RTLProcs.POSITION (m_View);
				RTLProcs.REGET (m_View, pos);
			}
			return true;
		}
		#region DataAdapter Fill
		/// <summary>
		/// Fill the DataSet with all the records
		/// </summary>
		/// <param name="dataSet">DataSet to be filled with records</param>
		/// <returns>Returns the number of rows filled</returns>
		public override Int32 Fill (DataSet dataSet)
		{
			// -1 means no row limit. nLines is at least 1 when compared, so any count below 1
			// never matches and behaves as unlimited.
			return Fill (dataSet, -1);
		}

		/// <summary>
		/// Fill the DataTable with all the records
		/// </summary>
		/// <param name="datatable">DataTable to be filled with records</param>
		/// <returns>Returns the number of rows filled</returns>
		public Int32 Fill (DataTable datatable)
		{
			return Fill (datatable, -1);
		}

		/// <summary>
		/// Fill the DataSet with the data in the file / view using the default TableMapping.
		/// Creates a DataTable named 'Table' if needed (If the DataSet doesnt hold a 'Table')
		/// </summary>
		/// <param name="dataSet">DataSet to be filled with records</param>
		/// <param name="nRowCount">The maximum number of rows to add (-1 no restriction)</param>
		/// <returns>Returns the number of rows filled</returns>
		public virtual Int32 Fill (DataSet dataSet, int nRowCount)
		{
			if (m_File == null && m_View == null)
				throw new InvalidOperationException ("ClaDataAdapter is not initialized");
			DataTable table;
			string sName = GetTableName ();
			if (dataSet.Tables.Contains (sName))
				table = dataSet.Tables [sName];
			else
			{
				table = FillSchema (dataSet, SchemaType.Mapped) [0];
			}
			return Fill (table, nRowCount);
		}

		/// <summary>
		/// Get the corresponding mapping to the data label (i.e number of the field in the file describe)
		/// for each columns in the DataTable
		/// </summary>
		/// <param name="colColl">DataTable columns collections</param>
		/// <param name="columnMappings">Columns mappings</param>
		/// <returns>Returns for the each columns in the collection the corresponding mapping position</returns>
		/// <exception cref="System.InvalidOperationException">Return an exception if the mapping isn't present</exception>
		protected int[] GetMappingToLabels (DataColumnCollection colColl, DataColumnMappingCollection columnMappings)
		{

			if (columnMappings == null && MissingMappingAction == MissingMappingAction.Error)
					throw new InvalidOperationException ("No mapping for table present.");
			int nCols = colColl.Count;
			int [] columnsMappings = new int[nCols];
			int nLbls = m_labels.Count;
			int i;

			for (i = 0; i < nCols; i ++)
				columnsMappings[i] = -1;
			int nMapColIdx = -1;
			string sSourceCol = null;
			// map each name in the DataTable to a field
			if (columnMappings != null)
			{
				for (int nCou = 0; nCou < nCols; nCou ++)
				{
					// if the source column isn't mapped with one of the columns
					// we add the source columns to the table
					nMapColIdx = columnMappings.IndexOfDataSetColumn (colColl [nCou].ColumnName);
					if (nMapColIdx != -1) // if the columns exists
						sSourceCol = columnMappings.GetByDataSetColumn (colColl [nCou].ColumnName).SourceColumn;
					else
					{
						if (MissingMappingAction == MissingMappingAction.Error)
							throw new InvalidOperationException ("No column mapping for "+ colColl [nCou].ColumnName + " present");
						sSourceCol = colColl [nCou].ColumnName;
					}
					// for each labels try to find a correponding mapping, to get an index
					for (int j = 0; j < nLbls; j ++)
					{
						if (String.Compare (m_labels [j].ToString(), sSourceCol, true) == 0)
						{
							columnsMappings [nCou] = j;
							break;
						}
					}
				}
			}
			else
			{
				for (int nCou = 0; nCou < nCols; nCou ++)
				{
					sSourceCol = colColl [nCou].ColumnName;
					for (int j = 0; j < nLbls; j ++)
					{
						if (String.Compare (m_labels [j].ToString(), sSourceCol, true) == 0)
						{
							columnsMappings [nCou] = j;
							break;
						}
					}
				}
			}
			return columnsMappings;			
		}
		/// <summary>
		/// Fill the DataTable with the data in the file / view. <para/>
		/// If the DataTable has no columns this method create the default schema. <para/>
		/// If the DataTable has columns this method expect DataColumns names to match with the DataSource.
		/// </summary>
		/// <param name="table">DataTable to be filled with records</param>
		/// <param name="nRowCount">The maximum number of rows to add (-1 no restriction)</param>
		/// <returns>Returns the number of rows filled</returns>
		/// <exception cref="System.InvalidOperationException">The ClaDataAdapter is not initialized or No column mapping for found or No Table mappings for found.</exception>
		/// <remarks>This function is the one that do the job not the other public Fill functions. They just fallback to this function.</remarks>
		public virtual Int32 Fill (DataTable table, int nRowCount)
		{
			if (m_File == null && m_View == null)
				throw new InvalidOperationException ("ClaDataAdapter is not initialized");

			int nIdx = TableMappings.IndexOfDataSetTable (table.TableName);
			DataColumnMappingCollection map = null;
			if (nIdx == -1)
			{
				if (MissingMappingAction == MissingMappingAction.Error)
					throw new InvalidOperationException ("No table mapping for " + table.TableName + "present");
				if (MissingMappingAction == MissingMappingAction.Ignore)
					return 0;
			}
			else
				map = TableMappings [nIdx].ColumnMappings;

			// Create the schema
			MergeSchema (table, SchemaType.Mapped);

			// id each columns in the DataTable to the corresponding label
			int [] columnsMapping = GetMappingToLabels (table.Columns, map);

			// store the lines count
			int nLines = 0;
			ClaValidateRecordEventArgument evta = new ClaValidateRecordEventArgument ();
			table.BeginLoadData ();
			DataSet dst = table.DataSet;
			// Constraints are switched off during the load and turned back on only if they were on
			// before, so a caller's false setting is kept.
			bool bEnf1 = false;
			if (dst != null)
			{
				bEnf1 = dst.EnforceConstraints;
				dst.EnforceConstraints = false;
			}

			ClaString pos = null;
			// Remembers the file's current record so the caller's record buffer is restored once
			// the fill has moved through the file.
			if (m_File != null)
				pos = RTLProcs.POSITION (m_File);

			bool bAlreadyOpen = true;
			System.Exception fillEx = null;
			try
			{
				// If already opened the VIEW is closed and reopened

				RTLProcs.CLOSE (m_View);
				if (RTLProcs.ERRORCODE () == 37)
					bAlreadyOpen = false;

				m_View [(PROP)PROP_Filter] = Filter.Trim ();
				m_View [(PROP)PROP_Order] = Order.Trim ();

				RTLProcs.OPEN (m_View);
				CheckError ();

				RTLProcs.SET (m_View);
				CheckError ();

				do 
				{
					bool bNext = Next ();
					if (!bNext)
						break;
					evta.Status = FilterRecordStatus.Ok;
					OnValidateRecord (evta);
					// OutOfRange from ValidateRecord stops the whole fill. Any status other than
					// Ok or OutOfRange skips just this record.
					if (evta.Status == FilterRecordStatus.OutOfRange)
						break;
					if (evta.Status == FilterRecordStatus.Ok)
					{
						bool bResult = AddRow (table, columnsMapping);
						nLines ++;
						// Stops when the limit is reached or when a FillError handler left
						// Continue false for a bad row.
						if (nLines == nRowCount || bResult == false)
							break;
					}
				} while (!IsEos ());

				// if we are not already open (a case where we are not filling the view) we close
				// the view
				if (bAlreadyOpen == false)
					RTLProcs.CLOSE (m_View);
			}
			catch (System.Exception ex)
			{
				FillErrorEventArgs args = new FillErrorEventArgs (table, null);
				args.Continue = false;
				args.Errors = ex;
				OnFillError (args);
				if (!args.Continue)
					fillEx = ex;
			}
			if (bEnf1)
				dst.EnforceConstraints = true;
			table.EndLoadData ();

			// POSITION of a file with no current record has length 0, and then no restore is
			// attempted.
			if (m_File != null && pos.Length > 0) 
			{
				RTLProcs.RESET (m_File, pos);
				RTLProcs.REGET (m_File, pos);
			}
			if (fillEx != null)
				throw fillEx;
			return nLines;
		}

		/// <summary>
		/// Loads one record into the table. On ClaDataRow tables the view position is stored on the
		/// row, because Update later finds records by that position only. Returns false when a
		/// FillError handler wants the fill to stop.
		/// </summary>
		private bool AddRow (DataTable table, int [] columnsMapping)
		{
			//take care of differet number of fields/columns as the fillschema
			//could be called outside of the adapter, with a different table
			int nCols = table.Columns.Count;
			if (nCols != columnsMapping.Length)
				throw new InvalidOperationException ("The columnsMapping array must have the same number of items than columns in the dataTable");

			object[] row = new object[nCols];

			try
			{
				for (int nCou = 0; nCou < nCols; nCou ++)
				{
					DataColumn col = table.Columns [nCou];
					if (columnsMapping [nCou] >= 0)
					{
						row[nCou] = GetValue (columnsMapping [nCou], col.DataType);
					}
					else // no value to be put
						row [nCou] = null;
				}
				// LoadDataRow can merge into an existing row when the table has a primary key, so
				// a refill updates rows instead of duplicating them.
				DataRow row1 = table.LoadDataRow (row, AcceptChangesDuringFill);
				if (row1 is ClaDataRow)
				{
					ClaString pos = RTLProcs.POSITION (m_View);
					((ClaDataRow)row1).POSITION = pos.ToString ();
				}
			}
			catch (Exception ex)
			{		
				FillErrorEventArgs args = new FillErrorEventArgs (table, null);
				args.Continue = false;
				args.Errors = ex;
				OnFillError (args);
				return args.Continue;
			}
			return true;
		}

		private bool TryParse (String str, out int res)
		{
			return Int32.TryParse (str, out res); 
		}

		/// <summary>
		/// column is an index into m_fields.
		/// </summary>
		private object GetValue (int column, System.Type colType)
		{
			if (column > m_fields.Count)
				return null;
			ClaAny claVal = null;
			Object o = m_fields [column];
			Object fromField = null;
			// Returns a CLR value for one field. Blobs give byte[] or a string slice, memos give
			// byte[] or string, and plain fields are converted to colType.
			byte isMemoBlob = (byte)((byte)m_IsMemoBlob [column] & FieldTypeMask);

			bool bBinary = (((byte)m_IsMemoBlob [column] & FieldIsBinary)) == 0 ? false : true;
			switch (isMemoBlob)
			{
				case FieldIsBlob:
					CBlob blb;
					if (o is ClaBlobRef)
					{
						ClaBlobRef rf = (ClaBlobRef)o;
						blb = (CBlob)rf.File [(PROP)PROP_Blob, rf.Index];
					}
					else
						blb = (CBlob)m_File [(PROP)PROP_Blob, (int)o];

					int nSiz;
					// A size that does not parse is treated as 0, which returns an empty value
					// rather than failing.
					if (!TryParse ((string)blb[(PROP)PROP_Size], out nSiz))
						nSiz = 0;
					if (nSiz == 0)
						if (bBinary)
							return new byte[0];
						else
							return "";
					if (bBinary)
                        return blb.GetSlice(0, nSiz).GetBytes();
					else
						return blb.GetSlice (0, nSiz);
				case FieldIsMemo:
					// see what to return, a string or a byte array
					if (bBinary)
					{
						if (o is ClaBlobRef)
						{
							ClaBlobRef rf = (ClaBlobRef)o;
                            return rf.File.GetMemo(-rf.Index).GetBytes();
						}
                        return m_File.GetMemo(-(int)o).GetBytes();
					}
					else
					{
						if (o is ClaBlobRef)
						{
							ClaBlobRef rf = (ClaBlobRef)o;
							return (string)rf.File [(PROP)PROP_Value, rf.Index];
						}
						return (string)m_File [(PROP)PROP_Value, (int)o];
					}
				default:
					claVal = (ClaAny)o;
					fromField = claVal.Value;
					if (fromField is string && colType == typeof (string))
					{
						// Trailing spaces are trimmed, so a STRING(10) holding "ABC" reaches the
						// row as "ABC", not "ABC       ".
						return ((string)fromField).TrimEnd (new char[] {' '});
					}

					// Group values are cloned so the row does not share the record buffer that the
					// next NEXT overwrites.
					if (colType.IsAssignableFrom (fromField.GetType ()) && fromField is CGroup)
						return ((CGroup)fromField).__CLA____Clone ();
					return RTLSupport.CastObjectToTypedObject (fromField, colType.ToString ());
			}
		}

		/// <summary>
		/// Check for any error from Clarion engine and throw an exception
		/// </summary>
		public void CheckError()
		{
			int err1 = RTLProcs.ERRORCODE ();
			if (err1 != 0)
			{
				if (err1 == 89 && m_bConcurrencyCheck)
					throw new DBConcurrencyException ("Record changed by another station");
				
				string strErrMsg = err1 == 90 ? RTLProcs.FILEERROR () : RTLProcs.ERROR ();
				string strErrCode = err1 == 90 ? RTLProcs.FILEERRORCODE () : err1.ToString ();
				System.Data.DataException ex = new System.Data.DataException ("ERROR(" + strErrCode + ") " + strErrMsg);
				if (err1 != 90)
					ex.Data.Add ("CODE", err1);
				else
					ex.Data.Add ("CODE", strErrCode);
					
				throw ex;
			}
		}

		/// <summary>
		/// nCou is a label index, mapped to its 1-based view field number or its blob's file. Only fields from
		/// the view's primary file are writable, matching the rule that updates reach the primary
		/// file only. With a CFile source every column is writable.
		/// </summary>
		private bool IsReadOnly (int nCou)
		{
			if (m_File != null)
				return false;
			else
			{
				ClaBlobRef rf = m_fields [nCou] as ClaBlobRef;
				CFile file = rf != null ? rf.File : GetFieldFile ((int)m_viewFieldNo [nCou]);
				if (GetPrimaryFile () == file)
					return false;
				return true;
			}
		}
		#endregion

		#region Dispatche FillSchema and MergeSchema function
		/// <summary>
		/// Fill the required schema for the DataSet (DataTable and its DataColumns)
		/// </summary>
		/// <param name="dataSet">DataSet for which to create the schema</param>
		/// <param name="schemaType">The SchemaType we want to use (Source or Mapped)</param>
		/// <returns>Return an array of DataTable created for the DataSet</returns>
		/// <exception cref="System.InvalidOperationException">Is thrown either if the DataAdapter is not initialized either if the SchemaType is invalid</exception>
		public override DataTable[] FillSchema (DataSet dataSet, SchemaType schemaType)
		{
			if (m_File == null && m_View == null)
				throw new InvalidOperationException ("ClaDataAdapter is not initialized");
			if (schemaType != SchemaType.Mapped && schemaType != SchemaType.Source)
				throw new InvalidOperationException ("Invalid SchemaType the value must be Source or Mapped");
			if (dataSet == null)
				throw new ArgumentNullException ("dataSet");
			// A ClaDataTable is created because Update(DataSet) casts the table to ClaDataTable
			// and rows need a POSITION.
			ClaDataTable table = new ClaDataTable (GetTableName ());
			MergeSchema (table, schemaType);
			dataSet.Tables.Add (table);
			return new DataTable[] {table};
		}

		/// <summary>
		/// Fill the required schema for a DataTable
		/// </summary>
		/// <param name="dataTable">DataTable for which to create the schema</param>
		/// <param name="schemaType">The SchemaType we want to use (Source or Mapped)</param>
		/// <exception cref="System.InvalidOperationException">Is thrown either if the DataAdapter is not initialized either if the SchemaType is invalid</exception>
		protected void MergeSchema (DataTable dataTable, SchemaType schemaType)
		{
			if (m_File == null && m_View == null)
				throw new InvalidOperationException ("ClaDataAdapter is not initialized");
			if (schemaType != SchemaType.Mapped && schemaType != SchemaType.Source)
				throw new InvalidOperationException ("Invalid SchemaType the value must be Source or Mapped");
			if (dataTable == null)
				throw new ArgumentNullException ("dataTable");
			SchemaType schT = schemaType;
			int nCou = 0;

			if (schT == SchemaType.Mapped)
			{
				int nIdx = TableMappings.IndexOfDataSetTable (dataTable.TableName);
				if (-1 == nIdx)
				{
					// could not find the needed mapping...
					if (MissingSchemaAction == MissingSchemaAction.Error)
						throw new InvalidOperationException ("No table mapping for " + GetTableName () + " present");
					if ((MissingSchemaAction == MissingSchemaAction.Add) || (MissingSchemaAction == MissingSchemaAction.AddWithKey))
						schT = SchemaType.Source;
					if (MissingSchemaAction == MissingSchemaAction.Ignore)
						return;
				}
				else
				{
					nCou = 0;
					// for each labels try to find a matching mapping in the TableMapping
					// if not presents we add the source columns to the DataTable
					string sSourceCol = null;
					foreach (String sLbl in m_labels)
					{
						sSourceCol = null;
						foreach (IColumnMapping colMap in TableMappings [nIdx].ColumnMappings)
						{
							if (String.Compare (sLbl, colMap.SourceColumn, true) == 0)
							{
								sSourceCol = colMap.DataSetColumn;
								break;
							}
						}
						if (sSourceCol == null)
						{
							// if the source column isn't mapped with one of the columns
							// we add the source columns to the table
							if (MissingSchemaAction == MissingSchemaAction.Error)
								throw new InvalidOperationException ("Missing the DataColumn '" + sLbl + "' in the DataTable '" + dataTable.TableName + "' for the SourceColumn '" + sLbl + "'.");
							if ((MissingSchemaAction == MissingSchemaAction.Add) || (MissingSchemaAction == MissingSchemaAction.AddWithKey))
							{
								// With NoMemo on, unmapped blob and memo labels do not get a
								// column. An explicit column mapping still adds them.
								if (NoMemo == false || ((NoMemo == true) && ((byte)m_IsMemoBlob [nCou] == FieldIsAny)))
									sSourceCol = sLbl;
							}
						}
						if (sSourceCol != null && dataTable.Columns.Contains (sSourceCol) == false)
						{
							System.Data.DataColumn newCol = new System.Data.DataColumn (sSourceCol, GetColumnType (nCou));
							newCol.ReadOnly = IsReadOnly (nCou);
							// MaxLength is not set for byte[] columns. Under Source schema it is
							// set for all columns, including byte[] ones.
							if (newCol.DataType != typeof (byte []))
								newCol.MaxLength = GetColumnLen (nCou);
							// "SrcCol" keeps the label index the column was built from.
							newCol.ExtendedProperties.Add ("SrcCol", nCou);
							dataTable.Columns.Add (newCol);
						}
						nCou += 1;
					}
				}
			}

			if (schT == SchemaType.Source)
			{
				nCou = 0;
				foreach (string sLbl in m_labels)
				{
					if (NoMemo == false || ((NoMemo == true) && ((byte)m_IsMemoBlob [nCou] == FieldIsAny)))
					{
						if (dataTable.Columns.Contains (sLbl) == false)
						{
							System.Data.DataColumn newCol = new System.Data.DataColumn (sLbl, GetColumnType (nCou));
							newCol.ReadOnly = IsReadOnly (nCou);
							newCol.MaxLength = GetColumnLen (nCou);
							newCol.ExtendedProperties.Add ("SrcCol", nCou);
							dataTable.Columns.Add (newCol);
						}
					}
					nCou += 1;
				}
			}
		}

		/// <summary>
		/// Retrieve the length for the CColumn from the index value 
		/// </summary>
		/// <param name="column">Column number</param>
		/// <returns>The column length</returns>
		private int GetColumnLen (int column)
		{
			bool bBinary;
			System.Type ancType = GetSrcColumnType (column, out bBinary);
			object colVal = m_fields [column];
			ClaBlobRef rf = colVal as ClaBlobRef;

			if (ancType == typeof (string))
			{
				ClaString str;
				str = (ClaString)((ClaAny)m_fields [column]).Reference;
				return (str.GetBufferSize ());
			}
			else 
				if (ancType == typeof (CMemo))
			{
				int nSiz;
				if (rf != null)
					TryParse ((string)(rf.File [(PROP)PROP_Size, rf.Index]), out nSiz);
				else
					TryParse ((string)(m_File [(PROP)PROP_Size, (int)m_fields [column]]), out nSiz);
				return nSiz;
			}
			else 
				if (ancType == typeof (CBlob))
				{
					int nSiz;
					if (rf != null)
						TryParse ((string)(rf.File [(PROP)PROP_Size, rf.Index]), out nSiz);
					else
						TryParse ((string)(m_File [(PROP)PROP_Size, (int)m_fields [column]]), out nSiz);
					if (nSiz == 0)
						return -1;
					return nSiz;
				}
			return -1;
		}

		/// <summary>
		/// Find the System.Type related to the CColumn (given its position/idx parameter)
		/// This methods return the real System.Type it could be a CBlob/CMemo or a ClaAny/ClaString...
		/// </summary>
		/// <param name="column">The field index in the file</param>
		/// <param name="bBinary">Return whether the field is binary or not</param>
		/// <returns>The System.Type related to the field</returns>
		private System.Type GetSrcColumnType (int column, out bool bBinary)
		{
			byte isMemoBlob = (byte)m_IsMemoBlob[column];
			bBinary = (isMemoBlob & FieldIsBinary) == 0 ? false : true;
			isMemoBlob = (byte)(isMemoBlob & FieldTypeMask);
			ClaAny claVal;
			switch (isMemoBlob)
			{
				case FieldIsBlob:
					return typeof (CBlob);
				case FieldIsMemo:
					return typeof (CMemo);
				default:
					claVal = (ClaAny)m_fields [column];
					return claVal.Reference.RefType;
			}
		}

		/// <summary>
		/// Get the CColumn type if is systme type (convert the Clarion Type to a CLR Type) given its position/idx parameter
		/// </summary>
		/// <param name="column">The field index in the file</param>
		/// <returns>The System.Type related to the field, the Clarion Type is converted if needed</returns>
		private System.Type GetColumnType (int column)
		{
			bool bBinary = false;
			System.Type ancType = GetSrcColumnType (column, out bBinary);

			if (ancType == typeof (ClaDecimal))
			{
				return typeof (decimal);
			}
			else 
				if (ancType == typeof (ClaString))
			{
				return typeof (string);
			}
			else 
				if (ancType == typeof (CBlob) || ancType.IsSubclassOf (typeof (CBlob)))
			{
				if (bBinary)
					return typeof (byte[]);
				else
					return typeof (string);
			}
			else 
				if (ancType == typeof (ClaDate) || ancType == typeof (ClaTime))
			{
				return typeof (System.DateTime);
			}
			return ancType;
		}
		#endregion

		#region auto generate update stuff
		private void Put ()
		{
			RTLProcs.PUT (m_View);
			CheckError ();
		}

		private void Delete ()
		{
			RTLProcs.DELETE (m_View);
			CheckError ();
		}
		#endregion

		#region DataAdapter Update

		/// <summary>
		/// Update the file / view with the data contained in the DataSet.
		/// </summary>
		/// <param name="dataSet">The DataSet holding changed data to be updated in the file / view</param>
		/// <returns>Returns the number of rows modified</returns>
		/// <exception cref="System.InvalidOperationException">Thrown when the ClaDataAdapter is not initialized</exception>
		public override int Update (DataSet dataSet)
		{
			if (m_File == null && m_View == null)
				throw new InvalidOperationException ("ClaDataAdapter is not initialized");
			if (dataSet == null)
				throw new ArgumentNullException ("dataSet");
			// The cast throws if the named table exists but is a plain DataTable. A missing table
			// returns 0.
			ClaDataTable table = (ClaDataTable)dataSet.Tables [GetTableName ()];
			if (table == null) // if the table doesn't exists just return nothing
				return 0;
			return Update (table);
		}

		/// <summary>
		/// Update the file / view with the data contained in the DataTable.
		/// </summary>
		/// <param name="table">The DataTable holding changed data to be updated in the file / view</param>		
		/// <returns>Returns the number of rows modified</returns>
		public int Update (ClaDataTable table)
		{
			if (m_File == null && m_View == null)
				throw new InvalidOperationException ("ClaDataAdapter is not initialized");
			if (table == null)
				throw new ArgumentNullException ("table");
			int nRes = 0;
			DataTableMapping map = null;
			int nMapIdx = TableMappings.IndexOfDataSetTable (table.TableName);
			if (-1 != nMapIdx)
			{
				map = TableMappings [nMapIdx];
				nRes = Update (table.GetRowsArray (false), map);
			}
			else
			{
				if (MissingMappingAction == MissingMappingAction.Error)
					throw new InvalidOperationException (String.Format (CultureInfo.CurrentCulture, "Missing TableMapping when TableMapping.DataSetTable='{0}'.", table.TableName));
				// Without a mapping, an identity "Table" mapping is used so columns match labels
				// by name.
				nRes = Update (table.GetRowsArray (false), new DataTableMapping ("Table", "Table"));
			}
			// Changes are accepted only after every row succeeded. A throw in between leaves all
			// rows still marked changed, although earlier rows are already written.
			table.AcceptChanges ();
			return nRes;
		}

		/// <summary>
		/// Update the file / view with the data contained in the array of DataRow.
		/// </summary>
		/// <param name="dataRows">An array of ClaDataRow holding changed data to be updated in the file / view</param>		
		/// <returns>Returns the number of rows modified</returns>
		public Int32 Update (ClaDataRow[] dataRows)
		{
			if (m_File == null && m_View == null)
				throw new InvalidOperationException ("ClaDataAdapter is not initialized");
			if (dataRows == null)
				throw new ArgumentNullException ("dataRows");
			int nRes;
			int rowsUpdated = 0;
			if ((dataRows != null) && (dataRows.Length != 0)) 
			{
				DataTable dataTable = null;
				for (int i = 0; i < dataRows.Length; i ++) 
				{
					if ((dataRows[i] != null) && (dataTable != dataRows[i].Table)) 
					{
						if (dataTable != null) 
						{
							throw new ArgumentException (String.Format (CultureInfo.CurrentCulture, "DataRow[{0}] is from a different DataTable than DataRow[0].", i));
						}
						dataTable = dataRows[i].Table;
					}
				}
				if (dataTable != null)
				{
					if (String.Compare (dataTable.TableName, GetTableName (), true) != 0)
						throw new InvalidOperationException ("This ClaDataAdapter does not support this table " + dataTable.TableName + " only " + GetTableName ());
					DataTableMapping map = null;
					int nMapIdx = TableMappings.IndexOfDataSetTable (dataTable.TableName);
					if (-1 != nMapIdx)
					{
						map = TableMappings [nMapIdx];
						rowsUpdated = Update (dataRows, map);
					}
					else
						throw new InvalidOperationException (String.Format (CultureInfo.CurrentCulture, "Missing TableMapping when TableMapping.DataSetTable='{0}'.", dataTable.TableName));
				}
			}
			nRes = rowsUpdated;
			return nRes;
		}

		/// <summary>
		/// Update the file / view with the data contained in the array of DataRow.
		/// </summary>
		/// <param name="dataRows">An array of ClaDataRow holding changed data to be updated in the file / view</param>
		/// <param name="tableMapping">The DataTableMapping to be used for updating the file / view</param>
		/// <returns>Returns the number of rows modified</returns>
		/// <exception cref="System.InvalidOperationException">Thrown when the ClaDataAdapter is not initialized</exception>
		protected virtual Int32 Update (ClaDataRow[] dataRows, DataTableMapping tableMapping)
		{
			if (m_File == null && m_View == null)
				throw new InvalidOperationException ("ClaDataAdapter is not initialized");
			int res = 0;
			if (dataRows.Length <= 0)
				return 0;
			DataColumnMappingCollection map = null;
			if (tableMapping != null)
				map = tableMapping.ColumnMappings;
			int [] columnsMapping = GetMappingToLabels (dataRows[0].Table.Columns, map);

			ClaString pos = null;
			if (m_File != null)
				pos = RTLProcs.POSITION (m_File);

			bool bAlreadyOpen = true;

			RTLProcs.CLOSE (m_View);
			if (RTLProcs.ERRORCODE () == 37)
				bAlreadyOpen = false;

			m_View [(PROP)PROP_Filter] = Filter.Trim ();
			m_View [(PROP)PROP_Order] = Order.Trim ();

			RTLProcs.OPEN (m_View);
			CheckError ();

			RTLProcs.SET (m_View);
			CheckError ();

			foreach (ClaDataRow row in dataRows) 
			{
				if (row.RowState != DataRowState.Unchanged && row.RowState != DataRowState.Detached) 
				{
					ClaRowUpdatingEventArgs rowBeforeEvent = new ClaRowUpdatingEventArgs (row, tableMapping);
					rowBeforeEvent.Status = UpdateStatus.Continue;
					OnRowUpdating (rowBeforeEvent);
					// ErrorsOccurred from RowUpdating aborts the whole update. The skip statuses
					// leave the current or remaining rows unchanged.
					if (rowBeforeEvent.Status == UpdateStatus.ErrorsOccurred)
						throw new InvalidOperationException ("An error during update");
					if (rowBeforeEvent.Status == UpdateStatus.SkipAllRemainingRows)
						break; // exiting the row ForEach loop.
					if (rowBeforeEvent.Status == UpdateStatus.SkipCurrentRow)
						continue; // skipping this single row, but will continue with next row

					ClaRowUpdatedEventArgs rowAfterEvent = new ClaRowUpdatedEventArgs (row, tableMapping);
					rowAfterEvent.Status = UpdateStatus.Continue;
					
					try 
					{
						switch (row.RowState) 
						{
							case DataRowState.Added:
								if (m_File != null)
								{
									// CLEAR resets fields not covered by the mapping before the
									// values are stored, so unmapped fields of a new record start
									// empty.
									RTLProcs.CLEAR (m_File);
									StoreData (row, columnsMapping);
									RTLProcs.ADD (m_File);
									CheckError ();
									// Moves the view onto the added record so its position can be
									// stored on the row. Later updates and deletes of that row
									// rely on this.
									RTLProcs.RESET (m_View, m_File);
									RTLProcs.NEXT (m_View);
									ClaString posNew = RTLProcs.POSITION (m_View);
									row.POSITION = posNew.ToString ();
									res ++;
								}
								else
									throw new NotSupportedException ("ADD for View not supported");
								break;
							// The record is re-read by position just before DELETE so the view's
							// record pointer is on that record.
							case DataRowState.Deleted: // delete do NOT use the resulting record buffer of the view but RELY on the record pointer!!
								if (row.POSITION.Length > 0)
								{
									Reget (new ClaString (row.POSITION));
									CheckError ();
									Delete ();
									res ++;
								}
								break;
							case DataRowState.Modified:
								// get the record
								if (row.POSITION.Length > 0)
								{
									Reget (new ClaString (row.POSITION));
									CheckError ();
									// The comparison against the row's original values runs after
									// the re-read and before the row's values overwrite the
									// buffer.
									if (m_bConcurrencyCheck)
									{
										ConcurCheck (row, columnsMapping);
									}
									StoreData (row, columnsMapping);
									Put ();
									res ++;
								}
								break;
						}
					} 
					catch (System.Exception ex)
					{
						rowAfterEvent.Errors = ex;
						rowAfterEvent.Status = UpdateStatus.ErrorsOccurred;
					}
					OnRowUpdated (rowAfterEvent);
					if (rowAfterEvent.Status == UpdateStatus.ErrorsOccurred)
						throw new DBConcurrencyException ("An error during update", rowAfterEvent.Errors, new DataRow [] {row});
					if (rowAfterEvent.Status == UpdateStatus.SkipAllRemainingRows)
						break; // exiting the row ForEach loop.
					// The record is already written at this point, so SkipCurrentRow cannot undo
					// it and is reported as an error.
					if (rowAfterEvent.Status == UpdateStatus.SkipCurrentRow)
						throw new InvalidOperationException ("The row already updated and can't be restored (skipped)");
				}
			}

			// if we are not already open (a case where we are not filling the view) we close
			// the view
			if (bAlreadyOpen == false)
				RTLProcs.CLOSE (m_View);
			// Restores the file's record buffer saved before the update, under WATCH when
			// ConcurrencyCheck is on.
			if (m_File != null)
				Reget (pos);

			return res;
		}

		/// <summary>
		/// Compares the row's Original values with the freshly read record using Equals (byte arrays by content) on the
		/// converted values, so both must convert to the same CLR type. Blobs are never compared.
		/// Memos are compared only when binary and NoMemo is off.
		/// </summary>
		private void ConcurCheck (ClaDataRow row, int [] columnsMapping)
		{
			int columns = row.Table.Columns.Count;
			bool bFnd = false;
			for (int i = 0; i < columns; ++i)
			{
				if (columnsMapping [i] >= 0) 
				{
					object value = row [i, DataRowVersion.Original];
					DataColumn srcColumn = row.Table.Columns [i];
					object columnValue;
					byte isMemoBlob = (byte)((byte)m_IsMemoBlob [columnsMapping [i]] & FieldTypeMask);
					bool bBinary = (((byte)m_IsMemoBlob [columnsMapping [i]] & FieldIsBinary)) == 0 ? false : true;
					switch (isMemoBlob)
					{
						case FieldIsBlob:
							continue;
						case FieldIsMemo:
							if (NoMemo == true || bBinary == false)
								continue;
							break;
					}
					if (m_iCheckFields.Count == 0 || m_iCheckFields.Contains (columnsMapping[i]))
					{
						bFnd = true;
						columnValue = GetValue (columnsMapping [i], srcColumn.DataType);
						if (SameValue (columnValue, value) == false)
						{
							throw new DBConcurrencyException ("Record changed by another station");
						}
					}
				}
			}
			// When watched fields exist but none of them is mapped to a column, nothing could be
			// checked, so this is an error rather than a silent pass.
			if (bFnd == false && m_iCheckFields.Count != 0)
				throw new DataException ("FILE/VIEW contains a watched field, but it not present in mapping");
		}

		private static bool SameValue (object a, object b)
		{
			byte[] x = a as byte[];
			byte[] y = b as byte[];
			if (x == null || y == null)
				return a.Equals (b);
			if (x.Length != y.Length)
				return false;
			for (int k = 0; k < x.Length; k++)
				if (x[k] != y[k])
					return false;
			return true;
		}

		/// <summary>
		/// Writes the row's values into the record buffers. DBNull becomes an empty blob, an empty
		/// memo, or null for plain fields.
		/// </summary>
		private void StoreData (ClaDataRow row, int [] columnsMapping)
		{
			//take care of differet number of fields/columns as the fillschema
			//could be called outside of the adapter, with a different tablecollection
			object [] values = row.ItemArray;
			int nCols = values.Length;
			if (nCols != columnsMapping.Length)
				throw new InvalidOperationException ("The columnsMapping array must have the same number of items than columns in the row.Table");
			for (int i = 0; i < nCols; ++i)
			{
				if (columnsMapping [i] >= 0)
				{					
					Object o = m_fields [columnsMapping [i]];
					Object val = values[i];
					if (val is DBNull) // Simply replace DBNull by null
						val = null;
					byte isMemoBlob = (byte)((byte)m_IsMemoBlob [columnsMapping [i]] & FieldTypeMask);
					bool bBinary = (((byte)m_IsMemoBlob [columnsMapping [i]] & FieldIsBinary)) == 0 ? false : true;
					switch (isMemoBlob)
					{
						case FieldIsBlob: // use size flag
							// Blobs are fetched through their ClaBlobRef file, or through m_File
							// with an int index.
							CBlob blb;
							if (o is ClaBlobRef)
							{
								ClaBlobRef rf = (ClaBlobRef)o;
								blb = (CBlob)rf.File [(PROP)PROP_Blob, rf.Index];
							}
							else
								blb = (CBlob)m_File [(PROP)PROP_Blob, (int)o];
							if (bBinary)
							{
								byte[] barr;
								if (val  == null)
									barr = new byte [0];
								else
									barr = (byte [])val;
								int bufSiz = barr.Length;
								// The size is set before the slice is written, so an empty value
								// still truncates the blob to 0.
								blb[(PROP)PROP_Size] = bufSiz.ToString ();
								if (bufSiz == 0)
									continue;
								blb.ReplaceSlice (0, bufSiz, barr);
							}
							else
							{
								string str;
								if (val == null)
									str = "";
								else
									str = (string)val;
								int bufSiz = str.Length;
								blb[(PROP)PROP_Size] = bufSiz.ToString ();
								if (bufSiz == 0)
									continue;
								blb.ReplaceSlice (0,  bufSiz, str);
							}
							break;
						case FieldIsMemo:// doesn't have any flag same code of both ASCIIZ and BINARY
							if (bBinary)
							{
								if (val == null)
									val = new byte[0];
								ClaString memo;
								if (o is ClaBlobRef)
									memo = ((ClaBlobRef)o).File.GetMemo (-((ClaBlobRef)o).Index);
								else
									memo = m_File.GetMemo (-(int)o);
								memo.AssignString ((byte[])val);
							}
							else
							{ // HasEOS always true in Clarion 
								if (val == null)
									val = "";
								if (o is ClaBlobRef)
									((ClaBlobRef)o).File [(PROP)PROP_Value, ((ClaBlobRef)o).Index] = (string)val;
								else
									m_File [(PROP)PROP_Value, (int)o] = (string)val;
							}
							break;
						default:
							((ClaAny)o).Value = val;
							break;
					}
				}
			}
		}
		#endregion

		#region RefreshRow function

		/// <summary>
		/// Overwrites every column with the current record's values, or with null for unmapped
		/// ones, then accepts changes so those values become the new originals for later
		/// concurrency checks. Throws when the table has no mapping.
		/// </summary>
		private bool RefreshRow (ClaDataRow row)
		{
			//take care of differet number of fields/columns as the fillschema
			//could be called outside of the adapter, with a different tablecollection
			DataTable table = row.Table;
			int nCols = table.Columns.Count;
			int nMapIdx = TableMappings.IndexOfDataSetTable (table.TableName);
			DataColumnMappingCollection map = TableMappings [nMapIdx].ColumnMappings;
			int [] columnsMapping = GetMappingToLabels (table.Columns, map);

			if (nCols != columnsMapping.Length)
				throw new InvalidOperationException ("The columnsMapping array must have the same number of items than columns in the dataTable");

			try 
			{
				for (int i = 0; i < nCols; i ++)
				{
					DataColumn col = table.Columns [i];
					if (columnsMapping [i] >= 0)
					{
						row [i] = GetValue (columnsMapping [i], col.DataType);
					}
					else // no value to be put
						row [i] = null;
				}
				row.AcceptChanges ();
				return true;
			}
			catch (System.Exception ex)
			{
				throw ex;
			}
		}
		#endregion


		/// <summary>
		/// Re-reads one row from the record at its stored POSITION, using the same open/close and
		/// file-position restore rules as Fill.
		/// </summary>
		public void RegetDataRow (ClaDataRow row)
		{
			ClaString pos = null;
			if (m_File != null)
				pos = RTLProcs.POSITION (m_File);

			bool bAlreadyOpen = true;

			RTLProcs.CLOSE (m_View);
			if (RTLProcs.ERRORCODE () == 37)
				bAlreadyOpen = false;

			m_View [(PROP)PROP_Filter] = Filter.Trim ();
			m_View [(PROP)PROP_Order] = Order.Trim ();

			RTLProcs.OPEN (m_View);
			CheckError ();

			RTLProcs.SET (m_View);
			CheckError ();

			Reget (new ClaString (row.POSITION));
			CheckError ();

			RefreshRow (row);

			// if we are not already open (a case where we are not filling the view) we close
			// the view
			if (bAlreadyOpen == false)
				RTLProcs.CLOSE (m_View);
			if (m_File != null) // file is only case to reget the original record
				Reget (pos);
		}

		#region DataAdapter override
		/// <summary>
		/// Retrieve the parameters set in the UpdateCommand, InsertCommand, and DeleteCommand properties.
		/// </summary>
		/// <returns>Return always null as ClaDataAdapter doesn't have any Command property</returns>
		public override System.Data.IDataParameter [] GetFillParameters ()
		{
			// No commands are used, so there are never fill parameters.
			return null;
		}

		#endregion
	}
}
