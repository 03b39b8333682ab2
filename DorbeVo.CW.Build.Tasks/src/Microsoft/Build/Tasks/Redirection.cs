/*
 * An MSBuild task that resolves a file name through a redirection file and returns the result in
 * OutputPath. The name is File plus an extension derived from FileType. With ForOpen true, it
 * looks up an existing file and returns an empty string when none exists. With ForOpen false, it
 * returns the name under which the file would be created. DirectoryOnly, on by default, reduces
 * the result to its directory.
 */
using System;
using Microsoft.Build.Utilities;
using ICSharpCode.SharpDevelop.Project;
using ICSharpCode.Core;
using Clarion.Core.Redirection;
using DorbeVo.CW.Build.Tasks;
using System.IO;

namespace Microsoft.Build.Tasks
{
    public class Redirection : Microsoft.Build.Utilities.Task
    {
        private string version = string.Empty;
        private string sections = string.Empty;
        private bool checkForOpen = true;
        private bool needDirectoryOnly = true;
        /// <summary>
        /// Used both as the location the redirection file is loaded from and as the directory that
        /// lookups are resolved against.
        /// </summary>
        private string redFile = @".";

        string configurationDirectory;

        public string ConfigDir
        {
            get { return configurationDirectory; }
            set { configurationDirectory = value; }
        }        
                
        string file;

        [Microsoft.Build.Framework.Required] 
        public string File
        {
            get 
            {
                // For example, File "MyApp" with FileType "Exe" yields "MyApp.exe"; with no
                // FileType, the bare name is used.
                if (string.IsNullOrEmpty(fileType))
                    return file;
                else
                    return file + "." + FileType;
            }
            set { file = value; }
        }

        string fileType;

        public string FileType
        {
            get{ return fileType;}
            set
            {
                // Project output types map to extensions, ignoring case: "Library" becomes "dll".
                // Any other value, such as "obj", is kept as given.
                if (value.Equals(OutputType.Exe.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    fileType = "exe";
                else if (value.Equals(OutputType.Library.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    fileType = "dll";
                else if (value.Equals(OutputType.StaticLibrary.ToString(), StringComparison.InvariantCultureIgnoreCase))
                    fileType = "lib";              
                else
                    fileType = value;
            }
        }

        public string Version 
        {
            get { return version; }
            set { version = value; }
        }
        
        public string Sections
        {
            get { return sections; }
            set { sections = value; }
        }

        public bool ForOpen
        {
            get { return checkForOpen; }
            set { checkForOpen = value; }
        }

        public bool DirectoryOnly
        {
            get { return needDirectoryOnly; }
            set { needDirectoryOnly = value; }
        }

        public string RedirectionDirectory
        {
            get { return redFile; }
            set { redFile = value; }
        }

        string outPath;

        [Microsoft.Build.Framework.Output]
        public string OutputPath 
        {
            get { return outPath; }
            set { outPath = value; }
        }

        public override bool Execute()
        {
            // Unlike CWClean, the task continues without checking Globals.Initialized.
            Globals.Initialize(Log, ConfigDir);

            RedirectionFile redirectionFile = RedirectionFile.GetRedirectionFile(redFile, version, true, true);
            
            // With no Sections given, the redirection file keeps whatever section it already has.
            if (!string.IsNullOrEmpty(Sections))
                redirectionFile.ActiveSection = Sections;

            if (checkForOpen)
            {
                if (redirectionFile.Exists(File, redFile))
                {
                    OutputPath = redirectionFile.OpenName(File, redFile);
                    // For example, "C:\out\MyApp.exe" becomes "C:\out". When no file is found, the
                    // result stays empty rather than becoming a directory.
                    if (needDirectoryOnly)
                        OutputPath = Path.GetDirectoryName(OutputPath);
                }
                else
                    OutputPath = string.Empty;
            }
            else
            {
                OutputPath = redirectionFile.CreateName(File, redFile);
                if (needDirectoryOnly)
                    OutputPath = Path.GetDirectoryName(OutputPath);
            }

            Globals.Finish();

            return true;
        }
    }
}
