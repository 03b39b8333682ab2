/*
 * ClaOperators and ClaAny's static helpers are called directly with boxed operands of mixed types.
 * Each test checks the result's value and, where it matters, its exact type.
 */
using Clarion;
using Xunit;

namespace DorbeVo.Clarion.Runtime.Procedures.Tests
{
    // Operator dispatch of generated code on mixed operand types, and ANY values.
    public class OperatorTests
    {
        [Fact]
        public void MixedTypesAreComputedInTheWiderType()
        {
            // int plus long comes back as a boxed long, not an int.
            object sum = RTLSupport.ClaOperators.ClaAdd(1, 2L);
            Assert.IsType<long>(sum);
            Assert.Equal(3L, sum);
            // byte plus double gives 3.5 as a double; int plus decimal stays decimal.
            Assert.Equal(3.5, RTLSupport.ClaOperators.ClaAdd((byte)3, 0.5));
            Assert.Equal(3.25m, RTLSupport.ClaOperators.ClaAdd(1, 2.25m));
            // A numeric string takes part as a number.
            Assert.Equal("7", RTLSupport.ClaOperators.ClaAdd("3", 4).ToString());
            // As text "10" sorts before "9"; compared as numbers it is greater.
            Assert.True(RTLSupport.ClaOperators.ClaGreaterThan("10", 9));
            Assert.True(RTLSupport.ClaOperators.ClaValueEquality("abc  ", "abc"));
        }

        [Fact]
        public void InequalityOfEmptyValuesIsTheOppositeOfEquality()
        {
            // A null int? boxes to null, so these calls receive empty values.
            int? none = null, five = 5;
            Assert.True(RTLSupport.ClaOperators.ClaValueEquality(none, none));
            Assert.False(RTLSupport.ClaOperators.ClaValueInequality(none, none));
            Assert.False(RTLSupport.ClaOperators.ClaValueEquality(five, none));
            Assert.True(RTLSupport.ClaOperators.ClaValueInequality(five, none));
            Assert.True(RTLSupport.ClaOperators.ClaValueInequality(none, five));
        }

        [Fact]
        public void DateArithmeticGivesADayNumber()
        {
            // One day after 31 December 2023 is the day number of 1 January 2024.
            object next = RTLSupport.ClaOperators.ClaAdd(new ClaDate(RTLProcs.DATE(12, 31, 2023)), 1);
            Assert.Equal(RTLProcs.DATE(1, 1, 2024), System.Convert.ToInt32(next));
        }

        [Fact]
        public void AnyValues()
        {
            ClaAny five = new ClaAny((object)5);
            ClaAny half = new ClaAny((object)"2.5");
            // 5 + "2.5" = 7.5, since the numeric string is added as a number.
            Assert.Equal("7.5", ClaAny.Add(five, half).Value.ToString());
            // Strings compare as numbers, and equality ignores trailing spaces (and case if asked).
            Assert.Equal(1, ClaAny.Compare(new ClaAny((object)"10"), new ClaAny((object)"9")));
            Assert.True(ClaAny.Equals(new ClaAny((object)"Abc "), new ClaAny((object)"aBC"), true));
            Assert.False(ClaAny.Equals(new ClaAny((object)"Abc "), new ClaAny((object)"aBC"), false));
        }
    }
}
