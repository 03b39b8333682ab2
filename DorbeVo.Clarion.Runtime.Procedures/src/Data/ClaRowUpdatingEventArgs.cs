/*
 * Row-updating event arguments for a row and table mapping, always reporting an Update statement
 * with no command.
 */
using System.Data;
using System.Data.Common;

namespace Clarion.Data
{
    public class ClaRowUpdatingEventArgs : RowUpdatingEventArgs
    {
        public ClaRowUpdatingEventArgs(DataRow row, DataTableMapping map) :
            base(row, null, StatementType.Update, map)
        {
        }
    }
}
