/*
 * Holds the shared harness of the partial CompileAndRunTests class together with its tests of
 * whole programs. Each instance makes a fresh temporary directory and copies the
 * DorbeVo.Clarion.*.dll assemblies into it, so prog.exe built there finds them beside itself when
 * run. Compile writes the source to prog.cln and runs clc.exe from the test output directory, with
 * the temporary directory as the working directory. CompileAndRun asserts that the compile
 * succeeded, runs prog.exe and returns its standard output with CRLF turned into \n. Exec starts a
 * program through mono when the tests run on Mono and directly otherwise; ClcTests reuses it.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace DorbeVo.Clarion.Compiler.Tests
{
    /// <summary>
    /// Programs of the language compiled by clc through the parser tables (grammar/Clarion.y) and
    /// run under Mono: one per construct family, and the two ways a compile fails.
    /// </summary>
    public partial class CompileAndRunTests : IDisposable
    {
        /// <summary>
        /// A unique directory per test instance, so prog.cln, prog.exe and any data files of one
        /// test never meet another's.
        /// </summary>
        readonly string m_dir = Path.Combine(Path.GetTempPath(), "cla" + Guid.NewGuid().ToString("N"));

        public CompileAndRunTests()
        {
            Directory.CreateDirectory(m_dir);
            // Copied beside the programs compiled here so that prog.exe can load the runtime
            // assemblies from its own directory.
            foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "DorbeVo.Clarion.*.dll"))
                File.Copy(dll, Path.Combine(m_dir, Path.GetFileName(dll)));
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        internal static int Exec(string exe, string args, string dir, out string output)
        {
            // Type.GetType("Mono.Runtime") is non-null only under Mono. There, the quoted exe path
            // becomes mono's first argument, followed by the unchanged args.
            ProcessStartInfo psi = Type.GetType("Mono.Runtime") != null
                ? new ProcessStartInfo("mono", "\"" + exe + "\" " + args)
                : new ProcessStartInfo(exe, args);
            // Redirecting output requires UseShellExecute to be false. Only standard output is
            // captured; standard error is not redirected.
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.WorkingDirectory = dir;
            using (Process p = Process.Start(psi))
            {
                // Output is read to the end before WaitForExit, so a child that fills the pipe
                // buffer cannot block while the test waits for it to exit.
                output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        /// <summary>Compiles prog.cln with clc; returns clc's exit code and its output.</summary>
        int Compile(string source, out string output)
        {
            File.WriteAllText(Path.Combine(m_dir, "prog.cln"), source);
            return Exec(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "clc.exe"), "prog.cln", m_dir, out output);
        }

        string CompileAndRun(string source)
        {
            string output;
            // If the compile fails, clc's output becomes the assertion message.
            Assert.True(Compile(source, out output) == 0, output);
            // The program's exit code is ignored, and output is overwritten with the program's own
            // output.
            Exec(Path.Combine(m_dir, "prog.exe"), "", m_dir, out output);
            return output.Replace("\r\n", "\n");
        }

        [Fact]
        public void ProgramWithMapProceduresArithmeticAndStringBuiltIns()
        {
            // Traced: Add(2, 3) sets T = 5 through the routine Sum, so X = 20 and R = 2.5.
            // UPPER(S) keeps the CLASTRING's 10 characters, giving "ABC" and 7 spaces before the
            // separator. LEN(CLIP(S)) is 3, and A[2] = 21.
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Add   PROCEDURE(LONG a, LONG b),LONG
Show  PROCEDURE(STRING s)
  END
X  LONG
R  REAL
S  CLASTRING(10)
A  LONG,DIM(3)
  CODE
  X = Add(2, 3) * 4
  R = X / 8
  S = 'abc'
  A[2] = X + 1
  Show(X & ' ' & R & ' ' & UPPER(S) & ' ' & LEN(CLIP(S)) & ' ' & SUB('abcdef', 2, 3) & ' ' & A[2])

Add PROCEDURE(LONG a, LONG b)
T  LONG
  CODE
  DO Sum
  RETURN T

Sum ROUTINE
  T = a + b

Show PROCEDURE(STRING s)
  CODE
  System.Console.WriteLine(s)
");
            // .NET strings and arrays are indexed from 0 (SUB of a string literal, DIM), a
            // CLASTRING keeps its length.
            Assert.Equal("20 2.5 ABC        3 cde 21\n", output);
        }

        [Fact]
        public void PrototypeInAProcedureLocalMapIsCalled()
        {
            // Inner is prototyped only in Outer's own MAP and still resolves: 4 * 2 = 8.
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Outer  PROCEDURE
  END
  CODE
  Outer()

Outer  PROCEDURE
  MAP
Inner    PROCEDURE(LONG n),LONG
  END
  CODE
  System.Console.WriteLine(Inner(4))

Inner  PROCEDURE(LONG n)
  CODE
  RETURN n * 2
");
            Assert.Equal("8\n", output);
        }

        [Fact]
        public void IfCaseAndLoopStatements()
        {
            // Traced: I = 1 and 2 add 1 each, I = 3 adds 10, I = 4 adds 100, I = 5 and 6 add 1000
            // each, and I = 7 adds 10000, giving 12112. LOOP 2 TIMES brings T to 212112. The first
            // pass of the bare LOOP takes it to 212111, which is below 212113, so BREAK leaves at
            // once.
            string output = CompileAndRun(
@"  PROGRAM
I  LONG
T  LONG
  CODE
  LOOP I = 1 TO 7
    IF I < 3
      T += 1
    ELSIF I = 3
      T += 10
    ELSE
      CASE I
      OF 4
        T += 100
      OF 5 TO 6
        T += 1000
      ELSE
        T += 10000
      END
    END
  END
  LOOP 2 TIMES
    T += 100000
  END
  LOOP
    T -= 1
    IF T < 212113 THEN BREAK.
  END
  System.Console.WriteLine(T)
");
            Assert.Equal("212111\n", output);
        }

        [Fact]
        public void ClassWithMethods()
        {
            // C is a Doubler. The two Add calls set Value to 12, and the virtual Get runs
            // Doubler.Get, which doubles PARENT.Get() to 24.
            string output = CompileAndRun(
@"  PROGRAM
Counter  CLASS,TYPE
Value      LONG
Add        PROCEDURE(LONG n)
Get        PROCEDURE(),LONG,VIRTUAL
         END
Doubler  CLASS(Counter),TYPE
Get        PROCEDURE(),LONG,VIRTUAL
         END
C  Doubler()
  CODE
  C.Add(5)
  C.Add(7)
  System.Console.WriteLine(C.Get())

Counter.Add PROCEDURE(LONG n)
  CODE
  SELF.Value += n

Counter.Get PROCEDURE()
  CODE
  RETURN SELF.Value

Doubler.Get PROCEDURE()
  CODE
  RETURN PARENT.Get() * 2
");
            Assert.Equal("24\n", output);
        }

        [Fact]
        public void InternalDelegateWithAnAttributeInAClass()
        {
            // Fn is a DELEGATE,INTERNAL prototype carrying an attribute from the namespace brought
            // in by USING. It is never called; the program only has to compile with it and still
            // run Dbl.
            string output = CompileAndRun(
@"  PROGRAM
  USING('System.ComponentModel')
Box  CLASS,TYPE
[Description('fn')]
Fn     PROCEDURE(LONG n),LONG,DELEGATE,INTERNAL
Dbl    PROCEDURE(LONG n),LONG
     END
B  &Box
  CODE
  B &= NEW Box
  System.Console.WriteLine(B.Dbl(4))

Box.Dbl PROCEDURE(LONG n)
  CODE
  RETURN n * 2
");
            Assert.Equal("8\n", output);
        }

        [Fact]
        public void QueueSortedAndReadBack()
        {
            // Added as Carl, Anna, Bert and read back in Name order after SORT. CLIP removes the
            // padding of the five-character Name.
            string output = CompileAndRun(
@"  PROGRAM
Q  QUEUE
Name  CLASTRING(5)
Age   LONG
   END
I  LONG
  CODE
  Q.Name = 'Carl'
  Q.Age = 40
  ADD(Q)
  Q.Name = 'Anna'
  Q.Age = 30
  ADD(Q)
  Q.Name = 'Bert'
  Q.Age = 35
  ADD(Q)
  SORT(Q, Q.Name)
  LOOP I = 1 TO RECORDS(Q)
    GET(Q, I)
    System.Console.WriteLine(CLIP(Q.Name) & ' ' & Q.Age)
  END
");
            Assert.Equal("Anna 30\nBert 35\nCarl 40\n", output);
        }

        [Fact]
        public void FileWrittenAndReadBackInKeyOrder()
        {
            // Records are added as Zed then Amy. After CLOSE and OPEN, SET on the ByName key reads
            // Amy first, and the loop ends when NEXT sets ERRORCODE past the last record.
            // people.dat lands in the working directory m_dir.
            string output = CompileAndRun(
@"  PROGRAM
People  FILE,DRIVER('TOPSPEED'),CREATE,PRE(PEO),NAME('people.dat')
ByName    KEY(PEO:Name),DUP,NOCASE
Record    RECORD
Name        CLASTRING(20)
Age         SIGNED
          END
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
  CLOSE(People)
  OPEN(People)
  SET(PEO:ByName)
  LOOP
    NEXT(People)
    IF ERRORCODE() THEN BREAK.
    System.Console.WriteLine(CLIP(PEO:Name) & ' ' & PEO:Age)
  END
  CLOSE(People)
");
            Assert.Equal("Amy 20\nZed 50\n", output);
            Assert.True(File.Exists(Path.Combine(m_dir, "people.dat")));
        }

        [Fact]
        public void ReportPrintedToPages()
        {
            // PREVIEW(PrevQ) sends pages to PrevQ. The three 300-high details fit on one page, so
            // RECORDS gives 1, and the page file named in the first entry exists, printed as 1.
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
I     SIGNED
Rpt  REPORT,AT(1000,1000,6000,9000),THOUS,PREVIEW(PrevQ)
Hdr    HEADER,AT(1000,500,6000,400)
         STRING('People'),AT(0,0),USE(?Title)
       END
Det    DETAIL,AT(0,0,6000,300),USE(?Det)
         STRING(@s20),AT(0,0),USE(Name)
       END
     END
  CODE
  OPEN(Rpt)
  LOOP I = 1 TO 3
    Name = 'Line ' & I
    PRINT(Det)
  END
  ENDPAGE(Rpt)
  GET(PrevQ, 1)
  System.Console.WriteLine(RECORDS(PrevQ) & ' ' & System.IO.File.Exists(CLIP(PrevQ.File)))
  CLOSE(Rpt)
");
            Assert.Equal("1 1\n", output);
        }

        [Fact]
        public void DecimalLocalsUsedByAReportRoundAndCompareByValue()
        {
            // B = 1.5 * 1.25 = 1.875 is stored with two decimals as 1.88, so it compares equal to
            // A = 1.88 by value, and 1.88 < 2.88 holds.
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Sum  PROCEDURE
  END
  CODE
  Sum()

Sum PROCEDURE
A  CLADECIMAL(9,2)
B  CLADECIMAL(9,2)
Rpt  REPORT,AT(1000,1000,6000,9000),THOUS
Det    DETAIL,AT(0,0,6000,300)
         STRING(@n12.2),AT(0,0),USE(A)
         STRING(@n12.2),AT(2000,0),USE(B)
       END
     END
  CODE
  A = 1.5
  B = 1.25
  B = A * B
  System.Console.WriteLine('B ' & B)
  A = 1.88
  IF A = B THEN System.Console.WriteLine('A = B').
  IF A < B + 1 THEN System.Console.WriteLine('A < B + 1').
");
            Assert.Equal("B 1.88\nA = B\nA < B + 1\n", output);
        }

        [Fact]
        public void CaseOnADecimalComparesItsOfValuesAsIfDoes()
        {
            // I = 1 picks 5.88, matching the first OF. 7.25 matches the inclusive upper end of 1.5
            // TO 7.25, and 9.5 matches the OROF.
            string output = CompileAndRun(
@"  PROGRAM
A  CLADECIMAL(9,2)
I  LONG
  CODE
  LOOP I = 1 TO 3
    A = CHOOSE(I, 5.88, 7.25, 9.5)
    CASE A
    OF 5.88
      System.Console.WriteLine('OF ' & A)
    OF 1.5 TO 7.25
      System.Console.WriteLine('TO ' & A)
    OF 8
    OROF 9.5
      System.Console.WriteLine('OROF ' & A)
    END
  END
");
            Assert.Equal("OF 5.88\nTO 7.25\nOROF 9.5\n", output);
        }

        [Fact]
        public void CaseRangeOverDecimalsUsedByAReport()
        {
            // N takes 2 and then 8. For 2, R = 7.25 and N = 2 both fall within 1.5 TO 7.25. For 8,
            // R = 1.25 is below Lo and N = 8 is above Hi, so nothing prints.
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Sum  PROCEDURE
  END
  CODE
  Sum()

Sum PROCEDURE
Lo  CLADECIMAL(9,2)
Hi  CLADECIMAL(9,2)
R   REAL
N   LONG
Rpt  REPORT,AT(1000,1000,6000,9000),THOUS
Det    DETAIL,AT(0,0,6000,300)
         STRING(@n12.2),AT(0,0),USE(Lo)
         STRING(@n12.2),AT(2000,0),USE(Hi)
       END
     END
  CODE
  Lo = 1.5
  Hi = 7.25
  LOOP N = 2 TO 8 BY 6
    R = 9.25 - N
    CASE R
    OF Lo TO Hi
      System.Console.WriteLine('R in ' & N)
    END
    CASE N
    OF Lo TO Hi
      System.Console.WriteLine('N in ' & N)
    END
    CASE N
    OF 100
    OROF Lo TO Hi
      System.Console.WriteLine('OROF ' & N)
    END
  END
");
            Assert.Equal("R in 2\nN in 2\nOROF 2\n", output);
        }

        [Fact]
        public void DecimalLocalsUsedByAReportAreReadAsTheirValues()
        {
            // Traced: N = A truncates 12.75 to 12, and FORMAT(A, @n6.2) pads to six characters,
            // giving " 12.75". R becomes 12.75 ^ 2 = 162.5625. LOOP B = 1 TO 3 adds 3 and leaves B
            // at 4, and LOOP B TIMES adds 4 more, so N = 7. A falls 12.75 to 8.5 to 4.25 to 0. The
            // bottom-tested loop takes B from 4 to 2 to 0. RETURN A passes 1.5 back as a REAL.
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Sum  PROCEDURE(),REAL
Show PROCEDURE(STRING s)
  END
  CODE
  Show(Sum())

Show PROCEDURE(STRING s)
  CODE
  System.Console.WriteLine(s)

Sum PROCEDURE
A  CLADECIMAL(9,2)
B  CLADECIMAL(9,2)
R  REAL
N  LONG
Rpt  REPORT,AT(1000,1000,6000,9000),THOUS
Det    DETAIL,AT(0,0,6000,300)
         STRING(@n12.2),AT(0,0),USE(A)
         STRING(@n12.2),AT(2000,0),USE(B)
         STRING(@n5),AT(4000,0),USE(N)
       END
     END
  CODE
  A = 12.75
  R = 10.5
  IF A > R THEN System.Console.WriteLine('A > R').
  N = A
  R = A
  B = -A
  System.Console.WriteLine(N & ' ' & R & ' ' & B & ' ' & FORMAT(A, @n6.2))
  IF A AND R THEN Show(A).
  IF A THEN R = A ^ 2.
  N = 0
  LOOP B = 1 TO 3
    N += 1
  END
  LOOP B TIMES
    N += 1
  END
  LOOP WHILE A
    A -= 4.25
  END
  LOOP
    B -= 2
  WHILE B
  Show(R & ' ' & N & ' ' & A & ' ' & B)
  A = 1.5
  RETURN A
");
            Assert.Equal("A > R\n12 12.75 -12.75  12.75\n12.75\n162.5625 7 0 0\n1.5\n", output);
        }

        [Fact]
        public void ReportTotalWithResetRestartsAtItsBreak()
        {
            // Cust is 101 only for I = 1. Amt runs 1.25, 2.5 and 3.75. RESET(Brk) restarts Tot
            // when Cust changes to 102, so Tot ends at 2.5 + 3.75 = 6.25, while Grand totals all
            // three as 7.5.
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
Cust  LONG
Amt   CLADECIMAL(9,2)
Tot   ANY
Grand ANY
I     SIGNED
Rpt  REPORT,AT(1000,1000,6000,9000),THOUS,PREVIEW(PrevQ)
Brk    BREAK(Cust)
Det      DETAIL,AT(0,0,6000,300),USE(?Det)
           STRING(@n12.2),AT(0,0),USE(Amt)
         END
         FOOTER,AT(0,0,6000,300)
           STRING(@n12.2),AT(0,0),USE(Amt),SUM(Tot),TALLY(Det),RESET(Brk)
         END
       END
       FOOTER,AT(1000,9500,6000,300)
         STRING(@n12.2),AT(0,0),USE(Amt),SUM(Grand),TALLY(Det)
       END
     END
  CODE
  OPEN(Rpt)
  LOOP I = 1 TO 3
    Cust = CHOOSE(I = 1, 101, 102)
    Amt = I * 1.25
    PRINT(Det)
  END
  ENDPAGE(Rpt)
  System.Console.WriteLine(Cust & ' ' & Tot & ' all ' & Grand)
  CLOSE(Rpt)
");
            Assert.Equal("102 6.25 all 7.5\n", output);
        }

        [Fact]
        public void ReportTotalsGoIntoTypedLocals()
        {
            // Amounts 1.25 + 2.5 + 3.75 sum to 7.5 in the decimal and REAL totals. FORMAT with
            // @n6.2 pads the REAL to "  7.50", and CNT counts 3 details.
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
Amt   CLADECIMAL(9,2)
Tot   CLADECIMAL(11,2)
RTot  REAL
Cnt   LONG
I     SIGNED
Rpt  REPORT,AT(1000,1000,6000,9000),THOUS,PREVIEW(PrevQ)
Det    DETAIL,AT(0,0,6000,300),USE(?Det)
         STRING(@n12.2),AT(0,0),USE(Amt)
       END
       FOOTER,AT(1000,9500,6000,300)
         STRING(@n12.2),AT(0,0),USE(Amt),SUM(Tot),TALLY(Det)
         STRING(@n12.2),AT(2000,0),USE(Amt),SUM(RTot),TALLY(Det)
         STRING(@n5),AT(4000,0),USE(Amt),CNT(Cnt),TALLY(Det)
       END
     END
  CODE
  OPEN(Rpt)
  LOOP I = 1 TO 3
    Amt = I * 1.25
    PRINT(Det)
  END
  ENDPAGE(Rpt)
  System.Console.WriteLine(Tot & ' ' & FORMAT(RTot, @n6.2) & ' ' & Cnt)
  CLOSE(Rpt)
");
            Assert.Equal("7.5   7.50 3\n", output);
        }

        [Fact]
        public void RealLocalsAReportShowsJoinAString()
        {
            // A REAL and an SREAL print their values, and assigning a REAL or a CLADECIMAL to a
            // STRING or a MEMO gives the same digits. CLIP trims the MEMO's padding.
            string output = CompileAndRun(
@"  PROGRAM
  MAP
PrintIt  PROCEDURE
  END
NoteFile  FILE,DRIVER('TOPSPEED'),PRE(NTS),NAME('notes.dat')
Txt      MEMO(200)
Record   RECORD
Id         SIGNED
         END
       END
  CODE
  PrintIt()

PrintIt PROCEDURE
RTot  REAL
STot  SREAL
DVal  CLADECIMAL(9,2)
S     STRING
S2    STRING
Rpt  REPORT,AT(1000,1000,6000,9000),THOUS
Det    DETAIL,AT(0,0,6000,300),USE(?Det)
         STRING(@n10.2),AT(0,0),USE(RTot)
         STRING(@n10.2),AT(2000,0),USE(STot)
         STRING(@n-10.2),AT(4000,0),USE(DVal)
       END
     END
  CODE
  RTot = 7.25
  STot = 1.5
  DVal = -42.05
  S = RTot
  S2 = DVal
  NTS:Txt = RTot
  System.Console.WriteLine('x' & RTot & ' ' & STot & ' ' & S & ' ' & S2 & ' ' & CLIP(NTS:Txt))
");
            Assert.Equal("x7.25 1.5 7.25 -42.05 7.25\n", output);
        }

        [Fact]
        public void SyntaxErrorIsReportedWithItsLineAndNothingIsMade()
        {
            string output;
            Assert.Equal(1, Compile("  PROGRAM\nX  LONG\n  CODE\n  X = 1\n  X = (2 +\n", out output));
            Assert.Contains("prog.cln(5,", output);
            Assert.Contains("Unexpected end of line.", output);
            Assert.False(File.Exists(Path.Combine(m_dir, "prog.exe")));
        }

        [Fact]
        public void TypeErrorIsReportedWithItsLineAndNothingIsMade()
        {
            string output;
            Assert.Equal(1, Compile("  PROGRAM\nX  LONG\n  CODE\n  X = 1\n  ADD(X)\n", out output));
            Assert.Contains("prog.cln(5,", output);
            Assert.Contains("procedure 'ADD'", output);
            Assert.Contains("Invalid type of a parameter", output);
            Assert.False(File.Exists(Path.Combine(m_dir, "prog.exe")));
        }
    }
}
