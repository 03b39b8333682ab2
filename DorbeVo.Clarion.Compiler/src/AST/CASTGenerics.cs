namespace ClarionCompiler.AST
{
}
