using Xunit;

namespace DorbeVo.Clarion.Compiler.Tests
{
    /// <summary>
    /// Untyped variable parameters (*?): the procedure takes the ClaAny the call site builds over
    /// the variable, reads its value and writes back through it.
    /// </summary>
    public partial class CompileAndRunTests
    {
        [Fact]
        public void GroupAssignedToAnAnyKeepsTheValueItHadThen()
        {
            string output = CompileAndRun(
@"  PROGRAM
A  ANY
G  GROUP
F    LONG
H    LONG
   END
  CODE
  G.F = 65
  G.H = 66
  A = G
  G.F = 67
  G = A
  System.Console.WriteLine(G.F & ' ' & G.H)
");
            Assert.Equal("65 66\n", output);
        }

        [Fact]
        public void UntypedReferenceParameterReadAndWrittenBack()
        {
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Show  PROCEDURE(*? v)
  END
N  SIGNED
  CODE
  N = 5
  Show(N)
  System.Console.WriteLine(N)

Show PROCEDURE(*? v)
  CODE
  System.Console.WriteLine(CLIP(v))
  v = 7
");
            Assert.Equal("5\n7\n", output);
        }
    }
}
