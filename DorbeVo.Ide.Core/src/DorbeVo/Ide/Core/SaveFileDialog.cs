/*
 * Save-file variant backed by a Windows Forms save dialog, held both as the base fd and as sfd for
 * the overwrite-prompt setting.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace DorbeVo.Ide.Core
{
    public class SaveFileDialog : FileDialog
    {
        private System.Windows.Forms.SaveFileDialog sfd;

        #region Construction

        /// <summary>
        /// Private, so MakeFileDialog, reached through FileDialogService.SaveFileDialog, is the
        /// only way to get an instance, and other classes cannot derive from it.
        /// </summary>
        private SaveFileDialog() : base()
        {
            sfd = new System.Windows.Forms.SaveFileDialog();
            fd = sfd;
        }

        internal static SaveFileDialog MakeFileDialog()
        {
            return new SaveFileDialog();
        }
        #endregion Construction

        #region OverwritePrompt
        
        public bool OverwritePrompt
        {
            get { return sfd.OverwritePrompt; }
            set { sfd.OverwritePrompt = value; }
        }
        #endregion OverwritePrompt
    }
}
