/*
 * Compiles Clarion programs that reach less common grammar rules and checks either their run
 * output or the compiler's messages. Tests that expect a failure call Compile, require exit code 1
 * and look for a file position and a message text in the output. The others go through
 * CompileAndRun, except one that writes two source files itself and runs clc.exe and the program
 * directly through Exec.
 */
using System.IO;
using Xunit;

namespace DorbeVo.Clarion.Compiler.Tests
{
    /// <summary>
    /// The misc families of grammar/Clarion.y: PRAGMA with its LINE lines, a GROUP in a report
    /// band, a VIEW with attributes, a NAMESPACE with attributes, a MODULE outside a MAP and YIELD
    /// in the RETURN form, compiled by clc like the programs of CompileAndRunTests.
    /// </summary>
    public partial class CompileAndRunTests
    {
        [Fact]
        public void PragmaLineMapsTheLinesAfterItAndAnUnknownPragmaIsOnlyWarned()
        {
            string output;
            Assert.Equal(1, Compile(
@"  PROGRAM
  PRAGMA('link(foo.dll)')
X  LONG
  CODE
  PRAGMA('line(500, other.cln)')
  X = 1
  ADD(X)
", out output));
            Assert.Contains("prog.cln(2,", output);
            Assert.Contains("The pragma 'link' is not known", output);
            Assert.Contains("other.cln(501,3)", output);
            Assert.Contains("procedure 'ADD'", output);
            Assert.False(File.Exists(Path.Combine(m_dir, "prog.exe")));
        }

        [Fact]
        public void GroupInAReportBandIsPrintedWithItsControls()
        {
            // PREVIEW(PrevQ) receives one entry for the page closed by ENDPAGE. The program prints
            // the entry count and whether the file named in that entry exists.
            string output = CompileAndRun(
@"  PROGRAM
  MAP
PrintIt  PROCEDURE
  END
PrevQ  QUEUE
File     CLASTRING(260)
       END
  CODE
  PrintIt()

PrintIt PROCEDURE
Name  CLASTRING(20)
Rpt  REPORT,AT(1000,1000,6000,9000),THOUS,PREVIEW(PrevQ)
Det    DETAIL,AT(0,0,6000,600),USE(?Det)
Grp      GROUP('Names'),AT(0,0,6000,500),BOXED,USE(?Grp)
           STRING(@s20),AT(100,100),USE(Name)
           LINE,AT(100,400,5000,0)
         END
       END
     END
  CODE
  OPEN(Rpt)
  Name = 'Amy'
  PRINT(Det)
  ENDPAGE(Rpt)
  GET(PrevQ, 1)
  System.Console.WriteLine(RECORDS(PrevQ) & ' ' & System.IO.File.Exists(CLIP(PrevQ.File)))
  CLOSE(Rpt)
");
            Assert.Equal("1 1\n", output);
        }

        [Fact]
        public void ViewWithAnOrderAttributeReadsInThatOrder()
        {
            // Zed is added before Amy, so reading Amy first shows that the VIEW follows its ORDER
            // on PEO:Name rather than the order of adding.
            string output = CompileAndRun(
@"  PROGRAM
People  FILE,DRIVER('TOPSPEED'),CREATE,PRE(PEO),NAME('people.dat')
Record    RECORD
Name        CLASTRING(20)
          END
        END
ByName  VIEW(People),ORDER('PEO:Name')
          PROJECT(PEO:Name)
        END
  CODE
  CREATE(People)
  OPEN(People)
  PEO:Name = 'Zed'
  ADD(People)
  PEO:Name = 'Amy'
  ADD(People)
  OPEN(ByName)
  SET(ByName)
  LOOP
    NEXT(ByName)
    IF ERRORCODE() THEN BREAK.
    System.Console.WriteLine(CLIP(PEO:Name))
  END
  CLOSE(ByName)
  CLOSE(People)
");
            Assert.Equal("Amy\nZed\n", output);
        }

        [Fact]
        public void NamespaceWithAnAttributeHoldsTheProgram()
        {
            // GetType finds Demo.App.Globalprog, so its comparison with NULL prints False.
            string output = CompileAndRun(
@"  PROGRAM
  NAMESPACE Demo.App,PUBLIC
  CODE
  System.Console.WriteLine(System.Type.GetType('Demo.App.Globalprog') &= NULL)
");
            Assert.Equal("False\n", output);
        }

        [Fact]
        public void ClassOfTheProgramPreferredToAnImportedClassOfTheSameName()
        {
            // util.cln declares a Timer in namespace Lib. prog.cln imports both Lib and
            // System.Timers, which has its own Timer, and the expected 7 from Tick shows that
            // Lib's Timer was chosen.
            File.WriteAllText(Path.Combine(m_dir, "util.cln"),
@"  MEMBER('prog.cln')
  NAMESPACE Lib
Timer  CLASS,TYPE,PUBLIC
Tick     PROCEDURE(),LONG
       END
Timer.Tick PROCEDURE()
  CODE
  RETURN 7
");
            File.WriteAllText(Path.Combine(m_dir, "prog.cln"),
@"  PROGRAM
  USING('Lib')
  USING('System.Timers')
  MAP
    MODULE('util.cln')
    END
  END
T  &Timer
  CODE
  T &= NEW Timer
  System.Console.WriteLine(T.Tick())
");
            string output;
            // clc.exe is taken from the test's base directory and compiles both sources in m_dir.
            // A non-zero exit fails the test, with the compiler output as the message.
            Assert.True(Exec(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "clc.exe"),
                "prog.cln util.cln", m_dir, out output) == 0, output);
            Exec(Path.Combine(m_dir, "prog.exe"), "", m_dir, out output);
            // Line ends are turned into \n before comparing.
            Assert.Equal("7\n", output.Replace("\r\n", "\n"));
        }

        [Fact]
        public void AssemblyCultureWithoutAValueIsReported()
        {
            string output;
            Assert.Equal(1, Compile("  PROGRAM\n  USING('System.Reflection')\n[assembly: AssemblyCulture()]\n  CODE\n", out output));
            Assert.Contains("prog.cln(3,2)", output);
            Assert.Contains("Culture should always be empty", output);
        }

        [Fact]
        public void CurriedLambdaWithAParameterlessInnerLambdaAndAWrongChainedCall()
        {
            string source =
@"  PROGRAM
  MAP
Five   PROCEDURE(),LONG,DELEGATE
Adder  PROCEDURE(LONG a),Five,DELEGATE
Make   PROCEDURE(),Adder
  END
F  Five
  CODE
  F = Make()(41)
  System.Console.WriteLine(F())

Make PROCEDURE()
G  Adder
  CODE
  G = [a] -> [] -> a + 1
  RETURN G
";
            Assert.Equal("42\n", CompileAndRun(source));
            string output;
            Assert.Equal(1, Compile(source.Replace("Make()(41)", "Make(5)(41)"), out output));
            Assert.Contains("prog.cln(9,7)", output);
            Assert.Contains("cannot be called with these arguments", output);
        }

        [Fact]
        public void ModuleOutsideAMapIsReported()
        {
            string output;
            Assert.Equal(1, Compile("  PROGRAM\n    MODULE('util.cln')\nTwice   PROCEDURE(LONG n),LONG\n    END\n  CODE\n", out output));
            Assert.Contains("prog.cln(2,5)", output);
            Assert.Contains("A MODULE must be inside a MAP.", output);
        }

        [Fact]
        public void YieldInTheReturnFormIsReported()
        {
            string output;
            Assert.Equal(1, Compile(
@"  PROGRAM
  MAP
Nums  PROCEDURE(),System.Collections.Generic.IEnumerable<LONG>
  END
  CODE

Nums PROCEDURE()
  CODE
  YIELD 1
  YIELD RETURN 2
", out output));
            Assert.Contains("prog.cln(10,", output);
            Assert.Contains("YIELD cannot be used in this form here.", output);
        }
    }
}
