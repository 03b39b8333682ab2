using Xunit;

namespace DorbeVo.Clarion.Compiler.Tests
{
    /// <summary>
    /// += and -= of procedures on events and delegate variables (EASTAssignType.AddDelegate /
    /// RemoveDelegate), a procedure with parameters passed for a delegate parameter (START), and
    /// System.Object parameters matched against .NET signatures.
    /// </summary>
    public partial class CompileAndRunTests
    {
        /// <summary>
        /// A Form's method attached to a Button's Click event (System.EventHandler, whose sender
        /// is a System.Object). Needs a display (xvfb-run).
        /// </summary>
        [Fact]
        public void MethodAttachedToAWindowsFormsEvent()
        {
            string output = CompileAndRun(
@"  PROGRAM
  USING(System.Windows.Forms)
F  CLASS(Form),TYPE
B    &Button
Construct PROCEDURE()
OnOk  PROCEDURE(System.Object sender, System.EventArgs e)
   END
X  &F
  CODE
  X &= NEW F()
  X.B.PerformClick()

F.Construct PROCEDURE()
  CODE
  SELF.B &= NEW Button()
  SELF.B.Click += SELF.OnOk

F.OnOk PROCEDURE(System.Object sender, System.EventArgs e)
  CODE
  System.Console.WriteLine('clicked ' & sender.GetType().Name)
");
            Assert.Equal("clicked Button\n", output);
        }

        [Fact]
        public void ProceduresAddedToAndRemovedFromADelegateVariable()
        {
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Notified  PROCEDURE(LONG n),DELEGATE
Show      PROCEDURE(LONG n)
Twice     PROCEDURE(LONG n)
  END
D  Notified
  CODE
  D += Show
  D += Twice
  D(1)
  D -= Show
  D(2)

Show PROCEDURE(LONG n)
  CODE
  System.Console.WriteLine('show ' & n)

Twice PROCEDURE(LONG n)
  CODE
  System.Console.WriteLine('twice ' & n * 2)
");
            Assert.Equal("show 1\ntwice 2\ntwice 4\n", output);
        }

        /// <summary>
        /// A class EVENT declared before the class's methods, a procedure attached and removed.
        /// </summary>
        [Fact]
        public void ClassEventFollowedByAMethodAttachedAndRemoved()
        {
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Notified  PROCEDURE(LONG n),DELEGATE
Show      PROCEDURE(LONG n)
  END
Counter  CLASS,TYPE
Changed    EVENT,Notified
Fire       PROCEDURE(LONG n)
         END
C  &Counter
  CODE
  C &= NEW Counter()
  C.Changed += Show
  C.Fire(3)
  C.Changed -= Show
  C.Fire(4)

Counter.Fire PROCEDURE(LONG n)
  CODE
  IF NOT SELF.Changed &= NULL
    SELF.Changed(n)
  ELSE
    System.Console.WriteLine('none ' & n)
  END

Show PROCEDURE(LONG n)
  CODE
  System.Console.WriteLine('show ' & n)
");
            Assert.Equal("show 3\nnone 4\n", output);
        }

        [Fact]
        public void StartedProcedureGetsItsStringParameter()
        {
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Worker  PROCEDURE(*CSTRING Name)
  END
N  CSTRING(20)
  CODE
  N = 'Customers'
  START(Worker, 0, N)

Worker PROCEDURE(*CSTRING Name)
  CODE
  System.Console.WriteLine('worker ' & CLIP(Name))
");
            Assert.Equal("worker Customers\n", output);
        }

        [Fact]
        public void StartedProcedureGetsItsParameterAsAString()
        {
            // STRING is a .NET String: the procedure is called from a lambda that converts the
            // runtime's CLASTRING.
            string output = CompileAndRun(
@"  PROGRAM
  MAP
Worker  PROCEDURE(*STRING Name)
  END
N  STRING
  CODE
  N = 'Customers'
  START(Worker, 0, N)

Worker PROCEDURE(*STRING Name)
  CODE
  System.Console.WriteLine('worker ' & Name)
");
            Assert.Equal("worker Customers\n", output);
        }

        [Fact]
        public void NetInterfaceMethodWithASystemObjectParameterRealizedAndCalled()
        {
            string output = CompileAndRun(
@"  PROGRAM
Item  CLASS(System.IComparable),TYPE
V       LONG
CompareTo PROCEDURE(System.Object other),SIGNED
      END
A  &Item
B  &Item
C  &System.IComparable
  CODE
  A &= NEW Item()
  B &= NEW Item()
  A.V = 3
  B.V = 5
  C &= A
  System.Console.WriteLine(C.CompareTo(B))

Item.CompareTo PROCEDURE(System.Object other)
O  &Item
  CODE
  O &= other
  RETURN SELF.V - O.V
");
            Assert.Equal("-2\n", output);
        }
    }
}
