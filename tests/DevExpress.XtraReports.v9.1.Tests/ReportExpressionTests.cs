/*
 * Checks the shape of the tree the expression parser builds and its error on incomplete input. It
 * also checks that an external variable with no library path evaluates its entry point as an
 * expression.
 */
using ClarionCompiler.AST;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Exceptions;
using DevExpress.XtraReports.UI;
using Xunit;

public class ReportExpressionTests
{
    [Fact]
    public void ParsesAClarionExpressionIntoNodes()
    {
        // Multiplication binds tighter than >=, so the root is the comparison and its left side is
        // the product.
        var cmp = Assert.IsType<ClaBinaryOperator>(ClaCriteriaOperator.Parse("CUS:Total * 2 >= 100"));
        var mult = Assert.IsType<ClaBinaryOperator>(cmp.Left);
        Assert.Equal("CUS:Total", Assert.IsType<OperandProperty>(mult.Left).PropertyName);
        Assert.Equal(100, System.Convert.ToInt32(Assert.IsType<OperandValue>(cmp.Right).Value));

        var call = Assert.IsType<ClaFunctionOperator>(ClaCriteriaOperator.Parse("SUB(CUS:Name, 1, 3)"));
        // The true argument makes the comparison ignore case.
        Assert.Equal("SUB", call.Name, true);
        Assert.Equal(3, call.Operands.Count);

        Assert.Throws<CriteriaParserException>(() => ClaCriteriaOperator.Parse("1 +"));
    }

    [Fact]
    public void ExternalVariableWithNoLibraryEvaluatesItsExpression()
    {
        // & joins the two strings into ABCD, which is padded with two spaces to Length 6.
        var variable = new ClaExternalVariable { Path = "", EntryPoint = "'AB' & 'CD'", Length = 6 };
        Assert.Equal("ABCD  ", variable.GetValue());
    }
}
