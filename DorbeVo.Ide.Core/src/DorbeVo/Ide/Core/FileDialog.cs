/*
 * Wraps a Windows Forms file dialog and remembers, for each filter extension, the folder the user
 * last picked a file from. Subclasses create the concrete dialog and store it in fd, and every
 * property forwards to it. ShowDialog takes an extension from the selected filter and seeds
 * InitialDirectory from a static, process-wide cache or from GetStartDir. It repeats the dialog
 * while NeedToDoDialogAgain asks, and on OK writes the chosen folder back through
 * UpdateStartingDirectory. ForceInitialDirectory, set at construction from
 * FileDialogService.UseRedirectionFile, switches the cache off.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.IO;

namespace DorbeVo.Ide.Core
{
    public abstract class FileDialog : Component
    {
        /// <summary>
        /// Set by each subclass constructor; the properties, ShowDialog and Dispose all dereference
        /// it, so it must be assigned before any other member is used.
        /// </summary>
        protected System.Windows.Forms.FileDialog fd;

        /// <summary>
        /// Adds or overwrites the cached folder for an extension; keys compare case-insensitively,
        /// so "*.TXT" and "*.txt" share one entry.
        /// </summary>
        public static void SaveDirectory(string extension, string dir)
        {
            if (startingDir.ContainsKey(extension))
            {
                startingDir[extension] = dir;
            }
            else
            {
                startingDir.Add(extension, dir);
            }
        }

        private bool initialDirectoryForced;

        protected FileDialog()
        {
            // With no redirection file the initial directory is forced, and ShowDialog then
            // neither reads nor updates the directory cache.
            ForceInitialDirectory = !FileDialogService.UseRedirectionFile;    
        }

        /// <summary>
        /// Hook called after a successful dialog; by default it stores the folder in the shared
        /// static cache.
        /// </summary>
        protected virtual void UpdateStartingDirectory(string defaultExt, string dir)
        {
            SaveDirectory(defaultExt, dir);
        }
        #region Properties
        public bool AddExtension
        {
            get { return fd.AddExtension; }
            set { fd.AddExtension = value; }
        }

        public virtual bool CheckFileExists
        {
            get { return fd.CheckFileExists; }
            set { fd.CheckFileExists = value; }
        }

        public bool CheckPathExists
        {
            get { return fd.CheckPathExists; }
            set { fd.CheckPathExists = value; }
        }

        public string DefaultExt
        {
            get { return fd.DefaultExt; }
            set { fd.DefaultExt = value; }
        }

        public virtual string FileName
        {
            get { return fd.FileName; }
            set { fd.FileName = value; }
        }

        public virtual string[] FileNames
        {
            get { return fd.FileNames; }
        }

        public string InitialDirectory
        {
            get { return fd.InitialDirectory; }
            set { fd.InitialDirectory = value; }
        }

        public bool RestoreDirectory
        {
            get { return fd.RestoreDirectory; }
            set { fd.RestoreDirectory = value; }
        }

        public string Title
        {
            get { return fd.Title; }
            set { fd.Title = value; }
        }

        public string Filter
        {
            get { return fd.Filter; }
            set { fd.Filter = value; }
        }

        public int FilterIndex
        {
            get { return fd.FilterIndex; }
            set { fd.FilterIndex = value; }
        }

        public bool ForceInitialDirectory
        {
            get { return initialDirectoryForced; }
            set { initialDirectoryForced = value;  }
        }
        #endregion Properties

        /// <summary>
        /// Static, so remembered folders are shared by all dialog instances until
        /// ClearDirectoryCache empties it.
        /// </summary>
        private static Dictionary<string, string> startingDir = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

        public static void ClearDirectoryCache()
        {
            startingDir.Clear();
        }

        // return true if the dialog should be displayed again
        protected virtual bool NeedToDoDialogAgain(DialogResult res)
        {
            return false;
        }

        protected virtual string CorrectFileName(string fName)
        {
            return fName;
        }

        protected virtual string GetStartDir(string extension)
        {
            return Directory.GetCurrentDirectory();
        }

        #region dialog running
        public DialogResult ShowDialog()
        {
            return ShowDialog(null);
        }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            string filter = Filter;
            DialogResult result;
            string startDir;
            // Filter has the form "label|pattern|label|pattern", so for the 1-based index n the
            // pattern sits at parts[(n-1)*2+1].
            string[] parts = filter.Split('|');

            int filterIndex = FilterIndex;
            if (filterIndex == 0)
                filterIndex = 1;  // first entry in filter is labeled 1
            
            // extract default extension from filter
            string extension = null;
            // Example: with "Text|*.txt;*.log|All|*.*", FilterIndex 1 gives parts[1] =
            // "*.txt;*.log", which is cut to "*.txt" below, and FilterIndex 2 gives "*.*". An
            // index past the end leaves extension null.
            if ((filterIndex - 1) * 2 + 1 < parts.Length)
            {
                extension = parts[(filterIndex - 1) * 2 + 1];
                if (extension.Contains(";"))
                {
                    // Only the first of several patterns becomes the cache key; parts is reused
                    // here and no longer holds the filter pairs.
                    parts = extension.Split(';');
                    extension = parts[0];
                }
            }

            if (!string.IsNullOrEmpty(extension))
            {
                if (!ForceInitialDirectory)
                {
                    // get starting directory for extension
                    if (!startingDir.TryGetValue(extension, out startDir))
                    {
                        startDir = GetStartDir(extension);
                    }

                    InitialDirectory = startDir;
                }
            }
            else
            {
                // With no usable extension the dialog starts in the process's current directory,
                // even when ForceInitialDirectory is set.
                InitialDirectory = Directory.GetCurrentDirectory();
            }

            // The dialog is shown at least once, and again for as long as the override returns
            // true for its result.
            do
            {
                // dialog
                if (owner == null)
                    result = fd.ShowDialog();
                else
                    result = fd.ShowDialog(owner);
            } while (NeedToDoDialogAgain(result));

            // The folder is recorded only for an OK result with a known extension and caching
            // enabled; a cancelled dialog leaves the cache untouched.
            if (result == DialogResult.OK && !string.IsNullOrEmpty(extension) && !ForceInitialDirectory)
            {
                UpdateStartingDirectory(extension, Path.GetDirectoryName(fd.FileName));
            }
            return result;
        }
        #endregion dialog running

        #region Dispose
        /// <summary>
        /// Disposes the wrapped Windows Forms dialog together with this component.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            fd.Dispose();
            base.Dispose(disposing);
        }

        #endregion Dispose
    }
}
