/*
 * Static entry point for creating dialogs. A helper registered through RegisterOpener can supply
 * open dialogs and receive saved directories; without one, the default open and save dialogs are
 * built directly.
 */
using System.Windows.Forms;

namespace DorbeVo.Ide.Core
{
    public sealed class FileDialogService
    {
        private FileDialogService() { }

        // factory methods
        public static OpenFileDialog OpenFileDialog()
        {
            return OpenFileDialog(false);
        }

        public static OpenFileDialog OpenFileDialog(bool forWindows)
        {
            if (maker == null) {
                return DorbeVo.Ide.Core.OpenFileDialog.MakeFileDialog();
            }
            // The forWindows flag reaches only a registered helper; the default path ignores it.
            return maker.OpenFileDialogMaker(forWindows);
        }

        // we keep track of whether redirection file is available for smart load
        private static bool usingRedFile;
        /// <summary>
        /// Read by each FileDialog constructor, so a change affects only dialogs created
        /// afterwards.
        /// </summary>
        public static bool UseRedirectionFile
        {
            get { return usingRedFile; }
            set { usingRedFile = value; }
        }

        public static SaveFileDialog SaveFileDialog()
        {
            return DorbeVo.Ide.Core.SaveFileDialog.MakeFileDialog();
        }

        private static IFileDialogHelper maker;
        public static void RegisterOpener(IFileDialogHelper dialogMaker)
        {
            maker = dialogMaker;
        }

        public static void SaveDirectory(string extension, string dir)
        {
            // With no helper registered this call does nothing; it never touches FileDialog's own
            // cache.
            if (maker != null) {
                maker.SaveDirectory(extension,dir);
            }
        }
    }
}
