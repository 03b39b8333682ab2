using System;
using System.Collections.Generic;
using __Clarion;

namespace Clarion.PRJ
{
    public partial class PRJFile : IDisposable
    {
        /// <summary>
        /// Shared by every instance; it is reset to null when the project module is unloaded.
        /// </summary>
        private static unsafe IApplet* prjApp;

        private unsafe IProject* @base;

        private List<GeneratedFile> links;

        private ProjectCompileList compiles;

        private List<GeneratedFile> includes;

        private List<Pragma> pragmas;

        private List<string> references;

        private SetCommandList sets;

        private void Populate()
        {
            this.PopulateLinks();
            this.PopulatePragmas();
            this.PopulateSets();
            this.PopulateIncludes();
            this.PopulateCalls();
            this.PopulateCompiles();
        }

        /// <summary>
        /// Clears the shared applet pointer before PrjInit is told of the unload.
        /// </summary>
        public static unsafe void PrjUnloaded()
        {
            PRJFile.prjApp = null;
            PrjInit.Unloaded();
        }

        public static PRJFile Merge(PRJFile oldRoot, string text)
        {
            PRJFile pRJFile;
            if(oldRoot != null)
            {
                pRJFile = oldRoot;
            }
            else
            {
                pRJFile = new PRJFile();
            }
            // A non-null result from AddStringData makes Merge return null, even when oldRoot was
            // passed in, so callers must check for null.
            if(pRJFile.AddStringData(text) != null)
            {
                return null;
            }
            return pRJFile;
        }

        /// <summary>
        /// Native resources are released only when all is true; a false call does nothing.
        /// </summary>
        protected virtual void Dispose(bool all)
        {
            if (all)
            {
                this.ReleaseNative();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        static PRJFile()
        {
            unsafe
            {
                PRJFile.prjApp = null;
            }
        }
    }
}
