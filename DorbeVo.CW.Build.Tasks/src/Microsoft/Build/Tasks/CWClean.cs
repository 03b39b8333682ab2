/*
 * An MSBuild task that deletes the files listed in a project's "<ProjectName>.FileList.xml", which
 * it locates through a redirection file. Execute initializes Globals with the task log and
 * ConfigDir, then loads the redirection file for Version from the current directory and selects
 * Sections. It reads each file entry under Created_Files and deletes that file. For .exe entries
 * it also deletes the companion .lib and .map files, and for .obj entries the .rsc file, resolved
 * through the same redirection. Globals.Finish is called before every return.
 */
using System;
using Microsoft.Build.Utilities;
using System.Xml;
using Clarion.Core.Redirection;
using DorbeVo.CW.Build.Tasks;
using System.IO;

namespace Microsoft.Build.Tasks
{
    public class CWClean : Microsoft.Build.Utilities.Task
    {
        string projectName = string.Empty;

        [Microsoft.Build.Framework.Required] 
        public string ProjectName
        {
            get { return projectName; }
            set { projectName = value; }
        }

        /// <summary>
        /// Set by Execute before any deletion; DeleteRelatedFile depends on it being loaded.
        /// </summary>
        RedirectionFile redFile;

        string configurationDirectory;

        public string ConfigDir
        {
            get { return configurationDirectory; }
            set { configurationDirectory = value; }
        }        
        
        string version = string.Empty;

        public string Version
        {
            get { return version; }
            set { version = value; }
        }
        
        string sections = string.Empty;

        public string Sections
        {
            get { return sections; }
            set { sections = value; }
        }

        /// <summary>
        /// Acts only when name's extension equals ext, compared case-insensitively. The directory
        /// part of name is dropped, so the companion is found through redirection relative to the
        /// project's directory. For example, "out\app.exe" with ".exe" and ".map" looks up
        /// "app.map". Failures are ignored.
        /// </summary>
        private void DeleteRelatedFile(string name, string ext, string otherExt)
        {
            if (string.Compare(Path.GetExtension(name), ext, true) == 0)
            {
                try
                {
                    File.Delete(redFile.OpenName(Path.GetFileNameWithoutExtension(name) + otherExt, Path.GetDirectoryName(projectName)));
                }
                catch (Exception)
                {
                    // Let it go...
                }
            }
        }

        public override bool Execute()
        {
            Globals.Initialize(Log, ConfigDir);

            // When initialization fails, nothing is cleaned and the task still returns true.
            if (Globals.Initialized)
            {
                redFile = RedirectionFile.GetRedirectionFile(@".", version, true, true);
                redFile.ActiveSection = Sections;

                try
                {
                    // A missing file list counts as nothing to clean: the task warns and succeeds.
                    if (!redFile.Exists(projectName + ".FileList.xml", Path.GetDirectoryName(projectName)))
                    {
                        Log.LogWarning(ICSharpCode.Core.ResourceService.GetString("DorbeVo.CW.Build.Tasks.XmlFileNotFound"), projectName + ".FileList.xml");
                        Globals.Finish();
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    // Lookup errors fail the task and are reported against the redirection file's
                    // path.
                    Log.LogError(string.Empty, string.Empty, string.Empty, redFile.FullName, 0, 0, 0, 0, ex.Message);
                    Globals.Finish();
                    return false;
                }

                string name = redFile.OpenName(projectName + ".FileList.xml", Path.GetDirectoryName(projectName));

                try
                {
                    using (XmlReader reader = XmlReader.Create(name))
                    {
                        reader.Read();

                        // IsStartElement skips the declaration, whitespace and comments, so the
                        // root must be File_List with version="1"; any other root only produces a
                        // warning.
                        if (reader.IsStartElement())
                        {
                            if (reader.Name == "File_List" && reader["version"] == "1")
                            {
                                if (reader.ReadToDescendant("Created_Files") && reader.ReadToDescendant("file"))
                                {
                                    do 
                                    {
                                        string fllName = null;
                                        try 
                                        {
                                            // File.Delete throws on a null path, so an entry
                                            // without a name attribute is reported under the list
                                            // file's name. If the main delete throws, that entry's
                                            // companion deletions are skipped.
                                            fllName = reader["name"];
                                            File.Delete(fllName);
                                            DeleteRelatedFile(fllName,".exe",".lib");
                                            DeleteRelatedFile(fllName,".exe",".map");
                                            DeleteRelatedFile(fllName,".obj",".rsc");
                                        }
                                        catch (Exception ex)
                                        {
                                            // A failed entry only warns; the loop continues with
                                            // the next sibling.
                                            Log.LogWarning("Could not delete {0}.  Reason {1}", fllName ?? name, ex.ToString());
                                            // Let it go...
                                        }
                                    }while(reader.ReadToNextSibling("file"));
                                }
                            }
                            else
                                Log.LogWarning("Invalid File_List node in {0}",name);
                        }
                    }
                }
                catch (Exception)
                {
                    // Ignore... Probably means that they did a rebuild so never a clean
                }
            }

            Globals.Finish();

            return true;
        }
    }
}
