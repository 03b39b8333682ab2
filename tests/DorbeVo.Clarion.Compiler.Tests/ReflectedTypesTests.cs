/*
 * Builds a compile unit over the referenced assemblies and checks the declarations it creates for
 * their types: the declaration class chosen for each kind of type, full and short names, import
 * and access flags, and lookup by full name in any letter case or through an enclosing class.
 */
using Clarion;
using ClarionCompiler.AST;
using Xunit;

namespace DorbeVo.Clarion.Compiler.Tests
{
    /// <summary>
    /// The declarations the compiler makes for the types of the referenced assemblies (what name
    /// resolution and the code generator rest on).
    /// </summary>
    public class ReflectedTypesTests
    {
        static CASTCompileUnit NewUnit()
        {
            // CError is reset first; InitAssms then makes the declarations of the referenced
            // assemblies and LinkChilds links them into the unit before any lookup.
            CError.Initialize();
            CASTCompileUnit unit = new CASTCompileUnit();
            unit.InitAssms();
            unit.LinkChilds();
            return unit;
        }

        [Fact]
        public void TypesOfTheReferencedAssembliesBecomeDeclarationsOfTheirKindWithTheirFullNames()
        {
            CASTCompileUnit unit = NewUnit();

            CASTClassDecl str = Assert.IsType<CASTClassDecl>(unit.GetDeclFromFullName("Clarion.ClaString"));
            Assert.Equal("Clarion.ClaString", str.FullName);
            Assert.Equal("ClaString", str.Name);
            Assert.True(str.Imported);
            Assert.False(str.IsLocalAssembly);
            Assert.Equal(EAccessModifier.PUBLIC, str.AccessModifier);

            // An enum becomes a CASTEnumDecl and a struct a CASTStructDecl, while an interface is
            // a CASTClassDecl marked both IsInterface and IsAbstract.
            Assert.IsType<CASTEnumDecl>(unit.GetDeclFromFullName("System.DayOfWeek"));
            Assert.IsType<CASTStructDecl>(unit.GetDeclFromFullName("System.DateTime"));
            CASTClassDecl disp = Assert.IsType<CASTClassDecl>(unit.GetDeclFromFullName("System.IDisposable"));
            Assert.True(disp.IsInterface);
            Assert.True(disp.IsAbstract);
            // Lookup by full name ignores letter case and hands back the very same declaration
            // object.
            Assert.Same(disp, unit.GetDeclFromFullName("SYSTEM.IDISPOSABLE"));
            // A nested type is found through Lookup on its enclosing class and gets the dotted
            // full name Clarion.ClaString.EStringKind.
            CASTElement kind = str.Lookup("EStringKind", "ESTRINGKIND", null, EASTElementKind.TYPE, null, null, null);
            Assert.Equal("Clarion.ClaString.EStringKind", Assert.IsType<CASTEnumDecl>(kind).FullName);
        }
    }
}
