/*
 * Compiles small programs built from procedures and classes with clc and checks what they print or
 * what clc reports. Each test goes through the shared Compile or CompileAndRun of the partial
 * class, so prog.cln in the test's temporary directory is written fresh every time. Failing cases
 * expect exit code 1 and look for the message text and its place in clc's output. The programs
 * cover parameters omitted by position, procedure-local queues and classes, virtual and derived
 * methods, interface methods and default parameter values.
 */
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
            // Opt(1) omits b, so OMITTED(2) is true and it returns 'b'. Opt(, 2) omits a, so it
            // returns 'a', and the line prints "ba".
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

        [Fact]
        public void ProcedureLocalQueueInARecursiveProcedure()
        {
            // Each call needs its own queue. P(1) sees only 1 and returns 1; P(2) sorts 2 first
            // and returns 1 * 10 + 2 = 12; P(3) returns 123. With a queue shared across calls,
            // P(1) would also see the 3 added by P(3) and the digits would differ.
            string output = CompileAndRun(
@"  PROGRAM
  MAP
P  PROCEDURE(LONG n),LONG
  END
  CODE
  System.Console.WriteLine(P(3))

P PROCEDURE(LONG n)
Q  QUEUE
V    LONG
   END
I  LONG
T  LONG
  CODE
  LOOP I = 1 TO n
    Q.V = I
    ADD(Q)
  END
  IF n > 1 THEN T = P(n - 1).
  SORT(Q, -Q.V)
  GET(Q, 1)
  RETURN T * 10 + Q.V
");
            Assert.Equal("123\n", output);
        }

        [Fact]
        public void ProcedureLocalClassCreatedWithNew()
        {
            // A local class type is instantiated with NEW through a reference declared in the same
            // procedure.
            string output = CompileAndRun(
@"  PROGRAM
  MAP
P  PROCEDURE(),LONG
  END
  CODE
  System.Console.WriteLine(P())

P PROCEDURE()
A  CLASS,TYPE
V    LONG
   END
X  &A
  CODE
  X &= NEW A
  X.V = 4
  RETURN X.V
");
            Assert.Equal("4\n", output);
        }

        [Fact]
        public void ProcedureLocalClassDerivedFromAnotherLocalClass()
        {
            // X is declared as &A but holds a B, so X.N() runs B.N, which puts 'b' before the 'a'
            // from PARENT.N().
            string output = CompileAndRun(
@"  PROGRAM
  MAP
P  PROCEDURE(),STRING
  END
  CODE
  System.Console.WriteLine(P())

P PROCEDURE()
A  CLASS,TYPE
N    PROCEDURE(),STRING,VIRTUAL
   END
B  CLASS(A),TYPE
N    PROCEDURE(),STRING,DERIVED
   END
X  &A
  CODE
  X &= NEW B
  RETURN X.N()

A.N PROCEDURE()
  CODE
  RETURN 'a'
B.N PROCEDURE()
  CODE
  RETURN 'b' & PARENT.N()
");
            Assert.Equal("ba\n", output);
        }

        [Fact]
        public void InterfaceMethodOfALocalClassDefinedAfterAnotherLocalMethod()
        {
            // A.X is defined before Imp.IT.Tell, so the interface method must still be found after
            // a method of another local class. T &= II.IT takes Imp's IT interface.
            string output = CompileAndRun(
@"  PROGRAM
  MAP
P  PROCEDURE(),STRING
  END
IT  INTERFACE
Tell  PROCEDURE(),STRING
    END
  CODE
  System.Console.WriteLine(P())

P PROCEDURE()
A    CLASS,TYPE
X      PROCEDURE(),STRING
     END
Imp  CLASS,TYPE,IMPLEMENTS(IT)
     END
IA   A()
II   Imp()
T    &IT
  CODE
  T &= II.IT
  RETURN IA.X() & T.Tell()

A.X PROCEDURE()
  CODE
  RETURN 'x'

Imp.IT.Tell PROCEDURE()
  CODE
  RETURN 'told'
");
            Assert.Equal("xtold\n", output);
        }

        [Fact]
        public void InterfaceMethodOfAClassThatDoesNotImplementItIsReported()
        {
            string output;
            // K never lists IMPLEMENTS(IA), so defining K.IA.M fails with exit code 1.
            Assert.Equal(1, Compile(
@"  PROGRAM
IA  INTERFACE
M     PROCEDURE()
    END
K   CLASS,TYPE
    END
  CODE
K.IA.M PROCEDURE()
  CODE
", out output));
            Assert.Contains("'NS.IA' is not an interface that 'NS.K' implements.", output);
        }

        [Fact]
        public void DerivedMethodWithADefaultTheParentLacksIsReported()
        {
            string output;
            Assert.Equal(1, Compile(
@"  PROGRAM
A  CLASS,TYPE
M    PROCEDURE(<LONG x>),LONG,VIRTUAL
   END
B  CLASS(A),TYPE
M    PROCEDURE(LONG x=5),LONG,DERIVED
   END
  CODE

A.M PROCEDURE(<LONG x>)
  CODE
  RETURN 1
B.M PROCEDURE(LONG x=5)
  CODE
  RETURN x
", out output));
            Assert.Contains("prog.cln(6,1)", output);
            Assert.Contains("The parameter 'x' must have the same default value as in 'class 'NS.A''.", output);
        }

        [Fact]
        public void DefaultValueOnAnUnnamedPrototypeParameter()
        {
            // The prototype's unnamed SIGNED=5 supplies 5 when Show() is called with no argument.
            // The definition names the parameter n.
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Show  PROCEDURE(SIGNED=5)
  END
  CODE
  Show()
  Show(2)

Show PROCEDURE(SIGNED n)
  CODE
  System.Console.WriteLine(n)
");
            Assert.Equal("5\n2\n", output);
        }

        [Fact]
        public void MethodMatchingAVirtualParentMethodIsCalledThroughTheParent()
        {
            // Kid.Name carries neither VIRTUAL nor DERIVED, yet it matches Base's virtual Name, so
            // SELF.Name() inside Base.Show reaches Kid's version and prints "kid".
            string output = CompileAndRun(
@"  PROGRAM
Base  CLASS,TYPE
Name    PROCEDURE(),STRING,VIRTUAL
Show    PROCEDURE()
      END
Kid   CLASS(Base),TYPE
Name    PROCEDURE(),STRING
      END
K  Kid()
  CODE
  K.Show()

Base.Name PROCEDURE()
  CODE
  RETURN 'base'
Base.Show PROCEDURE()
  CODE
  System.Console.WriteLine(SELF.Name())
Kid.Name PROCEDURE()
  CODE
  RETURN 'kid'
");
            Assert.Equal("kid\n", output);
        }
    }
}
