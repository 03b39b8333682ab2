/*
 * Pluggable supplier of open dialogs and sink for remembered directories, registered with
 * FileDialogService.
 */
namespace DorbeVo.Ide.Core
{
    public interface IFileDialogHelper
    {
        OpenFileDialog OpenFileDialogMaker(bool forWindows);
        void SaveDirectory(string extension, string dir);
    }
}
