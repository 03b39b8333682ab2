// Stands in for the IDE's core library (Clarion.Core): the redirection file that maps file names
// to folders per product version, and the active version setting. No redirection file is
// installed here, so every name stands for itself in the folder it is looked up from.
using System;
using System.IO;

namespace Clarion.Core.Options
{
    public static class Versions
    {
        /// <summary>The version the environment runs as; here the one this build is.</summary>
        public static string GetActiveVersion(bool forBuild)
        {
            return Clarion.ASL.Version.Number;
        }
    }
}

namespace Clarion.Core.Redirection
{
    public class RedirectionFile
    {
        readonly string directory;

        RedirectionFile(string directory)
        {
            this.directory = directory;
        }

        public static string CurrentDirectory
        {
            get { return Directory.GetCurrentDirectory(); }
        }

        public static RedirectionFile GetRedirectionFile(string directory, string version, bool forBuild, bool create)
        {
            return new RedirectionFile(directory ?? CurrentDirectory);
        }

        /// <summary>The file's path: a relative name is taken from the given folder.</summary>
        public string OpenName(string fileName, string fromDirectory)
        {
            return Path.Combine(fromDirectory ?? directory, fileName);
        }

        public bool Exists(string fileName, string fromDirectory)
        {
            return File.Exists(OpenName(fileName, fromDirectory));
        }
    }
}
