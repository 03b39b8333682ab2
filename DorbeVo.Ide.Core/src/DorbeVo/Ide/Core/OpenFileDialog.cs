/*
 * Open-file variant that creates a Windows Forms open dialog and holds it both as fd, for the
 * shared base behaviour, and as ofd, for open-only settings such as multiple selection.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace DorbeVo.Ide.Core
{
    public class OpenFileDialog : FileDialog
    {
        private System.Windows.Forms.OpenFileDialog ofd;

        /// <summary>
        /// Protected, so helper classes can derive from it.
        /// </summary>
        protected OpenFileDialog()
        {
            ofd = new System.Windows.Forms.OpenFileDialog();
            fd = ofd;
        }

        internal static OpenFileDialog MakeFileDialog()
        {
            return new OpenFileDialog();
        }

        #region Properties

        public bool Multiselect
        {
            get { return ofd.Multiselect; }
            set { ofd.Multiselect = value; }
        }

        #endregion Properties
    }
}
