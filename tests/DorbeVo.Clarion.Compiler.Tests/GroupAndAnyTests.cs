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
