/*
 * Compiles and runs Clarion programs that use generic types, declarations inside code, forms of
 * NEW, array and attributed parameters, enums and record layouts. Each output is compared with an
 * expected string built from the values the program computes.
 */
using Xunit;

namespace DorbeVo.Clarion.Compiler.Tests
{
    /// <summary>
    /// The type families of grammar/Clarion.y: generic classes and methods with WHERE
    /// constraints and dotted generic arguments, name OF type declarations in code, NEW(type),
    /// CONST array parameters, parameters named only in the definition, parameters with .NET
    /// attributes, ENUM headers and picture arguments; compiled by clc and run like the programs
    /// of CompileAndRunTests.
    /// </summary>
    public partial class CompileAndRunTests
    {
        [Fact]
        public void GenericClassAndMethodWithConstraintsAndDottedTypeArguments()
        {
            // Make creates a Dog through NEW T() and calls its derived Name, giving dog. L is a
            // new empty list, so Count is 0. Pick<LONG>(3, 9) returns b because 3 compared with 9
            // is not above 0, so the line reads dog 09.
            string output = CompileAndRun(
@"  PROGRAM
Named    CLASS,TYPE
Name       PROCEDURE(),STRING,VIRTUAL
         END
Dog      CLASS(Named),TYPE
Name       PROCEDURE(),STRING,DERIVED
         END
Maker    CLASS<T> WHERE(T = Named) WHERE(T = NEW),TYPE
Make       PROCEDURE(),STRING
Pick<U>    PROCEDURE(U a, U b) WHERE(U = System.IComparable<U>),U
         END
M  Maker<Dog>()
L  System.Collections.Generic.List<System.Collections.Generic.List<System.Text.StringBuilder>>()
  CODE
  System.Console.WriteLine(M.Make() & ' ' & L.Count & M.Pick<LONG>(3, 9))
Named.Name PROCEDURE()
  CODE
  RETURN 'named'
Dog.Name PROCEDURE()
  CODE
  RETURN 'dog'
Maker<T>.Make PROCEDURE()
X  &T
  CODE
  X = NEW T()
  RETURN X.Name()
Maker<T>.Pick<U> PROCEDURE(U a, U b)
  CODE
  IF a.CompareTo(b) > 0 THEN RETURN a.
  RETURN b
");
            Assert.Equal("dog 09\n", output);
        }

        [Fact]
        public void NameOfTypeDeclaresVariablesInCode()
        {
            // N is 6, and the LOOP adds 1 + 2 + 3 to T. A[1] has three elements, so FOREACH adds 3
            // more and T becomes 9, making N + T equal 15. S is two characters long and keeps only
            // yz of yz!.
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Show PROCEDURE
  END
  CODE
  Show()
Show PROCEDURE
T  LONG
  CODE
  N OF LONG = 6
  LOOP I OF LONG = 1 TO 3
    T += I
  END
  A OF LONG[][] = NEW LONG[2][]
  A[1] = NEW LONG[3]
  FOREACH K OF LONG IN A[1]
    T += 1
  END
  R OF &System.Text.StringBuilder = NEW System.Text.StringBuilder('x')
  S OF CLASTRING(2) = 'yz!'
  System.Console.WriteLine(N + T & ' ' & A[1].Length & R.ToString() & S)
");
            Assert.Equal("15 3xyz\n", output);
        }

        [Fact]
        public void NewOfAParenthesizedTypeAndConstArrayParameters()
        {
            // NEW(Pt(7)) and NEW(Pt) pick the two constructors, giving 7 and -1. Sum gives A[1] +
            // 1 = 5, and Cnt gives 3, the length of the new array. Add names its parameters only
            // in its definition and gives 2 * 10 + 3 = 23.
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Sum PROCEDURE(LONG k, CONST *LONG[] a),LONG
Cnt PROCEDURE(LONG k, CONST &System.Text.StringBuilder[] a),LONG
Add PROCEDURE(LONG, LONG),LONG
  END
Pt      CLASS,TYPE
X         LONG
Construct PROCEDURE(LONG x)
Construct PROCEDURE()
        END
P  &Pt
Q  &Pt
B  &System.Text.StringBuilder
A  LONG[]
  CODE
  P &= NEW(Pt(7))
  Q &= NEW(Pt)
  B &= NEW(&System.Text.StringBuilder('q'))
  A = NEW LONG[2]
  A[1] = 4
  System.Console.WriteLine(P.X & Q.X & B.ToString() & Sum(1, A) & Cnt(0, NEW System.Text.StringBuilder[3]) & Add(2, 3))
Pt.Construct PROCEDURE(LONG x)
  CODE
  SELF.X = x
Pt.Construct PROCEDURE()
  CODE
  SELF.X = -1
Sum PROCEDURE(LONG k, CONST *LONG[] a)
  CODE
  RETURN a[1] + k
Cnt PROCEDURE(LONG k, CONST &System.Text.StringBuilder[] a)
  CODE
  RETURN a.Length
Add PROCEDURE(a, b)
  CODE
  RETURN a * 10 + b
");
            Assert.Equal("7-1q5323\n", output);
        }

        [Fact]
        public void PrototypeParametersWithDotNetAttributesSeenByReflection()
        {
            // GetParameters lists k, a and b in order. P[0] is k, with no attributes; P[2] is b,
            // with two, and its Description is second. a + b + k is 6.
            string output = CompileAndRun(
@"  PROGRAM
  USING('System.ComponentModel')
  MAP
Show PROCEDURE(LONG k, [Description('first')] LONG a, [Description('second'), Category('c')] LONG b)
  END
  CODE
  Show(1, 2, 3)
Show PROCEDURE(LONG k, LONG a, LONG b)
P  &System.Reflection.ParameterInfo[]
D  &DescriptionAttribute
  CODE
  P = System.Reflection.MethodBase.GetCurrentMethod().GetParameters()
  D &= System.Attribute.GetCustomAttribute(P[2], TYPEOF(DescriptionAttribute))
  System.Console.WriteLine(P[0].GetCustomAttributes(FALSE).Length & P[2].GetCustomAttributes(FALSE).Length & D.Description & a + b + k)
");
            Assert.Equal("02second6\n", output);
        }

        [Fact]
        public void EnumItemsValuedByConstantExpressionsOverOtherItems()
        {
            // Red is 2, Green is 2 + 2 = 4 and Blue is 2 * 2 + 1 = 5. The expected 1 for Half
            // means 1/4 counts as above 0, and Less is 0 because 3/4 is not at most 1/4.
            string output = CompileAndRun(
@"  PROGRAM
Color   ENUM
Red       ITEM(2)
Green     ITEM(Color.Red + Color.Red)
Blue      ITEM(Red * Red + 1)
Half      ITEM(1/4 > 0)
Less      ITEM(3/4 <= 1/4)
        END
  CODE
  System.Console.WriteLine((Color.Green + 0) & ' ' & (Color.Blue + 0) & ' ' & (Color.Half + 0) & (Color.Less + 0))
");
            Assert.Equal("4 5 10\n", output);
        }

        [Fact]
        public void FileRecordWithACstringSizedByALiteralAndAGroupDimensionedByAnExpression()
        {
            // The CSTRING is sized by the literal abc and holds the three-character xyz, and
            // DIM(1+1) gives the group two elements. Every field must be read back after the file
            // is closed, the record cleared and the file reopened.
            string output = CompileAndRun(
@"  PROGRAM
People  FILE,DRIVER('TOPSPEED'),CREATE,PRE(PEO),NAME('cs.dat')
Record    RECORD
Code        CSTRING('abc')
Age         SIGNED
Ph          GROUP,DIM(1+1)
N             SIGNED
            END
Name        CLASTRING(5)
          END
        END
  CODE
  CREATE(People)
  OPEN(People)
  PEO:Code = 'xyz'
  PEO:Age = 41
  PEO:Name = 'Alice'
  PEO:Ph[1].N = 7
  ADD(People)
  CLOSE(People)
  CLEAR(PEO:Record)
  OPEN(People)
  SET(People)
  NEXT(People)
  System.Console.WriteLine(PEO:Code & '|' & PEO:Age & '|' & PEO:Name & '|' & PEO:Ph[1].N)
  CLOSE(People)
");
            Assert.Equal("xyz|41|Alice|7\n", output);
        }

        [Fact]
        public void EnumWithHeaderArgumentsAndAttributesAndAPictureArgument()
        {
            // Blue is written without ITEM, follows Green's 5 and is 6. FORMAT with @n6 gives
            // 1,234 padded to six characters, which puts a space after the 6.
            string output = CompileAndRun(
@"  PROGRAM
Color   ENUM(BYTE),PUBLIC
Red       ITEM
Green     ITEM(5)
          Blue
        END
C  Color
  CODE
  C = Color.Blue
  System.Console.WriteLine(C + 0 & FORMAT(1234, @n6))
");
            Assert.Equal("6 1,234\n", output);
        }
    }
}
