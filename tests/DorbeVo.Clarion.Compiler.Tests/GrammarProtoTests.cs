/*
 * Compiles and runs Clarion programs that use inline class members, .NET attributes, implicit
 * variables and control properties, and checks their output. One test instead expects the compiler
 * to reject an interface method that is declared in a class but given an outside body.
 */
using Xunit;

namespace DorbeVo.Clarion.Compiler.Tests
{
    /// <summary>
    /// The inline and .NET prototype family of grammar/Clarion.y: INLINE bodies of class methods
    /// and properties, interface methods declared in a class, .NET bracket attributes (on a
    /// class, a field, a method and the assembly), implicit Name$ variables and the
    /// target$control{property} form.
    /// </summary>
    public partial class CompileAndRunTests
    {
        [Fact]
        public void InlineMethodWithItsOwnDataAndInlineProperty()
        {
            // C.Value = 2 runs the setter, so v becomes 3. Twice(20) then gives 20 * 2 + 3 = 43,
            // and the getter gives 3 * 10 = 30.
            string output = CompileAndRun(
@"  PROGRAM
Counter  CLASS,TYPE
v          LONG
Twice      PROCEDURE(LONG a),LONG
             INLINE
T              LONG
             CODE
             T = a * 2
             RETURN T + SELF.v
             END
Value      PROPERTY,LONG
             INLINE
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
  C.Value = 2
  System.Console.WriteLine(C.Twice(20) & ' ' & C.Value)
");
            Assert.Equal("43 30\n", output);
        }

        [Fact]
        public void InterfaceMethodDeclaredInTheClassMustBeInline()
        {
            string output;
            Assert.Equal(1, Compile(
@"  PROGRAM
IShape  INTERFACE,TYPE
Area      PROCEDURE(),LONG
        END
Box  CLASS,IMPLEMENTS(IShape),TYPE
W      LONG
IShape.Area PROCEDURE(),LONG
     END
  CODE

Box.IShape.Area PROCEDURE()
  CODE
  RETURN SELF.W
", out output));
            Assert.Contains("prog.cln(7,1)", output);
            Assert.Contains("must be implemented inline", output);
        }

        [Fact]
        public void DotNetAttributesOnClassFieldMethodAndAssemblySeenByReflection()
        {
            // Reflection reads the Description on the class, on the field W and on the method
            // Area, plus the AssemblyDescription on the assembly, giving box width area a tool.
            string output = CompileAndRun(
@"  PROGRAM
  USING('System.ComponentModel')
  USING('System.Reflection')
[assembly: AssemblyTitle('tool'), AssemblyDescription('a tool')]
[Description('box'), Category('things')]
Box  CLASS,TYPE
[Description('width')]
W      LONG
[Description('area')]
Area     PROCEDURE(),LONG
     END
T  &System.Type
D  &DescriptionAttribute
A  &AssemblyDescriptionAttribute
  CODE
  T &= TYPEOF(Box)
  D &= System.Attribute.GetCustomAttribute(T, TYPEOF(DescriptionAttribute))
  System.Console.Write(D.Description)
  D &= System.Attribute.GetCustomAttribute(T.GetField('W'), TYPEOF(DescriptionAttribute))
  System.Console.Write(' ' & D.Description)
  D &= System.Attribute.GetCustomAttribute(T.GetMethod('Area'), TYPEOF(DescriptionAttribute))
  A &= System.Attribute.GetCustomAttribute(T.Assembly, TYPEOF(AssemblyDescriptionAttribute))
  System.Console.WriteLine(' ' & D.Description & ' ' & A.Description)

Box.Area PROCEDURE()
  CODE
  RETURN SELF.W
");
            Assert.Equal("box width area a tool\n", output);
        }

        /// <summary>Needs a display for the runtime's window (xvfb-run).</summary>
        [Fact]
        public void ImplicitRealVariableAndPropertyOfAControlInAnotherWindow()
        {
            // Amount$ comes into being at its first use: 2.5 plus 1 is 3.5, and times 2 prints 7.
            // The window's text is Main, and the control Btn, numbered 7, gives an empty text.
            string output = CompileAndRun(
@"  PROGRAM
W  &WINDOW
Btn  EQUATE(7)
  CODE
  Amount$ = 2.5
  Amount$ += 1
  W &= NEW WINDOW('Main')
  System.Console.WriteLine(Amount$ * 2 & ' [' & W{PROP:Text} & '][' & W$Btn{PROP:Text} & ']')
");
            Assert.Equal("7 [Main][]\n", output);
        }
    }
}
