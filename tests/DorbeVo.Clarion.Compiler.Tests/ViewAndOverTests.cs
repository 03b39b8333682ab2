using Xunit;

namespace DorbeVo.Clarion.Compiler.Tests
{
    /// <summary>
    /// A VIEW's FILTER read through the driver's evaluator, with the file field it names bound by
    /// BIND(name, variable), compiled by clc like the programs of CompileAndRunTests.
    /// </summary>
    public partial class CompileAndRunTests
    {
        [Fact]
        public void ViewFilterKeepsTheRowsItsBoundFieldSelects()
        {
            string output = CompileAndRun(
@"  PROGRAM
People  FILE,DRIVER('TOPSPEED'),CREATE,PRE(PEO),NAME('people.dat')
Record    RECORD
Name        CLASTRING(20)
Age         SIGNED
          END
        END
Old     VIEW(People),FILTER('PEO:Age > 30')
        END
  CODE
  CREATE(People)
  OPEN(People)
  PEO:Name = 'Zed'
  PEO:Age = 50
  ADD(People)
  PEO:Name = 'Amy'
  PEO:Age = 20
  ADD(People)
  BIND('PEO:Age', PEO:Age)
  OPEN(Old)
  SET(Old)
  LOOP
    NEXT(Old)
    IF ERRORCODE() THEN BREAK.
    System.Console.WriteLine(CLIP(PEO:Name) & ' ' & PEO:Age)
  END
  CLOSE(Old)
  CLOSE(People)
");
            Assert.Equal("Zed 50\n", output);
        }
    }
}
