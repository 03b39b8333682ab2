/*
 * Compiles Clarion programs that use queries and lambdas with clc.exe, runs the prog.exe it makes
 * and compares the console output with the expected text. One test instead builds query AST nodes
 * by hand and checks the method-call text that ToString writes back. WriteQueryOverL and
 * RunQueryOverL share one program over the list L = 4, 1, 5 in m_dir, so each query string can be
 * traced against those values. The compile step must exit with 0 before the program runs.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using ClarionCompiler.AST;
using Xunit;

namespace DorbeVo.Clarion.Compiler.Tests
{
    /// <summary>
    /// Queries (FROM ... SELECT, written back as method calls with lambdas and read again) and
    /// lambdas ([x] -> expr) of grammar/Clarion.y, compiled by clc and run.
    /// </summary>
    public partial class CompileAndRunTests
    {
        [Fact]
        public void QueryOverAListReturnedFromAProcedure()
        {
            // The procedure Big returns the query over its parameter. Of 4, 1, 5 the WHERE keeps 4
            // and 5, ORDERBY ... DESCENDING gives 5, 4, and SELECT multiplies each by 10, so the
            // output is 50 then 40.
            File.WriteAllText(Path.Combine(m_dir, "prog.cln"),
@"  PROGRAM
  USING System.Linq
  MAP
Big  PROCEDURE(System.Collections.Generic.List<LONG> l),System.Collections.Generic.IEnumerable<LONG>
  END
L  System.Collections.Generic.List<LONG>
  CODE
  L = NEW System.Collections.Generic.List<LONG>()
  L.Add(4)
  L.Add(1)
  L.Add(5)
  FOREACH N# IN Big(L)
    System.Console.WriteLine(N#)
  END

Big PROCEDURE(System.Collections.Generic.List<LONG> l)
  CODE
  RETURN FROM x IN l WHERE x > 1 ORDERBY x DESCENDING SELECT x * 10
");
            string output;
            // System.Core.dll is referenced for System.Linq. A nonzero compiler exit code fails
            // the test, with the compiler's output as the message.
            Assert.True(Exec(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "clc.exe"),
                "prog.cln /r:System.Core.dll", m_dir, out output) == 0, output);
            // The program's exit code is not checked; only its output is compared, after Windows
            // line ends are turned into \n so the same expectation holds on either platform.
            Exec(Path.Combine(m_dir, "prog.exe"), "", m_dir, out output);
            Assert.Equal("50\n40\n", output.Replace("\r\n", "\n"));
        }

        /// <summary>Writes prog.cln, a program printing each value of the query over L (4, 1, 5).</summary>
        void WriteQueryOverL(string query)
        {
            // The query goes in parentheses as the FOREACH source, so any query text fits the one
            // template.
            File.WriteAllText(Path.Combine(m_dir, "prog.cln"),
@"  PROGRAM
  USING System.Linq
  MAP
  END
L  System.Collections.Generic.List<LONG>
  CODE
  L = NEW System.Collections.Generic.List<LONG>()
  L.Add(4)
  L.Add(1)
  L.Add(5)
  FOREACH N# IN (" + query + @")
    System.Console.WriteLine(N#)
  END
");
        }

        /// <summary>Compiles and runs the program of WriteQueryOverL.</summary>
        string RunQueryOverL(string query)
        {
            WriteQueryOverL(query);
            string output;
            Assert.True(Exec(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "clc.exe"),
                "prog.cln /r:System.Core.dll", m_dir, out output) == 0, output);
            Exec(Path.Combine(m_dir, "prog.exe"), "", m_dir, out output);
            return output.Replace("\r\n", "\n");
        }

        [Fact]
        public void LetClausesPairTheirValuesWithTheRangeBeforeTheSelect()
        {
            // For x = 4: y = 8, w = 9 and x + w = 13. For x = 1: y = 2, w = 3, giving 4. For x =
            // 5: y = 10, w = 11, giving 16.
            Assert.Equal("13\n4\n16\n", RunQueryOverL("FROM x IN L LET y = x * 2 LET w = y + 1 SELECT x + w"));
            // The WHERE between the LETs drops x = 1, whose y is 2, so only 13 and 16 remain.
            Assert.Equal("13\n16\n", RunQueryOverL("FROM x IN L LET y = x * 2 WHERE y > 2 LET w = y + 1 SELECT x + w"));
            // A LET that the SELECT never uses leaves the values and their order unchanged.
            Assert.Equal("4\n1\n5\n", RunQueryOverL("FROM x IN L LET y = x * 2 SELECT x"));
            // After INTO z the range is x * 10, so z = 40, 10, 50 gives z + (z + 1) = 81, 21, 101.
            Assert.Equal("81\n21\n101\n", RunQueryOverL("FROM x IN L SELECT x * 10 INTO z LET w = z + 1 SELECT z + w"));
        }

        [Fact]
        public void JoinInAnIntoContinuationIsWrittenBackWithoutACrash()
        {
            // The two continuations are a plain join and a group join (INTO g). Each only has to
            // get through the compiler without an exception.
            foreach (string join in new[] { "JOIN y IN L ON z EQUALS y SELECT z + y", "JOIN y IN L ON z EQUALS y INTO g SELECT z" })
            {
                WriteQueryOverL("FROM x IN L SELECT x * 10 INTO z " + join);
                string clc = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "clc.exe");
                // Under Mono the compiler is started through the mono executable; the Mono.Runtime
                // type exists only on that runtime.
                ProcessStartInfo psi = System.Type.GetType("Mono.Runtime") != null
                    ? new ProcessStartInfo("mono", "\"" + clc + "\" prog.cln /r:System.Core.dll")
                    : new ProcessStartInfo(clc, "prog.cln /r:System.Core.dll");
                psi.UseShellExecute = false;
                // Only standard error is redirected, because that is where the text of an
                // unhandled exception appears. The exit code is not checked.
                psi.RedirectStandardError = true;
                psi.WorkingDirectory = m_dir;
                using (Process p = Process.Start(psi))
                {
                    // Reading the error stream to its end before WaitForExit keeps the child
                    // process from blocking on a full pipe.
                    string errors = p.StandardError.ReadToEnd();
                    p.WaitForExit();
                    Assert.DoesNotContain("Exception", errors);
                }
            }
        }

        [Fact]
        public void FromInAnIntoContinuationIsWrittenBackAgainstTheContinuationName()
        {
            // This builds the into continuation FROM x ... INTO z from AST nodes instead of
            // parsing it.
            ASTQueryFrom x = new ASTQueryFrom();
            x.Type = new ASTQueryType { Id = new CASTType("x", null) };
            ASTQueryBody body = new ASTQueryBody { IntoID = new CASTType("z", null) };
            body.Query = new ASTQuery { From = x };
            // GROUP z BY y: the pair holds the new range y, not the group's element z.
            ASTQuerySelect group = (ASTQuerySelect)System.Activator.CreateInstance(typeof(ASTQuerySelect).Assembly.GetType("ClarionCompiler.AST.ASTQueryGroup"));
            group.Expr = new CASTSimpleReferenceExpr("z", null);
            // Alone after the continuation, with another from queued after it, and before the group.
            foreach (ASTQueryClause after in new ASTQueryClause[] { null, new ASTQueryFrom(), group })
            {
                // The second FROM y IN L follows the continuation. Its SelectMany must take z as
                // the first lambda's parameter, whatever clause follows it in the list.
                ASTQueryFrom y = new ASTQueryFrom { InExpr = new CASTSimpleReferenceExpr("L", null) };
                y.Type = new ASTQueryType { Id = new CASTType("y", null) };
                List<ASTQueryClause> before = new List<ASTQueryClause> { body };
                if (after != null)
                    before.Add(after);
                // The same text is expected for all three lists: the lambda parameters are the
                // continuation name z and the new range y.
                Assert.Equal(".SelectMany([z] -> L, [z, y] -> new {z, y})", y.ToString(before));
            }
        }

        [Fact]
        public void LambdasAssignedToADelegateAndPassedToAProcedure()
        {
            // F(10) = 10 * 2 + 1 = 21. Apply calls the lambda with 7, giving 7 * 7 = 49.
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Twice  PROCEDURE(LONG n),LONG,DELEGATE
Apply  PROCEDURE(Twice f, LONG v),LONG
  END
F  Twice
  CODE
  F = [x] -> x * 2 + 1
  System.Console.WriteLine(F(10) & ' ' & Apply([y] -> y * y, 7))

Apply PROCEDURE(Twice f, LONG v)
  CODE
  RETURN f(v)
");
            Assert.Equal("21 49\n", output);
        }
    }
}
