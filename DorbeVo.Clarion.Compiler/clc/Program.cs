using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;

namespace ClarionCompiler
{
    /// <summary>
    /// The command-line compiler: expands @response files, hands the arguments to
    /// Compiler.CompileFilesAndSources and returns 0 when an output was made without errors.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            List<string> list;
            try
            {
                list = ExpandResponseFiles(args);
            }
            catch (IOException ex)
            {
                Console.Error.WriteLine("clc: " + ex.Message);
                return 1;
            }
            bool bHelp = list.Count == 1 && (list[0] == "/?" ||
                list[0].Equals("/help", StringComparison.OrdinalIgnoreCase));
            CompilerResults results = new Compiler().CompileFilesAndSources(list.ToArray(), null, true, false);
            if (bHelp)
                return 0;
            if (results == null || results.Errors.HasErrors || string.IsNullOrEmpty(results.PathToAssembly) ||
                !File.Exists(results.PathToAssembly))
                return 1;
            return 0;
        }

        /// <summary>
        /// Replaces each @file argument by the arguments the file holds: one a line, blank lines
        /// and lines starting with # skipped. A response file may name another.
        /// </summary>
        static List<string> ExpandResponseFiles(IEnumerable<string> args)
        {
            List<string> res = new List<string>();
            foreach (string arg in args)
            {
                if (arg.Length > 1 && arg[0] == '@')
                {
                    List<string> lines = new List<string>();
                    foreach (string line in File.ReadAllLines(arg.Substring(1)))
                    {
                        string s = line.Trim();
                        if (s.Length > 0 && s[0] != '#')
                            lines.Add(s);
                    }
                    res.AddRange(ExpandResponseFiles(lines));
                }
                else
                {
                    res.Add(arg);
                }
            }
            return res;
        }
    }
}
