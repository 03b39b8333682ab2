/*
 * Expression text goes to RTLProcs.EVALUATE, which returns the result as a string and leaves any
 * failure in ERRORCODE and ERROR. Variables, procedures and named expressions reach the evaluator
 * only through binding: a ClaAny over a variable, a public static method found by reflection, or
 * expression text given to BINDEXPRESSION. PUSHBIND and POPBIND open and close scopes. The bind
 * calls are static on RTLProcs, so every test that binds removes its names in a finally block,
 * which keeps later tests from seeing them.
 */
using System.Reflection;
using Clarion;
using Clarion.RefWraps;
using Xunit;

namespace DorbeVo.Clarion.Runtime.Procedures.Tests
{
    // BIND, PUSHBIND/POPBIND and EVALUATE in the form generated code calls them: the expression
    // goes through the runtime's bind scopes to the evaluator of Clarion.Driver/src/Driver.
    public class EvaluateTests
    {
        /// <summary>
        /// Public and static so that typeof(EvaluateTests).GetMethod("GREET") in BoundProcedure
        /// finds it; Trim drops the padding of the ClaString argument, so 'Bob' gives "Hello Bob".
        /// </summary>
        public static string GREET(ClaString name)
        {
            return "Hello " + name.ToString().Trim();
        }

        [Fact]
        public void Arithmetic()
        {
            // Multiplication comes first: 2 * 3 = 6, then 1 + 6 = 7.
            Assert.Equal("7", RTLProcs.EVALUATE("1 + 2 * 3"));
            Assert.Equal("9", RTLProcs.EVALUATE("(1 + 2) * 3"));
            // Division keeps the fraction: 7 / 2 is 3.5.
            Assert.Equal("3.5", RTLProcs.EVALUATE("7 / 2"));
            // Traced: 10 % 4 = 2, then -3 + 2 = -1.
            Assert.Equal("-1", RTLProcs.EVALUATE("-3 + 10 % 4"));
            Assert.Equal("8", RTLProcs.EVALUATE("2 ^ 3"));
            // A tiny result comes back in fixed notation, not as 1.5e-7.
            Assert.Equal("-0.00000015", RTLProcs.EVALUATE("0 - 1.5e-7"));
            Assert.Equal(0, RTLProcs.ERRORCODE());
        }

        [Fact]
        public void Strings()
        {
            Assert.Equal("abcd", RTLProcs.EVALUATE("'ab' & 'cd'"));
            Assert.Equal("It's", RTLProcs.EVALUATE("'It''s'"));
            // SUB(text, start, length) counts from 1; a negative start, as in the next line,
            // counts back from the end.
            Assert.Equal("BCD", RTLProcs.EVALUATE("SUB('ABCDEF', 2, 3)"));
            Assert.Equal("EF", RTLProcs.EVALUATE("SUB('ABCDEF', -2, 2)"));
        }

        [Fact]
        public void ComparisonsAndLogic()
        {
            Assert.Equal("1", RTLProcs.EVALUATE("3 > 2"));
            Assert.Equal("0", RTLProcs.EVALUATE("3 <= 2"));
            // Trailing spaces do not count in string equality.
            Assert.Equal("1", RTLProcs.EVALUATE("'abc' = 'abc  '"));
            Assert.Equal("1", RTLProcs.EVALUATE("'abc' <> 'abd'"));
            Assert.Equal("1", RTLProcs.EVALUATE("1 = 1 AND NOT 2 = 3"));
            Assert.Equal("0", RTLProcs.EVALUATE("1 = 2 OR 2 = 3"));
        }

        [Fact]
        public void Builtins()
        {
            Assert.Equal("ABC", RTLProcs.EVALUATE("UPPER('abc')"));
            Assert.Equal("3", RTLProcs.EVALUATE("LEN(CLIP('abc   '))"));
            // The expected value is RTLProcs.DATE's own result as text, so the test does not
            // depend on which day is number one.
            Assert.Equal(RTLProcs.DATE(2, 29, 2024).ToString(), RTLProcs.EVALUATE("DATE(2, 29, 2024)"));
            Assert.Equal("29", RTLProcs.EVALUATE("DAY(DATE(2, 29, 2024))"));
            Assert.Equal("b", RTLProcs.EVALUATE("CHOOSE(2, 'a', 'b', 'c')"));
            Assert.Equal("4", RTLProcs.EVALUATE("INSTRING('DEF', 'ABCDEFG', 1, 1)"));
        }

        [Fact]
        public void BoundVariablesAreReadWhenEvaluated()
        {
            // The test later writes these fields directly, and evaluation must read the new values
            // through the ClaAny that BIND received.
            System_Int32RefVar n = new System_Int32RefVar(5);
            System_DoubleRefVar r = new System_DoubleRefVar(1.5);
            ClaString s = new ClaString("abc");
            RTLProcs.BIND("N", new ClaAny(n));
            RTLProcs.BIND("R", new ClaAny(r));
            RTLProcs.BIND("S", new ClaAny(s));
            try
            {
                // The name was bound as N and is found as n, so names ignore case.
                Assert.Equal("10", RTLProcs.EVALUATE("n * 2"));
                // R + N = 1.5 + 5 = 6.5.
                Assert.Equal("ABC-6.5", RTLProcs.EVALUATE("UPPER(S) & '-' & (R + N)"));
                Assert.Equal("bc|c", RTLProcs.EVALUATE("S[2:3] & '|' & S[3]"));
                n.m_iValue = 7;
                r.m_fValue = 0.25;
                s.AssignString("xyz");
                Assert.Equal("14", RTLProcs.EVALUATE("n * 2"));
                Assert.Equal("XYZ-7.25", RTLProcs.EVALUATE("UPPER(S) & '-' & (R + N)"));
                Assert.Equal("yz", RTLProcs.EVALUATE("S[2:3]"));
                Assert.Equal("1", RTLProcs.EVALUATE("N > 6 AND S = 'xyz'"));
            }
            finally
            {
                RTLProcs.UNBIND();
            }
        }

        [Fact]
        public void BoundExpression()
        {
            System_Int32RefVar n = new System_Int32RefVar(5);
            RTLProcs.BIND("N", new ClaAny(n));
            // TWICE stands for (N * 2) when it is used: (5 * 2) + 1 = 11.
            RTLProcs.BINDEXPRESSION("TWICE", "(N * 2)");
            try
            {
                Assert.Equal("11", RTLProcs.EVALUATE("TWICE + 1"));
            }
            finally
            {
                RTLProcs.UNBIND();
            }
        }

        [Fact]
        public void BoundProcedure()
        {
            RTLProcs.BIND("GREET", typeof(EvaluateTests).GetMethod("GREET"));
            try
            {
                Assert.Equal("Hello Bob", RTLProcs.EVALUATE("GREET('Bob')"));
                Assert.Equal("HELLO BOB!", RTLProcs.EVALUATE("UPPER(GREET('Bob')) & '!'"));
            }
            finally
            {
                // Only GREET is removed, unlike the argument-less UNBIND the other tests use.
                RTLProcs.UNBIND("GREET");
            }
        }

        [Fact]
        public void PushBindHidesOuterNames()
        {
            System_Int32RefVar x = new System_Int32RefVar(3);
            RTLProcs.BIND("X", new ClaAny(x));
            try
            {
                RTLProcs.PUSHBIND();
                System_Int32RefVar y = new System_Int32RefVar(4);
                RTLProcs.BIND("Y", new ClaAny(y));
                Assert.Equal("4", RTLProcs.EVALUATE("Y"));
                // A name out of scope gives an empty string and a nonzero ERRORCODE rather than an
                // exception.
                Assert.Equal("", RTLProcs.EVALUATE("X"));
                Assert.NotEqual(0, RTLProcs.ERRORCODE());
                // Dropping the inner scope brings X back and takes Y away.
                RTLProcs.POPBIND();
                Assert.Equal("3", RTLProcs.EVALUATE("X"));
                Assert.Equal(0, RTLProcs.ERRORCODE());
                Assert.Equal("", RTLProcs.EVALUATE("Y"));
            }
            finally
            {
                RTLProcs.UNBIND();
            }
        }

        [Fact]
        public void BadExpressionsSetErrorcode()
        {
            Assert.Equal("", RTLProcs.EVALUATE("1 +"));
            Assert.Equal(1010, RTLProcs.ERRORCODE());
            Assert.Equal("Illegal Expression at pos 3", RTLProcs.ERROR());
            Assert.Equal("", RTLProcs.EVALUATE("NOSUCHNAME + 1"));
            Assert.Equal(1011, RTLProcs.ERRORCODE());
            Assert.Equal("Variable Not Found NOSUCHNAME", RTLProcs.ERROR());
            // A later successful call clears the error left by the failed one.
            Assert.Equal("2", RTLProcs.EVALUATE("1 + 1"));
            Assert.Equal(0, RTLProcs.ERRORCODE());
        }
    }
}
