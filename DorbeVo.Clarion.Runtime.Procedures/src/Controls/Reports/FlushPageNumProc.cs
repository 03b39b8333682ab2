/*
 * Callback that takes the last page number and returns an int.
 */
namespace Clarion.Controls.Reports
{
    public delegate int FlushPageNumProc(int lastpage);

}
