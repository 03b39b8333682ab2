using System.IO;
using Xunit;

namespace DorbeVo.Clarion.Compiler.Tests
{
    /// <summary>
    /// Programs of several source files (a PROGRAM and its MEMBER modules), and a window program.
    /// </summary>
    public partial class CompileAndRunTests
    {
        [Fact]
        public void MemberModuleProceduresMeetTheirMapPrototypes()
        {
            File.WriteAllText(Path.Combine(m_dir, "main.cln"),
@"  PROGRAM
  MAP
    MODULE('util.cln')
Twice   PROCEDURE(LONG n),LONG
Greet   PROCEDURE(STRING who)
    END
  END
Calls  LONG
  CODE
  Greet('member')
  System.Console.WriteLine(Twice(21) & ' ' & Calls)
");
            File.WriteAllText(Path.Combine(m_dir, "util.cln"),
@"  MEMBER('main.cln')
Prefix  CLASTRING(6)
Twice PROCEDURE(LONG n)
  CODE
  Calls += 1
  RETURN n * 2

Greet PROCEDURE(STRING who)
  CODE
  Prefix = 'Hello'
  System.Console.WriteLine(CLIP(Prefix) & ' ' & who & ' ' & Twice(2))
");
            string output;
            Assert.True(Exec(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "clc.exe"), "main.cln util.cln", m_dir, out output) == 0, output);
            Exec(Path.Combine(m_dir, "main.exe"), "", m_dir, out output);
            Assert.Equal("Hello member 4\n42 2\n", output.Replace("\r\n", "\n"));
        }
    }
}
