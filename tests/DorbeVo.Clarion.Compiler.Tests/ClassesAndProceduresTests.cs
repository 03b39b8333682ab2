using Xunit;

namespace DorbeVo.Clarion.Compiler.Tests
{
    /// <summary>
    /// Procedures and classes compiled by clc and run: the faults found in their code paths.
    /// </summary>
    public partial class CompileAndRunTests
    {
        [Fact]
        public void OmittedByParameterPosition()
        {
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Opt  PROCEDURE(<LONG a>, <LONG b>),STRING
  END
  CODE
  System.Console.WriteLine(Opt(1) & Opt(, 2))

Opt PROCEDURE(<LONG a>, <LONG b>)
  CODE
  IF OMITTED(2) THEN RETURN 'b'.
  RETURN 'a'
");
            Assert.Equal("ba\n", output);
        }
    }
}
