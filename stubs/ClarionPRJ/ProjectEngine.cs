// Stands in for the native project engine of the Win32 build (the make that drives the native
// compiler and linker from a project text, with its project and applet objects), a host program
// that is not in the tree. It reads the project text, looks up every source, referenced project
// and link file through the redirection file, reports each step through the callback, and writes
// the result file (and the import library of a DLL) as a text listing of what it was asked to
// build. Nothing is compiled: the make fails when a source or referenced project is missing or
// the project text cannot be read, and is canceled when the callback asks to stop.
using System;
using System.IO;
using Clarion.Core.Redirection;

namespace __Clarion
{
    /// <summary>The native project engine's objects; the wrapper's pointers to them stay null.</summary>
    public struct IApplet { }

    public struct IProject { }

    public struct IProjectFile { }

    public struct IProjectFiles { }
}

namespace Clarion.PRJ
{
    public static class Maker
    {
        /// <summary>
        /// Makes the project text. redDir is the folder of the redirection file, sections its
        /// active sections; with makeReferences set, referenced projects are made first.
        /// </summary>
        public static MakeResult Make(string project, string projectName, IPrjCallBack cb, string version,
            string redDir, string sections, bool makeReferences)
        {
            RedirectionFile red = RedirectionFile.GetRedirectionFile(string.IsNullOrEmpty(redDir) ? "." : redDir, version, true, true);
            if (!string.IsNullOrEmpty(sections))
                red.ActiveSection = sections;
            string baseDir = Path.GetDirectoryName(projectName);
            if (string.IsNullOrEmpty(baseDir))
                baseDir = ".";
            return Make(project, projectName, baseDir, cb, red, makeReferences);
        }

        private static string Extension(DestTypeEnum dest)
        {
            switch (dest)
            {
                case DestTypeEnum.DLL:
                    return ".dll";
                case DestTypeEnum.LIB:
                    return ".lib";
                default:
                    return ".exe";
            }
        }

        private static bool NotFound(IPrjCallBack cb, string fileName, bool warning)
        {
            cb.FileNotFound(fileName);
            return cb.Error(new ProjectError(fileName, 0, 0, "File not found: " + fileName, warning));
        }

        private static MakeResult Make(string text, string projectName, string baseDir, IPrjCallBack cb,
            RedirectionFile red, bool makeReferences)
        {
            PRJFile prj = PRJFile.Merge(null, text);
            if (prj == null)
            {
                using (PRJFile bad = new PRJFile())
                {
                    ProjectError pe = bad.AddStringData(text);
                    cb.Error(new ProjectError(projectName, pe.Line, pe.Column, pe.ErrorText, false));
                }
                return MakeResult.Failed;
            }
            using (prj)
            {
                MakeResult result = MakeResult.Made;
                cb.CompilerEvent(new ProjectEvent("Making %V", projectName));

                foreach (string reference in prj.References)
                {
                    string ext = Path.GetExtension(reference).ToLower();
                    if (!makeReferences || (ext != ".prj" && ext != ".pr"))
                        continue;
                    if (!red.Exists(reference, baseDir))
                    {
                        NotFound(cb, reference, false);
                        result |= MakeResult.Failed;
                        continue;
                    }
                    string full = red.OpenName(reference, baseDir);
                    cb.OpeningFile(full);
                    result |= Make(File.ReadAllText(full), full, Path.GetDirectoryName(full), cb, red, makeReferences);
                    if ((result & MakeResult.Canceled) != 0)
                        return result;
                }

                foreach (ProjectCompile pc in prj.ProjectFiles)
                {
                    if (!cb.ShouldContinue())
                        return result | MakeResult.Canceled;
                    if (!red.Exists(pc.FileName, baseDir))
                    {
                        if (!NotFound(cb, pc.FileName, false))
                            return result | MakeResult.Failed | MakeResult.Canceled;
                        result |= MakeResult.Failed;
                        continue;
                    }
                    ProjectNode node = new ProjectNode(pc.FileName, string.Empty);
                    if (!cb.MakingSource(node, true))
                        return result | MakeResult.Canceled;
                    cb.OpeningFile(red.OpenName(pc.FileName, baseDir));
                    cb.CompilerProgress(new ProjectProgress());
                    cb.MakingSource(node, false);
                }
                cb.CompilerFrontFinished();

                foreach (GeneratedFile link in prj.LinkFiles)
                    if (red.Exists(link.Name, baseDir))
                        cb.OpeningFile(red.OpenName(link.Name, baseDir));
                    else
                        NotFound(cb, link.Name, true);
                cb.CompileFinished();

                if ((result & MakeResult.Failed) != 0 || prj.ResultFile.Length == 0)
                    return result;

                string outName = prj.ResultFile;
                if (!outName.EndsWith(Extension(prj.DestType), StringComparison.OrdinalIgnoreCase))
                    outName += Extension(prj.DestType);
                ProjectNode linkNode = new ProjectNode(Path.GetFileName(outName), string.Empty);
                cb.MakingSource(linkNode, true);
                string listing = "-- made by the project engine stand-in from " + projectName + "; nothing was compiled\r\n" + prj.ToString();
                string outFull = red.CreateName(outName, baseDir);
                File.WriteAllText(outFull, listing);
                cb.CreatingFile(outFull);
                if (prj.DestType == DestTypeEnum.DLL)
                {
                    string libFull = red.CreateName(Path.ChangeExtension(Path.GetFileName(outName), ".lib"), baseDir);
                    File.WriteAllText(libFull, listing);
                    cb.CreatingFile(libFull);
                }
                cb.MakingSource(linkNode, false);
                return result;
            }
        }
    }
}
