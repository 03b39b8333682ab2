/*
 * Builds a project as an MSBuild task: it turns the task parameters and source items into a
 * generated project description, runs the make on it, and then copies the DLLs the output needs
 * next to it. Execute sets the order: it initializes globals, resolves the version and the
 * redirection file, calls CreateProjectFile, runs Maker.Make with a Callback, and on success works
 * out OutputFile and calls CopyFiles. The nested Callback logs make events, polls an optional
 * named semaphore to cancel, and records opened, created, missing and copied files. Its
 * OpeningFile feeds each opened library's DLL into coreDlls, the list it shares with the task. The
 * copy rules come from three XML lists in the configuration directory, and each list is created
 * with defaults when it is missing.
 */
using Clarion.PRJ;
using Clarion.Core.Redirection;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using ICSharpCode.SharpDevelop;
using ICSharpCode.Core;
using Clarion.ASL;
using Clarion.Core;
using Clarion.Core.Options;
using DorbeVo.CW.Build.Tasks;

namespace Microsoft.Build.Tasks
{
    /// <summary>
    /// Parameters that carry flags or numbers arrive from MSBuild as text and are parsed in their
    /// setters into typed fields. Their getters format the field back to a string.
    /// </summary>
    public class CW : Task
    {
        //Task Parameters
        #region Parameters
        private const string CurrentCopyVer = "4";
        /// <summary>
        /// Stamp written on the ForceCopy section when the default always-copy list is created.
        /// </summary>
        private const string CurrentAlwaysCopyVer = "1";
        /// <summary>
        /// DLL names to copy beside the output, each keyed by name, with an optional source
        /// directory as its value. Execute creates it and shares it with Callback, which adds to it
        /// as the linker opens libraries.
        /// </summary>
        private MacroedFileList coreDlls;
        /// <summary>
        /// Resolved in Execute from Version. It expands the macros in list entries and picks the
        /// per-version section of the ignore list.
        /// </summary>
        private ClarionVersion ver;
        [Required]
        public ITaskItem[] Sources
        {
            get { return sources; }
            set { sources = value; }
        }
        /// <summary>
        /// Passed to the version lookup, to the redirection file, to Maker.Make and, as
        /// clarion_version, to referenced projects that are built as dependencies.
        /// </summary>
        public string Version
        {
            get { return version; }
            set { version = value; }
        }
        public string ProjectName
        {
            get
            {
                // With no ProjectName, every read returns a new random name. Callers that need the
                // same name twice should read it once.
                if (string.IsNullOrEmpty(projectName))
                    return "Prj" + Guid.NewGuid().ToString();
                else
                    return projectName;
            }
            set { projectName = value; }
        }

        private ITaskItem[] sources;
        private string version = string.Empty;
        private string projectName = string.Empty;
        /// <summary>
        /// Tested only against null, so even an empty string produces a project-wide vid compiler
        /// option.
        /// </summary>
        private string vid;
        public string Vid
        {
            get { return vid; }
            set { vid = value; }
        }
        private string warnings;
        public string Warnings
        {
            get { return warnings; }
            set { warnings = value; }
        }
        private int m_CPU;
        public string CPU
        {
            get { return m_CPU.ToString(); }
            set { m_CPU = Convert.ToInt32(value); }
        }
        /// <summary>
        /// Only the text "true", in any letter case, turns line numbers on. Any other text turns
        /// them off.
        /// </summary>
        private bool lineNumbers;
        public string LineNumbers
        {
            get { return lineNumbers.ToString(); }
            set { lineNumbers = (value.ToLower() == "true"); }
        }

        /// <summary>
        /// Defaults to true. copyCoreSet records whether the value was set explicitly or already
        /// read from the global options.
        /// </summary>
        private bool copyCoreFiles = true;
        bool copyCoreSet = false;
        /// <summary>
        /// Unless CopyCoreFiles was set explicitly, the global "CopyDlls" option is read once, on
        /// first access, and then cached for the rest of the task.
        /// </summary>
        private bool CopyDlls
        {
            get
            {
                if (!copyCoreSet)
                {
                    copyCoreSet = true;
                    // A missing option group gives an empty Properties, whose Get then returns the
                    // default true.
                    Properties texts = PropertyService.Get("ClarionWindows.GeneralOptions", new Properties());
                    copyCoreFiles = texts.Get("CopyDlls", true);
                }

                return copyCoreFiles;
            }
        }
        public string CopyCoreFiles
        {
            get { return copyCoreFiles.ToString(); }
            set { copyCoreFiles = (value.ToLower() == "true"); copyCoreSet = true; }
        }

        /// <summary>
        /// User files copied by CopyUserFiles according to their CopyToOutputDirectory metadata.
        /// </summary>
        private ITaskItem[] copyableFiles;
        public ITaskItem[] CopyableFiles
        {
            get { return copyableFiles; }
            set { copyableFiles = value; }
        }

        private bool mapFile = true;
        public string MapFile
        {
            get { return mapFile.ToString(); }
            set { mapFile = (value.ToLower() == "true"); }
        }

        private bool checkStack = false;
        public string CheckStack
        {
            get { return checkStack.ToString(); }
            set { checkStack = (value.ToLower() == "true"); }
        }

        private bool checkIndex = false;
        public string CheckIndex
        {
            get { return checkIndex.ToString(); }
            set { checkIndex = (value.ToLower() == "true"); }
        }

        /// <summary>
        /// Passed to Globals.Initialize at the start of Execute.
        /// </summary>
        private string configurationDirectory;
        public string ConfigDir
        {
            get { return configurationDirectory; }
            set { configurationDirectory = value; }
        }

        private int stackSize;
        public string StackSize
        {
            get { return stackSize.ToString(); }
            set { stackSize = Convert.ToInt32(value); }
        }
        private string defines = string.Empty;
        public string Defines
        {
            get { return defines; }
            set { defines = value; }
        }
        /// <summary>
        /// Semicolon-separated list of include files. Empty entries, such as the one after a
        /// trailing ';', are skipped.
        /// </summary>
        private string includes = string.Empty;
        public string Includes
        {
            get { return includes; }
            set { includes = value; }
        }
        /// <summary>
        /// Items ending in ".cwproj" are handled as project references. Any other item is added as
        /// a plain reference, and when it links, its import library is taken from its own project
        /// data.
        /// </summary>
        private ITaskItem[] references;
        public ITaskItem[] References
        {
            get { return references; }
            set { references = value; }
        }
        /// <summary>
        /// Used as the Configuration property of dependency builds, as the redirection file's
        /// active section and as the section argument of the make.
        /// </summary>
        private string sections = string.Empty;
        public string Sections
        {
            get { return sections; }
            set { sections = value; }
        }
        /// <summary>
        /// Filled from Libraries and, during AddReferences, from the outputs of referenced
        /// projects. Each ItemSpec is linked, and the item's metadata decides how it is copied in
        /// CopyCoreDlls.
        /// </summary>
        private List<ITaskItem> libraries;
        public ITaskItem[] Libraries
        {
            // Throws if no libraries were ever assigned or added, because the list is then null.
            get { return libraries.ToArray(); }
            set { libraries = new List<ITaskItem>(value); }
        }
        /// <summary>
        /// Semicolon-separated driver names that AddFileDrivers resolves to libraries to link.
        /// </summary>
        private string fileDrivers = string.Empty;
        public string FileDrivers
        {
            get { return fileDrivers; }
            set { fileDrivers = value; }
        }
        private string icon = string.Empty;
        public string Icon
        {
            get { return icon; }
            set { icon = value; }
        }
        /// <summary>
        /// Text parsed by ModelType. It picks the link model and decides which copy path CopyFiles
        /// takes.
        /// </summary>
        private string model = string.Empty;
        public string Model
        {
            get { return model; }
            set { model = value; }
        }
        /// <summary>
        /// Holds an extension-style type: "exe", "dll", "lib" or any other value as given.
        /// </summary>
        private string targetType = "exe";
        public string TargetType
        {
            get { return targetType; }
            set
            {
                // Output type names map to extensions: WinExe becomes exe, Library becomes dll and
                // Module becomes lib. Any other value is kept as given and later treated as an exe
                // by AddTargetType.
                if (value.Equals(ICSharpCode.SharpDevelop.Project.OutputType.WinExe.ToString(), StringComparison.OrdinalIgnoreCase))
                    targetType = "exe";
                else if (value.Equals(ICSharpCode.SharpDevelop.Project.OutputType.Library.ToString(), StringComparison.OrdinalIgnoreCase))
                    targetType = "dll";
                else if (value.Equals(ICSharpCode.SharpDevelop.Project.OutputType.Module.ToString(), StringComparison.OrdinalIgnoreCase))
                    targetType = "lib";
                else
                    targetType = value;
            }
        }
        /// <summary>
        /// Output name. When it does not end in "." plus the target type, that suffix is added to
        /// build OutputFile and the redirection name.
        /// </summary>
        private string targetName;
        public string TargetName
        {
            get { return targetName; }
            set { targetName = value; }
        }
        private string targetDir;
        public string TargetDir
        {
            get { return targetDir; }
            set { targetDir = value; }
        }
        /// <summary>
        /// Name of the redirection file. Execute uses "." when it is null.
        /// </summary>
        private string redFile;
        public string RedirectionFile
        {
            get { return redFile; }
            set { redFile = value; }
        }
        /// <summary>
        /// Collects the sources copied by DoCopy and, for a target that hands copying back, every
        /// entry of coreDlls. It is exposed as RequiredDlls.
        /// </summary>
        private List<ITaskItem> copied = new List<ITaskItem>();
        [Output]
        public ITaskItem[] RequiredDlls
        {
            get { return copied.ToArray(); }
        }
        /// <summary>
        /// Set only after a successful make.
        /// </summary>
        private string outputFile;
        [Output]
        public string OutputFile
        {
            get { return outputFile; }
        }
        /// <summary>
        /// Set only for a dll target, to the import library found next to the project file.
        /// </summary>
        private string createdLibFile;
        [Output]
        public string LibFile
        {
            get { return createdLibFile; }
        }
        /// <summary>
        /// True unless NoDependency is "true". It decides whether referenced .cwproj files are
        /// built first and whether a non-exe DEFMODEL target copies its own core DLLs.
        /// </summary>
        private bool addDependency = true;
        public string NoDependency
        {
            get { return (!addDependency).ToString(); }
            // Inverts the text: "true", in any letter case, turns dependency builds off, and any
            // other text leaves them on.
            set { addDependency = value.ToLower() != "true"; }
        }            
        /// <summary>
        /// Name of an existing named semaphore used as an abort signal, which Callback.KeepGoing
        /// polls.
        /// </summary>
        private string signalSemaphore = string.Empty;
        public string Signal
        {
            get { return signalSemaphore; }
            set { signalSemaphore = value; }
        }
        #endregion
        #region CreatePRJ
        #region PragmaParser
        private string prjDir;
        private string PrjDirectory
        {
            get
            {
                // Caches the directory of the first ProjectName read. This keeps later lookups
                // consistent even though an unset ProjectName gives a different name on each read.
                if (string.IsNullOrEmpty(prjDir))
                {
                    prjDir = Path.GetDirectoryName(ProjectName);
                    if (string.IsNullOrEmpty(prjDir))
                        prjDir = ".";
                }

                return prjDir;
            }
        }

        /// <summary>
        /// Shared parser for the task's Defines and for each source item's "defines" metadata.
        /// Example: "DEBUG;LEVEL=&gt;3" adds DEBUG=on and LEVEL=3. "=&gt;X" adds X=on, because the
        /// empty part is removed.
        /// </summary>
        private void AddPragmas(string s, List<Pragma> pragmas)
        {
            foreach (string sv in s.Split(';'))
            {
                if (sv.Trim().Length > 0)
                {
                    // Each entry is "name" or "name=>value". A bare name defines the symbol as
                    // "on". Entries with more than one "=>" are dropped without a message.
                    string[] sArray = sv.Split(new string[] { "=>" }, StringSplitOptions.RemoveEmptyEntries);
                    if (sArray.Length == 1)
                        pragmas.Add(new Pragma(PragmaType.DEFINE, sArray[0], "on"));
                    else if (sArray.Length == 2)
                        pragmas.Add(new Pragma(PragmaType.DEFINE, sArray[0], sArray[1]));
                }
            }
        }

        /// <summary>
        /// Parsed again on each read, ignoring case, from the Model text.
        /// </summary>
        private ModelTypeEnum ModelType
        {
            get
            {
                try
                {
                    // An empty or unknown model falls back to DEFMODEL instead of failing the
                    // build.
                    return (ModelTypeEnum)Enum.Parse(typeof(ModelTypeEnum), model, true);
                }
                catch (Exception)
                {
                    return ModelTypeEnum.DEFMODEL;
                }
            }
        }

        private void AddModel(PRJFile prj)
        {
            prj.ModelType = ModelType;
        }

        /// <summary>
        /// Matches the lower-case values the TargetType setter produces. Any other value builds an
        /// EXE.
        /// </summary>
        private void AddTargetType(PRJFile prj)
        {
            switch (TargetType.ToLower())
            {
                case "dll":
                    prj.DestType = DestTypeEnum.DLL;
                    break;
                case "lib":
                    prj.DestType = DestTypeEnum.LIB;
                    break;
                default:
                    prj.DestType = DestTypeEnum.EXE;
                    break;
            }
        }

        private void AddPragmas(PRJFile prj)
        {
            // Any type other than "exe" turns maincode off. That includes a value AddTargetType
            // builds as an EXE.
            if (TargetType.ToLower() != "exe")
                prj.Pragmas.Add(new Pragma(PragmaType.DEFINE, "maincode", "off"));
            if (vid != null)
                prj.Pragmas.Add(new Pragma(PragmaType.COPTION, "vid", vid));
            if (!string.IsNullOrEmpty(warnings))
                prj.Pragmas.Add(new Pragma(PragmaType.WARNINGS, "wall", warnings));
            if (!mapFile)
                prj.Pragmas.Add(new Pragma(PragmaType.LOPTION, "map", "off"));
            if (lineNumbers)
                prj.Pragmas.Add(new Pragma(PragmaType.COPTION, "line_num", "on"));
            if (checkStack)
                prj.Pragmas.Add(new Pragma(PragmaType.CHECK, "stack", "on"));
            if (checkIndex)
                prj.Pragmas.Add(new Pragma(PragmaType.CHECK, "index", "on"));
            if (stackSize != 0)
                prj.Pragmas.Add(new Pragma(PragmaType.LOPTION, "stack_size", StackSize));
            if (m_CPU != 0)
                prj.Pragmas.Add(new Pragma(PragmaType.CPU, "cpu", CPU));
            AddPragmas(defines, prj.Pragmas);
        }
        #endregion
        #region LinkerPragmas
        private void AddIncludes(PRJFile prj)
        {
            if (includes != null)
                foreach (string include in includes.Split(';'))
                    if (include.Length > 0)
                        prj.Includes.Add(new GeneratedFile(include, false));
        }


        /// <summary>
        /// Adds the extra outputs of a referenced project to coreDlls so that CopyCoreDlls copies
        /// them later.
        /// </summary>
        private void AddAll(object[] compRes)
        {
            if (compRes == null)
                return;
            // Outputs 0 and 1 are the DLL and the library handled by the caller. Only outputs from
            // index 2 on are added as extra DLLs to copy, each renamed to ".dll" and keyed with
            // its own directory.
            for (int i = 2; i < compRes.Length; ++i)
            {
                // Example: an output "out\\helper.lib" at index 2 adds "helper.dll", keyed with
                // the directory "out".
                string s = compRes[i].ToString();
                coreDlls.AddToList(Path.GetFileNameWithoutExtension(s) + ".dll",
                    Path.GetDirectoryName(s));
            }
        }

        /// <summary>
        /// Returns false only when a dependency build fails or throws, and CreateProjectFile then
        /// abandons the project. In every other case it adds link files, references, libraries or
        /// DLLs to copy.
        /// </summary>
        private bool AddReferences(PRJFile prj, RedirectionFile redFile)
        {
            if (references != null)
                foreach (ITaskItem item in references)
                {
                    string fName = item.ItemSpec;
                    // Linking is on unless the link metadata is exactly "false". A missing value
                    // counts as on.
                    bool shouldLink = (item.GetMetadata("link") != "false");
                    // Compares the extension exactly, so only a lower-case ".cwproj" is treated as
                    // a project reference.
                    if (Path.GetExtension(fName) == ".cwproj")
                    {
                        if (addDependency)
                        {
                            // The referenced project is built with this task's version and
                            // Sections as global properties. A null target list builds its default
                            // targets, and the outputs come back keyed by target name.
                            Dictionary<string, object[]> targetOutputs = new Dictionary<string, object[]>();
                            Dictionary<string, string> globalProperties = new Dictionary<string, string>();
                            globalProperties.Add("clarion_version", Version);
                            globalProperties.Add("Configuration", Sections);
                            try
                            {
                                if (!BuildEngine.BuildProjectFile(fName, null, globalProperties, targetOutputs))
                                    return false;
                            }
                            catch (Exception e)
                            {
                                Log.LogError(e.Message);
                                return false;
                            }
                            // Outputs are used only when the reference links and the build
                            // returned outputs for at least one target.
                            if (shouldLink && targetOutputs.Count > 0)
                            {
                                object[] cRes = null;
                                try
                                {
                                    // A missing Build entry leaves cRes null. The empty catch
                                    // stops that from failing the reference, and AddAll then
                                    // returns at once.
                                    cRes = targetOutputs["Build"];
                                }
                                catch { }
                                string cToO = item.GetMetadata("CopyToOutputDirectory");
                                // A referenced project's Build output counts as a library only
                                // when the first output is not an .exe and a second output exists.
                                // In that case output 0 is taken as the DLL and output 1 as the
                                // import library to link.
                                if (cRes != null && string.Compare(Path.GetExtension(cRes[0].ToString()), ".exe", true) != 0 && cRes.Length > 1)
                                {
                                    if (libraries == null)
                                        libraries = new List<ITaskItem>();

                                    Dictionary<string, string> metadata = new Dictionary<string, string>();
                                    metadata.Add("CopyToOutputDirectory", cToO);
                                    metadata.Add("DllLocation", cRes[0].ToString());
                                    libraries.Add(new TaskItem(cRes[1].ToString(), metadata));
                                }

                                // CopyReferencesToOutputDirectory decides whether the extra
                                // outputs are copied. "Always" copies them, "Default" or empty
                                // defers to CopyToOutputDirectory and the CopyDlls option, and any
                                // other value copies none.
                                string cRefs = item.GetMetadata("CopyReferencesToOutputDirectory");
                                switch (cRefs)
                                {
                                    case "Always":
                                        AddAll(cRes);
                                        break;
                                    case "Default":
                                    case "":
                                        // Example: with cToO empty and CopyDlls true the outputs
                                        // are copied. With cToO "Never" they are not, even when
                                        // CopyDlls is true.
                                        if (cToO == "Always" || (CopyDlls && cToO != "Never"))
                                            AddAll(cRes);
                                        break;
                                }
                            }
                        }
                        else if (shouldLink)
                        {
                            // fNamep starts as the .cwproj path, so without an OutputName the link
                            // file becomes "<name>.cwproj.lib".
                            string fNamep = fName;
                            // Without dependency building, the library name is read from the first
                            // OutputName found inside a PropertyGroup. If there is none, the
                            // .cwproj name itself is used as the base for ".lib".
                            using (XmlReader xmlr = XmlReader.Create(redFile.OpenName(fName, PrjDirectory)))
                            {
                                xmlr.Read();
                                while (xmlr.ReadToFollowing("PropertyGroup"))
                                    if (xmlr.ReadToDescendant("OutputName"))
                                    {
                                        fNamep = xmlr.ReadString();
                                        break;
                                    }
                            }
                            prj.LinkFiles.Add(new GeneratedFile(fNamep + ".lib", false));

                            // Takes the DLLs to copy from the referenced project's file list
                            // written by a previous build, its ToCopy_Files section. If that list
                            // does not exist yet, nothing is added.
                            fName += ".FileList.xml";
                            if (redFile.Exists(fName, PrjDirectory))
                                using (XmlReader xmlr = XmlReader.Create(redFile.OpenName(fName, PrjDirectory)))
                                {
                                    xmlr.Read();
                                    if (xmlr.ReadToDescendant("ToCopy_Files"))
                                        if (xmlr.ReadToDescendant("file"))
                                            do
                                                coreDlls.AddToList(xmlr["name"]);
                                            while (xmlr.ReadToNextSibling("file"));
                                }
                        }
                    }
                    else
                    {
                        // A non-.cwproj item is always added as a reference, whether or not it
                        // links.
                        prj.References.Add(fName);
                        if (shouldLink)
                        {
                            // Loads the referenced project data only to read its destination type
                            // and result file. A load error or an EXE destination adds no link
                            // file.
                            using (PRJFile proj = new PRJFile())
                            {
                                ProjectError pe = proj.AddFileData(fName);
                                if (pe == null && proj.DestType != DestTypeEnum.EXE)
                                    prj.LinkFiles.Add(new GeneratedFile(proj.ResultFile + ".lib", false));
                            }
                        }
                    }
                }

            return true;
        }

        /// <summary>
        /// Runs after AddReferences, so the libraries found in referenced projects' outputs are
        /// linked as well. Empty item specs are skipped.
        /// </summary>
        private void AddLibraries(PRJFile prj)
        {
            if (libraries != null)
                foreach (ITaskItem item in libraries)
                {
                    string lib = item.ItemSpec;
                    if (lib.Length > 0)
                        prj.LinkFiles.Add(new GeneratedFile(lib, false));
                }
        }

        /// <summary>
        /// Each named driver adds its library to the link. An unknown name only logs a warning and
        /// does not stop the build.
        /// </summary>
        private void AddFileDrivers(PRJFile prj)
        {
            if (fileDrivers != null && fileDrivers != string.Empty)
            {
                foreach (string name in fileDrivers.Split(';'))
                {
                    IASLFileDriver driver = FileDriverRegistry.GetFileDriver(name);
                    if (driver != null)
                        prj.LinkFiles.Add(new GeneratedFile(driver.LibName, false));
                    else
                        Log.LogWarning(ResourceService.GetString("DorbeVo.CW.Build.Tasks.NoDriver"), name);
                }
            }
        }

        private void AddIcon(PRJFile prj)
        {
            // The icon path is quoted unless it already starts with a quote, so paths with spaces
            // pass to the linker as one argument.
            if (icon != null && icon != string.Empty && icon.Length > 0)
            {
                // Changes the icon field itself, so a later call sees the leading quote and does
                // not add another.
                if (icon[0] != '"')
                    icon = "\"" + icon + "\"";
                prj.Pragmas.Add(new Pragma(PragmaType.LOPTION, "icon", icon));
            }
        }
        #endregion
        #region Sources
        /// <summary>
        /// Returns false when ProjectFiles.Add returns null, which is reported as a duplicate
        /// source and stops project generation.
        /// </summary>
        private bool AddSources(PRJFile prj)
        {
            foreach (ITaskItem item in sources)
            {
                string fileName = item.ItemSpec;
                string to = item.GetMetadata("to");
                ProjectCompile pc = prj.ProjectFiles.Add(fileName, to);
                if (pc == null)
                {
                    Log.LogError(String.Format(ResourceService.GetString("DorbeVo.CW.Build.Tasks.DuplicateFile"), fileName), null);
                    return false;
                }
                foreach (string name in item.MetadataNames)
                    switch (name)
                    {
                        case "vid":
                            pc.Pragmas.Add(new Pragma(PragmaType.COPTION, "vid", item.GetMetadata(name)));
                            break;
                        case "warnings":
                            pc.Pragmas.Add(new Pragma(PragmaType.WARNINGS, "wall", item.GetMetadata(name)));
                            break;
                        case "line_num":
                            pc.Pragmas.Add(new Pragma(PragmaType.COPTION, "line_num", item.GetMetadata(name)));
                            break;
                        case "check_stack":
                            pc.Pragmas.Add(new Pragma(PragmaType.CHECK, "stack", item.GetMetadata(name)));
                            break;
                        case "check_index":
                            pc.Pragmas.Add(new Pragma(PragmaType.CHECK, "index", item.GetMetadata(name)));
                            break;
                        case "defines":
                            AddPragmas(item.GetMetadata(name), pc.Pragmas);
                            break;
                    }
            }
            return true;
        }
        #endregion
        /// <summary>
        /// Returns the generated project text, or null after an error has been logged. References
        /// are added first because AddReferences can add entries to libraries, which AddLibraries
        /// then links.
        /// </summary>
        private string CreateProjectFile(RedirectionFile redFile)
        {
            using (PRJFile prj = new PRJFile())
            {
                // A single .prj or .pr source is passed through as a reference on its own. Target
                // name, references and all options are then ignored.
                if (sources.Length == 1)
                    if (sources[0].ItemSpec.EndsWith(".prj") || sources[0].ItemSpec.EndsWith(".pr"))
                    {
                        prj.References.Add(sources[0].ItemSpec);
                        return prj.ToString();
                    }
                // A null TargetName is an error. An empty one is accepted, but then no ResultFile
                // is set below.
                if (TargetName == null)
                {
                    Log.LogError(ResourceService.GetString("DorbeVo.CW.Build.Tasks.NoTargetName"), null);
                    return null;
                }
                if (!AddReferences(prj, redFile))
                    return null;
                AddModel(prj);
                AddTargetType(prj);
                AddPragmas(prj);
                AddIncludes(prj);
                AddLibraries(prj);
                AddFileDrivers(prj);
                AddIcon(prj);
                if (!AddSources(prj))
                    return null;

                if (!string.IsNullOrEmpty(TargetName))
                {
                    string fName = null;
                    // The target type is appended only when the name has a dot that does not
                    // already end in that type. Example: "App" becomes "App.exe" and "App.exe"
                    // stays as it is, but "My.App" becomes "My.App.exe".
                    if (TargetName.IndexOf('.') == -1 || TargetName.ToUpper().EndsWith("." + TargetType.ToUpper()))
                        fName = TargetName;
                    else
                        fName = TargetName + "." + TargetType;

                    // Without TargetDir the bare name is used, and the make resolves it through
                    // the redirection file.
                    if (string.IsNullOrEmpty(TargetDir))
                        prj.ResultFile = fName;
                    else
                        prj.ResultFile = Path.Combine(TargetDir, fName);
                }
                return prj.ToString();
            }
        }
        #endregion
        #region Build Config
        #region Output
        /// <summary>
        /// Writes one empty element named by type, with a single name attribute. AddCopyDll and
        /// AddExcludeDll choose the element names that the list readers look for.
        /// </summary>
        private void AddDll(XmlTextWriter writer, string dllName, string type)
        {
            writer.WriteStartElement(type);
            writer.WriteAttributeString("name", dllName);
            writer.WriteEndElement();
        }

        private void AddCopyDll(XmlTextWriter writer, string dllName)
        {
            AddDll(writer, dllName, "alsoCopy");
        }

        private void AddExcludeDll(XmlTextWriter writer, string dllName)
        {
            AddDll(writer, dllName, "lib");
        }

        /// <summary>
        /// Writes the default MultiCopy section. Each dll element names a DLL, and its alsoCopy
        /// children are DLLs to copy whenever that DLL is copied. The names keep their % macros,
        /// which ver.Expand resolves when the list is read.
        /// </summary>
        private void AddSVCopies(XmlTextWriter writer)
        {
            writer.WriteStartElement("MultiCopy");
            writer.WriteAttributeString("company", "DorbeVo");
            writer.WriteAttributeString("version", CurrentCopyVer);
            writer.WriteStartElement("dll");
            writer.WriteAttributeString("name", "C%V%PRLB.DLL");
            AddCopyDll(writer, "C%V%PRNET.DLL");

            AddCopyDll(writer, "DorbeVo.ReportPreviewer.dll");
            AddCopyDll(writer, "DorbeVo.RWClasses.dll");
            AddCopyDll(writer, "DorbeVo.Clarion.Runtime.Procedures.dll");
            AddCopyDll(writer, "DorbeVo.Clarion.Runtime.Classes.dll");
            AddCopyDll(writer, "DorbeVo.Clarion.FileIO.dll");
            AddCopyDll(writer, "ICSharpCode.Core.dll");
            AddCopyDll(writer, "ICSharpCode.SharpDevelop.dll");
            AddCopyDll(writer, "ICSharpCode.SharpDevelop.Dom.dll");
            AddCopyDll(writer, "Clarion.asl.dll");
            AddCopyDll(writer, "Clarion.dct.dll");
            AddCopyDll(writer, "Clarion.Core.dll");
            AddCopyDll(writer, "Clarion.Options.dll");
            AddCopyDll(writer, "ClarionDrvRW.dll");
            AddCopyDll(writer, "DataDictionary.dll");
            AddCopyDll(writer, "DataDictionaryFile.dll");
            AddCopyDll(writer, "DorbeVo.DataDictionary.Design.dll");
            AddCopyDll(writer, "DevExpress.XtraReports.v9.1.dll");
            AddCopyDll(writer, "DevExpress.XtraEditors.v9.1.dll");
            AddCopyDll(writer, "DevExpress.XtraPrinting.v9.1.dll");
            AddCopyDll(writer, "DevExpress.XtraBars.v9.1.dll");
            AddCopyDll(writer, "DevExpress.XtraTreeList.v9.1.dll");
            AddCopyDll(writer, "DevExpress.Utils.v9.1.dll");
            AddCopyDll(writer, "DevExpress.Data.v9.1.dll");
            AddCopyDll(writer, "log4net.dll");
            AddCopyDll(writer, "Aga.Controls.dll");
            AddCopyDll(writer, "c%V%asl.dll");
            AddCopyDll(writer, "c%V%cbc.dll");
            AddCopyDll(writer, "c%V%tps.dll");
            AddCopyDll(writer, "c%V%def.dll");
            AddCopyDll(writer, "c%V%cpxml.dll");
            AddCopyDll(writer, "c%V%asc.dll");
            AddCopyDll(writer, "c%V%dos.dll");
            writer.WriteEndElement();
            writer.WriteStartElement("dll");
            writer.WriteAttributeString("name", "C%V%LIT.DLL");
            AddCopyDll(writer, "sqlite3.dll");
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the default ForceCopy section. Each lib element names a library, and its alsoCopy
        /// children are copied for a MULTIDLL exe whose core list holds that library's DLL.
        /// </summary>
        private void AddSVAlwaysCopies(XmlTextWriter writer)
        {
            writer.WriteStartElement("ForceCopy");
            writer.WriteAttributeString("company", "DorbeVo");
            writer.WriteAttributeString("version", CurrentAlwaysCopyVer);
            writer.WriteStartElement("lib");
            writer.WriteAttributeString("name", "C%V%PRLB.LIB");
            AddCopyDll(writer, "C%V%PRLB.dll");
            AddCopyDll(writer, "c%v%run.dll");
            writer.WriteEndElement();
            writer.WriteStartElement("lib");
            writer.WriteAttributeString("name", "C%V%LITL.LIB");
            AddCopyDll(writer, "sqlite3.dll");
            writer.WriteEndElement();

            writer.WriteStartElement("lib");
            writer.WriteAttributeString("name", "C%V%RUNEXT.LIB");
            AddCopyDll(writer, "c%v%runext.dll");
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        private void UpgradeMultiCopies(string fName)
        {
            // Writes to a sibling temp file first and only then replaces the original, so a
            // failure while writing leaves the old list in place. Entries from other companies are
            // copied through unchanged, and only the "DorbeVo" MultiCopy section is replaced.
            string tempName = fName + "temp";
            using (XmlTextReader oldList = new XmlTextReader(fName) { XmlResolver = null })
            using (XmlTextWriter newList = new XmlTextWriter(tempName, System.Text.Encoding.Default))
            {
                newList.Formatting = Formatting.Indented;
                newList.WriteStartElement("ProjectCopyList");
                // The two reads step past the document start and the root element, so the loop
                // below sees only the root's children and does not copy the old root into the new
                // one.
                oldList.Read();
                oldList.Read();
                while (!oldList.EOF)
                {
                    if (oldList.NodeType == XmlNodeType.Element)
                    {
                        if (oldList.Name.Equals("MultiCopy", StringComparison.OrdinalIgnoreCase) &&
                            oldList["company"] == "DorbeVo")
                            oldList.ReadToNextSibling("MultiCopy");
                        else
                            newList.WriteNode(oldList, true);
                    }
                    else
                        oldList.Read();
                } // while
                AddSVCopies(newList);
                newList.WriteEndElement();
            }

            // The original is deleted first because File.Copy without the overwrite flag throws
            // when the destination exists.
            File.Delete(fName);
            File.Copy(tempName, fName);
            File.Delete(tempName);
        }

        /// <summary>
        /// Creates a copy list that holds only this task's default section.
        /// </summary>
        private void CreateDefaultMultiCopies(string fName)
        {
            using (XmlTextWriter file = new XmlTextWriter(fName, System.Text.Encoding.Default))
            {
                file.Formatting = Formatting.Indented;
                file.WriteStartElement("ProjectCopyList");
                AddSVCopies(file);
                file.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the default ignore list under an "All" element, which SetupIgnoreList applies to
        /// every version. An element named after a version applies only to that version.
        /// </summary>
        private void CreateDefaultIgnoreList(string fName)
        {
            using (XmlTextWriter file = new XmlTextWriter(fName, System.Text.Encoding.Default))
            {
                file.Formatting = Formatting.Indented;
                file.WriteStartElement("All");
                AddExcludeDll(file, "win32.lib");
                AddExcludeDll(file, "win32ext.lib");
                AddExcludeDll(file, "C%V%ENC%X%");
                AddExcludeDll(file, "C%V%LZWS%X%");
                AddExcludeDll(file, "C%V%LZWS");
                AddExcludeDll(file, "C%V%ZLIB%X%");
                AddExcludeDll(file, "ws2_32");
                AddExcludeDll(file, "C%V%HTM%X%");
                AddExcludeDll(file, "Wininet");
                file.WriteEndElement();
            }
        }

        private void CreateDefaultAlwaysCopyList(string fName)
        {
            using (XmlTextWriter file = new XmlTextWriter(fName, System.Text.Encoding.Default))
            {
                file.Formatting = Formatting.Indented;
                file.WriteStartElement("AlwaysCopyList");
                AddSVAlwaysCopies(file);
                file.WriteEndElement();
            }
        }
        #endregion
        #region Copy
        /// <summary>
        /// Paths of the three copy-rule lists in the configuration directory. Each list is created
        /// with defaults by the method that first reads it.
        /// </summary>
        public static string LibCopyListFileName
        {
            get { return FileUtility.Combine(PropertyService.ConfigDirectory, "LibCopyList.xml"); }
        }

        public static string LibAlwaysCopyListFileName
        {
            get { return FileUtility.Combine(PropertyService.ConfigDirectory, "LibAlwaysCopyList.xml"); }
        }

        public static string LibIgnoreListFileName
        {
            get { return FileUtility.Combine(PropertyService.ConfigDirectory, "LibIgnoreList.xml"); }
        }

        /// <summary>
        /// DLL names that are never copied. SetupIgnoreList fills it, turning each lib name into
        /// "&lt;name&gt;.dll".
        /// </summary>
        private MacroedFileList ignore;
        /// <summary>
        /// Maps an expanded DLL name, ignoring case, to the DLLs that must be copied with it.
        /// SetupExtraCopyList fills it.
        /// </summary>
        Dictionary<string, List<string>> extras;
        /// <summary>
        /// Rebuilds extras from scratch on each call. It reads only MultiCopy elements, with their
        /// dll children and those children's alsoCopy entries, and merges the sections of every
        /// company into one map.
        /// </summary>
        private void SetupExtraCopyList()
        {
            extras = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

            string fileName = LibCopyListFileName;
            if (!File.Exists(fileName))
                CreateDefaultMultiCopies(fileName);
            using (XmlTextReader file = new XmlTextReader(fileName) { XmlResolver = null })
                while (file.Read())
                {
                    if (file.NodeType == XmlNodeType.Element &&
                        file.Name.Equals("MultiCopy", StringComparison.OrdinalIgnoreCase))
                        if (file["company"] == "DorbeVo" && file["version"] != CurrentCopyVer)
                        {
                            // The reader is closed before the upgrade because UpgradeMultiCopies
                            // deletes and rewrites this same file. The method then recurses so it
                            // parses the rewritten list. The upgrade stamps CurrentCopyVer on the
                            // section, so the second pass does not upgrade again.
                            file.Close();
                            UpgradeMultiCopies(fileName);
                            SetupExtraCopyList();
                            return;
                        }
                        else
                        {
                            // Reads the section's children until its own end tag, which ends this
                            // section.
                            while (file.Read())
                            {
                                if (file.NodeType == XmlNodeType.Element &&
                                    file.Name.Equals("dll", StringComparison.OrdinalIgnoreCase))
                                {
                                    // Only the dll key is expanded here. The alsoCopy names are
                                    // stored as written.
                                    string dllName = ver.Expand(file["name"]);
                                    List<string> moreDlls;
                                    // A second "dll" entry with the same expanded name merges its
                                    // alsoCopy names into the existing list. It does not replace
                                    // that list and does not fail on a duplicate key.
                                    if (!extras.TryGetValue(dllName, out moreDlls))
                                        moreDlls = new List<string>();
                                    else
                                        extras.Remove(dllName);
                                    while (file.Read())
                                    {
                                        if (file.NodeType == XmlNodeType.Element &&
                                            file.Name.Equals("alsoCopy", StringComparison.OrdinalIgnoreCase))
                                            moreDlls.Add(file["name"]);
                                        else if (file.NodeType == XmlNodeType.EndElement)
                                            break;
                                    }
                                    extras.Add(dllName, moreDlls);
                                }
                                else if (file.NodeType == XmlNodeType.EndElement)
                                    break;
                            }
                        }
                }
        }

        /// <summary>
        /// Reads the lib entries under "All" and under the element named after the current version.
        /// It ends by loading the extra copy list, so one call sets up both maps before copying.
        /// </summary>
        private void SetupIgnoreList()
        {
            ignore = new MacroedFileList(ver);

            string fileName = LibIgnoreListFileName;
            if (!File.Exists(fileName))
                CreateDefaultIgnoreList(fileName);
            using (XmlTextReader file = new XmlTextReader(fileName) { XmlResolver = null })
            {
                while (file.Read())
                    if (file.NodeType == XmlNodeType.Element)
                        if (file.Name.Equals("All", StringComparison.OrdinalIgnoreCase) ||
                            file.Name.Equals(ver.Name, StringComparison.OrdinalIgnoreCase))
                            while (file.Read())
                                if (file.NodeType == XmlNodeType.Element &&
                                    file.Name.Equals("lib", StringComparison.OrdinalIgnoreCase))
                                    ignore.AddToList(Path.GetFileNameWithoutExtension(file["name"]) + ".dll");
                                else if (file.NodeType == XmlNodeType.EndElement)
                                    break;
            }
            SetupExtraCopyList();
        }

        /// <summary>
        /// Copies with no library path, so the source is found by the redirection file's own rules.
        /// </summary>
        private void DoCopy(Callback cb, string destDir, string fName, bool newest, bool forceCopy)
        {
            DoCopy(cb, destDir, fName, newest, forceCopy, null);
        }

        /// <summary>
        /// newest selects PreserveNewest timing, and forceCopy copies regardless of timestamps.
        /// Ignored names are skipped without a message, and names the redirection file cannot find
        /// only log a warning.
        /// </summary>
        private void DoCopy(Callback cb, string destDir, string fName, bool newest, bool forceCopy, 
            string libPath)
        {
            RedirectionFile redFile = cb.RedFile;
            // The library path applies only to this lookup. The finally block clears it so it does
            // not affect later lookups on the shared redirection file.
            redFile.SetLibPath(libPath);
            try
            {
                if (!ignore.ContainsKey(fName))
                {
                    if (redFile.Exists(fName, PrjDirectory))
                    {
                        bool doTheCopy = true;
                        List<string> redName = redFile.OpenNames(fName, PrjDirectory);
                        // The destination keeps only the file name. Example: a key "lib\\x.dll" is
                        // copied as "x.dll" into destDir.
                        string destFile = Path.GetFullPath(Path.Combine(destDir, Path.GetFileName(fName)));
                        string srcFile = string.Empty;
                        bool diff = false;
                        foreach (string name in redName)
                        {
                            srcFile = Path.GetFullPath(name);
                            // Uses the first candidate source that is not the destination itself.
                            // If every candidate resolves to the destination path, diff stays
                            // false and nothing is copied or recorded.
                            if (!destFile.Equals(srcFile, StringComparison.OrdinalIgnoreCase))
                            {
                                diff = true;
                                break;
                            }
                        }
                        if (diff)
                        {
                            DateTime srcTimestamp = File.GetLastWriteTimeUtc(srcFile);
                            if (!forceCopy && File.Exists(destFile))
                            {
                                DateTime time = File.GetLastWriteTimeUtc(destFile);
                                // For PreserveNewest the copy happens only when the destination is
                                // strictly older. Otherwise any timestamp difference in either
                                // direction triggers a copy, so a newer file at the destination is
                                // overwritten.
                                if (newest)
                                    doTheCopy = DateTime.Compare(time, srcTimestamp) < 0;
                                else
                                    doTheCopy = DateTime.Compare(time, srcTimestamp) != 0;
                            }
                            if (doTheCopy || forceCopy)
                            {
                                try
                                {
                                    // Looks the file up through a directory listing to get its
                                    // real on-disk casing. The destination is then named with that
                                    // casing rather than the casing of the requested name.
                                    DirectoryInfo dir = new DirectoryInfo(Path.GetDirectoryName(srcFile));
                                    FileInfo[] fi = dir.GetFiles(Path.GetFileName(srcFile));
                                    // If the listing finds no file, the index throws, and the
                                    // catch below turns that into a warning.
                                    destFile = Path.Combine(Path.GetDirectoryName(destFile), fi[0].Name);
                                    File.Copy(srcFile, destFile, true);
                                    // The destination's timestamp is set to the source's so that
                                    // the equality check above skips the copy on the next build.
                                    File.SetLastWriteTimeUtc(destFile, srcTimestamp);
                                    // RequiredDlls records the source path, not the destination.
                                    copied.Add(new TaskItem(srcFile));
                                }
                                catch (Exception e)
                                {
                                    Log.LogWarning(
                                        String.Format(ResourceService.GetString("DorbeVo.CW.Build.Tasks.FileCopyFailed"),
                                        fName, e.Message));
                                }
                            }
                            // The destination is recorded as created even when the copy was
                            // skipped or failed, so it appears in the file list either way.
                            cb.CreatingFile(destFile);
                        }
                    }
                    else
                        Log.LogWarning(String.Format(
                            ResourceService.GetString(
                            "DorbeVo.CW.Build.Tasks.FileNotFound"),
                            fName)
                            );
                }
            }
            finally
            {
                redFile.SetLibPath(null);
            }
        }

        /// <summary>
        /// "Always" forces a copy, and "PreserveNewest" copies only when the destination is older.
        /// Any other value, or none, skips the item, and letter case is ignored.
        /// </summary>
        private void CopyUserFiles(Callback cb, string destDir)
        {
            if (copyableFiles != null)
                foreach (ITaskItem item in copyableFiles)
                {
                    string toOut = item.GetMetadata("CopyToOutputDirectory").ToLower();
                    if (toOut == "always")
                        DoCopy(cb, destDir, item.ItemSpec, false, true);
                    else if (toOut == "preservenewest")
                        DoCopy(cb, destDir, item.ItemSpec, true, false);
                }
        }

        /// <summary>
        /// Hands every collected DLL name to RequiredDlls without copying anything, so the build
        /// that called this one decides what to copy.
        /// </summary>
        private void PassListBack()
        {
            foreach (KeyValuePair<string, object> keyPair in coreDlls)
                copied.Add(new TaskItem(keyPair.Key));
        }

        /// <summary>
        /// Adds a DLL's alsoCopy companions from the extras map. It follows one level only, so
        /// companions of companions are not added here.
        /// </summary>
        private void AddExtraFiles(string dllName)
        {
            List<string> moreDlls;
            if (extras.TryGetValue(ver.Expand(dllName), out moreDlls))
                foreach (string dll in moreDlls)
                    coreDlls.AddToList(dll);
        }

        /// <summary>
        /// libPath becomes the entry's value, which CopyCoreDlls later passes to DoCopy as the
        /// library search path.
        /// </summary>
        private void CopyFile(string dllName, object libPath)
        {
            coreDlls.AddToList(dllName, libPath);
            AddExtraFiles(dllName);
        }
        /// <summary>
        /// Removes the DLL and its alsoCopy companions. Example: a library marked "Never" drops its
        /// DLL even when the linker added that DLL on opening the library.
        /// </summary>
        private void RemoveFile(string dllName)
        {
            coreDlls.Remove(dllName);
            List<string> moreDlls;
            if (extras.TryGetValue(ver.Expand(dllName), out moreDlls))
                foreach (string dll in moreDlls)
                    coreDlls.Remove(dll);
        }

        private void CopyCoreDlls(Callback cb, string destDir)
        {
            // When core copying is off, the DLLs collected during the build are discarded.
            // Libraries marked Always or PreserveNewest, or whose CopyDllToOutputDirectory is
            // Always, are still copied below.
            if (!CopyDlls)
                coreDlls.Clear();
            else
            {
                // Takes a snapshot of the keys because AddExtraFiles adds to coreDlls while they
                // are being walked.
                List<string> moreCopies = new List<string>(coreDlls.Count);
                moreCopies.AddRange(coreDlls.Keys);
                foreach (string dllName in moreCopies)
                    AddExtraFiles(dllName);
            }

            if (libraries != null)
                foreach (ITaskItem item in libraries)
                {
                    string lib = item.ItemSpec;
                    string toOut = item.GetMetadata("CopyToOutputDirectory").ToLower();
                    if (toOut == "always")
                        DoCopy(cb, destDir, lib, false, true);
                    else if (toOut == "preservenewest")
                        DoCopy(cb, destDir, lib, true, false);
                    else if (Path.GetExtension(lib).Equals(".lib", StringComparison.OrdinalIgnoreCase))
                    {
                        // Without DllLocation, the DLL name is the library's base name. Example:
                        // "tools.lib" gives "tools.dll".
                        string dllPath = item.GetMetadata("DllLocation");
                        if (string.IsNullOrEmpty(dllPath))
                            dllPath = Path.GetFileNameWithoutExtension(lib) + ".dll";

                        string cToO = item.GetMetadata("CopyDllToOutputDirectory");
                        switch (cToO)
                        {
                            case "Always":
                                // The library's own directory becomes the search path for its DLL.
                                CopyFile(dllPath, Path.GetDirectoryName(lib));
                                break;
                            case "Never":
                                RemoveFile(dllPath);
                                break;
                            case "Default":
                            case "":
                                if (CopyDlls)
                                    CopyFile(dllPath, Path.GetDirectoryName(lib));
                                break;
                        }
                    }
                }
            RedirectionFile redFile = cb.RedFile;
            // The output name is registered with the redirection file so it resolves before the
            // copies run.
            if (!TargetName.ToUpper().EndsWith("." + TargetType.ToUpper()))
                redFile.CreateName(TargetName + "." + TargetType, PrjDirectory);
            else
                redFile.CreateName(TargetName, PrjDirectory);
            // Removes any bare-name entry that duplicates the file name of a pathed entry, so the
            // same DLL is not copied twice. The list cannot be changed while it is being
            // enumerated, so the scan restarts after each removal until a full pass removes
            // nothing.
            bool removed = true;
            while (removed)
            {
                removed = false;
                // Example: if both "lib\\x.dll" and "x.dll" are listed, "x.dll" is removed on one
                // pass and the next pass finds nothing more to remove.
                foreach (KeyValuePair<string, object> keyPair in coreDlls)
                    if (keyPair.Key.IndexOf(Path.DirectorySeparatorChar) != -1 || keyPair.Key.IndexOf(Path.AltDirectorySeparatorChar) != -1)
                        if (coreDlls.ContainsKey(Path.GetFileName(keyPair.Key)))
                        {
                            coreDlls.Remove(Path.GetFileName(keyPair.Key));
                            removed = true;
                            break;
                        }
            }

            // Copies each remaining entry without forcing, using its stored directory, when there
            // is one, as the search path.
            foreach (KeyValuePair<string, object> keyPair in coreDlls)
                DoCopy(cb, destDir, keyPair.Key, false, false, (string)keyPair.Value);
        }

        /// <summary>
        /// For a MULTIDLL exe only the always-copy list applies. For each collected DLL whose .lib
        /// name has an entry, that entry's DLLs and each of their extras are copied.
        /// </summary>
        private void CopyNeededDlls(Callback cb, string destDir)
        {
            SetupExtraCopyList();
            string fileName = LibAlwaysCopyListFileName;
            if (!File.Exists(fileName))
                CreateDefaultAlwaysCopyList(fileName);

            // Keyed by expanded library name, ignoring case. Each value lists the DLLs to copy for
            // that library.
            Dictionary<string, List<string>> copyTable = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            using (XmlTextReader file = new XmlTextReader(fileName) { XmlResolver = null })
            {
                while (file.Read())
                    if (file.NodeType == XmlNodeType.Element &&
                        file.Name.Equals("AlwaysCopyList", StringComparison.OrdinalIgnoreCase))
                        while (file.Read())
                            if (file.NodeType == XmlNodeType.Element &&
                                file.Name.Equals("lib", StringComparison.OrdinalIgnoreCase))
                            {
                                string libName = ver.Expand(file["name"]);
                                List<string> extraDlls = new List<string>();
                                while (file.Read())
                                    if (file.NodeType == XmlNodeType.Element &&
                                        file.Name.Equals("alsoCopy", StringComparison.OrdinalIgnoreCase))
                                    {
                                        string dllName = file["name"];
                                        // An alsoCopy entry with copy="false" is not copied
                                        // itself, but its own extra DLLs still are.
                                        if (file["copy"] != "false")
                                            extraDlls.Add(dllName);

                                        List<string> moreDlls;
                                        // The companion's extras come from the map that
                                        // SetupExtraCopyList has just rebuilt.
                                        if (extras.TryGetValue(ver.Expand(dllName), out moreDlls))
                                            foreach (string name in moreDlls)
                                                extraDlls.Add(name);
                                    }
                                    else if (file.NodeType == XmlNodeType.EndElement)
                                        break;
                                copyTable.Add(libName, extraDlls);
                            }
                            else if (file.NodeType == XmlNodeType.EndElement)
                                break;
            }
            List<string> secondaryLibs;

            foreach (KeyValuePair<string, object> keyPair in coreDlls)
            {
                // Always-copy entries are keyed by library name, so each core DLL name is turned
                // into its .lib name to look them up.
                if (copyTable.TryGetValue(Path.ChangeExtension(keyPair.Key, "lib"), out secondaryLibs))
                    foreach (string str in secondaryLibs)
                        DoCopy(cb, destDir, ver.Expand(str), false, false);
            }
        }

        /// <summary>
        /// Activates the redirection file's Copy section so that lookups use the copy rules, then
        /// deactivates it afterwards. User files are copied under every model.
        /// </summary>
        private void CopyFiles(Callback cb, string destDir)
        {
            SetupIgnoreList();
            RedirectionFile redFile = cb.RedFile;
            redFile.ActivateSection("Copy");
            CopyUserFiles(cb, destDir);
            
            // Only DEFMODEL copies core DLLs, and only for an exe or when dependencies are not
            // built. Otherwise the list is handed back through RequiredDlls so that the project
            // which builds this one does the copying.
            if (ModelType == ModelTypeEnum.DEFMODEL)
            {
                if (TargetType.ToLower() == "exe" || !addDependency)
                {
                    CopyCoreDlls(cb, destDir);
                } else {
                    PassListBack();
                }
            }
            else if (ModelType == ModelTypeEnum.MULTIDLL)
                if (TargetType.ToLower() == "exe")
                    CopyNeededDlls(cb, destDir);

            redFile.DeactivateSection("Copy");
        }
        #endregion
        #endregion
        /// <summary>
        /// Returns true only when the make neither failed nor was canceled. Copy failures inside
        /// DoCopy only log warnings and leave the result unchanged.
        /// </summary>
        public override bool Execute()
        {
            bool result = false;
            // If initialization fails, the method returns false with nothing built. Otherwise the
            // finally block calls Globals.Finish.
            Globals.Initialize(Log, ConfigDir);
            if (Globals.Initialized)
                try
                {
                    ver = Versions.GetVersion(version, true);
                    // Created before the Callback so that the task and the Callback share the same
                    // list.
                    coreDlls = new MacroedFileList(ver, 10);
                    Semaphore abortSwitch = null;
                    if (!string.IsNullOrEmpty(Signal))
                        try
                        {
                            // If the named semaphore does not exist, the build runs without
                            // cancellation support instead of failing.
                            abortSwitch = Semaphore.OpenExisting(Signal);
                        }
                        catch (Exception)
                        {
                            abortSwitch = null;
                        }

                    Callback cb = new Callback(ver, Log, ProjectName, coreDlls, abortSwitch);
                    // Loads the redirection file for this version. A null RedirectionFile falls
                    // back to ".".
                    cb.RedFile = Clarion.Core.Redirection.RedirectionFile.GetRedirectionFile(redFile ?? ".", version, true, true);
                    try
                    {
                        // Probes the redirection file once before any build work so that a
                        // malformed file is reported as an error against the file itself. Without
                        // the probe the failure would surface later, inside project generation or
                        // the make, with no file name attached.
                        cb.RedFile.Exists("dummy", PrjDirectory);
                    }
                    catch (Exception e)
                    {
                        Log.LogError(string.Empty, string.Empty, string.Empty, cb.RedFile.FullName, 0, 0, 0, 0, e.Message);
                        Globals.Finish();
                        return false;
                    }

                    string project = CreateProjectFile(cb.RedFile);
                    if (project != null)
                    {
                        // The active section is set after project generation and before the make.
                        cb.RedFile.ActiveSection = Sections;
                        // CopyList is the same coreDlls list, so Finish writes every DLL gathered
                        // by the make and the copy step into ToCopy_Files. CopyingFile adds to
                        // this same list.
                        cb.CopyList = coreDlls;

                        try
                        {
                            MakeResult mr = Maker.Make(project, ProjectName, cb, version, redFile, sections, true);
                            // The build succeeds only if neither the Failed nor the Canceled flag
                            // is set. Any exception from the make counts as a failure.
                            result = ((mr & (MakeResult.Failed | MakeResult.Canceled)) == 0);
                        }
                        catch
                        {
                            result = false;
                        }

                        if (result)
                        {
                            RedirectionFile redFil = cb.RedFile;

                            // Example: TargetName "App", TargetType "exe" and TargetDir "bin" give
                            // "bin\\App.exe". Without TargetDir the redirection file decides the
                            // path.
                            if (!string.IsNullOrEmpty(TargetDir))
                            {
                                if (TargetName.ToUpper().EndsWith("." + TargetType.ToUpper()))
                                    outputFile = Path.Combine(TargetDir, TargetName);
                                else
                                    outputFile = Path.Combine(TargetDir, TargetName + "." + TargetType);
                            }
                            else
                            {
                                if (TargetName.ToUpper().EndsWith("." + TargetType.ToUpper()))
                                    outputFile = redFil.CreateName(TargetName, PrjDirectory);
                                else
                                    outputFile = redFil.CreateName(TargetName + "." + TargetType, PrjDirectory);
                            }
                            // Combines the root with the directory again so the destination keeps
                            // its drive prefix.
                            string destDir = Path.Combine(Path.GetPathRoot(outputFile), Path.GetDirectoryName(outputFile));
                            CopyFiles(cb, destDir);

                            // For a dll target, the import library is looked up next to the
                            // project file, under the target name as converted by coreDlls.
                            if (TargetType.Equals("dll", StringComparison.OrdinalIgnoreCase))
                                createdLibFile = redFil.OpenName(
                                    coreDlls.Convert(TargetName) + ".lib",
                                    Path.GetDirectoryName(Path.GetFullPath(ProjectName)));
                        }
                        // Runs after copying, so the file list includes the copied files. It also
                        // runs after a failed make, provided a project was generated.
                        cb.Finish(result);
                    }
                }
                finally
                {
                    Globals.Finish();
                }
            return result;
        }
        #region Callback
        /// <summary>
        /// Receives callbacks from the make and the copy step. It logs progress and errors with
        /// file positions and records file names for the list that Finish writes. Each
        /// bool-returning member reports whether the make should go on.
        /// </summary>
        internal class Callback : IPrjCallBack
        {
            /// <summary>
            /// Localized message formats and words, each checked in the constructor and replaced by
            /// a built-in format if it is malformed.
            /// </summary>
            string makingFormat, madeFormat, making, made;
            string projectFile, curDir;
            TaskLoggingHelper log;
            RedirectionFile redFile;
            /// <summary>
            /// openedFiles, createdFiles and notFoundFiles belong to the Callback. copiedFiles is
            /// set through CopyList, and in this task it is the shared coreDlls.
            /// </summary>
            MacroedFileList openedFiles, createdFiles, notFoundFiles, copiedFiles;
            MacroedFileList coreDlls;
            Semaphore abortSwitch;

            internal Callback(ClarionVersion version,
                TaskLoggingHelper l, string projName,
                MacroedFileList dllList,
                Semaphore abortSwitch)
            {
                this.abortSwitch = abortSwitch;
                openedFiles = new MacroedFileList(version, 300);
                createdFiles = new MacroedFileList(version, 100);
                notFoundFiles = new MacroedFileList(version);
                log = l;
                coreDlls = dllList;
                projectFile = projName;
                // File names from the make are resolved against this directory. An empty or "."
                // directory means the process's current directory.
                curDir = Path.GetDirectoryName(projectFile);
                if (string.IsNullOrEmpty(curDir) || curDir == ".")
                    curDir = Directory.GetCurrentDirectory();

                makingFormat = ResourceService.GetString("DorbeVo.CW.Build.Tasks.MakingFormat");
                madeFormat = ResourceService.GetString("DorbeVo.CW.Build.Tasks.MadeFormat");
                making = ResourceService.GetString("DorbeVo.CW.Build.Tasks.Making");
                made = ResourceService.GetString("DorbeVo.CW.Build.Tasks.Made");

                try
                {
                    // Probes the localized format strings with sample arguments and falls back to
                    // built-in formats if one is malformed. This keeps a bad resource string from
                    // throwing during logging.
                    string.Format(makingFormat, making, "1", "2");
                }
                catch (Exception)
                {
                    makingFormat = "{0} {1} : {2}";
                }

                try
                {
                    // Probes the made format with two arguments, the number MakingSource passes to
                    // it.
                    string.Format(madeFormat, making, "1");
                }
                catch (Exception)
                {
                    madeFormat = "{0} {1}";
                }
            }

            internal RedirectionFile RedFile
            {
                get { return redFile; }
                set { redFile = value; }
            }

            /// <summary>
            /// An empty list writes no element at all, so a reader has to treat a missing section
            /// as empty.
            /// </summary>
            private void WriteList(XmlWriter f, MacroedFileList list, string name)
            {
                if (list.Count > 0)
                {
                    f.WriteStartElement(name);
                    foreach (KeyValuePair<string, object> pair in list)
                    {
                        f.WriteStartElement("file");
                        f.WriteAttributeString("name", pair.Key);
                        f.WriteEndElement();
                    }
                    f.WriteEndElement();
                }
            }

            internal MacroedFileList CopyList
            {
                get { return copiedFiles; }
                set { copiedFiles = value; }
            }
            /// <summary>
            /// Any error while writing the file list is swallowed, so a failure here never changes
            /// the build result.
            /// </summary>
            internal void Finish(bool ret)
            {
                try
                {
                    // The list is named after the project file and placed through the redirection
                    // file relative to curDir. AddReferences reads it back as
                    // "<project>.FileList.xml".
                    string destName = redFile.CreateName(projectFile + ".FileList.xml", curDir);
                    XmlWriterSettings s = new XmlWriterSettings();
                    s.Indent = true;
                    s.OmitXmlDeclaration = true;
                    s.NewLineOnAttributes = false;
                    using (XmlWriter f = XmlWriter.Create(destName, s))
                    {
                        f.WriteStartElement("File_List");
                        f.WriteAttributeString("name", projectFile);
                        f.WriteAttributeString("version", "1");
                        WriteList(f, openedFiles, "Opened_Files");
                        WriteList(f, createdFiles, "Created_Files");
                        WriteList(f, notFoundFiles, "NotFound_Files");
                        // Writes the ToCopy_Files section that dependent projects read back when
                        // they link this one without rebuilding it.
                        WriteList(f, copiedFiles, "ToCopy_Files");

                        f.WriteEndElement();
                        f.Flush();
                    }
                }
                catch (Exception)
                {
                }
            }

            private bool KeepGoing()
            {
                // Polls the semaphore without blocking. The count taken is released at once, so
                // the abort signal stays visible to every later check and to other processes.
                if (abortSwitch != null && abortSwitch.WaitOne(0, false))
                {
                    abortSwitch.Release();
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Falls back to the name as given when the redirection file cannot find it, so log
            /// entries still carry a file name.
            /// </summary>
            private string GetFullName(string fileName)
            {
                if (!redFile.Exists(fileName, curDir))
                    return fileName;
                return Path.GetFullPath(redFile.OpenName(fileName, curDir));
            }

            #region IPrjCallback Members

            /// <summary>
            /// A blank message is not logged, but the abort check still runs. Warnings and ordinary
            /// errors are logged against the resolved file, at the message's line and column.
            /// </summary>
            public virtual bool Error(ProjectError errMsg)
            {
                if (errMsg.ErrorText.Trim().Length == 0)
                    return KeepGoing();

                string fName = GetFullName(errMsg.FileName);
                if (errMsg.IsWarning)
                {
                    log.LogWarning(null, null, null, fName, errMsg.Line, errMsg.Column, 0, 0, errMsg.ErrorText);
                }
                else if (errMsg.ErrorText.EndsWith("unresolved for export"))
                {
                    // For an "unresolved for export" error, finds the first line of the matching
                    // .exp file that contains the symbol and reports the error there. Example: if
                    // the symbol is on the third line at index 4, the error is placed at line 3,
                    // column 5.
                    string expName = Path.GetFileNameWithoutExtension(errMsg.FileName) + ".exp";
                    if (redFile.Exists(expName, curDir))
                    {
                        // The symbol is taken as the first space-separated word of the message.
                        string[] sArray = errMsg.ErrorText.Split(' ');
                        string symbolName = sArray[0];
                        expName = redFile.OpenName(expName, curDir);

                        using (StreamReader sr = new StreamReader(expName))
                        {
                            int lineNum = 0;
                            string line;
                            while ((line = sr.ReadLine()) != null)
                            {
                                lineNum++;
                                if (line.Contains(symbolName))
                                {
                                    errMsg.Line = lineNum;
                                    errMsg.Column = line.IndexOf(symbolName) + 1;
                                    break;
                                }
                            }
                        }
                    }
                    // When the .exp file is missing, the error is reported against the bare .exp
                    // name at the message's original position.
                    log.LogError(null, null, null, expName, errMsg.Line, errMsg.Column, 0, 0, errMsg.ErrorText);
                }
                else
                {
                    log.LogError(null, null, null, fName, errMsg.Line, errMsg.Column, 0, 0, errMsg.ErrorText);
                }
                return KeepGoing();
            }

            /// <summary>
            /// Before a node, the longer format adds the cause after the name when there is one,
            /// and the shorter format is used otherwise. After a node, the "made" word is logged.
            /// </summary>
            public virtual bool MakingSource(ProjectNode ipnode, bool before)
            {
                if (before)
                {
                    // DLL nodes are not announced as "making", but their completion is still
                    // logged.
                    if (!ipnode.Name.ToLower().EndsWith(".dll"))
                        if (string.IsNullOrEmpty(ipnode.Cause))
                            log.LogMessage(MessageImportance.Normal, madeFormat, making, ipnode.Name);
                        else
                            log.LogMessage(MessageImportance.Normal, makingFormat, making, ipnode.Name, ipnode.Cause);
                }
                else
                {
                    log.LogMessage(MessageImportance.Normal, madeFormat, made, ipnode.Name);
                }
                return KeepGoing();
            }

            public virtual bool CompilerEvent(ProjectEvent evnt)
            {
                // Puts the event's source file in place of the %V placeholder in the message.
                log.LogMessage(MessageImportance.Low, evnt.Message.Replace("%V", evnt.SourceFile));
                return KeepGoing();
            }

            public virtual bool CompilerProgress(ProjectProgress evnt)
            {
                return KeepGoing();
            }

            public virtual bool CompilerFrontFinished()
            {
                return KeepGoing();
            }

            public virtual bool CompileFinished()
            {
                return KeepGoing();
            }

            /// <summary>
            /// Logs the error without a position. It returns nothing, so it does not poll the abort
            /// signal.
            /// </summary>
            public virtual void AbortMessage(ProjectEvent evnt)
            {
                string fName = GetFullName(evnt.SourceFile);
                log.LogError(null, null, null, fName, 0, 0, 0, 0, evnt.Message);
            }

            public virtual bool ShouldContinue()
            {
                return KeepGoing();
            }

            /// <summary>
            /// DoCopy also calls this for each copy destination, whether or not the copy ran.
            /// </summary>
            public virtual void CreatingFile(string fName)
            {
                createdFiles.AddToList(fName);
            }

            public virtual void OpeningFile(string fName)
            {
                string fNoPath = Path.GetFileName(fName);
                openedFiles.AddToList(fName);

                // Every .lib the linker opens, except win32, adds a same-named DLL to the copy
                // list, keyed with the directory the library came from.
                if (Path.GetExtension(fNoPath).Equals(".lib", StringComparison.OrdinalIgnoreCase) &&
                    !Path.GetFileNameWithoutExtension(fNoPath).Equals("win32", StringComparison.OrdinalIgnoreCase))
                    coreDlls.AddToList(Path.GetFileNameWithoutExtension(fNoPath) + ".dll", Path.GetDirectoryName(fName));
            }

            public virtual void FileNotFound(string fName)
            {
                notFoundFiles.AddToList(fName);
            }

            /// <summary>
            /// Records only the destination, in copiedFiles. The source is not recorded.
            /// </summary>
            public virtual void CopyingFile(string srcFile, string destFile)
            {
                copiedFiles.AddToList(destFile);
            }

            #endregion
        }
        #endregion
    }
} // namespace
