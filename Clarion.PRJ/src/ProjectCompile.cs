using System.Collections.Generic;
using System;
using __Clarion;

namespace Clarion.PRJ
{
    public partial class ProjectCompile : IDisposable
    {
        private unsafe IProjectFile* @base;

        private List<Pragma> pragmas;

        /// <summary>
        /// Native state is released only when called with true; a call with false does nothing
        /// here.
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
    }
}
