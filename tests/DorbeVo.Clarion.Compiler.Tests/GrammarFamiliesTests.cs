using Xunit;

namespace DorbeVo.Clarion.Compiler.Tests
{
    /// <summary>
    /// The rarer families of grammar/Clarion.y (properties, events, TYPEOF, FOREACH, routine DATA sections),
    /// compiled by clc and run like the programs of CompileAndRunTests.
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
            Assert.Equal("18\n", output);
        }

        [Fact]
        public void TypeOfAndAClassEventOfADelegateType()
        {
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
    }
}
