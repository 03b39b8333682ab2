/*
 * Compiles small Clarion programs that use the rarer grammar forms and checks their console output
 * or reported errors. Each run test hands source text to CompileAndRun, and its expected output is
 * derived by hand from the program's arithmetic. The error tests call Compile instead, which
 * returns an exit code and the compiler's messages through an out parameter.
 */
using Xunit;

namespace DorbeVo.Clarion.Compiler.Tests
{
    /// <summary>
    /// The rarer families of grammar/Clarion.y (properties, indexers, events, TYPEOF, FOREACH,
    /// routine DATA sections, array parameters, jagged arrays, initializer lists, AS to an array
    /// type, calls and indices on a parenthesized expression, enum items, interface method
    /// implementations, bare data labels), compiled by clc and run like the programs of
    /// CompileAndRunTests.
    /// </summary>
    public partial class CompileAndRunTests
    {
        [Fact]
        public void ClassPropertyWrittenThroughItsSetterAndReadThroughItsGetter()
        {
            string output = CompileAndRun(
@"  PROGRAM
Counter  CLASS,TYPE
v          LONG
Value      PROPERTY,LONG
             GETTER
               CODE
               RETURN SELF.v * 10
             SETTER
               CODE
               SELF.v = VALUE + 1
             END
         END
C  Counter()
  CODE
  C.Value = 4
  System.Console.WriteLine(C.Value)
");
            // The setter stores 4 + 1 = 5 and the getter returns 5 * 10 = 50, so both accessors
            // ran.
            Assert.Equal("50\n", output);
        }

        [Fact]
        public void ForEachOverAnArray()
        {
            string output = CompileAndRun(
@"  PROGRAM
A  LONG,DIM(3)
N  LONG
T  LONG
  CODE
  A[1] = 2
  A[2] = 30
  FOREACH N IN A
    T += N
  END
  System.Console.WriteLine(T)
");
            // The unset A[3] stays 0, so the total is 2 + 30 + 0 = 32.
            Assert.Equal("32\n", output);
        }

        [Fact]
        public void RoutineWithItsOwnDataSection()
        {
            string output = CompileAndRun(
@"  PROGRAM
T  LONG
  CODE
  DO Count
  DO Count
  System.Console.WriteLine(T)

Count ROUTINE
  DATA
N  LONG
  CODE
  N = T + 3
  T = N * 2
");
            // First DO: N = 0 + 3 = 3, T = 6. Second DO: N = 9, T = 18. N is recomputed each time,
            // so whether it keeps its value between calls does not change the result.
            Assert.Equal("18\n", output);
        }

        [Fact]
        public void TypeOfAndAClassEventOfADelegateType()
        {
            // TYPEOF is used both with parentheses on a Clarion class and bare on a .NET type, and
            // GetEvent must find Changed as a real .NET event.
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Notified  PROCEDURE(LONG n),DELEGATE
  END
Counter  CLASS,TYPE
Changed    EVENT,Notified
v          LONG
         END
T  &System.Type
  CODE
  T &= TYPEOF(Counter)
  System.Console.WriteLine(T.GetEvent('Changed').Name)
  T &= TYPEOF System.Text.StringBuilder
  System.Console.WriteLine(T.FullName)
");
            Assert.Equal("Changed\nSystem.Text.StringBuilder\n", output);
        }

        [Fact]
        public void ArrayParametersByReferenceAndOut()
        {
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Grow  PROCEDURE(REF LONG[] a)
Make  PROCEDURE(OUT LONG[] a)
  END
A  LONG[]
  CODE
  Make(A)
  Grow(A)
  System.Console.WriteLine(A.Length & ' ' & A[0] & ' ' & A[2])

Make PROCEDURE(OUT LONG[] a)
  CODE
  a = NEW LONG[2]
  a[0] = 5

Grow PROCEDURE(REF LONG[] a)
B  LONG[]
  CODE
  B = NEW LONG[3]
  B[0] = a[0]
  B[2] = 9
  a = B
");
            // Make creates a two-element array with [0] = 5; Grow replaces the caller's array with
            // a three-element copy setting [2] = 9. This prints 3 5 9 and shows that both REF and
            // OUT write back to A.
            Assert.Equal("3 5 9\n", output);
        }

        [Fact]
        public void EnumWithAnItemWrittenAsItsNameAlone()
        {
            string output = CompileAndRun(
@"  PROGRAM
Color  ENUM
Red      ITEM
         Green
Blue     ITEM(7)
       END
C  Color
  CODE
  C = Color.Green
  System.Console.WriteLine(C & ' ' & Color.Blue + 0)
");
            // Green, written as a bare name, gets the value 1 after Red; Blue takes its explicit
            // 7.
            Assert.Equal("1 7\n", output);
        }

        [Fact]
        public void JaggedArrayVariableNewAndParameter()
        {
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Total  PROCEDURE(REF LONG[][] j),LONG
  END
J  LONG[][]
  CODE
  J = NEW LONG[2][]
  J[0] = NEW LONG[3]
  J[1] = NEW LONG[1]
  J[0][2] = 4
  J[1][0] = 6
  System.Console.WriteLine(Total(J) & ' ' & J[0].Length)

Total PROCEDURE(REF LONG[][] j)
  CODE
  RETURN j[0][2] + j[1][0]
");
            // Total adds j[0][2] = 4 and j[1][0] = 6 for 10, and the first inner array keeps its
            // length of 3.
            Assert.Equal("10 3\n", output);
        }

        [Fact]
        public void CallsAndIndicesOnAParenthesizedExpressionAndOnACallResult()
        {
            string output = CompileAndRun(
@"  PROGRAM
A  LONG[]
S  &System.Text.StringBuilder
  CODE
  A = NEW LONG[3]
  A[1] = 7
  S &= NEW System.Text.StringBuilder()
  (S.Append('ab').Append)('cd')
  System.Console.WriteLine((A)[1] & ' ' & (S.ToString)() & ' ' & (S.ToString().Substring)(1, 2) & ' ' & S.ToString().ToCharArray()[2])
");
            // After 'ab' and 'cd' are appended, S is abcd; Substring(1, 2) gives bc and the char
            // at index 2 is c.
            Assert.Equal("7 abcd bc c\n", output);
        }

        [Fact]
        public void DelegateArrayElementCalledAsExpressionAndAsStatement()
        {
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Fn   PROCEDURE(LONG n),LONG,DELEGATE
Dbl  PROCEDURE(LONG n),LONG
  END
F  Fn[]
T  LONG
  CODE
  F = NEW Fn[1]
  F[0] = NEW Fn(Dbl)
  F[0](5)
  System.Console.WriteLine(F[0](4) & ' ' & T)

Dbl PROCEDURE(LONG n)
  CODE
  T += n
  RETURN n * 2
");
            // The statement call adds 5 to T and discards its result. F[0](4) then returns 8 and
            // raises T to 9 before T is read, so the line prints 8 9.
            Assert.Equal("8 9\n", output);
        }

        [Fact]
        public void InterfaceMethodImplementedAsClassInterfaceMethod()
        {
            string output = CompileAndRun(
@"  PROGRAM
IShape  INTERFACE,TYPE
Area      PROCEDURE(),LONG
        END
Box  CLASS,IMPLEMENTS(IShape),TYPE
W      LONG
     END
B  Box()
S  &IShape
  CODE
  B.W = 6
  S &= B
  System.Console.WriteLine(S.Area())

Box.IShape.Area PROCEDURE()
  CODE
  RETURN SELF.W * 2
");
            // The Box.IShape.Area body serves the interface call, returning 6 * 2 = 12.
            Assert.Equal("12\n", output);
        }

        [Fact]
        public void StringSlicesAndSingleCharacters()
        {
            string output = CompileAndRun(
@"  PROGRAM
S  CLASTRING(20)
I  SIGNED
  CODE
  S = 'abcdef'
  I = 1
  System.Console.WriteLine(S[2 : 3] & '|' & S[I] & '|' & S[I + 1 : I + 3])
");
            // Slices are zero-based with an inclusive end: on abcdef, [2:3] is cd, [1] is b and
            // [2:4] is cde.
            Assert.Equal("cd|b|cde\n", output);
        }

        [Fact]
        public void NetInterfaceMethodRealizedByAPublicClassMethod()
        {
            string output = CompileAndRun(
@"  PROGRAM
Res  CLASS(System.IDisposable),TYPE
Dispose  PROCEDURE()
     END
D  &System.IDisposable
  CODE
  D &= NEW Res()
  D.Dispose()

Res.Dispose PROCEDURE()
  CODE
  System.Console.WriteLine('disposed')
");
            Assert.Equal("disposed\n", output);
        }

        [Fact]
        public void ObjectConvertedToArrayAndJaggedArrayWithAs()
        {
            string output = CompileAndRun(
@"  PROGRAM
O  &System.Object
A  LONG[]
J  LONG[][]
  CODE
  O &= NEW LONG[3]
  A = O AS LONG[]
  O &= NEW LONG[2][]
  J = O AS LONG[][]
  System.Console.WriteLine(A.Length & ' ' & J.Length)
");
            Assert.Equal("3 2\n", output);
        }

        [Fact]
        public void NewValueTypeObjectIsComparedByReferenceButCannotBeReferenced()
        {
            string output = CompileAndRun(
@"  PROGRAM
O  &System.Object
  CODE
  System.Console.WriteLine(O &= NEW System.DateTime(2020, 1, 2))
");
            // As an expression, &= compares references, and a newly boxed DateTime does not match
            // the null O, so it prints False.
            Assert.Equal("False\n", output);
            Assert.Equal(1, Compile("  PROGRAM\nO  &System.Object\n  CODE\n  O &= NEW System.DateTime(2020, 1, 2)\n", out output));
            Assert.Contains("prog.cln(4,8) : error CLA01147: This expression cannot be referenced.", output);
        }

        [Fact]
        public void ArraysCreatedWithInitializerLists()
        {
            string output = CompileAndRun(
@"  PROGRAM
A  LONG[]
M  LONG[,]
  CODE
  A = NEW LONG[] {4, 5, 6}
  M = NEW LONG[,] {{1, 2}, {3, 4}}
  System.Console.WriteLine(A.Length & ' ' & A[2] & ' ' & M.Length & ' ' & M[1, 0])
");
            // M.Length counts all four elements of the two-by-two array, and M[1, 0] is 3.
            Assert.Equal("3 6 4 3\n", output);
        }

        [Fact]
        public void BareDataLabelIsTakenAndOneWithTheCompilersMarkIsReported()
        {
            string output;
            Assert.Equal(1, Compile("  PROGRAM\nHere\nX  LONG\nA__CLN__B\n  CODE\n  X = 2\n", out output));
            Assert.Contains("prog.cln(4,1)", output);
            Assert.Contains("A__CLN__B", output);
            Assert.DoesNotContain("(2,", output);
            // The failed build writes no prog.exe.
            Assert.False(System.IO.File.Exists(System.IO.Path.Combine(m_dir, "prog.exe")));
        }

        [Fact]
        public void ClassIndexerWrittenAndRead()
        {
            string output = CompileAndRun(
@"  PROGRAM
Bag  CLASS,TYPE
last   LONG
       INDEXER(LONG i),LONG
         GETTER
           CODE
           RETURN i * 10 + SELF.last
         SETTER
           CODE
           SELF.last = VALUE + i
         END
     END
B  Bag()
  CODE
  B[2] = 5
  System.Console.WriteLine(B[3])
");
            // B[2] = 5 sets last to 5 + 2 = 7, then B[3] reads 3 * 10 + 7 = 37.
            Assert.Equal("37\n", output);
        }
    }
}
