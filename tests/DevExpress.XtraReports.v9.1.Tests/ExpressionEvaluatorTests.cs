/*
 * Checks ClaExpressionEvaluator, which is built from a DataView's item property descriptors and an
 * expression text. Field names are resolved against those descriptors, Evaluate computes a value
 * for a row, and Fit tests a row. The cases pin down runtime procedures, operator binding,
 * culture-independent number literals and how DateTime columns read as numbers.
 */
using System;
using System.ComponentModel;
using System.Data;
using DevExpress.Data.Filtering.Helpers;
using Xunit;

public class ExpressionEvaluatorTests
{
    [Fact]
    public void EvaluatesAgainstARowWithRuntimeProcedures()
    {
        var t = new DataTable();
        t.Columns.Add("NAME");
        t.Columns.Add("TOTAL", typeof(decimal));
        t.Rows.Add("ann  ", 60m);
        t.Rows.Add("bob", 40m);
        var view = new DataView(t);
        PropertyDescriptorCollection props = ((ITypedList)view).GetItemProperties(null);

        // CLIP drops the trailing spaces of 'ann  ', so LEN gives 3 and UPPER gives ANN, and &
        // turns the number into text.
        var text = new ClaExpressionEvaluator(props, "UPPER(CLIP(NAME)) & '/' & LEN(CLIP(NAME))");
        Assert.Equal("ANN/3", text.Evaluate(view[0]));

        var filter = new ClaExpressionEvaluator(props, "TOTAL * 2 > 100 or NAME = 'BOB'", false);
        Assert.True(filter.Fit(view[0]));
        // Row 1 fails the total test (40 * 2 = 80) and fits only because 'bob' equals 'BOB', so
        // this comparison ignores case.
        Assert.True(filter.Fit(view[1]));
        Assert.False(new ClaExpressionEvaluator(props, "TOTAL * 2 > 100").Fit(view[1]));

        // A name missing from the descriptors fails in the constructor, before any row is
        // evaluated.
        Assert.Throws<InvalidPropertyPathException>(() => new ClaExpressionEvaluator(props, "CITY = 'Rome'"));
    }

    [Fact]
    public void UnaryMinusBracketedLogicOperatorsNumbersAndReportWriterFunctions()
    {
        var t = new DataTable();
        t.Columns.Add("QTY", typeof(int));
        t.Columns.Add("PRICE", typeof(decimal));
        t.Rows.Add(2, 0.5m);
        var view = new DataView(t);
        PropertyDescriptorCollection props = ((ITypedList)view).GetItemProperties(null);

        Assert.Equal(1m, new ClaExpressionEvaluator(props, "-2 + 3").Evaluate(view[0]));
        Assert.True(new ClaExpressionEvaluator(props, "(QTY > 1 and PRICE < 1)").Fit(view[0]));
        Assert.Equal("y", System.Convert.ToString(new ClaExpressionEvaluator(props, "CHOOSE(QTY > 1 and PRICE < 1, 'y', 'n')").Evaluate(view[0])));
        Assert.Equal(System.DateTime.Today.Year, System.Convert.ToInt32(new ClaExpressionEvaluator(props, "YEAR(TODAY())").Evaluate(view[0])));

        // operators bind as in the runtime's own expressions
        Assert.True(new ClaExpressionEvaluator(props, "QTY > 1 or PRICE > 1 and QTY > 5").Fit(view[0]));
        // + binds before &: 2 + 1 gives 3, then 'n' & 3 gives n3.
        Assert.Equal("n3", new ClaExpressionEvaluator(props, "'n' & QTY + 1").Evaluate(view[0]));
        // not takes only QTY > 5, giving true, so the and with PRICE > 1 is false; not over the
        // whole and would give true.
        Assert.False(new ClaExpressionEvaluator(props, "not QTY > 5 and PRICE > 1").Fit(view[0]));
        Assert.True(new ClaExpressionEvaluator(props, "QTY = +2 or PRICE > 1").Fit(view[0]));

        // numbers read the same in any culture, and beyond int
        System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        try
        {
            // es-AR writes decimals with a comma, yet 1.5 still reads as one and a half: 0.5 * 1.5
            // = 0.75.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("es-AR");
            Assert.Equal(0.75m, System.Convert.ToDecimal(new ClaExpressionEvaluator(props, "PRICE * 1.5").Evaluate(view[0])));
        }
        finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        Assert.True(new ClaExpressionEvaluator(props, "PRICE < 20123456789").Fit(view[0]));
    }

    [Fact]
    public void ADateOrTimeFieldReadsAsTheRuntimesNumber()
    {
        // the data set of a view holds its DATE and TIME fields as DateTime
        var t = new DataTable();
        t.Columns.Add("RECEIVED", typeof(DateTime));
        t.Columns.Add("AT", typeof(DateTime));
        t.Rows.Add(new DateTime(2024, 3, 15), new DateTime(1, 1, 1, 10, 0, 0));
        var view = new DataView(t);
        PropertyDescriptorCollection props = ((ITypedList)view).GetItemProperties(null);

        // Since 81600 - RECEIVED = 73, the date reads as 81527; that is not below 81460, so CHOOSE
        // picks 'new'.
        Assert.Equal("new 73 3", System.Convert.ToString(new ClaExpressionEvaluator(props, "CHOOSE(RECEIVED < 81460, 'old', 'new') & ' ' & (81600 - RECEIVED) & ' ' & MONTH(RECEIVED)").Evaluate(view[0])));
        // The TIME column's 10:00 value must read as 3600001 for the filter to fit.
        Assert.True(new ClaExpressionEvaluator(props, "AT = 3600001").Fit(view[0]));
    }
}
