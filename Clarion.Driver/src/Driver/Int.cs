/*
 * Picks a result type code from two operands' base types. If one side is a string type and the
 * other is 18, the result is 18. If both are 6, it is 6. If either is 9, it is 9. Otherwise it is
 * 10. For example, 19 with 18 gives 18.
 */
using Clarion;
namespace Clarion.Driver
{

    public class Int
    {
        public static byte ComputeWidth(ref Ufo left, ref Ufo right)
        {
            var leftType=left.BaseType();
            var rightType=right.BaseType();
            if(IsString(leftType) && rightType==18 || IsString(rightType) && leftType==18) return 18;
            if(leftType==6 && rightType==6) return 6;
            if(leftType==9 || rightType==9) return 9;
            return 10;
        }

        public static bool IsString(uint t)
        {
            return (t>=18 && t<=20) || (t>=27 && t<=29) || (t>=42 && t<=44);
        }

    }
}
