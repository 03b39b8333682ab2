using Xunit;

namespace DorbeVo.Clarion.Compiler.Tests
{
    /// <summary>
    /// The main data types assigned into one another and the runtime's built-ins on them.
    /// </summary>
    public partial class CompileAndRunTests
    {
        [Fact]
        public void AssignmentsIntoStringAndShort()
        {
            string output = CompileAndRun(
@"  PROGRAM
CS  CLASTRING(5)
S   STRING
L   LONG
SH  SHORT
A   ANY
  CODE
  CS = 'ab'
  S = CS
  System.Console.WriteLine('[' & S & ']')
  L = 42
  S = L
  A = 1000
  SH = A
  System.Console.WriteLine(S & ' ' & SH)
");
            // A STRING takes a CLASTRING's text with its padding and a number as its digits; a
            // SHORT keeps 1000 from an ANY.
            Assert.Equal("[ab   ]\n42 1000\n", output);
        }

        [Fact]
        public void PowerOfIntegerConstants()
        {
            string output = CompileAndRun(
@"  PROGRAM
L   LONG
R   REAL
  CODE
  L = 2 ^ 40
  R = 2 ^ -1
  System.Console.WriteLine(L & ' ' & R)
");
            // Folded at compile time like the CLADECIMAL it is typed as, not through an Int32.
            Assert.Equal("1099511627776 0.5\n", output);
        }

        [Fact]
        public void UlongComparedWithNegativeSignedValues()
        {
            string output = CompileAndRun(
@"  PROGRAM
U  ULONG
L  LONG
H  SHORT
  CODE
  U = 5
  L = -1
  H = -3
  IF U > L THEN System.Console.Write('U>L ').
  IF L < U THEN System.Console.Write('L<U ').
  IF U <> H THEN System.Console.Write('U<>H ').
  IF H >= U THEN System.Console.Write('H>=U').
  System.Console.WriteLine()
");
            Assert.Equal("U>L L<U U<>H \n", output);
        }

        [Fact]
        public void ChooseAmongClarionStrings()
        {
            string output = CompileAndRun(
@"  PROGRAM
CS  CLASTRING(3)
CZ  CSTRING(5)
  CODE
  CS = 'ab'
  CZ = 'cd'
  System.Console.WriteLine(CHOOSE(2, CS, CZ) & CHOOSE(1 > 2, CZ, CS) & '|')
");
            // The chosen CLASTRING/CSTRING keeps its text (it was read as a number, 0).
            Assert.Equal("cdab |\n", output);
        }

        [Fact]
        public void SliceTakesClarionStringNumberAndChar()
        {
            string output = CompileAndRun(
@"  PROGRAM
CS  CLASTRING(8)
CZ  CSTRING(5)
  CODE
  CS = 'abcdefgh'
  CZ = 'XY'
  CS[0:1] = CZ
  CS[3:4] = 42
  CS[6] = CHR(90)
  System.Console.WriteLine(CS)
");
            // The right side reaches ReplaceSlice as a System.String (as object it gave C# errors).
            Assert.Equal("XYc42fZh\n", output);
        }

        [Fact]
        public void DateTimeAndDecimalAssignedToEachOther()
        {
            string output = CompileAndRun(
@"  PROGRAM
DT  DATE
TM  TIME
D   CLADECIMAL(9,2)
  CODE
  DT = 80000
  TM = DT
  D = TM
  D += 1
  DT = D
  System.Console.WriteLine(TM & ' ' & DT)
");
            // The generated direct casts between ClaDate, ClaTime and ClaDecimal exist.
            Assert.Equal("80000 80001\n", output);
        }

        [Fact]
        public void InRangeAndMaxTakeTheOverloadTheirArgumentsFit()
        {
            string output = CompileAndRun(
@"  PROGRAM
L   LONG
D   CLADECIMAL(9,2)
  CODE
  L = 5
  D = 7.25
  System.Console.WriteLine(INRANGE(L, 6, 10) & INRANGE(D, 7.2, 7.3) & System.Math.Max(L, 10))
");
            // The long and ClaDecimal overloads: the int and double ones narrow L and D (CLA00075).
            Assert.Equal("0110\n", output);
        }
    }
}
