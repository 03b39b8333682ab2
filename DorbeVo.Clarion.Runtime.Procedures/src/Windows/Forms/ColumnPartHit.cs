/*
 * Enumerates the column parts that a hit can land on.
 */
namespace Clarion.Windows.Forms
{
    internal enum ColumnPartHit
    {
        /// <summary>
        /// As zero, None is also the enum's default value.
        /// </summary>
        None = 0,
        Header = 1,
        Resize = 2,
        Data = 3,
        Total = 4,
        TreeNode = 5,
    }
}
