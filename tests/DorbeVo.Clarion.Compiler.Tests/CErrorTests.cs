/*
 * Exercises the static CError error list directly, without running clc. Each test gets a fresh
 * temporary directory made the current one, and CError.Initialize is called there before any
 * report. Tests report errors at made-up positions and read them back through the counts,
 * GetCompilerResults and the errors.log that LogoutErrors writes into the current directory.
 * Dispose puts the old current directory back before deleting the temporary one.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using Clarion;
using Xunit;

namespace DorbeVo.Clarion.Compiler.Tests
{
    public class CErrorTests : IDisposable
    {
        readonly string m_oldDir = Environment.CurrentDirectory;
        /// <summary>
        /// The GUID in "N" format gives 32 hex digits without hyphens, so each test instance gets
        /// its own directory and its own errors.log.
        /// </summary>
        readonly string m_dir = Path.Combine(Path.GetTempPath(), "clcerr" + Guid.NewGuid().ToString("N"));

        public CErrorTests()
        {
            Directory.CreateDirectory(m_dir);
            // errors.log is written relative to the current directory, so the test can read it
            // from m_dir.
            Environment.CurrentDirectory = m_dir;
            CError.Initialize();
        }

        public void Dispose()
        {
            // Restored first so the directory being deleted is no longer the process's current
            // one.
            Environment.CurrentDirectory = m_oldDir;
            Directory.Delete(m_dir, true);
        }

        static CASTPosition At(int line, int column)
        {
            // The offset is line * 100 + column, so At(7, 3) gives 703 and offsets keep the same
            // order as the line and column they stand for.
            return new CASTPosition(line * 100 + column, 0, line, column, "prog.cln", CASTPragma.Default);
        }

        [Fact]
        public void ReportedErrorsComeBackInSourceOrderWithNumberTextAndPlaceAndGoToTheLog()
        {
            CError.Report(ErrorCode.Error_Already_Defined, At(7, 3), "Total");
            CError.Report(ErrorCode.ERR_FileNotFound, At(2, 1), "inc.cln");
            CError.Report(ErrorCode.ERR_UnresolvableName, At(9, 5), true, "Later");

            Assert.True(CError.HasErrors());
            // Two, not three: the warning is listed in the results but not counted as an error.
            Assert.Equal(2, CError.GetErrorCount());
            CompilerResults res = CError.GetCompilerResults();
            Assert.Equal(3, res.Errors.Count);
            CompilerError first = res.Errors[0];
            Assert.Equal(2, first.Line);
            // The number is "CLA" plus the code padded to five digits, so a code of 75 reads
            // CLA00075.
            Assert.Equal("CLA" + ((int)ErrorCode.ERR_FileNotFound).ToString("D5"), first.ErrorNumber);
            Assert.Equal("Source file 'inc.cln' could not be found.", first.ErrorText);
            Assert.Equal("'Total' is already defined.", res.Errors[1].ErrorText);
            Assert.True(res.Errors[2].IsWarning);

            // The log has one line per listed entry, in the same order as the results, warnings
            // included.
            CError.LogoutErrors(false);
            string[] log = File.ReadAllLines(Path.Combine(m_dir, "errors.log"));
            Assert.Equal(3, log.Length);
            Assert.EndsWith("prog.cln(7,3) : error " + res.Errors[1].ErrorNumber + ": 'Total' is already defined.", log[1]);
            Assert.Contains(": warning CLA", log[2]);
        }

        [Fact]
        public void SecondReportAtOnePlaceIsDroppedUnlessAnErrorReplacesAWarning()
        {
            // A second warning at the same place is dropped: no errors are counted and only one
            // entry is listed.
            CError.Report(ErrorCode.ERR_UnresolvableName, At(4, 2), true, "a");
            CError.Report(ErrorCode.ERR_UnresolvableName, At(4, 2), true, "b");
            Assert.Equal(0, CError.GetErrorCount());
            Assert.Equal(1, CError.GetErrorListCount());

            // An error at a place that holds only a warning replaces it, so the list still has one
            // entry, now an error with the new text.
            CError.Report(ErrorCode.Error_Already_Defined, At(4, 2), "c");
            Assert.Equal(1, CError.GetErrorCount());
            CompilerError e = CError.GetCompilerResults().Errors[0];
            Assert.False(e.IsWarning);
            Assert.Equal("'c' is already defined.", e.ErrorText);

            // A second error at the same place is dropped and the first text stays.
            CError.Report(ErrorCode.Error_Already_Defined, At(4, 2), "d");
            Assert.Equal("'c' is already defined.", CError.GetCompilerResults().Errors[0].ErrorText);
        }

        [Fact]
        public void ForcedWarningsAndSkippedErrorsDoNotCount()
        {
            // The forced warning and the skipped error both leave the error count at 0, and only
            // one of the two reports reaches the list.
            CError.ForceWarning(true);
            CError.Report(ErrorCode.Error_Already_Defined, At(1, 1), "x");
            CError.ForceWarning(false);
            CError.SkipErrors(true);
            CError.Report(ErrorCode.Error_Already_Defined, At(2, 1), "y");
            CError.SkipErrors(false);
            Assert.Equal(0, CError.GetErrorCount());
            Assert.Equal(1, CError.GetErrorListCount());
            Assert.False(CError.HasErrors());
        }

        [Fact]
        public void EveryCodeHasAMessage()
        {
            foreach (ErrorCode code in Enum.GetValues(typeof(ErrorCode)))
                Assert.False(string.IsNullOrEmpty(CError.GetErrMsg(code, "a", "b", "c", "d", "e", "f").Substring(15)), code.ToString());
        }
    }
}
