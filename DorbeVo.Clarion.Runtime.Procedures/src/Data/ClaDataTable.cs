/*
 * A DataTable whose rows are ClaDataRow instances carrying a POSITION string, created through the
 * NewRowFromBuilder override. ImportClaRow copies a row in and carries its POSITION across, and
 * GetRowsArray collects the rows that have pending changes.
 */
using System.Data;
using System.ComponentModel;
namespace Clarion.Data
{
    [DesignTimeVisible(false)]
    public class ClaDataTable : DataTable
    {
        public ClaDataTable()
            : base()
        {
        }

        public ClaDataTable(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Rows the table creates come from here; the ClaDataRow casts in ImportClaRow and
        /// GetRowsArray rely on this.
        /// </summary>
        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new ClaDataRow(builder);
        }

        public void ImportClaRow(ClaDataRow row)
        {
            // The row count before the import is the index where the imported copy lands.
            // ImportRow does not carry POSITION, so it is set on the copy afterwards.
            int oldIdx = this.Rows.Count;
            ImportRow(row);
            ((ClaDataRow)this.Rows[oldIdx]).POSITION = row.POSITION;
        }

        /// <summary>
        /// Returns only Added, Deleted and Modified rows; unchanged and detached rows are left out.
        /// With sorted set the order is added, then deleted, then modified: e.g. 2 added, 1 deleted
        /// and 3 modified rows fill slots 0-1, 2 and 3-5. Otherwise table order is kept.
        /// </summary>
        public ClaDataRow[] GetRowsArray(bool sorted)
        {
            int added = 0;
            int deleted = 0;
            int modified = 0;

            foreach (DataRow dataRow in Rows)
            {
                DataRowState rowState = dataRow.RowState;
                switch (rowState)
                {
                    case System.Data.DataRowState.Added:
                        added++;
                        break;
                    case System.Data.DataRowState.Deleted:
                        deleted++;
                        break;
                    case System.Data.DataRowState.Modified:
                        modified++;
                        break;
                    default:
                        break;
                }
            }

            ClaDataRow[] dataRows = new ClaDataRow[added + deleted + modified];

            if (sorted)
            {
                int mIdx = added + deleted;
                int dIdx = added;

                added = 0;
                foreach (ClaDataRow dataRow in Rows)
                {
                    DataRowState rowState = dataRow.RowState;
                    switch (rowState)
                    {
                        case System.Data.DataRowState.Added:
                            dataRows[added++] = dataRow;
                            break;
                        case System.Data.DataRowState.Deleted:
                            dataRows[dIdx++]= dataRow;
                            break;
                        case System.Data.DataRowState.Modified:
                            dataRows[mIdx++] = dataRow;
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                int counter = 0;
                foreach (ClaDataRow dataRow in Rows)
                {
                    // The mask selects the three pending states, and the loop stops once the array
                    // is full.
                    if ((dataRow.RowState & (DataRowState.Added | DataRowState.Deleted | DataRowState.Modified)) != 0)
                    {
                        dataRows[counter++] = dataRow;
                        if (counter == dataRows.Length)
                            break;
                    }
                }
            }

            return dataRows;
        }
    }
}
