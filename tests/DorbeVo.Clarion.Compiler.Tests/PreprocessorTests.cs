/*
 * Exercises the compiler's preprocessor on its own: source text is handed to Initialize and tokens
 * are pulled with GetToken. Each test gets a fresh temporary directory for the files it includes
 * and a reset error list, so error counts start from zero. Include pushes a second source whose
 * tokens come first until RemoveLexer returns to the parent. OmitCompile drops or keeps text up to
 * a terminator line, and IncludeEquates brings in the standard equates file. ReadToEof collects
 * tokens and Names turns them into one string for the assertions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Clarion;
using ClarionCompiler;
using ClarionCompiler.AST;
using Xunit;

namespace DorbeVo.Clarion.Compiler.Tests
{
    public class PreprocessorTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives the GUID as 32 hex digits with no dashes, so each test instance
        /// gets a directory name of its own.
        /// </summary>
        readonly string m_dir = Path.Combine(Path.GetTempPath(), "clcpre" + Guid.NewGuid().ToString("N"));

        public PreprocessorTests()
        {
            Directory.CreateDirectory(m_dir);
            // CError keeps its state between calls; resetting it here means the single error
            // counted in MissingIncludeIsReportedAndNothingIsPushed comes from that test alone.
            CError.Initialize();
        }

        public void Dispose()
        {
            // The recursive delete also removes any include files a test wrote into the directory.
            Directory.Delete(m_dir, true);
        }

        static PreProccesor NewPreprocessor()
        {
            // The preprocessor gets an empty compile unit and module, nulls, empty collections and
            // false; the tests supply all their source through Initialize or Include.
            return new PreProccesor(new CASTCompileUnit(), new CASTModule(), null, null, new ArrayList(), new Hashtable(), new Hashtable(), false);
        }

        static List<CTokenInfo> ReadToEof(PreProccesor pre)
        {
            List<CTokenInfo> res = new List<CTokenInfo>();
            CTokenInfo t;
            // The loop ends once EOF has been added or 200 tokens are kept, so a source that never
            // reaches EOF fails an assertion instead of looping forever; line breaks are left out
            // of the result.
            do
            {
                t = new CTokenInfo(pre.GetToken());
                if (t.Kind != LexemEnum.LINEBREAK)
                    res.Add(t);
            } while (t.Kind != LexemEnum.EOF && res.Count < 200);
            return res;
        }

        static string Names(List<CTokenInfo> tokens)
        {
            List<string> s = new List<string>();
            foreach (CTokenInfo t in tokens)
                s.Add(t.ID != null && (t.Kind == LexemEnum.ID || t.Kind == LexemEnum.LABEL) ? t.ID.Name : t.Kind.ToString());
            return string.Join(" ", s);
        }

        [Fact]
        public void IncludedFileIsReadAndTheParentGoesOnAfterIt()
        {
            string inc = Path.Combine(m_dir, "inc.cln");
            File.WriteAllText(inc, "  b = 2\r\n");
            PreProccesor pre = NewPreprocessor();
            pre.Initialize("main.cln", "  a = 1\r\n  c = 3\r\n", null, null, null, null, 0, 1);
            Assert.True(pre.FileOpened);
            // Only "a" is read from the parent before the include, so after RemoveLexer the parent
            // resumes at "=".
            Assert.Equal("a", pre.GetToken().ID.Name);

            // The included file's tokens come next, ending in its own EOF, and each carries the
            // included path as File.
            Assert.True(pre.Include(new CASTPosition(), inc, null, null, false, false, 1));
            List<CTokenInfo> included = ReadToEof(pre);
            Assert.Equal("b EQ INT EOF", Names(included));
            Assert.Equal(inc, included[0].File);

            // Popping the included lexer brings back the parent at the point where it stopped,
            // giving "= 1", then "c = 3" and the parent's EOF.
            pre.RemoveLexer();
            Assert.Equal("EQ INT c EQ INT EOF", Names(ReadToEof(pre)));
        }

        [Fact]
        public void MissingIncludeIsReportedAndNothingIsPushed()
        {
            PreProccesor pre = NewPreprocessor();
            pre.Initialize("main.cln", "  a = 1\r\n", null, null, null, null, 0, 1);
            // A file that is not there makes Include return false and log one error naming it; no
            // lexer is pushed, so main.cln still yields all of its tokens.
            Assert.False(pre.Include(new CASTPosition(), Path.Combine(m_dir, "nothere.cln"), null, null, false, false, 1));
            Assert.Equal(1, CError.GetErrorCount());
            Assert.Contains("nothere.cln", CError.GetCompilerResults().Errors[0].ErrorText);
            Assert.Equal("a EQ INT EOF", Names(ReadToEof(pre)));
        }

        [Fact]
        public void OmitSkipsToTheTerminatorAndCompileKeepsTheText()
        {
            PreProccesor pre = NewPreprocessor();
            pre.Initialize("main.cln", "  a = 1\r\n  b = 2\r\n**END**\r\n  c = 3\r\n", null, null, null, null, 0, 1);
            Assert.Equal("a", pre.GetToken().ID.Name);
            // Together with the token read above, this consumes "a", "=" and "1", leaving the
            // lexer before the line "b = 2".
            pre.GetToken(); pre.GetToken();
            // With true the text up to the "**END**" line is dropped along with that line, so only
            // "c = 3" follows.
            Assert.True(pre.OmitCompile("**END**", true, new CASTRegion()));
            Assert.Equal("c EQ INT EOF", Names(ReadToEof(pre)));

            pre = NewPreprocessor();
            pre.Initialize("main.cln", "  a = 1\r\n  b = 2\r\n**END**\r\n  c = 3\r\n", null, null, null, null, 0, 1);
            pre.GetToken(); pre.GetToken(); pre.GetToken();
            // With false the text is kept and only the terminator line goes, so "b = 2" and "c =
            // 3" both arrive.
            Assert.True(pre.OmitCompile("**END**", false, new CASTRegion()));
            Assert.Equal("b EQ INT c EQ INT EOF", Names(ReadToEof(pre)));

            // The source has been read to its end, so this terminator is never found and
            // OmitCompile returns false.
            Assert.False(pre.OmitCompile("**NONE**", true, new CASTRegion()));
        }

        [Fact]
        public void StandardEquatesFileIsFoundBesideTheCompiler()
        {
            PreProccesor pre = NewPreprocessor();
            pre.Initialize("main.cln", "  PROGRAM\r\n  a = 1\r\n", null, null, null, null, 0, 1);
            Assert.Equal(LexemEnum.PROGRAM, pre.GetToken().Kind);
            // IncludeEquates is called right after the PROGRAM token and finds the equates file
            // without being given a path; its first tokens are the label BUTTON:Ok and EQUATE, and
            // EVENT:Accepted is among its labels.
            pre.IncludeEquates(new CASTPosition());
            Assert.Empty(CError.GetCompilerResults().Errors);
            List<CTokenInfo> t = ReadToEof(pre);
            Assert.Equal("BUTTON:Ok", t[0].ID.Name);
            Assert.Equal(LexemEnum.EQUATE, t[1].Kind);
            Assert.Contains(t, x => x.Kind == LexemEnum.LABEL && x.ID.Name == "EVENT:Accepted");
        }
    }
}
