using Xunit;

namespace DorbeVo.Clarion.Compiler.Tests
{
    /// <summary>
    /// Control structures declared in the PROGRAM's own data: a REPORT printed from the main
    /// code, and WINDOW structures (global and local) in programs that run their other code.
    /// </summary>
    public partial class CompileAndRunTests
    {
        [Fact]
        public void GlobalReportPrintedToAPage()
        {
            string output = CompileAndRun(
@"  PROGRAM
PrevQ  QUEUE
File     CLASTRING(260)
       END
Name  CLASTRING(20)
Rpt  REPORT,AT(1000,1000,6000,9000),THOUS,PREVIEW(PrevQ)
Det    DETAIL,AT(0,0,6000,300),USE(?Det)
         STRING(@s20),AT(0,0),USE(Name)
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
        public void ProgramWithWindowStructuresRunsItsOtherCode()
        {
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Count  PROCEDURE
  END
Name  CLASTRING(20)
W WINDOW('Greeting'),AT(0,0,200,100)
    PROMPT('Name:'),AT(10,10),USE(?P)
    ENTRY(@s20),AT(50,10),USE(Name)
    BUTTON('OK'),AT(10,40),USE(?Ok)
  END
  CODE
  Name = 'Amy'
  Count()

Count PROCEDURE
N  LONG
W2 WINDOW('Count'),AT(0,0,100,50)
    ENTRY(@n5),AT(10,10),USE(N)
  END
  CODE
  N = 7
  System.Console.WriteLine(CLIP(Name) & ' ' & N)
");
            Assert.Equal("Amy 7\n", output);
        }
    }
}
