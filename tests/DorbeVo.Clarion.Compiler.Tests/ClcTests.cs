/*
 * Runs clc.exe from the test output directory in a fresh temporary directory and checks its help
 * text, a response file holding an unknown switch, and a missing source file. Run quotes each
 * argument and hands the work to CompileAndRunTests.Exec with the temporary directory as the
 * working directory. Relative names such as opts.rsp, missing.cln, errors.log and prog.exe
 * therefore resolve inside that directory.
 */
using System;
using System.IO;
using Xunit;

namespace DorbeVo.Clarion.Compiler.Tests
{
    /// <summary>The command-line start, run as its README line says (mono clc.exe ...).</summary>
    public class ClcTests : IDisposable
    {
        readonly string m_dir = Path.Combine(Path.GetTempPath(), "clc" + Guid.NewGuid().ToString("N"));

        public ClcTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        int Run(out string output, params string[] args)
        {
            string clc = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "clc.exe");
            // Each argument is wrapped in double quotes, so ("a", "b") becomes "a" "b" on the
            // command line.
            return CompileAndRunTests.Exec(clc, "\"" + string.Join("\" \"", args) + "\"", m_dir, out output);
        }

        [Fact]
        public void HelpIsPrinted()
        {
            string output;
            Assert.Equal(0, Run(out output, "/?"));
            Assert.Contains("CLC <infiles> [options]", output);
            Assert.Contains("@<response file>", output);
        }

        [Fact]
        public void UnknownSwitchFromAResponseFileStopsTheCompile()
        {
            // The response file holds a source name, a line starting with # and an unknown switch.
            // The switch alone is enough to end the run with exit code 1.
            File.WriteAllText(Path.Combine(m_dir, "opts.rsp"), "prog.cln\n# comment\n/nosuchswitch\n");
            string output;
            Assert.Equal(1, Run(out output, "@opts.rsp"));
            Assert.Contains("Unknown option or misplaced argument '/nosuchswitch'.", output);
        }

        [Fact]
        public void MissingSourceFileIsReportedAndLogged()
        {
            string output;
            Assert.Equal(1, Run(out output, "missing.cln", "/out:prog"));
            Assert.Contains("Source file 'missing.cln' could not be found.", output);
            Assert.Contains("Source file 'missing.cln' could not be found.", File.ReadAllText(Path.Combine(m_dir, "errors.log")));
            // With /out:prog the output would be prog.exe, and it must not be made.
            Assert.False(File.Exists(Path.Combine(m_dir, "prog.exe")));
        }
    }
}
