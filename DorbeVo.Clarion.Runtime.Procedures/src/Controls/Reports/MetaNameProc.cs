/*
 * Callback that maps a page number to a string.
 */
namespace Clarion.Controls.Reports
{
    public delegate string MetaNameProc(int page);

}
