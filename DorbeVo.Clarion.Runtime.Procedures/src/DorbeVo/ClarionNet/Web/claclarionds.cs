/*
 * Exposes a compiled Clarion file as an ASP.NET data source, so bound web controls can list, page,
 * sort, insert, update and delete its records. ClarionDataSource holds the FileName and Fields
 * settings and prepares the Clarion runtime on the request thread in OnInit. When asked, it finds
 * the CFile instance by reflection over the loaded assemblies. ClarionDataSourceView loads that
 * file into a DataTable through a ClaFileDataAdapter and serves reads from the table in memory.
 * After each change it reopens the file and writes the DataSet back through the same adapter. Both
 * file accesses pair OPEN with a CLOSE in a finally block.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;
using System.Xml.XPath;
using Clarion;
using ClaRTLProcs.Resources;

namespace DorbeVo.ClarionNet.Web
{
    /// <summary>
    /// Page-level control with two settings: FileName names the Clarion file type and Fields
    /// chooses the columns. File caches the resolved CFile, and the cache is reset whenever
    /// FileName changes to a name that differs other than in case.
    /// </summary>
    [Description("Connect to a Clarion database.")]
    [Designer("DorbeVo.ClarionNet.Web.Design.ClarionDataSourceDesigner, DorbeVo.Clarion.Design, Version=4.0.0.12799, Culture=neutral, PublicKeyToken=2573b09448f41939")]
    [System.ComponentModel.DisplayName("Clarion Database")]
    [ToolboxBitmap(typeof(ClaRTLProcs.Resources.ClarionDataSource))]
    public class ClarionDataSource : DataSourceControl
    {
        /// <summary>
        /// Resolved file instance. It is null until File finds it, and the FileName setter sets it
        /// back to null so the next read of File searches again.
        /// </summary>
        private CFile m_file;
        private string m_fileName;
        /// <summary>
        /// Column selection read by the view's GetDataTable: '*' or empty means every offset field
        /// of the record, otherwise names separated by ';'.
        /// </summary>
        private string m_fields;
         
        public ClarionDataSource()
        {
            m_file = null;
            m_fileName = null;
            m_fields = null;
        }

        public string FileName
        {
            get
            {
                return m_fileName;
            }
            set
            {
                // Names are compared ignoring case, so setting 'Customers' after 'CUSTOMERS' keeps
                // the old text and the cached file, and only a real change clears m_file. While no
                // name is set, any value is stored, including null.
                if (m_fileName == null || !m_fileName.Equals(value, StringComparison.OrdinalIgnoreCase))
                    {
                        m_fileName = value;
                        m_file = null;
                    }
            }
        }

        public string Fields
        {
            get
            {
                return m_fields;
            }
            set
            {
                // Trim runs on the value, so ' A;B ' is stored as 'A;B', and assigning null throws
                // NullReferenceException.
                m_fields = value.Trim();
            }
        }

        /// <summary>
        /// Each call builds a fresh view, so a view's cached DataTable lives only as long as the
        /// caller keeps that view object.
        /// </summary>
        protected override DataSourceView GetView(string viewName)
        {
            return new ClarionDataSourceView(this, viewName);
        }

        /// <summary>
        /// Only one name is reported, though GetView accepts any name and passes it to the view
        /// unchanged.
        /// </summary>
        protected override ICollection GetViewNames()
        {
            return new string[] { "DefaultView" };
        }

        protected override void OnInit(EventArgs e)
        {
            // Before base.OnInit, the runtime path is set to the physical folder that MapPath("")
            // gives for the current request, and the thread is attached and its assemblies
            // initialised. This makes the runtime ready before data binding later in the page life
            // cycle opens the file.
            if (!DesignMode)
                {
                    RTLProcs.SETPATH(Page.Server.MapPath(""));
                    RTLProcs.ATTACHTHREADTOCLARION();
                    RTLProcs._INITASSEMBLIES();
                    Clarion.RTL.CThreadSupport.InitAssemblies();
                }

            base.OnInit(e);
        }

        internal CFile File
        {
            get
            {
                // The lookup runs only while nothing is cached and a name is set. A failed lookup
                // leaves m_file null, so it is tried again on every access.
                if (m_file == null && !string.IsNullOrEmpty(m_fileName))
                    {
                        System.Reflection.Assembly assembly = Page.GetType().Assembly;
                        // A name such as 'Orders' is first tried as 'ASP.Orders' in the page's own
                        // assembly. In GetType, true makes the match ignore case, and false makes
                        // a miss return null instead of throwing.
                        string clwFile = string.Format("ASP.{0}", m_fileName);

                        Type tFile = assembly.GetType(clwFile, false, true);

                        if (tFile == null) //try the exact name
                            tFile = assembly.GetType(m_fileName, false, true);

                        // Each loaded assembly is tried with both names in turn. The first hit
                        // also replaces assembly, so the variable search below scans the assembly
                        // that defines the type.
                        if (tFile == null) //try all the assemblies
                            {
                                foreach (System.Reflection.Assembly asmLoaded in System.AppDomain.CurrentDomain.GetAssemblies())
                                {
                                    tFile = asmLoaded.GetType(clwFile, false, true);
                                    if (tFile == null)
                                        tFile = asmLoaded.GetType(m_fileName, false, true);
                                    if (tFile != null)
                                    {
                                        assembly = asmLoaded;
                                        break;
                                    }
                                }
                            }

                        // The CFile is not the type itself but an instance held in a non-public
                        // static field of some other type in the same assembly. The file type's
                        // own fields are skipped, and the value is read with a null target because
                        // the field is static.
                        if (tFile != null)
                            {
                                //find the file variable
                                Type[] typeList = assembly.GetTypes();
                                foreach (Type tObj in typeList)
                                {
                                    if (tObj == tFile)
                                        continue;

                                    System.Reflection.FieldInfo[] fields = tObj.GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

                                    foreach (System.Reflection.FieldInfo field in fields)
                                        {
                                            if (field.FieldType == tFile)
                                            {
                                                // The as cast gives null when the stored value is
                                                // not a CFile, which leaves the lookup to run again
                                                // next time.
                                                m_file = field.GetValue(null) as CFile;
                                                break;
                                            }
                                        }
                                }
                            }
                    }

                return m_file;
            }
        }
    }

    /// <summary>
    /// Works on an in-memory copy of the file. GetDataTable loads the whole file once per resolved
    /// CFile, the Execute methods read or edit that DataTable, and UpdateDataSet sends the changes
    /// back.
    /// </summary>
    public class ClarionDataSourceView : DataSourceView
    {
        /// <summary>
        /// Table 'Table1' of m_dataSet, filled by m_dataAdapter. It is rebuilt when the owner's
        /// File returns a different instance.
        /// </summary>
        private System.Data.DataTable m_dataTable;
        private Clarion.Data.ClaFileDataAdapter m_dataAdapter;
        private System.Data.DataSet m_dataSet;
        /// <summary>
        /// File the table was loaded from. It is compared with the owner's File to detect a change.
        /// </summary>
        private CFile m_file;
        private ClarionDataSource m_dataSource;

        public ClarionDataSourceView(ClarionDataSource owner, string viewName)
            : base(owner, viewName)
        {
            m_dataSource = owner;
            m_dataTable = null;
            m_file = null;
        }

        /// <summary>
        /// Every capability flag is fixed at true. ExecuteSelect reads three of them to tell the
        /// caller that it pages, sorts and counts rows itself.
        /// </summary>
        public override bool CanDelete
        {
            get
            {
                return true;
            }
        }

        public override bool CanInsert
        {
            get
            {
                return true;
            }
        }

        public override bool CanPage
        {
            get
            {
                return true;
            }
        }

        public override bool CanRetrieveTotalRowCount
        {
            get
            {
                return true;
            }
        }

        public override bool CanSort
        {
            get
            {
                return true;
            }
        }

        public override bool CanUpdate
        {
            get
            {
                return true;
            }
        }



        protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
        {
            IEnumerable enumerable = null;

            // When no table can be loaded, the method returns null.
            if (GetDataTable())
                {
                    if (CanPage)
                        {
                            arguments.AddSupportedCapabilities(DataSourceCapabilities.Page);
                        }

                    if (CanSort)
                        {
                            arguments.AddSupportedCapabilities(DataSourceCapabilities.Sort);
                        }

                    if (CanRetrieveTotalRowCount)
                        {
                            arguments.AddSupportedCapabilities(DataSourceCapabilities.RetrieveTotalRowCount);
                            arguments.RetrieveTotalRowCount = true;
                            // The total is the row count of the whole table, because no filter is
                            // applied before paging.
                            arguments.TotalRowCount = m_dataTable.Rows.Count;
                        }

                    System.Data.DataView dataView = new System.Data.DataView(m_dataTable);
                    // The caller's sort expression goes straight to DataView.Sort, and an empty
                    // expression leaves the table order.
                    dataView.Sort = arguments.SortExpression;

                    // Paging reads rows by index from the sorted view. With 25 rows, StartRowIndex
                    // 20 and MaximumRows 10, end is 25 - 20 = 5, then Min(5, 10) = 5, giving rows
                    // 20 to 24. With MaximumRows 0, every row from the start on is taken.
                    if (arguments.StartRowIndex > 0 || arguments.MaximumRows > 0) //do the paging
                        {
                            int rowsCount = m_dataTable.Rows.Count;
                            int start = arguments.StartRowIndex;
                            int end = rowsCount - start;

                            if (arguments.MaximumRows > 0)
                                {
                                    end = Math.Min(end, arguments.MaximumRows);
                                }

                            // A start at or past the last row makes end zero or negative, and then
                            // null is returned rather than an empty array.
                            if (end > 0)
                                {
                                    System.Data.DataRowView[] rows = new System.Data.DataRowView[end];

                                    for (int i = 0; i < end; i++)
                                    {
                                        rows[i] = dataView[start + i];
                                    }

                                    enumerable = rows;
                                }
                        }
                    else
                        {
                            enumerable = dataView;
                        }
                }

            return enumerable;
        }

        /// <summary>
        /// Every row that matches all the key values is deleted, and the number of matches is
        /// returned. Delete only marks the rows until UpdateDataSet hands them to the adapter.
        /// </summary>
        protected override int ExecuteDelete(IDictionary keys, IDictionary oldValues)
        {
            int affectedRecords = 0;

            if (GetDataTable())
                {
                    System.Data.DataRow[] rows = FilterRows(keys);
                    affectedRecords = rows.Length;

                    foreach (System.Data.DataRow row in rows)
                    {
                        row.Delete();
                    }

                    UpdateDataSet();
                }

            return affectedRecords;
        }

        protected override int ExecuteInsert(IDictionary values)
        {
            int affectedRecords = 0;

            if (GetDataTable())
                {
                    // NewRow gives a row with the table's current columns. Each value key must
                    // therefore name a kept column once GetFieldName strips its brackets, and an
                    // unknown name throws from the DataRow indexer before the row is added.
                    System.Data.DataRow row = m_dataTable.NewRow();

                    foreach (DictionaryEntry entry in values)
                    {
                        string fieldName = entry.Key.ToString();
                        row[GetFieldName(fieldName)] = entry.Value;
                    }

                    m_dataTable.Rows.Add(row);
                    affectedRecords = 1;
                    UpdateDataSet();
                }

            return affectedRecords;
        }

        /// <summary>
        /// A row whose edit fails rolls back every edit of this call and the error is rethrown, so
        /// nothing is written. The returned count is always 0.
        /// </summary>
        protected override int ExecuteUpdate(IDictionary keys, IDictionary values, IDictionary oldValues)
        {
            int affectedRecords = 0;

            if (GetDataTable())
                {
                    // Rows are chosen by FilterRows from the key values. When none match, no edit
                    // runs, but UpdateDataSet still runs.
                    System.Data.DataRow[] rows = FilterRows(keys);

                    foreach (System.Data.DataRow row in rows)
                    {
                        // BeginEdit holds the assignments as proposed values until EndEdit commits
                        // them to the row.
                        row.BeginEdit();
                        try
                            {
                                foreach (DictionaryEntry entry in values)
                                {
                                    string fieldName = entry.Key.ToString();
                                    row[GetFieldName(fieldName)] = entry.Value;
                                }

                                row.EndEdit();
                            }
                        catch (Exception)
                            {
                                row.CancelEdit();
                                m_dataTable.RejectChanges();
                                throw;
                            }
                    }

                    UpdateDataSet();
                }

            return affectedRecords;
        }

        /// <summary>
        /// Builds a DataTable.Select filter that joins one equality per key with AND. Column names
        /// are bracketed, with backslash and ']' escaped. Values are turned into invariant-culture
        /// text in single quotes, with inner quotes doubled, so keys ID=7 and Name=O'Hara give [ID]
        /// = '7' AND [Name] = 'O''Hara'.
        /// </summary>
        private System.Data.DataRow[] FilterRows(IDictionary keys)
        {
            //for each parameter form the WhereClause
            string whereClause = string.Empty;

            foreach (DictionaryEntry entry in keys)
                {
                    if (!string.IsNullOrEmpty(whereClause))
                        {
                            whereClause += " AND ";
                        }

                    string keyName = entry.Key.ToString().Replace("\\", "\\\\").Replace("]", "\\]");
                    string keyValue = Convert.ToString(entry.Value, System.Globalization.CultureInfo.InvariantCulture).Replace("'", "''");
                    whereClause += string.Format("[{0}] = '{1}'", keyName, keyValue);
                }

            // With no keys the filter is empty, and Select with an empty filter returns every row.
            return m_dataTable.Select(whereClause);
        }

        /// <summary>
        /// Strips one leading '[' and one trailing ']' together with the whitespace next to them,
        /// so '[ CUS:Name ]' becomes 'CUS:Name'. Names without brackets come back unchanged, and an
        /// empty name stays empty.
        /// </summary>
        private string GetFieldName(string fieldName)
        {
            if (fieldName.Length > 0 && fieldName[0] == '[')
                {
                    fieldName = fieldName.Substring(1).TrimStart();
                }

            if (fieldName.Length > 0 && fieldName[fieldName.Length - 1] == ']')
                {
                    fieldName = fieldName.Substring(0, fieldName.Length - 1).TrimEnd();
                }

            return fieldName;
        }

        /// <summary>
        /// Writes pending row changes back through the adapter built in GetDataTable, so
        /// GetDataTable must have succeeded first. The file is open only for the write, and a
        /// nonzero ERRORCODE after OPEN stops the write with an exception. CLOSE runs in every
        /// case.
        /// </summary>
        private void UpdateDataSet()
        {
            try //with finally
                {
                    RTLProcs.OPEN(m_file);
                    long nErr = RTLProcs.ERRORCODE();

                    if (nErr != 0)
                        {
                            throw new Exception(string.Format("File open error. ERRORCODE() = {0}", nErr));
                        }

                    m_dataAdapter.Update(m_dataSet);
                }
            catch (Exception e)
                {
                    throw e;
                }
            finally
                {
                    RTLProcs.CLOSE(m_file);
                }
        }

        /// <summary>
        /// Returns true once a table exists. It reloads when no table is cached or when the owner's
        /// File is now a different instance, for example after FileName changed. When File is null,
        /// any old table stays and is reported.
        /// </summary>
        private bool GetDataTable()
        {
            CFile viewFile = m_dataSource.File;

            if (m_dataTable == null || viewFile != m_file)
                {
                    m_file = viewFile;

                    if (m_file != null)
                        {
                            System.Collections.Generic.List<string> fieldNames = new System.Collections.Generic.List<string>();

                            //force loading the file in the DataAdapter
                            RTLProcs.OPEN(m_file);
                            // OPEN comes just before the try, and ERRORCODE is checked first
                            // inside it, so the finally still closes the file when the open
                            // reported an error.
                            try //with finally
                                {
                                    long nErr = RTLProcs.ERRORCODE();

                                    if (nErr != 0)
                                        {
                                            throw new Exception(string.Format("File open error. ERRORCODE() = {0}", nErr));
                                        }

                                    m_dataSet = new System.Data.DataSet();
                                    m_dataAdapter = new Clarion.Data.ClaFileDataAdapter(m_file);
                                    // Adapter results named 'Table' are mapped to the DataSet
                                    // table 'Table1', which is the name read back after Fill.
                                    System.Data.Common.DataTableMapping dataMapping = m_dataAdapter.TableMappings.Add("Table", "Table1");

                                    //get the fields
                                    string fields = m_dataSource.Fields;
                                    Type fileType = m_file.GetType();
                                    string filePrefix = string.Empty;

                                    // A PRE attribute on the file type gives the column prefix:
                                    // PRE 'CUS' turns field 'Name' into column 'CUS:Name'. With no
                                    // attribute or an empty prefix, names are used bare.
                                    PreAttribute claFilePrefix = Attribute.GetCustomAttribute(fileType, typeof(PreAttribute)) as PreAttribute;
                                    if (claFilePrefix != null)
                                        {
                                            filePrefix = claFilePrefix.PRE;

                                            if (!string.IsNullOrEmpty(filePrefix))
                                                {
                                                    filePrefix += ":";
                                                }
                                        }

                                    // With '*' or no Fields, columns come from the record. The
                                    // first public field whose type derives from CGroup is taken
                                    // as the record, and its fields that carry ClaOffsetAttribute
                                    // become the columns.
                                    if (fields == "*" || string.IsNullOrEmpty(fields))
                                        {
                                            //get the fields from the clarion file structure
                                            System.Reflection.FieldInfo[] fieldsStructure = fileType.GetFields();
                                            foreach (System.Reflection.FieldInfo fieldStructure in fieldsStructure)
                                                {
                                                    Type typeStructure = fieldStructure.FieldType;

                                                    if (typeStructure.IsSubclassOf(typeof(Clarion.CGroup)))
                                                        {
                                                            System.Reflection.FieldInfo[] fieldsClarionFile = typeStructure.GetFields();

                                                            foreach (System.Reflection.FieldInfo fieldClarionFile in fieldsClarionFile)
                                                                {
                                                                    if (Attribute.IsDefined(fieldClarionFile, typeof(ClaOffsetAttribute)))
                                                                        {
                                                                            string columnName = filePrefix + fieldClarionFile.Name.Trim();
                                                                            fieldNames.Add(columnName);
                                                                        }
                                                                }

                                                            break; //do not process the rest of the fields in the Record, key and memo structures
                                                        }
                                                }
                                        }
                                    else
                                        {
                                            // An explicit list is split on ';' and each name is
                                            // trimmed. An empty entry, as in 'A;;B', is kept as an
                                            // empty name.
                                            string[] fieldsList = fields.Split(';');

                                            foreach (string fieldName in fieldsList)
                                                {
                                                    fieldNames.Add(fieldName.Trim());
                                                }
                                        }

                                    foreach (string field in fieldNames)
                                        {
                                            // Each chosen name maps to itself, so the DataTable
                                            // columns carry the names as given.
                                            dataMapping.ColumnMappings.Add(field, field);
                                        }

                                    RTLProcs.SET(m_file);
                                    // Fill runs while the file is still open, and the finally
                                    // closes it after both success and failure.
                                    m_dataAdapter.Fill(m_dataSet);
                                }
                            catch (Exception e)
                                {
                                    throw e;
                                }
                            finally
                                {
                                    RTLProcs.CLOSE(m_file);
                                }

                            m_dataTable = m_dataSet.Tables["Table1"];

                            //remove the columns not specified in the Fields
                            System.Collections.Generic.List<System.Data.DataColumn> remList = new System.Collections.Generic.List<System.Data.DataColumn>();

                            // Columns outside the chosen list are collected first and removed
                            // afterwards, because the column collection cannot change while it is
                            // being enumerated.
                            foreach (System.Data.DataColumn column in m_dataTable.Columns)
                                {
                                    if (!fieldNames.Contains(column.ColumnName))
                                        {
                                            remList.Add(column);
                                        }
                                }

                            foreach (System.Data.DataColumn column in remList)
                                {
                                    m_dataTable.Columns.Remove(column);
                                }
                        }
                }

            return (m_dataTable != null);
        }
    }
}
namespace ClaRTLProcs.Resources
{
	internal class Entry
    {
    }

    /// <summary>
    /// Empty type whose only use here is as the type given to the ToolboxBitmap attribute on the
    /// data source control.
    /// </summary>
    public class ClarionDataSource
    {
    }
}
