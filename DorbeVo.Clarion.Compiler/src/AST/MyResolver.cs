/*
 * Mono.Cecil assembly resolver that lets callers register loaded assemblies through RegAsm and
 * otherwise resolves as the default resolver does.
 */
using Mono.Cecil;
namespace ClarionCompiler.AST
{
    public class MyResolver : DefaultAssemblyResolver
    {
        public void RegAsm(AssemblyDefinition asm)
        {
            RegisterAssembly(asm);
        }

        public override AssemblyDefinition Resolve(AssemblyNameReference name)
        {
            return base.Resolve(name);
        }
    }
}
