/*
 * Recognizes System.Nullable`1 types by their class declaration's full name and returns the type
 * they wrap.
 */
namespace ClarionCompiler.ASTCodeGenerator
{
	using ClarionCompiler.AST;

	internal partial class TypeConverter
	{
		internal static bool IsNullableType(CASTType oType)
		{
			// A type with no class declaration is never treated as nullable.
			if (oType.ClassDecl != null && oType.ClassDecl.GetFullName() == "System.Nullable`1")
			{
				return true;
			}

			return false;
		}

		internal static CASTType GetInternalNullableType(CASTType oType)
		{
			System.Boolean valid = IsNullableType(oType);

			// For Nullable<int>, the first generic argument gives int.
			CASTType oInternalType = (CASTType) oType.GenericArgs[0];
			return oInternalType;
		}
	}
}
