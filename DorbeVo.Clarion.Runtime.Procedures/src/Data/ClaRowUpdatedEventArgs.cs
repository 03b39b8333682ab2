/*
 * Row-updated event arguments for a row and table mapping, always reporting an Update statement
 * with no command.
 */
using System.Data;
using System.Data.Common;

namespace Clarion.Data
{
    public class ClaRowUpdatedEventArgs : RowUpdatedEventArgs
    {
        public ClaRowUpdatedEventArgs(DataRow row, DataTableMapping map) :
            base(row, null, StatementType.Update, map)
        {
        }
    }
}
