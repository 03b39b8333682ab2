using System.Data;
using System.Web.UI.Design;
using System.Collections;

namespace DorbeVo.ClarionNet.Web.Design
{
	/// <summary>
	/// Represents a data source view for the ClarionDataSourceDesigner designer
	/// </summary>
	public class ClarionDesignerDataSourceView : DesignerDataSourceView
	{
		#region Private variables

		private ClarionDataSourceDesigner m_designer = null;

		#endregion

		public ClarionDesignerDataSourceView(ClarionDataSourceDesigner designer, string name) : base (designer, name)
		{
			this.m_designer = designer;
		}

		#region Properties

		/// <summary>
		/// Determines if this view supports deleting
		/// </summary>
		public override bool CanDelete
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Determines if this view supports inserting
		/// </summary>
		public override bool CanInsert
		{
			get
			{
				return true;
			}
		}
		
		/// <summary>
		/// Determines if this view supports paging
		/// </summary>
		public override bool CanPage
		{
			get
			{
				return true;
			}
		}
		
		/// <summary>
		/// Determines if this view supports a total count of all resultset rows
		/// </summary>
		public override bool CanRetrieveTotalRowCount
		{
			get
			{
				return true;
			}
		}
		
		/// <summary>
		/// Determines if this view supports column sorting
		/// </summary>
		public override bool CanSort
		{
			get
			{
				return true;
			}
		}
		
		/// <summary>
		/// Determines if this view supports updating
		/// </summary>
		public override bool CanUpdate
		{
			get
			{
				return true;
			}
		}

		#endregion

        #region Methods

        /// <summary>
        /// Gets design time data
        /// </summary>
        /// <param name="minimumRows">Minimum rows</param>
        /// <param name="isSampleData">Out is sample data boolean</param>
        /// <returns>Enumerable data</returns>
        public override IEnumerable GetDesignTimeData(int minimumRows, out bool isSampleData)
        {
            // When no file is set the base sample data is used instead.
            DataTable table = this.GetDataTable();
            if (table != null)
            {
                isSampleData = true;
                // Column names and types come from the real schema, but the rows are generated
                // sample values.
                DataTable sampleDataTable = DesignTimeData.CreateSampleDataTable(new DataView(table), true);
                return DesignTimeData.GetDesignTimeDataSource(sampleDataTable, minimumRows);
            }
            return base.GetDesignTimeData(minimumRows, out isSampleData);
        }

        /// <summary>
        /// Gets the schema of the configured data source
        /// </summary>
        /// <returns>DataTable schema</returns>
        public override IDataSourceViewSchema Schema
        {
            get
            {
                // Each call rescans the project, so the schema follows the latest parse results.
                DataTable table = this.GetDataTable();
                if (table != null)
                {
                    return new DataSetViewSchema(table);
                }
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Gets the configured data in a <see cref="DataTable"/>
        /// </summary>
        /// <returns>DataTable</returns>
        private DataTable GetDataTable()
        {
            DataTable table = null;
            // A FileName that matches no file still returns an empty table rather than null,
            // giving a schema with no columns.
            if (m_designer.DataSource.FileName != null)
            {
                table = new DataTable();
                var fileList = ClarionDataSourceDesigner.GetFilesList(m_designer.DataSource.FileName, m_designer.DataSource.Fields);
                ClarionDataSourceDesigner.FileStructureInfo info;
                if (fileList.TryGetValue(m_designer.DataSource.FileName, out info))
                {
                    foreach (var field in info.Fields)
                    {
                        // A checked file means all its fields are columns; otherwise only the
                        // checked ones are.
                        if (field.Value.Checked || info.Checked)
                        {
                            table.Columns.Add(field.Key, field.Value.DataType);
                        }
                    }
                    // Key fields are looked up among the added columns, so a key field left out of
                    // the selection gives a null entry in the key array.
                    DataColumn[] columnArray = new DataColumn[info.PrimaryKey.Count];
                    {
                        int num = 0;
                        foreach (string key in info.PrimaryKey)
                        {
                            // Key names are stored without the file prefix while columns may carry
                            // one, so the lookup depends on those names lining up.
                            columnArray[num++] = table.Columns[key];
                        }
                        table.PrimaryKey = columnArray;
                    }
                }
            }
            return table;
        }
    }
}
