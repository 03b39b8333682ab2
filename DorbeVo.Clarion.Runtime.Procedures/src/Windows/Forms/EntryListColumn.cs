/*
 * Plain text column that adds no behavior; it takes its null settings and text painting from
 * BaseTextListColumn.
 */
namespace Clarion.Windows.Forms
{
    public class EntryListColumn : BaseTextListColumn
    {
        #region Constructors

        public EntryListColumn()
        {
        }

        public EntryListColumn( List ownerList )
            : base( ownerList )
        {
        }

        #endregion
    }
}
