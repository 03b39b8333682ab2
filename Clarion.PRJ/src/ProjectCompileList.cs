/*
 * Holds ProjectCompile entries over a native file collection, with a lookup by file name and
 * disposal that releases the native side.
 */
using System.Collections.Generic;
using System.Reflection;
using System;
using __Clarion;

namespace Clarion.PRJ
{
    [DefaultMember("Item")] 
    public partial class ProjectCompileList : List<ProjectCompile>, IDisposable
    {
        private unsafe IProjectFiles* @base;

        public bool Contains(string fileName)
        {
            List<ProjectCompile>.Enumerator enumerator = this.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // object.Equals matches a null fileName against an entry whose FileName is null.
                // Strings must match exactly, so "Main.clw" does not find "main.clw".
                if (object.Equals(enumerator.Current.FileName, fileName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Native resources are released only when all is true.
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
