/*
 * Runs the CW build task, CWClean and Redirection in-process against a temporary folder, with
 * Engine standing in for the build host. Engine collects logged errors, warnings and messages, and
 * builds referenced projects through a delegate that a test supplies. The tests read back as text
 * the output CW writes, and the file list it leaves beside the project, which CWClean later uses.
 * They also check the paths Redirection resolves from a .red file in the folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.Build.Framework;
using Microsoft.Build.Tasks;
using Microsoft.Build.Utilities;
using Xunit;

namespace CWBuildTasksTests
{
    /// <summary>The task host's side: collects what the tasks log.</summary>
    class Engine : IBuildEngine
    {
        /// <summary>
        /// Errors and warnings are stored as 'file: message', which lets a test check which file a
        /// problem was reported against.
        /// </summary>
        public readonly List<string> Errors = new List<string>();
        public readonly List<string> Warnings = new List<string>();
        public readonly List<string> Messages = new List<string>();

        public bool ContinueOnError { get { return false; } }
        public int LineNumberOfTaskNode { get { return 0; } }
        public int ColumnNumberOfTaskNode { get { return 0; } }
        public string ProjectFileOfTaskNode { get { return "test.proj"; } }
        public void LogErrorEvent(BuildErrorEventArgs e) { Errors.Add(e.File + ": " + e.Message); }
        public void LogWarningEvent(BuildWarningEventArgs e) { Warnings.Add(e.File + ": " + e.Message); }
        public void LogMessageEvent(BuildMessageEventArgs e) { Messages.Add(e.Message); }
        public void LogCustomEvent(CustomBuildEventArgs e) { }
        /// <summary>Builds a referenced project the way its Build target would.</summary>
        public Func<string, ITaskItem[]> Build;
        public readonly List<string> Built = new List<string>();
        /// <summary>The target whose outputs the referenced project hands back.</summary>
        public string Target = "Build";

        /// <summary>
        /// Records every project asked for, then hands back the delegate's outputs. With no
        /// delegate or a null result it returns false, as a failed build would.
        /// </summary>
        public bool BuildProjectFile(string projectFileName, string[] targetNames, IDictionary globalProperties, IDictionary targetOutputs)
        {
            Built.Add(projectFileName);
            ITaskItem[] outputs = Build == null ? null : Build(projectFileName);
            if (outputs == null)
                return false;
            // Outputs are keyed by the Target name, so a test can make them arrive under a target
            // other than Build.
            targetOutputs[Target] = outputs;
            return true;
        }
    }

    // One class: the tasks share the ASL layer's start count and the host's settings folder.
    public class BuildTasksTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own folder, deleted with
        /// everything in it by Dispose.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "cwtasks-" + Guid.NewGuid().ToString("N"));
        readonly string config;

        public BuildTasksTests()
        {
            Directory.CreateDirectory(dir);
            config = Path.Combine(dir, "config");
            Directory.CreateDirectory(config);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        CW NewCW(Engine engine, string target, params string[] sources)
        {
            List<ITaskItem> items = new List<ITaskItem>();
            foreach (string s in sources)
                items.Add(new TaskItem(s));
            // The project, its output and its FileList.xml all live in the test folder.
            // RedirectionFile names that same folder, which is where a .red file is looked for.
            return new CW
            {
                BuildEngine = engine,
                Sources = items.ToArray(),
                ProjectName = Path.Combine(dir, "App.cwproj"),
                TargetName = target,
                RedirectionFile = dir,
                ConfigDir = config,
            };
        }

        [Fact]
        public void CWMakesTheProjectWrittenFromItsInputsAndCWCleanRemovesTheOutput()
        {
            File.WriteAllText(Path.Combine(dir, "app.clw"), "  PROGRAM\n  CODE\n");
            Engine engine = new Engine();
            CW cw = NewCW(engine, "App", "app.clw");
            // A bare name becomes 'on', and NAME=>value gives the value, so TRACE;LEVEL=>2 yields
            // DEFINE TRACE on and DEFINE LEVEL 2.
            cw.Defines = "TRACE;LEVEL=>2";
            cw.CheckIndex = "true";

            Assert.True(cw.Execute(), string.Join("\n", engine.Errors));
            string exe = Path.Combine(dir, "App.exe");
            Assert.Equal(exe, cw.OutputFile);
            // The output is the tab-separated project text, so it can be read back as plain text.
            string made = File.ReadAllText(exe);
            Assert.Contains("dest\tEXE", made);
            Assert.Contains("pragma\tCHECK\tindex\ton", made);
            Assert.Contains("pragma\tDEFINE\tTRACE\ton", made);
            Assert.Contains("pragma\tDEFINE\tLEVEL\t2", made);
            Assert.Contains("compile\tapp.clw", made);
            // Each source compiled is announced with a 'Making' message.
            Assert.Contains(engine.Messages, m => m == "Making app.clw");

            XmlDocument list = new XmlDocument();
            list.Load(Path.Combine(dir, "App.cwproj.FileList.xml"));
            // The list names the output under Created_Files and the source under Opened_Files.
            // CWClean then deletes the created file and leaves the source.
            Assert.Equal(exe, list.SelectSingleNode("/File_List/Created_Files/file/@name").Value);
            Assert.EndsWith("app.clw", list.SelectSingleNode("/File_List/Opened_Files/file/@name").Value);

            Engine cleanEngine = new Engine();
            CWClean clean = new CWClean { BuildEngine = cleanEngine, ProjectName = Path.Combine(dir, "App.cwproj"), ConfigDir = config };
            Assert.True(clean.Execute());
            Assert.False(File.Exists(exe));
            Assert.True(File.Exists(Path.Combine(dir, "app.clw")));
        }

        [Fact]
        public void CWFailsOnAMissingSourceAndNamesIt()
        {
            Engine engine = new Engine();
            CW cw = NewCW(engine, "App", "missing.clw");

            // A missing source makes the task fail, log an error naming the source and write no
            // output.
            Assert.False(cw.Execute());
            Assert.Contains(engine.Errors, e => e.Contains("missing.clw"));
            Assert.False(File.Exists(Path.Combine(dir, "App.exe")));
        }

        [Fact]
        public void CWRejectsASourceListedTwice()
        {
            File.WriteAllText(Path.Combine(dir, "app.clw"), "  PROGRAM\n  CODE\n");
            Engine engine = new Engine();
            // The same source listed twice is an error naming it and saying 'more than once'.
            CW cw = NewCW(engine, "App", "app.clw", "app.clw");

            Assert.False(cw.Execute());
            Assert.Contains(engine.Errors, e => e.Contains("app.clw") && e.Contains("more than once"));
        }

        [Fact]
        public void CWDllTargetHandsBackItsImportLibrary()
        {
            File.WriteAllText(Path.Combine(dir, "lib.clw"), "  MEMBER\n");
            Engine engine = new Engine();
            CW cw = NewCW(engine, "Lib1", "lib.clw");
            // A Library target gives Lib1.dll as OutputFile and Lib1.lib as LibFile, and its
            // project text turns maincode off.
            cw.TargetType = "Library";

            Assert.True(cw.Execute(), string.Join("\n", engine.Errors));
            Assert.Equal(Path.Combine(dir, "Lib1.dll"), cw.OutputFile);
            Assert.Equal(Path.Combine(dir, "Lib1.lib"), cw.LibFile);
            Assert.Contains("pragma\tDEFINE\tmaincode\toff", File.ReadAllText(cw.OutputFile));
        }

        [Fact]
        public void CWBuildsAReferencedProjectFirstLinksItsLibraryAndCopiesItsDll()
        {
            string libDir = Path.Combine(dir, "lib");
            Directory.CreateDirectory(libDir);
            File.WriteAllText(Path.Combine(libDir, "util.clw"), "  MEMBER\n");
            File.WriteAllText(Path.Combine(dir, "app.clw"), "  PROGRAM\n  CODE\n");
            Engine engine = new Engine();
            // The host builds the reference by running a nested CW as a library into libDir. It
            // hands back the dll and lib, or null if that build fails.
            engine.Build = delegate(string project)
            {
                CW lib = new CW { BuildEngine = engine, Sources = new ITaskItem[] { new TaskItem("util.clw") }, ProjectName = project,
                    TargetName = "Util", TargetType = "Library", RedirectionFile = libDir, ConfigDir = config };
                return lib.Execute() ? new ITaskItem[] { new TaskItem(lib.OutputFile), new TaskItem(lib.LibFile) } : null;
            };
            CW cw = NewCW(engine, "App", "app.clw");
            cw.References = new ITaskItem[] { new TaskItem(Path.Combine(libDir, "Util.cwproj")) };

            Assert.True(cw.Execute(), string.Join("\n", engine.Errors));
            // The reference is built exactly once, its import library is linked by full path, and
            // its dll is copied next to the app's output.
            Assert.Equal(new[] { Path.Combine(libDir, "Util.cwproj") }, engine.Built);
            Assert.Contains("link\t" + Path.Combine(libDir, "Util.lib"), File.ReadAllText(cw.OutputFile));
            Assert.True(File.Exists(Path.Combine(dir, "Util.dll")));
        }

        [Fact]
        public void CWLinksAReferencesOutputNameFromALaterGroupAndBuildsWhenItHandsBackNoBuildOutput()
        {
            File.WriteAllText(Path.Combine(dir, "app.clw"), "  PROGRAM\n  CODE\n");
            string util = Path.Combine(dir, "Util.cwproj");
            File.WriteAllText(util, "<Project><PropertyGroup><Configuration>Debug</Configuration></PropertyGroup>" +
                "<PropertyGroup><OutputName>UtilLib</OutputName></PropertyGroup></Project>");
            Engine engine = new Engine();
            CW cw = NewCW(engine, "App", "app.clw");
            // With NoDependency set and no Build delegate, the link name still comes from the
            // reference's project file: OutputName in the second property group gives UtilLib.lib.
            cw.NoDependency = "true";
            cw.References = new ITaskItem[] { new TaskItem(util) };

            Assert.True(cw.Execute(), string.Join("\n", engine.Errors));
            Assert.Contains("link\tUtilLib.lib", File.ReadAllText(cw.OutputFile));

            // built first, its outputs under another target than Build, its references always copied
            engine = new Engine { Target = "Make", Build = p => new ITaskItem[] { new TaskItem(Path.Combine(dir, "Util.dll")), new TaskItem(Path.Combine(dir, "Util.lib")) } };
            cw = NewCW(engine, "App", "app.clw");
            cw.References = new ITaskItem[] { new TaskItem(util, new Dictionary<string, string> { { "CopyReferencesToOutputDirectory", "Always" } }) };

            Assert.True(cw.Execute(), string.Join("\n", engine.Errors));
            // The build still succeeds and the reference was built once, even though its outputs
            // come under Make and none under Build.
            Assert.Equal(new[] { util }, engine.Built);
        }

        [Fact]
        public void CWDllTargetWithoutAProjectNameHandsBackItsImportLibraryFromTheCurrentFolder()
        {
            File.WriteAllText(Path.Combine(dir, "lib.clw"), "  MEMBER\n");
            Engine engine = new Engine();
            CW cw = new CW { BuildEngine = engine, Sources = new ITaskItem[] { new TaskItem("lib.clw") }, TargetName = "Lib1", TargetType = "Library", RedirectionFile = dir, ConfigDir = config };
            // The current folder is process-wide, so it is changed only around Execute and put
            // back in finally. With no ProjectName, LibFile is expected in that folder.
            string cwd = Environment.CurrentDirectory;
            Environment.CurrentDirectory = dir;
            try
            {
                Assert.True(cw.Execute(), string.Join("\n", engine.Errors));
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
            Assert.Equal(Path.Combine(dir, "Lib1.lib"), cw.LibFile);
        }

        [Fact]
        public void CWCleanWithoutAFileListOnlyWarns()
        {
            Engine engine = new Engine();
            CWClean clean = new CWClean { BuildEngine = engine, ProjectName = Path.Combine(dir, "Never.cwproj"), ConfigDir = config };

            // With no file list to read, CWClean still succeeds and warns, naming the list it
            // looked for.
            Assert.True(clean.Execute());
            Assert.Contains(engine.Warnings, w => w.Contains("Never.cwproj.FileList.xml"));
        }

        [Fact]
        public void RedirectionResolvesThroughTheActiveSection()
        {
            // Common holds general rules and Debug an .exe rule of its own. The .clw rule lists
            // src then '.', separated by ';'.
            File.WriteAllText(Path.Combine(dir, "Clarion100.red"),
                "-- test redirection\r\n[Common]\r\n*.exe = bin\r\n*.clw = src;.\r\n[Debug]\r\n*.exe = bin\\debug\r\n");
            Directory.CreateDirectory(Path.Combine(dir, "src"));
            File.WriteAllText(Path.Combine(dir, "src", "main.clw"), "");
            Engine engine = new Engine();

            Redirection create = new Redirection { BuildEngine = engine, RedirectionDirectory = dir, File = "app", FileType = "Exe", Sections = "Debug", ForOpen = false, ConfigDir = config };
            Assert.True(create.Execute());
            // With Debug named in Sections, creating app as an Exe resolves through Debug's
            // bin\debug rather than Common's bin. The backslash in the rule becomes a path
            // separator.
            Assert.Equal(Path.Combine(dir, "bin", "debug"), create.OutputPath);

            Redirection open = new Redirection { BuildEngine = engine, RedirectionDirectory = dir, File = "main.clw", DirectoryOnly = false, ConfigDir = config };
            Assert.True(open.Execute());
            // For opening, the .clw folders are searched, and main.clw is found in src.
            Assert.Equal(Path.Combine(dir, "src", "main.clw"), open.OutputPath);

            Redirection missing = new Redirection { BuildEngine = engine, RedirectionDirectory = dir, File = "other.clw", ConfigDir = config };
            Assert.True(missing.Execute());
            // A file found in none of the folders still succeeds, with an empty OutputPath.
            Assert.Equal(string.Empty, missing.OutputPath);
        }

        [Fact]
        public void CWReportsAMalformedRedirectionFileAgainstIt()
        {
            string red = Path.Combine(dir, "Clarion100.red");
            File.WriteAllText(red, "[Common]\r\nno rule here\r\n");
            File.WriteAllText(Path.Combine(dir, "app.clw"), "");
            Engine engine = new Engine();

            Assert.False(NewCW(engine, "App", "app.clw").Execute());
            // A line that is not a rule makes CW fail with an error filed against the .red file,
            // so the message starts with that path and a colon.
            Assert.Contains(engine.Errors, e => e.StartsWith(red + ":"));
        }
    }
}
